/*
 * Starts, stops and queries two sync handlers for a company folder, one kept in shWeb and one in
 * shWifi, and runs one-off jobs on short-lived handlers: file sync, year registration, company
 * renaming, rights and invoice-type dialogs, and catalog upload. A non-null shWeb or shWifi means
 * that kind of sync is running. Each start method refuses to run while its field is set, and each
 * stop method clears the field and closes the tray icon once both fields are null. Most entry
 * points first run CheckMiracleFiles, which appends presence lines for the year folder's .dbf
 * files to a dated CSV log. App user lists are stored encrypted in the company folder; they are
 * decrypted to a tmp_ file, read into DataTables, and the temporary file is deleted.
 */
using ControlLibrary;
using System;
using System.IO;
using System.Data;
using System.Windows.Forms;
using System.Threading;
using System.Linq;
namespace JalneLia
{
    /// <summary>
    /// Every SyncHandler created here receives this instance as a constructor argument, so the
    /// public flags, progress fields and user tables below are state shared with those handlers.
    /// </summary>
    public class msyncMain
    {
        /// <summary>
        /// Stays set only after StartWebSync has validated the company and found that this machine
        /// may run the sync; RegisterYear also uses it briefly and clears it again.
        /// </summary>
        public JalneLia.Class.SyncHandler shWeb;
        /// <summary>
        /// Stays set only after StartWifiSync has validated the company and found that this machine
        /// may run the sync.
        /// </summary>
        public JalneLia.Class.SyncHandler shWifi;
        public bool IsActiveNodeExist = false;
        public bool IsSubscriptionOK = false;
        public bool IsStopSync = false;
        public bool IsSyncIDVerify = false;
        /// <summary>
        /// ForceSyncWeb sets this to true. SetAppRights_MS92 changes it only while it is false, so
        /// nothing in this class sets it back to false.
        /// </summary>
        public bool CanReadANDR02 = false;
        public bool AgainReadANDR02 = false;
        public int ProgressPersentage = 0;
        public string ProgressPacket = "", ProgressActivity = "";
        /// <summary>
        /// Each table is replaced by FillUserTable. dtOwnerUse is refreshed after the WebRights
        /// dialog, and the consumer or sales table after SetAppRights_MS92.
        /// </summary>
        public DataTable dtOwnerUse = null, dtConsumarAppUser = null, dtSalesUser = null, dtMasterUser = null;
        /// <summary>
        /// Created on first use by ShowTray or UpdateTrayIconText, and disposed and cleared by
        /// CloseTray.
        /// </summary>
        public JalneLia.Tray.TrayIcon trIcon = null;

        /// <summary>
        /// Base folder that ReadConfig and LoadSetup receive when company configuration is loaded.
        /// </summary>
        public string miraclePath = "";
        /// <summary>
        /// When false, UpdateTrayIconText and ShowBallonTip do nothing, so no tray icon is created
        /// through them.
        /// </summary>
        public bool GUIRequired = true;
        public bool IsSpecificAccountSelection_S = false, IsSpecificProductSelection_S = false, IsSpecificProductSelection_C = false;
        public DataTable dtNodeSelectedAccount = null, dtNodeSelectedProduct = null;

        /// <summary>
        /// A null, empty or whitespace-only argument such as "  " falls back to the application's
        /// startup folder.
        /// </summary>
        public msyncMain(string mirPath = "")
        {
            if (string.IsNullOrWhiteSpace(mirPath))
            {
                miraclePath = System.Windows.Forms.Application.StartupPath;
            }
            else
            {
                miraclePath = mirPath;
            }
        }

        /// <summary>
        /// Starts web sync first, then Wi-Fi sync, because Wi-Fi validation needs the company name,
        /// GUID and language id that web validation loaded into shWeb._sSetup. The year-folder
        /// check therefore runs three times in one call. The return value is 0 in every case;
        /// whether each sync started shows only in shWeb and shWifi afterwards.
        /// </summary>
        public int StartSync(string cmpPath, string cmpYr, string yearList, string cmpStcode, string CopyType, int IsSSAccount, int IsSSProduct, int IsSCProduct, string CustomerID)
        {
            int retVal = 0;
            CheckMiracleFiles(Path.Combine(cmpPath, "YR" + cmpYr));
            StartWebSync(cmpPath, cmpYr, yearList, cmpStcode, CopyType, IsSSAccount, IsSSProduct, IsSCProduct, CustomerID);
            if (shWeb != null) {
                StartWifiSync(shWeb._sSetup.CompanyName, cmpPath, cmpYr, yearList, cmpStcode, shWeb._sSetup.CompanyGuid, shWeb._sSetup.CompanyLangId, CustomerID);
            }
            else {
                // Used when web sync did not start. Language id "01" still sends the name "Not
                // Found" through ConvertUniCodeChar inside StartWifiSync.
                StartWifiSync("Not Found", cmpPath, cmpYr, yearList, cmpStcode, "", "01", CustomerID);
            }
            return retVal;
        }

        /// <summary>
        /// The year-folder check runs only while web sync is running, because its path comes from
        /// the running handler's setup. Both stop methods still run and log when their sync was
        /// already stopped.
        /// </summary>
        public void StopSync()
        {
            if (shWeb != null) {
                CheckMiracleFiles(Path.Combine(shWeb._sSetup.CompanyPath, "YR" + shWeb._sSetup.CurrentYear));
            }
            StopWebSync();
            StopWifiSync();
        }

        /// <summary>
        /// Returns 1 when ISWebSyncValied passes and 0 otherwise. The result stays 1 even when the
        /// handler is then dropped because this machine is not the sync server, so a caller must
        /// check shWeb to know whether sync is running.
        /// </summary>
        public int StartWebSync(string cmpPath, string cmpYr, string yearList, string cmpStcode, string CopyType, int _IsSSAccount, int _IsSSProduct, int _IsSCProduct, string CustomerID)
        {
            int retVal = 0;
            CheckMiracleFiles(Path.Combine(cmpPath, "YR" + cmpYr));
            if (shWeb == null)
            {
                //Move userfile in other types
                try
                {
                    // Renames older store files to the names FetchStoreFileName gives. A file is
                    // moved only when the target is absent and the source exists, so repeated
                    // starts never overwrite a target. A failure here is logged and startup
                    // continues.
                    string pth = Path.Combine(cmpPath, "YR" + cmpYr), src = Path.Combine(pth, "RKACCM45I.DLL"),
                           trg = Path.Combine(pth, GlobalClass.FetchStoreFileName(StoreFile.InvoiceType));

                    if (!File.Exists(trg) && File.Exists(src)) { File.Move(src, trg); }

                    src = Path.Combine(pth, "RKACCM45E.DLL");
                    trg = Path.Combine(pth, GlobalClass.FetchStoreFileName(StoreFile.ExpenseType));
                    if (!File.Exists(trg) && File.Exists(src)) { File.Move(src, trg); }

                    src = Path.Combine(pth, "MsyncUf.DLL");
                    trg = Path.Combine(pth, GlobalClass.FetchStoreFileName(StoreFile.UserField));
                    if (!File.Exists(trg) && File.Exists(src)) { File.Move(src, trg); }
                }
                catch (Exception e1) { GlobalClass.WriteLog("Sync Starting Error: " + e1.Message, LogType.Error, cmpPath); }
                // The loop body runs once and ends at the break. The only way to run it again is
                // the continue taken when VFPoledb is reported missing and DownloadVFPOLEDB
                // succeeds, which builds and validates a new handler.
                bool doWork = true;
                while (doWork)
                {
                    GlobalClass.WriteLog("Synchronise Started", LogType.Info, "");
                    try
                    {
                        shWeb = new JalneLia.Class.SyncHandler(cmpPath, cmpYr, yearList, cmpStcode, this, CustomerID);
                        shWeb.MiracleCopyType = CopyType;
                        string errMsg = "";
                        retVal = shWeb.ISWebSyncValied(ref errMsg) ? 1 : 0;
                        if (!GlobalClass.IsBlankEmptyNull(errMsg))
                        {
                            // Any non-blank message is shown and logged, even when validation
                            // passed, and this happens before the retry decision.
                            System.Windows.Forms.MessageBox.Show(errMsg, "MIRACLE", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            GlobalClass.WriteLog("CHECK:-)" + errMsg, LogType.MR, "");
                            if (errMsg == "VFPoledb is not installed!" && GlobalClass.DownloadVFPOLEDB()) { continue; }
                        }
                        if (retVal == 1 && shWeb._sSetup != null)
                        {
                            // The handler is kept when ServerMethod is true or when SyncServer
                            // equals this machine's name, compared case-insensitively. Otherwise
                            // shWeb is cleared.
                            if (!shWeb._sSetup.ServerMethod && shWeb._sSetup.SyncServer.ToLower() != System.Environment.MachineName.ToLower())
                            { shWeb = null; }
                            else
                            {
                                // After StartWeb, msync.log in the working folder and in cmpPath
                                // is deleted when its size in whole MiB is above 10. Integer
                                // division keeps a 10.9 MiB file (11,429,478 / 1,048,576 = 10); an
                                // 11 MiB file (11,534,336 bytes gives 11) is deleted.
                                shWeb.StartWeb();
                                //Log Cleaner ===> - Current location
                                if (File.Exists("msync.log")) { if ((new FileInfo("msync.log").Length / 1048576) > 10) { File.Delete("msync.log"); } }
                                //Log Cleaner ===> - Company path
                                if (File.Exists(Path.Combine(cmpPath, "msync.log"))) { if ((new FileInfo(Path.Combine(cmpPath, "msync.log")).Length / 1048576) > 10) { File.Delete(Path.Combine(cmpPath, "msync.log")); } }
                            }
                        }
                        else { shWeb = null; }
                    }
                    catch (Exception e1) { GlobalClass.WriteLog(e1, LogType.MR, ""); }
                    break;
                }
            }
            else { GlobalClass.WriteLog("Sync already running!", LogType.MR, ""); }
            return retVal;
        }

        /// <summary>
        /// Stops the handler, blocks the calling thread for two seconds, clears shWeb, and closes
        /// the tray only when Wi-Fi sync is also stopped.
        /// </summary>
        public void StopWebSync()
        {
            if (shWeb != null)
            {
                shWeb.StopWeb();
                Thread.Sleep(2000);
                shWeb = null;
                if (shWifi == null) { CloseTray(); }
            }
            else { GlobalClass.WriteLog("WebSync already Stop!", LogType.MR, ""); }
        }

        /// <summary>
        /// Follows StartWebSync with these differences: no message box, the company name is trimmed
        /// and converted for language "01", and log cleanup runs before StartWifi instead of after
        /// it. Like the web method, it returns 1 on passed validation even if the handler is then
        /// dropped.
        /// </summary>
        public int StartWifiSync(string cmpName, string cmpPath, string cmpYr, string yearList, string cmpStcode, string _CmpGuid, string _CmpLangID, string CustomerID)
        {
            int retVal = 0;
            CheckMiracleFiles(Path.Combine(cmpPath, "YR" + cmpYr));
            if (shWifi == null)
            {
                // These moves sit outside any try block, so an I/O error here leaves the method
                // through an exception while shWifi stays null.
                string pth = Path.Combine(cmpPath, "YR" + cmpYr), src = Path.Combine(pth, "RKACCM45I.DLL"), trg = Path.Combine(pth, GlobalClass.FetchStoreFileName(StoreFile.InvoiceType));
                if (!File.Exists(trg) && File.Exists(src)) { File.Move(src, trg); }
                src = Path.Combine(pth, "RKACCM45E.DLL"); trg = Path.Combine(pth, GlobalClass.FetchStoreFileName(StoreFile.ExpenseType));
                if (!File.Exists(trg) && File.Exists(src)) { File.Move(src, trg); }
                src = Path.Combine(pth, "MsyncUf.DLL"); trg = Path.Combine(pth, GlobalClass.FetchStoreFileName(StoreFile.UserField));
                if (!File.Exists(trg) && File.Exists(src)) { File.Move(src, trg); }
                bool doWork = true;
                while (doWork)
                {
                    try
                    {
                        // A null cmpName throws here, and the catch below logs it while shWifi is
                        // still null.
                        cmpName = cmpName.Trim();
                        if (_CmpLangID == "01") { cmpName = new Class.UniCodeProcessHandler().ConvertUniCodeChar(cmpName); }
                        shWifi = new Class.SyncHandler(cmpPath, cmpYr, yearList, cmpStcode, this, CustomerID);
                        string errMsg = "";
                        // The GUID, language id and converted name come from the caller; in
                        // StartSync they are taken from the web handler's setup.
                        retVal = shWifi.IsWifiSyncValied(ref errMsg, _CmpGuid, _CmpLangID, cmpName) ? 1 : 0;
                        if (!GlobalClass.IsBlankEmptyNull(errMsg)) {
                            GlobalClass.WriteLog("CHECK:->" + errMsg, LogType.MR, "");
                            if (errMsg == "VFPoledb is not installed!" && GlobalClass.DownloadVFPOLEDB()) { continue; }
                        }
                        if (retVal == 1 && shWifi._sSetup != null)
                        {
                            // Applies the same server-machine rule as the web path.
                            if (!shWifi._sSetup.ServerMethod && shWifi._sSetup.SyncServer.ToLower() != System.Environment.MachineName.ToLower())
                            { shWifi = null; }
                            else
                            {
                                //Log Cleaner ==> Current Location
                                if (File.Exists("msync.log")) { if ((new FileInfo("msync.log").Length / 1048576) > 10) { File.Delete("msync.log"); } }
                                //Log Cleaner ==> Company Location
                                if (File.Exists(Path.Combine(cmpPath, "msync.log"))) { if ((new FileInfo(Path.Combine(cmpPath, "msync.log")).Length / 1048576) > 10) { File.Delete(Path.Combine(cmpPath, "msync.log")); } }
                                shWifi.StartWifi();
                            }
                        }
                        else { shWifi = null; }
                    }
                    catch (Exception e1) { GlobalClass.WriteLog(e1, LogType.MR, ""); }
                    break;
                }
            }
            else { GlobalClass.WriteLog("Sync already running!", LogType.MR, ""); }
            return retVal;
        }

        /// <summary>
        /// Mirrors StopWebSync: the tray is closed only when web sync is also stopped.
        /// </summary>
        public void StopWifiSync()
        {
            if (shWifi != null)
            {
                shWifi.StopWifi();
                Thread.Sleep(2000);
                shWifi = null;
                if (shWeb == null) { CloseTray(); }
            }
            else { GlobalClass.WriteLog("WifiSync already Stop!", LogType.MR, ""); }
        }

        /// <summary>
        /// Runs a single file sync on a local handler built with customer id "-999999" and
        /// validation mode "F". Because the handler is never stored in shWeb or shWifi, this runs
        /// whether or not either sync is active. Returns StartFileSync's result when validation
        /// passed, otherwise 0.
        /// </summary>
        public int FileSync(string cmpPath, string cmpYr, string yearList, string _CompanyGuid, string _CompanyLangId, string cmpStcode, string cmpName)
        {
            int retVal = 0;
            CheckMiracleFiles(Path.Combine(cmpPath, "YR" + cmpYr));
            string errMsg = "";
            Class.SyncHandler shFile;
            do
            {
                shFile = new Class.SyncHandler(cmpPath, cmpYr, yearList, cmpStcode, this, "-999999");
                retVal = shFile.IsFileSyncValied(ref errMsg, "F", _CompanyGuid, _CompanyLangId) ? 1 : 0;
                // An empty message ends the loop whatever retVal is. A non-empty message is
                // logged, and the loop repeats only for the VFPoledb case after a successful
                // download.
                if (GlobalClass.IsBlankEmptyNull(errMsg)) { break; }
                GlobalClass.WriteLog(errMsg, LogType.Error, "");
            } while (errMsg == "VFPoledb is not installed!" && GlobalClass.DownloadVFPOLEDB());
            if (retVal == 1)
            {
                //Log Cleaner ==> Current Location
                if (File.Exists("msync.log")) { if ((new FileInfo("msync.log").Length / 1048576) > 10) { File.Delete("msync.log"); } }
                //Log Cleaner ==> Company Location
                if (File.Exists(Path.Combine(cmpPath, "msync.log"))) { if ((new FileInfo(Path.Combine(cmpPath, "msync.log")).Length / 1048576) > 10) { File.Delete(Path.Combine(cmpPath, "msync.log")); } }
                // The caller's cmpName is written into the setup before StartFileSync runs.
                shFile._sSetup.CompanyName = cmpName;
                retVal = shFile.StartFileSync();
            }
            shFile = null;
            return retVal;
        }

        /// <summary>
        /// Opens the status dialog only while at least one sync is running. The flag goes to the
        /// form unchanged.
        /// </summary>
        public void SyncStatus(bool flag_for_server = false)
        {
            if (shWifi != null || shWeb != null)
            {
                using (frmStatus ss = new frmStatus(this, flag_for_server))
                {
                    ss.ShowDialog();
                    ss.Dispose();
                }
            }
        }

        /// <summary>
        /// A missing company folder only sets GlobalClass._lastError and returns without logging.
        /// Validation runs on a temporary handler rather than shWeb, so the invoice and expense
        /// dialog can open whether or not sync is running. On failure the message goes to the
        /// company log.
        /// </summary>
        public void SetInvExpense(string cmpPath, string cmpYr, string yearList)
        {
            try
            {
                if (!System.IO.Directory.Exists(cmpPath))
                { GlobalClass._lastError = "Company path not found (" + cmpPath + ")!"; return; }
                string errMsg = "";
                Class.SyncHandler shFile = new Class.SyncHandler(cmpPath, cmpYr, yearList, "", this, "-999999");
                if (shFile.ISWebSyncValied(ref errMsg) ? true : false)
                {
                    using (frmInvExpense objInvExp = new frmInvExpense(shFile._sSetup))
                    {
                        objInvExp.BringToFront();
                        objInvExp.ShowDialog();
                        objInvExp.Dispose();
                    }
                }
                else { GlobalClass.WriteLog(errMsg, LogType.Error, cmpPath); }
                shFile = null;
            }
            catch (Exception e1) { GlobalClass.WriteLog(e1, LogType.Error, cmpPath); }
        }

        /// <summary>
        /// Refused while web sync runs. The company's local Msync.config receives the new name and
        /// language. When its IsSync value is "1", the name and description are also sent through
        /// CompanyHandler. Exceptions are logged, not rethrown.
        /// </summary>
        public void ChangeCompanyName(string cmpPath, string cmpName, string cmpLangID, string CompanyDesc)
        {
            if (shWeb == null)
            {
                try
                {
                    // The sync URL is fetched only when it is still blank. A failed fetch is
                    // logged and the method carries on.
                    if (GlobalClass.IsBlankEmptyNull(GlobalClass.SYNC_URL))
                    {
                        JalneLia.APIHandler.URLHandler acc = new APIHandler.URLHandler();
                        if (!acc.GetSyncURL("U0009"))
                        {
                            GlobalClass.WriteLog("Web URL not found!", LogType.Error, "");
                        }
                        else { GlobalClass.WriteLog("Web URL:" + GlobalClass.SYNC_URL, LogType.MR, ""); }
                    }

                    // The shared config path comes from MR.objSyncMain.miraclePath, not from this
                    // instance's miraclePath. Both config files must exist, or nothing is changed.
                    if (File.Exists(Path.Combine(MR.objSyncMain.miraclePath, "sdata", "Msync.config")) && File.Exists(Path.Combine(cmpPath, "Msync.config")))
                    {
                        DataSet reg = new DataSet();
                        reg.ReadXml(Path.Combine(MR.objSyncMain.miraclePath, "sdata", "Msync.config"));
                        if (reg.Tables.Count > 0 && reg.Tables[0].Rows.Count > 0)
                        {
                            // Only the first row of the shared config is read later, to supply
                            // NodeID.
                            DataTable dt = reg.Tables.Count > 0 ? reg.Tables[0].Copy() : null;
                            DataSet ds = new DataSet();
                            ds.ReadXml(Path.Combine(cmpPath, "Msync.config"));
                            DataTable dtLocal = ds.Tables.Count > 0 ? ds.Tables[0].Copy() : null;
                            // The name and language are edited only when the company config has
                            // exactly one row. A config with a different row count is rewritten
                            // below without changes.
                            if (dtLocal != null && dtLocal.Rows.Count == 1)
                            {
                                dtLocal.Rows[0]["CompanyName"] = cmpName;
                                dtLocal.Rows[0]["CompanyLangId"] = cmpLangID;
                                // The server update runs only when IsSync is "1". The local name
                                // and language change is written in either case.
                                if (dtLocal.Rows[0]["IsSync"].ToString() == "1")
                                {
                                    JalneLia.Model.Company objCmp = new JalneLia.Model.Company();
                                    objCmp.CompanyGuid = dtLocal.Rows[0]["CompanyGuid"].ToString();
                                    // Only the copy sent to the server is converted for language
                                    // "01"; the local config keeps the unconverted cmpName.
                                    if (cmpLangID == "01")
                                    {
                                        Class.UniCodeProcessHandler objEG = new Class.UniCodeProcessHandler();
                                        objCmp.CompanyName = objEG.ConvertUniCodeChar(cmpName);
                                        objCmp.Description = objEG.ConvertUniCodeChar(CompanyDesc);
                                    }
                                    else
                                    {
                                        objCmp.CompanyName = cmpName;
                                        objCmp.Description = CompanyDesc;
                                    }

                                    objCmp.CompanyLangId = cmpLangID;
                                    objCmp.NodeId = dt.Rows[0]["NodeID"].ToString();
                                    objCmp.SyncDisplayId = dtLocal.Rows[0]["SyncDisplayID"].ToString();
                                    JalneLia.Class.SyncConfig syncConfigCls;
                                    JalneLia.APIHandler.CompanyHandler ch = new APIHandler.CompanyHandler();
                                    ch.CmpPath = cmpPath;
                                    syncConfigCls = new JalneLia.Class.SyncConfig();
                                    syncConfigCls.ReadConfig(miraclePath, cmpPath, "");
                                    // objCmp is passed by ref so that ReadCompanyInfo can fill its
                                    // remaining fields from the company database, using the
                                    // version number from the freshly read config.
                                    GlobalClass.ReadCompanyInfo(new DbHandler(cmpPath), ref objCmp, syncConfigCls.MiracleVersionNo);

                                    // The update call is the action handed to FrmWait. It is
                                    // skipped when SyncDisplayId is blank.
                                    using (FrmWait f = new FrmWait("Please Wait...", "Updating Company Detail.", WaitImages.FacebookWait, () =>
                                    {
                                        if (!GlobalClass.IsBlankEmptyNull(objCmp.SyncDisplayId))
                                        {
                                            ch.UpdateRegisterDetil(objCmp);
                                        }
                                    }))
                                    {
                                        f.ShowDialog();
                                    }
                                }
                            }
                            dtLocal.AcceptChanges();
                            // The file is deleted and rewritten from dtLocal alone, so only the
                            // first table of the original config file is written back.
                            File.Delete(Path.Combine(cmpPath, "Msync.config"));
                            dtLocal.WriteXml(Path.Combine(cmpPath, "Msync.config"));
                            dtLocal.Dispose();
                        }
                    }
                }
                catch (Exception e1) { GlobalClass.WriteLog(e1, LogType.MR, ""); }
            }
            else { GlobalClass.WriteLog("Sync already running!", LogType.MR, ""); }
        }

        /// <summary>
        /// Borrows the shWeb field to validate the company and load its years, replaces the
        /// server's year list for the SyncID, then calls StopWebSync. StopWebSync clears shWeb and
        /// may close the tray. The method is refused while web sync is running. On failed
        /// validation shWeb is cleared; on an exception, StopWebSync does the clearing.
        /// </summary>
        public void RegisterYear(string cmpPath, string cmpYr, string yearList)
        {
            if (GlobalClass.IsBlankEmptyNull(GlobalClass.SYNC_URL))
            {
                JalneLia.APIHandler.URLHandler acc = new APIHandler.URLHandler();
                if (!acc.GetSyncURL("U0009"))
                {
                    GlobalClass.WriteLog("Web URL not found!", LogType.Error, "");
                }
                else { GlobalClass.WriteLog("Web URL:" + GlobalClass.SYNC_URL, LogType.MR, ""); }
            }
            if (shWeb == null)
            {
                try
                {
                    shWeb = new JalneLia.Class.SyncHandler(cmpPath, cmpYr, yearList, "", this, "-999999");
                    string errMsg = "";
                    int retVal = shWeb.ISWebSyncValied(ref errMsg) ? 1 : 0;
                    if (!GlobalClass.IsBlankEmptyNull(errMsg)) { GlobalClass.WriteLog(errMsg, LogType.MR, cmpPath); }
                    if (retVal == 1)
                    {
                        shWeb._sSetup.FillYears(yearList);
                        APIHandler.CompanyHandler ch = new APIHandler.CompanyHandler();
                        ch.CmpPath = cmpPath;
                        // The existing year registrations for this SyncID are deleted before each
                        // year from yearList is registered again.
                        ch.DeleteSyncYears(shWeb._sSetup.SyncID);
                        JalneLia.Model.RegisterYear objReg = null;
                        foreach (AxMRDLLST91.MSync.Year yrTmp in shWeb._sSetup.Years)
                        {
                            objReg = new JalneLia.Model.RegisterYear();
                            objReg.SyncId = shWeb._sSetup.SyncID; objReg.NodeId = shWeb._sSetup.NodeID;
                            // int.Parse throws on a non-numeric year number; the catch then calls
                            // StopWebSync so shWeb is cleared.
                            objReg.Year = int.Parse(yrTmp._yearNo);
                            // Dates are sent as yyyy-MM-dd strings.
                            if (yrTmp._fStartDate != null) objReg.StartDate = yrTmp._fStartDate.Value.ToString("yyyy-MM-dd");
                            if (yrTmp._fEndDate != null) objReg.EndDate = yrTmp._fEndDate.Value.ToString("yyyy-MM-dd");
                            // A year is registered only when neither date string is empty.
                            if (objReg.StartDate != "" && objReg.EndDate != "")
                            { ch.RegisterSyncYears(objReg); }
                        }
                        StopWebSync();
                    }
                    else { shWeb = null; }
                }
                catch (Exception e1)
                { GlobalClass.WriteLog(e1, LogType.MR, cmpPath); StopWebSync(); }
            }
            else { GlobalClass.WriteLog("Sync already running!", LogType.MR, cmpPath); }
        }

        /// <summary>
        /// A null rights string becomes empty. The config is built with the year list and a
        /// CompanySetup whose third LoadSetup argument is true only when MR.MCopyType equals "SF".
        /// The rights dialog opens only when SWeb is set, and dtOwnerUse is then reloaded from the
        /// ReportUSER store after it closes.
        /// </summary>
        public void WebRights(string cmpPath, string cmpYr, string yearList, string WebRights = null)
        {
            if (WebRights == null) { WebRights = ""; }
            try
            {
                if (!System.IO.Directory.Exists(cmpPath))
                { GlobalClass._lastError = "Company path not found (" + cmpPath + ")!"; return; }
                CheckMiracleFiles(Path.Combine(cmpPath, "YR" + cmpYr));
                Class.SyncConfig sCfg = new Class.SyncConfig();
                sCfg.ReadConfig(miraclePath, cmpPath, cmpYr);
                sCfg.YearsString = yearList;
                Class.CompanySetup cs = new JalneLia.Class.CompanySetup(cmpYr);
                cs.LoadSetup(new DbHandler(cmpPath), miraclePath, MR.MCopyType != null && MR.MCopyType.Equals("SF"));
                sCfg._mSetup = cs;
                if (sCfg.SWeb)
                {
                    using (frmUserRights objUR = new frmUserRights(sCfg, WebRights, this))
                    {
                        objUR.BringToFront();
                        objUR.ShowDialog();
                        objUR.Dispose();
                    }
                    FillUserTable(cmpPath, ref dtOwnerUse, GlobalClass.FetchStoreFileName(StoreFile.ReportUSER));
                }
                sCfg = null;
            }
            catch (Exception e1) { GlobalClass.WriteLog(e1, LogType.Error, cmpPath); }
        }

        /// <summary>
        /// Works only while web sync runs and its um member is set. CanReadANDR02 is set before
        /// anything else, so it stays true even if the upload then throws. ForceUpload runs even
        /// when no data is pending. The message box is skipped when the call comes from the
        /// utility, and Rm starts only when the ANDROIDIOS setup flag is set.
        /// </summary>
        public void ForceSyncWeb(bool IsFromUtility = false)
        {
            if (shWeb != null)
            {
                try
                {
                    CanReadANDR02 = true;
                    if (shWeb.um != null)
                    {
                        string Msg="";
                        if (shWeb.um.GetPendingCount()==0)
                        {
                            Msg = "No data found for upload.";
                        }
                        else
                        {
                            Msg = "Force synchronization started.";
                        }
                        if(!IsFromUtility)
                            MessageBox.Show(Msg, "Force Synchronization.", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        shWeb.um.ForceUpload();
                        if (shWeb._sSetup._mSetup.ANDROIDIOS) { shWeb.Rm.Start(); }
                    }
                }
                catch (Exception e1) { GlobalClass.WriteLog(e1, LogType.Error, shWeb._sSetup.CompanyPath); }
            }
        }
        /// <summary>
        /// Requires running web sync and the IsPribevan setup flag; without the flag it returns
        /// with no message.
        /// </summary>
        public void UploadCompanyCatalog()
        {
            // Without running web sync, or with um unset, only a message box is shown.
            if (shWeb!=null)
            {
                try
                {
                    if (shWeb.um != null)
                    {
                        if (!shWeb._sSetup._mSetup.IsPribevan) return;
                        OpenFileDialog objFileBrowse = new OpenFileDialog();
                        objFileBrowse.Title = "Catalog Upload";
                        objFileBrowse.Filter = "PDF File |*.pdf";
                        if (objFileBrowse.ShowDialog() == DialogResult.OK)
                        {
                            string PktFileName = objFileBrowse.FileName.ToString();
                            APIHandler.UploadHandler uh = new APIHandler.UploadHandler();
                            uh.CmpPath = shWeb._sSetup.CompanyPath;
                            JalneLia.Model.PROP_Uploading objU = new JalneLia.Model.PROP_Uploading();
                            // The uploaded name is the sync display id plus the chosen file's
                            // extension, for example "X" + ".pdf" gives "X.pdf".
                            objU.FileName = shWeb._sSetup.SyncDisplayID + Path.GetExtension(objFileBrowse.FileName.ToString());
                            objU.NodeID = shWeb._sSetup.NodeID;
                            objU.SyncID = shWeb._sSetup.SyncID;
                            objU.YearNo = shWeb._sSetup.CurrentYear;
                            objU.Vinfo = "";
                            objU.PacketType = "CATALOG";
                            objU.VoucherType = "CA";
                            objU.TBL = "CATALOG";
                            objU.Tnode = " ";
                            objU.Device = "";
                            // The SHA1 field receives GetHasValue's result for the selected file.
                            objU.SHA1 = GlobalClass.GetHasValue(objFileBrowse.FileName.ToString());
                            objU.CompanyGuid = shWeb._sSetup.CompanyGuid;
                            objU.Action = 'A';
                            // This replaces the earlier "CA", so the packet is sent with
                            // VoucherType "CATALOG".
                            objU.VoucherType = "CATALOG";
                            objU.NoOfRecords = 0;
                            objU.AppName = Path.GetExtension(objFileBrowse.FileName.ToString());
                            string resultMsg = "";
                            using (FrmWait f = new FrmWait("File Uploading...", "", WaitImages.FacebookWait, () =>
                            {
                                uh.Uploading(objU, PktFileName, ref resultMsg);
                            }))
                            {
                                f.ShowDialog();
                            }
                            // Only the exact text "Success" counts as a successful upload.
                            if (resultMsg=="Success")
                            {
                                MessageBox.Show("File Uploded.", "Catalog Upload");
                            }
                            else
                            {
                                MessageBox.Show("Error While Catalog Uploded.", "Catalog Upload");
                            }
                        }
                    }
                    else {
                        MessageBox.Show("Please Check UM Is Blank.", "Miracle");
                    }
                }
                catch (Exception e1) { GlobalClass.WriteLog(e1, LogType.Error, shWeb._sSetup.CompanyPath); }
            }
            else {
                MessageBox.Show("Please first start Mobile synchronisation.", "Miracle");
            }
        }
        /// <summary>
        /// IsActiveNodeExist ends false when the returned table has an "Error" column or holds no
        /// row with STATUS 'A', and true otherwise.
        /// </summary>
        public void CheckActiveNodeExists(JalneLia.Model.VerifyCompany objVerify, string CompanyPath)
        {
            IsActiveNodeExist = true;
            APIHandler.CompanyHandler ch = new APIHandler.CompanyHandler();
            ch.CmpPath = CompanyPath;
            System.Data.DataTable dtCheckActiveNode = ch.GetActiveNodes(objVerify);
            if (dtCheckActiveNode.Columns.Contains("Error"))
            {
                IsActiveNodeExist = false;
                return;
            }
            // The filter and ToTable together keep only the active rows for the count below.
            dtCheckActiveNode.DefaultView.RowFilter = "STATUS='A'";
            dtCheckActiveNode = dtCheckActiveNode.DefaultView.ToTable();
            if (dtCheckActiveNode.Rows.Count == 0)
            {
                IsActiveNodeExist = false;
                return;
            }
            IsActiveNodeExist = true;
        }

        /// <summary>
        /// Stores VerifysyncRegistration's result in IsSyncIDVerify so other code can read it.
        /// </summary>
        public void VerifySyncID(JalneLia.Model.VerifyCompany objVerify, string CompanyPath)
        {
            APIHandler.CompanyHandler ch = new APIHandler.CompanyHandler();
            ch.CmpPath = CompanyPath;
            IsSyncIDVerify = ch.VerifysyncRegistration(objVerify);            
        }
        /// <summary>
        /// Sets app user rights: AppCode "C" for the consumer app, "S" for the sales app. The
        /// checks run in this order: company folder, customer id, the consumer order requirement,
        /// SWeb, the matching app-rights flag, then the invoice type when _SSInvReq is set. Any
        /// other AppCode does nothing after the SWeb check. Exceptions are logged.
        /// </summary>
        public void SetAppRights_MS92(string AppCode, string cmpPath, string cmpYr, string yearList, bool IsSpecificAccount, bool IsSpecificProduct, bool SolnoRio = false, bool LRGIMG = false, bool ANDRPLST = false, bool ConRpt = false)
        {
            try
            {
                if (!System.IO.Directory.Exists(cmpPath))
                { GlobalClass._lastError = "Company path not found (" + cmpPath + ")!"; return; }

                DbHandler db = new DbHandler(cmpPath);
                Class.CompanySetup cs = new JalneLia.Class.CompanySetup(cmpYr);
                Class.SyncConfig sCfg = new Class.SyncConfig();
                sCfg.ReadConfig(miraclePath, cmpPath, cmpYr);
                sCfg.YearsString = yearList;
                cs.LoadSetup(db, miraclePath, sCfg.SapphireCopy);
                sCfg._mSetup = cs;
                // An empty customer id, or "0", stops the method with a message box.
                if (string.IsNullOrEmpty(sCfg.CustomerID) || sCfg.CustomerID == "0")
                {
                    MessageBox.Show("CUSTOMERID IS NOT VALIED!","Miracle");
                    return;
                }
                // The consumer app requires the _GE000133 setup flag; the message tells where to
                // enable it.
                if (AppCode == "C" && !sCfg._mSetup._GE000133)
                {
                    MessageBox.Show("Order Required for Consumer App." + Environment.NewLine + "Setup -> Company Setup -> Advance setup -> Order Required","Miracle");
                    return;
                }
                if (sCfg.SWeb)
                {
                    if ((AppCode == "S" && sCfg.IsSalesAppRights) || (AppCode == "C" && sCfg.IsConsumerAppRights))
                    {
                        if (sCfg._mSetup._SSInvReq)
                        {
                            Class.MDataStructure mstr = new Class.MDataStructure();
                            mstr.FillGstExp_InvDetail(sCfg);
                            if (mstr._GstInvoice == null) { System.Windows.Forms.MessageBox.Show("Please First Select Invoice Type.\n\r Utility -> Android/IOS Sync. -> Invoice Type/Expense", "Invoice Type", MessageBoxButtons.OK); return; }
                        }
                        // These static settings on LorbeDor.MS.CompanySetup are assigned before
                        // SetUserRights, which receives none of them as arguments.
                        LorbeDor.MS.CompanySetup.DualStockReq = MR.DualStock;
                        LorbeDor.MS.CompanySetup.SollaRo = MR.SOLLARO;
                        LorbeDor.MS.CompanySetup.ANDRPLST = MR.ANDRPLST;
                        LorbeDor.MS.CompanySetup.SyncDisplayID = sCfg.SyncDisplayID;
                        // The voucher-series flag follows AppCode. _RG000080 and _RG000081 are
                        // passed as booleans that are true only for "Y".
                        bool _Retval = LorbeDor.MS.SetUserRights(sCfg.CustomerID, cmpPath, sCfg.NodeID, sCfg.SyncID, sCfg.CurrentYear, sCfg._mSetup._GE000133, sCfg._mSetup._GE000132, AppCode, AppCode == "C" ? sCfg.IsConsumerVoucherSeries : sCfg.IsSalesVoucherSeries, IsSpecificAccount, IsSpecificProduct, cs._RG000080 == "Y", cs._RG000081 == "Y", SolnoRio, LRGIMG, ANDRPLST, ConRpt);
                        // Only a false flag takes the returned value, so a flag that is already
                        // true stays true.
                        if (!CanReadANDR02) { CanReadANDR02 = _Retval; }
                        if (AppCode == "C") { FillUserTable(cmpPath, ref dtConsumarAppUser, GlobalClass.FetchStoreFileName(StoreFile.ConsumerUSER)); }
                        else { FillUserTable(cmpPath, ref dtSalesUser, GlobalClass.FetchStoreFileName(StoreFile.SalesmanUSER)); }
                        // The group filter is copied back into MR after SetUserRights has run.
                        MR.Con_Group_Filter = LorbeDor.MS.CompanySetup.Con_Group_Filter;
                    }
                }
            }
            catch (Exception e1) { GlobalClass.WriteLog(e1, LogType.Error, cmpPath); }
        }
        /// <summary>
        /// dt is replaced with a new empty table first, so a missing store file yields an empty
        /// table, never null or the old contents. The store is decrypted into tmp_FileName in the
        /// same folder and only its first table is kept. An exception from ReadXml reaches the
        /// caller and leaves the temporary file in place.
        /// </summary>
        public void FillUserTable(string cmpPath, ref DataTable dt, string FileName)
        {
            dt = new DataTable();
            string xmlTargetFilepath = Path.Combine(cmpPath, "tmp_" + FileName);
            string srcPath = Path.Combine(cmpPath, FileName);
            if (File.Exists(srcPath))
            {
                Class.EncrDecrHandler obj = new Class.EncrDecrHandler(cmpPath);
                obj.WFA_DecryptFile(srcPath, xmlTargetFilepath, obj.EncryKey);
                DataSet ds = new DataSet();
                ds.ReadXml(xmlTargetFilepath);
                if (ds.Tables.Count > 0) { dt = ds.Tables[0].Copy(); }
                if (File.Exists(xmlTargetFilepath)) { File.Delete(xmlTargetFilepath); }
            }
        }

        /// <summary>
        /// Same decrypt-and-read steps as FillUserTable, but returns the whole DataSet, which is
        /// empty when the store file is missing.
        /// </summary>
        public DataSet FillSpecificSelectionDetail(string _CompanyPath, string FileName)
        {
            string xmlTargetFilepath = Path.Combine(_CompanyPath, "tmp_" + FileName);
            string srcPath = Path.Combine(_CompanyPath, FileName);
            DataSet ds = new DataSet();
            if (File.Exists(srcPath))
            {
                Class.EncrDecrHandler obj = new Class.EncrDecrHandler(_CompanyPath);
                obj.WFA_DecryptFile(srcPath, xmlTargetFilepath, obj.EncryKey);
                ds.ReadXml(xmlTargetFilepath);
                if (File.Exists(xmlTargetFilepath)) { File.Delete(xmlTargetFilepath); }
            }
            return ds;
        }

        /// <summary>
        /// Writes the counterpart of FillUserTable's format: plain XML into tmp_FileName, encrypted
        /// into FileName, then the temporary file is deleted. The old store is deleted first, so an
        /// empty table leaves no file at all, and a later FillUserTable returns an empty table.
        /// </summary>
        public void GenerateAppUser(string cmpPath, DataTable dt, string FileName)
        {
            string xmlTargetFilepath = Path.Combine(cmpPath, "tmp_" + FileName);
            string srcPath = Path.Combine(cmpPath, FileName);
            if (File.Exists(srcPath)) { File.Delete(srcPath); }
            if (dt.Rows.Count <= 0) { return; }
            dt.WriteXml(xmlTargetFilepath);
            Class.EncrDecrHandler obj = new Class.EncrDecrHandler(cmpPath);
            obj.WFA_EncryptFile(xmlTargetFilepath, srcPath, obj.EncryKey);
            if (File.Exists(xmlTargetFilepath)) { File.Delete(xmlTargetFilepath); }
        }

        /// <summary>
        /// Creates and displays the icon only once. Later calls ignore their flags until CloseTray
        /// has cleared trIcon.
        /// </summary>
        public void ShowTray(bool _ISWeb, bool _ISWifi)
        {
            if (trIcon == null)
            {
                trIcon = new Tray.TrayIcon(_ISWeb, _ISWifi, this);
                trIcon.Display();
            }
        }

        public void CloseTray()
        {
            if (trIcon != null)
            {
                trIcon.Dispose();
                trIcon = null;
            }
        }

        /// <summary>
        /// Creates the tray icon when none exists, then sets its hover text; the flags matter only
        /// for that creation.
        /// </summary>
        public void UpdateTrayIconText(string txt, bool _ISWeb, bool _ISWifi)
        {
            if (GUIRequired)
            {
                if (trIcon == null) { ShowTray(_ISWeb, _ISWifi); }
                trIcon.ni.Text = txt;
            }
        }

        /// <summary>
        /// Unlike UpdateTrayIconText, this never creates the icon; with no icon it does nothing.
        /// </summary>
        public void ShowBallonTip(int mSecTOut, string titleText, string infomsg, ToolTipIcon tico)
        {
            if (GUIRequired && trIcon != null)
            {
                trIcon.ni.ShowBalloonTip(mSecTOut, titleText, infomsg, tico);
            }
        }

        #region "Miracle Logical Functions"

        /// <summary>
        /// Appends CSV lines of timestamp, user, item and status to JalneLia.csv in the dated log
        /// folder. A missing year folder or a missing FILEWATCHER.TXT produces one NOT FOUND line
        /// and ends the check. Otherwise each comma-separated name is checked as name + ".dbf" in
        /// yrPath, untrimmed, so "A, B" checks "A.dbf" and " B.dbf".
        /// </summary>
        private void CheckMiracleFiles(string yrPath)
        {
            if (!Directory.Exists(yrPath))
            { WriteLog(DateTime.Now.ToString() + "," + Environment.UserName + ",YRPATH : " + yrPath + ",NOT FOUND", "JalneLia.csv"); return; }
            // A relative path, so FILEWATCHER.TXT is read from the process's working directory,
            // not from miraclePath.
            if (!File.Exists("FILEWATCHER.TXT"))
            { WriteLog(DateTime.Now.ToString() + "," + Environment.UserName + ",FILEWATCHER.TXT,NOT FOUND", "JalneLia.csv"); return; }
            string[] MFiles = File.ReadAllText("FILEWATCHER.TXT").Split(',');
            string status = "";
            foreach (string sfn in MFiles)
            {
                if (!File.Exists(Path.Combine(yrPath, sfn + ".dbf"))) { status = "NOT FOUND"; }
                else { status = "FOUND"; }
                WriteLog(DateTime.Now.ToString() + "," + Environment.UserName + "," + sfn + "," + status, "JalneLia.csv");
            }
        }

        /// <summary>
        /// Opens the file for append, creating it if needed. Every exception is swallowed, so
        /// logging never interrupts a sync start or stop.
        /// </summary>
        private void WriteLog(string ldata, string filename)
        {
            try
            {
                string logPath = GetLogPath();
                using (System.IO.StreamWriter _LW = System.IO.File.AppendText(System.IO.Path.Combine(logPath, filename)))
                { _LW.WriteLine(ldata); _LW.Close(); }
            }
            catch { }
        }

        /// <summary>
        /// Builds StartupPath\DLLLog\year\month\day and creates each level. Month and day have no
        /// leading zeros, so the third month is folder "3", not "03".
        /// </summary>
        private string GetLogPath()
        {
            string path = Path.Combine(System.Windows.Forms.Application.StartupPath, "DLLLog");
            CreateDirectory(path);
            path = Path.Combine(path, DateTime.Now.Year.ToString());
            CreateDirectory(path);
            path = Path.Combine(path, DateTime.Now.Month.ToString());
            CreateDirectory(path);
            path = Path.Combine(path, DateTime.Now.Day.ToString());
            CreateDirectory(path);
            return path;
        }

        private void CreateDirectory(string DirectoryPath)
        {
            if (!(Directory.Exists(DirectoryPath)))
            { Directory.CreateDirectory(DirectoryPath); }
        }
        #endregion

        #region "Subscription Check"
        /// <summary>
        /// When no check is needed, the result is true but errMsg is still set to "Not Required To
        /// Check AMC.", so a caller cannot treat any non-empty message as a failure. A server error
        /// or an expired term returns false; AMCType "W" reports Warranty and any other type
        /// reports Subscription. The result is also stored in IsSubscriptionOK.
        /// </summary>
        public bool CheckSubscription(string _CustomerID, ref string errMsg)
        {
            bool retVal = true;
            if (GlobalClass.ISNeedToCheckAMC(_CustomerID))
            {
                AxMRDLLST91.AMCParams a = AxMRDLLST91.MR.AmcExpired();
                if (a.IsError)
                {
                    errMsg = "Server error occured while checking subscription";
                    retVal = false;
                }
                else if (a.IsAMCExpired)
                {
                    errMsg = "Software " + (a.AMCType == "W" ? "Warranty" : "Subscription") + " is Expired!";
                    retVal = false;
                }
                a = null;
            }
            else
            {
                errMsg = "Not Required To Check AMC.";
            }
            IsSubscriptionOK = retVal;
            return retVal;
        }
        #endregion
    }
}
