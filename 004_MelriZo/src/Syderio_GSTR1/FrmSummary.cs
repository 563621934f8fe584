/*
 * Shows a per-section upload summary grid and lets the user open error details or save the full
 * response as JSON. The constructor binds a DataTable to the grid and relabels three count
 * columns. The View button turns the shared
 * MelriZo.Class.SYDERIO_UploadResponse.GSTR1ResponseModel into a DataSet with one table per
 * section: it sends each action to its section builder (W1B2B, W1CDNUR, W1EXP and the rest) and
 * opens FrmViewErrors on the result. The Save button serializes that same shared model to a file.
 * Both buttons read the model when clicked, so it must be filled in before the user clicks.
 */
using Newtonsoft.Json;
using System;
using System.Data;
using System.Windows.Forms;

namespace MelriZo.Syderio_GSTR1
{
    public partial class FrmSummary : Form
    {
        /// <summary>
        /// If the table has any columns, it must include columns named TotalRecordsCount,
        /// ProcessedRecordscount and ErrorRecordsCount. For a missing name the column indexer
        /// returns null and the HeaderText assignment throws.
        /// </summary>
        public FrmSummary(DataTable dtSummary)
        {
            InitializeComponent();
            dgSummary.DataSource = dtSummary;
            // Skips the renaming when dtSummary is null or has no columns, because the grid then
            // has no columns to index.
            if (dgSummary != null && dgSummary.Columns != null && dgSummary.Columns.Count > 0)
            {
                dgSummary.Columns["TotalRecordsCount"].HeaderText = "Total Records";
                dgSummary.Columns["ProcessedRecordscount"].HeaderText = "Uploaded Records";
                dgSummary.Columns["ErrorRecordsCount"].HeaderText = "Error Records";
            }
        }

        private void btnView_Click(object sender, EventArgs e)
        {
            // Only OutputResponse is checked here. A null Actions list throws inside
            // GetDataTableFromModel and ends in the catch below, which shows a generic message and
            // logs nothing.
            if (MelriZo.Class.SYDERIO_UploadResponse.GSTR1ResponseModel.OutputResponse != null)
            {
                try
                {
                    DataSet dsErrors = GetDataTableFromModel(MelriZo.Class.SYDERIO_UploadResponse.GSTR1ResponseModel);
                    if (dsErrors != null)
                    {
                        FrmViewErrors frmViewErrors = new FrmViewErrors(dsErrors);
                        // ShowDialog blocks until the details window closes, so this form takes no
                        // input in the meantime.
                        frmViewErrors.ShowDialog();
                    }
                }
                catch (Exception)
                {
                    MessageBox.Show("Error while showing error details.", "View Detail Summary", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else
            {
                MessageBox.Show("No Records Found....!!!!", "View Detail Summary", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
        /// <summary>
        /// Walks OutputResponse.Actions in order and matches ActionType by exact, case-sensitive
        /// comparison; unknown types are skipped. A builder returns null on its own failure, and
        /// null or empty tables are left out, so the result may hold zero tables but is never null.
        /// If two actions share a type whose builder sets a fixed TableName, Tables.Add throws a
        /// DuplicateNameException.
        /// </summary>
        private DataSet GetDataTableFromModel(GSTR1Response jsonData)
        {
            DataSet ds = new DataSet();
            foreach (var action in jsonData.OutputResponse.Actions)
            {
                if (action.ActionType == "B2B")
                {
                    W1B2B w1B2B = new W1B2B();
                    var b2bdt = w1B2B.GenerateDataTableFromJson_b2b(action.Details);
                    if (b2bdt != null && b2bdt.Rows.Count > 0)
                        ds.Tables.Add(b2bdt);
                }
                else if (action.ActionType == "B2CL")
                {
                    W1B2CL w1B2CL = new W1B2CL();
                    var b2cldt = w1B2CL.GenerateDataTableFromJson_b2cl(action.Details);
                    if (b2cldt != null && b2cldt.Rows.Count > 0)
                        ds.Tables.Add(b2cldt);
                }
                else if (action.ActionType == "B2CS")
                {
                    W1B2CS w1B2CS = new W1B2CS();
                    var b2csdt = w1B2CS.GenerateDataTableFromJson_b2cs(action.Details);
                    if (b2csdt != null && b2csdt.Rows.Count > 0)
                        ds.Tables.Add(b2csdt);
                }
                else if (action.ActionType == "CDNR")
                {
                    W1CDNR w1CDNR = new W1CDNR();
                    var cdnrdt = w1CDNR.GenerateDataTableFromJson_cdnr(action.Details);
                    if (cdnrdt != null && cdnrdt.Rows.Count > 0)
                        ds.Tables.Add(cdnrdt);
                }
                else if (action.ActionType == "CDNUR")
                {
                    W1CDNUR w1CDNUR = new W1CDNUR();
                    var cdnurdt = w1CDNUR.GenerateDataTableFromJson_cdnur(action.Details);
                    if (cdnurdt != null && cdnurdt.Rows.Count > 0)
                        ds.Tables.Add(cdnurdt);
                }
                else if (action.ActionType == "EXP")
                {
                    W1EXP w1EXP = new W1EXP();
                    var expdt = w1EXP.GenerateDataTableFromJson_exp(action.Details);
                    if (expdt != null && expdt.Rows.Count > 0)
                        ds.Tables.Add(expdt);
                }
                else if (action.ActionType == "NIL")
                {
                    W1NIL w1NIL = new W1NIL();
                    var nildt = w1NIL.GenerateDataTableFromJson_nil(action.Details);
                    if (nildt != null && nildt.Rows.Count > 0)
                        ds.Tables.Add(nildt);
                }
                else if (action.ActionType == "AT")
                {
                    W1AT w1AT = new W1AT();
                    var atdt = w1AT.GenerateDataTableFromJson_at(action.Details);
                    if (atdt != null && atdt.Rows.Count > 0)
                        ds.Tables.Add(atdt);
                }
                else if (action.ActionType == "DOC_ISSUE")
                {
                    W1DOCS w1DOCS = new W1DOCS();
                    var docsdt = w1DOCS.GenerateDataTableFromJson_docs(action.Details);
                    if (docsdt != null && docsdt.Rows.Count > 0)
                        ds.Tables.Add(docsdt);
                }
                else if (action.ActionType == "HSN")
                {
                    W1HSN w1hsn = new W1HSN();
                    var hsndt = w1hsn.GenerateDataTableFromJson_hsn(action.Details);
                    if (hsndt != null && hsndt.Rows.Count > 0)
                        ds.Tables.Add(hsndt);
                }
            }
            return ds;
        }

        /// <summary>
        /// KeyPreview is set in the designer, so the form sees Escape before the focused grid or
        /// button does. Escape therefore closes the form wherever the focus is.
        /// </summary>
        private void SyderioGSTR1_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                Close();
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                // The timestamp is day_month_year followed by a 12-hour hour, minutes and seconds,
                // so the name is only unique to the second.
                string fileName = "Summary_" + DateTime.Now.ToString("dd_MM_yyyy_hh_mm_ss") + ".json";
                // Serializes the whole shared response model, not the grid's table. For a null
                // model Json.NET returns the text "null", which passes the emptiness check below.
                string jsonPayload = JsonConvert.SerializeObject(MelriZo.Class.SYDERIO_UploadResponse.GSTR1ResponseModel, Formatting.Indented);
                if (!string.IsNullOrEmpty(jsonPayload))
                {
                    // No message confirms a successful save; only a failure shows one.
                    GlobalClass.SavePayloadToFile(fileName, jsonPayload, GlobalClass.SaveDirectory.SYDERIO_Upload_Result);
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                MessageBox.Show("Error while saving error summary.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
