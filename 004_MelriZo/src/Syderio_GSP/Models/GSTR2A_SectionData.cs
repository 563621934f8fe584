/*
 * One GSTR2A section: a numeric status, the section name, its data as a string, and an error text.
 */
namespace MelriZo.Syderio_GSP.Models
{
    public class GSTR2A_SectionData
    {
        public int status { get; set; }
        public string name { get; set; }
        public string sec_data { get; set; }

        public string error { get; set; }
    }
}
