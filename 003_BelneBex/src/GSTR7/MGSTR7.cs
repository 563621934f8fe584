/*
 * Root of the GSTR7 JSON that Json_Export writes: gstin, fp, and the tds and tdsa lists.
 */
using BelneBex.GSTR7_Jul25;
using System.Collections.Generic;

namespace BelneBex.GSTR7
{
    public class MGSTR7
    {
        public string gstin { get; set; }
        public string fp { get; set; }
        public List<TDS> tds { get; set; }
        public List<TDSA> tdsa { get; set; }
    }
}
