using BelneBex.Class;
using System.IO;

namespace BelneBex.GSTR3B
{
    /// <summary>
    /// Loads the month's GSTR-3B lines (G3B) and fills the GSTR-3B template: GSTR3BNEW.zip, or
    /// GSTR3B.zip where only that one is at hand. Both share one download code; a missing template
    /// is downloaded as GSTR3BNEW.zip.
    /// </summary>
    public class G3BHandler
    {
        public string GSTIN { get; set; }
        public string PersonName { get; set; }
        public string FinancialYear { get; set; }
        public string MonthName { get; set; }
        private string _dbPath = "";

        public G3BHandler(string dbPath)
        {
            _dbPath = dbPath;
        }

        /// <summary>
        /// Returns true only when the Excel export reports success; exportType other than 0 returns false.
        /// </summary>
        public bool ExportMiracleData(string expPath, int exportType)
        {
            return DbHandler.Export(_dbPath, "", dbH => dbH.LoadMiracleDataGSTR3B(), dtAll =>
            {
                bool useNewTemplate = File.Exists("GSTR3BNEW.zip") || !File.Exists("GSTR3B.zip");
                return exportType == 0 && new DownloadHandler().CheckAndDownload(useNewTemplate ? "GSTR3BNEW.zip" : "GSTR3B.zip", useNewTemplate ? Templates.GSTR3BNEW : Templates.GSTR3B)
                    && new GSTR3BExportManager().Excel_Export(GSTIN, PersonName, FinancialYear, MonthName, new G3b().GetDataTable(dtAll), expPath, useNewTemplate);
            });
        }
    }
}
