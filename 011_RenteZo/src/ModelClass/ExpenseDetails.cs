namespace RenteZo.ModelClass
{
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
}
