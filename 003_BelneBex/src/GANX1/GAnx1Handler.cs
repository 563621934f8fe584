using BelneBex.Class;

namespace BelneBex.GANX1
{
    /// <summary>
    /// Loads the ANX-1 tables from the database, reshapes each for its sheet and fills the GSTANX1 template,
    /// which has no download code and must be present.
    /// </summary>
    public class GAnx1Handler
    {
        public string GSTIN { get; set; }
        public string FinancialYear { get; set; }
        public string TemplateFilePath { get; set; }
        private string _dbPath = "";

        public GAnx1Handler(string dbPath)
        {
            this._dbPath = dbPath;
            TemplateFilePath = "GSTANX1.zip";
        }

        /// <summary>
        /// Returns true only when the Excel export reports success; exportType other than 0 returns false.
        /// Each section present in the loaded set goes to its sheet; empty results are left out.
        /// </summary>
        public bool ExportMiracleData(string expPath, int exportType)
        {
            return DbHandler.Export(_dbPath, "", dbH => dbH.LoadMiracleDataGANX1(), dsAll => exportType == 0
                && new GAnx1ExportManager().Excel_Export(this, DbHandler.Sheets(dsAll, ("GXB2C", new GXB2C().GetExcelData), ("GXB2B", new GXB2B().GetExcelData),
                    ("GXEXP", new GXEXP().GetExcelData), ("GXSEZ", new GXSEZ().GetExcelData), ("GXDE", new GXDE().GetExcelData), ("GXREV", new GXREV().GetExcelData),
                    ("GXIMPS", new GXIMPS().GetExcelData), ("GXIMPG", new GXIMPG().GetExcelData), ("GXIMPGSEZ", new GXIMPGSEZ().GetExcelData),
                    ("GXECOM", new GXECOM().GetExcelData)), expPath));
        }
    }
}
