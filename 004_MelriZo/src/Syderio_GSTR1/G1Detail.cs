/*
 * Carries record counts and error records; TotalErrorRecords_gstr1 copies only the three counts
 * into one row.
 */
using System.Collections.Generic;

namespace MelriZo.Syderio_GSTR1
{
    public class G1Detail
    {
        public int TotalRecordsCount { get; set; }
        public int ProcessedRecordscount { get; set; }
        public int ErrorRecordsCount { get; set; }
        public List<G1ErrorRecord> ErrorRecords { get; set; }
    }
}
