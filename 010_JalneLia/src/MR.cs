/*
 * Exposes the sync engine to a host program through static methods. A caller first takes a
 * challenge from RKQ and returns the encrypted answer through RKA; a matching answer sets the
 * shared isAuth flag, and most public methods check that flag before doing anything else. Most
 * calls are forwarded to one shared msyncMain instance, objSyncMain, or read Msync.config through
 * SyncConfig, either under miraclePath\sdata or in a company folder; failures are logged or shown
 * and turned into 0 or "". The methods ending in X keep a dictionary of per-company msyncMain
 * instances keyed by the lowercased company path. StartWebSync_V3 copies option flags from the web
 * setup into static fields, and the app-rights and user-field methods read those fields later.
 */
using FrmSecurity = ElbeTor.Syncfrms.FrmSecurity;
using WifiSetup = ElbeTor.WifiSetup;
using System;
using System.Collections.Generic;

using System.Windows.Forms;
using System.IO;
using LorbeDor;
using RendaDex;
using JalneLia.APIHandler;
using JalneLia.Model;
using JalneLia.Class;
using RestSharp;
using Newtonsoft.Json;
using System.Data.SQLite;
using RenteZo;

namespace JalneLia
{
    public class MR
    {
        /// <summary>
        /// Cached encrypted challenge. It is empty until RKQ first runs, and RKQ uses that
        /// emptiness to decide whether to make a new one.
        /// </summary>
        private static string rkq = "";
        private static string rka = "";
        /// <summary>
        /// Plain GUID text behind the challenge. RKA compares the decrypted answer against it.
        /// </summary>
        private static string qkey = "";
        /// <summary>
        /// Decrypted form of the last answer passed to RKA. It is kept only for that comparison.
        /// </summary>
        private static string akey = "";
        /// <summary>
        /// Holds the literal "obnolor" once RKA sees a matching answer. Nothing in this class
        /// clears it, so authorisation lasts as long as the static state does. Every gated method
        /// compares against the same literal.
        /// </summary>
        private static string isAuth = "";

        /// <summary>
        /// Builds the challenge lazily. The first call makes a GUID and encrypts it with
        /// GlobalClass.cAuthKey. Later calls return the same ciphertext, so there is one challenge
        /// for the life of the static state.
        /// </summary>
        public static string RKQ()
        {
            if (rkq == "")
            {
                qkey = Guid.NewGuid().ToString();
                rkq = EncrDecrHandler.rkEncrypt(qkey, GlobalClass.cAuthKey);
            }
            return rkq;
        }

        /// <summary>
        /// Decrypts the answer with the same key RKQ used. Authorisation is granted only when the
        /// result equals the stored GUID text. A non-matching answer leaves isAuth unchanged, so it
        /// never withdraws an earlier success.
        /// </summary>
        public static void RKA(string answer)
        {
            rka = answer;
            akey = EncrDecrHandler.rkDecrypt(answer, GlobalClass.cAuthKey);
            if (qkey == akey)
            {
                isAuth = "obnolor";
            }
        }

        /// <summary>
        /// Returns the shared last-error text. WifiRights and the three report methods set it for a
        /// missing path or setup. Nothing here clears it, so it may still hold a message from an
        /// earlier call.
        /// </summary>
        public static string GetLastError()
        {
            return GlobalClass._lastError;
        }

        /// <summary>
        /// Opens the node registration dialog. The result is 1 whenever the dialog was shown,
        /// whether the user confirmed or cancelled. The success message appears only on OK.
        /// </summary>
        public static int RegisterNode(string custID)
        {
            if (isAuth != "obnolor")
            {
                return 0;
            }
            try
            {
                // A blank or null ID returns 0 without any message. Only the literal "0" reaches
                // the message box below.
                if (GlobalClass.IsBlankEmptyNull(custID))
                {
                    return 0;
                }
                if (custID == "0" || custID == "")
                {
                    MessageBox.Show("Please check CustomerID.", "Miracle", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return 0;
                }
                // The second argument is false here and true in RegisterNodeForFree. That flag is
                // the only difference in how the two methods build the dialog.
                frmSoftwareSetup f = new frmSoftwareSetup(custID, false);
                if (f.ShowDialog() == DialogResult.OK)
                {
                    MessageBox.Show("Miracle registered for Android/IOS sync.", "Miracle", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                f.Dispose();
                return 1;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, LogType.Error, "");
            }
            return 0;
        }

        /// <summary>
        /// Runs the same parameter checks as RegisterCompanyWithConsumer and then delegates to it
        /// with both app flags set to 0. The company dialog therefore opens with the consumer and
        /// sales options off. The year-folder check happens only in the delegate.
        /// </summary>
        public static int RegisterCompany(string cmpPath, string cmpName, string cmpDesc, string cmpGUID, string cmpLangID, string cmpYr, string yearList)
        {
            try
            {
                if (isAuth != "obnolor" || GlobalClass.IsBlankEmptyNull(cmpName) || GlobalClass.IsBlankEmptyNull(cmpGUID) || !Directory.Exists(cmpPath) || GlobalClass.IsBlankEmptyNull(yearList))
                {
                    MessageBox.Show("PLEASE CHECK REQUIRED PARAMETER", "MIRACLE", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return 0;
                }
                return RegisterCompanyWithConsumer(cmpPath, cmpName, cmpDesc, cmpGUID, cmpLangID, cmpYr, yearList, 0, 0);
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, LogType.Error, "");
            }
            return 0;
        }

        /// <summary>
        /// Shared instance for every non-X method. It is built with an empty path, and its
        /// miraclePath is the root used to locate the software-level Msync.config.
        /// </summary>
        public static msyncMain objSyncMain = new msyncMain("");
        /// <summary>
        /// Starts the shared instance with copy type "SD", all three selection flags at 0 and
        /// "-999999" as the customer argument. StartSync_CopyType is identical except that the
        /// caller chooses the copy type.
        /// </summary>
        public static int StartSync(string cmpPath, string cmpYr, string yearList, string cmpStcode)
        {
            try
            {
                if (isAuth != "obnolor")
                {
                    return 0;
                }
                return objSyncMain.StartSync(cmpPath, cmpYr, yearList, cmpStcode, "SD", 0, 0, 0, "-999999");
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, LogType.Error, "");
            }
            return 0;
        }

        /// <summary>
        /// Not gated by isAuth, so a stop request always reaches the shared instance.
        /// </summary>
        public static void StopSync()
        {
            objSyncMain.StopSync();
        }

        /// <summary>
        /// Forwards unchanged to the shared instance. Its return value is passed back as is, and 0
        /// is returned only when the caller is unauthorised or the call throws.
        /// </summary>
        public static int FileSync(string cmpPath, string cmpYr, string yearList, string _CompanyGuid, string _CompanyLangId, string cmpStcode, string cmpName)
        {
            try
            {
                if (isAuth != "obnolor")
                {
                    return 0;
                }
                return objSyncMain.FileSync(cmpPath, cmpYr, yearList, _CompanyGuid, _CompanyLangId, cmpStcode, cmpName);
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, LogType.Error, "");
            }
            return 0;
        }

        /// <summary>
        /// The result is 1 once the dialog closes, whatever the user did in it. It is 0 only when
        /// the caller is unauthorised or reading the config or building the form throws.
        /// </summary>
        public static int UserFieldSetup(string cmpPath, string cmpYr, string cmpStatecode)
        {
            if (isAuth != "obnolor")
            {
                return 0;
            }
            try
            {
                SyncConfig sCfg = new SyncConfig();
                // The config is read before the form opens. The form receives the current SolnoRio,
                // and SolnoRio stays false until StartWebSync_V3 has copied it from the web setup.
                sCfg.ReadConfig(objSyncMain.miraclePath, cmpPath, cmpYr);
                frmUserField f = new frmUserField(cmpPath, cmpYr, sCfg, SolnoRio);
                f.ShowDialog();
                f.Dispose();
                return 1;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, LogType.Error, "");
                return 0;
            }
        }

        /// <summary>
        /// Encodes the enabled channels as letters in a fixed order: W, then I, then F. For
        /// example, web enabled with IsSync set and a 32-character SyncID, Wifi off and File on
        /// gives "WF". Web alone with a shorter SyncID contributes nothing.
        /// </summary>
        public static string GetSetup(string cmpPath)
        {
            string rsp = "";
            if (isAuth != "obnolor")
            {
                return rsp;
            }
            try
            {
                SyncConfig sCfg = new SyncConfig();
                sCfg.ReadConfig(objSyncMain.miraclePath, cmpPath, "");
                // All three conditions must hold for W. A web flag without an active sync or
                // without a 32-character SyncID is reported as no web channel.
                if (sCfg.SWeb && sCfg.IsSync && sCfg.SyncID.Length == 32)
                {
                    rsp = "W";
                }
                if (sCfg.SWifi)
                {
                    rsp = rsp + "I";
                }
                if (sCfg.SFile)
                {
                    rsp = rsp + "F";
                }
                sCfg = null;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, LogType.Error, "");
            }
            // If something throws, the letters appended before the failure are still returned. An
            // unauthorised caller gets "".
            return rsp;
        }

        /// <summary>
        /// The optional rights string is forwarded unchanged, including null when the caller omits
        /// it.
        /// </summary>
        public static void WebRights(string cmpPath, string cmpYr, string yearList, string WebRights = null)
        {
            if (isAuth != "obnolor")
            {
                return;
            }
            try
            {
                objSyncMain.WebRights(cmpPath, cmpYr, yearList, WebRights);
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, LogType.Error, "");
            }
        }

        /// <summary>
        /// Opens the Wifi security dialog only when the company config has SWifi set. Otherwise the
        /// method returns quietly. A missing company folder is reported only through _lastError.
        /// </summary>
        public static void WifiRights(string cmpPath)
        {
            if (isAuth != "obnolor")
            {
                return;
            }
            try
            {
                if (!Directory.Exists(cmpPath))
                {
                    GlobalClass._lastError = "Company path not found (" + cmpPath + ")!";
                    return;
                }
                SyncConfig sCfg = new SyncConfig();
                sCfg.ReadConfig(objSyncMain.miraclePath, cmpPath, "");
                if (sCfg.SWifi)
                {
                    // The WifiSetup object is built from the same config and handed to the form
                    // together with it, so both work from one read of the file.
                    WifiSetup wSetup = new WifiSetup(sCfg);
                    FrmSecurity f = new FrmSecurity(sCfg, wSetup); 
                    f.BringToFront();
                    f.ShowDialog();
                    f.Dispose();
                }
                sCfg = null;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, LogType.Error, "");
            }
        }

        /// <summary>
        /// Passes false. SyncStatusX passes true for per-company instances.
        /// </summary>
        public static void SyncStatus()
        {
            objSyncMain.SyncStatus(false);
        }

         /// <summary>
         /// Forwards the new name, language and description to the shared instance. Exceptions are
         /// logged, not rethrown.
         /// </summary>
         public static void ChangeCompanyName(string cmpPath, string cmpName, string cmpLangID, string CompanyDesc)
        {
            if (isAuth != "obnolor")
            {
                return;
            }
            try
            {
                objSyncMain.ChangeCompanyName(cmpPath, cmpName, cmpLangID, CompanyDesc);
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, LogType.Error, "");
            }
        }

        /// <summary>
        /// The year list is trimmed before forwarding. A null list throws here, and the exception
        /// is caught and logged.
        /// </summary>
        public static void RegisterYear(string cmpPath, string cmpYr, string yearList)
       {
            if (isAuth != "obnolor")
            {
                return;
            }
            try
            {
                objSyncMain.RegisterYear(cmpPath, cmpYr, yearList.Trim());
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, LogType.Error, "");
            }
        }

        /// <summary>
        /// Writes the software-level config only when miraclePath\sdata\Msync.config does not exist
        /// yet, so an existing file is never overwritten. Errors are shown in a message box instead
        /// of being logged.
        /// </summary>
        public static void UpgradeSoftSetup(string custID, string nodeID, int sFile, int sWeb, int sWifi, string syncServer, int sInterval)
        {
            if (isAuth != "obnolor")
            {
                return;
            }
            if (File.Exists(Path.Combine(objSyncMain.miraclePath, "sdata", "Msync.config")))
            {
                return;
            }
            try
            {
                SyncConfig sCfg = new SyncConfig();
                // The table holds a single row. String inputs have single quotes removed and are
                // trimmed, and integer inputs are stored as their decimal text, for example
                // sInterval 5 becomes "5".
                System.Data.DataTable dtSoft = new System.Data.DataTable("SoftwareSetup");
                dtSoft.Columns.Add("CustomerID");
                dtSoft.Columns.Add("NodeID");
                dtSoft.Columns.Add("SFile");
                dtSoft.Columns.Add("SWeb");
                dtSoft.Columns.Add("SWifi");
                dtSoft.Columns.Add("SyncServer");
                dtSoft.Columns.Add("SyncInterval");
                System.Data.DataRow dr = dtSoft.NewRow();
                dr["CustomerID"] = custID.Replace("'", "").Trim();
                dr["NodeID"] = nodeID.Replace("'", "").Trim();
                dr["SFile"] = sFile.ToString();
                dr["SWeb"] = sWeb.ToString();
                dr["SWifi"] = sWifi.ToString();
                dr["SyncServer"] = syncServer.Replace("'", "").Trim();
                dr["SyncInterval"] = sInterval.ToString();
                dtSoft.Rows.Add(dr);
                // AcceptChanges marks the added row as unchanged before the table is handed to
                // WriteConfig.
                dtSoft.AcceptChanges();
                sCfg.WriteConfig(Path.Combine(objSyncMain.miraclePath, "sdata"), dtSoft);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Miracle", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
        }

        /// <summary>
        /// Writes a company-level Msync.config only when the company folder has none. Sync is
        /// switched on, and both app flags and both voucher-series flags start at "0".
        /// </summary>
        public static void UpgradeCmpSetup(string cmpPath, string syncID, string syncDID, string cGUID, string cmpName, string cmpLangID)
        {
            if (isAuth != "obnolor")
            {
                return;
            }
            if (File.Exists(Path.Combine(cmpPath, "Msync.config")))
            {
                return;
            }
            try
            {
                SyncConfig sCfg = new SyncConfig();
                // The company path is set on the config object and also passed to WriteConfig as
                // the target folder.
                sCfg.CompanyPath = cmpPath;
                System.Data.DataTable dtCmp = new System.Data.DataTable();
                dtCmp.TableName = "AdvanceSetup";
                dtCmp.Columns.Add("IsSync");
                dtCmp.Columns.Add("SyncID");
                dtCmp.Columns.Add("SyncDisplayID");
                dtCmp.Columns.Add("CompanyGuid");
                dtCmp.Columns.Add("CompanyName");
                dtCmp.Columns.Add("CompanyLangId");
                dtCmp.Columns.Add("IsConsumerApp");
                dtCmp.Columns.Add("IsSalesApp");
                dtCmp.Columns.Add("IsConsumerVoucherSeries");
                dtCmp.Columns.Add("IsSalesVoucherSeries");
                System.Data.DataRow dr1 = dtCmp.NewRow();
                // String values get the same quote removal and trimming as in UpgradeSoftSetup. A
                // null argument throws and ends in the message box.
                dr1["IsSync"] = "1";
                dr1["SyncID"] = syncID.Replace("'", "").Trim();
                dr1["SyncDisplayID"] = syncDID.Replace("'", "").Trim();
                dr1["CompanyGuid"] = cGUID.Replace("'", "").Trim();
                dr1["CompanyName"] = cmpName.Replace("'", "").Trim();
                dr1["CompanyLangId"] = cmpLangID.Replace("'", "").Trim();
                dr1["IsConsumerApp"] = "0";
                dr1["IsSalesApp"] = "0";
                dr1["IsConsumerVoucherSeries"] = "0";
                dr1["IsSalesVoucherSeries"] = "0";
                dtCmp.Rows.Add(dr1);
                dtCmp.AcceptChanges();
                sCfg.WriteConfig(cmpPath, dtCmp);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Miracle", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
        }

        /// <summary>
        /// Forwards the utility flag to the shared instance. Exceptions are logged.
        /// </summary>
        public static void ForceSyncWeb(bool IsFromUtility=false)
        {
            if (isAuth != "obnolor")
            {
                return;
            }
            try
            {
                objSyncMain.ForceSyncWeb(IsFromUtility);
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, LogType.Error, "");
            }
        }

        /// <summary>
        /// Returns one software-level setting by name. The key is matched case-insensitively, for
        /// example "SWeb" becomes "sweb" and gives "1" or "0". An unknown key, a missing file or an
        /// unauthorised caller gives "".
        /// </summary>
        public static string GetSoftSetup(string setupKey)
        {
            if (isAuth != "obnolor")
            {
                return "";
            }
            if (!File.Exists(Path.Combine(objSyncMain.miraclePath, "sdata", "Msync.config")))
            {
                return "";
            }
            try
            {
                SyncConfig sCfg = new SyncConfig();
                // The empty company path and year ask ReadConfig for the software-level values
                // only.
                sCfg.ReadConfig(objSyncMain.miraclePath, "", "");
                switch (setupKey.ToLower())
                {
                    case "customerid":
                        return sCfg.CustomerID;
                    case "nodeid":
                        return sCfg.NodeID;
                    case "syncserver":
                        return sCfg.SyncServer;
                    case "sfile":
                        return sCfg.SFile ? "1" : "0";
                    case "sweb":
                        return sCfg.SWeb ? "1" : "0";
                    case "swifi":
                        return sCfg.SWifi ? "1" : "0";
                    case "syncinterval":
                        return sCfg.SyncInterval.ToString();
                }
                return "";
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Miracle", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return "";
            }
        }

        /// <summary>
        /// Returns one company-level setting by name in the same way as GetSoftSetup. Note the
        /// mixed formats: issync gives "1"/"0", while salesapp and consumerapp give "Yes"/"No".
        /// </summary>
        public static string GetCmpSetup(string cmpPath, string setupKey)
        {
            if (isAuth != "obnolor")
            {
                return "";
            }
            if (!File.Exists(Path.Combine(cmpPath, "Msync.config")))
            {
                return "";
            }
            try
            {
                SyncConfig sCfg = new SyncConfig();
                sCfg.ReadConfig(objSyncMain.miraclePath, cmpPath, "");
                switch (setupKey.ToLower())
                {
                    case "syncid":
                        return sCfg.SyncID;
                    case "syncdisplayid":
                        return sCfg.SyncDisplayID;
                    case "issync":
                        return sCfg.IsSync ? "1" : "0";
                    case "companyguid":
                        return sCfg.CompanyGuid;
                    case "companyname":
                        return sCfg.CompanyName;
                    case "companylangid":
                        return sCfg.CompanyLangId;
                    case "salesapp":
                        return sCfg.IsSalesAppRights ? "Yes" : "No";
                    case "consumerapp":
                        return sCfg.IsConsumerAppRights ? "Yes" : "No";
                }
                return "";
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Miracle", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return "";
            }
        }

        /// <summary>
        /// Forwards to the shared instance. Exceptions are logged.
        /// </summary>
        public static void SetInvExpense(string cmpPath, string cmpYr, string yearList)
        {
            if (isAuth != "obnolor")
            {
                return;
            }
            try
            {
                objSyncMain.SetInvExpense(cmpPath, cmpYr, yearList);
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, LogType.Error, "");
            }
        }

        /// <summary>
        /// Web-only counterpart of StartSync. It uses the same fixed "SD" copy type, zero flags and
        /// "-999999" customer argument.
        /// </summary>
        public static int StartWebSync(string cmpPath, string cmpYr, string yearList, string cmpStcode)
        {
            if (isAuth != "obnolor")
            {
                return 0;
            }
            try
            {
                return objSyncMain.StartWebSync(cmpPath, cmpYr, yearList, cmpStcode, "SD", 0, 0, 0, "-999999");
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, LogType.Error, "");
            }
            return 0;
        }

        /// <summary>
        /// Forwards the company identity and passes "-999999" as the customer argument.
        /// StartWifiSyncX lets the caller supply that value instead.
        /// </summary>
        public static int StartWifiSync(string cmpName, string cmpPath, string cmpYr, string yearList, string cmpStcode, string _CmpGuid, string _CmpLangID)
        {
            if (isAuth != "obnolor")
            {
                return 0;
            }
            try
            {
                return objSyncMain.StartWifiSync(cmpName, cmpPath, cmpYr, yearList, cmpStcode, _CmpGuid, _CmpLangID, "-999999");
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, LogType.Error, "");
            }
            return 0;
        }

        /// <summary>
        /// Not gated by isAuth.
        /// </summary>
        public static void StopWifiSync()
        {
            objSyncMain.StopWifiSync();
        }

        /// <summary>
        /// Not gated by isAuth.
        /// </summary>
        public static void StopWebSync()
        {
            objSyncMain.StopWebSync();
        }

        /// <summary>
        /// Sets consumer rights ("C") with the account, product and third selection flags all
        /// false. The last three arguments are the current values of the static LRGIMG, ANDRPLST
        /// and ConRPT fields, which StartWebSync_V3 refreshes.
        /// </summary>
        public static void SetConsumerAppRights(string cmpPath, string cmpYr, string yearList)
        {
            if (isAuth != "obnolor")
            {
                return;
            }
            try
            {
                objSyncMain.SetAppRights_MS92("C", cmpPath, cmpYr, yearList, false, false, false, LRGIMG, ANDRPLST,ConRPT);
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, LogType.Error, "");
            }
        }

        /// <summary>
        /// The result is whatever the shortage call returns when the company setup allows it. It
        /// stays 0 when the path is missing, the setup check fails or anything throws. The setup is
        /// loaded for the given year before the check.
        /// </summary>
        public static int RawMaterialShortage(string cmpPath, string cmpYr, string yearList, string VoucherCode, string UserCode)
        {
            int rsp = 0;
            if (isAuth != "obnolor")
            {
                return 0;
            }
            try
            {
                if (!Directory.Exists(cmpPath))
                {
                    GlobalClass._lastError = "Company path not found (" + cmpPath + ")!";
                    return rsp;
                }
                DbHandler _dbHandler = new DbHandler(cmpPath);
                CompanySetup cmpSetup = new CompanySetup(cmpYr);
                cmpSetup.LoadSetup(_dbHandler, "", false);
                // The request is logged before the setup check, so it appears in the log even when
                // no report follows.
                GlobalClass.WriteLog("MS024: " + cmpPath + "\\" + cmpYr + Environment.NewLine + "VoucherCode: " + VoucherCode, LogType.Info, cmpPath);
                // The shortage, stock and cost reports all open only for companies whose loaded
                // setup has IsPribevan set.
                if (cmpSetup.IsPribevan)
                {
                    rsp = LorbeDor.MS.RawMaterialSortage(cmpPath, cmpYr, VoucherCode, cmpSetup.IsPribevan,UserCode);
                }
                else
                {
                    GlobalClass._lastError = "Please Check ACM Company setup.";
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, LogType.Error, "");
                rsp = 0;
            }
            return rsp;
        }

        /// <summary>
        /// Same path and setup checks as RawMaterialShortage, but nothing is returned. Failures
        /// surface only through _lastError or the error log.
        /// </summary>
        public static void StockReport(string cmpPath, string cmpYr, string yearList)
        {
            if (isAuth != "obnolor")
            {
                return;
            }
            try
            {
                if (!Directory.Exists(cmpPath))
                {
                    GlobalClass._lastError = "Company path not found (" + cmpPath + ")!";
                    return;
                }
                DbHandler _dbHandler = new DbHandler(cmpPath);
                CompanySetup cmpSetup = new CompanySetup(cmpYr);
                cmpSetup.LoadSetup(_dbHandler, "", false);
                if (cmpSetup.IsPribevan)
                {
                    LorbeDor.MS.StockReport(cmpPath, cmpYr, cmpSetup.IsPribevan);
                }
                else
                {
                    GlobalClass._lastError = "Please Check ACM Company setup.";
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, LogType.Error, "");
            }
        }

        /// <summary>
        /// Follows the same pattern as StockReport and gives the same failure signals.
        /// </summary>
        public static void CostCalculationReport(string cmpPath, string cmpYr, string yearList)
        {
            if (isAuth != "obnolor")
            {
                return;
            }
            try
            {
                if (!Directory.Exists(cmpPath))
                {
                    GlobalClass._lastError = "Company path not found (" + cmpPath + ")!";
                    return;
                }
                DbHandler _dbHandler = new DbHandler(cmpPath);
                CompanySetup cmpSetup = new CompanySetup(cmpYr);
                cmpSetup.LoadSetup(_dbHandler, "", false);
                if (cmpSetup.IsPribevan)
                {
                    LorbeDor.MS.CostCalculationReport(cmpPath, cmpYr, cmpSetup.IsPribevan);
                }
                else
                {
                    GlobalClass._lastError = "Please Check ACM Company setup.";
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, LogType.Error, "");
            }
        }

        /// <summary>
        /// Checks the same required parameters as RegisterCompany and also needs a year folder
        /// named "YR" plus cmpYr under the company path. For example, cmpYr "01" needs
        /// cmpPath\YR01. A missing year folder is logged and returns 0 without a message box.
        /// </summary>
        public static int RegisterCompanyWithConsumer(string cmpPath, string cmpName, string cmpDesc, string cmpGUID, string cmpLangID, string cmpYr, string yearList, int IsConsumerApp, int IsSalesApp, int IsSpecificVoucherSeries=0)
        {
            if (isAuth != "obnolor" || GlobalClass.IsBlankEmptyNull(cmpName) || GlobalClass.IsBlankEmptyNull(cmpGUID) || !Directory.Exists(cmpPath) || GlobalClass.IsBlankEmptyNull(yearList))
            {
                MessageBox.Show("PLEASE CHECK REQUIRED PARAMETER", "MIRACLE", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return 0;
            }
            if (!Directory.Exists(Path.Combine(cmpPath, "YR" + cmpYr)))
            {
                GlobalClass.WriteLog("Please Company Path.", LogType.Error, cmpPath);
                return 0;
            }
            try
            {
                // Each integer flag becomes true only when it equals 1. A value of 2 counts as
                // false here, unlike the V2 and V3 methods, which treat any non-zero value as
                // true.
                frmAdvanceSetup f = new frmAdvanceSetup(cmpPath, cmpName, cmpDesc, cmpGUID, cmpLangID, cmpYr, yearList, (IsConsumerApp == 1), (IsSalesApp == 1),(IsSpecificVoucherSeries==1));
                f.ShowDialog();
                f.Dispose();
                // The result is 1 once the dialog closes, whatever the user chose.
                return 1;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, LogType.Error, "");
            }
            return 0;
        }

        /// <summary>
        /// Sets salesman rights ("S") with every boolean option false, so it ignores the static
        /// flags that the V2 variant passes.
        /// </summary>
        public static void SetSalesManAppRights(string cmpPath, string cmpYr, string yearList)
        {
            if (isAuth != "obnolor")
            {
                return;
            }
            try
            {
                objSyncMain.SetAppRights_MS92("S", cmpPath, cmpYr, yearList, false, false, false,false,false, false);
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, LogType.Error, "");
            }
        }

        /// <summary>
        /// Forwards to the shared instance. Exceptions are logged.
        /// </summary>
        public static void UploadCompanyCatalog()
        {
            if (isAuth != "obnolor")
            {
                return;
            }
            try
            {
                objSyncMain.UploadCompanyCatalog();
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, LogType.Error, "");
            }
        }

        /// <summary>
        /// Sets both read flags on the shared instance together, without an isAuth check.
        /// </summary>
        public static void IsReadAndr02()
        {
            objSyncMain.CanReadANDR02 = true;
            objSyncMain.AgainReadANDR02 = true;
        }

        /// <summary>
        /// Shows the QR dialog modally for the given display ID, with an optional header. Nothing
        /// is returned to the caller.
        /// </summary>
        public static void GenerateQrCode(string SyncDisplayID,string HeaderString="")
        {
            if (isAuth != "obnolor")
            {
                return;
            }
            frmQrCode frmQr = new frmQrCode(SyncDisplayID, HeaderString);
            frmQr.ShowDialog();
        }

        /// <summary>
        /// Returns 1 only when the company config exists, has IsSync set and non-empty NodeID and
        /// SyncID values, and the server check leaves IsActiveNodeExist true. Every other path,
        /// including exceptions, gives 0.
        /// </summary>
        public static int IsAnyActiveUser(string cmpPath)
        {
            bool rsp = false;
            if (isAuth != "obnolor")
            {
                return 0;
            }
            if (!File.Exists(Path.Combine(cmpPath, "Msync.config")))
            {
                return 0;
            }
            try
            {
                SyncConfig sCfg = new SyncConfig();
                sCfg.ReadConfig(objSyncMain.miraclePath, cmpPath, "");
                if (!sCfg.IsSync || sCfg.NodeID == "" || sCfg.SyncID == "")
                {
                    return 0;
                }
                // The sync URL is fetched only when none is cached. Failing to fetch it is only
                // logged, and the active-node check still runs afterwards.
                if (GlobalClass.IsBlankEmptyNull(GlobalClass.SYNC_URL))
                {
                    if (AxMRDLLST91.MR.Internet() == 0)
                    {
                        MessageBox.Show("Sync not started. Internet is not available!", "Miracle");
                        return 0;
                    }
                    URLHandler ur = new URLHandler();
                    if (!ur.GetSyncURL("U0009"))
                    {
                        GlobalClass.WriteLog("Web URL not found!", JalneLia.LogType.Error, "");
                    }
                    else
                    {
                        GlobalClass.WriteLog("Web URL:" + GlobalClass.SYNC_URL, JalneLia.LogType.MR, "");
                    }
                }
                VerifyCompany _UserActivity = new VerifyCompany();
                _UserActivity.NodeId = sCfg.NodeID;
                _UserActivity.SyncId = sCfg.SyncID;
                // The check stores its answer on the shared instance, and the next line reads it
                // back from there.
                objSyncMain.CheckActiveNodeExists(_UserActivity, cmpPath);
                rsp = objSyncMain.IsActiveNodeExist;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, LogType.Error, "");
            }
            if (rsp)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Same as StartSync except that the caller chooses the copy type.
        /// </summary>
        public static int StartSync_CopyType(string cmpPath, string cmpYr, string yearList, string cmpStcode,string CopyType)
        {
            if (isAuth != "obnolor")
            {
                return 0;
            }
            try
            {
                return objSyncMain.StartSync(cmpPath, cmpYr, yearList, cmpStcode,CopyType, 0, 0, 0, "-999999");
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, LogType.Error, "");
            }
            return 0;
        }

        /// <summary>
        /// Same as StartWebSync except that the caller chooses the copy type.
        /// </summary>
        public static int StartWebSync_CopyType(string cmpPath, string cmpYr, string yearList, string cmpStcode,string CopyType)
        {
            if (isAuth != "obnolor")
            {
                return 0;
            }
            try
            {
                return objSyncMain.StartWebSync(cmpPath, cmpYr, yearList, cmpStcode, CopyType, 0, 0, 0, "-999999");
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, LogType.Error, "");
            }
            return 0;
        }

        /// <summary>
        /// The debug log line is written before the isAuth check, so calls are logged even when
        /// unauthorised. Non-zero integers count as true, and the third flag comes from the static
        /// SolnoRio.
        /// </summary>
        public static void SetSalesManAppRights_V2(string cmpPath, string cmpYr, string yearList, int IsSpecificAccount, int IsSpecificProduct)
        {
            GlobalClass.WriteLog("SetSalesManAppRights Call MS035 ", LogType.Debug, cmpPath);
            if (isAuth != "obnolor")
            {
                return;
            }
            try
            {
                objSyncMain.SetAppRights_MS92("S", cmpPath, cmpYr, yearList, (IsSpecificAccount != 0), (IsSpecificProduct != 0), SolnoRio, false, false, ConRPT); 
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, LogType.Error, "");
            }
        }

        /// <summary>
        /// Passes the product flag (non-zero counts as true) together with the current SolnoRio,
        /// LRGIMG, ANDRPLST and ConRPT values. The account flag is always false for consumer
        /// rights.
        /// </summary>
        public static void SetConsumerAppRights_V2(string cmpPath, string cmpYr, string yearList, int IsSpecificProduct)
        {
            GlobalClass.WriteLog("ConsumerAppRights Call MS036 ", LogType.Debug, cmpPath);
            if (isAuth != "obnolor")
            {
                return;
            }
            try
            {
                objSyncMain.SetAppRights_MS92("C", cmpPath, cmpYr, yearList, false, (IsSpecificProduct!=0), SolnoRio,LRGIMG,ANDRPLST,ConRPT);
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, LogType.Error, "");
            }
        }

        /// <summary>
        /// These flags start false and are overwritten from the web setup each time StartWebSync_V3
        /// reads it successfully. The app-rights, user-field and consumer methods read them later.
        /// </summary>
        private static bool SolnoRio = false;
        private static bool LRGIMG = false;
        private static bool LIVESTOCK = false;
        public static bool ANDRPLST = false;
        public static bool SOLLARO = false;
        public static bool Con_Group_Filter { get; set; } = false;
        private static bool ConRPT = false; 

        /// <summary>
        /// Forwards every selection flag and the customer ID unchanged. Unlike StartWebSync_V3, it
        /// neither sets the selection properties on the shared instance nor refreshes the static
        /// flags.
        /// </summary>
        public static int  StartSync_V3(string cmpPath, string cmpYr, string yearList, string cmpStcode, string CopyType,int IsSSAccount,int IsSSProduct,int IsSCProduct,string custID)
        {
            try
            {
                if (isAuth != "obnolor")
                {
                    return 0;
                }                
                return objSyncMain.StartSync(cmpPath, cmpYr, yearList, cmpStcode,CopyType, IsSSAccount, IsSSProduct, IsSCProduct, custID);
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, LogType.Error, "");
                return 0;
            }
        }

        /// <summary>
        /// Convert.ToBoolean turns any non-zero integer into true, for example 2 becomes true and 0
        /// becomes false. These values are set on the shared instance before the web start so that
        /// the start can see them.
        /// </summary>
        public static int StartWebSync_V3(string cmpPath, string cmpYr, string yearList, string cmpStcode, string CopyType, int IsSSAccount, int IsSSProduct, int IsSCProduct, string custID)
        {
            try
            {
                if (isAuth != "obnolor")
                {
                    return 0;
                }
                objSyncMain.IsSpecificAccountSelection_S = Convert.ToBoolean(IsSSAccount);
                objSyncMain.IsSpecificProductSelection_S = Convert.ToBoolean(IsSSProduct);
                objSyncMain.IsSpecificProductSelection_C = Convert.ToBoolean(IsSCProduct);
                int rsp = objSyncMain.StartWebSync(cmpPath, cmpYr, yearList, cmpStcode, CopyType, IsSSAccount, IsSSProduct, IsSCProduct, custID);
                // The flags below are read from shWeb after the start. If shWeb or its setup is
                // missing, the inner catch resets only SolnoRio and LRGIMG. The other flags keep the
                // values from the previous call.
                MCopyType = CopyType;
                try
                {
                    SolnoRio = objSyncMain.shWeb._sSetup._mSetup.SolnoRio;
                    LRGIMG = objSyncMain.shWeb._sSetup._mSetup.LRGIMG;
                    ANDRPLST = objSyncMain.shWeb._sSetup._mSetup.ANDRPLST;
                    DualStock = objSyncMain.shWeb._sSetup._mSetup._GE000235;
                    SOLLARO = objSyncMain.shWeb._sSetup._mSetup.SOLLARO;
                    LIVESTOCK = objSyncMain.shWeb._sSetup._mSetup.LIVESTK;
                    ConRPT = objSyncMain.shWeb._sSetup._mSetup.ConRPT;
                }
                catch { SolnoRio = false; LRGIMG = false; }
                return rsp;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, LogType.Error, "");
                return 0;
            }
        }

        /// <summary>
        /// Opens the same registration dialog as RegisterNode with the second argument true. It
        /// skips the blank and "0" checks on the customer ID.
        /// </summary>
        public static int RegisterNodeForFree(string custID)
        {
            if (isAuth != "obnolor")
            {
                return 0;
            }
            try
            {
                frmSoftwareSetup f = new frmSoftwareSetup(custID,true);
                if (f.ShowDialog() == DialogResult.OK)
                {
                    MessageBox.Show("Miracle registered for Android/IOS sync.", "Miracle", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                f.Dispose();
                return 1;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, LogType.Error, "");
            }
            return 0;
        }

        /// <summary>
        /// Builds a status snapshot for one per-company instance found in dictMSync. The company
        /// key is lowercased, so differently cased paths find the same entry; an unregistered
        /// company gives null. Each IsNull flag starts true and is cleared only when the matching
        /// part exists, so a caller can tell a missing part from a zero value.
        /// </summary>
        public static object GetGUIX(string company)
        {
            if (dictMSync.ContainsKey(company.ToLower()))
            {
                msyncMain CmpMain = dictMSync[company.ToLower()].objMSync;
                GUI gui = new GUI();
                gui.IsNull_shWeb = true;
                gui.IsNull_shWifi = true;
                gui.IsNull_WifiManager = true;
                gui.IsNull_ObjMSync = true;
                if (CmpMain != null)
                {
                    gui.IsNull_ObjMSync = false;
                    // Progress values are copied only when the holder has an instance.
                    gui.ProPer = CmpMain.ProgressPersentage;
                    gui.ProPac = CmpMain.ProgressPacket;
                    gui.ProAct = CmpMain.ProgressActivity;
                }
                if (CmpMain.shWeb != null)
                {
                    gui.IsNull_shWeb = false;
                    if (CmpMain.shWeb.um != null && CmpMain.shWeb.um.LastSync.HasValue)
                    {
                        // LastSync is read only when the nullable has a value.
                        gui.UL_LastSync = CmpMain.shWeb.um.LastSync.Value;
                    }
                    if (CmpMain.shWeb.um != null)
                    {
                        gui.UL_IsRunning = CmpMain.shWeb.um.IsRunning;
                        gui.IsProcessRunning_UM = CmpMain.shWeb.um.IsProcessRunning;
                        if (CmpMain.shWeb.um.dm != null)
                        {
                            gui.DL_IsRunning = CmpMain.shWeb.um.dm.IsRunning;
                            if (CmpMain.shWeb.um.dm.LastSync.HasValue)
                            {
                                gui.DL_LastSync = CmpMain.shWeb.um.dm.LastSync.Value;
                            }
                        }
                        if (CmpMain.shWeb.um.im != null)
                        {
                            gui.MP_IsRunning = CmpMain.shWeb.um.im.IsRunning;
                            if (CmpMain.shWeb.um.im.LastSync.HasValue)
                            {
                                gui.MP_LastSync = CmpMain.shWeb.um.im.LastSync.Value;
                            }
                        }
                    }
                    // IsNull_Sconfig is assigned only inside the shWeb branch, so without a web
                    // handler it keeps whatever default GUI gives it.
                    gui.IsNull_Sconfig = true;
                    if (CmpMain.shWeb._sSetup != null)
                    {
                        gui.IsNull_Sconfig = false;
                        gui.Interval = CmpMain.shWeb._sSetup.SyncInterval;
                        gui.Yearlist = CmpMain.shWeb._sSetup.YearsString;
                        gui.MVersion = CmpMain.shWeb._sSetup.MiracleVersionNo;
                    }
                }
                if (CmpMain.shWifi != null)
                {
                    gui.IsNull_shWifi = false;
                    if (CmpMain.shWifi.wfm != null)
                    {
                        gui.IsNull_WifiManager = false;
                        gui.IsRunning_WifiManager = CmpMain.shWifi.wfm.IsRunning;
                    }
                }
                return gui;
            }
            return null;
        }

        /// <summary>
        /// Gathers the live sync objects and three method handles for a status window. A null
        /// company means the shared objSyncMain; otherwise the per-company entry is used, and an
        /// unknown company gives null. The caller can invoke FSM, SSM or SWM on CallingObject
        /// through reflection.
        /// </summary>
        public static object GetGUIXR(string company = null)
        {
            if (company == null)
            {
                GUIX gui = new GUIX();
                if (objSyncMain.shWeb != null)
                {
                    gui.SHE = objSyncMain.shWeb;
                    // SHI is set only inside the web branch, so when shWeb is null SHI stays unset
                    // even if shWifi exists. WM is still filled from shWifi below.
                    gui.SHI = objSyncMain.shWifi;
                    if (objSyncMain.shWeb.um != null)
                    {
                        gui.UM = objSyncMain.shWeb.um;
                    }
                    if (objSyncMain.shWeb.um != null && objSyncMain.shWeb.um.dm != null)
                    {
                        gui.DM = objSyncMain.shWeb.um.dm;
                    }
                    if (objSyncMain.shWeb.um != null && objSyncMain.shWeb.um.im != null)
                    {
                        gui.IM = objSyncMain.shWeb.um.im;
                    }
                }
                if (objSyncMain.shWifi != null)
                {
                    if (objSyncMain.shWifi.wfm != null)
                    {
                        gui.WM = objSyncMain.shWifi.wfm;
                    }
                }
                gui.CallingObject = objSyncMain;
                // GetMethod looks up public methods by name only. It returns null when no such
                // method exists and throws if the name is overloaded.
                gui.FSM = objSyncMain.GetType().GetMethod("ForceSyncWeb");
                gui.SSM = objSyncMain.GetType().GetMethod("StopWebSync");
                gui.SWM = objSyncMain.GetType().GetMethod("StopWifiSync");
                return gui;
            }
            if (dictMSync.ContainsKey(company.ToLower()))
            {
                msyncMain CmpMain = dictMSync[company.ToLower()].objMSync;
                GUIX gui = new GUIX();
                if (CmpMain.shWeb != null)
                {
                    gui.SHE = CmpMain.shWeb;
                    gui.SHI = CmpMain.shWifi;
                    if (CmpMain.shWeb.um != null)
                    {
                        gui.UM = CmpMain.shWeb.um;
                    }
                    if (CmpMain.shWeb.um != null && CmpMain.shWeb.um.dm != null)
                    {
                        gui.DM = CmpMain.shWeb.um.dm;
                    }
                    if (CmpMain.shWeb.um != null && CmpMain.shWeb.um.im != null)
                    {
                        gui.IM = CmpMain.shWeb.um.im;
                    }
                }
                if (CmpMain.shWifi != null)
                {
                    if (CmpMain.shWifi.wfm != null)
                    {
                        gui.WM = CmpMain.shWifi.wfm;
                    }
                }
                gui.CallingObject = CmpMain;
                gui.FSM = CmpMain.GetType().GetMethod("ForceSyncWeb");
                gui.SSM = CmpMain.GetType().GetMethod("StopWebSync");
                gui.SWM = CmpMain.GetType().GetMethod("StopWifiSync");
                return gui;
            }
            return null;
        }

        /// <summary>
        /// Maps each lowercased company path to a holder that owns its msyncMain instance. Adds,
        /// removes and forwarded calls run under lockdictMSync, but each ContainsKey check runs
        /// before the lock is taken.
        /// </summary>
        public static Dictionary<string, msyncHolder> dictMSync = new Dictionary<string, msyncHolder>();
        private static Object lockdictMSync = new object();
        /// <summary>
        /// Reuses an existing entry and simply starts it again. Otherwise it builds a new instance
        /// from mPath with GUIRequired off, starts it, and records the company name and GUID when a
        /// web handler exists.
        /// </summary>
        public static int StartSyncX(string cmpPath, string cmpYr, string yearList, string cmpStcode, string mInfo, string mPath, string CopyType,int IsSSAccount,int IsSSProduct,int IsSCProduct,string CustomerID)
        {
            if (dictMSync.ContainsKey(cmpPath.ToLower()))
            {
                return dictMSync[cmpPath.ToLower()].objMSync.StartSync(cmpPath, cmpYr, yearList, cmpStcode, CopyType, IsSSAccount, IsSSProduct, IsSCProduct, CustomerID);
            }
            msyncHolder h = new msyncHolder();
            h.CmpPath = cmpPath;
            h.MirInfo = mInfo;
            msyncMain objMSync = new msyncMain(mPath);
            objMSync.GUIRequired = false;
            int rsp = objMSync.StartSync(cmpPath, cmpYr, yearList, cmpStcode, CopyType, IsSSAccount, IsSSProduct, IsSCProduct, CustomerID);
            if (objMSync.shWeb != null)
            {
                h.CmpName = objMSync.shWeb._sSetup.CompanyName;
                h.CmpGUID = objMSync.shWeb._sSetup.CompanyGuid;
            }
            h.objMSync = objMSync;
            // The holder is added whatever StartSync returned, so a failed start (rsp 0) still
            // leaves an entry that later X calls will reuse.
            lock (lockdictMSync)
            {
                dictMSync.Add(cmpPath.ToLower(), h);
            }
            return rsp;
        }

        /// <summary>
        /// The only X method that checks isAuth, and it checks inside the lock. An unknown path
        /// does nothing.
        /// </summary>
        public static void ForceSyncWebX(string cmpPath, bool IsFromUtility=false)
        {
            if (dictMSync.ContainsKey(cmpPath.ToLower()))
            {
                lock (lockdictMSync)
                {                    
                    if (isAuth != "obnolor")
                    {
                        return;
                    }
                    try
                    {
                        dictMSync[cmpPath.ToLower()].objMSync.ForceSyncWeb(IsFromUtility);                    
                    }
                    catch (Exception ex)
                    {
                        GlobalClass.WriteLog(ex, LogType.Error, "");
                    }
                }
            }
        }

        /// <summary>
        /// Stops the instance but keeps its dictionary entry, so a later StartSyncX for the same
        /// path reuses it.
        /// </summary>
        public static void StopSyncX(string cmpPath)
        {
            if (dictMSync.ContainsKey(cmpPath.ToLower()))
            {
                lock (lockdictMSync)
                {
                    dictMSync[cmpPath.ToLower()].objMSync.StopSync();
                }
            }
        }

        /// <summary>
        /// Unlike StartSyncX, a new instance is kept only when it has a web handler and the start
        /// returned 1. Otherwise it is dropped, and the next call builds another one.
        /// </summary>
        public static int StartWebSyncX(string cmpPath, string cmpYr, string yearList, string cmpStcode,string mInfo, string mPath, string CopyType,int IsSSAccount=0,int IsSSProduct=0,int IsSCProduct=0,string CustomerID="-999999")
        {
            if (dictMSync.ContainsKey(cmpPath.ToLower()))
            {
                return dictMSync[cmpPath.ToLower()].objMSync.StartWebSync(cmpPath, cmpYr, yearList, cmpStcode,CopyType, IsSSAccount, IsSSProduct, IsSCProduct, CustomerID);
            }
            msyncHolder h = new msyncHolder();
            h.CmpPath = cmpPath;
            h.MirInfo = mInfo;
            msyncMain objMSync = new msyncMain(mPath);
            objMSync.GUIRequired = false;
            int rsp = objMSync.StartWebSync(cmpPath, cmpYr, yearList, cmpStcode, CopyType, IsSSAccount, IsSSProduct, IsSCProduct, CustomerID);
            if (objMSync.shWeb != null)
            {
                if (rsp == 1)
                {
                    h.CmpName = objMSync.shWeb._sSetup.CompanyName;
                    h.CmpGUID = objMSync.shWeb._sSetup.CompanyGuid;
                    h.objMSync = objMSync;
                    lock (lockdictMSync)
                    {
                        dictMSync.Add(cmpPath.ToLower(), h);
                    }
                }
            }
            return rsp;
        }

        /// <summary>
        /// Stops web sync and then removes the entry, so the next start for this path builds a
        /// fresh instance.
        /// </summary>
        public static void StopWebSyncX(string cmpPath)
        {
            if (dictMSync.ContainsKey(cmpPath.ToLower()))
            {
                lock (lockdictMSync)
                {
                    dictMSync[cmpPath.ToLower()].objMSync.StopWebSync();
                    dictMSync.Remove(cmpPath.ToLower());
                }
            }
        }

        /// <summary>
        /// The new instance is built with an empty path, not from mInfo or a caller path, and is
        /// added whatever the start returned. The customer ID is passed through as given.
        /// </summary>
        public static int StartWifiSyncX(string cmpName, string cmpPath, string cmpYr, string yearList, string cmpStcode, string _CmpGuid, string _CmpLangID, string mInfo, string CustomerID)
        {
            if (dictMSync.ContainsKey(cmpPath.ToLower()))
            {
                return dictMSync[cmpPath.ToLower()].objMSync.StartWifiSync(cmpName, cmpPath, cmpYr, yearList, cmpStcode, _CmpGuid, _CmpLangID,CustomerID);
            }
            msyncHolder h = new msyncHolder();
            h.CmpPath = cmpPath;
            h.MirInfo = mInfo;
            msyncMain objMSync = new msyncMain("");
            objMSync.GUIRequired = false;
            int rsp = objMSync.StartWifiSync(cmpName, cmpPath, cmpYr, yearList, cmpStcode, _CmpGuid, _CmpLangID,CustomerID);
            if (objMSync.shWeb != null)
            {
                h.CmpName = objMSync.shWeb._sSetup.CompanyName;
                h.CmpGUID = objMSync.shWeb._sSetup.CompanyGuid;
            }
            h.objMSync = objMSync;
            lock (lockdictMSync)
            {
                dictMSync.Add(cmpPath.ToLower(), h);
            }
            return rsp;
        }

        /// <summary>
        /// Removes the entry after stopping Wifi, whichever start created it. A web or full sync
        /// held by the same entry loses its dictionary slot.
        /// </summary>
        public static void StopWifiSyncX(string cmpPath)
        {
            if (dictMSync.ContainsKey(cmpPath.ToLower()))
            {
                lock (lockdictMSync)
                {
                    dictMSync[cmpPath.ToLower()].objMSync.StopWifiSync();
                    dictMSync.Remove(cmpPath.ToLower());
                }
            }
        }

        /// <summary>
        /// Passes true, while SyncStatus passes false for the shared instance.
        /// </summary>
        public static void SyncStatusX(string cmpPath)
        {
            if (dictMSync.ContainsKey(cmpPath.ToLower()))
            {
                lock (lockdictMSync)
                {
                    dictMSync[cmpPath.ToLower()].objMSync.SyncStatus(true);
                }
            }
        }


        /// <summary>
        /// Returns fixed text followed by the path without touching any instance. For example,
        /// "C:\Co" gives "MS91 Force callinngC:\Co".
        /// </summary>
        public static string ForceSyncX(string cmpPath)
        {            
            return "MS91 Force callinng"+cmpPath;
        }

        /// <summary>
        /// Set only by StartWebSync_V3, whether or not the start succeeded. It stays null until
        /// that method runs.
        /// </summary>
        public static string MCopyType { get; private set; }
        /// <summary>
        /// The private setter means only this class writes it, from the web setup field _GE000235
        /// in StartWebSync_V3.
        /// </summary>
        public static bool DualStock { get; private set; } 
    }
}
