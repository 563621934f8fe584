/*
 * One form serves two modes, chosen by the report name given to the constructor. For "Stock" it
 * lists product stock with a search box and exports it to Excel; for any other name it loads one
 * order's lines through Pribevan.VerifyOrderQty and lets the user approve that order. The
 * constructor stores the year, voucher code, user code and flag, and builds a DbHandler from the
 * company path. The Load handler then fills the grid for the chosen mode, and the single button
 * runs either the export or the approval writes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Windows.Forms;
using LorbeDor.Class;
using System.IO;
using System.Drawing;
using System.Linq;

namespace LorbeDor
{
    public class frmShortage : Form
    {
        /// <summary>
        /// Built in the constructor from the company path; gives the database folder for the export
        /// and image paths and the connection every query here uses.
        /// </summary>
        private DbHandler dbh;
        /// <summary>
        /// Put into every table name as YR{CurrentYear}/..., so it picks which year's tables are
        /// read and written.
        /// </summary>
        string CurrentYear = "";
        string ReportName = "";
        /// <summary>
        /// Matched against FIELD01 of RKACCT41; when empty, the Load handler loads nothing in
        /// approval mode.
        /// </summary>
        string T41VoucherCode = "";
        /// <summary>
        /// Used only as the first argument of GenerateStockReport in stock mode.
        /// </summary>
        bool IsPribevan;
        /// <summary>
        /// Written to FIELD17 of the approved order and FIELD02 of the activity row.
        /// </summary>
        string UserCode = "";

        private System.ComponentModel.IContainer components;
        private Label label1;
        private Label label3;
        private DataGridView dgvShortage;
        private Label lblOrderDate;
        private Label lblPartyName;
        private Button btnApprove;
        private TextBox txtProductName;
        private ToolTip toolTip1;
        private Label lblOrderNo;
        private Label label4;


        public frmShortage(string _CmpPath, string _CurrentYear, string _ReportName, string _T41VoucherCode, bool _IsPribevan, string _UserCode)
        {
            InitializeComponent();
            ReportName = _ReportName;
            UserCode = _UserCode;
            // Only "Shortage" gets the approval title; any other name gets "<name> Report", so
            // "Stock" gives "Stock Report".
            if (ReportName == "Shortage")
            {
                this.Text = "Approve Order";
            }
            else
            {
                this.Text = ReportName + " Report";
            }


            CurrentYear = _CurrentYear;
            T41VoucherCode = _T41VoucherCode;
            IsPribevan = _IsPribevan;
            dbh = new DbHandler(_CmpPath);
        }


        /// <summary>
        /// In stock mode this exports the grid. Otherwise it writes a log row, then clears the
        /// order's pending flag. Only when that update changes a row does it record a user-activity
        /// row and close the dialog with Yes.
        /// </summary>
        private void btnApprove_Click(object sender, EventArgs e)
        {
            if (ReportName == "Stock")
            {
                // Copy takes every row of the bound table, so rows hidden by the search filter are
                // still exported.
                DataTable dtExport = ((DataTable)dgvShortage.DataSource).Copy();
                string[] exportColumns = { "ImageName", "Product Name", "Closing Qty" };
                // The file name carries a ddMMyyyy_HHmmss stamp, so exports made in different
                // seconds get different names.
                if (!GlobalClass.ExportTableToExcel("Stock", dtExport, Path.Combine(dbh.dbPath, "ExportFile"), "ImageName", Path.Combine(dbh.dbPath, "IMAGE"), exportColumns, "Stock_" + DateTime.Now.ToString("ddMMyyyy_HHmmss") + ".xls"))
                {
                    MessageBox.Show("Error While export Data.", "Miracle");
                    return;
                }
            }
            else
            {

                // Ten-character value used for both zm01f01 and zm01f02 of the log row; unlike the
                // activity ID below, it is not checked against existing rows.
                string RandomNo = GlobalClass.GenRandomNo(10);
                string sqlstr = "";
                // The order row's RECNO() is read first so the log row can store it in zm01f12.
                string UID = dbh.conManager.GetValue(string.Format("Select RECNO() FROM YR{0}/RKACCT41 WHERE FIELD01='{1}'", CurrentYear, T41VoucherCode));
                // The time is formatted as comma-separated parts so it fits the
                // DATETIME(y,m,d,h,m,s) call in the SQL text.
                sqlstr = string.Format(@"INSERT INTO YR{1}/RKACCZ01 
                    (zm01f01, zm01f02, zm01f09, zm01f10, zm01f11, zm01f14, zm01f03, zm01f04, zm01f05, zm01f06, zm01f07, zm01f08, zm01f12, zm01f13)
                     VALUES 
                    ('{4}', '{4}', '', 0, 0, 0, 'YR.RKACCT41', '{0}', 'OPTN', 'E', '{1}', 'OS', {2}, DATETIME({3})) "
                                , T41VoucherCode, CurrentYear, UID, DateTime.Now.ToString("yyyy,MM,dd,HH,mm,ss"), RandomNo);
                // This insert runs whether or not the update below changes any row.
                dbh.conManager.ExecuteNonQuery(System.Data.CommandType.Text, sqlstr);

                // Only rows still marked FIELD75='1' with FIELD99='OS' are set to '0', so a second
                // approval of the same order changes nothing. The affected-row count then gates
                // the remaining steps.
                sqlstr = string.Format("UPDATE YR{0}/RKACCT41 SET FIELD75='0', FIELD17 = '{2}' WHERE FIELD01='{1}' AND FIELD99='OS' AND FIELD75='1'", CurrentYear, T41VoucherCode, UserCode);
                if (dbh.conManager.ExecuteNonQuery(System.Data.CommandType.Text, sqlstr) > 0)
                {

                    string UserActivityID = GlobalClass.GenRandomNo(12);

                    // A new 12-character ID is generated until no RKACCU01 row has it as FIELD01.
                    while (dbh.conManager.RecordExist(System.Data.CommandType.Text, string.Format("Select RECNO() As UID FROM YR{0}/RKACCU01 WHERE FIELD01 = '{1}'", CurrentYear, UserActivityID)))
                    {
                        UserActivityID = GlobalClass.GenRandomNo(12);
                    }

                    // Date and time go to separate fields: FIELD05 gets DATETIME of the date, and
                    // FIELD09 gets the HH,mm,ss string.
                    sqlstr = string.Format(@"INSERT INTO YR{5}/RKACCU01 (FIELD01, FIELD02, FIELD03, FIELD04, FIELD05, FIELD06,  FIELD07, FIELD08, FIELD09,FIELD10, U01F11, U01F12, U01F13, U01F98) VALUES ('{0}', '{1}', '{2}', 'D', DATETIME({3}), '','N','TR','{4}','','',DATETIME(1899,12,30), 0,'OS')",
                           UserActivityID, UserCode, T41VoucherCode, DateTime.Now.ToString("yyyy,MM,dd"), DateTime.Now.ToString("HH,mm,ss"), CurrentYear);
                    dbh.conManager.ExecuteNonQuery(System.Data.CommandType.Text, sqlstr);

                    MessageBox.Show("Order Approve successfully.", "Miracle");
                    // Setting DialogResult closes a modally shown form and reports the approval to
                    // the caller. When the update matched nothing, no message appears and the form
                    // stays open.
                    this.DialogResult = DialogResult.Yes;
                }
            }
        }


        private void frmShortage_Load(object sender, EventArgs e)
        {
            // Stock mode reuses the date caption label as the search caption, shows the search box
            // and relabels the button Export.
            if (ReportName == "Stock")
            {
                label3.Text = "Search Product:";
                txtProductName.Visible = true;
                btnApprove.Text = "Export";
                dgvShortage.BringToFront();
                FillStockGried();
            }
            else
            {
                DataTable dtShortage = new DataTable();

                // With no voucher code nothing is loaded, so the grid stays empty.
                if (T41VoucherCode != "")
                {
                    Pribevan acr = new Pribevan(ref dbh, CurrentYear);
                    // One row comes back per order line; date, party, order number and the
                    // approval flag are read from the first row only.
                    dtShortage = acr.VerifyOrderQty(T41VoucherCode);

                    if (dtShortage.Rows.Count > 0)
                    {
                        lblOrderDate.Text = dtShortage.Rows[0]["VDate"].ToString().Trim();
                        lblPartyName.Text = dtShortage.Rows[0]["PartyName"].ToString().Trim();
                        lblOrderNo.Text = dtShortage.Rows[0]["Field12"].ToString().Trim();
                        // A Field75 of "0" is the state the approval update leaves behind, so the
                        // button is disabled and the party name turns red; the lines still load
                        // for viewing.
                        if (dtShortage.Columns.Contains("Field75") && dtShortage.Rows[0]["Field75"].ToString() == "0")
                        {
                            MessageBox.Show("Order Already Approve.", "Raw Material Shortage", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            lblPartyName.ForeColor = Color.Red;
                            btnApprove.Enabled = false;
                        }

                        // Field75 and Field12 must exist here, because Remove throws when a column
                        // is missing.
                        dtShortage.Columns.Remove("Field75");
                        dtShortage.Columns.Remove("Field12");


                    }
                    else
                    {
                        lblOrderDate.Text = "";
                        lblPartyName.Text = "";
                        // An empty result disables the button and returns before the grid is
                        // bound.
                        MessageBox.Show("Order Not found.", "Raw Material Shortage", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        btnApprove.Enabled = false;
                        return;
                    }


                    dtShortage.Columns.Remove("VDate");
                    dtShortage.Columns.Remove("PartyName");
                    // Columns are generated at binding, after the header columns were removed;
                    // productcode, CSRNO and MSRNO must be present, since they are hidden by name.
                    dgvShortage.DataSource = dtShortage;
                    dgvShortage.ReadOnly = true;
                    dgvShortage.AllowUserToAddRows = false;
                    dgvShortage.Columns["productcode"].Visible = false;
                    dgvShortage.Columns["CSRNO"].Visible = false;
                    dgvShortage.Columns["MSRNO"].Visible = false;

                    DataGridViewCellStyle style = new DataGridViewCellStyle();
                    style.Font = new Font("Verdana", 10, FontStyle.Bold);
                    style.BackColor = Color.Silver;
                    style.ForeColor = Color.Black;
                    dgvShortage.ColumnHeadersDefaultCellStyle = new DataGridViewCellStyle(style);
                    dgvShortage.SelectionMode = DataGridViewSelectionMode.FullRowSelect;

                    DataGridViewCellStyle style1 = new DataGridViewCellStyle();
                    style1.Font = new Font("Verdana", 10);
                    style1.ForeColor = Color.Black;
                    style1.SelectionBackColor = SystemColors.Highlight;
                    style1.SelectionForeColor = SystemColors.HighlightText;
                    dgvShortage.DefaultCellStyle = new DataGridViewCellStyle(style1);

                    dgvShortage.Columns["Shortage Qty"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                    dgvShortage.Columns["Shortage Qty"].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleRight;
                    dgvShortage.Columns["Order Qty"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                    dgvShortage.Columns["Order Qty"].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleRight;
                    dgvShortage.Columns["Order Qty"].Width = 120;
                    dgvShortage.Columns["Shortage Qty"].Width = 120;

                    // Sorting is turned off for every column, so rows keep the order
                    // VerifyOrderQty returned.
                    foreach (DataGridViewColumn c in dgvShortage.Columns)
                    {
                        c.SortMode = DataGridViewColumnSortMode.NotSortable;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the stock table behind a wait dialog, then reshapes and styles it for the grid
        /// and the export.
        /// </summary>
        private void FillStockGried()
        {
            DataTable dtStock = new DataTable();

            Pribevan acr = new Pribevan(ref dbh, CurrentYear);

            // dtStock is captured by the lambda, so the table the action assigns is the one
            // reshaped after ShowDialog returns.
            using (frmWait frm = new frmWait("Stock calculating.", "",
                  new Action(() =>
                  {
                      dtStock = acr.GenerateStockReport(IsPribevan, false, false);
                  })
           ))
            {
                frm.ShowDialog();
            }

            // The report must contain PUM21F58, ProductCode, ProductName and closing. The renames
            // give the headings that the export column list in btnApprove_Click and the search
            // filter use.
            dtStock.Columns.Remove("PUM21F58");
            dtStock.Columns.Remove("ProductCode");
            dtStock.Columns["ProductName"].ColumnName = "Product Name";
            dtStock.Columns["closing"].ColumnName = "Closing Qty";
            // ToTable keeps just these four columns in this order, keeps duplicate rows (distinct
            // is false) and names the table Stock.
            dtStock = dtStock.DefaultView.ToTable("Stock", false, "Image", "Product Name", "Closing Qty", "ImageName");
            dgvShortage.DataSource = dtStock;
            // ImageName stays in the table for the export but is hidden in the grid.
            dgvShortage.Columns["ImageName"].Visible = false;
            dgvShortage.AllowUserToAddRows = false;

            DataGridViewCellStyle style = new DataGridViewCellStyle();
            style.Font = new Font("Verdana", 10, FontStyle.Bold);
            style.BackColor = Color.Silver;
            style.ForeColor = Color.Black;
            dgvShortage.ColumnHeadersDefaultCellStyle = new DataGridViewCellStyle(style);
            dgvShortage.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dgvShortage.Columns["Closing Qty"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            dgvShortage.Columns["Closing Qty"].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleRight;
            dgvShortage.Columns["Closing Qty"].Width = 120;
            // "n2" shows two decimals with group separators, so 1234.5 appears as 1,234.50 under
            // an en-US culture.
            dgvShortage.Columns["Closing Qty"].DefaultCellStyle.Format = "n2";
            dgvShortage.Columns["Image"]?.Width = 150;
            dgvShortage.Columns["Product Name"].DefaultCellStyle.WrapMode = DataGridViewTriState.True;
            // AllCells lets each row grow to fit wrapped product names and images.
            dgvShortage.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;

            DataGridViewCellStyle style1 = new DataGridViewCellStyle();
            style1.Font = new Font("Verdana", 10);
            style1.ForeColor = Color.Black;
            style1.SelectionBackColor = SystemColors.Highlight;
            style1.SelectionForeColor = SystemColors.HighlightText;
            dgvShortage.DefaultCellStyle = new DataGridViewCellStyle(style1);
        }

        private void frmShortage_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview is on, so these keys work whichever control has focus. Ctrl+Enter does
            // nothing while the button is disabled, as for a missing or already approved order.
            if (e.Control && e.KeyCode == Keys.Enter && btnApprove.Enabled)
            {
                btnApprove.Focus();
                btnApprove_Click(btnApprove, new EventArgs());
            }

            if (e.KeyCode == Keys.Escape)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Filters the bound table's DefaultView, which the grid displays. Single quotes are
        /// doubled so text containing an apostrophe stays a valid LIKE literal. This needs a
        /// "Product Name" column, which only stock mode binds.
        /// </summary>
        private void txtProductName_TextChanged(object sender, EventArgs e)
        {
            DataTable dt = (DataTable)dgvShortage.DataSource;
            dt.DefaultView.RowFilter = "[Product Name] LIKE '%" + txtProductName.Text.Replace("'", "''") + "%'";
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout; it wires the Click, TextChanged, Load and KeyDown handlers above and
        /// turns on KeyPreview.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.label1 = new Label();
            this.label3 = new Label();
            this.dgvShortage = new DataGridView();
            this.lblOrderDate = new Label();
            this.lblPartyName = new Label();
            this.btnApprove = new Button();
            this.txtProductName = new TextBox();
            this.toolTip1 = new ToolTip(this.components);
            this.lblOrderNo = new Label();
            this.label4 = new Label();
            ((System.ComponentModel.ISupportInitialize)(this.dgvShortage)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new Font("Verdana", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new Point(517, 13);
            this.label1.Margin = new Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new Size(76, 14);
            this.label1.TabIndex = 0;
            this.label1.Text = "Party A/c:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new Font("Verdana", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new Point(16, 13);
            this.label3.Margin = new Padding(4, 0, 4, 0);
            this.label3.Name = "label3";
            this.label3.Size = new Size(86, 14);
            this.label3.TabIndex = 2;
            this.label3.Text = "Order Date:";
            // 
            // dgvShortage
            // 
            this.dgvShortage.AccessibleRole = AccessibleRole.None;
            this.dgvShortage.AllowUserToAddRows = false;
            this.dgvShortage.AllowUserToDeleteRows = false;
            this.dgvShortage.AllowUserToResizeRows = false;
            this.dgvShortage.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
            this.dgvShortage.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.dgvShortage.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.DisplayedCellsExceptHeaders;
            this.dgvShortage.BackgroundColor = Color.White;
            this.dgvShortage.BorderStyle = BorderStyle.None;
            this.dgvShortage.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvShortage.Location = new Point(9, 40);
            this.dgvShortage.Margin = new Padding(4, 3, 4, 3);
            this.dgvShortage.MultiSelect = false;
            this.dgvShortage.Name = "dgvShortage";
            this.dgvShortage.ReadOnly = true;
            this.dgvShortage.RowHeadersVisible = false;
            this.dgvShortage.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dgvShortage.ShowCellErrors = false;
            this.dgvShortage.ShowEditingIcon = false;
            this.dgvShortage.ShowRowErrors = false;
            this.dgvShortage.Size = new Size(911, 447);
            this.dgvShortage.TabIndex = 3;
            // 
            // lblOrderDate
            // 
            this.lblOrderDate.AutoSize = true;
            this.lblOrderDate.Location = new Point(130, 13);
            this.lblOrderDate.Margin = new Padding(4, 0, 4, 0);
            this.lblOrderDate.Name = "lblOrderDate";
            this.lblOrderDate.Size = new Size(37, 14);
            this.lblOrderDate.TabIndex = 5;
            this.lblOrderDate.Text = "Date";
            // 
            // lblPartyName
            // 
            this.lblPartyName.AutoSize = true;
            this.lblPartyName.Location = new Point(600, 13);
            this.lblPartyName.Margin = new Padding(4, 0, 4, 0);
            this.lblPartyName.Name = "lblPartyName";
            this.lblPartyName.Size = new Size(43, 14);
            this.lblPartyName.TabIndex = 6;
            this.lblPartyName.Text = "Name";
            // 
            // btnApprove
            // 
            this.btnApprove.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.btnApprove.Location = new Point(820, 494);
            this.btnApprove.Margin = new Padding(4, 3, 4, 3);
            this.btnApprove.Name = "btnApprove";
            this.btnApprove.Size = new Size(100, 25);
            this.btnApprove.TabIndex = 7;
            this.btnApprove.Text = "Approve";
            this.toolTip1.SetToolTip(this.btnApprove, "Ctrl + Entr");
            this.btnApprove.UseVisualStyleBackColor = true;
            this.btnApprove.Click += new EventHandler(this.btnApprove_Click);
            // 
            // txtProductName
            // 
            this.txtProductName.Location = new Point(127, 10);
            this.txtProductName.Margin = new Padding(4, 3, 4, 3);
            this.txtProductName.Name = "txtProductName";
            this.txtProductName.Size = new Size(555, 22);
            this.txtProductName.TabIndex = 8;
            this.txtProductName.Visible = false;
            this.txtProductName.TextChanged += new EventHandler(this.txtProductName_TextChanged);
            // 
            // lblOrderNo
            // 
            this.lblOrderNo.AutoSize = true;
            this.lblOrderNo.Location = new Point(361, 13);
            this.lblOrderNo.Margin = new Padding(4, 0, 4, 0);
            this.lblOrderNo.Name = "lblOrderNo";
            this.lblOrderNo.Size = new Size(64, 14);
            this.lblOrderNo.TabIndex = 10;
            this.lblOrderNo.Text = "Order No";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new Font("Verdana", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new Point(278, 13);
            this.label4.Margin = new Padding(4, 0, 4, 0);
            this.label4.Name = "label4";
            this.label4.Size = new Size(77, 14);
            this.label4.TabIndex = 9;
            this.label4.Text = "Order No.:";
            // 
            // frmShortage
            // 
            this.AutoScaleDimensions = new SizeF(8F, 14F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(928, 524);
            this.Controls.Add(this.txtProductName);
            this.Controls.Add(this.lblOrderNo);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.btnApprove);
            this.Controls.Add(this.lblPartyName);
            this.Controls.Add(this.lblOrderDate);
            this.Controls.Add(this.dgvShortage);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label1);
            this.Font = new Font("Verdana", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.KeyPreview = true;
            this.Margin = new Padding(4, 3, 4, 3);
            this.Name = "frmShortage";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Raw Material Shortage";
            this.Load += new EventHandler(this.frmShortage_Load);
            this.KeyDown += new KeyEventHandler(this.frmShortage_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.dgvShortage)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
