/*
 * Reply wrapper whose result carries the Irn and CancelDate strings, returned on success.
 */
using MelriZo.GSP.Models.Response;

namespace MelriZo.GSP.Models.Response
{
    public class A0029 : CommonResponse
    {
        public eInvoiceCancelDetailResponse result { get; set; }
    }
    public class eInvoiceCancelDetailResponse
    {
        public string Irn { get; set; }
        public string CancelDate { get; set; }
    }
}
