/*
 * Static helpers for GST return and e-way bill data: dictionaries translate credit/debit note
 * reason codes, state codes and document-nature names into display labels and numeric codes. GSTIN
 * validation runs in two stages. validGSTIN first runs a regex check through checkPattern. It then
 * calls verifyCheckDigit, which rebuilds the last character with getGSTINWithCheckDigit and
 * compares the result with the input. Date, month and financial-year helpers turn strings into
 * other string or number forms. File and process helpers extract one named entry from a zip
 * archive and end Excel processes in the current session. The static dictionaries are the only
 * shared state, and no call order is required.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using Ionic.Zip;
using Newtonsoft.Json;

namespace BelneBex.Class
{
    /// <summary>
    /// Holds only static members apart from the private instance method SplitJson, which needs an
    /// instance to call.
    /// </summary>
    public class Utilities
    {


        #region Variables
        /// <summary>
        /// Maps credit/debit note reason codes R001 to R007 to their numbered descriptions;
        /// GetCNDNReason reads it after trimming the code.
        /// </summary>
        private static Dictionary<string, string> cndnReasons = new Dictionary<string, string>{
        { "R001", "01-Sales Return"},
        { "R002",  "02-Post sale discount"},
        { "R003",  "03-Deficiency in service"},
        { "R004",  "04-Correction in invoice"},
        { "R005",  "05-Change in POS"},
        { "R006",  "06-Finalization of Provisional assessment"},
        { "R007",  "07-Others"}};

        /// <summary>
        /// State code to state name; codes 1 to 9 appear both with and without a leading zero, so
        /// "7" and "07" both resolve to Delhi.
        /// </summary>
        private static Dictionary<string, string> states = new Dictionary<string, string>{
        {"01",	"Jammu & Kashmir"},
        {"02",	"Himachal Pradesh"},
        {"03",	"Punjab"},
        {"04",	"Chandigarh"},
        {"05",	"Uttarakhand"},
        {"06",	"Haryana"},
        {"07",	"Delhi"},
        {"08",	"Rajasthan"},
        {"09",	"Uttar Pradesh"},
        {"1", "Jammu & Kashmir"},
        {"2", "Himachal Pradesh"},
        {"3", "Punjab"},
        {"4", "Chandigarh"},
        {"5", "Uttarakhand"},
        {"6", "Haryana"},
        {"7", "Delhi"},
        {"8", "Rajasthan"},
        {"9", "Uttar Pradesh"},
        {"10",	"Bihar"},
        {"11",	"Sikkim"},
        {"12",	"Arunachal Pradesh"},
        {"13",	"Nagaland"},
        {"14",	"Manipur"},
        {"15",	"Mizoram"},
        {"16",	"Tripura"},
        {"17",	"Meghalaya"},
        {"18",	"Assam"},
        {"19",	"West Bengal"},
        {"20",	"Jharkhand"},
        {"21",	"Odisha"},
        {"22",	"Chhattisgarh"},
        {"23",	"Madhya Pradesh"},
        {"24",	"Gujarat"},
        {"25",	"Daman & Diu"},
        {"26",	"Dadra & Nagar Haveli & Daman & Diu"},
        {"27",	"Maharashtra"},
        {"29",	"Karnataka"},        
        {"30",	"Goa"},
        {"31",	"Lakshdweep"},
        {"32",	"Kerala"},
        {"33",	"Tamil Nadu"},
        {"34",	"Pondicherry"},
        {"35",	"Andaman & Nicobar Islands"},
        {"36",	"Telengana"},
        {"37",	"Andhra Pradesh"},
        {"38",	"Ladakh"},
        {"96",  "Foreign Country"},
        {"97",	"Other Territory"},
        {"99",  "Outside India"},
        };

        /// <summary>
        /// Short document keys to display labels; the empty key maps to an empty label so a blank
        /// key still resolves.
        /// </summary>
        public static Dictionary<string, string> docs_nature = new Dictionary<string, string>{
        {"sales",       "Invoice for outward supply"},
        {"purchase",    "Invoices For Inward Supply From Unregistred Person"},
        {"reivised",    "Revised Invoice"},
        {"dnote",       "Debit Note"},
        {"cnote",       "Credit Note" },
        {"receipt",     "Receipt Voucher"},
        {"payment",     "Payment Voucher"},
        {"refund",      "Refund Voucher"},
        {"chlnjobwork", "Delivery Challan for job work"},
        {"chlnsupply",  "Delivery Challan for supply on approval"},
        {"chlnliquid",  "Delivery Challan in case of liquid gas"},
        {"chlnwsupply", "Delivery Challan in case other than by way of supply (excluding at S no. 9 to 11)" },{"","" }};

        /// <summary>
        /// Label-to-code lookup that ignores case, so "invoices for outward supply" and "Invoices
        /// For Outward Supply" both give "1"; an empty label gives an empty code.
        /// </summary>
        public static Dictionary<string, string> docs_nature_Json = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) {
        { "Invoices for outward supply","1" },
        { "Invoices for inward supply from unregistered person", "2" },
        { "Revised Invoice", "3" },
        { "Debit Note", "4" },
        { "Credit Note", "5"},
        { "Receipt Voucher", "6" },
        { "Payment Voucher", "7" },
        { "Refund Voucher", "8"},
        { "Delivery Challan for job work" , "9"},
        { "Delivery Challan for supply on approval", "10" },
        { "Delivery Challan in case of liquid gas", "11" },
        { "Delivery Challan in case other than by way of supply (excluding at S no. 9 to 11)" , "12"},{"","" } };


        /// <summary>
        /// Inverse of docs_nature_Json keyed by the integer code; 0 maps to an empty label.
        /// </summary>
        public static Dictionary<int, string> docs_nature_Json_reverse = new Dictionary<int, string> {
        {   1,"Invoices for outward supply"},
        {   2, "Invoices for inward supply from unregistered person" },
        { 3, "Revised Invoice" },
        { 4, "Debit Note" },
        { 5, "Credit Note"},
        { 6, "Receipt Voucher" },
        { 7, "Payment Voucher" },
        { 8, "Refund Voucher"},
        { 9, "Delivery Challan for job work" },
        { 10, "Delivery Challan for supply on approval" },
        { 11, "Delivery Challan in case of liquid gas" },
        { 12, "Delivery Challan in case other than by way of supply (excluding at S no. 9 to 11)" },{0,"" } };

        public static char[] invalidChars = { '#','&', ',', '-', '/' };

        #endregion
        #region Methods

        /// <summary>
        /// Returns the text before the first hyphen, e.g. "07-Delhi" gives "07"; text with no
        /// hyphen comes back whole, and null or empty gives an empty string.
        /// </summary>
        public static string GetStateCode(string stateCodeName)
        {
            if (!string.IsNullOrEmpty(stateCodeName))
            {
                var scodename = stateCodeName.Split('-');
                if (scodename != null && scodename.Length > 0)
                {
                    // Split always yields at least one element, so index 0 exists whenever the
                    // input is non-empty.
                    return scodename[0];
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Builds "code-name" from the states table, e.g. "07" gives "07-Delhi"; an unknown code
        /// yields the code followed by a bare hyphen, since TryGetValue leaves the name null.
        /// </summary>
        public static string GetStateNameWithCode(string stateCode)
        {
            // The remapping happens before the lookup, so "99" returns "97-Other Territory" and
            // "28" returns "37-Andhra Pradesh".
            if (stateCode == "99")
            {
                stateCode = "97";
            }
            if (stateCode == "28")
            {
                stateCode = "37";
            }
            string statename = "";
            states.TryGetValue(stateCode, out statename);
            return stateCode + "-" + statename;
        }

        public static string GetCNDNReason(string rCode)
        {
            string reason;
            // The code is trimmed first, so " R001 " matches; an unknown code returns null, and a
            // null code throws on Trim.
            cndnReasons.TryGetValue(rCode.Trim(), out reason);
            return reason;
        }

        /// <summary>
        /// The check digit is verified only when the pattern matches; otherwise the method returns
        /// false without computing it.
        /// </summary>
        public static bool validGSTIN(string gstin)
        {
            //15 Character, First 2 numeric, next 10 from PAN, next1 numeric or character, then Z and last character numeric or character
            string strRegex = "[0-9]{2}[a-zA-Z]{5}[0-9]{4}[a-zA-Z]{1}[1-9A-Za-z]{1}[Z]{1}[0-9a-zA-Z]{1}";
            bool isValid = false;
            if (checkPattern(gstin, strRegex))
            {
                isValid = verifyCheckDigit(gstin);
            }
            return isValid;
        }
        /// <summary>
        /// Builds a new Regex on each call and tests it against the trimmed input.
        /// </summary>
        private static bool checkPattern(string inputval, string regxpatrn)
        {
            Regex regex = new Regex(regxpatrn);
            return regex.Match((inputval.Trim())).Success;
        }

        private static bool verifyCheckDigit(string gstinWCheckDigit)
        {
            bool isCDValid = false;
            // Drops the last character, recomputes it, and compares the rebuilt string with the
            // trimmed input, so the result is true only if the final character equals the computed
            // one.
            string calculatedCheckDigit = getGSTINWithCheckDigit(gstinWCheckDigit.Substring(0, gstinWCheckDigit.Length - 1));
            if (gstinWCheckDigit.Trim().Equals(calculatedCheckDigit))
            {
                isCDValid = true;
            }
            return isCDValid;
        }

        /// <summary>
        /// Appends a check character computed over a 36-symbol alphabet; a null input throws before
        /// any work is done.
        /// </summary>
        public static string getGSTINWithCheckDigit(string gstinWOCheckDigit)
        {
            int factor = 2;
            int sum = 0;
            int checkCodePoint = 0;
            char[] cpChars;
            char[] inputChars;
            // Digits take code points 0 to 9 and letters 10 to 35; the input is upper-cased, so
            // case does not change the result.
            string cpString = "0123456789" + "ABCDEFGHIJKLMNOPQRSTUVWXYZ";

            try
            {
                if (gstinWOCheckDigit == null)
                {
                    throw new Exception("GSTIN supplied for checkdigit calculation is null");
                }

                cpChars = cpString.ToCharArray();
                inputChars = gstinWOCheckDigit.Trim().ToUpper().ToCharArray();

                // mod is 36, the alphabet size, and serves both as the carry base and as the final
                // modulus.
                int mod = cpChars.Length;
                // Walks from the rightmost character with factor 2, then alternates 1, 2, ...;
                // e.g. "AB": B=11×2=22, A=10×1=10, sum 32, check (36−32)%36=4, giving "AB4".
                for (int i = inputChars.Length - 1; i >= 0; i--)
                {
                    int codePoint = -1;
                    for (int j = 0; j < cpChars.Length; j++)
                    {
                        if (cpChars[j] == inputChars[i])
                        {
                            codePoint = j;
                        }
                    }
                    int digit = factor * codePoint;
                    factor = (factor == 2) ? 1 : 2;
                    // Folds a product of 36 or more back into range by adding quotient and
                    // remainder, e.g. Z=35×2=70 becomes 1+34=35.
                    digit = (digit / mod) + (digit % mod);
                    sum += digit;
                }
                // The outer % mod makes a sum that is already a multiple of 36 give check point 0
                // instead of 36.
                checkCodePoint = (mod - (sum % mod)) % mod;
                return gstinWOCheckDigit + cpChars[checkCodePoint];
            }
            finally
            {
                inputChars = null;
                cpChars = null;
            }
        }



        /// <summary>
        /// Maps return section names to summary section codes; the match is exact and
        /// case-sensitive.
        /// </summary>
        public static string GetSecCode(string sec)
        {
            switch (sec)
            {
                //RETSummary SecCode
                case "b2b": return "A8";
                case "b2cl": return "A7";
                case "b2cs": return "A6";
                case "cdnr": return "A5";
                case "cdnur": return "A4";
                case "exp": return "A3";
                case "at": return "A2";
                case "atadj": return "A1";
                case "exemp": return "A0";
                case "hsn": return "AA";

                // Unknown section names are returned unchanged.
                default: return sec;
            }
        }

        /// <summary>
        /// The input is trimmed and matched exactly against three labels; a null input throws.
        /// </summary>
        public static int GetEWBTransactionType(string trnType)
        {
            var result = 0;
            switch (trnType.Trim())
            {
                case "Regular":
                    result = 1;
                    break;
                case "Bill To - Ship To":
                    result = 2;
                    break;
                case "Bill From - Dispatch From":
                    result = 3;
                    break;
                // Any other label, including an empty one, gives type 4.
                default:
                    result = 4;
                    break;
            }
            return result;
        }

        /// <summary>
        /// A DateTime input is first written as dd/MM/yyyy so that both branches parse the same
        /// string shape; a null input throws on GetType.
        /// </summary>
        public static string FormatDateString(object dateString, string format = "dd-MMM-yyyy")
        {
            DateTime thisDate;
            string thisDateString = "";
            string p = "";
            if (dateString.GetType() == typeof(DateTime))
            {
                p = ((DateTime)dateString).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
            }
            else
            {
                p = dateString.ConvertToString();
            }

            // The first attempt parses with the current culture and the second with the invariant
            // culture, e.g. "05/04/2024" with the default format gives "05-Apr-2024".
            if (DateTime.TryParseExact(p, "dd/MM/yyyy", null,
                System.Globalization.DateTimeStyles.None, out thisDate))
            {
                // A date that prints as 30-Dec-99 in the dd-MMM-yy pattern is returned as an empty
                // string rather than formatted.
                if (thisDate.ToString("dd-MMM-yy") == "30-Dec-99")
                    thisDateString = "";
                else
                    thisDateString = thisDate.ToString(format, CultureInfo.InvariantCulture);
            }
            else if (DateTime.TryParseExact(p, "dd/MM/yyyy", CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.None, out thisDate))
            {
                if (thisDate.ToString("dd-MMM-yy") == "30-Dec-99")
                    thisDateString = "";
                else
                    thisDateString = thisDate.ToString(format, CultureInfo.InvariantCulture);
            }
            else
            {
                // Text that matches neither parse is passed through unchanged.
                thisDateString = p;
            }

            return thisDateString;
        }

        /// <summary>
        /// Reads the whole archive into memory and extracts only the first entry whose archive path
        /// equals filename exactly, overwriting any existing file; a missing source file does
        /// nothing.
        /// </summary>
        public static void ExtractZipFile(string sourcepath, string destinationpath, string filename)
        {
            try
            {
                if (File.Exists(Path.Combine(sourcepath)))
                {
                    using (MemoryStream ms = new MemoryStream(File.ReadAllBytes(Path.Combine(sourcepath))))
                    {
                        using (ZipFile zip = ZipFile.Read(ms))
                        {
                            foreach (ZipEntry entry in zip)
                            {
                                // The comparison is case-sensitive and includes any folder prefix
                                // stored in the entry name.
                                if (entry.FileName == filename)
                                {
                                    entry.Extract(destinationpath, ExtractExistingFileAction.OverwriteSilently);
                                    break;
                                }
                            }

                        }
                        ms.Close();
                    }
                }
            }
            catch
            {
                // Every failure, including a missing entry path or a locked destination, is
                // swallowed and logged with the same generic message.
                GlobalClass.WriteLog(new Exception("Zip Extract Error", new Exception("Zip Extract Error")), GlobalClass.LogType.Error);
            }
        }

        /// <summary>
        /// Keeps whitespace, ASCII letters, digits and _ @ . / &amp; -, e.g. "A#B,C-1" becomes
        /// "ABC-1"; a null input throws.
        /// </summary>
        public static string RemoveSpecialChars(string mData)
        {
            return Regex.Replace(mData, @"[^\sA-Za-z0-9_@./&-]", "");
        }

        public static int GetMonthNumber(string monthName)
        {
            if (!string.IsNullOrEmpty(monthName))
            {
                // Expects a full month name in the current culture, e.g. "April" gives 4; an
                // unrecognised name throws FormatException, while null or empty gives 0.
                return DateTime.ParseExact(monthName, "MMMM", null).Month;
            }
            return 0;
        }

        /// <summary>
        /// Uses an April-to-March year: in May 2024 this gives "2024-2025", and in February 2024 it
        /// gives "2023-2024".
        /// </summary>
        public static string GetCurrentFinancialYear()
        {
            int CurrentYear = DateTime.Today.Year;
            int PreviousYear = DateTime.Today.Year - 1;
            int NextYear = DateTime.Today.Year + 1;
            string PreYear = PreviousYear.ToString();
            string NexYear = NextYear.ToString();
            string CurYear = CurrentYear.ToString();
            string FinYear = "";

            if (DateTime.Today.Month > 3)
                FinYear = CurYear + "-" + NexYear;
            else
                FinYear = PreYear + "-" + CurYear;

            return FinYear.Trim();
        }

        /// <summary>
        /// Splits "2023-24" into {"2023", "2024"} by prefixing the second part with the century
        /// digits of the first; input without a hyphen throws when index 1 is read.
        /// </summary>
        public static string[] GetSeprateYear(string financialYear)
        {
            string[] SepYear = null;
            if (!string.IsNullOrEmpty(financialYear))
            {
                financialYear = financialYear.Trim();
                SepYear = financialYear.Split('-');
                SepYear[1] = SepYear[0].Substring(0, 2) + SepYear[1];
            }
            return SepYear;
        }

        /// <summary>
        /// Ends processes named "Excel" only when they run in the same Windows session as this
        /// process.
        /// </summary>
        public static void KillCurrentUserExcelApplication()
        {
            int CurrentProcessSession = Process.GetCurrentProcess().SessionId;
            var processList = Process.GetProcessesByName("Excel");
            foreach (Process process in processList)
            {
                // A failure on one process is ignored so that the loop still reaches the rest.
                try
                {
                    if (process.SessionId == CurrentProcessSession)
                    {
                        process.Kill();
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Serialises the list in pages of pageSize items each; pageSize is expected to be
        /// positive.
        /// </summary>
        private List<string> SplitJson<T>(List<T> listOfObjects, int pageSize)
        {
            var lstBatch = new List<string>();
            // The page count rounds up: 25 items with pageSize 10 give 3 pages of 10, 10 and 5,
            // and an empty list gives no pages.
            double r = Math.Ceiling((double)listOfObjects.Count / pageSize);

            for (int i = 1; i <= r; i++)
            {
                int currentPage = pageSize * (i - 1);

                string jsonObj = JsonConvert.SerializeObject(listOfObjects.Skip(currentPage).Take(pageSize).ToList());
                lstBatch.Add(jsonObj);
            }
            return lstBatch;
        }
        #endregion

    }
}
