using BelneBex.Class;
using Newtonsoft.Json;
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;

namespace BelneBex.GSTR1
{
    /// <summary>
    /// Writes the GSTR-1 sections: a workbook with one sheet per section (a title in row 1, the
    /// column headings in row 4, the rows from row 5, as the GSTR1 template has them), the JSON
    /// (MGSTR1) and one CSV file per section.
    /// </summary>
    public class GSTR1ExportManager
    {
        public bool Json_Export(MGSTR1 mGSTR1, string exportFilePath)
        {
            try
            {
                if (mGSTR1 == null)
                {
                    GlobalClass.WriteLog("No data found for generating Json file.", GlobalClass.LogType.Info);
                    return false;
                }
                var jsonSetting = new JsonSerializerSettings()
                {
                    DefaultValueHandling = DefaultValueHandling.Ignore,
                    NullValueHandling = NullValueHandling.Ignore,
                    Converters = new List<JsonConverter>() { new DoubleJsonConverter() }
                };
                if (File.Exists(exportFilePath))
                {
                    File.Delete(exportFilePath);
                }
                File.WriteAllText(exportFilePath, JsonConvert.SerializeObject(mGSTR1, Formatting.Indented, jsonSetting));
                GlobalClass.WriteLog(string.Format("Json file \"{0}\" exported. ", exportFilePath), GlobalClass.LogType.Info);
                return true;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return false;
        }

        /// <summary>A new workbook with a sheet per section table.</summary>
        public bool Excel_Export(DataSet dsGSTR1, string exportFilePath)
        {
            return Fill(dsGSTR1, new ExcelPackage(), exportFilePath, true);
        }

        /// <summary>Fills the template (GSTR1.xlsx in the zip): each section on its sheet from A5.</summary>
        public bool Excel_Export_Template(DataSet dsGSTR1, string templateZip, string exportFilePath)
        {
            string tmpFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
            Utilities.ExtractZipFile(templateZip, Path.GetTempPath(), "GSTR1.xlsx");
            if (!File.Exists(Path.Combine(Path.GetTempPath(), "GSTR1.xlsx")))
            {
                GlobalClass.WriteLog(new Exception("GSTR1.xlsx file not found."), GlobalClass.LogType.Error);
                return false;
            }
            File.Move(Path.Combine(Path.GetTempPath(), "GSTR1.xlsx"), tmpFile);
            try
            {
                return Fill(dsGSTR1, new ExcelPackage(new FileInfo(tmpFile)), exportFilePath, false);
            }
            finally
            {
                File.Delete(tmpFile);
            }
        }

        private bool Fill(DataSet ds, ExcelPackage package, string exportFilePath, bool createSheets)
        {
            try
            {
                GlobalClass.ddl.ChangeProgress("Generating Excel...");
                using (package)
                {
                    if (ds == null || ds.Tables.Count == 0)
                    {
                        GlobalClass.WriteLog("No data found for generating Excel file.", GlobalClass.LogType.Info);
                        return false;
                    }
                    foreach (DataTable dt in ds.Tables)
                    {
                        ExcelWorksheet ws = package.Workbook.Worksheets[dt.TableName];
                        if (ws == null && createSheets)
                        {
                            ws = package.Workbook.Worksheets.Add(dt.TableName);
                            ws.Cells["A1"].Value = "Summary For " + dt.TableName.ToUpper();
                            for (int c = 0; c < dt.Columns.Count; c++)
                                ws.Cells[4, c + 1].Value = dt.Columns[c].ColumnName.Replace("_", " ");
                            ws.Cells[4, 1, 4, dt.Columns.Count].Style.Font.Bold = true;
                        }
                        ws.Cells["A5"].LoadFromDataTable(dt, false);
                        ws.Cells.AutoFitColumns();
                    }
                    package.Workbook.Worksheets[ds.Tables[0].TableName].Select();
                    if (File.Exists(exportFilePath))
                    {
                        File.Delete(exportFilePath);
                    }
                    package.SaveAs(new FileInfo(exportFilePath));
                    GlobalClass.WriteLog(string.Format("Excel file \"{0}\" exported. ", exportFilePath), GlobalClass.LogType.Info);
                    return true;
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return false;
        }

        /// <summary>The section's rows under its column headings; a value holding a comma is quoted.</summary>
        public bool Csv_Export(DataTable dataTable, string exportFilePath)
        {
            try
            {
                var sb = new StringBuilder();
                sb.AppendLine(string.Join(",", dataTable.Columns.Cast<DataColumn>().Select(c => c.ColumnName.Replace("_", " "))));
                foreach (DataRow row in dataTable.Rows)
                {
                    sb.AppendLine(string.Join(",", row.ItemArray.Select(f => Convert.ToString(f, System.Globalization.CultureInfo.InvariantCulture))
                        .Select(f => f.Contains(",") ? "\"" + f.Replace("\"", "\"\"") + "\"" : f)));
                }
                if (File.Exists(exportFilePath))
                {
                    File.Delete(exportFilePath);
                }
                File.WriteAllText(exportFilePath, sb.ToString());
                GlobalClass.WriteLog(string.Format("CSV file \"{0}\" exported. ", exportFilePath), GlobalClass.LogType.Info);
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
