/*
 * Writes a GSTR7 return in two forms. Json_Export serializes an MGSTR7 object to an indented JSON
 * file. Excel_Export fills a copy of the GSTR7.xlsm template from a DataSet plus the header values
 * in a GSTR7Handler. Both replace any file already at the target path, log their progress, and
 * report failure by logging and returning false rather than throwing. The Excel path works on a
 * temporary copy that is moved to the target only once saved.
 */
using BelneBex.Class;
using Newtonsoft.Json;
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace BelneBex.GSTR7
{
    public class GSTR7ExportManager
    {
        #region Json Generation 

        /// <summary>
        /// Returns false for a null model or any serialization or file error, and true only after
        /// the file is written.
        /// </summary>
        public bool Json_Export(MGSTR7 mGSTR7, string exportFilePath)
        {
            try
            {
                if (mGSTR7 == null)
                {
                    GlobalClass.WriteLog("No data found for generating Json file.", GlobalClass.LogType.Info);
                    return false;
                }
                GlobalClass.WriteLog("Json Expoer Process Start", GlobalClass.LogType.Info);
                // DefaultValueHandling.Ignore leaves out members at their default value, such as a
                // tax amount of 0, so the file lists only populated values. Doubles go through
                // DoubleJsonConverter.
                string jsonString = JsonConvert.SerializeObject(mGSTR7, Formatting.Indented, new JsonSerializerSettings
                {
                    DefaultValueHandling = DefaultValueHandling.Ignore,
                    NullValueHandling = NullValueHandling.Include,
                    Converters = new List<JsonConverter>{
                        new DoubleJsonConverter()
                    }
                });

                // The entire JSON text is written to the log, so log size grows with the size of
                // the return.
                GlobalClass.WriteLog("Json Data : " + jsonString, GlobalClass.LogType.Info);

                if (File.Exists(exportFilePath))
                {
                    File.Delete(exportFilePath);
                }
                File.WriteAllText(exportFilePath, jsonString);
                GlobalClass.WriteLog(new Exception(string.Format("Json file \"{0}\" exported. ", exportFilePath)), GlobalClass.LogType.Info);
                return true;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return false;
        }
        #endregion

        #region Excel Generation 

        /// <summary>
        /// Needs a DataSet with at least one table and a template beside the executable; otherwise
        /// it returns false. Tables are matched to sheets by name, so only tables named "3 TDS" or
        /// "4 Amend" reach the workbook.
        /// </summary>
        public bool Excel_Export(DataSet dsGSTR7, string exportFilePath, GSTR7Handler G7h)
        {
            try
            {
                GlobalClass.ddl.ChangeProgress("Generating Excel...");

                GlobalClass.WriteLog("Generating Excel.", GlobalClass.LogType.Info);
                if (dsGSTR7 != null && dsGSTR7.Tables.Count > 0)
                {
                    // The template is always staged under this fixed name in the temp folder, so
                    // each export overwrites the previous staging copy.
                    string tempFile = Path.Combine(Path.GetTempPath(), "GSTR7.xlsm");
                    // The zip is checked first and takes precedence over a loose GSTR7.xlsm.
                    // Either way, the later steps expect GSTR7.xlsm in the temp folder.
                    if (File.Exists(Path.Combine(Application.StartupPath, "GSTR7.zip")))
                    {
                        Utilities.ExtractZipFile(Path.Combine(Application.StartupPath, "GSTR7.zip"), Path.GetTempPath(), "GSTR7.xlsm");
                    }
                    else if (File.Exists(Path.Combine(Application.StartupPath, "GSTR7.xlsm")))
                    {
                        File.WriteAllBytes(tempFile, File.ReadAllBytes(Path.Combine(Application.StartupPath, "GSTR7.xlsm")));
                    }
                    else
                    {
                        GlobalClass.WriteLog(new Exception("GSTR7.xlsm Template not found", new Exception("GSTR7.xlsm Not Found")), GlobalClass.LogType.Error);
                        return false;
                    }

                    using (ExcelPackage package = new ExcelPackage(new FileInfo(tempFile)))
                    {
                        List<string> listSheets = new List<string>();
                        listSheets.Add("Home");
                        listSheets.Add("3 TDS");
                        listSheets.Add("4 Amend");
                        {
                            foreach (string str in listSheets)
                            {
                                if (str == "Home")
                                {
                                    GlobalClass.WriteLog("Generating Excel - Home.", GlobalClass.LogType.Info);

                                    var xlSheet = package.Workbook.Worksheets[str];
                                    // Each header cell is written only when its value is
                                    // non-empty, so a blank value keeps whatever the template has
                                    // in B7, D7 or E7. A null G7h throws here, and the export
                                    // returns false.
                                    if (!string.IsNullOrEmpty(G7h.GSTIN))
                                    {
                                        xlSheet.Cells["B7"].Value = G7h.GSTIN;
                                    }
                                    if (!string.IsNullOrEmpty(G7h.Financial_Year))
                                    {
                                        xlSheet.Cells["D7"].Value = G7h.Financial_Year;
                                    }
                                    if (!string.IsNullOrEmpty(G7h.Tax_Period_Month))
                                    {
                                        xlSheet.Cells["E7"].Value = G7h.Tax_Period_Month;
                                    }
                                }

                                if (dsGSTR7.Tables.Contains(str))
                                {
                                    var xlSheet = package.Workbook.Worksheets[str];
                                    if (str == "3 TDS")
                                    {
                                        GlobalClass.WriteLog("Generating Excel - TDS.", GlobalClass.LogType.Info);
                                        // Loading starts at B5 with headers off, so the
                                        // DataTable's column names are not written. Its column
                                        // order decides which sheet column each value lands in.
                                        xlSheet.Cells["B5"].LoadFromDataTable(dsGSTR7.Tables[str], false);
                                    }
                                    if (str == "4 Amend")
                                    {
                                        GlobalClass.WriteLog("Generating Excel - Amend.", GlobalClass.LogType.Info);
                                        // The amend sheet starts one row lower, at B6.
                                        xlSheet.Cells["B6"].LoadFromDataTable(dsGSTR7.Tables[str], false);
                                    }
                                }
                            }
                            package.Workbook.Worksheets["3 TDS"].Select();
                            package.Save();
                        }
                    }
                    // The move happens only after Save, so the target is replaced only by a
                    // completed workbook. Any exception before this point leaves an existing
                    // target file untouched.
                    if (File.Exists(tempFile))
                    {
                        if (File.Exists(exportFilePath))
                        {
                            File.Delete(exportFilePath);
                        }
                        File.Move(tempFile, exportFilePath);
                        GlobalClass.WriteLog(new Exception(string.Format("Excel file \"{0}\" exported. ", exportFilePath)), GlobalClass.LogType.Info);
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

        #endregion

    }
}
