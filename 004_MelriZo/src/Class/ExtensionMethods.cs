/*
 * Extension helpers on object that turn any value into trimmed text and re-render day/month/year
 * dates for display. FormatDateString first brings its input to a dd/MM/yyyy string, using
 * ConverttoString for anything that is not a DateTime. It then parses that string and formats it
 * again, and returns the text unchanged when it does not parse.
 */
using System;

namespace MelriZo.Class
{
    public static class ExtensionMethods
    {
        /// <summary>
        /// Returns "" for null or when the conversion throws, and otherwise the trimmed string
        /// form; for example 42 gives "42" and "  ab " gives "ab".
        /// </summary>
        public static string ConverttoString(this object data)
        {
            string outval = "";
            try
            {
                if (data != null)
                {
                    outval = Convert.ToString(data).Trim();
                }
            }
            catch (Exception)
            {
            }
            return outval;
        }


        /// <summary>
        /// Input that parses as dd/MM/yyyy is re-rendered in format, so "05/01/2024" becomes
        /// "05-Jan-2024" with the default. Text that does not parse comes back as it was, so
        /// "2024-01-05" is returned unchanged.
        /// </summary>
        public static string FormatDateString(this object dateString, string format = "dd-MMM-yyyy")
        {
            DateTime date;
            string result = "";
            string strdate = "";

            // dateString must not be null, because GetType is called on it directly before any
            // conversion.
            if (dateString.GetType() == typeof(DateTime))
            {
                // A DateTime is rendered in the same dd/MM/yyyy shape that text input is expected
                // in, so both kinds go through one parse path below.
                strdate = ((DateTime)dateString).ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
            }
            else
            {
                strdate = dateString.ConverttoString();
            }


            // Expecting input as dd/MM/yyyy
            if (DateTime.TryParseExact(strdate,
                                        "dd/MM/yyyy",
                                        null,
                                        System.Globalization.DateTimeStyles.None,
                                        out date))
            {
                // A 30 December in any year whose last two digits are 99 gives an empty result;
                // for example 30/12/1899 and 30/12/1999 both return "".
                if (date.ToString("dd-MMM-yy").Equals("30-Dec-99"))
                {
                    result = "";
                }
                else
                {
                    result = date.ToString(format, System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            else if (DateTime.TryParseExact(strdate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out date))
            {
                // Reached only when the current-culture parse above failed and the
                // invariant-culture parse succeeded; the same 30 December rule applies here.
                if (date.ToString("dd-MMM-yy").Equals("30-Dec-99"))
                {
                    result = "";
                }
                else
                {
                    result = date.ToString(format, System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            else
            {
                result = strdate;
            }
            return result;
        }
    }
}
