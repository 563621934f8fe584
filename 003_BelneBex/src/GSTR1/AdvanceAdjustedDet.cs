namespace BelneBex.GSTR1
{
    /// <summary>
    /// Serialised model for one advance-adjustment entry; sply_ty is written by its enum name
    /// rather than its number because of the StringEnumConverter.
    /// </summary>
    public class AdvanceAdjustedDetails
    {
        public string flag { get; set; }//flag to indicate addition or deletion
        public string pos { get; set; }//place of supply
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public AdvanceAdjustedDetailsSupplyType sply_ty { get; set; }//supply type
        public System.Collections.Generic.List<AdvanceAdjustedItem> itms { get; set; }
    }
    public class AdvanceAdjustedItem
    {
        /// <summary>
        /// DefaultValue(null) never matches a non-nullable decimal, so a zero rate is still written
        /// out.
        /// </summary>
        [System.ComponentModel.DefaultValue(null)]
        public decimal rt { get; set; }//tax rate
        public decimal ad_amt { get; set; }//gross advance paid/adjusted
        public decimal camt { get; set; }//central tax amount
        public decimal samt { get; set; }//state tax amount
        public decimal iamt { get; set; }//integrated tax amount
        [System.ComponentModel.DefaultValue(null)]
        public decimal csamt { get; set; }//cess amount
    }
}
