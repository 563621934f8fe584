/*
 * Data holder whose UserRights starts as an empty string while the other strings start null.
 */
namespace JalneLia.Model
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

    }
}
