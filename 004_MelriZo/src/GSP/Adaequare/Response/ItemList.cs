namespace MelriZo.GSP.Adaequare.Response
{
    /// <summary>
    /// Numeric fields are long, so whole numbers are expected.
    /// </summary>
    public class ItemList
    {
        public long ItemNo { get; set; }
        public long ProductId { get; set; }
        public string ProductName { get; set; }
        public string ProductDesc { get; set; }
        public long HsnCode { get; set; }
        public long Quantity { get; set; }
        public string QtyUnit { get; set; }
        public long CgstRate { get; set; }
        public long SgstRate { get; set; }
        public long IgstRate { get; set; }
        public long CessRate { get; set; }
        public long CessNonAdvol { get; set; }
        public long TaxableAmount { get; set; }
    }
}
