/*
 * Request body for extending an e-way bill's validity. EValidity wraps the details under ewbValue:
 * vehicle, current place and state, remaining distance, transport document and mode, and the
 * extension reason.
 */
namespace MelriZo.Models
{
    class EValidity
    {
        public ExtendValidity ewbValue { get; set; }
    }

    class ExtendValidity
    {
        public string ewbNo { get; set; }
        public string vehicleNo { get; set; }
        public string fromPlace { get; set; }
        public string fromState { get; set; }
        public int remainingDistance { get; set; }
        public string transDocNo { get; set; }
        public string transDocDate { get; set; }
        public string transMode { get; set; }
        public string extnRsnCode { get; set; }
        public string extnRemarks { get; set; }
    }
}
