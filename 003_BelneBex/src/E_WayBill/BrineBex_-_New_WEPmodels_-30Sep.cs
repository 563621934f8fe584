using System.ComponentModel;
namespace BelneBex.E_WayBill
{
    #region 1. Models
    /// <summary>
    /// Wraps one transport permit under the JSON key "ewbValue".
    /// </summary>
    public class ModelEWayBill_SYDERIO
    {
        public EWayBill_SYDERIO ewbValue { get; set; }
    }

    public class SYDERIO_EWayBills
    {
        public string DocumentNo { get; set; }

        public string VoucherCode { get; set; }
        public ModelEWayBill_SYDERIO modelEWayBill_SYDERIO { get; set; }
    }

    public class EWayBillItem_SYDERIO
    {
        public int itemNo { get; set; }
        public string productName { get; set; }
        public string productDesc { get; set; }
        [DefaultValue(null)]
        public string hsnCode { get; set; }
        /// <summary>
        /// DefaultValue(null) never equals a decimal value, so under DefaultValueHandling.Ignore
        /// decimal fields are still written, zeros included.
        /// </summary>
        [DefaultValue(null)]
        public decimal quantity { get; set; }
        [DefaultValue(null)]
        public string qtyUnit { get; set; }
        [DefaultValue(null)]
        public decimal taxableAmount { get; set; }
        [DefaultValue(null)]
        public decimal sgstRate { get; set; }
        [DefaultValue(null)]
        public decimal cgstRate { get; set; }
        [DefaultValue(null)]
        public decimal igstRate { get; set; }
        [DefaultValue(null)]
        public decimal cessRate { get; set; }
        [DefaultValue(null)]
        public decimal cessNonAdvol { get; set; }
    }
    #endregion
}
