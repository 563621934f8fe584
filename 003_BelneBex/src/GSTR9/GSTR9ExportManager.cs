/*
 * Fills a GSTR9 workbook from a DataSet and writes it to the export path. Excel_Export extracts
 * GSTR9.xlsm from the handler's template zip, renames it to a unique temp file and opens it with
 * EPPlus. It writes the GSTIN and financial year on Home and pastes each G9xx table that is
 * present into its named sheet at a fixed anchor cell. It then selects a sheet, saves, and moves
 * the file over the export path. Failures are logged and reported as false.
 */
using BelneBex.Class;
using OfficeOpenXml;
using System;
using System.Data;
using System.IO;

namespace BelneBex.GSTR9
{
    public class GSTR9ExportManager
    {
        /// <summary>
        /// Returns true only when the saved temp file is moved to exportFilePath. A null DataSet or
        /// one with no tables, a missing template, or any exception gives false.
        /// </summary>
        public bool Excel_Export(GSTR9Handler handler, DataSet ds, string exportFilePath)
        {
            try
            {
                GlobalClass.ddl.ChangeProgress("Generating Excel...");
                if (ds != null && ds.Tables.Count > 0)
                {
                    string txt = Path.GetTempPath();
                    // A GUID name keeps repeated or concurrent exports from sharing one temp file.
                    // Moving the extracted GSTR9.xlsm onto it also frees the fixed extraction name
                    // for the next run.
                    string tmpFile = Path.Combine(txt, Guid.NewGuid().ToString() + ".xlsm");
                    if (File.Exists(handler.TemplateFilePath))
                    {
                        Utilities.ExtractZipFile(handler.TemplateFilePath, Path.GetTempPath(), "GSTR9.xlsm");
                        // The move happens only when extraction produced the file; otherwise
                        // tmpFile does not exist when the package is opened below.
                        if (File.Exists(Path.Combine(Path.GetTempPath(), "GSTR9.xlsm")))
                        {
                            File.Move(Path.Combine(Path.GetTempPath(), "GSTR9.xlsm"), tmpFile);
                        }
                    }
                    else
                    {
                        GlobalClass.WriteLog(new Exception("GSTR9.xlsm file not found.", new Exception("GSTR9.xlsm file Not Found")), GlobalClass.LogType.Error);
                        return false;
                    }
                    using (var excelPackage = new ExcelPackage(new FileInfo(tmpFile)))
                    {
                        var wsTemplate = excelPackage.Workbook.Worksheets["Home"];
                        // Every sheet touched below gets the same 100 percent zoom.
                        var wsZoomScale = 100;
                        wsTemplate.View.ZoomScale = wsZoomScale;
                        if (!string.IsNullOrEmpty(handler.GSTIN))
                        {
                            wsTemplate.Cells["B7"].Value = handler.GSTIN;
                        }
                        if (!string.IsNullOrEmpty(handler.FinancialYear))
                        {
                            wsTemplate.Cells["D7"].Value = handler.FinancialYear;
                        }
                        // Each G9xx table is optional. A missing table skips its sheet and leaves
                        // that sheet's template cells as they are.
                        if (ds.Tables.Contains("G904") && ds.Tables["G904"] != null)
                        {
                            wsTemplate = excelPackage.Workbook.Worksheets["4 Outward"];
                            wsTemplate.View.ZoomScale = wsZoomScale;
                            // Passing false to LoadFromDataTable writes no header row, so values
                            // start at F7 and columns land in the table's column order. The
                            // table's columns must match the template's layout from left to right.
                            wsTemplate.Cells["F7"].LoadFromDataTable(ds.Tables["G904"], false);
                        }
                        if (ds.Tables.Contains("G905") && ds.Tables["G905"] != null)
                        {
                            wsTemplate = excelPackage.Workbook.Worksheets["5 Outward"];
                            wsTemplate.View.ZoomScale = wsZoomScale;
                            wsTemplate.Cells["D7"].LoadFromDataTable(ds.Tables["G905"], false);
                        }
                        if (ds.Tables.Contains("G906") && ds.Tables["G906"] != null)
                        {
                            wsTemplate = excelPackage.Workbook.Worksheets["6 ITC availed"];
                            wsTemplate.View.ZoomScale = wsZoomScale;
                            wsTemplate.Cells["E7"].LoadFromDataTable(ds.Tables["G906"], false);
                        }
                        if (ds.Tables.Contains("G907") && ds.Tables["G907"] != null)
                        {
                            wsTemplate = excelPackage.Workbook.Worksheets["7 ITC Rev"];
                            wsTemplate.View.ZoomScale = wsZoomScale;
                            wsTemplate.Cells["D7"].LoadFromDataTable(ds.Tables["G907"], false);
                            // Row 14 is the eighth data row when loading starts at D7. Clearing
                            // D14:G14 after the load removes whatever the table put in those
                            // cells.
                            wsTemplate.Cells["D14:G14"].Clear();
                        }
                        if (ds.Tables.Contains("G908") && ds.Tables["G908"] != null)
                        {
                            wsTemplate = excelPackage.Workbook.Worksheets["8 Other ITC"];
                            wsTemplate.View.ZoomScale = wsZoomScale;
                            wsTemplate.Cells["D7"].LoadFromDataTable(ds.Tables["G908"], false);
                        }
                        if (ds.Tables.Contains("G909") && ds.Tables["G909"] != null)
                        {
                            wsTemplate = excelPackage.Workbook.Worksheets["9 Tax Paid"];
                            wsTemplate.View.ZoomScale = wsZoomScale;
                            wsTemplate.Cells["D7"].LoadFromDataTable(ds.Tables["G909"], false);
                        }
                        if (ds.Tables.Contains("G917") && ds.Tables["G917"] != null)
                        {
                            wsTemplate = excelPackage.Workbook.Worksheets["17 HSN Outward"];
                            wsTemplate.View.ZoomScale = wsZoomScale;
                            // The two HSN sheets start one row higher, at B6, while the other
                            // sheets start at row 7.
                            wsTemplate.Cells["B6"].LoadFromDataTable(ds.Tables["G917"], false);
                        }
                        if (ds.Tables.Contains("G918") && ds.Tables["G918"] != null)
                        {
                            wsTemplate = excelPackage.Workbook.Worksheets["18 HSN Inward"];
                            wsTemplate.View.ZoomScale = wsZoomScale;
                            wsTemplate.Cells["B6"].LoadFromDataTable(ds.Tables["G918"], false);
                        }
                        // Selects the sheet at index 2 in the saved workbook, whichever sheets
                        // were filled.
                        excelPackage.Workbook.Worksheets[2].Select();
                        excelPackage.Save();
                    }
                    if (File.Exists(tmpFile))
                    {
                        // The two-argument File.Move does not overwrite, so any existing export is
                        // deleted first.
                        if (File.Exists(exportFilePath))
                        {
                            File.Delete(exportFilePath);
                        }
                        File.Move(tmpFile, exportFilePath);
                        GlobalClass.WriteLog(new Exception($"Excel file \"{exportFilePath}\" exported. ", null), GlobalClass.LogType.Info);
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return false;
        }
    }
}
