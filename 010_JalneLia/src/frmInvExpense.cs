using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using JalneLia.Class;

namespace JalneLia
{
    /// <summary>
    /// Chooses the invoice types and expense accounts the apps may use. The chosen rows are kept
    /// encrypted in the year folder (RKACCM45I.Xls, table RKACCM45I, and RKACCM45E.Xls, table
    /// RKACCM45E), where the packet structure reads them, and a request to send them is queued.
    /// </summary>
    public class frmInvExpense : Form
    {
        private SyncConfig sConfig;
        private DataGridView dgInvoice, dgExpense;
        private Button btnSave, btnCancel;

        public frmInvExpense(SyncConfig _sConfig)
        {
            sConfig = _sConfig;
            Text = "Invoice Type / Expense";
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(620, 460);
            dgInvoice = Grid(new Point(10, 30));
            dgExpense = Grid(new Point(10, 230));
            Controls.Add(new Label { Text = "Invoice Type", Location = new Point(10, 10), AutoSize = true });
            Controls.Add(new Label { Text = "Expense", Location = new Point(10, 210), AutoSize = true });
            btnSave = new Button { Text = "&Save", Location = new Point(440, 425), Width = 80 };
            btnCancel = new Button { Text = "&Cancel", Location = new Point(530, 425), Width = 80, DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { dgInvoice, dgExpense, btnSave, btnCancel });
            CancelButton = btnCancel;
            btnSave.Click += btnSave_Click;
            Load += frmInvExpense_Load;
        }

        private DataGridView Grid(Point p)
        {
            return new DataGridView { Location = p, Size = new Size(600, 170), AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false };
        }

        private string StorePath(StoreFile f)
        {
            return Path.Combine(sConfig.CompanyPath, "YR" + sConfig.CurrentYear, GlobalClass.FetchStoreFileName(f));
        }

        /// <summary>The choosable rows with a "Select" column, ticked for the rows stored before.</summary>
        private DataTable Load45(string xmlName, StoreFile f, string tableName)
        {
            DataTable dt = new ReadExpenseInvoiceType().ReadDetail(xmlName, sConfig).Copy();
            dt.TableName = tableName;
            DataColumn sel = new DataColumn("Select", typeof(bool)) { DefaultValue = false };
            dt.Columns.Add(sel);
            sel.SetOrdinal(0);
            string path = StorePath(f);
            if (File.Exists(path) && dt.Columns.Contains("FIELD02"))
            {
                DataSet ds = new DataSet();
                EncrDecrHandler ed = new EncrDecrHandler(sConfig.CompanyPath);
                ed.WFA_DecryptFile(path, Path.ChangeExtension(path, ".mir"), GlobalClass.EncryKey);
                ds.ReadXml(Path.ChangeExtension(path, ".mir"));
                File.Delete(Path.ChangeExtension(path, ".mir"));
                if (ds.Tables.Contains(tableName))
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        foreach (DataRow old in ds.Tables[tableName].Rows)
                        {
                            if (old["FIELD02"].ToString() == dr["FIELD02"].ToString()) { dr["Select"] = true; }
                        }
                    }
                }
            }
            return dt;
        }

        private void frmInvExpense_Load(object sender, EventArgs e)
        {
            dgInvoice.DataSource = Load45("RKACCM45I.XML", StoreFile.InvoiceType, "RKACCM45I");
            dgExpense.DataSource = Load45("RKACCM45E.XML", StoreFile.ExpenseType, "RKACCM45E");
            foreach (DataGridView g in new DataGridView[] { dgInvoice, dgExpense })
            {
                foreach (DataGridViewColumn c in g.Columns) { c.ReadOnly = c.Name != "Select"; }
            }
        }

        private void Save45(DataTable dt, StoreFile f)
        {
            DataTable chosen = dt.Clone();
            foreach (DataRow dr in dt.Rows) { if (Convert.ToBoolean(dr["Select"])) { chosen.ImportRow(dr); } }
            chosen.Columns.Remove("Select");
            string path = StorePath(f);
            if (File.Exists(path)) { File.Delete(path); }
            if (chosen.Rows.Count == 0) { return; }
            string tmp = Path.ChangeExtension(path, ".mir");
            chosen.WriteXml(tmp, XmlWriteMode.WriteSchema);
            new EncrDecrHandler(sConfig.CompanyPath).WFA_EncryptFile(tmp, path, GlobalClass.EncryKey);
            File.Delete(tmp);
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            dgInvoice.EndEdit(); dgExpense.EndEdit();
            Save45((DataTable)dgInvoice.DataSource, StoreFile.InvoiceType);
            Save45((DataTable)dgExpense.DataSource, StoreFile.ExpenseType);
            DbHandler dbh = new DbHandler(sConfig.CompanyPath);
            dbh.conManager.InsertANDR02Request("RKACCM45", "A", "S", sConfig.CurrentYear);
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
