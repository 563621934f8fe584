/*
 * Defines the top-level document: gstin and fp plus lists of TDS and TDSA entries.
 */
using System.Collections.Generic;

namespace BelneBex.GSTR7_Jul25
{
    public class MGSTR7_Jul25

    {
        public string gstin { get; set; }
        public string fp { get; set; }
        public List<TDS> tds { get; set; }
        public List<TDSA> tdsa { get; set; }
    }
}
