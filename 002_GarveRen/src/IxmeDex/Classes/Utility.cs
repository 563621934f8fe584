/*
 * Holds two string ciphers and a file cipher. rkEncrypt and rkDecrypt move each character found in
 * a key string to another position in that key, using a random offset whose key character is
 * appended at the end; characters not in the key pass through unchanged. The WFA methods use
 * Rijndael in CBC mode with PKCS7 padding and a 128-bit key and block. The 16 key bytes are the
 * first 16 UTF-8 bytes of the key string, and the same bytes serve as IV; strings travel as Base64
 * and files as Base64 text. Most failures come back as "", " " or false rather than as exceptions.
 */
using System;
using System.Text;
using System.IO;
using ICSharpCode.SharpZipLib.Core;

namespace IxmeDex.Classes
{
  public  class Utility
    {
        #region Encrypt & Decrypt
        /// <summary>
        /// Example with key "ABCDE" and offset 1, text "CA": 'C' (index 2) at i=0 goes to
        /// (2+1+0)%5=3, 'D'; 'A' (index 0) at i=1 goes to (0+1+1)%5=2, 'C'; the offset character
        /// 'B' is appended, giving "DCB". Any exception, such as an empty key failing at
        /// cEncrKey[0], returns "".
        /// </summary>
        public static string rkEncrypt(string cString, string cEncrKey)
        {
            try
            {
                String lcEncStr = "";
                Int32 lnpos = 0;
                Int32 lcEncKeyLen = cEncrKey.Length;
                Int32 lcnewpos;
                //find random number

                Random myrandom = new Random();
                // The offset is picked at random and picked again while the key character at it is
                // a space, so the appended marker is never a space and the same text can encrypt
                // differently on each call.
                do
                {
                    lnpos = myrandom.Next(0, lcEncKeyLen);
                    if (lnpos > cEncrKey.Length)
                        lnpos = (lnpos % lcEncKeyLen) + 1;
                } while (cEncrKey[lnpos] == ' ');

                // i counts every character, including those copied through unchanged, so the shift
                // depends on absolute position in the text.
                for (int i = 0; i < cString.Length; i++)
                {
                    if (cEncrKey.IndexOf(cString[i]) < 0)
                    {
                        //append without encrypted
                        lcEncStr += cString[i];
                        continue;
                    }
                    lcnewpos = (cEncrKey.IndexOf(cString[i]) + lnpos + i) % lcEncKeyLen;
                    if (lcnewpos < 0)
                        lcnewpos = lcEncKeyLen - 1;

                    //append to encrypted string
                    lcEncStr += cEncrKey[lcnewpos];
                }
                // Append random char to decrypted the string
                lcEncStr += cEncrKey[lnpos];

                return lcEncStr;
            }
            catch
            {
                return "";
            }
        }//rkEncrypt

        /// <summary>
        /// Takes the offset as the key index of the last character plus one and drops that
        /// character. For each remaining key character it takes the key index minus i, minus the
        /// offset, minus one, and adds the key length until the result is non-negative. Characters
        /// not in the key are copied as they are.
        /// </summary>
        public static string rkDecrypt(string cString, string cEncrKey)
        {
            try
            {
                String lcDecStr = "";
                Int32 lnpos;
                Int32 lcEncKeyLen = cEncrKey.Length;

                // An empty cString makes this index throw, and the catch then returns a single
                // space, not an empty string.
                lnpos = cEncrKey.IndexOf(cString[cString.Length - 1]) + 1;
                cString = cString.Substring(0, cString.Length - 1);
                for (int i = 0; i < cString.Length; i++)
                {
                    if (cEncrKey.IndexOf(cString.Substring(i, 1)) < 0)
                    {
                        //append without encrypted
                        lcDecStr += cString.Substring(i, 1);
                        continue;
                    }
                    Int32 lcnewpos = cEncrKey.IndexOf(cString[i]);
                    lcnewpos = lcnewpos - i - lnpos;
                    lcnewpos--;
                    // This is a loop rather than a single addition because index - i - offset - 1
                    // can fall several key lengths below zero once i grows past the key length.
                    while (lcnewpos < 0)
                        lcnewpos = lcnewpos + lcEncKeyLen;
                    //append to encrypted string
                    lcDecStr += cEncrKey.Substring(lcnewpos, 1);
                }
                return lcDecStr;
            }
            catch
            {
                return " ";
            }
        }//rkDecrypt
        #endregion
        #region WFA_Encryption
        /// <summary>
        /// Encrypt Text to String
        /// </summary>
        public static string WFA_Encrypt(string textToEncr, string key)
        {
            // Blank or whitespace-only text and keys under 16 characters give "" without any
            // encryption; a failure inside Encrypt also gives "", so "" covers both cases.
            if (textToEncr.Trim() == "" || key.Length < 16)
                return "";
            return Encrypt(textToEncr, key);
        }
        public static string WFA_Decrypt(string encryptedData, string key)
        {
            // Same guard as WFA_Encrypt; Decrypt also returns "" for input that is not Base64 or
            // that fails the padding check.
            if (encryptedData.Trim() == "" || key.Length < 16)
                return "";
            return Decrypt(encryptedData, key);
        }
        /// <summary>
        /// Writes srcFile to destFile encrypted as Base64 text and then deletes srcFile. It returns
        /// false without touching files when the key is under 16 characters or srcFile is missing,
        /// and it logs any exception and returns false.
        /// </summary>
        public static bool WFA_EncryptFile(string srcFile, string destFile, string key)
        {
            try
            {
                if (key.Length >= 16)
                {
                    if (File.Exists(srcFile))
                    {
                        using (System.Security.Cryptography.RijndaelManaged rijndael = new System.Security.Cryptography.RijndaelManaged())
                        {
                            rijndael.Mode = System.Security.Cryptography.CipherMode.CBC;
                            rijndael.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
                            rijndael.KeySize = 128;
                            rijndael.BlockSize = 128;
                            // A key of 16 or more characters yields at least 16 UTF-8 bytes, so
                            // the array is filled from the key and later bytes are ignored; for
                            // example, two 20-character ASCII keys that share their first 16
                            // characters act as the same key.
                            byte[] sourceBytes = System.Text.Encoding.UTF8.GetBytes(key);
                            byte[] fixedBytes = new byte[16];
                            int sourceCopyLen = sourceBytes.Length;
                            if (sourceCopyLen > fixedBytes.Length)
                                sourceCopyLen = fixedBytes.Length;
                            Array.Copy(sourceBytes, fixedBytes, sourceCopyLen);
                            rijndael.Key = fixedBytes;
                            // The same 16 bytes are set as IV, so decryption must derive the IV
                            // the same way, as every WFA method here does.
                            rijndael.IV = fixedBytes;
                            //Setup the File streams as usual
                            using (FileStream DestinationFileStream = new FileStream(destFile, FileMode.Create))
                            {
                                // The streams are layered file <- Base64 <- Rijndael: bytes read
                                // from srcFile are encrypted, then Base64-encoded, then written.
                                // Disposing the inner stream first flushes the final padded block
                                // through the Base64 stream before the file closes.
                                using (System.Security.Cryptography.CryptoStream CryptoStreams = new System.Security.Cryptography.CryptoStream(DestinationFileStream,
                                    new System.Security.Cryptography.ToBase64Transform(), System.Security.Cryptography.CryptoStreamMode.Write))
                                {
                                    using (var encryptor = rijndael.CreateEncryptor())
                                    {
                                        using (System.Security.Cryptography.CryptoStream cryptostream = new System.Security.Cryptography.CryptoStream(CryptoStreams, encryptor, System.Security.Cryptography.CryptoStreamMode.Write))
                                        {
                                            using (FileStream sourceFileStream = new FileStream(srcFile, FileMode.Open))
                                            {
                                                // Copy the stream and encrypt
                                                StreamUtils.Copy(sourceFileStream, cryptostream, new byte[4096]);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Runs only after every stream has closed, so srcFile is removed only when
                        // the encrypted file was fully written; an exception before this point
                        // leaves srcFile in place.
                        File.Delete(srcFile);
                        return true;
                    }
                    return false;
                }
                return false;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex);
                return false;
            }
        }
        /// <summary>
        /// Reverses the file layering: srcFile is read through Base64 decoding and then Rijndael
        /// decryption, and the plaintext is copied to destFile. srcFile is kept, and exceptions are
        /// swallowed without logging and return false.
        /// </summary>
        public static bool WFA_DecryptFile(string srcFile, string destFile, string key)
        {
            try
            {
                if (key.Length >= 16)
                {
                    if (File.Exists(srcFile))
                    {
                        using (System.Security.Cryptography.RijndaelManaged rijndael = new System.Security.Cryptography.RijndaelManaged())
                        {
                            rijndael.Mode = System.Security.Cryptography.CipherMode.CBC;
                            rijndael.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
                            rijndael.KeySize = 128;
                            rijndael.BlockSize = 128;
                            byte[] sourceBytes = System.Text.Encoding.UTF8.GetBytes(key);
                            byte[] fixedBytes = new byte[16];
                            int sourceCopyLen = sourceBytes.Length;
                            if (sourceCopyLen > fixedBytes.Length)
                                sourceCopyLen = fixedBytes.Length;
                            Array.Copy(sourceBytes, fixedBytes, sourceCopyLen);
                            rijndael.Key = fixedBytes;
                            rijndael.IV = fixedBytes;
                            //Set up the file streams
                            using (FileStream SourceStream = new FileStream(srcFile, FileMode.Open))
                            {
                                // FileMode.Create creates or truncates destFile before any
                                // decryption happens, so a failure partway through can leave it
                                // partly written.
                                using (FileStream DestinationStream = new FileStream(destFile, FileMode.Create))
                                {
                                    //Setup the algorithm.
                                    using (System.Security.Cryptography.CryptoStream cryptostream = new System.Security.Cryptography.CryptoStream(SourceStream, new System.Security.Cryptography.FromBase64Transform(), System.Security.Cryptography.CryptoStreamMode.Read))
                                    {
                                        //Finally, setup the CryptoStream. We use Read as we're Decrypting
                                        using (var decryptor = rijndael.CreateDecryptor())
                                        {
                                            using (System.Security.Cryptography.CryptoStream CryptoStreams = new System.Security.Cryptography.CryptoStream(cryptostream, decryptor, System.Security.Cryptography.CryptoStreamMode.Read))
                                            {
                                                //Read out the stream, that will decrypt it
                                                StreamUtils.Copy(CryptoStreams, DestinationStream, new byte[4096]);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        return true;
                    }
                    return false;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Encrypts the text's UTF-8 bytes in one TransformFinalBlock call and returns Base64.
        /// PKCS7 pads to whole 16-byte blocks, so 5 bytes of text give one 16-byte block (24 Base64
        /// characters) and 16 bytes give 32 bytes (44 characters).
        /// </summary>
        private static string Encrypt(string textToEncr, string key)
        {
            try
            {
                System.Security.Cryptography.RijndaelManaged rijndael = new System.Security.Cryptography.RijndaelManaged();
                rijndael.Mode = System.Security.Cryptography.CipherMode.CBC;
                rijndael.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
                rijndael.KeySize = 128;
                rijndael.BlockSize = 128;
                byte[] sourceBytes = System.Text.Encoding.UTF8.GetBytes(key);
                byte[] fixedBytes = new byte[16];
                int sourceCopyLen = sourceBytes.Length;
                if (sourceCopyLen > fixedBytes.Length)
                    sourceCopyLen = fixedBytes.Length;
                Array.Copy(sourceBytes, fixedBytes, sourceCopyLen);
                rijndael.Key = fixedBytes;
                rijndael.IV = fixedBytes;
                System.Security.Cryptography.ICryptoTransform encryptor = rijndael.CreateEncryptor();
                byte[] dataBytes = System.Text.Encoding.UTF8.GetBytes(textToEncr);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(dataBytes, 0, dataBytes.Length));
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
                // Invalid Base64 throws here and, like a failed padding check during decryption,
                // ends in the catch that returns "".
                byte[] encryptedBytes = Convert.FromBase64String(textToDecr);
                System.Security.Cryptography.RijndaelManaged rijndael = new System.Security.Cryptography.RijndaelManaged();
                rijndael.Mode = System.Security.Cryptography.CipherMode.CBC;
                rijndael.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
                rijndael.KeySize = 128;
                rijndael.BlockSize = 128;
                byte[] sourceBytes = System.Text.Encoding.UTF8.GetBytes(key);
                byte[] fixedBytes = new byte[16];
                int sourceCopyLen = sourceBytes.Length;
                if (sourceCopyLen > fixedBytes.Length)
                    sourceCopyLen = fixedBytes.Length;
                Array.Copy(sourceBytes, fixedBytes, sourceCopyLen);
                rijndael.Key = fixedBytes;
                rijndael.IV = fixedBytes;
                System.Security.Cryptography.ICryptoTransform decryptor = rijndael.CreateDecryptor();
                byte[] plainBytes = decryptor.TransformFinalBlock(encryptedBytes, 0, encryptedBytes.Length);
                return System.Text.Encoding.UTF8.GetString(plainBytes);
            }
            catch
            {
                return "";
            }
        }
        #endregion

    }
}
