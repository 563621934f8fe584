/*
 * Plain data classes that Newtonsoft.Json maps to and from a nested structure: a CDNR holds a list
 * of CDNRInvoice notes, and each note holds numbered CDNRItem entries carrying a CDNRItemDetail.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;
using BelneBex.Class;

namespace BelneBex.GSTR1
{
    public class CDNR
    {
        public string ctin { get; set; }
        public string cfs { get; set; }
        public List<CDNRInvoice> nt { get; set; }
    }

    public class CDNRInvoice
    {
        public string flag { get; set; }
        public string chksum { get; set; }
        public string nt_num { get; set; }
        public string nt_dt { get; set; }
        public string pos { get; set; }
        public string rchrg { get; set; }

        /// <summary>
        /// Serializes inv_typ as the enum member's name instead of its number.
        /// </summary>
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public B2BInvoiceType inv_typ { get; set; }
        public string ntty { get; set; }

        [DefaultValue(null)]
        public decimal? val { get; set; }
        public List<CDNRItem> itms { get; set; }
    }

    public class CDNRItem
    {
        public int num { get; set; }
        public CDNRItemDetail itm_det { get; set; }
    }
}
