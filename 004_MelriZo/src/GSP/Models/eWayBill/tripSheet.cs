/*
 * Holds a trip sheet's number, transporter name, from and to place and state, and a numeric reason
 * code with remark.
 */
namespace MelriZo.GSP.Models.eWayBill
{
    public class tripSheet
    {
        public string tripSheetNo { get; set; }
        public string transName { get; set; }
        public string fromPlace { get; set; }
        public string fromState { get; set; }
        public string toPlace { get; set; }
        public string toState { get; set; }
        public long reasonCode { get; set; }
        public string reasonRem { get; set; }
    }
}
