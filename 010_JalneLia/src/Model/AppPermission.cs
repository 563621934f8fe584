/*
 * Body for SetAppPermission: sync id, node id and app type, all strings.
 */
namespace JalneLia.Model
{
    public class AppPermission
    {
        public string SyncId { get; set; }
        public string NodeId { get; set; }
        public string AppType { get; set; }
    }
}
