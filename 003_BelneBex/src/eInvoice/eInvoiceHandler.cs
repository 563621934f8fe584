using System;
using BelneBex.Class;

namespace BelneBex.eInvoice
{
    /// <summary>
    /// e-Invoice export and response import. The voucher reading, JSON building and response
    /// write-back are not written yet: each call logs that and fails.
    /// </summary>
    public class eInvoiceHandler
    {
        public string Gstin { get; set; }
        public string LegalName { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Location { get; set; }
        public string State { get; set; }
        public int PinCode { get; set; }
        public decimal Discount { get; set; }
        public decimal OthCharg { get; set; }
        public decimal RndOffAmt { get; set; }
        public string TempDbfPath { get; set; }
        public bool isCNDNWoStk { get; set; }
        public string M70F01 { get; set; }
        public string dispatchStCd { get; set; }
        public bool eWayBillRequired { get; set; }
        public bool isGarment { get; set; }
        public string docNo { get; set; }
        private string _dbPath = "";

        public eInvoiceHandler(string dbPath)
        {
            _dbPath = dbPath;
        }

        public bool ExportMiracleData(string expPath, int expType, string vouCode)
        {
            GlobalClass.WriteLog("e-Invoice export is not available.", GlobalClass.LogType.Error);
            return false;
        }

        public bool ExportMultipleMiracleData(string expPath)
        {
            GlobalClass.WriteLog("e-Invoice export is not available.", GlobalClass.LogType.Error);
            return false;
        }

        public bool ImporteInvoiceResponse(string filePath)
        {
            GlobalClass.WriteLog("e-Invoice response import is not available.", GlobalClass.LogType.Error);
            return false;
        }
    }
}
