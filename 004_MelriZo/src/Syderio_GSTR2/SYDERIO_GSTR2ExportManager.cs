/*
 * Builds an Excel workbook from a GSTR-2 DataSet with EPPlus, writing each known section table
 * into the worksheet of the same name, starting at row 2. Three count columns are removed from
 * each table before loading, and row 1 is left for a header. The b2b sheet is made active, any
 * existing file at the target path is replaced, and true is returned only when the file is saved.
 * The two private helpers write and style a header row for a worksheet.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelneBex.GSTR1;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System.Data;
using System.Drawing;

namespace MelriZo.Syderio_GSTR2
{
    public class SYDERIO_GSTR2ExportManager
    {
        /// <summary>
        /// Function to create excel with GSTR-2 data
        /// </summary>
        /// <param name="dsGSTR2"></param>
        /// <param name="exportFilePath"></param>
        /// <returns></returns>
        public bool Excel_Export_CreateExcel(System.Data.DataSet dsGSTR2, string exportFilePath)
        {
            string msg_progress_excel = string.Format("Generating Excel...");
            try
            {
                // The progress display is updated before any checks, so it shows even when the
                // dataset turns out to be empty.
                GlobalClass.ddl.ChangeProgress(msg_progress_excel);
                // A null dataset or one with no tables skips all work and returns false without
                // touching the target file.
                if (dsGSTR2 != null && dsGSTR2.Tables.Count > 0)
                {
                    using (ExcelPackage package = new ExcelPackage())
                    {
                        if (CreateExcelStructure(package))
                        {
                            // The sections are processed in this fixed order; any table the
                            // dataset lacks is skipped.
                            foreach (var item in new List<string>() { "b2b", "b2bur", "cdnr", "cdnur", "impg", "imps", "hsn", "nil", "txi", "txpd", "itcrvsl" })
                            {
                                if (dsGSTR2.Tables.Contains(item))
                                {
                                    // This removes the columns from the caller's DataSet itself,
                                    // so exporting the same dataset twice throws on the second
                                    // removal, and that call returns false.
                                    dsGSTR2.Tables[item].Columns.Remove("TotalRecordsCount");
                                    dsGSTR2.Tables[item].Columns.Remove("ProcessedRecordscount");
                                    dsGSTR2.Tables[item].Columns.Remove("ErrorRecordsCount");
                                    ExcelWorksheet ws = package.Workbook.Worksheets[item];
                                    // Passing false writes no header row, so data starts in A2 and
                                    // row 1 is left for a header.
                                    ws.Cells["A2"].LoadFromDataTable(dsGSTR2.Tables[item], false);
                                    ws.Cells.AutoFitColumns();
                                }
                            }
                            package.Workbook.Worksheets["b2b"].Select();

                            // The old file is deleted first, so a failed save leaves no file at
                            // the path rather than the previous export.
                            if (File.Exists(exportFilePath))
                            {
                                File.Delete(exportFilePath);
                            }
                            package.SaveAs(new FileInfo(exportFilePath));
                            // The success message is logged at Info level by wrapping it in an
                            // Exception object.
                            GlobalClass.WriteLog(new Exception(string.Format("Excel file \"{0}\" exported. ", exportFilePath)), GlobalClass.LogType.Info);

                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return false;
        }

        /// <summary>
        /// Function to create excel sheet structure
        /// </summary>
        /// <param name="package"></param>
        /// <returns></returns>
        private bool CreateExcelStructure(ExcelPackage package)
        {
            try
            {
                // Returns true without adding anything to the package.
                return true;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return false;
        }

        /// <summary>
        /// Generate excel sheet structure
        /// </summary>
        /// <param name="header"></param>
        /// <param name="columnList"></param>
        /// <param name="ws"></param>
        private void CreateSheetStructure(string header, Dictionary<string, DataType> columnList, ExcelWorksheet ws)
        {
            // The header goes into A1 first, but the loop also starts at column 1; with keys
            // {"GSTIN","Rate"}, A1 ends as "GSTIN" and B1 as "Rate". The header remains only when
            // columnList is empty.
            int i = 1;
            ws.Cells[1, 1].Value = header;
            foreach (var item in columnList)
            {
                // Only the dictionary keys are used; the DataType values are never read.
                ws.Cells[1, i].Value = item.Key;
                ws.Cells[1, i].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                i++;
            }
        }

        /// <summary>
        /// Function to format excel header
        /// </summary>
        /// <param name="ws"></param>
        /// <param name="columnCount"></param>
        private void FormatHeader(ExcelWorksheet ws, int columnCount)
        {
            int rowIndex = 1;
            // Freezes everything above row 2, so the header row stays in view while scrolling.
            ws.View.FreezePanes(rowIndex + 1, 1);
            // Styles row 1 from column 1 to columnCount, which must be at least 1 for a valid
            // range.
            using (ExcelRange r = ws.Cells[rowIndex, 1, rowIndex, columnCount])
            {
                r.Style.Font.Bold = true;
                r.Style.Fill.PatternType = ExcelFillStyle.Solid;
                r.Style.Fill.BackgroundColor.SetColor(Color.FromArgb(248, 203, 173));
                r.Style.Font.Color.SetColor(Color.Black);
            }
        }
    }
}
