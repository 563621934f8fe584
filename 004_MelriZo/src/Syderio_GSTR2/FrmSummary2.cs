/*
 * Shows per-section upload counts from a table the caller supplies, and works from the GSTR2
 * response held in SYDERIO_UploadResponse.GSTR2ResponseModel. The View button walks that
 * response's actions. It turns each recognised action type into a DataTable through its W2*
 * converter, then opens FrmViewErrors2 on the resulting DataSet. The Save button writes the same
 * shared response to an indented JSON file through GlobalClass. This form never sets the shared
 * model, so it must be filled before either button is used.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using MelriZo.Class;
using Newtonsoft.Json;
using System.Windows.Forms;

namespace MelriZo.Syderio_GSTR2
{
    public class FrmSummary2 : Form
    {
        private IContainer components;
        private GroupBox groupBox2;
        private DataGridView dgSummary;
        private Button btnView;
        private Button btnSave;

        /// <summary>
        /// dtSummary is bound as it is. It must contain the TotalRecordsCount,
        /// ProcessedRecordscount and ErrorRecordsCount columns, because the header renames below
        /// look them up by name.
        /// </summary>
        public FrmSummary2(DataTable dtSummary)
        {
            InitializeComponent();
            dgSummary.DataSource = dtSummary;
            // Grid columns exist only once binding has generated them, so a table with no columns
            // skips the renames.
            if (dgSummary != null && dgSummary.Columns != null && dgSummary.Columns.Count > 0)
            {
                dgSummary.Columns["TotalRecordsCount"].HeaderText = "Total Records";
                dgSummary.Columns["ProcessedRecordscount"].HeaderText = "Uploaded Records";
                dgSummary.Columns["ErrorRecordsCount"].HeaderText = "Error Records";
            }
        }

        /// <summary>
        /// Shows the detailed errors for each section. Any exception while building or showing them
        /// is caught and reported in a message box, and a null OutputResponse shows a no-records
        /// notice instead.
        /// </summary>
        private void btnView_Click(object sender, EventArgs e)
        {
            if (SYDERIO_UploadResponse.GSTR2ResponseModel.OutputResponse != null)
            {
                try
                {
                    // GetDataTableFromModel always returns a new DataSet, so the dialog opens even
                    // when no table was added; FrmViewErrors2 then shows an empty grid and zero
                    // counts.
                    DataSet dsresult = GetDataTableFromModel(SYDERIO_UploadResponse.GSTR2ResponseModel);
                    if (dsresult != null)
                    {
                        var frmViewErrors = new FrmViewErrors2(dsresult);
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
        /// Builds one DataTable for each action whose ActionType exactly matches one of the eleven
        /// recognised codes (case-sensitive), and skips any other type. Tables that are null or
        /// have no rows are left out, so a section with nothing to report has no table at all. The
        /// viewer looks tables up by a TableName equal to the section code, so a table shows there
        /// only if its name matches that code.
        /// </summary>
        private DataSet GetDataTableFromModel(GSTR2Response jsonData)
        {
            DataSet dsResult = new DataSet();

            // A null Actions list throws here, and btnView_Click's catch reports it.
            foreach (var action in jsonData.OutputResponse.Actions)
            {
                if (action.ActionType == "B2B")
                {
                    var objb2b = new W2B2B();
                    var dt = objb2b.GenerateDataTableFromJson_b2b(action.Details);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        // DataSet rejects a second table with a name it already holds, so two
                        // actions that yield tables with the same name end in the caller's error
                        // message.
                        dsResult.Tables.Add(dt);
                    }
                }
                else if (action.ActionType == "B2BUR")
                {
                    var objb2bur = new W2B2BUR();
                    var dt = objb2bur.GenerateDataTableFromJson_b2bur(action.Details);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        dsResult.Tables.Add(dt);
                    }
                }
                else if (action.ActionType == "CDN")
                {
                    var objcdn = new W2CDN();
                    var dt = objcdn.GenerateDataTableFromJson_cdn(action.Details);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        dsResult.Tables.Add(dt);
                    }
                }
                else if (action.ActionType == "CDNUR")
                {
                    var objcdnur = new W2CDNUR();
                    var dt = objcdnur.GenerateDataTableFromJson_cdnur(action.Details);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        dsResult.Tables.Add(dt);
                    }
                }
                else if (action.ActionType == "HSNSUM")
                {
                    var objhsnsum = new W2HSNSUM();
                    var dt = objhsnsum.GenerateDataTableFromJson_hsnsum(action.Details);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        dsResult.Tables.Add(dt);
                    }
                }
                else if (action.ActionType == "IMPG")
                {
                    var objimpg = new W2IMPG();
                    var dt = objimpg.GenerateDataTableFromJson_impg(action.Details);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        dsResult.Tables.Add(dt);
                    }
                }
                else if (action.ActionType == "IMPS")
                {
                    var objimps = new W2IMPS();
                    var dt = objimps.GenerateDataTableFromJson_imps(action.Details);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        dsResult.Tables.Add(dt);
                    }
                }
                else if (action.ActionType == "NIL")
                {
                    var objnil = new W2NIL();
                    var dt = objnil.GenerateDataTableFromJson_nil(action.Details);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        dsResult.Tables.Add(dt);
                    }
                }
                else if (action.ActionType == "ITCRVSL")
                {
                    var objitc = new W2ITCRVSL();
                    var dt = objitc.GenerateDataTableFromJson_itc(action.Details);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        dsResult.Tables.Add(dt);
                    }
                }
                else if (action.ActionType == "TXI")
                {
                    var objtxi = new W2TXI();
                    var dt = objtxi.GenerateDataTableFromJson_txi(action.Details);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        dsResult.Tables.Add(dt);
                    }
                }
                else if (action.ActionType == "TXPD")
                {
                    var objtxpd = new W2TXPD();
                    var dt = objtxpd.GenerateDataTableFromJson_txpd(action.Details);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        dsResult.Tables.Add(dt);
                    }
                }
            }

            return dsResult;
        }

        /// <summary>
        /// Escape closes the form. This works even when a child control has focus, because
        /// KeyPreview is set in InitializeComponent.
        /// </summary>
        private void FrmSummary2_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                Close();
            }
        }

        /// <summary>
        /// Saves the whole shared GSTR2 response, not only the summary grid, as indented JSON. A
        /// failure is logged and reported, and the form stays open.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                // hh is the 12-hour clock and the name carries no AM/PM part; seconds are the
                // finest unit, so saves within the same second share a name.
                var str_filename = "Summary_" + DateTime.Now.ToString("dd_MM_yyyy_hh_mm_ss") + ".json";
                string str = JsonConvert.SerializeObject(SYDERIO_UploadResponse.GSTR2ResponseModel , Formatting.Indented);                

                // Json.NET turns a null model into the text null, so this check still passes and
                // that text is written.
                if (!string.IsNullOrEmpty(str))
                {
                    GlobalClass.SavePayloadToFile(str_filename, str, GlobalClass.SaveDirectory.SYDERIO_Upload_Result);
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);                
                    MessageBox.Show("Error while saving error summary.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);               
            }
        }

        /// <summary>
        /// The component container is disposed only on explicit disposal; the base form then
        /// releases its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a fixed-size dialog centred on screen, with no maximise or minimise buttons. It
        /// holds a read-only, full-row-select summary grid and the View and Save buttons wired to
        /// their handlers. KeyPreview lets the form's KeyDown handler see Escape before the focused
        /// control does.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle3 = new DataGridViewCellStyle();
            this.groupBox2 = new GroupBox();
            this.btnSave = new Button();
            this.btnView = new Button();
            this.dgSummary = new DataGridView();
            this.groupBox2.SuspendLayout();
            ((ISupportInitialize)(this.dgSummary)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.groupBox2.Controls.Add(this.btnSave);
            this.groupBox2.Controls.Add(this.btnView);
            this.groupBox2.Controls.Add(this.dgSummary);
            this.groupBox2.Font = new Font("Calibri", 11.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.groupBox2.ForeColor = Color.Black;
            this.groupBox2.Location = new Point(3, 0);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new Size(678, 328);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Summary of all sections";
            // 
            // btnSave
            // 
            this.btnSave.FlatStyle = FlatStyle.Flat;
            this.btnSave.Font = new Font("Calibri", 11.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.btnSave.Location = new Point(308, 294);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new Size(247, 26);
            this.btnSave.TabIndex = 7;
            this.btnSave.Text = "Save Error Summary For Later Use";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new EventHandler(this.btnSave_Click);
            // 
            // btnView
            // 
            this.btnView.FlatStyle = FlatStyle.Flat;
            this.btnView.Font = new Font("Calibri", 11.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.btnView.Location = new Point(144, 294);
            this.btnView.Name = "btnView";
            this.btnView.Size = new Size(158, 26);
            this.btnView.TabIndex = 6;
            this.btnView.Text = "View Error in Detail";
            this.btnView.UseVisualStyleBackColor = true;
            this.btnView.Click += new EventHandler(this.btnView_Click);
            // 
            // dgSummary
            // 
            this.dgSummary.AllowUserToAddRows = false;
            this.dgSummary.AllowUserToDeleteRows = false;
            this.dgSummary.AllowUserToOrderColumns = true;
            this.dgSummary.AllowUserToResizeRows = false;
            this.dgSummary.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.dgSummary.BackgroundColor = Color.White;
            dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = SystemColors.GradientActiveCaption;
            dataGridViewCellStyle1.Font = new Font("Calibri", 11.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = DataGridViewTriState.True;
            this.dgSummary.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dgSummary.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = Color.WhiteSmoke;
            dataGridViewCellStyle2.Font = new Font("Calibri", 11.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = Color.Black;
            dataGridViewCellStyle2.SelectionBackColor = Color.White;
            dataGridViewCellStyle2.SelectionForeColor = Color.Black;
            dataGridViewCellStyle2.WrapMode = DataGridViewTriState.False;
            this.dgSummary.DefaultCellStyle = dataGridViewCellStyle2;
            this.dgSummary.Location = new Point(15, 25);
            this.dgSummary.MultiSelect = false;
            this.dgSummary.Name = "dgSummary";
            this.dgSummary.ReadOnly = true;
            this.dgSummary.RowHeadersVisible = false;
            dataGridViewCellStyle3.BackColor = Color.White;
            dataGridViewCellStyle3.SelectionBackColor = Color.Silver;
            this.dgSummary.RowsDefaultCellStyle = dataGridViewCellStyle3;
            this.dgSummary.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dgSummary.Size = new Size(648, 263);
            this.dgSummary.TabIndex = 0;
            // 
            // FrmSummary2
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Control;
            this.ClientSize = new Size(685, 331);
            this.Controls.Add(this.groupBox2);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmSummary";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = " GSTR1 Upload Summary";
            this.KeyDown += new KeyEventHandler(this.FrmSummary2_KeyDown);
            this.groupBox2.ResumeLayout(false);
            ((ISupportInitialize)(this.dgSummary)).EndInit();
            this.ResumeLayout(false);
        }
    }
     
}
