/*
 * Translates the four eligibility labels into two-letter codes for JSON output.
 */
namespace BelneBex
{
    public class Eligibility_ITC
    {
        public const string Ineligible = "Ineligible";
        public const string Inputs = "Inputs";
        public const string Capital_goods = "Capital goods";
        public const string Input_services = "Input services";
        /// <summary>
        /// Matching is an exact, case-sensitive comparison against the constant strings. Any other
        /// label, including null, falls through to the default branch.
        /// </summary>
        public static string GetJsonCodeString(string elg)
        {
            switch (elg)
            {
                case Eligibility_ITC.Ineligible: return "no";
                case Eligibility_ITC.Inputs: return "ip";
                case Eligibility_ITC.Capital_goods: return "cp";
                case Eligibility_ITC.Input_services: return "is";
                default: return "";
            }
        }
    }
}
