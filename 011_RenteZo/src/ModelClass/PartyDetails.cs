namespace RenteZo.ModelClass
{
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
}
