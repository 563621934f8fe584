namespace MelriZo.GSP.Models.Response
{
    /// <summary>
    /// Reply to an e-way bill generate: the number, its date and the validity end as text.
    /// </summary>
    public class A0001_RESP
    {
        public long ewayBillNo { get; set; }
        public string ewayBillDate { get; set; }
        public string validUpto { get; set; }
    }
}
