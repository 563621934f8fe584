/*
 * Adds a target node id, a company id and a status string to the MCommon fields.
 */
namespace IxmeDex.Models
{
    public class NSetRights : Models.MCommon
    {
        public int UNodeID { get; set; }
        public int UCompanyID { get; set; }
        public string Status { get; set; }
    }
}
