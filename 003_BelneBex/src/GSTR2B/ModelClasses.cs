/*
 * Declares plain property classes that mirror the JSON shape of the GSTR2B sections read by the
 * G2B* converters. The supplier-level containers (B2ba, Cdnr, Cdnra, Impgsez) hold lists of
 * documents. In the B2BA and note sections, those documents in turn hold lists of items. Dates are
 * kept as strings and parsed later by the converters with the dd-MM-yyyy format. igst is a
 * nullable double in the B2BA and note classes, so a missing value is distinct from zero until the
 * converters turn null into 0.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
namespace BelneBex.GSTR2B
{
    #region B2BA class
    /// <summary>
    /// Property names match the JSON keys as written, which is how they bind during
    /// deserialization. Renaming one breaks that binding without any compile error.
    /// </summary>
    public class B2ba
    {
        public double sgst { get; set; }
        public double cgst { get; set; }
        public double cess { get; set; }
        public double? igst { get; set; }
        public List<B2baInv> inv { get; set; }
        public string trdnm { get; set; }
        public string supfildt { get; set; }
        public string supprd { get; set; }
        public string ctin { get; set; }
        public int ttldocs { get; set; }
        public double txval { get; set; }
    }

    /// <summary>
    /// oinum and oidt feed the Invoice_Number_O and Invoice_Date_O columns. oidt must be a
    /// dd-MM-yyyy string, because it is parsed without a blank fallback.
    /// </summary>
    public class B2baInv
    {
        public string dt { get; set; }
        public double val { get; set; }
        public string oinum { get; set; }
        public string rev { get; set; }
        public string itcavl { get; set; }
        public double diffprcnt { get; set; }
        public string pos { get; set; }
        public string typ { get; set; }
        public string inum { get; set; }
        public string rsn { get; set; }
        public List<B2baItm> items { get; set; }
        public string oidt { get; set; }
    }

    public class B2baItm
    {
        public double sgst { get; set; }
        public double rt { get; set; }
        public int num { get; set; }
        public double txval { get; set; }
        public double cgst { get; set; }
        public double cess { get; set; }
        public double? igst { get; set; }
    }
    #endregion

    #region CDNR class
    public class Cdnr
    {
        public double sgst { get; set; }
        public double cgst { get; set; }
        public double cess { get; set; }
        public double? igst { get; set; }
        public string trdnm { get; set; }
        public string supfildt { get; set; }
        public string supprd { get; set; }
        public List<CdnInv> nt { get; set; }

        public string ctin { get; set; }
        public string nttyp { get; set; }
        public int ttldocs { get; set; }
        public double txval { get; set; }
    }

    /// <summary>
    /// Shared by Cdnr and Cdnra. G2BCDNR reads irn, irngendate and srctyp, while G2BCDNRA reads
    /// onttyp, ontnum and ontdt.
    /// </summary>
    public class CdnInv
    {
        public string dt { get; set; }
        public double val { get; set; }
        public double diffprcnt { get; set; }
        public string itcavl { get; set; }
        public string rev { get; set; }
        public string ntnum { get; set; }
        public string pos { get; set; }
        public string typ { get; set; }
        public string rsn { get; set; }
        public List<CdnItm> items { get; set; }
        public string suptyp { get; set; }
        public string irn { get; set; }
        public string irngendate { get; set; }
        public string srctyp { get; set; }
        public string onttyp { get; set; }
        public string ontnum { get; set; }
        public string ontdt { get; set; }
    }

    public class CdnItm
    {
        public double sgst { get; set; }
        public double rt { get; set; }
        public int num { get; set; }
        public double txval { get; set; }
        public double cgst { get; set; }
        public double cess { get; set; }
        public double? igst { get; set; }
    }
    #endregion
    #region CDNRA class
    public class Cdnra
    {
        public double? igst { get; set; }
        public double cgst { get; set; }
        public double sgst { get; set; }
        public double cess { get; set; }
        public string ctin { get; set; }

        public string trdnm { get; set; }
        public string supprd { get; set; }
        public string supfildt { get; set; }
        public string nttyp { get; set; }
        public int ttldocs { get; set; }
        public double txval { get; set; }
        public List<CdnInv> nt { get; set; }
    }
    #endregion
    #region IMPG
    /// <summary>
    /// Amounts here are decimal, not double as in the B2BA and note classes, and igst is not
    /// nullable.
    /// </summary>
    public class Impg
    {
        public string boedt { get; set; }
        public string isamd { get; set; }
        public string recdt { get; set; }
        public string refdt { get; set; }
        public decimal txval { get; set; }
        public string boenum { get; set; }
        public decimal cess { get; set; }
        public decimal igst { get; set; }
        public string portcode { get; set; }
    }
    #endregion
    #region IMPGSEZ
    /// <summary>
    /// Groups a list of Boe entries under one trdnm and ctin pair.
    /// </summary>
    public class Impgsez
    {
        public string trdnm { get; set; }
        public string ctin { get; set; }
        public List<Boe> boe { get; set; }
    }
    public class Boe
    {
        public string boedt { get; set; }
        public string isamd { get; set; }
        public string recdt { get; set; }
        public string refdt { get; set; }
        public decimal txval { get; set; }
        public string boenum { get; set; }
        public decimal cess { get; set; }
        public decimal igst { get; set; }
        public string portcode { get; set; }
    }
    #endregion
    /// <summary>
    /// Top-level wrapper holding a data payload, a chksum string and an error object.
    /// </summary>
    public class MGSTR2B
    {
        public Data data { get; set; }
        public string chksum { get; set; }
        public GSTR2BERROR error { get; set; }

    }
}
