/*
 * Plain data holders: login credentials with a sync id, one file piece carrying name, SHA1 and
 * Base64 text, and a file size, hash and stop flag used around uploads.
 */
namespace IxmeDex.Models
{
    public class BLogin
    {
        public string UNAME { get; set; }
        public string Passw { get; set; }
        public int SyncID { get; set; }
    }
    public class FileChunk
    {
        public string FileName { get; set; }
        public string SHA1 { get; set; }
        public string Base64 { get; set; }
    }

    public class FileInformation
    {
        public long FileSize { get; set; }
        public string Hash { get; set; }
        public bool StopUpload { get; set; }
    }
}
