/*
 * Static helpers used across the program: a fixed state lookup table, a check that the FoxPro OLE
 * DB provider can open a folder, date formatting and parsing, appending to a log file, JSON
 * conversion through Newtonsoft.Json, and a pair of keyed character substitutions. The state table
 * is built once by FillState and must exist before lookups. Error logging, which DbHandler.FillDBF
 * uses on each failed attempt, also records the message in LastError. Most helpers swallow their
 * own exceptions and return an empty or default value instead.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace RenteZo
{
    public class GlobalClass
    {
        /// <summary>
        /// Holds the most recent message passed to WriteLog that was not skipped, whatever its log
        /// type.
        /// </summary>
        public static string LastError = "";
        public static string VfpOledbVersion = "";

        /// <summary>
        /// Empty and without columns until FillState runs.
        /// </summary>
        static DataTable dtState = new DataTable();

        /// <summary>
        /// Each entry holds three comma-separated parts, a code, a name and a number; no name
        /// contains a comma, so each split gives exactly three values.
        /// </summary>
        static List <string> _states  = new List<string>()
        {
            "ST000001,Andaman and Nicobar Islands,35",
            "ST000002,Andhra Pradesh(Not In Use),28",
            "ST000003,Arunachal Pradesh,12",
            "ST000004,Assam,18",
            "ST000005,Bihar,10",
            "ST000006,Chandigarh,04",
            "ST000007,Chhattisgarh,22",
            "ST000008,Dadra and Nagar Haveli,26",
            "ST000009,Daman And Diu,25",
            "ST000010,Delhi,07",
            "ST000011,Goa,30",
            "ST000012,Gujarat,24",
            "ST000013,Haryana,06",
            "ST000014,Himachal Pradesh,02",
            "ST000015,Jammu and Kashmir,01",
            "ST000016,Jharkhand,20",
            "ST000017,Karnataka,29",
            "ST000018,Kerala,32",
            "ST000019,Lakshadweep,31",
            "ST000020,Madhya Pradesh,23",
            "ST000021,Maharashtra,27",
            "ST000022,Manipur,14",
            "ST000023,Meghalaya,17",
            "ST000024,Mizoram,15",
            "ST000025,Nagaland,13",
            "ST000026,Odisha,21",
            "ST000027,Pondicherry,34",
            "ST000028,Punjab,03",
            "ST000029,Rajasthan,08",
            "ST000030,Sikkim,11",
            "ST000031,Tamil Nadu,33",
            "ST000032,Tripura,16",
            "ST000033,Uttar Pradesh,09",
            "ST000034,Uttarakhand,05",
            "ST000035,West Bengal,19",
            "ST000036,Outside India,99",
            "ST000037,Telangana,36",
            "ST000038,Andhra Pradesh,37",
            "ST000039,Ladakh,38",
            "ST000040,Other Territory,97",
            "ST000041,Foreign Country,96",
        };
        /// <summary>
        /// Returns early once rows exist, so repeated calls neither add duplicate columns nor
        /// duplicate rows.
        /// </summary>
        public static void FillState()
        {
            if (dtState.Rows.Count > 0)
                return;
            
            dtState.Columns.Add("FIELD01");
            dtState.Columns.Add("FIELD02");
            dtState.Columns.Add("STF07");

            foreach (var _str in _states)
                dtState.Rows.Add( _str.Split(',') );
        }
        public static string GetStateName(string code)
        {
            // Doubling single quotes keeps the code a single string literal inside the DataTable
            // filter expression; a null code is treated as empty.
            string _code = (code ?? "").Replace("'", "''");
            // Either the first field or the third field may match, so "ST000012" and "24" both
            // return "Gujarat"; the filter names columns that only FillState adds.
            var _r = dtState.Select("FIELD01='" + _code + "' OR STF07='" + _code + "'" );
            if (_r.Length > 0)
                return _r[0]["FIELD02"].ConvertToString();
            return "";
        }

        public static string GetStateCode(string code)
        {
            string _code = (code ?? "").Replace("'", "''");
            var _r = dtState.Select("FIELD01='" + _code + "' OR STF07='" + _code + "'");
            if (_r.Length > 0)
                return _r[0]["STF07"].ConvertToString();
            return "";
        }


        /// <summary>
        /// Opens a connection with the same connection string rule as the DbHandler constructor and
        /// stores the provider's reported version; any failure, such as a missing provider or
        /// folder, returns false.
        /// </summary>
        public static bool VFPOledbAvailable(string _dbPath)
        {
            try
            {
                string _conString = "";
                if (File.Exists("machine.txt"))
                    _conString = "Provider=vfpoledb;Data Source=" + _dbPath + ";Collating Sequence=machine;";
                else
                    _conString = "Provider=vfpoledb;Data Source=" + _dbPath + ";Collating Sequence=general;";

                using (OleDbConnection con = new System.Data.OleDb.OleDbConnection(_conString))
                {
                    con.Open();
                    VfpOledbVersion = con.ServerVersion;
                    con.Close();
                }
                    return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// A DateTime is first written as day/month/four-digit-year text; that text, or the trimmed
        /// text of any other value, is then parsed in that exact pattern and reformatted with the
        /// requested format.
        /// </summary>
        public static string FormatDateString(object dateString, string format = "dd-MMM-yyyy")
        {
            DateTime _d;
            string _FormattedDate = "";
            string _str = "";
            if (dateString.GetType() == typeof(DateTime))
                _str = ((DateTime)dateString).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
            else
                _str = dateString.ConvertToString();

            // The first parse uses the current culture and the second the invariant culture, so
            // the text is accepted if either culture reads it.
            if (DateTime.TryParseExact(_str, "dd/MM/yyyy", null, DateTimeStyles.None, out _d))
            {
                // The comparison uses a two-digit year, so both the placeholder date written by
                // DbHandler.ProcessEmpty and the same day a century later render as an empty
                // string.
                if (_d.ToString("dd-MMM-yy") == "30-Dec-99")
                    _FormattedDate = "";
                else
                    _FormattedDate = _d.ToString(format, CultureInfo.InvariantCulture);
            }
            else if (DateTime.TryParseExact(_str, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out _d))
            {
                if (_d.ToString("dd-MMM-yy") == "30-Dec-99")
                    _FormattedDate = "";
                else
                    _FormattedDate = _d.ToString(format, CultureInfo.InvariantCulture);
            }
            else
            {
                // Text that matches neither parse is returned unchanged apart from the trimming
                // done by ConvertToString.
                _FormattedDate = _str;
            }
            return _FormattedDate;
        }

        /// <summary>
        /// Maps a one-letter source flag to its display label; any other value, including null,
        /// gives an empty string.
        /// </summary>
        public static string GetVoucherSourceDescription(string sourceFlag)
        {
            switch (sourceFlag)
            {
                case "E":
                    return "Excel Import";
                case "I":
                    return "Miracle Import";
                case "U":
                    return "User";
                case "M":
                    return "M-Sync";
                case "S":
                    return "Salesmen App";
                default:
                    return "";
            }
        }

        //Static logFilePath property which can be accessed to change the path of logfile in dll
        public static string logFilePath = "RenteZo.log";
        /// <summary>
        /// Logs the message and stack trace joined by " ## " as an Error; a null exception is
        /// ignored.
        /// </summary>
        public static void WriteLog(Exception ex)
        {
            if (ex == null)
                return;
            GlobalClass.WriteLog(ex.Message + " ## " + (string.IsNullOrEmpty(ex.StackTrace) ? "" : ex.StackTrace), LogType.Error);
        }
        public static void WriteLog(string message, LogType lt)
        {
            try
            {
                // Blank messages and the exact text "File Not Found." are never written and do not
                // change LastError.
                if (string.IsNullOrWhiteSpace(message) || message.Trim() == "File Not Found.")
                    return;

                LastError = message;

                // logFilePath is relative by default, so the file is created in the current
                // working directory; any failure to write is ignored.
                using (StreamWriter w = File.AppendText(logFilePath))
                {
                    switch (lt)
                    {
                        case LogType.Info:
                            w.WriteLine("{0}\t{1}\t{2}\t", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"), "[***INFO***]", message);
                            break;
                        case LogType.Error:
                            LastError = message;
                            w.WriteLine("{0}\t{1}\t{2}\t", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"), "[***ERROR***]", message);
                            break;

                        case LogType.Debug:
                            w.WriteLine("{0}\t{1}\t{2}\t", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"), "[***Debug***]", message);
                            break;
                    }
                }
            }
            catch
            {
               
            }
        }

        /// <summary>
        /// Appends the message with a line break and no timestamp or type tag, ignoring any write
        /// failure.
        /// </summary>
        public static void WriteLog(string message, string filePath)
        {
            try
            {
                File.AppendAllText(filePath, message + Environment.NewLine);
            }
            catch
            {
            }  
        }


        /// <summary>
        /// Reads an 8-character year-month-day string or a 14-character one that adds hours,
        /// minutes and seconds; any other length returns null.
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
            if (date.Length == 14)
            {
                int Hour = 0;
                int Minutes = 0;
                int Seconds = 0;
                int.TryParse(date.Substring(0, 4), out Year);
                int.TryParse(date.Substring(4, 2), out Month);
                int.TryParse(date.Substring(6, 2), out Day);
                int.TryParse(date.Substring(8, 2), out Hour);
                int.TryParse(date.Substring(10, 2), out Minutes);
                int.TryParse(date.Substring(12, 2), out Seconds);

                // The 14-character form returns here without the zero check below, so invalid
                // parts reach the DateTime constructor directly.
                return new DateTime(Year, Month, Day, Hour, Minutes, Seconds);
            }


            // Parts that fail to parse are left at 0, so an 8-character string with a non-numeric
            // or zero part returns null.
            if (Year != 0 && Month != 0 && Day != 0)
            {
                return new DateTime(Year, Month, Day);
            }
            else
            {
                return null;
            }
        }

        public static string cAuthKey = "<AUTH_KEY>";

        #region Json Implementation
        public static string ConvertDataToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        /// <summary>
        /// "DataTable" or "DataSet" selects a typed result; any other value, including null,
        /// deserializes without a target type; malformed JSON returns null.
        /// </summary>
        public static object ConvertJsonToData(string obj, string ReturnType = null)
        {
            object returnObject = null;
            try
            {
                if (ReturnType == null)
                    ReturnType = "";

                if (ReturnType == "DataTable")
                {
                    returnObject = JsonConvert.DeserializeObject<DataTable>(obj);
                }
                else if (ReturnType == "DataSet")
                {
                    returnObject = JsonConvert.DeserializeObject<DataSet>(obj);
                }
                else
                {
                    returnObject = JsonConvert.DeserializeObject(obj);
                }
            }
            catch (Exception Strex)
            {
            }
            return returnObject;
        }
        #endregion

        #region Encryption/Decryption functions

        /// <summary>
        /// Chooses a random key index whose character is not a space as the offset, shifts each
        /// input character found in the key by the offset plus its own position, copies other
        /// characters unchanged and appends the offset character; with key "ABCD", offset 1 and
        /// input "AB" the result is "BDB".
        /// </summary>
        public static string rkEncrypt(string cString, string cEncrKey)
        {
            try
            {
                string cEncrypted = "";
                int nRand;
                int nStrLen = cEncrKey.Length;
                int nPos;

                Random ran = new Random();
                // Next with an upper bound of the key length returns 0 to length minus one, and
                // the loop repeats until the chosen key character is not a space.
                do
                {
                    nRand = ran.Next(0, nStrLen);
                    if (nRand > cEncrKey.Length)
                        nRand = (nRand % nStrLen) + 1;
                } while (cEncrKey[nRand] == ' ');

                for (int x = 0; x < cString.Length; x++)
                {
                    if (cEncrKey.IndexOf(cString[x]) < 0)
                        cEncrypted += cString[x].ToString();
                    else
                    {
                        // The result wraps with the modulo, so a shift past the end of the key
                        // continues from its start.
                        nPos = (cEncrKey.IndexOf(cString[x]) + nRand + x) % nStrLen;
                        if (nPos < 0)
                            nPos = nStrLen - 1;
                        cEncrypted += cEncrKey[nPos].ToString();
                    }

                }
                // The offset character goes last, which makes the output one character longer than
                // the input and differ from call to call.
                cEncrypted += cEncrKey[nRand];

                return cEncrypted;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Takes the last character's key index plus one as the offset, removes that character, and
        /// maps each remaining key character back by subtracting its position and the offset,
        /// wrapping below zero by the key length.
        /// </summary>
        public static string rkDecrypt(string cString, string cEncrKey)
        {
            try
            {
                string cNormal = "";
                int nStr;
                int nStrLen = cEncrKey.Length;

                nStr = cEncrKey.IndexOf(cString[cString.Length - 1]) + 1;

                cString = cString.Substring(0, cString.Length - 1);

                for (int x = 0; x < cString.Length; x++)
                {
                    if (cEncrKey.IndexOf(cString.Substring(x, 1)) < 0)
                        cNormal += cString.Substring(x, 1);
                    else
                    {
                        int nPos = cEncrKey.IndexOf(cString[x]);
                        nPos = nPos - x - nStr;
                        nPos--;

                        // Adding the key length until the index is non-negative keeps Substring
                        // within the key.
                        while (nPos < 0)
                            nPos += nStrLen;

                        cNormal += (cEncrKey.Substring(nPos, 1));
                    }
                }
                return cNormal;
            }
            catch
            {
                // Any failure, such as an empty input, returns a single space rather than an empty
                // string.
                return " ";
            }
        }
        #endregion
    }

    public static class ExtensionMethods
    {
        public static string FormatDateString(this object dateString, string format = "dd-MMM-yyyy")
        {
            return GlobalClass.FormatDateString(dateString, format);
        }

        /// <summary>
        /// Returns the trimmed text form of the value, or an empty string for null; DBNull also
        /// yields an empty string, because its text form is empty.
        /// </summary>
        public static string ConvertToString(this object data)
        {
            string _r = "";
            try
            {
                if (data != null)
                    _r = Convert.ToString(data).Trim();
            }
            catch (Exception exs)
            {
            }
            return _r;
        }
    }
}
