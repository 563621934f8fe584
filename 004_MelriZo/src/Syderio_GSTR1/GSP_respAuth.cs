/*
 * Authentication reply; status_cd "1" marks success, and sek holds the session key, which is
 * encrypted.
 */
namespace MelriZo.Syderio_GSTR1
{
    class GSP_respAuth
    {
        public string auth_token { get; set; }
        public string sek { get; set; }
        public string status_cd { get; set; }
        public string expiry { get; set; }
    }
}
