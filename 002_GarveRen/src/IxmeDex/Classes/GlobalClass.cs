/*
 * Holds process-wide state and helpers shared across the program: static fields such as the sync
 * URL, the last error text and the tray icon, plus logging, date parsing, JSON conversion and
 * SHA-1 hashing. Logging appends to a file under a lock so that concurrent callers don't
 * interleave lines, and each error message also lands in LastError. The tray icon is created
 * lazily by ShowTray and reused by UpdateTrayIconText. CloseTray disposes it and resets the field,
 * so a later call builds a fresh one. Balloon notifications run on their own thread and pass their
 * arguments as an object array whose order the receiving method depends on.
 */
using IxmeDex.APIHandler;
using IxmeDex.Models;
using IxmeDex.Tray;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace IxmeDex.Classes
{
    public class GlobalClass
    {
        /// <summary>
        /// Serializes writes to the main log file so that lines from different threads don't mix.
        /// </summary>
        static object _lockObj = new object();
        /// <summary>
        /// A single lock shared by every caller of the file-path WriteLog overload, whatever file
        /// it targets.
        /// </summary>
        static object extraLoglockObject = new object();
        public static string cAuthKey = "YOUR_AUTH_KEY";
        public static string EncryKey = "YOUR_ENCRYPTION_KEY";
        /// <summary>
        /// Overwritten by each non-blank logged message except "File Not Found.", so it holds the
        /// most recent one and not only errors.
        /// </summary>
        public static string LastError = "";
        public static int Transferbyte = 512000;
        public static string VfpOledbVersion = "";
        public static TrayIcon trIcon = null;
        /// <summary>
        /// A relative path, so the log is written in the process's current working directory.
        /// </summary>
        public static string dsyncLogPath = "dsync.log";
        public static string BASE_URL = "https://geturl.syncvendor.example/";
        public static string SYNC_URL = "";

        /// <summary>
        /// Opens and closes a connection through the vfpoledb provider to test whether it works; on
        /// success the server version is saved in VfpOledbVersion.
        /// </summary>
        public static bool VFPOledbAvailable(string _dbPath)
        {
            try
            {
                string con = "";
                // A machine.txt file in the working directory switches the collating sequence from
                // general to machine.
                if (File.Exists("machine.txt"))
                {
                    con = "Provider=vfpoledb;Data Source="
                            + _dbPath + ";Collating Sequence=machine;";
                }
                else
                {
                    con = "Provider=vfpoledb;Data Source="
                            + _dbPath + ";Collating Sequence=general;";
                }
                using (OleDbConnection cn = new OleDbConnection(con))
                {
                    cn.Open();
                    VfpOledbVersion = cn.ServerVersion;
                    cn.Close();
                }
                return true;
            }
            catch
            {
                // Any failure, such as a missing provider or a bad path, returns false and leaves
                // VfpOledbVersion unchanged.
                return false;
            }
        }

        public static void WriteLog(Exception ex)
        {
            if (ex == null)
                return;
            // The stack trace is appended after " ## " so that the message and the trace stay on
            // one log line.
            WriteLog(ex.Message + " ## " + (string.IsNullOrEmpty(ex.StackTrace) ? "" : ex.StackTrace), LogType.Error);
        }

        public static void WriteLog(string message, LogType lt)
        {
            try
            {
                // Blank messages and the exact text "File Not Found." are dropped before LastError
                // is touched.
                if (string.IsNullOrWhiteSpace(message) || message.Trim() == "File Not Found.")
                    return;
                GlobalClass.LastError = message;
                lock (_lockObj)
                {
                    using (StreamWriter w = File.AppendText(GlobalClass.dsyncLogPath))
                    {
                        // Each line is tab-separated: timestamp, tag, message. A LogType outside
                        // these three cases still creates or opens the file but writes nothing.
                        switch (lt)
                        {
                            case LogType.Info:
                                w.WriteLine("{0}\t{1}\t{2}\t", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"), "[***INFO***]", message);
                                break;
                            case LogType.Error:
                                GlobalClass.LastError = message;
                                w.WriteLine("{0}\t{1}\t{2}\t", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"), "[***ERROR***]", message);
                                break;
                            case LogType.Debug:
                                w.WriteLine("{0}\t{1}\t{2}\t", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"), "[***Debug***]", message);
                                break;
                        }
                    }
                }
            }
            catch { }
        }

        public static void WriteLog(string message, string filePath)
        {
            try
            {
                // Failures here are swallowed, like those in the main log, so logging never throws
                // to the caller.
                lock (extraLoglockObject)
                {
                    File.AppendAllText(filePath, message + Environment.NewLine);
                }
            }
            catch { }
        }

        /// <summary>
        /// Parses "yyyyMMdd" or "yyyyMMddHHmmss" text. Any other length, or an unparsable year,
        /// month or day, gives null. The date must not be null, because Length is read first.
        /// </summary>
        public static DateTime? STOD(string date)
        {
            int Year = 0;
            int Month = 0;
            int Day = 0;
            if (date.Length == 8)
            {
                int.TryParse(date.Substring(0, 4), out Year);
                int.TryParse(date.Substring(4, 2), out Month);
                int.TryParse(date.Substring(6, 2), out Day);
            }

            // As in the 8-character form, a zero year, month or day returns null; an impossible
            // date still makes the DateTime constructor throw.
            if (date.Length == 14)
            {
                int Hour = 0;
                int Minute = 0;
                int Second = 0;
                int.TryParse(date.Substring(0, 4), out Year);
                int.TryParse(date.Substring(4, 2), out Month);
                int.TryParse(date.Substring(6, 2), out Day);
                int.TryParse(date.Substring(8, 2), out Hour);
                int.TryParse(date.Substring(10, 2), out Minute);
                int.TryParse(date.Substring(12, 2), out Second);
                if (Year != 0 && Month != 0 && Day != 0)
                    return new DateTime(Year, Month, Day, Hour, Minute, Second);
                return null;
            }

            // Reached by 8-character input and by any length other than 14. For the other lengths
            // the fields stay 0, so null is returned.
            if (Year != 0 && Month != 0 && Day != 0)
                return new DateTime(Year, Month, Day);


            return null;
        }

        public static bool CheckSyncURI()
        {
            if (string.IsNullOrWhiteSpace(GlobalClass.SYNC_URL))
            {
                // Only asks URLHandler when SYNC_URL is blank; an already set URL counts as
                // success without a call.
                if (!new URLHandler().GetSyncURL("U0013"))
                {
                    return false;
                }
            }
            return true;
        }

        public static void UpdateTrayIconText(string txt)
        {
            if (trIcon == null)
            {
                ShowTray();
            }
            // ShowTray above guarantees trIcon is set before ni is used.
            trIcon.ni.Text = txt;

        }

        public static void ShowTray()
        {
            if (trIcon == null)
            {
                trIcon = new TrayIcon();
                trIcon.Display();
            }
        }

        public static void CloseTray()
        {
            if (trIcon != null)
            {
                trIcon.Dispose();
                trIcon = null;
            }
        }

        public static void ShowBallonTip(string message, ToolTipIcon toolTipIcon, SyncConfig objSyncConfig = null, int timeOut = 20000)
        {

            string toolTipStatus = "I";
            // None and unknown icons keep the default status "I".
            switch (toolTipIcon)
            {
                case ToolTipIcon.None:
                    break;
                case ToolTipIcon.Info:
                    toolTipStatus = "I";
                    break;
                case ToolTipIcon.Warning:
                    toolTipStatus = "W";
                    break;
                case ToolTipIcon.Error:
                    toolTipStatus = "E";
                    break;
                default:
                    break;
            }

            // Each call starts a new thread, so several popups can be open at once.
            Thread t = new Thread(ShowNotification);
            t.Start(new object[] { "M-Sync", message, timeOut, toolTipStatus, objSyncConfig });
        }

        private static void ShowNotification(object para)
        {
            // Positions must match the array built in ShowBallonTip: title, message, timeout,
            // status letter and config, which may be null.
            object[] objArr = (object[])para;
            FrmNotification notify = new FrmNotification();
            notify.Popup((string)objArr[0], (string)objArr[1], (int)objArr[2], (string)objArr[3], (SyncConfig)objArr[4]);
        }

        /// <summary>
        /// Returns the serialized JSON text.
        /// </summary>
        public static string ConvertDataToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        /// <summary>
        /// Convert json to Data
        /// </summary>
        /// <param name="obj">obj</param>
        /// <param name="ReturnType">only DataTable  and DataSet and other things</param>
        public static object ConvertJsonToData(string obj, string ReturnType = null)
        {
            object myobj = null;
            try
            {
                if (ReturnType == null)
                {
                    ReturnType = "";
                }

                // The ReturnType match is exact and case-sensitive; any other value falls through
                // to untyped deserialization.
                if (ReturnType == "DataTable")
                {
                    myobj = JsonConvert.DeserializeObject<DataTable>(obj);
                }
                else if (ReturnType == "DataSet")
                {
                    myobj = JsonConvert.DeserializeObject<DataSet>(obj);
                }
                else
                {
                    // With no target type, Newtonsoft returns its own JSON token objects rather
                    // than plain .NET types.
                    myobj = JsonConvert.DeserializeObject(obj);
                }
            }
            catch (Exception ex)
            {
                // The exception is discarded, so malformed JSON makes the method return null.
                ex.ToString();
            }
            return myobj;
        }
       


        public static string GetHasValue(string FilePath)
        {
            // Reads the whole file into memory before hashing.
            return GetHasValue(File.ReadAllBytes(FilePath));
        }

        public static string GetHasValue(byte[] sbyt)
        {
            byte[] hash = System.Security.Cryptography.SHA1.Create().ComputeHash(sbyt);
            // SHA-1 gives 20 bytes. BitConverter writes them as uppercase hex pairs joined by
            // dashes, so removing the dashes leaves a 40-character string.
            return BitConverter.ToString(hash).Replace("-", String.Empty);
        }
    }
}
