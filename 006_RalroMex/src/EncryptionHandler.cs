using System;
using System.Security.Cryptography;
using System.Text;
using System.Runtime.CompilerServices;

namespace RalroMex
{
    class EncryptionHandler
    {
        public static string Encrypt(string textToEncr, string key)
        {
            try
            {
                RijndaelManaged RijndaelCipher = new RijndaelManaged();
                RijndaelCipher.Mode = CipherMode.CBC;
                RijndaelCipher.Padding = PaddingMode.PKCS7;
                RijndaelCipher.KeySize = 0x80;
                RijndaelCipher.BlockSize = 0x80;

                var pwdBytes = Encoding.UTF8.GetBytes(key);
                byte[] keyBytes = new byte[0x10];
                int len = pwdBytes.Length;
                if (len > keyBytes.Length)
                {
                    len = keyBytes.Length;
                }
                Array.Copy(pwdBytes, keyBytes, len);
                RijndaelCipher.Key = keyBytes;
                RijndaelCipher.IV = keyBytes;
                ICryptoTransform transform = RijndaelCipher.CreateEncryptor();
                byte[] plainText = Encoding.UTF8.GetBytes(textToEncr);
                return Convert.ToBase64String(transform.TransformFinalBlock(plainText, 0, plainText.Length));
            }
            catch
            {
                return "";
            }

        }

        public static string Decrypt(string textToDecr, string key)
        {
            try
            {
                RijndaelManaged RijndaelCipher = new RijndaelManaged();
                RijndaelCipher.Mode = CipherMode.CBC;
                RijndaelCipher.Padding = PaddingMode.PKCS7;
                RijndaelCipher.KeySize = 0x80;
                RijndaelCipher.BlockSize = 0x80;
                byte[] encryptedData = Convert.FromBase64String(textToDecr);
                byte[] pwdBytes = Encoding.UTF8.GetBytes(key);
                byte[] keyBytes = new byte[0x10];
                int len = pwdBytes.Length;
                if (len > keyBytes.Length)
                {
                    len = keyBytes.Length;
                }
                Array.Copy(pwdBytes, keyBytes, len);
                RijndaelCipher.Key = keyBytes;
                RijndaelCipher.IV = keyBytes;
                byte[] plainText = RijndaelCipher.CreateDecryptor().TransformFinalBlock(encryptedData, 0, encryptedData.Length);
                return Encoding.UTF8.GetString(plainText);
            }
            catch
            {
                return "";
            }

        }
    }
}
