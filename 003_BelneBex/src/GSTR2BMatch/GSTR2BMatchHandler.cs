using BelneBex.Class;

namespace BelneBex.GSTR2BMatch
{
    /// <summary>
    /// Loads the GSTR-2B reconciliation tables for ReturnPeriod and writes the non-empty ones to a new Excel file.
    /// </summary>
    public class GSTR2BMatchHandler
    {
        public string ReturnPeriod { get; set; }
        private string _dbPath = "";

        public GSTR2BMatchHandler(string dbPath)
        {
            this._dbPath = dbPath;
        }

        /// <summary>
        /// Returns true only when the Excel export reports success; exportType other than 0 returns false.
        /// Each section present in the loaded set goes to its sheet; empty results are left out.
        /// </summary>
        public bool ExportMiracleData(int exportType, string expPath)
        {
            return DbHandler.Export(_dbPath, ReturnPeriod, dbH => dbH.LoadMiracleDataGSTR2BMatch(), dsAll => exportType == 0
                && new GSTR2BMatchExportManager().Excel_Export_CreateExcel(DbHandler.Sheets(dsAll, ("Matched", new Matched().GetExcelDataNew),
                    ("Mismatched", new MisMatched().GetExcelDataNew), ("Partial_Matched", new Partial_Matched().GetExcelDataNew),
                    ("Consolidated", new Consolidated().GetExcelDataNew), ("Miracle_Only", new Miracle_Only().GetExcelDataNew),
                    ("GSTR_2BOnly", new GSTR_2BOnly().GetExcelDataNew), ("GSTR_2BCompact", new GSTR_Compact().GetExcelDataNew)), expPath, this));
        }
    }
}
