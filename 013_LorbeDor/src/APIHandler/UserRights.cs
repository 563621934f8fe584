/*
 * Reads and writes per-node application rights on the sync server. GetRegisterNode returns the
 * rights as a DataTable. SetRights and SetAppRights post a SetRights model to two different routes
 * and report success as HTTP 200.
 */
using LorbeDor.Class;
using LorbeDor.Model;
using RestSharp;
using System;
using System.Data;
using System.Net;
using System.Windows.Forms;

namespace LorbeDor.APIHandler
{
    class UserRights:APIBaseHandler
    {
        public UserRights():base(GlobalClass.SYNC_URL)
        {

        }
        /// <summary>
        /// On a non-200 reply the result is a one-row table with a single Error column holding the
        /// converted server message. Callers tell failure apart by looking for that column, not by
        /// catching an exception.
        /// </summary>
        public DataTable GetRegisterNode(VerifyCompany cmp,string AppName,string CurrentYear)
        {
            DataTable dt = new DataTable();
            var request = new RestRequest("ANDRSYNC/Company/GetAppRights/" + AppName + "/" + CurrentYear, Method.POST);
            request.RequestFormat = DataFormat.Json;
            request.AddBody(cmp);
            request.AddHeader("Content-Type", "application/json");
            IRestResponse res = Execute(request);
            if (res.StatusCode == HttpStatusCode.OK)
            {
                // Replaces the empty table created above with the one parsed from the JSON reply.
                dt = (DataTable)GlobalClass.ConvertJsonToData(res.Content, "DataTable");
            }
            else
            {
                dt.Columns.Add("Error");
                DataRow dr = dt.NewRow();
                dr["Error"] = GlobalClass.ConvertJsonToData(res.Content, null);
                dt.Rows.Add(dr);
            }
            return dt;
        }
        public bool SetRights(SetRights objRequestModel)
        {
            bool bRes = false;
            var request = new RestRequest("ANDRSYNC/Company/SetConsumerAppRights", Method.POST);
            request.RequestFormat = DataFormat.Json;
            request.AddBody(objRequestModel);
            request.AddHeader("Content-Type", "application/json");
            IRestResponse res = Execute(request);
            if (res.StatusCode == HttpStatusCode.OK)
            {
                bRes = true;
            }
            return bRes;
        }
        public bool SetAppRights(SetRights objRequestModel)
        {
            bool bRes = false;
            var request = new RestRequest("ANDRSYNC/Company/SetAppRights", Method.POST);
            request.RequestFormat = DataFormat.Json;
            request.AddBody(objRequestModel);
            request.AddHeader("Content-Type", "application/json");
            IRestResponse res = Execute(request);
            if (res.StatusCode == HttpStatusCode.OK)
            {
                bRes = true;
            }
            else
            {
                // Unlike SetRights, a failure here shows a modal message box with the raw reply
                // body before returning false, blocking the calling thread until it is dismissed.
                MessageBox.Show(res.Content.ToString(), "Mobile Sync | Miracle", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            return bRes;
        }

    }
}
