/*
 * Processes the download queue: rows in the year's RKANP01 table whose FIELD03 is 'P' are passed
 * one by one to ImportHandler.ImportPacket. Each row is then given status "S" after success or "E"
 * after an exception. Start runs this in a BackgroundWorker loop that repeats every SyncInterval
 * minutes, and Stop and ForceImport Set thReset to end a wait early, while ImportPendingData does
 * a single pass on the caller's thread. Both share the dbH connection, which the worker's
 * completion disposes and clears. GetPendingCount reports the queue length through a separate
 * connection, and for mobile setups also stores a second pending count in rCount.
 */
using System;
using System.ComponentModel;
using System.Data;
using JalneLia.APIHandler;
using JalneLia.Import;
using JalneLia.Model;

namespace JalneLia.Class
{
    public class ImportManager
    {
        private SyncConfig sConfig;
        private BackgroundWorker bw;
        private DbHandler dbH;
        msyncMain objMSync;
        
        private System.Threading.ManualResetEvent thReset = new System.Threading.ManualResetEvent(false);
        private DateTime? lastSync = System.DateTime.Now;
        /// <summary>
        /// Filled by GetPendingCount from RKANDR05 for mobile setups and set to 0 when that lookup
        /// fails; nothing else in this class assigns it.
        /// </summary>
        public int rCount = 0;


        public ImportManager(SyncConfig _sconfig, msyncMain _objMsync)
        {
            sConfig = _sconfig;
            objMSync = _objMsync;
        }

         ~ImportManager()
        {
            thReset.Dispose();
        }

        public DateTime? LastSync
        {
            get { return lastSync; }
            set { this.lastSync = value; }
        }

        public bool IsRunning
        {
            get
            {
                if (bw == null)
                    return false;
                return bw.IsBusy;
            }
        }

        /// <summary>
        /// Clears any pending signal, wires the worker only once, and restarts it only when it is
        /// idle.
        /// </summary>
        public void Start()
        {
            thReset.Reset();
            if (bw == null)
            {
                bw = new BackgroundWorker();
                bw.DoWork += new DoWorkEventHandler(bw_DoWork);
                bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);
                bw.WorkerSupportsCancellation = true;
                bw.RunWorkerAsync();
            }
            else
            {
               if (!bw.IsBusy)
                  bw.RunWorkerAsync();
            }
        }
        public void Stop()
        {
            if (bw != null)
                bw.CancelAsync();

            thReset.Set();
        }
        /// <summary>
        /// With SyncInterval 0 the worker stops after one pass, so an idle worker is run again; in
        /// every other case thReset is Set to wake a waiting loop.
        /// </summary>
        public void ForceImport()
        {
            if (bw != null && !bw.IsBusy && sConfig.SyncInterval == 0)
            {
                bw.RunWorkerAsync();
            }
            else
                thReset.Set();
        }

        private void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            if (dbH == null)
                dbH = new DbHandler(sConfig.CompanyPath);
            // The connection is checked once, before the loop; if it is not connected, the worker
            // logs the problem and ends without polling.
            if (dbH.isConnected)
            {
                while (!bw.CancellationPending)
                {
                    try
                    {
                        thReset.Reset();
                        if (objMSync.IsSyncIDVerify && objMSync.IsActiveNodeExist)
                        {
                            DataTable dt = GetPendingData();
                            // Rows are imported in table order, and each row's status is written
                            // right after its own import attempt, so one failing packet marks only
                            // that row and the loop moves on.
                            foreach (DataRow row in dt.Rows)
                            {
                                ImportHandler imp = new ImportHandler(sConfig, dbH, objMSync);
                                try
                                {
                                    imp.ImportPacket(row["FilePath"].ToString(), row["NodeId"].ToString());
                                    imp.UpdatePacketStatus(row["SrNo"].ToString(), "S");
                                }
                                catch (Exception exI)
                                {
                                    // The error-status update has its own try, so a failure there
                                    // is logged and the remaining rows are still processed.
                                    try
                                    {
                                        imp.UpdatePacketStatus(row["SrNo"].ToString(), "E");
                                    }
                                    catch (Exception exU)
                                    {
                                        GlobalClass.WriteLog(exU, LogType.Error, sConfig.CompanyPath);
                                    }

                                    GlobalClass.WriteLog(exI, LogType.Error, sConfig.CompanyPath);
                                }
                            }
                            lastSync = System.DateTime.Now;
                        }
                        if (sConfig.SyncInterval == 0)
                            break;
                        thReset.WaitOne(TimeSpan.FromMinutes(sConfig.SyncInterval));
                    }
                    catch (Exception exB)
                    {
                        // Errors outside the per-row handling are logged, and the loop goes
                        // straight to its next iteration without the interval wait.
                        GlobalClass.WriteLog(exB, LogType.Error, sConfig.CompanyPath);
                    }
                }
            }
            else
                GlobalClass.WriteLog("ImportManager : VFPOLEDB Connection Problem!", LogType.Error, sConfig.CompanyPath);
        }

        /// <summary>
        /// recno() supplies each pending row's record number as SrNo, which is passed to
        /// UpdatePacketStatus; on a query error the returned table is empty.
        /// </summary>
        public DataTable GetPendingData()
        {
            DataTable dt = new DataTable();
            try
            {
                dbH.conManager.GetData("SELECT recno() AS SrNo,FIELD02 as FilePath,FIELD04 as NodeId FROM YR" + sConfig.CurrentYear + "\\RKANP01 WHERE FIELD03 = 'P'", ref dt);
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog("Error While Searching Pending Data!" + ex, LogType.Error, sConfig.CompanyPath);
            }

            return dt;
        }

        /// <summary>
        /// The local dbH shadows the field, so this count uses and closes its own connection and
        /// leaves the worker's connection untouched.
        /// </summary>
        public int GetPendingCount()
        {
            int count = 0;
            try
            {
                DataTable dt = new DataTable();
                DbHandler dbH = new DbHandler(sConfig.CompanyPath);
                dbH.conManager.GetData("select count(field01) from YR" + sConfig.CurrentYear + "\\RKANP01 WHERE FIELD03 = 'P'", ref dt);
                // A value that fails to parse leaves count at 0.
                if (dt.Rows.Count > 0)
                    int.TryParse((dt.Rows[0][0].ToString()), out count);
                
                dbH.conManager.Close();
                if (sConfig._mSetup.ANDROIDIOS)
                {
                    try
                    {
                        // The table is missing when neither spelling of its name is found.
                        if (sConfig.CompanyPath != null && sConfig.CurrentYear != null && (!System.IO.File.Exists(System.IO.Path.Combine(sConfig.CompanyPath, "YR" + sConfig.CurrentYear + "\\rkandr06.dbf")) && !System.IO.File.Exists(System.IO.Path.Combine(sConfig.CompanyPath, "YR" + sConfig.CurrentYear + "\\RKANDR06.DBF"))))
                        {
                            GlobalClass.WriteLog("File Not Exists : RKANDR06", LogType.Error, sConfig.CompanyPath);
                        }
                        else
                        {
                            // The second count is read from the sdata folder under MiraclePath
                            // rather than from the company path.
                            dbH = new DbHandler(sConfig.MiraclePath);

                            // The company code is the last non-empty path segment after its CMP
                            // prefix, with leading zeros removed: C:\Data\CMP0012\ splits into C:,
                            // Data, CMP0012 and an empty tail, steps back one segment and yields
                            // 12.
                            var cmpdata = sConfig.CompanyPath.Split('\\');
                            var cmpLength = cmpdata.Length - 1;
                            if (cmpdata[cmpLength].Trim().Length==0)
                            {
                                cmpLength = cmpLength - 1;
                            }
                           var  comCode = cmpdata[cmpLength].ToUpper().Split(new string[] { "CMP" }, StringSplitOptions.None)[1].TrimStart('0');
                            dbH.conManager.GetData("select count(am05f00) from sdata\\RKANDR05 WHERE AM05F08 = 'P' And trim(AM05F13) = '" + comCode + "' and trim(AM05F14) = '" + sConfig.CurrentYear + "'", ref dt);
                            if (dt.Rows.Count > 0)
                                int.TryParse((dt.Rows[0][0].ToString()), out rCount);
                            dbH.conManager.Close();
                        }
                    }
                    catch(Exception ex) {
                        // A failure here zeroes rCount but still returns the RKANP01 count.
                        GlobalClass.WriteLog(ex, LogType.Error, sConfig.CompanyPath);
                        rCount = 0;
                    }
                }

                dbH = null;
                dt = null;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, LogType.Error, sConfig.CompanyPath);
            }
            // Only the RKANP01 count is returned; the mobile count is read through rCount.
            return count;
        }

        /// <summary>
        /// Disposing and nulling dbH here makes the next worker run or ImportPendingData open a new
        /// connection.
        /// </summary>
        private void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (dbH != null)
            {
                dbH.conManager.Dispose();
                dbH = null;
            }
        }

        /// <summary>
        /// Runs one pass on the caller's thread without the sync-id or node checks; the "E" update
        /// here has no guard of its own, so an exception from it leaves the method and the
        /// remaining rows are not processed.
        /// </summary>
        public void ImportPendingData()
        {
            if (dbH == null)
                dbH = new DbHandler(sConfig.CompanyPath);
            if (dbH.isConnected)
            {
                DataTable dt = GetPendingData();
                foreach (DataRow row in dt.Rows)
                {
                    ImportHandler imp = new ImportHandler(sConfig, dbH, objMSync);
                    try
                    {
                        imp.ImportPacket(row["FilePath"].ToString(), row["NodeId"].ToString());
                        imp.UpdatePacketStatus(row["SrNo"].ToString(), "S");
                    }
                    catch (Exception exI)
                    {
                        imp.UpdatePacketStatus(row["SrNo"].ToString(), "E");

                        GlobalClass.WriteLog(exI, LogType.Error, sConfig.CompanyPath);
                    }
                }
                lastSync = System.DateTime.Now;
            }

        }
    }
}
