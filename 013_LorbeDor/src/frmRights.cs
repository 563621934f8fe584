using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using LorbeDor.Class;

namespace LorbeDor
{
    /// <summary>
    /// Edits one app user's rights: status, linked account (consumer app) and the rights rows
    /// (RID, isRights) that GetAppRights returned for that user. The rows shown are sent to the
    /// server as "RID:isRights" pairs, e.g. "6:1,9:0"; rights not shown stay as they are.
    /// </summary>
    public partial class frmRights : Form
    {
        string Companypath, NodeId, SyncId, CurrentYear, AppName;
        bool OrderRequired, GE000132;
        DataRow[] userRow;
        DataTable dtM01;
        DataTable dtRights = new DataTable();
        APIHandler.UserRights ch;

        public frmRights(string _Companypath, string _NodeId, string _SyncId, string _CurrentYear, bool _OrderRequired, bool _GE000132, ref DataRow[] _userRow, DataTable _dtM01, string _AppName)
        {
            InitializeComponent();
            Companypath = _Companypath;
            NodeId = _NodeId;
            SyncId = _SyncId;
            CurrentYear = _CurrentYear;
            OrderRequired = _OrderRequired;
            GE000132 = _GE000132;
            userRow = _userRow;
            dtM01 = _dtM01;
            AppName = _AppName;
            ch = new APIHandler.UserRights();
            ch.CmpPath = Companypath;
        }

        private void frmRights_Load(object sender, EventArgs e)
        {
            lblUser.Text = userRow[0]["FIELD04"].ToString() + " (" + userRow[0]["FIELD03"].ToString() + ")";

            DataTable dtStatus = new DataTable();
            dtStatus.Columns.Add("StatusID");
            dtStatus.Columns.Add("StatusName");
            dtStatus.Rows.Add("A", "Approved");
            dtStatus.Rows.Add("S", "Suspend");
            dtStatus.Rows.Add("P", "Pending");
            cmbStatus.DataSource = dtStatus;
            cmbStatus.DisplayMember = "StatusName";
            cmbStatus.ValueMember = "StatusID";
            cmbStatus.SelectedValue = userRow[0]["STATUS"].ToString();

            // Only the consumer app links a user to a party account.
            lblAccount.Visible = cmbAccount.Visible = AppName == "C" && dtM01 != null;
            if (cmbAccount.Visible)
            {
                cmbAccount.DataSource = dtM01;
                cmbAccount.DisplayMember = "FIELD02";
                cmbAccount.ValueMember = "FIELD01";
                cmbAccount.SelectedValue = userRow[0]["FIELD06"].ToString();
            }

            bool hasName = userRow[0].Table.Columns.Contains("RNAME");
            dtRights.Columns.Add("IsRights", typeof(bool));
            dtRights.Columns.Add("RID");
            if (hasName) dtRights.Columns.Add("RNAME");
            foreach (DataRow dr in userRow)
            {
                DataRow nr = dtRights.NewRow();
                nr["IsRights"] = dr["ISRIGHTS"].ToString() == "1" || dr["ISRIGHTS"].ToString().ToLower() == "true";
                nr["RID"] = dr["RID"].ToString();
                if (hasName) nr["RNAME"] = dr["RNAME"].ToString();
                dtRights.Rows.Add(nr);
            }
            dgvRights.DataSource = dtRights;
            dgvRights.Columns["IsRights"].HeaderText = "";
            dgvRights.Columns["IsRights"].FillWeight = 15;
            dgvRights.Columns["RID"].ReadOnly = true;
            dgvRights.Columns["RID"].FillWeight = 20;
            if (hasName)
            {
                dgvRights.Columns["RNAME"].HeaderText = "Rights";
                dgvRights.Columns["RNAME"].ReadOnly = true;
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            dgvRights.EndEdit();
            Model.SetRights sr = new Model.SetRights();
            sr.SyncId = SyncId;
            sr.NodeId = NodeId;
            sr.Status = cmbStatus.SelectedValue.ToString();
            sr.UserNodeId = userRow[0]["FIELD09"].ToString();
            sr.UserRights = string.Join(",", dtRights.AsEnumerable().Select(r => r["RID"].ToString() + ":" + (r.Field<bool>("IsRights") ? "1" : "0")));
            sr.AccountCode = cmbAccount.Visible && cmbAccount.SelectedValue != null ? cmbAccount.SelectedValue.ToString() : "";
            sr.AccountName = cmbAccount.Visible ? cmbAccount.Text : "";

            bool saved = false;
            using (frmWait f = new frmWait("Please Wait...", "", () =>
            {
                saved = AppName == "C" ? ch.SetRights(sr) : ch.SetAppRights(sr);
            }))
            {
                f.ShowDialog();
            }
            if (saved)
            {
                foreach (DataRow dr in userRow)
                {
                    dr["STATUS"] = sr.Status;
                    bool granted = dtRights.Select("RID='" + dr["RID"].ToString() + "' AND IsRights = true").Length > 0;
                    dr["ISRIGHTS"] = dr.Table.Columns["ISRIGHTS"].DataType == typeof(bool) ? (object)granted : (granted ? 1 : 0);
                }
                MessageBox.Show("User rights saved.", "Mobile Sync", MessageBoxButtons.OK, MessageBoxIcon.Information);
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            else if (AppName == "C")
            {
                MessageBox.Show("User rights not saved.", "Mobile Sync", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }
    }
}
