using BelneBex.Class;

namespace BelneBex.GSTR9A
{
    /// <summary>
    /// Loads the GSTR-9A tables from the database, reshapes each for its sheet and fills the GSTR9A template.
    /// </summary>
    public class GSTR9AHandler
    {
        public string GSTIN { get; set; }
        public string FinancialYear { get; set; }
        public string TemplateFilePath { get; set; }
        private string _dbPath = "";

        public GSTR9AHandler(string dbPath)
        {
            this._dbPath = dbPath;
            TemplateFilePath = "GSTR9A.zip";
        }

        /// <summary>
        /// Returns true only when the Excel export reports success; exportType other than 0 returns false.
        /// Each section present in the loaded set goes to its sheet; empty results are left out.
        /// </summary>
        public bool ExportMiracleData(string expPath, int exportType)
        {
            return DbHandler.Export(_dbPath, "", dbH => dbH.LoadMiracleDataGSTR9A(), dsAll => exportType == 0
                && new DownloadHandler().CheckAndDownload(this.TemplateFilePath, Templates.GSTR9A)
                && new GSTR9AExportManager().Excel_Export(this, DbHandler.Sheets(dsAll, ("G9A06", new G9A06().GetExcelData), ("G9A07", new G9A07().GetExcelData),
                    ("G9A08", new G9A08().GetExcelData), ("G9A09", new G9A09().GetExcelData)), expPath));
        }
    }
}
