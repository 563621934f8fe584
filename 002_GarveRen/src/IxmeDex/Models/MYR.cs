/*
 * One year entry: an integer YRNO with its start and end dates held as strings.
 */
namespace IxmeDex.Models
{
    public class MYR
    {
        public int YRNO { get; set; }
        public string SDATE { get; set; }
        public string EDATE { get; set; }
    }

}
