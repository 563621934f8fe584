/*
 * Fills GSTR4 Excel templates from a DataSet through Excel COM automation, and writes a GSTR4
 * model out as indented JSON. Each Excel method copies its template into the temp folder, either
 * from a zip or from a loose .xls in the working directory. It opens the copy in Excel, writes the
 * header on sheet 2 and each known DataTable onto a fixed sheet from row 7, then saves, closes and
 * quits Excel before moving the temp file to the requested path. The methods share no state, and
 * each reports success as a bool and sends failures to GlobalClass.WriteLog instead of throwing.
 */
using BelneBex.Class;
using Microsoft.Office.Interop.Excel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Excel = Microsoft.Office.Interop.Excel;

namespace BelneBex.GSTR4
{
    public class GSTR4ExportManager
    {
        /// <summary>
        /// Exports the GSTR4 return, with the header on sheet 2 (GSTIN in B7, year in D7, month in
        /// E7) and the sections b2b, b2bur, imps, cdnr, cdnur and txos on sheets 3, 4, 5, 9, 11 and
        /// 13. Returns true only when the saved temp workbook is found and moved to exportFilePath.
        /// A null or table-less DataSet returns false with no log entry, and a missing template
        /// returns false with an error logged.
        /// </summary>
        public bool Excel_Export(string gstin, string fYear, string monthName, DataSet dsGSTR4, string exportFilePath)
        {
            try
            {
                GlobalClass.ddl.ChangeProgress("Generating Excel...");
 
                if (dsGSTR4 != null && dsGSTR4.Tables.Count > 0)
                {
                    // The template is edited in the temp folder, not in place, so the template in
                    // the working directory stays unfilled for the next export; the fixed name
                    // means every call works on the same temp path.
                    string excelPath = Path.Combine(Path.GetTempPath(), "GSTR4.xls");
                    // These are relative names, so the template is looked up in the process's
                    // current working directory, and a zip takes precedence over a loose .xls.
                    if (System.IO.File.Exists("GSTR4.zip"))
                    {
                        Utilities.ExtractZipFile("GSTR4.zip", Path.GetTempPath(), "GSTR4.xls");
                    }
                    else if (System.IO.File.Exists("GSTR4.xls"))
                    {
                        File.WriteAllBytes(excelPath, File.ReadAllBytes("GSTR4.xls"));
                    }
                    else
                    {
                        GlobalClass.WriteLog(new Exception("GSTR4.xls file not found.", new Exception("GSTR4.xls file Not Found")), GlobalClass.LogType.Error);
                        return false;
                    }

                    // Columns whose names are listed here are skipped, but their position is still
                    // counted: column k always goes to Excel column k+2, so a skipped column
                    // leaves that template cell as it was. Example: if IGST_Amount is column 4,
                    // columns 0 to 3 fill B to E, column 5 fills G, and F is untouched.
                    List<string> colHide = new List<string>() { "IGST_Amount", "CGST_Amount", "SGST_Amount" };

                    Excel.Application xlApp = new Excel.Application();
                    Excel.Workbook xlWorkbook = xlApp.Workbooks.Open(excelPath);
                    // Sheets is 1-based, so index 2 is the second sheet; every sheet index used
                    // below is tied to the template's layout and must change with it.
                    Excel.Worksheet xlWorksheet = (Excel.Worksheet)xlWorkbook.Sheets[2];
                    //for GSTIN, FPeriod, month
                    if (!string.IsNullOrEmpty(gstin))
                    {
                        xlWorksheet.Cells[7, 2] = gstin;
                    }
                    if (!string.IsNullOrEmpty(fYear))
                    {
                        xlWorksheet.Cells[7, 4] = fYear;
                    }
                    // Unlike GSTIN and year, the month is written without an emptiness check.
                    xlWorksheet.Cells[7, 5] = monthName;

                    //B2b data 
                    if (dsGSTR4.Tables.Contains("b2b"))
                    {
                        xlWorksheet = (Excel.Worksheet)xlWorkbook.Sheets[3];
                        // i walks the DataTable rows and j the Excel rows; data starts at row 7 on
                        // every section sheet, so row 0 goes to row 7, row 1 to row 8, and so on,
                        // each cell written by its own COM call.
                        for (int i = 0, j = 7; i < dsGSTR4.Tables["b2b"].Rows.Count; i++)
                        {
                            for (int k = 0; k < dsGSTR4.Tables["b2b"].Columns.Count; k++)
                            {
                                if (!colHide.Contains(dsGSTR4.Tables["b2b"].Columns[k].ColumnName))
                                    xlWorksheet.Cells[j, k + 2] = dsGSTR4.Tables["b2b"].Rows[i].ItemArray[k];
                            }
                            j++;
                        }
                    }

                    //B2bur data 
                    if (dsGSTR4.Tables.Contains("b2bur"))
                    {
                        xlWorksheet = (Excel.Worksheet)xlWorkbook.Sheets[4];
                        for (int i = 0, j = 7; i < dsGSTR4.Tables["b2bur"].Rows.Count; i++)
                        {
                            for (int k = 0; k < dsGSTR4.Tables["b2bur"].Columns.Count; k++)
                            {
                                if (!colHide.Contains(dsGSTR4.Tables["b2bur"].Columns[k].ColumnName))
                                    xlWorksheet.Cells[j, k + 2] = dsGSTR4.Tables["b2bur"].Rows[i].ItemArray[k];
                            }
                            j++;
                        }
                    }

                    //Imp data 
                    if (dsGSTR4.Tables.Contains("imps"))
                    {
                        xlWorksheet = (Excel.Worksheet)xlWorkbook.Sheets[5];
                        for (int i = 0, j = 7; i < dsGSTR4.Tables["imps"].Rows.Count; i++)
                        {
                            for (int k = 0; k < dsGSTR4.Tables["imps"].Columns.Count; k++)
                            {
                                if (!colHide.Contains(dsGSTR4.Tables["imps"].Columns[k].ColumnName))
                                    xlWorksheet.Cells[j, k + 2] = dsGSTR4.Tables["imps"].Rows[i].ItemArray[k];
                            }
                            j++;
                        }
                    }
                    
                    //Cdnr data 
                    if (dsGSTR4.Tables.Contains("cdnr"))
                    {
                        xlWorksheet = (Excel.Worksheet)xlWorkbook.Sheets[9];
                        for (int i = 0, j = 7; i < dsGSTR4.Tables["cdnr"].Rows.Count; i++)
                        {
                            for (int k = 0; k < dsGSTR4.Tables["cdnr"].Columns.Count; k++)
                            {
                                if (!colHide.Contains(dsGSTR4.Tables["cdnr"].Columns[k].ColumnName))
                                    xlWorksheet.Cells[j, k + 2] = dsGSTR4.Tables["cdnr"].Rows[i].ItemArray[k];
                            }
                            j++;
                        }
                    }

                    //Cdnur data 
                    if (dsGSTR4.Tables.Contains("cdnur"))
                    {
                        xlWorksheet = (Excel.Worksheet)xlWorkbook.Sheets[11];
                        for (int i = 0, j = 7; i < dsGSTR4.Tables["cdnur"].Rows.Count; i++)
                        {
                            for (int k = 0; k < dsGSTR4.Tables["cdnur"].Columns.Count; k++)
                            {
                                if (!colHide.Contains(dsGSTR4.Tables["cdnur"].Columns[k].ColumnName))
                                    xlWorksheet.Cells[j, k + 2] = dsGSTR4.Tables["cdnur"].Rows[i].ItemArray[k];
                            }
                            j++;
                        }
                    }

                    //Txos data
                    if (dsGSTR4.Tables.Contains("txos"))
                    {
                        xlWorksheet = (Excel.Worksheet)xlWorkbook.Sheets[13];
                        for (int i = 0, j = 7; i < dsGSTR4.Tables["txos"].Rows.Count; i++)
                        {
                            // Only the second column (ItemArray[1]) of each txos row is exported,
                            // into column C; the table's other columns are ignored.
                            xlWorksheet.Cells[j, 3] = dsGSTR4.Tables["txos"].Rows[i].ItemArray[1];
                            j++;
                        }
                    }

                    ((Excel._Worksheet)xlApp.ActiveWorkbook.Sheets[2]).Select();
                    // Saving after the Select keeps sheet 2 as the active sheet in the saved file.
                    xlWorkbook.Save();
                    ((Excel._Workbook)xlWorkbook).Close();
                    xlApp.Quit();
                    // Only the Application object is released (when Excel is a COM object). The Workbook and Worksheet RCWs are
                    // left to the garbage collector.
                    if (System.Runtime.InteropServices.Marshal.IsComObject(xlApp)) System.Runtime.InteropServices.Marshal.ReleaseComObject(xlApp);

                    // The move replaces any file at exportFilePath and removes the temp copy; if
                    // the temp file is not found after saving, control falls through to return
                    // false without logging.
                    if (System.IO.File.Exists(excelPath))
                    {
                        if (File.Exists(exportFilePath)) File.Delete(exportFilePath);
                        File.Move(excelPath, exportFilePath);
                        // Info entries go through the same WriteLog(Exception, LogType) call as
                        // errors, with the message carried in an Exception object.
                        GlobalClass.WriteLog(new Exception($"Excel file " + "\"" + exportFilePath + "\"" + " exported. "), GlobalClass.LogType.Info);
                        return true;
                    }
                }

            }
            catch (Exception ex)
            {
                // Any COM, IO or data error ends here and reaches the caller only as false.
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return false;
        }

        /// <summary>
        /// Exports the 4A variant from GSTR4A.xls. The header has no month, and the year goes in
        /// C7.
        /// </summary>
        public bool Excel_Export4A(string gstin, string fYear, DataSet dsGSTR4, string exportFilePath)
        {
            try
            {
                GlobalClass.ddl.ChangeProgress("Generating Excel...");

                // Same precondition as Excel_Export: a null or table-less DataSet returns false
                // with no log entry.
                if (dsGSTR4 != null && dsGSTR4.Tables.Count > 0)
                {
                    string excelPath = Path.Combine(Path.GetTempPath(), "GSTR4A.xls");
                    if (System.IO.File.Exists("GSTR4A.zip"))
                    {
                        Utilities.ExtractZipFile("GSTR4A.zip", Path.GetTempPath(), "GSTR4A.xls");
                    }
                    else if (System.IO.File.Exists("GSTR4A.xls"))
                    {
                        File.WriteAllBytes(excelPath, File.ReadAllBytes("GSTR4A.xls"));
                    }
                    else
                    {
                        GlobalClass.WriteLog(new Exception("GSTR4A.xls file not found.", new Exception("GSTR4A.xls file Not Found")), GlobalClass.LogType.Error);
                        return false;
                    }

                    Excel.Application xlApp = new Excel.Application();
                    Excel.Workbook xlWorkbook = xlApp.Workbooks.Open(excelPath);
                    Excel.Worksheet xlWorksheet = (Excel.Worksheet)xlWorkbook.Sheets[2];
                    //for GSTIN, FPeriod
                    if (!string.IsNullOrEmpty(gstin))
                    {
                        xlWorksheet.Cells[7, 2] = gstin;
                    }
                    if (!string.IsNullOrEmpty(fYear))
                    {
                        xlWorksheet.Cells[7, 3] = fYear;
                    }

                    //B2b data 
                    if (dsGSTR4.Tables.Contains("b2b"))
                    {
                        xlWorksheet = (Excel.Worksheet)xlWorkbook.Sheets[3];
                        for (int i = 0, j = 7; i < dsGSTR4.Tables["b2b"].Rows.Count; i++)
                        {
                            for (int k = 0; k < dsGSTR4.Tables["b2b"].Columns.Count; k++)
                            {
                                // For b2b and b2brev, columns 1, 2 and 9 are passed through
                                // ExtensionMethods.ConvertToString, so Excel receives a string for
                                // them; every other column is written as the raw cell object.
                                // Unlike Excel_Export, no columns are skipped here, so every
                                // column k fills Excel column k+2.
                                if ((k == 1 || k == 2 || k == 9))
                                    xlWorksheet.Cells[j, k + 2] = ExtensionMethods.ConvertToString(dsGSTR4.Tables["b2b"].Rows[i].ItemArray[k]);
                                else
                                    xlWorksheet.Cells[j, k + 2] = dsGSTR4.Tables["b2b"].Rows[i].ItemArray[k];
                            }
                            j++;
                        }
                    }

                    //B2BRev data 
                    if (dsGSTR4.Tables.Contains("b2brev"))
                    {
                        // b2brev uses the same layout and string columns as b2b, on sheet 4.
                        xlWorksheet = (Excel.Worksheet)xlWorkbook.Sheets[4];
                        for (int i = 0, j = 7; i < dsGSTR4.Tables["b2brev"].Rows.Count; i++)
                        {
                            for (int k = 0; k < dsGSTR4.Tables["b2brev"].Columns.Count; k++)
                            {
                                if ((k == 1 || k == 2 || k == 9))
                                    xlWorksheet.Cells[j, k + 2] = ExtensionMethods.ConvertToString(dsGSTR4.Tables["b2brev"].Rows[i].ItemArray[k]);
                                else
                                    xlWorksheet.Cells[j, k + 2] = dsGSTR4.Tables["b2brev"].Rows[i].ItemArray[k];
                            }
                            j++;
                        }
                    }

                    //URP data 
                    if (dsGSTR4.Tables.Contains("urp"))
                    {
                        xlWorksheet = (Excel.Worksheet)xlWorkbook.Sheets[5];
                        for (int i = 0, j = 7; i < dsGSTR4.Tables["urp"].Rows.Count; i++)
                        {
                            for (int k = 0; k < dsGSTR4.Tables["urp"].Columns.Count; k++)
                            {
                                // Column 5 is written only when its text parses as a number above
                                // zero. For 0, negative, empty or non-numeric values, TryParse
                                // leaves retAmount at 0 and the template cell is left as it is.
                                // Example: "250.5" is written as the string "250.5", while "0.00"
                                // writes nothing. Parsing follows the current culture.
                                if (k == 5)
                                {
                                    double retAmount = 0.0;
                                     double.TryParse(ExtensionMethods.ConvertToString(dsGSTR4.Tables["urp"].Rows[i].ItemArray[k]), out retAmount);
                                    if (retAmount > 0)
                                        xlWorksheet.Cells[j, k + 2] = ExtensionMethods.ConvertToString(dsGSTR4.Tables["urp"].Rows[i].ItemArray[k]);
                                }
                                else if ((k == 2 || k == 3 || k == 10))
                                    xlWorksheet.Cells[j, k + 2] = ExtensionMethods.ConvertToString(dsGSTR4.Tables["urp"].Rows[i].ItemArray[k]);
                                else
                                    xlWorksheet.Cells[j, k + 2] = dsGSTR4.Tables["urp"].Rows[i].ItemArray[k];
                            }
                            j++;
                        }
                    }

                    //Imp data 
                    if (dsGSTR4.Tables.Contains("imps"))
                    {
                        xlWorksheet = (Excel.Worksheet)xlWorkbook.Sheets[6];
                        for (int i = 0, j = 7; i < dsGSTR4.Tables["imps"].Rows.Count; i++)
                        {
                            for (int k = 0; k < dsGSTR4.Tables["imps"].Columns.Count; k++)
                            {
                                // In imps, columns 0 and 5 are written as strings and the rest as
                                // raw objects.
                                if (k == 0 || k == 5)
                                    xlWorksheet.Cells[j, k + 2] = ExtensionMethods.ConvertToString(dsGSTR4.Tables["imps"].Rows[i].ItemArray[k]);
                                else
                                    xlWorksheet.Cells[j, k + 2] = dsGSTR4.Tables["imps"].Rows[i].ItemArray[k];
                            }
                            j++;
                        }
                    }

                    //Txos data 
                    if (dsGSTR4.Tables.Contains("txos"))
                    {
                        xlWorksheet = (Excel.Worksheet)xlWorkbook.Sheets[8];
                        for (int i = 0; i < dsGSTR4.Tables["txos"].Rows.Count; i++)
                        {
                            // txos is not laid out row by row. Each row's first column, as trimmed
                            // text, picks a fixed row in column E: "0.00" goes to E7, "1.00" to
                            // E8, "2.00" to E9, "5.00" to E10 and "6.00" to E11, and the row's
                            // second column is written there. Any other text, such as "1" or
                            // "3.00", is dropped, and a repeated key overwrites the earlier row's
                            // value.
                            switch (Convert.ToString(dsGSTR4.Tables["txos"].Rows[i].ItemArray[0]).Trim())
                            {
                                case "0.00":
                                    // Only the 0.00 row is written as trimmed text; the other
                                    // rates write the raw cell object.
                                    xlWorksheet.Cells[7, 5] = Convert.ToString(dsGSTR4.Tables["txos"].Rows[i].ItemArray[1]).Trim();
                                    break;
                                case "1.00":
                                    xlWorksheet.Cells[8, 5] = dsGSTR4.Tables["txos"].Rows[i].ItemArray[1];
                                    break;
                                case "2.00":
                                    xlWorksheet.Cells[9, 5] = dsGSTR4.Tables["txos"].Rows[i].ItemArray[1];
                                    break;
                                case "5.00":
                                    xlWorksheet.Cells[10, 5] = dsGSTR4.Tables["txos"].Rows[i].ItemArray[1];
                                    break;
                                case "6.00":
                                    xlWorksheet.Cells[11, 5] = dsGSTR4.Tables["txos"].Rows[i].ItemArray[1];
                                    break;
                            }
                        }
                    }

                    ((Excel._Worksheet)xlApp.ActiveWorkbook.Sheets[2]).Select();
                    xlWorkbook.Save();
                    ((Excel._Workbook)xlWorkbook).Close();
                    xlApp.Quit();
                    if (System.Runtime.InteropServices.Marshal.IsComObject(xlApp)) System.Runtime.InteropServices.Marshal.ReleaseComObject(xlApp);

                    if (System.IO.File.Exists(excelPath))
                    {
                        if (File.Exists(exportFilePath)) File.Delete(exportFilePath);
                        File.Move(excelPath, exportFilePath);
                        GlobalClass.WriteLog(new Exception($"Excel file " + "\"" + exportFilePath + "\"" + " exported. "), GlobalClass.LogType.Info);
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

        /// <summary>
        /// Serializes the whole model as indented JSON and replaces any file at exportFilePath.
        /// DefaultValueHandling.Ignore drops properties equal to their default (for example gt or
        /// cur_gt of 0), and NullValueHandling.Ignore drops null strings and lists, so a section
        /// whose list is never set does not appear at all. DoubleJsonConverter is registered for
        /// the whole graph. Returns true once the file is written; any failure is logged and
        /// returns false.
        /// </summary>
        public bool Json_Export(MGSTR4 mGSTR4, string exportFilePath)
        {
            try
            {
                string jsonResult = JsonConvert.SerializeObject(mGSTR4, Formatting.Indented,new JsonSerializerSettings
                {
                    DefaultValueHandling = DefaultValueHandling.Ignore,
                    NullValueHandling = NullValueHandling.Ignore,
                    Converters = new List<JsonConverter>() { new DoubleJsonConverter() }
                });

                if (File.Exists(exportFilePath)) File.Delete(exportFilePath);
                File.WriteAllText(exportFilePath, jsonResult);
                GlobalClass.WriteLog(new Exception($"Json file " + "\"" + exportFilePath + "\"" + " exported. "), GlobalClass.LogType.Info);
                return true;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return false;
        }
    }
}
