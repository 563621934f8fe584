/*
 * Same fields as the token refresh body that TokenReFresh sends: action, username, app_key and
 * auth_token.
 */
namespace MelriZo.Syderio_GSP.Models
{
    public class RefreshToken
    {
        public string action { get; set; }
        public string username { get; set; }
        public string app_key { get; set; }
        public string auth_token { get; set; }
    }
}
