using System;
using System.Data;
using System.Windows.Forms;
using LorbeDor.Class;

namespace LorbeDor
{
    /// <summary>
    /// Picks the voucher series (RKACCT92 prefix, FIELD02, by voucher type FIELD01) that an app
    /// user's orders take; receipt and bank series only for the salesman app's user file.
    /// </summary>
    public partial class frmVno : Form
    {
        string Companypath, tblFileName, AppName;
        DataRow userRow;
        DataTable dtAcc01;

        public frmVno(string _Companypath, string _tblFileName, ref DataRow _userRow, DataTable _dtAcc01, string _AppName)
        {
            InitializeComponent();
            Companypath = _Companypath;
            tblFileName = _tblFileName;
            userRow = _userRow;
            dtAcc01 = _dtAcc01;
            AppName = _AppName;
        }

        private void frmVno_Load(object sender, EventArgs e)
        {
            FillSeries(cmbOS, "OS", "OS_Vno");
            bool IsSales = tblFileName.Contains("SalesUser");
            lblCR.Visible = cmbCR.Visible = lblBR.Visible = cmbBR.Visible = IsSales;
            if (IsSales)
            {
                FillSeries(cmbCR, "CR", "CR_Vno");
                FillSeries(cmbBR, "BR", "BR_Vno");
            }
        }

        /// <summary>
        /// The first item is blank, for no series; the user's saved prefix is selected.
        /// </summary>
        private void FillSeries(ComboBox cmb, string VouType, string ColumnName)
        {
            cmb.Items.Clear();
            cmb.Items.Add("");
            if (dtAcc01 != null && dtAcc01.Columns.Contains("FIELD01"))
            {
                foreach (DataRow dr in dtAcc01.Select("FIELD01='" + VouType + "'"))
                {
                    cmb.Items.Add(dr["FIELD02"].ToString().Trim());
                }
            }
            string saved = userRow.Table.Columns.Contains(ColumnName) ? userRow[ColumnName].ToString().Trim() : "";
            cmb.SelectedIndex = Math.Max(0, cmb.Items.IndexOf(saved));
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            string os = cmbOS.Text.Trim(), cr = cmbCR.Visible ? cmbCR.Text.Trim() : "", br = cmbBR.Visible ? cmbBR.Text.Trim() : "";
            if (GlobalClass.WritespecificUserDetail(Companypath, tblFileName, userRow["FIELD09"].ToString(), os, cr, br))
            {
                MessageBox.Show("Voucher series saved.", "Mobile Sync", MessageBoxButtons.OK, MessageBoxIcon.Information);
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            else
            {
                MessageBox.Show("Voucher series not saved.", "Mobile Sync", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }
    }
}
