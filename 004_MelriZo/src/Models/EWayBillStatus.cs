/*
 * Pairs a document number and voucher code with their upload status and the e-way bill response
 * received for them.
 */
using BelneBex.E_WayBill.Models;
using MelriZo.E_WayBill;

namespace MelriZo.Models
{
    public class EWayBillStatus
    {
        public string DocumentNo { get; set; }
        public string VoucherCode { get; set; }
        public UploadStatus uploadStatus { get; set; }
        public Wewb_Response ewb_Response { get; set; }
    }
}
