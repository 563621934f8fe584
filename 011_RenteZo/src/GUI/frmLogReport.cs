using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace RenteZo.GUI
{
    /// <summary>
    /// Shows the table of ReportHandler: one row per label (clPropName) and one column per saved
    /// version; "G" rows are grey group captions and values differing from compareVersion are red.
    /// </summary>
    public class frmLogReport : Form
    {
        private DataGridView dgvLog;

        public frmLogReport(DataTable dt, int maxVersion, int compareVersion)
        {
            dgvLog = new DataGridView();
            dgvLog.Dock = DockStyle.Fill;
            dgvLog.AllowUserToAddRows = false;
            dgvLog.ReadOnly = true;
            dgvLog.RowHeadersVisible = false;
            dgvLog.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            dgvLog.Columns.Add("clPropName", "Particulars");
            foreach (DataColumn col in dt.Columns)
            {
                if (col.ColumnName != "clPropName" && col.ColumnName != "rowType")
                    dgvLog.Columns.Add(col.ColumnName, "Version : " + col.ColumnName);
            }
            foreach (DataRow row in dt.Rows)
            {
                DataGridViewRow dgvRow = dgvLog.Rows[dgvLog.Rows.Add()];
                dgvRow.Cells["clPropName"].Value = row["clPropName"];
                foreach (DataGridViewColumn col in dgvLog.Columns)
                {
                    if (col.Name == "clPropName")
                        continue;
                    dgvRow.Cells[col.Name].Value = row[col.Name];
                    if (dt.Columns.Contains(compareVersion.ToString()) && Convert.ToString(row[col.Name]) != Convert.ToString(row[compareVersion.ToString()]))
                        dgvRow.Cells[col.Name].Style.ForeColor = Color.Red;
                }
                if (Convert.ToString(row["rowType"]) == "G")
                {
                    dgvRow.DefaultCellStyle.BackColor = Color.LightGray;
                    dgvRow.DefaultCellStyle.Font = new Font(dgvLog.Font, FontStyle.Bold);
                }
            }
            ClientSize = new Size(792, 560);
            Controls.Add(dgvLog);
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Audit Trail - Version : " + maxVersion.ToString();
        }
    }
}
