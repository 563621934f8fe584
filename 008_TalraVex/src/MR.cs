/*
 * Wraps one shared Telegram session object behind static methods that return 1 for success or 0
 * for failure and save failure text in a static error string. Login and SendTG both check that a
 * host name resolves. They then make sure the Telegram native libraries are present, fetching and
 * unpacking a zip from an update server if any is missing. Next they create the shared session
 * object if none exists, rooted in either the temp folder or the application folder. Logout and
 * ResetSession drop that object, and ResetSession also deletes its session folder. GetLastError
 * joins the session object's own error with the saved one.
 */
using System;
using System.IO;
using TdApi = Telegram.Td.Api;
using System.Windows.Forms;
using System.Security.Cryptography;
using Ionic.Zip;
using System.Net;
using ControlLibrary;

namespace TalraVex
{
    /// <summary>
    /// All members are static, so every caller in the process works with the same objTG and the
    /// same lError.
    /// </summary>
    public class MR
    {
        ///<summary>
        ///<para>Login function</para>
        ///<para>First call to open telegram session</para>
        ///<para>After succesfully login Telegram will send OTP in Telegram APP</para>
        ///<para>Return "0" for failed and "1" for success</para>
        /// </summary>
        /// <param name="mobileNo">User Mobile Number</param>
        /// <param name="sessionType">User session type ("0" - Temp location "1" - Module location)</param>
        /// <returns>0 for failed and 1 for success</returns>
        public static int Login(string mobileNo, int sessionType)
        {
            // result stays 0 unless objTG.LogIn() returns true; every failure path returns 0 early
            // after setting lError.
            var result = 0;
            try
            {
                // The reachability check comes first, so no library download and no session
                // creation is tried while offline.
                if (Internet() != 1)
                {
                    lError = "Internet is not available. Please check your Internet connection.";
                    return 0;
                }

                if (String.IsNullOrWhiteSpace(mobileNo))
                {
                    lError = "Mobile number is empty.";
                    return result;
                }

                lError = "";
                CheckTDLib();

                // An existing session object is reused as it is, so mobileNo and sessionType only
                // matter on the first call. For example, a second Login with a different number
                // logs in the session built for the first number.
                if (objTG == null)
                {
                    objTG = new TelegramHelper(mobileNo, sessionType == 0 ? Path.GetTempPath() : Application.StartupPath);
                }

                if (objTG.LogIn())
                {
                    result = 1;
                }
                else
                {
                    // The helper's error is copied before objTG is cleared, because GetLastError
                    // can read objTG.LastError only while the object exists. The next call then
                    // builds a new helper.
                    lError = objTG.LastError;
                    objTG = null;
                    return 0;
                }
            }
            catch (Exception ex)
            {
                lError = ex.Message;
                return 0;
            }

            return result;
        }

        /// <summary>
        ///<para>Is session connected</para>
        ///<para>Return "0" for failed and "1" for success</para>
        /// </summary>       
        /// <returns>0 for failed and 1 for success</returns>
        public static int IsConnected()
        {
            // Returns 0 both when no session object exists and when the helper reports that it is
            // not connected.
            if (objTG != null)
            {
                if (!objTG.IsConnected())
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                return 0;
            }
        }

        ///<summary>
        ///<para>Send Text, Normal File or Encrypted File</para> 
        ///<para>Return "0" for failed and "1" for success</para>
        /// </summary>
        /// <param name="msgType">Message Type only "1" for send text meassage</param>
        /// <param name="mobileNo">Customer that you want to sent message</param>
        /// <param name="msg">Message content</param>
        /// <param name="registeredMobile">Mobile number that you did authrizaed in Telegram</param>
        /// <param name="sessionType">User session type ("0" - Temp location "1" - Module location)</param>
        /// <returns>0 for failed and 1 for success</returns>
        public static int SendTG(int msgType, string mobileNo, string msg, string registeredMobile, int sessionType)
        {
            try
            {
                // Unlike Login, lError is cleared before the reachability check rather than after
                // the input checks.
                lError = "";
                if (Internet() != 1)
                {
                    lError = "Internet is not available. Please check your Internet connection.";
                    return 0;
                }
                CheckTDLib();

                if (String.IsNullOrWhiteSpace(registeredMobile))
                {
                    lError = "Telegram Mobile number is empty.";
                    return 0;
                }

                if (String.IsNullOrWhiteSpace(mobileNo))
                {
                    lError = "Mobile number is empty.";
                    return 0;
                }

                // A helper built here skips the LogIn call that Login makes, and the send goes
                // straight ahead on it.
                if (objTG == null)
                {
                    objTG = new TelegramHelper(registeredMobile, sessionType == 0 ? Path.GetTempPath() : Application.StartupPath);
                }

                // SendTelegram signals success only with the string "1". Any other string is kept
                // as the error text.
                var result = objTG.SendTelegram(msgType, mobileNo, msg);
                if (result == "1")
                {
                    return 1;
                }
                else
                {
                    lError = result;
                    return 0;
                }
            }
            catch (Exception ex)
            {
                lError = ex.Message;
                return 0;
            }
        }

        ///<summary>
        ///<para>LogOut current session </para>
        ///</summary>
        public static void Logout()
        {
            try
            {
                lError = "";
                if (objTG != null)
                {
                    // objTG is cleared only if LogOut returns normally. If it throws, the object
                    // stays set and the message goes to lError.
                    objTG.LogOut();
                    objTG = null;
                }
            }
            catch (Exception ex)
            {
                lError = ex.Message;
            }
        }

        ///<summary>
        ///<para>Last error message encounter</para> 
        /// </summary>
        public static string GetLastError()
        {
            // Each call puts the helper's LastError and a newline in front of the saved text and
            // stores the result back into lError. A second call therefore repeats the helper's
            // error, and with no helper the result starts with an empty line.
            lError = (objTG == null ? "" : objTG.LastError) + Environment.NewLine + lError;
            return lError;
        }

        /// <summary>
        /// Logs out any current session and then deletes the td_miracle folder with all its
        /// contents. Returns 1 only if the deletion succeeds. A missing folder makes
        /// Directory.Delete throw, so the method returns 0 with that message.
        /// </summary>
        public static int ResetSession(int sessionType)
        {
            try
            {
                lError = "";
                if (objTG != null)
                {
                    objTG.LogOut();
                    objTG = null;
                }

                // Any nonzero sessionType picks the application folder, the same choice Login and
                // SendTG make when creating the helper.
                if (sessionType == 0)
                {
                    Directory.Delete(Path.Combine(Path.GetTempPath(), "td_miracle"), true);
                }
                else
                {
                    Directory.Delete(Path.Combine(Application.StartupPath, "td_miracle"), true);
                }
                return 1;
            }
            catch (Exception ex)
            {
                lError = ex.Message;
                return 0;
            }
        }

        private static void CheckTDLib()
        {
            // fw is set to null first because the lambda captures fw inside its own initializer,
            // and C# requires the variable to be definitely assigned before that.
            FrmWait fw = null;
            fw = new FrmWait("Please wait...", "", WaitImages.FacebookWait, () =>
            {
                // canClose is held false while the work runs and set back to true afterwards,
                // including after a caught exception.
                fw.canClose = false;
                try
                {
                    // These relative paths are checked against the current working directory,
                    // while extraction writes to Application.StartupPath. A download starts if any
                    // one of the four files is missing.
                    if (!File.Exists("Telegram.Td.dll") || !File.Exists("zlib1.dll") || !File.Exists("libssl-1_1.dll") || !File.Exists("libcrypto-1_1.dll"))
                    {
                        // DownloadMZip returns either a path or "2" when the cached zip already
                        // matches, and neither starts with ERROR. Extraction therefore runs in
                        // both cases, always from MReport\TELEGRAM.zip and not from the returned
                        // value.
                        if (!DownloadMZip("TELEGRAM").StartsWith("ERROR"))
                        {
                            string MSFile = Path.Combine(Application.StartupPath, "MReport", "TELEGRAM.zip");
                            if (File.Exists(MSFile))
                            {
                                var LIBSZip = ZipFile.Read(MSFile);
                                LIBSZip.ExtractAll(Application.StartupPath, ExtractExistingFileAction.OverwriteSilently);
                                LIBSZip.Dispose();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Failures here are only saved in lError. CheckTDLib reports nothing to its
                    // caller, so Login and SendTG go on to create the helper anyway.
                    lError = ex.Message;
                }
                fw.canClose = true;
            });
            using (fw)
            {
                // ShowDialog blocks the caller until the form closes. The using block disposes the
                // form afterwards.
                fw.ShowDialog();
            }
        }
        /// <summary>
        /// Returns the full path of a newly downloaded zip whose SHA1 matches, "2" when the cached
        /// copy already matches, or text starting with "ERROR=".
        /// </summary>
        private static string DownloadMZip(string dwndCode)
        {
            string fileName = "ERROR=";
            try
            {
                string nUrl = "";
                // TGUPDATETEST.txt in the working directory holds the base URL of an update server to ask in
                // place of the fixed one (a test server on this machine).
                nUrl = OpenURL(File.Exists("TGUPDATETEST.txt") ? File.ReadAllText("TGUPDATETEST.txt").Trim() + "GetInfo/GetInfo/URL/APP002/U0002" : "https://www.vendor-updates.example/GetInfo/GetInfo/URL/APP002/U0002");
                // An empty reply and an ERROR-prefixed reply are both treated as having no base
                // URL.
                if (nUrl == "" || nUrl.StartsWith("ERROR"))
                {
                    return "ERROR=Web URL Not Found!" + Environment.NewLine + "Please check internet connection.";
                }

                // The suffix is appended directly to the server's reply, with no separator added
                // between them.
                nUrl = nUrl + "MAutoBUILD/MABUILD/FILE/";
                if (!Directory.Exists(Path.Combine(Application.StartupPath, "MReport")))
                {
                    Directory.CreateDirectory(Path.Combine(Application.StartupPath, "MReport"));
                }
                string Info = OpenURLPost(nUrl + "Info/" + dwndCode + ".zip/MZIP/0");
                if (!string.IsNullOrWhiteSpace(Info) && !Info.StartsWith("ERROR"))
                {
                    // Quotes are removed and the text is split on '#'. Exactly two parts are
                    // needed, and only the second, a hex SHA1 digest, is used. For example,
                    // "\"a.zip#ab12\"" becomes ["a.zip", "ab12"], and "AB12" is compared.
                    string[] Info1 = Info.Replace("\"", "").Split('#');
                    if (Info1.Length == 2)
                    {
                        // The cached zip is reused only when its upper-case digest equals the
                        // server's upper-cased digest.
                        if (File.Exists(Path.Combine(Application.StartupPath, "MReport", dwndCode + ".zip")) && String.Compare(Info1[1].ToUpper(), StringHash(File.ReadAllBytes(Path.Combine(Application.StartupPath, "MReport", dwndCode + ".zip")))) == 0)
                        {
                            //File already exist
                            fileName = "2";
                        }
                        else
                        {
                            // DownloadFile lets exceptions escape. The outer catch turns them into
                            // "ERROR=" followed by the message.
                            DownloadFile(nUrl + "DownloadStaticFile/MZip@0@" + dwndCode + ".zip", Path.Combine(Application.StartupPath, "MReport", dwndCode + ".zip"));
                            if (File.Exists(Path.Combine(Application.StartupPath, "MReport", dwndCode + ".zip")))
                            {
                                string downloadedHash = StringHash(File.ReadAllBytes(Path.Combine(Application.StartupPath, "MReport", dwndCode + ".zip")));
                                if (downloadedHash != "" && String.Compare(Info1[1].ToUpper(), downloadedHash) == 0)
                                {
                                    fileName = Path.Combine(Application.StartupPath, "MReport", dwndCode + ".zip");
                                }
                                else
                                {
                                    // A file whose digest is empty or does not match is deleted,
                                    // so the next call downloads it again instead of reusing it.
                                    File.Delete(Path.Combine(Application.StartupPath, "MReport", dwndCode + ".zip"));
                                    fileName = "ERROR=File SHA1 Checking Failed";
                                }
                            }
                            else
                            {
                                fileName = "ERROR=Download Failed";
                            }
                        }
                    }
                    else
                    {
                        fileName = "ERROR=Invalid File Info";
                    }
                }
                else
                {
                    // An empty or ERROR reply to the Info request is also reported under this
                    // message.
                    fileName = "ERROR=File SHA1 Checking Failed";
                }
            }
            catch (Exception ex)
            {
                fileName = "ERROR=" + ex.Message;
            }
            return fileName;
        }
        /// <summary>
        /// Returns the digest as upper-case hex with no dashes, for example bytes 0x00,0x1A become
        /// "001A"; a SHA1 digest gives 40 characters. It returns "" on any exception, and callers
        /// treat that as a mismatch.
        /// </summary>
        private static string StringHash(byte[] temp)
        {
            try
            {
                using (var sha1 = new SHA1Managed())
                {
                    return BitConverter.ToString(sha1.ComputeHash(temp)).Replace("-", "").ToUpper();
                }
            }
            catch
            {
            }
            return "";
        }
        /// <summary>
        /// Never throws. Failures come back as "ERROR=" plus the message, the same convention
        /// DownloadMZip checks for.
        /// </summary>
        private static string OpenURL(string url)
        {
            string response = "ERROR=Not Found!";
            try
            {
                using (WebClient client = new WebClient())
                {
                    response = client.DownloadString(url);
                }
            }
            catch (Exception ex)
            {
                response = "ERROR=" + ex.Message;
            }
            return response;
        }
        /// <summary>
        /// Sends a POST with an empty body and returns the response text, or "ERROR=" plus the
        /// message.
        /// </summary>
        private static string OpenURLPost(string url)
        {
            string response = "ERROR=Not Found!";
            try
            {
                using (WebClient client = new WebClient())
                {
                    response = client.UploadString(url, "POST", "");
                }
            }
            catch (Exception ex)
            {
                response = "ERROR=" + ex.Message;
            }
            return response;
        }
        private static void DownloadFile(string webUrl, string filePath)
        {
            using (WebClient client = new WebClient())
            {
                client.DownloadFile(webUrl, filePath);
            }
        }
        /// <summary>
        /// Only resolves a host name through DNS and opens no connection. When TGUPDATETEST.txt
        /// exists, its trimmed text must parse as an absolute URI, otherwise the Uri constructor
        /// throws and the method returns 0.
        /// </summary>
        private static int Internet()
        {
            try
            {
                System.Net.Dns.GetHostEntry(File.Exists("TGUPDATETEST.txt") ? new Uri(File.ReadAllText("TGUPDATETEST.txt").Trim()).Host : "www.google.com");
                return 1;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Set by Login or SendTG and cleared by Logout, ResetSession and a failed Login. While it
        /// is null, IsConnected returns 0.
        /// </summary>
        private static TelegramHelper objTG = null;
        /// <summary>
        /// Error text shared by every method. It is overwritten on failure and read back through
        /// GetLastError.
        /// </summary>
        private static string lError = "";
        public static string LogFileName = "TALRAVEX.txt";
    }
}
