/*
 * Sends GSTR-1 or GSTR-2 JSON to the portal with RestSharp, as a POST to a save endpoint under the
 * base URL taken from GlobalClass. Every request carries the same subscription key, source type
 * and reference number headers, plus the GSTIN the caller passes in. A call succeeds only on a 2xx
 * status with a body that deserializes. On success the raw body is written to Response.txt and
 * parsed again into a static holder on SYDERIO_UploadResponse. Failures and exceptions are logged
 * and turned into a false return; nothing is thrown to the caller.
 */
using System;
using RestSharp;
using Newtonsoft.Json;
using BelneBex.GSTR2;
using System.IO;
using MelriZo.Syderio_GSTR1;
using MelriZo.Syderio_GSTR2;

namespace MelriZo.Class
{
    class SYDERIO_WebRequestHandler
    {
        /// <summary>
        /// Read from GlobalClass once, when the instance is created, so a base URL changed later
        /// only affects new handler instances.
        /// </summary>
        private string m_SYDERIO_BASE_URL = GlobalClass.SyderioBaseUrl();
        private string m_SYDERIO_SOURCE_TYPE = "ERP";
        /// <summary>
        /// Sent unchanged as the Ocp-Apim-Subscription-Key header on both upload calls.
        /// </summary>
        private string m_SubscriptionKey = "<SUBSCRIPTION_KEY>";
        private string m_ReferenceNo = "<REFERENCE_NO>";

        /// <summary>
        /// The params object is accepted but not stored, so every instance behaves the same
        /// whatever is passed.
        /// </summary>
        public SYDERIO_WebRequestHandler(SYDERIO_Params_G1 objParams)
        {

        }

        /// <summary>
        /// Upload GSTR-1 data
        /// </summary>
        /// <param name="gstin"></param>
        /// <param name="jsonPayload"></param>
        /// <returns></returns>
        public bool UploadGSTR1(string gstin, string jsonPayload)
        {
            // Stays false unless the success branch runs, so a non-2xx status, an empty body and
            // an exception all return false.
            bool isSuccess = false;
            try
            {
                // A new client is built for each call; no connection or state is kept between
                // uploads.
                var restClient = new RestClient(m_SYDERIO_BASE_URL);

                RestRequest restRequest = new RestRequest("/asp/gstr1/save", Method.POST);
                restRequest.RequestFormat = DataFormat.Json;
                restRequest.AddHeader("Ocp-Apim-Subscription-Key", m_SubscriptionKey);
                restRequest.AddHeader("GSTINNO", gstin);
                restRequest.AddHeader("SOURCE_TYPE", m_SYDERIO_SOURCE_TYPE);
                restRequest.AddHeader("REFERENCE_NO", m_ReferenceNo);
                restRequest.AddHeader("Content-Type", "application/json");
                // The caller's string is sent as the body exactly as given; it is neither
                // validated nor re-serialized here, so it must already be well-formed JSON.
                restRequest.AddParameter("application/json; charset=utf-8", jsonPayload, ParameterType.RequestBody);

                // Execute<T> both sends the request and tries to map the body onto GSTR1Response;
                // Data is null when that mapping fails.
                var response = restClient.Execute<MelriZo.Syderio_GSTR1.GSTR1Response>(restRequest);

                // Success needs a 2xx HTTP status as well as a body that RestSharp could
                // deserialize.
                if (response.Data != null && response.IsSuccessful)
                {
                    isSuccess = true;
                    // The path is relative, so the file lands in the process working directory and
                    // is overwritten by every successful upload, GSTR-1 or GSTR-2.
                    File.WriteAllText("Response.txt", response.Content);
                    // The body is parsed a second time with Newtonsoft and kept in a static field,
                    // so the most recent GSTR-1 result replaces any earlier one.
                    SYDERIO_UploadResponse.GSTR1ResponseModel = JsonConvert.DeserializeObject(response.Content, typeof(MelriZo.Syderio_GSTR1.GSTR1Response)) as MelriZo.Syderio_GSTR1.GSTR1Response;
                    GlobalClass.WriteLog(string.Format("GSTR-1 invoices uploaded successfully in Syderio Portal....!!!!"), GlobalClass.LogType.Info);
                }
                else
                {
                    // For an HTTP error status without a transport failure ErrorMessage can be
                    // empty, so the log line may show an empty Error value.
                    GlobalClass.WriteLog(string.Format("Error while uploading data to SYDERIO portal. [Error:{0}]", response != null ? response.ErrorMessage : ""), GlobalClass.LogType.Error);
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return isSuccess;
        }

        /// <summary>
        /// Upload GSTR-2 data
        /// </summary>
        /// <param name="gstin"></param>
        /// <param name="jsonPayload"></param>
        /// <returns></returns>
        public bool UploadGSTR2(string gstin, string jsonPayload)
        {
            bool isSuccess = false;
            try
            {
                var restClient = new RestClient(m_SYDERIO_BASE_URL);

                RestRequest restRequest = new RestRequest("/asp/gstr2/save", Method.POST);
                restRequest.RequestFormat = DataFormat.Json;
                restRequest.AddHeader("Ocp-Apim-Subscription-Key", m_SubscriptionKey);
                restRequest.AddHeader("GSTINNO", gstin);
                restRequest.AddHeader("SOURCE_TYPE", m_SYDERIO_SOURCE_TYPE);
                restRequest.AddHeader("REFERENCE_NO", m_ReferenceNo);
                restRequest.AddHeader("Content-Type", "application/json");
                restRequest.AddParameter("application/json; charset=utf-8", jsonPayload, ParameterType.RequestBody);

                // Same flow as the GSTR-1 upload, but against the gstr2 endpoint and mapped onto
                // GSTR2Response.
                var response = restClient.Execute<MelriZo.Syderio_GSTR2.GSTR2Response>(restRequest);

                if (response.Data != null && response.IsSuccessful)
                {
                    isSuccess = true;
                    // Shares Response.txt with the GSTR-1 upload, so the file always holds
                    // whichever upload succeeded last.
                    File.WriteAllText("Response.txt", response.Content);
                    // Stored separately from the GSTR-1 result, so one upload type never replaces
                    // the other's model.
                    SYDERIO_UploadResponse.GSTR2ResponseModel = JsonConvert.DeserializeObject(response.Content, typeof(MelriZo.Syderio_GSTR2.GSTR2Response)) as MelriZo.Syderio_GSTR2.GSTR2Response;
                    GlobalClass.WriteLog(string.Format("GSTR-2 invoices uploaded successfully in Syderio Portal....!!!!"), GlobalClass.LogType.Info);
                }
                else
                {
                    GlobalClass.WriteLog(string.Format("Error while uploading data to SYDERIO portal. [Error:{0}]", response != null ? response.ErrorMessage : ""), GlobalClass.LogType.Error);
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return isSuccess;
        }
    }
}
