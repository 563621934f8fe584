/*
 * Reject request carrying only the e-way bill number.
 */
namespace MelriZo.GSP.Models.EwayBill
{
    public class RejectEWB
    {
        public string ewbNo { get; set; }
    }
}
