/*
 * Property bag for an e-invoice reply: status, acknowledgement number and date, Irn, signed
 * invoice and QR strings, Ewb fields, document number, raw data, and lists of error and info
 * details.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace MelriZo.GSP.Syderio.Response
{
    public class eInvoiceResponse
    {
        public string Status { get; set; }
        public long AckNo { get; set; }
        public string AckDt { get; set; }
        public string Irn { get; set; }
        public string SignedInvoice { get; set; }
        public string SignedQRCode { get; set; }
        public string EwbNo { get; set; }
        public string EwbDt { get; set; }
        public string EwbValidTill { get; set; }
        public string DocNo { get; set; }
        public string data { get; set; }
        public string ErrorRecordsStatus { get; set; }
        public List<ErrorDesc> ErrorDetails { get; set; }
        public List<InfoDetails> InfoDtls { get; set; }
    }
}
