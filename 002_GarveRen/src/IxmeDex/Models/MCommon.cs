/*
 * Carries optional node, sync and company identifiers as nullable integers.
 */
using System;

namespace IxmeDex.Models
{
    public class MCommon
    {
        public Int32? NodeID { get; set; }
        public Int32? SyncID { get; set; }
        public Int32? CompanyID { get; set; }
    }
}
