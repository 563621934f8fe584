/*
 * Checks that the sync server answers and sends login data to it, each as one JSON request against
 * GlobalClass.SYNC_URL through the inherited Execute. Both methods reduce the reply to a bool and
 * never read its body.
 */
using APIBaseHandler = LorbeDor.Class.APIBaseHandler;
using JalneLia.Class;
using JalneLia.Model;
using RestSharp;
using System;
using System.Net;

namespace JalneLia.APIHandler
{
    internal class LoginHandler : APIBaseHandler
    {
        public LoginHandler() : base(GlobalClass.SYNC_URL) { }

        /// <summary>
        /// Verify Sync URL
        /// </summary>
        /// <returns>
        /// Return true if successfully possibel to reach the server.
        /// </returns>
        public bool VerifySyncURL()
        {
            RestRequest request = new RestRequest("ANDRSYNC/Login/VerifySyncURL", Method.GET);
            request.RequestFormat = DataFormat.Json;
            request.AddHeader("Content-Type", "application/json");

            IRestResponse response = Execute(request);

            // Only HTTP 200 counts as reachable. Any other status code gives false, including the
            // zero status RestSharp reports when no response arrives.
            return response.StatusCode == System.Net.HttpStatusCode.OK;
        }

        /// <summary>
        /// User Login
        /// </summary>
        /// <param name="model">Login Information</param>
        public bool Login(LoginModel model)
        {
            RestRequest request = new RestRequest("ANDRSYNC/Login/UserLoginV2", Method.POST);
            request.RequestFormat = DataFormat.Json;
            request.AddHeader("Content-Type", "application/json");

            // The model is serialized as the JSON body. Success again means only an HTTP 200
            // status.
            request.AddBody(model);
            IRestResponse response = Execute(request);


            return response.StatusCode == System.Net.HttpStatusCode.OK;
        }
    }
}
