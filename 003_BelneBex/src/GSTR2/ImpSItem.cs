/*
 * Holds one item of an ImpS. G2ImpS.GetModel numbers it from 1 within its invoice and copies its
 * amounts and eligibility text from one table row.
 */
using Newtonsoft.Json;
using System.ComponentModel;

namespace BelneBex.GSTR2
{
    public class ImpSItem
    {
        public int num { get; set; }
        public decimal txval { get; set; }
        public decimal rt { get; set; }
        public decimal iamt { get; set; }
        public decimal csamt { get; set; }
        public string elg { get; set; }
        /// <summary>
        /// The availed amounts come from columns that G2ImpS's table builders set to 0.0.
        /// </summary>
        [DefaultValue(null)]
        public decimal tx_i { get; set; }
        [DefaultValue(null)]
        public decimal tx_cs { get; set; }
    }
}
