/*
 * Exports the GSTR9 data to Excel. ExportMiracleData opens a DbHandler on the database path with
 * an empty period and loads the GSTR9 tables. It continues only if
 * DownloadHandler.CheckAndDownload reports success for the template, then reshapes the data with
 * ProcessMiracleData and passes it, with this handler, to GSTR9ExportManager. The constructor sets
 * TemplateFilePath to GSTR9.zip, and it can be changed before export. A connection failure, a
 * failed template check, an export type other than 0, or an exception all give false, and the
 * connection is closed in every case.
 */
using BelneBex.Class;
using System;
using System.Data;


namespace BelneBex.GSTR9
{
    public class GSTR9Handler
    {
        #region ==================Variables / Properties==================

        
        /// <summary>
        /// Public, and replaced on each ExportMiracleData call; the finally block closes its
        /// connection.
        /// </summary>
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
        #endregion

        #region ==================Constructor==================
        public GSTR9Handler(string dbPath)
        {
            this._dbPath = dbPath;
            TemplateFilePath = "GSTR9.zip";
        }
        #endregion

        #region ==================Process==================

        public bool ExportMiracleData(string expPath, int exportType)
        {
            try
            {
                GlobalClass.ddl.ChangeProgress("Generating data...");
                DataSet dsML = null;
                DataSet dsData = null;

                // The period is empty here, unlike the GSTR2A handler, which passes its
                // ReturnPeriod.
                dbH = new DbHandler(_dbPath, "");

                if (dbH.isConnected)
                    dsML = dbH.LoadMiracleDataGSTR9();   
                else
                {
                    GlobalClass.WriteLog(new Exception("VFPOLEDB Connection Problem!"), GlobalClass.LogType.Error);
                    // The finally block still closes the connection on this early return.
                    return false;
                }
                GlobalClass.WriteLog("Exporting data...", GlobalClass.LogType.Info);

                GSTR9ExportManager gr9ExpManager = new GSTR9ExportManager();

                switch (exportType)
                {
                    case 0: //Excel
                        DownloadHandler dHandler=new DownloadHandler();
                        // The template check runs before any data processing, so a failed check
                        // returns false without reshaping anything.
                        if (dHandler.CheckAndDownload(this.TemplateFilePath,Templates.GSTR9))
                        {
                            dsData = ProcessMiracleData(dsML);
                            return gr9ExpManager.Excel_Export(this, dsData, expPath);
                        }
                        return false;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from loading, reshaping or writing are logged here, and the method
                // falls through to return false.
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
        /// Checks eight table names in a fixed order: G904 to G909, then G917 and G918. Each table
        /// that is present goes through its class's GetExcelData and is kept only if the result has
        /// rows. A null dsAll throws, and ExportMiracleData's catch turns that into false.
        /// </summary>
        public DataSet ProcessMiracleData(DataSet dsAll)
        {
            DataSet dsData = new DataSet();

            if (dsAll.Tables.Contains("G904"))
            {
                G904 act4 = new G904();
                DataTable dt4 = act4.GetExcelData(dsAll.Tables["G904"]);

                if (dt4 != null && dt4.Rows.Count > 0)
                {
                    // The first six sections drop the Number column before being added.
                    // Columns.Remove throws ArgumentException if that column is absent, which ends
                    // the export through the caller's catch with false.
                    dt4.Columns.Remove("Number");
                    dsData.Tables.Add(dt4);
                }
            }

            if (dsAll.Tables.Contains("G905"))
            {
                G905 act5 = new G905();
                DataTable dt5 = act5.GetExcelData(dsAll.Tables["G905"]);

                if (dt5 != null && dt5.Rows.Count > 0)
                {
                    dt5.Columns.Remove("Number");
                    dsData.Tables.Add(dt5);
                }
            }

            if (dsAll.Tables.Contains("G906"))
            {
                G906 act6 = new G906();
                DataTable dt6 = act6.GetExcelData(dsAll.Tables["G906"]);

                if (dt6 != null && dt6.Rows.Count > 0)
                {
                    dt6.Columns.Remove("Number");
                    dsData.Tables.Add(dt6);
                }
            }

            if (dsAll.Tables.Contains("G907"))
            {
                G907 act7 = new G907();
                DataTable dt7 = act7.GetExcelData(dsAll.Tables["G907"]);

                if (dt7 != null && dt7.Rows.Count > 0)
                {
                    dt7.Columns.Remove("Number");
                    dsData.Tables.Add(dt7);
                }
            }

            if (dsAll.Tables.Contains("G908"))
            {
                G908 act8 = new G908();
                DataTable dt8 = act8.GetExcelData(dsAll.Tables["G908"]);

                if (dt8 != null && dt8.Rows.Count > 0)
                {
                    dt8.Columns.Remove("Number");
                    dsData.Tables.Add(dt8);
                }
            }

            if (dsAll.Tables.Contains("G909"))
            {
                G909 act9 = new G909();
                DataTable dt9 = act9.GetExcelData(dsAll.Tables["G909"]);

                if (dt9 != null && dt9.Rows.Count > 0)
                {
                    dt9.Columns.Remove("Number");
                    dsData.Tables.Add(dt9);
                }
            }

            if (dsAll.Tables.Contains("G917"))
            {
                G917 act17 = new G917();
                DataTable dt17 = act17.GetExcelData(dsAll.Tables["G917"]);
                // G917 and G918 skip the Number removal, so they keep every column GetExcelData
                // returned.
                if (dt17 != null && dt17.Rows.Count > 0)
                {
                    dsData.Tables.Add(dt17);
                }
            }

            if (dsAll.Tables.Contains("G918"))
            {
                G918 act18 = new G918();
                DataTable dt18 = act18.GetExcelData(dsAll.Tables["G918"]);
                if (dt18 != null && dt18.Rows.Count > 0)
                {
                    dsData.Tables.Add(dt18);
                }
            }
            return dsData;
        }
        #endregion

    }
}
