using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using LorbeDor.Class;

namespace LorbeDor
{
    /// <summary>
    /// Copies one user's product or account selection (table AppName + "P_" + node id in
    /// AndrProd.Mir / AndrAcct.Mir) to the users ticked in the rights grid, and queues the
    /// matching request for them. Tag "PRODUCT" or "ACCOUNT" is set by the caller.
    /// </summary>
    public partial class frmCopy : Form
    {
        DbHandler dbh;
        string CurrentYear, FileName, AppName;
        DataTable dtUser;
        DataRow[] fullReqRow;
        DataSet dsSource;

        public frmCopy(ref DbHandler _dbh, string _CurrentYear, DataTable _dtUser, DataRow[] _fullReqRow, string _FileName, string _AppName)
        {
            InitializeComponent();
            dbh = _dbh;
            CurrentYear = _CurrentYear;
            dtUser = _dtUser;
            fullReqRow = _fullReqRow;
            FileName = _FileName;
            AppName = _AppName;
        }

        private void frmCopy_Load(object sender, EventArgs e)
        {
            dsSource = GlobalClass.DecryptSourceFile(dbh.dbPath, FileName);

            // Only users that have a stored selection can be copied from.
            DataTable dtSource = new DataTable();
            dtSource.Columns.Add("FIELD09");
            dtSource.Columns.Add("FIELD04");
            foreach (DataRow dr in dtUser.Rows)
            {
                if (dsSource.Tables.Contains(AppName + "P_" + dr["FIELD09"].ToString()))
                {
                    dtSource.Rows.Add(dr["FIELD09"].ToString(), dr["FIELD04"].ToString());
                }
            }
            cmbSource.DataSource = dtSource;
            cmbSource.DisplayMember = "FIELD04";
            cmbSource.ValueMember = "FIELD09";

            DataTable dtTarget = new DataTable();
            dtTarget.Columns.Add("FIELD09");
            dtTarget.Columns.Add("FIELD04");
            dtTarget.Columns.Add("FIELD03");
            foreach (DataRow dr in fullReqRow)
            {
                dtTarget.Rows.Add(dr["FIELD09"].ToString(), dr["FIELD04"].ToString(), dr["FIELD03"].ToString());
            }
            dgvTarget.DataSource = dtTarget;
            dgvTarget.Columns["FIELD09"].Visible = false;
            dgvTarget.Columns["FIELD04"].HeaderText = "User Name";
            dgvTarget.Columns["FIELD03"].HeaderText = "Mobile No.";
        }

        private void btnCopy_Click(object sender, EventArgs e)
        {
            if (cmbSource.SelectedValue == null)
            {
                MessageBox.Show("No user with a saved selection found.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            string SourceNode = cmbSource.SelectedValue.ToString();
            DataTable dtSrc = dsSource.Tables[AppName + "P_" + SourceNode];
            List<string> Nodes = new List<string>();
            foreach (DataRow dr in fullReqRow)
            {
                string node = dr["FIELD09"].ToString();
                if (node == SourceNode) continue;
                string TBLName = AppName + "P_" + node;
                if (dsSource.Tables.Contains(TBLName))
                {
                    dsSource.Tables.Remove(TBLName);
                }
                DataTable dt = dtSrc.Copy();
                dt.TableName = TBLName;
                dsSource.Tables.Add(dt);
                Nodes.Add(node);
            }
            if (Nodes.Count == 0)
            {
                MessageBox.Show("Please Selection Approve User(s).", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            GlobalClass.EncryptSourceFile(dbh.dbPath, FileName, dsSource);

            bool IsProduct = Convert.ToString(this.Tag) == "PRODUCT";
            foreach (string node in Nodes)
            {
                if (IsProduct)
                    dbh.InsertANDR02Request("RKACCM21", "A", "S", CurrentYear, node, "", AppName, "PROD");
                else
                    dbh.InsertANDR02Request("RKACCM01", "A", "S", CurrentYear, node, "", AppName, "ACCT");
            }
            MessageBox.Show((IsProduct ? "Product" : "Account") + " selection copied.", Text);
            this.Close();
        }
    }
}
