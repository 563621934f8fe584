/*
 * Pairs a GSP or API identifier with its string code; APIDetails also keeps a version string.
 */
namespace MelriZo.GSP
{
    public class GSPDetails
    {
        public GSP GspName { get; set; }
        public string GspCode { get; set; }
    }
    public class APIDetails
    {
        public API ApiName { get; set; }
        public string ApiCode { get; set; }
        public string ApiVersion { get; set; }
    }
}
