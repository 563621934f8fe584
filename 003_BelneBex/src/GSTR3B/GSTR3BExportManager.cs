/*
 * Fills a GSTR3B Excel workbook from the G3B table built by G3b and writes it to a chosen path.
 * Excel_Export extracts the template from a zip in the working directory to a fixed temp file and
 * opens it with EPPlus. It writes the header fields, then filters the table by its Number column,
 * section by section, and sends each row's amounts to fixed cells chosen by SubNumber1. Section 32
 * rows instead get one worksheet row per distinct place of supply, starting at row 79. The saved
 * temp file is moved over the export path, and any exception is logged and reported as false.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using BelneBex.Class;
using OfficeOpenXml;

namespace BelneBex.GSTR3B
{
    internal class GSTR3BExportManager
    {
        /// <summary>
        /// Returns true only after the workbook is saved and moved to exportFilePath. A null or
        /// empty table, a missing template zip, a temp file missing after the save, or any
        /// exception all give false. useNewTemplate only picks which zip is extracted; both are
        /// extracted under the entry name GSTR3B.xlsm, and the cell layout below is the same for
        /// both.
        /// </summary>
        public bool Excel_Export(string gstin, string personName, string fYear, string monthName, DataTable dtG3B, string exportFilePath, bool useNewTemplate)
        {
            try
            {
                // The progress message is shown before any check, so it appears even when the
                // export then returns false.
                GlobalClass.ddl.ChangeProgress("Generating Excel...");
                if (dtG3B != null && dtG3B.Rows.Count > 0)
                {
                    string tempDir = Path.GetTempPath();
                    // The temp name is fixed and must match the entry name passed to
                    // ExtractZipFile below, because the package is opened from this path.
                    string tmpFile = Path.Combine(tempDir, "GSTR3B.xlsm");
                    // The zip is named by a relative path, so it is looked up in the process's
                    // current working directory.
                    if (File.Exists((useNewTemplate) ? "GSTR3BNEW.zip" : "GSTR3B.zip"))
                    {
                        Utilities.ExtractZipFile(((useNewTemplate) ? "GSTR3BNEW.zip" : "GSTR3B.zip"), Path.GetTempPath(), "GSTR3B.xlsm");
                    }
                    else
                    {
                        GlobalClass.WriteLog(new Exception("GSTR3B.xlsm file not found.", new Exception("GSTR3B.xlsm file Not Found")), GlobalClass.LogType.Error);
                        return false;
                    }
                    // Save later writes back to this same temp file. The using block disposes the
                    // package and releases the file before it is moved.
                    using (var excelPackage = new ExcelPackage(new FileInfo(tmpFile)))
                    {
                        // The same index is used here for filling and again later for Select.
                        // Which sheet it reaches depends on how EPPlus indexes its worksheet
                        // collection, so the template's sheet order must stay unchanged.
                        var excelWorksheet = excelPackage.Workbook.Worksheets[2];
                        // Header cells are written only for non-empty values; otherwise whatever
                        // the template holds in C5, C6, G5 and G6 stays.
                        if (!string.IsNullOrEmpty(gstin))
                        {
                            excelWorksheet.Cells["C5"].Value = gstin;
                        }
                        if (!string.IsNullOrEmpty(personName))
                        {
                            excelWorksheet.Cells["C6"].Value = personName;
                        }
                        if (!string.IsNullOrEmpty(fYear))
                        {
                            excelWorksheet.Cells["G5"].Value = fYear;
                        }
                        if (!string.IsNullOrEmpty(monthName))
                        {
                            excelWorksheet.Cells["G6"].Value = monthName;
                        }

                        //3.1
                        var drs = dtG3B.AsEnumerable().Where(r => r.Field<string>("Number") == "31");
                        // CopyToDataTable throws on a sequence with no rows, so Any is checked
                        // first, and null stands for no matching rows.
                        DataTable dt_3_1 = drs.Any() ? drs.CopyToDataTable() : null;

                        if (dt_3_1 != null && dt_3_1.Rows.Count > 0)
                        {
                            foreach (DataRow dr in dt_3_1.Rows)
                            {
                                // Each SubNumber1 code maps to one template row. Matching ignores
                                // case, and codes not listed are skipped. If two rows share a
                                // code, the later row overwrites the cells. The columns filled
                                // differ per code: B1 fills only C, D and G on row 12, while C1
                                // and E1 fill only the taxable value.
                                if (dr["SubNumber1"].ToString().Equals("A1", StringComparison.OrdinalIgnoreCase))
                                {
                                    excelWorksheet.Cells["C11"].Value = dr["Taxable_Value"];
                                    excelWorksheet.Cells["D11"].Value = dr["IGST_Amount"];
                                    excelWorksheet.Cells["E11"].Value = dr["CGST_Amount"];
                                    excelWorksheet.Cells["G11"].Value = dr["Cess_Amount"];
                                }
                                else if (dr["SubNumber1"].ToString().Equals("B1", StringComparison.OrdinalIgnoreCase))
                                {
                                    excelWorksheet.Cells["C12"].Value = dr["Taxable_Value"];
                                    excelWorksheet.Cells["D12"].Value = dr["IGST_Amount"];
                                    excelWorksheet.Cells["G12"].Value = dr["Cess_Amount"];
                                }
                                else if (dr["SubNumber1"].ToString().Equals("C1", StringComparison.OrdinalIgnoreCase))
                                {
                                    excelWorksheet.Cells["C13"].Value = dr["Taxable_Value"];
                                }
                                else if (dr["SubNumber1"].ToString().Equals("D1", StringComparison.OrdinalIgnoreCase))
                                {
                                    excelWorksheet.Cells["C14"].Value = dr["Taxable_Value"];
                                    excelWorksheet.Cells["D14"].Value = dr["IGST_Amount"];
                                    excelWorksheet.Cells["E14"].Value = dr["CGST_Amount"];
                                    excelWorksheet.Cells["G14"].Value = dr["Cess_Amount"];
                                }
                                else if (dr["SubNumber1"].ToString().Equals("E1", StringComparison.OrdinalIgnoreCase))
                                {
                                    excelWorksheet.Cells["C15"].Value = dr["Taxable_Value"];
                                }
                            }
                        }

                        // Runs the same filter for Number "40", whose rows go to rows 22 to 33.
                        // The dt_3_1 variable is reused for this second table.
                        drs = dtG3B.AsEnumerable().Where(r => r.Field<string>("Number") == "40");
                        dt_3_1 = drs.Any() ? drs.CopyToDataTable() : null;

                        if (dt_3_1 != null && dt_3_1.Rows.Count > 0)
                        {
                            foreach (DataRow dr in dt_3_1.Rows)
                            {
                                // A1 to A5 fill rows 22 to 26, B1 and B2 fill rows 28 and 29, and
                                // D1 and D2 fill rows 32 and 33. Rows 27, 30 and 31 are never
                                // written from here. Cess goes to column F in this block, not
                                // column G as in the first block.
                                if (dr["SubNumber1"].ToString().Equals("A1", StringComparison.OrdinalIgnoreCase))
                                {
                                    excelWorksheet.Cells["C22"].Value = dr["IGST_Amount"];
                                    excelWorksheet.Cells["F22"].Value = dr["Cess_Amount"];
                                }
                                else if (dr["SubNumber1"].ToString().Equals("A2", StringComparison.OrdinalIgnoreCase))
                                {
                                    excelWorksheet.Cells["C23"].Value = dr["IGST_Amount"];
                                    excelWorksheet.Cells["F23"].Value = dr["Cess_Amount"];
                                }
                                else if (dr["SubNumber1"].ToString().Equals("A3", StringComparison.OrdinalIgnoreCase))
                                {
                                    excelWorksheet.Cells["C24"].Value = dr["IGST_Amount"];
                                    excelWorksheet.Cells["D24"].Value = dr["CGST_Amount"];
                                    excelWorksheet.Cells["F24"].Value = dr["Cess_Amount"];
                                }
                                else if (dr["SubNumber1"].ToString().Equals("A4", StringComparison.OrdinalIgnoreCase))
                                {
                                    excelWorksheet.Cells["C25"].Value = dr["IGST_Amount"];
                                    excelWorksheet.Cells["D25"].Value = dr["CGST_Amount"];
                                    excelWorksheet.Cells["F25"].Value = dr["Cess_Amount"];
                                }
                                else if (dr["SubNumber1"].ToString().Equals("A5", StringComparison.OrdinalIgnoreCase))
                                {
                                    excelWorksheet.Cells["C26"].Value = dr["IGST_Amount"];
                                    excelWorksheet.Cells["D26"].Value = dr["CGST_Amount"];
                                    excelWorksheet.Cells["F26"].Value = dr["Cess_Amount"];
                                }
                                else if (dr["SubNumber1"].ToString().Equals("B1", StringComparison.OrdinalIgnoreCase))
                                {
                                    excelWorksheet.Cells["C28"].Value = dr["IGST_Amount"];
                                    excelWorksheet.Cells["D28"].Value = dr["CGST_Amount"];
                                    excelWorksheet.Cells["F28"].Value = dr["Cess_Amount"];
                                }
                                else if (dr["SubNumber1"].ToString().Equals("B2", StringComparison.OrdinalIgnoreCase))
                                {
                                    excelWorksheet.Cells["C29"].Value = dr["IGST_Amount"];
                                    excelWorksheet.Cells["D29"].Value = dr["CGST_Amount"];
                                    // B2 is the only code in this block that writes the SGST
                                    // amount, into E29.
                                    excelWorksheet.Cells["E29"].Value = dr["SGST_Amount"];
                                    excelWorksheet.Cells["F29"].Value = dr["Cess_Amount"];
                                }
                                else if (dr["SubNumber1"].ToString().Equals("D1", StringComparison.OrdinalIgnoreCase))
                                {
                                    excelWorksheet.Cells["C32"].Value = dr["IGST_Amount"];
                                    excelWorksheet.Cells["D32"].Value = dr["CGST_Amount"];
                                    excelWorksheet.Cells["F32"].Value = dr["Cess_Amount"];
                                }
                                else if (dr["SubNumber1"].ToString().Equals("D2", StringComparison.OrdinalIgnoreCase))
                                {
                                    excelWorksheet.Cells["C33"].Value = dr["IGST_Amount"];
                                    excelWorksheet.Cells["D33"].Value = dr["CGST_Amount"];
                                    excelWorksheet.Cells["F33"].Value = dr["Cess_Amount"];
                                }
                            }
                        }

                        // The 5I and 5S blocks share rows 39 and 40: 5I writes column D and 5S
                        // writes column E, each from Taxable_Value, with A1 on row 39 and B1 on
                        // row 40.
                        drs = dtG3B.AsEnumerable().Where(r => r.Field<string>("Number") == "5I");
                        DataTable dt_5_I = drs.Any() ? drs.CopyToDataTable() : null;
                        if (dt_5_I != null && dt_5_I.Rows.Count > 0)
                        {
                            foreach (DataRow dr in dt_5_I.Rows)
                            {
                                if (dr["SubNumber1"].ToString().Equals("A1", StringComparison.OrdinalIgnoreCase))
                                {
                                    excelWorksheet.Cells["D39"].Value = dr["Taxable_Value"];
                                }
                                else if (dr["SubNumber1"].ToString().Equals("B1", StringComparison.OrdinalIgnoreCase))
                                {
                                    excelWorksheet.Cells["D40"].Value = dr["Taxable_Value"];
                                }
                            }
                        }
                        drs = dtG3B.AsEnumerable().Where(r => r.Field<string>("Number") == "5S");
                        dt_5_I = drs.Any() ? drs.CopyToDataTable() : null;
                        if (dt_5_I != null && dt_5_I.Rows.Count > 0)
                        {
                            foreach (DataRow dr in dt_5_I.Rows)
                            {
                                if (dr["SubNumber1"].ToString().Equals("A1", StringComparison.OrdinalIgnoreCase))
                                {
                                    excelWorksheet.Cells["E39"].Value = dr["Taxable_Value"];
                                }
                                else if (dr["SubNumber1"].ToString().Equals("B1", StringComparison.OrdinalIgnoreCase))
                                {
                                    excelWorksheet.Cells["E40"].Value = dr["Taxable_Value"];
                                }
                            }
                        }

                        //3.2
                        drs = dtG3B.AsEnumerable().Where(r => r.Field<string>("Number") == "32");
                        // Section 32 rows reach this point only with a non-zero Taxable_Value,
                        // because G3b drops the rest.
                        DataTable dt_3_2_Vat = drs.Any() ? drs.CopyToDataTable() : null;
                        if (dt_3_2_Vat != null && dt_3_2_Vat.Rows.Count > 0)
                        {
                            // Each distinct place becomes one worksheet row. Values that are empty
                            // after trimming are removed, and the rest are sorted with the default
                            // string comparer, so the order follows the full "X-Y" text rather
                            // than the source order.
                            var places = dt_3_2_Vat.AsEnumerable().Select(s => s.Field<string>("Place_Of_Supply")).Distinct().ToList();
                            if (places != null)
                            {
                                places.RemoveAll(x => string.IsNullOrEmpty(x.Trim()));
                                places = places.OrderBy(x => x).ToList();
                                // Row 79 is the first data row of the place grid; three places
                                // sorted as P, Q and R land on rows 79, 80 and 81. Nothing limits
                                // how far down the grid grows, so the template must leave room
                                // below.
                                int rowCnt = 79;
                                foreach (string stateName in places)
                                {
                                    // Filters by the exact place text, so every row for a place,
                                    // whatever its SubNumber1, lands on that place's single
                                    // worksheet row.
                                    drs = dt_3_2_Vat.AsEnumerable().Where(r => r.Field<string>("Place_Of_Supply") == stateName);
                                    DataTable dtPos = drs.Any() ? drs.CopyToDataTable() : null;

                                    excelWorksheet.Cells[$"B{rowCnt}"].Value = stateName;
                                    if (dtPos != null)
                                    {
                                        foreach (DataRow dr in dtPos.Rows)
                                        {
                                            // A1, B1 and C1 fill the column pairs C/D, E/F and G/H
                                            // with the taxable value and IGST on the same row. A
                                            // later row with the same code for the same place
                                            // overwrites the earlier one.
                                            if (dr["SubNumber1"].ToString().Equals("A1", StringComparison.OrdinalIgnoreCase))
                                            {
                                                excelWorksheet.Cells[$"C{rowCnt}"].Value = dr["Taxable_Value"];
                                                excelWorksheet.Cells[$"D{rowCnt}"].Value = dr["IGST_Amount"];
                                            }
                                            else if (dr["SubNumber1"].ToString().Equals("B1", StringComparison.OrdinalIgnoreCase))
                                            {
                                                excelWorksheet.Cells[$"E{rowCnt}"].Value = dr["Taxable_Value"];
                                                excelWorksheet.Cells[$"F{rowCnt}"].Value = dr["IGST_Amount"];
                                            }
                                            else if (dr["SubNumber1"].ToString().Equals("C1", StringComparison.OrdinalIgnoreCase))
                                            {
                                                excelWorksheet.Cells[$"G{rowCnt}"].Value = dr["Taxable_Value"];
                                                excelWorksheet.Cells[$"H{rowCnt}"].Value = dr["IGST_Amount"];
                                            }
                                        }
                                    }
                                    // Advances once per place even when no code matched, so an
                                    // unmatched place leaves a row that holds only its name.
                                    rowCnt++;
                                }
                            }
                        }

                        // Makes this sheet the selected one in the saved workbook.
                        excelPackage.Workbook.Worksheets[2].Select();
                        excelPackage.Save();
                    }
                    // Save writes to the temp file, so this check normally passes; if it fails,
                    // the method falls through to return false.
                    if (File.Exists(tmpFile))
                    {
                        // The two-argument File.Move does not overwrite, so any existing export is
                        // deleted first.
                        if (File.Exists(exportFilePath))
                        {
                            File.Delete(exportFilePath);
                        }
                        File.Move(tmpFile, exportFilePath);
                        // Success is logged by passing an Exception object at Info level, which is
                        // the form GlobalClass.WriteLog takes here.
                        GlobalClass.WriteLog(new Exception($"Excel file \"{exportFilePath}\" exported. ", null), GlobalClass.LogType.Info);
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, whether from extraction, EPPlus or the file moves, is logged and
                // turned into false instead of being thrown.
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return false;
        }
    }
}
