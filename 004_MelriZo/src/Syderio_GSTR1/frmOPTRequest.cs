using System;
using System.Drawing;
using System.Windows.Forms;

namespace MelriZo.Syderio_GSTR1
{
    /// <summary>
    /// Asks for the OTP the portal sent; callers read txtOTPRequest once the dialog returns OK.
    /// </summary>
    public class frmOPTRequest : Form
    {
        private Label lblOTP;
        public TextBox txtOTPRequest;
        private Button btnOK;
        private Button btnCancel;

        public frmOPTRequest()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.lblOTP = new Label();
            this.txtOTPRequest = new TextBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            this.lblOTP.AutoSize = true;
            this.lblOTP.Location = new Point(28, 24);
            this.lblOTP.Text = "Enter OTP : ";
            this.txtOTPRequest.Location = new Point(124, 21);
            this.txtOTPRequest.Size = new Size(120, 22);
            this.txtOTPRequest.TabIndex = 1;
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new Point(60, 64);
            this.btnOK.Size = new Size(90, 25);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "OK";
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(160, 64);
            this.btnCancel.Size = new Size(90, 25);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(290, 110);
            this.Controls.Add(this.lblOTP);
            this.Controls.Add(this.txtOTPRequest);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.Font = new Font("Verdana", 9F);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Enter OTP";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
