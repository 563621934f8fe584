/*
 * Data shapes for B2B invoice records. A B2B holds a ctin and its invoices. Each B2BInvoice holds
 * header values and a list of numbered B2BItem entries, and each item wraps one B2BItemDetail of
 * decimal amounts. Only properties are declared, so these classes carry values for serialization
 * and have no behaviour.
 */
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Management;
using System.Xml.Serialization;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.ComponentModel;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace BelneBex.GSTR1
{
    public class B2B
    {
        public string ctin { get; set; }
        public List<B2BInvoice> inv { get; set; }
    }
    public class B2BInvoice
    {
        public string inum { get; set; }
        public string idt { get; set; }
        [DefaultValue(null)]
        public double? val { get; set; }
        public string pos { get; set; }
        public string rchrg { get; set; }
        public string etin { get; set; }
        /// <summary>
        /// StringEnumConverter makes Json.NET read and write inv_typ as the enum member's name
        /// rather than its number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public B2BInvoiceType inv_typ { get; set; }
        public List<B2BItem> itms { get; set; }
    }
    public class B2BItemDetail
    {
        [DefaultValue(null)]
        public decimal? txval { get; set; }
        [DefaultValue(null)]
        public decimal? rt { get; set; }
        [DefaultValue(null)]
        public decimal? iamt { get; set; }
        [DefaultValue(null)]
        public decimal? camt { get; set; }
        [DefaultValue(null)]
        public decimal? samt { get; set; }
        [DefaultValue(null)]
        public decimal csamt { get; set; }
    }
    public class B2BItem
    {
        public int num { get; set; }
        public B2BItemDetail itm_det { get; set; }
    }
}
