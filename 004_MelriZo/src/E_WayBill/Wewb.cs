using System.Data;

namespace MelriZo.E_WayBill
{
    /// <summary>
    /// Tables of an e-way bill reply for the detail forms: the rejected records with their
    /// errors, and the e-way bill issued.
    /// </summary>
    internal class Wewb
    {
        /// <summary>One row per rejected record; null when the reply has none.</summary>
        public DataTable GenerateDataTableFromJson(Wewb_Response jsonData)
        {
            if (jsonData == null || jsonData.OutputResponse == null || jsonData.OutputResponse.ErrorRecords == null)
                return null;
            OutputResponse output = jsonData.OutputResponse;
            DataTable dt = new DataTable("Errors")
            {
                Columns = {
                    { "DocumentNo", typeof(string) },
                    { "Errorcode", typeof(string) },
                    { "Errormessage", typeof(string) },
                    { "TotalRecordsCount", typeof(int) },
                    { "ProcessedRecordscount", typeof(int) },
                    { "ErrorRecordsCount", typeof(int) }
                }
            };
            foreach (ErrorRecord record in output.ErrorRecords)
                dt.Rows.Add(output.docNo, record.errorcode, record.errormessage, output.TotalRecordsCount, output.ProcessedRecordscount, output.ErrorRecordsCount);
            return dt;
        }

        /// <summary>The e-way bill issued; null when the reply holds none.</summary>
        public DataTable GenerateDataTableFromJson_UploadedDetails(Wewb_Response jsonData)
        {
            if (jsonData == null || jsonData.OutputResponse == null || string.IsNullOrEmpty(jsonData.OutputResponse.ewayBillNo))
                return null;
            OutputResponse output = jsonData.OutputResponse;
            DataTable dt = new DataTable("UploadedDetails")
            {
                Columns = {
                    { "DocumentNo", typeof(string) },
                    { "EwayBillNo", typeof(string) },
                    { "EwayBillDate", typeof(string) },
                    { "ValidUpto", typeof(string) }
                }
            };
            dt.Rows.Add(output.docNo, output.ewayBillNo, output.ewayBillDate, output.validUpto);
            return dt;
        }
    }
}
