using RenteZo.ModelClass;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace RenteZo.GUI
{
    /// <summary>
    /// Shows the comparison table of ReportHandlerV1: the older version (minVersion) on the left,
    /// the newer one (maxVersion) on the right, changed values in red, with export to Excel.
    /// </summary>
    public class frmLogReportV1 : Form
    {
        private DataTable dtLog;
        private int maxVersion;
        private int minVersion;
        private Dictionary<int, VoucherModel> dictLog;
        private Parameters objParameters;

        private Label lblMinVersion;
        private Label lblMaxVersion;
        private DataGridView dgvLog;
        private Button btnExport;
        private Button btnClose;

        public frmLogReportV1(DataTable dtLog, int maxVersion, int minVersion, Dictionary<int, VoucherModel> dictLog, Parameters objParameters)
        {
            this.dtLog = dtLog;
            this.maxVersion = maxVersion;
            this.minVersion = minVersion;
            this.dictLog = dictLog;
            this.objParameters = objParameters;
            InitializeComponent();
            FillHeaders();
            FillData();
        }

        private void InitializeComponent()
        {
            lblMinVersion = new Label();
            lblMaxVersion = new Label();
            dgvLog = new DataGridView();
            btnExport = new Button();
            btnClose = new Button();

            lblMinVersion.Location = new Point(12, 9);
            lblMinVersion.Size = new Size(380, 100);
            lblMinVersion.BackColor = Color.FromArgb(248, 203, 173);

            lblMaxVersion.Location = new Point(400, 9);
            lblMaxVersion.Size = new Size(380, 100);
            lblMaxVersion.BackColor = Color.FromArgb(248, 203, 173);

            dgvLog.Location = new Point(12, 115);
            dgvLog.Size = new Size(768, 400);
            dgvLog.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            dgvLog.AllowUserToAddRows = false;
            dgvLog.AllowUserToDeleteRows = false;
            dgvLog.ReadOnly = true;
            dgvLog.RowHeadersVisible = false;
            dgvLog.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dgvLog.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            dgvLog.Columns.Add("colP1", "Particulars");
            dgvLog.Columns.Add("colMin", "Value");
            dgvLog.Columns.Add("colP2", "Particulars");
            dgvLog.Columns.Add("colMax", "Value");

            btnExport.Text = "Export";
            btnExport.Location = new Point(624, 525);
            btnExport.Size = new Size(75, 25);
            btnExport.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnExport.Click += btnExport_Click;

            btnClose.Text = "Close";
            btnClose.Location = new Point(705, 525);
            btnClose.Size = new Size(75, 25);
            btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnClose.Click += (s, e) => Close();

            ClientSize = new Size(792, 560);
            Controls.Add(lblMinVersion);
            Controls.Add(lblMaxVersion);
            Controls.Add(dgvLog);
            Controls.Add(btnExport);
            Controls.Add(btnClose);
            CancelButton = btnClose;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Audit Trail";
            Shown += (s, e) => dgvLog.ClearSelection();
        }

        /// <summary>
        /// The same header block as the Excel export: date time, voucher type, action, user, source
        /// and system of each version.
        /// </summary>
        private void FillHeaders()
        {
            lblMinVersion.Text = GetHeaderText(minVersion);
            lblMaxVersion.Text = GetHeaderText(maxVersion);
        }

        private string GetHeaderText(int version)
        {
            string text = "Version : " + version.ToString();
            if (version != 0 && dictLog.ContainsKey(version))
            {
                VoucherModel objVoucher = dictLog[version];
                text += Environment.NewLine + "Date Time : " + objVoucher.logDateTime
                      + Environment.NewLine + "Voucher Type : " + objVoucher.vouDescription
                      + Environment.NewLine + "Action : " + objVoucher.action
                      + Environment.NewLine + "User Name : " + objVoucher.userName
                      + Environment.NewLine + "Source : " + GlobalClass.GetVoucherSourceDescription(objVoucher.vouSource)
                      + Environment.NewLine + "System Info : " + objVoucher.systemName;
            }
            return text;
        }

        /// <summary>
        /// rowType "G" rows are grey bands, "B" and "F" rows bold; a newer value that differs from
        /// the older one is red, as in the export.
        /// </summary>
        private void FillData()
        {
            Font boldFont = new Font(dgvLog.Font, FontStyle.Bold);
            foreach (DataRow row in dtLog.Rows)
            {
                int rowId = dgvLog.Rows.Add(row["p1"], row[minVersion.ToString()], row["p2"], row[maxVersion.ToString()]);
                DataGridViewRow dgvRow = dgvLog.Rows[rowId];
                string rowType = Convert.ToString(row["rowType"]);
                if (rowType == "G")
                {
                    dgvRow.DefaultCellStyle.BackColor = Color.LightGray;
                    dgvRow.DefaultCellStyle.Font = boldFont;
                }
                else if (rowType == "B" || rowType == "F")
                {
                    dgvRow.DefaultCellStyle.Font = boldFont;
                }
                if (minVersion > 0 && maxVersion > 0 && Convert.ToString(row[minVersion.ToString()]) != Convert.ToString(row[maxVersion.ToString()]))
                {
                    dgvRow.Cells["colMax"].Style.ForeColor = Color.Red;
                }
            }
        }

        private void btnExport_Click(object sender, EventArgs e)
        {
            try
            {
                ExcelExportHandler objExport = new ExcelExportHandler(dtLog, maxVersion, minVersion, dictLog, objParameters.ExportPath);
                objExport.Export();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Audit Trail", MessageBoxButtons.OK, MessageBoxIcon.Error);
                GlobalClass.WriteLog(ex);
            }
        }
    }
}
