/*
 * Year registration data: nullable node, sync, year and company ids, with start and end dates as
 * strings.
 */
namespace IxmeDex.Models
{
    public class MYREG
    {
        public int? NodeID { get; set; }
        public int? SyncID { get; set; }
        public int? YRNO { get; set; }
        public string SDATE { get; set; }
        public string EDATE { get; set; }
        public int? CompanyID { get; set; }
    }

}
