/*
 * Error shapes: API_Response pairs a status code with an Error holding a message and a code, while
 * ErrorResp carries a numeric status code and a message.
 */
namespace MelriZo.Syderio_GSP.Models
{
    public class Error
    {
        public string message { get; set; }
        public string error_cd { get; set; }
    }
    public class API_Response
    {
        public string status_cd { get; set; }
        public Error error { get; set; }
    }

    public class ErrorResp
    {
        public int statusCode { get; set; }
        public string message { get; set; }
    }
}
