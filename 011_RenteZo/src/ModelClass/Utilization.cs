namespace RenteZo.ModelClass
{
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
