/*
 * Shows a per-product cost table in a virtual-mode grid, lets the user search and sort it, open
 * product images, round-trip the cost figures through an Excel template, and push the selling
 * rates into a chosen price list. On load, dtcost is fetched once and stays the master copy;
 * NextTimeProcess derives dtFiltered from dtcost's DefaultView, and the grid reads cells from
 * dtFiltered on demand. Import writes spreadsheet values back into dtcost and then calls
 * NextTimeProcess. The price-list update reads the SPR and Final Rate values from dtcost, so it
 * sees any imported values.
 */
using LorbeDor.Class;
using OfficeOpenXml;
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace LorbeDor
{
    public partial class frmCostCalc : Form
    {
        /// <summary>
        /// Database handler for the company path given to the constructor, shared with Pribevan,
        /// PriceList and the export and image paths through dbPath.
        /// </summary>
        private DbHandler dbh;
        private Class.PriceList pl;
        /// <summary>
        /// Master cost table; sorting and filtering act on its DefaultView, and import edits its
        /// rows in place.
        /// </summary>
        private DataTable dtcost;
        private DataTable dtPriceList;
        /// <summary>
        /// Passed to CostCalculation and UpdatePriceList, and the price-list update refuses to run
        /// when it is false.
        /// </summary>
        private bool IsPribevan;

        public frmCostCalc(string _cmpPath, string _CurrentYear, bool _IsPribevan)
        {
            // InitializeComponent must run first because the designer fields it creates are used
            // below and in the event handlers.
            InitializeComponent();
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            CurrentYear = _CurrentYear;
            dbh = new DbHandler(_cmpPath);
            IsPribevan = _IsPribevan;
            //Create Grid
            this.Controls.Add(dgvProductCost);
            dgvProductCost.Location = new System.Drawing.Point(4, 29);
            dgvProductCost.Size = new System.Drawing.Size(1111, 468);
            // In virtual mode the grid stores no values; every cell is requested through
            // CellValueNeeded and read from dtFiltered by row and column index.
            dgvProductCost.VirtualMode = true;
            dgvProductCost.ReadOnly = true;
            dgvProductCost.AllowUserToAddRows = false; ;
            dgvProductCost.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dgvProductCost.CellValueNeeded += new DataGridViewCellValueEventHandler(dgvProductCost_CellValueNeeded);
            dgvProductCost.CellContentDoubleClick += new DataGridViewCellEventHandler(DgvProductCost_CellContentDoubleClick);
            dgvProductCost.ColumnHeaderMouseClick += new DataGridViewCellMouseEventHandler(DgvProductCost_ColumnHeaderMouseClick);
            dgvProductCost.DataError += DgvProductCost_DataError;

            //Header Row
            DataGridViewCellStyle dwgvCst = new DataGridViewCellStyle();
            dwgvCst.Font = new System.Drawing.Font("Verdana", 10F, System.Drawing.FontStyle.Bold);
            dwgvCst.BackColor = System.Drawing.Color.Silver;
            dwgvCst.ForeColor = System.Drawing.Color.Black;
            dwgvCst.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dgvProductCost.ColumnHeadersDefaultCellStyle = new DataGridViewCellStyle(dwgvCst);

            //Set Data Row
            DataGridViewCellStyle dwgvCst1 = new DataGridViewCellStyle();
            dwgvCst1.Font = new System.Drawing.Font("Verdana", 10F);
            dwgvCst1.ForeColor = System.Drawing.Color.Black;
            dwgvCst1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dwgvCst1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dgvProductCost.DefaultCellStyle = new DataGridViewCellStyle(dwgvCst1);

            dgvProductCost.RowHeadersVisible = false;

            dgvProductCost.AllowUserToAddRows = false;
            dgvProductCost.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dgvProductCost.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
        }

        private void DgvProductCost_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // Returning without setting anything suppresses the grid's default data-error dialog.
            return;
        }

        private void DgvProductCost_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // The grid column name is used directly as the DataView sort expression in
            // NextTimeProcess, because Load gave each grid column the same name as its source
            // column.
            SortColumn = dgvProductCost.Columns[e.ColumnIndex].Name;

            //Setting the sort Mark on ColumnHeader
            if (dgvProductCost.Columns[e.ColumnIndex].HeaderCell.SortGlyphDirection == SortOrder.Ascending)
            {
                dgvProductCost.Columns[e.ColumnIndex].HeaderCell.SortGlyphDirection = SortOrder.Descending;
                SortType = "ASC";
            }
            else
            {
                dgvProductCost.Columns[e.ColumnIndex].HeaderCell.SortGlyphDirection = SortOrder.Ascending;
                SortType = "DESC";
            }
            //Call the function to refresh the GridView
            NextTimeProcess();
        }

        private void DgvProductCost_CellContentDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            ShowImage();
        }

        private void frmCostCalc_Load(object sender, EventArgs e)
        {
            // Pribevan and CostCalculation produce the table; IsPribevan is passed through to the
            // calculation.
            Class.Pribevan acm = new Class.Pribevan(ref dbh, CurrentYear);

            // The fetch runs in the lambda handed to frmWait, shown modally; dtcost is only read
            // after ShowDialog returns.
            using (frmWait fr = new frmWait("Please Wait...", "Fetching Data", () =>
            {
                //Get the Data
                dtcost = acm.CostCalculation(IsPribevan);
            }))
            {
                fr.ShowDialog();
            }
            try
            {
                // dtFiltered starts as a full copy so the grid has rows before any search or sort
                // has run.
                dtFiltered = dtcost.Copy();
                // Grid columns are added in dtcost's column order; CellValueNeeded relies on this
                // to map e.ColumnIndex straight onto dtFiltered.
                foreach (DataColumn col in dtcost.Columns)
                {
                    dgvProductCost.Columns.Add(col.ColumnName, col.ColumnName);
                }
                // Setting RowCount is what makes a virtual grid request cells; for example, 250
                // rows in dtcost gives 250 grid rows.
                dgvProductCost.RowCount = dtFiltered.Rows.Count;
                dgvProductCost.Refresh();
                FormatGried();
            }
            catch (Exception)
            {
                MessageBox.Show("Connection could not be established. Verify that the connection string is valid.");
                Application.Exit();
            }
            dgvProductCost.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.DisplayedCells);

            //==================================================
            pl = new Class.PriceList(ref dbh, CurrentYear);
            // The price lists fill the combo, whose selected value is PriceListCode and whose
            // visible text is PriceListName.
            dtPriceList = pl.GetPriceLIst();
            cmbPriceList.DataSource = dtPriceList;
            cmbPriceList.ValueMember = "PriceListCode";
            cmbPriceList.DisplayMember = "PriceListName"; ;
            // With no price lists the Update Rate button is disabled and neither update handler is
            // attached. Ctrl+U in frmCostCalc_KeyDown still calls btnUpdateRate_Click directly.
            if (dtPriceList.Rows.Count <= 0)
            {
                btnUpdateRate.Enabled = false;
            }
            else
            {
                this.btnUpdateRate.Click += new System.EventHandler(this.btnUpdateRate_Click);
                this.btnUpdatePriceList.Click += new System.EventHandler(this.btnUpdatePriceList_Click);
            }
        }

        private void btnUpdateRate_Click(object sender, EventArgs e)
        {
            // The panel is hidden again by btnClose_Click.
            pnlUpdateRate.Visible = true;
            cmbPriceList.Focus();
        }

        private void btnUpdatePriceList_Click(object sender, EventArgs e)
        {
            // The code is used as a literal in the DataTable filter and in the SQL below;
            // drSelectedPriceList[0] is the matching price-list row.
            string PriceListCode = cmbPriceList.SelectedValue.ToString();
            DataRow[] drSelectedPriceList = ((DataTable)cmbPriceList.DataSource).Select($"PriceListCode='{PriceListCode}'");
            DataTable dtUpdatedPrice = new DataTable();
            // Loads every existing rkaccm25 row for this price list. That table is edited in
            // memory by UpdatePriceList and then written back whole.
            dbh.conManager.GetData($"Select * from YR{CurrentYear}/rkaccm25 Where FIELD31 ='{PriceListCode}'", ref dtUpdatedPrice);

            // Stops before any write when the price list lacks MRPF01 or MRPF02, or when the form
            // was not opened with IsPribevan.
            if (dtUpdatedPrice.Columns.Contains("MRPF02") == false || dtUpdatedPrice.Columns.Contains("MRPF01") == false || IsPribevan == false)
            {
                MessageBox.Show("Pricelist required field not Exists.", "Miracle");
                return;
            }

            // Field21 of the price-list row is split on '#'. String.Split always returns at least
            // one element, so the test below depends only on whether the first token is FIELD01.
            string[] FormulaParameters = drSelectedPriceList[0]["Field21"].ToString().Split('#');
            DataTable dtM01 = null;
            // Only when the first token is FIELD01 are the rkaccm01 rows with FIELD07 = 'PR'
            // loaded into dtM01; otherwise dtM01 stays null and is passed to UpdatePriceList as
            // null.
            if (FormulaParameters.Length > 0 && FormulaParameters[0] == "FIELD01")
            {
                dbh.conManager.GetData($"Select FIELD01, Field02 from YR{CurrentYear}/rkaccm01 Where FIELD07 ='PR'", ref dtM01);
            }

            using (frmWait fr = new frmWait("Price List Updating.", "", () =>
            {
                // Only products with SPR above zero are sent to UpdatePriceList, each with its
                // FIELD01 code, SPR and Final Rate, which may have been set by an Excel import.
                foreach (DataRow dr in (dtcost.Select("[SPR] > 0")))
                {
                    pl.UpdatePriceList(PriceListCode, dr["FIELD01"].ToString(), dr["SPR"].ToString(), dr["Final Rate"].ToString(), drSelectedPriceList[0], IsPribevan, ref dtM01, ref dtUpdatedPrice);
                }
                // The old rows for this price list are deleted only after every update has been
                // applied in memory, and then dtUpdatedPrice is written back, so the table holds
                // the recomputed set.
                dbh.conManager.ExecuteNonQuery(CommandType.Text, $"DELETE from YR{CurrentYear}/rkaccm25 Where FIELD31 ='{PriceListCode}'");
                dbh.FillDBF(dtUpdatedPrice, "'YR" + CurrentYear + "\\rkaccm25'");
            }))
            {
                fr.ShowDialog();
            }
            // Column 1 of the selected price-list row supplies the name shown, trimmed of padding.
            MessageBox.Show($"Price List \"{drSelectedPriceList[0][1].ToString().Trim()}\" Updated Successfully.", "Miracle");
        }

        private void dgvProductCost_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            //Sets the value of the specified cell as needed
            try
            {
                // Both counts are checked so that no cell is read while the grid or the filtered
                // table is empty. Any other read error is swallowed and leaves the cell blank.
                if (dtFiltered.Rows.Count > 0 && dgvProductCost.RowCount > 0)
                    e.Value = dtFiltered.Rows[e.RowIndex][e.ColumnIndex];
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Every column named here must exist in dtcost; if one is missing, this method throws, and
        /// Load then exits the application. The hidden columns still hold data that import and the
        /// price-list update use.
        /// </summary>
        void FormatGried()
        {
            // Wrapping together with DisplayedCellsExceptHeaders row sizing lets long product
            // names grow a row's height rather than be cut off.
            dgvProductCost.Columns["Product Name"].DefaultCellStyle.WrapMode = DataGridViewTriState.True;
            dgvProductCost.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.DisplayedCellsExceptHeaders;
            dgvProductCost.Columns["Product Name"].AutoSizeMode =  DataGridViewAutoSizeColumnMode.Fill;
            dgvProductCost.Columns["recno"].Visible = false;
            dgvProductCost.Columns["Image"].Visible = false;
            dgvProductCost.Columns["field01"].Visible = false;//Item Code
            dgvProductCost.Columns["ImageName"].Visible = false;
            dgvProductCost.Columns["Box_Rs"].Visible = false;
            dgvProductCost.Columns["Box_Per"].Visible = false;
            dgvProductCost.Columns["Tra_Rs"].Visible = false;
            dgvProductCost.Columns["Tra_Per"].Visible = false;
            dgvProductCost.Columns["SPR_Per"].Visible = false;
            dgvProductCost.Columns["RPOMultiplier"].Visible = false;

            dgvProductCost.Columns["AX 1"].DefaultCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            dgvProductCost.Columns["AX 2"].DefaultCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            dgvProductCost.Columns["AX 3"].DefaultCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            dgvProductCost.Columns["AX 4"].DefaultCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            dgvProductCost.Columns["Total"].DefaultCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            dgvProductCost.Columns["+Box"].DefaultCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            dgvProductCost.Columns["+Transport"].DefaultCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            dgvProductCost.Columns["SPR"].DefaultCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            dgvProductCost.Columns["RPO"].DefaultCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            dgvProductCost.Columns["Final Rate"].DefaultCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;

            dgvProductCost.Columns["Product Name"].Width = 290;
            dgvProductCost.Columns["AX 1"].Width = 90;
            dgvProductCost.Columns["AX 2"].Width = 90;
            dgvProductCost.Columns["AX 3"].Width = 90;
            dgvProductCost.Columns["AX 4"].Width = 90;
            dgvProductCost.Columns["+Box"].Width = 90;
            dgvProductCost.Columns["+Transport"].Width = 110;
            dgvProductCost.Columns["SPR"].Width = 90;
            dgvProductCost.Columns["Final Rate"].Width = 90;

            // "n2" shows two decimals with group separators, for example 1234.5 as 1,234.50 under
            // an en-US culture.
            dgvProductCost.Columns["AX 1"].DefaultCellStyle.Format = "n2";
            dgvProductCost.Columns["AX 2"].DefaultCellStyle.Format = "n2";
            dgvProductCost.Columns["AX 3"].DefaultCellStyle.Format = "n2";
            dgvProductCost.Columns["AX 4"].DefaultCellStyle.Format = "n2";
            dgvProductCost.Columns["Total"].DefaultCellStyle.Format = "n2";
            dgvProductCost.Columns["+Box"].DefaultCellStyle.Format = "n2";
            dgvProductCost.Columns["+Transport"].DefaultCellStyle.Format = "n2";
            dgvProductCost.Columns["SPR"].DefaultCellStyle.Format = "n2";
            dgvProductCost.Columns["RPO"].DefaultCellStyle.Format = "n2";
            dgvProductCost.Columns["Final Rate"].DefaultCellStyle.Format = "n2";
        }

        private void txtProductName_TextChanged(object sender, EventArgs e)
        {
            try
            {
                // Each change to the text refilters at once; Filter keeps the text so that a later
                // sort click reapplies it.
                Filter = txtProductName.Text;
                NextTimeProcess();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        void NextTimeProcess()
        {
            try
            {
                // Sort and RowFilter are set on dtcost's DefaultView itself, so they remain on
                // dtcost between calls. Sort is only replaced, never cleared, once a column has
                // been chosen.
                dtView = dtcost.DefaultView;

                if (SortColumn != "")
                {
                    dtView.Sort = SortColumn + " " + SortType;
                }
                if (Filter != "")
                {
                    // Single quotes are doubled for the filter syntax, so a search of ab'c becomes
                    // [Product Name] LIKE '%ab''c%'.
                    dtView.RowFilter = "[Product Name] LIKE '%" + Filter.Replace("'", "''") + "%'";
                }
                else
                {
                    dtView.RowFilter = "";
                }

                // ToTable copies the sorted and filtered view into a new table. The grid then
                // reads dtFiltered by position, so its row order follows the view.
                dgvProductCost.Rows.Clear();
                dtFiltered = dtView.ToTable();
                // RowCount must equal dtFiltered's row count, or CellValueNeeded would index rows
                // outside the table.
                dgvProductCost.RowCount = dtFiltered.Rows.Count;

                if (dtFiltered.Rows.Count == dgvProductCost.RowCount)
                {
                    dgvProductCost.Refresh();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        private void btnShowImage_Click(object sender, EventArgs e)
        {
            ShowImage();
        }

        void ShowImage()
        {
            // Called from the button, a cell double-click and F5; with no current row nothing
            // opens.
            if (dgvProductCost.CurrentRow == null)
            {
                return;
            }

            string fileName = "";
            // An empty ImageName leaves fileName empty, and frmShowImage is still opened with only
            // the product name.
            if (dgvProductCost.CurrentRow.Cells["ImageName"].Value.ToString() != "")
            {
                fileName = Path.Combine(dbh.dbPath, "IMAGE", dgvProductCost.CurrentRow.Cells["ImageName"].Value.ToString());
            }
            // Each call opens a new modeless window, so repeated calls leave several windows open.
            frmShowImage frm = new frmShowImage(fileName, dgvProductCost.CurrentRow.Cells["Product Name"].Value.ToString());
            frm.Show();
            frm.BringToFront();
        }

        private void btnExport_Click(object sender, EventArgs e)
        {
            string cmpdPath = dbh.dbPath;
            // CostCalculation.xls in the company folder is the template. Each export copies it
            // into ExportFile under a name stamped with day, month, year, hour, minute and second.
            string sourceFilePath = Path.Combine(cmpdPath, "CostCalculation.xls");
            string ExportDirectory = Path.Combine(cmpdPath, "ExportFile");
            string ExportfileName = "CostCalculation_" + DateTime.Now.ToString("ddMMyyyy_HHmmss") + ".xls";

            if (!Directory.Exists(ExportDirectory))
            {
                Directory.CreateDirectory(ExportDirectory);
            }

            //Create copy of sourceFilePath in to ExportDirectory and rename it with ExportfileName

            if (File.Exists(sourceFilePath))
            {
                File.Copy(sourceFilePath, Path.Combine(ExportDirectory, ExportfileName));//dest: with new name
            }
            else
            {
                // Without the template nothing is exported.
                MessageBox.Show("Please Put Source File at Company Folder.", "Miracle", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // excelRowNo is pre-incremented before use, so the first product goes to row 3.
            // btnImport_Click starts reading at the same row.
            int excelRowNo = 2;
            FileInfo fi = new FileInfo(Path.Combine(ExportDirectory, ExportfileName));
            DataTable dt = dtcost.DefaultView.ToTable(false, new string[] { "Product Name", "Field01", "Size", "AX 1", "AX 2", "AX 3", "AX 4" });
            using (frmWait fr = new frmWait("Please Wait " + Environment.NewLine + "Exporting Data...", "", () =>
            {
                try
                {
                    using (ExcelPackage Pkg = new ExcelPackage(fi))//Open Excel
                    {
                        ExcelWorksheet WsData = Pkg.Workbook.Worksheets[1];
                        WsData.Column(2).Style.WrapText = true;
                        WsData.Column(2).Style.VerticalAlignment = OfficeOpenXml.Style.ExcelVerticalAlignment.Top;
                        // Rows come from dtcost in stored order, not the grid's filtered or sorted
                        // order. The product code goes in column C, which import uses to match
                        // rows.
                        foreach (DataRow dr in dtcost.Rows)
                        {
                            WsData.Cells["B" + ++excelRowNo].Value = dr["Product Name"];
                            WsData.Cells["C" + excelRowNo].Value = dr["FIELD01"];
                            WsData.Cells["D" + excelRowNo].Value = dr["Size"];
                            WsData.Cells["E" + excelRowNo].Value = dr["AX 1"];
                            WsData.Cells["F" + excelRowNo].Value = dr["AX 2"];
                            WsData.Cells["G" + excelRowNo].Value = dr["AX 3"];
                            WsData.Cells["H" + excelRowNo].Value = dr["AX 4"];
                        }
                        Pkg.Save();
                    }
                }
                catch (Exception ex)
                {
                    // On failure the copied file is deleted, so the File.Exists check below skips
                    // opening it.
                    File.Delete(Path.Combine(ExportDirectory, ExportfileName));
                    MessageBox.Show(ex.Message + Environment.NewLine + ex.StackTrace);
                }
            }))
            {
                fr.ShowDialog();
            }
            if (File.Exists(Path.Combine(ExportDirectory, ExportfileName)))
            {
                // Process.Start on the file path opens it in the application associated with .xls
                // files.
                Process.Start(Path.Combine(ExportDirectory, ExportfileName));
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            pnlUpdateRate.Visible = false;
        }

        /// <summary>
        /// KeyPreview is set in the designer, so these keys reach the form even while the grid or
        /// the text box has focus.
        /// </summary>
        private void frmCostCalc_KeyDown(object sender, KeyEventArgs e)
        {
            // F5 is tested on its own, separate from the Ctrl and Escape chain below.
            if (e.KeyCode == Keys.F5)
            {
                ShowImage();
            }
            if (e.Control && e.KeyCode == Keys.Return)
            {
                this.btnExport.Focus();
                btnExport_Click(btnExport, new EventArgs());
            }

            else if (e.Control && e.KeyCode == Keys.U)
            {
                this.btnUpdateRate.Focus();
                btnUpdateRate_Click(this.btnUpdateRate, new EventArgs());
            }
            else if (e.Control && e.KeyCode == Keys.I)
            {
                this.btnImport.Focus();
                btnImport_Click(this.btnUpdateRate, new EventArgs());
            }
            else if (e.KeyCode == Keys.Escape)
            {
                this.Close();
            }
        }

        private void btnImport_Click(object sender, EventArgs e)
        {
            // Starts in the ExportFile folder, where btnExport_Click writes its copies.
            OpenFileDialog OfdSelectFile = new OpenFileDialog();
            OfdSelectFile.Filter = "xls|*.xls";
            OfdSelectFile.InitialDirectory = Path.Combine(dbh.dbPath, "ExportFile");
            if (OfdSelectFile.ShowDialog() == DialogResult.OK)
            {
                using (frmWait fr = new frmWait("Please Wait...", "Importing Data", () =>
                {
                    try
                    {
                        //Read Excel
                        using (ExcelPackage Pkg = new ExcelPackage())//Open Excel)
                        {
                            using (var stream = File.OpenRead(OfdSelectFile.FileName))
                            {
                                // The stream is closed once Pkg.Load returns, because the package
                                // then holds the workbook in memory.
                                Pkg.Load(stream);
                            }
                            ExcelWorksheet worksheet = Pkg.Workbook.Worksheets.First();
                            // x counts data rows and xlsx is the sheet row, always x + 2; for
                            // example, x = 1 reads row 3. The loop ends after as many sheet rows
                            // as dtcost has rows, or at the sheet's last used row, whichever comes
                            // first.
                            for (int x = 1, xlsx = x + 2; x <= this.dtcost.Rows.Count && xlsx <= worksheet.Dimension.Rows; x++, xlsx = x + 2)
                            {
                                DataRow[] dtSelectedRow = new DataRow[] { };
                                // A row with an empty column C is skipped but still counts toward
                                // the row limit.
                                if (worksheet.Cells[xlsx, 3].Value == null)
                                {
                                    continue;
                                }
                                // Column C holds the product code. Values are written only when
                                // exactly one dtcost row has that FIELD01; codes with no match or
                                // several matches are ignored.
                                dtSelectedRow = this.dtcost.Select("FIELD01 = '" + worksheet.Cells[xlsx, 3].Value.ToString() + "'");
                                if(dtSelectedRow.Length==1)
                                {
                                    // Sheet columns E to T are mapped onto the cost columns, and
                                    // any empty cell is stored as 0. Columns K and N are not read.
                                    dtSelectedRow[0]["AX 1"] = worksheet.Cells[xlsx, 5].Value != null ? worksheet.Cells[xlsx, 5].Value : 0d;
                                    dtSelectedRow[0]["AX 2"] = worksheet.Cells[xlsx, 6].Value != null ? worksheet.Cells[xlsx, 6].Value : 0d;
                                    dtSelectedRow[0]["AX 3"] = worksheet.Cells[xlsx, 7].Value != null ? worksheet.Cells[xlsx, 7].Value : 0d;
                                    dtSelectedRow[0]["AX 4"] = worksheet.Cells[xlsx, 8].Value != null ? worksheet.Cells[xlsx, 8].Value : 0d;
                                    dtSelectedRow[0]["Total"] = worksheet.Cells[xlsx, 9].Value != null ? worksheet.Cells[xlsx, 9].Value : 0d;
                                    dtSelectedRow[0]["Box_Rs"] = worksheet.Cells[xlsx, 10].Value != null ? worksheet.Cells[xlsx, 10].Value : 0d;
                                    dtSelectedRow[0]["+Box"] = worksheet.Cells[xlsx, 12].Value != null ? worksheet.Cells[xlsx, 12].Value : 0d;
                                    dtSelectedRow[0]["Tra_Rs"] = worksheet.Cells[xlsx, 13].Value != null ? worksheet.Cells[xlsx, 13].Value : 0d;
                                    dtSelectedRow[0]["+Transport"] = worksheet.Cells[xlsx, 15].Value != null ? worksheet.Cells[xlsx, 15].Value : 0d;
                                    dtSelectedRow[0]["SPR_Per"] = worksheet.Cells[xlsx, 16].Value != null ? worksheet.Cells[xlsx, 16].Value : 0d;
                                    dtSelectedRow[0]["SPR"] = worksheet.Cells[xlsx, 17].Value != null ? worksheet.Cells[xlsx, 17].Value : 0d;
                                    dtSelectedRow[0]["RPOMultiplier"] = worksheet.Cells[xlsx, 18].Value != null ? worksheet.Cells[xlsx, 18].Value : 0d;
                                    dtSelectedRow[0]["RPO"] = worksheet.Cells[xlsx, 19].Value != null ? worksheet.Cells[xlsx, 19].Value : 0d;
                                    dtSelectedRow[0]["Final Rate"] = worksheet.Cells[xlsx, 20].Value != null ? worksheet.Cells[xlsx, 20].Value : 0d;
                                }
                            }//For Loop Ends Here
                        }//using Statement Ends Here
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message + Environment.NewLine + ex.StackTrace);
                    }
                }))
                {
                    fr.ShowDialog();
                }
                //now Reflact changes
                NextTimeProcess();
            }
        }
    }
}
