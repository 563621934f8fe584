/*
 * Body for the two rights-posting calls in UserRights; the constructor starts UserRights as an
 * empty string while the other properties start null.
 */
namespace LorbeDor.Model
{
    public class SetRights
    {
        public SetRights()
        {
            UserRights = "";
        }
        public string SyncId { get; set; }
        public string NodeId { get; set; }
        public string Status { get; set; }
        public string UserRights { get; set; }
        public string UserNodeId { get; set; }
        public string AccountCode { get; set; }
        public string AccountName { get; set; }
    }
}
