/*
 * Node and sync identifiers sent as the JSON body to Verify, GetOwnerNodes and GetActiveNodes.
 */
using JalneLia.Class;
using System.Data.SqlClient;
using System.Windows.Forms;
using Newtonsoft.Json;


namespace JalneLia.Model
{
    public class VerifyCompany
    {
        public string NodeId { get; set; }
        public string SyncId { get; set; }
    }
}
