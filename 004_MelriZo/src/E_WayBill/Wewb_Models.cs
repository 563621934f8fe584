using System.Collections.Generic;

namespace MelriZo.E_WayBill
{
    /// <summary>
    /// The last replies of the e-way bill service, read by the summary forms and the handler;
    /// each call of Wewb_RequestHandler overwrites its own field.
    /// </summary>
    internal static class Wewb_UploadResponse
    {
        public static Wewb_Response EwayResponseModel;
        public static CancelEwayBill EwayResponseModel_Cancle;
        public static UpdateVehicleNo EwayResponseModel_UpdateVehicle;
        public static DateExtendValidity EwayResponseModel_ExtendValidity;
        public static ewbDetails EwayResponseModel_EwayData;
    }

    /// <summary>A record the service rejected with its error.</summary>
    public class ErrorRecord
    {
        public string errorcode { get; set; }
        public string errormessage { get; set; }
    }

    /// <summary>Reply to a cancel: the cancel date, or the error.</summary>
    public class CancelEwayBill
    {
        public CancelOutput OutputResponse { get; set; }
        public class CancelOutput
        {
            public string Success { get; set; }
            public string ewayBillNo { get; set; }
            public string cancelDate { get; set; }
            public string errorCodes { get; set; }
            public string errorDescription { get; set; }
        }
    }

    /// <summary>Reply to a vehicle (Part-B) update: the new validity, or the error.</summary>
    public class UpdateVehicleNo
    {
        public VehicleOutput OutputResponse { get; set; }
        public class VehicleOutput
        {
            public string Success { get; set; }
            public string ewayBillNo { get; set; }
            public string validUpto { get; set; }
            public string vehUpdDate { get; set; }
            public string errorCodes { get; set; }
            public string errorDescription { get; set; }
        }
    }

    /// <summary>Reply to an extension of validity: the new validity, or the error.</summary>
    public class DateExtendValidity
    {
        public ExtendOutput OutputResponse { get; set; }
        public class ExtendOutput
        {
            public string Success { get; set; }
            public string validUpto { get; set; }
            public string UpdatedDate { get; set; }
            public string errorCodes { get; set; }
            public string errorDescription { get; set; }
        }
    }

    /// <summary>An e-way bill as the service reports it; validUpto is empty until Part-B is given.</summary>
    public class ewbDetails
    {
        public string ewbNo { get; set; }
        public string status { get; set; }
        public string validUpto { get; set; }
    }

    public enum SetStatus
    {
        Insert
    }

    /// <summary>SessionExpired: the service gave no details.</summary>
    public enum EWBfetchStatus
    {
        Success,
        SessionExpired
    }
}

namespace MelriZo.Models
{
    /// <summary>Nests the cancel request under ewbValue, the same shape as UVehicle.</summary>
    public class CEwayBill
    {
        public Cancel_EWayBill ewbValue { get; set; }
    }

    public class Cancel_EWayBill
    {
        public string ewbNo { get; set; }
        public string cancelRsnCode { get; set; }
        public string cancelRmrk { get; set; }
    }
}

namespace BelneBex.E_WayBill.Models
{
    /// <summary>
    /// Success: the e-way bill was generated; ErrorWithData: the service rejected fields of the
    /// record (ErrorRecords); Error: the service refused it (errorCodes) or did not answer.
    /// </summary>
    public enum UploadStatus
    {
        Success,
        ErrorWithData,
        Error
    }
}
