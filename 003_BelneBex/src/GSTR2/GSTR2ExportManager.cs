/*
 * Writes GSTR2 return data to disk in three forms: a JSON file from an MGSTR2 object, an Excel
 * workbook from a DataSet, and a CSV file from one DataTable. Each public export method catches
 * every exception, logs it through GlobalClass.WriteLog and returns false. It returns true only
 * after the file is written and an info entry is logged. The Excel path first builds a fixed
 * workbook layout, one sheet per section with a title in row 1 and column headers in row 4, and
 * then loads matching DataSet tables from row 5. The CSV path picks a header line by section and
 * appends the table rows, and every path deletes any existing file at the target before writing.
 */
using BelneBex.GSTR1;
using Newtonsoft.Json;
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;

namespace BelneBex.GSTR2
{
    /// <summary>
    /// Holds no fields, so one instance can serve any number of exports; each call builds its own
    /// settings, package or string builder.
    /// </summary>
    public class GSTR2ExportManager
    {
        /// <summary>
        /// Serializes the whole MGSTR2 object to indented JSON and writes it to exportFilePath,
        /// returning false if serialization or file access throws.
        /// </summary>
        public bool Json_Export(MGSTR2 mGSTR2, string exportFilePath)
        {
            try
            {
                // Ignoring defaults and nulls drops every property whose value is null or equals
                // its type's default, such as 0 for a number or false for a bool, so those keys
                // are absent from the JSON rather than written out. DoubleJsonConverter is
                // registered as the only custom converter.
                var jsonSetting = new JsonSerializerSettings()
                {
                    DefaultValueHandling = DefaultValueHandling.Ignore,
                    NullValueHandling = NullValueHandling.Ignore,
                    Converters = new List<JsonConverter>() { new DoubleJsonConverter() }
                };

                var jsonString = JsonConvert.SerializeObject(mGSTR2, Formatting.Indented, jsonSetting);

                // Deleting first means a read-only or locked existing file fails at this step, and
                // that exception is logged and turns into a false result.
                if (File.Exists(exportFilePath))
                {
                    File.Delete(exportFilePath);
                }

                // WriteAllText writes UTF-8 without a byte order mark and creates the file anew.
                File.WriteAllText(exportFilePath, jsonString);

                GlobalClass.WriteLog(string.Format("Json file \"{0}\" exported. ", exportFilePath), GlobalClass.LogType.Info);

                return true;
            }
            catch (Exception ex)
            {
                // The exception is not rethrown; callers see only the false return and must check
                // the log for the cause.
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }

            return false;
        }

        /// <summary>
        /// Builds the full sheet layout, fills the sheets whose tables are found by name in
        /// dsGSTR2, and saves the workbook. Returns false without writing anything when dsGSTR2 is
        /// null, has no tables, or the layout step fails.
        /// </summary>
        public bool Excel_Export(DataSet dsGSTR2, string exportFilePath)
        {
            try
            {
                // Progress text is shown before the null check, so it appears even when the call
                // ends up returning false.
                GlobalClass.ddl.ChangeProgress("Generating Excel...");

                if (dsGSTR2 != null && dsGSTR2.Tables.Count > 0)
                {
                    // The package exists only in memory until SaveAs; the using block disposes it
                    // whether or not a file was written.
                    using (ExcelPackage package = new ExcelPackage())
                    {
                        // CreateExcelStructure logs its own failures and returns false, in which
                        // case the package is disposed unsaved and this method falls through to
                        // return false.
                        if (this.CreateExcelStructure(package))
                        {
                            // Each section is loaded only when the DataSet has a table of that
                            // name; sheets without a matching table keep just their title and
                            // header rows. Tables are placed by position from A5 with no header
                            // row of their own, since row 4 already holds the headers, so a
                            // table's column order must match the header order set up in
                            // CreateExcelStructure.
                            if (dsGSTR2.Tables.Contains("b2b"))
                            {
                                ExcelWorksheet wsB2B = package.Workbook.Worksheets["b2b"];
                                wsB2B.Cells["A5"].LoadFromDataTable(dsGSTR2.Tables["b2b"], false);
                                // Autofit runs again after loading because the widths set during
                                // layout were measured on the title and header text only.
                                wsB2B.Cells.AutoFitColumns();
                            }
                            if (dsGSTR2.Tables.Contains("b2bur"))
                            {
                                ExcelWorksheet wsB2BUR = package.Workbook.Worksheets["b2bur"];
                                wsB2BUR.Cells["A5"].LoadFromDataTable(dsGSTR2.Tables["b2bur"], false);
                                wsB2BUR.Cells.AutoFitColumns();
                            }
                            if (dsGSTR2.Tables.Contains("impg"))
                            {
                                ExcelWorksheet wsIMPG = package.Workbook.Worksheets["impg"];
                                wsIMPG.Cells["A5"].LoadFromDataTable(dsGSTR2.Tables["impg"], false);
                                wsIMPG.Cells.AutoFitColumns();
                            }
                            if (dsGSTR2.Tables.Contains("imps"))
                            {
                                ExcelWorksheet wsIMPS = package.Workbook.Worksheets["imps"];
                                wsIMPS.Cells["A5"].LoadFromDataTable(dsGSTR2.Tables["imps"], false);
                                wsIMPS.Cells.AutoFitColumns();
                            }
                            if (dsGSTR2.Tables.Contains("cdnr"))
                            {
                                ExcelWorksheet wsCDNR = package.Workbook.Worksheets["cdnr"];
                                wsCDNR.Cells["A5"].LoadFromDataTable(dsGSTR2.Tables["cdnr"], false);
                                wsCDNR.Cells.AutoFitColumns();
                            }
                            if (dsGSTR2.Tables.Contains("exemp"))
                            {
                                ExcelWorksheet wsExemp = package.Workbook.Worksheets["exemp"];
                                wsExemp.Cells["A5"].LoadFromDataTable(dsGSTR2.Tables["exemp"], false);
                                wsExemp.Cells.AutoFitColumns();
                            }
                            // The DataSet table is named hsn but the sheet is named hsnsum, the
                            // name CreateExcelStructure gives it.
                            if (dsGSTR2.Tables.Contains("hsn"))
                            {
                                ExcelWorksheet wsHsnSum = package.Workbook.Worksheets["hsnsum"];
                                wsHsnSum.Cells["A5"].LoadFromDataTable(dsGSTR2.Tables["hsn"], false);
                                wsHsnSum.Cells.AutoFitColumns();
                            }
                            if (dsGSTR2.Tables.Contains("cdnur"))
                            {
                                ExcelWorksheet wsCdnUR = package.Workbook.Worksheets["cdnur"];
                                wsCdnUR.Cells["A5"].LoadFromDataTable(dsGSTR2.Tables["cdnur"], false);
                                wsCdnUR.Cells.AutoFitColumns();
                            }
                            if (dsGSTR2.Tables.Contains("itcr"))
                            {
                                ExcelWorksheet wsItcr = package.Workbook.Worksheets["itcr"];
                                wsItcr.Cells["A5"].LoadFromDataTable(dsGSTR2.Tables["itcr"], false);
                                wsItcr.Cells.AutoFitColumns();
                            }

                            package.Workbook.Worksheets["b2b"].Select();
                            // The b2b sheet was just selected so the workbook opens on it rather
                            // than on the Help Instructions sheet. Deleting an existing file
                            // before SaveAs means a file held open elsewhere makes the delete
                            // throw, which is logged and gives false.
                            if (File.Exists(exportFilePath))
                            {
                                File.Delete(exportFilePath);
                            }
                            package.SaveAs(new FileInfo(exportFilePath));

                            GlobalClass.WriteLog(string.Format("Excel file \"{0}\" exported. ", exportFilePath), GlobalClass.LogType.Info);

                            return true;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }

            // Reached on a null or empty DataSet, a failed layout, or a caught exception.
            return false;
        }

        /// <summary>
        /// Writes one section's DataTable as CSV: a fixed header line for the section followed by
        /// one line per row. A null or row-less table returns false and leaves any existing file
        /// untouched.
        /// </summary>
        public bool Csv_Export(DataTable dataTable, string exportFilePath, GSTR1.GSTR2Section section)
        {
            try
            {
                if (dataTable != null && dataTable.Rows.Count > 0)
                {
                    var sb = new StringBuilder();

                    // The header text is fixed per section and is not read from dataTable, so the
                    // table's columns must already be in this order; the names match those
                    // CreateExcelStructure uses for the same sections. A section with no case here
                    // produces a file with rows but no header line.
                    switch (section)
                    {
                        case BelneBex.GSTR1.GSTR2Section.b2b:
                            // This header lists 18 columns, the same 18 as the b2b sheet; none of
                            // the names contains a comma, so each comma separates exactly one
                            // column name.
                            sb.AppendLine("GSTIN of Supplier,Invoice Number,Invoice date,Invoice Value,Place Of Supply,Reverse Charge,Invoice Type,Rate,Taxable Value,Integrated Tax Paid,Central Tax Paid,State/UT Tax Paid,Cess Paid,Eligibility For ITC,Availed ITC Integrated Tax,Availed ITC Central Tax,Availed ITC State/UT Tax,Availed ITC Cess");
                            break;
                        case BelneBex.GSTR1.GSTR2Section.b2bur:
                            sb.AppendLine("Supplier Name,Invoice Number,Invoice date,Invoice Value,Place Of Supply,Supply Type,Rate,Taxable Value,Integrated Tax Paid,Central Tax Paid,State/UT Tax Paid,Cess Paid,Eligibility For ITC,Availed ITC Integrated Tax,Availed ITC Central Tax,Availed ITC State/UT Tax,Availed ITC Cess");
                            break;
                        case BelneBex.GSTR1.GSTR2Section.impg:
                            sb.AppendLine("Port Code,Bill Of Entry Number,Bill Of Entry Date,Bill Of Entry Value,Document type,GSTIN Of SEZ Supplier,Rate,Taxable Value,Integrated Tax Paid,Cess Paid,Eligibility For ITC,Availed ITC Integrated Tax,Availed ITC Cess");
                            break;
                        case BelneBex.GSTR1.GSTR2Section.imps:
                            sb.AppendLine("Invoice Number of Reg Recipient,Invoice Date,Invoice Value,Place Of Supply,Rate,Taxable Value,Integrated Tax Paid,Cess Paid,Eligibility For ITC,Availed ITC Integrated Tax,Availed ITC Cess");
                            break;
                        case BelneBex.GSTR1.GSTR2Section.exemp:
                            sb.AppendLine("Description,Composition taxable person,Nil Rated Supplies,Exempted (other than nil rated/non GST supply ),Non-GST supplies");
                            break;
                        case BelneBex.GSTR1.GSTR2Section.cdnr:
                            sb.AppendLine("GSTIN of Supplier,Note/Refund Voucher Number,Note/Refund Voucher date,Invoice/Advance Payment Voucher Number,Invoice/Advance Payment Voucher date,Pre GST,Document Type,Reason For Issuing document,Supply Type,Note/Refund Voucher Value,Rate,Taxable Value,Integrated Tax Paid,Central Tax Paid,State/UT Tax Paid,Cess Paid,Eligibility For ITC,Availed ITC Integrated Tax,Availed ITC Central Tax,Availed ITC State/UT Tax,Availed ITC Cess");
                            break;
                        case BelneBex.GSTR1.GSTR2Section.cdnur:
                            sb.AppendLine("Note/Voucher Number,Note/Voucher date,Invoice/Advance Payment Voucher number,Invoice/Advance Payment Voucher date,Pre GST,Document Type,Reason For Issuing document,Supply Type,Note/Voucher Value,Rate,Taxable Value,Integrated Tax Paid,Central Tax Paid,State/UT Tax Paid,Cess Paid,Eligibility For ITC,Availed ITC Integrated Tax,Availed ITC Central Tax,Availed ITC State/UT Tax,Availed ITC Cess");
                            break;
                        case BelneBex.GSTR1.GSTR2Section.itcr:
                            sb.AppendLine("Description for reversal of ITC,To be added or reduced from output liability,ITC Integrated Tax Amount,ITC Central Tax Amount,ITC State/UT Tax Amount,ITC Cess Amount");
                            break;
                        case BelneBex.GSTR1.GSTR2Section.hsn:
                            sb.AppendLine("HSN,Description,UQC,Total Quantity,Total Value,Taxable Value,Integrated Tax Amount,Central Tax Amount,State/UT Tax Amount,Cess Amount");
                            break;
                    }

                    foreach (DataRow row in dataTable.Rows)
                    {
                        // DBNull.ToString() returns an empty string, so null cells become empty
                        // fields. Values are written as ToString() renders them, in the current
                        // culture, and quoted when they contain a comma, quote or line break.
                        var dr = row.ItemArray.Select(field => CsvField(field.ToString()));

                        // Fields are joined with a bare comma and no spaces, and AppendLine ends
                        // each line with Environment.NewLine, so the file uses the platform line
                        // ending.
                        sb.AppendLine(string.Join(",", dr));
                    }

                    if (File.Exists(exportFilePath))
                    {
                        File.Delete(exportFilePath);
                    }

                    // The whole text is built in memory before the delete, so a failure while
                    // formatting rows leaves any existing file in place; a failure after the
                    // delete leaves no file at all.
                    File.WriteAllText(exportFilePath, sb.ToString());

                    // The info message is wrapped in an Exception with no inner exception and
                    // passed to the exception overload of WriteLog, unlike the string overload the
                    // other two exports use.
                    GlobalClass.WriteLog(new Exception(string.Format("CSV file \"{0}\" exported. ", exportFilePath), null), GlobalClass.LogType.Info);

                    return true;
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one in CsvField or the file calls, is logged here and
                // reported as false.
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }

            return false;
        }

        /// <summary>
        /// Applies CSV quoting: a value with no comma, double quote, CR or LF is returned
        /// unchanged; otherwise each double quote is doubled and the whole value is wrapped in
        /// quotes. For example, 5" pipe, steel becomes "5"" pipe, steel". Leading or trailing
        /// spaces alone do not trigger quoting.
        /// </summary>
        private static string CsvField(string value)
        {
            // IndexOfAny returns -1 when none of the four characters occurs, which is the only
            // case that skips quoting.
            if (value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0)
            {
                return value;
            }
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// Adds the sheets to the package in tab order: Help Instructions, then b2b, b2bur, imps,
        /// impg, cdnr, cdnur, at, atadj, exemp, itcr and hsnsum. Each section sheet gets a title in
        /// A1 and a header row in row 4 built from a name-to-type map that also sets column
        /// formats. Sheet names must match those Excel_Export looks up; a package that already
        /// holds any of these names makes Add throw, which is logged and yields false.
        /// </summary>
        private bool CreateExcelStructure(ExcelPackage package)
        {
            try
            {
                // Only the title cell is written; this sheet gets no header row, formatting or
                // frozen panes.
                ExcelWorksheet ws = package.Workbook.Worksheets.Add("Help Instructions");
                ws.Cells[1, 1].Value = "Help Instructions";

                // Reused for every sheet; each block assigns a fresh dictionary, so no column
                // carries over between sheets. CreateSheetStructure numbers columns in the
                // dictionary's enumeration order, which for these add-only dictionaries follows
                // the Add calls. Adding the same name twice within one block throws
                // ArgumentException, which is caught below.
                Dictionary<string, DataType> Coulumns;

                {
                    Coulumns = new Dictionary<string, DataType>();

                    // UnDefined columns get no number format and no column alignment, so values
                    // such as the supplier GSTIN are shown as loaded.
                    Coulumns.Add("GSTIN of Supplier", DataType.UnDefined);
                    Coulumns.Add("Invoice Number", DataType.UnDefined);
                    Coulumns.Add("Invoice date", DataType.Date);
                    Coulumns.Add("Invoice Value", DataType.Decimal);
                    Coulumns.Add("Place Of Supply", DataType.UnDefined);
                    // Character columns are centered as a whole column but keep the default number
                    // format.
                    Coulumns.Add("Reverse Charge", DataType.Character);
                    Coulumns.Add("Invoice Type", DataType.UnDefined);
                    Coulumns.Add("Rate", DataType.Decimal);
                    Coulumns.Add("Taxable Value", DataType.Decimal);
                    Coulumns.Add("Integrated Tax Paid", DataType.Decimal);
                    Coulumns.Add("Central Tax Paid", DataType.Decimal);
                    Coulumns.Add("State/UT Tax Paid", DataType.Decimal);
                    Coulumns.Add("Cess Paid", DataType.Decimal);
                    Coulumns.Add("Eligibility For ITC", DataType.UnDefined);
                    Coulumns.Add("Availed ITC Integrated Tax", DataType.Decimal);
                    Coulumns.Add("Availed ITC Central Tax", DataType.Decimal);
                    Coulumns.Add("Availed ITC State/UT Tax", DataType.Decimal);
                    Coulumns.Add("Availed ITC Cess", DataType.Decimal);

                    // FormatHeader must follow CreateSheetStructure and receive the same column
                    // count so that the styled row 4 spans exactly the header cells written.
                    ws = package.Workbook.Worksheets.Add("b2b");
                    this.CreateSheetStructure("Summary Of Supplies From Registered Suppliers B2B(3)", Coulumns, ws);
                    this.FormatHeader(ws, Coulumns.Count);
                    // AutoFitColumns measures every used cell, including the title in A1, so
                    // column A is sized for the title text as well as its header.
                    ws.Cells.AutoFitColumns();
                }

                {
                    Coulumns = new Dictionary<string, DataType>();

                    Coulumns.Add("Supplier Name", DataType.UnDefined);
                    Coulumns.Add("Invoice Number", DataType.UnDefined);
                    Coulumns.Add("Invoice date", DataType.Date);
                    Coulumns.Add("Invoice Value", DataType.Decimal);
                    Coulumns.Add("Place Of Supply", DataType.UnDefined);
                    Coulumns.Add("Supply Type", DataType.UnDefined);
                    Coulumns.Add("Rate", DataType.Decimal);
                    Coulumns.Add("Taxable Value", DataType.Decimal);
                    Coulumns.Add("Integrated Tax Paid", DataType.Decimal);
                    Coulumns.Add("Central Tax Paid", DataType.Decimal);
                    Coulumns.Add("State/UT Tax Paid", DataType.Decimal);
                    Coulumns.Add("Cess Paid", DataType.Decimal);
                    Coulumns.Add("Eligibility For ITC", DataType.UnDefined);
                    Coulumns.Add("Availed ITC Integrated Tax", DataType.Decimal);
                    Coulumns.Add("Availed ITC Central Tax", DataType.Decimal);
                    Coulumns.Add("Availed ITC State/UT Tax", DataType.Decimal);
                    Coulumns.Add("Availed ITC Cess", DataType.Decimal);

                    ws = package.Workbook.Worksheets.Add("b2bur");
                    this.CreateSheetStructure("Summary Of Supplies From Unregistered Suppliers B2BUR(4B)", Coulumns, ws);
                    this.FormatHeader(ws, Coulumns.Count);
                    ws.Cells.AutoFitColumns();
                }

                {
                    Coulumns = new Dictionary<string, DataType>();

                    Coulumns.Add("Invoice Number of Reg Recipient", DataType.UnDefined);
                    Coulumns.Add("Invoice Date", DataType.Date);
                    Coulumns.Add("Invoice Value", DataType.Decimal);
                    Coulumns.Add("Place Of Supply", DataType.UnDefined);
                    Coulumns.Add("Rate", DataType.Decimal);
                    Coulumns.Add("Taxable Value", DataType.Decimal);
                    Coulumns.Add("Integrated Tax Paid", DataType.Decimal);
                    Coulumns.Add("Cess Paid", DataType.Decimal);
                    Coulumns.Add("Eligibility For ITC", DataType.UnDefined);
                    Coulumns.Add("Availed ITC Integrated Tax", DataType.Decimal);
                    Coulumns.Add("Availed ITC Cess", DataType.Decimal);

                    // imps is added before impg; Excel_Export finds sheets by name, so this order
                    // only affects where the tabs appear.
                    ws = package.Workbook.Worksheets.Add("imps");
                    this.CreateSheetStructure("Summary For IMPS(4C)", Coulumns, ws);
                    this.FormatHeader(ws, Coulumns.Count);
                    ws.Cells.AutoFitColumns();
                }

                {
                    Coulumns = new Dictionary<string, DataType>();

                    // Port Code is the only Number column; CreateSheetStructure has no case for
                    // Number, so it reaches the default branch and gets no format.
                    Coulumns.Add("Port Code", DataType.Number);
                    Coulumns.Add("Bill Of Entry Number", DataType.UnDefined);
                    Coulumns.Add("Bill Of Entry Date", DataType.Date);
                    Coulumns.Add("Bill Of Entry Value", DataType.Decimal);
                    Coulumns.Add("Document type", DataType.UnDefined);
                    Coulumns.Add("GSTIN Of SEZ Supplier", DataType.UnDefined);
                    Coulumns.Add("Rate", DataType.Decimal);
                    Coulumns.Add("Taxable Value", DataType.Decimal);
                    Coulumns.Add("Integrated Tax Paid", DataType.Decimal);
                    Coulumns.Add("Cess Paid", DataType.Decimal);
                    Coulumns.Add("Eligibility For ITC", DataType.UnDefined);
                    Coulumns.Add("Availed ITC Integrated Tax", DataType.Decimal);
                    Coulumns.Add("Availed ITC Cess", DataType.Decimal);

                    ws = package.Workbook.Worksheets.Add("impg");
                    this.CreateSheetStructure("Summary For IMPG(5)", Coulumns, ws);
                    this.FormatHeader(ws, Coulumns.Count);
                    ws.Cells.AutoFitColumns();
                }

                {
                    Coulumns = new Dictionary<string, DataType>();

                    Coulumns.Add("GSTIN of Supplier", DataType.UnDefined);
                    Coulumns.Add("Note/Refund Voucher Number", DataType.UnDefined);
                    Coulumns.Add("Note/Refund Voucher date", DataType.Date);
                    Coulumns.Add("Invoice/Advance Payment Voucher Number", DataType.UnDefined);
                    Coulumns.Add("Invoice/Advance Payment Voucher date", DataType.Date);
                    // Pre GST and Document Type are Character columns, so both are centered down
                    // the whole column.
                    Coulumns.Add("Pre GST", DataType.Character);
                    Coulumns.Add("Document Type", DataType.Character);
                    Coulumns.Add("Reason For Issuing document", DataType.UnDefined);
                    Coulumns.Add("Supply Type", DataType.UnDefined);
                    Coulumns.Add("Note/Refund Voucher Value", DataType.Decimal);
                    Coulumns.Add("Rate", DataType.Decimal);
                    Coulumns.Add("Taxable Value", DataType.Decimal);
                    Coulumns.Add("Integrated Tax Paid", DataType.Decimal);
                    Coulumns.Add("Central Tax Paid", DataType.Decimal);
                    Coulumns.Add("State/UT Tax Paid", DataType.Decimal);
                    Coulumns.Add("Cess Paid", DataType.Decimal);
                    Coulumns.Add("Eligibility For ITC", DataType.UnDefined);
                    Coulumns.Add("Availed ITC Integrated Tax", DataType.Decimal);
                    Coulumns.Add("Availed ITC Central Tax", DataType.Decimal);
                    Coulumns.Add("Availed ITC State/UT Tax", DataType.Decimal);
                    Coulumns.Add("Availed ITC Cess", DataType.Decimal);

                    ws = package.Workbook.Worksheets.Add("cdnr");
                    this.CreateSheetStructure("Summary For CDNR(6C)", Coulumns, ws);
                    this.FormatHeader(ws, Coulumns.Count);
                    ws.Cells.AutoFitColumns();
                }

                {
                    Coulumns = new Dictionary<string, DataType>();

                    Coulumns.Add("Note/Voucher Number", DataType.UnDefined);
                    Coulumns.Add("Note/Voucher date", DataType.Date);
                    Coulumns.Add("Invoice/Advance Payment Voucher number", DataType.UnDefined);
                    Coulumns.Add("Invoice/Advance Payment Voucher date", DataType.Date);
                    Coulumns.Add("Pre GST", DataType.Character);
                    Coulumns.Add("Document Type", DataType.Character);
                    Coulumns.Add("Reason For Issuing document", DataType.UnDefined);
                    Coulumns.Add("Supply Type", DataType.UnDefined);
                    Coulumns.Add("Note/Voucher Value", DataType.Decimal);
                    Coulumns.Add("Rate", DataType.Decimal);
                    Coulumns.Add("Taxable Value", DataType.Decimal);
                    Coulumns.Add("Integrated Tax Paid", DataType.Decimal);
                    Coulumns.Add("Central Tax Paid", DataType.Decimal);
                    Coulumns.Add("State/UT Tax Paid", DataType.Decimal);
                    Coulumns.Add("Cess Paid", DataType.Decimal);
                    Coulumns.Add("Eligibility For ITC", DataType.UnDefined);
                    Coulumns.Add("Availed ITC Integrated Tax", DataType.Decimal);
                    Coulumns.Add("Availed ITC Central Tax", DataType.Decimal);
                    Coulumns.Add("Availed ITC State/UT Tax", DataType.Decimal);
                    Coulumns.Add("Availed ITC Cess", DataType.Decimal);

                    ws = package.Workbook.Worksheets.Add("cdnur");
                    this.CreateSheetStructure("Summary For CDNUR(6C)", Coulumns, ws);
                    this.FormatHeader(ws, Coulumns.Count);
                    ws.Cells.AutoFitColumns();
                }

                {
                    Coulumns = new Dictionary<string, DataType>();

                    Coulumns.Add("Place Of Supply", DataType.UnDefined);
                    Coulumns.Add("Rate", DataType.Decimal);
                    Coulumns.Add("Gross Advance Paid", DataType.Decimal);
                    Coulumns.Add("Cess Amount", DataType.Decimal);

                    // Excel_Export loads no table into the at or atadj sheets, so these two are
                    // written with title and headers only.
                    ws = package.Workbook.Worksheets.Add("at");
                    this.CreateSheetStructure("Summary For  Tax Liability on Advance Paid  under reverse charge(10 A)", Coulumns, ws);
                    this.FormatHeader(ws, Coulumns.Count);
                    ws.Cells.AutoFitColumns();
                }

                {
                    Coulumns = new Dictionary<string, DataType>();

                    Coulumns.Add("Place Of Supply", DataType.UnDefined);
                    Coulumns.Add("Rate", DataType.Decimal);
                    Coulumns.Add("Gross Advance Paid to be Adjusted", DataType.Decimal);
                    Coulumns.Add("Cess Adjusted", DataType.Decimal);

                    ws = package.Workbook.Worksheets.Add("atadj");
                    this.CreateSheetStructure("Summary For Adjustment of advance tax paid earlier for reverse charge supplies (10 B))", Coulumns, ws);
                    this.FormatHeader(ws, Coulumns.Count);
                    ws.Cells.AutoFitColumns();
                }

                {
                    Coulumns = new Dictionary<string, DataType>();

                    Coulumns.Add("Description", DataType.UnDefined);
                    Coulumns.Add("Composition taxable person", DataType.Decimal);
                    Coulumns.Add("Nil Rated Supplies", DataType.Decimal);
                    Coulumns.Add("Exempted (other than nil rated/non GST supply )", DataType.Decimal);
                    Coulumns.Add("Non-GST supplies", DataType.Decimal);

                    ws = package.Workbook.Worksheets.Add("exemp");
                    this.CreateSheetStructure("Summary For Composition,Nil rated,exempted and non GST inward supplies", Coulumns, ws);
                    this.FormatHeader(ws, Coulumns.Count);
                    ws.Cells.AutoFitColumns();
                }

                {
                    Coulumns = new Dictionary<string, DataType>();

                    Coulumns.Add("Description for reversal of ITC", DataType.UnDefined);
                    Coulumns.Add("To be added or reduced from output liability", DataType.UnDefined);
                    Coulumns.Add("ITC Integrated Tax Amount", DataType.Decimal);
                    Coulumns.Add("ITC Central Tax Amount", DataType.Decimal);
                    Coulumns.Add("ITC State/UT Tax Amount", DataType.Decimal);
                    Coulumns.Add("ITC Cess Amount", DataType.Decimal);

                    ws = package.Workbook.Worksheets.Add("itcr");
                    this.CreateSheetStructure("Summary For Input Tax credit Reversal/Reclaim(11)", Coulumns, ws);
                    this.FormatHeader(ws, Coulumns.Count);
                    ws.Cells.AutoFitColumns();
                }

                {
                    Coulumns = new Dictionary<string, DataType>();

                    Coulumns.Add("HSN", DataType.UnDefined);
                    Coulumns.Add("Description", DataType.UnDefined);
                    Coulumns.Add("UQC", DataType.UnDefined);
                    // Total Quantity is UnDefined, so unlike the value and tax columns beside it,
                    // it gets no two-decimal format.
                    Coulumns.Add("Total Quantity", DataType.UnDefined);
                    Coulumns.Add("Total Value", DataType.Decimal);
                    Coulumns.Add("Taxable Value", DataType.Decimal);
                    Coulumns.Add("Integrated Tax Amount", DataType.Decimal);
                    Coulumns.Add("Central Tax Amount", DataType.Decimal);
                    Coulumns.Add("State/UT Tax Amount", DataType.Decimal);
                    Coulumns.Add("Cess Amount", DataType.Decimal);

                    ws = package.Workbook.Worksheets.Add("hsnsum");
                    this.CreateSheetStructure("Summary For HSN(13)", Coulumns, ws);
                    this.FormatHeader(ws, Coulumns.Count);
                    ws.Cells.AutoFitColumns();
                }

                // Reached only after all twelve sheets were added without an exception.
                return true;
            }
            catch (Exception ex)
            {
                // Logged here rather than rethrown; Excel_Export sees only the false result and
                // saves nothing.
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }

            return false;
        }

        /// <summary>
        /// Writes the header text to A1 and the column names across row 4 from column 1, and styles
        /// each whole column by its DataType.
        /// </summary>
        private void CreateSheetStructure(string header, Dictionary<string, DataType> columnList, ExcelWorksheet ws)
        {
            // Excel columns are 1-based, so count starts at 1 and rises by one per entry; with 18
            // entries the last header lands in column 18, which is column R.
            int count = 1;
            ws.Cells[1, 1].Value = header;

            foreach (var item in columnList)
            {
                ws.Cells[4, count].Value = item.Key;
                // Only the header cell is centered here; whole-column centering is applied just
                // for the Date and Character types.
                ws.Cells[4, count].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;
                switch (item.Value)
                {
                    case DataType.UnDefined:
                        break;
                    case DataType.Decimal:
                        // ###0.00 shows two decimal places with no thousands separator, so 1234.5
                        // displays as 1234.50.
                        ws.Column(count).Style.Numberformat.Format = "###0.00";
                        break;
                    case DataType.Date:
                        // d-mmm-yy shows the day without a leading zero, a three-letter month and
                        // a two-digit year; it affects only cells holding date values, not dates
                        // stored as text.
                        ws.Column(count).Style.Numberformat.Format = "d-mmm-yy";
                        ws.Column(count).Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;
                        break;
                    case DataType.Character:
                        ws.Column(count).Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;
                        break;
                    // Number and any other value land here and leave the column unformatted.
                    default:
                        break;
                }
                count++;
            }
        }

        /// <summary>
        /// Styles the title cell A1, row 2 and the header row 4 with bold text and solid fills, and
        /// freezes the panes below the header. columnCount sets how far rows 2 and 4 are styled;
        /// row 3 is left as it is.
        /// </summary>
        private void FormatHeader(ExcelWorksheet ws, int columnCount)
        {
            int rowIndex = 4;
            // FreezePanes takes the first unfrozen cell, so (5, 1) keeps rows 1 to 4 visible when
            // scrolling and freezes no columns.
            ws.View.FreezePanes(rowIndex + 1, 1);
            // Only A1 is styled in row 1, so a title wider than column A spills over into unstyled
            // neighbouring cells.
            using (var rng = ws.Cells[1, 1, 1, 1])
            {
                rng.Style.Font.Bold = true;
                rng.Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                rng.Style.Fill.BackgroundColor.SetColor(Color.FromArgb(0x00, 0x70, 0xC0));
                rng.Style.Font.Color.SetColor(Color.White);
            }
            // Row 2 receives no text from this class but is filled across all header columns,
            // giving a band between the title and the headers.
            using (var rng = ws.Cells[2, 1, 2, columnCount])
            {
                rng.Style.Font.Bold = true;
                rng.Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                rng.Style.Fill.BackgroundColor.SetColor(Color.FromArgb(0x00, 0x70, 0xC0));
                rng.Style.Font.Color.SetColor(Color.White);
            }
            // The header row uses a different fill and black text from rows 1 and 2, and spans
            // exactly columnCount columns starting at column A.
            using (var rng = ws.Cells[rowIndex, 1, rowIndex, columnCount])
            {
                rng.Style.Font.Bold = true;
                rng.Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                rng.Style.Fill.BackgroundColor.SetColor(Color.FromArgb(0xF8, 0xCB, 0xAD));
                rng.Style.Font.Color.SetColor(Color.Black);
            }
        }

    }
}
