/*
 * Inner payload that is serialized to JSON for the return submit request.
 */
namespace MelriZo.Syderio_GSTR1
{
    internal class SYDERIO_GSP_Submit
    {
        public string action { get; set; }
        public string gstin { get; set; }        
        public string ret_period { get; set; }
    }
}
