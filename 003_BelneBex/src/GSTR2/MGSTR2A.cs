/*
 * Bundles fp and gstin with the B2b, Cdn and B2ba lists that the three table builders consume.
 */
using System.Collections.Generic;

namespace BelneBex.GSTR2
{
    public class MGSTR2A
    {
        public string fp { get; set; }
        public string gstin { get; set; }

        public List<B2b> b2b { get; set; }
        public List<Cdn> cdn { get; set; }
        public List<B2ba> b2ba { get; set; }

    }
    
    
}
