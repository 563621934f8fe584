/*
 * Wrapper for the Syderio e-invoice reply under OutputResponse; InfoDetails entries carry a code
 * and a Desc list of error code and message pairs.
 */
using System.Collections.Generic;

namespace MelriZo.GSP.Syderio.Response
{
    public class A0028
    {
        public eInvoiceResponse OutputResponse { get; set; }
    }
    public class InfoDetails
    {
        public string InfCd { get; set; }
        public List<ErrorDesc> Desc { get; set; }
    }
    public class ErrorDesc
    {
        public string ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
    }
}
