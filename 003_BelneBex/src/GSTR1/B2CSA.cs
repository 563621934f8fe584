/*
 * Plain data classes that Newtonsoft.Json maps to and from JSON: a B2CSA record carries header
 * fields plus a list of B2CSAItem rate and amount rows.
 */
using BelneBex.GSTR1;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters; 
using System.Collections.Generic;
using System.ComponentModel;


namespace BelneBex.GSTR1
{
    public class B2CSA
    {
        public string omon { get; set; }
        /// <summary>
        /// StringEnumConverter writes the enum member's name, not its number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public B2CSSupplyType sply_ty { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public B2CSType typ { get; set; }
        [DefaultValue("")]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string etin { get; set; }
        public string pos { get; set; }
      
        public List<B2CSAItem> itms { get; set; }
    }

    public class B2CSAItem
    {        
        /// <summary>
        /// rt, txval and csamt are non-nullable, so they are written as 0 when unset.
        /// </summary>
        [DefaultValue(null)]
        public decimal rt { get; set; }
        [DefaultValue(null)]
        public decimal txval { get; set; }
        /// <summary>
        /// The nullable tax amounts can stay null when absent, unlike rt, txval and csamt.
        /// </summary>
        [DefaultValue(null)]
        public decimal? iamt { get; set; }
        [DefaultValue(null)]
        public decimal? camt { get; set; }
        [DefaultValue(null)]
        public decimal? samt { get; set; }
        [DefaultValue(null)]
        public decimal csamt { get; set; }
    }
}
