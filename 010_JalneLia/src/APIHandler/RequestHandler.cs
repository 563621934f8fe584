/*
 * Calls the sync server's RequestData endpoints to fetch pending requests, confirm them, poll a
 * file request's status and upload data. Each method builds a JSON POST under ANDRSYNC and sends
 * it through the inherited Execute against GlobalClass.SYNC_URL. It then treats HTTP 200 as
 * success, and some methods parse the body with GlobalClass.FetchWebApiResponce. No state is kept
 * between calls, so a caller chains them itself, for example fetching requests before verifying
 * one by its ID.
 */
using APIBaseHandler = LorbeDor.Class.APIBaseHandler;
using JalneLia.Class;
using JalneLia.Model;
using RestSharp;
using System;
using System.Data;
using System.Linq;
using System.Net;

namespace JalneLia.APIHandler
{
    public class RequestHandler : APIBaseHandler
    {
        public RequestHandler() : base(GlobalClass.SYNC_URL) { }


        /// <summary>
        /// Posts the sync ID and year and, on HTTP 200, fills DtRequest from the parsed response.
        /// On any other status DtRequest keeps whatever the caller passed in, and the method
        /// returns false.
        /// </summary>
        public bool DownloadRequest(string SyncID, string YearNo, ref DataTable DtRequest)
        {
            bool Status = false;

            RestRequest request = new RestRequest("ANDRSYNC/RequestData/FetchRequest", Method.POST);
            request.RequestFormat = DataFormat.Json;
            request.AddHeader("Content-Type", "application/json");
            RequestModel model = new RequestModel();
            model.SyncID = SyncID;
            model.YearNo = YearNo;

            request.AddBody(model);
            IRestResponse response = Execute(request);

            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                PROP_APIResponse objPROP_APIRes = GlobalClass.FetchWebApiResponce(response.Content, "DataTable");
                // The response is parsed with the "DataTable" hint, so Items is cast straight to
                // DataTable.
                DtRequest = (DataTable)(objPROP_APIRes.Items);
                Status = true;
            }

            return Status;
        }

        /// <summary>
        /// Confirms one fetched request by its ID. The result is true exactly when the server
        /// answers HTTP 200.
        /// </summary>
        public bool VerifyDownloadRequest(string RequestID)
        {
            bool Status = false;

            RestRequest request = new RestRequest("ANDRSYNC/RequestData/VerifyFetchRequest", Method.POST);
            request.RequestFormat = DataFormat.Json;
            request.AddHeader("Content-Type", "application/json");
            VerifyRequestModel model = new VerifyRequestModel();
            model.RequestID = RequestID;

            request.AddBody(model);
            IRestResponse response = Execute(request);

            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                PROP_APIResponse objPROP_APIRes = GlobalClass.FetchWebApiResponce(response.Content, "string");
                Status = true;
            }

            return Status;
        }

        /// <summary>
        /// Asks for a file request's status by request, sync and node ID. These are sent as
        /// FIELD01, FIELD02 and FIELD03 in that order.
        /// </summary>
        public bool CheckFileRequestStatus(string requestId, string syncId, string nodeId)
        {
            bool Status = false;
            DataTable DtStatus;

            RestRequest request = new RestRequest("ANDRSYNC/RequestData/FetchRequestStatus", Method.POST);
            request.RequestFormat = DataFormat.Json;
            request.AddHeader("Content-Type", "application/json");
            CheckFileStatusModel model = new CheckFileStatusModel();
            model.FIELD01 = requestId;
            model.FIELD02 = syncId;
            model.FIELD03 = nodeId;

            request.AddBody(model);
            IRestResponse response = Execute(request);

            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                DtStatus = (DataTable)(GlobalClass.FetchWebApiResponce(response.Content, "DataTable").Items);
                try
                {
                    // Only the first row is checked. A Status of "M", "P" or any text containing
                    // either letter, such as "PM", gives true, while "C" gives false.
                    if (DtStatus.Rows[0]["Status"].ToString().Contains("M") || DtStatus.Rows[0]["Status"].ToString().Contains("P"))
                    {
                        Status = true;
                    }
                }
                catch
                {
                    Status = false;
                }
            }

            return Status;
        }

        /// <summary>
        /// Sends the upload object as the JSON body. The result is true only on HTTP 200.
        /// </summary>
        public bool UploadRequest(DataRequestUpload objUpload)
        {
            bool Status = false;

            RestRequest request = new RestRequest("ANDRSYNC/RequestData/Uploading", Method.POST);
            request.RequestFormat = DataFormat.Json;
            request.AddHeader("Content-Type", "application/json");

            request.AddBody(objUpload);
            IRestResponse response = Execute(request);

            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                PROP_APIResponse objPROP_APIRes = GlobalClass.FetchWebApiResponce(response.Content, "DataTable");
                Status = true;
            }

            return Status;
        }

        /// <summary>
        /// Posts the file-verification object. As with the other calls, only an HTTP 200 status
        /// makes the result true.
        /// </summary>
        public bool VerifyUploading(VerifyRequestFile objUpload)
        {
            bool Status = false;

            RestRequest request = new RestRequest("ANDRSYNC/RequestData/VerifyUploadingFile", Method.POST);
            request.RequestFormat = DataFormat.Json;
            request.AddHeader("Content-Type", "application/json");

            request.AddBody(objUpload);
            IRestResponse response = Execute(request);

            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                PROP_APIResponse objPROP_APIRes = GlobalClass.FetchWebApiResponce(response.Content, "DataTable");
                Status = true;
            }

            return Status;
        }

    }
}
