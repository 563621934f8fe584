/*
 * Holds shared static helpers: it appends timestamped lines to a log file in the working directory
 * and empties that file by size, saves JSON text under the startup folder, parses two date string
 * formats, maps characters through a key string and back, and copies record counts into DataTable
 * rows. SavePayloadToFile and ClearLogFile send failures to WriteLog, and WriteLog swallows its
 * own errors, so none of these three throw to callers. The log name, error text, invoice-type
 * string, wait flag and dialog are process-wide statics that every caller shares.
 */
using BelneBex.Class;
using System;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace MelriZo
{
    public class GlobalClass
    {
        /// <summary>
        /// These are relative names, so both files resolve against the current working directory,
        /// which can differ from the startup folder that SavePayloadToFile uses.
        /// </summary>
        public static string logFile = "MelriZo.log";
        public static string msgFile = "MelriZo_MSG.log";
        public static string _lastError = "";

        // SYDERIOTEST.TXT in the working directory holds the address of a test server.
        internal static string SyderioBaseUrl()
        {
            // The file is read and trimmed on every call, so an edit takes effect without a
            // restart and a trailing newline never reaches the address.
            return File.Exists("SYDERIOTEST.TXT") ? File.ReadAllText("SYDERIOTEST.TXT").Trim() : "https://api.wepgst.com";
        }

        public enum LogType
        {
            Error,
            Info
        }

        /// <summary>
        /// SavePayloadToFile turns member names into folder names through ToString, so renaming a
        /// member changes where files land on disk.
        /// </summary>
        public enum SaveDirectory
        {
            SYDERIO_Upload_Payload,
            SYDERIO_Upload_Result,
            SYDERIO_Upload_Response,
            ADQ_Upload_Payload,
            ADQ_Upload_Result,
            ADQ_Upload_Response,
            Request,
            Response,
        }

        /// <summary>
        /// FileSize is in kilobytes: with 1024 the file is emptied once it passes 1,048,576 bytes.
        /// The file is emptied rather than deleted, and it must stay because WriteLog only appends
        /// to an existing file.
        /// </summary>
        public static void ClearLogFile(int FileSize)
        {
            try
            {
                if (File.Exists(logFile))
                {
                    FileInfo info = new FileInfo(logFile);
                    if (info.Length > FileSize * 1024)
                    {
                        File.WriteAllText(logFile, string.Empty);
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog(ex, LogType.Error);
            }
        }

        public static void WriteLog(Exception exception, LogType logType)
        {
            try
            {
                if (exception == null)
                    return;

                // Nothing here creates the log file, so while it is absent every call writes
                // nothing.
                if (File.Exists(logFile))
                {
                    using (StreamWriter sw = File.AppendText(logFile))
                    {
                        switch (logType)
                        {
                            case LogType.Error:
                                // Each line holds the timestamp, tag and message separated by
                                // tabs, with a trailing tab; errors add " ## " and the stack trace
                                // when there is one, and Info lines leave the trace out.
                                sw.WriteLine("{0}\t{1}\t{2}\t", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"), "[***ERROR***]", exception.Message + " ## " + (string.IsNullOrEmpty(exception.StackTrace) ? "" : exception.StackTrace));
                                break;
                            case LogType.Info:
                                sw.WriteLine("{0}\t{1}\t{2}\t", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"), "[***INFO***]", exception.Message);
                                break;
                            default:
                                break;
                        }

                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// This uses the same format as the exception overload but has no null check; string
        /// formatting writes a null message as an empty field.
        /// </summary>
        public static void WriteLog(string message, LogType logType)
        {
            try
            {
                if (File.Exists(logFile))
                {
                    using (StreamWriter sw = File.AppendText(logFile))
                    {
                        switch (logType)
                        {
                            case LogType.Error:
                                sw.WriteLine("{0}\t{1}\t{2}\t", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"), "[***ERROR***]", message);
                                break;
                            case LogType.Info:
                                sw.WriteLine("{0}\t{1}\t{2}\t", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"), "[***INFO***]", message);
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Characters found in the key move through it and all others pass through unchanged. A
        /// random offset S is chosen so that key[S] is not a space, each key character becomes
        /// key[(index + S + position) % length], and key[S] is appended as a marker. With key
        /// "ABCD", S = 1 and input "CA": C gives (2+1+0)%4 = 3, which is D; A gives (0+1+1)%4 = 2,
        /// which is C; the result is "DCB". Output varies between calls.
        /// </summary>
        public static string rkEncrypt(string cString, string cEncrKey)
        {
            try
            {
                string retData = "";
                int SrcPos;
                int KeyLen = cEncrKey.Length;
                int KeyPos;

                Random random = new Random();
                do
                {
                    SrcPos = random.Next(0, KeyLen);
                    if (SrcPos > cEncrKey.Length)
                    {
                        SrcPos = (SrcPos % KeyLen) + 1;
                    }
                } while (cEncrKey[SrcPos] == ' ');
                for (int ElementIndex = 0; ElementIndex <= cString.Length - 1; ElementIndex++)
                {
                    // IndexOf finds the first match, so a character repeated in the key always
                    // maps from its first position.
                    if (cEncrKey.IndexOf(cString[ElementIndex]) < 0)
                    {
                        retData += cString[ElementIndex].ToString();
                    }
                    else
                    {
                        KeyPos = (cEncrKey.IndexOf(cString[ElementIndex]) + SrcPos + ElementIndex) % KeyLen;
                        if (KeyPos < 0)
                        {
                            KeyPos = KeyLen - 1;
                        }
                        retData += cEncrKey[KeyPos].ToString();
                    }
                }
                retData += cEncrKey[SrcPos].ToString();
                return retData;
            }
            catch
            {
                // Any exception, including the one an empty key raises, returns an empty string.
                return "";
            }
        }

        /// <summary>
        /// The last character is the marker, and its key index plus one is the offset. Each
        /// remaining key character takes index − (offset + position) − 1, with the key length added
        /// until the value is non-negative. With key "ABCD" and input "CAD": D gives offset 4; C
        /// gives 2−4−1 = −3, wrapped to 1, which is B; A gives 0−5−1 = −6, wrapped to 2, which is
        /// C; the result is "BC".
        /// </summary>
        public static string rkDecrypt(string cString, string cEncrKey)
        {
            try
            {
                string retData = "";
                int SrcPos;
                int KeyLen = cEncrKey.Length;
                int KeyPos;
                int offset;
                // A marker that is not in the key makes IndexOf return −1, so the offset becomes
                // 0.
                SrcPos = cEncrKey.IndexOf(cString[cString.Length - 1]) + 1;
                cString = cString.Substring(0, cString.Length - 1);
                for (int ElementIndex = 0; ElementIndex <= cString.Length - 1; ElementIndex++)
                {
                    if (cEncrKey.IndexOf(cString.Substring(ElementIndex, 1)) < 0)
                    {
                        retData = retData + cString.Substring(ElementIndex, 1);
                    }
                    else
                    {
                        KeyPos = cEncrKey.IndexOf(cString[ElementIndex]);
                        offset = SrcPos + ElementIndex;
                        KeyPos=KeyPos-offset;
                        --KeyPos;
                        while(KeyPos<0)
                            KeyPos +=KeyLen;
                        retData+=cEncrKey.Substring(KeyPos, 1);
                    }
                }
                return retData;
            }
            catch
            {
                // An empty input throws here, and this returns a single space, unlike the empty
                // string rkEncrypt returns.
                return " ";
            }
        }

        /// <summary>
        /// It is created once, when GlobalClass is first used, and every caller shares it.
        /// </summary>
        public static DDialog ddl = new DDialog("");

        /// <summary>
        /// dt must already have the columns TotalRecordsCount, ProcessedRecordscount and
        /// ErrorRecordsCount, or the row indexer throws. Only the three counts are copied;
        /// ErrorRecords is not written. Each call adds one row.
        /// </summary>
        public static void TotalErrorRecords_gstr1(DataTable dt, Syderio_GSTR1.G1Detail itms)
        {
            DataRow dr = dt.NewRow();
            dr["TotalRecordsCount"] = itms.TotalRecordsCount;
            dr["ProcessedRecordscount"] = itms.ProcessedRecordscount;
            dr["ErrorRecordsCount"] = itms.ErrorRecordsCount;

            dt.Rows.Add(dr);

        }
        public static void TotalErrorRecords_gstr2(DataTable dt, Syderio_GSTR2.G2Detail itms)
        {
            DataRow dr = dt.NewRow();
            dr["TotalRecordsCount"] = itms.TotalRecordsCount;
            dr["ProcessedRecordscount"] = itms.ProcessedRecordscount;
            dr["ErrorRecordsCount"] = itms.ErrorRecordsCount;

            dt.Rows.Add(dr);

        }

        /// <summary>
        /// Reads yyyyMMdd (8 characters) or yyyyMMddHHmmss (14 characters), and any other length
        /// returns null. In the 8-character form an unparsable part stays 0 and the method returns
        /// null. The 14-character form skips that check, so a bad part makes the DateTime
        /// constructor throw. A null string throws on Length.
        /// </summary>
        public static DateTime? STOD(string date)
        {
            int year = 0;
            int month = 0;
            int day = 0;

            if (date.Length == 8)
            {
                int.TryParse(date.Substring(0, 4), out year);
                int.TryParse(date.Substring(4, 2), out month);
                int.TryParse(date.Substring(6, 2), out day);
            }

            if (date.Length == 14)
            {
                int hour = 0;
                int minute = 0;
                int second = 0;
                int.TryParse(date.Substring(0, 4), out year);
                int.TryParse(date.Substring(4, 2), out month);
                int.TryParse(date.Substring(6, 2), out day);
                int.TryParse(date.Substring(8, 2), out hour);
                int.TryParse(date.Substring(10, 2), out minute);
                int.TryParse(date.Substring(12, 2), out second);

                return new DateTime(year, month, day, hour, minute, second);
            }

            if (year != 0 && month != 0 && day != 0)
            {
                return new DateTime(year, month, day);
            }
            return null;
        }

        /// <summary>
        /// Expects day/month/year, a space, then hour:minute:second. Missing separators leave too
        /// few parts and indexing throws. An unparsable day, month or year stays 0 and the
        /// constructor throws, while unparsable time parts simply become 0.
        /// </summary>
        public static DateTime StoDT(string ewbDate)
        {
            int year = 0;
            int month = 0;
            int day = 0;

            int hour = 0;
            int minute = 0;
            int second = 0;

            string[] dateTime = ewbDate.Split(' ');
            string[] date = dateTime[0].Split('/');
            int.TryParse(date[0], out day);
            int.TryParse(date[1], out month);
            int.TryParse(date[2], out year);

            string[] time = dateTime[1].Split(':');
            int.TryParse(time[0], out hour);
            int.TryParse(time[1], out minute);
            int.TryParse(time[2], out second);

            return new DateTime(year, month, day, hour, minute, second);
        }

        public static string RemoveIllegalFileNameChars(string input, string replacement = "")
        {
            // Invalid file-name and path characters are escaped into one character class, so on
            // Windows "a/b:c" with "_" becomes "a_b_c".
            var regexSearch = new string(Path.GetInvalidFileNameChars()) + new string(Path.GetInvalidPathChars());
            var r = new Regex(string.Format("[{0}]", Regex.Escape(regexSearch)));

            return r.Replace(input, replacement);
        }

        /// <summary>
        /// Writes under StartupPath\SYDERIO_GSP or \ADQ_GSP, in a subfolder named after the enum value;
        /// Request and Response fall to default and save nothing.
        /// </summary>
        public static void SavePayloadToFile(string FileName, string jsonToUpload, SaveDirectory saveDirectory)
        {
            try
            {
                // Illegal characters are replaced first, so separators in FileName cannot add
                // subfolders. A file of the same name is overwritten, and errors are logged, not
                // thrown.
                FileName = RemoveIllegalFileNameChars(FileName, "_");
                switch (saveDirectory)
                {
                    case SaveDirectory.SYDERIO_Upload_Payload:
                    case SaveDirectory.SYDERIO_Upload_Response:
                    case SaveDirectory.SYDERIO_Upload_Result:
                        Directory.CreateDirectory(Path.Combine(Application.StartupPath, "SYDERIO_GSP", saveDirectory.ToString()));
                        File.WriteAllText(Path.Combine(Application.StartupPath, "SYDERIO_GSP", saveDirectory.ToString(), FileName), jsonToUpload);
                        break;
                    case SaveDirectory.ADQ_Upload_Payload:
                    case SaveDirectory.ADQ_Upload_Response:
                    case SaveDirectory.ADQ_Upload_Result:
                        Directory.CreateDirectory(Path.Combine(Application.StartupPath, "ADQ_GSP", saveDirectory.ToString()));
                        File.WriteAllText(Path.Combine(Application.StartupPath, "ADQ_GSP", saveDirectory.ToString(), FileName), jsonToUpload);
                        break;
                    default:
                        break;
                }

            }
            catch (Exception ex)
            {
                WriteLog(ex, LogType.Error);
            }
        }


        public static bool Flag_For_Stop_FrmWait { get; internal set; } = false;
        public static string cInvType = "";



        /// <summary>
        /// Returns true only when the id parses as a number below 500001: "123" gives true, while
        /// "500001" and "abc" give false. Because it parses as a double, "500000.5" also counts.
        /// </summary>
        public static bool ISNeedToCheckAMC(string _CustomerID)
        {
            double CustID = 0;
            if (double.TryParse(_CustomerID, out CustID))
                if (CustID < 500001)
                    return true;
            return false;
        }
    }
}
