/*
 * Extension helpers that turn any object into a trimmed string, returning an empty string instead
 * of throwing on null or on a conversion failure.
 */
namespace TelneTo.Class
{
    public static class ExtensionMethods
    {
        public static string FormatDateString(this object dateString, string format = "dd-MMM-yyyy")
        {
            return Utils.FormatDateString(dateString, format);
        }

        public static string ConvertToString(this object data)
        {
            string returnString = "";
            try
            {
                if (data != null)
                {
                    returnString = System.Convert.ToString(data).Trim();
                }
            }
            catch (System.Exception) { }
            return returnString;
        }

        public static string GetStateCodeFromString(this object data)
        {
            string returnString = "";
            try
            {
                if (data != null)
                {
                    // Keeps the first two characters after trimming, e.g. " 27ABC" gives "27";
                    // shorter input makes Substring throw, which yields "".
                    returnString = System.Convert.ToString(data).Trim().Substring(0, 2);
                }
            }
            catch (System.Exception) { }
            return returnString;
        }
    }
}
