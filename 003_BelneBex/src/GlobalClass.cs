/*
 * Static helpers shared across the application: logging to a file that must already exist, a
 * reversible-looking character substitution over a key string, a DNS-based connectivity check with
 * download-URL lookup, and validation of HSN, port and PIN codes against spreadsheet lists. Each
 * isValid method loads its list on first use through the matching Get method and caches it in a
 * static DataTable. A failed load leaves the cache null, so the next call tries again, and
 * meanwhile validation answers 1 as if the code passed. WriteLog records the latest error text in
 * _lastError, which other callers can read after a failed step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using BelneBex.Class;
using System.Data;
using OfficeOpenXml;
using Newtonsoft.Json;
using Microsoft.Win32;

namespace BelneBex
{
    /// <summary>
    /// Every member is static, so the cached tables, _lastError and ddl are one copy shared by all
    /// callers in the process.
    /// </summary>
    public class GlobalClass
    {
        public static string _Gstr1Month = "";
        public static bool _Gstr1Qtr = false;

        public static bool lRestfold = false;

        public enum LogType
        {
            Error,
            Info
        }

        /// <summary>
        /// Records an exception as one tab-separated line; any failure inside, including a locked
        /// or unwritable file, is swallowed so logging never throws to the caller.
        /// </summary>
        public static void WriteLog(Exception ex, LogType lt)
        {
            try
            {
                // Logging is opt-in: if the log file has not been created beforehand, nothing is
                // written and _lastError is left unchanged.
                if (!File.Exists(LogFilePath))
                {
                    return;
                }

                if (ex == null)
                {
                    return;
                }

                if (lt == LogType.Error)
                {
                    GlobalClass._lastError = ex.Message;
                }

                using (StreamWriter w = File.AppendText(GlobalClass.LogFilePath))
                {
                    switch (lt)
                    {
                        case LogType.Error:
                            // The line holds the timestamp, the error tag, and then the message
                            // joined to the stack trace by " ## ", with an empty trace when the
                            // exception was never thrown.
                            w.WriteLine("{0}\t{1}\t{2}\t", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"), "[***ERROR***]", (ex.Message + " ## " + (String.IsNullOrEmpty(ex.StackTrace) ? "" : ex.StackTrace)));
                            break;
                        // An exception logged as Info still opens the file for append but writes
                        // nothing.
                        case LogType.Info:
                            break;
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Same file check and error bookkeeping as the exception overload, but both Error and Info
        /// entries are written, each as timestamp, tag and text.
        /// </summary>
        public static void WriteLog(string ldata, LogType lt)
        {
            try
            {
                if (!File.Exists(LogFilePath))
                {
                    return;
                }

                if (lt == LogType.Error)
                {
                    GlobalClass._lastError = ldata;
                }

                using (StreamWriter w = File.AppendText(GlobalClass.LogFilePath))
                {
                    switch (lt)
                    {
                        case LogType.Error:
                            w.WriteLine("{0}\t{1}\t{2}\t", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"), "[***ERROR***]", ldata);
                            break;
                        case LogType.Info:
                            w.WriteLine("{0}\t{1}\t{2}\t", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"), "[***INFO***]", ldata);
                            break;
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Empties the log once it reaches 1 MiB rather than rotating it, so earlier entries are
        /// lost; a blank name or a missing file does nothing.
        /// </summary>
        public static void  LogRemove(string cFileName)
        {
            if (string.IsNullOrWhiteSpace(cFileName))
            {
                return;
            }

            FileInfo fi = new FileInfo(cFileName);
            if (fi.Exists)
            {
                // Size is measured in MiB: 1,048,576 bytes gives exactly 1.0 and is cleared, while
                // 1,048,575 bytes stays.
                if ((fi.Length / 1024.0 / 1024.0) >= 1)
                {
                    File.WriteAllText(cFileName, string.Empty);
                }
            }                    
        }

        /// <summary>
        /// Replaces each character found in cEncrKey with the key-string character k + i places
        /// further on, cyclically, where k is a random start and i the character's position; other
        /// characters pass through, and the character at k is appended. Example with key string
        /// "ABCDE" and k = 1: "AC" becomes "B" (0+1+0), then "E" (2+1+1), then "B" appended, giving
        /// "BEB". The random k means the same input gives different outputs on each call.
        /// </summary>
        public static string rkEncrypt(string cString, string cEncrKey)
        {
            try
            {
                string cEncrypt = "";
                int key;
                int lth = cEncrKey.Length;
                int nInd;
                Random ra = new Random();

                // Draws positions until one does not hold a space, so the appended marker
                // character is never a blank.
                do
                {
                    key = ra.Next(0, lth);

                    if (key > cEncrKey.Length)
                    {
                        key = (key % lth) + 1;
                    }
                } while (cEncrKey[key] == ' ');  // key should not point to space

                for (int i = 0; i < cString.Length; i++)
                {
                    // Characters repeated in the key string are located by their first occurrence
                    // only.
                    if (cEncrKey.IndexOf(cString[i]) < 0)      // Since character is not found ; just append
                    {
                        cEncrypt += cString[i].ToString();
                    }
                    else
                    {                        
                        nInd = (cEncrKey.IndexOf(cString[i]) + key + i) % lth;       // Add i to add complexity of algo

                        if (nInd < 0)
                        {
                            nInd = lth - 1;
                        }

                        cEncrypt += cEncrKey[nInd].ToString();
                    }
                }

                // Output length is always the input length plus one, so an empty input yields just
                // this marker character.
                cEncrypt += cEncrKey[key].ToString();

                return cEncrypt;
            }
            catch
            {
                // Any exception, such as an empty key string making the index out of range, yields
                // an empty string.
                return "";
            }
        }

        /// <summary>
        /// Reads the last character as the marker, looks up its position plus one as the key,
        /// strips it, and maps each remaining key-string character back by its position, the key
        /// and one more; characters outside the key string are copied unchanged.
        /// </summary>
        public static string rkDecrypt(string cString, string cEncrKey)
        {
            try
            {
                string cEncrypted = "";

                int key;
                int lth = cEncrKey.Length;

                key = cEncrKey.IndexOf(cString[cString.Length - 1]) + 1;      // Get position of original key

                cString = cString.Substring(0, cString.Length - 1);       // Get rid of rotating position key
                int nInd;

                for (int i = 0; i < cString.Length; i++)
                {
                    if (cEncrKey.IndexOf(cString.Substring(i, 1)) < 0)      // Since character is not found ; just append
                    {
                        cEncrypted += cString.Substring(i, 1);
                    }
                    else
                    {
                        nInd = cEncrKey.IndexOf(cString[i]);

                        nInd = (nInd - i - key);           // Since i has added to increase complexitiy of algo

                        nInd = nInd - 1;

                        // Adding the key-string length until non-negative wraps the shifted
                        // position back into range, however far below zero the subtraction went.
                        while (nInd < 0)
                        {
                            nInd = nInd + lth;
                        }

                        // Length - (lth - nInd) equals nInd, so this takes the single character at
                        // the wrapped position.
                        cEncrypted += cEncrKey.Substring(cEncrKey.Length - (lth - nInd), 1);
                    }
                }

                return cEncrypted;
            }
            catch
            {
                // Failure, for example an empty input with no marker, returns a single space,
                // unlike rkEncrypt, which returns an empty string.
                return " ";
            }
        }

        /// <summary>
        /// Tests only that a host name resolves through DNS, not that any HTTP request succeeds;
        /// when GETURLTEST.txt exists, the host of the URL it holds is resolved instead of the
        /// fixed public name.
        /// </summary>
        public static bool HasConnection()
        {
            try
            {
                System.Net.Dns.GetHostEntry(File.Exists("GETURLTEST.txt") ? new Uri(File.ReadAllText("GETURLTEST.txt").Trim()).Host : "www.google.com");
                return true;
            }
            catch
            {
                // The failure is logged as an error, which also sets _lastError for callers that
                // show it.
                WriteLog("For Required File Download, Internet Connection Required", LogType.Error);
                return false;
            }   
        }

        // GETURLTEST.txt in the working directory holds the base URL of a URL look-up service to ask
        // in place of the fixed ones (a test server on this machine).
        public static string GetURL(string url)
        {
            if (File.Exists("GETURLTEST.txt"))
            {
                return File.ReadAllText("GETURLTEST.txt").Trim() + url.Substring(url.IndexOf("api/url/"));
            }
            return url;
        }

        /// <summary>
        /// Asks the first lookup service for a download URL for UCode and falls back to the second;
        /// returns an empty string when offline, for an empty code, or on an error from the second
        /// service, which is logged.
        /// </summary>
        public static string GetDownLoadURL(string UCode)
        {
            try
            {
                string url = string.Empty;
                if (HasConnection())
                {
                    // An empty code is only rejected after the connectivity check, so a DNS lookup
                    // still happens for it.
                    if (UCode == "")
                    {
                        return "";
                    }

                    try
                    {
                        using (var c = new System.Net.WebClient())
                        {
                            url = c.DownloadString(GetURL("https://geturl.update-service.example/api/url/RK002/" + UCode));
                        }
                    }
                    catch
                    {
                    }

                    // Anything not starting with "http" counts as a failed answer, including an
                    // error text returned by the first service; the second service's reply is
                    // returned without this check.
                    if (string.IsNullOrWhiteSpace(url) || !url.StartsWith("http"))
                    {
                        using (var c = new System.Net.WebClient())
                        {
                            url = c.DownloadString(GetURL("https://geturl1.update-service.example/api/url/RK002/" + UCode));
                        }
                    }

                    return url;
                }
                return "";
            }
            catch (Exception ex)
            {
                WriteLog(ex, LogType.Error);
                return "";
            }
        }

        /// <summary>
        /// One-way lookup in _stateMaster that returns an empty string for an unknown key; a null
        /// key throws from ContainsKey.
        /// </summary>
        public static string GetStateCode(string miracleCode)
        {
            if (_stateMaster.ContainsKey(miracleCode))
            {
                return _stateMaster[miracleCode];
            }
            return "";
        }

        /// <summary>
        /// Returns the run of trailing digits of inv, keeping leading zeros, or an empty string
        /// when the last character is not a digit. Example: "AB-0045" is walked from the end as
        /// '5', '4', '0', '0', stops at '-', builds "5400", and is reversed to "0045".
        /// </summary>
        public static string GetRightInt(string inv)
        {
            string GetRightInt = "";

            char[] ch = inv.ToCharArray();
            try
            {
                int voutint = 0;
                for (int i = ch.Length - 1; i >= 0; i--)
                {
                    voutint = 0;

                    // Each character is parsed alone, so the first non-digit from the right ends
                    // the run.
                    if (!int.TryParse(ch[i].ToString(), out voutint))
                    {
                        break;
                    }

                    GetRightInt = GetRightInt + ch[i];
                   
                }
            }
            catch
            {
            }

            // The digits were collected right to left, so they are reversed into their original
            // order.
            ch = GetRightInt.ToCharArray();
            Array.Reverse(ch);
            GetRightInt = new string(ch);

            ch = null;

            return GetRightInt;
        }

        public static string _lastError = "";
        /// <summary>
        /// A relative path, resolved against the current working directory rather than the
        /// application folder.
        /// </summary>
        public static string LogFilePath = "BelneBex.log";

        /// <summary>
        /// Cache of the HSN list; it stays null until a download succeeds, so every call retries
        /// after a failure.
        /// </summary>
        public static DataTable dHSN = null;
        public static bool lNEWHSN = false;

        public static int nHSNCount = 0;


        /// <summary>
        /// Returns the number of rows with this code when the first of them has the wanted type, -1
        /// when that row's type differs, 0 when the code is absent, and 1 when the list could not
        /// be loaded.
        /// </summary>
        public static int isValidHSN(string hsncode, string _hsnType)
        {
            if (dHSN == null)
            {
                WriteLog("Get HSN LIST", LogType.Info);
                dHSN = GetHSNlist();
            }

            if (dHSN != null)
            {
                // The code is placed inside quotes in the DataTable filter expression, so it is
                // compared as text against the string column.
                DataRow[] foundHSNs = dHSN.Select("hsncode='" + hsncode + "'");

                if (foundHSNs.Length > 0)
                {
                    // Only the first matching row's type is checked; index 2 is the hsntype
                    // column.
                    if (foundHSNs[0].ItemArray[2].ToString() == _hsnType)
                    {
                        WriteLog("Matched hsn : " + hsncode + ", Type : " + _hsnType, LogType.Info);
                        return foundHSNs.Length;
                    }
                    else
                    {
                        WriteLog("Not Matched hsn : " + hsncode + ", Type : " + _hsnType, LogType.Error);
                        return -1;
                    }
                }
                else
                {
                    WriteLog("Record Not Found for hsn : " + hsncode + ", Type : " + _hsnType, LogType.Error);
                    return 0;
                }
            }

            return 1;
        }

        /// <summary>
        /// Builds one table from two sheets: rows of the sheet at index 1 are tagged "G" and rows
        /// of the sheet at index 2 are tagged "S", both after skipping a header row.
        /// </summary>
        public static DataTable GetHSNlist()
        {
            string cSourceFolder = Application.StartupPath;
            string cOutputFileName = Path.Combine(cSourceFolder, "HSN_SAC.xlsx");

            WriteLog("Start to Download Excle", LogType.Error);

            // Any result other than "1" is treated as a failed download, and null is returned so
            // callers treat the list as unavailable.
            if (MR.DownloadMZip("HSNEXCEL", Application.StartupPath, "HSN_SAC.xlsx") != "1")
            {
                WriteLog("Download Excle : Failed", LogType.Error);
                return null;
            }

            WriteLog("Download Excle : Successfully", LogType.Error);
            bool hasHeader = true;

            using (var package = new ExcelPackage())
            {
                using (FileStream excel = File.OpenRead(cOutputFileName))
                {
                    package.Load(excel);
                }

                var dt = new DataTable();
                var sheet = package.Workbook.Worksheets[1];

                //Read Goods
                //-----------
                dt.Columns.Add("hsncode");
                dt.Columns.Add("hsndesc");
                dt.Columns.Add("hsntype");

                // Row 1 holds headers, so reading starts at row 2 and runs to the last used row of
                // the sheet.
                for (var rowIndex = (hasHeader ? 2 : 1); rowIndex <= sheet.Dimension.End.Row; rowIndex++)
                {
                    var row = sheet.Cells[rowIndex, 1, rowIndex, sheet.Dimension.End.Column];
                    var newRow = dt.Rows.Add();

                    foreach (var cell in row)
                    {
                        // Sheet column 1 fills hsncode, column 2 hsndesc and column 3 hsntype,
                        // using each cell's displayed text.
                        newRow[cell.Start.Column - 1] = cell.Text;
                    }

                    // The type is set from the sheet itself, replacing whatever the third column
                    // held.
                    newRow["hsntype"] = "G";
                }

                //Read Services
                //-------------
                sheet = package.Workbook.Worksheets[2];
                for (var rowIndex = (hasHeader ? 2 : 1); rowIndex <= sheet.Dimension.End.Row; rowIndex++)
                {
                    var row = sheet.Cells[rowIndex, 1, rowIndex, sheet.Dimension.End.Column];
                    var newRow = dt.Rows.Add();

                    foreach (var cell in row)
                    {
                        newRow[cell.Start.Column - 1] = cell.Text;
                    }

                    newRow["hsntype"] = "S";
                }

                return dt;
            }
        }

        public static DataTable dPort = null;



        /// <summary>
        /// Returns the count of rows with this port code, 0 when none match, and 1 when the list
        /// could not be loaded, so validation then passes.
        /// </summary>
        public static int isValidPort(string portcode)
        {
            if (dPort == null)
            {
                WriteLog("Get Port Code LIST", LogType.Info);
                dPort = GetPortCodelist();
            }
            WriteLog("Check data table for Port Code LIST", LogType.Info);
            if (dPort != null)
            {
                DataRow[] foundPorts = dPort.Select("portcode='" + portcode + "'");

                if (foundPorts.Length > 0)
                {
                    WriteLog("PortCode Record Found : " + foundPorts.Length.ToString(), LogType.Info);
                    return foundPorts.Length;
                }
                else
                {
                    WriteLog("PortCode Record Not Found : ", LogType.Error);
                    return 0;
                }
            }

            return 1;
        }

        /// <summary>
        /// Reads the sheet at index 1 below its header row into portcode and portname, by column
        /// position.
        /// </summary>
        public static DataTable GetPortCodelist()
        {
            string cSourceFolder = Application.StartupPath;
            string cOutputFileName = Path.Combine(cSourceFolder, "PortCode.xlsx");

            WriteLog("Start to Download Excle", LogType.Error);

            if (MR.DownloadMZip("PORTCODEEXCEL", Application.StartupPath, "PORTCODE.xlsx") != "1")
            {
                WriteLog("Download PortCode Excle : Failed", LogType.Error);
                return null;
            }

            WriteLog("Download PortCode Excle : Successfully", LogType.Error);
            bool hasHeader = true;

            using (var package = new ExcelPackage())
            {
                using (FileStream excel = File.OpenRead(cOutputFileName))
                {
                    package.Load(excel);
                }

                var dt = new DataTable();
                var sheet = package.Workbook.Worksheets[1];

                dt.Columns.Add("portcode");
                dt.Columns.Add("portname");
               
                for (var rowIndex = (hasHeader ? 2 : 1); rowIndex <= sheet.Dimension.End.Row; rowIndex++)
                {
                    var row = sheet.Cells[rowIndex, 1, rowIndex, sheet.Dimension.End.Column];
                    var newRow = dt.Rows.Add();

                    foreach (var cell in row)
                    {
                        newRow[cell.Start.Column - 1] = cell.Text;
                    }
                }
                return dt;
            }
        }

        public static DataTable dPINCODE = null;

        /// <summary>
        /// Returns the count of ranges containing the PIN for the given state, 0 when none match,
        /// and 1 when the list is unavailable.
        /// </summary>
        public static int isValidPINCODE(int pincode, string StCode)
        {
            if (dPINCODE == null)
            {
                WriteLog("Get PINCODE LIST", LogType.Info);
                dPINCODE = GetPINCODEList();
            }

            WriteLog("Check data table for PINCODE : " + pincode.ToString() + ", State Code : " + StCode, LogType.Info);
            if (dPINCODE != null)
            {
                // min and max are string columns, so the range test compares text; this orders
                // like numbers only while the PIN and the bounds have the same number of digits.
                DataRow[] foundPINCODE = dPINCODE.Select(String.Format("min<='{0}' and max>='{1}' and statecode={2}", pincode, pincode, StCode));

                if (foundPINCODE.Length > 0)
                {
                    WriteLog("PINCODE : " + pincode.ToString() + ", State Code : " + StCode + ", Record Found : " + foundPINCODE.Length.ToString(), LogType.Info);
                    return foundPINCODE.Length;
                }
                else
                {
                    WriteLog("PINCODE  : " + pincode.ToString() + ", State Code : " + StCode + ", Record Not Found : ", LogType.Error);
                    return 0;
                }
            }

            return 1;
        }

        /// <summary>
        /// Same download and load steps as the other lists, producing one row per range with state
        /// code, state name, and the lowest and highest PIN.
        /// </summary>
        public static DataTable GetPINCODEList()
        {
            string cSourceFolder = Application.StartupPath;
            string cOutputFileName = Path.Combine(cSourceFolder, "PINCODE.xlsx");

            WriteLog("Start to Download Excle", LogType.Error);

            if (MR.DownloadMZip("PINCODEEXCEL", Application.StartupPath, "PINCODE.xlsx") != "1")
            {
                WriteLog("Download PINCODE Excle : Failed", LogType.Error);
                return null;
            }

            WriteLog("Download PINCODE Excle : Successfully", LogType.Error);
            bool hasHeader = true;

            using (var package = new ExcelPackage())
            {
                using (FileStream excel = File.OpenRead(cOutputFileName))
                {
                    package.Load(excel);
                }

                var dt = new DataTable();
                var sheet = package.Workbook.Worksheets[1];

                // Columns must stay in this order because cells are stored by sheet column
                // position.
                dt.Columns.Add("statecode");
                dt.Columns.Add("statename");
                dt.Columns.Add("min");
                dt.Columns.Add("max");

                for (var rowIndex = (hasHeader ? 2 : 1); rowIndex <= sheet.Dimension.End.Row; rowIndex++)
                {
                    var row = sheet.Cells[rowIndex, 1, rowIndex, sheet.Dimension.End.Column];
                    var newRow = dt.Rows.Add();

                    foreach (var cell in row)
                    {
                        newRow[cell.Start.Column - 1] = cell.Text;
                    }
                }
                return dt;
            }
        }


        /// <summary>
        /// A single progress dialog shared by the whole application, created with an empty title.
        /// </summary>
        public static Class.DDialog ddl = new DDialog("");

        public static string enkey = "1234567890123456";
        public static string cAuthKey = "YOUR_AUTH_KEY";
        public static string cEmlKey = "YOUR_EMAIL_KEY";

        /// <summary>
        /// Maps each ST key to a two-character code; some keys share a value, such as ST000008 and
        /// ST000009, so the mapping cannot be inverted.
        /// </summary>
        private static Dictionary<string, string> _stateMaster = new Dictionary<string, string>()
            {
                { "ST000001", "35" },
                { "ST000002", "28" },
                { "ST000003", "12" },
                { "ST000004", "18" },
                { "ST000005", "10" },
                { "ST000006", "04" },
                { "ST000007", "22" },
                { "ST000008", "26" },
                { "ST000009", "26" },
                { "ST000010", "07" },
                { "ST000011", "30" },
                { "ST000012", "24" },
                { "ST000013", "06" },
                { "ST000014", "02" },
                { "ST000015", "01" },
                { "ST000016", "20" },
                { "ST000017", "29" },
                { "ST000018", "32" },
                { "ST000019", "31" },
                { "ST000020", "23" },
                { "ST000021", "27" },
                { "ST000022", "14" },
                { "ST000023", "17" },
                { "ST000024", "15" },
                { "ST000025", "13" },
                { "ST000026", "21" },
                { "ST000027", "34" },
                { "ST000028", "03" },
                { "ST000029", "08" },
                { "ST000030", "11" },
                { "ST000031", "33" },
                { "ST000032", "16" },
                { "ST000033", "09" },
                { "ST000034", "05" },
                { "ST000035", "19" },
                { "ST000036", "99" },
                { "ST000037", "36" },
                { "ST000038", "37" },
                { "ST000039", "38" },
                { "ST000040", "97" },
                { "ST000041", "96" }
            };
    }
}
