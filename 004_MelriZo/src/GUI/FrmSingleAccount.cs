/*
 * Shows one taxpayer's details and return filing status in two read-only grids, with the handler
 * passed to the constructor supplying the data, the API refreshes, the license flag and the Excel
 * export. Load fills both grids. The taxpayer grid is built by turning the first row of the
 * handler's table into Particulars/Value rows, with each column name mapped to a display label.
 * The fetch buttons call the handler's API methods and then rebuild their grid from the handler's
 * data. The Update button only sets a public flag and closes the form, so the caller reads
 * UpdateAccDetails after the form has closed.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MelriZo.Properties;
using System.Drawing.Text;

namespace MelriZo.GUI
{
    public partial class FrmSingleAccount : Form
    {
        /// <summary>
        /// Set once in the constructor and used by every fill, fetch and export step, so it must be
        /// non-null before the form loads.
        /// </summary>
        private FrmSingleAccHandler objHandler;
        public FrmSingleAccount(FrmSingleAccHandler _objHandler)
        {
            InitializeComponent();
            objHandler = _objHandler;
        }
        private void FrmSingleAccount_Load(object sender, EventArgs e)
        {
            Icon = Resources.miracle;
            MainToolTip = new ToolTip();
            MainToolTip.SetToolTip(BtnExport, "Ctr + E");
            MainToolTip.SetToolTip(BtnGetTaxPayerDetails, "Ctr + T");
            MainToolTip.SetToolTip(BtnGetReturnDetails, "Ctr + R");
            BtnExport.Text = "&Export";
            // Without a license only the two fetch buttons are disabled; both grids are still
            // filled from the handler's data, and Export stays available.
            if (!objHandler.isLicensed)
            {
                BtnGetTaxPayerDetails.Enabled = false;
                BtnGetReturnDetails.Enabled = false;
            }
            FillTPDetails();
            FillTPReturnDetails();
            // These replace the designer's bold cell font: headers stay bold and cell text becomes
            // regular weight.
            Font verdana = new System.Drawing.Font("Verdana", 9, System.Drawing.FontStyle.Bold);
            Font verdana2 = new System.Drawing.Font("Verdana", 9);
            DtGvTaxpayerDetails.ColumnHeadersDefaultCellStyle.Font = verdana;
            DtGvReturnFillingStatus.ColumnHeadersDefaultCellStyle.Font = verdana;
            DtGvTaxpayerDetails.DefaultCellStyle.Font = verdana2;
            DtGvReturnFillingStatus.DefaultCellStyle.Font = verdana2;

            // Binding selects the first cell, so selection is cleared to start with nothing
            // highlighted.
            DtGvTaxpayerDetails.ClearSelection();
            DtGvReturnFillingStatus.ClearSelection();
            DtGvTaxpayerDetails.Focus();
        }
        private void FillTPDetails()
        {
            // isPartyData decides whether the party query or the company query supplies the single
            // taxpayer row.
            DataTable dtData = objHandler.isPartyData ? objHandler.GetTPData() : objHandler.GetCompanyTPData();
            if (dtData.Rows.Count == 0)
            {
                // The close is queued rather than run at once. When this is reached from Load the
                // form closes right after opening, and when reached after a fetch button the form
                // also closes.
                BeginInvoke(new MethodInvoker(this.Close));
                return;
            }
            DataTable dtGrid = new DataTable();
            dtGrid.Columns.Add("Particulars", typeof(string));
            dtGrid.Columns.Add("Value", typeof(string));


            // Replaces each lowercase column name with its display label. The matches are exact
            // and case-sensitive, so the spellings here must equal the handler's column names.
            for (int i = 0; i < dtData.Columns.Count; i++)
            {
                dtData.Columns[i].ReadOnly = true;
                string name = dtData.Columns[i].ColumnName;
                string headertext = "";

                switch (name)
                {
                    case "party name":
                        headertext = "Party Name";
                        break;
                    case "company name":
                        headertext = "Company Name";
                        break;
                    case "gstin":
                        headertext = "GSTIN";
                        break;
                    case "gstin status":
                        headertext = "GSTIN Status";
                        break;
                    case "last checked":
                        headertext = "Last Checked";
                        break;
                    case "legal name of business":
                        headertext = "Legal Name Of Business";
                        break;
                    case "trade name":
                        headertext = "Trade Name";
                        break;
                    case "pan":
                        headertext = "PAN";
                        break;
                    case "effective date of registration":
                        headertext = "Effective Date Of Registration";
                        break;
                    case "date of cancellation":
                        headertext = "Date Of Cancellation";
                        break;
                    case "taxpayer type":
                        headertext = "Taxpayer Type";
                        break;
                    case "state juridiction":
                        headertext = "State Juridiction";
                        break;
                    case "center juridiction":
                        headertext = "Center Juridiction";
                        break;
                    case "principal place of bussiness":
                        headertext = "Principal Place of Bussiness";
                        break;
                    case "additional place of bussiness":
                        headertext = "Additional Place of Bussiness";
                        break;
                    case "nature of business activity":
                        headertext = "Nature of Business Activity";
                        break;
                    case "constitution of business":
                        headertext = "Constitution Of Business";
                        break;
                    case "mobile":
                        headertext = "Mobile";
                        break;
                }
                dtData.Columns[i].ColumnName = headertext;
            }
            // The grid is bound to the still-empty table; rows added below still show, because the
            // DataTable notifies the bound grid of new rows.
            DtGvTaxpayerDetails.DataSource = dtGrid;
            if (dtData.Rows.Count == 0)
            {
                return;
            }
            // Only row 0 is read, and each of its columns becomes one grid row: the display name
            // under Particulars and the cell value under Value.
            foreach (DataColumn dc in dtData.Columns)
            {
                object value = dtData.Rows[0][dc];
                var headername = new[] { "Date Of Cancellation", "Effective Date Of Registration" };
                // Strings are trimmed so padded values show and compare cleanly, including the
                // GSTIN Status check below.
                if (value.GetType() == typeof(string))
                {
                    value = (value.ToString()).Trim();
                }
                // Only the two registration date columns get this treatment. For example, 30 Dec
                // 1899 becomes DBNull and shows as "-" through the grid's NullValue, while a real
                // date becomes a short date string in the current culture.
                if (value.GetType() == typeof(DateTime) && headername.Contains(dc.ColumnName))
                {
                    if (value.ToString().Trim().Length == 0) // Imp bcz of DBNull.Value
                        value = DBNull.Value;
                    else if (DateTime.Compare(new DateTime(1899, 12, 30), (DateTime)value) == 0)
                        value = DBNull.Value;
                    else
                    {
                        DateTime dt = (DateTime)value;
                        value = dt.ToShortDateString();
                    }
                }
                // The DataColumn itself goes into the string Particulars column, where its text
                // form is the display name set above.
                dtGrid.Rows.Add(new object[] { dc, value });
            }

            // The GSTIN Status row turns red when its trimmed value is anything other than ACTIVE,
            // ignoring case; for example, "Cancelled" is red. A DBNull value would print as empty
            // text and so differ from ACTIVE, which is why the last condition excludes it.
            foreach (DataGridViewRow rw in DtGvTaxpayerDetails.Rows)
            {
                if (rw.Cells[0].Value.ToString().Trim().ToUpper() == "GSTIN STATUS" && rw.Cells[1].Value.ToString().Trim().ToUpper() != "ACTIVE" && rw.Cells[1].Value != DBNull.Value)
                {
                    rw.DefaultCellStyle.ForeColor = Color.Red;
                }
            }
        }
        private void FillTPReturnDetails()
        {
            // The handler's table is bound directly. Its columns reach the designer columns
            // through the DataPropertyName values Month, GSTR3B and GSTR1IFF.
            DataTable dtData = objHandler.GetReturnData();
            DtGvReturnFillingStatus.DataSource = dtData;
        }

        private void BtnExport_Click(object sender, EventArgs e)
        {
            // Copies are exported, so setting TableName here never changes the tables bound to the
            // grids. The table names go to the handler together with the data.
            DataTable dataToExport = ((DataTable)DtGvTaxpayerDetails.DataSource).Copy();
            dataToExport.TableName = "TaxPayer Details";
            DataTable dataToExportFilingStatus = ((DataTable)DtGvReturnFillingStatus.DataSource).Copy();
            dataToExportFilingStatus.TableName = "Return Filling Status";
            string msg = "";
            string filePath = "";
            // The handler reports success through its return value and fills msg on failure or
            // filePath on success.
            if (objHandler.ExportToExcel(dataToExport, dataToExportFilingStatus, ref msg, ref filePath))
            {
                if (MessageBox.Show("File exported successfully." + Environment.NewLine + "Do you want to open?", "Miracle", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    // Opens the exported file with whatever application the shell associates with
                    // it.
                    Process.Start(filePath);
                }
            }
            else
            {
                MessageBox.Show(msg, "Miracle", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        private void ShowMessage(string v, MessageBoxIcon icon)
        {
            MessageBox.Show(v, "Taxpayer Details | Miracle", MessageBoxButtons.OK, icon);
        }

        private void BtnGetTaxPayerDetails_Click(object sender, EventArgs e)
        {
            // The API call refreshes the handler's data, and the refill then reads it back; if the
            // data comes back empty, the form closes.
            objHandler.GetTPDataCallAPI();
            FillTPDetails();
        }
        private void BtnGetReturnDetails_Click(object sender, EventArgs e)
        {
            objHandler.GetTPReturnDataCallAPI();
            FillTPReturnDetails();
        }

        /// <summary>
        /// These shortcuts work because KeyPreview is set, which lets the form see keys before the
        /// focused control does.
        /// </summary>
        private void FrmSingleAccount_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Modifiers != Keys.Shift && e.KeyCode == Keys.Tab)
            {
                try
                {
                    // Inside a grid, Tab leaves the grid only from the last row and last column;
                    // otherwise the grid's own Tab handling moves between cells. Any exception
                    // while moving focus is swallowed, so the key is simply not handled.
                    if (ActiveControl.Name == DtGvTaxpayerDetails.Name)
                    {
                        if (DtGvTaxpayerDetails.SelectedRows.Count > 0 && DtGvTaxpayerDetails.SelectedRows[0].Index == DtGvTaxpayerDetails.Rows.Count - 1 && DtGvTaxpayerDetails.SelectedColumns[0].Index == DtGvTaxpayerDetails.Columns.Count - 1)
                        {
                            GetNextControl(ActiveControl, true).Focus();
                            e.SuppressKeyPress = e.Handled = true;
                        }
                    }
                    else if (ActiveControl.Name == DtGvReturnFillingStatus.Name)
                    {
                        if (DtGvReturnFillingStatus.SelectedRows.Count > 0 && DtGvReturnFillingStatus.SelectedRows[0].Index == DtGvReturnFillingStatus.Rows.Count - 1 && DtGvReturnFillingStatus.SelectedColumns[0].Index == DtGvReturnFillingStatus.Columns.Count - 1)
                        {
                            GetNextControl(ActiveControl, true).Focus();
                            e.SuppressKeyPress = e.Handled = true;
                        }
                    }
                    else
                    {
                        GetNextControl(ActiveControl, true).Focus();
                        e.SuppressKeyPress = e.Handled = true;
                    }
                }
                catch { }
            }
            else if (e.KeyCode == Keys.Escape)
            {
                Close();
            }
            else if (e.Modifiers == Keys.Control && e.KeyCode == Keys.E)
            {
                // Export is clicked before the focus moves, while the fetch shortcuts below move
                // the focus first and then click.
                BtnExport.PerformClick();
                BtnExport.Focus();
                e.SuppressKeyPress = e.Handled = true;
            }
            else if (e.Modifiers == Keys.Control && e.KeyCode == Keys.T)
            {
                BtnGetTaxPayerDetails.Focus();
                BtnGetTaxPayerDetails.PerformClick();
                e.SuppressKeyPress = e.Handled = true;

            }
            else if (e.Modifiers == Keys.Control && e.KeyCode == Keys.R)
            {
                BtnGetReturnDetails.Focus();
                BtnGetReturnDetails.PerformClick();
                e.SuppressKeyPress = e.Handled = true;
            }
        }

        private void Ctx_Copy_Menu_Click(object sender, EventArgs e)
        {
            // The menu copies from whichever grid has focus; if neither grid has focus, nothing
            // happens.
            DataGridView grid = DtGvTaxpayerDetails.Focused ? DtGvTaxpayerDetails
                : DtGvReturnFillingStatus.Focused ? DtGvReturnFillingStatus : null;
            if (grid != null)
            {
                var sel = grid.SelectedCells;
                if (sel.Count > 0)
                {
                    // Only the first selected cell is copied. An empty value, including DBNull,
                    // clears the clipboard instead, because Clipboard.SetText rejects an empty
                    // string.
                    string text = Convert.ToString(sel[0].Value);
                    if (text.Length > 0) Clipboard.SetText(text); else Clipboard.Clear();
                }
            }
        }
        /// <summary>
        /// True only when the form was closed with the Update button; closing it any other way
        /// leaves it false for the caller.
        /// </summary>
        public bool UpdateAccDetails = false;
        private void btnUpdate_Click(object sender, EventArgs e)
        {
            UpdateAccDetails = true;
            this.Close();
        }
    }
}
