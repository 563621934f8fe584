/*
 * Exposes static entry points that a host calls to register a node and companies, start and stop
 * synchronization, and read or change stored setup. Several of these return early when isAuth is
 * false. Setup is read fresh on each call from the "sdata" file under Application.StartupPath
 * through a new SyncConfigHandler. The running sync lives in the shared static sh field: StartSync
 * sets it, StopSync clears it, and the status, force, import-request and unregister calls do
 * nothing while it is null. Most failures are logged through GlobalClass.WriteLog and reported as
 * 0, "" or false.
 */
using IxmeDex.APIHandler;
using IxmeDex.Classes;
using IxmeDex.GUI;
using IxmeDex.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using DSyncRegistration = AxMRDLLST91.MSync.DSyncRegistration;
using DSyncCompanyRegistration = AxMRDLLST91.MSync.DSyncCompanyRegistration;
using frmWait = LorbeDor.frmWait;

namespace IxmeDex
{
    public static class MR
    {
        /// <summary>
        /// RKA compares these two values; akey holds the decrypted answer from the last RKA call.
        /// </summary>
        private static string qkey = "", akey = "";
        /// <summary>
        /// Starts true. RKA is the only other place that assigns it, and it only ever assigns true.
        /// </summary>
        private static bool isAuth = true;

        /// <summary>
        /// Encrypts a freshly generated GUID with GlobalClass.cAuthKey, so each call returns a
        /// different value.
        /// </summary>
        public static string RKQ()
        {
            return Utility.rkEncrypt(Guid.NewGuid().ToString(), GlobalClass.cAuthKey);
        }
        /// <summary>
        /// Decrypts the answer with the same key used by RKQ. A mismatch leaves isAuth unchanged
        /// rather than clearing it.
        /// </summary>
        public static void RKA(string answer)
        {
            akey = Utility.rkDecrypt(answer, GlobalClass.cAuthKey);
            if (qkey == akey)
            {
                isAuth = true;
            }
        }



        #region "-------------------- Trial COde Start -----------------------"
        /// <summary>
        /// Returns whatever GlobalClass last stored; reading it does not reset it.
        /// </summary>
        public static string GetLastError()
        {
            return GlobalClass.LastError;
        }

        //-- 1
        public static int RegisterNode(string custID)
        {
            if(!isAuth)
            {
                return 0;
            }

            // Rejects null, blank and zero IDs; for example " 0 " trims to "0" and is refused with
            // an error box.
            if (string.IsNullOrWhiteSpace(custID) || custID.Trim() == "0")
            {
                MessageBox.Show("Invalid Customer ID " + custID, "M-Sync", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 0;
            }

            try
            {
                SyncConfigHandler sh = new SyncConfigHandler();
                sh.SoftwareSetup(custID);
                // 1 means SoftwareSetup finished without throwing; any exception is logged and
                // falls through to 0.
                return 1;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex);
            }
            return 0;
        }

        //-- 2
        public static int RegisterCompany(string cmpPath, string cmpName, string cmpDesc, string cmpGUID, string cmpYr, string yearList)
        {
            if (!isAuth)
            {
                return 0;
            }

            if (!Directory.Exists(cmpPath))
            {
                return 0;
            }

            // The year folder name is "YR" plus cmpYr, so cmpPath "D:\Co" with cmpYr "5" requires
            // "D:\Co\YR5" to exist.
            if (!Directory.Exists(Path.Combine(cmpPath, "YR" + cmpYr)))
            {
                return 0;
            }

            if (string.IsNullOrWhiteSpace(cmpName))
            {
                return 0;
            }

            if (string.IsNullOrWhiteSpace(cmpGUID))
            {
                return 0;
            }

            try
            {
                SyncConfigHandler sh = new SyncConfigHandler();
                sh.CompanySetup(cmpName, cmpGUID, yearList, cmpYr, cmpPath);
                return 1;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex);
            }
            return 0;
        }

        //-- 3
        public static void SetRights(string cmpGUID,string yrNo)
        {
            if (!isAuth)
            {
                return;
            }

            bool canRegister = true;
            string errorMessage = "";

            try
            {
                // The lambda runs while the wait dialog is shown and writes the captured
                // canRegister and errorMessage. These are only read after ShowDialog returns, so
                // the checks must finish before the result is tested.
                using (frmWait fw = new frmWait("Please Wait...", "", () =>
                {
                    // The URI check is skipped when there is no connection, so only the first
                    // failing reason is reported.
                    if (AxMRDLLST91.MR.Internet() == 0)
                    {
                        errorMessage = "Internet is not available.";
                        canRegister = false;
                        return;
                    }
                    if (!GlobalClass.CheckSyncURI())
                    {
                        errorMessage = "URL not found.";
                        canRegister = false;
                    }
                }))
                {
                    fw.ShowDialog();
                }

                if (!canRegister)
                {
                    MessageBox.Show(errorMessage, "Miracle", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                SyncConfigHandler sh = new SyncConfigHandler();
                // Node Setup
                DSyncRegistration sData = sh.GetDSConfiguration(Path.Combine(Application.StartupPath, "sdata"));
                // Company Setup
                DSyncCompanyRegistration cData = sh.GetCompanySetup(sData,cmpGUID);

                // Both registrations must exist and carry positive IDs; otherwise the user is told
                // setup is incomplete.
                if (sData != null && cData != null && sData.NodeID > 0 && cData.SyncID > 0)
                {
                    #region "Registration Check"
                    MCommon model = new MCommon();
                    model.NodeID = sData.NodeID;
                    model.SyncID = cData.SyncID;
                    model.CompanyID = cData.CompanyID;
                    CompanyHandler companyHandler = new CompanyHandler();
                    string companyLoginResult = companyHandler.CompanyLogin(model);
                    bool IsMainNode = true;
                    bool CanSetNodeAuth = true;
                    // "#" is the only result treated as the main node. Any other value shows the
                    // information box and skips the security form. This means CanSetNodeAuth is
                    // always true whenever the form opens.
                    if (companyLoginResult != "#")
                    {
                        CanSetNodeAuth = false;
                        MessageBox.Show("'Node Security' option is accessible only from main node.", "Miracle", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        IsMainNode = false;
                    }

                    #endregion
                    if (IsMainNode)
                    {
                        frmSecuritySetup f = new frmSecuritySetup(sData.NodeID, cData.SyncID, cData.CompanyID, CanSetNodeAuth, cData.CompanyPath, sData.Password);
                        f.ShowDialog();
                    }



                }
                else
                {
                    MessageBox.Show("Please check setup is not complete.", "Miracle", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    GlobalClass.WriteLog("Sync registration info not found.", LogType.Error);
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex);
            }
        }

        //-- 4
        public static int StartSync(string cmpPath, string cmpYr,string yearList,string cmpGUID)
        {
            int isStart = 0;
            // Logged before the auth check, so every call is recorded in START_STOP_LOG.txt even
            // when it returns early.
            GlobalClass.WriteLog(string.Format("[START] [{0}] [{1}] [{2}]", cmpPath, cmpYr,yearList), "START_STOP_LOG.txt");

            if (!isAuth)
            {
                return isStart;
            }

            // A second call while a sync is held in sh does not restart it and returns 0.
            if (sh == null)
            {
                try
                {
                    sh = new SyncHandler(cmpPath, cmpYr,yearList,cmpGUID);
                    string syncInvalidMessage = "";
                    // SyncValid may fill syncInvalidMessage even on success, so the message is
                    // logged and shown independently of the result.
                    isStart = sh.SyncValid(ref syncInvalidMessage) == true ? 1 : 0;

                    if (!string.IsNullOrWhiteSpace(syncInvalidMessage))
                    {
                        GlobalClass.WriteLog(syncInvalidMessage, LogType.Error);
                        GlobalClass.ShowBallonTip(syncInvalidMessage, ToolTipIcon.Error, null, 20000);
                    }

                    if (isStart == 1)
                    {
                        sh.Start();
                    }
                    else
                    {
                        // sh is cleared on an invalid setup or an exception, so a later StartSync
                        // call can try again.
                        sh = null;
                    }
                }
                catch (Exception ex)
                {
                    GlobalClass.WriteLog(ex);
                    isStart = 0;
                    sh = null;
                }
            }

            return isStart;
        }

        //-- 5
        public static void StopSync()
        {
            // Runs without the isAuth check; without a running sync it only writes the log entry.
            GlobalClass.WriteLog(string.Format("[STOP]"), "START_STOP_LOG.txt");
            if (sh != null)
            {

                if (Tray.TrayIcon.IsFormAlreadyOpen(typeof(frmStatus)) != null)
                {
                    Application.OpenForms["frmStatus"].Close();
                }
                // The popup worker is cancelled and its wait handle signalled before StopWeb is
                // called.
                sh.bwContinuesPopup.CancelAsync();
                sh.thPopupReset.Set();
                sh.continuousPopupMessage = "";

                sh.StopWeb();


                sh = null;

                // Open forms are copied to a list first, because closing a form while enumerating
                // Application.OpenForms would change the collection mid-loop and throw.
                List<Form> Forms = new List<Form>();
                foreach (Form form in Application.OpenForms)
                    Forms.Add(form);


                foreach (Form form in Forms)
                    form.Close();
                Forms = null;
                // Collection and finalizer wait run only after every open form has been closed and
                // sh released.
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
        }

        //-- 6
        public static void SyncStatus()
        {
            if (sh != null)
            {
                frmStatus fs = new frmStatus();
                fs.ShowDialog();
            }
        }

        //-- 7
        public static void ForceSync()
        {
            if (!isAuth)
            {
                return;
            }

            if (sh != null)
            {
                try
                {
                    // Each part is forced only if present, in this order: import/export, then
                    // upload, then download. An exception stops the remaining steps and is logged.
                    if (sh.im != null)
                    {
                        sh.im.ForceImportExport();
                    }
                    if (sh.um != null)
                    {
                        sh.um.ForceUpload();
                    }
                    if (sh.dm != null)
                    {
                        sh.dm.ForceDownload();
                    }
                }
                catch (Exception ex)
                {
                    GlobalClass.WriteLog(ex);
                }
            }

        }

        //-- 8
        public static string GetSoftSetup(string setupKey)
        {
            if (!isAuth)
            {
                return "";
            }

            try
            {
                // This local sh is a SyncConfigHandler that hides the static SyncHandler field
                // inside this method.
                SyncConfigHandler sh = new SyncConfigHandler();
                // Node Setup
                DSyncRegistration sData = sh.GetDSConfiguration(Path.Combine(Application.StartupPath, "sdata"));
                if (sData == null)
                {
                    return "";
                }
                // Keys are matched case-insensitively, so "IsSync" and "ISSYNC" both select the
                // flag, returned as "1" or "0". Unknown keys return "". A null setupKey throws
                // here and is caught as "".
                switch (setupKey.ToLower())
                {
                    case "issync":
                        if (sData.IsSync_SoftwareSetup)
                            return "1";
                        else
                            return "0";
                    case "customerid":
                        return sData.CustomerID;
                    case "nodeid":
                        return sData.NodeID.ToString();
                    case "syncserver":
                        return sData.SyncServer;
                    case "syncinterval":
                        return sData.SyncInterval.ToString();
                    default:
                        return "";
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex);
                return "";
            }
        }

        //-- 9
        public static string GetCmpSetup(string cmpGUID, string setupKey, string yrNo)
        {
            if (!isAuth)
            {
                return "";
            }

            try
            {
                SyncConfigHandler sh = new SyncConfigHandler();
                // Node Setup
                DSyncRegistration sData = sh.GetDSConfiguration(Path.Combine(Application.StartupPath, "sdata"));
                // Company Setup
                DSyncCompanyRegistration cData = sh.GetCompanySetup(sData, cmpGUID);
                if (cData == null)
                {
                    return "";
                }
                switch (setupKey.ToLower())
                {
                    case "syncid":
                        return cData.SyncID.ToString();
                    case "syncdisplayid":
                        return cData.SyncDisplayID;
                    case "issync":
                        if (cData.IsSync_CompanySetup)
                            return "1";
                        else
                            return "0";
                    case "companyguid":
                        return cData.CompanyGuid;
                    case "companyname":
                        return cData.CompanyName;
                    case "regtype":
                        // Reg_Type is trimmed and upper-cased before comparing, so " new " gives
                        // "1" and any other text gives "0".
                        if (cData.Reg_Type.ToUpper().Trim() == "NEW")
                            return "1";
                        else
                            return "0";
                    default:
                        return "";
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex);
                return "";
            }
        }




        //-- 10
        public static void FullExport()
        {
        }

        //-- 11
        public static void FullImportRequest()
        {
            if (!isAuth)
            {
                return;
            }

            try
            {
                // Needs a running sync, because the export form is built from sh._sSetup with the
                // "IMPR" mode string.
                if (sh != null)
                {
                    frmExport fExport = new frmExport(sh._sSetup, "IMPR");
                    fExport.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex);
            }
        }

        //-- 12
        public static bool UnRegisterNode()
        {
            bool isUnregister = false;
            if (!isAuth)
            {
                return isUnregister;
            }

            try
            {
                // Node and sync IDs come from the running sync's setup, so nothing happens unless
                // StartSync succeeded. The result is true only when the user answers Yes and the
                // server reports success. sh is not cleared here.
                if (sh != null)
                {
                    if (MessageBox.Show("Are you sure you want to Unregister.", "Miracle", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        MCommon model = new MCommon();
                        model.NodeID = sh._sSetup.NodeID;
                        model.SyncID = sh._sSetup.SyncID;
                        NodeHandler nodeHandler = new NodeHandler();
                        bool isSuccess = nodeHandler.UnRegister(model);
                        if (isSuccess)
                        {
                            isUnregister = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex);
            }
            return isUnregister;
        }
        #endregion

        public static int EncryptSysFile(string srcFile)
        {
            // The output sits beside the source with its extension replaced, so "C:\x\sys.dat"
            // becomes "C:\x\sys.enc". The source is deleted only after encryption reports success.
            if (Utility.WFA_EncryptFile(srcFile, Path.Combine(Directory.GetParent(srcFile).FullName, Path.GetFileNameWithoutExtension(srcFile) + ".enc"), GlobalClass.EncryKey))
            {
                File.Delete(srcFile);
                return 1;
            }
            return 0;
        }

        public static void ShowStatusForm()
        {
            try
            {
                // Same behavior as SyncStatus, but exceptions from building or showing the form
                // are swallowed.
                if (sh != null)
                {
                    frmStatus fStatus = new frmStatus();
                    fStatus.ShowDialog();
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Shared by every entry point and holds the single active sync. StartSync and StopSync are
        /// the only methods here that assign it.
        /// </summary>
        public static SyncHandler sh = null;


        public static void FullExportA(string cmpGUID, string yrNo)
        {
            SyncConfigHandler sh = new SyncConfigHandler();

            SyncConfig syncConfig = null;
                // The same lookup is used by FullImportA and GetPendingPktCount; a null result
                // means no setup for this company and year.
                syncConfig = sh.LoadSyncConfig(Path.Combine(Application.StartupPath, "sdata"), cmpGUID, "", yrNo);


            if (syncConfig != null)
            {
                // "E" opens the shared form in export mode. A missing setup returns silently,
                // unlike the import path.
                frmFullImportExport fExport = new frmFullImportExport("E", syncConfig);
                fExport.ShowDialog();
            }
        }

        public static void FullImportA(string cmpGUID, string yrNo)
        {
            SyncConfigHandler sh = new SyncConfigHandler();

            SyncConfig syncConfig = null;
                syncConfig = sh.LoadSyncConfig(Path.Combine(Application.StartupPath, "sdata"), cmpGUID, "", yrNo);


            if (syncConfig != null)
            {
                // "I" selects import mode on the same form used by FullExportA.
                frmFullImportExport fExport = new frmFullImportExport("I", syncConfig);
                fExport.ShowDialog();
            }
            else
            {
                MessageBox.Show("Sync setup not found");
            }
        }


        public static void ChangeCompanyName(string cmpGUID, string cmpName)
        {
            try
            {
                SyncConfigHandler sh = new SyncConfigHandler();
                // Errors are logged and swallowed, so the caller gets no signal whether the name
                // was stored.
                sh.UpdateCompanyName(Path.Combine(Application.StartupPath, "sdata"), cmpGUID, cmpName);
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex);
            }
        }


        public static void ChangeCustomerId(int customerId)
        {
            try
            {
                SyncConfigHandler sh = new SyncConfigHandler();
                // Like ChangeCompanyName, failures are only logged and the caller cannot tell them
                // apart from success.
                sh.UpdateCustomerId(Path.Combine(Application.StartupPath, "sdata"),customerId);
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex);
            }
        }

        public static int GetPendingPktCount(string cmpGUID, string yrNo)
        {
            // -1 is returned for a missing setup, an unreachable sync URI, or any exception, such
            // as CurrentYear not parsing as an integer. Otherwise the server's count is returned.
            int pendingCount = -1;
            try
            {
                SyncConfigHandler sh = new SyncConfigHandler();

                SyncConfig syncConfig = null;
                    syncConfig = sh.LoadSyncConfig(Path.Combine(Application.StartupPath, "sdata"), cmpGUID, "", yrNo);


                if (syncConfig == null)
                {
                    return pendingCount;
                }

                // The URI is checked before any request is built, so an offline server gives -1
                // without attempting the download call.
                if (!GlobalClass.CheckSyncURI())
                {
                    return pendingCount;
                }

                DownloadHandler downloadHandler = new DownloadHandler();
                MDwn modelDwn = new MDwn();
                modelDwn.NodeID = syncConfig.NodeID;
                modelDwn.SyncID = syncConfig.SyncID;
                modelDwn.CompanyID = syncConfig.CompanyID;
                modelDwn.CurrentYear = int.Parse(syncConfig.CurrentYear);

                pendingCount = downloadHandler.GetPendingDownloadCountAllNode(modelDwn);
                
            }
            catch
            {
                pendingCount = -1;
            }

            return pendingCount;
        }
    }
}
