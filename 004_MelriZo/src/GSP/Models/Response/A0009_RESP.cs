namespace MelriZo.GSP.Models.Response
{
    /// <summary>
    /// Reply to an e-way bill details call: the number and its validity end as text.
    /// </summary>
    public class A0009_RESP
    {
        public long EwbNo { get; set; }
        public string ValidUpto { get; set; }
    }
}
