/*
 * Same fields as the OTP request body: action, username and app_key.
 */
namespace MelriZo.Syderio_GSP.Models
{
    public class RequestOTP
    {
        public string action { get; set; }
        public string username { get; set; }
        public string app_key { get; set; }
    }


}
