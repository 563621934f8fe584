using MelriZo.Class;
using MelriZo.GSP.Models;
using MelriZo.Validation.ValidationModalFile;
using RestSharp;

namespace MelriZo.GSP
{
    /// <summary>
    /// Bundles the request data with the HTTP method and a flag that swaps the real call for a test
    /// one.
    /// </summary>
    public class ApiParameters
    {
        public ApiParameters()
        {
            // Always created here, so ExecAPI can fill its codes without a null check on it.
            ApiRequestData = new RequestData();
        }

        public RequestData ApiRequestData { get; set; }
        public Method MethodName { get; set; }
        public bool Testing { get; set; }
    }
}
