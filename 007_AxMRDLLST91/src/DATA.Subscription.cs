using System;
using System.Collections.Generic;
namespace AxMRDLLST91
{
    public class OTHER_REGISTRATION
    {
        public List<MRLOCK29> eInvoiceRegistration { get; set; }
        public List<MRLOCK28> syderioRegistration { get; set; }
        public List<MRLOCK48> pagRegistration { get; set; }

    }
    public class AMCParams
    {
        public string AMCType = "W";
        public DateTime? AMCExpiryDate;
        public bool IsAMCExpired;
        public bool IsError;
        public string Error = "";
    }
    public class DongleInfo
    {
        public string CustomerID { get; set; }
        public string ProductGroupID { get; set; }
        public DateTime? BuildDate { get; set; }
        public DateTime? AMCExpiryDate { get; set; }
        public string CoverNumber { get; set; }
        public string ExtraInfo { get; set; }
    }

}
