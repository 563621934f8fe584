/*
 * Plain data classes that Newtonsoft.Json serializes: each AdvanceTaxInvoice holds two strings, a
 * supply type and a list of AdvanceTaxInvoiceDetial rows carrying decimal amounts.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace BelneBex.GSTR1
{
    public class AdvanceTaxInvoice
    {
       
        public string flag { get; set; }
        public string pos { get; set; }
        /// <summary>
        /// StringEnumConverter writes sply_ty as the enum member's name, not its number, and reads
        /// names back.
        /// </summary>
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public AdvanceTaxSupplyType sply_ty { get; set; }   
        public List<AdvanceTaxInvoiceDetial> itms { get; set; }
        
    }

    public class AdvanceTaxInvoiceDetial
    {
        [DefaultValue(null)]
        public decimal rt { get; set; }
        public decimal ad_amt { get; set; }
        public decimal camt { get; set; }
        public decimal samt { get; set; }
        [DefaultValue(null)]
        public decimal csamt { get; set; }   
        public decimal iamt { get; set; } 
    }
}
