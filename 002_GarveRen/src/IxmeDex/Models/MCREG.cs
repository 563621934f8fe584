/*
 * Data object with a nullable NodeID and string fields, including FSDATE and FEDATE, which are
 * dates held as strings. It contains no logic.
 */
namespace IxmeDex.Models
{
    public class MCREG
    {
        public int? NodeID { get; set; }
        public string SDID { get; set; }
        public string SDESC { get; set; }
        public string CNAME { get; set; }
        public string CGUID { get; set; }
        public string YRNO { get; set; }
        public string FSDATE { get; set; }
        public string FEDATE { get; set; }
    }

}
