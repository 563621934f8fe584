/*
 * Target of the second parse for e-way bill cancel replies, with string fields.
 */
namespace MelriZo.GSP.Models.Response
{
    public class eWayBillCancelResponse
    {
        public string ewayBillNo { get; set; }
        public string cancelDate { get; set; }
    }
}
