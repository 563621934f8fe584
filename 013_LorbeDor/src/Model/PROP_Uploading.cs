/*
 * Describes one file upload. Uploading writes TMPFileName and TMPSHA into it, ChunkUpload copies
 * most fields into each chunk request, and RenameFile posts the whole object.
 */
using System;

namespace LorbeDor.Model
{
    public class PROP_Uploading
    {
        public string SyncID { get; set; }
        public string NodeID { get; set; }
        public string YearNo { get; set; }
        public string CompanyFolderPath { get; set; }
        public string CompanyGuid { get; set; }
        public string FileName { get; set; }
        public string SHA1 { get; set; }
        public string Vinfo { get; set; }
        public string TBL { get; set; }
        public string Device { get; set; }
        public string Tnode { get; set; }
        public string PacketType { get; set; }
        public byte[] FileByte { get; set; }
        public string TMPFileName { get; set; }
        public string TMPSHA { get; set; }
        public char Action { get; set; }
        public string VoucherType { get; set; }
        public int NoOfRecords { get; set; }
        /// <summary>
        /// Starts as an empty string, while the other reference properties start null.
        /// </summary>
        public string AppName { get; set; } = "";
        /// <summary>
        /// Only code in the same assembly can set this.
        /// </summary>
        public string PacketFormat { get; internal set; }
    }
}
