/*
 * Holds the inputs for e-way bill requests as plain mutable properties, grouped by region into
 * common identity and storage fields, an auth location, cancellation details, vehicle-update and
 * extension details, and invoice lookup fields. There is no logic or validation, so any string not
 * assigned stays null.
 */
namespace MelriZo.Models
{
    public class SYDERIO_Params_Eway
    {
        #region Common
        public string Gstin { get; set; }
        public string DatabasePath { get; set; }
        public string SubscriptionKey { get; set; }
        public string ReferenceNo { get; set; }
        #endregion
        #region Auth
        public string Location { get; set; }
        #endregion
        #region Cancel
        public string EWB_No { get; set; }
        public string CancelCode { get; set; }
        public string CancelRemark { get; set; }
        #endregion
        #region Vehicle Update
        public string VehicleRemark { get; set; }
        public string extendReasonCode { get; set; }
        public string extnReasonRemarks { get; set; }
        public string transDocNo { get; set; }
        public string transDocDate { get; set; }
        public string transMode { get; set; }
        public string VehicleNo { get; set; }
        public string vehicleType { get; set; }
        #endregion
        #region Extend
        /// <summary>
        /// This is the only non-string member, so when it is left unset it reads as 0 rather than
        /// null, and a missing distance looks the same as zero.
        /// </summary>
        public int remainingDistance { get; set; }
        #endregion
        #region Invoice
        public string voucherCode { get; set; }
        public string yearPath { get; set; }
        #endregion
    }
}
