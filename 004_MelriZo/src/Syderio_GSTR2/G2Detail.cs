/*
 * Carries record counts and error records; TotalErrorRecords_gstr2 copies only the three counts
 * into one row.
 */
using System.Collections.Generic;

namespace MelriZo.Syderio_GSTR2
{
    public class G2Detail
    {
        public int TotalRecordsCount { get; set; }
        public int ProcessedRecordscount { get; set; }
        public int ErrorRecordsCount { get; set; }
        public List<G2ErrorRecord> ErrorRecords { get; set; }
    }
}
