/*
 * Builds a GSTR-2B matching workbook in memory with EPPlus and saves it as an .xlsx file.
 * Excel_Export_CreateExcel first asks CreateExcelStructure to add seven worksheets, each with a
 * title row and a styled column-heading row. It then hands each DataSet table whose name matches a
 * sheet to that sheet's fill method, and writes the package to disk. Each sheet's columns come
 * from a dictionary of heading to DataType. CreateSheetStructure turns that dictionary into row-2
 * headings and whole-column number or date formats, and FormatHeader or FormatHeaderForAmmendment
 * then colours rows 1 and 2 and freezes them. Any exception is logged and turned into a false
 * result instead of being thrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;

using OfficeOpenXml;
using OfficeOpenXml.Style;

namespace BelneBex.GSTR2BMatch
{
    partial class GSTR2BMatchExportManager
    {
        /// <summary>
        /// Adds the seven worksheets in a fixed order and gives each its title, headings, column
        /// formats and header styling, but writes no data rows. Returns true only if every step
        /// finishes. Excel_Export_CreateExcel fills sheets only after a true result, and looks them
        /// up by the exact names passed to Worksheets.Add here.
        /// </summary>
        private bool CreateExcelStructure(ExcelPackage package)
        {
            // Any failure, such as a duplicate heading key or a repeated sheet name, goes to the
            // catch below and makes the method return false.
            try
            {
                // Heading text maps to the column's DataType. Columns are laid out in the order
                // this dictionary yields its entries, which here follows the Add calls. A second
                // Add with the same key throws, so every heading in one sheet must be distinct.
                Dictionary<string, DataType> dicStructure = new Dictionary<string, DataType>();
                //GSTR2B_Matched
                dicStructure.Add("Sr. No", DataType.Number);
                // Text columns use UnDefined, so CreateSheetStructure leaves their cells in
                // Excel's General format.
                dicStructure.Add("ITC Status", DataType.UnDefined);
                // Date columns get the "d-mmm-yy" format for the whole column. On this sheet that
                // includes ITC Ret. Period, GSTR-1/5 Filing Date and IRN Date, which are UnDefined
                // on every other sheet here.
                dicStructure.Add("ITC Ret. Period", DataType.Date);
                dicStructure.Add("Invoice No", DataType.UnDefined);
                dicStructure.Add("Vou No.", DataType.UnDefined);
                dicStructure.Add("Source", DataType.UnDefined);
                dicStructure.Add("Invoice Date", DataType.Date);
                dicStructure.Add("Original Bill Number", DataType.UnDefined);
                dicStructure.Add("Original Bill Date", DataType.Date);
                dicStructure.Add("Section", DataType.UnDefined);
                dicStructure.Add("Supplier Name", DataType.UnDefined);
                dicStructure.Add("Supplier GSTIN No", DataType.UnDefined);
                dicStructure.Add("State Of Supply", DataType.UnDefined);
                dicStructure.Add("Supply Type", DataType.UnDefined);
                dicStructure.Add("Invoice Type", DataType.UnDefined);
                dicStructure.Add("Reverse Charge", DataType.UnDefined);
                // Decimal columns get "###0.00", so a value of 1234.5 shows as 1234.50.
                dicStructure.Add("RC@Rate", DataType.Decimal);
                dicStructure.Add("Taxable Amount", DataType.Decimal);
                dicStructure.Add("Integrated Tax", DataType.Decimal);
                dicStructure.Add("Central Tax", DataType.Decimal);
                dicStructure.Add("State/UT Tax", DataType.Decimal);
                dicStructure.Add("Cess", DataType.Decimal);
                dicStructure.Add("Total Tax", DataType.Decimal);
                dicStructure.Add("Invoice Value", DataType.Decimal);
                dicStructure.Add("Return Filled By CP", DataType.UnDefined);
                dicStructure.Add("Remark", DataType.UnDefined);
                dicStructure.Add("Return Period", DataType.UnDefined);
                dicStructure.Add("GSTR-1/5 Period", DataType.UnDefined);
                dicStructure.Add("GSTR-1/5 Filing Date", DataType.Date);
                dicStructure.Add("ITC Availability", DataType.UnDefined);
                dicStructure.Add("Reason", DataType.UnDefined);
                dicStructure.Add("Applicable % of Tax Rate", DataType.UnDefined);
                // The leading space makes " Source" a different key from "Source" on the line
                // above, so both columns can exist without Add throwing.
                dicStructure.Add(" Source", DataType.UnDefined);
                dicStructure.Add("IRN", DataType.UnDefined);
                dicStructure.Add("IRN Date", DataType.Date);
                // Because Matched is added first, it is the first tab in the saved workbook.
                ExcelWorksheet ws = package.Workbook.Worksheets.Add("Matched");

                // Cell A1 gets the title and row 2 gets the 35 headings, from A2 to AI2.
                CreateSheetStructure("Summary For MATCHED", dicStructure, ws);
                // Styles row 1 and row 2 up to the dictionary's column count, so the styled range
                // always matches the number of headings.
                FormatHeader(ws, dicStructure.Count);
                // At this point only the title and heading cells hold text, so the widths fit
                // those until the export fits them again after filling.
                ws.Cells.AutoFitColumns();

                //GSTR2B_MisMatched section
                dicStructure = new Dictionary<string, DataType>();
                dicStructure.Add("Sr. No", DataType.Number);
                dicStructure.Add("Invoice No", DataType.UnDefined);
                dicStructure.Add("Vou No.", DataType.UnDefined);
                dicStructure.Add("Source", DataType.UnDefined);
                dicStructure.Add("Invoice Date", DataType.Date);
                dicStructure.Add("Original Bill Number", DataType.UnDefined);
                dicStructure.Add("Original Bill Date", DataType.Date);
                dicStructure.Add("Section", DataType.UnDefined);
                dicStructure.Add("Supplier Name", DataType.UnDefined);
                dicStructure.Add("Supplier GSTIN No", DataType.UnDefined);
                dicStructure.Add("State Of Supply", DataType.UnDefined);
                dicStructure.Add("Supply Type", DataType.UnDefined);
                dicStructure.Add("Invoice Type", DataType.UnDefined);
                dicStructure.Add("Reverse Charge", DataType.UnDefined);
                dicStructure.Add("RC@Rate", DataType.Decimal);
                dicStructure.Add("Taxable Amount", DataType.Decimal);
                dicStructure.Add("Integrated Tax", DataType.Decimal);
                dicStructure.Add("Central Tax", DataType.Decimal);
                dicStructure.Add("State/UT Tax", DataType.Decimal);
                dicStructure.Add("Cess", DataType.Decimal);
                dicStructure.Add("Total Tax", DataType.Decimal);
                dicStructure.Add("Invoice Value", DataType.Decimal);
                dicStructure.Add("Return Filled By CP", DataType.UnDefined);
                dicStructure.Add("Remark", DataType.UnDefined);
                dicStructure.Add("Return Period", DataType.UnDefined);
                dicStructure.Add("GSTR-1/5 Period", DataType.UnDefined);
                // Unlike the Matched sheet, GSTR-1/5 Filing Date is UnDefined here, so no date
                // format is set for this column.
                dicStructure.Add("GSTR-1/5 Filing Date", DataType.UnDefined);
                dicStructure.Add("ITC Availability", DataType.UnDefined);
                dicStructure.Add("Reason", DataType.UnDefined);
                dicStructure.Add("Applicable % of Tax Rate", DataType.UnDefined);
                dicStructure.Add(" Source", DataType.UnDefined);
                dicStructure.Add("IRN", DataType.UnDefined);
                dicStructure.Add("IRN Date", DataType.UnDefined);

                // The ws variable now points at the new sheet; the Matched sheet keeps everything
                // already applied to it.
                ws = package.Workbook.Worksheets.Add("Mismatched");
                CreateSheetStructure("Summary For Mis-Matched", dicStructure, ws);
                // Gives the same styling as FormatHeader: rows 1 and 2 are frozen, A1:C1 is
                // merged, and the title and heading row are blue.
                FormatHeaderForAmmendment(ws, dicStructure.Count, 3);
                ws.Cells.AutoFitColumns();

                //GSTR2BPartial_Matched
                dicStructure = new Dictionary<string, DataType>();
                dicStructure.Add("Sr. No", DataType.Number);
                dicStructure.Add("Invoice No", DataType.UnDefined);
                dicStructure.Add("Vou No.", DataType.UnDefined);
                dicStructure.Add("Source", DataType.UnDefined);
                dicStructure.Add("Invoice Date", DataType.Date);
                dicStructure.Add("Original Bill Number", DataType.UnDefined);
                dicStructure.Add("Original Bill Date", DataType.Date);
                dicStructure.Add("Section", DataType.UnDefined);
                dicStructure.Add("Supplier Name", DataType.UnDefined);
                dicStructure.Add("Supplier GSTIN No", DataType.UnDefined);
                dicStructure.Add("State Of Supply", DataType.UnDefined);
                dicStructure.Add("Supply Type", DataType.UnDefined);
                dicStructure.Add("Invoice Type", DataType.UnDefined);
                dicStructure.Add("Reverse Charge", DataType.UnDefined);
                dicStructure.Add("RC@Rate", DataType.Decimal);
                dicStructure.Add("Taxable Amount", DataType.Decimal);
                dicStructure.Add("Integrated Tax", DataType.Decimal);
                dicStructure.Add("Central Tax", DataType.Decimal);
                dicStructure.Add("State/UT Tax", DataType.Decimal);
                dicStructure.Add("Cess", DataType.Decimal);
                dicStructure.Add("Total Tax", DataType.Decimal);
                dicStructure.Add("Invoice Value", DataType.Decimal);
                dicStructure.Add("Return Filled By CP", DataType.UnDefined);
                dicStructure.Add("Remark", DataType.UnDefined);
                dicStructure.Add("Return Period", DataType.UnDefined);
                dicStructure.Add("GSTR-1/5 Period", DataType.UnDefined);
                dicStructure.Add("GSTR-1/5 Filing Date", DataType.UnDefined);
                dicStructure.Add("ITC Availability", DataType.UnDefined);
                dicStructure.Add("Reason", DataType.UnDefined);
                dicStructure.Add("Applicable % of Tax Rate", DataType.UnDefined);
                dicStructure.Add(" Source", DataType.UnDefined);
                dicStructure.Add("IRN", DataType.UnDefined);
                dicStructure.Add("IRN Date", DataType.UnDefined);

                // The fill code for this sheet reads a DataSet table that must also be named
                // "Partial_Matched".
                ws = package.Workbook.Worksheets.Add("Partial_Matched");
                CreateSheetStructure("Summary For Partial Mis-Match", dicStructure, ws);
                FormatHeader(ws, dicStructure.Count);
                ws.Cells.AutoFitColumns();

                //GSTR2BConsolidated
                dicStructure = new Dictionary<string, DataType>();
                dicStructure.Add("Sr. No", DataType.Number);
                dicStructure.Add("Invoice No", DataType.UnDefined);
                dicStructure.Add("Vou No.", DataType.UnDefined);
                dicStructure.Add("Source", DataType.UnDefined);
                dicStructure.Add("Invoice Date", DataType.Date);
                dicStructure.Add("Original Bill Number", DataType.UnDefined);
                dicStructure.Add("Original Bill Date", DataType.Date);
                dicStructure.Add("Section", DataType.UnDefined);
                dicStructure.Add("Supplier Name", DataType.UnDefined);
                dicStructure.Add("Supplier GSTIN No", DataType.UnDefined);
                dicStructure.Add("State Of Supply", DataType.UnDefined);
                dicStructure.Add("Supply Type", DataType.UnDefined);
                dicStructure.Add("Invoice Type", DataType.UnDefined);
                dicStructure.Add("Reverse Charge", DataType.UnDefined);
                dicStructure.Add("RC@Rate", DataType.Decimal);
                dicStructure.Add("Taxable Amount", DataType.Decimal);
                dicStructure.Add("Integrated Tax", DataType.Decimal);
                dicStructure.Add("Central Tax", DataType.Decimal);
                dicStructure.Add("State/UT Tax", DataType.Decimal);
                dicStructure.Add("Cess", DataType.Decimal);
                dicStructure.Add("Total Tax", DataType.Decimal);
                dicStructure.Add("Invoice Value", DataType.Decimal);
                // Approved and Status appear only on the Consolidated sheet, as does the later
                // Type column. This gives 36 headings, so its heading row runs from A2 to AJ2.
                dicStructure.Add("Approved", DataType.UnDefined);
                dicStructure.Add("Status", DataType.UnDefined);
                dicStructure.Add("Return Filled By CP", DataType.UnDefined);
                dicStructure.Add("Remark", DataType.UnDefined);
                dicStructure.Add("Type", DataType.UnDefined);
                dicStructure.Add("Return Period", DataType.UnDefined);
                dicStructure.Add("GSTR-1/5 Period", DataType.UnDefined);
                dicStructure.Add("GSTR-1/5 Filing Date", DataType.UnDefined);
                dicStructure.Add("ITC Availability", DataType.UnDefined);
                dicStructure.Add("Reason", DataType.UnDefined);
                dicStructure.Add("Applicable % of Tax Rate", DataType.UnDefined);
                dicStructure.Add(" Source", DataType.UnDefined);
                dicStructure.Add("IRN", DataType.UnDefined);
                dicStructure.Add("IRN Date", DataType.UnDefined);

                // The sheet name must equal the "Consolidated" entry in the export's tab list and
                // the DataSet table name used for it.
                ws = package.Workbook.Worksheets.Add("Consolidated");
                CreateSheetStructure("Summary For Consolidate", dicStructure, ws);
                FormatHeaderForAmmendment(ws, dicStructure.Count, 2);
                ws.Cells.AutoFitColumns();

                //GSTR2BMiracle_Only
                dicStructure = new Dictionary<string, DataType>();
                // Unlike the earlier sheets, this one has no ITC Status or " Source" column. Its
                // only "Source" heading is near the end, after Applicable % of Tax Rate.
                dicStructure.Add("Sr. No", DataType.Number);
                dicStructure.Add("Invoice No", DataType.UnDefined);
                dicStructure.Add("Vou No.", DataType.UnDefined);
                dicStructure.Add("Invoice Date", DataType.Date);
                dicStructure.Add("Original Bill Number", DataType.UnDefined);
                dicStructure.Add("Original Bill Date", DataType.Date);
                dicStructure.Add("Section", DataType.UnDefined);
                dicStructure.Add("Supplier Name", DataType.UnDefined);
                dicStructure.Add("Supplier GSTIN No", DataType.UnDefined);
                dicStructure.Add("State Of Supply", DataType.UnDefined);
                dicStructure.Add("Supply Type", DataType.UnDefined);
                dicStructure.Add("Invoice Type", DataType.UnDefined);
                dicStructure.Add("Reverse Charge", DataType.UnDefined);
                dicStructure.Add("RC@Rate", DataType.Decimal);
                dicStructure.Add("Taxable Amount", DataType.Decimal);
                dicStructure.Add("Integrated Tax", DataType.Decimal);
                dicStructure.Add("Central Tax", DataType.Decimal);
                dicStructure.Add("State/UT Tax", DataType.Decimal);
                dicStructure.Add("Cess", DataType.Decimal);
                dicStructure.Add("Total Tax", DataType.Decimal);
                dicStructure.Add("Invoice Value", DataType.Decimal);
                dicStructure.Add("GSTR-1/5 Period", DataType.UnDefined);
                dicStructure.Add("GSTR-1/5 Filing Date", DataType.UnDefined);
                dicStructure.Add("ITC Availability", DataType.UnDefined);
                dicStructure.Add("Applicable % of Tax Rate", DataType.UnDefined);
                dicStructure.Add("Source", DataType.UnDefined);
                dicStructure.Add("IRN", DataType.UnDefined);
                dicStructure.Add("IRN Date", DataType.UnDefined);

                // The DataSet table for this sheet must also be named "Miracle_Only".
                ws = package.Workbook.Worksheets.Add("Miracle_Only");
                CreateSheetStructure("Summary For Miracle Only", dicStructure, ws);
                FormatHeader(ws, dicStructure.Count);
                ws.Cells.AutoFitColumns();

                //GSTR_2BOnly
                dicStructure = new Dictionary<string, DataType>();
                // The data for this sheet comes from a table named "GSTR_2BOnly", but the sheet
                // itself is named "2B_Only". The export maps one name to the other.
                dicStructure.Add("Sr. No", DataType.Number);
                dicStructure.Add("Invoice No", DataType.UnDefined);
                dicStructure.Add("Vou No.", DataType.UnDefined);
                dicStructure.Add("Invoice Date", DataType.Date);
                dicStructure.Add("Original Bill Number", DataType.UnDefined);
                dicStructure.Add("Original Bill Date", DataType.Date);
                dicStructure.Add("Section", DataType.UnDefined);
                dicStructure.Add("Supplier Name", DataType.UnDefined);
                dicStructure.Add("Supplier GSTIN No", DataType.UnDefined);
                dicStructure.Add("State Of Supply", DataType.UnDefined);
                dicStructure.Add("Supply Type", DataType.UnDefined);
                dicStructure.Add("Invoice Type", DataType.UnDefined);
                dicStructure.Add("Reverse Charge", DataType.UnDefined);
                dicStructure.Add("RC@Rate", DataType.Decimal);
                dicStructure.Add("Taxable Amount", DataType.Decimal);
                dicStructure.Add("Integrated Tax", DataType.Decimal);
                dicStructure.Add("Central Tax", DataType.Decimal);
                dicStructure.Add("State/UT Tax", DataType.Decimal);
                dicStructure.Add("Cess", DataType.Decimal);
                dicStructure.Add("Total Tax", DataType.Decimal);
                dicStructure.Add("Invoice Value", DataType.Decimal);
                dicStructure.Add("Return Filled By CP", DataType.UnDefined);
                dicStructure.Add("Return Period", DataType.UnDefined);
                dicStructure.Add("GSTR-1/5 Period", DataType.UnDefined);
                dicStructure.Add("GSTR-1/5 Filing Date", DataType.UnDefined);
                dicStructure.Add("ITC Availability", DataType.UnDefined);
                dicStructure.Add("Reason", DataType.UnDefined);
                dicStructure.Add("Applicable % of Tax Rate", DataType.UnDefined);
                dicStructure.Add("Source", DataType.UnDefined);
                dicStructure.Add("IRN", DataType.UnDefined);
                dicStructure.Add("IRN Date", DataType.UnDefined);

                // A sheet name cannot start with a digit in C# identifiers but can in Excel, so
                // "2B_Only" is a valid sheet name. It is the only sheet whose name differs from
                // its source table.
                ws = package.Workbook.Worksheets.Add("2B_Only");
                CreateSheetStructure("Summary For 2B Only", dicStructure, ws);
                FormatHeaderForAmmendment(ws, dicStructure.Count, 1);
                ws.Cells.AutoFitColumns();

                //GSTR2BCompact
                dicStructure = new Dictionary<string, DataType>();
                // This shorter layout keeps the ITC status columns, drops the voucher,
                // original-bill and total-tax columns, and uses RCM and RCM% headings.
                dicStructure.Add("Sr. No", DataType.Number);
                dicStructure.Add("ITC Status", DataType.UnDefined);
                dicStructure.Add("ITC Ret. Period", DataType.Date);
                dicStructure.Add("Invoice No", DataType.UnDefined);

                dicStructure.Add("Source", DataType.UnDefined);
                dicStructure.Add("Invoice Date", DataType.Date);

                dicStructure.Add("Section", DataType.UnDefined);
                dicStructure.Add("Supplier Name", DataType.UnDefined);
                dicStructure.Add("Supplier GSTIN No", DataType.UnDefined);
                dicStructure.Add("RCM", DataType.UnDefined);
                // RCM% is Decimal, so the whole column shows two decimal places.
                dicStructure.Add("RCM%", DataType.Decimal);
                dicStructure.Add("Taxable Amount", DataType.Decimal);

                dicStructure.Add("Integrated Tax", DataType.Decimal);
                dicStructure.Add("Central Tax", DataType.Decimal);
                dicStructure.Add("State/UT Tax", DataType.Decimal);
                dicStructure.Add("Cess", DataType.Decimal);
                dicStructure.Add("Invoice Value", DataType.Decimal);
                dicStructure.Add("Return Period", DataType.UnDefined);
                dicStructure.Add("GSTR-1/5 Filing Date", DataType.UnDefined);
                dicStructure.Add("ITC Availability", DataType.UnDefined);

                // Last sheet added, so it is the last tab. Its name matches the DataSet table name
                // used for filling it.
                ws = package.Workbook.Worksheets.Add("GSTR_2BCompact");
                CreateSheetStructure("GSTR 2B Compact Summary", dicStructure, ws);
                FormatHeaderForAmmendment(ws, dicStructure.Count, 1);
                ws.Cells.AutoFitColumns();




                // Only reached when all seven sheets were added and styled without an exception.
                return true;
            }
            catch (Exception ex)
            {
                // The exception is logged instead of rethrown, so the caller only sees the false
                // result below.
                GlobalClass.WriteLog(ex,GlobalClass.LogType.Error);
                
            }
            // Reached only through the catch block, so a false result means setup stopped partway
            // and the package may hold only some of the sheets.
            return false;
            
        }

        /// <summary>
        /// Writes the sheet title into A1 and one heading per dictionary entry into row 2, starting
        /// at column A. Decimal and Date entries get a number format for their entire column, which
        /// also covers data rows added later. Number entries (Sr. No) match no case and keep the
        /// default format.
        /// </summary>
        private void CreateSheetStructure(string header, Dictionary<string, DataType> columnList, ExcelWorksheet ws)
        {            
            // Column indexes are 1-based in EPPlus, so the first heading goes into column A.
            int iColumn = 1;
            ws.Cells[1, 1].Value = header;
            foreach (KeyValuePair<string, DataType> p in columnList)
            {
                // Headings always sit in row 2. FormatHeader and FormatHeaderForAmmendment style
                // row 2 and freeze rows 1 to 2 to match this.
                ws.Cells[2, iColumn].Value = p.Key;
                ws.Cells[2, iColumn].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                // The switch covers only UnDefined, Decimal and Date. Any other DataType value
                // leaves the column format unchanged.
                switch (p.Value)
                {
                    case DataType.UnDefined: break;
                    // The format is set on ws.Column, not on the heading cell, so every cell in
                    // the column shows two decimal places.
                    case DataType.Decimal: ws.Column(iColumn).Style.Numberformat.Format = "###0.00"; break;
                    // "d-mmm-yy" shows the date 5 March 2024 as 5-Mar-24. It only affects cells
                    // that hold real date values, not date-like text.
                    case DataType.Date: { ws.Column(iColumn).Style.Numberformat.Format = "d-mmm-yy"; break; }
                }
                ++iColumn;
            }
        }

        /// <summary>
        /// Styles the title in A1 and the heading row in row 2 with the same blue fill, white bold
        /// font. Freezing keeps both rows in view while scrolling. It assumes the layout written by
        /// CreateSheetStructure: the title in A1 and the headings in row 2.
        /// </summary>
        private void FormatHeader(ExcelWorksheet ws, int columnCount)
        {
            int HeaderOffSet = 2;
            // FreezePanes(3, 1) freezes the rows above row 3, which are the title and heading
            // rows, and no columns.
            ws.View.FreezePanes(HeaderOffSet+1, 1);
            // The merge makes the title span columns A to C. Its style comes from A1, the top-left
            // cell of the merged range, which is styled next.
            ws.Cells["A1:C1"].Merge = true;
            // The range is the single cell A1. Only the title cell is coloured, so B1 and C1 get
            // no formatting of their own.
            using (ExcelRange r = ws.Cells[1, 1, 1, 1])
            {
                r.Style.Font.Bold = true;
                r.Style.Fill.PatternType = ExcelFillStyle.Solid;
                r.Style.Fill.BackgroundColor.SetColor(Color.FromArgb(0, 112, 192));
                r.Style.Font.Color.SetColor(Color.White);

            }
            // Styles row 2 from column 1 to columnCount. For the Matched sheet's 35 headings this
            // is A2:AI2.
            using (ExcelRange r = ws.Cells[HeaderOffSet, 1, HeaderOffSet, columnCount])
            {
                r.Style.Font.Bold = true;
                r.Style.Fill.PatternType = ExcelFillStyle.Solid;
                r.Style.Fill.BackgroundColor.SetColor(Color.FromArgb(0, 112, 192));
                r.Style.Font.Color.SetColor(Color.White);
            }
        }

        /// <summary>
        /// Produces the same freeze, merge and blue heading styling as FormatHeader. The
        /// Mismatched, Consolidated, 2B_Only and GSTR_2BCompact sheets use it.
        /// </summary>
        private void FormatHeaderForAmmendment(ExcelWorksheet ws, int columnCount,int originalDetailColumnCount)
        {
            int HeaderOffSet = 2;
            // The same freeze as FormatHeader: rows 1 and 2 stay visible and no columns are
            // frozen.
            ws.View.FreezePanes(HeaderOffSet + 1, 1);
            ws.Cells["A1:C1"].Merge = true;
            using (ExcelRange r = ws.Cells[1, 1, 1, 1])
            {
                r.Style.Font.Bold = true;
                r.Style.Fill.PatternType = ExcelFillStyle.Solid;
                r.Style.Fill.BackgroundColor.SetColor(Color.FromArgb(0,112,192));
                r.Style.Font.Color.SetColor(Color.White);

            }
            // The heading row styling runs from column 1 to columnCount, so the styled row matches
            // the number of headings the caller passes.
            using (ExcelRange r = ws.Cells[HeaderOffSet, 1, HeaderOffSet, columnCount])
            {
                r.Style.Font.Bold = true;
                r.Style.Fill.PatternType = ExcelFillStyle.Solid;
                r.Style.Fill.BackgroundColor.SetColor(Color.FromArgb(0, 112, 192));
                r.Style.Font.Color.SetColor(Color.White);
            }
        }

        /// <summary>
        /// Creates the workbook layout, fills each sheet from the DataSet table of the same name,
        /// and saves to exportFilePath, replacing any existing file. Returns true only after the
        /// save and the info log. A null or empty DataSet, a failed layout step, or any exception
        /// while filling or saving returns false. In those cases no new file is written, although
        /// an existing file may already have been deleted.
        /// </summary>
        public bool Excel_Export_CreateExcel(DataSet dsGSTR2BM, string exportFilePath, GSTR2BMatchHandler G2m)
        {
            try
            {
                // The progress message is shown before any checks, so it appears even when nothing
                // gets exported.
                GlobalClass.ddl.ChangeProgress("Generating Excel...");
                // With no DataSet or no tables, the method skips everything and falls through to
                // return false without touching the file.
                if (dsGSTR2BM != null && dsGSTR2BM.Tables.Count > 0)
                {


                    // The package lives only in memory until SaveAs and is disposed when this
                    // block ends, whether the export succeeds or fails.
                    using (ExcelPackage excelPackage = new ExcelPackage())
                    {
                        // If the layout could not be built, the method skips filling and saving
                        // and returns false.
                        if (CreateExcelStructure(excelPackage))
                        {
                            // These must be the exact sheet names used in CreateExcelStructure so
                            // the sheet lookup below finds each one. The list order only decides
                            // the order in which the sheets are filled.
                            List<string> tabNames = new List<string>()
                        {
                            "Matched",
                            "Mismatched",
                            "Partial_Matched",
                            "Consolidated",
                            "Miracle_Only",
                            "2B_Only",
                            "GSTR_2BCompact"
                        };
                            foreach (string x in tabNames)
                            {
                                // Only the 2B_Only sheet reads a table with a different name.
                                // Example: x = "2B_Only" gives tableName = "GSTR_2BOnly", and x =
                                // "Matched" stays "Matched".
                                string tableName = x == "2B_Only" ? "GSTR_2BOnly" : x;

                                // A missing table is skipped silently. That sheet keeps its title
                                // and headings with no data rows, and the export still succeeds.
                                if (dsGSTR2BM.Tables.Contains(tableName))
                                {


                                    // Fetches the sheet created earlier by name, so the fill
                                    // method writes beneath the headings already in place.
                                    ExcelWorksheet ws = excelPackage.Workbook.Worksheets[x];
                                    // Each sheet has its own fill method, so that sheet's column
                                    // layout has to match what its fill method writes.
                                    switch (x)
                                    {
                                        case "Matched": {
                                                
                                                MatchExcelFill( dsGSTR2BM.Tables[x], ws); break; 
                                            }
                                        case "Mismatched":
                                            {
                                                MisMatchedExcelFill( dsGSTR2BM.Tables[x], ws); break;
                                            }
                                        case "Partial_Matched": { PartialExcelFill( dsGSTR2BM.Tables[x], ws); break; }
                                        case "Consolidated": { ConsolidateExcelFill_N(dsGSTR2BM.Tables[x], ws); break; }
                                        case "Miracle_Only": { MiracleOnlyExcelFill(dsGSTR2BM.Tables[x], ws); break; }
                                        // The data here comes from the mapped table name, not from
                                        // the sheet name x, because no table named "2B_Only" is
                                        // read.
                                        case "2B_Only": { Gstr2BOnlyExcelFill(dsGSTR2BM.Tables["GSTR_2BOnly"], ws); break; }
                                        case "GSTR_2BCompact": { CompactExcelFill(dsGSTR2BM.Tables[x], ws);break; }

                                    }
                                    // The widths are fitted again after filling so they reflect
                                    // the data, not just the headings fitted during setup.
                                    ws.Cells.AutoFitColumns();


                                }
                            }
                            // Selecting Matched makes it the active tab when the saved file is
                            // opened.
                            excelPackage.Workbook.Worksheets["Matched"].Select();

                            // The old file is removed before saving. If SaveAs then fails, the old
                            // file is already gone and the method returns false.
                            if (File.Exists(exportFilePath))
                            {
                                File.Delete(exportFilePath);
                            }
                            
                            // This is the only place the workbook is written to disk. An error
                            // here, such as the path being in use, goes to the catch and returns
                            // false.
                            excelPackage.SaveAs(new FileInfo(exportFilePath));
                            // The success message is wrapped in an Exception only because WriteLog
                            // takes one. It is logged at Info level and nothing is thrown.
                            GlobalClass.WriteLog(new Exception(string.Format("Excel file \"{0}\" exported. ", exportFilePath), null), GlobalClass.LogType.Info);
                            // Returning from inside the using block still disposes the package.
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from filling, deleting or saving end up here. They are logged and not
                // rethrown, so callers must check the bool result.
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                
            }
            
             // Reached when the DataSet is null or empty, when layout creation fails, or after a
             // logged exception.
             return false;          

        }



    }

}
