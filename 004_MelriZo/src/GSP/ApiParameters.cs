using MelriZo.GSP.Models;
using System.IO;

namespace MelriZo.GSP
{
    public class ApiParameters
    {
        public ApiParameters()
        {
            // Sandbox mode is turned on when a marker file exists in the current working
            // directory, so it depends on where the process is started from.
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
