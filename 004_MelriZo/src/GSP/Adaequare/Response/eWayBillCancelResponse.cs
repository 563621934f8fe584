/*
 * Target of the second parse for e-way bill cancel replies: bill number and cancel date as
 * strings.
 */
namespace MelriZo.GSP.Adaequare.Response
{
    public class eWayBillCancelResponse
    {
        public string ewayBillNo { get; set; }
        public string cancelDate { get; set; }
    }
}
