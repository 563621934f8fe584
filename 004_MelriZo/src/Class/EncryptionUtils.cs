using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace MelriZo.Class
{
    /// <summary>
    /// Encryption of the GSTN taxpayer API: payloads, the OTP and the keys are AES-256 (ECB,
    /// PKCS7) under the app key or the session key, signed with HMAC-SHA256, all Base64; the app
    /// key itself travels RSA-encrypted (PKCS#1) with the API's public key.
    /// </summary>
    static class EncryptionUtils
    {
        /// <summary>
        /// The API's public key in RSA XML form, read from GSTN_PUBLICKEY.TXT in the working
        /// directory (the key is not part of this code).
        /// </summary>
        static string PublicKeyFile = "GSTN_PUBLICKEY.TXT";

        /// <summary>A new 256-bit app key.</summary>
        public static byte[] GenerateAppKey()
        {
            byte[] key = new byte[32];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                rng.GetBytes(key);
            return key;
        }

        public static string EncryptTextWithPublicKey(byte[] appKey)
        {
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(File.ReadAllText(PublicKeyFile));
                return Convert.ToBase64String(rsa.Encrypt(appKey, false));
            }
        }

        public static string Encrypt(string plainText, byte[] key)
        {
            return Encrypt(Encoding.UTF8.GetBytes(plainText), key);
        }

        public static string Encrypt(byte[] data, byte[] key)
        {
            using (ICryptoTransform t = Aes(key).CreateEncryptor())
                return Convert.ToBase64String(t.TransformFinalBlock(data, 0, data.Length));
        }

        public static byte[] Decrypt(string base64Data, byte[] key)
        {
            byte[] data = Convert.FromBase64String(base64Data);
            using (ICryptoTransform t = Aes(key).CreateDecryptor())
                return t.TransformFinalBlock(data, 0, data.Length);
        }

        public static string GenerateHMAC(string data, byte[] key)
        {
            return HMAC_Encrypt(Encoding.UTF8.GetBytes(data), key);
        }

        public static string HMAC_Encrypt(byte[] data, byte[] key)
        {
            using (HMACSHA256 hmac = new HMACSHA256(key))
                return Convert.ToBase64String(hmac.ComputeHash(data));
        }

        static Aes Aes(byte[] key)
        {
            Aes aes = System.Security.Cryptography.Aes.Create();
            aes.Mode = CipherMode.ECB;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = key;
            return aes;
        }
    }
}
