/*
 * Wraps the sync server's company endpoints. Each public method builds one RestSharp request on a
 * relative DESKSYNC/Company path and sends it through the inherited Execute. It then turns the
 * HTTP status and the body into a dictionary, string, bool, DataTable or ProcessResult. Bodies are
 * decoded with GlobalClass.ConvertJsonToData, and most non-OK replies are logged as APIResponse
 * entries rather than thrown. The class declares no fields, and NewCompanyRegistration is the only
 * method that writes back into its argument.
 */
using RestSharp;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Remoting.Messaging;
using IxmeDex.Classes;
using Newtonsoft.Json;
using GarveRen;
namespace IxmeDex.APIHandler
{
    class CompanyHandler : APIBaseHandler
    {
        /// <summary>
        /// Every request below uses a relative resource path, so the server part comes from the
        /// GlobalClass.SYNC_URL handed to the base here.
        /// </summary>
        public CompanyHandler() : base(GlobalClass.SYNC_URL)
        {
            
        }
        /// <summary>
        /// Registers a new company. It posts the registration as form fields and, on 200 OK, reads
        /// the first row of the returned table. The dictionary always has the keys result, syncid
        /// and cmpid.
        /// </summary>
        public Dictionary<string, object> NewCompanyRegistration(IxmeDex.Models.MCREG objreg)
        {
            // These defaults survive any non-OK status or empty table, so callers must test result
            // rather than expect an exception.
            Dictionary<string, object> rs = new Dictionary<string, object>();
            rs.Add("result", false);
            rs.Add("syncid", "0");
            rs.Add("cmpid", "0");

            var request = new RestRequest("DESKSYNC/Company/RegisterN", Method.POST);
            request.AddParameter("CGUID", objreg.CGUID);
            request.AddParameter("CNAME", objreg.CNAME);
            request.AddParameter("NodeID", objreg.NodeID);
            request.AddParameter("SDESC", objreg.SDESC);
            request.AddParameter("SDID", objreg.SDID);
            request.AddParameter("YRNO", objreg.YRNO);
            request.AddParameter("FSDATE", objreg.FSDATE);
            request.AddParameter("FEDATE", objreg.FEDATE);

            // On a non-OK status the body is only logged, and the defaults from above are returned
            // unchanged.
            var response = this.Execute(request);
            if(response.StatusCode !=  System.Net.HttpStatusCode.OK)
            {
                GlobalClass.WriteLog(GlobalClass.ConvertJsonToData(response.Content) as string, LogType.APIResponse);
            }
            else
            {
                // The "DataTable" hint asks the converter for a table; the as-cast yields null for
                // anything else, which the null check below covers.
                DataTable dt =  GlobalClass.ConvertJsonToData(response.Content,"DataTable") as DataTable;
                if(dt != null && dt.Rows.Count > 0)
                {
                    // Writes the server's Field03 back into the caller's object. For example, a
                    // row with Field01 "15" and cmpid "7" returns result true, syncid "15" and
                    // cmpid "7".
                    objreg.SDID = dt.Rows[0]["Field03"].ConvertToString();
                    rs["syncid"] = dt.Rows[0]["Field01"].ConvertToString();
                    rs["cmpid"] = dt.Rows[0]["cmpid"].ConvertToString();
                    rs["result"] = true;
                }
            }
            return rs;
        }
        /// <summary>
        /// Sends the same eight fields as NewCompanyRegistration, but to RegisterE. It does not
        /// copy SDID back. It treats 409 Conflict apart from other failures, logging it at Debug
        /// level with an explanatory prefix instead of as an APIResponse.
        /// </summary>
        public Dictionary<string, object> ExistCompanyRegistration(IxmeDex.Models.MCREG objreg)
        {
            Dictionary<string, object> rs = new Dictionary<string, object>();
            rs.Add("result", false);
            rs.Add("syncid", "0");
            rs.Add("cmpid", "0");

            var request = new RestRequest("DESKSYNC/Company/RegisterE", Method.POST);
            request.AddParameter("CGUID", objreg.CGUID);
            request.AddParameter("CNAME", objreg.CNAME);
            request.AddParameter("NodeID", objreg.NodeID);
            request.AddParameter("SDESC", objreg.SDESC);
            request.AddParameter("SDID", objreg.SDID);
            request.AddParameter("YRNO", objreg.YRNO);
            request.AddParameter("FSDATE", objreg.FSDATE);
            request.AddParameter("FEDATE", objreg.FEDATE);

            var response = this.Execute(request);
            if (response.StatusCode ==  System.Net.HttpStatusCode.OK)
            {
                DataTable dt =  GlobalClass.ConvertJsonToData(response.Content, "DataTable")as DataTable;
                if (dt != null && dt.Rows.Count > 0)
                {
                    rs["syncid"] = dt.Rows[0]["Field01"].ConvertToString();
                    rs["cmpid"] = dt.Rows[0]["cmpid"].ConvertToString();
                    rs["result"] = true;
                }
            }
            else if (response.StatusCode ==  System.Net.HttpStatusCode.Conflict)
            {
                // A conflict still returns result false with syncid and cmpid "0", so the caller
                // cannot tell it apart from other failures by the return value alone.
                GlobalClass.WriteLog("Company already registered as Main Branch : " + (GlobalClass.ConvertJsonToData(response.Content) as string), LogType.Debug);
            }
            else
            {
                GlobalClass.WriteLog(GlobalClass.ConvertJsonToData(response.Content) as string, LogType.APIResponse);

            }
            return rs;
        }

        /// <summary>
        /// Returns the decoded body on 200 OK and "" otherwise. Because of the as-cast, an OK body
        /// that does not decode to a string comes back as null rather than empty.
        /// </summary>
        public string CompanyLogin(IxmeDex.Models.MCommon objreg)
        {
            string rs = "";
            var request = new RestRequest("DESKSYNC/Company/LogIn", Method.POST);
            request.AddParameter("NodeID", objreg.NodeID);
            request.AddParameter("SyncID", objreg.SyncID);
            request.AddParameter("CompanyID", objreg.CompanyID);
            var response = this.Execute(request);
            if (response.StatusCode ==  System.Net.HttpStatusCode.OK)
            {
                rs = GlobalClass.ConvertJsonToData(response.Content) as string;
            }
            else
            {
                GlobalClass.WriteLog(GlobalClass.ConvertJsonToData(response.Content) as string, LogType.APIResponse);
            }
            return rs;
        }

        /// <summary>
        /// Starts from true and only a non-OK status turns it false. Failures are not logged here,
        /// unlike the other methods.
        /// </summary>
        public bool CheckSyncValid(IxmeDex.Models.SyncValid objreg)
        {
            bool rs = true;
            var request = new RestRequest("DESKSYNC/Company/SyncValidV3", Method.POST);
            string  jsonobj = JsonConvert.SerializeObject(objreg);
            // The whole object is sent as a JSON request body; with ParameterType.RequestBody,
            // RestSharp takes the first argument as the content type.
            request.AddParameter("text/json", jsonobj, ParameterType.RequestBody);
            var response = this.Execute(request);
            if(response.StatusCode !=  System.Net.HttpStatusCode.OK)
            {
                rs = false;
            }
            return rs;
        }
        /// <summary>
        /// Success depends only on the status code.
        /// </summary>
        public bool VerifyRegistration(IxmeDex.Models.MCVRFY objreg)
        {
            bool rs = false;
            var request = new RestRequest("DESKSYNC/Company/Verify", Method.POST);
            request.AddParameter("NodeID", objreg.NodeID);
            request.AddParameter("SBNAME", objreg.SBNAME);
            request.AddParameter("SBPASS", objreg.SBPASS);
            request.AddParameter("SDID", objreg.SDID);
            request.AddParameter("CompanyID", objreg.CompanyID);
            request.AddParameter("YearNo", objreg.YearNo);
            request.AddParameter("MiracleVersion", objreg.MiracleVersion);
            request.AddParameter("DllVersion", objreg.DllVersion);
            var response = this.Execute(request);
            if (response.StatusCode ==  System.Net.HttpStatusCode.OK)
            {
                rs = true;
            }
            else
            {
               // The body is decoded only for the log; the caller just receives false.
               GlobalClass.WriteLog(GlobalClass.ConvertJsonToData(response.Content) as string, LogType.APIResponse);

            }
            return rs;
        }

        /// <summary>
        /// Returns nothing, so a failed rename is visible only in the log.
        /// </summary>
        public void UpdateCompanyName(string cmpID, string cmpName)
        {
            var request = new RestRequest("DESKSYNC/Company/UpdateCompanyName", Method.POST);
            request.AddParameter("cmpID", cmpID);
            request.AddParameter("cmpName", cmpName);
            var response = this.Execute(request);
            if(response.StatusCode != System.Net.HttpStatusCode.OK)
            {
                GlobalClass.WriteLog(GlobalClass.ConvertJsonToData(response.Content) as string, LogType.APIResponse);

            }
        }

        /// <summary>
        /// Starts from an empty table, so a failed call yields zero rows rather than null. On OK
        /// the single-argument conversion is cast with as and may yield null. For example, "ABC"
        /// builds the path Branches?SyncDID=ABC; the value is concatenated as given.
        /// </summary>
        public DataTable GetBranches(string SyncDisplayID)
        {
            DataTable rt = new DataTable();
            var request = new RestRequest("DESKSYNC/Company/Branches" + "?SyncDID=" + SyncDisplayID, Method.GET);
            var response = this.Execute(request);
            if (response.StatusCode ==  System.Net.HttpStatusCode.OK)
            {
                rt =  GlobalClass.ConvertJsonToData(response.Content) as DataTable;
            }
            else
            {
                GlobalClass.WriteLog(GlobalClass.ConvertJsonToData(response.Content) as string, LogType.APIResponse);
            }
            return rt;
        }
        /// <summary>
        /// Unlike GetBranches and GetSyncYear, this passes the "DataTable" hint to the converter.
        /// The query key here is SyncID, not SyncDID.
        /// </summary>
        public DataTable GetNodes(string SyncID)
        {
            DataTable rt = new DataTable();
            var request = new RestRequest("DESKSYNC/Company/Nodes" + "?SyncID=" + SyncID, Method.GET);
            var response = this.Execute(request);
            if (response.StatusCode ==  System.Net.HttpStatusCode.OK)
            {
                rt =  GlobalClass.ConvertJsonToData(response.Content, "DataTable") as DataTable;
            }
            else
            {
                GlobalClass.WriteLog(GlobalClass.ConvertJsonToData(response.Content) as string, LogType.APIResponse);
            }
            return rt;
        }
        /// <summary>
        /// Same pattern as GetBranches: an empty table on failure and the as-cast result on OK.
        /// </summary>
        public DataTable GetSyncYear(string SyncID)
        {
            DataTable rt = new DataTable();
            var request = new RestRequest("DESKSYNC/Company/SyncYear" + "?SyncID=" + SyncID, Method.GET);
            var response = this.Execute(request);
            if (response.StatusCode ==  System.Net.HttpStatusCode.OK)
            {
                rt =  GlobalClass.ConvertJsonToData(response.Content) as DataTable;
            }
            else
            {
                GlobalClass.WriteLog(GlobalClass.ConvertJsonToData(response.Content) as string, LogType.APIResponse);
            }
            return rt;
        }
        /// <summary>
        /// The result is inverted compared with AddSyncYears and the login methods. It returns ""
        /// when the server answers 200 OK, and the decoded error text, which is also logged,
        /// otherwise. So a non-empty string means failure.
        /// </summary>
        public string SetNodeRights(IxmeDex.Models.NSetRights objreg)
        {

            string rt = "";
            var request = new RestRequest("DESKSYNC/Company/SetNodesRights", Method.POST);
            request.AddParameter("NodeID", objreg.NodeID);
            request.AddParameter("Status", objreg.Status);
            request.AddParameter("SyncID", objreg.SyncID);
            request.AddParameter("UNodeID", objreg.UNodeID);
            request.AddParameter("UCompanyID", objreg.UCompanyID);
            request.AddParameter("CompanyID", objreg.CompanyID);
            var response = this.Execute(request);
            if (response.StatusCode !=  System.Net.HttpStatusCode.OK)
            {
                rt =  GlobalClass.ConvertJsonToData(response.Content) as string;
                GlobalClass.WriteLog(rt, LogType.APIResponse);
            }
            return rt;
        }
        /// <summary>
        /// Returns the decoded server text on 200 OK and "" on failure, so an empty string here
        /// means the year was not added.
        /// </summary>
        public string AddSyncYears(IxmeDex.Models.MYREG objreg)
        {
            string rt = "";
            var request = new RestRequest("DESKSYNC/Company/AddSyncYear", Method.POST);
            request.AddParameter("NodeID", objreg.NodeID);
            request.AddParameter("SyncID", objreg.SyncID);
            request.AddParameter("YRNO", objreg.YRNO);
            request.AddParameter("SDATE", objreg.SDATE);
            request.AddParameter("EDATE", objreg.EDATE);
            request.AddParameter("CompanyID", objreg.CompanyID);
            var response = this.Execute(request);
            if (response.StatusCode ==  System.Net.HttpStatusCode.OK)
            {
                rt =  GlobalClass.ConvertJsonToData(response.Content) as string;
            }
            else
            {
                GlobalClass.WriteLog(GlobalClass.ConvertJsonToData(response.Content) as string, LogType.APIResponse);
            }
            return rt;
        }
        /// <summary>
        /// Both identifiers travel in the query string of a POST with no body parameters. For
        /// example, SyncID "9" and CompanyID "3" give DeleteSyncYear?SyncID=9&amp;CompanyID=3.
        /// </summary>
        public string DeleteSyncYear(string SyncID, string CompanyID)
        {
            string rt = "";
            var request = new RestRequest("DESKSYNC/Company/DeleteSyncYear" + "?SyncID=" + SyncID + "&CompanyID=" + CompanyID, Method.POST);
            var response = this.Execute(request);
            if (response.StatusCode ==  System.Net.HttpStatusCode.OK)
            {
                rt =  GlobalClass.ConvertJsonToData(response.Content) as string;
            }
            else
            {
                GlobalClass.WriteLog(GlobalClass.ConvertJsonToData(response.Content) as string, LogType.APIResponse);
            }
            return rt;
        }
        /// <summary>
        /// Follows the same success and failure pattern as CompanyLogin, sending the branch user
        /// name, password and SyncID as form fields.
        /// </summary>
        public string BranchLogin(IxmeDex.Models.BLogin objreg)
        {
            string rt = "";
            var request = new RestRequest("DESKSYNC/Company/BranchLogin", Method.POST);
            request.AddParameter("UNAME", objreg.UNAME);
            request.AddParameter("Passw", objreg.Passw);
            request.AddParameter("SyncID", objreg.SyncID);
            var response = this.Execute(request);
            if (response.StatusCode ==  System.Net.HttpStatusCode.OK)
            {
                rt =  GlobalClass.ConvertJsonToData(response.Content) as string;
            }
            else
            {
                GlobalClass.WriteLog(GlobalClass.ConvertJsonToData(response.Content) as string, LogType.APIResponse);
            }
            return rt;
        }

        /// <summary>
        /// The result starts as success with an empty message and is only changed by a non-OK
        /// status.
        /// </summary>
        public ProcessResult UnRegister(IxmeDex.Models.MCommon objreg)
        {
            ProcessResult rt = new ProcessResult();
            rt.IsSuccess = true;
            rt.ErrorMessage = "";
            var request = new RestRequest("DESKSYNC/Company/Unregister", Method.POST);
            request.AddParameter("NodeID", objreg.NodeID);
            request.AddParameter("SyncID", objreg.SyncID);
            request.AddParameter("CompanyID", objreg.CompanyID);
            var response = this.Execute(request);
            if (response.StatusCode !=  System.Net.HttpStatusCode.OK)
            {
                rt.IsSuccess = false;
                // Unlike the other methods, the raw response content is kept without
                // ConvertJsonToData and logged at Error level. Callers therefore see exactly what
                // the server returned.
                rt.ErrorMessage = response.Content;
                GlobalClass.WriteLog(rt.ErrorMessage, LogType.Error);

            }
            return rt;
        }
    }
}
