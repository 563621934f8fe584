/*
 * Drives the GSTR-1 save, submit and file steps against the Syderio portal through
 * SYDERIO_GSP_WebRequestHandler, and shows a stored error report. Each step builds a request
 * handler from the shared parameters and runs AuthenticationProcess, which reuses a static
 * AuthToken or takes the user through an OTP dialog. Only then does the step do its work, and save
 * also builds the GSTR-1 JSON from the database. Each step returns the handler's string, or an
 * empty string when authentication fails or an exception is logged. The error viewer reads
 * Error_File.json and turns each non-empty report section into a DataTable.
 */
using MelriZo.Syderio_GSTR1;
using MelriZo.Class;
using BelneBex;
using BelneBex.GSTR1;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;

namespace MelriZo.Syderio_GSTR1
{
    class SYDERIO_GSP_G1Handler
    {
        /// <summary>
        /// Only state of the class, given once and read by every step.
        /// </summary>
        SYDERIO_GSP_Params_G1 objParams = null;
        
        public SYDERIO_GSP_G1Handler(SYDERIO_GSP_Params_G1 objParams)
        {
            this.objParams = objParams;
        }
        /// <summary>
        /// Exports the chosen section of the local GSTR-1 data, wraps it as gstValue in
        /// SYDERIO_MGSTR1, serializes it and sends it through GSP_GSTR1Save; a null export skips
        /// the upload and returns an empty string.
        /// </summary>
        public string GSP_ProcessUploadForSave()
        {
            SYDERIO_GSP_WebRequestHandler sydeRio_GST_WebRequestHandler = new SYDERIO_GSP_WebRequestHandler(objParams);
            string strReturn = "";
            try
            {
                if (AuthenticationProcess(sydeRio_GST_WebRequestHandler))
                {
                    GlobalClass.ddl.ChangeTitle("Preparing GSTR-1 Json file...");
                    GSTR1Handler gstr1 = new GSTR1Handler(objParams.DatabasePath);
                    gstr1.GSTIN = objParams.Gstin;
                    gstr1.ReturnPeriod = objParams.FinancialPeriod;
                    gstr1.GrossTurnover = objParams.GrossTurnover;
                    gstr1.Current_GrossTurnover = objParams.Current_GrossTurnover;
                    // ExportSectionName is lower-cased before the export; a null name throws, the
                    // exception is logged, and the result stays empty.
                    MGSTR1 objExportData = gstr1.ExportJsonModel(objParams.ExportSectionName.ToLower());
                    if (objExportData != null)
                    {
                        SYDERIO_MGSTR1 _JsonModel = new SYDERIO_MGSTR1();
                        _JsonModel.gstValue = objExportData;

                        // Nulls and default values are left out, so a property with value 0 or
                        // false never appears in the JSON; doubles are written through
                        // DoubleJsonConverter.
                        string _jsonOutput = JsonConvert.SerializeObject(_JsonModel, Formatting.Indented, new JsonSerializerSettings
                        {
                            DefaultValueHandling = DefaultValueHandling.Ignore,
                            NullValueHandling = NullValueHandling.Ignore,
                            Converters = new List<JsonConverter>() { new DoubleJsonConverter() }
                        });
                        GlobalClass.ddl.ChangeTitle("Uploading GSTR-1 invoices in SYDERIO Portal...");
                        strReturn = sydeRio_GST_WebRequestHandler.GSP_GSTR1Save(_jsonOutput);
                    }
                }
                // Runs after either outcome of authentication, but an exception in the try skips
                // it.
                GlobalClass.ddl.CloseDlg();
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);

            }
            return strReturn;
        }
        /// <summary>
        /// Authenticates, then asks the web handler to submit; no JSON is built in this step.
        /// </summary>
        public string GSP_ProcessUploadForSubmit()
        {
            SYDERIO_GSP_WebRequestHandler sydeRio_GST_WebRequestHandler = new SYDERIO_GSP_WebRequestHandler(objParams);
            string strReturn = "";
            try
            {
                if (AuthenticationProcess(sydeRio_GST_WebRequestHandler))
                {
                    GlobalClass.ddl.ChangeTitle("Processing For GSTR-1 Submit file...");
                    strReturn = sydeRio_GST_WebRequestHandler.GSP_GSTR1Submit();
                }
                GlobalClass.ddl.CloseDlg();
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return strReturn;
        }
        /// <summary>
        /// Authenticates, then files with all four GSP_GSTR1File arguments left empty.
        /// </summary>
        public string GSP_ProcessUploadForFile()
        {
            SYDERIO_GSP_WebRequestHandler sydeRio_GST_WebRequestHandler = new SYDERIO_GSP_WebRequestHandler(objParams);
            string strReturn = "";
            try
            {
                if (AuthenticationProcess(sydeRio_GST_WebRequestHandler))
                {
                    GlobalClass.ddl.ChangeTitle("Processing For GSTR-1 File....");
                    strReturn = sydeRio_GST_WebRequestHandler.GSP_GSTR1File("", "", "", "");
                }
                GlobalClass.ddl.CloseDlg();
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return strReturn;
        }
        /// <summary>
        /// Returns true at once when the static SYDERIO_GSP_WebResponse.AuthToken is non-empty, so
        /// a token from an earlier call is reused without contacting the server. Otherwise it
        /// requests an OTP and shows the dialog. It returns true only if the trimmed, non-empty
        /// code yields a token; a failed OTP request, cancelled dialog, empty code or failed token
        /// call returns false.
        /// </summary>
        public bool AuthenticationProcess(SYDERIO_GSP_WebRequestHandler objWebRequestHandler)
        {
            string _OTPRequestCode = "";
            bool _isAuthenticated = false;

            if (string.IsNullOrEmpty(SYDERIO_GSP_WebResponse.AuthToken))
            {
                GlobalClass.ddl.ChangeTitle("Generating OTP Request...");

                if (objWebRequestHandler.GenerateOTPRequest())
                {
                    frmOPTRequest objForm = new frmOPTRequest();
                    if (objForm.ShowDialog() == DialogResult.OK)
                    {
                        // Trimming makes an entry of only spaces count as empty, so it returns
                        // false without calling GenerateToken.
                        _OTPRequestCode = objForm.txtOTPRequest.Text.Trim();
                        if (!string.IsNullOrEmpty(_OTPRequestCode))
                        {
                            GlobalClass.ddl.ChangeTitle("Generating Token...");
                            if (objWebRequestHandler.GenerateToken(_OTPRequestCode))
                            {
                                return _isAuthenticated = true;
                            }
                        }
                        else
                        {
                            return _isAuthenticated;
                        }
                    }
                }
                else
                {
                    return _isAuthenticated;
                }
            }
            else
            {
                return _isAuthenticated = true;
            }
            // Reached when the dialog is cancelled or GenerateToken fails; _isAuthenticated is
            // still false here.
            return _isAuthenticated;
        }

        /// <summary>
        /// Loads a saved error report (Error_File.json in the working directory) and shows it in the error viewer. A missing
        /// or unreadable file is only logged, and no form opens.
        /// </summary>
        public void ShowErrorDataInForm()
        {
            try
            {
                string jsonContents = File.ReadAllText("Error_File.json");

                // JSON that doesn't fit SYDERIO_GSP_MGSTR1 throws and is logged; a literal null
                // gives a null model, which then throws in GenerateDataFromModel and is logged the
                // same way.
                SYDERIO_GSP_MGSTR1 _JsonModel = (SYDERIO_GSP_MGSTR1)JsonConvert.DeserializeObject(jsonContents, typeof(SYDERIO_GSP_MGSTR1));

                FrmViewErrors_syderio frm = new FrmViewErrors_syderio(GenerateDataFromModel(_JsonModel));
                frm.ShowDialog();
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
        }

        /// <summary>
        /// Builds a DataSet of one Info table (form_typ, status_cd, action) followed by a table for
        /// each error_report section (b2b, b2cl, b2cs, cdnr, cdnur, exp, hsnsum), each converted by
        /// its W1 class; a section whose table is null or has no rows is left out, and a null
        /// error_report throws.
        /// </summary>
        private DataSet GenerateDataFromModel(SYDERIO_GSP_MGSTR1 mgstr1)
        {
            DataSet dataSet = new DataSet();

            DataTable dt_info = new DataTable();
            DataRow dr_infoFields = dt_info.NewRow();
            dt_info.Columns.Add("Form_Type", typeof(string));
            dt_info.Columns.Add("Status_Code", typeof(string));
            dt_info.Columns.Add("Action", typeof(string));
            dt_info.TableName = "Info";
            dr_infoFields[0] = mgstr1.form_typ;
            dr_infoFields[1] = mgstr1.status_cd;
            dr_infoFields[2] = mgstr1.action;
            dt_info.Rows.Add(dr_infoFields);
            // The Info row was just added, so this test always passes and Info is always the first
            // table.
            if (dt_info != null && dt_info.Rows.Count > 0)
            {
                dataSet.Tables.Add(dt_info);
            }

            W1B2B b2b = new W1B2B();
            // Table names and columns come from the W1 converters; only the Info table is named
            // here.
            DataTable dt_b2b = b2b.GetDataTableFromJson_wb2b(mgstr1.error_report.b2b);
            if (dt_b2b != null && dt_b2b.Rows.Count > 0)
            {
                dataSet.Tables.Add(dt_b2b);
            }

            W1B2CL b2cl = new W1B2CL();
            DataTable dt_b2cl= b2cl.GetDataTableFromJson_wb2cl(mgstr1.error_report.b2cl);
            if (dt_b2cl != null && dt_b2cl.Rows.Count > 0)
            {
                dataSet.Tables.Add(dt_b2cl);
            }
            W1B2CS b2cs = new W1B2CS();
            DataTable dt_b2cs= b2cs.GetDataTableFromJson_wb2cs(mgstr1.error_report.b2cs);
            if (dt_b2cs != null && dt_b2cs.Rows.Count > 0)
            {
                dataSet.Tables.Add(dt_b2cs);
            }
            W1CDNR cdnr = new W1CDNR();
            DataTable dt_cdnr= cdnr.GetDataTableFromJson_wcdnr(mgstr1.error_report.cdnr);
            if (dt_cdnr != null && dt_cdnr.Rows.Count > 0)
            {
                dataSet.Tables.Add(dt_cdnr);
            }
            W1CDNUR cdnur = new W1CDNUR();
            DataTable dt_cdnur= cdnur.GetDataTableFromJson_wcdnur(mgstr1.error_report.cdnur);
            if (dt_cdnur != null && dt_cdnur.Rows.Count > 0)
            {
                dataSet.Tables.Add(dt_cdnur);
            }
            W1EXP exp = new W1EXP();
            DataTable dt_exp = exp.GetDataTableFromJson_wexp(mgstr1.error_report.exp);
            if (dt_exp != null && dt_exp.Rows.Count > 0)
            {
                dataSet.Tables.Add(dt_exp);
            }

            W1HSN hsn= new W1HSN();
            DataTable dt_hsn = hsn.GetDataTableFromJson_whsn(mgstr1.error_report.hsnsum);
            if (dt_hsn != null && dt_hsn.Rows.Count > 0)
            {
                dataSet.Tables.Add(dt_hsn);
            }
            return dataSet;
        }
    }
}
