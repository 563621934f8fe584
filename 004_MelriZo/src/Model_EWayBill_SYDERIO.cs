/*
 * Carries the seller identity, the bill rows as a DataTable, and the bill number and remark that
 * MR_Mimerix uses to upload, cancel or look up e-way bills.
 */
using System;

namespace MelriZo
{
    [Serializable]
    public class Model_EWayBill_SYDERIO
    {
        public string Gstin { get; set; }
        public string LegalName { get; set; }
        public string Address { get; set; }
        public string Place { get; set; }
        public string State { get; set; }
        public string Pincode { get; set; }
        public System.Data.DataTable BillData { get; set; }
        public bool IsTaxPayer { get; set; }
        public string ewbNo { get; set; }
        public string cancelRemark { get; set; }
    }
}
