using System.Drawing;
using System.Windows.Forms;
using QRCoder;

namespace JalneLia
{
    /// <summary>The company's sync display id as a QR code, for the app to scan.</summary>
    public class frmQrCode : Form
    {
        private PictureBox picQr;

        public frmQrCode(string SyncDisplayID, string HeaderString = "")
        {
            Text = "QR Code";
            StartPosition = FormStartPosition.CenterScreen;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false; MinimizeBox = false;
            ClientSize = new Size(320, 350);
            Label lbl = new Label { Text = HeaderString, Dock = DockStyle.Top, Height = 30, TextAlign = ContentAlignment.MiddleCenter, Font = new Font(Font, FontStyle.Bold) };
            picQr = new PictureBox { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom, BackColor = Color.White };
            using (QRCodeGenerator gen = new QRCodeGenerator())
            using (QRCodeData data = gen.CreateQrCode(SyncDisplayID ?? "", QRCodeGenerator.ECCLevel.Q))
            using (QRCode qr = new QRCode(data))
            {
                picQr.Image = qr.GetGraphic(10);
            }
            Controls.Add(picQr);
            Controls.Add(lbl);
            KeyPreview = true;
            KeyDown += (s, e) => { if (e.KeyCode == Keys.Escape) { Close(); } };
        }
    }
}
