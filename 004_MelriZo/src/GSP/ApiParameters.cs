/*
 * Carries one API call's request data, with Testing set when a GSP_SANDBOX.TXT file exists in the
 * working directory; ResultData reports a call's success flag, message and returned object.
 */
using MelriZo.GSP.Models;

namespace MelriZo.GSP
{
    public partial class ApiParameters
    {
        public ApiParameters()
        {
            ApiRequestData = new RequestData();
            if (System.IO.File.Exists("GSP_SANDBOX.TXT"))
            {
                Testing = true;
            }
        }
        public bool Testing { get; set; }
        public RequestData ApiRequestData { get; set; }

    }
    public class ResultData
    {
        public bool Success { get; set; }
        public string ReturnMessage { get; set; }
        public object ReturnObject { get; set; }
    }
}
