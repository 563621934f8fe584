/*
 * Extends MCommon with fields describing a file entry, including its name FNAME, a SHA1 value and
 * the year number YRNO. All fields are strings except YRNO and VINFO, which are integers, and the
 * class holds no logic.
 */
namespace IxmeDex.Models
{
    public class MRNFILE : Models.MCommon
    {
        public string FNAME { get; set; }
        public int YRNO { get; set; }
        public string SHA1 { get; set; }
        public string PTYP { get; set; }
        public string PDATE { get; set; }
        public int VINFO { get; set; }
        public string ANAME { get; set; }
        public string ATYP { get; set; }
        public string CODE { get; set; }
        public string STYPE { get; set; }
        public string PKTTYPE { get; set; }
        public string PLOG { get; set; }

        public string MUID { get; set; }
        public string TNode { get; set; }
        public string RGUID { get; set; }
    }
}
