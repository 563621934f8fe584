using BelneBex.Class;
using System;
using System.Data;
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
        public DbHandler dbH = null;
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
            try
            {
                GlobalClass.ddl.ChangeProgress("Generating data...");
                DataTable dtAll;
                dbH = new DbHandler(_dbPath, "");
                if (dbH.isConnected)
                    dtAll = dbH.LoadMiracleDataGSTR3B();
                else
                {
                    GlobalClass.WriteLog(new Exception("VFPOLEDB Connection Problem!"), GlobalClass.LogType.Error);
                    return false;
                }
                GlobalClass.WriteLog("Exporting data...", GlobalClass.LogType.Info);
                bool useNewTemplate = File.Exists("GSTR3BNEW.zip") || !File.Exists("GSTR3B.zip");
                if (exportType == 0 && new DownloadHandler().CheckAndDownload(useNewTemplate ? "GSTR3BNEW.zip" : "GSTR3B.zip", useNewTemplate ? Templates.GSTR3BNEW : Templates.GSTR3B))
                {
                    DataTable dt = new G3b().GetDataTable(dtAll);
                    return new GSTR3BExportManager().Excel_Export(GSTIN, PersonName, FinancialYear, MonthName, dt, expPath, useNewTemplate);
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            finally
            {
                if (dbH != null && dbH.conManager != null)
                    dbH.conManager.Close();
            }
            return false;
        }
    }
}
