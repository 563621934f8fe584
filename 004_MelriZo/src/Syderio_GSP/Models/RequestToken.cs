/*
 * Same fields as the GenerateToken request body, including the encrypted otp.
 */
namespace MelriZo.Syderio_GSP.Models
{
    public class RequestToken
    {
        public string action { get; set; }
        public string username { get; set; }
        public string app_key { get; set; }
        public string otp { get; set; }
    }
}
