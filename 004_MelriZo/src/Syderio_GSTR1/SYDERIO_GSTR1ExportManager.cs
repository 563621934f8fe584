/*
 * Writes the tables of a DataSet into a formatted Excel workbook using EPPlus and saves it to a
 * file. Excel_Export_CreateExcel first has CreateExcelStructure add ten named sheets, each built
 * by CreateSheetStructure (header names and column formats) and FormatHeader (frozen, shaded
 * header row). It then copies each DataTable whose name matches a sheet into that sheet from row
 * 2, selects the b2b sheet and saves the file. Only the ExcelPackage is passed between the
 * methods, and errors are logged through GlobalClass.WriteLog and reported as a false return
 * rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using OfficeOpenXml.FormulaParsing.Excel.Functions.DateTime;
using OfficeOpenXml.FormulaParsing.ExpressionGraph;

namespace MelriZo.Syderio_GSTR1
{
    /// <summary>
    /// Keeps no fields, so every export call builds and disposes its own ExcelPackage, and one
    /// instance can be reused between calls.
    /// </summary>
    public class SYDERIO_GSTR1ExportManager
    {
        /// <summary>
        /// Returns true only when the workbook was built and saved. It returns false, after
        /// logging, when dsGSTR1 is null, has no tables, the sheet structure could not be built, or
        /// any step throws. The caller's DataSet is changed: three columns are removed from each
        /// matching table, so a second call with the same DataSet throws on those removals and
        /// returns false.
        /// </summary>
        public bool Excel_Export_CreateExcel(DataSet dsGSTR1, string exportFilePath)
        {
            try
            {
                // Progress text is reported before the null check, so it appears even when nothing
                // is exported.
                GlobalClass.ddl.ChangeProgress("Generating Excel...");
                if (dsGSTR1 != null && dsGSTR1.Tables.Count > 0)
                {
                    // The using block disposes the package on every path, including a return from
                    // inside it and an exception caught below.
                    using (ExcelPackage package = new ExcelPackage())
                    {
                        // All ten sheets must exist before any data is loaded, because the loop
                        // below looks sheets up by name.
                        if (CreateExcelStructure(package))
                        {
                            // Each name must match both a DataTable name in dsGSTR1 and a sheet
                            // name added by CreateExcelStructure; the order here differs from the
                            // sheet order but does not matter, since both lookups are by name.
                            List<string> TableAry = new List<string>() { "b2b","b2cl","b2cs","cdnr","cdnur","exp",
                                                                "hsn","nil","docs","at"};
                            foreach (string tableName in TableAry)
                            {
                                // Tables named in the list but missing from the DataSet are
                                // skipped, leaving that sheet with only its header row; tables
                                // with other names are ignored.
                                if (dsGSTR1.Tables.Contains(tableName))
                                {
                                    // DataColumnCollection.Remove(string) throws ArgumentException
                                    // when the column is missing, so every listed table must carry
                                    // all three count columns, otherwise the export stops here and
                                    // returns false. Dropping them keeps them out of the sheet.
                                    dsGSTR1.Tables[tableName].Columns.Remove("TotalRecordsCount");
                                    dsGSTR1.Tables[tableName].Columns.Remove("ProcessedRecordscount");
                                    dsGSTR1.Tables[tableName].Columns.Remove("ErrorRecordsCount");
                                    // The lookup succeeds for every name in the list because
                                    // CreateExcelStructure added a sheet for each.
                                    ExcelWorksheet ws = package.Workbook.Worksheets[tableName];
                                    // PrintHeaders is false, so the DataTable's own column names
                                    // are not written and its rows start at A2 under the header
                                    // row from CreateSheetStructure. Values are placed by
                                    // position, not by name: the table's first remaining column
                                    // fills column A, its second fills B, and so on. The table's
                                    // columns must therefore come in the same order as that
                                    // sheet's header list, or values land under the wrong headings
                                    // and formats.
                                    ws.Cells["A2"].LoadFromDataTable(dsGSTR1.Tables[tableName], false);
                                    // Columns are fitted again after loading, so widths account
                                    // for the data and not just the header text.
                                    ws.Cells.AutoFitColumns();
                                }
                            }
                            package.Workbook.Worksheets["b2b"].Select();

                            // An existing file at the path is deleted first; if it is open or
                            // locked, Delete throws, the exception is logged below and the method
                            // returns false.
                            if (File.Exists(exportFilePath))
                            {
                                File.Delete(exportFilePath);
                            }
                            package.SaveAs(new FileInfo(exportFilePath));

                            // The success message is wrapped in an Exception only to pass it
                            // through WriteLog with LogType.Info; nothing is thrown.
                            GlobalClass.WriteLog(new Exception(string.Format("Excel file \"{0}\" exported. ", exportFilePath)), GlobalClass.LogType.Info);
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logging replaces throwing, so callers learn of failure only through the false
                // return.
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            // This is also reached without an exception when the DataSet is null or empty or
            // CreateExcelStructure returned false.
            return false;
        }

        #region Excel Functions
        /// <summary>
        /// Adds the ten sheets in the order b2b, b2cl, b2cs, cdnr, cdnur, docs, exp, hsn, nil, at,
        /// each from its own ordered map of header text to DataType. It returns true only when
        /// every sheet was added. Any exception, such as a repeated header key, which makes
        /// Dictionary.Add throw ArgumentException, is logged and returns false, and
        /// Excel_Export_CreateExcel then saves nothing.
        /// </summary>
        private bool CreateExcelStructure(ExcelPackage package)
        {
            try
            {               
                // Each map's entries are written as columns A, B, C, … in enumeration order, and a
                // Decimal or Date value sets that column's number format. Header text must be
                // unique within one sheet, since it is the dictionary key.
                Dictionary<string, DataType> colList = new Dictionary<string, DataType>();
                colList.Add("GSTIN/UIN of Recipient", DataType.Unknown);
                colList.Add("Return Period", DataType.Unknown);
                colList.Add("Gross Total", DataType.Decimal);
                colList.Add("Current Gross Total", DataType.Decimal);
                colList.Add("Place Of Supply", DataType.Unknown);
                colList.Add("Rate", DataType.Unknown);
                colList.Add("Advance Amount", DataType.Decimal);
                colList.Add("IGST Amount", DataType.Decimal);
                colList.Add("CGST Amount", DataType.Decimal);
                colList.Add("SGST Amount", DataType.Decimal);
                colList.Add("Cess Amount", DataType.Decimal);
                colList.Add("Ctin Number", DataType.Unknown);
                colList.Add("Invoice Number", DataType.Unknown);
                colList.Add("Invoice Date", DataType.Date);
                colList.Add("Invoice Value", DataType.Decimal);
                colList.Add("Reverse Charge", DataType.Unknown);
                colList.Add("EcommerceTin Number", DataType.Unknown);
                colList.Add("Invoice Type", DataType.Unknown);
                colList.Add("Taxable Value", DataType.Decimal);
                colList.Add("Document Number", DataType.Unknown);
                colList.Add("Number", DataType.Unknown);
                colList.Add("Total Number", DataType.Unknown);
                colList.Add("Cancel", DataType.Unknown);
                colList.Add("Net Issue", DataType.Unknown);
                colList.Add("Errormessage", DataType.Unknown);
                colList.Add("Errorcode", DataType.Unknown);
                // The b2b map has 26 entries, so its header fills A1 through Z1, and FormatHeader
                // receives 26.
                ExcelWorksheet ws = package.Workbook.Worksheets.Add("b2b");
                CreateSheetStructure("", colList, ws);
                FormatHeader(ws, colList.Count);
                // Fitting here sizes columns to the header text alone; Excel_Export_CreateExcel
                // fits them again after loading data.
                ws.Cells.AutoFitColumns();

                // A fresh dictionary is made for each sheet, so a sheet's columns never carry over
                // from the one before it.
                colList = new Dictionary<string, DataType>();
                colList.Add("GSTIN/UIN of Recipient", DataType.Unknown);
                colList.Add("Return Period", DataType.Unknown);
                colList.Add("Gross Total", DataType.Decimal);
                colList.Add("Current Gross Total", DataType.Decimal);
                colList.Add("Place Of Supply", DataType.Unknown);
                colList.Add("Rate", DataType.Unknown);
                colList.Add("Advance Amount", DataType.Decimal);
                colList.Add("IGST Amount", DataType.Decimal);
                colList.Add("CGST Amount", DataType.Decimal);
                colList.Add("SGST Amount", DataType.Decimal);
                colList.Add("Cess Amount", DataType.Decimal);
                colList.Add("Invoice Number", DataType.Unknown);
                colList.Add("Invoice Date", DataType.Date);
                colList.Add("Invoice Value", DataType.Decimal);
                colList.Add("EcommerceTin Number", DataType.Unknown);
                colList.Add("Taxable Value", DataType.Decimal);
                colList.Add("Document Number", DataType.Unknown);
                colList.Add("Number", DataType.Unknown);
                colList.Add("Total Number", DataType.Unknown);
                colList.Add("Cancel", DataType.Unknown);
                colList.Add("Net Issue", DataType.Unknown);
                colList.Add("Errormessage", DataType.Unknown);
                colList.Add("Errorcode", DataType.Unknown);
                ws = package.Workbook.Worksheets.Add("b2cl");
                CreateSheetStructure("", colList, ws);
                FormatHeader(ws, colList.Count);
                ws.Cells.AutoFitColumns();

                colList = new Dictionary<string, DataType>();
                colList.Add("GSTIN/UIN of Recipient", DataType.Unknown);
                colList.Add("Return Period", DataType.Unknown);
                colList.Add("Gross Total", DataType.Decimal);
                colList.Add("Current Gross Total", DataType.Decimal);
                colList.Add("Place Of Supply", DataType.Unknown);
                colList.Add("Rate", DataType.Unknown);
                colList.Add("Advance Amount", DataType.Decimal);
                colList.Add("IGST Amount", DataType.Decimal);
                colList.Add("CGST Amount", DataType.Decimal);
                colList.Add("SGST Amount", DataType.Decimal);
                colList.Add("Cess Amount", DataType.Decimal);
                colList.Add("EcommerceTin Number", DataType.Unknown);
                colList.Add("Taxable Value", DataType.Decimal);
                colList.Add("Invoice Type", DataType.Unknown);
                colList.Add("Document Number", DataType.Unknown);
                colList.Add("Number", DataType.Unknown);
                colList.Add("Total Number", DataType.Unknown);
                colList.Add("Cancel", DataType.Unknown);
                colList.Add("Net Issue", DataType.Unknown);
                colList.Add("Errormessage", DataType.Unknown);
                colList.Add("Errorcode", DataType.Unknown);
                ws = package.Workbook.Worksheets.Add("b2cs");
                CreateSheetStructure("", colList, ws);
                FormatHeader(ws, colList.Count);
                ws.Cells.AutoFitColumns();

                colList = new Dictionary<string, DataType>();
                colList.Add("GSTIN/UIN of Recipient", DataType.Unknown);
                colList.Add("Return Period", DataType.Unknown);
                colList.Add("Gross Total", DataType.Decimal);
                colList.Add("Current Gross Total", DataType.Decimal);
                colList.Add("Rate", DataType.Unknown);
                colList.Add("Advance Amount", DataType.Decimal);
                colList.Add("IGST Amount", DataType.Decimal);
                colList.Add("CGST Amount", DataType.Decimal);
                colList.Add("SGST Amount", DataType.Decimal);
                colList.Add("Cess Amount", DataType.Decimal);
                colList.Add("Ctin Number", DataType.Unknown);
                colList.Add("Original Invoice Number", DataType.Unknown);
                colList.Add("Original Invoice Date", DataType.Date);
                colList.Add("Original Invoice Value", DataType.Decimal);
                colList.Add("Taxable Value", DataType.Decimal);
                colList.Add("Type Of Note", DataType.Unknown);
                colList.Add("Note/Refund Voucher Number", DataType.Unknown);
                colList.Add("Note/Refund Voucher date", DataType.Date);
                colList.Add("Reason For Issuing document", DataType.Unknown);
                colList.Add("PreGST", DataType.Unknown);
                colList.Add("Document Number", DataType.Unknown);
                colList.Add("Number", DataType.Unknown);
                colList.Add("Total Number", DataType.Unknown);
                colList.Add("Cancel", DataType.Unknown);
                colList.Add("Net Issue", DataType.Unknown);
                colList.Add("Errormessage", DataType.Unknown);
                colList.Add("Errorcode", DataType.Unknown);
                // The cdnr map has 27 entries, one more than the 26 letters, so its header row
                // spans A1 through AA1.
                ws = package.Workbook.Worksheets.Add("cdnr");
                CreateSheetStructure("", colList, ws);
                FormatHeader(ws, colList.Count);
                ws.Cells.AutoFitColumns();

                colList = new Dictionary<string, DataType>();
                colList.Add("GSTIN/UIN of Recipient", DataType.Unknown);
                colList.Add("Return Period", DataType.Unknown);
                colList.Add("Gross Total", DataType.Decimal);
                colList.Add("Current Gross Total", DataType.Decimal);
                colList.Add("Rate", DataType.Unknown);
                colList.Add("Advance Amount", DataType.Decimal);
                colList.Add("IGST Amount", DataType.Decimal);
                colList.Add("CGST Amount", DataType.Decimal);
                colList.Add("SGST Amount", DataType.Decimal);
                colList.Add("Cess Amount", DataType.Decimal);
                colList.Add("Original Invoice Number", DataType.Unknown);
                colList.Add("Original Invoice Date", DataType.Date);
                colList.Add("Original Invoice Value", DataType.Decimal);
                colList.Add("Taxable Value", DataType.Decimal);
                colList.Add("Type Of Note", DataType.Unknown);
                colList.Add("Note/Refund Voucher Number", DataType.Unknown);
                colList.Add("Note/Refund Voucher date", DataType.Date);
                colList.Add("Reason For Issuing document", DataType.Unknown);
                colList.Add("PreGST", DataType.Unknown);
                colList.Add("Document Number", DataType.Unknown);
                colList.Add("Number", DataType.Unknown);
                colList.Add("Total Number", DataType.Unknown);
                colList.Add("Cancel", DataType.Unknown);
                colList.Add("Net Issue", DataType.Unknown);
                colList.Add("Errormessage", DataType.Unknown);
                colList.Add("Errorcode", DataType.Unknown);
                ws = package.Workbook.Worksheets.Add("cdnur");
                CreateSheetStructure("", colList, ws);
                FormatHeader(ws, colList.Count);
                ws.Cells.AutoFitColumns();

                colList = new Dictionary<string, DataType>();
                colList.Add("GSTIN/UIN of Recipient", DataType.Unknown);
                colList.Add("Return Period", DataType.Unknown);
                colList.Add("Gross Total", DataType.Decimal);
                colList.Add("Current Gross Total", DataType.Decimal);
                colList.Add("Rate", DataType.Unknown);
                colList.Add("Advance Amount", DataType.Decimal);
                colList.Add("IGST Amount", DataType.Decimal);
                colList.Add("CGST Amount", DataType.Decimal);
                colList.Add("SGST Amount", DataType.Decimal);
                colList.Add("Cess Amount", DataType.Decimal);
                colList.Add("Document Number", DataType.Unknown);
                colList.Add("Number", DataType.Unknown);
                colList.Add("Sr No From", DataType.Unknown);
                colList.Add("Sr No To", DataType.Unknown);
                colList.Add("Total Number", DataType.Unknown);
                colList.Add("Cancel", DataType.Unknown);
                colList.Add("Net Issue", DataType.Unknown);
                colList.Add("Errormessage", DataType.Unknown);
                colList.Add("Errorcode", DataType.Unknown);
                ws = package.Workbook.Worksheets.Add("docs");
                CreateSheetStructure("", colList, ws);
                FormatHeader(ws, colList.Count);
                ws.Cells.AutoFitColumns();

                colList = new Dictionary<string, DataType>();
                colList.Add("GSTIN/UIN of Recipient", DataType.Unknown);
                colList.Add("Return Period", DataType.Unknown);
                colList.Add("Gross Total", DataType.Decimal);
                colList.Add("Current Gross Total", DataType.Decimal);
                colList.Add("Rate", DataType.Unknown);
                colList.Add("Advance Amount", DataType.Decimal);
                colList.Add("IGST Amount", DataType.Decimal);
                colList.Add("CGST Amount", DataType.Decimal);
                colList.Add("SGST Amount", DataType.Decimal);
                colList.Add("Cess Amount", DataType.Decimal);
                colList.Add("Invoice Number", DataType.Unknown);
                colList.Add("Invoice Date", DataType.Date);
                colList.Add("Invoice Value", DataType.Decimal);
                colList.Add("Taxable Value", DataType.Decimal);
                colList.Add("Document Number", DataType.Unknown);
                colList.Add("Number", DataType.Unknown);
                colList.Add("Total Number", DataType.Unknown);
                colList.Add("Cancel", DataType.Unknown);
                colList.Add("Net Issue", DataType.Unknown);
                colList.Add("Port Code", DataType.Unknown);
                colList.Add("Shipping Bill Number", DataType.Unknown);
                // Shipping Bill Date is typed Unknown, unlike the other date columns, so it gets
                // neither the date format nor centring.
                colList.Add("Shipping Bill Date", DataType.Unknown);
                colList.Add("Errormessage", DataType.Unknown);
                colList.Add("Errorcode", DataType.Unknown);
                ws = package.Workbook.Worksheets.Add("exp");
                CreateSheetStructure("", colList, ws);
                FormatHeader(ws, colList.Count);
                ws.Cells.AutoFitColumns();

                colList = new Dictionary<string, DataType>();
                colList.Add("GSTIN/UIN of Recipient", DataType.Unknown);
                colList.Add("Return Period", DataType.Unknown);
                colList.Add("Gross Total", DataType.Decimal);
                colList.Add("Current Gross Total", DataType.Decimal);
                colList.Add("Rate", DataType.Unknown);
                colList.Add("Advance Amount", DataType.Decimal);
                colList.Add("IGST Amount", DataType.Decimal);
                colList.Add("CGST Amount", DataType.Decimal);
                colList.Add("SGST Amount", DataType.Decimal);
                colList.Add("Cess Amount", DataType.Decimal);
                colList.Add("Invoice Value", DataType.Decimal);
                colList.Add("Taxable Value", DataType.Decimal);
                colList.Add("Document Number", DataType.Unknown);
                colList.Add("Number", DataType.Unknown);
                colList.Add("Total Number", DataType.Unknown);
                colList.Add("Cancel", DataType.Unknown);
                colList.Add("Net Issue", DataType.Unknown);
                colList.Add("Errormessage", DataType.Unknown);
                colList.Add("Errorcode", DataType.Unknown);
                ws = package.Workbook.Worksheets.Add("hsn");
                CreateSheetStructure("", colList, ws);
                FormatHeader(ws, colList.Count);
                ws.Cells.AutoFitColumns();

                colList = new Dictionary<string, DataType>();
                colList.Add("GSTIN/UIN of Recipient", DataType.Unknown);
                colList.Add("Return Period", DataType.Unknown);
                colList.Add("Gross Total", DataType.Decimal);
                colList.Add("Current Gross Total", DataType.Decimal);
                colList.Add("Place Of Supply", DataType.Unknown);
                colList.Add("Rate", DataType.Unknown);
                colList.Add("Advance Amount", DataType.Decimal);
                colList.Add("IGST Amount", DataType.Decimal);
                colList.Add("CGST Amount", DataType.Decimal);
                colList.Add("SGST Amount", DataType.Decimal);
                colList.Add("Cess Amount", DataType.Decimal);
                colList.Add("Document Number", DataType.Unknown);
                colList.Add("Number", DataType.Unknown);
                colList.Add("Total Number", DataType.Unknown);
                colList.Add("Cancel", DataType.Unknown);
                colList.Add("Net Issue", DataType.Unknown);
                colList.Add("Errormessage", DataType.Unknown);
                colList.Add("Errorcode", DataType.Unknown);
                ws = package.Workbook.Worksheets.Add("nil");
                CreateSheetStructure("", colList, ws);
                FormatHeader(ws, colList.Count);
                ws.Cells.AutoFitColumns();

                colList = new Dictionary<string, DataType>();
                colList.Add("GSTIN/UIN of Recipient", DataType.Unknown);
                colList.Add("Return Period", DataType.Unknown);
                colList.Add("Gross Total", DataType.Decimal);
                colList.Add("Current Gross Total", DataType.Decimal);
                colList.Add("Place Of Supply", DataType.Unknown);
                colList.Add("Rate", DataType.Unknown);
                colList.Add("Advance Amount", DataType.Decimal);
                colList.Add("IGST Amount", DataType.Decimal);
                colList.Add("CGST Amount", DataType.Decimal);
                colList.Add("SGST Amount", DataType.Decimal);
                colList.Add("Cess Amount", DataType.Decimal);
                colList.Add("Document Number", DataType.Unknown);
                colList.Add("Number", DataType.Unknown);
                colList.Add("Total Number", DataType.Unknown);
                colList.Add("Cancel", DataType.Unknown);
                colList.Add("Net Issue", DataType.Unknown);
                colList.Add("Errormessage", DataType.Unknown);
                colList.Add("Errorcode", DataType.Unknown);
                ws = package.Workbook.Worksheets.Add("at");
                CreateSheetStructure("", colList, ws);
                FormatHeader(ws, colList.Count);
                ws.Cells.AutoFitColumns();
                
                // Reached only after all ten sheets were added without an exception.
                return true;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return false;
        }
               
        /// <summary>
        /// Writes one header row in row 1 and sets whole-column styles that rows loaded later also
        /// show. The header argument is written to A1 and then overwritten by the first column
        /// name, so it remains only when columnList is empty. All calls in this class pass an empty
        /// string.
        /// </summary>
        private void CreateSheetStructure(string header, Dictionary<string, DataType> columnList, ExcelWorksheet ws)
        {
            // Excel cells and columns are 1-based in EPPlus, so counting starts at 1 for column A.
            int colIndex = 1;
            ws.Cells[1, 1].Value = header;
            foreach (KeyValuePair<string, DataType> col in columnList)
            {
                // Only the header cell is centred here; the data cells below follow whatever the
                // column style sets in the switch.
                ws.Cells[1, colIndex].Value = col.Key;
                ws.Cells[1, colIndex].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                // Integer, Boolean, Unknown and any other value leave the column unformatted.
                // Decimal sets a two-place number format, Date sets a date format and centring,
                // and String only centres.
                switch (col.Value)
                {
                    case DataType.Integer:
                        break;
                    case DataType.Boolean:
                        break;
                    case DataType.Unknown:
                        break;
                    case DataType.Decimal:
                        // With "###0.00", 1234.5 displays as 1234.50, 0.456 as 0.46 and 0 as 0.00.
                        // The stored value is not rounded, only its display, and no thousands
                        // separator is shown.
                        ws.Column(colIndex).Style.Numberformat.Format = "###0.00";
                        break;
                    case DataType.Date:
                        // The format shows day, abbreviated month and two-digit year. It affects
                        // only cells holding date values; text that merely looks like a date is
                        // shown unchanged.
                        ws.Column(colIndex).Style.Numberformat.Format = "d-mmm-yy";
                        ws.Column(colIndex).Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                        break;
                    case DataType.String:
                        ws.Column(colIndex).Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                        break;
                    default:
                        break;
                }
                // colIndex advances for every entry, including unformatted ones, so column letters
                // stay in step with the dictionary's enumeration order.
                colIndex++;
            }
        }

        /// <summary>
        /// Styles row 1 of the sheet for columnCount columns; columnCount should equal the number
        /// of headers written by CreateSheetStructure, or the styling stops short of or runs past
        /// them.
        /// </summary>
        private void FormatHeader(ExcelWorksheet ws, int columnCount)
        {
            int curRow = 1;
            // FreezePanes(2, 1) freezes the rows above row 2 and no columns, so the header row
            // stays visible while scrolling down through the data.
            ws.View.FreezePanes(curRow + 1, 1);
            // With columnCount 26 the range is A1:Z1. Disposing the range releases only the range
            // object; the styles stay on the cells.
            using (ExcelRange rng = ws.Cells[curRow, 1, curRow, columnCount])
            {
                rng.Style.Font.Bold = true;
                // The pattern type must be Solid before the background colour is set, or the fill
                // colour is not shown.
                rng.Style.Fill.PatternType = ExcelFillStyle.Solid;
                rng.Style.Fill.BackgroundColor.SetColor(Color.FromArgb(248, 203, 173));
                rng.Style.Font.Color.SetColor(Color.Black);
            }
        }
        #endregion
    }
}
