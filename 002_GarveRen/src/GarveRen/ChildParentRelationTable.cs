/*
 * Plain relation entry; connected-voucher validation uses only entries with T12CF10 true, matching
 * T12CF02 to RKACCT41 FIELD01 and reading T12CF05 as an RKACCT02 column name.
 */
using System;

namespace GarveRen
{
    public class ChildParentRelationTable
    {
        public string T12CF01 { get; set; }
        public string T12CF02 { get; set; }
        public string T12CF03 { get; set; }
        public string T12CF04 { get; set; }
        public string T12CF05 { get; set; }
        public string T12CF06 { get; set; }
        public string T12CF07 { get; set; }
        public string T12CF08 { get; set; }
        public string T12CF09 { get; set; }
        public Boolean T12CF10 { get; set; }
        public string T12CF11 { get; set; }
    }
}
