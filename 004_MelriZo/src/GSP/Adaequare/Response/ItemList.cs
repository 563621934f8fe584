namespace MelriZo.GSP.Adaequare.Response
{
    /// <summary>
    /// Quantity, rates and amounts are decimal, as in EWayBillItem, so values such as 2.5 are kept;
    /// the numbers and codes are long.
    /// </summary>
    public class ItemList
    {
        public long ItemNo { get; set; }
        public long ProductId { get; set; }
        public string ProductName { get; set; }
        public string ProductDesc { get; set; }
        public long HsnCode { get; set; }
        public decimal Quantity { get; set; }
        public string QtyUnit { get; set; }
        public decimal CgstRate { get; set; }
        public decimal SgstRate { get; set; }
        public decimal IgstRate { get; set; }
        public decimal CessRate { get; set; }
        public decimal CessNonAdvol { get; set; }
        public decimal TaxableAmount { get; set; }
    }
}
