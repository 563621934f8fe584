using BelneBex.Class;
using System;
using System.Data;

namespace BelneBex.GSTR9A
{
    /// <summary>
    /// Loads the GSTR-9A tables from the database, reshapes each for its sheet and fills the GSTR9A template.
    /// </summary>
    public class GSTR9AHandler
    {
        public DbHandler dbH = null;

        public string GSTIN
        {
            get;
            set;
        }

        public string FinancialYear
        {
            get;
            set;
        }

        public string TemplateFilePath
        {
            get;
            set;
        }

        private string _dbPath = "";

        public GSTR9AHandler(string dbPath)
        {
            this._dbPath = dbPath;
            TemplateFilePath = "GSTR9A.zip";
        }

        /// <summary>
        /// Returns true only when the Excel export reports success; exportType other than 0 returns false.
        /// </summary>
        public bool ExportMiracleData(string expPath, int exportType)
        {
            try
            {
                GlobalClass.ddl.ChangeProgress("Generating data...");
                DataSet dsML = null;
                DataSet dsData = null;

                dbH = new DbHandler(_dbPath, "");

                if (dbH.isConnected)
                    dsML = dbH.LoadMiracleDataGSTR9A();
                else
                {
                    GlobalClass.WriteLog(new Exception("VFPOLEDB Connection Problem!"), GlobalClass.LogType.Error);
                    return false;
                }
                GlobalClass.WriteLog("Exporting data...", GlobalClass.LogType.Info);

                GSTR9AExportManager expManager = new GSTR9AExportManager();
                if (exportType == 0)
                {
                    DownloadHandler dHandler = new DownloadHandler();
                    if (dHandler.CheckAndDownload(this.TemplateFilePath, Templates.GSTR9A))
                    {
                        dsData = ProcessMiracleData(dsML);
                        return expManager.Excel_Export(this, dsData, expPath);
                    }
                    return false;
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            finally
            {
                if (dbH != null && dbH.conManager != null)
                {
                    dbH.conManager.Close();
                }
            }
            return false;
        }

        /// <summary>
        /// Each section present in the loaded set is converted; empty results are left out.
        /// </summary>
        public DataSet ProcessMiracleData(DataSet dsAll)
        {
            DataSet dsData = new DataSet();

            if (dsAll.Tables.Contains("G9A06"))
            {
                DataTable dt = new G9A06().GetExcelData(dsAll.Tables["G9A06"]);
                if (dt != null && dt.Rows.Count > 0)
                {
                    dsData.Tables.Add(dt);
                }
            }

            if (dsAll.Tables.Contains("G9A07"))
            {
                DataTable dt = new G9A07().GetExcelData(dsAll.Tables["G9A07"]);
                if (dt != null && dt.Rows.Count > 0)
                {
                    dsData.Tables.Add(dt);
                }
            }

            if (dsAll.Tables.Contains("G9A08"))
            {
                DataTable dt = new G9A08().GetExcelData(dsAll.Tables["G9A08"]);
                if (dt != null && dt.Rows.Count > 0)
                {
                    dsData.Tables.Add(dt);
                }
            }

            if (dsAll.Tables.Contains("G9A09"))
            {
                DataTable dt = new G9A09().GetExcelData(dsAll.Tables["G9A09"]);
                if (dt != null && dt.Rows.Count > 0)
                {
                    dsData.Tables.Add(dt);
                }
            }

            return dsData;
        }
    }
}
