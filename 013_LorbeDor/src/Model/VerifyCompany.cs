/*
 * Node and sync ids posted when reading application rights.
 */
namespace LorbeDor.Model
{
    public class VerifyCompany
    {
        public string NodeId { get; set; }
        public string SyncId { get; set; }
    }
}
