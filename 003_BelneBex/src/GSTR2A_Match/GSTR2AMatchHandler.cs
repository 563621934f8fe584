/*
 * Builds the GSTR2A match export. ExportMiracleData opens a DbHandler for the database path and
 * ReturnPeriod, loads the raw match tables, reshapes them with ProcessMiracleDataNewMethod, and
 * passes the result together with this handler to the export manager. ReturnPeriod has to be set
 * before the export call, because it is read when the DbHandler is created. The method returns the
 * export manager's result for type 0 and false in every other case; connection problems and
 * exceptions are logged, not thrown.
 */
using BelneBex.Class;
using System;
using System.Data;

namespace BelneBex.GSTR2A_Match
{
    public class GSTR2AMatchHandler
    {
        #region ===============Variables / Properties ===============
        /// <summary>
        /// Public, and replaced on each ExportMiracleData call; the finally block closes its
        /// connection.
        /// </summary>
        public DbHandler dbH = null;
        public string ReturnPeriod
        {
            get;
            set;
        }
        private string _dbPath = "";
        #endregion

        #region ===============Constructor ===============
        public GSTR2AMatchHandler(string dbPath)
        {
            this._dbPath = dbPath;
        }
        ~GSTR2AMatchHandler()
        {
        }
        #endregion

        #region ===============Process ===============
        public bool ExportMiracleData(int expType, String expPath)
        {
            try
            {

                GlobalClass.ddl.ChangeProgress("Generating data...");
                DataSet dsML = null;
                DataSet dsData = null;
                GSTR2AMatchExportManager expManager = new GSTR2AMatchExportManager();

                dbH = new DbHandler(_dbPath, ReturnPeriod);

                if (dbH.isConnected)
                    dsML = dbH.LoadMiracleDataGSTR2AMatch();
                else
                {
                    GlobalClass.WriteLog(new Exception("VFPOLEDB Connection Problem!"), GlobalClass.LogType.Error);
                    // The finally block still runs on this early return and closes the connection.
                    return false;
                }
                GlobalClass.WriteLog("Exporting data...", GlobalClass.LogType.Info);

                // Only type 0 (Excel) is handled; any other value falls through to the final
                // return false.
                if (expType == 0)
                {
                    dsData = ProcessMiracleDataNewMethod(dsML);
                    return expManager.Excel_Export_CreateExcel(dsData, expPath, this);
                }

            }
            catch (Exception ex)
            {
                // A null dsAll, or any failure in loading, reshaping or writing, ends here and the
                // method returns false.
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            finally
            {
                // Runs on every exit from the try block, including the early return and caught
                // exceptions.
                if (dbH != null && dbH.conManager != null)
                {
                    dbH.conManager.Close();
                }
            }
            return false;
        }

        /// <summary>
        /// Checks six table names in a fixed order. Each table that is present is converted by its
        /// matching class's GetExcelDataNew and added only when the result has rows, so the output
        /// keeps this order and missing or empty sections add nothing. For example, if dsAll holds
        /// only Matched and GSTR_2AOnly and Matched converts to zero rows, the result holds one
        /// table.
        /// </summary>
        public DataSet ProcessMiracleDataNewMethod(DataSet dsAll)
        {
            DataSet dsData = new DataSet();

            if (dsAll.Tables.Contains("Matched"))
            {
                Matched maMatched = new Matched();
                DataTable dtMatched = maMatched.GetExcelDataNew(dsAll.Tables["Matched"]);
                if (dtMatched != null && dtMatched.Rows.Count > 0)
                {
                    dsData.Tables.Add(dtMatched);
                }
            }

            if (dsAll.Tables.Contains("Mismatched"))
            {
                MisMatched maMisMatched = new MisMatched();
                DataTable dtMisMatched = maMisMatched.GetExcelDataNew(dsAll.Tables["Mismatched"]);
                if (dtMisMatched != null && dtMisMatched.Rows.Count > 0)
                {
                    dsData.Tables.Add(dtMisMatched);
                }
            }

            if (dsAll.Tables.Contains("Partial_Matched"))
            {
                Partial_Matched maPartial_Matched = new Partial_Matched();
                DataTable dtPartial_Matched = maPartial_Matched.GetExcelDataNew(dsAll.Tables["Partial_Matched"]);
                if (dtPartial_Matched != null && dtPartial_Matched.Rows.Count > 0)
                {
                    dsData.Tables.Add(dtPartial_Matched);
                }
            }

            if (dsAll.Tables.Contains("Consolidated"))
            {
                Consolidated maConsolidated = new Consolidated();
                DataTable dtConsolidated = maConsolidated.GetExcelDataNew(dsAll.Tables["Consolidated"]);
                if (dtConsolidated != null && dtConsolidated.Rows.Count > 0)
                {
                    dsData.Tables.Add(dtConsolidated);
                }
            }

            if (dsAll.Tables.Contains("Miracle_Only"))
            {
                Miracle_Only maMiracle_Only = new Miracle_Only();
                DataTable dtMiracle_Only = maMiracle_Only.GetExcelDataNew(dsAll.Tables["Miracle_Only"]);
                if (dtMiracle_Only != null && dtMiracle_Only.Rows.Count > 0)
                {
                    dsData.Tables.Add(dtMiracle_Only);
                }
            }

            if (dsAll.Tables.Contains("GSTR_2AOnly"))
            {
                GSTR_2AOnly maGSTR_2AOnly = new GSTR_2AOnly();
                DataTable dtGSTR_2AOnly = maGSTR_2AOnly.GetExcelDataNew(dsAll.Tables["GSTR_2AOnly"]);
                if (dtGSTR_2AOnly != null && dtGSTR_2AOnly.Rows.Count > 0)
                {
                    dsData.Tables.Add(dtGSTR_2AOnly);
                }
            }

            return dsData;
        }

        #endregion

    }
}
