/*
 * Response holding an e-way bill number, date and valid-till value.
 */
namespace MelriZo.GSP.Models.Response
{
    public class eWayBillResponse
    {
        public string EwbNo { get; set; }
        public string EwbDt { get; set; }
        public string EwbValidTill { get; set; }
    }
}
