/*
 * Wraps a RestSharp client so that every synchronous Execute call, typed or untyped, writes to the
 * error log when the response status is anything but 200 OK. ExecuteWithModel sends an object as a
 * JSON body through that same logging path.
 */
using RestSharp;
using System;
using System.Net;

namespace LorbeDor.Class
{
    public class APIBaseHandler : RestClient
    {
 
        /// <summary>
        /// Folder passed to GlobalClass.WriteLog, which appends to msync.log inside it. With an
        /// empty value, Path.Combine yields just "msync.log", so the log lands in the working
        /// directory.
        /// </summary>
        public string CmpPath = "";
        public APIBaseHandler(string BASE_URL)
        {
            this.BaseUrl = new Uri(BASE_URL);
        }

        public override IRestResponse Execute(IRestRequest request)
        {
            var result = base.Execute(request);
            // Any status other than 200 is logged, including other 2xx codes. When ErrorException
            // is set the exception is logged, otherwise the body is. The response is returned in
            // every case, so callers must check the status themselves.
            if (result.StatusCode != HttpStatusCode.OK)
            {
                if (result.ErrorException != null)
                {
                    GlobalClass.WriteLog(result.ErrorException, LogType.Error, CmpPath);
                }
                else
                {
                    GlobalClass.WriteLog(result.Content, LogType.Error, CmpPath);
                }
            }
            return result;
        }

        public override IRestResponse<T> Execute<T>(IRestRequest request)
        {
            var result = base.Execute<T>(request);
            if (result.StatusCode != HttpStatusCode.OK)
            {
                if (result.ErrorException != null)
                {
                    GlobalClass.WriteLog(result.ErrorException, LogType.Error, CmpPath);
                }
                else
                {
                    GlobalClass.WriteLog(result.Content, LogType.Error, CmpPath);
                }
            }
            return result;
        }

        public IRestResponse ExecuteWithModel(RestRequest request, object model)
        {
            // Setting the format before AddJsonBody marks the request as JSON. Routing it through
            // Execute keeps the non-200 logging.
            request.RequestFormat = DataFormat.Json;
            request.AddJsonBody(model);
            return Execute(request);
        }
    }
}
