/*
 * Encrypts and decrypts strings and files with 128-bit Rijndael in CBC mode with PKCS7 padding,
 * and also offers a separate character-substitution cipher over a key alphabet. The public WFA_
 * methods reject keys shorter than 16 characters, then hand off to private helpers or to stream
 * pipelines. Each Rijndael path takes the first 16 UTF-8 bytes of the key and uses them as both
 * key and IV. Ciphertext is stored as Base64 text. Most failures come back as an empty string or
 * false rather than an exception, and file errors are logged under CmpPath.
 */
using System;

using System.Security.Cryptography;
using System.Text;
using System.IO;

namespace JalneLia.Class
{
    public class EncrDecrHandler
    {
        #region Local variables
        /// <summary>
        /// Set when WFA_EncryptFile starts and read again to log the elapsed seconds once the file
        /// is written.
        /// </summary>
        private DateTime StartTime;
        /// <summary>
        /// Passed to GlobalClass.WriteLog when a file operation throws, so errors are logged
        /// against this path; only the constructor sets it.
        /// </summary>
        private string CmpPath = "";
        #endregion

        #region Properties
        // The user and selection files are shared with 013, so its key is the one used.
        public string EncryKey = new LorbeDor.Class.EncrDecrHandler("").EncryKey;

        #endregion

        #region Constructor
        public EncrDecrHandler(string _CmpPath)
        {
            CmpPath = _CmpPath;
        }
        #endregion

        #region public Methods
        /// <summary>
        /// Returns "" for blank or whitespace-only text, for a key under 16 characters, and when
        /// Encrypt catches an error. An empty result therefore does not tell the caller which of
        /// these happened.
        /// </summary>
        public string WFA_Encrypt(string textToEncr, string key)
        {
            if (textToEncr.Trim() == "")
            {
                return "";
            }

            if (key.Length < 16)
            {
                return "";
            }
            return Encrypt(textToEncr, key);
        }

        /// <summary>
        /// Uses the same guards as WFA_Encrypt. Whitespace-only input yields "" without reaching
        /// Decrypt.
        /// </summary>
        public string WFA_Decrypt(string encryptedData, string key)
        {
            if (encryptedData.Trim() == "")
            {
                return "";
            }
            if (key.Length < 16)
            {
                return "";
            }
            return Decrypt(encryptedData, key);
        }

        /// <summary>
        /// Encrypts srcFile into destFile as Base64 text, deletes srcFile, and returns true. A
        /// short key or a missing source returns false and leaves destFile untouched, though the
        /// start line is still logged. Any exception is logged and also returns false.
        /// </summary>
        public bool WFA_EncryptFile(string srcFile, string destFile, string key)
        {
            StartTime = DateTime.Now;
            GlobalClass.TMPDebugLOGWRITE("FileName: " + destFile + " Start Encrypt " + StartTime.ToString());

            try
            {
                if (key.Length < 16)
                {
                    return false;
                }

                if (System.IO.File.Exists(srcFile))
                {
                    using (RijndaelManaged RijndaelManaged1 = new RijndaelManaged())
                    {

                        RijndaelManaged1.Mode = CipherMode.CBC;
                        RijndaelManaged1.Padding = PaddingMode.PKCS7;

                        RijndaelManaged1.KeySize = 128;
                        RijndaelManaged1.BlockSize = 128;

                        // A key of at least 16 characters gives at least 16 UTF-8 bytes, so only
                        // the first 16 bytes are copied; any bytes beyond them have no effect.
                        byte[] keyBytes = Encoding.UTF8.GetBytes(key);
                        byte[] tmpKey = new byte[16];
                        var keyLength = keyBytes.Length;
                        if (keyLength > tmpKey.Length)
                            keyLength = tmpKey.Length;
                        Array.Copy(keyBytes, tmpKey, keyLength);

                        RijndaelManaged1.Key = tmpKey;
                        RijndaelManaged1.IV = tmpKey;

                        using (FileStream fsTight = new FileStream(destFile, FileMode.Create))
                        {
                            using (CryptoStream cs = new CryptoStream(fsTight, new ToBase64Transform(), CryptoStreamMode.Write))
                            {
                                using (ICryptoTransform encryptor = RijndaelManaged1.CreateEncryptor())
                                {
                                    // Bytes written here are encrypted, then Base64-encoded by cs,
                                    // then written to fsTight. Disposing cs1 first flushes the
                                    // final padded block before cs completes its last Base64
                                    // group.
                                    using (CryptoStream cs1 = new CryptoStream(cs, encryptor, CryptoStreamMode.Write))
                                    {
                                        using (var input = new FileStream(srcFile, FileMode.Open))
                                        {
                                            StreamUtils.Copy(input, cs1, new byte[4096]);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Runs only after every stream has been disposed, so the source is removed
                    // once the encrypted file is complete. An exception before this point keeps
                    // the source.
                    File.Delete(srcFile);

                    GlobalClass.TMPDebugLOGWRITE("FileName: " + destFile + " End Encrypt " + DateTime.Now.Subtract(StartTime).TotalSeconds.ToString() + " Sec.");

                    return true;
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, LogType.Error, this.CmpPath);
                return false;
            }
            return false;
        }

        /// <summary>
        /// Reverses WFA_EncryptFile but leaves srcFile in place and writes no timing log.
        /// </summary>
        public bool WFA_DecryptFile(string srcFile, string destFile, string key)
        {
            try
            {
                if (key.Length < 16)
                {
                    return false;
                }
                if (System.IO.File.Exists(srcFile))
                {
                    using (RijndaelManaged RijndaelManaged1 = new RijndaelManaged())
                    {
                        RijndaelManaged1.Mode = CipherMode.CBC;
                        RijndaelManaged1.Padding = PaddingMode.PKCS7;

                        RijndaelManaged1.KeySize = 128;
                        RijndaelManaged1.BlockSize = 128;

                        byte[] keyBytes = Encoding.UTF8.GetBytes(key);
                        byte[] tmpKey = new byte[16];
                        var keyLength = keyBytes.Length;
                        if (keyLength > tmpKey.Length)
                            keyLength = tmpKey.Length;
                        Array.Copy(keyBytes, tmpKey, keyLength);
                        RijndaelManaged1.Key = tmpKey;
                        RijndaelManaged1.IV = tmpKey;

                        using (FileStream isTight = new FileStream(srcFile, FileMode.Open))
                        {
                            // destFile is created or truncated before any data is read, so a
                            // decryption error partway through leaves a partial file behind while
                            // the method returns false.
                            using (FileStream os = new FileStream(destFile, FileMode.Create))
                            {
                                // Reads flow the opposite way: cs1 pulls from cs, which decodes
                                // Base64 from isTight, so the decryptor sees raw cipher bytes.
                                using (CryptoStream cs = new CryptoStream(isTight, new FromBase64Transform(), CryptoStreamMode.Read))
                                {
                                    using (ICryptoTransform decryptor = RijndaelManaged1.CreateDecryptor())
                                    {
                                        using (var cs1 = new CryptoStream(cs, decryptor, CryptoStreamMode.Read))
                                        {
                                            StreamUtils.Copy(cs1, os, new byte[4096]);
                                        }
                                    }
                                }

                            }
                        }
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, LogType.Error, this.CmpPath);
                return false;
            }
            return false;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Encrypts the UTF-8 bytes in one TransformFinalBlock call and returns Base64. With PKCS7,
        /// a 5-byte input becomes one 16-byte block, or 24 Base64 characters, and a 16-byte input
        /// becomes 32 bytes, or 44 characters.
        /// </summary>
        private string Encrypt(string textToEncr, string key)
        {
            try
            {
                RijndaelManaged RijndaelManaged1 = new RijndaelManaged();
                RijndaelManaged1.Mode = CipherMode.CBC;
                RijndaelManaged1.Padding = PaddingMode.PKCS7;
                RijndaelManaged1.KeySize = 128;
                RijndaelManaged1.BlockSize = 128;

                byte[] keyBytes = Encoding.UTF8.GetBytes(key);
                byte[] tmpKey = new byte[16];
                var keyLength = keyBytes.Length;
                if (keyLength > tmpKey.Length)
                    keyLength = tmpKey.Length;
                Array.Copy(keyBytes, tmpKey, keyLength);

                RijndaelManaged1.Key = tmpKey;
                RijndaelManaged1.IV = tmpKey;

                ICryptoTransform encryptor1 = RijndaelManaged1.CreateEncryptor();
                byte[] textToEncrypt = Encoding.UTF8.GetBytes(textToEncr);

                byte[] encryptedText = encryptor1.TransformFinalBlock(textToEncrypt, 0, textToEncrypt.Length);
                string encryptedString = Convert.ToBase64String(encryptedText);

                return encryptedString;
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// Base64-decodes the text, decrypts it and reads the result as UTF-8. Invalid Base64 or a
        /// failed padding check throws inside the try and yields "".
        /// </summary>
        private static string Decrypt(string textToDecr, string key)
        {
            try
            {
                RijndaelManaged RijndaelManaged1 = new RijndaelManaged();
                RijndaelManaged1.Mode = CipherMode.CBC;
                RijndaelManaged1.Padding = PaddingMode.PKCS7;
                RijndaelManaged1.KeySize = 128;
                RijndaelManaged1.BlockSize = 128;

                byte[] encryptedBytes = Convert.FromBase64String(textToDecr);
                byte[] keyBytes = Encoding.UTF8.GetBytes(key);
                byte[] tmpKey = new byte[16];
                var keyLength = keyBytes.Length;
                if (keyLength > tmpKey.Length)
                    keyLength = tmpKey.Length;
                Array.Copy(keyBytes, tmpKey, keyLength);

                RijndaelManaged1.Key = tmpKey;
                RijndaelManaged1.IV = tmpKey;

                ICryptoTransform decryptor = RijndaelManaged1.CreateDecryptor();
                byte[] originalBytes = decryptor.TransformFinalBlock(encryptedBytes, 0, encryptedBytes.Length);
                return Encoding.UTF8.GetString(originalBytes);
            }
            catch
            {
                return "";
            }
        }
        #endregion
    
        #region "Static Methods"

            /// <summary>
            /// Substitution over the characters of cEncrKey. A random non-space key position
            /// nKeyPos is picked. Each input character found in the key is replaced by the key
            /// character at (index + nKeyPos + i) mod key length; other characters pass through
            /// unchanged. Finally cEncrKey[nKeyPos] is appended. Example: key "ABCDE", nKeyPos 2,
            /// input "AB": A (0+2+0)%5=2 gives C, B (1+2+1)%5=4 gives E, so the output is "CEC".
            /// The same input can therefore encrypt differently on each call.
            /// </summary>
            public static string rkEncrypt(string cString, string cEncrKey)
        {
            try
            {
                string cOut = "";

                int nKeyPos;
                int nLength = cEncrKey.Length;
                int nOutInd;
                Random rand = new Random();
                // Repeats the random pick until the key character at nKeyPos is not a space. With
                // an empty key, Next returns 0 and indexing throws, which the catch turns into "".
                do
                {
                    nKeyPos = rand.Next(0, nLength);
                    if ((nKeyPos > cEncrKey.Length))
                    {
                        nKeyPos = (nKeyPos % nLength) + 1;
                    }
                } while(!(cEncrKey[nKeyPos] != ' '));
                
                for (int i=0;i<cString.Length;i++)
                {
                    // IndexOf returns the first match, so a character repeated in the key is
                    // always encoded from its first position.
                    if (cEncrKey.IndexOf(cString[i]) < 0)
                    {
                        cOut = cOut + cString[i];
                    }
                    else
                    {
                        nOutInd = (cEncrKey.IndexOf(cString[i]) + nKeyPos + i) % nLength;
                        if (nOutInd < 0)
                        {
                            nOutInd = nLength - 1;
                        }

                        cOut = cOut + cEncrKey[nOutInd];
                    }
                }
                // The appended marker character is what rkDecrypt later reads to recover the
                // offset.
                cOut = cOut + cEncrKey[nKeyPos];
                return cOut;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Reads the last character as the offset marker and sets nKeyPos to its key index plus
        /// one; a marker not in the key gives 0. It then strips the marker. Each remaining
        /// character found in the key moves back by i, by nKeyPos and by one more, and negative
        /// indexes wrap by adding the key length. Other characters pass through unchanged.
        /// </summary>
        public static string rkDecrypt(string cString, string cEncrKey)
        {
            try
            {
                string cOut = "";

                int nKeyPos;
                int nLength = cEncrKey.Length;
                int nOutInd;
                nKeyPos = cEncrKey.IndexOf(cString[cString.Length - 1]) + 1;

                cString = cString.Substring(0, cString.Length - 1);

                for (int i=0;i<cString.Length;i++)
                {
                    if (cEncrKey.IndexOf(cString.Substring(i, 1)) < 0)
                    {
                        cOut = cOut + cString.Substring(i, 1);
                    }
                    else
                    {
                        nOutInd = cEncrKey.IndexOf(cString[i]);
                        nOutInd = nOutInd - i - nKeyPos;
                        nOutInd--;
                        // Adding the length in a loop handles offsets more than one key length
                        // below zero, which a single addition would not.
                        while (nOutInd < 0)
                        {
                            nOutInd += nLength;
                        }

                        cOut = cOut + cEncrKey.Substring(nOutInd, 1);
                    }
                }
                return cOut;
            }
            catch
            {
                // Errors here, such as an empty input string, return a single space rather than
                // the "" that rkEncrypt returns.
                return " ";
            }
        }

        #region "rk111 Email - Encrypt, Decrypt methods"

        public static string cEmlKey = "YOUR_EMAIL_ENCRYPTION_KEY_HERE";

        #endregion


            #endregion
    }
}
