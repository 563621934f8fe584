using BelneBex.Class;

namespace BelneBex.GSTR1
{
    /// <summary>
    /// GSTR-1 and IFF export. The export itself (sections, template, JSON, CSV and viewer) is not
    /// written yet: each call logs that and fails.
    /// </summary>
    public class GSTR1Handler
    {
        public DbHandler dbH;
        public string GSTIN { get; set; }
        public string ReturnPeriod { get; set; }
        public string GrossTurnover { get; set; }
        public string Current_GrossTurnover { get; set; }
        public bool IsNewMethod { get; set; }
        public bool CreateExcelTemplate { get; set; }
        public bool IsIFF { get; set; }
        private string _dbPath = "";

        public GSTR1Handler(string dbPath)
        {
            _dbPath = dbPath;
        }

        public bool ExportMiracleData(string sectionName, int expType, string expPath)
        {
            GlobalClass.WriteLog("GSTR1 export is not available.", GlobalClass.LogType.Error);
            return false;
        }

        public void ShowJsonFileInForm(string filePath)
        {
            GlobalClass.WriteLog("GSTR1 viewer is not available.", GlobalClass.LogType.Error);
        }

        public MGSTR1 ExportJsonModel(string sectionName)
        {
            GlobalClass.WriteLog("GSTR1 export is not available.", GlobalClass.LogType.Error);
            return null;
        }
    }

    public class frmG1ExpDlg : ExportDlg
    {
        private readonly string firstMonth;

        public frmG1ExpDlg(string fp, string shortnm, bool createExcelTemplate, string financialYear, string exportFileName_Prefix, int isQuarter, string firstMonth, bool isIFF, string gstin, bool isReportStorage)
            : base(isIFF ? "IFF Export" : "GSTR1 Export", (isIFF ? "IFF_" : "GSTR1_") + fp, "GSTR1.zip", ".xlsx", shortnm, financialYear, exportFileName_Prefix, isReportStorage, "Excel", "Csv")
        {
            this.firstMonth = firstMonth;
        }

        public string GetMonth()
        {
            return firstMonth;
        }
    }
}
