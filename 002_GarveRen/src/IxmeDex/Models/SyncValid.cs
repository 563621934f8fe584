/*
 * Extends MCommon with the current MYR year, a list of MYR years and two version strings.
 */
using System.Collections.Generic;

namespace IxmeDex.Models
{
    public class SyncValid:MCommon
    {
        public MYR CurrentYear { get; set; }
        public List<MYR> Years { get; set; }
        public string Miracle_Version { get; set; }
        public string Dll_Version { get; set; }
    }
}
