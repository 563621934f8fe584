/*
 * Plain data holder for one response. It has string fields for status, document and bill numbers,
 * dates and error text, three integer record counts and a list of ErrorRecord entries. It carries
 * no logic of its own.
 */
using System.Collections.Generic;

namespace MelriZo.E_WayBill
{
    public class OutputResponse
    {
        public string Success { get; set; }
        public string status { get; set; }
        public string data { get; set; }
        public string docNo { get; set; }
        public string ewayBillNo { get; set; }
        public string ewayBillDate { get; set; }
        public string validUpto { get; set; }
        public string error { get; set; }
        public string errorCodes { get; set; }
        public string errorDescription { get; set; }
        /// <summary>
        /// These counts are value types, so they read as zero when never set, while ErrorRecords
        /// stays null until something assigns a list.
        /// </summary>
        public int TotalRecordsCount { get; set; }
        public int ProcessedRecordscount { get; set; }
        public int ErrorRecordsCount { get; set; }
        public List<ErrorRecord> ErrorRecords { get; set; }
    }
    
}
