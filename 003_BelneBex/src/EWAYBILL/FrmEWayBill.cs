using System.Data;
using System.Windows.Forms;

namespace BelneBex.EWAYBILL
{
    /// <summary>
    /// A grid of one table: the bills of an e-way bill JSON, or a list of errors (MR.DisplayError).
    /// The grid's columns exist once the form is built, so callers may set their headers.
    /// </summary>
    public class FrmEWayBill : Form
    {
        public DataGridView dataGridView1;

        public FrmEWayBill(DataTable dt)
        {
            dataGridView1 = Class.FrmJsonView.Grid(this);
            // The columns are made here from the table rather than generated on binding, which
            // may make them again when the form is shown and lose the headers callers set.
            dataGridView1.AutoGenerateColumns = false;
            foreach (DataColumn dc in dt.Columns)
            {
                dataGridView1.Columns.Add(new DataGridViewTextBoxColumn { Name = dc.ColumnName, HeaderText = dc.ColumnName, DataPropertyName = dc.ColumnName });
            }
            dataGridView1.DataSource = dt;
            // A sizing mode set on the grid afterwards (MR.DisplayError fills the width) is handed
            // to these columns too.
            dataGridView1.AutoSizeColumnsModeChanged += (s, e) =>
            {
                foreach (DataGridViewColumn column in dataGridView1.Columns)
                    column.AutoSizeMode = (DataGridViewAutoSizeColumnMode)dataGridView1.AutoSizeColumnsMode;
            };
            KeyDown += (s, e) => { if (e.KeyCode == Keys.Escape) Close(); };
        }
    }
}
