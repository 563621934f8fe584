/*
 * Input fields for a consolidated e-way bill: trip sheet number as long, both state fields as int,
 * and the transport mode and document date as strings.
 */
namespace MelriZo.GSP.Models.EwayBill
{
    public class RegenConsolidatedEWB
    {
        public long tripSheetNo { get; set; }
        public string vehicleNo { get; set; }
        public string FromPlace { get; set; }
        public int fromStateCode { get; set; }
        public int FromState { get; set; }
        public string transDocNo { get; set; }
        public string transDocDate { get; set; }
        public string ReasonCode { get; set; }
        public string TransMode { get; set; }
        public string ReasonRem { get; set; }
    }
}
