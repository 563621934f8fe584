using MelriZo.GSP.Models;
using Newtonsoft.Json;
using RestSharp;
using System;

namespace MelriZo.GSP
{
    /// <summary>
    /// Sends the request that GspHandler has filled (customer, gateway and API codes, version,
    /// request ID, GSTIN, header, query and other parameters and the body) to the gateway URL as
    /// one JSON document, and hands back the gateway's status and reply as they came.
    /// </summary>
    class GspApiHandler
    {
        private ApiParameters _params;
        private string _url;

        public GspApiHandler(ApiParameters apiParameters, string url)
        {
            _params = apiParameters;
            _url = url;
        }

        public ResponseData ExecAPI()
        {
            return Send(false);
        }

        /// <summary>
        /// The same call marked as a sandbox request, so the gateway answers from its test side.
        /// </summary>
        public ResponseData ExecAPITest()
        {
            return Send(true);
        }

        private ResponseData Send(bool testing)
        {
            ResponseData objResponse = new ResponseData();
            try
            {
                RestClient client = new RestClient(_url.Trim());
                RestRequest request = new RestRequest(Method.POST);
                request.AddHeader("Content-Type", "application/json");
                if (testing) { request.AddHeader("testing", "Y"); }
                request.AddParameter("application/json", JsonConvert.SerializeObject(_params.ApiRequestData), ParameterType.RequestBody);

                IRestResponse response = client.Execute(request);
                objResponse.StatusCode = (int)response.StatusCode;
                objResponse.Content = response.Content;
                objResponse.ErrorMessage = response.ErrorMessage;
            }
            catch (Exception ex)
            {
                objResponse.StatusCode = -1;
                objResponse.ErrorMessage = ex.Message;
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return objResponse;
        }
    }
}
