/*
 * Carries one imported voucher: OPR holds the action code compared with ActionType, RKACCT41
 * supplies the header fields copied into T41, and RKACCT40 and RKACCT49 each fill one row.
 */
using System.Collections.Generic;

namespace JalneLia.Import
{
    public class VoucherData
    {
        public string OPR { get; set; }
        public string GUID { get; set; }
        public Dictionary<string, object> RKACCT41 { get; set; }
        public string RKACCT40 { get; set; }
        public string RKACCT49 { get; set; }
        public List<Dictionary<string, object>> RKACCT02 { get; set; }
        public List<Dictionary<string, object>> RKACCT01 { get; set; }
        public Dictionary<string, object> RKACCT08 { get; set; }
    }
}
