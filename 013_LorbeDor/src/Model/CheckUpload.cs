/*
 * Request body for one upload chunk, filled by ChunkUpload from a PROP_Uploading, with the chunk
 * bytes in Base64 and that chunk's hash in TMPSHA.
 */
namespace LorbeDor.Model
{
    public class CheckUpload
    {
        public string SyncID { get; set; }
        public string NodeID { get; set; }
        public string YearNo { get; set; }
        public string CompanyGuid { get; set; }
        public string SHA1 { get; set; }
        public string Vinfo { get; set; }
        public string TBL { get; set; }
        public string Device { get; set; }
        public string Tnode { get; set; }
        public string PacketType { get; set; }
        public string TMPFileName { get; set; }
        public string TMPSHA { get; set; }
        public string Base64 { get; set; }
    }
}
