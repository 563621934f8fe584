/*
 * Maps source tables with coded column names into four fixed-shape tables and writes them into a
 * GSTR9A workbook template. Each of G9A06 to G9A09 builds an empty typed table in GetStructure and
 * fills it in GetExcelData, making amounts non-negative. The TableName each structure sets is the
 * key Excel_Export looks for in its DataSet, so the tables must be added under those names.
 * Excel_Export copies the template to a temporary file, pastes each table it finds at a fixed
 * sheet and cell, saves, and moves the result to the export path.
 */
using System;
using System.Data;
using System.IO;
using BelneBex.Class;
using OfficeOpenXml;

namespace BelneBex.GSTR9A
{
    public class G9A06
    {
        /// <summary>
        /// Has the same shape as the other mappers, except that two empty rows follow the first
        /// mapped row. With source rows A, B, C the result is A, blank, blank, B, C, five rows in
        /// all. One source row gives just A.
        /// </summary>
        public DataTable GetExcelData(DataTable dtAll)
        {
            DataTable dt1 = GetStructure();

            int i = 0;
            if (dtAll != null && dtAll.Rows.Count > 0)
            {
                foreach (DataRow dr in dtAll.Rows)
                {
                    // Matches only on the second source row: i is 1 there, and it is bumped to 2
                    // here and to 3 below, so the test never matches again.
                    if (i == 1)
                    {
                        dt1.Rows.Add();
                        dt1.Rows.Add();
                        i++;
                    }
                    DataRow dr1 = dt1.NewRow();
                    // Every coded source column must exist; a missing name makes the DataRow
                    // indexer throw.
                    dr1["Number"]                   = dr["Gst600"].ConvertToString();
                    // Math.Abs turns a source value of -1250.50 into 1250.50, so the output never
                    // holds a negative amount.
                    dr1["Turnover"]                 = Math.Abs(dr["GST602"].ConvertToDecimal());
                    dr1["Rate_Of_Tax"]              = Math.Abs(dr["GST603"].ConvertToDecimal());
                    dr1["CGST_Amount"]              = Math.Abs(dr["GST604"].ConvertToDecimal());
                    dr1["SGST_Amount"]              = Math.Abs(dr["GST605"].ConvertToDecimal());
                    dt1.Rows.Add(dr1);
                    i++;
                }
            }
            return dt1;
        }

        /// <summary>
        /// Its TableName G9A06 is the name Excel_Export checks before writing at cell E8 of Pt II.
        /// </summary>
        private DataTable GetStructure()
        {
            DataTable dtResult = new DataTable
            {
                TableName = "G9A06",
                Columns =
                {
                    {"Number",                        typeof (string)},
                    {"Turnover",                      typeof (decimal)},
                    {"Rate_Of_Tax",                    typeof (decimal)},
                    {"CGST_Amount",                   typeof (decimal)},
                    {"SGST_Amount",                   typeof (decimal)},

                }
            };
            return dtResult;
        }
    }


    public class G9A07
    {
        /// <summary>
        /// G9A07 and G9A08 read the same source columns into the same shape. Only their TableName
        /// differs, and that alone decides whether their rows land at D16 or D22 of Pt II.
        /// </summary>
        public DataTable GetExcelData(DataTable dtAll)
        {
            DataTable dt1 = GetStructure();
            if (dtAll != null && dtAll.Rows.Count > 0)
            {
                foreach (DataRow dr in dtAll.Rows)
                {
                    DataRow dr1 = dt1.NewRow();
                    dr1["Number"] = dr["GST7800"].ConvertToString();
                    dr1["Taxable_Value"]            = Math.Abs(dr["GST7802"].ConvertToDecimal());
                    dr1["CGST_Amount"]              = Math.Abs(dr["GST7803"].ConvertToDecimal());
                    dr1["SGST_Amount"]              = Math.Abs(dr["GST7804"].ConvertToDecimal());
                    dr1["IGST_Amount"]              = Math.Abs(dr["GST7805"].ConvertToDecimal());
                    dr1["Cess_Amount"]              = Math.Abs(dr["GST7806"].ConvertToDecimal());

                    dt1.Rows.Add(dr1);
                }
            }
            return dt1;
        }

        private DataTable GetStructure()
        {
            DataTable dtResult = new DataTable
            {
                TableName = "G9A07",
                Columns =
                {
                    {"Number",              typeof (string)},
                    {"Taxable_Value",       typeof (decimal)},
                    {"CGST_Amount",         typeof (decimal)},
                    {"SGST_Amount",         typeof (decimal)},
                    {"IGST_Amount",         typeof (decimal)},
                    {"Cess_Amount",         typeof (decimal)},
                }
            };
            return dtResult;
        }
    }

    public class G9A08
    {
        public DataTable GetExcelData(DataTable dtAll)
        {
            DataTable dt1 = GetStructure();
            if (dtAll != null && dtAll.Rows.Count > 0)
            {
                foreach (DataRow dr in dtAll.Rows)
                {
                    DataRow dr1 = dt1.NewRow();
                    dr1["Number"]                   = dr["GST7800"].ConvertToString();
                    dr1["Taxable_Value"]            = Math.Abs(dr["GST7802"].ConvertToDecimal());
                    dr1["CGST_Amount"]              = Math.Abs(dr["GST7803"].ConvertToDecimal());
                    dr1["SGST_Amount"]              = Math.Abs(dr["GST7804"].ConvertToDecimal());
                    dr1["IGST_Amount"]              = Math.Abs(dr["GST7805"].ConvertToDecimal());
                    dr1["Cess_Amount"]              = Math.Abs(dr["GST7806"].ConvertToDecimal());
                    dt1.Rows.Add(dr1);
                }
            }
            return dt1;
        }

        private DataTable GetStructure()
        {
            DataTable dtResult = new DataTable
            {
                TableName = "G9A08",
                Columns =
                {
                    {"Number",                typeof (string)},
                    {"Taxable_Value",          typeof (decimal)},
                    {"CGST_Amount",            typeof (decimal)},
                    {"SGST_Amount",            typeof (decimal)},
                    {"IGST_Amount",            typeof (decimal)},
                    {"Cess_Amount",            typeof (decimal)},
                }
            };
            return dtResult;
        }
    }


    public class G9A09
    {
        /// <summary>
        /// Maps three columns, pasted at cell D7 of the Pt III sheet.
        /// </summary>
        public DataTable GetExcelData(DataTable dtAll)
        {
            DataTable dt1 = GetStructure();
            if (dtAll != null && dtAll.Rows.Count > 0)
            {
                foreach (DataRow dr in dtAll.Rows)
                {
                    DataRow dr1 = dt1.NewRow();
                    dr1["Number"] = dr["GST900"].ConvertToString();
                    dr1["Taxable_Value"] = Math.Abs(dr["GST902"].ConvertToDecimal());
                    dr1["Paid"] = Math.Abs(dr["GST903"].ConvertToDecimal());
                    dt1.Rows.Add(dr1);
                }
            }
            return dt1;
        }

        private DataTable GetStructure()
        {
            DataTable dtResult = new DataTable
            {
                TableName = "G9A09",
                Columns =
                {
                    {"Number",              typeof (string)},
                    {"Taxable_Value",       typeof (decimal)},
                    {"Paid",                typeof (decimal)},
                }
            };
            return dtResult;
        }
    }
    public class GSTR9AExportManager
    {
        /// <summary>
        /// Returns true only after the filled copy has been saved and moved onto exportFilePath. A
        /// null or table-less DataSet, a missing template, a saved copy that is not found, or any
        /// exception all end in false. Only the missing template and exceptions are logged.
        /// </summary>
        public bool Excel_Export(GSTR9AHandler handler, DataSet ds, string exportFilePath)
        {
            try
            {
                GlobalClass.ddl.ChangeProgress("Generating Excel...");
                if (ds != null && ds.Tables.Count > 0)
                {
                    string path1 = Path.GetTempPath();
                    // The extracted file always comes out under the fixed name GSTR9A.xlsm, so it
                    // is moved to this unique name, which frees the fixed name for the next
                    // export.
                    string path2 = Path.Combine(path1, Guid.NewGuid() + ".xlsm");

                    if (File.Exists(handler.TemplateFilePath))
                    {
                        Utilities.ExtractZipFile(handler.TemplateFilePath, Path.GetTempPath(), "GSTR9A.xlsm");

                        if (File.Exists(Path.Combine(Path.GetTempPath(), "GSTR9A.xlsm")))
                        {
                            File.Move(Path.Combine(Path.GetTempPath(), "GSTR9A.xlsm"), path2);
                        }
                    }
                    else
                    {
                        // Without the template nothing is written, and the caller gets false.
                        GlobalClass.WriteLog(new Exception("GSTR9A.xlsm file not found.", new Exception("GSTR9A.xlsm file Not Found")), GlobalClass.LogType.Error);
                        return false;
                    }

                    using (ExcelPackage excel = new ExcelPackage(new FileInfo(path2)))
                    {
                        var xlWorksheet = excel.Workbook.Worksheets["Home"];
                        // An empty GSTIN or FinancialYear is skipped, which leaves whatever the
                        // template already has in B6 or C6.
                        if (!string.IsNullOrEmpty(handler.GSTIN))
                        {
                            xlWorksheet.Cells["B6"].Value = handler.GSTIN;
                        }

                        if (!string.IsNullOrEmpty(handler.FinancialYear))
                        {
                            xlWorksheet.Cells["C6"].Value = handler.FinancialYear;
                        }

                        if (ds.Tables.Contains("G9A06") && ds.Tables["G9A06"] != null)
                        {
                            xlWorksheet = excel.Workbook.Worksheets["Pt II"];
                            // Passing false writes no header row, so the first data row lands on
                            // the anchor cell. Five rows of G9A06 fill E8 to I12, with its two
                            // blank rows at rows 9 and 10.
                            xlWorksheet.Cells["E8"].LoadFromDataTable(ds.Tables["G9A06"], false);
                        }
                        if (ds.Tables.Contains("G9A07") && ds.Tables["G9A07"] != null)
                        {
                            xlWorksheet = excel.Workbook.Worksheets["Pt II"];
                            // Rows run down from D16 across columns D to I. G9A08 is written
                            // afterwards from D22, so it replaces any G9A07 row past the sixth
                            // that it reaches.
                            xlWorksheet.Cells["D16"].LoadFromDataTable(ds.Tables["G9A07"], false);
                        }

                        if (ds.Tables.Contains("G9A08") && ds.Tables["G9A08"] != null)
                        {
                            xlWorksheet = excel.Workbook.Worksheets["Pt II"];
                            xlWorksheet.Cells["D22"].LoadFromDataTable(ds.Tables["G9A08"], false);
                        }


                        if (ds.Tables.Contains("G9A09") && ds.Tables["G9A09"] != null)
                        {
                            xlWorksheet = excel.Workbook.Worksheets["Pt III"];
                            xlWorksheet.Cells["D7"].LoadFromDataTable(ds.Tables["G9A09"], false);
                        }


                        // Marks the sheet at collection index 2 as selected in the saved workbook.
                        excel.Workbook.Worksheets[2].Select();
                        excel.Save();
                    }
                    if (File.Exists(path2))
                    {
                        // File.Move throws if the destination exists, so an older export at that
                        // path is deleted first.
                        if (File.Exists(exportFilePath))
                        {
                            File.Delete(exportFilePath);
                        }

                        File.Move(path2, exportFilePath);
                        GlobalClass.WriteLog(new Exception($"Excel file \"{exportFilePath}\" exported. "), GlobalClass.LogType.Info);
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure in extraction, workbook access, saving or moving is logged here and
                // falls through to false.
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return false;
        }
    }

}
