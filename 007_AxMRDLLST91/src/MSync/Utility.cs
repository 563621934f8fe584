using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Core;

namespace AxMRDLLST91.MSync
{
    public class Utility
    {
        #region Basic-Encription
        public static string rkEncrypt(string cString, string cEncrKey)
        {
            try
            {
                string cEncryption = "";
                int nPos;
                int nLen = cEncrKey.Length;
                int charPlace;
                System.Random random = new System.Random();
                do
                {
                    nPos = random.Next(0, nLen);
                    if (nPos > cEncrKey.Length)
                        nPos = nPos % nLen + 1;
                } while (cEncrKey[nPos] == ' ');
                for (int i = 0; i < cString.Length; i++)
                {
                    if (cEncrKey.IndexOf(cString[i]) < 0)
                        cEncryption += cString[i].ToString();
                    else
                    {
                        charPlace = (cEncrKey.IndexOf(cString[i]) + nPos + i) % nLen;
                        if (charPlace < 0)
                            charPlace = nLen - 1;
                        cEncryption += cEncrKey[charPlace].ToString();
                    }
                }
                cEncryption += cEncrKey[nPos];

                return cEncryption;
            }
            catch
            {
                return "";
            }
        }
        public static string rkDecrypt(string cString, string cEncrKey)
        {
            try
            {
                string cDecryption = "";
                int nPos;
                int nLen = cEncrKey.Length;
                nPos = cEncrKey.IndexOf(cString[cString.Length - 1]) + 1;
                cString = cString.Substring(0, cString.Length - 1);
                int charPlace;
                for (int i = 0; i < cString.Length; i++)
                {
                    if (cEncrKey.IndexOf(cString.Substring(i, 1)) < 0)
                        cDecryption += cString.Substring(i, 1);
                    else
                    {
                        charPlace = cEncrKey.IndexOf(cString[i]);
                        charPlace = charPlace - i - nPos;
                        charPlace--;
                        while (charPlace < 0)
                            charPlace += nLen;
                        cDecryption += cEncrKey.Substring(charPlace, 1);
                    }
                }

                return cDecryption;
            }
            catch
            {
                return " ";
            }
        }
        #endregion Basic-Encription End

        #region New-Encription
        public static string WFA_Encrypt(string textToEncr, string key)
        {
            if (textToEncr.Trim() == "" || key.Length < 16)
            {
                return "";
            }
            else
            {
                return Encrypt(textToEncr, key);
            }
        }
        public static string WFA_Decrypt(string encryptedData, string key)
        {
            if (encryptedData.Trim() == "" || key.Length < 16)
            {
                return "";
            }
            else
            {
                return Decrypt(encryptedData, key);
            }
        }
        public static bool WFA_EncryptFile(string srcFile, string destFile, string key)
        {
            try
            {
                if (key.Length >= 16)
                {
                    if (System.IO.File.Exists(srcFile))
                    {
                        using (var rm = new RijndaelManaged
                        {
                            Mode = CipherMode.CBC,
                            Padding = PaddingMode.PKCS7,
                            KeySize = 128,          // size of key in bits
                            BlockSize = 128         // size of block in bits
                        })
                        {
                            //some (admittedly naive) means of getting a password based key in 16 bytes
                            byte[] keyBytes = new byte[16];
                            byte[] keyArray = System.Text.Encoding.UTF8.GetBytes(key);
                            int len = keyArray.Length;
                            if (len > keyBytes.Length)
                                len = keyBytes.Length;
                            System.Array.Copy(keyArray, keyBytes, len);

                            //we will use the key for both key and initialisation vector
                            rm.Key = keyBytes;
                            rm.IV = keyBytes;

                            using (FileStream fsOutput = new FileStream(destFile, FileMode.Create))
                            using (CryptoStream csBase64Enc = new CryptoStream(fsOutput, new ToBase64Transform(), CryptoStreamMode.Write))
                            using (var encryptor = rm.CreateEncryptor())
                            using (CryptoStream cs = new CryptoStream(csBase64Enc, encryptor, CryptoStreamMode.Write))
                            using (FileStream fsInput = new FileStream(srcFile, FileMode.Open))
                            {
                                StreamUtils.Copy(fsInput, cs, new byte[4096]);
                            }
                        }
                        File.Delete(srcFile);
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex);
                return false;
            }
        }
        public static bool WFA_DecryptFile(string srcFile, string destFile, string key)
        {
            try
            {
                if (key.Length >= 16)
                {
                    if (File.Exists(srcFile))
                    {
                        using (var rm = new RijndaelManaged
                        {
                            Mode = CipherMode.CBC,
                            Padding = PaddingMode.PKCS7,
                            KeySize = 128,          // size of key in bits
                            BlockSize = 128         // size of block in bits
                        })
                        {
                            //some (admittedly naive) means of getting a password based key in 16 bytes
                            byte[] keyBytes = new byte[16];
                            byte[] keyArray = System.Text.Encoding.UTF8.GetBytes(key);
                            int len = keyArray.Length;
                            if (len > keyBytes.Length)
                                len = keyBytes.Length;
                            System.Array.Copy(keyArray, keyBytes, len);

                            //we will use the key for both key and initialisation vector
                            rm.Key = keyBytes;
                            rm.IV = keyBytes;

                            using (FileStream fsInput = new FileStream(srcFile, FileMode.Open))
                            using (FileStream fsOutput = new FileStream(destFile, FileMode.Create))
                            using (CryptoStream csBase64Dec = new CryptoStream(fsInput, new FromBase64Transform(), CryptoStreamMode.Read))
                            using (var decryptor = rm.CreateDecryptor())
                            using (CryptoStream cs = new CryptoStream(csBase64Dec, decryptor, CryptoStreamMode.Read))
                            {

                                StreamUtils.Copy(cs, fsOutput, new byte[4096]);
                            }
                        }
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }
        #region Encription-DecriptionMain
        private static string Encrypt(string textToEncr, string key)
        {
            try
            {
                using (var rm = new RijndaelManaged
                {
                    Mode = CipherMode.CBC,
                    Padding = PaddingMode.PKCS7,
                    KeySize = 128,          // size of key in bits
                    BlockSize = 128         // size of block in bits
                })
                {
                    //some (admittedly naive) means of getting a password based key in 16 bytes
                    byte[] keyBytes = new byte[16];
                    byte[] keyArray = System.Text.Encoding.UTF8.GetBytes(key);
                    int len = keyArray.Length;
                    if (len > keyBytes.Length)
                        len = keyBytes.Length;
                    System.Array.Copy(keyArray, keyBytes, len);

                    //we will use the key for both key and initialisation vector
                    rm.Key = keyBytes;
                    rm.IV = keyBytes;

                    var encryptor = rm.CreateEncryptor();
                    var inputBytes = Encoding.UTF8.GetBytes(textToEncr);
                    return Convert.ToBase64String(encryptor.TransformFinalBlock(inputBytes, 0, inputBytes.Length));
                }
            }
            catch
            {
                return "";
            }
        }
        private static string Decrypt(string textToDecr, string key)
        {
            try
            {
                using (var rm = new RijndaelManaged
                {
                    Mode = CipherMode.CBC,
                    Padding = PaddingMode.PKCS7,
                    KeySize = 128,          // size of key in bits
                    BlockSize = 128         // size of block in bits
                })
                {
                    //first recover the encrypted bytes from the Base64 encoded string
                    var encryptedBytes = Convert.FromBase64String(textToDecr);

                    //some (admittedly naive) means of getting a password based key in 16 bytes
                    byte[] keyBytes = new byte[16];
                    byte[] keyArray = System.Text.Encoding.UTF8.GetBytes(key);
                    int len = keyArray.Length;
                    if (len > keyBytes.Length)
                        len = keyBytes.Length;
                    System.Array.Copy(keyArray, keyBytes, len);
                    rm.Key = keyBytes;
                    rm.IV = keyBytes;
                    var decryptor = rm.CreateDecryptor();
                    var inputBytes = decryptor.TransformFinalBlock(encryptedBytes, 0, encryptedBytes.Length);
                    return Encoding.UTF8.GetString(inputBytes);
                }
            }
            catch
            {
                return "";
            }
        }
        #endregion
        #endregion New-Encription End        
    }
}
