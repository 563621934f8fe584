/*
 * Holds IGST, CGST, SGST and cess amounts, filled by G2Itcr from row 0.
 */
using Newtonsoft.Json;


namespace BelneBex.GSTR2
{
    public class Rule22
    {
        public decimal iamt { get; set; }
        public decimal camt { get; set; }
        public decimal samt { get; set; }
        public decimal csamt { get; set; }
    }
}
