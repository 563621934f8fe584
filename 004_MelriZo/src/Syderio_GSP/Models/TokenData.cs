/*
 * Same four fields as GSP_respAuth: status code, auth token, expiry and sek.
 */
namespace MelriZo.Syderio_GSP.Models
{
    public class TokenData
    {
        public string status_cd { get; set; }
        public string auth_token { get; set; }
        public string expiry { get; set; }
        public string sek { get; set; }
    }
}
