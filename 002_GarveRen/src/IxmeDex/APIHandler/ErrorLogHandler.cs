/*
 * Sends a LogError model to the sync server's DESKSYNC/Error/LogError endpoint through the base
 * handler's request executor and reports whether the server accepted it.
 */
using System.Net;
using RestSharp;
using IxmeDex.Classes;
using IxmeDex.Models;

namespace IxmeDex.APIHandler
{
    class ErrorLogHandler : APIBaseHandler
    {
        public ErrorLogHandler() : base(GlobalClass.SYNC_URL)
        {

        }


        public bool SubmitError(LogError objError)
        {
            RestRequest request = new RestRequest("DESKSYNC/Error/LogError", Method.POST);

            var response = ExecuteWithModel(request, objError);

            // Only HTTP 200 counts as success, so any other status, including other 2xx codes,
            // returns false.
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return true;
            }
            return false;
        }
    }
}
