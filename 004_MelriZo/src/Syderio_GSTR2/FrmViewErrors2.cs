/*
 * Lets the user browse the per-section error tables built by FrmSummary2, one section at a time.
 * Choosing a section in the combo box runs RefreshData. RefreshData binds that section's table to
 * the grid and copies its record counts into the labels, or sets the labels to zero when the
 * section has no errors. The export button writes the whole data set, every section included, to
 * an Excel file through SYDERIO_GSTR2ExportManager.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace MelriZo.Syderio_GSTR2

{
    public class FrmViewErrors2 : Form
    {
        /// <summary>
        /// The data set passed to the constructor; every section lookup and the Excel export read
        /// it.
        /// </summary>
        DataSet dsGSTR2;
        private IContainer components;
        private GroupBox groupBox1;
        private Label label2;
        private Label lblErrorRecordsCount;
        private Label lblTotalRecordCount;
        private ComboBox cmbSection;
        private Label label1;
        private Label label5;
        private Label lblProcessedRecordscount;
        private Label Lable3;
        private DataGridView dataGridView1;
        private Button btnExportToExcel;
        private GroupBox groupBox2;

        public FrmViewErrors2(DataSet dsjson)
        {
            InitializeComponent();
            dsGSTR2 = dsjson;
            // These codes are the table names that RefreshData looks up, and they match the action
            // types that FrmSummary2 converts.
            cmbSection.Items.AddRange(new[] { "B2B", "B2BUR","CDN","CDNUR","HSNSUM","IMPG","IMPS","NIL","ITCRVSL","TXI","TXPD" });
            // Setting index 0 raises SelectedIndexChanged, so the grid fills for B2B when the form
            // opens. This must follow the assignment of dsGSTR2, or RefreshData would see null.
            cmbSection.SelectedIndex = 0;
            ActiveControl = cmbSection;
        }

        private void cmbSection_SelectedIndexChanged(object sender, EventArgs e)
        {
            RefreshData();
        }

        /// <summary>
        /// Shows the selected section only when its table exists, has rows, and the first row's
        /// ErrorRecordsCount is above zero. The count columns are read from row 0 and hidden in the
        /// grid, and Errormessage is moved to the first position in red bold. For example, counts
        /// of 10, 8 and 2 in row 0 show the grid with labels 10, 8 and 2. An error count of 0
        /// leaves the grid empty and sets all three labels to 0.
        /// </summary>
        private void RefreshData()
        {
            // Unbinding first means a section that fails the checks below shows an empty grid
            // instead of the previous section's rows.
            dataGridView1.DataSource = null;

            // With no selection or no data set, neither the binding nor ClearLabels runs, so the
            // labels keep their previous text.
            if (this.cmbSection.SelectedItem != null && this.dsGSTR2 != null)
            {
                if (this.dsGSTR2.Tables.Contains(this.cmbSection.Text))
                {
                    var dtrows = dsGSTR2.Tables[this.cmbSection.Text];

                    if (dtrows.Rows.Count > 0)
                    {
                        if (Convert.ToInt32(dtrows.Rows[0]["ErrorRecordsCount"]) > 0)
                        {
                            this.dataGridView1.DataSource = this.dsGSTR2.Tables[this.cmbSection.Text];

                            this.dataGridView1.Columns["TotalRecordsCount"].Visible = false;
                            this.dataGridView1.Columns["ProcessedRecordscount"].Visible = false;
                            this.dataGridView1.Columns["ErrorRecordsCount"].Visible = false;

                            this.dataGridView1.Columns["Errormessage"].DisplayIndex = 0;
                            this.dataGridView1.Columns["Errormessage"].DefaultCellStyle.ForeColor = Color.Red;
                            this.dataGridView1.Columns["Errormessage"].DefaultCellStyle.SelectionForeColor = Color.Red;
                            this.dataGridView1.Columns["Errormessage"].DefaultCellStyle.Font = new Font(dataGridView1.Font, FontStyle.Bold);


                            this.lblTotalRecordCount.Text = dtrows.Rows[0]["TotalRecordsCount"].ToString();
                            this.lblProcessedRecordscount.Text = dtrows.Rows[0]["ProcessedRecordscount"].ToString();
                            this.lblErrorRecordsCount.Text = dtrows.Rows[0]["ErrorRecordsCount"].ToString();                           
                            return;
                        }
                    }
                }
                ClearLabels();
            }
        }

        private void ClearLabels()
        {
            this.lblTotalRecordCount.Text = "0";
            this.lblProcessedRecordscount.Text = "0";
            this.lblErrorRecordsCount.Text = "0";
        }



        private void ViewError_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Export runs only when the grid currently shows rows, which means the selected section
        /// has errors, but it exports all of dsGSTR2. Invoke runs the delegate synchronously on the
        /// UI thread and passes its exceptions back here, so failures in the dialog or the export
        /// are logged and reported by the catch below.
        /// </summary>
        private void btnExportToExcel_Click(object sender, EventArgs e)
        {
            if (dataGridView1.Rows.Count > 0)
            {
                try
                {
                    this.Invoke(new Action(() =>
                    {
                        var dlgsave = new SaveFileDialog();
                        dlgsave.Filter = "Excel File (*.xlsx)|*.xlsx";
                        if (dlgsave.ShowDialog() == DialogResult.OK)
                        {
                            var objExcat = new SYDERIO_GSTR2ExportManager();
                            // The exporter reports success as a bool; false shows the error box
                            // without writing to the log.
                            if (objExcat.Excel_Export_CreateExcel(dsGSTR2, dlgsave.FileName) == true)
                            {
                                MessageBox.Show("Error data exported successfully.", "Export Error Data", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                            else
                            {
                                MessageBox.Show("Error while exporting error data.", "Export Error Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                        }
                    }));
                }
                catch (Exception ex)
                {
                    GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                    MessageBox.Show("Error while exporting error data.", "Export Error Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The window opens maximised. The combo box uses DropDownList, so only listed sections can
        /// be chosen. KeyPreview lets ViewError_KeyDown close the form on Escape whatever control
        /// has focus.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle3 = new DataGridViewCellStyle();
            this.groupBox1 = new GroupBox();
            this.cmbSection = new ComboBox();
            this.label1 = new Label();
            this.label2 = new Label();
            this.lblErrorRecordsCount = new Label();
            this.lblTotalRecordCount = new Label();
            this.label5 = new Label();
            this.lblProcessedRecordscount = new Label();
            this.Lable3 = new Label();
            this.dataGridView1 = new DataGridView();
            this.btnExportToExcel = new Button();
            this.groupBox2 = new GroupBox();
            this.groupBox1.SuspendLayout();
            ((ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.groupBox1.BackColor = SystemColors.Control;
            this.groupBox1.Controls.Add(this.cmbSection);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.FlatStyle = FlatStyle.Flat;
            this.groupBox1.Font = new Font("Calibri", 11F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.groupBox1.ForeColor = Color.Black;
            this.groupBox1.Location = new Point(2, -4);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(973, 68);
            this.groupBox1.TabIndex = 10;
            this.groupBox1.TabStop = false;
            // 
            // cmbSection
            // 
            this.cmbSection.BackColor = Color.White;
            this.cmbSection.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbSection.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.cmbSection.ForeColor = Color.Black;
            this.cmbSection.FormattingEnabled = true;
            this.cmbSection.Location = new Point(116, 27);
            this.cmbSection.Name = "cmbSection";
            this.cmbSection.Size = new Size(179, 24);
            this.cmbSection.TabIndex = 1;
            this.cmbSection.SelectedIndexChanged += new EventHandler(this.cmbSection_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new Font("Calibri", 11.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = Color.Black;
            this.label1.Location = new Point(10, 29);
            this.label1.Name = "label1";
            this.label1.Size = new Size(100, 18);
            this.label1.TabIndex = 1;
            this.label1.Text = "GSTR1 Section:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new Font("Calibri", 11.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.label2.ForeColor = Color.Black;
            this.label2.Location = new Point(7, 16);
            this.label2.Name = "label2";
            this.label2.Size = new Size(97, 18);
            this.label2.TabIndex = 3;
            this.label2.Text = "Total Records :";
            // 
            // lblErrorRecordsCount
            // 
            this.lblErrorRecordsCount.AutoSize = true;
            this.lblErrorRecordsCount.Font = new Font("Verdana", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblErrorRecordsCount.ForeColor = Color.Black;
            this.lblErrorRecordsCount.Location = new Point(556, 16);
            this.lblErrorRecordsCount.Name = "lblErrorRecordsCount";
            this.lblErrorRecordsCount.Size = new Size(17, 17);
            this.lblErrorRecordsCount.TabIndex = 8;
            this.lblErrorRecordsCount.Text = "0";
            // 
            // lblTotalRecordCount
            // 
            this.lblTotalRecordCount.AutoSize = true;
            this.lblTotalRecordCount.Font = new Font("Verdana", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblTotalRecordCount.ForeColor = Color.Black;
            this.lblTotalRecordCount.Location = new Point(109, 16);
            this.lblTotalRecordCount.Name = "lblTotalRecordCount";
            this.lblTotalRecordCount.Size = new Size(17, 17);
            this.lblTotalRecordCount.TabIndex = 4;
            this.lblTotalRecordCount.Text = "0";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new Font("Calibri", 11.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.label5.ForeColor = Color.Black;
            this.label5.Location = new Point(382, 16);
            this.label5.Name = "label5";
            this.label5.Size = new Size(167, 18);
            this.label5.TabIndex = 7;
            this.label5.Text = "No. of Errorneous Record:";
            // 
            // lblProcessedRecordscount
            // 
            this.lblProcessedRecordscount.AutoSize = true;
            this.lblProcessedRecordscount.Font = new Font("Verdana", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblProcessedRecordscount.ForeColor = Color.Black;
            this.lblProcessedRecordscount.Location = new Point(334, 16);
            this.lblProcessedRecordscount.Name = "lblProcessedRecordscount";
            this.lblProcessedRecordscount.Size = new Size(17, 17);
            this.lblProcessedRecordscount.TabIndex = 6;
            this.lblProcessedRecordscount.Text = "0";
            // 
            // Lable3
            // 
            this.Lable3.AutoSize = true;
            this.Lable3.Font = new Font("Calibri", 11.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.Lable3.ForeColor = Color.Black;
            this.Lable3.Location = new Point(161, 16);
            this.Lable3.Name = "Lable3";
            this.Lable3.Size = new Size(166, 18);
            this.Lable3.TabIndex = 5;
            this.Lable3.Text = "No. of Records Uploaded:";
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToOrderColumns = true;
            this.dataGridView1.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.BackColor = Color.FromArgb(((int)(((byte)(252)))), ((int)(((byte)(251)))), ((int)(((byte)(251)))));
            this.dataGridView1.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridView1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.dataGridView1.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.DisplayedCells;
            this.dataGridView1.BackgroundColor = Color.White;
            dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = SystemColors.GradientActiveCaption;
            dataGridViewCellStyle2.Font = new Font("Calibri", 11.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = SystemColors.WindowText;
            dataGridViewCellStyle2.SelectionBackColor = SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = DataGridViewTriState.True;
            this.dataGridView1.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle2;
            this.dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle3.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = Color.White;
            dataGridViewCellStyle3.Font = new Font("Calibri", 11.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle3.ForeColor = Color.Black;
            dataGridViewCellStyle3.SelectionBackColor = Color.Gainsboro;
            dataGridViewCellStyle3.SelectionForeColor = Color.Black;
            dataGridViewCellStyle3.WrapMode = DataGridViewTriState.False;
            this.dataGridView1.DefaultCellStyle = dataGridViewCellStyle3;
            this.dataGridView1.Location = new Point(2, 105);
            this.dataGridView1.MultiSelect = false;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView1.Size = new Size(973, 271);
            this.dataGridView1.TabIndex = 4;
            // 
            // btnExportToExcel
            // 
            this.btnExportToExcel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnExportToExcel.FlatStyle = FlatStyle.Flat;
            this.btnExportToExcel.Font = new Font("Calibri", 11.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.btnExportToExcel.ForeColor = Color.Black;
            this.btnExportToExcel.Location = new Point(855, 70);
            this.btnExportToExcel.Name = "btnExportToExcel";
            this.btnExportToExcel.Size = new Size(120, 28);
            this.btnExportToExcel.TabIndex = 3;
            this.btnExportToExcel.Text = "Export To Excel";
            this.btnExportToExcel.UseVisualStyleBackColor = true;
            this.btnExportToExcel.Click += new EventHandler(this.btnExportToExcel_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Controls.Add(this.lblErrorRecordsCount);
            this.groupBox2.Controls.Add(this.Lable3);
            this.groupBox2.Controls.Add(this.lblTotalRecordCount);
            this.groupBox2.Controls.Add(this.lblProcessedRecordscount);
            this.groupBox2.Location = new Point(356, 9);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new Size(612, 45);
            this.groupBox2.TabIndex = 12;
            this.groupBox2.TabStop = false;
            // 
            // FrmViewErrors2
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Control;
            this.ClientSize = new Size(980, 380);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.btnExportToExcel);
            this.Controls.Add(this.groupBox1);
            this.KeyPreview = true;
            this.Name = "FrmViewErrors";
            this.Text = "GSTR1 - View Error Data";
            this.WindowState = FormWindowState.Maximized;
            this.KeyDown += new KeyEventHandler(this.ViewError_KeyDown);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((ISupportInitialize)(this.dataGridView1)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
