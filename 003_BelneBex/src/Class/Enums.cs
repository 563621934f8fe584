namespace BelneBex
{
    /// <summary>Invoice type codes of the GSTR-1/GSTR-2 JSON (inv_typ).</summary>
    public enum B2BInvoiceType { None, R, SEWOP, SEWP, DE, CBW }

    /// <summary>Export type of MR_BrivoNia; its number is handed to EWayBillHandler.ExportData.</summary>
    public enum ExportType { Excel = 0, Json = 1 }

    /// <summary>Module of an ExportHelperModel.</summary>
    public enum ExportModule { EWayBill, eInvoice }
}

namespace BelneBex.Class
{
    /// <summary>Templates downloaded by DownloadHandler (codes in its dictionary).</summary>
    public enum Templates { GSTR1, GSTR3B, GSTR4, ITC04, EWAYBILL, GSTR9, GSTR9A, GSTR4A, GSTR3BNEW, GSTR7 }
}

namespace BelneBex.GSTR1
{
    // The JSON models are written leaving out default values, so the portal codes start at 1:
    // none of them is the default that would be left out.
    public enum B2CSType { E = 1, OE }
    public enum B2CSSupplyType { INTER = 1, INTRA }
    public enum AdvanceTaxSupplyType { INTER = 1, INTRA }
    public enum AdvanceAdjustedDetailsSupplyType { INTER = 1, INTRA }
    public enum NilSupplyType { INTRB2B = 1, INTRB2C, INTRAB2B, INTRAB2C }
    public enum EXPPaymentType { WPAY = 1, WOPAY }
    public enum CDNURType { B2CL = 1, EXPWP, EXPWOP }

    /// <summary>GSTR-2 sections; the handler parses the lower-case section names.</summary>
    public enum GSTR2Section { All, b2b, b2bur, cdnr, cdnur, impg, imps, hsn, exemp, itcr }

    /// <summary>Column kinds of the exported sheets and CSV files.</summary>
    public enum DataType { UnDefined, Decimal, Number, Date, Character }
}

namespace BelneBex.GSTR2
{
    public enum B2BURSupplyType { INTER = 1, INTRA }
}

namespace BelneBex.GSTR4
{
    public enum GSTR4Section { All, Section_b2b, b2brev, b2bur, imps, cdnr, cdnur, txos }
}
