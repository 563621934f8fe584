using System;
using System.Linq;

namespace BelneBex.Class
{
    public static class ExtensionMethods
    {
        public static string ConvertToString(this object data)
        {
            string returnString = "";
            try
            {
                if (data != null)
                {
                    returnString = Convert.ToString(data).Trim();
                }
            }
            catch (Exception) { }
            return returnString;
        }

        public static decimal ConvertToDecimal(this object data)
        {
            decimal returnValue = 0;
            try
            {
                if (data != null && data != DBNull.Value)
                {
                    decimal.TryParse(Convert.ToString(data).Trim(), out returnValue);
                }
            }
            catch (Exception) { }
            return returnValue;
        }

        public static string FormatDateString(this object dateString, string format = "dd-MMM-yyyy")
        {
            return Utilities.FormatDateString(dateString, format);
        }

        /// <summary>Month of a date value in the given format ("MM").</summary>
        public static string GetMonthMMFormat(this object dateString, string format)
        {
            return Utilities.FormatDateString(dateString, format);
        }

        public static string GetStateCodeFromString(this object data)
        {
            string returnString = "";
            try
            {
                if (data != null)
                {
                    returnString = Convert.ToString(data).Trim().Substring(0, 2);
                }
            }
            catch (Exception) { }
            return returnString;
        }

        /// <summary>The text without the characters of Utilities.invalidChars.</summary>
        public static string RemoveInvalidChars(this object data)
        {
            return new string(data.ConvertToString().Where(c => !Utilities.invalidChars.Contains(c)).ToArray());
        }

        public static string CheckForNull(this string data)
        {
            return data ?? "";
        }

        public static int GetMonthNumber(this string monthName)
        {
            return Utilities.GetMonthNumber(monthName);
        }

        public static string[] GetSeprateYear(this string financialYear)
        {
            return Utilities.GetSeprateYear(financialYear);
        }

        public static string GetStateNameWithCode(this string stateCode)
        {
            return Utilities.GetStateNameWithCode(stateCode);
        }
    }

    public static class PrettySize
    {
        static readonly string[] units = { "bytes", "KB", "MB", "GB", "TB" };

        /// <summary>A byte count in the largest unit that keeps it at or above 1, e.g. "1.5 MB".</summary>
        public static string ToPrettySize(long bytes, int decimals)
        {
            double size = bytes;
            int unit = 0;
            while (Math.Abs(size) >= 1024 && unit < units.Length - 1)
            {
                size /= 1024;
                unit++;
            }
            return unit == 0 ? bytes + " " + units[0] : Math.Round(size, decimals).ToString("0." + new string('0', Math.Max(decimals, 1))) + " " + units[unit];
        }
    }
}
