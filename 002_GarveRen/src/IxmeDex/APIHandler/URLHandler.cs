/*
 * Sets GlobalClass.SYNC_URL, taking the whole text of a local file when it exists, otherwise
 * fetching it from the API by code and keeping it only if NodeHandler.VerifySyncURL succeeds.
 */
using RestSharp;
using System.IO;
using System.Net;
using IxmeDex.Classes;

namespace IxmeDex.APIHandler
{
    class URLHandler : APIBaseHandler
    {
        public URLHandler() : base(IxmeDex.Classes.GlobalClass.BASE_URL)
        {

        }

        public bool GetSyncURL(string uCode)
        {
            string textPath = "DSYNCTEST.txt";
            // The path is relative to the working directory, and a file found there skips both the
            // request and verification.
            if (File.Exists(textPath))
            {
                GlobalClass.SYNC_URL = File.ReadAllText(textPath);
                return true;
            }
            var request = new RestRequest("api/url/rk002/{uCode}", Method.GET);
            request.AddUrlSegment("uCode", uCode);  // replaces matching token in request.Resource
         
            var response = Execute(request);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                GlobalClass.SYNC_URL = response.Content;
                NodeHandler dNodeHndlr = new NodeHandler();
                if (dNodeHndlr.VerifySyncURL())
                {
                    return true;
                }
                else
                {
                    // A rejected URL is cleared rather than left set.
                    GlobalClass.SYNC_URL = "";
                    return false;
                }
            }
            else
            {
                // Any status other than 200 leaves SYNC_URL unchanged.
                return false;
            }
        }
    }
}
