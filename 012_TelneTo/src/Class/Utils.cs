using System;
using System.Collections.Generic;
using System.Globalization;

namespace TelneTo.Class
{
    public static class Utils
    {
        /// <summary>
        /// GST state codes (two digits, as stored in T52F11) and their names.
        /// </summary>
        private static Dictionary<string, string> states = new Dictionary<string, string>
        {
            {"01", "Jammu & Kashmir"}, {"02", "Himachal Pradesh"}, {"03", "Punjab"}, {"04", "Chandigarh"},
            {"05", "Uttarakhand"}, {"06", "Haryana"}, {"07", "Delhi"}, {"08", "Rajasthan"},
            {"09", "Uttar Pradesh"}, {"10", "Bihar"}, {"11", "Sikkim"}, {"12", "Arunachal Pradesh"},
            {"13", "Nagaland"}, {"14", "Manipur"}, {"15", "Mizoram"}, {"16", "Tripura"},
            {"17", "Meghalaya"}, {"18", "Assam"}, {"19", "West Bengal"}, {"20", "Jharkhand"},
            {"21", "Odisha"}, {"22", "Chhattisgarh"}, {"23", "Madhya Pradesh"}, {"24", "Gujarat"},
            {"25", "Daman & Diu"}, {"26", "Dadra & Nagar Haveli & Daman & Diu"}, {"27", "Maharashtra"},
            {"29", "Karnataka"}, {"30", "Goa"}, {"31", "Lakshadweep"}, {"32", "Kerala"},
            {"33", "Tamil Nadu"}, {"34", "Puducherry"}, {"35", "Andaman & Nicobar Islands"},
            {"36", "Telangana"}, {"37", "Andhra Pradesh"}, {"38", "Ladakh"},
            {"96", "Foreign Country"}, {"97", "Other Territory"}, {"99", "Outside India"}
        };

        /// <summary>
        /// Reason codes of credit and debit notes (T53F11) and the GST nature of return.
        /// </summary>
        private static Dictionary<string, string> cndnReasons = new Dictionary<string, string>
        {
            {"R001", "01-Sales Return"},
            {"R002", "02-Post sale discount"},
            {"R003", "03-Deficiency in service"},
            {"R004", "04-Correction in invoice"},
            {"R005", "05-Change in POS"},
            {"R006", "06-Finalization of Provisional assessment"},
            {"R007", "07-Others"}
        };

        /// <summary>
        /// State name of a GST state code; "" when the code is blank or unknown.
        /// </summary>
        public static string GetStateName(string posCode)
        {
            string name;
            return states.TryGetValue((posCode ?? "").Trim(), out name) ? name : "";
        }

        /// <summary>
        /// Nature of return for a credit/debit note reason code; "" when the code is blank or unknown.
        /// </summary>
        public static string GetCNDNReason(string reasonCode)
        {
            string reason;
            return cndnReasons.TryGetValue((reasonCode ?? "").Trim(), out reason) ? reason : "";
        }

        /// <summary>
        /// A DateTime, or a dd/MM/yyyy string, in the given format; the empty date (30-Dec-1899)
        /// gives "", anything else that does not parse comes back as its string.
        /// </summary>
        public static string FormatDateString(object dateString, string format = "dd-MMM-yyyy")
        {
            string p = dateString is DateTime ? ((DateTime)dateString).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) : dateString.ConvertToString();
            DateTime d;
            if (!DateTime.TryParseExact(p, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
                return p;
            return d.ToString("dd-MMM-yy", CultureInfo.InvariantCulture) == "30-Dec-99" ? "" : d.ToString(format, CultureInfo.InvariantCulture);
        }
    }
}
