using IxmeDex.APIHandler;
using IxmeDex.Classes;
using IxmeDex.Models;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace IxmeDex.GUI
{
    /// <summary>
    /// Mode "IMPR": asks the other nodes, through the sync server, for a full export of the
    /// company's year, and shows whether such a request is open.
    /// </summary>
    public class frmExport : Form
    {
        readonly SyncConfig sc;
        readonly string mode;
        Label lblStatus;
        Button btnRequest;

        public frmExport(SyncConfig sc, string mode)
        {
            this.sc = sc;
            this.mode = mode;
            lblStatus = new Label { Name = "lblStatus", Dock = DockStyle.Fill, Padding = new Padding(8), TextAlign = ContentAlignment.MiddleLeft };
            btnRequest = new Button { Text = "Send Request", Width = 110 };
            btnRequest.Click += (s, e) => SendRequest();
            DialogLayout.Lay(this, "frmExport", "Full Data Request", new Size(440, 190), lblStatus, null, btnRequest);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            Load += (s, e) => ShowStatus(new UploadHandler().CheckFullImportIsRunning(Model(sc, mode == "IMPR" ? "R" : "")));
        }

        internal static MFullDataImport Model(SyncConfig sc, string request)
        {
            MFullDataImport m = new MFullDataImport();
            m.NodeID = sc.NodeID;
            m.SyncID = sc.SyncID;
            m.CompanyID = sc.CompanyID;
            m.YRNO = int.Parse(sc.CurrentYear);
            m.FullRequest = request;
            return m;
        }

        void ShowStatus(string state)
        {
            lblStatus.Text = sc.CompanyName + ", year " + sc.CurrentYear + Environment.NewLine +
                (state == "R" ? "A full data request is open." : state == "Y" ? "A full import is running." : "No full data request is open.");
        }

        void SendRequest()
        {
            string state = new UploadHandler().FullDataImportRequestStatus(Model(sc, mode == "IMPR" ? "R" : ""));
            if (state == "")
                MessageBox.Show("The request was not accepted. " + GlobalClass.LastError, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            ShowStatus(state);
        }
    }
}
