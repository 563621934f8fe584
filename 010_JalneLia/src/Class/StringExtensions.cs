namespace JalneLia
{
    public static class StringExtensions
    {
        /// <summary>True when s is one of the comma separated values, e.g. "BR".SearchIn("BP,BR,CP").</summary>
        public static bool SearchIn(this string s, string csv)
        {
            if (s == null || csv == null) { return false; }
            foreach (string v in csv.Split(','))
            {
                if (v.Trim() == s.Trim()) { return true; }
            }
            return false;
        }

        public static bool IsBlankEmptyNull(this string s)
        {
            return GlobalClass.IsBlankEmptyNull(s);
        }
    }

    public static class ExtensionMethods
    {
        /// <summary>Null gives "", any other value its text trimmed.</summary>
        public static string ConverttoString(this object data)
        {
            string outval = "";
            try
            {
                if (data != null) { outval = System.Convert.ToString(data).Trim(); }
            }
            catch (System.Exception) { }
            return outval;
        }
    }
}
