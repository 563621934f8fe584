using WifiSetup = ElbeTor.WifiSetup;
using System.Drawing;
using System.Windows.Forms;
using JalneLia.Class;

namespace JalneLia
{
    /// <summary>Asks whether a registered Wi-Fi user who syncs with permission may sync now.</summary>
    public class Frmnewsyncreq : Form
    {
        public Frmnewsyncreq(string userId, SyncConfig sConfig, WifiSetup wfSetup)
        {
            Text = "Sync Request";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.Manual;
            ClientSize = new Size(300, 110);
            Controls.Add(new Label { Text = wfSetup.GetSyncUser(userId) + " (" + wfSetup.GetSyncMobile(userId) + ")" + System.Environment.NewLine + "wants to sync " + sConfig.CompanyName + ".", Location = new Point(10, 10), Size = new Size(280, 50) });
            Button btnAllow = new Button { Text = "&Allow", Location = new Point(120, 75), Width = 80, DialogResult = DialogResult.OK };
            Button btnDeny = new Button { Text = "&Deny", Location = new Point(210, 75), Width = 80, DialogResult = DialogResult.Cancel };
            Controls.Add(btnAllow); Controls.Add(btnDeny);
            AcceptButton = btnAllow; CancelButton = btnDeny;
        }
    }
}
