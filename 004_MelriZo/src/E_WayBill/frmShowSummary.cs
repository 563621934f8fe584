/*
 * Shows a DataTable passed to the constructor in a read-only grid and can save its rows to a text
 * file. Each row is written as one "Header = value" line per column, with a blank line after each
 * row. The file goes under the startup folder in EWayBill\Summary and is named from the current
 * time. Escape closes the form, which works from any control because the designer sets KeyPreview.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Data;
using BelneBex;

namespace MelriZo.E_WayBill
{
    public partial class frmShowSummary : Form
    {
        public frmShowSummary(DataTable dtSummary)
        {
            InitializeComponent();
            dgSummary.DataSource = dtSummary;
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                // CreateDirectory does nothing if the folder already exists, so it is safe to call
                // before every save.
                Directory.CreateDirectory(Path.Combine(Application.StartupPath, "EWayBill", "Summary"));
                // The name uses a 12-hour clock with no AM/PM, so saves twelve hours apart get the
                // same name. Because the writer opens in append mode, the later text is added to
                // the end of that file.
                string summaryFilePath = Path.Combine(Application.StartupPath, "EWayBill", "Summary", DateTime.Now.ToString("dd_MM_yyyy_hh_mm_ss") + ".txt");
                using (TextWriter writer = new StreamWriter(summaryFilePath, true))
                {
                    for (int i = 0; i < dgSummary.Rows.Count; i++)
                    {
                        for (int j = 0; j < dgSummary.Columns.Count; j++)
                        {
                            // Header text and cell value are read by the same index j, so the
                            // output follows the grid's current column order.
                            writer.Write(dgSummary.Columns[j].HeaderText + " = " + dgSummary.Rows[i].Cells[j].Value.ToString());
                            writer.WriteLine();
                        }
                        writer.WriteLine();
                    }
                }
                // The message is shown only after the writer is disposed, so the file is complete
                // at that point. Any failure is logged and reported instead.
                MessageBox.Show("File Saved." + "\n" + summaryFilePath, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                MessageBox.Show("Error while saving error summary.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void frmShowSummary_Load(object sender, EventArgs e)
        {
            try
            {
                // The guard covers a table with no columns, where Columns[0] would not exist.
                if (dgSummary.ColumnCount > 0)
                {
                    dgSummary.Columns[0].AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
        }

        private void frmShowSummary_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == System.Windows.Forms.Keys.Escape)
            {
                this.Close();
            }
        }
    }
}
