namespace MelriZo.GSP.Models.Response
{
    /// <summary>
    /// Every numeric field is long, so the reply must hold whole numbers for these.
    /// </summary>
    public class ItemList
    {
        public long ItemNo { get; set; }
        public long ProductId { get; set; }
        public string ProductName { get; set; }
        public string ProductDesc { get; set; }
        /// <summary>
        /// Stored as a number, so leading zeros in the code are not kept.
        /// </summary>
        public long HsnCode { get; set; }
        public long Quantity { get; set; }
        public string QtyUnit { get; set; }
        public long CgstRate { get; set; }
        public long SgstRate { get; set; }
        public long IgstRate { get; set; }
        public long CessRate { get; set; }
        public long CessNonAdvol { get; set; }
        /// <summary>
        /// Whole-number amount only.
        /// </summary>
        public long TaxableAmount { get; set; }
    }
}
