/*
 * Parameters naming a GSTIN, section, state code, return period and user name, plus a DownloadPath
 * for output.
 */
namespace MelriZo.Syderio_GSP.Model
{
    class Syderio_GSP_Params
    {
        public string GSTIN { get; set; }
        public string SectionName { get; set; }
        public string StateCode { get; set; }
        public string RetPeriod { get; set; }
        public string Username { get; set; }
        public string DownloadPath { get; set; }
    }
}
