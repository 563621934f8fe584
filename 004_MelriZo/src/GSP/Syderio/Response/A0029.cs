/*
 * Wrapper for the Syderio cancel reply. The handler treats a non-blank Irn as success and
 * otherwise reads ErrorDetails. The other fields, such as Status, DocNo and ErrorRecords, are
 * carried as strings and returned to the caller unchanged.
 */
using System.Collections.Generic;

namespace MelriZo.GSP.Syderio.Response
{
    public class A0029
    {
        public WepeInvoiceCancelResponse OutputResponse { get; set; }
    }
    public class WepeInvoiceCancelResponse
    {
        public string Irn { get; set; }
        public string CancelDate { get; set; }
        public string Status { get; set; }
        public string DocNo { get; set; }
        public string data { get; set; }
        public string ErrorRecordsStatus { get; set; }
        public string ErrorRecords { get; set; }
        public List<ErrorDesc> ErrorDetails { get; set; }
    }
}
