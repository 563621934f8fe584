using BelneBex.Class;
using OfficeOpenXml;
using System;
using System.Data;
using System.IO;

namespace BelneBex.ITC04
{
    /// <summary>
    /// Fills the ITC-04 workbook (ITC04.xlsm from ITC04.zip): the header on "Home", goods sent to
    /// job workers on "4", goods received back on "5A" and goods sent on from a job worker on "5B".
    /// </summary>
    public class ITC04ExportManager
    {
        /// <summary>
        /// Returns true only when the filled copy reached exportFilePath; every failure is logged
        /// and gives false.
        /// </summary>
        public bool Excel_Export(string gstin, bool isSEZ, string financialYear, string monthName, DataSet ds, string exportFilePath)
        {
            try
            {
                GlobalClass.ddl.ChangeProgress("Generating Excel...");
                if (ds != null && ds.Tables.Count > 0)
                {
                    string tmpFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".xlsm");
                    Utilities.ExtractZipFile("ITC04.zip", Path.GetTempPath(), "ITC04.xlsm");
                    if (File.Exists(Path.Combine(Path.GetTempPath(), "ITC04.xlsm")))
                    {
                        File.Move(Path.Combine(Path.GetTempPath(), "ITC04.xlsm"), tmpFile);
                    }
                    else
                    {
                        GlobalClass.WriteLog(new Exception("ITC04.xlsm file not found.", new Exception("ITC04.xlsm file Not Found")), GlobalClass.LogType.Error);
                        return false;
                    }
                    using (var excelPackage = new ExcelPackage(new FileInfo(tmpFile)))
                    {
                        var ws = excelPackage.Workbook.Worksheets["Home"];
                        if (!string.IsNullOrEmpty(gstin))
                        {
                            ws.Cells["B7"].Value = gstin;
                        }
                        if (!string.IsNullOrEmpty(financialYear))
                        {
                            ws.Cells["D7"].Value = financialYear;
                        }
                        if (!string.IsNullOrEmpty(monthName))
                        {
                            ws.Cells["E7"].Value = monthName;
                        }
                        if (ds.Tables.Contains("MFGTOJW"))
                        {
                            excelPackage.Workbook.Worksheets["4"].Cells["B5"].LoadFromDataTable(ds.Tables["MFGTOJW"], false);
                        }
                        if (ds.Tables.Contains("JWTOMFG"))
                        {
                            excelPackage.Workbook.Worksheets["5A"].Cells["B5"].LoadFromDataTable(ds.Tables["JWTOMFG"], false);
                        }
                        if (ds.Tables.Contains("JWTOMFGO"))
                        {
                            excelPackage.Workbook.Worksheets["5B"].Cells["B5"].LoadFromDataTable(ds.Tables["JWTOMFGO"], false);
                        }
                        excelPackage.Workbook.Worksheets["Home"].Select();
                        excelPackage.Save();
                    }
                    if (File.Exists(exportFilePath))
                    {
                        File.Delete(exportFilePath);
                    }
                    File.Move(tmpFile, exportFilePath);
                    GlobalClass.WriteLog(new Exception($"Excel file \"{exportFilePath}\" exported. ", null), GlobalClass.LogType.Info);
                    return true;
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
