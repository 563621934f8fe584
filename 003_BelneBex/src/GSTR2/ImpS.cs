/*
 * Holds one document for G2ImpS. GetModel fills inum, idt, ival and pos from the first row of an
 * invoice group.
 */
using System.Collections.Generic;

namespace BelneBex.GSTR2
{
    public class ImpS
    {
        public string flag { get; set; }
        public string inum { get; set; }
        public string idt { get; set; }
        public string pos { get; set; }
        public decimal ival { get; set; }
        public string chksum { get; set; }
        public List<ImpSItem> itms { get; set; }
    }
}
