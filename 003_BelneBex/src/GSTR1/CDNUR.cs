/*
 * Plain data classes for a Newtonsoft.Json record: a CDNUR entry carries header text fields, an
 * optional total and a list of numbered CDNURItem lines, each wrapping one CDNURItemDetail of
 * decimal amounts.
 */
namespace BelneBex.GSTR1
{
    using System.ComponentModel;
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;


    public class CDNUR
    {
        /// <summary>
        /// StringEnumConverter reads and writes this value as the enum member's name instead of its
        /// number.
        /// </summary>
        [JsonConverter(converterType:typeof(StringEnumConverter))]
        public CDNURType type { get; set; }
        public string pos { get; set; }
        public string typ { get; set; }
        public string ntty { get; set; }
        public string nt_num { get; set; }
        public string nt_dt { get; set; }
        /// <summary>
        /// Nullable, so a missing value stays null rather than becoming 0; the DefaultValue
        /// attribute only matters to serializer settings that skip default values.
        /// </summary>
        [DefaultValue((string) null)] public decimal? val { get; set; }
        public List<CDNURItem> itms { get; set; }
    }

    public class CDNURItemDetail
    {
        [DefaultValue((string) null)]
        public decimal rt { get; set; }

        [DefaultValue((string) null)]
        public decimal txval { get; set; }
        public decimal iamt { get; set; }
        public decimal camt { get; set; }
        public decimal samt { get; set; }
        [DefaultValue((string) null)] public decimal csamt { get; set; }
    }

    public class CDNURItem
    {
        public int num { get; set; }
        public CDNURItemDetail itm_det { get; set; }
    }
}
