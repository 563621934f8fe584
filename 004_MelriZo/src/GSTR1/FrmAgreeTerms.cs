namespace MelriZo.Syderio_GSP
{
    /// <summary>
    /// The terms dialog is BelneBex's FrmAgree; the e-way bill terms for TermsType.EWayBill, the
    /// general licence text otherwise.
    /// </summary>
    public class FrmAgreeTerms : BelneBex.GSTR1.FrmAgree
    {
        public FrmAgreeTerms(TermsType termsType) : base(termsType == TermsType.EWayBill)
        {
        }
    }
}
