/*
 * Adds a FullRequest string and an integer YRNO to the fields inherited from MCommon.
 */
namespace IxmeDex.Models
{
    class MFullDataImport : Models.MCommon
    {
        public string FullRequest { get; set; }
        public int YRNO { get; set; }
    }
}
