/*
 * Defines the JSON shape for import records: each trade name and ctin carries a list of Boe
 * entries holding dates, amounts and status.
 */
using System.Collections.Generic;
namespace BelneBex.GSTR2BNew
{
    public class ImpgSez
    {
        public string trdnm {  get; set; }
        public string ctin { get; set; }
        /// <summary>
        /// Each entry becomes one table row. A null list makes the conversion fail and return null.
        /// </summary>
        public List<Boe> boe { get; set; }
    }
    public class Boe
    {
        /// <summary>
        /// Dates are dd-MM-yyyy strings, and a blank date is allowed.
        /// </summary>
        public string boedt {  get; set; }
        public string imsStatus { get; set; }
        public string isamd { get; set; }
        public string refdt { get; set; }
        public double txval {  get; set; }
        public string boenum { get; set; }
        public double cgst {  get; set; }
        public double cess { get; set; }
        public double igst { get; set; }
        public string portcode { get; set; }
    }
}
