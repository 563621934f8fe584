namespace RenteZo.ModelClass
{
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
}
