/*
 * Response holding an e-way bill number and its cancel date.
 */
namespace MelriZo.GSP.Models.Response
{
    public class A0004_RESP
    {
        public string EwayBillNo { get; set; }
        public string CancelDate { get; set; }
    }
}
