/*
 * Carries the OutputResponse that UploadEwayBill in MR_Mimerix returns to its callers.
 */
namespace MelriZo.E_WayBill
{
    public class Wewb_Response
    {
        public OutputResponse OutputResponse { get; set; }
    }
}
