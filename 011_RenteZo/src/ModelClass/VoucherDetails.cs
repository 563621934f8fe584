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

    /// <summary>
    /// A party of the voucher: the billed party (acctd), the ship-to party or the e-commerce operator.
    /// </summary>
    public class PartyDetails
    {
        public string accName { get; set; }
        public string regType { get; set; }
        public string gstin { get; set; }
        public string pan { get; set; }
        public string state { get; set; }
    }

    /// <summary>
    /// One expense line, of the voucher (expd) or of an item (iexpd). expId GAS00001/2/3 are the
    /// central, state and integrated tax; expType "R" is the round-off.
    /// </summary>
    public class ExpenseDetails
    {
        public string expId { get; set; }
        public string expName { get; set; }
        public string expAcc { get; set; }
        public decimal expPerc { get; set; }
        public decimal expAmt { get; set; }
        public decimal forexExpAmt { get; set; }
        public string expType { get; set; }
    }

    /// <summary>
    /// One account line of the voucher; crdr is "Cr" or "Db".
    /// </summary>
    public class AccountDetails
    {
        public string accName { get; set; }
        public decimal accAmt { get; set; }
        public string crdr { get; set; }
        public string date { get; set; }
        public decimal ForexExRate { get; set; }
        public decimal forexAccountAmt { get; set; }
    }

    /// <summary>
    /// One product line of an inventory voucher.
    /// </summary>
    public class ItemDetails
    {
        public string entryNo { get; set; }
        public string prodName { get; set; }
        public string prodGSTUnit { get; set; }
        public string gstCommodity { get; set; }
        public string hsn { get; set; }
        public string gstSlab { get; set; }
        public string prodType { get; set; }
        public string flagRI { get; set; }
        public decimal qty1 { get; set; }
        public decimal qty2 { get; set; }
        public decimal freeQty { get; set; }
        public decimal rate { get; set; }
        public decimal itemAmt { get; set; }
        public decimal accessibleAmt { get; set; }
        public decimal cgstPer { get; set; }
        public decimal cgstAmt { get; set; }
        public decimal sgstPer { get; set; }
        public decimal sgstAmt { get; set; }
        public decimal igstPer { get; set; }
        public decimal igstAmt { get; set; }
        public decimal cessPer { get; set; }
        public decimal cessPerAmt { get; set; }
        public decimal cessRtAmt { get; set; }
        public decimal beforeGstAmt { get; set; }
        public decimal afterGstAmt { get; set; }
        public decimal gstRcmPer { get; set; }
        public decimal impAccessibleAmt { get; set; }
        public decimal forexItemAmt { get; set; }
        public decimal forexRate { get; set; }
        public decimal jobworkRate { get; set; }
        public decimal jobworkAmount { get; set; }
        public string VatCommodity { get; set; }
        public string vatSlab { get; set; }
        public string saleAccount { get; set; }
        public List<ExpenseDetails> iexpd { get; set; }
    }

    /// <summary>
    /// One commodity line of an account (non-inventory) invoice.
    /// </summary>
    public class CommodityDetails
    {
        public string spAccName { get; set; }
        public string commName { get; set; }
        public string commType { get; set; }
        public string hsnCode { get; set; }
        public string gstSlab { get; set; }
        public decimal accessibleAmt { get; set; }
        public decimal tranAmt { get; set; }
        public string cgstExpAcc { get; set; }
        public decimal cgstExpPer { get; set; }
        public decimal cgstExpAmt { get; set; }
        public string sgstExpAcc { get; set; }
        public decimal sgstExpPer { get; set; }
        public decimal sgstExpAmt { get; set; }
        public string igstExpAcc { get; set; }
        public decimal igstExpPer { get; set; }
        public decimal igstExpAmt { get; set; }
        public string cessExpAcc { get; set; }
        public decimal cessExpPer { get; set; }
        public decimal cessExpAmt { get; set; }
        public string originalInvDate { get; set; }
        public string originalBillNo { get; set; }
        public decimal gstRcmPer { get; set; }
    }

    /// <summary>
    /// One GST utilization line: the amount set off from one tax ledger against another.
    /// </summary>
    public class Utilization
    {
        public string utFrom { get; set; }
        public string utFromAcc { get; set; }
        public string utFor { get; set; }
        public string utForAcc { get; set; }
        public decimal utAmt { get; set; }
    }
}
