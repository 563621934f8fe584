/*
 * Exports GSTR-2 data from a local database as JSON, uploads it to the SYDERIO portal through the
 * web helper, and shows a per-section summary in a modal dialog on success. ProcessUpload runs
 * export, serialization, upload and summary in that order. The summary is built from the static
 * SYDERIO_UploadResponse.GSTR2ResponseModel, which the upload is relied on to fill, not from a
 * returned value. The parameter object is the GSTR-1 parameter type reused as it is. Unlike the
 * GSTR-1 handler, no turnover figures reach the export, and this class has no overload for
 * reloading a saved reply file.
 */
using MelriZo.Models;
using MelriZo.Class;
using System;
using System.Collections.Generic;
using System.Data;

using System.Windows.Forms;

namespace MelriZo.Syderio_GSTR2
{
    internal class SYDERIO_G2Handler
    {
        /// <summary>
        /// Because this field uses the GSTR-1 parameter class, GSTR-2 uploads read Gstin,
        /// FinancialPeriod, DatabasePath and ExportSectionName from the same shape. Its turnover
        /// fields are not used here.
        /// </summary>
        Syderio_GSTR1.SYDERIO_Params_G1 objParams;
        public SYDERIO_G2Handler(Syderio_GSTR1. SYDERIO_Params_G1 objParams)
        {
            this.objParams = objParams;
        }
        /// <summary>
        /// True when the portal answered the upload. Exceptions are logged and swallowed. When the export model is
        /// null, nothing is uploaded and the dialog stays open.
        /// </summary>
        public bool ProcessUpload()
        {
            // The helper is built outside the try, so a failure in its constructor is not logged
            // here and propagates to the caller.
            var objWebHelper = new SYDERIO_WebRequestHandler(objParams);
            bool response = false;
            try
            {
                GlobalClass.ddl.ChangeTitle("Preparing GSTR-2 Json file...");
                // The database path goes to the constructor; only GSTIN and ReturnPeriod are set
                // afterwards, before the export runs.
                var objGSTR2 = new BelneBex.GSTR2.GSTR2Handler(objParams.DatabasePath);
                objGSTR2.GSTIN = objParams.Gstin;
                objGSTR2.ReturnPeriod = objParams.FinancialPeriod;

                // The export key is lowercased first. A null ExportSectionName throws
                // NullReferenceException, which is logged, and false is returned.
                var jsonModel = objGSTR2.ExportJsonModel(objParams.ExportSectionName.ToLower());
                if (jsonModel != null)
                {
                    SYDERIO_MGSTR2 model = new SYDERIO_MGSTR2()
                    {
                        gstValue = jsonModel
                    };
                    // These are the same settings as the GSTR-1 upload. Members equal to their
                    // default (0, false, null) are left out of the payload, and doubles are
                    // written through the BelneBex converter where it applies.
                    string json = Newtonsoft.Json.JsonConvert.SerializeObject(model, Newtonsoft.Json.Formatting.Indented,
                        new Newtonsoft.Json.JsonSerializerSettings
                        {
                            DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Ignore,
                            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore,
                            Converters = new List<Newtonsoft.Json.JsonConverter>() { new BelneBex.DoubleJsonConverter() }
                        });

                    GlobalClass.ddl.ChangeTitle("Uploading GSTR-2 invoices in SYDERIO Portal...");
                    // Success is only a flag. The summary reads
                    // SYDERIO_UploadResponse.GSTR2ResponseModel, which this call is expected to have
                    // filled.
                    response = objWebHelper.UploadGSTR2(objParams.Gstin, json);

                    // This point is reached for every upload of a non-null model, whether it
                    // succeeded or failed, so the dialog closes before response is checked.
                    GlobalClass.ddl.CloseDlg();

                    // Once response is true, an exception while building or showing the summary is
                    // only logged, and the method still reports success.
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
        /// It takes no argument and reads GSTR2ResponseModel as it stands. If that model is null,
        /// GetSummaryDataTable throws, and the exception is caught and logged in ProcessUpload.
        /// </summary>
        private void ShowSummary()
        {
            DataTable dt = GetSummaryDataTable(SYDERIO_UploadResponse.GSTR2ResponseModel);
            if (dt != null)
            {
                FrmSummary2 frm = new FrmSummary2(dt);
                frm.ShowDialog();
            }
        }
        /// <summary>
        /// Flattens the reply into rows of section name plus total, processed and error counts, one
        /// row per detail, in the order that actions and details arrive. Eleven action types are
        /// matched by exact string equality; any other type contributes nothing. For example, an
        /// IMPG action with a single detail of 4/3/1 yields one row (IMPG,4,3,1). A null
        /// OutputResponse, Actions or Details list throws NullReferenceException.
        /// </summary>
        private DataTable GetSummaryDataTable(GSTR2Response jsonData)
        {
            DataTable dtSummary = new DataTable();
            dtSummary.Columns.Add("Section", typeof(string));
            dtSummary.Columns.Add("TotalRecordsCount", typeof(int));
            dtSummary.Columns.Add("ProcessedRecordscount", typeof(int));
            dtSummary.Columns.Add("ErrorRecordsCount", typeof(int));
            foreach (var item in jsonData.OutputResponse.Actions)
            {
                // The same row is reused as a buffer for every detail of an action; a copy of its
                // values is added to the table for each detail.
                var row = dtSummary.NewRow();

                // Each branch writes back the literal it matched, so the Section column repeats
                // the portal's action names exactly.
                if (item.ActionType == "B2B")
                {
                    foreach (var item1 in item.Details)
                    {
                        // Every column is reassigned on each pass, so the copy added for this
                        // detail never carries values from the one before.
                        row["Section"] = "B2B";
                        row["TotalRecordsCount"] = item1.TotalRecordsCount;
                        row["ProcessedRecordscount"] = item1.ProcessedRecordscount;
                        row["ErrorRecordsCount"] = item1.ErrorRecordsCount;
                        dtSummary.Rows.Add(row.ItemArray);
                    }
                }
                else if (item.ActionType == "B2BUR")
                {
                    foreach (var item1 in item.Details)
                    {
                        row["Section"] = "B2BUR";
                        row["TotalRecordsCount"] = item1.TotalRecordsCount;
                        row["ProcessedRecordscount"] = item1.ProcessedRecordscount;
                        row["ErrorRecordsCount"] = item1.ErrorRecordsCount;
                        dtSummary.Rows.Add(row.ItemArray);
                    }
                }
                else if (item.ActionType == "CDN")
                {
                    foreach (var item1 in item.Details)
                    {
                        row["Section"] = "CDN";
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
                else if (item.ActionType == "HSNSUM")
                {
                    foreach (var item1 in item.Details)
                    {
                        row["Section"] = "HSNSUM";
                        row["TotalRecordsCount"] = item1.TotalRecordsCount;
                        row["ProcessedRecordscount"] = item1.ProcessedRecordscount;
                        row["ErrorRecordsCount"] = item1.ErrorRecordsCount;
                        dtSummary.Rows.Add(row.ItemArray);
                    }
                }
                else if (item.ActionType == "IMPG")
                {
                    foreach (var item1 in item.Details)
                    {
                        row["Section"] = "IMPG";
                        row["TotalRecordsCount"] = item1.TotalRecordsCount;
                        row["ProcessedRecordscount"] = item1.ProcessedRecordscount;
                        row["ErrorRecordsCount"] = item1.ErrorRecordsCount;
                        dtSummary.Rows.Add(row.ItemArray);
                    }
                }
                else if (item.ActionType == "IMPS")
                {
                    foreach (var item1 in item.Details)
                    {
                        row["Section"] = "IMPS";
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
                else if (item.ActionType == "ITCRVSL")
                {
                    foreach (var item1 in item.Details)
                    {
                        row["Section"] = "ITCRVSL";
                        row["TotalRecordsCount"] = item1.TotalRecordsCount;
                        row["ProcessedRecordscount"] = item1.ProcessedRecordscount;
                        row["ErrorRecordsCount"] = item1.ErrorRecordsCount;
                        dtSummary.Rows.Add(row.ItemArray);
                    }
                }
                else if (item.ActionType == "TXI")
                {
                    foreach (var item1 in item.Details)
                    {
                        row["Section"] = "TXI";
                        row["TotalRecordsCount"] = item1.TotalRecordsCount;
                        row["ProcessedRecordscount"] = item1.ProcessedRecordscount;
                        row["ErrorRecordsCount"] = item1.ErrorRecordsCount;
                        dtSummary.Rows.Add(row.ItemArray);
                    }
                }
                else if (item.ActionType == "TXPD")
                {
                    foreach (var item1 in item.Details)
                    {
                        row["Section"] = "TXPD";
                        row["TotalRecordsCount"] = item1.TotalRecordsCount;
                        row["ProcessedRecordscount"] = item1.ProcessedRecordscount;
                        row["ErrorRecordsCount"] = item1.ErrorRecordsCount;
                        dtSummary.Rows.Add(row.ItemArray);
                    }
                }
            }
            // A new table is always returned, never null. If no action matched, it holds only the
            // column definitions.
            return dtSummary;
        }
    }

}
