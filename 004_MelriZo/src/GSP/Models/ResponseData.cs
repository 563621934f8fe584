namespace MelriZo.GSP.Models
{
    /// <summary>
    /// What came back from the gateway: the HTTP status (-1 when the call did not reach it), the
    /// body, and the transport error if any.
    /// </summary>
    public class ResponseData
    {
        public int StatusCode { get; set; }
        public string Content { get; set; }
        public string ErrorMessage { get; set; }
    }
}
