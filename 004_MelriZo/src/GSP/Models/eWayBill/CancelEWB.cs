/*
 * Cancel request with a long number and an int reason code.
 */
namespace MelriZo.GSP.Models.EwayBill
{
    public class CancelEWB
    {
        public long ewbNo { get; set; }
        public int cancelRsnCode { get; set; }
        public string cancelRmrk { get; set; }
    }
}
