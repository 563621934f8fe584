/*
 * Holds an e-way bill's number, date and validity end as strings.
 */
namespace MelriZo.GSP.Adaequare.Response
{
    public class eWayBillResponse
    {
        public string EwbNo { get; set; }
        public string EwbDt { get; set; }
        public string EwbValidTill { get; set; }
    }
}
