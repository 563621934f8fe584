/*
 * Reply wrapper whose result gives the Irn and CancelDate as strings; the handlers return that
 * result object as is.
 */
using MelriZo.GSP.Adaequare.Response;

namespace MelriZo.GSP.Adaequare.Response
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
