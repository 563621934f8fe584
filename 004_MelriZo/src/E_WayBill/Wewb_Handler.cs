/*
 * Runs e-way bill operations against the portal from the desktop client: generating bills for
 * exported documents, cancelling one, updating its vehicle number, extending its validity, and
 * fetching its details back. Each operation builds a request model from the SYDERIO_Params_Eway it
 * was given, and in some cases from table RKACCT61. It serializes the model to JSON without nulls
 * or default values and passes it to Wewb_RequestHandler. It then builds a result table from the
 * response models that Wewb_UploadResponse exposes through its type name. Generation and fetch
 * results are written back into RKACCT61, matched by voucher code. The progress dialog in
 * GlobalClass.ddl is retitled while work runs and closed before a result window is opened.
 */
using BelneBex;
using BelneBex.E_WayBill;
using BelneBex.E_WayBill.Models;
using BelneBex.EWAYBILL;
using MelriZo.Class;
using MelriZo.E_WayBill;
using MelriZo.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Forms;

namespace MelriZo.E_WayBill
{
    /// <summary>
    /// Each public operation reads the fields of objParams that it needs. Generation, vehicle
    /// update, extension and fetch show their result windows themselves. Cancel stores its code for
    /// ShowCancelResult to show later.
    /// </summary>
    internal class Wewb_Handler
    {
        /// <summary>
        /// Opened once on DatabasePath and shared by the database reads and updates below. Each of
        /// those methods closes its connection when it is done, and the next method reopens it.
        /// </summary>
        DbHandler dbh;

        /// <summary>
        /// Supplies every input: GSTIN, bill number, vehicle and reason fields, voucher code, and
        /// both the database and year paths.
        /// </summary>
        SYDERIO_Params_Eway objParams;
        /// <summary>
        /// The handler opens no portal session here. Only the database handler is created, and each
        /// operation builds its own Wewb_RequestHandler.
        /// </summary>
        public Wewb_Handler(SYDERIO_Params_Eway objParams)
        {
            this.objParams = objParams;
            dbh = new DbHandler(objParams.DatabasePath, "");
        }

        /// <summary>True when at least one e-way bill was issued.</summary>
        public bool EwayBillProcessUpload()
        {
            // Created outside the try so that the return expression can still inspect the statuses
            // collected before an exception ended the run.
            List<EWayBillStatus> eWayBillStatusList = new List<EWayBillStatus>();
            try
            {
                EWayBillStatus eWayBillStatus = null;
                GlobalClass.ddl.ChangeTitle("Preparing E-way Bill Json file...");

                // ExportEwayBillJsonModelMultiple(true) yields one entry per document. Each entry
                // carries the portal model together with DocumentNo and VoucherCode, and
                // VoucherCode later selects the RKACCT61 row to update.
                EWayBillHandler exportHandler = new EWayBillHandler(objParams.DatabasePath);


                // Export Data
                List<SYDERIO_EWayBills> eWayBillsList = exportHandler.ExportEwayBillJsonModelMultiple(true);

                // When nothing is exported, no upload or summary happens and the method returns
                // false.
                if (eWayBillsList != null && eWayBillsList.Count > 0)
                {                    
                    GlobalClass.ddl.ChangeTitle("Uploading E-way Bill in SYDERIO Portal...");
                    try
                    {
                        foreach (var item in eWayBillsList)
                        {
                            // A new status is created for each document and seeded with its
                            // document number and voucher code, so the response can be tied back
                            // to that document later.
                            eWayBillStatus = new EWayBillStatus();
                            eWayBillStatus.DocumentNo = item.DocumentNo;
                            eWayBillStatus.VoucherCode = item.VoucherCode;
                            // Convert Ewaybill Model To json format
                            string jsonSendData = JsonConvert.SerializeObject(item.modelEWayBill_SYDERIO, Formatting.Indented, new JsonSerializerSettings
                            {
                                DefaultValueHandling = DefaultValueHandling.Ignore,
                                NullValueHandling = NullValueHandling.Ignore,
                                Converters = new List<JsonConverter> { new DoubleJsonConverter() }
                            });
                            
                            // The payload leaves out nulls and default values, and doubles go
                            // through DoubleJsonConverter. Only a non-empty result is saved and
                            // sent.
                            if (!string.IsNullOrEmpty(jsonSendData))
                            {
                                Wewb_RequestHandler EwayBillHandler = new Wewb_RequestHandler(objParams);
                                // The exact payload is written to a file named after the document
                                // number before it is sent, so the file exists even if the upload
                                // throws.
                                GlobalClass.SavePayloadToFile(item.DocumentNo + "_Payload.txt", jsonSendData, GlobalClass.SaveDirectory.SYDERIO_Upload_Payload);
                                // The returned status replaces the local one. Its uploadStatus and
                                // ewb_Response decide both the database write-back and the summary
                                // row.
                                eWayBillStatus=EwayBillHandler.UploadEwayBill(objParams.Gstin, jsonSendData, eWayBillStatus);

                                //Insert Ewaybil details only if Ewaybill has been setuped succesfully

                                InsertEwayBillNumber_N(dbh,eWayBillStatus, SetStatus.Insert);
                            
                                
                            }
                            // Added whether or not a payload was sent. The summary table only gets
                            // a row for entries that carry a response.
                            eWayBillStatusList.Add(eWayBillStatus);
                        }
                       
                    }
                    catch (Exception ex)
                    {
                        // An exception in the loop ends it. Documents not yet reached are neither
                        // sent nor listed, while those already processed still reach the summary.
                        GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                    }
                    // Closes the shared connection. The write-back in InsertEwayBillNumber_N uses
                    // its own handler on yearPath instead.
                    dbh.conManager.Close();
                    // The progress dialog is closed before the modal summary opens, so the two
                    // windows are never up together.
                    GlobalClass.ddl.CloseDlg();
                    ShowUploadSummary(eWayBillStatusList);
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            // Null-tolerant check on the collected statuses. For example, statuses Success and
            // ErrorWithData give true, while an empty list or a list of only error statuses gives
            // false.
            return eWayBillStatusList.Exists(s => s != null && s.uploadStatus == UploadStatus.Success);
        }


        /// <summary>
        /// Turns the statuses into a seven-column string table and shows it, together with the full
        /// status list, in frmUploadSummary. A status gives a row only when it carries a response.
        /// </summary>
        private void ShowUploadSummary(List<EWayBillStatus> eWayBillStatusList)
        {
            
            DataTable dtUpload = new DataTable();
            dtUpload.Columns.Add("Success", typeof(string));
            dtUpload.Columns.Add("DocumentNo", typeof(string));
            dtUpload.Columns.Add("EwayBillNo", typeof(string));
            dtUpload.Columns.Add("EwayBillDate", typeof(string));
            dtUpload.Columns.Add("ValidUpto", typeof(string));
            dtUpload.Columns.Add("Errorcode", typeof(string));
            dtUpload.Columns.Add("ErrorDescription", typeof(string));

            try
            {
                foreach (var item in eWayBillStatusList)
                {
                    // A try around each item means one malformed response drops only its own row,
                    // not the rest.
                    try
                    {
                        if (item.ewb_Response != null)
                        {
                            DataRow dr = dtUpload.NewRow();


                            // ErrorWithData takes the code and message from the first entry of
                            // ErrorRecords. Every other status, including Success, copies the
                            // response's top-level errorCodes and errorDescription.
                            if (item.uploadStatus == UploadStatus.ErrorWithData)
                            {
                                if (item.ewb_Response.OutputResponse != null
                                    && item.ewb_Response.OutputResponse.ErrorRecords.Count > 0)
                                {
                                    dr["Errorcode"] = item.ewb_Response.OutputResponse.ErrorRecords[0].errorcode;
                                    dr["ErrorDescription"] = item.ewb_Response.OutputResponse.ErrorRecords[0].errormessage;
                                }
                            }
                            else
                            {
                                dr["Errorcode"] = item.ewb_Response.OutputResponse.errorCodes;
                                dr["ErrorDescription"] = item.ewb_Response.OutputResponse.errorDescription;
                            }



                            dr["Success"] = item.uploadStatus;
                            // Document number, bill number and dates are read from the portal
                            // response, not from the local status.
                            dr["DocumentNo"] = item.ewb_Response.OutputResponse.docNo;
                            dr["EwayBillNo"] = item.ewb_Response.OutputResponse.ewayBillNo;
                            dr["EwayBillDate"] = item.ewb_Response.OutputResponse.ewayBillDate;
                            dr["ValidUpto"] = item.ewb_Response.OutputResponse.validUpto;
                            dtUpload.Rows.Add(dr);
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                    }
                }

            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }

            // The form opens even when no row was added.
            frmUploadSummary objFrmUploadSummary = new frmUploadSummary(dtUpload, eWayBillStatusList);
            objFrmUploadSummary.ShowDialog();
        }



        /// <summary>
        /// Sends a cancel request for objParams.EWB_No and returns the request handler's code. The
        /// code stays 0 when no payload was sent or an exception was thrown before the call. The
        /// progress dialog is closed here, but the result window is left to ShowCancelResult.
        /// </summary>
        public int CancelEwayBill()
        {
            int ewayCancel = 0;
            try
            {
                // Export Data
                Cancel_EWayBill dateExportJsonModel = ExportJsonModelForCancel();
                GlobalClass.ddl.ChangeTitle("Preparing Cancel E-way Bill Json file...");
                if (dateExportJsonModel != null)
                {
                    // The cancel model is wrapped under ewbValue in CEwayBill before serializing.
                    CEwayBill objCancelJson = new CEwayBill();
                    objCancelJson.ewbValue = dateExportJsonModel;

                    //// Convert Ewaybil Model To json format
                    string jsonSendData = JsonConvert.SerializeObject(objCancelJson, Formatting.Indented, new JsonSerializerSettings
                    {
                        DefaultValueHandling = DefaultValueHandling.Ignore,
                        NullValueHandling = NullValueHandling.Ignore,
                        Converters = new List<JsonConverter> { new DoubleJsonConverter() }
                    });

                    if (!string.IsNullOrEmpty(jsonSendData))
                    {
                        // The file name joins the bill number and a timestamp, so repeated cancels
                        // of one bill each keep their own payload file.
                        GlobalClass.SavePayloadToFile("Cancel_" + objCancelJson.ewbValue.ewbNo + DateTime.Now.ToString("dd_MM_yyyy_hh_mm_ss") + ".json", jsonSendData,
                            GlobalClass.SaveDirectory.SYDERIO_Upload_Payload);
                        GlobalClass.ddl.ChangeTitle("Uploading Cancel E-way Bill in SYDERIO Portal...");
                        Wewb_RequestHandler WebHandler = new Wewb_RequestHandler(objParams);
                        ewayCancel = WebHandler.CancleEwayBill(objParams.Gstin, jsonSendData);
                       
                    }
                    GlobalClass.ddl.CloseDlg();
                    // Kept for ShowCancelResult instead of opening a window here. It is set
                    // whenever the model was built, so a code of 0 is shown too.
                    cancelResult = ewayCancel;
                }


            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return ewayCancel;
        }


        /// <summary>
        /// The reason code is looked up in Utilities.cancelReasons using the remark's text, and
        /// that same remark is sent as cancelRmrk.
        /// </summary>
        public Cancel_EWayBill ExportJsonModelForCancel()
        {
            return new Cancel_EWayBill()
            {
                ewbNo = objParams.EWB_No,
                cancelRsnCode = Utilities.cancelReasons[objParams.CancelRemark.ToString()],
                cancelRmrk = objParams.CancelRemark 
            };
        }



        // The cancel's result once it was sent; the caller shows it when the worker has ended.
        private int? cancelResult;

        // Called on the caller's thread: a window shown from the worker runs a modal loop beside the
        // caller's progress dialog, which a fast worker's close may not have reached yet; Mono's dialogs
        // disable each other across threads and the two threads' windows then hang or crash.
        public void ShowCancelResult()
        {
            if (cancelResult.HasValue) ShowCancelEwayBill(cancelResult.Value);
        }

        private void ShowCancelEwayBill(int ewayCancel)
        {
            DataTable dtCancelUpload = new DataTable();
            // Code 0 selects the error table and 1 the success table, both read from
            // Wewb_UploadResponse.EwayResponseModel_Cancle. Any other code keeps the empty table.
            // Because the variable is never null, the dialog opens in every case.
            if (ewayCancel == 0)
            {
                dtCancelUpload = GetErrorDataForEwayBillCancel(Wewb_UploadResponse.EwayResponseModel_Cancle);
            }
            else if (ewayCancel == 1)
            {
                dtCancelUpload = GetDataForEwayBillCancel(Wewb_UploadResponse.EwayResponseModel_Cancle);
            }
            if (dtCancelUpload != null)
            {
                frmCancelEway objFrmCancelEway = new frmCancelEway(dtCancelUpload, ewayCancel);
                objFrmCancelEway.ShowDialog();
            }
        }
        /// <summary>
        /// Builds a one-row table of success flag, bill number and cancel date. The row is added
        /// even when the response is null or reading it throws, in which case its cells stay empty.
        /// </summary>
        private DataTable GetDataForEwayBillCancel(CancelEwayBill cancleJsonData)
        {
            DataTable dtUpload = new DataTable();
            dtUpload.Columns.Add("Success", typeof(string));
            dtUpload.Columns.Add("EwayBillNo", typeof(string));
            dtUpload.Columns.Add("cancelDate", typeof(string));

            DataRow dr;
            dr = dtUpload.NewRow();
            try
            {
                if (cancleJsonData != null)
                {
                    dr["Success"] = cancleJsonData.OutputResponse.Success;
                    dr["EwayBillNo"] = cancleJsonData.OutputResponse.ewayBillNo;
                    dr["cancelDate"] = cancleJsonData.OutputResponse.cancelDate;
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            dtUpload.Rows.Add(dr);
            return dtUpload;
        }
        /// <summary>
        /// Same one-row shape as the success table, but with error code and description in place of
        /// the bill fields.
        /// </summary>
        private DataTable GetErrorDataForEwayBillCancel(CancelEwayBill cancleJsonData)
        {
            DataTable dtUpload = new DataTable();
            dtUpload.Columns.Add("Success", typeof(string));
            dtUpload.Columns.Add("Errorcode", typeof(string));
            dtUpload.Columns.Add("ErrorDescription", typeof(string));

            DataRow dr;
            dr = dtUpload.NewRow();
            try
            {
                if (cancleJsonData != null)
                {
                    dr["Success"] = cancleJsonData.OutputResponse.Success;
                    dr["Errorcode"] = cancleJsonData.OutputResponse.errorCodes;
                    dr["ErrorDescription"] = cancleJsonData.OutputResponse.errorDescription;
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            dtUpload.Rows.Add(dr);
            return dtUpload;
        }



        // Update Ewaybill Vehlid No
        public int UpdateVehicleNo()
        {
            // Returns the handler's code for the vehicle update, or 0 if an exception came first.
            // Unlike cancel, the result window is opened within this method.
            int updateVehicleNo = 0;
            try
            {
                // Export Data
                UpdateVehicle dateExportJsonModel = ExportJsonModelForUpdateVehicle(dbh, objParams.EWB_No);
                GlobalClass.ddl.ChangeTitle("Preparing Update Vehicle No E-way Bill Json file...");
                if (dateExportJsonModel != null)
                {
                    UVehicle objUVehicleJson = new UVehicle();
                    objUVehicleJson.ewbValue = dateExportJsonModel;

                    //// Convert Ewaybil Model To json format
                    string jsonSendData = JsonConvert.SerializeObject(objUVehicleJson, Formatting.Indented, new JsonSerializerSettings
                    {
                        DefaultValueHandling = DefaultValueHandling.Ignore,
                        NullValueHandling = NullValueHandling.Ignore,
                        Converters = new List<JsonConverter> { new DoubleJsonConverter() }
                    });


                    GlobalClass.ddl.ChangeTitle("Uploading Update Vehicle No E-way Bill in SYDERIO Portal...");
                    Wewb_RequestHandler WebHandler = new Wewb_RequestHandler(objParams);
                    // The returned code selects the table in ShowUpdateVehicleNo. The response
                    // body itself is read from
                    // Wewb_UploadResponse.EwayResponseModel_UpdateVehicle.
                    updateVehicleNo = WebHandler.UpdateVehicleNo(objParams.Gstin,jsonSendData);
                    GlobalClass.ddl.CloseDlg();
                    ShowUpdateVehicleNo(updateVehicleNo);
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return updateVehicleNo;
        }
        /// <summary>
        /// Finds the RKACCT61 record whose T61F11 equals the bill number. It fills the vehicle and
        /// reason fields from objParams and the transport fields from the first matching row. With
        /// no match, the model is returned just as it was constructed.
        /// </summary>
        private UpdateVehicle ExportJsonModelForUpdateVehicle(DbHandler _dbh, string ewbNo)
        {
            UpdateVehicle eWayBill = null;
            eWayBill = new UpdateVehicle();
            DataTable dtResult = new DataTable();



            // The vehicle update gets the year folder in DatabasePath, the folder dbh is opened on.
            _dbh.conManager.GetData("SELECT * FROM " + objParams.DatabasePath + "\\RKACCT61 WHERE T61F11 = '" + ewbNo + "'", ref dtResult);
            // The shared connection is closed straight after the read; the upload that follows
            // does not use it.
            _dbh.conManager.Close();

            if (dtResult.Rows.Count > 0)
            {
                eWayBill.ewbNo = ewbNo;
                eWayBill.vehicleNo = objParams.VehicleNo;
                eWayBill.fromPlace = objParams.Location;
                // fromState is a fixed value rather than one taken from objParams.
                eWayBill.fromState = "24";
                eWayBill.reasonCode = objParams.CancelCode;
                eWayBill.reasonRem = objParams.VehicleRemark;

                // Trans details
                eWayBill.transDocNo = ExtensionMethods.ConverttoString(dtResult.Rows[0]["T61F06"]);
                eWayBill.transDocDate = ExtensionMethods.ConverttoString(dtResult.Rows[0]["T61F07"]);
                eWayBill.transMode = ExtensionMethods.ConverttoString(dtResult.Rows[0]["T61F02"]);
                eWayBill.vehicleType = ExtensionMethods.ConverttoString(dtResult.Rows[0]["T61F13"]);
            }
            return eWayBill;
        }
        private void ShowUpdateVehicleNo(int updateVehicleNo)
        {
            DataTable dtUpdateVehicle = new DataTable();
            // Same selection as for cancel: 0 gives the error table, 1 the success table, and any
            // other code an empty table. The dialog opens in every case.
            if (updateVehicleNo == 0)
            {
                dtUpdateVehicle = GetErrorDataForUpdateVehicleNo(Wewb_UploadResponse.EwayResponseModel_UpdateVehicle);
            }

            else if (updateVehicleNo == 1)
            {
                dtUpdateVehicle = GetDataForUpdateVehicleNo(Wewb_UploadResponse.EwayResponseModel_UpdateVehicle);
            }
            if (dtUpdateVehicle != null)
            {
                frmUpdateVehicle objFrmUpdateVehicle = new frmUpdateVehicle(dtUpdateVehicle, updateVehicleNo);
                objFrmUpdateVehicle.ShowDialog();
            }
        }

        /// <summary>
        /// No null check is made here. A null response or OutputResponse throws, and
        /// UpdateVehicleNo's catch logs it after the progress dialog has already been closed.
        /// </summary>
        private DataTable GetDataForUpdateVehicleNo(UpdateVehicleNo vehicleJsonData)
        {
            DataTable dtUpload = new DataTable
            {
                Columns = {
                    { "Success", typeof(string) },
                    { "EwayBillNo", typeof(string) },
                    { "ValidUpto", typeof(string) },
                    { "vehUpdDate", typeof(string) }
                }
            };

            DataRow dr = dtUpload.NewRow();
            dr["Success"] = vehicleJsonData.OutputResponse.Success;
            dr["EwayBillNo"] = vehicleJsonData.OutputResponse.ewayBillNo;
            dr["ValidUpto"] = vehicleJsonData.OutputResponse.validUpto;
            dr["vehUpdDate"] = vehicleJsonData.OutputResponse.vehUpdDate;
            dtUpload.Rows.Add(dr);

            return dtUpload;
        }
        /// <summary>
        /// Error variant of the one-row table: success flag, error code and description.
        /// </summary>
        private DataTable GetErrorDataForUpdateVehicleNo(UpdateVehicleNo vehicleJsonData)
        {
            DataTable dtUpload = new DataTable
            {
                Columns = {
                    { "Success", typeof(string) },
                    { "Errorcode", typeof(string) },
                    { "ErrorDescription", typeof(string) }
                }
            };

            DataRow dr = dtUpload.NewRow();
            dr["Success"] = vehicleJsonData.OutputResponse.Success;
            dr["Errorcode"] = vehicleJsonData.OutputResponse.errorCodes;
            dr["ErrorDescription"] = vehicleJsonData.OutputResponse.errorDescription;
            dtUpload.Rows.Add(dr);

            return dtUpload;
        }


        // Extend Validity
        public int ExtendValidity()
        {
            // Returns the handler's code for the extension, or 0 on an exception. As with the
            // vehicle update, the dialog is closed and the result shown from inside this method.
            int extendValidity = 0;
            try
            {
                // Export Data
                ExtendValidity dateExportJsonModel = ExportJsonModelForExtendValidity();
                GlobalClass.ddl.ChangeTitle("Preparing Date Extend Validity E-way Bill Json file...");
                if (dateExportJsonModel != null)
                {
                    EValidity objEValidityJson = new EValidity();
                    objEValidityJson.ewbValue = dateExportJsonModel;

                    //// Convert Ewaybil Model To json format
                    string jsonSendData = JsonConvert.SerializeObject(objEValidityJson, Formatting.Indented, new JsonSerializerSettings
                    {
                        DefaultValueHandling = DefaultValueHandling.Ignore,
                        NullValueHandling = NullValueHandling.Ignore,
                        Converters = new List<JsonConverter> { new DoubleJsonConverter() }
                    });

                    GlobalClass.ddl.ChangeTitle("Uploading Date Extend Validity E-way Bill in SYDERIO Portal...");
                    Wewb_RequestHandler WebHandler = new Wewb_RequestHandler(objParams);
                    // The code returned here selects the table in ShowextendValidity. The response
                    // body is read from Wewb_UploadResponse.EwayResponseModel_ExtendValidity.
                    extendValidity = WebHandler.ExtendValidity(objParams.Gstin, jsonSendData);
                   
                    GlobalClass.ddl.CloseDlg();
                    ShowextendValidity(extendValidity);
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return extendValidity;
        }
        /// <summary>
        /// Built only from objParams, with no database read. extendReasonCode is sent in its string
        /// form, and fromState is fixed as in the vehicle update.
        /// </summary>
        private ExtendValidity ExportJsonModelForExtendValidity()
        {


            return new ExtendValidity()
            {
                ewbNo = objParams.EWB_No,
                vehicleNo = objParams.VehicleNo,
                fromPlace = objParams.Location,
                fromState = "24",
                remainingDistance = objParams.remainingDistance,
                transDocNo = objParams.transDocNo,
                transDocDate = objParams.transDocDate,
                transMode = objParams.transMode,
                extnRsnCode = objParams.extendReasonCode.ToString(),
                extnRemarks = objParams.extnReasonRemarks
            };
        }
        private void ShowextendValidity(int extendValidity)
        {
            DataTable dtExtendValidity = new DataTable();
            // 0 selects the error table and 1 the success table; any other code opens the dialog
            // with an empty table.
            if (extendValidity == 0)
            {
                dtExtendValidity = GetErrorDataForExtendValidity(Wewb_UploadResponse.EwayResponseModel_ExtendValidity);
            }
            else if (extendValidity == 1)
            {
                dtExtendValidity = GetDataForExtendValidity(Wewb_UploadResponse.EwayResponseModel_ExtendValidity);
            }
            if (dtExtendValidity != null)
            {
                frmExtendValidity objFrmExtendValidity = new frmExtendValidity(dtExtendValidity, extendValidity);
                objFrmExtendValidity.ShowDialog();
            }
        }

        /// <summary>
        /// This table has no Success column, only the new validity and the update date. A null
        /// response throws to ExtendValidity's catch.
        /// </summary>
        private DataTable GetDataForExtendValidity(DateExtendValidity extendValidityJsonData)
        {
            DataTable dtUpload = new DataTable
            {
                Columns = {
                    { "ValidUpto", typeof(string) },
                    { "vehUpdDate", typeof(string) }
                }
            };

            DataRow dr = dtUpload.NewRow();
            dr["ValidUpto"] = extendValidityJsonData.OutputResponse.validUpto;
            dr["vehUpdDate"] = extendValidityJsonData.OutputResponse.UpdatedDate;
            dtUpload.Rows.Add(dr);

            return dtUpload;
        }
        /// <summary>
        /// Error variant with only code and description columns.
        /// </summary>
        private DataTable GetErrorDataForExtendValidity(DateExtendValidity extendValidityJsonData)
        {
            DataTable dtUpload = new DataTable
            {
                Columns = {
                    { "Errorcode", typeof(string) },
                    { "ErrorDescription", typeof(string) }
                }
            };

            DataRow dr = dtUpload.NewRow();
            dr["Errorcode"] = extendValidityJsonData.OutputResponse.errorCodes;
            dr["ErrorDescription"] = extendValidityJsonData.OutputResponse.errorDescription;
            dtUpload.Rows.Add(dr);

            return dtUpload;
        }

        /// <summary>
        /// Writes the generated bill number and dates back to RKACCT61 for the voucher. It runs
        /// only for a Success status whose response has an OutputResponse. It uses a separate
        /// DbHandler on yearPath, closed in the finally block.
        /// </summary>
        private void InsertEwayBillNumber_N(DbHandler _dbh,EWayBillStatus eWayBillStatus,SetStatus setStatus)
        {
            try
            {
                if (eWayBillStatus.uploadStatus == UploadStatus.Success
                    && eWayBillStatus.ewb_Response != null
                    && eWayBillStatus.ewb_Response.OutputResponse != null)
                {
                    DbHandler yearDbh = new DbHandler(objParams.yearPath, "");
                    OutputResponse outputResponse = eWayBillStatus.ewb_Response.OutputResponse;
                    try
                    {
                        DateTime ewayBillDate = new DateTime(1899, 12, 30);
                        DateTime validUpto = new DateTime(1899, 12, 30);
                        // Portal dates are parsed as day/month/year with a 12-hour clock and an
                        // AM/PM marker under the invariant culture. This result is not checked.
                        DateTime.TryParseExact(outputResponse.ewayBillDate, "dd/MM/yyyy hh:mm:ss tt", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out ewayBillDate);

                        // When validUpto parses, three columns are written. Otherwise T61F15 keeps
                        // its stored value, and only the bill number and bill date are set.
                        if (DateTime.TryParseExact(outputResponse.validUpto, "dd/MM/yyyy hh:mm:ss tt", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out validUpto))
                        {
                            // Placeholders are positional (?), so the AddParameter order must
                            // follow the SET columns and end with the voucher code for the WHERE
                            // clause.
                            yearDbh.conManager.CreateParameters(4);
                            yearDbh.conManager.AddParameter(0, "T61F11", outputResponse.ewayBillNo);
                            yearDbh.conManager.AddParameter(1, "T61F14", ewayBillDate);
                            yearDbh.conManager.AddParameter(2, "T61F15", validUpto);
                            yearDbh.conManager.AddParameter(3, "T61F01", eWayBillStatus.VoucherCode);
                            yearDbh.conManager.ExecuteNonQuery(CommandType.Text, "UPDATE RKACCT61 SET  T61F11=?,T61F14=?,T61F15=? WHERE T61F01=?");
                        }
                        else
                        {
                            yearDbh.conManager.CreateParameters(3);
                            yearDbh.conManager.AddParameter(0, "T61F11", outputResponse.ewayBillNo);
                            yearDbh.conManager.AddParameter(1, "T61F14", ewayBillDate);
                            yearDbh.conManager.AddParameter(2, "T61F01", eWayBillStatus.VoucherCode);
                            yearDbh.conManager.ExecuteNonQuery(CommandType.Text, "UPDATE RKACCT61 SET T61F11=?,T61F14=? WHERE T61F01=?");
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                    }
                    finally
                    {
                        yearDbh.conManager.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
        }
        /// <summary>
        /// Updates RKACCT61 for objParams.voucherCode from the first row of a response table. Tag A
        /// writes the bill number, bill date and validity, and tag U blanks both dates. The
        /// connection is closed afterwards either way.
        /// </summary>
        private void UpdateEwayBillNumber(DataTable dtu, DbHandler _dbh, string T61tag)
        {
            try
            {
                string squery = "";
                int iHour = 0;
                int iHour_valid = 0;
                if ((_dbh.isConnected) && (dtu != null && dtu.Rows.Count > 0))
                {
                    if (T61tag == "A")
                    {



                        // The date text is split at spaces into date, time and AM/PM, and each is
                        // split again into its parts. For a time of 02:15:30 PM the hour becomes
                        // 14; for 09:15:30 AM it stays 9.
                        string[] ewayBillDate = ExtensionMethods.ConverttoString(dtu.Rows[0]["ewayBillDate"]).Split(' ');
                        string[] strdate = ewayBillDate[0].Split('/');
                        string[] strTime = ewayBillDate[1].Split(':');
                        if (ewayBillDate[2] == "PM" && Convert.ToInt32(strTime[0]) < 12)
                        {
                            iHour = Convert.ToInt32(strTime[0]) + 12;
                        }
                        else
                        {
                            iHour = Convert.ToInt32(strTime[0]);
                        }

                        squery = ("UPDATE '" + objParams.yearPath + "\\RKACCT61' ");



                        squery = squery + "SET T61F11 = ?, ";
                        // The date is spliced in as DATETIME(year, month, day, hour, minute,
                        // second). The year comes from the third slash part and the day from the
                        // first.
                        squery = squery + " T61F14 = DATETIME(" + strdate[2] + "," + strdate[1] + "," + strdate[0] + ","
                                    + iHour.ToString() + "," + strTime[1] + "," + strTime[2] + "), ";
                        //Valid Upto

                        if (!string.IsNullOrEmpty(dtu.Rows[0]["validUpto"].ToString()))
                        {
                            // validUpto goes through the same split and hour conversion. When it
                            // is empty, T61F15 is set to {} instead.
                            string[] validUpTo = ExtensionMethods.ConverttoString(dtu.Rows[0]["validUpto"]).Split(' ');
                            string[] strValiddate = validUpTo[0].Split('/');
                            string[] strValidTime = validUpTo[1].Split(':');
                            if (validUpTo[2] == "PM" && Convert.ToInt32(strValidTime[0]) < 12)
                            {
                                iHour_valid = Convert.ToInt32(strValidTime[0]) + 12;
                            }
                            else
                            {
                                iHour_valid = Convert.ToInt32(strValidTime[0]);
                            }

                            squery = squery + (" T61F15 = DATETIME(" +
                                       strValiddate[2] + ("," + (strValiddate[1] + ("," +
                                         (strValiddate[0] + ("," + (iHour_valid.ToString() + (","
                                                                     + (strValidTime[1] + ("," + (strValidTime[2] + ") ")))))))))));
                        }
                        else
                        {
                            squery += " T61F15 = {} ";
                        }

                        squery = squery + " WHERE T61F01 = ? ";
                        // Only the bill number and voucher code are passed as parameters; the
                        // dates are part of the query text.
                        _dbh.conManager.CreateParameters(2);
                        _dbh.conManager.AddParameter(0, "T61F11", ExtensionMethods.ConverttoString(dtu.Rows[0]["ewayBillNo"]));
                        _dbh.conManager.AddParameter(1, "T61F01", ExtensionMethods.ConverttoString(objParams.voucherCode));
                    }
                    else if (T61tag == "U")
                    {
                        // Tag U sets both date columns to {} and leaves the bill number untouched.
                        squery = "UPDATE '" + objParams.yearPath + "\\RKACCT61' ";
                        squery = squery + "SET T61F14 = {},T61F15 = {} ";
                        squery = squery + " WHERE T61F01 = ? ";
                        _dbh.conManager.CreateParameters(1);
                        _dbh.conManager.AddParameter(0, "T61F01", ExtensionMethods.ConverttoString(objParams.voucherCode));
                    }


                    _dbh.conManager.ExecuteNonQuery(CommandType.Text, squery);
                }
                _dbh.conManager.Close();
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
        }


        /// <summary>
        /// Fetches the bill from the portal. When a validUpto comes back, it reconciles that value
        /// with RKACCT61 through UpdateValidUptoDate and shows a message for the outcome. Returns
        /// that outcome, or 0 when nothing was written.
        /// </summary>
        public int FetchEWBDetails()
        {
            int validityStatus = 0;
            Wewb_RequestHandler WebHandler = new Wewb_RequestHandler(objParams);
            // Any fetch status other than SessionExpired goes on. The data is then read from
            // Wewb_UploadResponse.EwayResponseModel_EwayData, and if that is null no message is
            // shown at all.
            if (WebHandler.GetEWBDetails(objParams.Gstin, objParams.EWB_No) != EWBfetchStatus.SessionExpired)

            {
                if (Wewb_UploadResponse.EwayResponseModel_EwayData != null)
                {
                    string validUpto_validity = ExtensionMethods.ConverttoString(Wewb_UploadResponse.EwayResponseModel_EwayData.validUpto);
                    string status_validity = ExtensionMethods.ConverttoString(Wewb_UploadResponse.EwayResponseModel_EwayData.status);
                    // An empty validUpto is reported as Part-B details not yet updated, and the
                    // database is not touched.
                    if (validUpto_validity != "")
                    {
                        validityStatus = UpdateValidUptoDate(validUpto_validity, status_validity);

                        // 0 means the stored validity was already set, 1 that it has just been
                        // written, and 2 that the portal status was CNL and the record was
                        // cleared.
                        if (validityStatus == 0)
                        {
                            System.Windows.Forms.MessageBox.Show("E-way Bill(Part-B) Details Already Updated from Transporter Side....!!!!", "SYDERIO E-way Bill", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                        else if (validityStatus == 1)
                        {
                            System.Windows.Forms.MessageBox.Show("E-way Bill(Part-B) Details Updated from Transporter Side....!!!!", "SYDERIO E-way Bill", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        else if (validityStatus == 2)
                        {
                            System.Windows.Forms.MessageBox.Show("E-way Bill is already Cancelled : - EWB No : - " + ExtensionMethods.ConverttoString(objParams.EWB_No) + "  ", "SYDERIO E-way Bill", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show("E-way Bill(Part-B) Details Not Updated from Transporter Side....!!!!", "SYDERIO E-way Bill", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("Error in Fetching Details of E-way Bill....!!!!", "SYDERIO E-way Bill", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return validityStatus;
        }


        /// <summary>
        /// Reads T61F15 for the voucher and bill. On status CNL it blanks the number and both dates
        /// and returns 2. Otherwise it writes the portal's validUpto only when the stored date
        /// formats to an empty string, returning 1. Every other path returns 0, including no
        /// matching row or an exception.
        /// </summary>
        private int UpdateValidUptoDate(string date, string status)
        {
            int validity = 0;
            int iHour_valid = 0;
            string squery = "";
            try
            {
                DataTable dt = new DataTable();

                dbh.conManager.GetData("SELECT T61F15 FROM '" + objParams.yearPath + "\\RKACCT61' WHERE T61F01 = '" + ExtensionMethods.ConverttoString(objParams.voucherCode) + "' AND T61F11 = '" + objParams.EWB_No + "' ", ref dt);
                if (dt.Rows.Count > 0)
                {
                    // The stored value is converted and formatted as dd-MM-yyyy only to test
                    // whether a validity is already present.
                    string validUptoDate = BelneBex.Class.Utilities.FormatDateString(Convert.ToDateTime(ExtensionMethods.ConverttoString(dt.Rows[0]["T61F15"])), "dd-MM-yyyy");
                    if (status == "CNL")
                    {
                        squery = "UPDATE '" + objParams.yearPath + "\\RKACCT61' ";
                        squery = squery + "SET T61F11 = '', T61F14 = {},T61F15 = {} ";
                        // The WHERE clause matches both voucher and bill number, so a record
                        // holding a different bill number is left alone.
                        squery = squery + "WHERE T61F01 = ? AND T61F11 = ? ";
                        dbh.conManager.CreateParameters(2);
                        dbh.conManager.AddParameter(0, "T61F01", ExtensionMethods.ConverttoString(objParams.voucherCode));
                        dbh.conManager.AddParameter(1, "T61F11", objParams.EWB_No);
                        dbh.conManager.ExecuteNonQuery(CommandType.Text, squery);
                        return validity = 2;
                    }
                    else
                    {
                        if (validUptoDate == "")
                        {
                            string[] validUpTo = date.Split(' ');
                            string[] strValiddate = validUpTo[0].Split('/');
                            string[] strValidTime = validUpTo[1].Split(':');
                            // Same 12-hour conversion as above; for example, 11:59:00 PM gives
                            // hour 23 before it is spliced into DATETIME(...).
                            if (validUpTo[2] == "PM" && Convert.ToInt32(strValidTime[0]) < 12)
                            {
                                iHour_valid = Convert.ToInt32(strValidTime[0]) + 12;
                            }
                            else
                            {
                                iHour_valid = Convert.ToInt32(strValidTime[0]);
                            }


                            squery = "UPDATE '" + objParams.yearPath + "\\RKACCT61' ";
                            squery = squery + " SET T61F15 = DATETIME(" + strValiddate[2] + "," + strValiddate[1] + "," + strValiddate[0] + "," + iHour_valid.ToString() + "," + strValidTime[1] + "," + strValidTime[2] + ") ";
                            squery = squery + " WHERE T61F01 = ? AND T61F11 = ? ";
                            dbh.conManager.CreateParameters(2);
                            dbh.conManager.AddParameter(0, "T61F01", ExtensionMethods.ConverttoString(objParams.voucherCode));
                            dbh.conManager.AddParameter(1, "T61F11", objParams.EWB_No);
                            dbh.conManager.ExecuteNonQuery(CommandType.Text, squery);
                            validity = 1;

                            GlobalClass.WriteLog("Update validUpto Date in E-way Bill(Part-2)....", GlobalClass.LogType.Info);
                        }
                    }
                }
                dbh.conManager.Close();
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return validity;
        }
    }
}
