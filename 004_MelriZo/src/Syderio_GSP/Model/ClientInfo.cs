/*
 * Authentication reply: a status code plus the token data that comes with it.
 */
namespace MelriZo.Syderio_GSP.Model
{
    public class ClientInfo
    {
        public string status_cd { get; set; }
        public MelriZo.Syderio_GSP.Models.TokenData tokenData { get; set; }
    }
}
