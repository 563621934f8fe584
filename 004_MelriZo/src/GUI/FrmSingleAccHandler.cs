/*
 * Checks a financial year, data folder and account code, then shows taxpayer and return-filing
 * details for a GST account or for the company in a FrmSingleAccount dialog, and can export them
 * to an Excel sheet. Validate must run first: it creates db and sets fy_start, cmpNo, cmpName and
 * exportFilePath, which every later query and the export rely on. When the RKGSTR05 taxpayer rows
 * or RKGSTR06 return rows are missing for the account, the show methods fetch them through MR
 * calls before opening the form. The isSyderio flag picks which set of MR calls is used.
 */
using System;
using System.Windows.Forms;
using System.Data;
using Newtonsoft.Json;
using System.IO;
using frmWait = LorbeDor.frmWait;

namespace MelriZo.GUI
{
    public class FrmSingleAccHandler
    {
        /// <summary>
        /// Filled once by the constructor and read by the validation, query and MR calls.
        /// accountCode and sgstin are pasted directly into SQL text.
        /// </summary>
        private string gstn = "", customerId = "", dataPath = "", accountCode = "", sgstin = "", fy = "";
        private bool isSyderio;
        public bool isPartyData;
        /// <summary>
        /// Both are set only by Validate. A year that fails to parse leaves 0.
        /// </summary>
        private int fy_start, fy_end;
        /// <summary>
        /// Null until Validate reaches the point where the folder, year and code checks have
        /// passed.
        /// </summary>
        Class.DbHandlerNew db;
        public bool isLicensed = true;
        /// <summary>
        /// cmpNo, cmpName and exportFilePath come from Validate. LOGIN is passed to the non-Syderio
        /// MR calls.
        /// </summary>
        string cmpNo = "", cmpName = "", exportFilePath = "",LOGIN="";

        public FrmSingleAccHandler(string _gstn, string _customerId, string _dataPath, string _accountCode,
            string _sgstin, string _fy, bool _isSyderio, bool _isLicensed, string _login)
        {
            gstn = _gstn;
            customerId = _customerId;
            dataPath = _dataPath;
            accountCode = _accountCode;
            sgstin = _sgstin;
            fy = _fy;
            isSyderio = _isSyderio;
            isLicensed = _isLicensed;
            LOGIN=_login;

        }

        #region Validations
        /// <summary>
        /// On success, msg is left unchanged, so callers pass an empty string and treat any
        /// non-empty result as failure. Worked example: "2023-24" gives fy_start 2023, and fy_end
        /// is built from "20" + "24" = 2024. A value like "2023-23" gives equal years and is
        /// rejected.
        /// </summary>
        public void Validate(ref string msg)
        {

            GlobalClass.WriteLog("Validate Process", GlobalClass.LogType.Info);

            string[] year = fy.Split('-');
            if (year.Length == 2)
            {
                int.TryParse(year[0], out fy_start);
                // The first two digits of the start year are placed in front of the short end
                // year. This rebuilds a four-digit end year.
                int.TryParse(year[0].Substring(0, 2) + year[1], out fy_end);

                if (fy_start == fy_end || fy_start < 2019)
                {
                    msg = "Invalid financial year";
                    return;

                }
                // The financial year starts in April, as GetReturnData shows. From April to
                // December, the latest allowed end year is next calendar year. In May 2024,
                // "2024-25" (end 2025) passes and "2025-26" (end 2026) fails.
                if (DateTime.Now.Month >= 4 && DateTime.Now.Month <= 12)
                {
                    if (fy_end > (DateTime.Now.Year + 1))
                    {
                        msg = "Invalid financial year";
                        return;
                    }
                }
                // From January to March, the current financial year already ends this calendar
                // year. So the end year may not pass the current year.
                if (DateTime.Now.Month >= 1 && DateTime.Now.Month <= 3)
                {
                    if (fy_end > (DateTime.Now.Year))
                    {
                        msg = "Invalid financial year";
                        return;
                    }
                }
                
            }
            else
            {
                msg = "Invalid financial year";
                return;
            }

            if (!Directory.Exists(dataPath))
            {
                msg = "Invalid data path";
                return;
            }
            if (string.IsNullOrWhiteSpace(accountCode))
            {
                msg = "Invalid code";
                return;
            }

            // db is only created after the earlier checks pass. Any early return leaves it null,
            // so later methods must not run after a failed Validate.
            db = new Class.DbHandlerNew(dataPath);

            // Only the first row of rkaccm00 is used. Its first two fields become the company
            // number and name, and the third field decides whether the two resource files are
            // copied.
            DataTable data = db.GetData("Select Field01,Field02,FIELD81 from ..\\rkaccm00;");

            if (data.Rows.Count > 0)
            {
                cmpNo = data.Rows[0][0].ToString().Trim();
                cmpName = data.Rows[0][1].ToString().Trim();

                // The resource files are written only when they are absent, so files already in
                // the folder are kept. Any error while writing is swallowed and validation still
                // succeeds.
                try
                {
                    if (data.Rows[0][2].ToString().Trim() == "01")
                    {
                        if (!File.Exists(Path.Combine(dataPath, "ctag01.FXP")))
                        {
                            File.WriteAllBytes(Path.Combine(dataPath, "ctag01.FXP"), Properties.Resources.ctag01);
                        }
                        if (!File.Exists(Path.Combine(dataPath, "RKITLANGMAP.dbf")))
                        {
                            File.WriteAllBytes(Path.Combine(dataPath, "RKITLANGMAP.dbf"), Properties.Resources.RKITLANGMAP);
                        }
                    }
                }
                catch { }
            }
            else
            {
                msg = "Company name not found";
                return;
            }
            // Example: dataPath "D:\Data\Co1", fy "2023-24", cmpNo "001", cmpName "ABC". These
            // give "D:\MirReport\2023-24\001-ABC\TaxPayer Details" on the same drive root as the
            // data.
            exportFilePath = Path.Combine(Path.GetPathRoot(dataPath), "MirReport", fy, cmpNo + "-" + cmpName, "TaxPayer Details");

        }
        #endregion

        #region Show Tax payer details
        /// <summary>
        /// Returns 0 when validation, a database check or the taxpayer fetch fails. Otherwise it
        /// returns 2 if the dialog reports UpdateAccDetails, and 1 if not.
        /// </summary>
        public int ShowTPDetails(string _login)
        {
            GlobalClass.WriteLog("Show TP Details", GlobalClass.LogType.Info);
            string msg = "";
            Validate(ref msg);
            if (!string.IsNullOrWhiteSpace(msg))
            {
                MessageBox.Show(msg, "Miracle", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return 0;
            }

            // The checks run in order: the account row must exist, then it must carry a non-blank
            // M01F05. Each failure gives its own message.
            if (!db.RecordExist("Select Count(Field01) From RKACCM01 where Trim(Field01) = '" + accountCode.Trim() + "'"))
            {
                MessageBox.Show("Save account details and search again (Blank GSTIN Not Allowed)", "Miracle", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return 0;
            }

            if (!db.RecordExist("Select Count(Field01) From RKACCM01 where Trim(Field01) = '" + accountCode.Trim() + "' And Len(Trim(M01F05)) > 0"))
            {
                MessageBox.Show("Account GST Number Not Found", "Miracle", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return 0;
            }

            // Because && short-circuits, the taxpayer API is called only when no joined RKGSTR05
            // row exists. The method stops only if that call fails.
            if (!db.RecordExist("Select Count(m01.field01) From RKGSTR05 Join RKACCM01 m01 On trim(m01.field01) = (GR05F01) Where Trim(GR05f01) = '" + accountCode.Trim() + "'")
                && !GetTPDataCallAPI())
            {
                return 0;
            }
            // A failed return-status fetch does not stop the flow. GetTPReturnDataCallAPI has
            // already shown the error, and the form still opens.
            if (!db.RecordExist("Select Count(GR06F01) From RKGSTR06 Where Trim(GR06F01) = '" + accountCode.Trim() + "'"))
            {
                GetTPReturnDataCallAPI();
            }

            // Set here before the dialog opens. ShowCompanyTPDetails never sets it.
            isPartyData = true;
            FrmSingleAccount obj = new FrmSingleAccount(this);
            obj.ShowDialog();
            return obj.UpdateAccDetails ? 2 : 1;

        }

        /// <summary>
        /// Same return codes as ShowTPDetails. It skips the RKACCM01 checks and only makes sure the
        /// RKGSTR05 and RKGSTR06 data exist for the code.
        /// </summary>
        public int ShowCompanyTPDetails()
        {

            GlobalClass.WriteLog("Show Company TP Details", GlobalClass.LogType.Info);
            string msg = "";
            Validate(ref msg);

            if (!string.IsNullOrWhiteSpace(msg))
            {
                GlobalClass.WriteLog("Validate Message Show", GlobalClass.LogType.Info);
                MessageBox.Show(msg, "Miracle", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return 0;
            }
            GlobalClass.WriteLog("Check GR05 for Code : " + accountCode.Trim(), GlobalClass.LogType.Info);
            if (!db.RecordExist("Select Count(GR05F01) From RKGSTR05 Where Trim(GR05f01) = '" + accountCode.Trim() + "'"))
            {
                GlobalClass.WriteLog("GR05 not found for Code : " + accountCode.Trim(), GlobalClass.LogType.Info);
                if (!GetTPDataCallAPI())
                {
                    return 0;
                }
            }

            GlobalClass.WriteLog("Check GR06 for Code : " + accountCode.Trim(), GlobalClass.LogType.Info);
            if (!db.RecordExist("Select Count(GR06F01) From RKGSTR06 Where Trim(GR06F01) = '" + accountCode.Trim() + "'"))
            {
                GlobalClass.WriteLog("GR06 not found for Code : " + accountCode.Trim(), GlobalClass.LogType.Info);
                GetTPReturnDataCallAPI();
            }

            GlobalClass.WriteLog("Single Account Form Display", GlobalClass.LogType.Info);
            FrmSingleAccount obj = new FrmSingleAccount(this) { Text = "Company GSTIN Details" };
            obj.ShowDialog();
            return obj.UpdateAccDetails ? 2 : 1;
        }

        /// <summary>
        /// isSyderio picks between the two MR variants. A result of 0 counts as failure:
        /// MR.GetLastError is shown and false is returned.
        /// </summary>
        public bool GetTPDataCallAPI()
        {
            GlobalClass.WriteLog("Get TP Data Call API", GlobalClass.LogType.Info);
            if ((isSyderio ? MR.GetTPDetails(gstn, customerId, dataPath, sgstin, accountCode) :
                MR.GP_GetTPDetails(dataPath, sgstin, accountCode,LOGIN)) == 0)
            {
                MessageBox.Show(MR.GetLastError(), "Miracle", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Like GetTPDataCallAPI but for return status, and it passes fy as well. 0 means failure,
        /// and the error is shown to the user.
        /// </summary>
        public bool GetTPReturnDataCallAPI()
        {
            if ((isSyderio ? MR.GetTPReturnStatus(gstn, customerId, dataPath, sgstin, fy, accountCode) :
                MR.GP_GetTPReturnStatus(dataPath, sgstin, fy, accountCode, LOGIN)) == 0)
            {
                MessageBox.Show(MR.GetLastError(), "Miracle", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            return true;
        }
        #endregion
        #region Get Result

        /// <summary>
        /// The right join keeps the RKACCM01 row even when no RKGSTR05 row exists. In that case all
        /// GR05 columns come back null. Mobile joins two account fields into one value.
        /// </summary>
        public DataTable GetTPData()
        {
            string query = @"Select 
                                m01.Field02 As 'Party Name',
                                m01.M01F20 + m01.M01F21 AS 'Mobile',
                                m01.M01F05 As 'GSTIN',
                                GR05F04 As 'GSTIN Status',
                                GR05F05 As 'Last Checked',
                                GR05F06 As 'Legal Name Of Business',
                                GR05F07 As 'Trade Name',
                                GR05F08 As 'PAN',
                                GR05F09 As 'Effective Date Of Registration',
                                GR05F10 As 'Date Of Cancellation',
                                GR05F11 As 'Taxpayer Type',
                                GR05F12 As 'State Juridiction',
                                GR05F13 As 'Center Juridiction',
                                GR05F14 As 'Principal Place of Bussiness',
                                GR05F15 As 'Additional Place of Bussiness',
                                GR05F16 As 'Nature of Business Activity',
                                GR05F17 As 'Constitution Of Business'
                            From RKGSTR05 Right Join
                            RKACCM01 m01 On m01.field01 = GR05F01
                            Where
                                m01.field01 = '" + accountCode + "'";
            return db.GetData(query);
        }

        /// <summary>
        /// Single quotes in the company name are doubled so a name like "O'Neil" cannot end the SQL
        /// literal early. If RKGSTR05 has no row for the code, the table is empty.
        /// </summary>
        public DataTable GetCompanyTPData()
        {
            string query = @"Select                                 
                                '" + cmpName.Replace("'", "''") + @"' As 'Company Name',
                                '" + sgstin + @"' As 'GSTIN',
                                GR05F04 As 'GSTIN Status',
                                GR05F05 As 'Last Checked',
                                GR05F06 As 'Legal Name Of Business',
                                GR05F07 As 'Trade Name',
                                GR05F08 As 'PAN',
                                GR05F09 As 'Effective Date Of Registration',
                                GR05F10 As 'Date Of Cancellation',
                                GR05F11 As 'Taxpayer Type',
                                GR05F12 As 'State Juridiction',
                                GR05F13 As 'Center Juridiction',
                                GR05F14 As 'Principal Place of Bussiness',
                                GR05F15 As 'Additional Place of Bussiness',
                                GR05F16 As 'Nature of Business Activity',
                                GR05F17 As 'Constitution Of Business'
                            From RKGSTR05 Where GR05F01 = '" + accountCode + "'";
            return db.GetData(query);
        }

        /// <summary>
        /// Returns 12 month rows for the year Validate parsed, so Validate must run first. For
        /// fy_start 2023, the rows run from "Apr-2023" to "Mar-2024". Return columns stay null
        /// where no filing record matches.
        /// </summary>
        public DataTable GetReturnData()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("Month", typeof(string));
            dt.Columns.Add("GSTR3B", typeof(string));
            dt.Columns.Add("GSTR1IFF", typeof(string));

            DateTime start = new DateTime(fy_start, 4, 1);

            for (int i = 0; i < 12; i++)
            {
                DateTime dm = start.AddMonths(i);
                DataRow row = dt.NewRow();
                row[0] = dm.ToString("MMM-yyyy");
                dt.Rows.Add(row);
            }
            // GR06F02 holds the period as "MMyyyy", and GR06F03 the return type. The filter below
            // relies on both.
            DataTable dtRtn = db.GetData("Select GR06F02,GR06F03,GR06F04,GR06F05 From RKGSTR06 Where GR06F01 = '" + accountCode + "'");

            // Restarts at April so the month walked here stays in step with the rows, which were
            // added in the same order. Example: the row "Apr-2023" is matched against "042023".
            start = new DateTime(fy_start, 4, 1);
            foreach (DataRow item in dt.AsEnumerable())
            {
                foreach (DataRow item1 in dtRtn.Select("GR06F02 = '" + start.ToString("MMyyyy") + "'"))
                {
                    // GSTR3B goes to column 1, and GSTR1 goes to the GSTR1IFF column. The filing
                    // date keeps only the text before the first space, which drops any time part.
                    // If several records match, the last one wins.
                    if (item1["GR06F03"].ToString().Trim() == "GSTR3B")
                    {
                        string filDt = item1["GR06F05"].ToString();
                        if (filDt.Length > 0)
                        {
                            item[1] = filDt.Split(' ')[0];
                        }
                        else
                        {
                            item[1] = filDt;
                        }
                    }
                    else if (item1["GR06F03"].ToString().Trim() == "GSTR1")
                    {
                        string filDt1 = item1["GR06F05"].ToString();
                        if (filDt1.Length > 0)
                        {
                            item[2] = filDt1.Split(' ')[0];
                        }
                        else
                        {
                            item[2] = filDt1;
                        }

                    }
                }
                start = start.AddMonths(1);
            }
            return dt;
        }
        #endregion

        /// <summary>
        /// The whole export runs inside the frmWait dialog. result, filepath and errMsg are
        /// captured locals that are read after the dialog closes. Returns false with msg set when
        /// anything throws.
        /// </summary>
        public bool ExportToExcel(DataTable tbl1, DataTable tbl2, ref string msg, ref string expFilepath)
        {
            bool result = false;
            string filepath = "";
            string errMsg = "";
            using (frmWait obj = new frmWait("Please Wait...", "Exporting Data", () =>
            {
                try
                {
                    bool isNonActive = false;
                    // tbl1 must have a "Particulars" column with a "GSTIN Status" row whose value
                    // is in column 1. If there is no such row, rows[0] throws and the export fails
                    // through the catch.
                    DataRow[] rows = tbl1.Select("Trim(`Particulars`) = 'GSTIN Status'");
                    // A DBNull status gives "" from ToString, but the second condition fails, so a
                    // missing status is not treated as non-active.
                    if (rows[0][1].ToString().ToUpper() != "ACTIVE" && rows[0][1] != DBNull.Value)
                    {
                        isNonActive = true;
                    }

                    // Columns are single letters moved forward by GetNextColumn, so the layout
                    // only works up to column Z.
                    char colLetter = 'A';
                    int rowNo = 2;

                    if (!Directory.Exists(exportFilePath))
                    {
                        Directory.CreateDirectory(exportFilePath);
                    }

                    // Any earlier export with the same name is deleted, so the workbook is always
                    // built fresh.
                    filepath = Path.Combine(exportFilePath, sgstin + "_TaxpayerDetails_" + fy + ".xlsx");
                    if (File.Exists(filepath))
                    {
                        File.Delete(filepath);
                    }

                    using (OfficeOpenXml.ExcelPackage excel = new OfficeOpenXml.ExcelPackage(new FileInfo(filepath)))
                    {
                        var workSheet = excel.Workbook.Worksheets.Add("Taxpayer Details");

                        // Layout: tbl1 starts at column A with its title merged over A1:B1. tbl2
                        // starts at D with its title over D1:F1. Headers go in row 2 and data
                        // starts at row 3.
                        workSheet.Cells["A1:B1"].Merge = true;
                        workSheet.Cells["D1:F1"].Merge = true;

                        workSheet.Cells["A1"].Value = tbl1.TableName.ToUpper();
                        workSheet.Cells["D1"].Value = tbl2.TableName.ToUpper();

                        workSheet.Cells["A1,D1"].Style.WrapText = true;
                        workSheet.Cells["A1,D1"].Style.VerticalAlignment = OfficeOpenXml.Style.ExcelVerticalAlignment.Top;
                        workSheet.Cells["A1,D1"].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                        workSheet.Cells["A1,D1"].Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.Aqua);
                        workSheet.Cells["A1,D1"].Style.Font.Bold = true;
                        workSheet.Cells["A1,D1"].Style.Font.Size = 12;
                        workSheet.Cells["A1,D1"].Style.ShrinkToFit = true;

                        int colIndex = 1;
                        //Column header
                        foreach (DataColumn dc in tbl1.Columns)
                        {
                            workSheet.Cells[colLetter.ToString() + rowNo.ToString()].Value = dc.ColumnName.ToUpper();

                            workSheet.Cells[colLetter.ToString() + rowNo.ToString()].Style.WrapText = true;
                            workSheet.Cells[colLetter.ToString() + rowNo.ToString()].Style.VerticalAlignment = OfficeOpenXml.Style.ExcelVerticalAlignment.Top;
                            workSheet.Cells[colLetter.ToString() + rowNo.ToString()].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                            workSheet.Cells[colLetter.ToString() + rowNo.ToString()].Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.LightBlue);
                            workSheet.Cells[colLetter.ToString() + rowNo.ToString()].Style.Font.Bold = true;
                            workSheet.Cells[colLetter.ToString() + rowNo.ToString()].Style.ShrinkToFit = true;
                            colIndex++;
                            GetNextColumn(ref colLetter);
                        }
                        // The extra step leaves one empty column between the tables. With a
                        // two-column tbl1 (A, B), C is skipped and tbl2 headers start at D, which
                        // matches the fixed 'D' used for tbl2 data below.
                        GetNextColumn(ref colLetter);
                        colIndex++;
                        foreach (DataColumn dc in tbl2.Columns)
                        {
                            workSheet.Cells[colLetter.ToString() + rowNo.ToString()].Value = dc.ColumnName.ToUpper();

                            workSheet.Cells[colLetter.ToString() + rowNo.ToString()].Style.WrapText = true;
                            workSheet.Cells[colLetter.ToString() + rowNo.ToString()].Style.VerticalAlignment = OfficeOpenXml.Style.ExcelVerticalAlignment.Top;
                            workSheet.Cells[colLetter.ToString() + rowNo.ToString()].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                            workSheet.Cells[colLetter.ToString() + rowNo.ToString()].Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.LightBlue);
                            workSheet.Cells[colLetter.ToString() + rowNo.ToString()].Style.Font.Bold = true;
                            workSheet.Cells[colLetter.ToString() + rowNo.ToString()].Style.ShrinkToFit = true;
                            colIndex++;
                            GetNextColumn(ref colLetter);
                        }

                        rowNo++;
                        //Details Tbl
                        foreach (DataRow dr in tbl1.Rows)
                        {
                            colLetter = 'A';
                            foreach (DataColumn dc in tbl1.Columns)
                            {
                                if (dr[dc.ColumnName] == DBNull.Value)
                                {
                                    workSheet.Cells[colLetter.ToString() + rowNo.ToString()].Value = "-";
                                }
                                else if (dc.DataType == typeof(DateTime))
                                {
                                    workSheet.Cells[colLetter.ToString() + rowNo.ToString()].Value = DateTime.Parse(dr[dc.ColumnName].ToString()).ToString("dd-MM-yyyy");
                                }
                                else
                                {
                                    workSheet.Cells[colLetter.ToString() + rowNo.ToString()].Value = dr[dc.ColumnName];
                                }

                                // When the status is non-active, every cell in the GSTIN Status
                                // row is coloured red, not only the value cell.
                                if (dr[0].ToString().Trim().ToUpper() == "GSTIN STATUS" & isNonActive)
                                {
                                    workSheet.Cells[colLetter.ToString() + rowNo.ToString()].Style.Font.Color.SetColor(System.Drawing.Color.Red);
                                }
                                GetNextColumn(ref colLetter);
                            }
                            rowNo++;
                        }

                        // Reset to row 3 so tbl2 data sits beside tbl1 data instead of below it.
                        rowNo = 3;
                        foreach (DataRow dr in tbl2.Rows)
                        {
                            // Fixed at D, which assumes tbl1 has exactly two columns. A wider tbl1
                            // would move the tbl2 headers right while the data stays at D.
                            colLetter = 'D';
                            foreach (DataColumn dc in tbl2.Columns)
                            {
                                if (dr[dc.ColumnName] == DBNull.Value)
                                {
                                    workSheet.Cells[colLetter.ToString() + rowNo.ToString()].Value = "-";
                                }
                                else if (dc.DataType == typeof(DateTime))
                                {
                                    workSheet.Cells[colLetter.ToString() + rowNo.ToString()].Value = DateTime.Parse(dr[dc.ColumnName].ToString()).ToString("dd-MM-yyyy");
                                }
                                else
                                {
                                    workSheet.Cells[colLetter.ToString() + rowNo.ToString()].Value = dr[dc.ColumnName];
                                }
                                GetNextColumn(ref colLetter);
                            }
                            rowNo++;
                        }

                        // Auto-fit only measures cells in A1:F18. Content outside that range does
                        // not affect the column widths.
                        workSheet.Cells["A1:F18"].AutoFitColumns();

                        excel.Save();
                        excel.Dispose();
                        result = true;
                    }
                }
                catch (Exception ex)
                {
                    errMsg = ex.Message;
                    GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                }
            })
            )
            {
                obj.ShowDialog();
            }

            // Copied out only after ShowDialog returns, so the captured values are final. msg is
            // empty on success.
            msg = errMsg;
            expFilepath = filepath;
            return result;
        }

        /// <summary>
        /// Moves the letter to the next character code, for example 'A' to 'B'. After 'Z' it gives
        /// '[', not "AA".
        /// </summary>
        void GetNextColumn(ref char charVal)
        {
            int intVal = charVal;
            intVal++;
            charVal = (char)intVal;
        }

    }
}
