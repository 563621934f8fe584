/*
 * Builds e-way bill export files. Excel_Export unpacks a macro workbook from a zipped template
 * into the temp folder under a new GUID name, fills its header controls from the handler, reopens
 * it to write the table rows, then moves it to the requested path. Json_Export serializes a bill
 * model to indented JSON and writes it to the given path. Both methods log their outcome through
 * GlobalClass and return a bool instead of throwing.
 */
using BelneBex.Class;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;

namespace BelneBex.EWAYBILL
{
    class EWayBillExportManager
    {
        /// <summary>
        /// Returns true only when the finished workbook reaches exportFilePath. A null or empty
        /// table skips all work and falls through to the final false, and any exception is logged
        /// and yields false.
        /// </summary>
        public bool Excel_Export(EWayBillHandler eWayBillhandler, System.Data.DataTable dt, string exportFilePath)
        {
            Excel.Application oXL = null;
            Excel.Workbook oWB = null;
            try
            {
                GlobalClass.ddl.ChangeProgress("Generating Excel...");
                if (dt != null && dt.Rows.Count > 0)
                {
                    string outputFilepath = Path.GetTempPath();
                    var guidId = Guid.NewGuid();
                    // The GUID gives each export its own temp file name.
                    var filename = Path.Combine(outputFilepath, guidId + ".xlsm");
                    if (File.Exists(eWayBillhandler.TemplateFilePath))
                    {
                        // Only the EWAYBILL.xlsm entry is taken from the template archive, then
                        // renamed to the GUID file.
                        Utilities.ExtractZipFile(eWayBillhandler.TemplateFilePath, Path.GetTempPath(), "EWAYBILL.xlsm");
                        if (File.Exists(Path.Combine(Path.GetTempPath(), "EWAYBILL.xlsm")))
                        {
                            File.Move(Path.Combine(Path.GetTempPath(), "EWAYBILL.xlsm"), filename);
                        }
                    }
                    else
                    {
                        GlobalClass.WriteLog(new Exception("EWAYBILL.xlsm file not found.", new Exception("EWAYBILL.xlsm file Not Found")), GlobalClass.LogType.Error);
                        return false;
                    }
                    oXL = new Excel.Application();
                    // With alerts off, Save and Close run without prompts.
                    oXL.DisplayAlerts = false;

                    oWB = oXL.Workbooks.Open(filename);

                    Excel.Worksheet sheet = oWB.Sheets["eWayBill"];
                    // Header values go into named form controls on the eWayBill sheet through each
                    // shape's OLE object. ToUpper on a null handler field throws and ends in the
                    // catch.
                    var shape = sheet.Shapes.Item("txtMainGSTIN").OLEFormat.Object;
                    shape.Value = eWayBillhandler.MainGSTIN_or_TransporterId;
                    if (eWayBillhandler.IsTaxPayer)
                    {
                        shape = sheet.Shapes.Item("Taxpayer").OLEFormat.Object;
                        shape.Value = true;
                    }
                    else
                    {
                        shape = sheet.Shapes.Item("Transporter").OLEFormat.Object;
                        shape.Value = true;
                    }
                    shape = sheet.Shapes.Item("txtMainName").OLEFormat.Object;
                    shape.Value = eWayBillhandler.LegalName.ToUpper();
                    shape = sheet.Shapes.Item("txtAddr").OLEFormat.Object;
                    shape.Value = eWayBillhandler.Address.ToUpper();
                    shape = sheet.Shapes.Item("txtPlace").OLEFormat.Object;
                    shape.Value = eWayBillhandler.Place.ToUpper();
                    shape = sheet.Shapes.Item("txtState").OLEFormat.Object;
                    shape.Value = eWayBillhandler.State.ToUpper();
                    shape = sheet.Shapes.Item("txtPincode").OLEFormat.Object;
                    shape.Value = eWayBillhandler.PinCode.ToUpper();
                    oWB.Save();
                    oWB.Close();

                    // The workbook is reopened with macros force-disabled so that its code does
                    // not run while rows are written. Security is lowered again after the loop.
                    oXL.AutomationSecurity = Microsoft.Office.Core.MsoAutomationSecurity.msoAutomationSecurityForceDisable;
                    oWB = oXL.Workbooks.Open(filename);
                    sheet = oWB.Sheets["eWayBill"];
                    sheet.Unprotect("ef$v1a2t3");
                    // Data starts at sheet row 4. Table row i, column j lands in sheet row 4 + i,
                    // column j + 1, so the first row's third value goes to C4.
                    int rows = 4;
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        for (int j = 0; j < dt.Columns.Count; j++)
                        {
                            sheet.Cells[rows, j + 1] = dt.Rows[i][j];
                        }
                        rows++;
                    }
                    oXL.AutomationSecurity = Microsoft.Office.Core.MsoAutomationSecurity.msoAutomationSecurityLow;
                    ((Excel.Worksheet)oXL.ActiveWorkbook.Sheets["eWayBill"]).Select();
                    oWB.Save();
                    // Close(0) passes false for SaveChanges because the save has just happened.
                    oWB.Close(0);

                    if (File.Exists(filename))
                    {
                        // The existing target is deleted first because File.Move fails when the
                        // destination exists.
                        if (File.Exists(exportFilePath))
                        {
                            File.Delete(exportFilePath);
                        }
                        File.Move(filename, exportFilePath);
                        GlobalClass.WriteLog(new Exception(string.Format("Excel file \"{0}\" exported. ", exportFilePath)), GlobalClass.LogType.Info);
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                return false;
            }
            finally
            {
                // Excel is quit and its COM reference released even after a failure. Cleanup
                // errors are swallowed so they do not escape the method.
                try
                {
                    if (oXL != null)
                    {
                        oXL.Quit();
                        Marshal.ReleaseComObject(oXL);
                        oXL = null;
                    }
                }
                catch (Exception)
                {
                    // ignored
                }
            }
            return false;
        }
        public bool Json_Export(ModelEWayBill mBill, string exportFilePath)
        {
            try
            {
                // With both Ignore settings, properties holding null or their default value are
                // left out of the JSON rather than written.
                var jsonRes = Newtonsoft.Json.JsonConvert.SerializeObject(mBill, Formatting.Indented, new JsonSerializerSettings()
                {
                    DefaultValueHandling = DefaultValueHandling.Ignore,
                    NullValueHandling = NullValueHandling.Ignore,
                    Converters = new List<JsonConverter> { (new DoubleJsonConverter()) }
                });
                if (File.Exists(exportFilePath))
                {
                    File.Delete(exportFilePath);
                }
                File.WriteAllText(exportFilePath, jsonRes);
                GlobalClass.WriteLog(string.Format("Json file \"{0}\" exported. ", exportFilePath), GlobalClass.LogType.Info);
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
