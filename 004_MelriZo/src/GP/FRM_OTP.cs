/*
 * Modal dialog that asks for an OTP. Pressing OK, or Enter in the text box, copies the text into
 * the public otp field and ends the dialog with DialogResult.OK. Escape closes it with otp left as
 * "".
 */
namespace MelriZo.GP
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class FRM_OTP : Form
    {
        private Button Btn_OK;
        private IContainer components;
        private Label LBL_OTP;
        private TextBox TXT_OTP;
        public string otp = "";

        public FRM_OTP()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Setting DialogResult on a modal form closes it; the caller reads otp afterwards.
        /// </summary>
        private void Btn_OK_Click(object sender, EventArgs e)
        {
            this.otp = this.TXT_OTP.Text;
            base.DialogResult = DialogResult.OK;
        }

        private void FRM_OTP_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Enter goes through the same path as the OK button. Escape's Close ends a modal dialog
        /// with DialogResult.Cancel, so otp stays unchanged.
        /// </summary>
        private void TXT_OTP_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                this.Btn_OK_Click(this, new EventArgs());
            }
            if (e.KeyCode == Keys.Escape)
            {
                this.Close();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.LBL_OTP = new System.Windows.Forms.Label();
            this.Btn_OK = new System.Windows.Forms.Button();
            this.TXT_OTP = new System.Windows.Forms.TextBox();
            base.SuspendLayout();
            this.LBL_OTP.AutoSize = true;
            this.LBL_OTP.Location = new Point(0x1c, 0x18);
            this.LBL_OTP.Name = "LBL_OTP";
            this.LBL_OTP.Size = new Size(0x53, 14);
            this.LBL_OTP.TabIndex = 3;
            this.LBL_OTP.Text = "Enter OTP : ";
            this.Btn_OK.DialogResult = DialogResult.OK;
            this.Btn_OK.Location = new Point(0x54, 70);
            this.Btn_OK.Name = "Btn_OK";
            this.Btn_OK.Size = new Size(0x63, 0x19);
            this.Btn_OK.TabIndex = 2;
            this.Btn_OK.Text = "OK";
            this.Btn_OK.UseVisualStyleBackColor = true;
            this.Btn_OK.Click += new EventHandler(this.Btn_OK_Click);
            this.TXT_OTP.Location = new Point(0x74, 0x15);
            this.TXT_OTP.Name = "TXT_OTP";
            this.TXT_OTP.Size = new Size(100, 22);
            this.TXT_OTP.TabIndex = 1;
            this.TXT_OTP.KeyDown += new KeyEventHandler(this.TXT_OTP_KeyDown);
            base.AutoScaleDimensions = new SizeF(8f, 14f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(0x10e, 0x74);
            base.Controls.Add(this.TXT_OTP);
            base.Controls.Add(this.Btn_OK);
            base.Controls.Add(this.LBL_OTP);
            base.Font = new Font("Verdana", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
            base.Margin = new Padding(4, 3, 4, 3);
            base.Name = "FRM_OTP";
            base.ShowIcon = false;
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Enter OTP";
            base.Load += new EventHandler(this.FRM_OTP_Load);
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
