/*
 * Shows a grid of per-product cost figures that a Pribevan object computes, and lets the user
 * filter it by product name, send it to a spreadsheet template and read edited figures back, push
 * the computed rates into a stored price list, and open a product's image. The field dtcost is the
 * single shared table: Load fills it, FormatGried binds it through bs, and export, import, search
 * and the price-list update all read or write it through dtcost or bs. Long-running steps run
 * inside a frmWait dialog. The price-list update buttons are only wired in Load when at least one
 * price list exists.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using LorbeDor.Class;
using System.IO;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System.Linq;
using System.Diagnostics;

namespace LorbeDor
{
    public partial class frmCostCalculation : Form
    {
        /// <summary>
        /// Price lists returned by PriceList.GetPriceLIst; also bound as the combo box's
        /// DataSource, so btnUpdatePriceList_Click reads the same table back from the combo.
        /// </summary>
        DataTable dtPriceList;
        /// <summary>
        /// Year code that is put into table paths such as YR{year}/rkaccm25 and passed to Pribevan
        /// and PriceList.
        /// </summary>
        string CurrentYear = "";
        DbHandler dbh;
        /// <summary>
        /// Passed to CostCalculation and UpdatePriceList, and required to be true before
        /// btnUpdatePriceList_Click writes anything.
        /// </summary>
        bool IsPribevan;
        PriceList pl;
        /// <summary>
        /// Cost rows shown in the grid. Its column names ("Product Name", "AX 1", "SPR", "Final
        /// Rate", FIELD01 and so on) are looked up by string throughout the form.
        /// </summary>
        DataTable dtcost;
        /// <summary>
        /// Sits between dtcost and the grid; the search filter and the price-list update both reach
        /// the table through bs.DataSource.
        /// </summary>
        BindingSource bs = new BindingSource();
        public frmCostCalculation(string _cmpPath, string _CurrentYear, bool _IsPribevan)
        {
            InitializeComponent();
            CurrentYear = _CurrentYear;
            dbh = new DbHandler(_cmpPath);
            IsPribevan = _IsPribevan;

            // Header and cell styles are built here in code rather than in the designer. Each is
            // passed through the DataGridViewCellStyle copy constructor, so the grid gets its own
            // instance.
            DataGridViewCellStyle _header = new DataGridViewCellStyle();
            _header.Font = new Font("Verdana", 10, FontStyle.Bold);
            _header.BackColor = Color.Silver;
            _header.ForeColor = Color.Black;
            _header.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.dgvProductCost.ColumnHeadersDefaultCellStyle = new DataGridViewCellStyle(_header);

            DataGridViewCellStyle rs = new DataGridViewCellStyle();
            rs.Font = new Font("Verdana", 10, FontStyle.Regular);
            rs.ForeColor = Color.Black;
            this.dgvProductCost.DefaultCellStyle = new DataGridViewCellStyle(rs);
            this.dgvProductCost.RowHeadersVisible = false;
            this.dgvProductCost.AllowUserToAddRows = false;
            this.dgvProductCost.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dgvProductCost.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
           
        }
        private void frmCostCalculation_Load(object sender, EventArgs e)
        {
            // The numbered debug log entries here and in FormatGried mark progress through loading
            // and formatting.
            GlobalClass.WriteLog("0. Cost Calculation", LogType.Debug, dbh.dbPath);
            Pribevan acm = new Pribevan(ref dbh, CurrentYear);
            using (frmWait wfrm = new frmWait("Please Wait...", "Fetching Data",
                                            () =>
                                            {
                                                // Runs inside the wait dialog; dtcost is only
                                                // assigned once ShowDialog returns, and FormatGried
                                                // reads it after that.
                                                dtcost = acm.CostCalculation(IsPribevan);
                                            }
                                       ))
            {
                wfrm.ShowDialog();
            }
            FormatGried(ref dtcost);

            pl = new PriceList(ref dbh, CurrentYear);
            dtPriceList = pl.GetPriceLIst();
            cmbPriceList.DataSource = dtPriceList;
            cmbPriceList.ValueMember = "PriceListCode";
            cmbPriceList.DisplayMember = "PriceListName";
            // With no price lists, Click handlers are never attached to either update button, so
            // clicking them does nothing; only the Ctrl+U shortcut, which calls the handler
            // directly, still shows the panel.
            if (dtPriceList.Rows.Count <= 0)
            {
                btnUpdateRate.Enabled = false; return;
            }
            btnUpdateRate.Click += new EventHandler(btnUpdateRate_Click);
            btnUpdatePriceList.Click += new EventHandler(btnUpdatePriceList_Click);

        }

        /// <summary>
        /// Binds dtcost (not the dtSource argument) to the grid and formats fixed, named columns.
        /// Any column name below that is missing from the cost table makes the Columns indexer
        /// return null and the call fails.
        /// </summary>
        void FormatGried(ref DataTable dtSource)
        {
            GlobalClass.WriteLog("1. Start Cost Calculation Process", LogType.Debug, dbh.dbPath);

            bs.DataSource = dtcost;
            dgvProductCost.DataSource = bs;
            // The tooltip on the search label shows the row count of the whole table, not of the
            // filtered view.
            toolTip1.SetToolTip(label2, "Total Record:" + dtcost.Rows.Count.ToString());
            GlobalClass.WriteLog("3. Assign Datasource To Grid", LogType.Debug, dbh.dbPath);

            this.dgvProductCost.Columns["Product Name"].DefaultCellStyle.WrapMode =
                DataGridViewTriState.True;
            GlobalClass.WriteLog("6. Change Wrap", LogType.Debug, dbh.dbPath);

            // These columns stay in dtcost, so export and import can still use them, but the user
            // does not see them.
            dgvProductCost.Columns["Image"].Visible = false;
            dgvProductCost.Columns["Field01"].Visible = false;
            dgvProductCost.Columns["ImageName"].Visible = false;
            dgvProductCost.Columns["Box_Rs"].Visible = false;
            dgvProductCost.Columns["Box_Per"].Visible = false;
            dgvProductCost.Columns["Tra_Rs"].Visible = false;
            dgvProductCost.Columns["Tra_Per"].Visible = false;
            dgvProductCost.Columns["SPR_Per"].Visible = false;
            dgvProductCost.Columns["RPOMultiplier"].Visible = false;
            GlobalClass.WriteLog("7. Grid Formating Column visibility", LogType.Debug, dbh.dbPath);

            dgvProductCost.Columns["AX 1"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            dgvProductCost.Columns["AX 2"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            dgvProductCost.Columns["AX 3"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            dgvProductCost.Columns["AX 4"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            dgvProductCost.Columns["Total"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            dgvProductCost.Columns["+Box"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            dgvProductCost.Columns["+Transport"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            dgvProductCost.Columns["SPR"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            dgvProductCost.Columns["RPO"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            dgvProductCost.Columns["Final Rate"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            GlobalClass.WriteLog("8. Grid Formating Cell Alignment", LogType.Debug, dbh.dbPath);


            dgvProductCost.Columns["Product Name"].Width = 290;
        }

        /// <summary>
        /// Copies the template CostCalculation.xls from the company folder (dbh.dbPath) into an
        /// ExportFile subfolder under a timestamped name (pattern ddMMyyyy_HHmmss), fills the copy
        /// and opens it.
        /// </summary>
        private void btnExport_Click(object sender, EventArgs e)
        {
            string  dbFilePath = dbh.dbPath;
            string fileexceltemp = Path.Combine(dbFilePath, "CostCalculation.xls");
            string ExportDirectory = Path.Combine(dbFilePath, "ExportFile");
            string ExportfileName = "CostCalculation_" + DateTime.Now.ToString("ddMMyyyy_HHmmss") + ".xls";

            #region Check Directory
            if (!Directory.Exists(ExportDirectory))
            {
                Directory.CreateDirectory(ExportDirectory);
            }

            // Without the template nothing is written; the user is told to place it and the method
            // returns.
            if (File.Exists(fileexceltemp))
            {
                File.Copy(fileexceltemp, Path.Combine(ExportDirectory, ExportfileName));
            }
            else
            {
                MessageBox.Show("Please Put Source File at Company Folder.", "Miracle",
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            #endregion

            // The data starts at sheet row 3: the counter starts at 2 and is incremented before
            // each write. btnImport_Click relies on the same layout and reads row m + 2 for the
            // m-th record.
            int excelRowNo = 2;
            FileInfo fi = new FileInfo(Path.Combine(ExportDirectory, ExportfileName));
            DataTable dtexportdata = dtcost.DefaultView.ToTable(false, new[] { "Product Name", "Field01", "Size", "AX 1", "AX 2", "AX 3", "AX 4" });
            using (frmWait wfrm = new frmWait("Please Wait " + Environment.NewLine + "Exporting Data...", "",
                                                    () =>
                                                    {
                                                        try
                                                        {
                                                            using (ExcelPackage xlPackage = new ExcelPackage(fi))
                                                            {
                                                                ExcelWorksheet worksheet = xlPackage.Workbook.Worksheets[1];
                                                                worksheet.Column(2).Style.WrapText = true;   // Product Name
                                                                worksheet.Column(2).Style.VerticalAlignment = ExcelVerticalAlignment.Top;

                                                                #region Export Data
                                                                // Every row of dtcost is written, whatever search
                                                                // filter is active, into columns B to H: name,
                                                                // FIELD01 (the key the import matches on, in column
                                                                // C), size and AX 1 to AX 4.
                                                                foreach (DataRow dr in dtcost.Rows)
                                                                {
                                                                    excelRowNo++;
                                                                    worksheet.Cells["B" + excelRowNo.ToString()].Value = dr["Product Name"];
                                                                    worksheet.Cells["C" + excelRowNo.ToString()].Value = dr["FIELD01"];
                                                                    worksheet.Cells["D" + excelRowNo.ToString()].Value = dr["Size"];
                                                                    worksheet.Cells["E" + excelRowNo.ToString()].Value = dr["AX 1"];
                                                                    worksheet.Cells["F" + excelRowNo.ToString()].Value = dr["AX 2"];
                                                                    worksheet.Cells["G" + excelRowNo.ToString()].Value = dr["AX 3"];
                                                                    worksheet.Cells["H" + excelRowNo.ToString()].Value = dr["AX 4"];
                                                                }
                                                                #endregion

                                                                xlPackage.Save();
                                                            }
                                                        }
                                                        catch (Exception expo)
                                                        {
                                                            // On any failure the partly written copy is deleted,
                                                            // so the File.Exists check after the dialog only
                                                            // opens a file that was saved.
                                                            File.Delete(Path.Combine(ExportDirectory, ExportfileName));
                                                            GlobalClass.WriteLog(expo, LogType.Error, dbh.dbPath);
                                                        }
                                                    }
                                            ))
            {
                wfrm.ShowDialog();
            }

            if (File.Exists(Path.Combine(ExportDirectory, ExportfileName)))
            {
                // Opens the saved workbook with the program Windows has associated with its
                // extension.
                Process.Start(Path.Combine(ExportDirectory, ExportfileName));
            }
        }

        /// <summary>
        /// KeyPreview is set on the form, so these shortcuts fire even when the grid or the search
        /// box has focus. The tests are independent ifs, so each matching combination runs its
        /// action.
        /// </summary>
        private void frmCostCalculation_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F5)
            {
                ShowImage();
            }

            // Focus is moved to the button before calling its handler directly.
            if (e.Control == true && e.KeyCode == Keys.Return)
            {
                btnExport.Focus();
                btnExport_Click(btnExport, new EventArgs());
            }
            if (e.Control == true && e.KeyCode == Keys.U)
            {
                btnUpdateRate.Focus();
                btnUpdateRate_Click(btnUpdateRate, new EventArgs());
            }
            if (e.Control == true && e.KeyCode == Keys.I)
            {
                btnImport.Focus();
                btnImport_Click(btnUpdateRate, new EventArgs());
            }
            if (e.KeyCode == Keys.Escape)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Only shows the price-list panel; the actual update runs from btnUpdatePriceList.
        /// </summary>
        private void btnUpdateRate_Click(object sender, EventArgs e)
        {
            pnlUpdateRate.Visible = true;
            cmbPriceList.Focus();
        }

        private void panel1_VisibleChanged(object sender, EventArgs e)
        {
            // Close is enabled only while the panel is visible, keeping the two in step.
            btnClose.Enabled = pnlUpdateRate.Visible;
        }

        /// <summary>
        /// Rebuilds a price list's stored rows from the computed sales rates. It first loads the
        /// list's current rkaccm25 rows into memory. UpdatePriceList then changes those rows in
        /// memory, once per product. Finally all of the list's rows are deleted from the table and
        /// the in-memory set is written back.
        /// </summary>
        private void btnUpdatePriceList_Click(object sender, EventArgs e)
        {
            // Price List Checking
            string PriceListCode = cmbPriceList.SelectedValue.ToString();
            DataTable dt = (DataTable)cmbPriceList.DataSource;
            // The selected price list's own row. Field21 and column 1 (the name shown in the final
            // message) are read from it. Single quotes in the code are doubled for the filter
            // expression.
            DataRow[] drSelectedPriceList = dt.Select("PriceListCode='" + PriceListCode.Replace("'", "''") + "'");
            DataTable dtUpdatedPrice = new DataTable();
            dbh.conManager.GetData(string.Format("Select * from YR{0}/rkaccm25 Where FIELD31 ='{1}'", CurrentYear, PriceListCode), ref dtUpdatedPrice);
            // Nothing is written unless the price-list rows carry MRPF01 and MRPF02 and the form
            // was opened with IsPribevan set.
            if (!dtUpdatedPrice.Columns.Contains("MRPF02") || !dtUpdatedPrice.Columns.Contains("MRPF01")
                || !IsPribevan)
            {
                System.Windows.Forms.MessageBox.Show("Pricelist required field not Exists.", "Miracle");
                return;
            }

            // Split always returns at least one element. Product master rows (FIELD07 = 'PR') are
            // loaded only when the first '#'-separated part is FIELD01; otherwise dtM01 stays null
            // when passed to UpdatePriceList.
            string[] split = drSelectedPriceList[0]["Field21"].ToString().Split('#');
            DataTable dtM01 = null;
            if (split.Length > 0 && split[0] == "FIELD01")
            {
                dbh.conManager.GetData(string.Format("Select FIELD01, Field02 from YR{0}/rkaccm01 Where FIELD07 ='PR'", CurrentYear), ref dtM01);
            }


            using (frmWait wfrm = new frmWait("Price List Updating.", "",
                                                    () =>
                                                    {
                                                        // DataTable.Select ignores the DefaultView
                                                        // RowFilter, so every product with SPR above zero is
                                                        // updated, not only those the search box leaves
                                                        // visible.
                                                        foreach (DataRow drRecord in ((DataTable)bs.DataSource).Select("[SPR] > 0"))
                                                        {
                                                            pl.UpdatePriceList(PriceListCode, drRecord["FIELD01"].ToString(), drRecord["SPR"].ToString(),
                                                                drRecord["Final Rate"].ToString(), drSelectedPriceList[0], IsPribevan, ref dtM01, ref dtUpdatedPrice);
                                                        }

                                                        // The delete must come after all UpdatePriceList
                                                        // calls and before FillDBF. Reversing the last two
                                                        // would wipe the rows just written.
                                                        dbh.conManager.ExecuteNonQuery(CommandType.Text, string.Format("DELETE from YR{0}/rkaccm25 Where FIELD31 ='{1}'",
                                                        CurrentYear, PriceListCode));
                                                        dbh.FillDBF(dtUpdatedPrice, "'YR" + CurrentYear + @"\rkaccm25'");

                                                    }
                                    ))
            {
                wfrm.ShowDialog();
            }


            // Shown once the wait dialog closes, whatever happened inside it.
            System.Windows.Forms.MessageBox.Show("Price List \"" + drSelectedPriceList[0][1].ToString().Trim() + "\" Updated Successfully.", "Miracle");
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            pnlUpdateRate.Visible = false;
        }

        private void txtProductName_TextChanged(object sender, EventArgs e)
        {
            DataTable _dt = (DataTable)bs.DataSource;
            // Filters the shared table's default view, which the grid shows through bs. Single
            // quotes are doubled so the text stays inside the literal; for example, typing Men's
            // gives [Product Name] LIKE '%Men''s%'. LIKE special characters such as % and * are
            // not escaped.
            _dt.DefaultView.RowFilter = "[Product Name] LIKE '%" + txtProductName.Text.Replace("'", "''") +
                "%'";
        }

        /// <summary>
        /// Reads an edited export back into dtcost. Each sheet row is matched to a cost row by the
        /// FIELD01 value in column C. The cost values are taken from fixed column positions: 5 to
        /// 10, 12, 13 and 15 to 20. Columns 11 and 14 are not read.
        /// </summary>
        private void btnImport_Click(object sender, EventArgs e)
        {
            OpenFileDialog fl = new OpenFileDialog();
            fl.Filter = "xls|*.xls";
            fl.InitialDirectory = Path.Combine(dbh.dbPath, "ExportFile");

            if (fl.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                using (frmWait wfrm = new frmWait("Please Wait...", "Importing Data",
                                                    () =>
                                                    {
                                                        try
                                                        {
                                                            using (ExcelPackage package = new ExcelPackage())
                                                            {
                                                                using (FileStream stream = File.OpenRead(fl.FileName))
                                                                    package.Load(stream);

                                                                ExcelWorksheet worksheet = package.Workbook.Worksheets.First();
                                                                int excelRowNo = 0;
                                                                // Scans as many sheet rows as dtcost has rows,
                                                                // starting at row 3. With 100 cost rows it reads
                                                                // sheet rows 3 to 102; rows beyond that are ignored.
                                                                for (int m = 1; m <= dtcost.Rows.Count; m++)
                                                                {
                                                                    excelRowNo = m + 2;
                                                                    // Rows with an empty key cell are skipped.
                                                                    if (worksheet.Cells[excelRowNo, 3].Value == null)
                                                                    {
                                                                        continue;
                                                                    }
                                                                    // The key is placed in the filter literal without
                                                                    // escaping, and only an exact single match is
                                                                    // updated. Keys with no match or with duplicate
                                                                    // matches leave dtcost unchanged.
                                                                    DataRow[] dtr = dtcost.Select("FIELD01 = '" + worksheet.Cells[excelRowNo, 3].Value.ToString() + "'");
                                                                    if (dtr.Length == 1)
                                                                    {
                                                                        // An empty cell becomes 0.0. Otherwise the cell's
                                                                        // object goes straight into the column, and the
                                                                        // DataRow setter converts it or throws.
                                                                        dtr[0]["AX 1"] = worksheet.Cells[excelRowNo, 5].Value != null ? worksheet.Cells[excelRowNo, 5].Value : 0.0;
                                                                        dtr[0]["AX 2"] = worksheet.Cells[excelRowNo, 6].Value != null ? worksheet.Cells[excelRowNo, 6].Value : 0.0;
                                                                        dtr[0]["AX 3"] = worksheet.Cells[excelRowNo, 7].Value != null ? worksheet.Cells[excelRowNo, 7].Value : 0.0;
                                                                        dtr[0]["AX 4"] = worksheet.Cells[excelRowNo, 8].Value != null ? worksheet.Cells[excelRowNo, 8].Value : 0.0;
                                                                        dtr[0]["Total"] = worksheet.Cells[excelRowNo, 9].Value != null ? worksheet.Cells[excelRowNo, 9].Value : 0.0;
                                                                        dtr[0]["Box_Rs"] = worksheet.Cells[excelRowNo, 10].Value != null ? worksheet.Cells[excelRowNo, 10].Value : 0.0;
                                                                        dtr[0]["+Box"] = worksheet.Cells[excelRowNo, 12].Value != null ? worksheet.Cells[excelRowNo, 12].Value : 0.0;
                                                                        dtr[0]["Tra_Rs"] = worksheet.Cells[excelRowNo, 13].Value != null ? worksheet.Cells[excelRowNo, 13].Value : 0.0;
                                                                        dtr[0]["+Transport"] = worksheet.Cells[excelRowNo, 15].Value != null ? worksheet.Cells[excelRowNo, 15].Value : 0.0;
                                                                        dtr[0]["SPR_Per"] = worksheet.Cells[excelRowNo, 16].Value != null ? worksheet.Cells[excelRowNo, 16].Value : 0.0;
                                                                        dtr[0]["SPR"] = worksheet.Cells[excelRowNo, 17].Value != null ? worksheet.Cells[excelRowNo, 17].Value : 0.0;
                                                                        dtr[0]["RPOMultiplier"] = worksheet.Cells[excelRowNo, 18].Value != null ? worksheet.Cells[excelRowNo, 18].Value : 0.0;
                                                                        dtr[0]["RPO"] = worksheet.Cells[excelRowNo, 19].Value != null ? worksheet.Cells[excelRowNo, 19].Value : 0.0;
                                                                        dtr[0]["Final Rate"] = worksheet.Cells[excelRowNo, 20].Value != null ? worksheet.Cells[excelRowNo, 20].Value : 0.0;
                                                                    }
                                                                }
                                                                // Rebinds and reformats the grid so the imported
                                                                // values show.
                                                                this.FormatGried(ref dtcost);
                                                            }
                                                        }
                                                        catch (Exception fe)
                                                        {
                                                            GlobalClass.WriteLog(fe, LogType.Error, dbh.dbPath);
                                                        }
                                                    }
                                    ))
                {
                    wfrm.ShowDialog();
                }
            }
        }

        /// <summary>
        /// An empty handler stops the grid from showing its default error dialog when a cell value
        /// cannot be displayed.
        /// </summary>
        private void dgvProductCost_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            
        }

        private void frmCostCalculation_SizeChanged(object sender, EventArgs e)
        {
            // Keeps the panel centred in the form's outer size using integer division. For
            // example, with the form 1067 wide and the panel 351 wide, X = 533 - 175 = 358.
            pnlUpdateRate.Location = new Point((this.Width / 2) - (pnlUpdateRate.Width / 2), (this.Height / 2) - (pnlUpdateRate.Height / 2));
        }

        private void dgvProductCost_CellContentDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            ShowImage();
        }

        private void btnShowImage_Click(object sender, EventArgs e)
        {
            ShowImage();
        }

        /// <summary>
        /// Shared by the F5 shortcut, the button and a double-click on a grid cell. It does nothing
        /// when no row is current.
        /// </summary>
        private void ShowImage()
        {
            if (dgvProductCost.CurrentRow == null)
            {
                return;
            }


            string img = "";
            // A non-empty ImageName is resolved under an IMAGE folder in the company path;
            // otherwise img stays as initialised. Each call opens a new, non-modal frmShowImage.
            if (dgvProductCost.CurrentRow.Cells["ImageName"].Value.ToString() != "")
            {
                img = Path.Combine(dbh.dbPath, "IMAGE", dgvProductCost.CurrentRow.Cells["ImageName"].Value.ToString());
            }
            frmShowImage frmimg = new frmShowImage(img, dgvProductCost.CurrentRow.Cells["Product Name"].Value.ToString());
            frmimg.Show();
            frmimg.BringToFront();
        }
    }
}
