namespace TaldaNor.GSTR2A.Models
{
    /// <summary>
    /// The portal's addresses and CSS selectors, filled in by the host and passed to MR.GSTR2A,
    /// so a change of the portal's pages needs no new DLL.
    /// </summary>
    public class GSTR2ASelectors
    {
        // login page (frmLogin)
        public string LoginUrl { get; set; }
        public string UserNameTxt { get; set; }
        public string PasswordTxt { get; set; }
        public string CaptchaImg { get; set; }
        public string CaptchaTxt { get; set; }
        public string CaptchaRefreshBtn { get; set; }
        public string LoginBtn { get; set; }
        public string LoginErrorMsg { get; set; }

        // after login
        public string ProfileDropDown { get; set; }
        public string LogoutLink { get; set; }
        public string RetDashUrl { get; set; }
        public string LblFileReturn { get; set; }

        // returns dashboard
        public string YearsDDL { get; set; }
        public string MonthsDDL { get; set; }
        public string SearchBtn { get; set; }
        public string DownloadGSTR2ADashBtn { get; set; }

        // GSTR-2A download page
        public string DownloadBtn { get; set; }
        public string DownloadFlag { get; set; }
        public string AlertSuccess { get; set; }
        public string AlertMessage { get; set; }
    }
}
