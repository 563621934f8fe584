using BelneBex.E_WayBill.Models;
using MelriZo.Models;
using Newtonsoft.Json;
using RestSharp;
using System;

namespace MelriZo.E_WayBill
{
    /// <summary>
    /// Client of the upload provider's e-way bill service: generate, cancel, vehicle (Part-B)
    /// update, extension of validity and details. Each call keeps the reply in
    /// Wewb_UploadResponse for the forms.
    /// </summary>
    internal class Wewb_RequestHandler
    {
        private string m_SYDERIO_BASE_URL = GlobalClass.SyderioBaseUrl();
        private string m_SYDERIO_SOURCE_TYPE = "ERP";
        SYDERIO_Params_Eway objParams;

        public Wewb_RequestHandler(SYDERIO_Params_Eway objParams)
        {
            this.objParams = objParams;
        }

        /// <summary>Sends the request and returns the reply read as T, or default(T) when none came.</summary>
        private T Send<T>(string resource, Method method, string gstin, string jsonPayload)
        {
            try
            {
                RestClient restClient = new RestClient(m_SYDERIO_BASE_URL);
                RestRequest restRequest = new RestRequest(resource, method);
                restRequest.AddHeader("GSTINNO", gstin);
                restRequest.AddHeader("SOURCE_TYPE", m_SYDERIO_SOURCE_TYPE);
                restRequest.AddHeader("LOCATION", objParams.Location ?? "");
                if (jsonPayload != null)
                    restRequest.AddParameter("application/json; charset=utf-8", jsonPayload, ParameterType.RequestBody);
                IRestResponse response = restClient.Execute(restRequest);
                if (!string.IsNullOrEmpty(response.Content))
                    return JsonConvert.DeserializeObject<T>(response.Content);
                GlobalClass.WriteLog(string.Format("Error while calling SYDERIO E-way Bill. [Error:{0}]", response.ErrorMessage), GlobalClass.LogType.Error);
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return default(T);
        }

        public EWayBillStatus UploadEwayBill(string gstin, string jsonPayload, EWayBillStatus eWayBillStatus)
        {
            Wewb_UploadResponse.EwayResponseModel = UploadEwayBill_Mimerix(gstin, jsonPayload);
            eWayBillStatus.ewb_Response = Wewb_UploadResponse.EwayResponseModel;
            eWayBillStatus.uploadStatus = UploadStatus.Error;
            if (eWayBillStatus.ewb_Response != null && eWayBillStatus.ewb_Response.OutputResponse != null)
            {
                OutputResponse output = eWayBillStatus.ewb_Response.OutputResponse;
                if (output.Success == "Y" && !string.IsNullOrEmpty(output.ewayBillNo))
                    eWayBillStatus.uploadStatus = UploadStatus.Success;
                else if (output.ErrorRecords != null && output.ErrorRecords.Count > 0)
                    eWayBillStatus.uploadStatus = UploadStatus.ErrorWithData;
            }
            return eWayBillStatus;
        }

        public Wewb_Response UploadEwayBill_Mimerix(string gstin, string jsonPayload)
        {
            return Send<Wewb_Response>("/asp/ewaybill/generate", Method.POST, gstin, jsonPayload);
        }

        /// <summary>1 when the e-way bill was cancelled, else 0.</summary>
        public int CancleEwayBill(string gstin, string jsonPayload)
        {
            Wewb_UploadResponse.EwayResponseModel_Cancle = CancleEwayBill_Mimerix(gstin, jsonPayload);
            CancelEwayBill reply = Wewb_UploadResponse.EwayResponseModel_Cancle;
            return reply != null && reply.OutputResponse != null && reply.OutputResponse.Success == "Y" ? 1 : 0;
        }

        public CancelEwayBill CancleEwayBill_Mimerix(string gstin, string jsonPayload)
        {
            return Send<CancelEwayBill>("/asp/ewaybill/cancel", Method.POST, gstin, jsonPayload);
        }

        /// <summary>1 when the vehicle was updated, else 0.</summary>
        public int UpdateVehicleNo(string gstin, string jsonPayload)
        {
            Wewb_UploadResponse.EwayResponseModel_UpdateVehicle = Send<UpdateVehicleNo>("/asp/ewaybill/updatevehicle", Method.POST, gstin, jsonPayload);
            UpdateVehicleNo reply = Wewb_UploadResponse.EwayResponseModel_UpdateVehicle;
            return reply != null && reply.OutputResponse != null && reply.OutputResponse.Success == "Y" ? 1 : 0;
        }

        /// <summary>1 when the validity was extended, else 0.</summary>
        public int ExtendValidity(string gstin, string jsonPayload)
        {
            Wewb_UploadResponse.EwayResponseModel_ExtendValidity = Send<DateExtendValidity>("/asp/ewaybill/extendvalidity", Method.POST, gstin, jsonPayload);
            DateExtendValidity reply = Wewb_UploadResponse.EwayResponseModel_ExtendValidity;
            return reply != null && reply.OutputResponse != null && reply.OutputResponse.Success == "Y" ? 1 : 0;
        }

        public EWBfetchStatus GetEWBDetails(string gstin, string ewbNo)
        {
            Wewb_UploadResponse.EwayResponseModel_EwayData = GetEWBDetails_Mimerix(gstin, ewbNo);
            return Wewb_UploadResponse.EwayResponseModel_EwayData != null ? EWBfetchStatus.Success : EWBfetchStatus.SessionExpired;
        }

        /// <summary>The e-way bill's details, or null when the service has none.</summary>
        public ewbDetails GetEWBDetails_Mimerix(string gstin, string ewbNo)
        {
            ewbDetails details = Send<ewbDetails>("/asp/ewaybill/details?ewbNo=" + Uri.EscapeDataString(ewbNo ?? ""), Method.GET, gstin, null);
            return details != null && !string.IsNullOrEmpty(details.ewbNo) ? details : null;
        }
    }
}
