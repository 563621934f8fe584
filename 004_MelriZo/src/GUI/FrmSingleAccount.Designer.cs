namespace MelriZo.GUI
{
    partial class FrmSingleAccount
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
            this.DtGvTaxpayerDetails = new System.Windows.Forms.DataGridView();
            this.Particulars = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Value = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CtxMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.DtGvReturnFillingStatus = new System.Windows.Forms.DataGridView();
            this.Month = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.GSTR3B = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.GSTR1IFF = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.BtnGetTaxPayerDetails = new System.Windows.Forms.Button();
            this.BtnGetReturnDetails = new System.Windows.Forms.Button();
            this.BtnExport = new System.Windows.Forms.Button();
            this.GbTaxpayerDetails = new System.Windows.Forms.GroupBox();
            this.GbReturnFillingStatus = new System.Windows.Forms.GroupBox();
            this.btnUpdate = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.DtGvTaxpayerDetails)).BeginInit();
            this.CtxMenu.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DtGvReturnFillingStatus)).BeginInit();
            this.GbTaxpayerDetails.SuspendLayout();
            this.GbReturnFillingStatus.SuspendLayout();
            this.SuspendLayout();
            // 
            // DtGvTaxpayerDetails
            // 
            this.DtGvTaxpayerDetails.AllowUserToAddRows = false;
            this.DtGvTaxpayerDetails.AllowUserToDeleteRows = false;
            this.DtGvTaxpayerDetails.AllowUserToResizeColumns = false;
            this.DtGvTaxpayerDetails.AllowUserToResizeRows = false;
            this.DtGvTaxpayerDetails.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.DtGvTaxpayerDetails.BackgroundColor = System.Drawing.SystemColors.Window;
            this.DtGvTaxpayerDetails.BorderStyle = System.Windows.Forms.BorderStyle.None;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Bold);
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.DtGvTaxpayerDetails.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.DtGvTaxpayerDetails.ColumnHeadersHeight = 27;
            this.DtGvTaxpayerDetails.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.DtGvTaxpayerDetails.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Particulars,
            this.Value});
            this.DtGvTaxpayerDetails.ContextMenuStrip = this.CtxMenu;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Bold);
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.NullValue = "-";
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(180)))), ((int)(((byte)(180)))), ((int)(((byte)(180)))));
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.DtGvTaxpayerDetails.DefaultCellStyle = dataGridViewCellStyle2;
            this.DtGvTaxpayerDetails.Dock = System.Windows.Forms.DockStyle.Top;
            this.DtGvTaxpayerDetails.Location = new System.Drawing.Point(3, 17);
            this.DtGvTaxpayerDetails.Margin = new System.Windows.Forms.Padding(5, 2, 5, 2);
            this.DtGvTaxpayerDetails.MultiSelect = false;
            this.DtGvTaxpayerDetails.Name = "DtGvTaxpayerDetails";
            this.DtGvTaxpayerDetails.ReadOnly = true;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Bold);
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.DtGvTaxpayerDetails.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.DtGvTaxpayerDetails.RowHeadersVisible = false;
            this.DtGvTaxpayerDetails.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.DtGvTaxpayerDetails.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.DtGvTaxpayerDetails.ShowCellErrors = false;
            this.DtGvTaxpayerDetails.ShowEditingIcon = false;
            this.DtGvTaxpayerDetails.ShowRowErrors = false;
            this.DtGvTaxpayerDetails.Size = new System.Drawing.Size(579, 421);
            this.DtGvTaxpayerDetails.TabIndex = 1;
            // 
            // Particulars
            // 
            this.Particulars.DataPropertyName = "Particulars";
            this.Particulars.HeaderText = "Particulars";
            this.Particulars.Name = "Particulars";
            this.Particulars.ReadOnly = true;
            this.Particulars.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Value
            // 
            this.Value.DataPropertyName = "Value";
            this.Value.HeaderText = "Value";
            this.Value.Name = "Value";
            this.Value.ReadOnly = true;
            this.Value.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // CtxMenu
            // 
            this.CtxMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copyToolStripMenuItem});
            this.CtxMenu.Name = "CtxMenu";
            this.CtxMenu.Size = new System.Drawing.Size(103, 26);
            // 
            // copyToolStripMenuItem
            // 
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            this.copyToolStripMenuItem.Size = new System.Drawing.Size(102, 22);
            this.copyToolStripMenuItem.Text = "Copy";
            this.copyToolStripMenuItem.Click += new System.EventHandler(this.Ctx_Copy_Menu_Click);
            // 
            // DtGvReturnFillingStatus
            // 
            this.DtGvReturnFillingStatus.AllowUserToAddRows = false;
            this.DtGvReturnFillingStatus.AllowUserToDeleteRows = false;
            this.DtGvReturnFillingStatus.AllowUserToResizeColumns = false;
            this.DtGvReturnFillingStatus.AllowUserToResizeRows = false;
            this.DtGvReturnFillingStatus.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.DtGvReturnFillingStatus.BackgroundColor = System.Drawing.SystemColors.Window;
            this.DtGvReturnFillingStatus.BorderStyle = System.Windows.Forms.BorderStyle.None;
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle4.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle4.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Bold);
            dataGridViewCellStyle4.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle4.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle4.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle4.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.DtGvReturnFillingStatus.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle4;
            this.DtGvReturnFillingStatus.ColumnHeadersHeight = 27;
            this.DtGvReturnFillingStatus.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.DtGvReturnFillingStatus.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Month,
            this.GSTR3B,
            this.GSTR1IFF});
            this.DtGvReturnFillingStatus.ContextMenuStrip = this.CtxMenu;
            dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle5.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle5.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Bold);
            dataGridViewCellStyle5.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle5.NullValue = "-";
            dataGridViewCellStyle5.SelectionBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            dataGridViewCellStyle5.SelectionForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle5.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.DtGvReturnFillingStatus.DefaultCellStyle = dataGridViewCellStyle5;
            this.DtGvReturnFillingStatus.Dock = System.Windows.Forms.DockStyle.Top;
            this.DtGvReturnFillingStatus.Location = new System.Drawing.Point(3, 17);
            this.DtGvReturnFillingStatus.Margin = new System.Windows.Forms.Padding(5, 2, 5, 2);
            this.DtGvReturnFillingStatus.MultiSelect = false;
            this.DtGvReturnFillingStatus.Name = "DtGvReturnFillingStatus";
            this.DtGvReturnFillingStatus.ReadOnly = true;
            this.DtGvReturnFillingStatus.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            dataGridViewCellStyle6.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle6.BackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle6.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Bold);
            dataGridViewCellStyle6.ForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle6.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle6.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle6.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.DtGvReturnFillingStatus.RowHeadersDefaultCellStyle = dataGridViewCellStyle6;
            this.DtGvReturnFillingStatus.RowHeadersVisible = false;
            this.DtGvReturnFillingStatus.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.DtGvReturnFillingStatus.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.DtGvReturnFillingStatus.ShowCellErrors = false;
            this.DtGvReturnFillingStatus.ShowEditingIcon = false;
            this.DtGvReturnFillingStatus.ShowRowErrors = false;
            this.DtGvReturnFillingStatus.Size = new System.Drawing.Size(641, 421);
            this.DtGvReturnFillingStatus.TabIndex = 3;
            // 
            // Month
            // 
            this.Month.DataPropertyName = "Month";
            this.Month.FillWeight = 1F;
            this.Month.HeaderText = "Month";
            this.Month.Name = "Month";
            this.Month.ReadOnly = true;
            this.Month.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // GSTR3B
            // 
            this.GSTR3B.DataPropertyName = "GSTR3B";
            this.GSTR3B.FillWeight = 1F;
            this.GSTR3B.HeaderText = "GSTR 3B";
            this.GSTR3B.Name = "GSTR3B";
            this.GSTR3B.ReadOnly = true;
            this.GSTR3B.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // GSTR1IFF
            // 
            this.GSTR1IFF.DataPropertyName = "GSTR1IFF";
            this.GSTR1IFF.FillWeight = 1F;
            this.GSTR1IFF.HeaderText = "GSTR-1/IFF";
            this.GSTR1IFF.Name = "GSTR1IFF";
            this.GSTR1IFF.ReadOnly = true;
            this.GSTR1IFF.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // BtnGetTaxPayerDetails
            // 
            this.BtnGetTaxPayerDetails.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Bold);
            this.BtnGetTaxPayerDetails.Location = new System.Drawing.Point(3, 458);
            this.BtnGetTaxPayerDetails.Margin = new System.Windows.Forms.Padding(5, 2, 5, 2);
            this.BtnGetTaxPayerDetails.Name = "BtnGetTaxPayerDetails";
            this.BtnGetTaxPayerDetails.Size = new System.Drawing.Size(192, 30);
            this.BtnGetTaxPayerDetails.TabIndex = 4;
            this.BtnGetTaxPayerDetails.Text = "Get &TaxPayer Details";
            this.BtnGetTaxPayerDetails.TextImageRelation = System.Windows.Forms.TextImageRelation.TextAboveImage;
            this.BtnGetTaxPayerDetails.UseCompatibleTextRendering = true;
            this.BtnGetTaxPayerDetails.UseVisualStyleBackColor = false;
            this.BtnGetTaxPayerDetails.Click += new System.EventHandler(this.BtnGetTaxPayerDetails_Click);
            // 
            // BtnGetReturnDetails
            // 
            this.BtnGetReturnDetails.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Bold);
            this.BtnGetReturnDetails.Location = new System.Drawing.Point(594, 458);
            this.BtnGetReturnDetails.Margin = new System.Windows.Forms.Padding(5, 2, 5, 2);
            this.BtnGetReturnDetails.Name = "BtnGetReturnDetails";
            this.BtnGetReturnDetails.Size = new System.Drawing.Size(186, 30);
            this.BtnGetReturnDetails.TabIndex = 5;
            this.BtnGetReturnDetails.Text = "Get &Return Details";
            this.BtnGetReturnDetails.UseCompatibleTextRendering = true;
            this.BtnGetReturnDetails.UseVisualStyleBackColor = true;
            this.BtnGetReturnDetails.Click += new System.EventHandler(this.BtnGetReturnDetails_Click);
            // 
            // BtnExport
            // 
            this.BtnExport.Font = new System.Drawing.Font("Verdana", 9F);
            this.BtnExport.Location = new System.Drawing.Point(1105, 458);
            this.BtnExport.Margin = new System.Windows.Forms.Padding(5, 2, 5, 2);
            this.BtnExport.Name = "BtnExport";
            this.BtnExport.Size = new System.Drawing.Size(136, 30);
            this.BtnExport.TabIndex = 6;
            this.BtnExport.Text = "&Export";
            this.BtnExport.UseCompatibleTextRendering = true;
            this.BtnExport.UseVisualStyleBackColor = true;
            this.BtnExport.Click += new System.EventHandler(this.BtnExport_Click);
            // 
            // GbTaxpayerDetails
            // 
            this.GbTaxpayerDetails.Controls.Add(this.DtGvTaxpayerDetails);
            this.GbTaxpayerDetails.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Bold);
            this.GbTaxpayerDetails.Location = new System.Drawing.Point(3, 3);
            this.GbTaxpayerDetails.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.GbTaxpayerDetails.Name = "GbTaxpayerDetails";
            this.GbTaxpayerDetails.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.GbTaxpayerDetails.Size = new System.Drawing.Size(585, 447);
            this.GbTaxpayerDetails.TabIndex = 0;
            this.GbTaxpayerDetails.TabStop = false;
            this.GbTaxpayerDetails.Text = "Taxpayer Details";
            this.GbTaxpayerDetails.UseCompatibleTextRendering = true;
            // 
            // GbReturnFillingStatus
            // 
            this.GbReturnFillingStatus.Controls.Add(this.DtGvReturnFillingStatus);
            this.GbReturnFillingStatus.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Bold);
            this.GbReturnFillingStatus.Location = new System.Drawing.Point(594, 3);
            this.GbReturnFillingStatus.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.GbReturnFillingStatus.Name = "GbReturnFillingStatus";
            this.GbReturnFillingStatus.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.GbReturnFillingStatus.Size = new System.Drawing.Size(647, 447);
            this.GbReturnFillingStatus.TabIndex = 2;
            this.GbReturnFillingStatus.TabStop = false;
            this.GbReturnFillingStatus.Text = "Return Filling Status";
            this.GbReturnFillingStatus.UseCompatibleTextRendering = true;
            // 
            // btnUpdate
            // 
            this.btnUpdate.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Bold);
            this.btnUpdate.Location = new System.Drawing.Point(205, 458);
            this.btnUpdate.Margin = new System.Windows.Forms.Padding(5, 2, 5, 2);
            this.btnUpdate.Name = "btnUpdate";
            this.btnUpdate.Size = new System.Drawing.Size(192, 30);
            this.btnUpdate.TabIndex = 7;
            this.btnUpdate.Text = "&Update Details";
            this.btnUpdate.TextImageRelation = System.Windows.Forms.TextImageRelation.TextAboveImage;
            this.btnUpdate.UseCompatibleTextRendering = true;
            this.btnUpdate.UseVisualStyleBackColor = false;
            this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
            // 
            // FrmSingleAccount
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1244, 493);
            this.Controls.Add(this.btnUpdate);
            this.Controls.Add(this.BtnExport);
            this.Controls.Add(this.BtnGetTaxPayerDetails);
            this.Controls.Add(this.GbReturnFillingStatus);
            this.Controls.Add(this.BtnGetReturnDetails);
            this.Controls.Add(this.GbTaxpayerDetails);
            this.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Underline);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.KeyPreview = true;
            this.Margin = new System.Windows.Forms.Padding(5, 2, 5, 2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmSingleAccount";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Taxpayer Details";
            this.Load += new System.EventHandler(this.FrmSingleAccount_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FrmSingleAccount_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.DtGvTaxpayerDetails)).EndInit();
            this.CtxMenu.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.DtGvReturnFillingStatus)).EndInit();
            this.GbTaxpayerDetails.ResumeLayout(false);
            this.GbReturnFillingStatus.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.DataGridView DtGvTaxpayerDetails;
        private System.Windows.Forms.DataGridView DtGvReturnFillingStatus;
        private System.Windows.Forms.Button BtnGetTaxPayerDetails;
        private System.Windows.Forms.Button BtnGetReturnDetails;
        private System.Windows.Forms.Button BtnExport;
        private System.Windows.Forms.GroupBox GbTaxpayerDetails;
        private System.Windows.Forms.GroupBox GbReturnFillingStatus;
        private System.Windows.Forms.ToolTip MainToolTip { set; get; }
        private System.Windows.Forms.ContextMenuStrip CtxMenu;
        private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem;
        private System.Windows.Forms.DataGridViewTextBoxColumn Particulars;
        private System.Windows.Forms.DataGridViewTextBoxColumn Value;
        private System.Windows.Forms.DataGridViewTextBoxColumn Month;
        private System.Windows.Forms.DataGridViewTextBoxColumn GSTR3B;
        private System.Windows.Forms.DataGridViewTextBoxColumn GSTR1IFF;
        private System.Windows.Forms.Button btnUpdate;
    }
}
