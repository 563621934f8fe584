/*
 * Node, sync and year identifiers for a download.
 */
namespace LorbeDor.Model
{
    public class PROP_Download
    {
        public string NodeId { get; set; }
        public string SyncId { get; set; }
        public string YearNo { get; set; }
    }
}
