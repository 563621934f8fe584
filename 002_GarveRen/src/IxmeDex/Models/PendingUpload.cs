/*
 * Carries one queued upload record as plain properties. The last three strings start as empty
 * rather than null, so readers can use them without a null check.
 */
namespace IxmeDex.Models
{
    public class PendingUpload
    {
        public int SRNO { get; set; }
        public string PacketType { get; set; }
        public string ActionName { get; set; }
        public string Action { get; set; }
        public string M_Code { get; set; }
        public string SyncType { get; set; }
        public string pktFileType { get; set; }
        public string UserID { get; set; }
        public string T_Node { get; set; }
        public string GUID { get; set; }
        public string Filename { get; set; }
        public string SubVoucherType { get; set; } = "";
        public string Error { get; set; } = "";
        public string ExtraInformation { get; set; } = "";
    }
}
