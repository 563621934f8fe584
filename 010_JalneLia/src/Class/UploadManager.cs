/*
 * Runs the upload side of a periodic sync. Pending requests are stored as rows of the year's
 * RKANDR02 table; they are turned into packets, zipped, sent through UploadHandler, and each
 * request row is then given a new status letter. Start runs a one-off check worker that tests the
 * sync address, subscription, sync ID and active node; only when all of these hold does its
 * completion handler call ForceUpload to start the main worker. The main worker loads user tables,
 * purges rows whose status is neither P nor E, and then loops: download and import, group the
 * pending rows with GetPendingDataDictionary, export each group through ExportHandler, upload it
 * with UploadFile and write the status back. Between passes it waits on thReset for SyncInterval
 * minutes, so ForceUpload and Stop can wake it early. Flags, user tables and progress values live
 * on the shared msyncMain object, which this class both reads and writes.
 */
using Year = AxMRDLLST91.MSync.Year;
using JalneLia.APIHandler;
using JalneLia.Model;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;

namespace JalneLia.Class
{
    /// <summary>
    /// One instance drives both workers and keeps their shared state. Nothing runs until Start is
    /// called, and Stop only signals; it does not wait for the workers to finish.
    /// </summary>
    public class UploadManager
    {
        #region ************ Data Member ************

        /// <summary>
        /// Shared object that carries the validation flags, the user and selection tables and the
        /// progress fields. Both this class and the download and import managers it creates read
        /// and write it.
        /// </summary>
        private msyncMain objMSync;
        private SyncConfig sConfig;
        /// <summary>
        /// Created lazily by the main worker or the check worker's completion handler. It is
        /// disposed and set to null when the main worker completes, so the next run opens a new
        /// connection.
        /// </summary>
        private DbHandler dbh;
        /// <summary>
        /// Manual-reset event used as an interruptible sleep between passes. Setting it ends the
        /// current wait at once, and it stays signalled until the next Reset.
        /// </summary>
        private System.Threading.ManualResetEvent thReset = new System.Threading.ManualResetEvent(false);
        /// <summary>
        /// MS91 Upload
        /// </summary>
        public string Upload_To_Consumer_Nodes { get; private set; }
        /// <summary>
        /// Starts at the construction time and is overwritten with the current time after every
        /// pass of the main loop, whether that pass uploaded anything or not.
        /// </summary>
        private DateTime? lastSync = System.DateTime.Now;
        /// <summary>
        /// Bound to the company path once. It zips each upload folder, or each subfolder of it,
        /// into a single file before sending.
        /// </summary>
        private ZipUnzipHandler objZIP;
        /// <summary>
        /// Created on the first Start call only. The main loop calls the download manager and then
        /// the import manager at the top of every pass, before pending rows are read.
        /// </summary>
        public ImportManager im;
        public DownloadManager dm;
        /// <summary>
        /// Holds the ExportHandler of the packet currently being processed. A new one is built for
        /// every packet group, and its UploadFolder is where the files to zip are read from.
        /// </summary>
        public ExportHandler eh;
        /// <summary>
        /// Check worker that runs checkCondition once, on the first Start. It is never restarted by
        /// this class.
        /// </summary>
        private System.ComponentModel.BackgroundWorker bw_Nd;

        /// <summary>
        /// Set during packet processing for version, setup and data-freeze packets. UploadFile
        /// reads it to choose the SEMISQL voucher type.
        /// </summary>
        public bool IsCommonSQLitePackets { get; set; }
        /// <summary>
        /// True when the first row of the current packet has R02F04 equal to FORCE. In that case
        /// the SQLite probe that can skip a full request is bypassed.
        /// </summary>
        public bool IsForceRequest { get; set; }
        /// <summary>
        /// Main upload worker. It supports cancellation and progress reports, and its completion
        /// handler releases the database connection.
        /// </summary>
        private System.ComponentModel.BackgroundWorker bw;
        /// <summary>
        /// True while the packet loop of a pass is running and reset to false after it, whether the
        /// loop ended normally or through IsStopSync.
        /// </summary>
        public bool IsProcessRunning;
        #endregion

        #region ************ Constructor ************
        /// <summary>
        /// Only stores the configuration and shared sync object and prepares the zip helper. No
        /// worker, manager or database connection exists until Start.
        /// </summary>
        public UploadManager(SyncConfig _sconfig, msyncMain _objMsync)
        {
            sConfig = _sconfig;
            objMSync = _objMsync;
            objZIP = new ZipUnzipHandler(sConfig.CompanyPath);
        }

        /// <summary>
        /// Reloads the user tables on the shared object and rebuilds the per-node account and
        /// product selections that GetPendingDataDictionary filters with. For the MB copy type, the
        /// salesman and consumer tables are set to empty tables, so only the owner table can
        /// contribute an app code later.
        /// </summary>
        private void FillUserDetail()
        {
            objMSync.FillUserTable(sConfig.CompanyPath, ref objMSync.dtOwnerUse, GlobalClass.FetchStoreFileName(StoreFile.ReportUSER));
            // Cleared first so the selections are always rebuilt from the store files. They stay
            // null when no selection is enabled or when the selection store holds no tables.
            objMSync.dtNodeSelectedProduct = null;
            objMSync.dtNodeSelectedAccount = null;
            // For any copy type other than MB, the salesman, consumer and master-node tables are
            // loaded as well.
            if (sConfig.MiracleCopyType != "MB")
            {
                objMSync.FillUserTable(sConfig.CompanyPath, ref objMSync.dtSalesUser, GlobalClass.FetchStoreFileName(StoreFile.SalesmanUSER));
                objMSync.FillUserTable(sConfig.CompanyPath, ref objMSync.dtConsumarAppUser, GlobalClass.FetchStoreFileName(StoreFile.ConsumerUSER));
                // Master nodes are read for app code S. GetPendingDataDictionary uses them to copy
                // certain requests to other master nodes.
                objMSync.dtMasterUser = LorbeDor.Class.GlobalClass.GetMasterNodes(sConfig.NodeID, sConfig.SyncID, "S", sConfig.CurrentYear);
                if (objMSync.IsSpecificAccountSelection_S)
                {
                    DataSet dsSpecificAccount = objMSync.FillSpecificSelectionDetail(sConfig.CompanyPath, GlobalClass.FetchStoreFileName(StoreFile.SpecificACCT));
                    // The result table is only created when the DataSet has at least one table.
                    // With zero tables, the foreach below does nothing and dtNodeSelectedAccount
                    // stays null.
                    if (dsSpecificAccount.Tables.Count > 0 && objMSync.dtNodeSelectedAccount == null)
                    {
                        objMSync.dtNodeSelectedAccount = new DataTable();
                        objMSync.dtNodeSelectedAccount.Columns.Add("NodeID");
                        objMSync.dtNodeSelectedAccount.Columns.Add("AccountCode");
                        objMSync.dtNodeSelectedAccount.Columns.Add("AppCode");
                    }

                    foreach (DataTable vItm in dsSpecificAccount.Tables)
                    {
                        // Each store table's name encodes its rows: the first character is the app
                        // code and everything from index 3 onward is the node ID. For example, a
                        // table named S01ABC gives app code S and node ABC.
                        string _appCode = vItm.TableName.Substring(0, 1);
                        string _nodeID = vItm.TableName.Substring(3, vItm.TableName.Length - 3);

                        foreach (DataRow dr in vItm.Rows)
                        {
                            DataRow _dr = objMSync.dtNodeSelectedAccount.NewRow();
                            _dr["NodeID"] = _nodeID;
                            // Field01 of every stored row holds the selected account code, and
                            // each row is expanded into one NodeID/AccountCode/AppCode row.
                            _dr["AccountCode"] = Convert.ToString(dr["Field01"]);
                            _dr["AppCode"] = _appCode;

                            objMSync.dtNodeSelectedAccount.Rows.Add(_dr);
                        }
                    }
                    if (objMSync.dtNodeSelectedAccount != null)
                    {
                        // Marks the built rows as unchanged so later Select calls see a settled
                        // table.
                        objMSync.dtNodeSelectedAccount.AcceptChanges();
                    }
                    dsSpecificAccount.Dispose();
                }

                // Product selections are loaded if either the salesman or the consumer flag is
                // set. The AppCode column keeps the two apart when GetPendingDataDictionary
                // filters with AppCode = 'S' or 'C'.
                if (objMSync.IsSpecificProductSelection_S || objMSync.IsSpecificProductSelection_C)
                {
                    DataSet dsSpecificProd = objMSync.FillSpecificSelectionDetail(sConfig.CompanyPath, GlobalClass.FetchStoreFileName(StoreFile.SpecificPROD));
                    if (dsSpecificProd.Tables.Count > 0 && objMSync.dtNodeSelectedProduct == null)
                    {
                        objMSync.dtNodeSelectedProduct = new DataTable();
                        objMSync.dtNodeSelectedProduct.Columns.Add("NodeID");
                        objMSync.dtNodeSelectedProduct.Columns.Add("ProductCode");
                        objMSync.dtNodeSelectedProduct.Columns.Add("AppCode");
                    }

                    foreach (DataTable vItm in dsSpecificProd.Tables)
                    {
                        // The same table-name layout as for accounts applies: the first character
                        // is the app code and the remainder from index 3 is the node ID.
                        string _appCode = vItm.TableName.Substring(0, 1);
                        string _nodeID = vItm.TableName.Substring(3, vItm.TableName.Length - 3);

                        foreach (DataRow dr in vItm.Rows)
                        {
                            DataRow _dr = objMSync.dtNodeSelectedProduct.NewRow();
                            _dr["NodeID"] = _nodeID;
                            _dr["ProductCode"] = Convert.ToString(dr["Field01"]);
                            _dr["AppCode"] = _appCode;

                            objMSync.dtNodeSelectedProduct.Rows.Add(_dr);
                        }
                    }

                    if (objMSync.dtNodeSelectedProduct != null)
                    {
                        objMSync.dtNodeSelectedProduct.AcceptChanges();
                    }
                    dsSpecificProd.Dispose();
                }
            }
            else
            {
                // Empty tables rather than null, because GetPendingDataDictionary reads Rows.Count
                // on both without a null check; zero rows means neither S nor C enters its app
                // condition code.
                objMSync.dtSalesUser = new DataTable();
                objMSync.dtConsumarAppUser = new DataTable();
            }
        }

        #endregion

        #region ************ Public Property ************

        /// <summary>
        /// The finalizer releases the wait handle. The two workers and the database connection are
        /// not touched here.
        /// </summary>
        ~UploadManager()
        {
            thReset.Dispose();
        }

        /// <summary>
        /// Last Synchronization Time.
        /// </summary>
        public DateTime? LastSync
        {
            get { return lastSync; }
            set { lastSync = value; }
        }

        /// <summary>
        /// Upload is running or not.
        /// </summary>
        public Boolean IsRunning
        {
            // Reflects only the main worker. It is false before the first run starts, and also
            // while the check worker is still validating.
            get
            {
                if (bw != null)
                {
                    return bw.IsBusy;
                }
                else
                {
                    return false;
                }
            }
        }
        #endregion

        #region ************ Start / BackgroundWorker Related Event & Funcation ************
        /// <summary>
        /// Start Upload BackgroundWorker.
        /// </summary>
        public void Start()
        {
            // Clears any earlier signal so a wait that follows is not cut short by a stale Set.
            thReset.Reset();
            // On the first call, managers and workers are built and only the check worker starts.
            // The main worker starts later from the check worker's completion handler, and only if
            // checkCondition returned true.
            if (bw == null)
            {
                dm = new DownloadManager(sConfig, objMSync);
                im = new ImportManager(sConfig, objMSync);

                bw_Nd = new System.ComponentModel.BackgroundWorker();
                bw_Nd.DoWork += new System.ComponentModel.DoWorkEventHandler(bw_Nd_DoWork);
                bw_Nd.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(bw_Nd_RunWorkerCompleted);
                bw_Nd.WorkerSupportsCancellation = true;
                // Runs checkCondition on a pool thread. The main worker below is created but
                // deliberately not started here.
                bw_Nd.RunWorkerAsync();

                bw = new System.ComponentModel.BackgroundWorker();
                bw.DoWork += new System.ComponentModel.DoWorkEventHandler(bw_DoWork);
                bw.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);
                bw.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(bw_ProgressChanged);
                bw.WorkerSupportsCancellation = true;
                bw.WorkerReportsProgress = true;
            }
            else
            {
                // On later calls the checks are not repeated. The main worker is restarted if
                // idle, and it relies on the flags left on the shared object by the first check.
                if (bw.IsBusy == false)
                {
                    bw.RunWorkerAsync();
                }
            }
        }

        private void bw_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            // Only the percentage is copied to the shared object. The user state string passed
            // with each report is ignored.
            objMSync.ProgressPersentage = e.ProgressPercentage;
        }

        private void bw_Nd_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // The boolean result is read back in bw_Nd_RunWorkerCompleted to decide whether
            // uploading starts.
            e.Result = checkCondition();
        }

        /// <summary>
        /// Runs four gates in order (sync address, subscription, sync ID, active node), showing a
        /// balloon tip and writing a log entry for each failure. A false from the address check
        /// stops the later gates. The other gates only act through the shared flags, and these are
        /// combined at the end.
        /// </summary>
        private bool checkCondition()
        {
            bool isValid = true;

            // All three flags start false, so any gate that does not set its flag leaves the final
            // result false.
            objMSync.IsSubscriptionOK = false;
            objMSync.IsSyncIDVerify = false;
            objMSync.IsActiveNodeExist = false;

            string resultMsg = "";
            // Fills resultMsg with the reason when the address is not usable. That text is shown
            // and logged unchanged.
            isValid = GlobalClass.CheckSyncURI(ref resultMsg);// AMC_API
            if (!isValid)
            {
                objMSync.UpdateTrayIconText("Miracle", sConfig.SWeb, sConfig.SWifi);
                objMSync.ShowBallonTip(30000, "Miracle Sync. Error!", resultMsg, ToolTipIcon.Warning);
                GlobalClass.WriteLog("Sync not started. " + resultMsg, LogType.Error, sConfig.CompanyPath);
            }
            if (isValid)
            {
                // A failed subscription check does not change isValid here. The sync ID check
                // still runs, and the failure only takes effect through IsSubscriptionOK in the
                // final block.
                if (!objMSync.CheckSubscription(sConfig.CustomerID, ref resultMsg))
                {
                    objMSync.UpdateTrayIconText("Miracle", sConfig.SWeb, sConfig.SWifi);
                    objMSync.ShowBallonTip(30000, "Miracle Sync. Error!", resultMsg, ToolTipIcon.Warning);
                    GlobalClass.WriteLog("AMC Error : cust_" + sConfig.CustomerID + " " + resultMsg, LogType.Error, sConfig.CompanyPath);
                }
            }
            if (isValid)
            {
                VerifyCompany obj = new VerifyCompany();
                obj.NodeId = sConfig.NodeID;
                obj.SyncId = sConfig.SyncID;
                // Sets IsSyncIDVerify on the shared object. The active-node check only runs when
                // that flag came back true.
                objMSync.VerifySyncID(obj, sConfig.CompanyPath);
                if (objMSync.IsSyncIDVerify)
                {
                    objMSync.CheckActiveNodeExists(obj, sConfig.CompanyPath);
                    if (!objMSync.IsActiveNodeExist)
                    {
                        objMSync.UpdateTrayIconText("Miracle", sConfig.SWeb, sConfig.SWifi);
                        objMSync.ShowBallonTip(30000, "Miracle Sync. Error!", "Mobile Sync User Not Exists Or Not Active.", ToolTipIcon.Warning);
                        GlobalClass.WriteLog("Sync not started. Mobile Sync User Not Exists Or Not Active!", LogType.Error, sConfig.CompanyPath);
                    }
                }
                else
                {
                    objMSync.UpdateTrayIconText("Miracle", sConfig.SWeb, sConfig.SWifi);
                    objMSync.ShowBallonTip(30000, "Miracle Sync. Error!", "SyncID verification failed!", ToolTipIcon.Warning);
                    GlobalClass.WriteLog("Sync not started. SyncID Verification failed!", LogType.Error, sConfig.CompanyPath);
                }
            }
            if (isValid)
            {
                // For example, if the address check passed and subscription and sync ID were
                // verified but no active node was found, the result is false, so uploading never
                // starts.
                if (objMSync.IsSubscriptionOK && objMSync.IsSyncIDVerify && objMSync.IsActiveNodeExist)
                {
                    isValid = true;
                }
                else
                {
                    isValid = false;
                }
            }

            return isValid;
        }

        /// <summary>
        /// Decides, on the completion of the check worker, whether to start uploading. On failure
        /// it records the inactive-node case and stops the web component; on success it starts the
        /// main worker.
        /// </summary>
        private void bw_Nd_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            try
            {
                // The message reads "Is Not Null" when shWeb exists and "Is  Null" when it is
                // null.
                GlobalClass.WriteLog("Websync Is " + (objMSync.shWeb == null ? "" : "Not") + " Null", LogType.Debug, sConfig.CompanyPath);
                // If checkCondition threw, reading e.Result rethrows that error, and the catch
                // below logs it instead of starting anything.
                if (!(bool)e.Result)
                {
                    // Only the case where the sync ID was valid but no active node exists is
                    // recorded in the table: every P row is passed to UpdateAndr02 with status S
                    // and an explanatory note.
                    if (objMSync.IsSyncIDVerify && !objMSync.IsActiveNodeExist)
                    {
                        if (dbh == null)
                        {
                            // Opened here because the main worker may not have run yet. It is
                            // released later in bw_RunWorkerCompleted.
                            dbh = new DbHandler(sConfig.CompanyPath);
                        }
                        dbh.conManager.UpdateAndr02(sConfig.CurrentYear, "S", "Not Active USER Found", "R02F08 = 'P'");
                    }
                    if (objMSync.shWeb != null)
                    {
                        objMSync.shWeb.StopWeb();
                    }
                }
                else
                {
                    // All gates passed, so the main worker is started through the same path a
                    // manual request uses.
                    ForceUpload();
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, LogType.Error, sConfig.CompanyPath);
            }
        }

        /// <summary>
        /// Starts the main worker when it exists and is idle. Otherwise it signals thReset, which,
        /// when the worker is waiting between passes, ends that wait so a new pass begins at once.
        /// </summary>
        public void ForceUpload()
        {
            if (bw != null && bw.IsBusy == false)
            {
                bw.RunWorkerAsync();
            }
            else
            {
                // Because the event is manual-reset, a Set that arrives while a pass is running
                // stays signalled. The wait at the end of that pass then returns immediately, and
                // one more pass follows.
                thReset.Set();
            }
        }

        /// <summary>
        /// BackgroundWorker DoWork.
        /// </summary>
        private void bw_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {

            // Reused if the check worker's completion handler already created it. It is disposed
            // in bw_RunWorkerCompleted, so each run of the worker starts from null.
            if (dbh == null)
            {
                dbh = new DbHandler(sConfig.CompanyPath);
            }
            // Without a connection the whole run is skipped and only a log entry is written. The
            // worker then completes and releases the handler.
            if (dbh.isConnected)
            {
                // User tables are reloaded once per worker run, not once per pass, so user changes
                // made while the loop is waiting take effect on the next Start or ForceUpload that
                // restarts the worker.
                FillUserDetail();
                // Report-app rights are granted exactly when the owner user table has at least one
                // row.
                if (objMSync.dtOwnerUse != null && objMSync.dtOwnerUse.Rows.Count > 0)
                {
                    sConfig.IsReporAppRights = true;
                }
                else
                {
                    sConfig.IsReporAppRights = false;
                }

                // The global LoggedIn flag makes the login call happen at most once per process.
                // The flag is set to true after the call whatever the call achieved.
                if(!GlobalClass.LoggedIn) {
                    LoginModel loginParameters = new LoginModel();
                    loginParameters.SyncId = sConfig.SyncID;
                    loginParameters.NodeId = sConfig.NodeID;
                    loginParameters.YearNo = sConfig.CurrentYear;
                    LoginHandler handler = new LoginHandler();
                    handler.Login(loginParameters);
                    GlobalClass.LoggedIn = true;
                }
                


                // Removes every request row whose status is neither P nor E, then PACKs the table
                // so deleted records are physically dropped and recno() values are renumbered
                // before they are used as Srno.
                dbh.conManager.ExecuteNonQuery(CommandType.Text, string.Format("Delete FROM yr{0}/rkandr02 WHERE r02f08 NOT IN ('P','E')", sConfig.CurrentYear));
                dbh.conManager.ExecuteNonQuery(CommandType.Text, string.Format("PACK yr{0}/rkandr02", sConfig.CurrentYear));

                // Must follow the RKANDR02 cleanup: RKANDR04 rows are kept only when their R04F01
                // still matches an R02F11 that survives in RKANDR02.
                dbh.conManager.ExecuteNonQuery(CommandType.Text, string.Format("DELETE FROM yr{0}/rkandr04 WHERE r04f01 not in (Select DISTINCT R02F11 From yr{0}/rkandr02)", sConfig.CurrentYear));
                dbh.conManager.ExecuteNonQuery(CommandType.Text, string.Format("PACK yr{0}/rkandr04", sConfig.CurrentYear));

                // Same cleanup for RKANP01, where field03 holds the P or E status that is kept.
                dbh.conManager.ExecuteNonQuery(CommandType.Text, string.Format("Delete FROM yr{0}/rkanp01 WHERE field03 NOT IN ('P','E')", sConfig.CurrentYear));
                dbh.conManager.ExecuteNonQuery(CommandType.Text, string.Format("PACK yr{0}/rkanp01", sConfig.CurrentYear));


                // The same mode string is passed to every export call in this run.
                string syncMode = "WEB";

                // Holds the trimmed R02F02+R02F03+R02F04+R02F11+R02F05 text of each packet
                // processed in the current pass, so a second packet with the same key is not
                // generated again.
                List<string> CheckDuplicateRequest = new List<string>();
                // Each iteration is one sync pass. The loop ends on cancellation, when
                // SyncInterval is 0 after one pass, or when Stop cancels and wakes the wait.
                while (bw.CancellationPending != true)
                {
                    try
                    {
                        // Pass-level state is reset so a Stop from the previous pass does not stop
                        // this one and an earlier signal does not shorten this pass's wait.
                        CheckDuplicateRequest.Clear();
                        thReset.Reset();
                        objMSync.IsStopSync = false;
                        string resultMsg = "";
                        // The subscription and sync ID flags come from the first checkCondition
                        // and are not re-evaluated here; only the sync address is tested again on
                        // every pass.
                        if (objMSync.IsSubscriptionOK && objMSync.IsSyncIDVerify && GlobalClass.CheckSyncURI(ref resultMsg)) // AMC_API
                        {
                            if (objMSync.IsActiveNodeExist)
                            {

                                // Incoming data is downloaded and imported before pending requests
                                // are read, so requests the import creates can be part of this
                                // pass.
                                dm.DownloadFile();
                                im.ImportPendingData();

                                // Cleared before the packets are built. If it is still false after
                                // the pass, CanReadANDR02 is cleared too.
                                objMSync.AgainReadANDR02 = false;

                                // Returns the filtered pending rows grouped into packets, with
                                // skips and status updates already written to the table. On an
                                // internal error it returns whatever groups were built before that
                                // error.
                                Dictionary<string, PendingPacket> DictPd = GetPendingDataDictionary();
                                // Cleared so the handler of the previous pass is not reused.
                                eh = null;
                                JalneLia.Model.PROP_Uploading su = null;
                                string _resultMsg = "";
                                foreach (string key in DictPd.Keys)
                                {
                                    IsProcessRunning = true;
                                    // Stop sets this flag, so the remaining packets of the pass
                                    // are left in status P for a later run.
                                    if (objMSync.IsStopSync)
                                    {
                                        break;
                                    }
                                    bw.ReportProgress(1, "initial");
                                    try
                                    {
                                        _resultMsg = "";
                                        PendingPacket pp = DictPd[key];
                                        // The first row of the group drives the packet type, the
                                        // force flag, the duplicate key and the status update.
                                        // Other rows of the group are only used by the Multi path.
                                        System.Data.DataRow dr = pp._dtPackets.Rows[0];

                                        // A new handler is created for each packet, starting with
                                        // full-request and common-SQLite flags both off. The
                                        // switch below may turn the common-SQLite flag on for its
                                        // packet type.
                                        eh = new ExportHandler(sConfig, dbh, objMSync, pp._IsGenerateAppFolder);
                                        eh.IsFullRequest = false;
                                        eh.IsCommonSQLitePacket = false;
                                        IsCommonSQLitePackets = false;

                                        // Compared after trimming and upper-casing, so " force "
                                        // also counts as a forced request.
                                        IsForceRequest = (dr["R02F04"].ToString().Trim().ToUpper() == "FORCE");

                                        su = new JalneLia.Model.PROP_Uploading();

                                        // For example, R02F02 RKACCM01, R02F03 E, R02F04 A001,
                                        // empty R02F11 and R02F05 ACCT give the key
                                        // RKACCM01EA001ACCT. A later packet with the same key in
                                        // this pass is given status S with note Packet_D and not
                                        // generated.
                                        if (CheckDuplicateRequest.Contains(System.Convert.ToString(dr["R02F02"]).Trim() + System.Convert.ToString(dr["R02F03"]).Trim() + System.Convert.ToString(dr["R02F04"]).Trim() + System.Convert.ToString(dr["R02F11"]).Trim() + System.Convert.ToString(dr["R02F05"]).Trim()))
                                        {
                                            dbh.conManager.UpdateAndr02(sConfig.CurrentYear, "S", "Packet_D", "R02F08 = 'P' AND recno()=" + System.Convert.ToString(dr["Srno"]));
                                            // In C# this continue skips to the next packet. The
                                            // key is not added again, and no upload is made.
                                            continue;
                                        }
                                        else
                                        {
                                            SQLiteHandler.Flag_01 = false;

                                            // The packet type was assigned during grouping in
                                            // GetPendingDataDictionary. Each case sets the type
                                            // reported to the upload, rewrites R02F02 to the name
                                            // UploadFile sends as TBL, and calls the matching
                                            // export method.
                                            switch (pp._PacketType)
                                            {
                                                case "F":
                                                {
                                                    JalneLia.APIHandler.UploadHandler MS91UHandler1 = null;

                                                    // With SQLite enabled and no FORCE, the server is
                                                    // first asked whether a full packet for app O
                                                    // already exists. The probe is sent with a dummy
                                                    // request description, and a positive answer makes
                                                    // the request row status S with note Pkt Found
                                                    // instead of a new export.
                                                    if (sConfig._mSetup.SQLite && !IsForceRequest)
                                                    {
                                                        //Check SQLite
                                                        MS91UHandler1 = new JalneLia.APIHandler.UploadHandler();
                                                        PROP_Uploading PROP_Uploading1 = new PROP_Uploading();
                                                        PROP_Uploading1.SyncID = sConfig.SyncID;
                                                        PROP_Uploading1.NodeID = sConfig.NodeID;
                                                        PROP_Uploading1.Device = sConfig.CustomerID;
                                                        PROP_Uploading1.VoucherType = "FakeRequest";
                                                        PROP_Uploading1.TBL = "FULL";
                                                        PROP_Uploading1.PacketType = "FULL";
                                                        PROP_Uploading1.Action = 'E';
                                                        PROP_Uploading1.AppName = "O";
                                                        PROP_Uploading1.CompanyGuid = sConfig.CompanyGuid;
                                                        PROP_Uploading1.FileName = "";
                                                        PROP_Uploading1.NoOfRecords = 0;
                                                        // The hash field is filled with FR followed by the
                                                        // current time down to milliseconds, so the probe
                                                        // carries a distinct marker instead of a real file
                                                        // hash.
                                                        PROP_Uploading1.SHA1 = "FR" + DateTime.Now.ToString("yyyyMMddTHHmmssfff"); // Sending as Fake Request
                                                        PROP_Uploading1.Tnode = dr["r02f11"].ToString();

                                                        eh.Full_O_Uploaded = MS91UHandler1.CheckSQLitePacket(sConfig.SyncDisplayID, sConfig.CurrentYear, "O", true, PROP_Uploading1);
                                                        MS91UHandler1 = null;
                                                        // Any continue inside this switch applies to the
                                                        // enclosing foreach. The row is not added to the
                                                        // duplicate list, and nothing is zipped or uploaded.
                                                        if (eh.Full_O_Uploaded)
                                                        {
                                                            dbh.conManager.UpdateAndr02(sConfig.CurrentYear, "S", "Pkt Found", "R02F08 = 'P' AND recno()=" + System.Convert.ToString(dr["Srno"]));
                                                            continue;
                                                        }
                                                    }

                                                    objMSync.ShowBallonTip(30000, "Miracle Synchronization", "Synchronization Started.", ToolTipIcon.Info);
                                                    su.PacketType = "FULL";
                                                    // Changing R02F02 in the row only affects this
                                                    // in-memory copy. UploadFile later sends it as the
                                                    // table name FULL.
                                                    dr["R02F02"] = "FULL";
                                                    objMSync.ProgressPacket = "Full";
                                                    // Builds the owner full packet into the handler's
                                                    // UploadFolder. The returned message is checked
                                                    // below, and an empty message leads to the
                                                    // NoDataFound status.
                                                    eh.FullPacketRequest(ref _resultMsg, "O", syncMode, true, true, syncMode);
                                                    objMSync.ProgressPacket = "Full";
                                                    }
                                                    break;

                                                // Consumer full packet. The probe asks about apps O
                                                // and S without a request description, but only the
                                                // consumer answer decides whether the request is
                                                // skipped.
                                                case "FC":
                                                    {
                                                    if (sConfig._mSetup.SQLite && !IsForceRequest)
                                                    {
                                                            //Check SQLite
                                                            JalneLia.APIHandler.UploadHandler MS91UHandler2 = new JalneLia.APIHandler.UploadHandler();
                                                        PROP_Uploading PROP_Uploading2 = new PROP_Uploading();
                                                        PROP_Uploading2.SyncID = sConfig.SyncID;
                                                        PROP_Uploading2.NodeID = sConfig.NodeID;
                                                        PROP_Uploading2.Device = sConfig.CustomerID;
                                                        PROP_Uploading2.VoucherType = "FakeRequest";
                                                        PROP_Uploading2.TBL = "FULL";
                                                        PROP_Uploading2.PacketType = "FULL";
                                                        PROP_Uploading2.Action = 'E';
                                                        PROP_Uploading2.AppName = "C";
                                                        PROP_Uploading2.CompanyGuid = sConfig.CompanyGuid;
                                                        PROP_Uploading2.FileName = "";
                                                        PROP_Uploading2.NoOfRecords = 0;
                                                        PROP_Uploading2.SHA1 = "FR" + DateTime.Now.ToString("yyyyMMddTHHmmssfff"); // Sending as Fake Request
                                                        PROP_Uploading2.Tnode = dr["r02f11"].ToString();

                                                        // The O and S answers are stored on the handler even
                                                        // though only Full_C_Uploaded is tested below.
                                                        eh.Full_O_Uploaded = MS91UHandler2.CheckSQLitePacket(sConfig.SyncDisplayID, sConfig.CurrentYear, "O", false, null);
                                                        eh.Full_C_Uploaded = MS91UHandler2.CheckSQLitePacket(sConfig.SyncDisplayID, sConfig.CurrentYear, "C", true, PROP_Uploading2);
                                                        eh.Full_S_Uploaded = MS91UHandler2.CheckSQLitePacket(sConfig.SyncDisplayID, sConfig.CurrentYear, "S", false, null);
                                                        MS91UHandler2 = null;
                                                        if (eh.Full_C_Uploaded)
                                                        {
                                                            dbh.conManager.UpdateAndr02(sConfig.CurrentYear, "S", "Pkt Found", "R02F08 = 'P' AND recno()=" + System.Convert.ToString(dr["Srno"]));
                                                            continue;
                                                        }
                                                        }

                                                        objMSync.ShowBallonTip(30000, "Miracle Synchronization", "Synchronization Started.", ToolTipIcon.Info);
                                                        su.PacketType = "FULL";
                                                        dr["R02F02"] = "FULL";
                                                        objMSync.ProgressPacket = "Consumer Full (C)";
                                                        eh.FullPacketRequest(ref _resultMsg, "C", syncMode, true, true, syncMode);
                                                        objMSync.ProgressPacket = "Consumer Full (C)";
                                                    }
                                                    break;

                                                // Salesman full packet, with the same probe layout
                                                // as the consumer case. Here the S answer decides
                                                // the skip.
                                                case "FS":
                                                    {
                                                    if (sConfig._mSetup.SQLite && !IsForceRequest)
                                                    {
                                                        //Check SQLite
                                                            JalneLia.APIHandler.UploadHandler MS91UHandler3 = new JalneLia.APIHandler.UploadHandler();
                                                        PROP_Uploading PROP_Uploading3 = new PROP_Uploading();
                                                        PROP_Uploading3.SyncID = sConfig.SyncID;
                                                        PROP_Uploading3.NodeID = sConfig.NodeID;
                                                        PROP_Uploading3.Device = sConfig.CustomerID;
                                                        PROP_Uploading3.VoucherType = "FakeRequest";
                                                        PROP_Uploading3.TBL = "FULL";
                                                        PROP_Uploading3.PacketType = "FULL";
                                                        PROP_Uploading3.Action = 'E';
                                                        PROP_Uploading3.AppName = "S";
                                                        PROP_Uploading3.CompanyGuid = sConfig.CompanyGuid;
                                                        PROP_Uploading3.FileName = "";
                                                        PROP_Uploading3.NoOfRecords = 0;
                                                        PROP_Uploading3.SHA1 = "FR" + DateTime.Now.ToString("yyyyMMddTHHmmssfff"); // Sending as Fake Request
                                                        PROP_Uploading3.Tnode = dr["r02f11"].ToString();

                                                        eh.Full_O_Uploaded = MS91UHandler3.CheckSQLitePacket(sConfig.SyncDisplayID, sConfig.CurrentYear, "O", false, null);
                                                        eh.Full_C_Uploaded = MS91UHandler3.CheckSQLitePacket(sConfig.SyncDisplayID, sConfig.CurrentYear, "C", false, null);
                                                        eh.Full_S_Uploaded = MS91UHandler3.CheckSQLitePacket(sConfig.SyncDisplayID, sConfig.CurrentYear, "S", true, PROP_Uploading3);
                                                        MS91UHandler3 = null;
                                                        if (eh.Full_S_Uploaded)
                                                        {
                                                            dbh.conManager.UpdateAndr02(sConfig.CurrentYear, "S", "Pkt Found", "R02F08 = 'P' AND recno()=" + System.Convert.ToString(dr["Srno"]));
                                                            continue;
                                                        }
                                                        }

                                                        objMSync.ShowBallonTip(30000, "Miracle Synchronization", "Synchronization Started.", ToolTipIcon.Info);
                                                        su.PacketType = "FULL";
                                                        dr["R02F02"] = "FULL";
                                                        objMSync.ProgressPacket = "Salesman Full (S)";
                                                        eh.FullPacketRequest(ref _resultMsg, "S", syncMode, true, true, syncMode);
                                                        objMSync.ProgressPacket = "Salesman Full (S)";
                                                    }
                                                    break;

                                                // Transaction packet. It is produced from the whole
                                                // group by GenerateALLTranPacket, and no row data is
                                                // passed in.
                                                case "D":
                                                    su.PacketType = "TRA";
                                                    dr["R02F02"] = "TRA";
                                                    objMSync.ProgressPacket = "Transaction";
                                                    eh.GenerateALLTranPacket(ref _resultMsg, syncMode);
                                                    objMSync.ProgressPacket = "Transaction";
                                                break;

                                                // Version, setup and data-freeze packets set
                                                // IsCommonSQLitePackets. With SQLite enabled,
                                                // UploadFile then sends them with voucher type
                                                // SEMISQL.
                                                case "V":
                                                    eh.IsCommonSQLitePacket = IsCommonSQLitePackets = true;
                                                    su.PacketType = "VER";
                                                    dr["R02F02"] = "VER";
                                                    objMSync.ProgressPacket = "Version";
                                                    eh.GenerateVersionPacket(ref _resultMsg, syncMode);
                                                    break;

                                                case "C":
                                                    eh.IsCommonSQLitePacket = IsCommonSQLitePackets = true;
                                                    su.PacketType = "C01";
                                                    dr["R02F02"] = "C01";
                                                    objMSync.ProgressPacket = "Setup";
                                                    eh.GenerateSemiPacket(dr, ref _resultMsg, syncMode);
                                                    break;

                                                // Only produced by the grouping when SQLite is on,
                                                // for DTFR rows with no node. UploadFile maps its
                                                // DTFR name to RKYRMM.
                                                case "YRMM":
                                                    eh.IsCommonSQLitePacket = IsCommonSQLitePackets = true;
                                                    su.PacketType = "DTFR";
                                                    dr["R02F02"] = "DTFR";
                                                    objMSync.ProgressPacket = "Data Freeze";
                                                    eh.GenerateSemiPacket(dr, ref _resultMsg, syncMode);
                                                    break;

                                                // Multi packets export every row of the group at
                                                // once. R02F02 is rewritten after the export,
                                                // because the export is given the whole table rather
                                                // than this row.
                                                case "M":
                                                    su.PacketType = "Multi";
                                                    objMSync.ProgressPacket = "Semi Packets(S)";
                                                    eh.GenerateMultiPacket(pp._dtPackets, ref _resultMsg, syncMode);
                                                    dr["R02F02"] = "Multi";
                                                    break;

                                                // Single semi packets. RKACCT41 and AUDT rows are
                                                // exported only when R02F05 contains RPT, or when
                                                // they carry a node and a voucher whose first two
                                                // characters appear in the list below.
                                                default:
                                                {
                                                    su.PacketType = "SEMI";

                                                    objMSync.ProgressPacket = "Semi Packets.";
                                                    if (Convert.ToString(dr["R02F02"]).Trim() == "RKACCT41" || Convert.ToString(dr["R02F02"]).Trim() == "AUDT")
                                                    {
                                                        string _audtVoucher = "HS,OS,BP,BR,CP,CR,BC";

                                                        // For example, R02F04 BR0012 with a non-empty R02F11
                                                        // matches BR and is exported. OS0001 with an empty
                                                        // R02F11 fails unless R02F05 contains RPT.
                                                        if (dr["r02f05"].ToString().Trim().Contains("RPT") || (!string.IsNullOrEmpty(Convert.ToString(dr["R02F04"])) && _audtVoucher.Contains(Convert.ToString(dr["R02F04"]).Substring(0, 2)) && !string.IsNullOrEmpty(Convert.ToString(dr["R02F11"]).Trim())))
                                                        {
                                                            eh.GenerateSemiPacket(dr, ref _resultMsg, syncMode);
                                                        }
                                                        else
                                                        {
                                                            // Rows that fail the test are given status S with
                                                            // note Not Required! and skipped, without being
                                                            // added to the duplicate list.
                                                            dbh.conManager.UpdateAndr02(sConfig.CurrentYear, "S", "Not Required!", "recno()=" + System.Convert.ToString(dr["Srno"]));
                                                            continue;
                                                        }
                                                    }
                                                    else if (!string.IsNullOrEmpty(Convert.ToString(dr["R02F11"]).Trim()))
                                                    {
                                                        // Any other table is exported only for a specific
                                                        // node. With an empty R02F11 nothing is generated,
                                                        // _resultMsg stays empty, and the row later gets
                                                        // status E with NoDataFound.
                                                        eh.GenerateSemiPacket(dr, ref _resultMsg, syncMode);
                                                    }
                                                    break;
                                                }
                                            }


                                        }
                                        // Recorded after the switch, so the key uses R02F02 as
                                        // rewritten by the switch, for example FULL or TRA, rather
                                        // than the value read from the table.
                                        CheckDuplicateRequest.Add(System.Convert.ToString(dr["R02F02"]).Trim() + System.Convert.ToString(dr["R02F03"]).Trim() + System.Convert.ToString(dr["R02F04"]).Trim() + System.Convert.ToString(dr["R02F11"]).Trim() + System.Convert.ToString(dr["R02F05"]).Trim());
                                        // Picked up from the handler before uploading, because
                                        // UploadFile reads it when a consumer row has no node.
                                        Upload_To_Consumer_Nodes = eh.Upload_To_Consumer_Nodes;
                                        bool uStatus = false;
                                        // If Stop was called during the export, nothing is
                                        // uploaded and the row keeps its current status.
                                        if (objMSync.IsStopSync == false)
                                        {
                                            // The address is checked again right before uploading.
                                            // If it fails, only a balloon tip is shown and the row
                                            // is left as it is.
                                            if (GlobalClass.CheckSyncURI(ref resultMsg)) // AMC_API
                                            {
                                                // An empty export result is taken to mean no file
                                                // was produced.
                                                if (GlobalClass.IsBlankEmptyNull(_resultMsg) == false)
                                                {
                                                    bw.ReportProgress(80, "Uploading");
                                                    objMSync.ProgressActivity = "Uploading";

                                                    string _msg = "";
                                                    string fileName = "";
                                                    // The handler's upload folder is either split into
                                                    // subfolders, one per app code or node, or holds the
                                                    // packet files directly.
                                                    DirectoryInfo di = new DirectoryInfo(eh.UploadFolder);
                                                    string TNode = "";

                                                    // With subfolders, each non-empty one is zipped and
                                                    // uploaded separately. Files lying directly in the
                                                    // root are sent afterwards as one more archive.
                                                    if (di.GetDirectories().Length > 0)
                                                    {
                                                        bool allFoldersUploaded = true;
                                                        foreach (DirectoryInfo dir in di.GetDirectories())
                                                        {
                                                            if (dir.GetFiles().Length > 0)
                                                            {
                                                                // For example, packet type S, folder N01 and display
                                                                // ID D7 give S_N01_D7 followed by the timestamp and
                                                                // .zip. The archive is written inside the upload
                                                                // folder itself.
                                                                fileName = Path.Combine(eh.UploadFolder, pp._PacketType + "_" + dir.Name.ToString() + "_" + this.sConfig.SyncDisplayID + DateTime.Now.ToString("yyyyMMddHHmmssttt") + ".zip");

                                                                objZIP.ZipFile(Path.Combine(eh.UploadFolder, dir.Name.ToString()), fileName);

                                                                TNode = "";
                                                                // A folder named O, S or C is an app code and is
                                                                // written into R02F05. Any other name is sent as the
                                                                // target node, and R02F05 is left unchanged.
                                                                if (dir.Name != "O" && dir.Name != "S" && dir.Name != "C" && TNode.Trim().Length <= 0)
                                                                {
                                                                    TNode = dir.Name.ToString();
                                                                }
                                                                else
                                                                {
                                                                    dr["R02F05"] = dir.Name.ToString();
                                                                }

                                                                // The row is passed by reference, so the R02F05
                                                                // written above is what UploadFile reads as the app
                                                                // name for this archive.
                                                                uStatus = UploadFile(fileName, ref su, ref dr, ref _msg, TNode, eh.IsFullRequest);

                                                                if (uStatus)
                                                                {
                                                                    // Only uploaded archives are deleted. A failed
                                                                    // archive stays in the upload folder.
                                                                    System.IO.File.Delete(fileName);
                                                                }
                                                                // Any one failed subfolder makes the whole request
                                                                // fail, even when later subfolders succeed.
                                                                allFoldersUploaded = allFoldersUploaded && uStatus;
                                                                // The step is 15 divided, as an integer, by the
                                                                // subfolders still present. Each uploaded folder is
                                                                // deleted right after, so with three folders the
                                                                // steps are 5, 7 and 15.
                                                                bw.ReportProgress(objMSync.ProgressPersentage + (15 / di.GetDirectories().Length), "Uploading");
                                                                // The folder is removed whether its upload succeeded
                                                                // or not.
                                                                dir.Delete(true);
                                                            }
                                                        }
                                                        // Loose files in the root are zipped together. The
                                                        // root folder's own name is used as the node, or as
                                                        // the app code if it is O, S or C.
                                                        if (di.GetFiles().Length > 0)
                                                        {
                                                            fileName = Path.Combine(eh.UploadFolder, pp._PacketType + "_" + this.sConfig.SyncDisplayID + DateTime.Now.ToString("yyyyMMddHHmmssttt") + ".zip");
                                                            objZIP.ZipFile(eh.UploadFolder, fileName);

                                                            TNode = "";
                                                            if (di.Name != "O" && di.Name != "S" && di.Name != "C" && TNode.Trim().Length <= 0)
                                                            {
                                                                TNode = di.Name.ToString();
                                                            }
                                                            else
                                                            {
                                                                dr["R02F05"] = di.Name.ToString();
                                                            }

                                                            uStatus = UploadFile(fileName, ref su, ref dr, ref _msg, TNode, eh.IsFullRequest);

                                                            if (uStatus)
                                                            {
                                                                System.IO.File.Delete(fileName);
                                                            }
                                                        }
                                                        // The result of the root upload, or of the last
                                                        // subfolder if no root files existed, is combined
                                                        // with the per-folder results. If no folder had
                                                        // files and the root was empty, uStatus stays false.
                                                        uStatus = uStatus && allFoldersUploaded;
                                                    }
                                                    else
                                                    {
                                                        // For owner and salesman full packets without
                                                        // subfolders, JPG files in the folder are deleted
                                                        // before zipping, so they are not sent.
                                                        if (pp._PacketType == "F" || pp._PacketType == "FS")
                                                        {
                                                            DirectoryInfo dii = new DirectoryInfo(eh.UploadFolder);
                                                            foreach (FileInfo file in dii.GetFiles("*.jpg"))
                                                            {
                                                                file.Delete();
                                                            }
                                                        }
                                                        // Single-archive case: the whole folder becomes one
                                                        // archive named by packet type, display ID and
                                                        // timestamp, with an empty node.
                                                        fileName = Path.Combine(eh.UploadFolder, pp._PacketType + "_" + this.sConfig.SyncDisplayID + DateTime.Now.ToString("yyyyMMddHHmmssttt") + ".zip");

                                                        objZIP.ZipFile(eh.UploadFolder, fileName);
                                                        uStatus = UploadFile(fileName, ref su, ref dr, ref _msg, TNode, eh.IsFullRequest);
                                                        if (uStatus)
                                                        {
                                                            System.IO.File.Delete(fileName);
                                                        }
                                                    }
                                                    // uStatus is true only when every package uploaded,
                                                    // so any subfolder that failed marks the request
                                                    // as an error. For a Multi packet, every
                                                    // grouped row is marked done; otherwise only the
                                                    // first row is.
                                                    if (uStatus)
                                                    {
                                                        // Upload succeeded: rows are given status D with the
                                                        // server message after single quotes are stripped
                                                        // from it.
                                                        objMSync.ProgressActivity = "Uploading Status";

                                                        if (pp._PacketType == "M")
                                                        {
                                                            foreach (DataRow _drr in pp._dtPackets.Rows)
                                                            {
                                                                dbh.conManager.UpdateAndr02(sConfig.CurrentYear, "D", _msg.ToString().Replace("'", ""), "R02F08 = 'P' AND recno()=" + System.Convert.ToString(_drr["Srno"]));
                                                            }
                                                        }
                                                        else
                                                        {
                                                            dbh.conManager.UpdateAndr02(sConfig.CurrentYear, "D", _msg.ToString().Replace("'", ""), "recno()=" + System.Convert.ToString(dr["Srno"]));
                                                        }

                                                        // A completion tip is shown only for rows whose
                                                        // R02F12 is F, the flag the grouping uses to mark
                                                        // full requests.
                                                        if (dr["R02F12"].ToString() == "F")
                                                        {
                                                            objMSync.ShowBallonTip(30000, "Miracle Synchronization", "Synchronization Completed.", ToolTipIcon.Info);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // On failure only the driving row gets status E with
                                                        // the message, even for a Multi packet.
                                                        dbh.conManager.UpdateAndr02(sConfig.CurrentYear, "E", _msg.ToString().Replace("'", ""), "recno()=" + System.Convert.ToString(dr["Srno"]));
                                                        objMSync.ShowBallonTip(30000, "Miracle Sync. Error!", "Sync not Completed!", ToolTipIcon.Error);
                                                    }
                                                    bw.ReportProgress(95, "Uploading");
                                                }
                                                else
                                                {
                                                    // Reached when the export returned an empty result,
                                                    // for example a semi request with no target node.
                                                    dbh.conManager.UpdateAndr02(sConfig.CurrentYear, "E", "NoDataFound", "recno()=" + System.Convert.ToString(dr["Srno"]));
                                                    objMSync.ShowBallonTip(30000, "Miracle Sync. Error!", "File Not Found...!!! ", ToolTipIcon.Error);
                                                }
                                            }
                                            else
                                            {
                                                objMSync.ShowBallonTip(30000, "Miracle Sync. Error!", resultMsg, ToolTipIcon.Warning);
                                            }
                                            bw.ReportProgress(98, "Tmp Delete");
                                        }

                                        bw.ReportProgress(100, "Uploading");
                                        objMSync.ProgressActivity = "Done";
                                    }
                                    catch (Exception ex)
                                    {
                                        // The export result can be a file path. If the failure
                                        // happened after a file was produced, that file is
                                        // removed.
                                        if (System.IO.File.Exists(_resultMsg))
                                        {
                                            System.IO.File.Delete(_resultMsg);
                                        }

                                        // A message box is shown only when a GUI is present. The
                                        // error is always logged, and the loop moves on to the
                                        // next packet.
                                        if (objMSync.GUIRequired)
                                        {
                                            MessageBox.Show(ex.Message, "Miracle");
                                        }
                                        GlobalClass.WriteLog(ex, LogType.Error, sConfig.CompanyPath);
                                    }
                                }
                                // Progress fields are cleared once all packets of the pass are
                                // handled or Stop broke the loop.
                                IsProcessRunning = false;
                                objMSync.ProgressPersentage = 0;
                                objMSync.ProgressPacket = "";
                                objMSync.ProgressActivity = "";
                            }
                            else
                            {
                                // Without an active node nothing is processed. Every P row is
                                // given status S with an explanatory note.
                                dbh.conManager.UpdateAndr02(sConfig.CurrentYear, "S", "Not Active BG USERS", "R02F08 = 'P'");
                            }

                            // CanReadANDR02 is cleared only if nothing set AgainReadANDR02 back to
                            // true while this pass ran.
                            if (objMSync.AgainReadANDR02 == false)
                            {
                                objMSync.CanReadANDR02 = false;
                            }
                        }

                        objMSync.ProgressPersentage = 0;

                        // Recorded even when the gates failed and nothing was uploaded.
                        lastSync = System.DateTime.Now;

                        // An interval of 0 means one pass per run. The worker then completes and
                        // releases its connection.
                        if (sConfig.SyncInterval == 0)
                        {
                            break;
                        }
                        // Sleeps for the configured minutes unless ForceUpload or Stop signals
                        // first. For example, an interval of 5 waits up to five minutes, and a
                        // Stop returns at once and the loop exits on the cancellation check.
                        thReset.WaitOne(TimeSpan.FromMinutes(sConfig.SyncInterval));
                    }//Try
                    catch (Exception Ex)
                    {
                        // An error in a pass is logged, and the same single-pass or wait logic
                        // applies, so one failed pass does not end the loop.
                        GlobalClass.WriteLog(Ex, LogType.Error, sConfig.CompanyPath);
                        if (sConfig.SyncInterval == 0)
                        {
                            break;
                        }
                        thReset.WaitOne(TimeSpan.FromMinutes(sConfig.SyncInterval));
                    }
                }//While
            }//dbh.isConnected
            else
            {
                    GlobalClass.WriteLog("ImportManager : VFPOLEDB Connection Problem!", LogType.Error, sConfig.CompanyPath);
            }
        }

        /// <summary>
        /// Fills the shared upload description from configuration and the request row, then sends
        /// one archive through UploadHandler and returns its success flag. The server's message
        /// comes back in resultMsg, and the start and end are logged with the elapsed seconds.
        /// </summary>
        private bool UploadFile(string PktFileName, ref JalneLia.Model.PROP_Uploading su, ref DataRow dr, ref string resultMsg, string Tnode, bool isFullRequest = true)
        {
            DateTime tNow = System.DateTime.Now;
            GlobalClass.TMPDebugLOGWRITE("Upload Start Time : " + tNow.ToString() + " File Name: " + PktFileName + " Type: " + su.PacketType + " Voucher: " + su.VoucherType);
            JalneLia.APIHandler.UploadHandler MS91UHandler = new JalneLia.APIHandler.UploadHandler();
            MS91UHandler.CmpPath = sConfig.CompanyPath;
            su.FileName = Path.GetFileName(PktFileName);
            su.NodeID = sConfig.NodeID;
            su.SyncID = sConfig.SyncID;
            su.YearNo = sConfig.CurrentYear;
            su.Vinfo = "";
            // The table name comes from R02F02, which packet processing may have rewritten, for
            // example to FULL, TRA, VER or C01.
            su.TBL = dr["R02F02"].ToString().Trim();

            // With SQLite enabled, the data-freeze and version names are translated to the table
            // names RKYRMM and RKACCVER.
            if (sConfig._mSetup.SQLite)
            {
                if (su.TBL == "DTFR")
                {
                    su.TBL = "RKYRMM";
                }
                if (su.TBL == "VER")
                {
                    su.TBL = "RKACCVER";
                }
            }

            // A consumer row without its own node is sent to the consumer node list the export
            // produced, when that list is non-empty.
            if ((dr["R02F05"].ToString() == "C" && dr["R02F11"].ToString().Trim().Length == 0) && (Upload_To_Consumer_Nodes != null && Upload_To_Consumer_Nodes.Trim().Length > 0))
            {
                su.Tnode = Upload_To_Consumer_Nodes;
            }
            else
            {
                // Otherwise the row's node wins. Only a blank R02F11 falls back to the node
                // derived from the folder name, which may itself be empty.
                su.Tnode = GlobalClass.IsBlankEmptyNull(dr["R02F11"].ToString()) ? (Tnode == "" ? "" : Tnode) : dr["R02F11"].ToString();  
            }


            su.Device = "";
            // The hash is computed from the archive on disk, after zipping and before the upload.
            su.SHA1 = GlobalClass.GetHasValue(PktFileName);
            su.CompanyGuid = sConfig.CompanyGuid;
            su.Action = 'E';
            // Checked in order: common SQLite packets give SEMISQL, non-full SQLite requests give
            // JSON, remaining SQLite requests give SQLite, and without SQLite the type is General.
            if (IsCommonSQLitePackets && sConfig._mSetup.SQLite)
            {
                su.VoucherType = "SEMISQL";
            }
            else if (!isFullRequest && sConfig._mSetup.SQLite)
            {
                su.VoucherType = "JSON";
            }
            else if (sConfig._mSetup.SQLite)
            {
                su.VoucherType = "SQLite";
            }
            else
            {
                su.VoucherType = "General";
            }
            su.NoOfRecords = 0;
            // A blank R02F05 is sent as app R. Otherwise the trimmed app code or folder name is
            // sent.
            su.AppName = (GlobalClass.IsBlankEmptyNull(dr["R02F05"].ToString()) ? "R" : dr["R02F05"].ToString().Trim());

            bool uStatus = MS91UHandler.Uploading(su, PktFileName, ref resultMsg);
            DateTime tNow1 = System.DateTime.Now;
            GlobalClass.TMPDebugLOGWRITE("Upload End Time : " + tNow1.Subtract(tNow).TotalSeconds.ToString() + " Sec. File Name: " + PktFileName + " Type: " + su.PacketType +" Voucher: " + su.VoucherType);
            return uStatus;
        }
        /// <summary>
        /// Remove Duplicate Nodes
        /// </summary>
        /// <param name="ret"></param>
        /// <returns></returns>
        private string GetUniqueNodes(string ret)
        {
            // Splits a comma-separated node list, dropping one trailing comma, and rebuilds it,
            // leaving out a value when the text built so far already contains it. For example,
            // N1,N2,N1, becomes N1,N2.
            string[] arr = null;
            // Only one trailing comma is removed. The node lists built in GetPendingDataDictionary
            // always end with one.
            if (ret.EndsWith(","))
            {
                arr = ret.Substring(0, ret.Length - 1).Split(',');
            }
            else
            {
                arr = ret.Split(',');
            }
            ret = "";
            foreach (string str in arr)
            {
                // The test is a text containment check on the joined string, not a comparison of
                // whole items.
                if (!ret.Contains(str))
                {
                    ret += (ret != "" ? "," : "") + str;
                }
            }
            return ret;
        }

        /// <summary>
        /// Turns the P rows of RKANDR02 into packet groups keyed by packet name. Along the way it
        /// writes skip statuses, inserts derived requests and resolves node values. Order matters:
        /// node resolution happens before deduplication, deduplication before the app filters, and
        /// filtering before grouping. Skip statuses are collected by reason and written in bulk at
        /// the end. Any error is logged, and the groups built so far are returned.
        /// </summary>
        private Dictionary<string, PendingPacket> GetPendingDataDictionary()
        {
            DataTable dtPending = null;
            DataTable dtFinal = null;

            Dictionary<string, PendingPacket> FinalPacket = new Dictionary<string, PendingPacket>();
            Dictionary<string, string> DSkip = new Dictionary<string, string>();
            string sqlString = "";

            string _appConditionCode = "";
            // The app condition code lists, in the order O, S, C, which user tables have rows. For
            // example, owner and consumer users give OC, and only the exact codes SC, S, C and O
            // trigger the app filters further down.
            _appConditionCode += (objMSync.dtOwnerUse.Rows.Count > 0 ? "O" : "");
            _appConditionCode += (objMSync.dtSalesUser.Rows.Count > 0 ? "S" : "");
            _appConditionCode += (objMSync.dtConsumarAppUser.Rows.Count > 0 ? "C" : "");

            try
            {
                // RKACCT41 rows with no node are given status S with note T41-f11 Blank unless
                // their voucher prefix is in the list. When owner users exist, the list is longer,
                // so more of these rows stay pending.
                sqlString = string.Format(" R02F08 = 'P' AND r02f02='RKACCT41' AND r02f11 = '' {0}", (_appConditionCode.Contains("O") ? " AND (NOT SUBSTR(R02F04,1,2) $ 'SS,SR,PP,PR,HS,NC,CR,BR,JR,ND') " : " AND (NOT SUBSTR(R02F04,1,2) $ 'SS,HS')"));
                dbh.conManager.UpdateAndr02(sConfig.CurrentYear, "S", "T41-f11 Blank", sqlString);

                dtPending = new DataTable();
                // recno() is exposed as Srno and is the handle every later status update uses. The
                // earlier PACK keeps these numbers current.
                sqlString = string.Format("Select recno() AS Srno, * FROM YR{0}\\RKANDR02 WHERE R02F08 = 'P' ORDER BY Srno,r02f05, Srno ASC", sConfig.CurrentYear);
                dbh.conManager.GetData(sqlString, ref dtPending);

                try
                {
                    // Runs only with the SolnoRio setup, salesman users and at least one master
                    // node. Errors in this block are ignored so the rest of the grouping still
                    // runs.
                    if(sConfig._mSetup.SolnoRio && _appConditionCode.Contains("S") && objMSync.dtMasterUser.Rows.Count>0)
                    {
                        // For 'OS' RKACCT41 requests, the request is copied to every master node
                        // other than the target node, provided that target node is a salesman
                        // user. The copies are inserted into RKANDR02 and added to this batch,
                        // with new Srno values counting up from the current record count.
                        DataRow[] drnd = dtPending.Select("R02F02 = 'RKACCT41' AND (R02F04 Like 'OS%') And (len(trim(R02F11))>0)");
                        if (drnd.Length > 0)
                        {
                            // Any error here is swallowed by the catch block that follows, and
                            // the copies are left out.
                            DataTable dtCount = new DataTable();
                            dbh.conManager.GetData(string.Format("Select count(*) FROM YR{0}\\RKANDR02", sConfig.CurrentYear), ref dtCount);
                            int counter = Convert.ToInt32(dtCount.Rows[0][0]);
                            foreach (DataRow dr in drnd)
                            {
                                foreach (DataRow dm in objMSync.dtMasterUser.AsEnumerable())
                                {
                                    // The target node is resolved again for every master row. A
                                    // copy is made only when that node belongs to a salesman user
                                    // and differs from the master node's Field09.
                                    string TnodeValue = dbh.conManager.FetchTnodeDetail(sConfig.CurrentYear, dr["R02F11"].ToString()).Trim();
                                    if (objMSync.dtSalesUser.Select("Trim(Field09) = '" + TnodeValue.Trim() + "'").Length > 0 && !TnodeValue.Equals(dm["Field09"].ToString().Trim()))
                                    {
                                        DataRow drAppend = dtPending.NewRow();
                                        foreach (DataColumn dc in dtPending.Columns)
                                        {
                                            drAppend[dc.ColumnName] = dr[dc.ColumnName];
                                        }
                                        drAppend["Srno"] = counter += 1;

                                        drAppend["R02F11"] = dm["Field09"].ToString();

                                        dbh.conManager.InsertANDR02Request(drAppend["R02F02"].ToString(), drAppend["R02F03"].ToString(), drAppend["R02F12"].ToString(), sConfig.CurrentYear, drAppend["R02F11"].ToString(), drAppend["R02F04"].ToString(), drAppend["R02F06"].ToString(), drAppend["R02F05"].ToString());

                                        dtPending.Rows.Add(drAppend);
                                    }
                                }
                            }
                        }
                    }
                }
                catch { }

                try
                {
                    // For the LIVESTK setup with consumer users: when an OS voucher targets a
                    // consumer node, product requests are inserted for every other consumer node.
                    // They go into the table only, not into this batch, so a later pass picks them
                    // up.
                    if(sConfig._mSetup.LIVESTK)
                    {
                        int TnodeCount = objMSync.dtConsumarAppUser.Rows.Count;
                        if (!TnodeCount.Equals(0) && _appConditionCode.Contains("C"))
                        {
                            string TnodeString = "";
                            foreach (DataRow _dr in objMSync.dtConsumarAppUser.AsEnumerable())
                                TnodeString += _dr["Field09"].ToString().Trim() + ",";
                            // Removes the trailing comma left by the loop. TnodeCount is non-zero
                            // here, so the string is never empty.
                            TnodeString = TnodeString.Substring(0, TnodeString.Length - 1);

                            DataRow[] drnd = dtPending.Select("R02F02 = 'RKACCT41' AND (R02F04 Like 'OS%') And (len(trim(R02F11))>0)");
                            string[] TnodeList = TnodeString.Split(',');

                            foreach (DataRow dr in drnd)
                            {
                                string ActualTnode = dr["R02F11"].ToString();
                                string voucherCode = dr["R02F04"].ToString().Trim();
                                
                                // The stored node value is resolved before comparing it with the
                                // consumer nodes' Field09 values.
                                string TestTnode = dbh.conManager.FetchTnodeDetail(sConfig.CurrentYear, ActualTnode);
                                DataTable dtVoucherItems = new DataTable();
                                // Product codes come from the voucher's RKACCT02 lines with a
                                // non-blank Field03, joined with commas.
                                dbh.conManager.GetData("Select * from YR" + sConfig.CurrentYear + "\\RKACCT02 Where Trim(Field01) = '" + voucherCode + "' AND LEN(TRIM(Field03))>0", ref dtVoucherItems);

                                string ProductValue = "";
                                foreach (DataRow _dr in dtVoucherItems.AsEnumerable())
                                    ProductValue += _dr["Field03"].ToString().Trim() + ",";
                                if (ProductValue.Length > 0)
                                    ProductValue = ProductValue.Substring(0, ProductValue.Length - 1);

                                bool flag = false;
                                foreach (string st in TnodeList)
                                {
                                    if (st.Trim().Equals(TestTnode.Trim()))
                                        flag = true;
                                }

                                // For example, with consumer nodes N1, N2 and N3 and a voucher for
                                // N1 holding products P1 and P2, this inserts RKACCM21 requests
                                // with action E for N2 and N3, four in all.
                                if (flag)
                                {
                                    foreach (string stnode in TnodeList)
                                    {
                                        if (!stnode.Trim().Equals(TestTnode.Trim()))
                                        {
                                            // With consumer product selection on, only products
                                            // selected for that node with app code C are
                                            // requested.
                                            if (objMSync.IsSpecificProductSelection_C)
                                            {
                                                DataRow[] drProducts = objMSync.dtNodeSelectedProduct.Select(" AppCode = 'C' And Trim(NodeID) = '" + stnode.Trim() + "' And ProductCode in ('" + ProductValue.Replace(",", "','") + "') AND LEN(TRIM(ProductCode))>0");
                                                if (!drProducts.Length.Equals(0))
                                                {
                                                    foreach (DataRow _drp in drProducts)
                                                        dbh.conManager.InsertANDR02Request("RKACCM21", "E", "S", sConfig.CurrentYear, stnode.Trim(), _drp["ProductCode"].ToString().Trim(), "", "C");
                                                }
                                            }
                                            else
                                            {
                                                foreach (string _prodcode in ProductValue.Split(','))
                                                    dbh.conManager.InsertANDR02Request("RKACCM21", "E", "S", sConfig.CurrentYear, stnode.Trim(), _prodcode.Trim(), "", "C");
                                            }

                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch { }

                // Clone copies the columns but no rows. dtFinal collects the deduplicated rows.
                dtFinal = dtPending.Clone();
                bool fullOrSemi = true;
                string _FullVoucherUpdate = "";
                string AllNodeO = "";
                string AllNodeS = "";
                string AllNodeC = "";

                // A bare full request is one with an empty action and app code, a non-empty
                // R02F07, and R02F12 equal to F.
                DataRow[] drfull = dtPending.Select("r02f02 = 'FULL' AND r02f03='' and r02f05 = '' AND r02f07 <> '' AND r02f12 = 'F'");

                if (drfull.Length > 0)
                {
                    char[] charArr = _appConditionCode.ToCharArray();

                    foreach (char chChar in charArr)
                    {
                        // For owners the existing rows are turned into owner full requests, both
                        // in memory and in the table. For S and C, new account and full requests
                        // are inserted through InsertAppRequest and are only seen on a later read.
                        if (chChar == 'O')
                        {
                            foreach (DataRow dr in drfull)
                            {
                                dr["R02F05"] = "O";
                                dr["R02F03"] = "A";
                                string sql = string.Format("UPDATE YR{0}\\RKANDR02 SET R02F05 = 'O', R02F03 = 'A' WHERE RECNO() = {1}", sConfig.CurrentYear, Convert.ToString(dr["Srno"]));
                                dbh.conManager.ExecuteNonQuery(CommandType.Text, sql);
                            }
                        }
                        else
                        {
                            // A separate handler on the same database path is used for these
                            // inserts.
                            LorbeDor.DbHandler dddbh = new LorbeDor.DbHandler(dbh.dbPath);
                            InsertAppRequest(ref dddbh, true, chChar.ToString());
                        }
                    }
                }

                // Node values shorter than 11 characters are resolved through FetchTnodeDetail,
                // and longer ones are kept. Year-update rows are only handled in the else branch,
                // so one with a short node is resolved instead.
                foreach (DataRow dr in dtPending.Rows)
                {
                    if (dr["r02f11"].ToString().Trim() != "" && dr["r02f11"].ToString().Trim().Length < 11)
                    {
                        dr["r02f11"] = dbh.conManager.FetchTnodeDetail(sConfig.CurrentYear, dr["r02f11"].ToString());
                    }
                    else if(dr["R02F02"].ToString().Trim() == "RKACCF01" && dr["R02F05"].ToString().Trim() == "YRUPDT")
                    {
                        // Only the first RKACCF01 YRUPDT row re-registers the sync years and is
                        // given status D. Later ones are passed to SkipAndr02Record.
                        if(fullOrSemi==true)
                        {
                            RegisterYearApicall();

                            dbh.conManager.UpdateAndr02(sConfig.CurrentYear, "D", "", "RECNO() = " + Convert.ToString(dr["Srno"]));
                            fullOrSemi = false;
                        }
                        else
                        {
                            dbh.conManager.SkipAndr02Record(sConfig.CurrentYear, Convert.ToString(dr["Srno"]), "Skip YRUPDT");
                        }

                        // Every year-update Srno is collected, and all of them are filtered out
                        // below. For example, Srno 5 and 9 give the filter Srno not in (5,9).
                        _FullVoucherUpdate += _FullVoucherUpdate == "" ? "" : ",";
                        _FullVoucherUpdate += Convert.ToString(dr["Srno"]);
                    }
                }

                if(_FullVoucherUpdate!="")
                {
                    // ToTable builds a new table from the filtered view, so the loop below never
                    // sees these rows.
                    dtPending.DefaultView.RowFilter = "Srno not in (" + _FullVoucherUpdate + ")";
                    dtPending = dtPending.DefaultView.ToTable();
                }

                _FullVoucherUpdate = "";

                foreach (DataRow dr in dtPending.Rows)
                {

                    // This is the duplicate check against rows already kept. It compares the raw,
                    // untrimmed values, with quotes doubled for the filter
                    // expression.
                    sqlString = string.Format("r02f02='{0}' AND r02f03='{1}' AND r02f04='{2}' AND r02f05='{3}' AND r02f11='{4}'", dr["r02f02"].ToString().Replace("'", "''"), dr["r02f03"].ToString().Replace("'", "''"), dr["r02f04"].ToString().Replace("'", "''"), dr["r02f05"].ToString().Replace("'", "''"), dr["r02f11"].ToString().Replace("'", "''"));

                    // A row counts as a duplicate when a kept row has the same table, action,
                    // code, app code and node.
                    DataRow[] drFind = dtFinal.Select(sqlString);

                    // Nodes of FULL rows are collected per app code before the duplicate decision,
                    // so duplicate full requests still add their nodes.
                    if (dr["r02f02"].ToString().Trim() == "FULL")
                    {
                        switch(dr["r02f05"].ToString().Trim())
                        {
                            case "O":
                                AllNodeO += dr["r02f11"].ToString() + ",";
                                break;
                            case "S":
                                AllNodeS += dr["r02f11"].ToString() + ",";
                                break;
                            case "C":
                                AllNodeC += dr["r02f11"].ToString() + ",";
                                break;
                            default:
                                break;
                        }
                    }


                    // A new add-or-edit request for a product or account with no node supersedes
                    // earlier kept requests for the same code. Those earlier rows are marked S and
                    // listed under Add/Edit Request, and this row is then kept.
                    if (drFind.Length == 0 && System.Convert.ToString(dr["r02f03"]).Trim() == "E")
                    {
                        if ((System.Convert.ToString(dr["r02f02"]).Trim() == "RKACCM21" && System.Convert.ToString(dr["r02f05"]).Trim() == "PROD" && System.Convert.ToString(dr["r02f11"]).Trim() == "") ||
                            (System.Convert.ToString(dr["r02f02"]).Trim() == "RKACCM01" && System.Convert.ToString(dr["r02f05"]).Trim() == "ACCT" && System.Convert.ToString(dr["r02f11"]).Trim() == ""))
                        {
                            sqlString = string.Format("r02f02='{0}' AND r02f04='{1}' AND r02f05='{2}' AND r02f08='P' AND r02f11='{3}' ", dr["r02f02"].ToString().Replace("'", "''"), dr["r02f04"].ToString().Replace("'", "''"), dr["r02f05"].ToString().Replace("'", "''"), dr["r02f11"].ToString().Replace("'", "''"));
                            DataRow[] drRows = dtFinal.Select(sqlString);
                            foreach (DataRow dR in drRows)
                            {
                                dR["r02f08"] = 'S';
                                GenerateSkipDictionary(ref DSkip, "Add/Edit Request", dR["Srno"].ToString());
                            }
                        }
                    }

                    // Only the first occurrence is kept. Later identical rows are listed under
                    // Duplicate Request.
                    if (drFind.Length == 0)
                    {
                        DataRow _dr = dtFinal.NewRow();
                        foreach (DataColumn _dcol in dtPending.Columns)
                        {
                            _dr[_dcol.ColumnName] = dr[_dcol.ColumnName];
                        }
                        dtFinal.Rows.Add(_dr);
                    }
                    else
                    {
                        GenerateSkipDictionary(ref DSkip, "Duplicate Request", dr["Srno"].ToString());
                    }
                }

                dtFinal.AcceptChanges();


                // Each kept full request receives the combined, deduplicated node list for its app
                // code, so one full packet covers every node that asked for it.
                DataRow[] _drFull = dtFinal.Select("r02f02='FULL'");
                foreach (DataRow dr in _drFull)
                {
                    switch (dr["r02f05"].ToString().Trim())
                    {
                        case "O":
                            dr["r02f11"] = GetUniqueNodes(AllNodeO); //removed last ","
                            break;
                        case "S":
                            dr["r02f11"] = GetUniqueNodes(AllNodeS); //removed last ","
                            break;
                        case "C":
                            dr["r02f11"] = GetUniqueNodes(AllNodeC); //removed last ","
                            break;
                        default:
                            break;
                    }
                }
                dtFinal.AcceptChanges();

                
                foreach (DataRow dr in dtFinal.Rows)
                {
                    // Skips depend on the exact app combination. Other combinations, such as OS or
                    // OSC, fall to the default case, and nothing is skipped there.
                    switch (_appConditionCode)
                    {
                        // For salesman and consumer together, opening-balance account rows are
                        // skipped unless their code belongs to a consumer user. Opening product
                        // rows are skipped unless one of the three stock-related setup flags is
                        // on.
                        case "SC":
                            if (dr["R02F05"].ToString().Contains("M01OP"))
                            {
                                if (objMSync.dtConsumarAppUser.Select("FIELD06='" + dr["r02f04"].ToString().Trim().Replace("'", "''") + "'").Length <= 0)
                                {
                                    dr["R02F08"] = "S";
                                    GenerateSkipDictionary(ref DSkip, "APP SC Skip", dr["Srno"].ToString());
                                }
                            }
                            else if (dr["R02F05"].ToString().Contains("M21OP"))
                            {
                                if ((sConfig._mSetup.IsPribevan || sConfig._mSetup.LIVESTK || sConfig._mSetup.CLSQTY) == false)
                                {
                                    dr["R02F08"] = "S";
                                    GenerateSkipDictionary(ref DSkip, "APP SC Skip", dr["Srno"].ToString());
                                }
                            }
                            break;


                        // For salesmen only, both opening kinds are skipped. Accounts and products
                        // outside the salesman selection are skipped too, as are full requests
                        // made for another app.
                        case "S":
                            if (dr["R02F05"].ToString().Contains("M01OP") || dr["R02F05"].ToString().Contains("M21OP"))// Not Required M01 & M21OP
                            {
                                dr["R02F08"] = "S";
                                GenerateSkipDictionary(ref DSkip, "APP S Skip", dr["Srno"].ToString());
                            }
                            else
                            {
                                if (dr["R02F02"].ToString().Trim() == "RKACCM01" && objMSync.IsSpecificAccountSelection_S && dr["r02f04"].ToString().Trim() != "")
                                {
                                    if (objMSync.dtNodeSelectedAccount == null || objMSync.dtNodeSelectedAccount.Select("AppCode = 'S' AND AccountCode='" + dr["r02f04"].ToString().Trim().Replace("'", "''") + "'").Length <= 0)
                                    {
                                        dr["R02F08"] = "S";
                                        GenerateSkipDictionary(ref DSkip, "APP S Skip", dr["Srno"].ToString());
                                    }
                                }
                                else
                                {
                                    if (dr["R02F02"].ToString().Trim() == "RKACCM21" && objMSync.IsSpecificProductSelection_S && dr["r02f04"].ToString().Trim() != "")
                                    {
                                        if (objMSync.dtNodeSelectedProduct == null || objMSync.dtNodeSelectedProduct.Select("AppCode = 'S' AND ProductCode='" + dr["r02f04"].ToString().Trim().Replace("'", "''") + "'").Length <= 0)
                                        {
                                            dr["R02F08"] = "S";
                                            GenerateSkipDictionary(ref DSkip, "APP S Skip", dr["Srno"].ToString());
                                        }
                                    }
                                    else
                                    {
                                        if ((dr["R02F02"].ToString().Trim() == "FULL" && (dr["r02f05"].ToString().Trim() != "S") && dr["r02f05"].ToString().Trim() != ""))
                                        {
                                            dr["R02F08"] = "S";
                                            GenerateSkipDictionary(ref DSkip, "APP S Skip", dr["Srno"].ToString());
                                        }
                                    }
                                }
                            }
                            break;

                        // For consumers only, account rows need a matching consumer user. Opening
                        // product rows need a stock flag and, if product selection is on, a
                        // consumer selection. Full requests for other apps are skipped.
                        case "C":
                            if (dr["R02F02"].ToString().Trim() == "RKACCM01")
                            {
                                if (objMSync.dtConsumarAppUser.Select("FIELD06='" + dr["r02f04"].ToString().Trim().Replace("'", "''") + "'").Length <= 0)
                                {
                                    dr["R02F08"] = "S";
                                    GenerateSkipDictionary(ref DSkip, "APP C Skip", dr["Srno"].ToString());
                                }
                            }
                            else if (dr["R02F02"].ToString().Trim() == "RKACCM21")
                            {
                                if (dr["R02F05"].ToString().Contains("M21OP"))
                                {
                                    if ((sConfig._mSetup.IsPribevan || sConfig._mSetup.LIVESTK || sConfig._mSetup.CLSQTY) == false)
                                    {
                                        dr["R02F08"] = "S";
                                        GenerateSkipDictionary(ref DSkip, "APP SC Skip", dr["Srno"].ToString());
                                    }
                                    else
                                    {
                                        if (objMSync.IsSpecificProductSelection_C && dr["r02f04"].ToString().Trim() != "" && (objMSync.dtNodeSelectedProduct == null || objMSync.dtNodeSelectedProduct.Select("AppCode = 'C' AND ProductCode='" + dr["r02f04"].ToString().Trim().Replace("'", "''") + "'").Length <= 0))
                                        {
                                            dr["R02F08"] = "S";
                                            GenerateSkipDictionary(ref DSkip, "APP C Skip", dr["Srno"].ToString());
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if ((dr["R02F02"].ToString().Trim() == "FULL" && (dr["r02f05"].ToString().Trim() != "C") && dr["r02f05"].ToString().Trim() != ""))
                                {
                                    dr["R02F08"] = "S";
                                    GenerateSkipDictionary(ref DSkip, "APP C Skip", dr["Srno"].ToString());
                                }
                            }
                            break;

                        // For owners only, once any owner full request exists, every non-full row
                        // is skipped. Even a full row with a blank node makes AllNodeO a lone
                        // comma, which is enough.
                        case "O":
                            if (dr["R02F02"].ToString().Trim() != "FULL" && AllNodeO != "")
                            {
                                dr["R02F08"] = "S";
                                GenerateSkipDictionary(ref DSkip, "APP O Skip", dr["Srno"].ToString());
                            }
                            else if (dr["R02F02"].ToString().Trim() == "FULL" && (dr["r02f05"].ToString().Trim() != "O") && dr["r02f05"].ToString().Trim() != "")
                            {
                                dr["R02F08"] = "S";
                                GenerateSkipDictionary(ref DSkip, "APP O Skip", dr["Srno"].ToString());
                            }
                            else if (dr["R02F02"].ToString().Trim() == "RKACCM45E" || dr["R02F02"].ToString().Trim() == "RKACCM45I" || dr["R02F02"].ToString().Trim() == "RKACCM13" || dr["R02F02"].ToString().Trim() == "RKACCM14")
                            {
                                dr["R02F08"] = "S";
                                GenerateSkipDictionary(ref DSkip, "APP O Skip", dr["Srno"].ToString());
                            }
                            break;

                        default:
                            break;
                    }
                }

                // Without the ANDRPLST setup, RKACCM24 and RKACCM25 rows are skipped.
                if(sConfig._mSetup.ANDRPLST==false)
                {
                    List<string> artMasters = new List<string>();
                    artMasters.Add("RKACCM24");
                    artMasters.Add("RKACCM25");
                    string val = "";
                    foreach (DataRow dr1 in dtFinal.AsEnumerable())
                    {
                        val = dr1["R02f02"].ToString().Trim();
                        if (artMasters.Contains(val))
                        {
                            dr1["R02F08"] = "S";
                            GenerateSkipDictionary(ref DSkip, "Not Required YG", dr1["Srno"].ToString());
                        }
                    }
                }

                // Without SolnoRio, FieldHelp rows are skipped and, if ConRPT is also off, report
                // rows.
                if (sConfig._mSetup.SolnoRio == false)
                {
                    List<string> fieldhelp = new List<string>();
                    fieldhelp.Add("FieldHelp");
                    string val = "";
                    foreach (DataRow dr1 in dtFinal.AsEnumerable())
                    {
                        val = dr1["R02f02"].ToString().Trim();
                        if (fieldhelp.Contains(val))
                        {
                            dr1["R02F08"] = "S";
                            GenerateSkipDictionary(ref DSkip, "Not Required RS", dr1["Srno"].ToString());
                        }
                    }

                    if (sConfig._mSetup.ConRPT == false)
                    {
                        string val2 = "";
                        foreach (DataRow dr1 in dtFinal.AsEnumerable())
                        {
                            val2 = dr1["R02f05"].ToString().Trim();
                            // A containment test against the text RPT,MRPT, so RPT and MRPT match,
                            // and so does any shorter piece of that text.
                            if (!string.IsNullOrWhiteSpace(val2) && "RPT,MRPT".Contains(val2))
                            {
                                dr1["R02F08"] = "S";
                                GenerateSkipDictionary(ref DSkip, "Not Required RS,CR", dr1["Srno"].ToString());
                            }
                        }
                    }
                }

                dtFinal.AcceptChanges();

                // Skipped rows are dropped here. Their status reaches the table only through the
                // bulk skip below.
                dtFinal.DefaultView.RowFilter = "R02F08 <> 'S'";
                dtFinal.DefaultView.Sort = "Srno ASC,R02F11 ASC, R02F12 DESC";
                dtFinal = dtFinal.DefaultView.ToTable();

                string PacketType, FileSuffixKey = "";
                bool IsGenerateAppFolder = false;
                //Grouping - Start
                foreach (DataRow drf in dtFinal.Rows)
                {
                    PendingPacket dim = null;
                    IsGenerateAppFolder = true;
                    // The grouping key decides batching. Full, AUDT and node-specific rows get a
                    // per-Srno key and so one packet each. Version, setup, delete-all, data-freeze
                    // and node-less rows share a fixed key and are batched.
                    switch (drf["R02F12"].ToString())
                    {
                        // Full requests are split by R02F05: C gives FC, S gives FS, and anything
                        // else gives F.
                        case "F":
                            IsGenerateAppFolder = false;
                            if (drf["R02F05"].ToString().Trim() == "C")
                            {
                                PacketType = "FC";
                                FileSuffixKey = "FC-" + drf["Srno"].ToString();
                            }
                            else
                            {
                                if (drf["R02F05"].ToString().Trim() == "S")
                                {
                                    PacketType = "FS";
                                    FileSuffixKey = "FS-" + drf["Srno"].ToString();
                                }
                                else
                                {
                                    PacketType = "F";
                                    FileSuffixKey = "F-" + drf["Srno"].ToString();
                                }
                            }
                            break;
                        // With SQLite, version and setup packets are built without per-app
                        // folders.
                        case "V":
                            if (sConfig._mSetup.SQLite)
                            {
                                IsGenerateAppFolder = false;
                            }
                            PacketType = "V";
                            FileSuffixKey = "V";
                            break;
                        case "C":
                            if (sConfig._mSetup.SQLite)
                            {
                                IsGenerateAppFolder = false;
                            }
                            PacketType = "C";
                            FileSuffixKey = "C";
                            break;
                        default:
                            if (drf["R02F02"].ToString().Trim() == "DELALLTRAN")
                            {
                                PacketType = "D";
                                FileSuffixKey = "D";
                            }
                            else
                            {
                                if (drf["R02F02"].ToString().Trim() == "AUDD")
                                {
                                    PacketType = "M";
                                    FileSuffixKey = "M";
                                }
                                else if (drf["R02F02"].ToString().Trim() == "AUDT")
                                {
                                    FileSuffixKey = "S-" + drf["Srno"].ToString();
                                    PacketType = "S";
                                }
                                else
                                {
                                    // For example, three node-less master rows with Srno 4, 7 and
                                    // 8 all go to key M and form one Multi packet, while a row for
                                    // a node with Srno 9 gets key S-9.
                                    if (drf["R02F11"].ToString().Trim() == "")
                                    {
                                        PacketType = "M";
                                        FileSuffixKey = "M";
                                    }
                                    else
                                    {
                                        FileSuffixKey = "S-" + drf["Srno"].ToString();
                                        PacketType = "S";
                                    }
                                }
                            }

                            // With SQLite, a node-less DTFR row is moved from the Multi group to
                            // its own YRMM group.
                            if (sConfig._mSetup.SQLite && drf["R02F02"].ToString().Trim() == "DTFR" && drf["R02F11"].ToString().Trim() == "")
                            {
                                IsGenerateAppFolder = false;
                                PacketType = "YRMM";
                                FileSuffixKey = "YRMM";
                            }

                            // Any node-specific row is exported without per-app folders.
                            if(drf["R02F11"].ToString().Trim()!="")
                            {
                                IsGenerateAppFolder = false;
                            }
                            break;
                    }

                    // ItemArray copies the values, so the group tables are independent of dtFinal.
                    if (!FinalPacket.ContainsKey(FileSuffixKey))
                    {
                        dim = new PendingPacket();
                        dim._PacketType = PacketType;
                        dim._IsGenerateAppFolder = IsGenerateAppFolder;
                        dim._dtPackets = dtFinal.Clone();
                        dim._dtPackets.Rows.Add(drf.ItemArray);
                        FinalPacket.Add(FileSuffixKey, dim);
                    }
                    else
                    {
                        dim = FinalPacket[FileSuffixKey];
                        dim._dtPackets.Rows.Add(drf.ItemArray);
                    }
                }//Grouping - End


                //Updating Bulk RECORD SKIP - Start from version 89.4.45
                foreach (string keyVal in DSkip.Keys)
                {
                    // Each reason maps to a comma-separated Srno list. Long lists are sent in
                    // chunks of 150 numbers, so no single call carries the whole list.
                    string[] DskpVal = DSkip[keyVal].Split(',');
                    if (DskpVal.Length > 150)
                    {
                        int sCommaIndex = 0;
                        int fCommaIndex = 0;
                        int i = 0;
                        while (i < DskpVal.Length)
                        {
                            sCommaIndex = 0;
                            fCommaIndex = 0;
                            if (i == 0)
                            {
                                // The start of the chunk is found by searching for the number with
                                // its surrounding commas, or only a trailing comma for the first
                                // item.
                                sCommaIndex = DSkip[keyVal].IndexOf(DskpVal[i] + ",");
                            }
                            else
                            {
                                sCommaIndex = DSkip[keyVal].IndexOf("," + DskpVal[i] + ",");
                            }
                            if (DskpVal.Length <= 150)
                            {
                                i = DskpVal.Length;
                            }
                            else
                            {
                                // For example, 320 numbers give the chunks 0–149, 150–299 and
                                // 300–319. The last chunk ends at the string's end because i is
                                // capped at the length.
                                i += 150;
                                if (i > DskpVal.Length)
                                {
                                    i = DskpVal.Length;
                                }
                            }

                            if (i == DskpVal.Length)
                            {
                                fCommaIndex = DSkip[keyVal].Length;
                            }
                            else
                            {
                                // The end is the position of the first number of the next chunk,
                                // so the substring holds exactly the numbers of this chunk, with
                                // edge commas trimmed below.
                                fCommaIndex = DSkip[keyVal].IndexOf("," + DskpVal[i] + ",");
                            }
                            string UpdVal = DSkip[keyVal].Substring(sCommaIndex, fCommaIndex - sCommaIndex);
                            if (UpdVal.EndsWith(","))
                            {
                                UpdVal = UpdVal.Substring(0, UpdVal.Length - 1);
                            }

                            if (UpdVal.StartsWith(","))
                            {
                                UpdVal = UpdVal.Substring(1, UpdVal.Length - 1);
                            }

                            dbh.conManager.SkipAndr02Record(sConfig.CurrentYear, UpdVal, keyVal);
                        }
                    }
                    else
                    {
                        // Lists of 150 numbers or fewer are written in one call.
                        dbh.conManager.SkipAndr02Record(sConfig.CurrentYear, DSkip[keyVal], keyVal);
                    }
                }
                DSkip = null;
                //Updating Bulk RECORD SKIP - End from version 89.4.45
            }
            catch (Exception ex)
            {
                // On an error, skips not yet written stay pending, and the groups collected so far
                // are still returned.
                GlobalClass.WriteLog("GetPendingData: " + ex, LogType.Error, sConfig.CompanyPath);
            }
            return FinalPacket;
        }

        /// <summary>
        /// Appends a Srno to the comma-separated list of its reason. For example, Duplicate Request
        /// holding 12 becomes 12,15.
        /// </summary>
        private void GenerateSkipDictionary(ref Dictionary<string, string> _DSkip, string DKey, string DVal)
        {
            if (!_DSkip.ContainsKey(DKey))
            {
                _DSkip.Add(DKey, DVal);
            }
            else
            {
                string existVal = _DSkip[DKey];
                existVal = existVal + "," + DVal;
                _DSkip[DKey] = existVal;
            }
        }

        /// <summary>
        /// Returns the number of P rows in the year's RKANDR02 plus, with the ANDROIDIOS setup and
        /// an existing RKANDR06 file, the matching rows from RKANDR05 in a shared data folder. A
        /// failure in the second count makes that part 0. A failure in the first part leaves
        /// whatever count was read before it.
        /// </summary>
        public int GetPendingCount()
        {
            int cnt = 0;
            int cnt2 = 0;
            try
            {
                DataTable dt = new DataTable();
                DbHandler objDB = new DbHandler(sConfig.CompanyPath);
                // A separate handler is opened and closed here, so the count does not touch the
                // worker's connection.
                objDB.conManager.GetData("select count(r02f02) from YR" + sConfig.CurrentYear + "\\RKANDR02 WHERE R02F08 = 'P'", ref dt);
                if (dt.Rows.Count > 0) { int.TryParse(dt.Rows[0][0].ToString(), out cnt); }
                objDB.conManager.Close();
                objDB = null;


                // Both the lower-case and upper-case file names are checked before the second
                // count is given up.
                if (sConfig._mSetup.ANDROIDIOS)
                {
                    try
                    {
                        bool andr06Exists = true;
                        if (sConfig.CompanyPath != null && sConfig.CurrentYear != null)
                        {
                            // The table is missing when neither spelling of its name is found.
                            if (!File.Exists(Path.Combine(sConfig.CompanyPath, "YR" + sConfig.CurrentYear + "\\rkandr06.dbf")) && !File.Exists(Path.Combine(sConfig.CompanyPath, "YR" + sConfig.CurrentYear + "\\RKANDR06.DBF")))
                            {
                                GlobalClass.WriteLog("File Not Exists : RKANDR06", LogType.Error, sConfig.CompanyPath);
                                andr06Exists = false;
                            }
                        }

                        if (andr06Exists)
                        {
                            //Get Count from andr05
                            objDB = new DbHandler(sConfig.MiraclePath);
                            // The company code is taken from the last non-empty path segment. For
                            // example, a path ending in CMP0012\ gives the segment CMP0012, then
                            // 0012, then 12 after leading zeros are trimmed.
                            string[] _m = sConfig.CompanyPath.Split('\\');
                            int _l = _m.Length - 1;
                            if (_m[_l].Trim().Length.Equals(0))
                            {
                                _l--;
                            }
                            // A segment without CMP has no second part, so indexing it throws, and
                            // the catch below sets the second count to 0.
                            string comCode = _m[_l].ToUpper().Split(new string[] { "CMP" }, StringSplitOptions.None)[1].TrimStart(new Char[] { '0' });
                            // Counts rows with status S or E for this company code and the current
                            // year.
                            objDB.conManager.GetData("select count(am05f00) from sdata\\RKANDR05 WHERE (am05f08 = 'S' or am05f08 = 'E') And trim(AM05F13) = '" + comCode + "' AND trim(AM05F14) = '" + sConfig.CurrentYear + "'", ref dt);
                            if (dt.Rows.Count > 0) { int.TryParse(dt.Rows[0][0].ToString(), out cnt2); }
                            objDB.conManager.Close();
                        }
                    }
                    catch (Exception Ex)
                    {
                        cnt2 = 0;
                        GlobalClass.WriteLog(Ex, LogType.Error, sConfig.CompanyPath);
                    }
                }

                dt = null;
                objDB = null;
            }
            catch (Exception Ex)
            {
                GlobalClass.WriteLog(Ex, LogType.Error, sConfig.CompanyPath);
            }
            // For example, 7 pending requests and 3 matching RKANDR05 rows give 10.
            return cnt + cnt2;
        }
        /// <summary>
        /// BackgroundWorker RunWorkerCompleted.
        /// </summary>
        private void bw_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {

            // Releasing the connection here lets the next Start or ForceUpload create a fresh
            // handler.
            if (dbh != null)
            {
                dbh.conManager.Dispose();
                dbh = null;
            }
        }

        /// <summary>
        /// Stop Upload BackgourndWorker. 
        /// </summary>
        public void Stop()
        {
            GlobalClass.WriteLog("Stop Web Sync.", LogType.Info, sConfig.CompanyPath);
            // Stops the current packet loop, keeps the next pass from processing, cancels the
            // worker, clears the selections and wakes any wait so the loop can see the
            // cancellation.
            objMSync.IsStopSync = true;
            objMSync.IsActiveNodeExist = false;
            if (bw != null)
            {
                bw.CancelAsync();
            }
            objMSync.dtNodeSelectedProduct = null;
            objMSync.dtNodeSelectedAccount = null;
            thReset.Set();
        }
        #endregion

        /// <summary>
        /// For each user of the chosen app, an account add request is inserted for that user's
        /// node. With IsFullRequest set, one full request carrying every node of that app is
        /// inserted as well.
        /// </summary>
        private void InsertAppRequest(ref LorbeDor.DbHandler MS92dbh, bool IsFullRequest, string APPCode)
        {
            DataTable dtUSERAPPLICATION = (APPCode == "C" ? objMSync.dtConsumarAppUser.Copy() : objMSync.dtSalesUser.Copy());
            string Tnode = "";
            foreach (DataRow dr in dtUSERAPPLICATION.Rows)
            {
                Tnode += dr["Field09"].ToString() + ",";
                // The arguments follow the order used elsewhere: table, action A, R02F12 S, year,
                // node, code from Field06, empty R02F06, app ACCT.
                MS92dbh.InsertANDR02Request("RKACCM01", "A", "S", sConfig.CurrentYear, dr["Field09"].ToString(), dr["Field06"].ToString(), "", "ACCT");
            }
            if (IsFullRequest)
            {
                // For example, users N1 and N2 give node list N1,N2, with a trailing comma that
                // GetUniqueNodes removes on a later read.
                MS92dbh.InsertANDR02Request("FULL", "A", "F", sConfig.CurrentYear, Tnode, "", "", APPCode);
            }
        }


        /// <summary>
        /// Deletes the sync years registered for this sync ID through CompanyHandler, then
        /// registers every configured year again with its dates.
        /// </summary>
        private void RegisterYearApicall()
        {
            CompanyHandler objHandler = new CompanyHandler();
            objHandler.CmpPath = sConfig.CompanyPath;
            // Deleting first means the registrations afterwards replace the whole set instead of
            // adding to it.
            objHandler.DeleteSyncYears(sConfig.SyncID);

            RegisterYear syncYears = null;

            foreach (Year year in sConfig.Years)
            {
                syncYears = new RegisterYear();
                syncYears.SyncId = sConfig.SyncID;
                syncYears.NodeId = sConfig.NodeID;
                // The year number must parse as an integer. Otherwise the exception propagates to
                // the GetPendingDataDictionary catch.
                syncYears.Year = int.Parse(year._yearNo);
                if (year._fStartDate != null)
                    syncYears.StartDate = year._fStartDate != null ? year._fStartDate.GetValueOrDefault().ToString("yyyy-MM-dd") : null;
                if (year._fEndDate != null)
                    syncYears.EndDate = year._fEndDate != null ? year._fEndDate.GetValueOrDefault().ToString("yyyy-MM-dd") : null;
                // A year is not registered when either date is the empty string. Dates are
                // formatted as yyyy-MM-dd text.
                if (syncYears.StartDate != "" && syncYears.EndDate != "")
                {
                    objHandler.RegisterSyncYears(syncYears);
                }
            }
        }
    }
}
