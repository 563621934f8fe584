/*
 * Shows a read-only grid of one section table at a time from the supplied DataSet, picked from a
 * fixed list of six section names. Changing the combo selection raises SelectedIndexChanged, which
 * rebinds the grid and right-aligns that section's numeric columns. The change can come from the
 * user, the Next/Previous buttons or the F6/F7 keys, and Escape closes the form. When the dataset
 * is null or has no tables, the combo stays empty and no key handler is attached.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BelneBex.Class;

namespace BelneBex.GSTR4
{
    public class FrmGstr4 : Form
    {
        private DataSet dsGstr4;
        private IContainer components;
        private DataGridView dataGridView1;
        private ComboBox cmbSection;
        private TableLayoutPanel tableLayoutPanel1;
        private Panel panel2;
        private Label lbl2;
        private Button btnNext;
        private Button buttonPrevious;

        /// <summary>
        /// Setting SelectedIndex to 0 fires SelectedIndexChanged, so the first section is bound
        /// during construction; dsGstr4 must be assigned before that line for the grid to fill.
        /// </summary>
        public FrmGstr4(GSTR4Handler g2, DataSet dsjson)
        {
            InitializeComponent();
            dsGstr4 = dsjson;
            Text = ("GST Return Offline : - Check Json Data for GSTR4");
            if (dsGstr4 != null && dsGstr4.Tables.Count > 0)
            {
                cmbSection.Items.AddRange(new string[] { "B2B", "B2BUR", "IMPS", "CDNR", "CDNUR", "TXOS" });
                cmbSection.SelectedIndex = 0;
                KeyDown += FrmGstr4_KeyDown;
            }
        }

        private void CmbSection_SelectedIndexChanged(object sender, EventArgs e)
        {
            RefreshData();
        }

        /// <summary>
        /// Clears the grid first, so a section with no matching table shows empty rather than the
        /// previous section's rows. The table is read by the lowercased name; for example "CDNUR"
        /// reads the table named "cdnur" that G4Cdnur produces.
        /// </summary>
        private void RefreshData()
        {
            dataGridView1.DataSource = null;
            if (cmbSection.SelectedItem != null && dsGstr4 != null && dsGstr4.Tables.Contains(cmbSection.Text))
            {
                dataGridView1.DataSource = dsGstr4.Tables[cmbSection.Text.ToLower()];
                ColumnsAlignmnet();
            }
        }

        /// <summary>
        /// Runs only after a table is bound, so every named column must exist in that section's
        /// table. Sections with no matching branch keep the grid's default left alignment.
        /// </summary>
        private void ColumnsAlignmnet()
        {
            if (cmbSection.SelectedItem.ToString() == "B2B")
            {
                dataGridView1.Columns["Invoice_Value"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                dataGridView1.Columns["Taxable_Value"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                dataGridView1.Columns["Rate"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                dataGridView1.Columns["Cess_Amount"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;

            }
            else if (cmbSection.SelectedItem.ToString() == "B2BUR")
            {
                dataGridView1.Columns["Invoice_Value"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                dataGridView1.Columns["Rate"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                dataGridView1.Columns["Taxable_Value"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                dataGridView1.Columns["IGST_Amount"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                dataGridView1.Columns["CGST_Amount"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                dataGridView1.Columns["SGST_Amount"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                dataGridView1.Columns["Cess_Amount"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            }
            else if(cmbSection.SelectedItem.ToString() == "CDNR" || cmbSection.SelectedItem.ToString() == "CDNUR")
            {
                dataGridView1.Columns["Note_Refund_Voucher_No"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                dataGridView1.Columns["Rate"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                dataGridView1.Columns["Taxable_Value"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                dataGridView1.Columns["IGST_Amount"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                dataGridView1.Columns["CGST_Amount"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                dataGridView1.Columns["SGST_Amount"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                dataGridView1.Columns["Cess_Amount"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            }
            else if (cmbSection.SelectedItem.ToString() == "ImpS")
            {
                dataGridView1.Columns["Rate"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                dataGridView1.Columns["CGST_Amount"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                dataGridView1.Columns["SGST_Amount"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            }
        }

        /// <summary>
        /// KeyPreview is set in InitializeComponent, so these keys reach the form even while the
        /// grid or combo has focus.
        /// </summary>
        private void FrmGstr4_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
                Close();
            else if (e.KeyCode == Keys.F6)
                NextSection();
            else if (e.KeyCode == Keys.F7)
                PrevSection();
        }

        private void btnNext_Click(object sender, EventArgs e)
        {
            NextSection();
        }

        private void buttonPrevious_Click(object sender, EventArgs e)
        {
            PrevSection();
        }

        /// <summary>
        /// Stops at the last section rather than wrapping; the SelectedIndex change triggers
        /// RefreshData.
        /// </summary>
        private void NextSection()
        {
            int index = cmbSection.SelectedIndex + 1;
            if(index < cmbSection.Items.Count)
            {
                cmbSection.SelectedIndex = index;
            }
        }

        /// <summary>
        /// Stops at the first section; with no selection the index is -1, giving -2, which is
        /// ignored.
        /// </summary>
        private void PrevSection()
        {
            int index = cmbSection.SelectedIndex - 1;
            if (index >= 0)
            {
                cmbSection.SelectedIndex = index;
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
        /// Builds a two-row layout with a fixed 65-pixel top panel and a grid filling the rest. The
        /// panel holds the label, combo and buttons, and the grid is read-only with full-row
        /// selection. The form opens maximized.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle alternatingRowsStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle columnHeadersStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle cellStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle rowHeadersStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle rowsStyle = new DataGridViewCellStyle();
            dataGridView1 = new DataGridView();
            cmbSection = new ComboBox();
            tableLayoutPanel1 = new TableLayoutPanel();
            panel2 = new Panel();
            buttonPrevious = new Button();
            btnNext = new Button();
            lbl2 = new Label();
            ((ISupportInitialize)dataGridView1).BeginInit();
            tableLayoutPanel1.SuspendLayout();
            panel2.SuspendLayout();
            SuspendLayout();
            // 
            // dataGridView1
            // 
            dataGridView1.AllowUserToAddRows = false;
            dataGridView1.AllowUserToDeleteRows = false;
            dataGridView1.AllowUserToOrderColumns = true;
            dataGridView1.AllowUserToResizeRows = false;
            alternatingRowsStyle.BackColor = Color.FromArgb(252, 251, 251);
            dataGridView1.AlternatingRowsDefaultCellStyle = alternatingRowsStyle;
            dataGridView1.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.DisplayedCells;
            dataGridView1.BackgroundColor = Color.FromArgb(252, 251, 251);
            dataGridView1.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
            columnHeadersStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            columnHeadersStyle.BackColor = SystemColors.Menu;
            columnHeadersStyle.Font = new Font("Verdana", 9.5F, FontStyle.Bold, GraphicsUnit.Point, 0);
            columnHeadersStyle.ForeColor = SystemColors.InfoText;
            columnHeadersStyle.SelectionBackColor = SystemColors.Highlight;
            columnHeadersStyle.SelectionForeColor = SystemColors.HighlightText;
            columnHeadersStyle.WrapMode = DataGridViewTriState.True;
            dataGridView1.ColumnHeadersDefaultCellStyle = columnHeadersStyle;
            dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            cellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            cellStyle.BackColor = SystemColors.Window;
            cellStyle.Font = new Font("Verdana", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            cellStyle.ForeColor = SystemColors.ControlText;
            cellStyle.SelectionBackColor = SystemColors.Highlight;
            cellStyle.SelectionForeColor = SystemColors.HighlightText;
            cellStyle.WrapMode = DataGridViewTriState.False;
            dataGridView1.DefaultCellStyle = cellStyle;
            dataGridView1.Dock = DockStyle.Fill;
            dataGridView1.Location = new Point(0, 65);
            dataGridView1.Margin = new Padding(0);
            dataGridView1.MultiSelect = false;
            dataGridView1.Name = "dataGridView1";
            dataGridView1.ReadOnly = true;
            rowHeadersStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            rowHeadersStyle.BackColor = SystemColors.Control;
            rowHeadersStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            rowHeadersStyle.ForeColor = SystemColors.WindowText;
            rowHeadersStyle.SelectionBackColor = SystemColors.Highlight;
            rowHeadersStyle.SelectionForeColor = SystemColors.HighlightText;
            rowHeadersStyle.WrapMode = DataGridViewTriState.True;
            dataGridView1.RowHeadersDefaultCellStyle = rowHeadersStyle;
            dataGridView1.RowHeadersVisible = false;
            rowsStyle.WrapMode = DataGridViewTriState.False;
            dataGridView1.RowsDefaultCellStyle = rowsStyle;
            dataGridView1.RowTemplate.DefaultCellStyle.SelectionBackColor = Color.LightGray;
            dataGridView1.RowTemplate.DefaultCellStyle.SelectionForeColor = Color.Black;
            dataGridView1.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dataGridView1.Size = new Size(952, 313);
            dataGridView1.TabIndex = 0;
            // 
            // cmbSection
            // 
            cmbSection.BackColor = Color.FromArgb(198, 194, 189);
            cmbSection.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbSection.FlatStyle = FlatStyle.Flat;
            cmbSection.Font = new Font("Verdana", 11F, FontStyle.Regular, GraphicsUnit.Point, 0);
            cmbSection.FormattingEnabled = true;
            cmbSection.Location = new Point(122, 15);
            cmbSection.Name = "cmbSection";
            cmbSection.Size = new Size(150, 26);
            cmbSection.TabIndex = 0;
            cmbSection.SelectedIndexChanged += CmbSection_SelectedIndexChanged;
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.ColumnCount = 1;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Controls.Add(panel2, 0, 0);
            tableLayoutPanel1.Controls.Add(dataGridView1, 0, 1);
            tableLayoutPanel1.Dock = DockStyle.Fill;
            tableLayoutPanel1.Location = new Point(0, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 2;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 65F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Size = new Size(952, 378);
            tableLayoutPanel1.TabIndex = 9;
            // 
            // panel2
            // 
            panel2.BackColor = Color.FromArgb(226, 224, 222);
            panel2.BorderStyle = BorderStyle.FixedSingle;
            panel2.Controls.Add(buttonPrevious);
            panel2.Controls.Add(btnNext);
            panel2.Controls.Add(lbl2);
            panel2.Controls.Add(cmbSection);
            panel2.Dock = DockStyle.Fill;
            panel2.Location = new Point(0, 0);
            panel2.Margin = new Padding(0);
            panel2.Name = "panel2";
            panel2.Size = new Size(952, 65);
            panel2.TabIndex = 8;
            // 
            // buttonPrevious
            // 
            buttonPrevious.FlatStyle = FlatStyle.Flat;
            buttonPrevious.Font = new Font("Calibri", 11.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            buttonPrevious.Location = new Point(391, 14);
            buttonPrevious.Name = "buttonPrevious";
            buttonPrevious.Size = new Size(108, 27);
            buttonPrevious.TabIndex = 14;
            buttonPrevious.Text = "&Previous [F7]";
            buttonPrevious.UseVisualStyleBackColor = true;
            buttonPrevious.Click += buttonPrevious_Click;
            // 
            // btnNext
            // 
            btnNext.FlatStyle = FlatStyle.Flat;
            btnNext.Font = new Font("Calibri", 11.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            btnNext.Location = new Point(293, 14);
            btnNext.Name = "btnNext";
            btnNext.Size = new Size(89, 27);
            btnNext.TabIndex = 13;
            btnNext.Text = "&Next [F6]";
            btnNext.UseVisualStyleBackColor = true;
            btnNext.Click += btnNext_Click;
            // 
            // lbl2
            // 
            lbl2.AutoSize = true;
            lbl2.Font = new Font("Calibri", 11.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            lbl2.Location = new Point(13, 18);
            lbl2.Name = "lbl2";
            lbl2.Size = new Size(103, 18);
            lbl2.TabIndex = 12;
            lbl2.Text = "GSTR4 Section :";
            // 
            // FrmGstr4
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(952, 378);
            Controls.Add(tableLayoutPanel1);
            KeyPreview = true;
            MinimizeBox = false;
            Name = "FrmGstr4";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "GST Return Offline ";
            WindowState = FormWindowState.Maximized;
            ((ISupportInitialize)dataGridView1).EndInit();
            tableLayoutPanel1.ResumeLayout(false);
            panel2.ResumeLayout(false);
            panel2.PerformLayout();
            ResumeLayout(false);
        }
    }
}
