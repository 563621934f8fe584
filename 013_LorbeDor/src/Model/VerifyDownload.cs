/*
 * Body posted when verifying a download, carrying a SHA1 value with node and sync ids.
 */
namespace LorbeDor.Model
{
    public class VerifyDownload
    {
        public string SyncId { get; set; }
        public string NodeId { get; set; }
        public string SHA1 { get; set; }
    }
}
