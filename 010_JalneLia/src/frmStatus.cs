using System;
using System.Drawing;
using System.Windows.Forms;

namespace JalneLia
{
    /// <summary>
    /// State of the running sync: web (last sync, interval, progress of the upload loop) and
    /// Wi-Fi (listening or not). forServer shows it for a company started by the X members.
    /// </summary>
    public class frmStatus : Form
    {
        private msyncMain objMSync;
        private bool forServer;
        private Label lblStatus;
        private Timer tmr;

        public frmStatus(msyncMain _objMSync, bool _forServer)
        {
            objMSync = _objMSync;
            forServer = _forServer;
            Name = "frmStatus";
            Text = "Synchronisation Status";
            StartPosition = FormStartPosition.CenterScreen;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false; MinimizeBox = false;
            ClientSize = new Size(380, 220);
            lblStatus = new Label { Dock = DockStyle.Fill, Padding = new Padding(10), Font = new Font(FontFamily.GenericMonospace, 9) };
            Controls.Add(lblStatus);
            tmr = new Timer { Interval = 1000 };
            tmr.Tick += (s, e) => ShowStatus();
            Load += (s, e) => { ShowStatus(); tmr.Start(); };
            FormClosed += (s, e) => tmr.Stop();
            KeyPreview = true;
            KeyDown += (s, e) => { if (e.KeyCode == Keys.Escape) { Close(); } };
        }

        private void ShowStatus()
        {
            string txt = "";
            if (objMSync.shWeb != null && objMSync.shWeb._sSetup != null)
            {
                Class.SyncConfig sc = objMSync.shWeb._sSetup;
                txt += "Company    : " + sc.CompanyName + Environment.NewLine;
                txt += "Year       : " + sc.CurrentYear + Environment.NewLine;
                txt += "Web Sync   : " + (objMSync.shWeb.um != null && objMSync.shWeb.um.IsRunning ? "Running" : "Stopped") + Environment.NewLine;
                txt += "Interval   : " + sc.SyncInterval + " Min." + Environment.NewLine;
                if (objMSync.shWeb.um != null && objMSync.shWeb.um.LastSync != null)
                {
                    txt += "Last Sync  : " + objMSync.shWeb.um.LastSync.Value.ToString("dd/MM/yyyy HH:mm:ss") + Environment.NewLine;
                }
                txt += "Activity   : " + objMSync.ProgressActivity + " " + objMSync.ProgressPacket + " " + objMSync.ProgressPersentage + "%" + Environment.NewLine;
            }
            else { txt += "Web Sync   : Not Started" + Environment.NewLine; }
            txt += "Wi-Fi Sync : " + (objMSync.shWifi != null && objMSync.shWifi.wfm != null && objMSync.shWifi.wfm.IsRunning ? "Running" : "Not Started") + Environment.NewLine;
            if (forServer) { txt += "Mode       : Server" + Environment.NewLine; }
            lblStatus.Text = txt;
        }
    }
}
