/*
 * Groups invoice lines under one deductee's gstin_ded and name.
 */
using System.Collections.Generic;

namespace BelneBex.GSTR7_Jul25
{
    public class TDS
    {
        public string gstin_ded { get; set; }
        public string deductee_name { get; set; }
        public List<INV> inv { get; set; }
    }
}
