/*
 * Builds the annex Excel file by copying a template workbook into a uniquely named temporary file
 * and filling up to ten sheets from the DataSet, then moving the result onto the requested path.
 * Each sheet is filled from the table whose name is "GX" plus the sheet name; the GX* classes
 * produce tables with exactly those names. Rows are written from cell A3 downward with no header
 * row, so each table's column order must match the template's column layout. Progress is reported
 * through GlobalClass.ddl and outcomes through GlobalClass.WriteLog. The method returns true only
 * once the finished file has been moved into place; every failure is logged and returns false.
 */
using BelneBex.Class;
using System;
using System.Linq;
using System.IO;
using OfficeOpenXml;
using System.Data;

namespace BelneBex.GANX1
{
    public class GAnx1ExportManager
    {
        public bool Excel_Export(GAnx1Handler handler, DataSet ds, string exportFilePath)
        {
            try
            {
                GlobalClass.ddl.ChangeProgress("Generating Excel...");
                // A null DataSet, or one with no tables, skips all file work and falls through to
                // return false.
                if (ds != null && ds.Tables.Count > 0)
                {
                    string tempFolderPath = Path.GetTempPath();
                    string tempFilePath;

                    // The GUID name keeps this run's working copy separate from the fixed name the
                    // template is extracted under and from other exports.
                    tempFilePath = Path.Combine(tempFolderPath, Guid.NewGuid() + ".xlsx");


                    // A missing template stops the export here, before any workbook is opened or
                    // any file is touched.
                    if (File.Exists(handler.TemplateFilePath))
                    {
                        // Calls the helper with the template path, the temp folder and the entry
                        // name GSTANX1.xlsx, then checks the temp folder for a file of that name.
                        Utilities.ExtractZipFile(handler.TemplateFilePath, Path.GetTempPath(), "GSTANX1.xlsx");
                        if (File.Exists(Path.Combine(Path.GetTempPath(), "GSTANX1.xlsx")))
                        {
                            // The move leaves nothing named GSTANX1.xlsx behind in the temp
                            // folder. Every sheet lookup below depends on the template having
                            // arrived at tempFilePath.
                            File.Move(Path.Combine(Path.GetTempPath(), "GSTANX1.xlsx"), tempFilePath);

                        }
                    }
                    else
                    {
                        GlobalClass.WriteLog(new Exception("GSTANX1.xlsx file not found.", new Exception("GSTANX1.xlsx file Not Found")), GlobalClass.LogType.Error);
                        return false;
                    }

                    // The package opens the template copy, and Save writes back to that same
                    // temporary path.
                    using (ExcelPackage package = new ExcelPackage(new FileInfo(tempFilePath)))
                    {
                        #region B2C

                        // Each region below follows the same pattern. A table that is absent from
                        // the DataSet leaves its sheet as the template has it. LoadFromDataTable
                        // with false writes no header row, so the template's first two rows are
                        // kept. For example, a 5-row GXB2C table with 9 columns fills B2C!A3:I7.
                        if (ds.Tables.Contains("GXB2C") && ds.Tables["GXB2C"] != null)
                        {
                            package.Workbook.Worksheets["B2C"].Cells["A3"].LoadFromDataTable(ds.Tables["GXB2C"], false);
                        }

                        #endregion

                        #region B2B

                        if (ds.Tables.Contains("GXB2B") && ds.Tables["GXB2B"] != null)
                        {
                            package.Workbook.Worksheets["B2B"].Cells["A3"].LoadFromDataTable(ds.Tables["GXB2B"], false);
                        }

                        #endregion

                        #region EXP

                        if (ds.Tables.Contains("GXEXP") && ds.Tables["GXEXP"] != null)
                        {
                            package.Workbook.Worksheets["EXP"].Cells["A3"].LoadFromDataTable(ds.Tables["GXEXP"], false);
                        }

                        #endregion

                        #region SEZ

                        if (ds.Tables.Contains("GXSEZ") && ds.Tables["GXSEZ"] != null)
                        {
                            package.Workbook.Worksheets["SEZ"].Cells["A3"].LoadFromDataTable(ds.Tables["GXSEZ"], false);
                        }

                        #endregion

                        #region DE

                        if (ds.Tables.Contains("GXDE") && ds.Tables["GXDE"] != null)
                        {
                            package.Workbook.Worksheets["DE"].Cells["A3"].LoadFromDataTable(ds.Tables["GXDE"], false);
                        }

                        #endregion

                        #region REV

                        if (ds.Tables.Contains("GXREV") && ds.Tables["GXREV"] != null)
                        {
                            package.Workbook.Worksheets["REV"].Cells["A3"].LoadFromDataTable(ds.Tables["GXREV"], false);
                        }

                        #endregion

                        #region IMPS

                        if (ds.Tables.Contains("GXIMPS") && ds.Tables["GXIMPS"] != null)
                        {
                            package.Workbook.Worksheets["IMPS"].Cells["A3"].LoadFromDataTable(ds.Tables["GXIMPS"], false);
                        }

                        #endregion

                        #region IMPG

                        if (ds.Tables.Contains("GXIMPG") && ds.Tables["GXIMPG"] != null)
                        {
                            package.Workbook.Worksheets["IMPG"].Cells["A3"].LoadFromDataTable(ds.Tables["GXIMPG"], false);
                        }

                        #endregion

                        #region IMPGSEZ

                        if (ds.Tables.Contains("GXIMPGSEZ") && ds.Tables["GXIMPGSEZ"] != null)
                        {
                            package.Workbook.Worksheets["IMPGSEZ"].Cells["A3"].LoadFromDataTable(ds.Tables["GXIMPGSEZ"], false);
                        }

                        #endregion

                        #region ECOM

                        if (ds.Tables.Contains("GXECOM") && ds.Tables["GXECOM"] != null)
                        {
                            package.Workbook.Worksheets["ECOM"].Cells["A3"].LoadFromDataTable(ds.Tables["GXECOM"], false);
                        }

                        #endregion

                        package.Workbook.Worksheets["B2C"].Select();
                        package.Save();
                    }

                    // delete existing file and move newly created excel

                    if (File.Exists(tempFilePath))
                    {
                        // File.Move throws when the destination already exists, so any earlier
                        // export at the same path is deleted first.
                        if (File.Exists(exportFilePath))
                        {
                            File.Delete(exportFilePath);
                        }

                        File.Move(tempFilePath, exportFilePath);

                        // Success is recorded by passing an Exception object with LogType.Info.
                        GlobalClass.WriteLog(new Exception(String.Format("Excel file \"{0}\" exported. ", exportFilePath)), GlobalClass.LogType.Info);
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged here, including an I/O error or a sheet name that the
                // template lacks. Control then falls through to return false.
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }

            return false;
        }
    }
}
