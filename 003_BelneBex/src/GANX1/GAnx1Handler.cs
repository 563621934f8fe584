using BelneBex.Class;
using System;
using System.Data;

namespace BelneBex.GANX1
{
    /// <summary>
    /// Loads the ANX-1 tables from the database, reshapes each for its sheet and fills the GSTANX1 template,
    /// which has no download code and must be present.
    /// </summary>
    public class GAnx1Handler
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

        public GAnx1Handler(string dbPath)
        {
            this._dbPath = dbPath;
            TemplateFilePath = "GSTANX1.zip";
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
                    dsML = dbH.LoadMiracleDataGANX1();
                else
                {
                    GlobalClass.WriteLog(new Exception("VFPOLEDB Connection Problem!"), GlobalClass.LogType.Error);
                    return false;
                }
                GlobalClass.WriteLog("Exporting data...", GlobalClass.LogType.Info);

                GAnx1ExportManager expManager = new GAnx1ExportManager();
                if (exportType == 0)
                {
                    dsData = ProcessMiracleData(dsML);
                    return expManager.Excel_Export(this, dsData, expPath);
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

            if (dsAll.Tables.Contains("GXB2C"))
            {
                DataTable dt = new GXB2C().GetExcelData(dsAll.Tables["GXB2C"]);
                if (dt != null && dt.Rows.Count > 0)
                {
                    dsData.Tables.Add(dt);
                }
            }

            if (dsAll.Tables.Contains("GXB2B"))
            {
                DataTable dt = new GXB2B().GetExcelData(dsAll.Tables["GXB2B"]);
                if (dt != null && dt.Rows.Count > 0)
                {
                    dsData.Tables.Add(dt);
                }
            }

            if (dsAll.Tables.Contains("GXEXP"))
            {
                DataTable dt = new GXEXP().GetExcelData(dsAll.Tables["GXEXP"]);
                if (dt != null && dt.Rows.Count > 0)
                {
                    dsData.Tables.Add(dt);
                }
            }

            if (dsAll.Tables.Contains("GXSEZ"))
            {
                DataTable dt = new GXSEZ().GetExcelData(dsAll.Tables["GXSEZ"]);
                if (dt != null && dt.Rows.Count > 0)
                {
                    dsData.Tables.Add(dt);
                }
            }

            if (dsAll.Tables.Contains("GXDE"))
            {
                DataTable dt = new GXDE().GetExcelData(dsAll.Tables["GXDE"]);
                if (dt != null && dt.Rows.Count > 0)
                {
                    dsData.Tables.Add(dt);
                }
            }

            if (dsAll.Tables.Contains("GXREV"))
            {
                DataTable dt = new GXREV().GetExcelData(dsAll.Tables["GXREV"]);
                if (dt != null && dt.Rows.Count > 0)
                {
                    dsData.Tables.Add(dt);
                }
            }

            if (dsAll.Tables.Contains("GXIMPS"))
            {
                DataTable dt = new GXIMPS().GetExcelData(dsAll.Tables["GXIMPS"]);
                if (dt != null && dt.Rows.Count > 0)
                {
                    dsData.Tables.Add(dt);
                }
            }

            if (dsAll.Tables.Contains("GXIMPG"))
            {
                DataTable dt = new GXIMPG().GetExcelData(dsAll.Tables["GXIMPG"]);
                if (dt != null && dt.Rows.Count > 0)
                {
                    dsData.Tables.Add(dt);
                }
            }

            if (dsAll.Tables.Contains("GXIMPGSEZ"))
            {
                DataTable dt = new GXIMPGSEZ().GetExcelData(dsAll.Tables["GXIMPGSEZ"]);
                if (dt != null && dt.Rows.Count > 0)
                {
                    dsData.Tables.Add(dt);
                }
            }

            if (dsAll.Tables.Contains("GXECOM"))
            {
                DataTable dt = new GXECOM().GetExcelData(dsAll.Tables["GXECOM"]);
                if (dt != null && dt.Rows.Count > 0)
                {
                    dsData.Tables.Add(dt);
                }
            }

            return dsData;
        }
    }
}
