namespace MelriZo.Syderio_GSP
{
    /// <summary>
    /// Which terms FrmAgreeTerms shows.
    /// </summary>
    public enum TermsType
    {
        EULA,
        EWayBill,
        GSTR2A,
        GSTR2B,
        eInvoice,
        IMS
    }
}
