namespace RenteZo.ModelClass
{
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
}
