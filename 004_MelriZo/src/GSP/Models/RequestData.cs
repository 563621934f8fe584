/*
 * Carries one outgoing GSP call: query, header and other parameter maps, a body object, and the
 * customer, provider, API code, version and request ID fields that GspHandler checks or fills in.
 */
using System;
using System.Collections.Generic;

namespace MelriZo.GSP.Models
{
    public class RequestData
    {
        public RequestData()
        {
        }

        #region API Parameters
        public Dictionary<string, string> QueryParameters { get; set; }
        public Dictionary<string, string> HeaderParameters { get; set; }
        public Dictionary<string, string> OtherParameters { get; set; }
        public Object Body { get; set; }
        #endregion

        public string CustomerID { get; set; }
        public string GspCode { get; set; }
        public string ApiCode { get; set; }
        public string ApiVersion { get; set; }
        /// <summary>
        /// Must be exactly 32 characters, or both GspHandler execute methods reject the request.
        /// </summary>
        public string RequestID { get; set; }

        public string GSTIN { get; set; }
    }
}
