/*
 * Request body for changing the vehicle on an e-way bill, wrapped by UVehicle under ewbValue, with
 * starting place and state, reason code and remark, and transport details.
 */
namespace MelriZo.Models
{
    class UVehicle
    {
        public UpdateVehicle ewbValue { get; set; }
    }

    public class UpdateVehicle
    {
        public string ewbNo { get; set; }
        public string vehicleNo { get; set; }
        public string fromPlace { get; set; }
        public string fromState { get; set; }
        public string reasonCode { get; set; }
        public string reasonRem { get; set; }
        public string transDocNo { get; set; }
        public string transDocDate { get; set; }
        public string transMode { get; set; }
        public string vehicleType { get; set; }
        
    }
}
