/*
 * Shows a summary DataTable in a grid and relabels its headers for one of three modes. Every
 * button reads the static Wewb_UploadResponse.EwayResponseModel. View turns it into an error table
 * through Wewb and opens frmViewErrors modally. The initially hidden details button builds an
 * uploaded-details table and opens frmViewUploadedDetails. Save writes the whole model as indented
 * JSON to a timestamped file. Escape closes the form.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace MelriZo.E_WayBill
{
    public class frmSummary : Form
    {
        private IContainer components;
        private GroupBox groupBox2;
        private Button btnViewDetails;
        private Button btnSave;
        private Button btnView;
        private DataGridView dgSummary;
        private Panel panelButtons;

        #region Constructor

        public frmSummary(DataTable dtSummary,int isReturnUpload)
        {
            InitializeComponent();
            dgSummary.DataSource = dtSummary;
            if (dgSummary!= null && dgSummary.Columns !=null && dgSummary.Columns.Count>0)
            {
                if(isReturnUpload == 0)
                {
                    dgSummary.Columns["Errorcode"].HeaderText = "Error Code";
                    dgSummary.Columns["ErrorDescription"].HeaderText = "Error Description";
                    // With AllCells, the error-code column is sized to its content, while the
                    // other columns share the rest of the width through the grid's Fill mode.
                    dgSummary.Columns["Errorcode"].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
                }

                else if(isReturnUpload==1)
                {
                    dgSummary.Columns["DocumentNo"].HeaderText = "Document No";
                    dgSummary.Columns["EwayBillNo"].HeaderText = "E-Way Bill No";
                    dgSummary.Columns["EwayBillDate"].HeaderText = "E-Way Bill Date";
                    dgSummary.Columns["ValidUpto"].HeaderText = "Valid Upto";
                }
                else if(isReturnUpload==2)
                {
                    dgSummary.Columns["TotalRecordsCount"].HeaderText = "Total Records";
                    dgSummary.Columns["ProcessedRecordscount"].HeaderText = "Uploaded Records";
                    dgSummary.Columns["ErrorRecordsCount"].HeaderText = "Error Records";
                }
                
            }
        }

        

     
        #endregion

        #region View Summary
        /// <summary>
        /// A null EwayResponseModel makes the OutputResponse access throw, and the outer catch
        /// turns that into an information message. The inner try covers only building the table and
        /// showing the dialog, and it reports an error message instead.
        /// </summary>
        private void btnView_Click(object sender, EventArgs e)
        {
            try
            {
                if (Wewb_UploadResponse.EwayResponseModel.OutputResponse != null)
                {
                    try
                    {
                        DataSet dsEWEBillSummary = GetDataTableFromModel(Wewb_UploadResponse.EwayResponseModel);
                        // The helper never returns null, so this check always passes. The dialog
                        // opens even with a DataSet that holds no tables when Wewb yields no rows.
                        if (dsEWEBillSummary != null)
                        {
                            frmViewErrors openViewErrorPop = new frmViewErrors(dsEWEBillSummary);
                            openViewErrorPop.ShowDialog();
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                        MessageBox.Show("Error while showing error details.", "View Detail Summary", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else
                {
                    MessageBox.Show("No Records Found....!!!!", "View Detail Summary", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                MessageBox.Show("No Data to Show Error in Detail.", "View Detail Summary", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
        #endregion

        #region Generate Datatable from Json String
        /// <summary>
        /// Wraps Wewb's error table in a new DataSet. A null or empty table leaves the DataSet with
        /// no tables rather than returning null.
        /// </summary>
        private DataSet GetDataTableFromModel(Wewb_Response jsonData)
        {
            DataSet objDS = new DataSet();
            Wewb objWEWBUpload = new Wewb();
            DataTable dtErrorSummary = objWEWBUpload.GenerateDataTableFromJson(jsonData);
            if (dtErrorSummary != null && dtErrorSummary.Rows.Count>0)
            {
                objDS.Tables.Add(dtErrorSummary);
            }

            return objDS;
        }

        /// <summary>
        /// Builds the uploaded-details DataSet in the same way, and feeds btnViewDetails_Click.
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

        /// <summary>
        /// Escape reaches this handler even while the grid has focus, because KeyPreview is set in
        /// InitializeComponent.
        /// </summary>
        private void frmSummary_KeyDown(object sender, KeyEventArgs e)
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
                // With the 12-hour hh field, 21:05:09 and 09:05:09 both produce the time part
                // 09_05_09.
                string timestamp = DateTime.Now.ToString("dd_MM_yyyy_hh_mm_ss");
                string filename = "Summary_" + timestamp + ".json";
                // The whole model is saved, not only the grid's table. A null model serialises to
                // "null", which passes the empty check and is written.
                string payloadContent = JsonConvert.SerializeObject(Wewb_UploadResponse.EwayResponseModel, Formatting.Indented);
                if (!string.IsNullOrEmpty(payloadContent))
                {
                    GlobalClass.SavePayloadToFile(filename, payloadContent, GlobalClass.SaveDirectory.SYDERIO_Upload_Result);
                    MessageBox.Show($"File Saved.\n{filename}", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                MessageBox.Show("Error while saving error summary.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Follows the same path as View but with the uploaded-details table and form. Only the
        /// dialog step is inside try, so only failures there are logged and shown.
        /// </summary>
        private void btnViewDetails_Click(object sender, EventArgs e)
        {
            if (Wewb_UploadResponse.EwayResponseModel.OutputResponse != null)
            {
                try
                {
                    DataSet dsEWEUploadedDetails = GetDataTableFromModel_UplodadedDetails(Wewb_UploadResponse.EwayResponseModel);
                    if (dsEWEUploadedDetails != null)
                    {
                        frmViewUploadedDetails openUploadedDetailsPop = new frmViewUploadedDetails(dsEWEUploadedDetails);
                        openUploadedDetailsPop.ShowDialog();
                    }
                }
                catch (Exception ex)
                {
                    GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                    MessageBox.Show("Error while showing error details.", "View Detail Summary", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else
            {
                MessageBox.Show("No Records Found....!!!!", "View Detail Summary", MessageBoxButtons.OK, MessageBoxIcon.Information);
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
        /// The group box fills the form, the button panel docks to its bottom, and the grid is
        /// anchored on all sides so it resizes with the form. Buttons anchored to None keep their
        /// proportional place in the panel. btnViewDetails starts hidden.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle headerStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle cellStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle rowsStyle = new DataGridViewCellStyle();
            this.groupBox2 = new GroupBox();
            this.btnViewDetails = new Button();
            this.btnSave = new Button();
            this.btnView = new Button();
            this.dgSummary = new DataGridView();
            this.panelButtons = new Panel();
            this.groupBox2.SuspendLayout();
            ((ISupportInitialize)this.dgSummary).BeginInit();
            this.panelButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.panelButtons);
            this.groupBox2.Controls.Add(this.dgSummary);
            this.groupBox2.Dock = DockStyle.Fill;
            this.groupBox2.Font = new Font("Calibri", 11.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.groupBox2.ForeColor = Color.Black;
            this.groupBox2.Location = new Point(0, 0);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new Size(683, 329);
            this.groupBox2.TabIndex = 2;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Summary of E-Way Bill";
            // 
            // btnViewDetails
            // 
            this.btnViewDetails.Anchor = AnchorStyles.None;
            this.btnViewDetails.FlatStyle = FlatStyle.Flat;
            this.btnViewDetails.Font = new Font("Calibri", 11.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.btnViewDetails.Location = new Point(47, 8);
            this.btnViewDetails.Name = "btnViewDetails";
            this.btnViewDetails.Size = new Size(25, 26);
            this.btnViewDetails.TabIndex = 8;
            this.btnViewDetails.Text = "View Save Detail";
            this.btnViewDetails.UseVisualStyleBackColor = true;
            this.btnViewDetails.Visible = false;
            this.btnViewDetails.Click += new EventHandler(this.btnViewDetails_Click);
            // 
            // btnSave
            // 
            this.btnSave.Anchor = AnchorStyles.None;
            this.btnSave.FlatStyle = FlatStyle.Flat;
            this.btnSave.Font = new Font("Calibri", 11.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.btnSave.Location = new Point(317, 8);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new Size(247, 26);
            this.btnSave.TabIndex = 2;
            this.btnSave.Text = "Save Error Summary For Later Use";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new EventHandler(this.btnSave_Click);
            // 
            // btnView
            // 
            this.btnView.Anchor = AnchorStyles.None;
            this.btnView.FlatStyle = FlatStyle.Flat;
            this.btnView.Font = new Font("Calibri", 11.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.btnView.Location = new Point(150, 8);
            this.btnView.Name = "btnView";
            this.btnView.Size = new Size(158, 26);
            this.btnView.TabIndex = 1;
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
            this.dgSummary.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.dgSummary.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.dgSummary.BackgroundColor = Color.White;
            headerStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            headerStyle.BackColor = SystemColors.GradientActiveCaption;
            headerStyle.Font = new Font("Calibri", 11.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            headerStyle.ForeColor = SystemColors.WindowText;
            headerStyle.SelectionBackColor = SystemColors.Highlight;
            headerStyle.SelectionForeColor = SystemColors.HighlightText;
            headerStyle.WrapMode = DataGridViewTriState.True;
            this.dgSummary.ColumnHeadersDefaultCellStyle = headerStyle;
            this.dgSummary.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            cellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            cellStyle.BackColor = Color.WhiteSmoke;
            cellStyle.Font = new Font("Calibri", 11.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            cellStyle.ForeColor = Color.Black;
            cellStyle.SelectionBackColor = Color.White;
            cellStyle.SelectionForeColor = Color.Black;
            cellStyle.WrapMode = DataGridViewTriState.False;
            this.dgSummary.DefaultCellStyle = cellStyle;
            this.dgSummary.Location = new Point(15, 25);
            this.dgSummary.Name = "dgSummary";
            this.dgSummary.RowHeadersVisible = false;
            rowsStyle.BackColor = Color.White;
            rowsStyle.SelectionBackColor = Color.Silver;
            this.dgSummary.RowsDefaultCellStyle = rowsStyle;
            this.dgSummary.SelectionMode = DataGridViewSelectionMode.CellSelect;
            this.dgSummary.Size = new Size(653, 253);
            this.dgSummary.TabIndex = 0;
            // 
            // panelButtons
            // 
            this.panelButtons.Controls.Add(this.btnSave);
            this.panelButtons.Controls.Add(this.btnViewDetails);
            this.panelButtons.Controls.Add(this.btnView);
            this.panelButtons.Dock = DockStyle.Bottom;
            this.panelButtons.Location = new Point(3, 283);
            this.panelButtons.Name = "panelButtons";
            this.panelButtons.Size = new Size(677, 43);
            this.panelButtons.TabIndex = 9;
            // 
            // frmSummary
            // 
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(683, 329);
            this.Controls.Add(this.groupBox2);
            this.KeyPreview = true;
            this.Name = "frmSummary";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "E-Way Bill Upload Summary";
            this.KeyDown += new KeyEventHandler(this.frmSummary_KeyDown);
            this.groupBox2.ResumeLayout(false);
            ((ISupportInitialize)this.dgSummary).EndInit();
            this.panelButtons.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
