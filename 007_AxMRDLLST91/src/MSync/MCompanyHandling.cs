using System;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace AxMRDLLST91.MSync
{
    public class Year
    {
        public DateTime? _fStartDate { get; set; }
        public DateTime? _fEndDate { get; set; }
        public string _yearNo { get; set; }        
    }
    public class DSyncCompanyRegistration
    {
        public bool IsSync_CompanySetup { get; set; }
        public string Reg_Type { get; set; }
        public int SyncID { get; set; }
        public int CompanyID { get; set; }
        public string SyncDisplayID { get; set; }
        public string CompanyName { get; set; }
        public string CompanyGuid { get; set; }
        public string BranchName { get; set; }
        public string B_Password { get; set; }
        public Year CompanyYear { get; set; }
        public string CompanyPath { get; set; }
    }
}
