/*
 * Property-only classes that hold response data, with no logic or validation of their own. Data
 * carries a return period, generation date, GSTIN and version around a Docdata, whose lists group
 * documents by section. GSTR2A instead holds a list of section records, each with a status, a
 * name, a payload string and an error string.
 */
using BelneBex.Class;
using BelneBex.GSTR2;
using BelneBex.GSTR2B;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO.Compression;
using System.Security.Cryptography;

namespace BelneBex.GSTR2B
{
    #region Response_JSON
    public class Data
    {
        public string rtnprd { get; set; }
        public Docdata docdata { get; set; }
        public string gendt { get; set; }
        public string gstin { get; set; }
        public string version { get; set; }
    }
    /// <summary>
    /// Pairs an error code with its message text.
    /// </summary>
    public class GSTR2BERROR
    {
        public string error_cd { get; set; }
        public string message { get; set; }
    }
    public class Docdata
    {
        public List<B2b> b2b { get; set; }
        public List<Cdnr> cdnr { get; set; }
        public List<B2ba> b2ba { get; set; }
        public List<Cdnra> cdnra { get; set; }
        public List<Impg> impg { get; set; }
        public List<Impgsez> impgsez { get; set; }
        /// <summary>
        /// The ecom list reuses the B2b element type rather than having its own.
        /// </summary>
        public List<B2b> ecom { get; set; }
    }
    public class IpgItm
    {
        public double sgst { get; set; }
        public double rt { get; set; }
        public int num { get; set; }
        public double txval { get; set; }
        public double cgst { get; set; }
        public double cess { get; set; }
        /// <summary>
        /// Unlike the other amounts, igst is nullable, so an absent value stays null instead of
        /// becoming 0.
        /// </summary>
        public double? igst { get; set; }
    }
    #endregion
}

namespace BelneBex.GSTR2
{
    #region GSTR2A_RESPONSE

    public class GSTR2A
    {
        public string gstin { get; set; }
        public string ret_period { get; set; }
        public IList<GSTR2A_SectionData> data { get; set; }

    }

    public class GSTR2A_SectionData
    {
        public int status { get; set; }
        public string name { get; set; }
        /// <summary>
        /// The section payload is kept as one string, not a typed object.
        /// </summary>
        public string sec_data { get; set; }
        public string error { get; set; }
    }

    #endregion
}
