using BelneBex.Class;
using System;
using System.Data;

namespace BelneBex.GSTR2BMatch
{
    /// <summary>
    /// Loads the GSTR-2B reconciliation tables for ReturnPeriod and writes the non-empty ones to a new Excel file.
    /// </summary>
    public class GSTR2BMatchHandler
    {
        public DbHandler dbH = null;

        public string ReturnPeriod
        {
            get;
            set;
        }

        private string _dbPath = "";

        public GSTR2BMatchHandler(string dbPath)
        {
            this._dbPath = dbPath;
        }

        /// <summary>
        /// Returns true only when the Excel export reports success; exportType other than 0 returns false.
        /// </summary>
        public bool ExportMiracleData(int exportType, string expPath)
        {
            try
            {
                GlobalClass.ddl.ChangeProgress("Generating data...");
                DataSet dsML = null;
                DataSet dsData = null;

                dbH = new DbHandler(_dbPath, ReturnPeriod);

                if (dbH.isConnected)
                    dsML = dbH.LoadMiracleDataGSTR2BMatch();
                else
                {
                    GlobalClass.WriteLog(new Exception("VFPOLEDB Connection Problem!"), GlobalClass.LogType.Error);
                    return false;
                }
                GlobalClass.WriteLog("Exporting data...", GlobalClass.LogType.Info);

                GSTR2BMatchExportManager expManager = new GSTR2BMatchExportManager();
                if (exportType == 0)
                {
                    dsData = ProcessMiracleData(dsML);
                    return expManager.Excel_Export_CreateExcel(dsData, expPath, this);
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

            if (dsAll.Tables.Contains("Matched"))
            {
                DataTable dt = new Matched().GetExcelDataNew(dsAll.Tables["Matched"]);
                if (dt != null && dt.Rows.Count > 0)
                {
                    dsData.Tables.Add(dt);
                }
            }

            if (dsAll.Tables.Contains("Mismatched"))
            {
                DataTable dt = new MisMatched().GetExcelDataNew(dsAll.Tables["Mismatched"]);
                if (dt != null && dt.Rows.Count > 0)
                {
                    dsData.Tables.Add(dt);
                }
            }

            if (dsAll.Tables.Contains("Partial_Matched"))
            {
                DataTable dt = new Partial_Matched().GetExcelDataNew(dsAll.Tables["Partial_Matched"]);
                if (dt != null && dt.Rows.Count > 0)
                {
                    dsData.Tables.Add(dt);
                }
            }

            if (dsAll.Tables.Contains("Consolidated"))
            {
                DataTable dt = new Consolidated().GetExcelDataNew(dsAll.Tables["Consolidated"]);
                if (dt != null && dt.Rows.Count > 0)
                {
                    dsData.Tables.Add(dt);
                }
            }

            if (dsAll.Tables.Contains("Miracle_Only"))
            {
                DataTable dt = new Miracle_Only().GetExcelDataNew(dsAll.Tables["Miracle_Only"]);
                if (dt != null && dt.Rows.Count > 0)
                {
                    dsData.Tables.Add(dt);
                }
            }

            if (dsAll.Tables.Contains("GSTR_2BOnly"))
            {
                DataTable dt = new GSTR_2BOnly().GetExcelDataNew(dsAll.Tables["GSTR_2BOnly"]);
                if (dt != null && dt.Rows.Count > 0)
                {
                    dsData.Tables.Add(dt);
                }
            }

            if (dsAll.Tables.Contains("GSTR_2BCompact"))
            {
                DataTable dt = new GSTR_Compact().GetExcelDataNew(dsAll.Tables["GSTR_2BCompact"]);
                if (dt != null && dt.Rows.Count > 0)
                {
                    dsData.Tables.Add(dt);
                }
            }

            return dsData;
        }
    }
}
