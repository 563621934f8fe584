using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace JalneLia
{
    /// <summary>
    /// Registers this installation (node) for the mobile sync: the channels used (file, web,
    /// Wi-Fi), the machine that runs the sync and its interval, written to sdata\Msync.config.
    /// An installation registered before keeps its node id; a new one gets one. The free
    /// registration has no web sync.
    /// </summary>
    public class frmSoftwareSetup : Form
    {
        private string customerID;
        private bool isFree;
        private CheckBox chkFile, chkWeb, chkWifi;
        private TextBox txtServer;
        private NumericUpDown numInterval;
        private Button btnSave, btnCancel;
        private Class.SyncConfig sCfg = new Class.SyncConfig();

        public frmSoftwareSetup(string custID, bool free)
        {
            customerID = custID;
            isFree = free;
            Text = "Android/IOS Sync Setup";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false; MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(330, 210);
            Controls.Add(new Label { Text = "Customer ID : " + custID, Location = new Point(12, 12), AutoSize = true });
            chkFile = new CheckBox { Text = "File Sync", Location = new Point(12, 40), AutoSize = true };
            chkWeb = new CheckBox { Text = "Web Sync", Location = new Point(112, 40), AutoSize = true, Enabled = !free };
            chkWifi = new CheckBox { Text = "Wi-Fi Sync", Location = new Point(212, 40), AutoSize = true };
            Controls.Add(new Label { Text = "Sync Server", Location = new Point(12, 78), AutoSize = true });
            txtServer = new TextBox { Location = new Point(112, 75), Width = 200 };
            Controls.Add(new Label { Text = "Interval (Min.)", Location = new Point(12, 112), AutoSize = true });
            numInterval = new NumericUpDown { Location = new Point(112, 109), Width = 80, Minimum = 1, Maximum = 1440, Value = 5 };
            btnSave = new Button { Text = "&Save", Location = new Point(146, 160), Width = 80 };
            btnCancel = new Button { Text = "&Cancel", Location = new Point(232, 160), Width = 80, DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { chkFile, chkWeb, chkWifi, txtServer, numInterval, btnSave, btnCancel });
            AcceptButton = btnSave; CancelButton = btnCancel;
            btnSave.Click += btnSave_Click;
            Load += frmSoftwareSetup_Load;
        }

        private void frmSoftwareSetup_Load(object sender, EventArgs e)
        {
            sCfg.ReadConfig(MR.objSyncMain.miraclePath, "", "");
            txtServer.Text = GlobalClass.IsBlankEmptyNull(sCfg.SyncServer) ? Environment.MachineName : sCfg.SyncServer;
            chkFile.Checked = sCfg.SFile;
            chkWeb.Checked = sCfg.SWeb && !isFree;
            chkWifi.Checked = sCfg.SWifi;
            if (sCfg.SyncInterval > 0) { numInterval.Value = Math.Min(numInterval.Maximum, sCfg.SyncInterval); }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            if (GlobalClass.IsBlankEmptyNull(txtServer.Text))
            {
                MessageBox.Show("Please enter sync server.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            DataTable dtSoft = new DataTable("SoftwareSetup");
            foreach (string c in new string[] { "CustomerID", "NodeID", "SFile", "SWeb", "SWifi", "SyncServer", "SyncInterval" }) { dtSoft.Columns.Add(c); }
            string nodeID = sCfg.SoftwareSetupFileExists && !GlobalClass.IsBlankEmptyNull(sCfg.NodeID) ? sCfg.NodeID : Guid.NewGuid().ToString("N").ToUpper();
            dtSoft.Rows.Add(customerID.Replace("'", "").Trim(), nodeID, chkFile.Checked ? "1" : "0", chkWeb.Checked && !isFree ? "1" : "0",
                chkWifi.Checked ? "1" : "0", txtServer.Text.Replace("'", "").Trim(), numInterval.Value.ToString());
            dtSoft.AcceptChanges();
            string sdata = Path.Combine(MR.objSyncMain.miraclePath, "sdata");
            if (File.Exists(Path.Combine(sdata, "Msync.config"))) { File.Delete(Path.Combine(sdata, "Msync.config")); }
            sCfg.WriteConfig(sdata, dtSoft);
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
