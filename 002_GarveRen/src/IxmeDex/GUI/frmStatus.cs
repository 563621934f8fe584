using IxmeDex.Classes;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace IxmeDex.GUI
{
    /// <summary>
    /// The running sync's state: company, node, the last pass of each loop and the packets
    /// waiting; "Sync Now" forces a pass.
    /// </summary>
    public class frmStatus : Form
    {
        Label lblStatus;
        Button btnSync;
        Timer tmrRefresh;

        public frmStatus()
        {
            lblStatus = new Label { Dock = DockStyle.Fill, Font = new Font(FontFamily.GenericMonospace, 9f), Padding = new Padding(8) };
            btnSync = new Button { Text = "Sync Now", Width = 100 };
            btnSync.Click += (s, e) => { MR.ForceSync(); ShowStatus(); };
            DialogLayout.Lay(this, "frmStatus", "M-Sync Status", new Size(520, 330), lblStatus, null, btnSync);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            tmrRefresh = new Timer { Interval = 1000 };
            tmrRefresh.Tick += (s, e) => ShowStatus();
            Load += (s, e) => { ShowStatus(); tmrRefresh.Start(); };
            FormClosed += (s, e) => tmrRefresh.Stop();
        }

        static string Pass(SyncWorker w)
        {
            if (w == null)
                return "not started";
            return (w.IsRunning ? "working" : w.LastSync.HasValue ? w.LastSync.Value.ToString("dd/MM/yyyy HH:mm:ss") : "waiting") + "  " + w.LastMessage;
        }

        void ShowStatus()
        {
            SyncHandler sh = MR.sh;
            if (sh == null || sh._sSetup == null)
            {
                lblStatus.Text = "Sync is not running.";
                btnSync.Enabled = false;
                return;
            }
            SyncConfig sc = sh._sSetup;
            lblStatus.Text = string.Join(Environment.NewLine, new[] {
                "Company        : " + sc.CompanyName,
                "Year           : " + sc.CurrentYear,
                "Node ID        : " + sc.NodeID,
                "Sync ID        : " + sc.SyncID + "  (" + sc.SyncDisplayID + ")",
                "",
                "Export/Import  : " + Pass(sh.im),
                "Upload         : " + Pass(sh.um),
                "Download       : " + Pass(sh.dm),
                "",
                "To upload      : " + (sh.um != null ? sh.um.PendingCount : 0),
                "On the server  : " + (sh.dm != null ? sh.dm.ServerPendingCount : 0),
                "Last error     : " + GlobalClass.LastError });
        }
    }
}
