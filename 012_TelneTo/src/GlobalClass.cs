/*
 * Shared static services: an append-only log file that remembers the last error, a process-wide
 * progress dialog, a key-driven character substitution pair used for authentication, and helpers
 * that check name resolution and download a file whose address is fetched from a web endpoint.
 * Errors logged here also set _lastError, which MR.GetLastError hands back to callers. Every
 * public method catches its own exceptions, and the non-void ones signal failure by returning
 * false, an empty string or a single space.
 */
using System;
using System.Net;

using TelneTo.Class;

namespace TelneTo
{
    public class GlobalClass
    {
        public enum LogType
        {
            Error,
            Info
        }

        /// <summary>
        /// Holds the message of the latest Error entry from either WriteLog overload; Info entries
        /// leave it unchanged.
        /// </summary>
        public static string _lastError = "";
        public static DDialog ddl = new DDialog("");

        public static void WriteLog(Exception ex, LogType lt)
        {
            try
            {
                if (ex == null)
                    return;

                if (lt == LogType.Error)
                    _lastError = ex.Message;

                // The relative name resolves against the process's current directory; AppendText
                // creates the file when it is missing, and each call opens and closes it again.
                using (System.IO.StreamWriter w = System.IO.File.AppendText("Logfile.log"))
                {
                    switch (lt)
                    {
                        case LogType.Error:
                            w.WriteLine("{0}\t{1}\t{2}\t", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"), "[***ERROR***]", ex.Message + " ## " + (string.IsNullOrEmpty(ex.StackTrace) ? "" : ex.StackTrace));
                            break;

                        case LogType.Info:
                            w.WriteLine("{0}\t{1}\t{2}\t", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"), "[***INFO***]", ex.Message);
                            break;

                        default:
                            break;
                    }
                }
            }
            catch { }
        }

        public static void WriteLog(string ldata, LogType lt)
        {
            try
            {
                if (lt == LogType.Error)
                    _lastError = ldata;

                using (System.IO.StreamWriter w = System.IO.File.AppendText("Logfile.log"))
                {
                    switch (lt)
                    {
                        case LogType.Error:
                            w.WriteLine("{0}\t{1}\t{2}\t", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"), "[***ERROR***]", ldata);
                            break;

                        case LogType.Info:
                            w.WriteLine("{0}\t{1}\t{2}\t", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"), "[***INFO***]", ldata);
                            break;

                        default:
                            break;
                    }
                }
            }
            catch { }
        }

        #region Authentication Encryption Methods

        public static string enkey = "1234567890123456";
        public static string cAuthKey = "031VZUQPMLHJGDEB8A6YXTWSONKFC4R2I975";
        public static string cEmlKey = "1'Sw[Ls\\Hn)Di$Fe8CZ3<z;Ou{Jq- l^Bg@Ea6?V,QxM+(hAc9Y4T]v|Koj&f7>2:R}rm%d.yPt~I_k!b5W0G*#Np/U=X";

        /// <summary>
        /// Replaces each character found in the key with the key character shifted forward by a
        /// random offset plus the character's position, wrapping modulo the key length, and copies
        /// other characters unchanged; the key character at the offset is appended last. Example
        /// with a 10-character key and offset 3: a character at key index 8 in position 2 becomes
        /// key[(8+3+2)%10] = key[3]. Any exception, including an empty key, returns "".
        /// </summary>
        public static string rkEncrypt(string cString, string cEncrKey)
        {
            try
            {
                string cEncrypted = "";
                int nRand;
                int nIndex;
                int nKeyLen = cEncrKey.Length;

                var objRan = new Random();
                do
                {
                    // Draws an offset in [0, key length) and repeats while the key character at
                    // that offset is a space.
                    nRand = objRan.Next(0, nKeyLen);
                    if (nRand > cEncrKey.Length)
                    {
                        nRand = (nRand % nKeyLen) + 1;
                    }
                } while (cEncrKey[nRand] == ' ');

                for (int i = 0; i < cString.Length; i++)
                {
                    if (cEncrKey.IndexOf(cString[i]) < 0)
                    {
                        cEncrypted += cString[i];
                    }
                    else
                    {
                        nIndex = (cEncrKey.IndexOf(cString[i]) + nRand + i) % nKeyLen;
                        if (nIndex < 0)
                            nIndex = nKeyLen - 1;
                        cEncrypted += cEncrKey[nIndex];
                    }
                }
                cEncrypted += cEncrKey[nRand];

                return cEncrypted;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Reads the offset from the last character (its key index plus one), drops that character,
        /// then moves each key character back by its position, that offset and one more, adding the
        /// key length until the index is non-negative; characters absent from the key pass through.
        /// Example with a 10-character key and a trailing character at index 3 (offset 4): key[9]
        /// at position 2 maps to 9-2-4-1 = 2. Empty input or any exception returns a single space.
        /// </summary>
        public static string rkDecrypt(string cString, string cEncrKey)
        {
            try
            {
                string cDecrypted = "";
                int nIndex;
                int nKeyLen = cEncrKey.Length;
                nIndex = cEncrKey.IndexOf(cString[cString.Length - 1]) + 1;
                cString = cString.Substring(0, cString.Length - 1);

                for (int i = 0; i < cString.Length; i++)
                {
                    if (cEncrKey.IndexOf(cString.Substring(i, 1)) < 0)
                    {
                        cDecrypted += cString.Substring(i, 1);
                    }
                    else
                    {
                        int nOldInd = cEncrKey.IndexOf(cString[i]);
                        int nNewInd = nOldInd - i - nIndex;
                        nNewInd = nNewInd - 1;
                        while (nNewInd < 0)
                        {
                            nNewInd = nNewInd + nKeyLen;
                        }
                        cDecrypted += cEncrKey.Substring(nNewInd, 1);
                    }
                }
                return cDecrypted;
            }
            catch
            {
                return " ";
            }
        }

        #endregion Authentication Encryption Methods

        #region Download URL

        public enum ExportType
        {
            Excel = 1,
            Json = 2,
            Csv = 3
        }

        /// <summary>
        /// Treats a successful DNS lookup of a fixed host as connectivity; a failed lookup is
        /// logged as an error and returns false.
        /// </summary>
        public static bool HasConnection()
        {
            try
            {
                Dns.GetHostEntry("www.vendor.example"); // Check For Internet Connection
                return true;
            }
            catch (Exception ex)
            {
                WriteLog(ex, LogType.Error);
                return false;
            }
        }

        /// <summary>
        /// Returns the body of a GET to a fixed endpoint with the code appended, which callers use
        /// as a download address; no connection, an empty code or any failure gives "".
        /// </summary>
        public static string GetDownLoadURL(string UCode)
        {
            try
            {
                if (!HasConnection()) // No Internet Connection
                    return "";

                if (UCode == "")
                    return "";

                WebClient wc = new WebClient();
                return wc.DownloadString("https://vendor.example/GetInfo/GetInfo/URL/P002/" + UCode);
            }
            catch (Exception ex)
            {
                WriteLog(ex, LogType.Error);
                return "";
            }
        }

        /// <summary>
        /// Connectivity is checked here and again inside GetDownLoadURL; an empty address returns
        /// false before any download, and exceptions here return false without being logged.
        /// </summary>
        public static bool GetDownLoadFile(string Ucode, string FilePath)
        {
            try
            {
                if (HasConnection() == true)
                {
                    string URL = GetDownLoadURL(Ucode);

                    if (URL == "")
                        return false;

                    // Download File
                    using (var client = new WebClient())
                    {
                        client.DownloadFile(URL, FilePath);
                    }
                    return true;
                }
                else // No Internet Connection
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion Download URL
    }
}
