/*
 * Holds one item of decimal amounts for GSTR4 data: six properties carry a DefaultValue attribute
 * of null, and num has none.
 */
using BelneBex.Class;
using BelneBex.GSTR4;
using Newtonsoft.Json;
using System.ComponentModel;
using System.Windows.Forms;

namespace BelneBex.GSTR4
{
    public class TxpdItem
    {
        [DefaultValue(null)]
        public decimal rt { get; set; }
        [DefaultValue(null)]
        public decimal ad_amt { get; set; }
        [DefaultValue(null)]
        public decimal iamt { get; set; }
        [DefaultValue(null)]
        public decimal camt { get; set; }
        [DefaultValue(null)]
        public decimal samt { get; set; }
        [DefaultValue(null)]
        public decimal csamt { get; set; }
        public decimal num { get; set; }
    }
}
