/*
 * Wraps the node calls to the sync server: checking the sync URL, registering a node, verifying
 * it, logging in, unregistering and updating its customer id. Each method builds a RestSharp
 * request from a relative DESKSYNC path, runs it through the inherited Execute, and treats HTTP
 * 200 as success. Any other status goes into the log and is reported through the return value:
 * false, an empty string, or only a log line for the void method. The methods keep no state of
 * their own beyond the base handler built from GlobalClass.SYNC_URL.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace IxmeDex.APIHandler
{
    internal class NodeHandler : APIBaseHandler
    {
        /// <summary>
        /// Every path below is a relative string such as DESKSYNC/Node/Register, paired with the
        /// SYNC_URL passed to the base handler.
        /// </summary>
        public NodeHandler() : base(Classes.GlobalClass.SYNC_URL) { }
        /// <summary>
        /// Sends a GET with no body and returns true only on status 200. On failure it logs fixed
        /// text without the status code.
        /// </summary>
        public bool VerifySyncURL()
        {
            bool res = false;
            RestSharp.RestRequest req = new RestSharp.RestRequest("DESKSYNC/URL/URLVerify", RestSharp.Method.GET);
            req.RequestFormat = RestSharp.DataFormat.Json;
            req.AddHeader("Content-Type", "application/json");
            RestSharp.IRestResponse response = Execute(req);
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                res = true;
            }
            else
            {
                Classes.GlobalClass.WriteLog("Api Not Working", Classes.LogType.Info);
            }
            return res;
        }
        /// <summary>
        /// POSTs the six MNREG fields as request parameters under the same names. It returns the
        /// converted response body on 200 and an empty string otherwise, so callers can test for ""
        /// to detect failure.
        /// </summary>
        public string NodeRegistration(Models.MNREG objreg)
        {
           string res="";
           RestSharp.RestRequest req = new RestSharp.RestRequest("DESKSYNC/Node/Register",RestSharp.Method.POST);
           req.AddParameter("CustID", objreg.CustID);
           req.AddParameter("UNAME", objreg.UNAME);
           req.AddParameter("EMAIL", objreg.EMAIL);
           req.AddParameter("MOB", objreg.MOB);
           req.AddParameter("PASS", objreg.PASS);
           req.AddParameter("IPAddress", objreg.IPAddress);
            RestSharp.IRestResponse response = Execute(req);
            if (response.StatusCode==System.Net.HttpStatusCode.OK)
            {
                // This is a direct cast, so a conversion result that is not a string throws
                // instead of returning "".
                res = (string)Classes.GlobalClass.ConvertJsonToData(response.Content);
            }
            else
            {
                Classes.GlobalClass.WriteLog("Status: " + response.StatusCode.ToString() + Environment.NewLine + Convert.ToString(Classes.GlobalClass.ConvertJsonToData(response.Content)), Classes.LogType.Info);
            }
            return res;
        }

        public bool VerifyNodeRegistration(string NodeID)
        {
            bool res = false;
            // NodeID goes into the query string as given and no body parameters are added. The
            // outcome depends only on the status code.
            RestSharp.RestRequest req = new RestSharp.RestRequest("DESKSYNC/Node/Verify?NodeID="+NodeID, RestSharp.Method.POST);
            req.RequestFormat = RestSharp.DataFormat.Json;
            req.AddHeader("Content-Type", "application/json");
            RestSharp.IRestResponse response = Execute(req);
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                res = true;
            }
            else
            {
                Classes.GlobalClass.WriteLog("Status: " + response.StatusCode.ToString() + Environment.NewLine + Convert.ToString(Classes.GlobalClass.ConvertJsonToData(response.Content)), Classes.LogType.Info);
            }
            return res;
        }
        public bool NodeLogin(string NodeID, string Password)
        {
            bool res = false;
            // The password is escaped and null becomes empty, so for example "a&b" is sent as
            // "a%26b" and cannot split the query into an extra parameter.
            RestSharp.RestRequest req = new RestSharp.RestRequest("DESKSYNC/Node/LogIn?NodeID=" + NodeID + "&Pass=" + Uri.EscapeDataString(Password ?? ""), RestSharp.Method.POST);
            req.RequestFormat = RestSharp.DataFormat.Json;
            req.AddHeader("Content-Type", "application/json");
            RestSharp.IRestResponse response = Execute(req);
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                res = true;
            }
            else
            {
                Classes.GlobalClass.WriteLog("Status: " + response.StatusCode.ToString() + Environment.NewLine + Convert.ToString(Classes.GlobalClass.ConvertJsonToData(response.Content)), Classes.LogType.Info);
            }
            return res;
        }
        /// <summary>
        /// The result starts true and flips to false only on a non-200 status, which matches the
        /// other methods' rule.
        /// </summary>
        public bool UnRegister(Models.MCommon objreg)
        {
            bool res = true;
            RestSharp.RestRequest req = new RestSharp.RestRequest("DESKSYNC/Node/Unregister", RestSharp.Method.POST);
            req.AddParameter("NodeID", objreg.NodeID);
            RestSharp.IRestResponse response = Execute(req);
            if (response.StatusCode != System.Net.HttpStatusCode.OK)
            {
                res = false;
                Classes.GlobalClass.WriteLog("Status: " + response.StatusCode.ToString() + Environment.NewLine + Convert.ToString(Classes.GlobalClass.ConvertJsonToData(response.Content)), Classes.LogType.Info);
            }
            return res;
        }
        /// <summary>
        /// Returns nothing, so a caller cannot detect failure. A non-200 response only logs the
        /// converted body, without the status, under LogType.APIResponse.
        /// </summary>
        public void UpdateCustomerId(int nodeId,int customerId)
        {
            RestSharp.RestRequest req = new RestSharp.RestRequest("DESKSYNC/Node/UpdateCustomerId", RestSharp.Method.POST);
            req.AddParameter("nodeId",nodeId);
            req.AddParameter("customerId", customerId);

            RestSharp.IRestResponse response = Execute(req);
            if (response.StatusCode != System.Net.HttpStatusCode.OK)
            {
                Classes.GlobalClass.WriteLog(Convert.ToString(Classes.GlobalClass.ConvertJsonToData(response.Content)), Classes.LogType.APIResponse);
            }
        }
    }
}
