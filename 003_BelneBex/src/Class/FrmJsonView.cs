using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace BelneBex.Class
{
    /// <summary>
    /// Shows the sections of a return's JSON file, one table at a time: the section list picks
    /// the table, F6/F7 step to the next/previous section, Escape closes.
    /// </summary>
    public class FrmJsonView : Form
    {
        private readonly DataSet dsJson;
        protected ComboBox cmbSection;
        protected DataGridView dataGridView1;

        public FrmJsonView(string title, DataSet dsjson)
        {
            dsJson = dsjson;
            Text = title;
            dataGridView1 = Grid(this);
            dataGridView1.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            cmbSection = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
            Controls.Add(cmbSection);
            cmbSection.SelectedIndexChanged += (s, e) => RefreshData();
            KeyDown += FrmJsonView_KeyDown;
            if (dsJson != null)
            {
                foreach (DataTable dt in dsJson.Tables)
                    cmbSection.Items.Add(dt.TableName);
                if (cmbSection.Items.Count > 0)
                    cmbSection.SelectedIndex = 0;
            }
        }

        /// <summary>Sizes a viewer form and fills it with a read-only grid, which it returns.</summary>
        internal static DataGridView Grid(Form f)
        {
            f.Size = new Size(960, 420);
            f.StartPosition = FormStartPosition.CenterScreen;
            f.KeyPreview = true;
            DataGridView grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                ReadOnly = true,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                RowHeadersVisible = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.DisplayedCells
            };
            f.Controls.Add(grid);
            return grid;
        }

        private void RefreshData()
        {
            dataGridView1.DataSource = null;
            if (cmbSection.SelectedItem != null && dsJson.Tables.Contains(cmbSection.Text))
                dataGridView1.DataSource = dsJson.Tables[cmbSection.Text];
        }

        private void FrmJsonView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
                Close();
            else if (e.KeyCode == Keys.F6 && cmbSection.SelectedIndex + 1 < cmbSection.Items.Count)
                cmbSection.SelectedIndex++;
            else if (e.KeyCode == Keys.F7 && cmbSection.SelectedIndex > 0)
                cmbSection.SelectedIndex--;
        }
    }
}
