/*
 * Fetches sync packets from a remote service and queues each verified packet as a pending row in
 * the year's RKANP01 table. This runs either in a BackgroundWorker loop or through a direct
 * DownloadFile call. Start runs bw_DoWork, which repeats download passes every SyncInterval
 * minutes until Stop cancels it, and Stop and ForceDownload Set thReset to cut a wait short. A
 * pass keeps calling DownloadPacket until one leaves no file path, checks each file through
 * VerifyDownload, then inserts the path, status 'P', the returned node id and the check value.
 * Both paths share dbh, which is disposed and nulled when the worker completes, so later calls
 * recreate it.
 */
using PROP_Download = LorbeDor.Model.PROP_Download;
using VerifyDownload = LorbeDor.Model.VerifyDownload;
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using JalneLia.APIHandler;
using JalneLia.Model;

namespace JalneLia.Class
{
    public class DownloadManager
    {
        private SyncConfig sConfig;
        /// <summary>
        /// Set by Stop and ForceDownload to wake the worker from its interval wait; it is Reset at
        /// the start of each pass so an earlier signal does not skip the next wait.
        /// </summary>
        private ManualResetEvent thReset = new ManualResetEvent(false);
        /// <summary>
        /// Holds the construction time until the first download pass finishes, then the end time of
        /// each pass.
        /// </summary>
        private DateTime? lastSync = System.DateTime.Now;
        private DbHandler dbh;
        private BackgroundWorker bw;
        private PROP_Download Dwn;
        private msyncMain objMSync;
        private DownloadHandler APIDwn;

        public DownloadManager(SyncConfig _sconfig, msyncMain _objMsync)
        {
            sConfig = _sconfig;

            dbh = new DbHandler(sConfig.CompanyPath);
            objMSync = _objMsync;
            Dwn = new PROP_Download();
            Dwn.NodeId = sConfig.NodeID;
            Dwn.SyncId = sConfig.SyncID;
            Dwn.YearNo = sConfig.CurrentYear;

            // Creates the queue table when its .dbf file is absent: FIELD01 auto-increment key,
            // FIELD02 memo for the file path, FIELD03 one-character status, FIELD04 and FIELD05
            // 32-character text.
            if (!File.Exists(Path.Combine(dbh.dbPath, "YR" + sConfig.CurrentYear, "RKANP01.dbf")))
            {
                dbh.conManager.ExecuteNonQuery(CommandType.Text, "CREATE TABLE YR" + sConfig.CurrentYear + @"\RKANP01  (FIELD01 i(10,0) AUTOInc NOT NULL , field02 m(1000,0) NOT NULL, field03 C(1,0)  NOT NULL, FIELD04 c(32,0), FIELD05 c(32,0))");
            }
            else
            {
                DataTable dtf = new DataTable();
                // One row is read only to inspect the column set; adding FIELD05 when it is
                // missing lets an existing table accept the five-field INSERT in bw_DoWork.
                dbh.conManager.GetData("SELECT TOP 1 * FROM  YR" + sConfig.CurrentYear + "\\RKANP01 ORDER BY FIELD01 ASC", ref dtf);
                if (!dtf.Columns.Contains("FIELD05"))
                {
                    dbh.conManager.ExecuteNonQuery(CommandType.Text, "ALTER TABLE YR" + sConfig.CurrentYear + @"\RKANP01 ADD FIELD05 c(32,0)");
                }
            }
        }

        ~DownloadManager()
        {
            if(thReset!=null)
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
        /// Clears any pending signal, then creates and wires the worker on first use; later calls
        /// restart it only when it is idle, so a running loop is never started a second time.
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
        /// <summary>
        /// Requests cancellation and wakes the wait so the loop reaches its CancellationPending
        /// check without waiting out the interval; a pass already in progress still runs to its
        /// end.
        /// </summary>
        public void Stop()
        {
            if (bw != null)
                bw.CancelAsync();

            thReset.Set();
        }
        /// <summary>
        /// With SyncInterval 0 the worker stops after one pass, so an idle worker is simply run
        /// again; in every other case thReset is Set, which wakes a waiting loop at once.
        /// </summary>
        public void ForceDownload()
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
            if (dbh == null)
                dbh = new DbHandler(sConfig.CompanyPath);


            // Each iteration is one download pass followed by a wait; with SyncInterval 0 the loop
            // exits after a single pass.
            while (!bw.CancellationPending)
            {
                try
                {
                    thReset.Reset();
                    // The pass is skipped while the sync id is unverified or no active node
                    // exists, but the interval wait still applies.
                    if (objMSync.IsSyncIDVerify && objMSync.IsActiveNodeExist)
                    {
                        // Seeded with a non-empty value only to enter the loop; each round clears
                        // it before DownloadPacket fills it, so a round that leaves it empty ends
                        // the pass.
                        string filepath = "-";
                        while (filepath != "")
                        {
                            string msg = "";
                            // When the sync URI check fails, its message is shown and this pass
                            // stops downloading.
                            if (!GlobalClass.CheckSyncURI(ref msg))
                            {                                
                                GlobalClass.ShowMsgBox(msg, "Download", false);
                                break;
                            }
                            else
                            {
                                APIDwn = new DownloadHandler();
                                APIDwn.CmpPath = sConfig.CompanyPath;
                                filepath = "";
                                long filesize;
                                if (APIDwn.DownloadPacket(sConfig, ref filepath, out filesize))
                                {
                                    if (dbh.isConnected)
                                    {
                                        VerifyDownload vd = new VerifyDownload();
                                        vd.NodeId = sConfig.NodeID;
                                        vd.SyncId = sConfig.SyncID;
                                        // The value sent for verification and stored in FIELD05 is
                                        // the file size as text for SQLite setups, so 2048 bytes
                                        // becomes "2048", and otherwise the result of GetHasValue
                                        // on the file.
                                        if (sConfig._mSetup.SQLite)
                                        {
                                            vd.SHA1 = filesize + ""; //file Size
                                        }
                                        else
                                        {
                                            vd.SHA1 = GlobalClass.GetHasValue(filepath); //GetHashfile
                                        }
                                        string Nodeid = "";
                                        // Only packets the service accepts are queued, together
                                        // with the node id it returns; a rejected file is deleted
                                        // from disk.
                                        if (APIDwn.VerifyDownload(vd, ref Nodeid))
                                        {
                                            dbh.conManager.ExecuteNonQuery(CommandType.Text, "INSERT INTO YR" + sConfig.CurrentYear + @"\RKANP01 (FIELD02, FIELD03, FIELD04, FIELD05) VALUES (" + SqlText(filepath) + ", 'P', " + SqlText(Nodeid) + "," + SqlText(vd.SHA1) + ")");
                                        }
                                        else if (File.Exists(filepath))
                                        {
                                            File.Delete(filepath);
                                        }

                                    }
                                }
                            }
                        }
                       
                        lastSync = System.DateTime.Now;//assign time when sync date time
                    }
                    if (sConfig.SyncInterval == 0)
                        break;
                    thReset.WaitOne(TimeSpan.FromMinutes(sConfig.SyncInterval));
                }
                catch (Exception exB)
                {
                    // Errors are logged and then follow the same rule as a normal pass: wait out
                    // the interval before retrying, or end the worker when the interval is 0.
                    GlobalClass.WriteLog(exB, LogType.Error, sConfig.CompanyPath);
                    if (sConfig.SyncInterval == 0)
                        break;
                    thReset.WaitOne(TimeSpan.FromMinutes(sConfig.SyncInterval));
                }
                
            }
        }

        /// <summary>
        /// Runs after the loop ends; disposing the connection and nulling dbh makes bw_DoWork and
        /// DownloadFile open a fresh one on their next call.
        /// </summary>
        private void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (dbh != null)
            {
                dbh.conManager.Dispose();
                dbh = null;
            }
        }

        /// <summary>
        /// Runs one download pass on the caller's thread without the sync-id, node or URI checks,
        /// and its INSERT fills only FIELD02 to FIELD04.
        /// </summary>
        public void DownloadFile()
        {
            if (dbh == null)
                dbh = new DbHandler(sConfig.CompanyPath);
            if (dbh.isConnected)
            {
                string filepath = "-";
                while (filepath != "")
                {
                    APIDwn = new DownloadHandler();
                    APIDwn.CmpPath = sConfig.CompanyPath;
                    filepath = "";
                    long filesize;
                    if (APIDwn.DownloadPacket(sConfig, ref filepath, out filesize))
                    {
                        if (dbh.isConnected)
                        {
                            VerifyDownload vd = new VerifyDownload();
                            vd.NodeId = sConfig.NodeID;
                            vd.SyncId = sConfig.SyncID;
                            if (sConfig._mSetup.SQLite)
                            {
                                vd.SHA1 = filesize + ""; //file Size
                            }
                            else
                            {
                                vd.SHA1 = GlobalClass.GetHasValue(filepath); //GetHashfile
                            }
                            string Nodeid = "";
                            if (APIDwn.VerifyDownload(vd, ref Nodeid))
                            {
                                dbh.conManager.ExecuteNonQuery(CommandType.Text, "INSERT INTO YR" + sConfig.CurrentYear + @"\RKANP01 (FIELD02, FIELD03, FIELD04) VALUES (" + SqlText(filepath) + ", 'P', " + SqlText(Nodeid) + ")");
                            }
                            else if (File.Exists(filepath))
                            {
                                File.Delete(filepath);
                            }
                        }
                    }
                }
                   
                lastSync = System.DateTime.Now;//assign time when sync date time
            }
        }

        /// <summary>
        /// Builds a quoted character literal for the SQL text: each apostrophe closes the literal
        /// and is joined back as CHR(39), so O'Neil becomes 'O' + CHR(39) + 'Neil'; null yields an
        /// empty literal.
        /// </summary>
        private static string SqlText(string value)
        {
            if (value == null)
                return "''";
            return "'" + value.Replace("'", "' + CHR(39) + '") + "'";
        }
    }
}
