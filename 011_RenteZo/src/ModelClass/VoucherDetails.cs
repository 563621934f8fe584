using System.Collections.Generic;

namespace RenteZo.ModelClass
{
    /// <summary>
    /// The voucher itself inside one logged snapshot (VoucherModel.voucherdet). Property names are
    /// the JSON keys stored in RKACCT64.T64F05.
    /// </summary>
    public class VoucherDetails
    {
        public string vouNo { get; set; }
        public string vouDate { get; set; }
        public string bill_Doc_No { get; set; }
        public string bill_Doc_Date { get; set; }
        public decimal billAmt { get; set; }
        public string invType { get; set; }
        public string invTypeNm { get; set; }
        public string stCode { get; set; }
        public string stName { get; set; }
        public string effectFlag { get; set; }
        public decimal cgstAmt { get; set; }
        public decimal sgstAmt { get; set; }
        public decimal igstAmt { get; set; }
        public decimal cessRtAmt { get; set; }
        public decimal cessPerAmt { get; set; }
        public decimal accessibleAmt { get; set; }
        public decimal beforeGstAmt { get; set; }
        public decimal afterGstAmt { get; set; }
        public string originalInvDate { get; set; }
        public string originalBillNo { get; set; }
        public decimal forexBillAmt { get; set; }
        public decimal ForexExRate { get; set; }
        public string forexCurrency { get; set; }
        public string subVouType { get; set; }
        public string tax_retail { get; set; }
        public string cash_debit { get; set; }
        public string cndn_effect { get; set; }
        public string IS_ITC { get; set; }
        public string gsttype { get; set; }
        public string rcmCommName { get; set; }
        public string rcmHsnCode { get; set; }
        public string rcmSlabName { get; set; }
        public string rcmCommType { get; set; }
        public string utType { get; set; }
        public string gstPaymentPeriodFrom { get; set; }

        public PartyDetails acctd { get; set; }
        public PartyDetails shipto { get; set; }
        public PartyDetails ecomm { get; set; }

        public List<ExpenseDetails> expd { get; set; }
        public List<AccountDetails> vouaccdet { get; set; }
        public List<ItemDetails> items { get; set; }
        public List<CommodityDetails> commdet { get; set; }
        public List<Utilization> gstUtilization { get; set; }
    }
}
