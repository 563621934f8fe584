/*
 * Plain property bags for one e-way bill. SYDERIO_EWayBills links a DocumentNo and VoucherCode to
 * ModelEWayBill_SYDERIO, whose ewbValue holds the EWayBill_SYDERIO header, and that header keeps
 * its lines in itemList as EWayBillItem_SYDERIO entries. None of the classes checks or computes
 * anything, so every value is whatever the caller assigns.
 */
using System.Collections.Generic;
using System.ComponentModel;
namespace BelneBex.E_WayBill
{
    #region 1. Models
    public class ModelEWayBill_SYDERIO
    {
        /// <summary>
        /// The bill sits one level down under this property rather than at the top of the model,
        /// and it stays null until assigned.
        /// </summary>
        public EWayBill_SYDERIO ewbValue { get; set; }
    }

    public class SYDERIO_EWayBills
    {
        public string DocumentNo { get; set; }

        public string VoucherCode { get; set; }
        /// <summary>
        /// Holds the bill for this document and voucher pair; it is null until assigned, so readers
        /// should check it before going on to ewbValue.
        /// </summary>
        public ModelEWayBill_SYDERIO modelEWayBill_SYDERIO { get; set; }
    }

    public class EWayBill_SYDERIO
    {
        public string userGstin { get; set; }
        public string supplyType { get; set; }
        public int subSupplyType { get; set; }
        public string subSupplyDesc { get; set; }
        public string docType { get; set; }
        public string docNo { get; set; }
        public string docDate { get; set; }
        /// <summary>
        /// Kept as an integer code, like subSupplyType, while supplyType and docType are strings.
        /// </summary>
        public int transactionType { get; set; }
        public string fromGstin { get; set; }
        public string fromTrdName { get; set; }
        public string fromAddr1 { get; set; }
        public string fromAddr2 { get; set; }
        public string fromPlace { get; set; }
        /// <summary>
        /// The pincodes and the four state codes are integers, so a leading zero in a source value
        /// is not kept.
        /// </summary>
        public int fromPincode { get; set; }
        public int fromStateCode { get; set; }
        public int actFromStateCode { get; set; }
        public string toGstin { get; set; }
        public string toTrdName { get; set; }
        public string toAddr1 { get; set; }
        public string toAddr2 { get; set; }
        public string toPlace { get; set; }
        public int toPincode { get; set; }
        public int toStateCode { get; set; }
        public int actToStateCode { get; set; }
        /// <summary>
        /// The amounts are decimal, so sums keep exact decimal digits instead of binary
        /// floating-point rounding.
        /// </summary>
        public decimal totalValue { get; set; }
        public decimal cgstValue { get; set; }
        public decimal sgstValue { get; set; }
        public decimal igstValue { get; set; }
        public decimal cessValue { get; set; }
        public decimal cessNonAdvolValue { get; set; }
        public decimal otherValue { get; set; }
        public decimal totInvValue { get; set; }
        /// <summary>"" when no transport is given, else the mode code.</summary>
        public object transMode { get; set; }
        public decimal transDistance { get; set; }
        public string transporterName { get; set; }
        public string transporterId { get; set; }
        public string transDocNo { get; set; }
        public string transDocDate { get; set; }
        public string vehicleNo { get; set; }
        public string vehicleType { get; set; }
        public string mainHsnCode { get; set; }
        /// <summary>
        /// Null until assigned; itemNo on each entry is set by the caller and is not derived from
        /// list position.
        /// </summary>
        public List<EWayBillItem_SYDERIO> itemList { get; set; }
    }

    public class EWayBillItem_SYDERIO
    {
        public int itemNo { get; set; }
        public string productName { get; set; }
        public string productDesc { get; set; }
        /// <summary>
        /// DefaultValue is metadata only and sets no initial value: hsnCode and qtyUnit start null,
        /// and the decimal fields start at 0 and can never be null.
        /// </summary>
        [DefaultValue(null)]
        public string hsnCode { get; set; }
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
