/*
 * Defines a flat record that pairs the o-prefixed fields with gstin_ded and amt_ded, plus
 * non-nullable tax amounts and a flag.
 */
namespace BelneBex.GSTR7_Jul25
{
    public class TDSA
    {
        public string omonth { get; set; }
        public string ogstin_ded { get; set; }
        public double oamt_ded { get; set; }
        public string gstin_ded { get; set; }
        public double amt_ded { get; set; }
        public double iamt { get; set; }
        public double camt { get; set; }
        public double samt { get; set; }
        public string flag { get; set; }
    }
}
