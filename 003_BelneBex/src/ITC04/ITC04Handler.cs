/*
 * Builds the ITC04 Excel export. ExportMiracleData reads a DataSet through DbHandler and converts
 * its MFGTOJW, JWTOMFG and JWTOMFGO tables with their converter classes. It passes the non-empty
 * results, together with the GSTIN, SEZ flag, financial year and month properties, to
 * ITC04ExportManager.Excel_Export. Before exporting, CheckExcelTemplate makes sure ITC04.zip is
 * present, downloading it if needed and blocking on _waitHandle until the completion callback
 * signals.
 */
using System;
using System.Data;
using System.IO;
using System.Threading;
using BelneBex.Class;

namespace BelneBex.ITC04
{
    class ITC04Handler
    {
        public DbHandler dbH;
        /// <summary>
        /// These four values are read only at export time, so they must be set before
        /// ExportMiracleData is called.
        /// </summary>
        public string GSTIN { get; set; }
        public bool Is_SEZ { get; set; }
        public string FinancialYear { get; set; }
        public string MonthName { get; set; }
        private string _dbPath = "";
        /// <summary>
        /// Starts unsignalled; it is reset before each download and set by Dm_DownloadCompleted.
        /// </summary>
        ManualResetEvent _waitHandle = new ManualResetEvent(false);
        public ITC04Handler(string dbPath)
        {
            _dbPath = dbPath;
        }

        /// <summary>
        /// Returns the Excel_Export result only for exportType 0 with the template present. Any
        /// other type, a missing template, a failed connection or an exception gives false.
        /// </summary>
        public bool ExportMiracleData(string expPath, int exportType)
        {
            try
            {
                DataSet dSet = new DataSet();
                DataSet _dsAll = new DataSet();
                DataTable _dt;
                GlobalClass.ddl.ChangeProgress("Generating data...");
                dbH = new DbHandler(_dbPath, "");

                if (dbH.isConnected)
                {
                    dSet = dbH.LoadMiracleDataITC04();

                    Mfg_to_JW m = new Mfg_to_JW();
                    _dt = m.GetDataTable(dSet.Tables["MFGTOJW"]);
                    // Empty conversions are left out, so _dsAll can hold anywhere from zero to
                    // three tables.
                    if (_dt != null && _dt.Rows.Count > 0)
                        _dsAll.Tables.Add(_dt);

                    JW_to_Mfg j = new JW_to_Mfg();
                    _dt = j.GetDataTable(dSet.Tables["JWTOMFG"]);
                    if (_dt != null && _dt.Rows.Count > 0)
                        _dsAll.Tables.Add(_dt);

                    JW_to_Mfg_Otr j2 = new JW_to_Mfg_Otr();
                    _dt = j2.GetDataTable(dSet.Tables["JWTOMFGO"]);
                    if (_dt != null && _dt.Rows.Count > 0)
                        _dsAll.Tables.Add(_dt);
                }
                else
                {
                    GlobalClass.WriteLog(new Exception("VFPOLEDB Connection Problem!"), GlobalClass.LogType.Error);
                    return false;
                }

                GlobalClass.WriteLog("Exporting data...", GlobalClass.LogType.Info);
                var obj = new ITC04ExportManager();

                if (exportType == 0)
                {
                    //write excel
                    if (CheckExcelTemplate())
                    {
                        return obj.Excel_Export(GSTIN, Is_SEZ, FinancialYear, MonthName, _dsAll, expPath);
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            finally
            {
                if (dbH.conManager != null) dbH.conManager.Close();
            }
            return false;
        }

        /// <summary>
        /// ITC04.zip is looked up relative to the current directory. The wait ends when
        /// DownloadCompleted fires, whatever its success flag, or after 900000 ms (15 minutes). The
        /// answer is simply whether the file exists afterwards, so having no connection or a failed
        /// download gives false.
        /// </summary>
        private bool CheckExcelTemplate()
        {
            if (!File.Exists("ITC04.zip"))
                if (GlobalClass.HasConnection())
                {
                    var url = GlobalClass.GetDownLoadURL("U0007");
                    _waitHandle.Reset();
                    var dm = new DownloadManager(url, "ITC04.zip");
                    dm.DownloadProgress += new DownloadManager.DwndProgress(Dm_DownloadProgress);
                    dm.DownloadError += new DownloadManager.DwndError(Dm_DownloadError);
                    dm.DownloadCompleted += new DownloadManager.DwndComplete(Dm_DownloadCompleted);
                    dm.Download();
                    _waitHandle.WaitOne(900000);
                }
            return File.Exists("ITC04.zip");
        }

        /// <summary>
        /// Only reports the error text; it does not signal _waitHandle.
        /// </summary>
        private void Dm_DownloadError(string msg)
        {
            GlobalClass.ddl.ChangeProgress("Downloading ITC04.zip : " + msg);
            GlobalClass.WriteLog(new Exception(msg, new Exception("Downloading ITC04.zip")), GlobalClass.LogType.Error);
        }

        private void Dm_DownloadCompleted(bool success)
        {
            _waitHandle.Set();
        }

        private void Dm_DownloadProgress(string msg)
        {
            GlobalClass.ddl.ChangeProgress("Downloading ITC04.zip : " + msg);
        }
    }
}
