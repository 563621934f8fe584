/*
 * Stores portal credentials as a two-line file named gst-creds.bin inside a given folder, each
 * line one value encrypted with Encrypt and Base64-encoded, and reads them back with Decrypt. It
 * also appends timestamped messages to a log file. Each method catches its own exceptions and
 * reports failure by returning null, false or an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.IO;

namespace TaldaNor
{
    public class Utils
    {
        /// <summary>
        /// Encrypt and Decrypt both use this key for the credentials file, so changing it stops
        /// files saved earlier from decrypting to the values that were stored.
        /// </summary>
        public static string EncKey = "1234567890123456";
        /// <summary>
        /// Returns a one-entry dictionary mapping username to password from the first two lines of
        /// the file. It returns null if the folder or file is missing, if the file has fewer than
        /// two lines, or if anything throws; a line that fails to decrypt becomes an empty string.
        /// </summary>
        public static Dictionary<string, string> GetUserNameAndPassword(string cmpPath)
        {
            try
            {
                if (Directory.Exists(cmpPath))
                {
                    var loc = Path.Combine(cmpPath, "gst-creds.bin");
                    if (File.Exists(loc))
                    {
                        var lines = File.ReadLines(loc).ToList();
                        if (lines.Count() >= 2)
                        {
                            return new Dictionary<string, string>() { { Decrypt(lines[0], EncKey), Decrypt(lines[1], EncKey) } };
                        }
                    }
                }
            }
            catch (Exception ex)
            {}

            return null;
        }

        public static bool SaveUserNameAndPassword(string cmpPath, string username, string password)
        {
            // The null check keeps Path.Combine from throwing; a null folder then fails
            // Directory.Exists and the method returns false.
            var loc = Path.Combine(cmpPath ?? "", "gst-creds.bin");
            try
            {
                if (Directory.Exists(cmpPath))
                {
                    var username_enc = Encrypt(username, EncKey);
                    var password_enc = Encrypt(password, EncKey);

                    if (!string.IsNullOrWhiteSpace(username_enc) && !string.IsNullOrWhiteSpace(password_enc))
                    {
                        File.WriteAllText(loc, $"{username_enc}{Environment.NewLine}{password_enc}", Encoding.UTF8);
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                // If writing fails, the file is deleted so no half-written file is left to be read
                // later.
                File.Delete(loc);
            }

            return false;
        }

        /// <summary>
        /// Uses AES-sized Rijndael (128-bit block and key) in CBC mode with PKCS7 padding. The
        /// key's UTF-8 bytes are cut to 16 bytes or padded with zero bytes, and the same 16 bytes
        /// are used as the IV, so Decrypt must derive them the same way.
        /// </summary>
        public static string Encrypt(string text, string key)
        {
            try
            {
                RijndaelManaged RijndaelCipher = new RijndaelManaged()
                {
                    Mode = CipherMode.CBC,
                    Padding = PaddingMode.PKCS7,
                    KeySize = 128,
                    BlockSize = 128
                };

                byte[] pwdBytes = Encoding.UTF8.GetBytes(key);
                byte[] keyBytes = new byte[16];
                int len = pwdBytes.Length;

                if (len > keyBytes.Length)
                {
                    len = keyBytes.Length;
                }

                Array.Copy(pwdBytes, keyBytes, len);
                RijndaelCipher.Key = keyBytes;
                RijndaelCipher.IV = keyBytes;

                ICryptoTransform transform = RijndaelCipher.CreateEncryptor();

                byte[] plainText = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(transform.TransformFinalBlock(plainText, 0, plainText.Length));
            }
            catch (Exception ex)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Reverses Encrypt: Base64 decode, then decrypt with the same 16-byte key and IV. Bad
        /// Base64, a wrong key or bad padding all give an empty string.
        /// </summary>
        public static string Decrypt(string text, string key)
        {
            try
            {
                RijndaelManaged RijndaelCipher = new RijndaelManaged()
                {
                    Mode = CipherMode.CBC,
                    Padding = PaddingMode.PKCS7,
                    KeySize = 128,
                    BlockSize = 128
                };

                byte[] encryptedData = Convert.FromBase64String(text);
                byte[] pwdBytes = Encoding.UTF8.GetBytes(key);
                byte[] keyBytes = new byte[16];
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
            catch (Exception ex)
            {
                return string.Empty;
            }
        }

        public static void Log(string file, string message)
        {
            try
            {
                var dir = Path.GetDirectoryName(file);

                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                // Each entry starts with the local time and ends with a newline, and is appended
                // after creating the folder if needed; logging errors are ignored.
                message = $"{DateTime.Now} :: {message}{Environment.NewLine}";
                File.AppendAllText(file, message);
            }
            catch { }
        }
    }
}
