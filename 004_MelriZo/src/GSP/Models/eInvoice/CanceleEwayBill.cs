/*
 * Cancel request with number, reason code and remark all as strings.
 */
namespace MelriZo.GSP.Models.eInvoice
{
    public class CanceleEwayBill
    {
        public string ewbNo { get; set; }
        public string cancelRsnCode { get; set; }
        public string cancelRmrk { get; set; }
    }
}
