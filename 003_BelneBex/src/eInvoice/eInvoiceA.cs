using System.Collections.Generic;

namespace BelneBex.eInvoice
{
    /// <summary>
    /// One e-invoice in the IRP JSON schema version 1.1 (the shape of eInvoiceA_Offline, with the
    /// e-way bill details of an IRN request).
    /// </summary>
    public class eInvoiceA
    {
        public string Version { get; set; } = "1.1";
        public Trandtls TranDtls { get; set; }
        public Docdtls DocDtls { get; set; }
        public Sellerdtls SellerDtls { get; set; }
        public Buyerdtls BuyerDtls { get; set; }
        public Dispdtls DispDtls { get; set; }
        public Shipdtls ShipDtls { get; set; }
        public Itemlist[] ItemList { get; set; }
        public Valdtls ValDtls { get; set; }
        public Paydtls PayDtls { get; set; }
        public Refdtls RefDtls { get; set; }
        public List<AddlDocdtls> AddlDocDtls { get; set; }
        public Expdtls ExpDtls { get; set; }
        public Ewbdtls EwbDtls { get; set; }
    }

    public class Trandtls
    {
        public string TaxSch { get; set; }
        public string SupTyp { get; set; }
        public string RegRev { get; set; }
        public string EcmGstin { get; set; }
        public string IgstOnIntra { get; set; }
    }

    public class Docdtls
    {
        public string Typ { get; set; }
        public string No { get; set; }
        public string Dt { get; set; }
    }

    public class Sellerdtls : Shipdtls
    {
        public string Ph { get; set; }
        public string Em { get; set; }
    }

    public class Buyerdtls : Sellerdtls
    {
        public string Pos { get; set; }
    }

    public class Dispdtls
    {
        public string Nm { get; set; }
        public string Addr1 { get; set; }
        public string Addr2 { get; set; }
        public string Loc { get; set; }
        public int Pin { get; set; }
        public string Stcd { get; set; }
    }

    public class Shipdtls
    {
        public string Gstin { get; set; }
        public string LglNm { get; set; }
        public string TrdNm { get; set; }
        public string Addr1 { get; set; }
        public string Addr2 { get; set; }
        public string Loc { get; set; }
        public int Pin { get; set; }
        public string Stcd { get; set; }
    }

    public class Itemlist
    {
        public string SlNo { get; set; }
        public string PrdDesc { get; set; }
        public string IsServc { get; set; }
        public string HsnCd { get; set; }
        public string Barcde { get; set; }
        public decimal Qty { get; set; }
        public decimal FreeQty { get; set; }
        public string Unit { get; set; }
        public decimal UnitPrice { get; set; }
        public decimal TotAmt { get; set; }
        public decimal Discount { get; set; }
        public decimal PreTaxVal { get; set; }
        public decimal AssAmt { get; set; }
        public decimal GstRt { get; set; }
        public decimal IgstAmt { get; set; }
        public decimal CgstAmt { get; set; }
        public decimal SgstAmt { get; set; }
        public decimal CesRt { get; set; }
        public decimal CesAmt { get; set; }
        public decimal CesNonAdvlAmt { get; set; }
        public decimal StateCesRt { get; set; }
        public decimal StateCesAmt { get; set; }
        public decimal StateCesNonAdvlAmt { get; set; }
        public decimal OthChrg { get; set; }
        public decimal TotItemVal { get; set; }
        public string OrdLineRef { get; set; }
        public string OrgCntry { get; set; }
        public string PrdSlNo { get; set; }
        public Bchdtls BchDtls { get; set; }
        public List<Attribdtls> AttribDtls { get; set; }
    }

    public class Bchdtls
    {
        public string Nm { get; set; }
        public string ExpDt { get; set; }
        public string WrDt { get; set; }
    }

    public class Attribdtls
    {
        public string Nm { get; set; }
        public string Val { get; set; }
    }

    public class Valdtls
    {
        public decimal AssVal { get; set; }
        public decimal CgstVal { get; set; }
        public decimal SgstVal { get; set; }
        public decimal IgstVal { get; set; }
        public decimal CesVal { get; set; }
        public decimal StCesVal { get; set; }
        public decimal Discount { get; set; }
        public decimal OthChrg { get; set; }
        public decimal RndOffAmt { get; set; }
        public decimal TotInvVal { get; set; }
        public decimal TotInvValFc { get; set; }
    }

    public class Paydtls
    {
        public string Nm { get; set; }
        public string AccDet { get; set; }
        public string Mode { get; set; }
        public string FinInsBr { get; set; }
        public string PayTerm { get; set; }
        public string PayInstr { get; set; }
        public string CrTrn { get; set; }
        public string DirDr { get; set; }
        public int CrDay { get; set; }
        public decimal PaidAmt { get; set; }
        public decimal PaymtDue { get; set; }
    }

    public class Expdtls
    {
        public string ShipBNo { get; set; }
        public string ShipBDt { get; set; }
        public string Port { get; set; }
        public string RefClm { get; set; }
        public string ForCur { get; set; }
        public string CntCode { get; set; }
        public decimal ExpDuty { get; set; }
    }

    public class Contrdtls
    {
        public string RecAdvRefr { get; set; }
        public string RecAdvDt { get; set; }
        public string TendRefr { get; set; }
        public string ContrRefr { get; set; }
        public string ExtRefr { get; set; }
        public string ProjRefr { get; set; }
        public string PORefr { get; set; }
        public string PORefDt { get; set; }
    }

    public class ExpShipDetails
    {
        public string Addr1 { get; set; }
        public string Addr2 { get; set; }
        public string Loc { get; set; }
        public int Pin { get; set; }
        public string Stcd { get; set; }
    }

    public class DispDetails
    {
        public string Nm { get; set; }
        public string Addr1 { get; set; }
        public string Addr2 { get; set; }
        public string Loc { get; set; }
        public int Pin { get; set; }
        public string Stcd { get; set; }
    }
}
