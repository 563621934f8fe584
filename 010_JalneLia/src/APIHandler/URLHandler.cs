/*
 * Resolves the sync URL for a code and stores it in GlobalClass.SYNC_URL. A local MSYNCTEST.txt
 * file, when present, supplies the URL directly. Otherwise the base-URL service is asked, and its
 * answer is kept only if LoginHandler.VerifySyncURL accepts it.
 */
using APIBaseHandler = LorbeDor.Class.APIBaseHandler;
using System.IO;
using System.Net;
using RestSharp;
using Newtonsoft.Json;
using JalneLia.Class;

namespace JalneLia.APIHandler
{
    class URLHandler : APIBaseHandler
    {
        public URLHandler() : base(GlobalClass.BASE_URL)
        { }

        #region APIs

        #region URL/RK002APIs

        public bool GetSyncURL(string uCode)
        {
            // The file skips both the request and the verification, and its whole text, including
            // any trailing newline, becomes the URL.
            if (File.Exists("MSYNCTEST.txt"))
            {
                GlobalClass.SYNC_URL = File.ReadAllText("MSYNCTEST.txt");
                return true;
            }

            RestRequest request = new RestRequest("URL/RK002/{uCode}", Method.GET);
            request.AddUrlSegment("uCode", uCode);

            var response = Execute(request);

            if (response.StatusCode == HttpStatusCode.OK)
            {
                GlobalClass.SYNC_URL = response.Content;
                LoginHandler loginHandler = new LoginHandler();
                if (loginHandler.VerifySyncURL())
                {
                    return true;
                }

                // A rejected answer is cleared, so this path never leaves an unverified value in
                // SYNC_URL.
                GlobalClass.SYNC_URL = "";
                return false;
            }

            // A non-OK status returns without touching SYNC_URL, so it keeps whatever value it
            // held before the call.
            return false;
        }

        #endregion

        #endregion
    }
}
