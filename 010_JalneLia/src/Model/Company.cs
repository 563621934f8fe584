/*
 * Plain data holder for one company's identity, report headers, tax numbers, address, contacts,
 * bank details and sync fields. It has no behaviour beyond the defaults its constructor assigns.
 */
using JalneLia.Class;

namespace JalneLia.Model
{
    public class Company
    {
        #region Constructor

        /// <summary>
        /// Sets SQLite to false and most strings to "", so callers can concatenate or trim them
        /// without a null check. The identity properties from SyncDisplayId through CompanyLangId,
        /// along with JURICITY, Miracle_Version and SyncId, are not set here and stay null until
        /// assigned.
        /// </summary>
        public Company()
        {
            SQLite = false;
            ReportHeader1 = "";
            ReportHeader2 = "";
            PanNo = "";
            GSTNO = "";
            AadharNo = "";
            Address1 = "";
            Address2 = "";
            Address3 = "";
            City = "";
            Pincode = "";
            Phone1 = "";
            Phone2 = "";
            Mobile1 = "";
            Mobile2 = "";
            Email = "";
            Website = "";
            Bank_Name = "";
            Bank_Branch = "";
            Bank_Address = "";
            Bank_IFSC = "";
            Bank_AccountNo = "";
            Bank_UPICode = "";
        }

        #endregion

        #region Properties
        public string Bank_Name { get; set; }
        public string Bank_Branch { get; set; }
        public string Bank_Address { get; set; }
        public string Bank_IFSC { get; set; }
        public string Bank_AccountNo { get; set; }
        public string Bank_UPICode { get; set; }
        public string SyncDisplayId { get; set; }
        public string NodeId { get; set; }
        public string Description { get; set; }
        public string CompanyGuid { get; set; }
        public string CompanyName { get; set; }
        public string CompanyLangId { get; set; }
        public string ReportHeader1 { get; set; }
        public string ReportHeader2 { get; set; }
        public string PanNo { get; set; }
        public string GSTNO { get; set; }
        public string AadharNo { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }
        public string City { get; set; }
        public string Pincode { get; set; }
        public string Phone1 { get; set; }
        public string Phone2 { get; set; }
        public string Mobile1 { get; set; }
        public string Mobile2 { get; set; }
        public string Email { get; set; }
        public string Website { get; set; }
        public string JURICITY { get; set; }
        public string Miracle_Version { get; set; }
        public bool SQLite { get; set; }
        public string SyncId { get; set; }
        #endregion
    }
}
