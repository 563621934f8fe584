/*
 * Static methods of the MR class that drive GST portal work through the shared GT95 client objGP:
 * downloading GSTR-2B data into DBF files, fetching taxpayer registration details and return
 * status into the local database, opening the taxpayer detail screens, and checking, preparing,
 * uploading, resetting and error-reporting GSTR-1. Each method that calls the portal creates objGP
 * if it is null and points it at a company folder before the call. The direct-mode GSTR-1 calls
 * skip that setup, so the VFP wrappers do it first and then chain CheckStatus, PrepareOffline and
 * Upload or Reset in that order. Failures are reported through GlobalClass._lastError, with 0 or
 * an empty string as the return value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using MelriZo;
using Newtonsoft.Json;
using System.Windows.Forms;
using MelriZo.GP;
using MelriZo.GSP.Syderio;
using BelneBex;

namespace MelriZo
{
    public partial class MR
    {
        /// <summary>
        /// Downloads GSTR-2B for one return period and converts it to DBF under exportPath,
        /// returning 1 on success and 0 otherwise with the reason in GlobalClass._lastError. With
        /// expType "J" it either converts JSON already on disk (offline mode) or fetches JSON from
        /// the portal through objGP. The fetched JSON is also saved to exportFilePath.
        /// </summary>
        public static int DownloadGSTR2B_GP(string gstn, string returnPeriod, string yearPath, string exportPath, string exportFilePath, string expType)
        {
            GlobalClass.WriteLog("GT92.GT270 -> GSTIN : " + gstn + ", returnPeriod : " + returnPeriod + ", yearPath : " + yearPath
                    + ", exportPath : " + exportPath + ", exportFilePath : " + exportFilePath + ", expType : " + expType
                    , GlobalClass.LogType.Info);
            int returnVal = 0;

            try
            {
                // Cleared first so that a 0 return carries only this call's error, because every
                // failure branch below writes into this shared field.
                GlobalClass._lastError = "";

                // The connectivity check runs before the offline-file check, so the offline branch
                // below is also reached only when Internet() returns 1.
                if (AxMRDLLST91.MR.Internet() != 1)
                {
                    GlobalClass._lastError = NoInternet;
                    return 0;
                }

                // objGP is shared by every method in this class and created once, on first use.
                // Later calls reuse it, together with its login state.
                if (objGP == null)
                {
                    objGP = new AxMRDLLGT95.GT95();
                }

                // The company path is the parent of the year folder. For example, "D:\A\CMP\Y1\"
                // is trimmed to "D:\A\CMP\Y1", and GetDirectoryName then gives "D:\A\CMP". The
                // TrimEnd is needed because, with the trailing backslash left on, GetDirectoryName
                // would return the year folder itself.
                objGP.SetCompanyPath(Path.GetDirectoryName(yearPath.TrimEnd('\\')));

                bool isOffline;
                // The marker file is looked up by a relative name, so it is resolved against the
                // process's current working directory. When the file is there, no portal request
                // is made for the JSON download.
                if (File.Exists("IMSOFFLINE.TXT"))
                {
                    isOffline = true;
                }
                else
                {
                    isOffline = false;
                }

                AxMRDLLGT95.GstResponse resp = null;

                // Only "J" (any case) is handled. "E" and every other value end with an "Invalid
                // export type." error and a 0 return.
                if (expType.ToUpper() == "J") // for JSON
                {
                    if (isOffline)
                    {
                        // In offline mode the JSON is read by BelneBex from exportPath, not
                        // fetched, and its return value is passed straight back. The error text is
                        // copied from BelneBex only when that value is 0.
                        returnVal = BelneBex.MR.GenerateDBFFromGSTR2BJson_New(exportPath, gstn, yearPath, "Y", null);

                        if (returnVal == 0)
                            GlobalClass._lastError = BelneBex.MR.GetLastError();

                        return returnVal;
                    }

                    // Fetches the GSTR-2B JSON for returnPeriod through the portal session that
                    // objGP holds.
                    resp = objGP.GSTR2BJSON(returnPeriod);

                    if (resp.success)
                    {
                        string errMsg = "";
                        // returnVal becomes 1 only when the DBF export reports success. The JSON
                        // is written to exportFilePath after the export attempt in both cases. If
                        // that write throws, the catch below records the error, but returnVal
                        // keeps the value it already had.
                        if (!new BelneBex.GSTR2B.GSTR2BHandler(exportPath).ExportDBF(gstn, resp.Content, ref errMsg))
                        {
                            GlobalClass._lastError = errMsg;
                        }
                        else
                        {
                            returnVal = 1;
                        }

                        //Save Json file for reference
                        File.WriteAllText(exportFilePath, resp.Content);
                    }
                    else
                    {
                        GlobalClass._lastError = resp.ErrorMessage;
                    }
                }
                else if (expType.ToUpper() == "E")
                {
                    // Both non-JSON branches set the same message, so "E" gets no separate
                    // handling.
                    GlobalClass._lastError = "Invalid export type.";
                }
                else
                {
                    GlobalClass._lastError = "Invalid export type.";
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from the portal client or the file write, is logged
                // and reduced to its message. The method then returns whatever returnVal held when
                // the exception was thrown.
                GlobalClass._lastError = ex.Message;
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return returnVal;
        }


        #region logout
        /// <summary>
        /// Normalises a login mode to "W" or "O". "O" stays "O" unless objGP exists and IsLoginGP()
        /// reports an active session, in which case it becomes "W". Any other input, including
        /// null, becomes "W".
        /// </summary>
        public static string LoginAssign(string login)
        {
            if (login == "O")
            {
                if (objGP == null)
                    return "O";
                if (objGP.IsLoginGP())
                {
                    return "W";
                }
                else
                {
                    return "O";
                }
            }
            else
            {
                return "W";
            }
        }
        #endregion

        #region Download Return

        //DownloadReturn Single
        public static int ShowCMPDetailsSingle_GP(string gstin, string CustomerID, string dbPath, string sgstin, string fy, string accCode, string login)
        {
            GlobalClass.WriteLog("GT271 Start", GlobalClass.LogType.Info);
            login = LoginAssign(login);

            // Account codes whose first four characters are "ACMP" (any case) are replaced by
            // "COMPANY". accCode must have at least four characters, or Substring throws out of
            // this method, since there is no try block here.
            if (accCode.Substring(0, 4).ToUpper() == "ACMP")
            {
                accCode = "COMPANY";
            }
            // The company screen skips the licence and subscription checks because useSyderio is
            // false.
            return ShowTPDetailsSingleCommon(gstin, CustomerID, dbPath, sgstin, fy, accCode, login, false, false);
        }

        /// <summary>
        /// Refreshes one party's taxpayer details without opening any screen: it normalises the
        /// login mode, then passes only dbPath, sgstin and accCode on to GP_GetTPDetails, whose 1/0
        /// result it returns.
        /// </summary>
        public static int UpdateGstinDetails_GP(string gstin, string CustomerID, string dbPath, string sgstin, string fy, string accCode, string login)
        {
            login = LoginAssign(login);
            return GP_GetTPDetails(dbPath, sgstin, accCode, login);
        }

        /// <summary>
        /// Logs out each GT95 client object that has been created. All three calls share one try
        /// block whose catch swallows everything, so an exception from one LogOut skips the clients
        /// after it, and nothing is reported.
        /// </summary>
        public static void Logout_GP()
        {
            try
            {
                if (objGP != null)
                {
                    GlobalClass.WriteLog("GT92.GT273 LogOut GT95", GlobalClass.LogType.Info);
                    objGP.LogOut();
                }

                if (objEP != null)
                {
                    GlobalClass.WriteLog("GT92.GT273 LogOut GT95EP", GlobalClass.LogType.Info);
                    objEP.LogOut();
                }

                if (objEINV != null)
                {
                    GlobalClass.WriteLog("GT92.GT273 LogOut GT95EINV", GlobalClass.LogType.Info);
                    objEINV.LogOut();
                }
            }
            catch { }
        }
        #endregion

        #region showtpdetails

        #region Common Function for TP Details SinglePage and MultiAccount

        /// <summary>
        /// Validates the inputs, works out the licence flag, and then opens the single-account form
        /// in party mode or company mode, returning the form's result. A failed licence or
        /// subscription check does not stop the form from opening: it only sets isLic to false and
        /// leaves a message in _lastError for the form to act on.
        /// </summary>
        private static int ShowTPDetailsSingleCommon(string gstin, string CustomerID, string dbPath, string sgstin, string fy, string accCode, string login, bool useSyderio = true, bool partyDetails = true)
        {
            GlobalClass.WriteLog("Show TP Details Single Common", GlobalClass.LogType.Info);
            
            GlobalClass._lastError = "";
            int returnValue = 0; 
            bool isLic = true;
            GlobalClass._lastError = "";
            // sgstin is required in every mode. gstin and CustomerID are checked only when
            // useSyderio is true.
            if (String.IsNullOrWhiteSpace(sgstin))
            {
                GlobalClass._lastError = "Invalid GSTIN!";
                return returnValue;
            }
            if (useSyderio)
            {
                int cid = 0;
                // A CustomerID that is not a number leaves cid at 0, so it is rejected the same
                // way as an explicit "0".
                int.TryParse(CustomerID, out cid);
                if (String.IsNullOrWhiteSpace(gstin))
                {
                    GlobalClass._lastError = "Invalid GSTIN!";
                    return returnValue;
                }
                if (cid == 0)
                {
                    GlobalClass._lastError = "Invalid CustomerID!";
                    return returnValue;
                }

                // Any licence result other than "N" marks the customer as unlicensed for this
                // GSTIN and formats the customer and GSTIN into the alert text.
                if (AxMRDLLST91.MR.SYDERIOLicensed(cid, gstin) != "N")
                {
                    GlobalClass._lastError = String.Format(SyderioLicAlert, CustomerID, gstin);
                    isLic = false;
                }

                // The subscription messages are appended with +=, so they follow any licence alert
                // already in _lastError. A registration error takes precedence over expiry,
                // because of the else-if.
                if (GlobalClass.ISNeedToCheckAMC(CustomerID))
                {
                    AxMRDLLST91.AMCParams amc = AxMRDLLST91.MR.AmcExpired();
                    if (amc.IsError)
                    {
                        GlobalClass._lastError += " Software Registration Error ";
                        isLic = false;
                    }
                    else if (amc.IsAMCExpired)
                    {
                        GlobalClass._lastError += " Software Subscription Expired ";
                        isLic = false;
                    }
                    amc = null;
                }
            }

            try
            {
                // partyDetails picks the form method: ShowTPDetails for a party account, or
                // ShowCompanyTPDetails for the company's own GSTIN. The chosen method's return
                // value becomes this method's result.
                GUI.FrmSingleAccHandler _t = new GUI.FrmSingleAccHandler(gstin, CustomerID, dbPath, accCode, sgstin, fy, useSyderio, isLic, login);
                if (partyDetails) 
                    returnValue = _t.ShowTPDetails(login);
                else
                    returnValue = _t.ShowCompanyTPDetails();
            }
            catch (Exception ex)
            { 
                GlobalClass._lastError = ex.Message;
                // The error is shown to the user as well as logged and stored, and returnValue
                // stays 0.
                MessageBox.Show(ex.Message, "Miracle", MessageBoxButtons.OK, MessageBoxIcon.Error);
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return returnValue;
        }

        /// <summary>
        /// The multi-account counterpart of the single-page method. It runs the same CustomerID,
        /// GSTIN, licence and subscription checks, in a different order and without an sgstin
        /// check, and then opens FrmMultiAccount modally for the financial year.
        /// </summary>
        private static int ShowTPDetailsMultiCommon(string gstin, string CustomerID, string dbPath, string fy, string login, bool useSyderio = true)
        {
            GlobalClass._lastError = "";
            int returnValue = 0;
            bool isLic = true;
            GlobalClass._lastError = "";
            if (useSyderio)
            {
                int cid = 0;
                int.TryParse(CustomerID, out cid);
                if (cid == 0)
                {
                    GlobalClass._lastError = "Invalid CustomerID!";
                    return returnValue;
                }
                if (String.IsNullOrWhiteSpace(gstin))
                {
                    GlobalClass._lastError = "Invalid GSTIN!";
                    return returnValue;
                }

                // The raw licence result is logged before it is compared, so the actual value can
                // be read from the log when the alert appears.
                string licRes = AxMRDLLST91.MR.SYDERIOLicensed(cid, gstin);
                GlobalClass.WriteLog(licRes, GlobalClass.LogType.Info);
                if (licRes != "N")
                {
                    GlobalClass._lastError = String.Format(SyderioLicAlert, CustomerID, gstin);
                    isLic = false;
                }

                if (GlobalClass.ISNeedToCheckAMC(CustomerID))
                {
                    AxMRDLLST91.AMCParams amc = AxMRDLLST91.MR.AmcExpired();
                    if (amc.IsError)
                    {
                        GlobalClass._lastError += " Software Registration Error ";
                        isLic = false;
                    }
                    else if (amc.IsAMCExpired)
                    {
                        GlobalClass._lastError += " Software Subscription Expired ";
                        isLic = false;
                    }
                    amc = null;
                }
            }

            try
            {
                int year = 0;
                // The first four characters of fy are taken as the starting year; for example,
                // "2023-24" gives 2023. A non-numeric prefix shows "Invalid Financial Year". An fy
                // shorter than four characters makes Substring throw, which lands in the catch
                // below.
                if (int.TryParse(fy.Substring(0, 4), out year))
                {
                    GUI.FrmMultiAccount _t = new GUI.FrmMultiAccount(gstin, CustomerID, dbPath, year, fy, login);
                    _t.Is_Licenced = isLic;
                    _t.Is_Syderio = useSyderio;
                    // The dialog's result is not examined: once the form has been shown, the
                    // method returns 1 however it was closed.
                    _t.ShowDialog();
                    returnValue = 1;
                }
                else
                {
                    GlobalClass._lastError = "Invalid Financial Year";
                    MessageBox.Show("Invalid Financial Year", "Taxpayer Details | Miracle", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (Exception ex)
            {
                GlobalClass._lastError = ex.Message;
                MessageBox.Show("Something went wrong!\n" + ex.Message, "Taxpayer Details | Miracle", MessageBoxButtons.OK, MessageBoxIcon.Error);
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return returnValue;
        }

        #endregion

        #region GP GSTP SINGLE ACCOUNT FUNCTIONS

        /// <summary>
        /// Fetches one GSTIN's registration and address details from the portal and writes them to
        /// the account accCode in the database at dbPath. It returns 1 only after that write. With
        /// login "W" it uses the logged-in calls; otherwise it uses the direct lookup.
        /// </summary>
        public static int GP_GetTPDetails(string dbPath, string sgstin, string accCode, string login)
        {
            GlobalClass.WriteLog("GP Get TP Details, Serach GSTIN : " + sgstin + ", Login : " + (login == "W" ? "WithLogin" : "WithoutLogin"), GlobalClass.LogType.Info);
            int returnValueInt = 0;
            if (AxMRDLLST91.MR.Internet() != 1)
            {
                GlobalClass._lastError = NoInternet;
                return 0;
            }

            if (string.IsNullOrWhiteSpace(sgstin))
            {
                GlobalClass._lastError = "Invalid Party GSTIN!";
                return returnValueInt;
            }

            try
            {
                // The logged-in path needs two successful portal calls. If the business-place call
                // fails, nothing is written, 0 is returned and _lastError stays empty, because
                // only a failure of the first call records resp.ErrorMessage.
                if (login == "W")
                {
                    GlobalClass._lastError = "";

                    if (objGP == null)
                    {
                        objGP = new AxMRDLLGT95.GT95();
                    }

                    // Same company-path derivation as elsewhere: the parent of dbPath after
                    // trailing backslashes are removed.
                    objGP.SetCompanyPath(Path.GetDirectoryName(dbPath.TrimEnd('\\')));

                    AxMRDLLGT95.GstResponse resp = objGP.TPDETAILS(sgstin);

                    if (resp.success)
                    {
                        TPDETLS _tp = new TPDETLS();
                        GlobalClass.WriteLog 
                            (sgstin + " GSTIN TP Details Model : " + resp.Content, GlobalClass.LogType.Info);

                        _tp.reg = 
                            JsonConvert.DeserializeObject<TP_REG_DETLS>(resp.Content);

                        // resp is reused for the second request, so after this line the first
                        // response's content is no longer reachable through it.
                        resp = objGP.TPDETAILS_BUSPLACE(sgstin);

                        if (resp.success)
                        {
                            GlobalClass.WriteLog
                            (sgstin + " GSTIN TP Business Details Model : " + resp.Content, GlobalClass.LogType.Info);

                            _tp.address =
                            JsonConvert.DeserializeObject<TP_ADDR_DETLS>(resp.Content);

                            // The database is updated only when both the registration part and the
                            // address part of _tp have been filled.
                            SyderioMDataHandler wInccdb = new SyderioMDataHandler(dbPath);
                            wInccdb.UpdateTaxpayerDetails_GP(accCode, _tp);
                            returnValueInt = 1;
                        }
                    }
                    else
                    {
                        GlobalClass._lastError = resp.ErrorMessage;
                    }
                }
                else
                {
                    GlobalClass._lastError = "";

                    if (objGP == null)
                    {
                        objGP = new AxMRDLLGT95.GT95();
                    }

                    objGP.SetCompanyPath(Path.GetDirectoryName(dbPath.TrimEnd('\\')));

                    // A single direct lookup replaces the two logged-in calls, with "1" passed as
                    // the second argument.
                    AxMRDLLGT95.GstResponse resp = objGP.TPDETAILSDIRECT(sgstin, "1");

                    if (resp.success)
                    {
                        TPDETLS _tp = new TPDETLS();
                        // Both models are deserialised from the same JSON, so each one takes
                        // whichever of its properties appear in that single response.
                        _tp.reg = JsonConvert.DeserializeObject<TP_REG_DETLS>(resp.Content);
                        _tp.address = JsonConvert.DeserializeObject<TP_ADDR_DETLS>(resp.Content);

                        SyderioMDataHandler wInccdb = new SyderioMDataHandler(dbPath);
                        wInccdb.UpdateTaxpayerDetails_GP(accCode, _tp);
                        returnValueInt = 1;
                    }
                    else
                    {
                        GlobalClass._lastError = resp.ErrorMessage;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions, including JSON deserialisation failures, are only stored in
                // _lastError. Unlike other methods here, this one does not log them.
                GlobalClass._lastError = ex.Message;
            }

            return returnValueInt;
        }

        /// <summary>
        /// Fetches a GSTIN's return filing status and stores it against accCode for the financial
        /// year. It returns 1 only when the response contains filing-status data and the database
        /// update has run.
        /// </summary>
        public static int GP_GetTPReturnStatus(string dbPath, string sgstin, string fy, string accCode, string login)
        { 
            GlobalClass._lastError = "";
            int returnValueInt = 0;
            if (AxMRDLLST91.MR.Internet() != 1)
            {
                GlobalClass._lastError = NoInternet;
                return 0;
            }

            if (string.IsNullOrWhiteSpace(sgstin))
            {
                GlobalClass._lastError = "Invalid Party GSTIN!";
                return returnValueInt;
            }

            try
            {
                if (objGP == null)
                {
                    objGP = new AxMRDLLGT95.GT95();
                }

                objGP.SetCompanyPath(Path.GetDirectoryName(dbPath.TrimEnd('\\')));
                AxMRDLLGT95.GstResponse resp = null;

                // Without a login, the direct call needs a financial-year start. The default comes
                // from the current date: months 4 to 12 give the current calendar year, and months
                // 1 to 3 give the previous one.
                if (login == "O")
                {
                    string[] fyArr = fy.Split('-');
                    string fyr = "";
                    if (System.DateTime.Now.Month >= 4 && System.DateTime.Now.Month <= 12)
                        fyr = System.DateTime.Now.Year.ToString();
                    else
                        fyr = (System.DateTime.Now.Year - 1).ToString();

                    // An fy with exactly one hyphen overrides the date-based default with its
                    // first part; for example, "2023-24" gives "2023".
                    if (fyArr.Length == 2)
                    {
                        fyr = fyArr[0];
                    }

                    resp = objGP.TPRETDETAILSDIRECT(sgstin, fyr);
                }
                else
                    resp = objGP.TPRETDETAILS(sgstin);

                 
                if (resp.success)
                {
                    // A successful response counts as data only if its text contains
                    // "FILINGSTATUS" in any case. Otherwise the method returns 0 with a "no
                    // records" message.
                    if (!String.IsNullOrWhiteSpace(resp.Content) && resp.Content.ToUpper().Contains("FILINGSTATUS"))
                    {
                        string fyRet = "";
                        List<string> fyret = fy.Split('-').ToList();
                        // The short year form is expanded to a full one. For "2023-24", fyret[0]
                        // is "2023", its first two characters are "20", and fyret[1] is "24",
                        // giving "2023-2024". An fy without a hyphen makes fyret[1] throw, and the
                        // catch stores that error.
                        fyRet = fyret[0] + "-" + fyret[0].Substring(0, 2) + fyret[1];

                        TP_RET_STATUS _tp = JsonConvert.DeserializeObject<TP_RET_STATUS>(resp.Content);

                        SyderioMDataHandler wInccdb = new SyderioMDataHandler(dbPath);
                        wInccdb.UpdateReturnStatus_GP(accCode, fyRet, _tp);
                        returnValueInt = 1;
                    }
                    else
                    {
                        GlobalClass._lastError = "No GST return records found for GSTIN : " + sgstin + "of year : " + fy;    
                    }
                }
                else
                {
                    GlobalClass._lastError = resp.ErrorMessage;
                }
            }
            catch (Exception ex)
            {
                GlobalClass._lastError = ex.Message;
            }
            return returnValueInt;
        }
        #endregion

        #region GSTR1 Controls

        /// <summary>
        /// Returns true only when Internet() reports 1. Otherwise it returns false with the
        /// no-internet message, or with the exception text if the check itself throws.
        /// </summary>
        public static bool Validate_Internet()
        {
            bool returnBool = false;
            try
            {
                if (AxMRDLLST91.MR.Internet() == 1)
                    returnBool = true;
                else
                {
                    GlobalClass._lastError = NoInternet; 
                }
            }
            catch (Exception ex)
            {
                GlobalClass._lastError = ex.Message;

                GlobalClass.WriteLog("Error : Validate_Internet : " + ex.Message, GlobalClass.LogType.Error);
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return returnBool;
        }
                
        /// <summary>
        /// Reads the GSTR-1 status for a return period. _direct = 1 returns the bare status, such
        /// as "FIL"; any other value returns type, due date and status joined by ColSep. An empty
        /// string means failure or that no GSTR1 entry was found.
        /// </summary>
        public static string GSTR1_CheckStatus(string _retPeriod, int _direct, string _yearPath)
        {
            bool isDirect = _direct == 1;
            GlobalClass.WriteLog(
                    "Start : GSTR1 Check Status. Ret.Period : " + _retPeriod +
                    ", Direct Call : " + isDirect.ToString() + ", Year Path : " + _yearPath,
                    GlobalClass.LogType.Info);

            string returnString = "";
            try
            {
                // Direct calls skip period validation and client setup, so the caller must already
                // have created objGP and set its company path. If objGP is still null, the
                // GetStatus call below throws and the error is caught.
                if(!isDirect) // taken for compatibility for direct call
                {
                    if (!GP.GSTR1Upload.Validate_retPeriod(_retPeriod, ""))
                    {
                        return returnString;
                    }

                    if (objGP == null)
                    {
                        objGP = new AxMRDLLGT95.GT95();
                    }

                    GlobalClass.WriteLog("Set company path ", GlobalClass.LogType.Info);
                    objGP.SetCompanyPath(Path.GetDirectoryName(_yearPath.TrimEnd('\\')));
                }

                // This portal call is made by both modes; only the preparation before it differs.
                AxMRDLLGT95.GstResponse resp = objGP.GetStatus(_retPeriod);

                if (resp.success)
                {
                    GlobalClass.WriteLog(
                        "Get Status Model : " + resp.Content, GlobalClass.LogType.Info);

                    GP.GSTR1Upload.ReturnStatus returnStatus =
                            JsonConvert.DeserializeObject<GP.GSTR1Upload.ReturnStatus>(resp.Content);

                    // Only a null user list counts as an invalid response. A list with no GSTR1
                    // entry returns "" without setting _lastError.
                    if (returnStatus.data.user != null)
                    {
                        foreach (GP.GSTR1Upload.userModel userEntry in returnStatus.data.user)
                        {
                            if (userEntry.returns != null)
                            {
                                foreach (GP.GSTR1Upload.returnsModel hndt in userEntry.returns)
                                {
                                    // The return type is compared without regard to case, and the
                                    // first GSTR1 entry in a user's returns ends that inner loop.
                                    if (hndt.return_ty.ToUpper() == "GSTR1")
                                    {
                                        // Direct mode returns only the status code, because the
                                        // VFP wrappers compare it against "RTF", "NF" and "FIL".
                                        if (isDirect)
                                        {
                                            returnString = hndt.status;
                                        }
                                        else
                                        {
                                            returnString = hndt.return_ty + ColSep +
                                                            hndt.due_dt + ColSep +
                                                            hndt.status;
                                        }

                                        GlobalClass.WriteLog(
                                            "Retrun Get Status : " +
                                            hndt.return_ty + ColSep +
                                            hndt.due_dt + ColSep +
                                            hndt.status, GlobalClass.LogType.Info);

                                        break;
                                    }
                                }
                            }
                            
                            // The outer loop stops at the first user that produced a non-empty
                            // result. A GSTR1 entry with an empty status lets the search go on to
                            // the next user.
                            if(!String.IsNullOrEmpty(returnString))
                                break;
                        }
                    }
                    else
                    {
                        // returnString is already empty here; it is assigned again so that the
                        // failure result is explicit.
                        GlobalClass._lastError = "Invalid response.";

                        GlobalClass.WriteLog("Error : CheckStatus : " + GlobalClass._lastError, GlobalClass.LogType.Error);

                        returnString = "";
                    }
                }
                else
                {
                    GlobalClass._lastError = resp.ErrorMessage;

                    GlobalClass.WriteLog("Error Response not success : CheckStatus : " + GlobalClass._lastError, GlobalClass.LogType.Error);

                    return returnString;
                }
            }
            catch (Exception ex)
            {
                GlobalClass._lastError = ex.Message;

                GlobalClass.WriteLog("Error Exception : CheckStatus : " + GlobalClass._lastError, GlobalClass.LogType.Error);
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return returnString;
        }

        /// <summary>
        /// Asks the portal for the offline upload history of a return period. In direct mode it
        /// returns the reference IDs joined by RawSep; in other modes it returns number, date,
        /// time, reference ID and status per upload. The special value "RETWEB_23" is returned when
        /// the portal answers with that error code, and "" is returned on any other failure.
        /// </summary>
        public static string GSTR1_PrepareOffline(string _retPeriod, int _direct, string _yearPath)
        {
            bool isDirect = _direct == 1;

            GlobalClass.WriteLog(
                    "Start : GSTR1 prepare offline. Ret.Period : " + _retPeriod +
                    ", Direct Call : " + isDirect.ToString() + ", Year Path : " + _yearPath,
                    GlobalClass.LogType.Info);

            string returnString = "";
            try
            {
                if (!isDirect) // taken for compatibility for direct call
                {
                    if (!GP.GSTR1Upload.Validate_retPeriod(_retPeriod, ""))
                    {
                        return returnString;
                    }

                    if (objGP == null)
                    {
                        objGP = new AxMRDLLGT95.GT95();
                    }

                    objGP.SetCompanyPath(Path.GetDirectoryName(_yearPath.TrimEnd('\\')));
                }

                AxMRDLLGT95.GstResponse resp = objGP.PrepareOffline(_retPeriod);

                if (resp.success)
                {
                    GlobalClass.WriteLog("GSTR1 prepare offline model : " + resp.Content,
                        GlobalClass.LogType.Info);

                    GP.GSTR1Upload.OfflineModel prnOff =
                            JsonConvert.DeserializeObject<GP.GSTR1Upload.OfflineModel>(resp.Content);

                    // A status of 0 is a portal-side error. RETWEB_23 is passed back as the result
                    // instead of being stored as an error, so that callers can tell it apart from
                    // other failures.
                    if (prnOff.status == 0)
                    {
                        // errorCode is compared exactly, including case.
                        if (prnOff.error.errorCode == "RETWEB_23")
                        {
                            returnString = "RETWEB_23";
                        }
                        else
                        {
                            returnString = "";
                            GlobalClass._lastError = prnOff.error.detailMessage;

                            GlobalClass.WriteLog("Error : prepare offline : " + GlobalClass._lastError, GlobalClass.LogType.Error);
                        }
                    }
                    else
                    {
                        // A null upload list leaves returnString empty, so a successful call with
                        // no uploads gives the same "" as a failure.
                        if (prnOff.data.upload != null)
                        {
                            foreach (GP.GSTR1Upload.UploadOffline upload in prnOff.data.upload)
                            {
                                if (isDirect)
                                {
                                    // Each entry is followed by a separator. For example, two
                                    // uploads "R1" and "R2" build "R1"+RawSep+"R2"+RawSep before
                                    // the trailing separator is removed below.
                                    returnString = returnString + upload.ref_id + RawSep;
                                }
                                else
                                {
                                    returnString = returnString +
                                                upload.num.ToString() + ColSep +
                                                upload.date + ColSep +
                                                upload.time + ColSep +
                                                upload.ref_id + ColSep +
                                                upload.status + RawSep;
                                    }
                            }
                        }

                        if (!string.IsNullOrEmpty(returnString))
                        {
                            // Removes exactly one trailing RawSep, measured by its length, so a
                            // multi-character separator is removed whole.
                            returnString = returnString.Substring(0, returnString.Length - RawSep.Length);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalClass._lastError = ex.Message;

                GlobalClass.WriteLog("Error Exception : prepare offline : " + GlobalClass._lastError, GlobalClass.LogType.Error);
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return returnString;
        }

        /// <summary>
        /// Uploads the GSTR-1 JSON file for a return period and returns the portal's reference ID,
        /// or "" on any failure. If the portal call itself is not successful, _lastError is left as
        /// it was.
        /// </summary>
        public static string GSTR1_UploadGSTR1(string _retPeriod, string _jsonfilepath, string _yearPath)
        {
            GlobalClass.WriteLog(
                    "Start : GSTR1 upload. Ret.Period : " + _retPeriod +
                    ", Json file : " + _jsonfilepath +
                    ", Year Path : " + _yearPath,
                    GlobalClass.LogType.Info);

            string returnString = "";
            try
            {
                if (objGP == null)
                {
                    objGP = new AxMRDLLGT95.GT95();
                }

                objGP.SetCompanyPath(Path.GetDirectoryName(_yearPath.TrimEnd('\\')));

                AxMRDLLGT95.GstResponse resp = objGP.UploadGSTR1(_retPeriod, _jsonfilepath);

                if (resp.success)
                {
                    GlobalClass.WriteLog("GSTR1 upload model " + resp.Content, GlobalClass.LogType.Info);

                    GP.GSTR1Upload.uploadGSTR1 prnUpld =
                        JsonConvert.DeserializeObject<GP.GSTR1Upload.uploadGSTR1>(resp.Content);

                    // Only a status of exactly 1 counts as accepted. Any other value gets a
                    // generic error message instead of the portal's own detail.
                    if (prnUpld.status == 1)
                    {
                        returnString = prnUpld.data.reference_id;
                    }
                    else
                    {
                        GlobalClass._lastError = "Error in Upload GSTR1.";
                        GlobalClass.WriteLog("Error : GSTR1 upload : " + GlobalClass._lastError, GlobalClass.LogType.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalClass._lastError = ex.Message;
                GlobalClass.WriteLog("Error Exception : GSTR1 upload : " + GlobalClass._lastError, GlobalClass.LogType.Error);
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }

            return returnString;
        }

        /// <summary>
        /// Checks whether GSTR-1 form details can be fetched for the period. On success it returns
        /// a fixed confirmation text rather than the form data, and on failure it returns "".
        /// </summary>
        public static string GSTR1_GetFormDetails(string _retPeriod, string _yearPath)
        {
            GlobalClass.WriteLog(
                    "Start : GSTR1 get form details." + _retPeriod +
                    ", Year Path : " + _yearPath,
                    GlobalClass.LogType.Info);

            string returnString = "";
            try
            {
                if (objGP == null)
                {
                    objGP = new AxMRDLLGT95.GT95();
                }

                objGP.SetCompanyPath(Path.GetDirectoryName(_yearPath.TrimEnd('\\')));

                AxMRDLLGT95.GstResponse resp = objGP.GetFormDetails(_retPeriod);

                if (resp.success)
                {
                    GlobalClass.WriteLog("GSTR1 get form details model : " + resp.Content, GlobalClass.LogType.Info);

                    GP.GSTR1Upload.formDtl prnFormDtl =
                            JsonConvert.DeserializeObject<GP.GSTR1Upload.formDtl>(resp.Content);

                    if (prnFormDtl.status != 1)
                    {
                        returnString = "";
                        GlobalClass._lastError = "Error in get form details.";
                        GlobalClass.WriteLog("Error : Get form details : " + GlobalClass._lastError, GlobalClass.LogType.Error);
                    }
                    else
                    {
                        returnString = "Form details is available.";
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalClass._lastError = ex.Message;
                GlobalClass.WriteLog("Error Exception : Get form details : " + GlobalClass._lastError, GlobalClass.LogType.Error);
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }

            return returnString;
        }

        /// <summary>
        /// Asks the portal to reset GSTR-1 for the period and GSTIN. On success it returns the
        /// reference ID and transaction ID joined by ColSep, and otherwise "".
        /// </summary>
        public static string GSTR1_ResetGSTR1(string _retPeriod, string _gstin, string _yearPath)
        {
            GlobalClass.WriteLog(
                    "Start : GSTR1 reset. Ret.Period : " + _retPeriod +
                    ", GSTIN : " + _gstin +
                    ", Year Path : " + _yearPath,
                    GlobalClass.LogType.Info);

            string returnString = "";
            try
            {
                if (objGP == null)
                {
                    objGP = new AxMRDLLGT95.GT95();
                }

                objGP.SetCompanyPath(Path.GetDirectoryName(_yearPath.TrimEnd('\\')));

                AxMRDLLGT95.GstResponse resp = objGP.ResetGSTR1(_retPeriod, _gstin);

                if (resp.success)
                {
                    GlobalClass.WriteLog("GSTR1 reset model " + resp.Content, GlobalClass.LogType.Info);

                    GP.GSTR1Upload.FileModel prnRst =
                        JsonConvert.DeserializeObject<GP.GSTR1Upload.FileModel>(resp.Content);

                    if (prnRst.status != 1)
                    {
                        GlobalClass._lastError = "Error in Reset.";
                        GlobalClass.WriteLog("Error : GSTR1 reset model " + GlobalClass._lastError, GlobalClass.LogType.Error);
                    }
                    else
                    {
                        // For example, reference "A" and transaction "B" give "A"+ColSep+"B".
                        returnString = prnRst.data.reference_id + ColSep + prnRst.data.trans_id;
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalClass._lastError = ex.Message;
                GlobalClass.WriteLog("Error Exception : GSTR1 reset model " + GlobalClass._lastError, GlobalClass.LogType.Error);
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }

            return returnString;
        }

        /// <summary>
        /// Runs the full reset sequence after validating the period and the GSTIN: check the
        /// status, prepare offline, reset, and then check the status again. Each step is called in
        /// direct mode where its result is compared, and any failed step returns "". The final
        /// result is the non-direct status string (type, due date, status), so the caller can see
        /// the state after the reset.
        /// </summary>
        public static string GSTR1_ResetGSTR1_VFP(string _retPeriod, string _gstin, string _yearPath)
        {
            GlobalClass.WriteLog(
                    "Start : GSTR1 reset by vfp. Ret.Period : " + _retPeriod +
                    ", GSTIN : " + _gstin +
                    ", Year Path : " + _yearPath,
                    GlobalClass.LogType.Info);

            string returnString = "";
            string _res = "";
            try
            {
                // Validate_retPeriod is given an empty file path because a reset involves no
                // upload file. It is expected to set its own error when it rejects the period.
                if (!GP.GSTR1Upload.Validate_retPeriod(_retPeriod, "")) { return ""; }
                if (String.IsNullOrWhiteSpace(_gstin))
                {
                    GlobalClass._lastError = "Empty GSTIN not allowed.";
                    return "";
                }

                if (objGP == null)
                {
                    objGP = new AxMRDLLGT95.GT95();
                }

                objGP.SetCompanyPath(Path.GetDirectoryName(_yearPath.TrimEnd('\\')));

                // objGP has been created and pointed at the company above, which the direct-mode
                // calls need because they skip that setup.
                _res = GSTR1_CheckStatus(_retPeriod, 1, _yearPath);

                // Only the statuses RTF and NF go ahead; "FIL", an empty status from a failed
                // check and every other status stop here.
                if (!(_res == "RTF" || _res == "NF"))
                {
                    if (_res == "FIL")
                        GlobalClass._lastError = "GSTR1 status is Filed, so can't Reset.";
                    else
                        GlobalClass._lastError = "GSTR1 status is unknown : " + _res + ", so can't Reset.";
                    return "";
                }

                // An empty result covers both a failed call and a period with no uploads listed;
                // either way the reset does not go ahead.
                _res = GSTR1_PrepareOffline(_retPeriod, 1, _yearPath);

                if (String.IsNullOrWhiteSpace(_res))
                {
                    return "";
                }
                // RETWEB_23 gets its own message here, because PrepareOffline returns that code
                // instead of setting _lastError.
                if (_res == "RETWEB_23")
                {
                    GlobalClass._lastError = "No offline transaction for the given return period";
                    return "";
                }

                // The reset request is sent only after the status check and the offline
                // preparation above have both passed.
                _res = GSTR1_ResetGSTR1(_retPeriod, _gstin, _yearPath);
                if (String.IsNullOrWhiteSpace(_res))
                {
                    return "";
                }

                // _direct = 0 returns the formatted type|due-date|status string instead of the
                // bare code.
                returnString = GSTR1_CheckStatus(_retPeriod, 0, _yearPath);

            }
            catch (Exception ex)
            {
                GlobalClass._lastError = ex.Message;
                GlobalClass.WriteLog("Error Exception : Reset GSTR1." + GlobalClass._lastError, GlobalClass.LogType.Error);
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }

            return returnString;
        }

        /// <summary>
        /// Uploads a GSTR-1 JSON file through the same gated sequence as the reset: validate, check
        /// the status, prepare offline, and then upload. After a successful upload it calls
        /// GSTR1_FileGSTR1. The return value is the upload's reference ID, or "" if any step fails.
        /// </summary>
        public static string GSTR1_UploadGSTR1_VFP(string _retPeriod, string _jsonfilepath, string _yearPath, string _gstin, string _rtn_typ)
        {
            GlobalClass.WriteLog(
                    "Start : GSTR1 upload by vfp. Ret.Period : " + _retPeriod +
                    ", json file : " + _jsonfilepath +
                    ", YearPath : " + _yearPath +
                    ", GSTIN : " + _gstin +
                    ", Return Type : " + _rtn_typ,
                    GlobalClass.LogType.Info);

            string returnString = "";
            string _res = "";
            try
            {
                if (String.IsNullOrWhiteSpace(_jsonfilepath))
                {
                    GlobalClass._lastError = "json file not provided.";
                    return "";
                }
                // The file path is checked for emptiness first, so Validate_retPeriod always
                // receives a non-empty path here.
                if (!GP.GSTR1Upload.Validate_retPeriod(_retPeriod, _jsonfilepath)) { return ""; }

                if (objGP == null)
                {
                    objGP = new AxMRDLLGT95.GT95();
                }

                objGP.SetCompanyPath(Path.GetDirectoryName(_yearPath.TrimEnd('\\')));

                _res = GSTR1_CheckStatus(_retPeriod, 1, _yearPath);

                // Only the statuses RTF and NF let the upload go ahead; an empty status from a
                // failed check stops it too, and "FIL" is given its own message.
                if (!(_res == "RTF" || _res == "NF"))
                {
                    if (_res == "FIL")
                        GlobalClass._lastError = "GSTR1 status is Filed, so can't Upload.";
                    else
                        GlobalClass._lastError = "GSTR1 status is unknown : " + _res + ", so can't Upload.";
                    return "";
                }

                // Unlike the reset flow, a RETWEB_23 result is non-empty, so it lets the upload
                // continue.
                _res = GSTR1_PrepareOffline(_retPeriod, 1, _yearPath);

                if (String.IsNullOrWhiteSpace(_res))
                {
                    return "";
                }

                // The upload receives the raw JSON file path and sets returnString to its
                // reference ID.
                returnString = GSTR1_UploadGSTR1(_retPeriod, _jsonfilepath, _yearPath);
                // GSTR1_FileGSTR1 runs only after an upload has returned a reference ID. Its
                // result is not used, so the caller still receives the reference ID.
                if (!String.IsNullOrWhiteSpace(returnString)) { GSTR1_FileGSTR1(_retPeriod, _gstin, _rtn_typ, _yearPath); }
            }
            catch (Exception ex)
            {
                GlobalClass._lastError = ex.Message;
                GlobalClass.WriteLog("Error Exception : Upload GSTR1 : " + GlobalClass._lastError, GlobalClass.LogType.Error);
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return returnString;
        }

        /// <summary>
        /// Requests the GSTR-1 error report for the period and returns a code and a text joined by
        /// ColSep. When the report is available, the code is 0 and the text is its first URL.
        /// Otherwise the code is the data status with its message, or "1" with the portal error
        /// when the outer status is not 1.
        /// </summary>
        public static string GSTR1_GenerateErrorFile(string _retPeriod, string _yearPath, string _flag)
        {
            GlobalClass.WriteLog(
                    "Start : GSTR1 generate error file. Ret.Period : " + _retPeriod +
                    ", YearPath : " + _yearPath +
                    ", Download file flag : " + _flag,
                    GlobalClass.LogType.Info);

            string returnString = "";
            try
            {
                if (objGP == null)
                {
                    objGP = new AxMRDLLGT95.GT95();
                }

                objGP.SetCompanyPath(Path.GetDirectoryName(_yearPath.TrimEnd('\\')));

                AxMRDLLGT95.GstResponse resp = objGP.GenerateErrorFile(_flag, _retPeriod);

                if (resp.success)
                {
                    GlobalClass.WriteLog("GSTR1 generate error file model : " + resp.Content, GlobalClass.LogType.Info);
                    GP.GSTR1Upload.ErrorFileModel errMod =
                        JsonConvert.DeserializeObject<GP.GSTR1Upload.ErrorFileModel>(resp.Content);

                    GlobalClass.WriteLog("GSTR1 generate error file model status : " + errMod.status.ToString(), GlobalClass.LogType.Info);

                    // The outer status describes the request itself; data.status describes the
                    // state of the error file inside a successful response.
                    if (errMod.status == 1)
                    {
                        if (errMod.data.status == 1)
                        {
                            returnString = errMod.data.status.ToString() + ColSep + errMod.data.msg;
                        }
                        else if (errMod.data.status == 0)
                        {
                            // When data.status is 0, only the first entry of url is used. An empty
                            // or null url list throws, and the catch stores that error.
                            returnString = errMod.data.status.ToString() + ColSep + errMod.data.url[0];
                        }
                        else
                        {
                            returnString = errMod.data.status.ToString() + ColSep + errMod.data.msg;
                            if (String.IsNullOrWhiteSpace(returnString))
                            {
                                GlobalClass._lastError = "Error in generate error file. Status 1";
                            }
                        }
                    }
                    else
                    {
                        // A failed request is reported with the prefix "1", the same prefix as
                        // data.status 1, followed by "errorCode : detailMessage".
                        returnString = "1" + ColSep + errMod.error.errorCode + " : " + errMod.error.detailMessage;
                        if (String.IsNullOrWhiteSpace(returnString))
                        {
                            GlobalClass._lastError = "Error in generate error file. Status 0";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalClass._lastError = ex.Message;
                GlobalClass.WriteLog("Error Exception : generate error file : " + GlobalClass._lastError, GlobalClass.LogType.Error);
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }

            return returnString;
        }

        #endregion

        #endregion
    }
}
