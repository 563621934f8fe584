/*
 * Builds a GSTR-1 JSON payload from a local database, uploads it to the SYDERIO portal, and shows
 * a per-section summary of the portal's reply in a modal dialog. ProcessUpload runs the steps in
 * order: configure the export from the parameter object, serialize the model, upload through the
 * web helper, then call the private ShowSummary on success. That ShowSummary takes no argument and
 * reads the static SYDERIO_UploadResponse.GSTR1ResponseModel, so something must fill that field
 * before it runs. The public ShowSummary(string) fills the field from a saved response file
 * instead. GetSummaryDataTable flattens the reply into one row per action detail.
 */
using MelriZo.Models;
using MelriZo.Class;
using System;
using System.Collections.Generic;
using System.Data;

using System.IO;
using System.Windows.Forms;

namespace MelriZo.Syderio_GSTR1
{
    internal class SYDERIO_G1Handler
    {
        /// <summary>
        /// This is set once at construction and read on every upload. The handler keeps no other
        /// state, so upload results reach the summary only through the static response model.
        /// </summary>
        SYDERIO_Params_G1 objParams;
        public SYDERIO_G1Handler(SYDERIO_Params_G1 objParams)
        {
            this.objParams = objParams;
        }
        /// <summary>
        /// True when the portal answered the upload. Any exception is logged and swallowed rather
        /// than rethrown.
        /// </summary>
        public bool ProcessUpload()
        {
            // The helper is created before the try, so an exception from its constructor is not
            // caught here and reaches the caller.
            var objWebHelper = new SYDERIO_WebRequestHandler(objParams);
            bool response = false;
            try
            {
                GlobalClass.ddl.ChangeTitle("Preparing GSTR-1 Json file...");
                var objGSTR1 = new BelneBex.GSTR1.GSTR1Handler(objParams.DatabasePath);
                objGSTR1.GSTIN = objParams.Gstin;
                objGSTR1.ReturnPeriod = objParams.FinancialPeriod;
                objGSTR1.GrossTurnover = objParams.GrossTurnover;
                objGSTR1.Current_GrossTurnover = objParams.Current_GrossTurnover;

                // The section name is lowercased before the export. A null ExportSectionName
                // throws here; the catch below logs it and the method returns false.
                var jsonModel = objGSTR1.ExportJsonModel(objParams.ExportSectionName.ToLower());
                // A null model skips serialization and upload, leaves response false, and never
                // reaches CloseDlg, so the title set above stays in place.
                if (jsonModel != null)
                {
                    SYDERIO_MGSTR1 model = new SYDERIO_MGSTR1()
                    {
                        gstValue = jsonModel
                    };
                    // Ignoring default and null values drops zero numbers, false flags and null
                    // members from the payload. The custom BelneBex converter is registered for
                    // numeric output, and Indented affects only whitespace.
                    string json = Newtonsoft.Json.JsonConvert.SerializeObject(model, Newtonsoft.Json.Formatting.Indented,
                        new Newtonsoft.Json.JsonSerializerSettings
                        {
                            DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Ignore,
                            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore,
                            Converters = new List<Newtonsoft.Json.JsonConverter>() { new BelneBex.DoubleJsonConverter() }
                        });

                    GlobalClass.ddl.ChangeTitle("Uploading GSTR-1 invoices in SYDERIO Portal...");
                    // UploadGSTR1 returns only a flag. The summary is built from
                    // SYDERIO_UploadResponse.GSTR1ResponseModel, which this call is expected to have
                    // filled.
                    response = objWebHelper.UploadGSTR1(objParams.Gstin, json);

                    GlobalClass.ddl.CloseDlg();

                    // Because response is already true when the summary is built, an exception
                    // thrown inside ShowSummary is logged by the catch, but the method still
                    // returns true.
                    if (response)
                    {
                        ShowSummary();
                    }
                }

            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }

            return response;
        }

        /// <summary>
        /// Reloads a saved GSTR-1 reply and shows its summary. A missing file or empty text does
        /// nothing. The call replaces the shared GSTR1ResponseModel, so any later summary shows
        /// this file's data.
        /// </summary>
        public void ShowSummary(string fileName)
        {
            if (File.Exists(fileName))
            {
                try
                {
                    var responseJson = File.ReadAllText(fileName);
                    if (!string.IsNullOrEmpty(responseJson))
                    {
                        // The summary is built inside this try, so bad JSON, a reply without
                        // OutputResponse or Actions, and errors while opening the form all end in
                        // the message box below.
                        SYDERIO_UploadResponse.GSTR1ResponseModel = (GSTR1Response)Newtonsoft.Json.JsonConvert.DeserializeObject(responseJson, typeof(GSTR1Response));
                        ShowSummary();
                    }
                }
                catch (Exception)
                {
                    // The exception detail is discarded: only this fixed message is shown and
                    // nothing is logged.
                    MessageBox.Show("Error while reading summary file", "View Summary", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }
        /// <summary>
        /// It summarizes whatever the static GSTR1ResponseModel holds at the moment of the call. A
        /// null model throws, and the exception is handled by whichever caller's catch surrounds
        /// it.
        /// </summary>
        private void ShowSummary()
        {
            DataTable dt = GetSummaryDataTable(SYDERIO_UploadResponse.GSTR1ResponseModel);
            if (dt != null)
            {
                FrmSummary frm = new FrmSummary(dt);
                frm.ShowDialog();
            }
        }
        /// <summary>
        /// Builds a table with a section name and three counts, adding one row per detail of each
        /// recognised action, in the order that actions and details arrive. Ten action types are
        /// matched by exact string equality; other types, and actions with no details, add no rows.
        /// For example, a B2B action with details 10/8/2 and 5/5/0 gives the rows (B2B,10,8,2) and
        /// (B2B,5,5,0). A null jsonData, OutputResponse, Actions or Details list throws
        /// NullReferenceException.
        /// </summary>
        private DataTable GetSummaryDataTable(GSTR1Response jsonData)
        {
            DataTable dtSummary = new DataTable();
            dtSummary.Columns.Add("Section", typeof(string));
            dtSummary.Columns.Add("TotalRecordsCount", typeof(int));
            dtSummary.Columns.Add("ProcessedRecordscount", typeof(int));
            dtSummary.Columns.Add("ErrorRecordsCount", typeof(int));
            foreach (var item in jsonData.OutputResponse.Actions)
            {
                // A single row object is reused as a buffer for every detail in this action; its
                // values are copied into a new table row for each detail, so the buffer itself
                // never joins the table.
                var row = dtSummary.NewRow();
                // The Section text written in each branch is the same literal that was matched, so
                // the grid shows the portal's action names unchanged.
                if (item.ActionType == "B2B")
                {
                    foreach (var item1 in item.Details)
                    {
                        // All four fields are overwritten on every pass, so no value from the
                        // previous detail can leak into the copy taken for this one.
                        row["Section"] = "B2B";
                        row["TotalRecordsCount"] = item1.TotalRecordsCount;
                        row["ProcessedRecordscount"] = item1.ProcessedRecordscount;
                        row["ErrorRecordsCount"] = item1.ErrorRecordsCount;
                        dtSummary.Rows.Add(row.ItemArray);
                    }
                }
                else if (item.ActionType == "B2CL")
                {
                    foreach (var item1 in item.Details)
                    {
                        row["Section"] = "B2CL";
                        row["TotalRecordsCount"] = item1.TotalRecordsCount;
                        row["ProcessedRecordscount"] = item1.ProcessedRecordscount;
                        row["ErrorRecordsCount"] = item1.ErrorRecordsCount;
                        dtSummary.Rows.Add(row.ItemArray);
                    }
                }
                else if (item.ActionType == "B2CS")
                {
                    foreach (var item1 in item.Details)
                    {
                        row["Section"] = "B2CS";
                        row["TotalRecordsCount"] = item1.TotalRecordsCount;
                        row["ProcessedRecordscount"] = item1.ProcessedRecordscount;
                        row["ErrorRecordsCount"] = item1.ErrorRecordsCount;
                        dtSummary.Rows.Add(row.ItemArray);
                    }
                }
                else if (item.ActionType == "CDNR")
                {
                    foreach (var item1 in item.Details)
                    {
                        row["Section"] = "CDNR";
                        row["TotalRecordsCount"] = item1.TotalRecordsCount;
                        row["ProcessedRecordscount"] = item1.ProcessedRecordscount;
                        row["ErrorRecordsCount"] = item1.ErrorRecordsCount;
                        dtSummary.Rows.Add(row.ItemArray);
                    }
                }
                else if (item.ActionType == "CDNUR")
                {
                    foreach (var item1 in item.Details)
                    {
                        row["Section"] = "CDNUR";
                        row["TotalRecordsCount"] = item1.TotalRecordsCount;
                        row["ProcessedRecordscount"] = item1.ProcessedRecordscount;
                        row["ErrorRecordsCount"] = item1.ErrorRecordsCount;
                        dtSummary.Rows.Add(row.ItemArray);
                    }
                }
                else if (item.ActionType == "EXP")
                {
                    foreach (var item1 in item.Details)
                    {
                        row["Section"] = "EXP";
                        row["TotalRecordsCount"] = item1.TotalRecordsCount;
                        row["ProcessedRecordscount"] = item1.ProcessedRecordscount;
                        row["ErrorRecordsCount"] = item1.ErrorRecordsCount;
                        dtSummary.Rows.Add(row.ItemArray);
                    }
                }
                else if (item.ActionType == "NIL")
                {
                    foreach (var item1 in item.Details)
                    {
                        row["Section"] = "NIL";
                        row["TotalRecordsCount"] = item1.TotalRecordsCount;
                        row["ProcessedRecordscount"] = item1.ProcessedRecordscount;
                        row["ErrorRecordsCount"] = item1.ErrorRecordsCount;
                        dtSummary.Rows.Add(row.ItemArray);
                    }
                }
                else if (item.ActionType == "AT")
                {
                    foreach (var item1 in item.Details)
                    {
                        row["Section"] = "AT";
                        row["TotalRecordsCount"] = item1.TotalRecordsCount;
                        row["ProcessedRecordscount"] = item1.ProcessedRecordscount;
                        row["ErrorRecordsCount"] = item1.ErrorRecordsCount;
                        dtSummary.Rows.Add(row.ItemArray);
                    }
                }
                else if (item.ActionType == "DOC_ISSUE")
                {

                    foreach (var item1 in item.Details)
                    {
                        row["Section"] = "DOC_ISSUE";
                        row["TotalRecordsCount"] = item1.TotalRecordsCount;
                        row["ProcessedRecordscount"] = item1.ProcessedRecordscount;
                        row["ErrorRecordsCount"] = item1.ErrorRecordsCount;
                        dtSummary.Rows.Add(row.ItemArray);
                    }
                }
                else if (item.ActionType == "HSN")
                {

                    foreach (var item1 in item.Details)
                    {
                        row["Section"] = "HSN";
                        row["TotalRecordsCount"] = item1.TotalRecordsCount;
                        row["ProcessedRecordscount"] = item1.ProcessedRecordscount;
                        row["ErrorRecordsCount"] = item1.ErrorRecordsCount;
                        dtSummary.Rows.Add(row.ItemArray);
                    }
                }
            }
            // The table is never null. When nothing matches, it has the four columns and no rows.
            return dtSummary;
        }
    }

}
