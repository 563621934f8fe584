/*
 * Shape of one e-way bill line: item number, product name, description and HSN code, quantity with
 * its unit, taxable amount, and the SGST, CGST, IGST and cess figures as decimals.
 */
namespace MelriZo.GSP.Models.EwayBill
{
    public class EWayBillItem
    {
        public int itemNo { get; set; }
        public string productName { get; set; }
        public string productDesc { get; set; }
        public string hsnCode { get; set; }
        public decimal quantity { get; set; }
        public string qtyUnit { get; set; }
        public decimal taxableAmount { get; set; }
        public decimal sgstRate { get; set; }
        public decimal cgstRate { get; set; }
        public decimal igstRate { get; set; }
        public decimal cessRate { get; set; }
        public decimal cessNonAdvol { get; set; }
        public decimal cessAdvol { get; set; }
    }
}
