/*
 * MDwn adds a year number and VrfyDownload a SHA1 to MCommon.
 */
namespace IxmeDex.Models
{
    public class MDwn : MCommon
    {
        public int CurrentYear { get; set; }
    }
    public class VrfyDownload : MCommon
    {
        public string SHA1 { get; set; }
    }
}
