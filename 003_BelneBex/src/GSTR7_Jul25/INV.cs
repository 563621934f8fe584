/*
 * Defines an invoice line with number, date, value, deducted amount and flag.
 */
namespace BelneBex.GSTR7_Jul25
{
    public class INV
    {
        public string inum { get; set; }
        public string idt { get; set; }
        public double ival { get; set; }
        public double amt_ded { get; set; }
        /// <summary>
        /// These tax amounts are nullable, so any of them can be absent.
        /// </summary>
        public double? iamt { get; set; }
        public double? camt { get; set; }
        public double? samt { get; set; }
        public string flag { get; set; }
    }
}
