/*
 * Sends e-way bill requests to remote services in two ways. UploadEwayBill, UploadCancelEwayBill
 * and GetEwayBillDetails take a Model_EWayBill_SYDERIO and copy its GSTIN, place and, where
 * needed, bill number and remark into a SYDERIO_Params_Eway. They then hand that object and any
 * JSON payload to Wewb_RequestHandler. The ExecGSP methods instead build an ApiParameters with a
 * fresh request id, credential headers and a query parameter, and run it through
 * GspHandler.ExecAPI against the Adaequare provider. On success they cast the ReturnObject to a
 * typed response; on failure they return null and pass the error out through the ref
 * ReturnMessage.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BelneBex;
using MelriZo.GSP.Models.Response;
using MelriZo.GSP.Models.EwayBill;
using MelriZo.GSP;
using MelriZo.E_WayBill;

namespace MelriZo
{
    public class MR_Mimerix
    {
        /// <summary>
        /// Returns a new, empty Wewb_Response, whose OutputResponse is unset, when
        /// GenerateDataForJsonExport_SYDERIO yields null; in that case no upload is attempted.
        /// </summary>
        public MelriZo.E_WayBill.Wewb_Response UploadEwayBill(Model_EWayBill_SYDERIO model)
        {
            MelriZo.E_WayBill.Wewb_Response obj_resp = new MelriZo.E_WayBill.Wewb_Response();
            try
            {
                MelriZo.Models.SYDERIO_Params_Eway objmodel = new MelriZo.Models.SYDERIO_Params_Eway();
                // The object initializer sets the GSTIN and the party details on the handler
                // before GenerateDataForJsonExport_SYDERIO converts the BillData table into the
                // export model.
                BelneBex.E_WayBill.ModelEWayBill_SYDERIO j_model = new BelneBex.EWAYBILL.EWayBillHandler("")
                {
                    MainGSTIN_or_TransporterId = model.Gstin,
                    IsTaxPayer = model.IsTaxPayer,
                    LegalName = model.LegalName,
                    Address = model.Address,
                    Place = model.Place,
                    State = model.State,
                    PinCode = model.Pincode
                }.GenerateDataForJsonExport_SYDERIO(model.BillData);
                if (j_model != null)
                {
                    // With DefaultValueHandling.Ignore, any property equal to its type's default
                    // is left out of the JSON, not only nulls: a 0 amount, a false flag or a null
                    // string disappears from the payload. Double values are written through
                    // DoubleJsonConverter.
                    string json = Newtonsoft.Json.JsonConvert.SerializeObject(j_model, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings
                    {
                        DefaultValueHandling = DefaultValueHandling.Ignore,
                        NullValueHandling = NullValueHandling.Ignore,
                        Converters = new List<JsonConverter> { new DoubleJsonConverter() }
                    });
                    // Only Gstin and Location are set for an upload. These are the values
                    // Wewb_RequestHandler receives at construction.
                    objmodel.Gstin = model.Gstin;
                    objmodel.Location = model.Place;
                    MelriZo.E_WayBill.Wewb_RequestHandler _manger = new MelriZo.E_WayBill.Wewb_RequestHandler(objmodel);
                    obj_resp = _manger.UploadEwayBill_Mimerix(objmodel.Gstin, json);
                }
            }
            catch (Exception ex) { throw ex; }
            return obj_resp;
        }
        public MelriZo.E_WayBill.CancelEwayBill UploadCancelEwayBill(Model_EWayBill_SYDERIO model)
        {
            MelriZo.E_WayBill.CancelEwayBill obj_resp = new MelriZo.E_WayBill.CancelEwayBill();
            try
            {
                MelriZo.Models.SYDERIO_Params_Eway objmodel = new MelriZo.Models.SYDERIO_Params_Eway();
                // The handler is created before EWB_No, CancelRemark and Location are assigned.
                // ExportJsonModelForCancel is called only after those assignments.
                MelriZo.E_WayBill.Wewb_Handler _m = new MelriZo.E_WayBill.Wewb_Handler(objmodel);
                objmodel.Gstin = model.Gstin;
                objmodel.EWB_No = model.ewbNo;
                objmodel.CancelRemark = model.cancelRemark;
                objmodel.Location = model.Place;
                MelriZo.Models.Cancel_EWayBill cancel_EwayBill = _m.ExportJsonModelForCancel();
                if (cancel_EwayBill != null)
                {
                    // The cancel model is wrapped in a CEwayBill under ewbValue, so the serialized
                    // JSON nests it inside that outer object.
                    MelriZo.Models.CEwayBill objCanceleWBModel = new Models.CEwayBill();
                    objCanceleWBModel.ewbValue = cancel_EwayBill;
                    string json = Newtonsoft.Json.JsonConvert.SerializeObject(objCanceleWBModel, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings
                    {
                        DefaultValueHandling = DefaultValueHandling.Ignore,
                        NullValueHandling = NullValueHandling.Ignore,
                        Converters = new List<JsonConverter> { new DoubleJsonConverter() }
                    });
                    MelriZo.E_WayBill.Wewb_RequestHandler _manger = new MelriZo.E_WayBill.Wewb_RequestHandler(objmodel);
                    // If ExportJsonModelForCancel returns null, nothing is sent and the caller
                    // gets the empty CancelEwayBill created at the top of the method.
                    obj_resp = _manger.CancleEwayBill_Mimerix(objmodel.Gstin, json);
                }
            }
            catch (Exception ex) { throw ex; }
            return obj_resp;
        }

        public MelriZo.E_WayBill.ewbDetails GetEwayBillDetails(Model_EWayBill_SYDERIO model)
        {
            MelriZo.E_WayBill.ewbDetails ewb_resp = new MelriZo.E_WayBill.ewbDetails();
            try
            {
                MelriZo.Models.SYDERIO_Params_Eway objmodel = new MelriZo.Models.SYDERIO_Params_Eway();
                MelriZo.E_WayBill.Wewb_Handler _m = new MelriZo.E_WayBill.Wewb_Handler(objmodel);
                objmodel.Gstin = model.Gstin;
                objmodel.EWB_No = model.ewbNo;
                objmodel.Location = model.Place;
                MelriZo.E_WayBill.Wewb_RequestHandler _manger = new MelriZo.E_WayBill.Wewb_RequestHandler(objmodel);
                // No payload is serialized here: the GSTIN and the bill number are passed straight
                // to the request handler, and its result is returned as is.
                ewb_resp = _manger.GetEWBDetails_Mimerix(objmodel.Gstin, objmodel.EWB_No);
            }
            catch (Exception ex) { throw ex; }
            return ewb_resp;
        }

        public A0001_RESP ExecGSP001(string CustomerID, string GSTIN, string USERNAME, string PASSWORD, BelneBex.EWAYBILL.EWayBill objEWBill, ref string ReturnMessage, string logReq = "Y")
        {
            // The CustomerID argument is overwritten here, so every call uses this constant
            // whatever the caller passed in.
            CustomerID = "YOUR_CUSTOMER_ID";
            A0001_RESP Resp = null;
            ReturnMessage = string.Empty;
            GlobalClass.WriteLog("ExecGSP001 - Started", GlobalClass.LogType.Info);

            try
            {
                GspHandler gspHand = new GspHandler();
                gspHand.CustomerID = CustomerID;
                ApiParameters objAP = new ApiParameters();
                // Testing is set to true unconditionally, so ExecAPI always receives the testing
                // flag from this method.
                objAP.Testing = true;
                GlobalClass.WriteLog("ExecGSP001 - Dev Version Testing", GlobalClass.LogType.Info);

                objAP.ApiRequestData = new MelriZo.GSP.Models.RequestData();
                // Strips the hyphens from a new GUID and uppercases it, giving 32 hex characters;
                // for example 3f2504e0-4f89-11d3-9a0c-0305e82c3301 becomes
                // 3F2504E04F8911D39A0C0305E82C3301. The same id is repeated in the requestid
                // header.
                objAP.ApiRequestData.RequestID = Guid.NewGuid().ToString().Replace("-", "").ToUpper();
                // The action query value selects the generate operation. ExecGSP004 sends CANEWB
                // instead, and ExecGSP009 sends ewbNo in this place.
                objAP.ApiRequestData.QueryParameters = new Dictionary<string, string>() { { "action", "GENEWAYBILL" } };
                objAP.ApiRequestData.HeaderParameters = new Dictionary<string, string>()
                {
                    { "username",  USERNAME} ,
                    { "password", PASSWORD },
                    { "gstin", GSTIN},
                    { "requestid", objAP.ApiRequestData.RequestID}
                };
                // When objEWBill is null, no request is sent: the method returns null and
                // ReturnMessage stays empty.
                if (objEWBill != null)
                {
                    objAP.ApiRequestData.Body = objEWBill;
                    // The comparison is exact and case-sensitive, so only "Y" writes the request
                    // body to the log file; "y" or any other value skips it.
                    if (logReq == "Y")
                    {
                        MelriZo.Class.Utilities.Json_Export(objAP.ApiRequestData.Body, "ADQR_GENEWAYBILL.txt");
                    }
                    ResultData res = gspHand.ExecAPI(MelriZo.GSP.GSP.Adaequare, API.GENEWAYBILL, objAP, "");
                    if (res.Success)
                    {
                        // The cast expects ExecAPI to return an A0001_RESP for GENEWAYBILL. A
                        // different type raises InvalidCastException, which the catch rethrows to
                        // the caller.
                        Resp = (A0001_RESP)res.ReturnObject;
                    }
                    else
                    {
                        // On failure the service message reaches the caller only through the ref
                        // parameter and the error log. The return value stays null.
                        ReturnMessage = res.ReturnMessage;
                        GlobalClass.WriteLog("ExecGSP001 - " + res.ReturnMessage, GlobalClass.LogType.Error);
                    }
                }
                GlobalClass.WriteLog("ExecGSP001 - Finished", GlobalClass.LogType.Info);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return Resp;
        }

        public A0004_RESP ExecGSP004(string CustomerID, string GSTIN, string USERNAME, string PASSWORD, long ewbNo, int cancelCode, string cancelRemark, ref string ReturnMessage, string logReq = "Y")
        {
            CustomerID = "YOUR_CUSTOMER_ID";
            A0004_RESP Resp = null;
            ReturnMessage = string.Empty;
            try
            {
                GspHandler gspHand = new GspHandler();
                gspHand.CustomerID = CustomerID;
                ApiParameters objAP = new ApiParameters();
                // Because Testing was just set to true, this check always takes the TEST MODE
                // branch.
                objAP.Testing = true;
                if (objAP.Testing)
                {
                    GlobalClass.WriteLog("ExecGSP004 - Started In TEST MODE", GlobalClass.LogType.Info);
                }
                else
                {
                    GlobalClass.WriteLog("ExecGSP004 - Started In LIVE MODE", GlobalClass.LogType.Info);
                }
                objAP.ApiRequestData = new MelriZo.GSP.Models.RequestData();
                objAP.ApiRequestData.RequestID = Guid.NewGuid().ToString().Replace("-", "").ToUpper();
                objAP.ApiRequestData.QueryParameters = new Dictionary<string, string>() { { "action", "CANEWB" } };
                objAP.ApiRequestData.HeaderParameters = new Dictionary<string, string>()
                {
                    { "username",  USERNAME} ,
                    { "password", PASSWORD },
                    { "gstin", GSTIN},
                    { "requestid", objAP.ApiRequestData.RequestID}
                };
                // The cancel body carries the bill number as a long, together with the reason code
                // and the remark. GETEWAYBILL in ExecGSP009 takes the number as a string query
                // value instead.
                CancelEWB src = new CancelEWB();
                src.ewbNo = ewbNo;
                src.cancelRmrk = cancelRemark;
                src.cancelRsnCode = cancelCode;

                objAP.ApiRequestData.Body = src;

                if (logReq == "Y")
                {
                    // Uses a separate log file name from the generate request, so each call
                    // overwrites or appends only its own request record, as Json_Export decides.
                    MelriZo.Class.Utilities.Json_Export(objAP.ApiRequestData.Body, "ADQR_CANEWB.txt");
                }

                ResultData res = gspHand.ExecAPI(MelriZo.GSP.GSP.Adaequare, API.CANEWB, objAP, "");

                if (res.Success)
                {
                    // On success the return object is cast to A0004_RESP. ReturnMessage stays
                    // empty, which the caller can use to tell success from failure.
                    Resp = (A0004_RESP)res.ReturnObject;

                }
                else
                {
                    ReturnMessage = res.ReturnMessage;
                    GlobalClass.WriteLog("ExecGSP004 - " + res.ReturnMessage, GlobalClass.LogType.Error);
                }



                GlobalClass.WriteLog("ExecGSP004 - Finished", GlobalClass.LogType.Info);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return Resp;
        }

        public A0009_RESP ExecGSP009(string CustomerID, string GSTIN, string USERNAME, string PASSWORD, string ewbNo, ref string ReturnMessage, string logReq = "Y")
        {
            CustomerID = "YOUR_CUSTOMER_ID";
            A0009_RESP Resp = null;
            ReturnMessage = string.Empty;

            // Unlike in ExecGSP001 and ExecGSP004, the handler and the parameters are built before
            // the try, so an exception here propagates without passing through the catch. The
            // caller sees the same outcome either way.
            GspHandler gspHand = new GspHandler();
            gspHand.CustomerID = CustomerID;
            ApiParameters objAP = new ApiParameters();
            objAP.Testing = true;

            if (objAP.Testing)
            {
                GlobalClass.WriteLog("ExecGSP009 - Started In TEST MODE", GlobalClass.LogType.Info);
            }
            else
            {
                GlobalClass.WriteLog("ExecGSP009 - Started In LIVE MODE", GlobalClass.LogType.Info);
            }

            try
            {
                objAP.ApiRequestData = new MelriZo.GSP.Models.RequestData();
                objAP.ApiRequestData.RequestID = Guid.NewGuid().ToString().Replace("-", "").ToUpper();
                // The lookup sends only the bill number as a query parameter, with no action key
                // and no body, and relies on API.GETEWAYBILL to select the operation.
                objAP.ApiRequestData.QueryParameters = new Dictionary<string, string>() { { "ewbNo", ewbNo } };
                objAP.ApiRequestData.HeaderParameters = new Dictionary<string, string>()
                {
                    { "username",  USERNAME} ,
                    { "password", PASSWORD },
                    { "gstin", GSTIN},
                    { "requestid", objAP.ApiRequestData.RequestID}
                };

                ResultData res = gspHand.ExecAPI(MelriZo.GSP.GSP.Adaequare, API.GETEWAYBILL, objAP, "");

                if (res.Success)
                {
                    // The cast to A0009_RESP follows the same rule as the other methods: a null
                    // ReturnObject gives a null result, and a wrong type throws.
                    Resp = (A0009_RESP)res.ReturnObject;

                }
                else
                {
                    ReturnMessage = res.ReturnMessage;
                    GlobalClass.WriteLog("ExecGSP009 - " + res.ReturnMessage, GlobalClass.LogType.Error);
                }

                GlobalClass.WriteLog("ExecGSP009 - Finished", GlobalClass.LogType.Info);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return Resp;
        }
    }
}
