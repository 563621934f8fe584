using System;
using System.Drawing;
using System.Windows.Forms;

namespace MInstall.MWizard
{
    /// <summary>
    /// The setup program's message box: a heading in the message colour, the body, a line of bottom
    /// text, the icon and the buttons asked for. ShowMe returns the button pressed.
    /// </summary>
    public class FrmMsg : Form, IDisposable
    {
        private PictureBox picicon;
        private Label lblheading;
        private Label lblbody;
        private Label lblbottom;
        private FlowLayoutPanel pnlbuttons;

        public FrmMsg()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.picicon = new PictureBox();
            this.lblheading = new Label();
            this.lblbody = new Label();
            this.lblbottom = new Label();
            this.pnlbuttons = new FlowLayoutPanel();
            this.SuspendLayout();
            this.picicon.Location = new Point(12, 12);
            this.picicon.Size = new Size(32, 32);
            this.picicon.SizeMode = PictureBoxSizeMode.CenterImage;
            this.lblheading.Font = new Font("Verdana", 10f, FontStyle.Bold);
            this.lblheading.Location = new Point(56, 12);
            this.lblheading.Size = new Size(360, 22);
            this.lblbody.Font = new Font("Verdana", 9f);
            this.lblbody.Location = new Point(56, 40);
            this.lblbody.Size = new Size(360, 80);
            this.lblbottom.Font = new Font("Verdana", 8f, FontStyle.Italic);
            this.lblbottom.Location = new Point(56, 122);
            this.lblbottom.Size = new Size(360, 20);
            this.pnlbuttons.FlowDirection = FlowDirection.RightToLeft;
            this.pnlbuttons.Location = new Point(12, 148);
            this.pnlbuttons.Size = new Size(404, 34);
            this.ClientSize = new Size(428, 190);
            this.Controls.Add(this.picicon);
            this.Controls.Add(this.lblheading);
            this.Controls.Add(this.lblbody);
            this.Controls.Add(this.lblbottom);
            this.Controls.Add(this.pnlbuttons);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Name = "FrmMsg";
            this.ResumeLayout(false);
        }

        public DialogResult ShowMe(string title, string heading, string body, string bottomText, MessageBoxButtons btns, MessageBoxIcon icon, Color msgColor)
        {
            this.Text = title;
            this.lblheading.Text = heading;
            this.lblheading.ForeColor = msgColor;
            this.lblbody.Text = body;
            this.lblbottom.Text = bottomText;
            this.picicon.Image = GetIcon(icon);

            DialogResult[] results;
            switch (btns)
            {
                case MessageBoxButtons.OKCancel: results = new[] { DialogResult.OK, DialogResult.Cancel }; break;
                case MessageBoxButtons.AbortRetryIgnore: results = new[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore }; break;
                case MessageBoxButtons.YesNoCancel: results = new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel }; break;
                case MessageBoxButtons.YesNo: results = new[] { DialogResult.Yes, DialogResult.No }; break;
                case MessageBoxButtons.RetryCancel: results = new[] { DialogResult.Retry, DialogResult.Cancel }; break;
                default: results = new[] { DialogResult.OK }; break;
            }
            // right to left: the last button stands rightmost
            for (int i = results.Length - 1; i >= 0; i--)
            {
                Button btn = new Button();
                btn.Text = "&" + results[i];
                btn.DialogResult = results[i];
                btn.FlatStyle = FlatStyle.Flat;
                btn.Size = new Size(88, 27);
                this.pnlbuttons.Controls.Add(btn);
                if (results[i] == DialogResult.Cancel || results[i] == DialogResult.No || results.Length == 1)
                    this.CancelButton = btn;
            }
            this.AcceptButton = (IButtonControl)this.pnlbuttons.Controls[this.pnlbuttons.Controls.Count - 1];

            return this.ShowDialog();
        }

        private static Image GetIcon(MessageBoxIcon icon)
        {
            switch (icon)
            {
                case MessageBoxIcon.Error: return SystemIcons.Error.ToBitmap();
                case MessageBoxIcon.Warning: return SystemIcons.Warning.ToBitmap();
                case MessageBoxIcon.Question: return SystemIcons.Question.ToBitmap();
                case MessageBoxIcon.Information: return SystemIcons.Information.ToBitmap();
                default: return null;
            }
        }
    }
}
