using System.Collections.Generic;

namespace RenteZo.ModelClass
{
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
}
