/*
 * Holds one document for G2ImpG. GetModel fills is_sez, stin, boe_num, boe_dt, boe_val and
 * port_code from the first row of an invoice group, and adds one item per row to itms.
 */
using System.Collections.Generic;

namespace BelneBex.GSTR2
{
    public class ImpG
    {
        public string flag { get; set; }
        public string is_sez { get; set; }
        public string stin { get; set; }
        public string boe_num { get; set; }
        public string boe_dt { get; set; }
        public decimal boe_val { get; set; }
        public string chksum { get; set; }
        public string port_code { get; set; }
        public List<ImpGItem> itms { get; set; }
    }
}
