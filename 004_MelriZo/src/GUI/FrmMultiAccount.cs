using System;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using MelriZo.Properties;

namespace MelriZo.GUI
{
    /// <summary>
    /// Taxpayer details of every account with a GSTIN in one grid: the stored registration status
    /// (RKGSTR05) and the returns filed in the year (RKGSTR06). The ticked accounts are fetched
    /// again through GetTPDetails/GetTPReturnStatus (or the portal's GP_ calls), and the grid can
    /// be exported to Excel beside the single-account export.
    /// </summary>
    public class FrmMultiAccount : Form
    {
        public bool Is_Licenced = true;
        public bool Is_Syderio = true;

        private string gstin, customerId, dbPath, fy, login;
        private int year;
        private DataGridView DtGvAccounts;
        private Button BtnGetDetails, BtnExport, BtnClose;
        private CheckBox ChkAll;

        public FrmMultiAccount(string _gstin, string _customerId, string _dbPath, int _year, string _fy, string _login)
        {
            gstin = _gstin;
            customerId = _customerId;
            dbPath = _dbPath;
            year = _year;
            fy = _fy;
            login = _login;
            InitializeComponent();
        }

        private void FrmMultiAccount_Load(object sender, EventArgs e)
        {
            Icon = Resources.miracle;
            // Unlicensed users see only the stored data.
            BtnGetDetails.Enabled = Is_Licenced;
            FillAccounts();
        }

        public DataTable GetAccounts()
        {
            Class.DbHandlerNew db = new Class.DbHandlerNew(dbPath);
            DataTable dt = db.GetData(@"Select m01.Field01 As 'Code', m01.Field02 As 'Party Name', m01.M01F05 As 'GSTIN',
                                GR05F04 As 'GSTIN Status', GR05F05 As 'Last Checked', GR05F06 As 'Legal Name Of Business', GR05F11 As 'Taxpayer Type'
                            From RKACCM01 m01 Left Join RKGSTR05 On m01.field01 = GR05F01
                            Where Len(Trim(m01.M01F05)) > 0 Order By m01.Field02");
            DataTable rtn = db.GetData("Select GR06F01, GR06F02, GR06F03 From RKGSTR06");
            db.Close();
            // The provider gives the names in lower case.
            string[] names = { "Code", "Party Name", "GSTIN", "GSTIN Status", "Last Checked", "Legal Name Of Business", "Taxpayer Type" };
            for (int i = 0; i < names.Length; i++) dt.Columns[i].ColumnName = names[i];
            foreach (DataRow r in dt.Rows)
                foreach (DataColumn c in dt.Columns)
                    if (r[c] is string) r[c] = ((string)r[c]).Trim();

            // One column per return type: the months of the year it was filed for.
            foreach (string rtnType in new[] { "GSTR1", "GSTR3B" })
            {
                dt.Columns.Add(rtnType + " Filed", typeof(string));
                foreach (DataRow r in dt.Rows)
                {
                    int filed = 0;
                    foreach (DataRow f in rtn.Select("Trim(GR06F01) = '" + r["Code"].ToString().Trim().Replace("'", "''") + "' And Trim(GR06F03) = '" + rtnType + "'"))
                    {
                        string prd = f["GR06F02"].ToString().Trim();
                        int m, y;
                        if (prd.Length == 6 && int.TryParse(prd.Substring(0, 2), out m) && int.TryParse(prd.Substring(2), out y)
                            && ((y == year && m >= 4) || (y == year + 1 && m <= 3)))
                            filed++;
                    }
                    r[rtnType + " Filed"] = filed + " / 12";
                }
            }
            return dt;
        }

        private void FillAccounts()
        {
            DataTable dt = GetAccounts();
            dt.Columns.Add("Select", typeof(bool)).SetOrdinal(0);
            foreach (DataRow r in dt.Rows) r["Select"] = false;
            DtGvAccounts.DataSource = dt;
            foreach (DataGridViewColumn c in DtGvAccounts.Columns) c.ReadOnly = c.Name != "Select";
            DtGvAccounts.ClearSelection();
        }

        private void ChkAll_CheckedChanged(object sender, EventArgs e)
        {
            foreach (DataRow r in ((DataTable)DtGvAccounts.DataSource).Rows) r["Select"] = ChkAll.Checked;
        }

        private void BtnGetDetails_Click(object sender, EventArgs e)
        {
            DtGvAccounts.EndEdit();
            string errors = "";
            foreach (DataRow r in ((DataTable)DtGvAccounts.DataSource).Rows)
            {
                if (!(r["Select"] is bool) || !(bool)r["Select"]) continue;
                string code = r["Code"].ToString().Trim(), sgstin = r["GSTIN"].ToString().Trim();
                int ok = Is_Syderio ? MR.GetTPDetails(gstin, customerId, dbPath, sgstin, code) : MR.GP_GetTPDetails(dbPath, sgstin, code, login);
                if (ok == 1)
                    ok = Is_Syderio ? MR.GetTPReturnStatus(gstin, customerId, dbPath, sgstin, fy, code) : MR.GP_GetTPReturnStatus(dbPath, sgstin, fy, code, login);
                if (ok == 0) errors += sgstin + " : " + MR.GetLastError() + Environment.NewLine;
            }
            FillAccounts();
            if (errors.Length > 0)
                MessageBox.Show(errors, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// &lt;drive&gt;\MirReport\&lt;fy&gt;\&lt;company no-name&gt;\TaxPayer Details\TaxpayerDetails_&lt;fy&gt;.xlsx,
        /// the folder of the single-account export.
        /// </summary>
        public string ExportToExcel()
        {
            Class.DbHandlerNew db = new Class.DbHandlerNew(dbPath);
            DataTable cmp = db.GetData("Select Field01,Field02 from ..\\rkaccm00;");
            db.Close();
            string cmpFolder = cmp.Rows.Count > 0 ? cmp.Rows[0][0].ToString().Trim() + "-" + cmp.Rows[0][1].ToString().Trim() : "";
            string folder = Path.Combine(Path.GetPathRoot(dbPath), "MirReport", fy, cmpFolder, "TaxPayer Details");
            Directory.CreateDirectory(folder);
            string filePath = Path.Combine(folder, "TaxpayerDetails_" + fy + ".xlsx");
            if (File.Exists(filePath)) File.Delete(filePath);

            DataTable dt = GetAccounts();
            using (OfficeOpenXml.ExcelPackage excel = new OfficeOpenXml.ExcelPackage(new FileInfo(filePath)))
            {
                OfficeOpenXml.ExcelWorksheet ws = excel.Workbook.Worksheets.Add("Taxpayer Details");
                ws.Cells["A1"].LoadFromDataTable(dt, true);
                ws.Row(1).Style.Font.Bold = true;
                int col = dt.Columns.IndexOf("Last Checked") + 1;
                ws.Column(col).Style.Numberformat.Format = "dd-mm-yyyy hh:mm";
                ws.Cells[ws.Dimension.Address].AutoFitColumns();
                excel.Save();
            }
            return filePath;
        }

        private void BtnExport_Click(object sender, EventArgs e)
        {
            try
            {
                string filePath = ExportToExcel();
                if (MessageBox.Show("Exported to " + filePath + Environment.NewLine + "Open the file?", Text,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                    Process.Start(filePath);
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void InitializeComponent()
        {
            this.DtGvAccounts = new DataGridView();
            this.BtnGetDetails = new Button();
            this.BtnExport = new Button();
            this.BtnClose = new Button();
            this.ChkAll = new CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.DtGvAccounts)).BeginInit();
            this.SuspendLayout();
            this.DtGvAccounts.AllowUserToAddRows = false;
            this.DtGvAccounts.AllowUserToDeleteRows = false;
            this.DtGvAccounts.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.DtGvAccounts.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            this.DtGvAccounts.BackgroundColor = Color.White;
            this.DtGvAccounts.Location = new Point(12, 12);
            this.DtGvAccounts.Name = "DtGvAccounts";
            this.DtGvAccounts.RowHeadersVisible = false;
            this.DtGvAccounts.Size = new Size(960, 440);
            this.DtGvAccounts.TabIndex = 0;
            this.ChkAll.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.ChkAll.Location = new Point(12, 466);
            this.ChkAll.Size = new Size(120, 24);
            this.ChkAll.Text = "Select &All";
            this.ChkAll.CheckedChanged += new EventHandler(this.ChkAll_CheckedChanged);
            this.BtnGetDetails.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.BtnGetDetails.Location = new Point(540, 462);
            this.BtnGetDetails.Size = new Size(186, 30);
            this.BtnGetDetails.Text = "Get &Taxpayer Details";
            this.BtnGetDetails.Click += new EventHandler(this.BtnGetDetails_Click);
            this.BtnExport.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.BtnExport.Location = new Point(736, 462);
            this.BtnExport.Size = new Size(110, 30);
            this.BtnExport.Text = "&Export";
            this.BtnExport.Click += new EventHandler(this.BtnExport_Click);
            this.BtnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.BtnClose.DialogResult = DialogResult.Cancel;
            this.BtnClose.Location = new Point(856, 462);
            this.BtnClose.Size = new Size(110, 30);
            this.BtnClose.Text = "&Close";
            this.CancelButton = this.BtnClose;
            this.ClientSize = new Size(984, 504);
            this.Controls.Add(this.DtGvAccounts);
            this.Controls.Add(this.ChkAll);
            this.Controls.Add(this.BtnGetDetails);
            this.Controls.Add(this.BtnExport);
            this.Controls.Add(this.BtnClose);
            this.Font = new Font("Verdana", 9F);
            this.Name = "FrmMultiAccount";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Taxpayer Details";
            this.Load += new EventHandler(this.FrmMultiAccount_Load);
            ((System.ComponentModel.ISupportInitialize)(this.DtGvAccounts)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
