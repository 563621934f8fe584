/*
 * Authenticates a user with the Syderio GSP through GspHandler, then downloads GSTR2A sections or
 * the GSTR2B return and writes each result set as a JSON file under the download folder. Each
 * public download first calls CheckAuthentication. That call may open an OTP dialog and pass the
 * entered code to GenerateToken, and the fetches run only if it returns true. Every request builds
 * a fresh ApiParameters with a new RequestID, sets state, txn, username and GSTIN headers, and
 * shares the one _otherParams dictionary. Failures are logged, several paths store a message in
 * GlobalClass._lastError, and the download methods return "OK" or "ERROR".
 */
using MelriZo.GSP.Syderio;
using MelriZo.GSP.Syderio.Response;
using MelriZo.Syderio_GSP.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using MelriZo.Syderio_GSTR1;

namespace MelriZo.GSP.Syderio
{
    /// <summary>
    /// Holds one user's settings for a single return period; the same gstr2a envelope is serialized
    /// by both downloads, so its data list is replaced at the start of each run.
    /// </summary>
    class SyderioAPIHandler
    {
        private string CustomerID { get; set; }
        private string GSTIN { get; set; }
        private string DownloadPath { get; set; }
        private string StateCode { get; set; }
        private string Username { get; set; }
        private string ReturnPeriod { get; set; }

        /// <summary>
        /// Output envelope written to the download file; gstin and ret_period are fixed by the
        /// constructor and only data changes per call.
        /// </summary>
        private Syderio_GSP.Model.GSTR2A gstr2a = new Syderio_GSP.Model.GSTR2A();
        /// <summary>
        /// Holds GSTINNO and is handed by reference to every request's OtherParameters, so a change
        /// to it reaches all later calls on this instance.
        /// </summary>
        private Dictionary<string, string> _otherParams = new Dictionary<string, string>();

        /// <summary>
        /// No argument is checked; values go into headers and file names as given, and a null
        /// downloadPath only fails later when Path.Combine runs inside a download, which then
        /// returns "ERROR".
        /// </summary>
        public SyderioAPIHandler(string customerID, string gstin, string username, string stateCode, string retPeriod, string downloadPath)
        {
            this.CustomerID = customerID;
            this.GSTIN = gstin;
            this.DownloadPath = downloadPath;
            this.StateCode = stateCode;
            this.Username = username;
            this.ReturnPeriod = retPeriod;
            _otherParams.Add("GSTINNO", GSTIN);
            gstr2a.gstin = gstin;
            gstr2a.ret_period = retPeriod;
        }

        /// <summary>
        /// Exchanges a user-entered OTP for a token through GEN_AUTH_TOKEN and returns true only
        /// when ExecAPI succeeds with a ResponseData whose StatusCode is 200; nothing in this
        /// method reads or keeps the token itself.
        /// </summary>
        bool GenerateToken(string OTP)
        {
            bool success = false;
            try
            {
                GlobalClass.ddl.ChangeTitle("Generating Token...");
                GlobalClass.WriteLog("Generating Token...", GlobalClass.LogType.Info);
                GspHandler gsp = new GspHandler();
                gsp.CustomerID = this.CustomerID;
                ApiParameters parameters = new ApiParameters();
                parameters.ApiRequestData = new Models.RequestData();
                // RequestID is the GUID's 32 hex digits without dashes, upper-cased, e.g.
                // a1b2c3d4-e5f6-... becomes A1B2C3D4E5F6....
                parameters.ApiRequestData.RequestID = Guid.NewGuid().ToString().Replace("-", "").ToUpper();
                parameters.ApiRequestData.GSTIN = GSTIN;
                Dictionary<string, string> hdr = new Dictionary<string, string>();
                hdr.Add("state-cd", StateCode);
                hdr.Add("txn", "returns");
                // The otp header is what sets this header set apart from the one
                // CheckAuthentication sends.
                hdr.Add("otp", OTP);
                hdr.Add("username", Username);
                hdr.Add("gstin", this.GSTIN);
                parameters.ApiRequestData.HeaderParameters = hdr;
                parameters.ApiRequestData.OtherParameters = _otherParams;

                ResultData ret = gsp.ExecAPI(GSP.Syderio, API.GEN_AUTH_TOKEN, parameters);
                if (ret != null)
                {
                    if (ret.Success && ret.ReturnObject != null)
                    {
                        // The cast expects ExecAPI to return a Models.ResponseData; any other type
                        // throws InvalidCastException, which the catch logs, and the method then
                        // returns false.
                        Models.ResponseData respData = (Models.ResponseData)ret.ReturnObject;
                        if (respData != null && respData.StatusCode == 200)
                        {
                            success = true; GlobalClass.WriteLog("Token Generated Successfully", GlobalClass.LogType.Info);
                        }
                        else
                        {
                            // A non-200 reply is expected to carry JSON with a message field in
                            // ErrorMessage; plain text or null makes DeserializeObject throw, and
                            // the catch logs it while _lastError stays unchanged.
                            GlobalClass.WriteLog(respData.ErrorMessage, GlobalClass.LogType.Error);
                            ErrorResp objErrorResp = JsonConvert.DeserializeObject<ErrorResp>(respData.ErrorMessage);
                            if (objErrorResp != null && !string.IsNullOrEmpty(objErrorResp.message))
                            {
                                GlobalClass._lastError = objErrorResp.message;
                                GlobalClass.WriteLog(objErrorResp.message, GlobalClass.LogType.Error);
                            }
                        }
                    }
                    else
                    {
                        // ExecAPI reported failure or returned no object, so its ReturnMessage
                        // becomes _lastError.
                        GlobalClass._lastError = ret.ReturnMessage;
                        GlobalClass.WriteLog(ret.ReturnMessage, GlobalClass.LogType.Error);
                        GlobalClass.WriteLog("Received Success = False or Null ResponseData", GlobalClass.LogType.Info);
                    }
                }
                else
                {
                    GlobalClass.WriteLog("Received Null ResultData", GlobalClass.LogType.Info);
                }

            }
            catch (Exception ex)
            {
                // Any exception, such as a failed cast or JSON parse, is only logged, and success
                // stays false.
                GlobalClass.WriteLog(ex.Message, GlobalClass.LogType.Error);
            }
            return success;
        }
        /// <summary>
        /// Asks CHK_AUTH whether the user already has a session. A 200 reply with Content "OK"
        /// returns true, while Content "OTP" means an OTP was sent, so a modal dialog collects it
        /// and GenerateToken decides the result. A 200 reply with any other Content returns false
        /// without logging an error.
        /// </summary>
        bool CheckAuthentication()
        {
            bool result = false;
            try
            {
                GlobalClass.ddl.ChangeTitle("Checking Authentication...");
                GlobalClass.WriteLog("Checking Authentication...", GlobalClass.LogType.Info);
                GspHandler gsp = new GspHandler();
                gsp.CustomerID = this.CustomerID;
                ApiParameters parameters = new ApiParameters();
                parameters.ApiRequestData = new Models.RequestData();
                parameters.ApiRequestData.RequestID = Guid.NewGuid().ToString().Replace("-", "").ToUpper();
                Dictionary<string, string> hdr = new Dictionary<string, string>();
                hdr.Add("state-cd", StateCode);
                hdr.Add("txn", "returns");
                hdr.Add("username", Username);
                hdr.Add("gstin", GSTIN);
                parameters.ApiRequestData.HeaderParameters = hdr;
                parameters.ApiRequestData.OtherParameters = _otherParams;
                parameters.ApiRequestData.GSTIN = GSTIN;
                ResultData ret = gsp.ExecAPI(GSP.Syderio, API.CHK_AUTH, parameters);
                GlobalClass.WriteLog(ret.ReturnMessage, GlobalClass.LogType.Info);
                if (ret.Success && ret.ReturnObject != null)
                {
                    Models.ResponseData respData = (Models.ResponseData)ret.ReturnObject;
                    if (respData.StatusCode == 200)
                    {
                        // The match is exact and case-sensitive: "ok" or "OTP " passes neither
                        // test, so the method returns false.
                        if (respData.Content == "OTP")
                        {
                            GlobalClass.WriteLog("OTP Sent to User..", GlobalClass.LogType.Info);
                            string OTPValue = "";
                            frmOPTRequest otpReqForm = new frmOPTRequest();
                            // ShowDialog blocks until the form closes; only OK with non-empty text
                            // leads to GenerateToken, and text made only of spaces still counts as
                            // non-empty and is sent as the OTP.
                            if (otpReqForm.ShowDialog() == DialogResult.OK)
                            {
                                OTPValue = otpReqForm.txtOTPRequest.Text;
                                if (!string.IsNullOrEmpty(OTPValue))
                                {
                                    result = GenerateToken(OTPValue);
                                }
                                else
                                {
                                    GlobalClass.WriteLog("Received Empty OTP from User", GlobalClass.LogType.Info);
                                }
                            }
                            else { GlobalClass.WriteLog("OTP Form Cancelled By User", GlobalClass.LogType.Info); }

                        }
                        else if (respData.Content == "OK")
                        {
                            result = true;
                            GlobalClass.WriteLog("User is Already Authorized", GlobalClass.LogType.Info);
                        }
                    }
                    else
                    {
                        // Same non-200 handling as in GenerateToken: ErrorMessage must parse as
                        // JSON for _lastError to be set.
                        GlobalClass.WriteLog(respData.ErrorMessage, GlobalClass.LogType.Error);
                        ErrorResp objErrorResp = JsonConvert.DeserializeObject<ErrorResp>(respData.ErrorMessage);
                        if (objErrorResp != null && !string.IsNullOrEmpty(objErrorResp.message))
                        {
                            GlobalClass._lastError = objErrorResp.message;
                            GlobalClass.WriteLog(objErrorResp.message, GlobalClass.LogType.Error);
                        }
                    }
                }
                else
                {
                    // ExecAPI failed or gave no object, so its message is stored and the method
                    // returns false.
                    GlobalClass._lastError = ret.ReturnMessage;
                    GlobalClass.WriteLog(ret.ReturnMessage, GlobalClass.LogType.Error);
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex.Message, GlobalClass.LogType.Error);
            }
            return result;
        }

        /// <summary>
        /// Fetches one GSTR2A section for the period and wraps it in a GSTR2A_SectionData. A clean
        /// 200 reply gives status 1 with the raw Content in sec_data. Other outcomes give status 0
        /// and, where available, error text. The section object is returned even after an
        /// exception.
        /// </summary>
        private GSTR2A_SectionData downloadJSON_2A(string retPeriod, string sectionName)
        {
            GSTR2A_SectionData sectionData = new GSTR2A_SectionData();
            GlobalClass.ddl.ChangeTitle("Downloading GSTR2A Data...");
            try
            {
                // status and name are set first, so a later exception still returns a section with
                // status 0 and its name.
                sectionData.status = 0;
                sectionData.name = sectionName;
                GspHandler gsp = new GspHandler();
                gsp.CustomerID = this.CustomerID;
                ApiParameters parameters = new ApiParameters();
                GlobalClass.WriteLog("Downloading GSTR2A " + sectionName, GlobalClass.LogType.Info);
                parameters.ApiRequestData = new Models.RequestData();
                parameters.ApiRequestData.GSTIN = GSTIN;
                parameters.ApiRequestData.RequestID = Guid.NewGuid().ToString().Replace("-", "").ToUpper();
                Dictionary<string, string> queryParam = new Dictionary<string, string>();
                queryParam.Add("gstin", GSTIN);
                queryParam.Add("ret_period", retPeriod);
                // The section name goes out as the action query value, and that value alone picks
                // the section.
                queryParam.Add("action", sectionName);
                parameters.ApiRequestData.QueryParameters = queryParam;
                Dictionary<string, string> hdr = new Dictionary<string, string>();
                hdr.Add("state-cd", StateCode);
                hdr.Add("txn", "returns");
                hdr.Add("gstin", GSTIN);
                hdr.Add("username", Username);
                hdr.Add("ret_period", retPeriod);
                parameters.ApiRequestData.HeaderParameters = hdr;
                parameters.ApiRequestData.OtherParameters = _otherParams;
                // Every section goes through the GSTR2A_GET_B2B entry, whatever the action value
                // is.
                ResultData ret = gsp.ExecAPI(GSP.Syderio, API.GSTR2A_GET_B2B, parameters);
                if (ret.Success && ret.ReturnObject != null)
                {
                    Models.ResponseData respData = (Models.ResponseData)ret.ReturnObject;
                    if (respData.StatusCode == 200)
                    {
                        // A 200 reply can still carry an ErrorMessage; it is then stored as the
                        // section's error, logged at Info level, and status stays 0.
                        if (string.IsNullOrEmpty(respData.ErrorMessage))
                        {
                            sectionData.status = 1;
                            sectionData.sec_data = respData.Content;
                            GlobalClass.WriteLog("Received Data from Server", GlobalClass.LogType.Info);
                        }
                        else
                        {
                            sectionData.error = respData.ErrorMessage;
                            GlobalClass.WriteLog(respData.ErrorMessage, GlobalClass.LogType.Info);
                        }
                    }
                    else
                    {
                        GlobalClass.WriteLog(respData.ErrorMessage, GlobalClass.LogType.Error);
                        ErrorResp objErrorResp = JsonConvert.DeserializeObject<ErrorResp>(respData.ErrorMessage);

                        // error is assigned only when ErrorMessage parses to JSON with a non-empty
                        // message, and it holds the whole raw ErrorMessage, not just the message.
                        if (objErrorResp != null && !string.IsNullOrEmpty(objErrorResp.message))
                        {
                            sectionData.error = respData.ErrorMessage;
                            GlobalClass.WriteLog(objErrorResp.message, GlobalClass.LogType.Error);
                        }
                    }
                }
                else
                {
                    // ExecAPI failed or gave no object; its ReturnMessage becomes the section
                    // error.
                    sectionData.error = ret.ReturnMessage;
                    GlobalClass.WriteLog(ret.ReturnMessage, GlobalClass.LogType.Error);
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex.Message, GlobalClass.LogType.Error);
            }
            return sectionData;
        }
        /// <summary>
        /// Follows the request and result handling of downloadJSON_2A but makes one call for the
        /// whole GSTR2B return through GSTR2B_DOWNLOAD: the section is named "ALL" and the action
        /// is fixed to GET2B.
        /// </summary>
        private GSTR2A_SectionData downloadJSON_2B(string retPeriod)
        {
            GSTR2A_SectionData sectionData = new GSTR2A_SectionData();
            GlobalClass.ddl.ChangeTitle("Downloading GSTR2B Data...");
            try
            {
                sectionData.status = 0;
                sectionData.name = "ALL";
                GspHandler gsp = new GspHandler();
                gsp.CustomerID = this.CustomerID;
                ApiParameters parameters = new ApiParameters();
           
                GlobalClass.WriteLog("Downloading GSTR2B for " + retPeriod, GlobalClass.LogType.Info);
                parameters.ApiRequestData = new Models.RequestData();
                parameters.ApiRequestData.GSTIN = GSTIN;
                parameters.ApiRequestData.RequestID = Guid.NewGuid().ToString().Replace("-", "").ToUpper();
                Dictionary<string, string> queryParam = new Dictionary<string, string>();
                queryParam.Add("gstin", GSTIN);
                // The period travels as rtnprd in the query, while the header still uses
                // ret_period.
                queryParam.Add("rtnprd", retPeriod);
                queryParam.Add("action", "GET2B");
                parameters.ApiRequestData.QueryParameters = queryParam;
                Dictionary<string, string> hdr = new Dictionary<string, string>();
                hdr.Add("state-cd", StateCode);
                hdr.Add("txn", "returns");
                hdr.Add("gstin", GSTIN);
                hdr.Add("username", Username);
                hdr.Add("ret_period", retPeriod);
                parameters.ApiRequestData.HeaderParameters = hdr;
                parameters.ApiRequestData.OtherParameters = _otherParams;
           
                ResultData ret = gsp.ExecAPI(GSP.Syderio, API.GSTR2B_DOWNLOAD, parameters);
                if (ret.Success && ret.ReturnObject != null)
                {
                    Models.ResponseData respData = (Models.ResponseData)ret.ReturnObject;
                    if (respData.StatusCode == 200)
                    {
                        if (string.IsNullOrEmpty(respData.ErrorMessage))
                        {
                            sectionData.status = 1;
                            sectionData.sec_data = respData.Content;
                            GlobalClass.WriteLog("Received Data from Server", GlobalClass.LogType.Info);
                        }
                        else
                        {
                            sectionData.error = respData.ErrorMessage;
                            GlobalClass.WriteLog(respData.ErrorMessage, GlobalClass.LogType.Info);
                        }
                    }
                    else
                    {
                        GlobalClass.WriteLog(respData.ErrorMessage, GlobalClass.LogType.Error);
                        ErrorResp objErrorResp = JsonConvert.DeserializeObject<ErrorResp>(respData.ErrorMessage);

                        if (objErrorResp != null && !string.IsNullOrEmpty(objErrorResp.message))
                        {
                            sectionData.error = respData.ErrorMessage;
                            GlobalClass.WriteLog(objErrorResp.message, GlobalClass.LogType.Error);
                        }
                    }
                }
                else
                {
                    sectionData.error = ret.ReturnMessage;
                    GlobalClass.WriteLog(ret.ReturnMessage, GlobalClass.LogType.Error);
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex.Message, GlobalClass.LogType.Error);
            }
            return sectionData;
        }

        /// <summary>
        /// Authenticates once, then fetches each requested section in order and writes all of them,
        /// failed ones included, to ReturnPeriod + ".json" in DownloadPath, e.g. period P gives
        /// P.json. "OK" means only that authentication passed and the file was written; single
        /// sections may still have status 0.
        /// </summary>
        public string Download_GSTR2A(string[] sectionTypes)
        {
            string result = "OK";

            try
            {
                if (CheckAuthentication())
                {
                    // A new list keeps sections from an earlier call on this instance out of the
                    // file.
                    gstr2a.data = new List<GSTR2A_SectionData>();
                    // A null sectionTypes throws here and yields "ERROR"; an empty array writes a
                    // file whose data list is empty.
                    foreach (string sectionType in sectionTypes)
                    {
                        gstr2a.data.Add(downloadJSON_2A(ReturnPeriod, sectionType));
                    }

                    string jsonContent = JsonConvert.SerializeObject(gstr2a);
                    // WriteAllText replaces an existing file of that name and throws if the folder
                    // is missing, which the catch turns into "ERROR".
                    File.WriteAllText(Path.Combine(DownloadPath, ReturnPeriod + ".json"), jsonContent);
                }
                else
                {
                    // This fixed message replaces any more specific _lastError that
                    // CheckAuthentication stored.
                    result = "ERROR";
                    GlobalClass._lastError = "User authentication failed,please try again";
                    GlobalClass.WriteLog("User authentication failed,please try again", GlobalClass.LogType.Info);
                }
            }
            catch (Exception ex)
            {
                // The exception path returns "ERROR" without setting _lastError.
                result = "ERROR";
                GlobalClass.WriteLog(ex.Message, GlobalClass.LogType.Error);
            }

            return result;
        }
        /// <summary>
        /// Works like Download_GSTR2A with a single "ALL" section; the file name adds the GSTIN and
        /// a _2B suffix, e.g. GSTIN G and period P give G_P_2B.json, so it never has the same name
        /// as the 2A file for that period.
        /// </summary>
        public string Download_GSTR2B()
        {
            string result = "OK";

            try
            {
                if (CheckAuthentication())
                {
                    gstr2a.data = new List<GSTR2A_SectionData>();
                   
                    gstr2a.data.Add(downloadJSON_2B(ReturnPeriod));
                    string jsonContent = JsonConvert.SerializeObject(gstr2a);
                    File.WriteAllText(Path.Combine(DownloadPath, GSTIN + "_" + ReturnPeriod + "_2B.json"), jsonContent);
                }
                else
                {
                    result = "ERROR";
                    GlobalClass._lastError = "User authentication failed,please try again";
                    GlobalClass.WriteLog("User authentication failed,please try again", GlobalClass.LogType.Info);
                }
            }
            catch (Exception ex)
            {
                result = "ERROR";
                GlobalClass.WriteLog(ex.Message, GlobalClass.LogType.Error);
            }

            return result;
        }
    }
}
