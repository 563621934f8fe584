/*
 * Holds one node's sync settings: customer and node ids, server and interval, login details,
 * company identity and path, and the list of years. Only YearsString, Years and
 * IsSync_CompanySetup receive starting values; the other strings stay null until assigned.
 */
using RestSharp;
using Ionic.Zip;
using System.Collections.Generic;
using System.Windows.Forms;

namespace IxmeDex.Classes
{
    public class SyncConfig
    {
        public string YearsString { get; set; } = "";
        /// <summary>
        /// Sets Years to an empty list so callers can add to it without a null check.
        /// </summary>
        public SyncConfig()
        {
            Years = new List<Year>();
            IsSync_CompanySetup = false;
        }

        public string CustomerID { get; set; }
        public int NodeID { get; set; }
        public string SyncServer { get; set; }
        public int SyncInterval { get; set; }
        public string UNAME { get; set; }
        public string EMAIL { get; set; }
        public string MOBILE { get; set; }
        public string PASS { get; set; }
        public bool IsSync_SoftwareSetup { get; set; }
        public string Reg_Type { get; set; }
        public int SyncID { get; set; }
        public int CompanyID { get; set; }
        public string SyncDisplayID { get; set; }
        public string CompanyPath { get; set; }
        public string CompanyName { get; set; }
        public string CompanyGuid { get; set; }
        public string CurrentYear { get; set; }
        public string BranchName { get; set; }
        public string B_Password { get; set; }
        public bool IsSync_CompanySetup { get; set; }
        /// <summary>
        /// Set separately from Years; nothing in this class ties it to an entry of that list or to
        /// CurrentYear.
        /// </summary>
        public Year CurrentYearObj { get; set; }
        public List<Year> Years { get; set; }
        
        public GarveRen.CompanyLanguage CompanyLanguage { get; set; }
    }
}
