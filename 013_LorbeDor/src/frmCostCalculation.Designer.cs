namespace LorbeDor
{
    partial class frmCostCalculation
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.dgvProductCost = new System.Windows.Forms.DataGridView();
            this.btnUpdateRate = new System.Windows.Forms.Button();
            this.btnExport = new System.Windows.Forms.Button();
            this.pnlUpdateRate = new System.Windows.Forms.Panel();
            this.cmbPriceList = new System.Windows.Forms.ComboBox();
            this.btnClose = new System.Windows.Forms.Button();
            this.btnUpdatePriceList = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.txtProductName = new System.Windows.Forms.TextBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.btnImport = new System.Windows.Forms.Button();
            this.btnShowImage = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dgvProductCost)).BeginInit();
            this.pnlUpdateRate.SuspendLayout();
            this.SuspendLayout();
            // 
            // dgvProductCost
            // 
            this.dgvProductCost.AllowUserToAddRows = false;
            this.dgvProductCost.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgvProductCost.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.dgvProductCost.BackgroundColor = System.Drawing.Color.White;
            this.dgvProductCost.Location = new System.Drawing.Point(0, 37);
            this.dgvProductCost.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.dgvProductCost.Name = "dgvProductCost";
            this.dgvProductCost.ReadOnly = true;
            this.dgvProductCost.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvProductCost.Size = new System.Drawing.Size(1051, 468);
            this.dgvProductCost.TabIndex = 0;
            this.dgvProductCost.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvProductCost_CellContentDoubleClick);
            this.dgvProductCost.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dgvProductCost_DataError);
            // 
            // btnUpdateRate
            // 
            this.btnUpdateRate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnUpdateRate.Location = new System.Drawing.Point(938, 511);
            this.btnUpdateRate.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.btnUpdateRate.Name = "btnUpdateRate";
            this.btnUpdateRate.Size = new System.Drawing.Size(100, 25);
            this.btnUpdateRate.TabIndex = 1;
            this.btnUpdateRate.Text = "Update Rate";
            this.toolTip1.SetToolTip(this.btnUpdateRate, "Ctrl + U");
            this.btnUpdateRate.UseVisualStyleBackColor = true;
            // 
            // btnExport
            // 
            this.btnExport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnExport.Location = new System.Drawing.Point(679, 511);
            this.btnExport.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.btnExport.Name = "btnExport";
            this.btnExport.Size = new System.Drawing.Size(143, 25);
            this.btnExport.TabIndex = 1;
            this.btnExport.Text = "Export For Edit";
            this.toolTip1.SetToolTip(this.btnExport, "Ctrl + Ent");
            this.btnExport.UseVisualStyleBackColor = true;
            this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
            // 
            // pnlUpdateRate
            // 
            this.pnlUpdateRate.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pnlUpdateRate.Controls.Add(this.cmbPriceList);
            this.pnlUpdateRate.Controls.Add(this.btnClose);
            this.pnlUpdateRate.Controls.Add(this.btnUpdatePriceList);
            this.pnlUpdateRate.Controls.Add(this.label1);
            this.pnlUpdateRate.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pnlUpdateRate.Location = new System.Drawing.Point(339, 174);
            this.pnlUpdateRate.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.pnlUpdateRate.Name = "pnlUpdateRate";
            this.pnlUpdateRate.Size = new System.Drawing.Size(351, 103);
            this.pnlUpdateRate.TabIndex = 2;
            this.pnlUpdateRate.Visible = false;
            this.pnlUpdateRate.VisibleChanged += new System.EventHandler(this.panel1_VisibleChanged);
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
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(10, 13);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(111, 14);
            this.label2.TabIndex = 3;
            this.label2.Text = "Search Product: ";
            // 
            // txtProductName
            // 
            this.txtProductName.Location = new System.Drawing.Point(122, 9);
            this.txtProductName.Name = "txtProductName";
            this.txtProductName.Size = new System.Drawing.Size(350, 22);
            this.txtProductName.TabIndex = 4;
            this.txtProductName.TextChanged += new System.EventHandler(this.txtProductName_TextChanged);
            // 
            // btnImport
            // 
            this.btnImport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnImport.Location = new System.Drawing.Point(830, 511);
            this.btnImport.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.btnImport.Name = "btnImport";
            this.btnImport.Size = new System.Drawing.Size(100, 25);
            this.btnImport.TabIndex = 5;
            this.btnImport.Text = "Import Excel";
            this.toolTip1.SetToolTip(this.btnImport, "Ctrl + I");
            this.btnImport.UseVisualStyleBackColor = true;
            this.btnImport.Click += new System.EventHandler(this.btnImport_Click);
            // 
            // btnShowImage
            // 
            this.btnShowImage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnShowImage.Location = new System.Drawing.Point(13, 511);
            this.btnShowImage.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.btnShowImage.Name = "btnShowImage";
            this.btnShowImage.Size = new System.Drawing.Size(143, 25);
            this.btnShowImage.TabIndex = 6;
            this.btnShowImage.Text = "Show Image";
            this.toolTip1.SetToolTip(this.btnShowImage, "F5");
            this.btnShowImage.UseVisualStyleBackColor = true;
            this.btnShowImage.Click += new System.EventHandler(this.btnShowImage_Click);
            // 
            // frmCostCalculation
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1051, 543);
            this.Controls.Add(this.btnShowImage);
            this.Controls.Add(this.btnImport);
            this.Controls.Add(this.txtProductName);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.pnlUpdateRate);
            this.Controls.Add(this.btnExport);
            this.Controls.Add(this.btnUpdateRate);
            this.Controls.Add(this.dgvProductCost);
            this.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.KeyPreview = true;
            this.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.Name = "frmCostCalculation";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Cost Calculation";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.frmCostCalculation_Load);
            this.SizeChanged += new System.EventHandler(this.frmCostCalculation_SizeChanged);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmCostCalculation_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.dgvProductCost)).EndInit();
            this.pnlUpdateRate.ResumeLayout(false);
            this.pnlUpdateRate.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.DataGridView dgvProductCost;
        private System.Windows.Forms.Button btnUpdateRate;
        private System.Windows.Forms.Button btnExport;
        private System.Windows.Forms.Panel pnlUpdateRate;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Button btnUpdatePriceList;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox cmbPriceList;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtProductName;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Button btnImport;
        private System.Windows.Forms.Button btnShowImage;
    }
}
