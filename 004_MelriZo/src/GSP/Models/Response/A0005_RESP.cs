/*
 * Response holding an e-way bill number and its rejected date.
 */
namespace MelriZo.GSP.Models.Response
{
    public class A0005_RESP
    {
        public string ewayBillNo { get; set; }
        public string ewbRejectedDate { get; set; }
    }
}
