/*
 * Provides two kinds of reversible text transformation: AES-128 (CBC, PKCS7) for strings and
 * files, and a character substitution over a key alphabet. Strings come back as Base64, and
 * encrypted files hold Base64 text. Every AES path turns the key string into 16 bytes the same way
 * and uses them as both key and IV, so a reader must derive those bytes identically to the writer.
 * The public WFA_ methods check their inputs and then delegate to the private helpers or stream
 * the files. Failures come back as an empty string or false rather than as exceptions.
 */
using System;
using System.Data;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace LorbeDor.Class
{
    public class EncrDecrHandler
    {
        /// <summary>
        /// Folder for error logs. Only WFA_EncryptFile's catch writes to it; the other methods fail
        /// without logging.
        /// </summary>
        private string CmpPath = "";
        /// <summary>
        /// Key that GlobalClass's user-file and source-file helpers pass to WFA_EncryptFile and
        /// WFA_DecryptFile. Files written under one value can only be decrypted with the same
        /// value.
        /// </summary>
        public string EncryKey = "ENCRYPTION_KEY_PLACEHOLDER";

        public static string cEmlKey = "EMAIL_KEY_PLACEHOLDER";

        public EncrDecrHandler(string _CmpPath)
        {
            CmpPath = _CmpPath;
        }

        /// <summary>
        /// Encrypt text
        /// </summary>
        /// <returns>Encrypted string</returns>
        public string WFA_Encrypt(string textToEncr, string key)
        {
            // The guard counts characters, not UTF-8 bytes, and Encrypt keeps only the first 16
            // bytes, so keys that share their first 16 bytes encrypt alike. Whitespace-only text
            // returns "". A null text or key throws NullReferenceException, because these checks
            // run outside any try.
            if (textToEncr.Trim() == "" || key.Length < 16) { return ""; }
            return Encrypt(textToEncr, key);
        }

        /// <summary>
        /// Decrypt text
        /// </summary>
        /// <returns>Decrypted string</returns>
        public string WFA_Decrypt(string encryptedData, string key)
        {
            // Same guards as WFA_Encrypt. A string that is not valid Base64 ends in Decrypt's
            // catch and yields "".
            if (encryptedData.Trim() == "" || key.Length < 16) { return ""; }
            return Decrypt(encryptedData, key);
        }

        /// <summary>
        /// Encrypt file
        /// </summary>
        /// <returns>return true on success else false</returns>
        public bool WFA_EncryptFile(string srcFile, string destFile, string key)
        {
            try
            {

                if (key.Length < 16) { return false; }
                if (File.Exists(srcFile))
                {
                    using (RijndaelManaged rjm = new RijndaelManaged())
                    {
                        rjm.Mode = CipherMode.CBC;
                        rjm.Padding = PaddingMode.PKCS7;
                        rjm.KeySize = 128;
                        rjm.BlockSize = 128;
                        // Key fitting: the UTF-8 bytes are copied into a zero-filled 16-byte array
                        // and truncated if longer. A 20-byte key keeps its first 16 bytes. The
                        // 16-character guard above means zero padding never happens on this path.
                        byte[] bytes = Encoding.UTF8.GetBytes(key);
                        byte[] bytKey = new byte[16];
                        int len = bytes.Length;
                        if (len > bytKey.Length) { len = bytKey.Length; }
                        Array.Copy(bytes, bytKey, len);
                        rjm.Key = bytKey;
                        rjm.IV = bytKey;

                        // Write chain: bytes written to cs are encrypted, passed to cs1,
                        // Base64-encoded, and written to fs. Disposal runs innermost first, so cs
                        // flushes its final padded block into cs1 before cs1 emits its last Base64
                        // group and fs closes. Changing the nesting order would lose the tail of
                        // the output.
                        using (FileStream fs = new FileStream(destFile, FileMode.Create))
                        {
                         
                            using (CryptoStream cs1 = new CryptoStream(fs, new ToBase64Transform(), CryptoStreamMode.Write))
                            {            
                            using (ICryptoTransform ct = rjm.CreateEncryptor())
                            {
                                using (CryptoStream cs = new CryptoStream(cs1, ct, CryptoStreamMode.Write))
                                {
                                    using (FileStream inStream = new FileStream(srcFile, FileMode.Open))
                                    {
                                        StreamUtils.Copy(inStream, cs, new byte[4096]);
                                    }
                                }
                                      }
                                    }
                        }
                    }
                    // The plaintext source is deleted only after every stream has closed. Callers
                    // pass a temporary plaintext file, and this call removes it.
                    File.Delete(srcFile);
                        return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Any I/O or crypto error is logged to CmpPath and reported as false. The
                // destination file, already created by FileMode.Create, may remain partly written.
                GlobalClass.WriteLog(ex, LogType.Error, CmpPath);
                return false;
            }
        }

        /// <summary>
        /// Decrypt file
        /// </summary>
        /// <returns>return true on success else false</returns>
        public bool WFA_DecryptFile(string srcFile, string destFile, string key)
        {
            try
            {
                if (key.Length < 16) { return false; }
                if (File.Exists(srcFile))
                {
                    using (RijndaelManaged rjm = new RijndaelManaged())
                    {
                        rjm.Mode = CipherMode.CBC;
                        rjm.Padding = PaddingMode.PKCS7;
                        rjm.KeySize = 128;
                        rjm.BlockSize = 128;
                        byte[] bytes = Encoding.UTF8.GetBytes(key);
                        byte[] bytKey = new byte[16];
                        int len = bytes.Length;
                        if (len > bytKey.Length) { len = bytKey.Length; }
                        Array.Copy(bytes, bytKey, len);
                        rjm.Key = bytKey;
                        rjm.IV = bytKey;

                        // Read chain mirroring the write chain: file bytes are Base64-decoded by
                        // cs1, decrypted by cs, and the plaintext is copied to outStream. Bad
                        // Base64 or bad padding surfaces as an exception during the copy and
                        // becomes false, with nothing logged.
                        using (FileStream fs = new FileStream(srcFile, FileMode.Open))
                        {
                            using (FileStream outStream = new FileStream(destFile, FileMode.Create))
                            {
                                using (CryptoStream cs1 = new CryptoStream(fs, new FromBase64Transform(), CryptoStreamMode.Read))
                                {
                                using (ICryptoTransform ct = rjm.CreateDecryptor())
                                {
                                    using (CryptoStream cs = new CryptoStream(cs1, ct, CryptoStreamMode.Read))
                                    {
                                        StreamUtils.Copy(cs, outStream, new byte[4096]);
                                    }
                                }

                            }
                            }
                        }
                    }
                    // The encrypted source is kept; callers delete the plaintext output themselves
                    // once it has been read.
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Single-shot encryption: the UTF-8 text goes through one TransformFinalBlock call and the
        /// ciphertext is Base64-encoded. Any exception returns "".
        /// </summary>
        private string Encrypt(string textToEncr, string key)
        {
            try
            {
                RijndaelManaged rjm = new RijndaelManaged();
                rjm.Mode = CipherMode.CBC;
                rjm.Padding = PaddingMode.PKCS7;
                rjm.KeySize = 128;
                rjm.BlockSize = 128;
                byte[] bytes = Encoding.UTF8.GetBytes(key);
                byte[] bytKey = new byte[16];
                int len = bytes.Length;
                if (len > bytKey.Length) { len = bytKey.Length; }
                Array.Copy(bytes, bytKey, len);
                rjm.Key = bytKey;
                rjm.IV = bytKey;
                ICryptoTransform ct = rjm.CreateEncryptor();
                byte[] txt = System.Text.Encoding.UTF8.GetBytes(textToEncr);
                return Convert.ToBase64String(ct.TransformFinalBlock(txt, 0, txt.Length));
            }
            catch { return ""; }
        }

        /// <summary>
        /// Static, unlike Encrypt, but it derives the same 16 bytes. Base64 decoding runs first, so
        /// malformed input goes straight to the catch and returns "".
        /// </summary>
        private static string Decrypt(string textToDecr, string key)
        {
            try
            {
                RijndaelManaged rjm = new RijndaelManaged();
                rjm.Mode = CipherMode.CBC;
                rjm.Padding = PaddingMode.PKCS7;
                rjm.KeySize = 128;
                rjm.BlockSize = 128;
                byte[] bytIn = Convert.FromBase64String(textToDecr);
                byte[] bytes = Encoding.UTF8.GetBytes(key);
                byte[] bytKey = new byte[16];
                int len = bytes.Length;
                if (len > bytKey.Length) { len = bytKey.Length; }
                Array.Copy(bytes, bytKey, len);
                rjm.Key = bytKey;
                rjm.IV = bytKey;
                byte[] bytOut = rjm.CreateDecryptor().TransformFinalBlock(bytIn, 0, bytIn.Length);
                return Encoding.UTF8.GetString(bytOut);
            }
            catch { return ""; }
        }


        /// <summary>
        /// Picks a random offset r at a key position whose character is not a space. Each input
        /// character found in the key is then replaced by the key character at (its first index + r
        /// + i) mod key length. Characters not in the key pass through, and the key character at r
        /// is appended. Example: key "ABCDE", r = 1, input "BA": B gives (1+1+0)%5 = 2 → C, A gives
        /// (0+1+1)%5 = 2 → C, output "CCB". The key must contain a non-space character. An empty
        /// key throws inside the try and returns "".
        /// </summary>
        public static string rkEncrypt(string cString, string cEncrKey)
        {
            try
            {
                string returnString = "";
                int nRandomNum = 0;
                int nEkLength = cEncrKey.Length;
                int nPlace;
                Random ramd = new Random();
                do
                {
                    nRandomNum = ramd.Next(0, nEkLength);
                    if (nRandomNum > cEncrKey.Length)
                    {
                        nRandomNum = (nRandomNum % nEkLength) + 1;
                    }
                } while (cEncrKey[nRandomNum] == ' ');
                for (int i = 0; i < cString.Length; i++)
                {
                    if (cEncrKey.IndexOf(cString[i]) < 0)
                    {
                        returnString += cString[i];
                    }
                    else
                    {
                        // IndexOf returns the first occurrence, so a repeated key character always
                        // maps from its earliest position.
                        nPlace = (cEncrKey.IndexOf(cString[i]) + nRandomNum + i) % nEkLength;
                        if (nPlace < 0) { nPlace = nEkLength - 1; }
                        returnString += cEncrKey[nPlace];
                    }
                }
                returnString += cEncrKey[nRandomNum];
                return returnString;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Takes the key index of the last character plus one as the offset and strips that
        /// character. For each other key character it subtracts the position i, that offset and one
        /// more from its key index, adds the key length until the result is non-negative, and takes
        /// the key character there. Characters outside the key pass through. Empty input throws on
        /// cString[-1], and the catch returns a single space rather than "".
        /// </summary>
        public static string rkDecrypt(string cString, string cEncrKey)
        {
            try
            {
                string returnString = "";
                int nRandomNum = 0;
                int nEkLength = cEncrKey.Length;
                int nPlace;
                nRandomNum = cEncrKey.IndexOf(cString[cString.Length - 1]) + 1;
                cString = cString.Substring(0, cString.Length - 1);
                for (int i = 0; i < cString.Length; i++)
                {
                    if (cEncrKey.IndexOf(cString.Substring(i, 1)) < 0)
                    {
                        returnString += cString.Substring(i, 1);
                    }
                    else
                    {
                        nPlace = cEncrKey.IndexOf(cString[i]);
                        nPlace = nPlace - i - nRandomNum;
                        nPlace = nPlace - 1;
                        while (nPlace < 0)
                        {
                            nPlace += nEkLength;
                        }
                        returnString += cEncrKey.Substring(nPlace, 1);
                    }
                }
                return returnString;
            }
            catch
            {
                return " ";
            }
        }
    }
}
