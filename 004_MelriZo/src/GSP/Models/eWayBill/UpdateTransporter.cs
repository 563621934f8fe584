/*
 * Pairs an e-way bill number, as a long, with a transporter id string.
 */
namespace MelriZo.GSP.Models.EwayBill
{
    public class UpdateTransporter
    {
        public long ewbNo { get; set; }
        public string transporterId { get; set; }
    }
}
