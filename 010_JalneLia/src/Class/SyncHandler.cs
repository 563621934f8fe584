/*
 * Validates a company folder and its configuration for web, wifi or file synchronisation, builds a
 * SyncConfig holding the loaded company setup and data structure, and then starts or stops the
 * background managers or exports a zip. Each validation method runs the same pipeline: check the
 * company and year folders, open the database, read the config, apply mode-specific checks, write
 * language resources, load the setup, decrypt the optional user-field file and load the data
 * structure. One of the validation methods must succeed before Start, StartWeb, StartWifi or
 * StartFileSync, because they read _sSetup and its _mSetup. The shared state is _sSetup plus the
 * manager fields um, Rm and wfm, which the stop methods act on.
 */
using ControlLibrary;
using JalneLia.APIHandler;
using JalneLia.Model;
using JalneLia.Properties;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace JalneLia.Class
{
    public class SyncHandler
    {

        /// <summary>
        /// Replaced with a new SyncConfig by every validation call and null until one runs; Start
        /// checks for null, but StartWeb, StartWifi and StartFileSync read it directly.
        /// </summary>
        public SyncConfig _sSetup;
        /// <summary>
        /// Created by StartWeb and StartWifi and stopped by StopWeb and StopWifi; StopWifi clears
        /// wfm, while StopWeb keeps um and Rm assigned after stopping them.
        /// </summary>
        public UploadManager um;
        public RequestManager Rm;
        public WifiManager wfm;
        /// <summary>
        /// Supplies miraclePath and the tray icon update, and is handed to every manager and export
        /// handler.
        /// </summary>
        private msyncMain objMsync;
        public string _cmpPath = "";
        private string _yrNo = "";
        private string _yrList = "";
        public string _cmpStcode = "";
        private List<string> HelpFields;
        /// <summary>
        /// The value "-999999" switches off the customer ID match in web and wifi validation.
        /// </summary>
        public string paraCustomerID = string.Empty;
        /// <summary>
        /// Only ISWebSyncValied copies this into the config, so it must be set before that call; a
        /// value containing "SF" turns on SapphireCopy.
        /// </summary>
        public string MiracleCopyType = "SD";

        /// <summary>
        /// Only stores the arguments; no file or database work happens until a validation method
        /// runs.
        /// </summary>
        public SyncHandler(string cmpPath, string yrNo, string yrList, string cmpStcode, msyncMain _objMsync,string _CustomerID)
        {
            _cmpPath = cmpPath;
            _yrNo = yrNo;
            _yrList = yrList;
            _cmpStcode = cmpStcode;
            paraCustomerID = _CustomerID;
            objMsync = _objMsync;
            HelpFields = new List<string>();
        }

        /// <summary>
        /// Each failed check sets _validationError and returns false; on success _sSetup holds the
        /// setup, the data structure and the year list.
        /// </summary>
        public bool ISWebSyncValied(ref string _validationError)
        {
            try
            {
                // Configuration....
                if (!Directory.Exists(_cmpPath))
                {
                    _validationError = "Company path not found (" + _cmpPath + ")!";
                    return false;
                }
                if (!Directory.Exists(Path.Combine(_cmpPath, "YR" + _yrNo)))
                {
                    _validationError = "Company year path not found (" + Path.Combine(_cmpPath, "YR" + _yrNo) + ")!";
                    return false;
                }
                // The database handler is opened on the company path, and a failed connection is
                // reported as the provider not being installed.
                DbHandler clsDb = new DbHandler(_cmpPath);
                if (!clsDb.isConnected)
                {
                    _validationError = "VFPoledb is not installed!";
                    return false;
                }

                // A fresh config replaces any earlier one, and the copy type is set on it before
                // ReadConfig runs.
                _sSetup = new SyncConfig();
                _sSetup.MiracleCopyType = MiracleCopyType;
                // For example "SD" gives false, "SF" gives true, and null gives false.
                _sSetup.SapphireCopy = MiracleCopyType != null && MiracleCopyType.Contains("SF") ? true : false;

                _sSetup.ReadConfig(objMsync.miraclePath, _cmpPath, _yrNo);

                // An empty or "0" customer ID is rejected; otherwise it must equal paraCustomerID
                // unless that is "-999999". For example config "123" with parameter "456" fails,
                // while parameter "-999999" passes.
                if (string.IsNullOrEmpty(_sSetup.CustomerID) || _sSetup.CustomerID == "0")
                {
                    _validationError = "CUSTOMERID IS NOT VALIED!";
                    return false;
                }
                else
                {
                    if (_sSetup.CustomerID != paraCustomerID && paraCustomerID != "-999999")
                    {
                        _validationError = "CUSTOMERID IS NOT VALIED!";
                        return false;
                    }
                }

                // Only rejects when web sync is on but IsSync is off; with SWeb false this check
                // passes.
                if (_sSetup.SWeb && !_sSetup.IsSync)
                {
                    _validationError = "Sync is not activated!";
                    return false;
                }
                // Any language other than "02" needs the language map table; an existing file is
                // left untouched.
                if (_sSetup.CompanyLangId != "02")
                {
                    if (!File.Exists(Path.Combine(_cmpPath, "RKITLANGMAP.dbf")))
                    {
                        File.WriteAllBytes(Path.Combine(_cmpPath, "RKITLANGMAP.dbf"), Resources.RKITLANGMAP);
                    }
                }
                // For "01" the file is deleted first, so the embedded resource is rewritten on
                // every call; for "03" it is written only when missing.
                if (_sSetup.CompanyLangId == "01")
                {
                    File.Delete(Path.Combine(_cmpPath, "ctag01.fxp"));
                    if (!File.Exists(Path.Combine(_cmpPath, "ctag01.fxp")))
                    {
                        File.WriteAllBytes(Path.Combine(_cmpPath, "ctag01.fxp"), Resources.ctag01);
                    }
                }
                else if (_sSetup.CompanyLangId == "03")
                {
                    if (!File.Exists(Path.Combine(_cmpPath, "ctag03.fxp")))
                    {
                        File.WriteAllBytes(Path.Combine(_cmpPath, "ctag03.fxp"), Resources.ctag03);
                    }
                }
                // Fill Setup....
                CompanySetup objSetup = new CompanySetup(_sSetup.CurrentYear);
                objSetup.LoadSetup(clsDb, objMsync.miraclePath, _sSetup.SapphireCopy);
                // Assigned after LoadSetup, so the state code from the constructor is what the
                // setup ends up holding.
                objSetup.CompanyGSTStateCode = _cmpStcode;
                _sSetup._mSetup = objSetup;

                // Work Out For User Field....
                DataSet ds = new DataSet();
                // The year folder here uses CompanyPath and CurrentYear as ReadConfig left them;
                // this method does not overwrite them from the constructor arguments.
                string UserFildFl = Path.Combine(_sSetup.CompanyPath, "YR" + _sSetup.CurrentYear, GlobalClass.FetchStoreFileName(StoreFile.UserField));
                if (File.Exists(UserFildFl))
                {
                    EncrDecrHandler objEncrDecrHnd = new EncrDecrHandler(_sSetup.CompanyPath);
                    // The user field file is stored encrypted; it is decrypted to a .mir file
                    // beside it, read and then deleted.
                    objEncrDecrHnd.WFA_DecryptFile(UserFildFl, Path.ChangeExtension(UserFildFl, ".mir"), GlobalClass.EncryKey);
                    ds.ReadXml(Path.ChangeExtension(UserFildFl, ".mir"));
                    File.Delete(Path.ChangeExtension(UserFildFl, ".mir"));
                }
                // Fill Data ....
                MDataStructure objStuct = new MDataStructure();
                objStuct.FillGstExp_InvDetail(_sSetup);
                // The GST expense table is added as a copy because a DataTable that already
                // belongs to another DataSet cannot be added to a second one.
                if (objStuct._GstExpense != null) { ds.Tables.Add(objStuct._GstExpense.Copy()); }
                // Null is passed when the DataSet has no tables, that is when there is no
                // user-field file and no GST expense table.
                objStuct.LoadMDataStructure(clsDb, _yrNo, ds.Tables.Count > 0 ? ds : null, _sSetup);
                objStuct.FillFreezDetail(clsDb);
                _sSetup._mStruct = objStuct;
                _sSetup.FillYears(_yrList);
                // The connection is released only on this success path.
                clsDb.conManager.Dispose();
                return true;
            }
            catch (Exception ex)
            {
                // The exception is logged and false returned, with _validationError left as the
                // caller passed it.
                GlobalClass.WriteLog(ex, LogType.Error, _sSetup.CompanyPath);
                return false;
            }
        }

        /// <summary>
        /// Unlike web validation, the caller's GUID, language and company name override the config,
        /// SWifi must be on, and an empty or "0" customer ID is not rejected on its own.
        /// </summary>
        public bool IsWifiSyncValied(ref string _validationError, string _CompanyGuid, string _CompanyLangId, string _cmpName)
        {
            try
            {
                // Configuration....
                if (!Directory.Exists(_cmpPath))
                {
                    _validationError = "Company path not found (" + _cmpPath + ")!";
                    return false;
                }
                if (!Directory.Exists(Path.Combine(_cmpPath, "YR" + _yrNo)))
                {
                    _validationError = "Company year path not found (" + Path.Combine(_cmpPath, "YR" + _yrNo) + ")!";
                    return false;
                }
                DbHandler clsDb = new DbHandler(_cmpPath);
                if (!clsDb.isConnected)
                {
                    _validationError = "VFPoledb is not installed!";
                    return false;
                }
                _sSetup = new SyncConfig();

                _sSetup.ReadConfig(objMsync.miraclePath, _cmpPath, _yrNo);

                // Because these overrides come after ReadConfig, the language checks below use the
                // caller's _CompanyLangId.
                _sSetup.CurrentYear = _yrNo;
                _sSetup.CompanyPath = _cmpPath;
                _sSetup.CompanyGuid = _CompanyGuid;
                _sSetup.CompanyLangId = _CompanyLangId;
                _sSetup.CompanyName = _cmpName;

                // The customer ID is compared only when wifi sync is active, and "-999999" skips
                // the comparison.
                if (!_sSetup.SWifi)
                {
                    _validationError = "Wifi Sync is not activated!";
                    return false;
                }
                else
                {
                    if (_sSetup.CustomerID != paraCustomerID && paraCustomerID != "-999999")
                    {
                        _validationError = "CUSTOMERID IS NOT VALIED!";
                        return false;
                    }
                }

                if (_sSetup.CompanyLangId != "02")
                {
                    if (!File.Exists(Path.Combine(_cmpPath, "RKITLANGMAP.dbf")))
                    {
                        File.WriteAllBytes(Path.Combine(_cmpPath, "RKITLANGMAP.dbf"), Resources.RKITLANGMAP);
                    }
                }
                // As in web validation, "01" rewrites ctag01.fxp every time and "03" writes its
                // file only when missing.
                if (_sSetup.CompanyLangId == "01")
                {
                    File.Delete(Path.Combine(_cmpPath, "ctag01.fxp"));
                    if (!File.Exists(Path.Combine(_cmpPath, "ctag01.fxp")))
                    {
                        File.WriteAllBytes(Path.Combine(_cmpPath, "ctag01.fxp"), Resources.ctag01);
                    }
                }
                else if (_sSetup.CompanyLangId == "03")
                {
                    if (!File.Exists(Path.Combine(_cmpPath, "ctag03.fxp")))
                    {
                        File.WriteAllBytes(Path.Combine(_cmpPath, "ctag03.fxp"), Resources.ctag03);
                    }
                }
                // Fill Setup....
                CompanySetup objSetup = new CompanySetup(_sSetup.CurrentYear);
                // SapphireCopy is not set in this method, so LoadSetup gets whatever value the
                // config holds after ReadConfig.
                objSetup.LoadSetup(clsDb, objMsync.miraclePath, _sSetup.SapphireCopy);
                objSetup.CompanyGSTStateCode = _cmpStcode;
                _sSetup._mSetup = objSetup;
                // Work Out For User Field....
                DataSet ds = new DataSet();
                string UserFildFl = Path.Combine(_sSetup.CompanyPath, "YR" + _sSetup.CurrentYear, GlobalClass.FetchStoreFileName(StoreFile.UserField));
                if (File.Exists(UserFildFl))
                {
                    EncrDecrHandler objEncrDecrHnd = new EncrDecrHandler(_sSetup.CompanyPath);
                    objEncrDecrHnd.WFA_DecryptFile(UserFildFl, Path.ChangeExtension(UserFildFl, ".mir"), GlobalClass.EncryKey);
                    ds.ReadXml(Path.ChangeExtension(UserFildFl, ".mir"));
                    File.Delete(Path.ChangeExtension(UserFildFl, ".mir"));
                }
                // Fill Data ....
                MDataStructure objStuct = new MDataStructure();
                objStuct.FillGstExp_InvDetail(_sSetup);
                if (objStuct._GstExpense != null) { ds.Tables.Add(objStuct._GstExpense.Copy()); }
                objStuct.LoadMDataStructure(clsDb, _yrNo, ds.Tables.Count > 0 ? ds : null, _sSetup);
                objStuct.FillFreezDetail(clsDb);
                _sSetup._mStruct = objStuct;
                _sSetup.FillYears(_yrList);
                clsDb.conManager.Dispose();
                return true;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, LogType.Error, _sSetup.CompanyPath);
                return false;
            }
        }

        /// <summary>
        /// _SyncFor selects the mode: "F" requires SFile, and "W" with SWeb on adds online
        /// registration checks. No customer ID check is done here.
        /// </summary>
        public bool IsFileSyncValied(ref string _validationError, string _SyncFor, string _CompanyGuid = "", string _CompanyLangId = "")
        {
            try
            {
                // Configuration....
                if (!Directory.Exists(_cmpPath))
                {
                    _validationError = "Company path not found (" + _cmpPath + ")!";
                    return false;
                }
                if (!Directory.Exists(Path.Combine(_cmpPath, "YR" + _yrNo)))
                {
                    _validationError = "Company year path not found (" + Path.Combine(_cmpPath, "YR" + _yrNo) + ")!";
                    return false;
                }
                DbHandler clsDb = new DbHandler(_cmpPath);
                if (!clsDb.isConnected)
                {
                    _validationError = "VFPoledb is not installed!";
                    return false;
                }
                _sSetup = new SyncConfig();
                _sSetup.ReadConfig(objMsync.miraclePath, _cmpPath, _yrNo);
                // Any _SyncFor other than "F" skips this check.
                if (_SyncFor == "F" && !_sSetup.SFile)
                {
                    _validationError = "File Sync is not activated!";
                    return false;
                }
                if (_sSetup.CompanyLangId != "02")
                {
                    if (!File.Exists(Path.Combine(_cmpPath, "RKITLANGMAP.dbf")))
                    {
                        File.WriteAllBytes(Path.Combine(_cmpPath, "RKITLANGMAP.dbf"), Resources.RKITLANGMAP);
                    }
                }
                if (_sSetup.CompanyLangId == "01")
                {
                    // Unlike the web and wifi paths, ctag01.fxp is written only when missing and
                    // is not deleted first.
                    if (!File.Exists(Path.Combine(_cmpPath, "ctag01.fxp")))
                    {
                        File.WriteAllBytes(Path.Combine(_cmpPath, "ctag01.fxp"), Resources.ctag01);
                    }
                }
                else if (_sSetup.CompanyLangId == "03")
                {
                    if (!File.Exists(Path.Combine(_cmpPath, "ctag03.fxp")))
                    {
                        File.WriteAllBytes(Path.Combine(_cmpPath, "ctag03.fxp"), Resources.ctag03);
                    }
                }
                // With "W" and SWeb off, the online checks are skipped and loading continues.
                if (_SyncFor == "W" && _sSetup.SWeb)
                {
                    // When no sync URL is cached yet, it is fetched with the code "U0009"; a
                    // failed fetch stops validation.
                    if (GlobalClass.SYNC_URL.IsBlankEmptyNull())
                    {
                        if (!new URLHandler().GetSyncURL("U0009"))
                        {
                            _validationError = "Web URL not found!";
                            return false;
                        }
                    }
                    CompanyHandler objWebBAL = new CompanyHandler();
                    objWebBAL.CmpPath = _cmpPath;

                    VerifyCompany objVeriff = new VerifyCompany();
                    objVeriff.NodeId = _sSetup.NodeID;
                    objVeriff.SyncId = _sSetup.SyncID;
                    // The node and sync IDs read from the config must be confirmed by the server
                    // before the device list is requested.
                    if (!objWebBAL.VerifysyncRegistration(objVeriff))
                    {
                        _validationError = "SyncID verification failed!\r\nPlease retry again.";
                        return false;
                    }
                    DataTable dt = objWebBAL.GetRegisterNode(objVeriff, _sSetup.CurrentYear);
                    // The server reports failure through a column named "Error" in the returned
                    // table.
                    if (dt.Columns.Contains("Error"))
                    {
                        _validationError = "Mobile device not found for data Synchronisation.";
                        return false;
                    }
                    // Only rows with STATUS 'A' are kept, and ToTable copies the filtered view;
                    // zero such rows means no approved device.
                    dt.DefaultView.RowFilter = "STATUS='A'";
                    dt = dt.DefaultView.ToTable();
                    if (dt.Rows.Count == 0)
                    {
                        _validationError = "Approved Mobile device Not fount.";
                        return false;
                    }
                }
                else if (_SyncFor == "F")
                {
                    // These run after the language-resource steps above, so those steps used the
                    // config's language ID; empty default arguments overwrite the config values
                    // with "".
                    _sSetup.CompanyGuid = _CompanyGuid;
                    _sSetup.CompanyLangId = _CompanyLangId;
                }

                // Fill Setup....
                CompanySetup objSetup = new CompanySetup(_sSetup.CurrentYear);
                objSetup.LoadSetup(clsDb, objMsync.miraclePath, _sSetup.SapphireCopy);
                objSetup.CompanyGSTStateCode = _cmpStcode;
                _sSetup._mSetup = objSetup;
                // Work Out For User Field....
                DataSet ds = new DataSet();
                string UserFildFl = Path.Combine(_sSetup.CompanyPath, "YR" + _sSetup.CurrentYear, GlobalClass.FetchStoreFileName(StoreFile.UserField));
                if (File.Exists(UserFildFl))
                {
                    EncrDecrHandler objEncrDecrHnd = new EncrDecrHandler(_sSetup.CompanyPath);
                    objEncrDecrHnd.WFA_DecryptFile(UserFildFl, Path.ChangeExtension(UserFildFl, ".mir"), GlobalClass.EncryKey);
                    ds.ReadXml(Path.ChangeExtension(UserFildFl, ".mir"));
                    File.Delete(Path.ChangeExtension(UserFildFl, ".mir"));
                }
                // Fill Data ....
                MDataStructure objStuct = new MDataStructure();
                objStuct.FillGstExp_InvDetail(_sSetup);
                if (objStuct._GstExpense != null) { ds.Tables.Add(objStuct._GstExpense.Copy()); }
                objStuct.LoadMDataStructure(clsDb, _yrNo, ds.Tables.Count > 0 ? ds : null, _sSetup);
                objStuct.FillFreezDetail(clsDb);
                _sSetup._mStruct = objStuct;
                _sSetup.FillYears(_yrList);
                clsDb.conManager.Dispose();
                return true;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, LogType.Error, _sSetup.CompanyPath);
                return false;
            }
        }

        /// <summary>
        /// Runs only after a successful validation, and only when ServerMethod is set or SyncServer
        /// matches this machine name ignoring case (for example "PC01" against "pc01"). Web and
        /// wifi can both start.
        /// </summary>
        public void Start()
        {
            if (_sSetup != null && (_sSetup.ServerMethod || _sSetup.SyncServer.ToLower() == Environment.MachineName.ToLower()))
            {
                if (_sSetup.SWeb) { StartWeb(); }
                if (_sSetup.SWifi) { StartWifi(); }
            }
        }

        public void StartWeb()
        {
            // The upload manager needs both tables in the year folder; when either is missing it
            // is logged and skipped, but the request manager step below still runs.
            string fl1 = Path.Combine(_sSetup.CompanyPath, "YR" + _sSetup.CurrentYear, "RKANDR02.dbf");
            string fl2 = Path.Combine(_sSetup.CompanyPath, "YR" + _sSetup.CurrentYear, "RKANDR04.dbf");
            if (File.Exists(fl1) && File.Exists(fl2))
            {
                objMsync.UpdateTrayIconText("Miracle", _sSetup.SWeb, _sSetup.SWifi);
                um = new UploadManager(_sSetup, objMsync);
                um.Start();
            }
            else { GlobalClass.WriteLog("Upload Mgr not started : RKANDR02.dbf or RKANDR04.dbf Not Found!", LogType.Error,_sSetup.CompanyPath); }
            // ANDROIDIOS comes from the loaded company setup. When it is off, a running request
            // manager is stopped; when it is on but either table is missing, nothing starts and
            // nothing is logged.
            if (_sSetup._mSetup.ANDROIDIOS)
            {
                if (File.Exists(Path.Combine(objMsync.miraclePath, "sdata", "RKANDR05.dbf")) && File.Exists(Path.Combine(_sSetup.CompanyPath, "YR" + _sSetup.CurrentYear, "rkandr06.dbf")))
                {
                    // The main object's path is used only when the config has none.
                    if (string.IsNullOrEmpty(_sSetup.MiraclePath)) { _sSetup.MiraclePath = objMsync.miraclePath; }
                    Rm = new RequestManager(_sSetup, objMsync);
                    Rm.Start();
                }
            }
            else if (Rm != null)
            { Rm.Stop(); }
        }

        public void StartWifi()
        {
            // Each call creates and starts a new WifiManager and stores it in wfm.
            objMsync.UpdateTrayIconText("Miracle", _sSetup.SWeb, _sSetup.SWifi);
            wfm = new WifiManager(_sSetup, objMsync);
            wfm.Start();
        }

        public void Stop()
        {
            // Web managers are stopped before the wifi manager.
            StopWeb();
            StopWifi();
        }

        public void StopWeb()
        {
            if (um != null) { um.Stop(); }
            if (Rm != null) { Rm.Stop(); }
        }

        public void StopWifi()
        {
            // Clearing wfm means a second call does nothing.
            if (wfm != null)
            {
                wfm.Stop();
                wfm = null;
            }
        }

        /// <summary>
        /// Method to Export Data To Path for File Sync.
        /// </summary>
        /// <returns></returns>
        public int StartFileSync()
        {
            try
            {
                // Returns 1 once a folder was chosen, whether or not the export succeeded; 0 on
                // cancel or when an exception reaches the outer catch.
                using (FolderBrowserDialog objDialog = new FolderBrowserDialog())
                {
                    objDialog.Description = "Select Export Sync. Path";
                    if (objDialog.ShowDialog() == DialogResult.OK)
                    {
                        // The target is <folder>\<CompanyGuid>_<CurrentYear>.zip; for example GUID
                        // "abc" and year "05" give abc_05.zip.
                        string _exportFlpath = Path.Combine(objDialog.SelectedPath, _sSetup.CompanyGuid + "_" + _sSetup.CurrentYear + ".zip");
                        string _tmpPath = "";
                        // The lambda is the work FrmWait performs. It captures _exportFlpath, and
                        // clearing that variable in the catch is how a failure reaches the code
                        // after ShowDialog.
                        using (FrmWait frmWait = new FrmWait("Please Wait...", "Generating File", WaitImages.FacebookWait, () =>
                        {
                            try
                            {
                                GlobalClass.WriteLog("Miracle Version"+_sSetup.MiracleVersionNo , LogType.Info, _sSetup.CompanyPath);
                                DbHandler clsDb = new DbHandler(_sSetup.CompanyPath);
                                ExportHandler objExp = new ExportHandler(_sSetup, clsDb, objMsync, false);
                                // FullPacketRequest fills objExp.UploadFolder with the export. The
                                // _tmpPath it receives by ref is overwritten on the next line with
                                // the zip path inside that folder.
                                objExp.FullPacketRequest(ref _tmpPath, "O", "FILE", true, true, "FILE");
                                _tmpPath = Path.Combine(objExp.UploadFolder, _sSetup.CompanyGuid + "_" + _sSetup.CurrentYear + ".zip");
                                ZipUnzipHandler objext = new ZipUnzipHandler(_sSetup.CompanyPath);
                                objext.ZipFile(objExp.UploadFolder, _tmpPath);
                                if (File.Exists(_tmpPath))
                                {
                                    // File.Delete does not throw when the target is absent, so the
                                    // move always writes a fresh file in the chosen folder.
                                    File.Delete(_exportFlpath);
                                    File.Move(_tmpPath, _exportFlpath);
                                }
                                // A non-recursive Directory.Delete throws if the folder still
                                // holds files, and the catch below then marks the export as
                                // failed.
                                Directory.Delete(objExp.UploadFolder);
                                clsDb.conManager.Dispose();
                                objExp = null;
                                return;
                            }
                            catch (Exception ex)
                            {
                                GlobalClass.WriteLog(ex, LogType.Error, _sSetup.CompanyPath);
                                _exportFlpath = "";
                                return;
                            }
                        }))
                        {
                            // ShowDialog returns once the form closes, and only then is the
                            // captured path checked to decide whether to show the success message.
                            frmWait.ShowDialog();
                            if (_exportFlpath != "")
                            {
                                MessageBox.Show("Export Data Successfully." + Environment.NewLine + "File Path: " + Environment.NewLine + _exportFlpath, "Export", MessageBoxButtons.OK);
                            }
                            return 1;
                        }
                    }
                    else
                    {
                        return 0;
                    }
                }
            }
            catch (Exception ex)
            {
                // Covers failures outside the lambda, such as the dialog or a null _sSetup; the
                // error is logged and 0 returned.
                GlobalClass.WriteLog(ex, LogType.Error, _sSetup.CompanyPath);
                return 0;
            }
        }
    }
}
