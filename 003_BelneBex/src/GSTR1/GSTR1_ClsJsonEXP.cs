namespace BelneBex.GSTR1
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    public class EXP
    {
        [JsonConverter(typeof(StringEnumConverter))]
        public EXPPaymentType exp_typ { get; set; }
        public List<EXPInvoice> inv { get; set; }
    }

    public class EXPInvoice
    {
        public string inum { get; set; }
        public string idt { get; set; }
        [DefaultValue(null)]
        public decimal? val { get; set; }
        public string sbpcode { get; set; }
        public string sbnum { get; set; }
        public string sbdt { get; set; }
        public List<EXPItem> itms { get; set; }
    }

    public class EXPItem
    {
        [DefaultValue(null)]
        public decimal? txval { get; set; }
        [DefaultValue(null)]
        public decimal? rt { get; set; }
        [DefaultValue(null)]
        public decimal? iamt { get; set; }
        [DefaultValue(null)]
        public decimal? csamt { get; set; }
    }

    public class CDNURA
    {
        [JsonConverter(typeof(StringEnumConverter))]
        public CDNURType type { get; set; }
        public string typ { get; set; }
        public string ntty { get; set; }
        public string ont_num { get; set; }
        public string ont_dt { get; set; }
        public string nt_num { get; set; }
        public string nt_dt { get; set; }
        public string pos { get; set; }
        [DefaultValue((string)null)] public decimal? val { get; set; }
        public List<CDNURAItem> itms { get; set; }
    }

    public class CDNURAItemDetail : CDNURItemDetail { }

    public class CDNRItemDetail : CDNURItemDetail { }
}
