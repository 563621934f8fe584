using IxmeDex.APIHandler;
using IxmeDex.Classes;
using IxmeDex.Models;
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace IxmeDex.GUI
{
    /// <summary>
    /// Node security: the nodes that sync the company, with their rights; the main node allows
    /// ("A") or denies ("D") a node.
    /// </summary>
    public class frmSecuritySetup : Form
    {
        readonly int nodeID, syncID, companyID;
        readonly bool canSetNodeAuth;
        DataGridView dgvNodes;
        Button btnAllow, btnDeny;
        Label lblInfo;

        public frmSecuritySetup(int nodeID, int syncID, int companyID, bool canSetNodeAuth, string companyPath, string password)
        {
            this.nodeID = nodeID;
            this.syncID = syncID;
            this.companyID = companyID;
            this.canSetNodeAuth = canSetNodeAuth;

            lblInfo = new Label { Dock = DockStyle.Top, Height = 28, Text = "Nodes of " + companyPath, TextAlign = ContentAlignment.MiddleLeft, Padding = new Padding(6, 0, 0, 0) };
            dgvNodes = new DataGridView { Name = "dgvNodes", Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect, MultiSelect = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill };
            btnAllow = new Button { Text = "Allow", Width = 90, Enabled = canSetNodeAuth };
            btnDeny = new Button { Text = "Deny", Width = 90, Enabled = canSetNodeAuth };
            btnAllow.Click += (s, e) => SetRights("A");
            btnDeny.Click += (s, e) => SetRights("D");
            DialogLayout.Lay(this, "frmSecuritySetup", "Node Security", new Size(560, 320), dgvNodes, lblInfo, btnAllow, btnDeny);
            Load += (s, e) => LoadNodes();
        }

        void LoadNodes()
        {
            DataTable dt = new CompanyHandler().GetNodes(syncID.ToString()) ?? new DataTable();
            dgvNodes.DataSource = dt;
        }

        /// <summary>
        /// Sets the rights of the selected node; a node's own rights stay as they are.
        /// </summary>
        void SetRights(string status)
        {
            if (!canSetNodeAuth || dgvNodes.CurrentRow == null)
                return;
            DataRowView row = dgvNodes.CurrentRow.DataBoundItem as DataRowView;
            if (row == null)
                return;
            int uNodeID = Convert.ToInt32(row["NodeID"]);
            if (uNodeID == nodeID)
            {
                MessageBox.Show("The main node's own rights can not be changed.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            NSetRights model = new NSetRights();
            model.NodeID = nodeID;
            model.SyncID = syncID;
            model.CompanyID = companyID;
            model.UNodeID = uNodeID;
            model.UCompanyID = Convert.ToInt32(row["CompanyID"]);
            model.Status = status;
            string error = new CompanyHandler().SetNodeRights(model);
            if (!string.IsNullOrEmpty(error))
                MessageBox.Show(error, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            LoadNodes();
        }
    }
}
