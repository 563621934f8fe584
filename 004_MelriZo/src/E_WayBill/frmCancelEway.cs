/*
 * Shows a given DataTable in a read-only grid and relabels its column headers according to a mode
 * flag. A button serialises the static Wewb_UploadResponse.EwayResponseModel_Cancle object to
 * indented JSON and saves it under a timestamped file name. Escape closes the form because
 * KeyPreview lets the form see keys before the focused grid does. The two DataSet helpers wrap
 * tables produced by Wewb from a response object.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace MelriZo.E_WayBill
{
    public class frmCancelEway : Form
    {
        private IContainer components;
        private GroupBox groupBox2;
        private Button btnSave;
        private DataGridView dgCancel;

        #region Constructor

        /// <summary>
        /// The DataSource is bound before headers are renamed because the grid creates its columns
        /// from the table only once it is bound. Mode 0 and mode 1 each rename a different set of
        /// columns, and any other value keeps the raw column names. A named column missing from the
        /// table makes the indexer return null, so setting HeaderText then throws.
        /// </summary>
        public frmCancelEway(DataTable dtcancel,int isReturnUpload)
        {
            InitializeComponent();
            dgCancel.DataSource = dtcancel;

            // The count check skips renaming when the bound table produced no columns, for example
            // a null DataSource.
            if(dgCancel!=null && dgCancel.Columns!=null && dgCancel.Columns.Count > 0)
            {
                if(isReturnUpload==0)
                {
                    dgCancel.Columns["Success"].HeaderText = "Status";
                    dgCancel.Columns["Errorcode"].HeaderText = "Error Code";
                    dgCancel.Columns["ErrorDescription"].HeaderText = "Error Description";
                }
                else if(isReturnUpload==1)
                {
                    dgCancel.Columns["Success"].HeaderText = "Status";
                    dgCancel.Columns["EwayBillNo"].HeaderText = "E-Way Bill No";
                    dgCancel.Columns["cancelDate"].HeaderText = "E-way Bill Cancel Date";
                }
                
            }
        }

        #endregion

        #region Generate Datatable from Json String
        /// <summary>
        /// Returns a DataSet that is never null. When Wewb gives a null or rowless table, the
        /// DataSet simply holds no tables.
        /// </summary>
        private DataSet GetDataTableFromModel(Wewb_Response jsonData)
        {
            DataSet objDS = new DataSet();
            Wewb objWEWBUpload = new Wewb();
           DataTable dtErrorSummary = objWEWBUpload.GenerateDataTableFromJson(jsonData);
            if (dtErrorSummary!=null && dtErrorSummary.Rows.Count>0)
            {
                objDS.Tables.Add(dtErrorSummary);
            }

            return objDS;
        }

        /// <summary>
        /// Works the same way as the helper above, but uses Wewb's uploaded-details table.
        /// </summary>
        private DataSet GetDataTableFromModel_UplodadedDetails(Wewb_Response jsonData)
        {
            DataSet objDS = new DataSet();
           Wewb objWEWBUpload = new Wewb();
            DataTable dtUploadedDetails = objWEWBUpload.GenerateDataTableFromJson_UploadedDetails(jsonData);
            if (dtUploadedDetails!=null && dtUploadedDetails.Rows.Count>0)
            {
                objDS.Tables.Add(dtUploadedDetails);
            }

            return objDS;
        }
        #endregion

        private void frmCancelEway_KeyDown(object sender, KeyEventArgs e)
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
                // The hh field is a 12-hour clock with no AM/PM marker, so a save at 21:05:09 gets
                // the time part 09_05_09.
                string timestamp = DateTime.Now.ToString("dd_MM_yyyy_hh_mm_ss");
                string filename = "Cancel_" + timestamp + ".json";
                // A null cancellation model serialises to the text "null", which is not empty, so
                // the file is still written.
                string payloadContent = Newtonsoft.Json.JsonConvert.SerializeObject(Wewb_UploadResponse.EwayResponseModel_Cancle, Newtonsoft.Json.Formatting.Indented);
                if (!string.IsNullOrEmpty(payloadContent))
                {
                    GlobalClass.SavePayloadToFile(filename, payloadContent, GlobalClass.SaveDirectory.SYDERIO_Upload_Result);
                    MessageBox.Show($"File Saved.\n{filename}", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                // Failures in serialising or writing are logged and shown as a message, and the
                // form stays open.
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                MessageBox.Show("Error while saving error summary.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The grid is read-only, single-row full-row select and Fill-sized. The shared cell-style
        /// objects are built here and then assigned to the grid.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle headerStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle cellStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle rowsStyle = new DataGridViewCellStyle();
            this.groupBox2 = new GroupBox();
            this.btnSave = new Button();
            this.dgCancel = new DataGridView();
            this.groupBox2.SuspendLayout();
            ((ISupportInitialize)this.dgCancel).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.groupBox2.Controls.Add(this.btnSave);
            this.groupBox2.Controls.Add(this.dgCancel);
            this.groupBox2.Font = new Font("Calibri", 11.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.groupBox2.ForeColor = Color.Black;
            this.groupBox2.Location = new Point(2, 0);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new Size(678, 328);
            this.groupBox2.TabIndex = 2;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Cancel E-way Bill Details";
            // 
            // btnSave
            // 
            this.btnSave.FlatStyle = FlatStyle.Flat;
            this.btnSave.Font = new Font("Calibri", 11.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.btnSave.Location = new Point(201, 294);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new Size(247, 26);
            this.btnSave.TabIndex = 2;
            this.btnSave.Text = "Save Information For Later Use";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new EventHandler(this.btnSave_Click);
            // 
            // dgCancel
            // 
            this.dgCancel.AllowUserToAddRows = false;
            this.dgCancel.AllowUserToDeleteRows = false;
            this.dgCancel.AllowUserToOrderColumns = true;
            this.dgCancel.AllowUserToResizeRows = false;
            this.dgCancel.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.dgCancel.BackgroundColor = Color.White;
            headerStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            headerStyle.BackColor = SystemColors.GradientActiveCaption;
            headerStyle.Font = new Font("Calibri", 11.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            headerStyle.ForeColor = SystemColors.WindowText;
            headerStyle.SelectionBackColor = SystemColors.Highlight;
            headerStyle.SelectionForeColor = SystemColors.HighlightText;
            headerStyle.WrapMode = DataGridViewTriState.True;
            this.dgCancel.ColumnHeadersDefaultCellStyle = headerStyle;
            this.dgCancel.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            cellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            cellStyle.BackColor = Color.WhiteSmoke;
            cellStyle.Font = new Font("Calibri", 11.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            cellStyle.ForeColor = Color.Black;
            cellStyle.SelectionBackColor = Color.White;
            cellStyle.SelectionForeColor = Color.Black;
            cellStyle.WrapMode = DataGridViewTriState.False;
            this.dgCancel.DefaultCellStyle = cellStyle;
            this.dgCancel.Location = new Point(15, 25);
            this.dgCancel.MultiSelect = false;
            this.dgCancel.Name = "dgCancel";
            this.dgCancel.ReadOnly = true;
            this.dgCancel.RowHeadersVisible = false;
            rowsStyle.BackColor = Color.White;
            rowsStyle.SelectionBackColor = Color.Silver;
            this.dgCancel.RowsDefaultCellStyle = rowsStyle;
            this.dgCancel.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dgCancel.Size = new Size(648, 263);
            this.dgCancel.TabIndex = 0;
            // 
            // frmCancelEway
            // 
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(683, 329);
            this.Controls.Add(this.groupBox2);
            this.KeyPreview = true;
            this.Name = "frmCancelEway";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "E-Way Bill Upload Summary";
            this.KeyDown += new KeyEventHandler(this.frmCancelEway_KeyDown);
            this.groupBox2.ResumeLayout(false);
            ((ISupportInitialize)this.dgCancel).EndInit();
            this.ResumeLayout(false);
        }
    }
}
