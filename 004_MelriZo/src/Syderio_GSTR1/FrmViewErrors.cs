using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace MelriZo.Syderio_GSTR1
{
    /// <summary>
    /// The rejected records of a GSTR-1 upload, one section at a time as FrmViewErrors2 shows
    /// GSTR-2's, with the section's counts and the export of all sections to Excel.
    /// </summary>
    public class FrmViewErrors : Form
    {
        protected DataSet dsGSTR1;
        protected ComboBox cmbSection = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 180 };
        protected Label lblCounts = new Label { AutoSize = true };
        protected DataGridView dataGridView1 = new DataGridView
        {
            Dock = DockStyle.Fill, AllowUserToAddRows = false, ReadOnly = true, RowHeadersVisible = false, BackgroundColor = Color.White,
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.DisplayedCells, SelectionMode = DataGridViewSelectionMode.FullRowSelect
        };
        protected FlowLayoutPanel panelTop = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 36 };

        public FrmViewErrors(DataSet dsjson) : this(dsjson, new[] { "B2B", "B2CL", "B2CS", "CDNR", "CDNUR", "EXP", "NIL", "AT", "DOCS", "HSN" })
        {
            Button btnExportToExcel = new Button { Text = "Export To Excel", AutoSize = true, FlatStyle = FlatStyle.Flat };
            btnExportToExcel.Click += btnExportToExcel_Click;
            panelTop.Controls.Add(btnExportToExcel);
        }

        protected FrmViewErrors(DataSet dsjson, string[] sections)
        {
            dsGSTR1 = dsjson;
            Text = "GSTR1 - View Error Data";
            ClientSize = new Size(980, 380);
            KeyPreview = true;
            KeyDown += (s, e) => { if (e.KeyCode == Keys.Escape) Close(); };
            panelTop.Controls.Add(new Label { Text = "GSTR1 Section:", AutoSize = true, Margin = new Padding(3, 8, 3, 3) });
            panelTop.Controls.Add(cmbSection);
            panelTop.Controls.Add(lblCounts);
            Controls.Add(dataGridView1);
            Controls.Add(panelTop);
            dataGridView1.DataBindingComplete += (s, e) =>
            {
                foreach (string count in new[] { "TotalRecordsCount", "ProcessedRecordscount", "ErrorRecordsCount" })
                    if (dataGridView1.Columns[count] != null)
                        dataGridView1.Columns[count].Visible = false;
                if (dataGridView1.Columns["Errormessage"] != null)
                {
                    dataGridView1.Columns["Errormessage"].DisplayIndex = 0;
                    dataGridView1.Columns["Errormessage"].DefaultCellStyle.ForeColor = Color.Red;
                }
            };
            cmbSection.Items.AddRange(sections);
            cmbSection.SelectedIndexChanged += (s, e) => RefreshData();
            if (cmbSection.Items.Count > 0)
                cmbSection.SelectedIndex = 0;
        }

        protected virtual void RefreshData()
        {
            dataGridView1.DataSource = null;
            lblCounts.Text = "Total Records : 0   No. of Records Uploaded : 0   No. of Errorneous Record : 0";
            if (!dsGSTR1.Tables.Contains(cmbSection.Text) || dsGSTR1.Tables[cmbSection.Text].Rows.Count == 0)
                return;
            DataTable dt = dsGSTR1.Tables[cmbSection.Text];
            dataGridView1.DataSource = dt;
            if (dt.Columns.Contains("TotalRecordsCount") && dt.Rows[0]["TotalRecordsCount"] != DBNull.Value)
                lblCounts.Text = string.Format("Total Records : {0}   No. of Records Uploaded : {1}   No. of Errorneous Record : {2}",
                    dt.Rows[0]["TotalRecordsCount"], dt.Rows[0]["ProcessedRecordscount"], dt.Rows[0]["ErrorRecordsCount"]);
        }

        private void btnExportToExcel_Click(object sender, EventArgs e)
        {
            SaveFileDialog dlgsave = new SaveFileDialog { Filter = "Excel File (*.xlsx)|*.xlsx" };
            if (dlgsave.ShowDialog() != DialogResult.OK)
                return;
            if (new SYDERIO_GSTR1ExportManager().Excel_Export_CreateExcel(dsGSTR1, dlgsave.FileName))
                MessageBox.Show("Error data exported successfully.", "Export Error Data", MessageBoxButtons.OK, MessageBoxIcon.Information);
            else
                MessageBox.Show("Error while exporting error data.", "Export Error Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    /// <summary>
    /// The error report of a GSTR-1 save through the taxpayer API: its Info table and each section
    /// that has rejected records.
    /// </summary>
    public class FrmViewErrors_syderio : FrmViewErrors
    {
        public FrmViewErrors_syderio(DataSet dsjson) : base(dsjson, dsjson.Tables.Cast<DataTable>().Select(t => t.TableName).ToArray())
        {
            Text = "GSTR1 - Error Report";
        }
    }
}
