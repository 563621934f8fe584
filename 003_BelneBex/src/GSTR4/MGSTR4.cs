/*
 * Defines the object graph that Json_Export serializes, with the property names used as the JSON
 * keys. MGSTR4 holds the return header and one list per section, while At and Txpd each group an
 * item list under pos and sply_ty.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace BelneBex.GSTR4
{
    public class MGSTR4
    {
        public string gstin { get; set; }

        public string fp { get; set; }

        public int gt { get; set; }

        public int cur_gt { get; set; }

        public List<B2b> b2b { get; set; }

        public List<B2bur> b2bur { get; set; }

        public List<Imp> imp_s { get; set; }

        public List<Cdnr> cdnr { get; set; }

        public List<Cdnur> cdnur { get; set; }

        public List<Txo> txos { get; set; }

        public List<At> at { get; set; }

        public List<Txpd> txpd { get; set; }
    }

    public class At
    {
        public string pos { get; set; }

        public string sply_ty { get; set; }

        public List<AtItem> itms { get; set; }
    }

    public class Txpd
    {
        public string pos { get; set; }

        public string sply_ty { get; set; }

        public List<TxpdItem> itms { get; set; }
    }

    public class AtItem
    {
        /// <summary>
        /// With DefaultValueHandling.Ignore, Json.NET compares against this attribute's value
        /// instead of the type default, so a decimal 0 differs from null and is still written; num
        /// has no attribute, so a num of 0 is omitted.
        /// </summary>
        [DefaultValue((string)null)]
        public decimal rt { get; set; }

        [DefaultValue((string)null)]
        public decimal ad_amt { get; set; }

        [DefaultValue((string)null)]
        public decimal iamt { get; set; }

        [DefaultValue((string)null)]
        public decimal camt { get; set; }

        [DefaultValue((string)null)]
        public decimal samt { get; set; }

        [DefaultValue((string)null)]
        public decimal csamt { get; set; }

        public int num { get; set; }
    }
}
