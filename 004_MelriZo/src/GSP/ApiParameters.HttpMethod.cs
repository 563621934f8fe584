/*
 * Adds a RestSharp Method property to the partial ApiParameters class.
 */
using RestSharp;

namespace MelriZo.GSP
{
    public partial class ApiParameters
    {
        public Method MethodName { get; set; }
    }
}
