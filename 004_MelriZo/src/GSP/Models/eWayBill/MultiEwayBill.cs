/*
 * Pairs a voucher code with one e-way bill data object.
 */
using BelneBex;

namespace MelriZo.GSP.Models.EwayBill
{
    public class MultiEwayBill
    {
        public string voucherCode { get; set; }
        public BelneBex.EWAYBILL.EWayBill ewaybillData { get; set; }
    }
}
