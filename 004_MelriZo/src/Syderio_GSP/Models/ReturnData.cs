namespace MelriZo.Syderio_GSP.Models
{
    /// <summary>
    /// Like SYDERIO_GSP_Response, but status_cd is an int and there is no error object.
    /// </summary>
    public class ReturnData
    {
        public string data { get; set; }
        public string hmac { get; set; }
        public int status_cd { get; set; }
        public string rek { get; set; }        
    }
}
