using System.Collections.Generic;

namespace BelneBex.EWAYBILL
{
    /// <summary>
    /// Bulk e-way bill JSON: { version, billLists: [ bill with itemList ] }.
    /// </summary>
    public class ModelEWayBill
    {
        public string version { get; set; }
        public List<EWayBill> billLists { get; set; }
    }

    public class EWayBill
    {
        public string userGstin { get; set; }
        public string supplyType { get; set; }
        public int subSupplyType { get; set; }
        public string subSupplyDesc { get; set; }
        public string docType { get; set; }
        public string docNo { get; set; }
        public string docDate { get; set; }
        public int transType { get; set; }
        public string fromGstin { get; set; }
        public string fromTrdName { get; set; }
        public string fromAddr1 { get; set; }
        public string fromAddr2 { get; set; }
        public string fromPlace { get; set; }
        public int fromPincode { get; set; }
        public int fromStateCode { get; set; }
        public int actualFromStateCode { get; set; }
        public string toGstin { get; set; }
        public string toTrdName { get; set; }
        public string toAddr1 { get; set; }
        public string toAddr2 { get; set; }
        public string toPlace { get; set; }
        public int toPincode { get; set; }
        public int toStateCode { get; set; }
        public int actualToStateCode { get; set; }
        public decimal totalValue { get; set; }
        public decimal cgstValue { get; set; }
        public decimal sgstValue { get; set; }
        public decimal igstValue { get; set; }
        public decimal cessValue { get; set; }
        public decimal TotNonAdvolVal { get; set; }
        public decimal OthValue { get; set; }
        public decimal totInvValue { get; set; }
        public int transMode { get; set; }
        public decimal transDistance { get; set; }
        public string transporterName { get; set; }
        public string transporterId { get; set; }
        public string transDocNo { get; set; }
        public string transDocDate { get; set; }
        public string vehicleNo { get; set; }
        public string vehicleType { get; set; }
        public string mainHsnCode { get; set; }
        public List<EWayBillItem> itemList { get; set; }
    }

    public class EWayBillItem : E_WayBill.EWayBillItem_SYDERIO { }
}
