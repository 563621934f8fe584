/*
 * GSTR2A data for one GSTIN and return period, held as a list of per-section entries.
 */
using System.Collections.Generic;

namespace MelriZo.Syderio_GSP.Model
{
    public class GSTR2A
    {        
        public string gstin { get; set; }
        public string ret_period { get; set; }
        public IList<MelriZo.Syderio_GSP.Models.GSTR2A_SectionData> data { get; set; }
    }
}
