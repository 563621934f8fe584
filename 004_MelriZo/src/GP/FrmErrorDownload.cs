namespace MelriZo.GP
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Asked when the portal already holds a GSTR-1 error report: cReturn becomes "D" to download
    /// it, or "G" to have it generated again; it stays empty when the dialog is closed.
    /// </summary>
    public class FrmErrorDownload : Form
    {
        private Button Btn_Download;
        private Button Btn_Generate;
        private Label Lbl_Msg;
        public string cReturn = "";

        public FrmErrorDownload()
        {
            this.InitializeComponent();
        }

        private void Btn_Download_Click(object sender, EventArgs e)
        {
            this.cReturn = "D";
            base.DialogResult = DialogResult.OK;
        }

        private void Btn_Generate_Click(object sender, EventArgs e)
        {
            this.cReturn = "G";
            base.DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this.Lbl_Msg = new Label();
            this.Btn_Download = new Button();
            this.Btn_Generate = new Button();
            base.SuspendLayout();
            this.Lbl_Msg.AutoSize = true;
            this.Lbl_Msg.Location = new Point(0x11, 0x10);
            this.Lbl_Msg.Name = "Lbl_Msg";
            this.Lbl_Msg.Text = "GSTR1 error file is available on the portal.";
            this.Btn_Download.Location = new Point(0x11, 0x3e);
            this.Btn_Download.Name = "Btn_Download";
            this.Btn_Download.Size = new Size(0x8c, 0x19);
            this.Btn_Download.TabIndex = 1;
            this.Btn_Download.Text = "Download";
            this.Btn_Download.UseVisualStyleBackColor = true;
            this.Btn_Download.Click += new EventHandler(this.Btn_Download_Click);
            this.Btn_Generate.Location = new Point(0xa8, 0x3e);
            this.Btn_Generate.Name = "Btn_Generate";
            this.Btn_Generate.Size = new Size(0x8c, 0x19);
            this.Btn_Generate.TabIndex = 2;
            this.Btn_Generate.Text = "Generate again";
            this.Btn_Generate.UseVisualStyleBackColor = true;
            this.Btn_Generate.Click += new EventHandler(this.Btn_Generate_Click);
            base.AutoScaleDimensions = new SizeF(8f, 14f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(0x148, 0x73);
            base.Controls.Add(this.Btn_Generate);
            base.Controls.Add(this.Btn_Download);
            base.Controls.Add(this.Lbl_Msg);
            base.Font = new Font("Verdana", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
            base.Name = "FrmErrorDownload";
            base.ShowIcon = false;
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "GSTR1 Error File";
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
