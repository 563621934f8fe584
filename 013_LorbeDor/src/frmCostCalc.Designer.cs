namespace LorbeDor
{
partial class frmCostCalc
{
	private System.ComponentModel.IContainer components = null;
	private System.Windows.Forms.DataGridView dgvProductCost = new System.Windows.Forms.DataGridView();
	private System.Data.DataView dtView = new System.Data.DataView();
	private System.Data.DataTable dtFiltered = new System.Data.DataTable();

	protected override void Dispose(bool disposing)
	{
		if (disposing && (components != null))
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
            this.btnShowImage = new System.Windows.Forms.Button();
            this.btnImport = new System.Windows.Forms.Button();
            this.txtProductName = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.btnExport = new System.Windows.Forms.Button();
            this.btnUpdateRate = new System.Windows.Forms.Button();
            this.pnlUpdateRate = new System.Windows.Forms.Panel();
            this.cmbPriceList = new System.Windows.Forms.ComboBox();
            this.btnClose = new System.Windows.Forms.Button();
            this.btnUpdatePriceList = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.pnlUpdateRate.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnShowImage
            // 
            this.btnShowImage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnShowImage.Location = new System.Drawing.Point(4, 500);
            this.btnShowImage.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.btnShowImage.Name = "btnShowImage";
            this.btnShowImage.Size = new System.Drawing.Size(108, 25);
            this.btnShowImage.TabIndex = 13;
            this.btnShowImage.Text = "Show Image";
            this.btnShowImage.UseVisualStyleBackColor = true;
            this.btnShowImage.Click += new System.EventHandler(this.btnShowImage_Click);
            // 
            // btnImport
            // 
            this.btnImport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnImport.Location = new System.Drawing.Point(907, 500);
            this.btnImport.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.btnImport.Name = "btnImport";
            this.btnImport.Size = new System.Drawing.Size(100, 25);
            this.btnImport.TabIndex = 12;
            this.btnImport.Text = "Import Excel";
            this.btnImport.UseVisualStyleBackColor = true;
            this.btnImport.Click += new System.EventHandler(this.btnImport_Click);
            // 
            // txtProductName
            // 
            this.txtProductName.Location = new System.Drawing.Point(126, 5);
            this.txtProductName.Name = "txtProductName";
            this.txtProductName.Size = new System.Drawing.Size(350, 20);
            this.txtProductName.TabIndex = 11;
            this.txtProductName.TextChanged += new System.EventHandler(this.txtProductName_TextChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(8, 8);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(117, 14);
            this.label2.TabIndex = 10;
            this.label2.Text = "Search Product: ";
            // 
            // btnExport
            // 
            this.btnExport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnExport.Location = new System.Drawing.Point(756, 500);
            this.btnExport.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.btnExport.Name = "btnExport";
            this.btnExport.Size = new System.Drawing.Size(143, 25);
            this.btnExport.TabIndex = 8;
            this.btnExport.Text = "Export For Edit";
            this.btnExport.UseVisualStyleBackColor = true;
            this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
            // 
            // btnUpdateRate
            // 
            this.btnUpdateRate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnUpdateRate.Location = new System.Drawing.Point(1015, 500);
            this.btnUpdateRate.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.btnUpdateRate.Name = "btnUpdateRate";
            this.btnUpdateRate.Size = new System.Drawing.Size(100, 25);
            this.btnUpdateRate.TabIndex = 9;
            this.btnUpdateRate.Text = "Update Rate";
            this.btnUpdateRate.UseVisualStyleBackColor = true;
            // 
            // pnlUpdateRate
            // 
            this.pnlUpdateRate.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pnlUpdateRate.Controls.Add(this.cmbPriceList);
            this.pnlUpdateRate.Controls.Add(this.btnClose);
            this.pnlUpdateRate.Controls.Add(this.btnUpdatePriceList);
            this.pnlUpdateRate.Controls.Add(this.label1);
            this.pnlUpdateRate.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pnlUpdateRate.Location = new System.Drawing.Point(384, 213);
            this.pnlUpdateRate.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.pnlUpdateRate.Name = "pnlUpdateRate";
            this.pnlUpdateRate.Size = new System.Drawing.Size(351, 103);
            this.pnlUpdateRate.TabIndex = 14;
            this.pnlUpdateRate.Visible = false;
            // 
            // cmbPriceList
            // 
            this.cmbPriceList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbPriceList.FormattingEnabled = true;
            this.cmbPriceList.Location = new System.Drawing.Point(147, 17);
            this.cmbPriceList.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.cmbPriceList.Name = "cmbPriceList";
            this.cmbPriceList.Size = new System.Drawing.Size(160, 22);
            this.cmbPriceList.TabIndex = 3;
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(206, 54);
            this.btnClose.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(100, 25);
            this.btnClose.TabIndex = 2;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // btnUpdatePriceList
            // 
            this.btnUpdatePriceList.Location = new System.Drawing.Point(47, 54);
            this.btnUpdatePriceList.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.btnUpdatePriceList.Name = "btnUpdatePriceList";
            this.btnUpdatePriceList.Size = new System.Drawing.Size(151, 25);
            this.btnUpdatePriceList.TabIndex = 1;
            this.btnUpdatePriceList.Text = "Update Sales Rate";
            this.btnUpdatePriceList.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(27, 20);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(112, 14);
            this.label1.TabIndex = 0;
            this.label1.Text = "Price List Name :";
            // 
            // frmCostCalc
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1118, 528);
            this.Controls.Add(this.pnlUpdateRate);
            this.Controls.Add(this.btnShowImage);
            this.Controls.Add(this.btnImport);
            this.Controls.Add(this.txtProductName);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.btnExport);
            this.Controls.Add(this.btnUpdateRate);
            this.KeyPreview = true;
            this.Name = "frmCostCalc";
            this.Text = "Cost Calculation";
            this.Load += new System.EventHandler(this.frmCostCalc_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmCostCalc_KeyDown);
            this.pnlUpdateRate.ResumeLayout(false);
            this.pnlUpdateRate.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

	}

	private System.String SortColumn = "";
	private System.String SortType = "";
	private System.String Filter = "";
	private System.String CurrentYear = "";
    private System.Windows.Forms.Button btnShowImage;
    private System.Windows.Forms.Button btnImport;
    private System.Windows.Forms.TextBox txtProductName;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Button btnExport;
    private System.Windows.Forms.Button btnUpdateRate;
    private System.Windows.Forms.Panel pnlUpdateRate;
    private System.Windows.Forms.ComboBox cmbPriceList;
    private System.Windows.Forms.Button btnClose;
    private System.Windows.Forms.Button btnUpdatePriceList;
    private System.Windows.Forms.Label label1;
}
}
