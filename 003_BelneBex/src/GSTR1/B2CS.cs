using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.ComponentModel;

namespace BelneBex.GSTR1
{
    #region GSTR1 Details 
    /// <summary>
    /// One B2CS row, serialised with Newtonsoft.Json. sply_ty and typ are written as enum member
    /// names, not numbers. etin is left out when null, so an empty string would still be sent. The
    /// [DefaultValue] attributes only matter if the serializer settings use DefaultValueHandling;
    /// otherwise null amounts and rate are written as JSON null. The property names are the JSON
    /// keys, so renaming one changes the output.
    /// </summary>
    public class B2CS
    {

        /// <summary>
        /// Type of Supply - Based on the place of supply, select the Intra-State or Inter-State supply type.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public B2CSSupplyType sply_ty { get; set; }

        /// <summary>
        /// Rate - Enter the applicable tax rate.
        /// </summary>
        [DefaultValue(null)]
        public Decimal? rt { get; set; }

        /// <summary>
        /// Type - Select the omission type
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public B2CSType typ { get; set; }

        /// <summary>
        /// Ecommerce GSTIN - Select the GSTIN of the e-Commerce operator.
        /// 
        /// Not to be filled when the supply is not made through any e-commerce operator.
        /// </summary>
        [DefaultValue("")]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public String etin { get; set; }

        /// <summary>
        /// Place of Supply - Select the two digit state code
        /// </summary>
        public String pos { get; set; }

        /// <summary>
        /// Taxable Value - Enter the total taxable value of these liable to tax.
        /// </summary>
        [DefaultValue(null)]
        public Decimal? txval { get; set; }

        /// <summary>
        /// Integrated Tax - Enter the Integrated tax paid on the outward supplies.
        /// </summary>
        [DefaultValue(null)]
        public Decimal? iamt { get; set; }

        /// <summary>
        /// Central Tax - Enter the CGST paid on the outward supplies.
        /// </summary>
        [DefaultValue(null)]
        public Decimal? camt { get; set; }

        /// <summary>
        /// State/UT Tax - Enter the SGST paid on the outward supplies.
        /// </summary>
        [DefaultValue(null)]
        public Decimal? samt { get; set; }

        /// <summary>
        /// Cess - Enter cess that has been charged.
        /// </summary>
        [DefaultValue(null)]
        public Decimal? csamt { get; set; }

    }
    #endregion
}
