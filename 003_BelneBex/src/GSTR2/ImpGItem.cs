/*
 * Holds one item of an ImpG. G2ImpG.GetModel numbers it within its invoice and fills its amounts,
 * eligibility text and availed amounts from one table row.
 */
using Newtonsoft.Json;
using System.ComponentModel;

namespace BelneBex.GSTR2
{
    public class ImpGItem
    {
        public int num { get; set; }
        public decimal txval { get; set; }
        public decimal rt { get; set; }
        public decimal iamt { get; set; }
        public decimal csamt { get; set; }
        public string elg { get; set; }
        /// <summary>
        /// tx_i and tx_cs come from the Availed_ITC columns, which both G2ImpG table builders set
        /// to 0.0.
        /// </summary>
        [DefaultValue(null)]
        public decimal tx_i { get; set; }
        [DefaultValue(null)]
        public decimal tx_cs { get; set; }
    }
}
