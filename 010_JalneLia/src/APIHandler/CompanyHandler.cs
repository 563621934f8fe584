/*
 * Wraps the company-sync endpoints under ANDRSYNC/Company as blocking calls on a client built from
 * GlobalClass.SYNC_URL. Each method builds a POST, usually with a model serialized as the JSON
 * body, and runs it through the inherited Execute. Boolean methods report true only for HTTP 200,
 * so any other status, including 201 or 204, counts as failure. Table methods hand the response
 * content to GlobalClass.ConvertJsonToData. No state is kept between calls apart from whatever the
 * base class holds.
 */
using APIBaseHandler = LorbeDor.Class.APIBaseHandler;
using JalneLia.Class;
using JalneLia.Model;
using System;
using System.Data;
using RestSharp;
using System.Net;

namespace JalneLia.APIHandler
{
    public class CompanyHandler : APIBaseHandler
    {
        /// <summary>
        /// Passes the sync base URL to the base handler, so every relative resource below resolves
        /// against it.
        /// </summary>
        public CompanyHandler() : base(GlobalClass.SYNC_URL) { }

        public bool DeleteSyncYears(string SyncID)
        {
            bool flag = false;
            // The id goes into the objSyncid query string instead of a JSON body, so this call
            // adds no body or Content-Type.
            var request = new RestRequest("ANDRSYNC/Company/DeleteYear" + "?objSyncid=" + SyncID, Method.POST);
            var response = Execute(request);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                flag = true;
            }
            return flag;
        }

        public bool RegisterSyncYears(RegisterYear RY)
        {
            bool flag = false;
            var request = new RestRequest("ANDRSYNC/Company/YearRegister", Method.POST);
            // RequestFormat is set before AddBody so that RestSharp serializes the body as JSON
            // rather than XML.
            request.RequestFormat = DataFormat.Json;
            request.AddBody(RY);
            request.AddHeader("Content-Type", "application/json");
            var response = Execute(request);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                flag = true;
            }
            return flag;
        }

        /// <summary>
        /// Registers a company and returns the table the service sends back.
        /// </summary>
        public DataTable RegisterSync(Company objreg)
        {
            DataTable dt = new DataTable();
            var request = new RestRequest("ANDRSYNC/Company/Register", Method.POST);
            request.RequestFormat = DataFormat.Json;
            request.AddBody(objreg);
            request.AddHeader("Content-Type", "application/json");
            var response = Execute(request);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                // On any status other than 200, the new table is returned empty and with no
                // columns, unlike GetRegisterNode, which adds an Error row.
                dt = (DataTable)GlobalClass.ConvertJsonToData(response.Content, "DataTable");
            }
            return dt;
        }


        /// <summary>
        /// Same shape as TempUpdateRegisterDetil below; the two differ only in the endpoint they
        /// post the company model to.
        /// </summary>
        public bool UpdateRegisterDetil(Company objreg)
        {
            var request = new RestRequest("ANDRSYNC/Company/UpdateDetail", Method.POST);
            request.RequestFormat = DataFormat.Json;
            request.AddBody(objreg);
            request.AddHeader("Content-Type", "application/json");
            var response = Execute(request);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return true;
            }
            return false;
        }
        public bool TempUpdateRegisterDetil(Company objreg)
        {
            var request = new RestRequest("ANDRSYNC/Company/TempUpdate", Method.POST);
            request.RequestFormat = DataFormat.Json;
            request.AddBody(objreg);
            request.AddHeader("Content-Type", "application/json");
            var response = Execute(request);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return true;
            }
            return false;
        }

        public bool VerifysyncRegistration(VerifyCompany cmp)
        {
            bool flag = false;
            var request = new RestRequest("ANDRSYNC/Company/Verify", Method.POST);
            request.RequestFormat = DataFormat.Json;
            request.AddBody(cmp);
            request.AddHeader("Content-Type", "application/json");
            var response = Execute(request);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                flag = true;
            }
            return flag;
        }


        /// <summary>
        /// CurrentYear becomes a path segment after GetOwnerNodes, while cmp goes in the body.
        /// </summary>
        public DataTable GetRegisterNode(VerifyCompany cmp, string CurrentYear)
        {
            DataTable dtRegNodes = new DataTable();
            var request = new RestRequest("ANDRSYNC/Company/GetOwnerNodes/" + CurrentYear, Method.POST);
            request.RequestFormat = DataFormat.Json;
            request.AddBody(cmp);
            request.AddHeader("Content-Type", "application/json");
            var response = Execute(request);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                dtRegNodes = (DataTable)GlobalClass.ConvertJsonToData(response.Content, "DataTable");
            }
            else
            {
                // On failure, callers still get a table: one Error column and one row holding
                // whatever ConvertJsonToData returns for the content when no target type is given.
                dtRegNodes.Columns.Add("Error");
                DataRow nrow = dtRegNodes.NewRow();
                nrow["Error"] = GlobalClass.ConvertJsonToData(response.Content, null);
                dtRegNodes.Rows.Add(nrow);

            }
            // The name is set after both branches, so the converted table and the error table are
            // both named OwnerUser.
            dtRegNodes.TableName = "OwnerUser";
            return dtRegNodes;
        }
        /// <summary>
        /// Same success and error handling as GetRegisterNode, but there is no year segment and the
        /// returned table keeps whatever name the conversion or constructor gave it.
        /// </summary>
        public DataTable GetActiveNodes(VerifyCompany cmp)
        {
            DataTable dtRegNodes = new DataTable();
            var request = new RestRequest("ANDRSYNC/Company/GetActiveNodes", Method.POST);
            request.RequestFormat = DataFormat.Json;
            request.AddBody(cmp);
            request.AddHeader("Content-Type", "application/json");
            var response = Execute(request);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                dtRegNodes = (DataTable)GlobalClass.ConvertJsonToData(response.Content, "DataTable");
            }
            else
            {
                dtRegNodes.Columns.Add("Error");
                DataRow nrow = dtRegNodes.NewRow();
                nrow["Error"] = GlobalClass.ConvertJsonToData(response.Content, null);
                dtRegNodes.Rows.Add(nrow);

            }
            return dtRegNodes;
        }


        /// <summary>
        /// Posts the rights model as is; the status code alone decides the result.
        /// </summary>
        public bool SetRights(SetRights objRequestModel)
        {
            bool flag = false;
            var request = new RestRequest("ANDRSYNC/Company/SetRights", Method.POST);
            request.RequestFormat = DataFormat.Json;
            request.AddBody(objRequestModel);
            request.AddHeader("Content-Type", "application/json");
            var response = Execute(request);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                flag = true;
            }
            return flag;
        }


        /// <summary>
        /// Sends one node's app type for a sync id and returns true only on HTTP 200.
        /// </summary>
        public bool SetAppPermission(AppPermission cmp)
        {
            bool flag = false;
            var request = new RestRequest("ANDRSYNC/Company/SetAppPermission", Method.POST);
            request.RequestFormat = DataFormat.Json;
            request.AddBody(cmp);
            request.AddHeader("Content-Type", "application/json");
            var response = Execute(request);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                flag = true;
            }
            return flag;
        }



    }
}
