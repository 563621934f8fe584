/*
 * Carries one error report as plain settable properties with no logic: node, sync and company ids,
 * an error message, a Base64 text field, and strings identifying the year, entry, action, record
 * and versions.
 */
using System;

namespace IxmeDex.Models
{
    public class LogError
    {
        public int NodeID { get; set; }

        public int SyncID { get; set; }
        
        public int CompanyID { get; set; }

        public string ErrorMsg { get; set; }

        public string Base64ErrorZipData { get; set; }

        public string YearNo { get; set; }

        public string EntryType { get; set; }

        public string Action { get; set; }

        public string RecordGUID { get; set; }

        public string RecordCode { get; set; }

        public string MiracleVersion { get; set; }

        public string DLLVersion { get; set; }
    }
}
