namespace LorbeDor
{
    partial class frmVno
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

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.cmbOS = new System.Windows.Forms.ComboBox();
            this.lblCR = new System.Windows.Forms.Label();
            this.cmbCR = new System.Windows.Forms.ComboBox();
            this.lblBR = new System.Windows.Forms.Label();
            this.cmbBR = new System.Windows.Forms.ComboBox();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(12, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(90, 18);
            this.label1.TabIndex = 0;
            this.label1.Text = "Order Series";
            // 
            // cmbOS
            // 
            this.cmbOS.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbOS.Font = new System.Drawing.Font("Verdana", 10F);
            this.cmbOS.FormattingEnabled = true;
            this.cmbOS.Location = new System.Drawing.Point(140, 12);
            this.cmbOS.Name = "cmbOS";
            this.cmbOS.Size = new System.Drawing.Size(175, 24);
            this.cmbOS.TabIndex = 0;
            // 
            // lblCR
            // 
            this.lblCR.AutoSize = true;
            this.lblCR.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCR.Location = new System.Drawing.Point(12, 48);
            this.lblCR.Name = "lblCR";
            this.lblCR.Size = new System.Drawing.Size(104, 18);
            this.lblCR.TabIndex = 2;
            this.lblCR.Text = "Receipt Series";
            // 
            // cmbCR
            // 
            this.cmbCR.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbCR.Font = new System.Drawing.Font("Verdana", 10F);
            this.cmbCR.FormattingEnabled = true;
            this.cmbCR.Location = new System.Drawing.Point(140, 44);
            this.cmbCR.Name = "cmbCR";
            this.cmbCR.Size = new System.Drawing.Size(175, 24);
            this.cmbCR.TabIndex = 1;
            // 
            // lblBR
            // 
            this.lblBR.AutoSize = true;
            this.lblBR.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblBR.Location = new System.Drawing.Point(12, 80);
            this.lblBR.Name = "lblBR";
            this.lblBR.Size = new System.Drawing.Size(92, 18);
            this.lblBR.TabIndex = 4;
            this.lblBR.Text = "Bank Series";
            // 
            // cmbBR
            // 
            this.cmbBR.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbBR.Font = new System.Drawing.Font("Verdana", 10F);
            this.cmbBR.FormattingEnabled = true;
            this.cmbBR.Location = new System.Drawing.Point(140, 76);
            this.cmbBR.Name = "cmbBR";
            this.cmbBR.Size = new System.Drawing.Size(175, 24);
            this.cmbBR.TabIndex = 2;
            // 
            // btnSave
            // 
            this.btnSave.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Bold);
            this.btnSave.Location = new System.Drawing.Point(114, 116);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(97, 30);
            this.btnSave.TabIndex = 3;
            this.btnSave.Text = "&Save";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnClose
            // 
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Bold);
            this.btnClose.Location = new System.Drawing.Point(218, 116);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(97, 30);
            this.btnClose.TabIndex = 4;
            this.btnClose.Text = "&Close";
            this.btnClose.UseVisualStyleBackColor = true;
            // 
            // frmVno
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(329, 158);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.cmbBR);
            this.Controls.Add(this.lblBR);
            this.Controls.Add(this.cmbCR);
            this.Controls.Add(this.lblCR);
            this.Controls.Add(this.cmbOS);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmVno";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Voucher Series";
            this.Load += new System.EventHandler(this.frmVno_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox cmbOS;
        private System.Windows.Forms.Label lblCR;
        private System.Windows.Forms.ComboBox cmbCR;
        private System.Windows.Forms.Label lblBR;
        private System.Windows.Forms.ComboBox cmbBR;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Button btnClose;
    }
}
