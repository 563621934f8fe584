/*
 * Data object holding SDID, nullable node and company ids, the SBNAME/SBPASS pair, a year number
 * and two version strings. It has no logic.
 */
namespace IxmeDex.Models
{
    public class MCVRFY
    {
        public string SDID { get; set; }
        public int? NodeID { get; set; }
        public string SBNAME { get; set; }
        public string SBPASS { get; set; }
        public int? CompanyID { get; set; }
        public string YearNo { get; set; }
        public string MiracleVersion { get; set; }
        public string DllVersion { get; set; }
    }
}
