/*
 * Looks up fixed provider and API codes, writes them with the customer ID and a version onto the
 * caller's ApiParameters, sends the request through GspApiHandler and turns a 200 reply into a
 * ResultData through GspResponseDataHandler. ExecAPI runs this inside a modal wait form and can
 * save the request body and the result as JSON files; ExecAPI_V2 runs it with neither. GetURL
 * fetches the service address only while URL is not an http address, and the address is then kept.
 * GetVouDetails reads a voucher and sets EInvoiceStatus and the bill number that names the saved
 * files, so it must run first for those names to carry a number.
 */
using MelriZo.Class;
using MelriZo.GSP.Models;
using frmWait = LorbeDor.frmWait;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace MelriZo.GSP
{
    internal class GspHandler
    {
        /// <summary>
        /// Defaults to "A" and is replaced by the first T63F05 value GetVouDetails finds; when no
        /// row is found the previous value stays, including one left by an earlier voucher on the
        /// same instance.
        /// </summary>
        public string EInvoiceStatus = "A";
        /// <summary>
        /// Keyed by the GSP enum; only FillGSP adds to it, and GetGSPDetails and ExecAPI read it.
        /// </summary>
        private Dictionary<GSP, GSPDetails> _gsp = new Dictionary<GSP, GSPDetails>();
        /// <summary>
        /// Keyed by the API enum; only FillAPI adds to it, and every execute call reads its code
        /// and version from here.
        /// </summary>
        private Dictionary<API, APIDetails> _api = new Dictionary<API, APIDetails>();

        /// <summary>
        /// Both fills use Dictionary.Add, which throws on a repeated key, so listing an enum value
        /// twice makes construction fail.
        /// </summary>
        public GspHandler()
        {
            FillGSP();
            FillAPI();
        }

        /// <summary>
        /// Checked by both execute methods: blank, or "0" after trimming, is rejected, and the
        /// trimmed value is what gets sent.
        /// </summary>
        public string CustomerID { get; set; }
        /// <summary>
        /// Empty until GetURL runs; once it holds an address starting with "http" it is reused by
        /// every later call on this instance.
        /// </summary>
        private string URL { get; set; }

        /// <summary>
        /// Set only by GetVouDetails from FIELD12; while it is still empty, the saved JSON file
        /// names start with an underscore.
        /// </summary>
        private string billNo = "";

        #region Fill GSP and API
        private void FillGSP()
        {
            // The codes G001 to G003 are copied into GspCode of each request; an enum value not
            // registered here makes the lookup in ExecAPI return null.
            _gsp.Add(GSP.Adaequare, new GSPDetails()
            {
                GspName = GSP.Adaequare,
                GspCode = "G001"
            });
            _gsp.Add(GSP.Syderio, new GSPDetails()
            {
                GspName = GSP.Syderio,
                GspCode = "G002"
            });
            _gsp.Add(GSP.CDSL, new GSPDetails()
            {
                GspName = GSP.CDSL,
                GspCode = "G003"
            });
        }
        private void FillAPI()
        {
            #region eWayBill
            // ApiCode is copied into each request and is also read back by GetApiLogPath to choose
            // a log folder, so changing a code here needs the matching case there. ApiVersion is
            // sent unless GSP_V2.txt exists.
            _api.Add(API.GENCEWB, new APIDetails()
            {
                ApiName = API.GENCEWB,
                ApiCode = "A0003",
                ApiVersion = "V5"
            });
            _api.Add(API.EXTENDVALIDITY, new APIDetails()
            {
                ApiName = API.EXTENDVALIDITY,
                ApiCode = "A0006",
                ApiVersion = "V5"
            });
            _api.Add(API.REGENTRIPSHEET, new APIDetails()
            {
                ApiName = API.REGENTRIPSHEET,
                ApiCode = "A0007",
                ApiVersion = "V5"
            });
            _api.Add(API.UPDATETRANSPORTER, new APIDetails()
            {
                ApiName = API.UPDATETRANSPORTER,
                ApiCode = "A0008",
                ApiVersion = "V5"
            });
            _api.Add(API.GETEWBFORTRANSPORTER, new APIDetails()
            {
                ApiName = API.GETEWBFORTRANSPORTER,
                ApiCode = "A0010",
                ApiVersion = "V5"
            });
            _api.Add(API.GETEWBFORTRANSPORTERBYGSTIN, new APIDetails()
            {
                ApiName = API.GETEWBFORTRANSPORTERBYGSTIN,
                ApiCode = "A0011",
                ApiVersion = "V5"
            });
            _api.Add(API.GETEWBOFOTHERPARTY, new APIDetails()
            {
                ApiName = API.GETEWBOFOTHERPARTY,
                ApiCode = "A0012",
                ApiVersion = "V5"
            });
            _api.Add(API.GETTRIPSHEET, new APIDetails()
            {
                ApiName = API.GETTRIPSHEET,
                ApiCode = "A0013",
                ApiVersion = "V5"
            });
            _api.Add(API.GETTRANSPORTERDETAILS, new APIDetails()
            {
                ApiName = API.GETTRANSPORTERDETAILS,
                ApiCode = "A0014",
                ApiVersion = "V5"
            });
            _api.Add(API.GETHSNDETAILS, new APIDetails()
            {
                ApiName = API.GETHSNDETAILS,
                ApiCode = "A0015",
                ApiVersion = "V5"
            });
            _api.Add(API.GETGSTINDETAILS, new APIDetails()
            {
                ApiName = API.GETGSTINDETAILS,
                ApiCode = "A0016",
                ApiVersion = "V5"
            });
            // The only entry registered with version V3 instead of V5.
            _api.Add(API.SEARCHTP, new APIDetails()
            {
                ApiName = API.SEARCHTP,
                ApiCode = "A0017",
                ApiVersion = "V3"
            });
            _api.Add(API.GSTR2A_GET_B2BA, new APIDetails()
            {
                ApiName = API.GSTR2A_GET_B2BA,
                ApiCode = "A0019",
                ApiVersion = "V5"
            });
            _api.Add(API.GSTR2A_GET_CDN, new APIDetails()
            {
                ApiName = API.GSTR2A_GET_CDN,
                ApiCode = "A0020",
                ApiVersion = "V5"
            });
            _api.Add(API.GSTR2A_GET_CDNA, new APIDetails()
            {
                ApiName = API.GSTR2A_GET_CDNA,
                ApiCode = "A0021",
                ApiVersion = "V5"
            });
            _api.Add(API.GSTR2A_GET_ISD, new APIDetails()
            {
                ApiName = API.GSTR2A_GET_ISD,
                ApiCode = "A0022",
                ApiVersion = "V5"
            });
            _api.Add(API.GSTR2A_GET_ISDA, new APIDetails()
            {
                ApiName = API.GSTR2A_GET_ISDA,
                ApiCode = "A0023",
                ApiVersion = "V5"
            });
            _api.Add(API.GSTR2A_GET_TDS, new APIDetails()
            {
                ApiName = API.GSTR2A_GET_TDS,
                ApiCode = "A0024",
                ApiVersion = "V5"
            });
            _api.Add(API.GSTR2A_GET_TDSA, new APIDetails()
            {
                ApiName = API.GSTR2A_GET_TDSA,
                ApiCode = "A0025",
                ApiVersion = "V5"
            });
            _api.Add(API.VEHEWB, new APIDetails()
            {
                ApiName = API.VEHEWB,
                ApiCode = "A0002",
                ApiVersion = "V5"
            });
            _api.Add(API.REJEWB, new APIDetails()
            {
                ApiName = API.REJEWB,
                ApiCode = "A0005",
                ApiVersion = "V5"
            });
            _api.Add(API.GENEWAYBILL, new APIDetails()
            {
                ApiName = API.GENEWAYBILL,
                ApiCode = "A0001",
                ApiVersion = "V5"
            });
            _api.Add(API.CANEWB, new APIDetails()
            {
                ApiName = API.CANEWB,
                ApiCode = "A0004",
                ApiVersion = "V5"
            });
            _api.Add(API.GETEWAYBILL, new APIDetails()
            {
                ApiName = API.GETEWAYBILL,
                ApiCode = "A0009",
                ApiVersion = "V5"
            });
            _api.Add(API.GSTR2A_GET_B2B, new APIDetails()
            {
                ApiName = API.GSTR2A_GET_B2B,
                ApiCode = "A0018",
                ApiVersion = "V5"
            });
            _api.Add(API.CHK_AUTH, new APIDetails()
            {
                ApiName = API.CHK_AUTH,
                ApiCode = "A0026",
                ApiVersion = "V5"
            });
            _api.Add(API.GEN_AUTH_TOKEN, new APIDetails()
            {
                ApiName = API.GEN_AUTH_TOKEN,
                ApiCode = "A0027",
                ApiVersion = "V5"
            });
            _api.Add(API.GEN_EWB_FROM_IRN, new APIDetails()
            {
                ApiName = API.GEN_EWB_FROM_IRN,
                ApiCode = "A0030",
                ApiVersion = "V5"
            });
            // A0031 and A0004 (CANEWB) both save their JSON files under the same EWB_Cancle
            // folder.
            _api.Add(API.CAN_EWB, new APIDetails()
            {
                ApiName = API.CAN_EWB,
                ApiCode = "A0031",
                ApiVersion = "V5"
            });
            _api.Add(API.GSTR2B_DOWNLOAD, new APIDetails()
            {
                ApiName = API.GSTR2B_DOWNLOAD,
                ApiCode = "A0032",
                ApiVersion = "V5"
            });
            _api.Add(API.GET_TPDETAILS, new APIDetails()
            {
                ApiName = API.GET_TPDETAILS,
                ApiCode = "A0033",
                ApiVersion = "V5"
            });
            _api.Add(API.GET_TPRETSTATUS, new APIDetails()
            {
                ApiName = API.GET_TPRETSTATUS,
                ApiCode = "A0034",
                ApiVersion = "V5"
            });
            #endregion

            #region eInvoice
            // The e-invoice codes A0028, A0029 and A0035 each have a log folder in GetApiLogPath,
            // as does A0030 above.
            _api.Add(API.GEN_EINVOICE, new APIDetails()
            {
                ApiName = API.GEN_EINVOICE,
                ApiCode = "A0028",
                ApiVersion = "V5"
            });
            _api.Add(API.CAN_EINVOICE, new APIDetails()
            {
                ApiName = API.CAN_EINVOICE,
                ApiCode = "A0029",
                ApiVersion = "V5"
            });
            _api.Add(API.GET_EINVOICE_BYIRN, new APIDetails()
            {
                ApiName = API.GET_EINVOICE_BYIRN,
                ApiCode = "A0035",
                ApiVersion = "V5"
            });
            #endregion
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Get GSP Details By passing GSP Enum
        /// </summary>
        /// <param name="gsp">GSP</param>
        /// <returns>GSP Details or Null</returns>
        public GSPDetails GetGSPDetails(GSP gsp)
        {
            // Returns null rather than throwing for an unregistered value; in ExecAPI a null here
            // surfaces as a NullReferenceException message in ReturnMessage.
            if (_gsp.ContainsKey(gsp))
            {
                return _gsp[gsp];
            }
            return null;
        }

        /// <summary>
        /// List of GSP
        /// </summary>
        /// <returns>GSP List</returns>
        public List<GSPDetails> GetAllGSP()
        {
            // A new list on each call, so callers can add or remove items without touching the
            // dictionary; the GSPDetails objects themselves are shared.
            return new List<GSPDetails>(_gsp.Values);
        }

        /// <summary>
        /// List of API
        /// </summary>
        /// <returns>API</returns>
        public List<APIDetails> GetAllAPI()
        {
            // The same copy-on-read as GetAllGSP, for the API entries.
            return new List<APIDetails>(_api.Values);
        }

        /// <summary>
        /// Get API Details
        /// </summary>
        /// <param name="api">API</param>
        /// <returns>API or Null</returns>
        public APIDetails GetAPIDetails(API api)
        {
            if (_api.ContainsKey(api))
            {
                return _api[api];
            }
            return null;
        }

        /// <summary>
        /// Execute all API
        /// </summary>
        /// <param name="gsp">GSP</param>
        /// <param name="api">API</param>
        /// <param name="gspParams">API Parameters</param>
        /// <returns>Resultdata</returns>
        public ResultData ExecAPI(GSP gsp, API api, ApiParameters gspParams, string rsPath = "")
        {
            // rsPath is an optional folder; when it is non-empty, the request body is saved before
            // sending and the result is saved after the dialog closes.
            GlobalClass.WriteLog("GSP.ExecAPI Validating", GlobalClass.LogType.Info);
            ResultData objResult = new ResultData();

            // Declared before assignment so the lambda can capture the variable and call
            // ChangeMessage on the form it is being passed to.
            frmWait frmWait = null;
            frmWait = new frmWait("Please wait...", "validating", () =>
            {
                try
                {
                    // Validation failures throw inside the lambda and end up in the catch below as
                    // ReturnMessage.
                    if (string.IsNullOrWhiteSpace(CustomerID) || CustomerID.Trim() == "0")
                    {
                        throw new Exception("Customer ID is not valid.");
                    }
                    // The request ID must be exactly 32 characters: a GUID formatted without
                    // hyphens passes, while the 36-character hyphenated form is rejected.
                    if (string.IsNullOrWhiteSpace(gspParams.ApiRequestData.RequestID) || gspParams.ApiRequestData.RequestID.Length != 32)
                    {
                        throw new Exception("API Request ID is not valid.");
                    }
                    // Fetches the address only when none is cached; the check is repeated after
                    // GetURL because that method swallows its own download errors.
                    if (string.IsNullOrWhiteSpace(URL) || !URL.StartsWith("http"))
                    {
                        frmWait.ChangeMessage("checking for url");
                        GetURL();
                    }
                    if (string.IsNullOrWhiteSpace(URL) || !URL.StartsWith("http"))
                    {
                        throw new Exception("Web URL not found.");
                    }

                    frmWait.ChangeMessage("processing request data");
                    bool isGSPV2 = false;
                    // A relative path, so the file is looked for in the current working directory;
                    // its presence alone forces version V2 for every API.
                    if (System.IO.File.Exists(@"GSP_V2.txt")) { isGSPV2 = true; }
                    // The lookups are not null-checked; dereferencing a null result throws, and
                    // the catch turns that into ReturnMessage.
                    GSPDetails gspDetails = GetGSPDetails(gsp);
                    APIDetails apiDetails = GetAPIDetails(api);
                    // These writes change the caller's ApiRequestData object, so the caller sees
                    // the filled codes after the call.
                    gspParams.ApiRequestData.CustomerID = CustomerID.Trim();
                    gspParams.ApiRequestData.ApiCode = apiDetails.ApiCode;
                    gspParams.ApiRequestData.ApiVersion = isGSPV2 ? "V2" : apiDetails.ApiVersion;
                    gspParams.ApiRequestData.GspCode = gspDetails.GspCode;


                    if (!string.IsNullOrWhiteSpace(rsPath))
                    {
                        // Defaults and nulls are omitted and doubles go through
                        // DoubleJsonConverter, so a numeric field equal to 0 does not appear in
                        // the saved file.
                        string body = JsonConvert.SerializeObject(gspParams.ApiRequestData.Body, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings()
                        {
                            DefaultValueHandling = DefaultValueHandling.Ignore,
                            NullValueHandling = NullValueHandling.Ignore,
                            Converters = new List<JsonConverter>()
                            {
                                new BelneBex.DoubleJsonConverter()
                            }
                        });
                        // Saved under rsPath, then Request, then the folder chosen by
                        // GetApiLogPath.
                        GspRequestResponseLog(billNo, rsPath, body, gspParams.ApiRequestData.ApiCode, GlobalClass.SaveDirectory.Request);
                    }

                    GspApiHandler objGspApi = new GspApiHandler(gspParams, URL);

                    GlobalClass.WriteLog("GSP.ExecAPI Process API", GlobalClass.LogType.Info);
                    frmWait.ChangeMessage("processing api");
                    // The Testing flag selects ExecAPITest instead of the real call; both return a
                    // ResponseData handled the same way below.
                    MelriZo.GSP.Models.ResponseData objResponse = gspParams.Testing ? objGspApi.ExecAPITest() : objGspApi.ExecAPI();
                    GlobalClass.WriteLog("Response Data Status Code : " + objResponse.StatusCode.ToString(), GlobalClass.LogType.Info);
                    // A status of -1 returns only ErrorMessage; 200 hands the response to
                    // GspResponseDataHandler, whose ResultData replaces objResult; any other code
                    // returns ErrorMessage, or the raw Content when ErrorMessage is null.
                    if (objResponse.StatusCode == -1)
                    {
                        objResult.ReturnMessage = objResponse.ErrorMessage;
                    }
                    else if (objResponse.StatusCode == 200)
                    {
                        frmWait.ChangeMessage("processing response data");
                        GspResponseDataHandler objGSPDataHandler = new GspResponseDataHandler(gspParams, objResponse);
                        objResult = objGSPDataHandler.ProcessData();
                    }
                    else
                    {
                        objResult.ReturnMessage = (objResponse.ErrorMessage == null ? objResponse.Content : objResponse.ErrorMessage);
                        if (objResponse.Content != null) { GlobalClass.WriteLog(objResponse.Content, GlobalClass.LogType.Error); }
                    }
                }
                catch (Exception ex)
                {
                    // Nothing inside the lambda is rethrown; every failure becomes a message in
                    // the returned ResultData.
                    objResult.ReturnMessage = ex.Message;
                }
            });
            // The using block disposes the form once ShowDialog returns, and objResult is read
            // only after that.
            using (frmWait)
                frmWait.ShowDialog();

            // The result is saved even when it holds only an error message; if ApiCode is still
            // null, GetApiLogPath returns an empty folder and the file lands directly in Response.
            if (!string.IsNullOrWhiteSpace(rsPath))
            {
                string resData = JsonConvert.SerializeObject(objResult, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings()
                {
                    DefaultValueHandling = DefaultValueHandling.Ignore,
                    NullValueHandling = NullValueHandling.Ignore,
                    Converters = new List<JsonConverter>()
                    {
                        new BelneBex.DoubleJsonConverter()
                    }
                });
                GspRequestResponseLog(billNo, rsPath, resData, gspParams.ApiRequestData.ApiCode, GlobalClass.SaveDirectory.Response);
            }
            return objResult;
        }

        /// <summary>
        /// Does the same validation, URL lookup, code stamping and status handling as ExecAPI, but
        /// with no wait form, no progress messages, no JSON files and only the error log line.
        /// </summary>
        public ResultData ExecAPI_V2(GSP gsp, API api, ApiParameters gspParams)
        {
            ResultData objResult = new ResultData();
            try
            {
                if (string.IsNullOrWhiteSpace(CustomerID) || CustomerID.Trim() == "0")
                {
                    throw new Exception("Customer ID is not valid.");
                }
                if (string.IsNullOrWhiteSpace(gspParams.ApiRequestData.RequestID) || gspParams.ApiRequestData.RequestID.Length != 32)
                {
                    throw new Exception("API Request ID is not valid.");
                }
                if (string.IsNullOrWhiteSpace(URL) || !URL.StartsWith("http"))
                {
                    // As in ExecAPI, the second check below catches a lookup that found nothing
                    // usable.
                    GetURL();
                }
                if (string.IsNullOrWhiteSpace(URL) || !URL.StartsWith("http"))
                {
                    throw new Exception("Web URL not found.");
                }
                bool isGSPV2 = false;
                if (System.IO.File.Exists(@"GSP_V2.txt")) { isGSPV2 = true; }

                GSPDetails gspDetails = GetGSPDetails(gsp);
                APIDetails apiDetails = GetAPIDetails(api);
                gspParams.ApiRequestData.CustomerID = CustomerID.Trim();
                gspParams.ApiRequestData.ApiCode = apiDetails.ApiCode;
                gspParams.ApiRequestData.ApiVersion = isGSPV2 ? "V2" : apiDetails.ApiVersion;
                gspParams.ApiRequestData.GspCode = gspDetails.GspCode;
                
                GspApiHandler objGspApi = new GspApiHandler(gspParams, URL);
                // Testing again selects ExecAPITest over the real call.
                MelriZo.GSP.Models.ResponseData objResponse = gspParams.Testing ? objGspApi.ExecAPITest() : objGspApi.ExecAPI();

                if (objResponse.StatusCode == -1)
                {
                    objResult.ReturnMessage = objResponse.ErrorMessage;
                }
                else if (objResponse.StatusCode == 200)
                {
                    GspResponseDataHandler objGSPDataHandler = new GspResponseDataHandler(gspParams, objResponse);
                    objResult = objGSPDataHandler.ProcessData();
                }
                else
                {
                    objResult.ReturnMessage = (objResponse.ErrorMessage == null ? objResponse.Content : objResponse.ErrorMessage);
                    if (objResponse.Content != null) { GlobalClass.WriteLog(objResponse.Content, GlobalClass.LogType.Error); }
                }
            }
            catch (Exception ex)
            {
                // Exceptions, including those from null lookups, become ReturnMessage, and the
                // method does not throw for them.
                objResult.ReturnMessage = ex.Message;
            }
            return objResult;
        }

        #endregion
        
        #region Get URL
        /// <summary>
        /// Order of precedence is GSP_DALREVAN.TXT contents, then the sandbox address when
        /// GSP_SANDBOX.TXT exists, then a download from the primary and then the backup lookup
        /// service (or from the look-up service GETURLTEST.txt names).
        /// </summary>
        private void GetURL()
        {
            // GSP_DALREVAN.TXT wins when it is present; its whole text is used untrimmed, so a
            // trailing newline stays in URL, and the text must still start with "http" to pass the
            // callers' check.
            if (System.IO.File.Exists(@"GSP_DALREVAN.TXT"))
            {
                URL = System.IO.File.ReadAllText(@"GSP_DALREVAN.TXT");
            }
            else if (System.IO.File.Exists(@"GSP_SANDBOX.TXT"))
            {
                // A fixed sandbox address, used only when no GSP_DALREVAN.TXT exists.
                URL = "https://einvdemo.example/testmgsp";
            }
            else
            {
                try
                {
                    // Download errors are swallowed here; an unusable reply leaves the backup
                    // lookup below to try.
                    using (WebClient webClient = new WebClient())
                    {
                        URL = webClient.DownloadString(BelneBex.GlobalClass.GetURL("https://geturl.example/api/url/app002/U0014"));
                    }
                }
                catch { }

                try
                {
                    // The backup is asked only when the first reply is empty or does not start
                    // with "http".
                    if (string.IsNullOrWhiteSpace(URL) || !URL.StartsWith("http"))
                    {
                        using (WebClient webClient = new WebClient())
                        {
                            URL = webClient.DownloadString(BelneBex.GlobalClass.GetURL("https://geturl1.example/api/url/app002/U0014"));
                        }
                    }
                }
                catch { }
                // Leaves URL empty rather than null when both lookups fail; the callers then throw
                // "Web URL not found."
                if (URL == null) { URL = ""; }
            }
        }

        #endregion

        #region Get VouDetails
        /// <summary>
        /// Get Voucher Details from the year's data location for the given voucher code.
        /// </summary>
        /// <param name="YearPath">Year data path</param>
        /// <param name="VouCode">Voucher code</param>
        /// <returns>Result</returns>
        public System.Collections.Generic.Dictionary<string, string> GetVouDetails(string YearPath, string VouCode)
        {
            // Returns an empty dictionary when the database cannot be opened, when the voucher is
            // missing, or when an exception occurs before the first key is added.
            GlobalClass.WriteLog("GetVouDetails", GlobalClass.LogType.Info);
            DbHandler conDBF = null;
            System.Collections.Generic.Dictionary<string, string> dicVouDetails = new System.Collections.Generic.Dictionary<string, string>();
            try
            {
                conDBF = new DbHandler(YearPath, string.Empty);
                if (conDBF.isConnected)
                {
                    // Single quotes are doubled before the code is put into both queries, so a
                    // code like A'1 becomes A''1 inside the SQL literal.
                    string safeVouCode = (VouCode ?? string.Empty).Replace("'", "''");
                    System.Data.DataTable dTemp = new System.Data.DataTable();
                    // Joins the voucher row to RKACCM01 on FIELD04 = FIELD01 to pick up M01F05,
                    // which becomes "pgstin"; the left join keeps the voucher even with no
                    // matching row there, leaving M01F05 null.
                    conDBF.conManager.GetData("SELECT T41.FIELD98,T41.FIELD12,T41.FIELD02,T41.FIELD10,T41.FIELD06,M01.M01F05 FROM RKACCT41 AS T41 LEFT JOIN RKACCM01 AS M01 ON T41.FIELD04=M01.FIELD01 WHERE T41.FIELD01='" + safeVouCode + "'", ref dTemp);

                    System.Data.DataTable dtEInvStatus = new System.Data.DataTable();
                    GlobalClass.WriteLog("Get T61 Data", GlobalClass.LogType.Info);
                    // Only the first matching row's T63F05 is used.
                    conDBF.conManager.GetData("SELECT T63F05 FROM RKACCT63 WHERE T63F01='" + safeVouCode + "'", ref dtEInvStatus);
                    if (dtEInvStatus.Rows.Count > 0)
                    {
                        EInvoiceStatus = dtEInvStatus.Rows[0]["T63F05"].ConverttoString();
                        GlobalClass.WriteLog("Get T61 Status"+ EInvoiceStatus, GlobalClass.LogType.Info);
                    }
                    // The connection is closed once both reads are done; the finally block closes
                    // it again only if isConnected still reports true.
                    conDBF.conManager.Close();

                    if (dTemp.Rows.Count > 0)
                    {
                        string doctyp = "INV";
                        // Unlisted codes keep the default INV; for example "N6" maps to CRN and
                        // "N7" maps to DBN.
                        switch (dTemp.Rows[0]["FIELD98"].ConverttoString())
                        {
                            case "SS":
                            case "B1":
                            case "TY":
                            case "VF":
                                doctyp = "INV";
                                break;
                            case "N1":
                            case "N6":
                            case "SR":
                                doctyp = "CRN";
                                break;
                            case "N3":
                            case "N7":
                                doctyp = "DBN";
                                break;
                        }
                        // Updating billNo here makes later ExecAPI calls on this instance name
                        // their JSON files with this number.
                        billNo = dTemp.Rows[0]["FIELD12"].ConverttoString();
                        dicVouDetails.Add("docno", dTemp.Rows[0]["FIELD12"].ConverttoString());
                        dicVouDetails.Add("doctyp", doctyp);
                        // Convert.ToDateTime throws on a null date, and the catch then returns the
                        // dictionary with only the keys added before the throw. The unescaped "/"
                        // here is the culture's date separator, unlike the escaped form used for
                        // dSDate and dEDate.
                        dicVouDetails.Add("docdate", System.Convert.ToDateTime(dTemp.Rows[0]["FIELD02"]).ToString("dd/MM/yyyy"));
                        dicVouDetails.Add("docno1", dTemp.Rows[0]["FIELD10"].ConverttoString());
                        dicVouDetails.Add("pgstin", dTemp.Rows[0]["M01F05"].ConverttoString());
                        dicVouDetails.Add("Billamount", dTemp.Rows[0]["FIELD06"].ToString());

                        System.DateTime dsDate = new System.DateTime();
                        System.DateTime deDate = new System.DateTime();
                        // GetFinyearDateRange fills both dates through ref, starting from the
                        // voucher date.
                        MelriZo.Class.Utilities.GetFinyearDateRange(System.Convert.ToDateTime(dTemp.Rows[0]["FIELD02"]), ref dsDate, ref deDate);
                        // Escaped slashes force a literal "/" whatever the culture's date
                        // separator is.
                        dicVouDetails.Add("dSDate", dsDate.ToString("dd\\/MM\\/yyyy"));
                        dicVouDetails.Add("dEDate", deDate.ToString("dd\\/MM\\/yyyy"));
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so the caller only sees missing keys.
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            finally
            {
                if (conDBF != null && conDBF.isConnected)
                {
                    conDBF.conManager.Close();
                }
            }
            return dicVouDetails;
        }
        #endregion

        /// <summary>
        /// Writes one JSON file named billNo, folder, then Payload or Response, then ddMMyy_hhmmss;
        /// hh is 12-hour, so 14:03:07 gives 020307, the same as a write at 02:03:07 on the same
        /// day.
        /// </summary>
        private void GspRequestResponseLog(string billNo, string logPath, string jsonPayload, string apiCode, GlobalClass.SaveDirectory requestType)
        {
            try
            {
                string dirPath = "";
                string filename = "";
                string apiPath = GetApiLogPath(apiCode);
                if (requestType == GlobalClass.SaveDirectory.Request)
                {
                    dirPath = Path.Combine(logPath, "Request", apiPath);
                    filename = billNo + "_" + apiPath + "_Payload_" + System.DateTime.Now.ToString("ddMMyy") + "_" + System.DateTime.Now.ToString("hhmmss") + ".json";
                }
                else if (requestType == GlobalClass.SaveDirectory.Response)
                {
                    dirPath = Path.Combine(logPath, "Response", apiPath);
                    filename = billNo + "_" + apiPath + "_Response_" + System.DateTime.Now.ToString("ddMMyy") + "_" + System.DateTime.Now.ToString("hhmmss") + ".json";
                }
                // Only the file name is cleaned by RemoveIllegalFileNameChars, with "_" as the
                // replacement; dirPath is used as given.
                filename = GlobalClass.RemoveIllegalFileNameChars(filename, "_");
                // CreateDirectory does nothing if the folder already exists.
                System.IO.Directory.CreateDirectory(dirPath);
                // WriteAllText overwrites, so two saves of the same kind, API and bill within the
                // same second replace each other.
                System.IO.File.WriteAllText(Path.Combine(dirPath, filename), jsonPayload);
            }
            catch (Exception ex)
            {
                // Failures here are logged and never interrupt the API call.
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
        }

        /// <summary>
        /// Maps the API codes that get their own log folder; every other code, or null, returns "",
        /// and its files go straight into the Request or Response folder.
        /// </summary>
        private string GetApiLogPath(string apiCode)
        {
            switch (apiCode)
            {
                case "A0001": return "EWB_Generate";
                case "A0004": return "EWB_Cancle";
                case "A0009": return "EWB_Referesh";
                case "A0028": return "IRN_Invoice";
                case "A0029": return "IRN_Cancle";
                case "A0030": return "IRN_by_EWB";
                case "A0031": return "EWB_Cancle";
                case "A0035": return "IRN_BY_EIN";
                default: return "";
            }
        }
    }
}
