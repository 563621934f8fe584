/*
 * Defines the GSTR2BNew model: a root holding data, a checksum and an error block. The data part
 * holds itcsumm, docdata and cpsumm. The document lists hold supplier records (B2b, Cdnr) or flat
 * records (Impg), and their invoices carry tax amounts directly, with no item lists. G2BB2B and
 * G2BECOM read List<B2b> from here through their New converters, writing one table row per B2BInv.
 */
using System.Collections.Generic;

namespace BelneBex.GSTR2BNew
{
    /// <summary>
    /// Root object; error is a separate block holding a code and a message.
    /// </summary>
    public class MGSTR2BNew
    {
        public Data data { get; set; }
        public string chksum { get; set; }
        public GSTR2BERROR error { get; set; }
    }

    public class Data
    {
        public ItcSumm itcsumm { get; set; }
        public string rtnprd { get; set; }
        /// <summary>
        /// Holds the document lists that the table converters consume, while itcsumm holds amounts
        /// grouped by availability.
        /// </summary>
        public Docdata docdata { get; set; }
        public string gendt { get; set; }
        public string gstin { get; set; }
        public string version { get; set; }
        public CpSumm cpsumm { get; set; }
    }

    public class GSTR2BERROR
    {
        public string error_cd { get; set; }
        public string message { get; set; }
    }

    /// <summary>
    /// Splits ITC into available and unavailable groups; the unavailable side holds only nonRevSup.
    /// </summary>
    public class ItcSumm
    {
        public ItcAvl itcAvl { get; set; }
        public ItcUnAvl itcUnAvl { get; set; }
    }

    /// <summary>
    /// b2ba and ecom reuse the B2b shape, so one converter can read each of those lists; impgsez
    /// holds suppliers, each with its bills of entry (ImpgSez).
    /// </summary>
    public class Docdata
    {
        public List<B2b> b2b { get; set; }
        public List<Cdnr> cdnr { get; set; }
        public List<Impg> impg { get; set; }
        public List<B2b> b2ba { get; set; }
        public List<Cdnr> cdnra { get; set; }
        public List<ImpgSez> impgsez { get; set; }
        public List<B2b> ecom { get; set; }
    }

    public class CpSumm
    {
        public List<B2b> b2ba { get; set; }
        public List<B2b> b2b { get; set; }
        public List<Cdnr> cdnr { get; set; }
    }

    public class ItcAvl
    {
        public OtherSup otherSup { get; set; }
        public NonRevSup nonRevSup { get; set; }
        public Imports imports { get; set; }
        public Revsup revSup { get; set; }
    }

    public class ItcUnAvl
    {
        public NonRevSup nonRevSup { get; set; }
    }
    public class OtherSup
    {
        public double sgst { get; set; }
        public double cgst { get; set; }
        public Cdnr cdnr { get; set; }
        public double cess { get; set; }
        public double igst { get; set; }
    }

    /// <summary>
    /// Reuses B2b and Cdnr as single objects rather than lists, so the same classes serve both
    /// summary and document data.
    /// </summary>
    public class NonRevSup
    {
        public double sgst { get; set; }
        public B2b b2ba { get; set; }
        public B2b b2b { get; set; }
        public double cgst { get; set; }
        public Cdnr cdnr { get; set; }
        public double cess { get; set; }
        public double igst { get; set; }
    }

    public class Imports
    {
        public Impg impg { get; set; }
        public double cess { get; set; }
        public double igst { get; set; }
    }

    public class Revsup
    {
        public double sgst { get; set; }
        public B2b b2ba { get; set; }
        public B2b b2b { get; set; }
        public double txval { get; set; }
        public double cgst { get; set; }
        public double cess { get; set; }
        public double igst { get; set; }
    }

    /// <summary>
    /// Supplier record whose nt list holds the individual CdnrInv entries, each with its own dates
    /// and tax amounts.
    /// </summary>
    public class Cdnr
    {
        public double sgst { get; set; }
        public double txval { get; set; }
        public double cgst { get; set; }
        public double cess { get; set; }
        public double igst { get; set; }
        public string trdnm { get; set; }
        public string supfildt { get; set; }
        public string supprd { get; set; }
        public List<CdnrInv> nt { get; set; }
        public string ctin { get; set; }
        public string nttyp { get; set; }
        public double ttldocs { get; set; }
    }

    /// <summary>
    /// Unlike the GSTR2B B2b, igst is a plain double and there is no item level. The New converters
    /// therefore write one row per invoice and leave Rate empty.
    /// </summary>
    public class B2b
    {
        public double sgst { get; set; }
        public double txval { get; set; }
        public double cgst { get; set; }
        public double cess { get; set; }
        public double igst { get; set; }
        public List<B2BInv> inv { get; set; }
        public string trdnm { get; set; }
        public string supfildt { get; set; }
        public string supprd { get; set; }
        public string ctin { get; set; }
        public double ttldocs { get; set; }
    }

    /// <summary>
    /// Carries its own txval and tax amounts, which the New converters read directly. dt and
    /// irngendate are text parsed as dd-MM-yyyy, and a blank irngendate is replaced with
    /// 30-12-1899.
    /// </summary>
    public class B2BInv
    {
        public double val { get; set; }
        public double sgst { get; set; }
        public string oinum { get; set; }
        public string rev { get; set; }
        public string itcavl { get; set; }
        public string irn { get; set; }
        public double txval { get; set; }
        public string typ { get; set; }
        public double cgst { get; set; }
        public string irngendate { get; set; }
        public string inum { get; set; }
        public string rsn { get; set; }
        public double cess { get; set; }
        public double igst { get; set; }
        public string dt { get; set; }
        public string pos { get; set; }
        public string oidt { get; set; }
        public string srctyp { get; set; }
    }

    /// <summary>
    /// Has the same invoice fields as B2BInv, with ntnum and suptyp in place of inum, oinum and
    /// oidt.
    /// </summary>
    public class CdnrInv
    {
        public double val { get; set; }
        public double sgst { get; set; }
        public string itcavl { get; set; }
        public string rev { get; set; }
        public string ntnum { get; set; }
        public string irn { get; set; }
        public double txval { get; set; }
        public string typ { get; set; }
        public string irngendate { get; set; }
        public double cgst { get; set; }
        public string rsn { get; set; }
        public double cess { get; set; }
        public double igst { get; set; }
        public string dt { get; set; }
        public string pos { get; set; }
        public string srctyp { get; set; }
        public string suptyp { get; set; }
    }

    /// <summary>
    /// Flat record with boenum, portcode and its dates as text, carrying its amounts directly
    /// without nested lists.
    /// </summary>
    public class Impg
    {
        public double cess { get; set; }
        public double igst { get; set; }
        public string boedt { get; set; }
        public string isamd { get; set; }
        public string refdt { get; set; }
        public double txval { get; set; }
        public string boenum { get; set; }
        public double cgst { get; set; }
        public string portcode { get; set; }
    }
}
