/*
 * Resolves the sync server address. A local MSYNCTEST.txt overrides it. Otherwise the base server
 * returns it for a user code, and the login check must accept it before it is kept in
 * GlobalClass.SYNC_URL.
 */
using LorbeDor.Class;
using RestSharp;
using System.Net;

namespace LorbeDor.APIHandler
{
    class URLHandler : APIBaseHandler
    {
        public URLHandler() : base(GlobalClass.BASE_URL)
        {

        }

        public bool GetSyncURL(string uCode)
        {
            if(System.IO.File.Exists("MSYNCTEST.txt"))
            {
                // The path is relative, so the file is looked up in the working directory, and its
                // text is used without the login check.
                GlobalClass.SYNC_URL = System.IO.File.ReadAllText("MSYNCTEST.txt");
                return true;
            }
            var request = new RestRequest("URL/RK002/{uCode}", Method.GET);
            request.AddUrlSegment("uCode", uCode);
            IRestResponse res = Execute(request);
            if (res.StatusCode == HttpStatusCode.OK)
            {
                GlobalClass.SYNC_URL = res.Content;
                // Created only after SYNC_URL is assigned, because its constructor reads that
                // value.
                LoginHandler loginHandler = new LoginHandler();
                if(loginHandler.VerifySyncURL())
                {
                    return true;
                }
                else
                {
                    // Cleared so a rejected address is not picked up by handlers created later.
                    GlobalClass.SYNC_URL = "";
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
    }
}
