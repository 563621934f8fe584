using WifiSetup = ElbeTor.WifiSetup;
using System;
using System.Drawing;
using System.Windows.Forms;
using JalneLia.Class;

namespace JalneLia
{
    /// <summary>
    /// Asks whether a phone that is not known yet may register for Wi-Fi sync. cmdPayload is the
    /// REGISTER line's data, "name~C~mobile~C~device id". Allowing adds the user to the Wi-Fi
    /// users (asking before each sync until its rights are set).
    /// </summary>
    public class FrmNewRequest : Form
    {
        private string userName = "", mobile = "", deviceId = "";
        private WifiSetup wfSetup;

        public FrmNewRequest(string cmdPayload, SyncConfig sConfig, WifiSetup _wfSetup)
        {
            wfSetup = _wfSetup;
            string[] p = (cmdPayload ?? "").Split(new string[] { "~C~" }, StringSplitOptions.None);
            if (p.Length > 0) { userName = p[0]; }
            if (p.Length > 1) { mobile = p[1]; }
            if (p.Length > 2) { deviceId = p[2]; }
            Text = "New Sync Request";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.Manual;
            ClientSize = new Size(300, 130);
            Controls.Add(new Label { Text = "Company : " + sConfig.CompanyName + Environment.NewLine + "User : " + userName + Environment.NewLine + "Mobile : " + mobile + Environment.NewLine + "wants to register for Wi-Fi sync.", Location = new Point(10, 10), Size = new Size(280, 70) });
            Button btnAllow = new Button { Text = "&Allow", Location = new Point(120, 95), Width = 80 };
            Button btnDeny = new Button { Text = "&Deny", Location = new Point(210, 95), Width = 80, DialogResult = DialogResult.Cancel };
            Controls.Add(btnAllow); Controls.Add(btnDeny);
            CancelButton = btnDeny;
            btnAllow.Click += (s, e) =>
            {
                if (!wfSetup.UserExist(deviceId))
                {
                    if (!wfSetup.xmldata.Tables.Contains("User"))
                    {
                        System.Data.DataTable dt = wfSetup.xmldata.Tables.Add("User");
                        foreach (string c in new string[] { "Uname", "Mobile", "Imei", "Allow", "Mode" }) { dt.Columns.Add(c); }
                    }
                    wfSetup.xmldata.Tables["User"].Rows.Add(userName, mobile, deviceId, "", "M");
                    wfSetup.WriteXML();
                }
                wfSetup.SetSyncUser(deviceId, userName);
                wfSetup.SetSyncMobile(deviceId, mobile);
                DialogResult = DialogResult.OK;
                Close();
            };
        }
    }
}
