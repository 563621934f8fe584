/*
 * A row of eleven FIELD properties, where FIELD09 is a DateTime and the rest are strings, plus a
 * SHA1 string and a pending packet count.
 */
using System;

namespace IxmeDex.Models
{
    class SOLMEZAI
    {
        public string FIELD01 { get; set; }
        public string FIELD02 { get; set; }
        public string FIELD03 { get; set; }
        public string FIELD04 { get; set; }
        public string FIELD05 { get; set; }
        public string FIELD06 { get; set; }
        public string FIELD07 { get; set; }
        public string FIELD08 { get; set; }
        /// <summary>
        /// This defaults to "" and PendingPacketCount defaults to "0", so both are non-null before
        /// anything is assigned.
        /// </summary>
        public string _SHA1 { get; set; } = "";
        public DateTime FIELD09 { get; set; }
        public string FIELD10 { get; set; }
        public string FIELD11 { get; set; }
        public string PendingPacketCount { get; set; } = "0"; 
    }
}
