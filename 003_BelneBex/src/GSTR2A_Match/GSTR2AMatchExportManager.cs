/*
 * Builds a six-sheet Excel workbook from a DataSet of GSTR2A match results using EPPlus, and saves
 * it to a file path. Excel_Export_CreateExcel is the entry point. It first calls
 * CreateExcelStructure, which adds every sheet with a title row, a header row and column formats.
 * Then, for each sheet whose table is present in the DataSet, it passes that table to one fill
 * method, which writes rows from row 3 down using fixed column indices. The header order and those
 * fill indices must stay in step, so a column added in one place must be added at the same
 * position in the other. Failures are logged through GlobalClass and reported as a false return,
 * not thrown.
 */
using BelneBex.Class;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;

namespace BelneBex.GSTR2A_Match
{
    /// <summary>
    /// Holds no fields, and each export builds its own ExcelPackage, so one instance can serve
    /// several exports in turn.
    /// </summary>
    public class GSTR2AMatchExportManager
    {
        /// <summary>
        /// Excel Structure.
        /// </summary>
        /// <param name="package"></param>
        /// <returns></returns>
        private Boolean CreateExcelStructure(ExcelPackage package)
        {
            try
            {


                //CAUSION: NEW COLUMS SHOULD ADD FINAL POSTION.

                Dictionary<string, DataType> columnList = new Dictionary<string, DataType>();
                // Matched, Mismatched and Partial_Matched share this 23-column layout: Sr. No in
                // column 1 through Return Period in column 23, with Invoice Date in column 4,
                // Reverse Charge in 13 and Invoice Value in 20. SetCellColor relies on those
                // indices.
                columnList.Add("Sr. No", DataType.Number);
                columnList.Add("Invoice No", DataType.UnDefined);
                columnList.Add("Source", DataType.UnDefined);
                // Invoice Date and Original Bill Date are the Date columns, 4 and 6 in this
                // layout.
                columnList.Add("Invoice Date", DataType.Date);
                columnList.Add("Original Bill Number", DataType.UnDefined);
                columnList.Add("Original Bill Date", DataType.Date);
                columnList.Add("Section", DataType.UnDefined);
                columnList.Add("Supplier Name", DataType.UnDefined);
                columnList.Add("Supplier GSTIN No", DataType.UnDefined);
                columnList.Add("State Of Supply", DataType.UnDefined);
                columnList.Add("Supply Type", DataType.UnDefined);
                columnList.Add("Invoice Type", DataType.UnDefined);
                columnList.Add("Reverse Charge", DataType.UnDefined);
                // RC@Rate through Invoice Value are Decimal, so columns 14 to 20 all receive the
                // two-decimal number format.
                columnList.Add("RC@Rate", DataType.Decimal);
                columnList.Add("Taxable Amount", DataType.Decimal);
                columnList.Add("Integrated Tax", DataType.Decimal);
                columnList.Add("Central Tax", DataType.Decimal);
                columnList.Add("State/UT Tax", DataType.Decimal);
                columnList.Add("Total Tax", DataType.Decimal);
                columnList.Add("Invoice Value", DataType.Decimal);
                columnList.Add("Return Filled By CP", DataType.UnDefined);
                columnList.Add("Remark", DataType.UnDefined);
                columnList.Add("Return Period", DataType.UnDefined);

                // Worksheets.Add rejects a name already in the workbook, so this method must run
                // only once per package.
                ExcelWorksheet worksheet = package.Workbook.Worksheets.Add("Matched");
                CreateSheetStructure("Summary For MATCHED", columnList, worksheet);
                FormatHeader(worksheet, columnList.Count);
                // At this point widths fit only the title and header text; the export refits each
                // filled sheet after its data rows are written.
                worksheet.Cells.AutoFitColumns();

                columnList = new Dictionary<string, DataType>();
                columnList.Add("Sr. No", DataType.Number);
                columnList.Add("Invoice No", DataType.UnDefined);
                columnList.Add("Source", DataType.UnDefined);
                columnList.Add("Invoice Date", DataType.Date);
                columnList.Add("Original Bill Number", DataType.UnDefined);
                columnList.Add("Original Bill Date", DataType.Date);
                columnList.Add("Section", DataType.UnDefined);
                columnList.Add("Supplier Name", DataType.UnDefined);
                columnList.Add("Supplier GSTIN No", DataType.UnDefined);
                columnList.Add("State Of Supply", DataType.UnDefined);
                columnList.Add("Supply Type", DataType.UnDefined);
                columnList.Add("Invoice Type", DataType.UnDefined);
                columnList.Add("Reverse Charge", DataType.UnDefined);
                columnList.Add("RC@Rate", DataType.Decimal);
                columnList.Add("Taxable Amount", DataType.Decimal);
                columnList.Add("Integrated Tax", DataType.Decimal);
                columnList.Add("Central Tax", DataType.Decimal);
                columnList.Add("State/UT Tax", DataType.Decimal);
                columnList.Add("Total Tax", DataType.Decimal);
                columnList.Add("Invoice Value", DataType.Decimal);
                columnList.Add("Return Filled By CP", DataType.UnDefined);
                columnList.Add("Remark", DataType.UnDefined);
                columnList.Add("Return Period", DataType.UnDefined);

                // Mismatched repeats the 23 headers of Matched, and MisMatchedExcelFill writes the
                // same column indices as MatchExcelFill.
                worksheet = package.Workbook.Worksheets.Add("Mismatched");
                CreateSheetStructure("Summary For Mis-Matched", columnList, worksheet);
                // Applies the same frozen rows, merged title and blue header row as FormatHeader.
                FormatHeaderForAmmendment(worksheet, columnList.Count, 3);
                worksheet.Cells.AutoFitColumns();

                columnList = new Dictionary<string, DataType>();
                columnList.Add("Sr. No", DataType.Number);
                columnList.Add("Invoice No", DataType.UnDefined);
                columnList.Add("Source", DataType.UnDefined);
                columnList.Add("Invoice Date", DataType.Date);
                columnList.Add("Original Bill Number", DataType.UnDefined);
                columnList.Add("Original Bill Date", DataType.Date);
                columnList.Add("Section", DataType.UnDefined);
                columnList.Add("Supplier Name", DataType.UnDefined);
                columnList.Add("Supplier GSTIN No", DataType.UnDefined);
                columnList.Add("State Of Supply", DataType.UnDefined);
                columnList.Add("Supply Type", DataType.UnDefined);
                columnList.Add("Invoice Type", DataType.UnDefined);
                columnList.Add("Reverse Charge", DataType.UnDefined);
                columnList.Add("RC@Rate", DataType.Decimal);
                columnList.Add("Taxable Amount", DataType.Decimal);
                columnList.Add("Integrated Tax", DataType.Decimal);
                columnList.Add("Central Tax", DataType.Decimal);
                columnList.Add("State/UT Tax", DataType.Decimal);
                columnList.Add("Total Tax", DataType.Decimal);
                columnList.Add("Invoice Value", DataType.Decimal);
                columnList.Add("Return Filled By CP", DataType.UnDefined);
                columnList.Add("Remark", DataType.UnDefined);
                columnList.Add("Return Period", DataType.UnDefined);

                // Partial_Matched repeats the 23-column layout and is filled by PartialExcelFill
                // at the same indices.
                worksheet = package.Workbook.Worksheets.Add("Partial_Matched");
                CreateSheetStructure("Summary For Partial Mis-Match", columnList, worksheet);
                FormatHeader(worksheet, columnList.Count);
                worksheet.Cells.AutoFitColumns();

                // Consolidated has 26 columns. The first 20 match the layout above. Approved and
                // Status then take columns 21 and 22, which pushes Return Filled By CP, Remark,
                // Type and Return Period to 23 to 26, as ConsolidateExcelFill mirrors. Because
                // columns 1 to 20 are unchanged, SetCellColor's indices still land on the same
                // fields.
                columnList = new Dictionary<string, DataType>();
                columnList.Add("Sr. No", DataType.Number);
                columnList.Add("Invoice No", DataType.UnDefined);
                columnList.Add("Source", DataType.UnDefined);
                columnList.Add("Invoice Date", DataType.Date);
                columnList.Add("Original Bill Number", DataType.UnDefined);
                columnList.Add("Original Bill Date", DataType.Date);
                columnList.Add("Section", DataType.UnDefined);
                columnList.Add("Supplier Name", DataType.UnDefined);
                columnList.Add("Supplier GSTIN No", DataType.UnDefined);
                columnList.Add("State Of Supply", DataType.UnDefined);
                columnList.Add("Supply Type", DataType.UnDefined);
                columnList.Add("Invoice Type", DataType.UnDefined);
                columnList.Add("Reverse Charge", DataType.UnDefined);
                columnList.Add("RC@Rate", DataType.Decimal);
                columnList.Add("Taxable Amount", DataType.Decimal);
                columnList.Add("Integrated Tax", DataType.Decimal);
                columnList.Add("Central Tax", DataType.Decimal);
                columnList.Add("State/UT Tax", DataType.Decimal);
                columnList.Add("Total Tax", DataType.Decimal);
                columnList.Add("Invoice Value", DataType.Decimal);
                columnList.Add("Approved", DataType.UnDefined);
                columnList.Add("Status", DataType.UnDefined);
                columnList.Add("Return Filled By CP", DataType.UnDefined);
                columnList.Add("Remark", DataType.UnDefined);
                columnList.Add("Type", DataType.UnDefined);
                columnList.Add("Return Period", DataType.UnDefined);

                worksheet = package.Workbook.Worksheets.Add("Consolidated");
                CreateSheetStructure("Summary For Consolidate", columnList, worksheet);
                FormatHeaderForAmmendment(worksheet, columnList.Count, 2);
                worksheet.Cells.AutoFitColumns();

                // Miracle_Only has no Source column, so every field after Invoice No sits one
                // column left of the 23-column layout: Invoice Date is in 3 and Invoice Value in
                // 19. The sheet ends there, with 19 columns.
                columnList = new Dictionary<string, DataType>();
                columnList.Add("Sr. No", DataType.Number);
                columnList.Add("Invoice No", DataType.UnDefined);
                columnList.Add("Invoice Date", DataType.Date);
                columnList.Add("Original Bill Number", DataType.UnDefined);
                columnList.Add("Original Bill Date", DataType.Date);
                columnList.Add("Section", DataType.UnDefined);
                columnList.Add("Supplier Name", DataType.UnDefined);
                columnList.Add("Supplier GSTIN No", DataType.UnDefined);
                columnList.Add("State Of Supply", DataType.UnDefined);
                columnList.Add("Supply Type", DataType.UnDefined);
                columnList.Add("Invoice Type", DataType.UnDefined);
                columnList.Add("Reverse Charge", DataType.UnDefined);
                columnList.Add("RC@Rate", DataType.Decimal);
                columnList.Add("Taxable Amount", DataType.Decimal);
                columnList.Add("Integrated Tax", DataType.Decimal);
                columnList.Add("Central Tax", DataType.Decimal);
                columnList.Add("State/UT Tax", DataType.Decimal);
                columnList.Add("Total Tax", DataType.Decimal);
                columnList.Add("Invoice Value", DataType.Decimal);



                // The title still spans A1:C1, and FormatHeader styles the header row across only
                // these 19 columns.
                worksheet = package.Workbook.Worksheets.Add("Miracle_Only");
                CreateSheetStructure("Summary For Miracle Only", columnList, worksheet);
                FormatHeader(worksheet, columnList.Count);
                worksheet.Cells.AutoFitColumns();

                // 2A_Only uses the 19 Miracle_Only columns plus Return Filled By CP and Return
                // Period in columns 20 and 21, matching Gstr2AOnlyExcelFill.
                columnList = new Dictionary<string, DataType>();
                columnList.Add("Sr. No", DataType.Number);
                columnList.Add("Invoice No", DataType.UnDefined);
                columnList.Add("Invoice Date", DataType.Date);
                columnList.Add("Original Bill Number", DataType.UnDefined);
                columnList.Add("Original Bill Date", DataType.Date);
                columnList.Add("Section", DataType.UnDefined);
                columnList.Add("Supplier Name", DataType.UnDefined);
                columnList.Add("Supplier GSTIN No", DataType.UnDefined);
                columnList.Add("State Of Supply", DataType.UnDefined);
                columnList.Add("Supply Type", DataType.UnDefined);
                columnList.Add("Invoice Type", DataType.UnDefined);
                columnList.Add("Reverse Charge", DataType.UnDefined);
                columnList.Add("RC@Rate", DataType.Decimal);
                columnList.Add("Taxable Amount", DataType.Decimal);
                columnList.Add("Integrated Tax", DataType.Decimal);
                columnList.Add("Central Tax", DataType.Decimal);
                columnList.Add("State/UT Tax", DataType.Decimal);
                columnList.Add("Total Tax", DataType.Decimal);
                columnList.Add("Invoice Value", DataType.Decimal);
                columnList.Add("Return Filled By CP", DataType.UnDefined);
                columnList.Add("Return Period", DataType.UnDefined);

                // The sheet is named 2A_Only, but its rows come from a DataSet table named
                // GSTR_2AOnly; the export loop maps one name to the other.
                worksheet = package.Workbook.Worksheets.Add("2A_Only");
                CreateSheetStructure("Summary For 2A Only", columnList, worksheet);
                FormatHeaderForAmmendment(worksheet, columnList.Count, 1);
                worksheet.Cells.AutoFitColumns();

                // Reached only when all six sheets were added and formatted without an exception.
                return true;

            }
            catch (Exception ex)
            {
                // A failure such as a duplicate sheet name or header key is logged, and control
                // falls through to return false. Sheets added before the failure stay in the
                // package, but the caller then neither fills nor saves it.
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return false;
        }


        /// <summary>
        /// Create Sheet Structure.
        /// </summary>
        /// <param name="header"></param>
        /// <param name="columnList"></param>
        /// <param name="ws"></param>
        private void CreateSheetStructure(string header, Dictionary<string, DataType> columnList, ExcelWorksheet ws)
        {
            // Row 1 holds the title and row 2 the header texts. Data rows start at row 3, the row
            // every fill method begins at and the first row below the frozen panes.
            int col = 1;
            ws.Cells[1, 1].Value = header;

            //set for header.
            foreach (var keyValue in columnList)
            {
                ws.Cells[2, col].Value = keyValue.Key;
                // Header cells are centred one by one, because only some data types give the whole
                // column an alignment.
                ws.Cells[2, col].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;

                // Formats are set on the whole column, so they also reach the title and header
                // cells. Decimal columns get ###0.00, which shows two decimals with no thousands
                // separator: 12345.6 shows as 12345.60. Number has no case, so Sr. No gets no
                // column format. Character centres the column, but no sheet built here uses it.
                switch (keyValue.Value)
                {
                    case DataType.UnDefined:
                        break;
                    case DataType.Decimal:
                        ws.Column(col).Style.Numberformat.Format = "###0.00";
                        break;
                    // Date columns get the format d-mmm-yy and are centred; the fill methods write
                    // these cells through DateCell, which supplies dd/MM/yyyy text.
                    case DataType.Date:
                        ws.Column(col).Style.Numberformat.Format = "d-mmm-yy";
                        ws.Column(col).Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                        break;
                    case DataType.Character:
                        ws.Column(col).Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                        break;
                }

                col++;
            }
        }

        /// <summary>
        /// Format Header.
        /// </summary>
        /// <param name="ws"></param>
        /// <param name="columnCount"></param>
        private void FormatHeader(ExcelWorksheet ws, int columnCount)
        {
            // The title is in row 1 and the headers in row 2, so FreezePanes(3, 1) keeps both rows
            // on screen while scrolling. The column argument of 1 freezes no columns.
            int rowStartIndex = 2;

            ws.View.FreezePanes(rowStartIndex + 1, 1);

            // The title in A1 is merged across three columns so that a long title is not clipped
            // by column A's width. Only A1 is styled below, because a merged range shows the
            // formatting of its first cell.
            ws.Cells["A1:C1"].Merge = true;

            using (var range = ws.Cells[1, 1, 1, 1])
            {
                range.Style.Font.Bold = true;
                range.Style.Fill.PatternType = ExcelFillStyle.Solid;
                // The title and the header row share a bold white font on a solid RGB(0, 112, 192)
                // blue fill.
                range.Style.Fill.BackgroundColor.SetColor(Color.FromArgb(0, 112, 192));
                range.Style.Font.Color.SetColor(Color.White);
            }

            // The header range runs from column 1 to columnCount. Passing the dictionary's Count
            // therefore styles exactly the header cells that CreateSheetStructure wrote.
            using (var range = ws.Cells[2, 1, 2, columnCount])
            {
                range.Style.Font.Bold = true;
                range.Style.Fill.PatternType = ExcelFillStyle.Solid;
                range.Style.Fill.BackgroundColor.SetColor(Color.FromArgb(0, 112, 192));
                range.Style.Font.Color.SetColor(Color.White);
            }
        }

        /// <summary>
        /// Format Header.
        /// </summary>
        /// <param name="ws"></param>
        /// <param name="columnCount"></param>
        private void FormatHeaderForAmmendment(ExcelWorksheet ws, int columnCount, int originalDetailColumnCount)
        {
            // Same steps as FormatHeader: rows 1 and 2 frozen, the title merged over A1:C1 and
            // styled, and the blue bold header row across columnCount columns.
            int rowStartIndex = 2;

            ws.View.FreezePanes(rowStartIndex + 1, 1);

            ws.Cells["A1:C1"].Merge = true;

            using (var range = ws.Cells[1, 1, 1, 1])
            {
                range.Style.Font.Bold = true;
                range.Style.Fill.PatternType = ExcelFillStyle.Solid;
                range.Style.Fill.BackgroundColor.SetColor(Color.FromArgb(0, 112, 192));
                range.Style.Font.Color.SetColor(Color.White);
            }

            using (var range = ws.Cells[2, 1, 2, columnCount])
            {
                range.Style.Font.Bold = true;
                range.Style.Fill.PatternType = ExcelFillStyle.Solid;
                range.Style.Fill.BackgroundColor.SetColor(Color.FromArgb(0, 112, 192));
                range.Style.Font.Color.SetColor(Color.White);
            }
        }

        /// <summary>
        /// Excel Export Create Excel
        /// </summary>
        /// <param name="dsGSTR2AM"></param>
        /// <param name="exportFilePath"></param>
        /// <returns></returns>
        public Boolean Excel_Export_CreateExcel(DataSet dsGSTR2AM, String exportFilePath, GSTR2AMatchHandler G2m)
        {

            try
            {
                // The progress message is sent before any check, so it appears even when the
                // DataSet turns out to be null or empty.
                GlobalClass.ddl.ChangeProgress("Generating Excel...");
                // A null DataSet, or one with no tables, returns false without creating a file or
                // deleting an existing one.
                if (dsGSTR2AM != null && dsGSTR2AM.Tables.Count > 0)
                {
                    //Export Details to Excel
                    using (ExcelPackage package = new ExcelPackage())
                    {
                        // If the structure cannot be built, nothing is filled or saved and the
                        // method returns false. The using block still disposes the package.
                        if (CreateExcelStructure(package))
                        {
                            // Processed in this order. Each name must equal a sheet added by
                            // CreateExcelStructure and, apart from 2A_Only, also the name of the
                            // DataSet table.
                            var detailsSheetNames = new List<String> { "Matched", "Mismatched", "Partial_Matched", "Consolidated", "Miracle_Only", "2A_Only" };
                            foreach (string x in detailsSheetNames)
                            {

                                // A table missing from the DataSet is skipped, and its sheet is
                                // still saved with only its title and headers. For example, a
                                // DataSet holding only Matched and GSTR_2AOnly yields six sheets,
                                // two of them with data.
                                if (dsGSTR2AM.Tables.Contains(x == "2A_Only" ? "GSTR_2AOnly" : x))
                                {
                                    // The sheet is looked up by the sheet name x, not the table
                                    // name, so 2A_Only is found even though its data table is
                                    // named differently.
                                    ExcelWorksheet exportableSheet = package.Workbook.Worksheets[x];
                                    switch (x)
                                    {
                                        case "Matched":
                                            // Each fill method reads its columns by name. A table
                                            // lacking any expected column throws, the catch below
                                            // logs it, and no file is written.
                                            MatchExcelFill(dsGSTR2AM.Tables[x], exportableSheet);
                                            break;
                                        case "Mismatched":
                                            MisMatchedExcelFill(dsGSTR2AM.Tables[x], exportableSheet);
                                            break;
                                        case "Partial_Matched":
                                            PartialExcelFill(dsGSTR2AM.Tables[x], exportableSheet);
                                            break;
                                        case "Consolidated":
                                            ConsolidateExcelFill(dsGSTR2AM.Tables[x], exportableSheet);
                                            break;
                                        case "Miracle_Only":
                                            MiracleOnlyExcelFill(dsGSTR2AM.Tables[x], exportableSheet);
                                            break;
                                        case "2A_Only":
                                            // Reads the GSTR_2AOnly table, the name under which
                                            // the DataSet holds the 2A_Only rows.
                                            Gstr2AOnlyExcelFill(dsGSTR2AM.Tables["GSTR_2AOnly"], exportableSheet);
                                            break;
                                    }
                                    // Refits widths now that data rows exist, so each column sizes
                                    // to its longest value and not just its header.
                                    exportableSheet.Cells.AutoFitColumns();

                                }

                            }

                            package.Workbook.Worksheets["Matched"].Select();

                            // Any existing file at the path is deleted before the new workbook is
                            // written. If SaveAs then fails, the old file is already gone and the
                            // method logs the error and returns false.
                            if (File.Exists(exportFilePath))
                            {
                                File.Delete(exportFilePath);

                            }
                            package.SaveAs(new FileInfo(exportFilePath));

                            // Success is logged at Info level by wrapping the message in an
                            // Exception, the form GlobalClass.WriteLog takes in this file.
                            GlobalClass.WriteLog(new Exception(string.Format("Excel file \"{0}\" exported. ", exportFilePath)), GlobalClass.LogType.Info);

                            // True only after the file has been saved. Returning here still
                            // disposes the package through the using block.
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from filling, deleting or saving is logged here instead of
                // reaching the caller, who sees only false.
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }

            return false;
        }

        /// <summary>
        /// MatchExcelFill
        /// </summary>
        /// <param name="dtMatch"></param>
        /// <param name="worksheet"></param>
        private void MatchExcelFill(System.Data.DataTable dtMatch, ExcelWorksheet worksheet)
        {

            // Data starts at row 3, under the title and header rows, and each DataTable row
            // becomes one worksheet row in table order.
            int row = 3;

            foreach (System.Data.DataRow dr in dtMatch.Rows)
            {
                // The row handle is taken up front so that the row-wide fill and font colour can
                // be set once its cells are written.
                var wsRow = worksheet.Row(row);

                // An Sr_No whose text is exactly 0 is written as a blank cell. Any other value is
                // written as text, so Sr. No cells hold strings, not numbers.
                worksheet.Cells[row, 1].Value = dr["Sr_No"].ConvertToString() == "0" ? "" : dr["Sr_No"].ConvertToString();
                worksheet.Cells[row, 2].Value = dr["Invoice_Number"].ConvertToString();
                worksheet.Cells[row, 3].Value = dr["Source"].ConvertToString();
                // Dates go through DateCell, which turns a DBNull or blank value into an empty
                // cell and any other value into dd/MM/yyyy text.
                worksheet.Cells[row, 4].Value = DateCell(dr["Invoice_Date"]);
                worksheet.Cells[row, 5].Value = dr["Note_No"].ConvertToString();
                worksheet.Cells[row, 6].Value = DateCell(dr["Note_Date"]);
                worksheet.Cells[row, 7].Value = dr["Section"].ConvertToString();
                worksheet.Cells[row, 8].Value = dr["Supplier_Name"].ConvertToString();
                worksheet.Cells[row, 9].Value = dr["GSTIN_of_Supplier"].ConvertToString();
                worksheet.Cells[row, 10].Value = dr["State_Of_Supply"].ConvertToString();
                worksheet.Cells[row, 11].Value = dr["Supply_Type"].ConvertToString();
                worksheet.Cells[row, 12].Value = dr["Invoice_Type"].ConvertToString();
                worksheet.Cells[row, 13].Value = dr["Reverse_Charge"].ConvertToString();
                // Only an RC_Rate whose text is exactly 0 is blanked; otherwise the raw value is
                // written. A stored value whose text is 0.00, for example, still shows, formatted
                // by the column's ###0.00.
                worksheet.Cells[row, 14].Value = (dr["RC_Rate"].ToString() == "0" ? "" : dr["RC_Rate"]);
                // Amounts are written as the stored column objects, not as text, so Excel treats
                // them as numbers and the column's two-decimal format applies.
                worksheet.Cells[row, 15].Value = dr["Taxable_Value"];
                worksheet.Cells[row, 16].Value = dr["IGST_Amount"];
                worksheet.Cells[row, 17].Value = dr["CGST_Amount"];
                worksheet.Cells[row, 18].Value = dr["SGST_Amount"];
                worksheet.Cells[row, 19].Value = dr["Total_Tax"];
                worksheet.Cells[row, 20].Value = dr["Invoice_Value"];
                worksheet.Cells[row, 21].Value = dr["Return_Filled_By_CP"].ConvertToString();
                worksheet.Cells[row, 22].Value = dr["Remark"].ConvertToString();
                worksheet.Cells[row, 23].Value = dr["Return_Period"].ConvertToString();
                string GR03F26 = dr["GR03F26"].ConvertToString();
                // FLDFLAG is trimmed so that padding around the flag cannot defeat the equality
                // test. A DBNull flag becomes an empty string and matches nothing.
                string FLDFLAG = dr["FLDFLAG"].ToString().Trim();
                // Gives the whole worksheet row, not just the 23 written columns, a solid white
                // fill.
                wsRow.Style.Fill.PatternType = ExcelFillStyle.Solid;
                wsRow.Style.Fill.BackgroundColor.SetColor(Color.White);
                // On Matched, a flag of exactly G, case-sensitive, turns the whole row's font
                // green, RGB(0, 128, 0). Any other flag leaves the default font colour.
                if (FLDFLAG.Equals("G"))
                {
                    wsRow.Style.Font.Color.SetColor(Color.FromArgb(0, 128, 0));
                }
                row++;
            }
        }


        /// <summary>
        /// MisMatchedExcelFill
        /// </summary>
        /// <param name="dtMisMatched"></param>
        /// <param name="worksheet"></param>
        private void MisMatchedExcelFill(System.Data.DataTable dtMisMatched, ExcelWorksheet worksheet)
        {

            // Same 23-column mapping as MatchExcelFill. It differs in using blue for G rows and in
            // highlighting single cells through SetCellColor.
            int row = 3;

            foreach (System.Data.DataRow dr in dtMisMatched.Rows)
            {
                var wsRow = worksheet.Row(row);

                worksheet.Cells[row, 1].Value = dr["Sr_No"].ToString() == "0" ? "" : dr["Sr_No"].ConvertToString();
                worksheet.Cells[row, 2].Value = dr["Invoice_Number"].ConvertToString();
                worksheet.Cells[row, 3].Value = dr["Source"].ConvertToString();
                worksheet.Cells[row, 4].Value = DateCell(dr["Invoice_Date"]);
                worksheet.Cells[row, 5].Value = dr["Note_No"].ConvertToString();
                worksheet.Cells[row, 6].Value = DateCell(dr["Note_Date"]);
                worksheet.Cells[row, 7].Value = dr["Section"].ConvertToString();
                worksheet.Cells[row, 8].Value = dr["Supplier_Name"].ConvertToString();
                worksheet.Cells[row, 9].Value = dr["GSTIN_of_Supplier"].ConvertToString();
                worksheet.Cells[row, 10].Value = dr["State_Of_Supply"].ConvertToString();
                worksheet.Cells[row, 11].Value = dr["Supply_Type"].ConvertToString();
                worksheet.Cells[row, 12].Value = dr["Invoice_Type"].ConvertToString();
                worksheet.Cells[row, 13].Value = dr["Reverse_Charge"].ConvertToString();
                worksheet.Cells[row, 14].Value = (dr["RC_Rate"].ToString() == "0" ? "" : dr["RC_Rate"]);
                worksheet.Cells[row, 15].Value = dr["Taxable_Value"];
                worksheet.Cells[row, 16].Value = dr["IGST_Amount"];
                worksheet.Cells[row, 17].Value = dr["CGST_Amount"];
                worksheet.Cells[row, 18].Value = dr["SGST_Amount"];
                worksheet.Cells[row, 19].Value = dr["Total_Tax"];
                worksheet.Cells[row, 20].Value = dr["Invoice_Value"];
                worksheet.Cells[row, 21].Value = dr["Return_Filled_By_CP"].ConvertToString();
                worksheet.Cells[row, 22].Value = dr["Remark"].ConvertToString();
                worksheet.Cells[row, 23].Value = dr["Return_Period"].ConvertToString();

                string GR03F26 = dr["GR03F26"].ConvertToString();
                string FLDFLAG = dr["FLDFLAG"].ToString().Trim();

                wsRow.Style.Fill.PatternType = ExcelFillStyle.Solid;
                wsRow.Style.Fill.BackgroundColor.SetColor(Color.White);

                if (FLDFLAG.Equals("G"))
                {
                    // A G flag colours the row's font blue, RGB(0, 0, 255), not the green used on
                    // Matched.
                    wsRow.Style.Font.Color.SetColor(Color.FromArgb(0, 0, 255));
                }

                // Called after the row colour, so the red that SetCellColor puts on single cells
                // overrides the row font for those cells. It acts only when the flag is M, so a
                // row coloured blue as G is never also highlighted.
                SetCellColor(row, GR03F26, FLDFLAG.ToString(), worksheet);

                row++;
            }
        }

        /// <summary>
        /// Partial Excel Fill
        /// </summary>
        /// <param name="dtPartial"></param>
        /// <param name="worksheet"></param>
        private void PartialExcelFill(System.Data.DataTable dtPartial, ExcelWorksheet worksheet)
        {

            // Same column mapping and colouring as MisMatchedExcelFill; only the source table and
            // the target sheet differ.
            int row = 3;

            foreach (System.Data.DataRow dr in dtPartial.Rows)
            {
                var wsRow = worksheet.Row(row);

                worksheet.Cells[row, 1].Value = dr["Sr_No"].ConvertToString() == "0" ? "" : dr["Sr_No"].ConvertToString();
                worksheet.Cells[row, 2].Value = dr["Invoice_Number"].ConvertToString();
                worksheet.Cells[row, 3].Value = dr["Source"].ConvertToString();
                worksheet.Cells[row, 4].Value = DateCell(dr["Invoice_Date"]);
                worksheet.Cells[row, 5].Value = dr["Note_No"].ConvertToString();
                worksheet.Cells[row, 6].Value = DateCell(dr["Note_Date"]);
                worksheet.Cells[row, 7].Value = dr["Section"].ConvertToString();
                worksheet.Cells[row, 8].Value = dr["Supplier_Name"].ConvertToString();
                worksheet.Cells[row, 9].Value = dr["GSTIN_of_Supplier"].ConvertToString();
                worksheet.Cells[row, 10].Value = dr["State_Of_Supply"].ConvertToString();
                worksheet.Cells[row, 11].Value = dr["Supply_Type"].ConvertToString();
                worksheet.Cells[row, 12].Value = dr["Invoice_Type"].ConvertToString();
                worksheet.Cells[row, 13].Value = dr["Reverse_Charge"].ConvertToString();
                worksheet.Cells[row, 14].Value = (dr["RC_Rate"].ToString() == "0" ? "" : dr["RC_Rate"]);
                worksheet.Cells[row, 15].Value = dr["Taxable_Value"];
                worksheet.Cells[row, 16].Value = dr["IGST_Amount"];
                worksheet.Cells[row, 17].Value = dr["CGST_Amount"];
                worksheet.Cells[row, 18].Value = dr["SGST_Amount"];
                worksheet.Cells[row, 19].Value = dr["Total_Tax"];
                worksheet.Cells[row, 20].Value = dr["Invoice_Value"];
                worksheet.Cells[row, 21].Value = dr["Return_Filled_By_CP"].ConvertToString();
                worksheet.Cells[row, 22].Value = dr["Remark"].ConvertToString();
                worksheet.Cells[row, 23].Value = dr["Return_Period"].ConvertToString();

                string GR03F26 = dr["GR03F26"].ConvertToString();
                string FLDFLAG = dr["FLDFLAG"].ToString().Trim();

                wsRow.Style.Fill.PatternType = ExcelFillStyle.Solid;
                wsRow.Style.Fill.BackgroundColor.SetColor(Color.White);

                if (FLDFLAG.Equals("G"))
                {
                    wsRow.Style.Font.Color.SetColor(Color.FromArgb(0, 0, 255));
                }

                SetCellColor(row, GR03F26, FLDFLAG.ToString(), worksheet);

                row++;
            }
        }

        /// <summary>
        /// ConsolidateExcelFill
        /// </summary>
        /// <param name="dtConsolidate"></param>
        /// <param name="worksheet"></param>
        private void ConsolidateExcelFill(System.Data.DataTable dtConsolidate, ExcelWorksheet worksheet)
        {

            // Follows the 23-column mapping up to Invoice Value in column 20. It then writes
            // Approved, Status and Type as raw values, with the remaining text fields at their
            // shifted positions 23, 24 and 26.
            int row = 3;

            foreach (System.Data.DataRow dr in dtConsolidate.Rows)
            {
                var wsRow = worksheet.Row(row);

                worksheet.Cells[row, 1].Value = dr["Sr_No"].ConvertToString() == "0" ? "" : dr["Sr_No"].ConvertToString();
                worksheet.Cells[row, 2].Value = dr["Invoice_Number"].ConvertToString();
                worksheet.Cells[row, 3].Value = dr["Source"].ConvertToString();
                worksheet.Cells[row, 4].Value = DateCell(dr["Invoice_Date"]);
                worksheet.Cells[row, 5].Value = dr["Note_No"].ConvertToString();
                worksheet.Cells[row, 6].Value = DateCell(dr["Note_Date"]);
                worksheet.Cells[row, 7].Value = dr["Section"].ConvertToString();
                worksheet.Cells[row, 8].Value = dr["Supplier_Name"].ConvertToString();
                worksheet.Cells[row, 9].Value = dr["GSTIN_of_Supplier"].ConvertToString();
                worksheet.Cells[row, 10].Value = dr["State_Of_Supply"].ConvertToString();
                worksheet.Cells[row, 11].Value = dr["Supply_Type"].ConvertToString();
                worksheet.Cells[row, 12].Value = dr["Invoice_Type"].ConvertToString();
                worksheet.Cells[row, 13].Value = dr["Reverse_Charge"].ConvertToString();
                worksheet.Cells[row, 14].Value = (dr["RC_Rate"].ToString() == "0" ? "" : dr["RC_Rate"]);
                worksheet.Cells[row, 15].Value = dr["Taxable_Value"];
                worksheet.Cells[row, 16].Value = dr["IGST_Amount"];
                worksheet.Cells[row, 17].Value = dr["CGST_Amount"];
                worksheet.Cells[row, 18].Value = dr["SGST_Amount"];
                worksheet.Cells[row, 19].Value = dr["Total_Tax"];
                worksheet.Cells[row, 20].Value = dr["Invoice_Value"];
                // Approved, Status and Type skip the string conversion, so Excel receives whatever
                // type the DataTable stores.
                worksheet.Cells[row, 21].Value = dr["Approved"];
                worksheet.Cells[row, 22].Value = dr["Status"];
                worksheet.Cells[row, 23].Value = dr["Return_Filled_By_CP"].ConvertToString();
                worksheet.Cells[row, 24].Value = dr["Remark"].ConvertToString();
                worksheet.Cells[row, 25].Value = dr["Type"];
                worksheet.Cells[row, 26].Value = dr["Return_Period"].ConvertToString();

                string GR03F26 = dr["GR03F26"].ConvertToString();
                string FLDFLAG = dr["FLDFLAG"].ToString().Trim();
                wsRow.Style.Fill.PatternType = ExcelFillStyle.Solid;
                wsRow.Style.Fill.BackgroundColor.SetColor(Color.White);
                if (FLDFLAG.Equals("G"))
                {
                    wsRow.Style.Font.Color.SetColor(Color.FromArgb(0, 0, 255));
                }
                // SetCellColor's indices 4, 13 and 15 to 20 fall in the part of this layout that
                // matches the 23-column sheets, so the same fields are highlighted here.
                SetCellColor(row, GR03F26, FLDFLAG.ToString(), worksheet);

                row++;
            }
        }

        /// <summary>
        /// MiracleOnlyExcelFill
        /// </summary>
        /// <param name="dtMiracleOnly"></param>
        /// <param name="worksheet"></param>
        private void MiracleOnlyExcelFill(System.Data.DataTable dtMiracleOnly, ExcelWorksheet worksheet)
        {

            // Writes the 19-column Miracle_Only layout. With no Source column, each field sits one
            // index left of the matched sheets, and no row fill, flag colour or cell highlight is
            // applied.
            int row = 3;

            foreach (System.Data.DataRow dr in dtMiracleOnly.Rows)
            {
                var wsRow = worksheet.Row(row);

                worksheet.Cells[row, 1].Value = dr["Sr_No"].ConvertToString() == "0" ? "" : dr["Sr_No"].ConvertToString();
                worksheet.Cells[row, 2].Value = dr["Invoice_Number"].ConvertToString();
                // Invoice Date lands in column 3 here, the column CreateSheetStructure formatted
                // as a date for this sheet.
                worksheet.Cells[row, 3].Value = DateCell(dr["Invoice_Date"]);
                worksheet.Cells[row, 4].Value = dr["Note_No"].ConvertToString();
                worksheet.Cells[row, 5].Value = DateCell(dr["Note_Date"]);
                worksheet.Cells[row, 6].Value = dr["Section"].ConvertToString();
                worksheet.Cells[row, 7].Value = dr["Supplier_Name"].ConvertToString();
                worksheet.Cells[row, 8].Value = dr["GSTIN_of_Supplier"].ConvertToString();
                worksheet.Cells[row, 9].Value = dr["State_Of_Supply"].ConvertToString();
                worksheet.Cells[row, 10].Value = dr["Supply_Type"].ConvertToString();
                worksheet.Cells[row, 11].Value = dr["Invoice_Type"].ConvertToString();
                worksheet.Cells[row, 12].Value = dr["Reverse_Charge"].ConvertToString();
                worksheet.Cells[row, 13].Value = (dr["RC_Rate"].ToString() == "0" ? "" : dr["RC_Rate"]);
                worksheet.Cells[row, 14].Value = dr["Taxable_Value"];
                worksheet.Cells[row, 15].Value = dr["IGST_Amount"];
                worksheet.Cells[row, 16].Value = dr["CGST_Amount"];
                worksheet.Cells[row, 17].Value = dr["SGST_Amount"];
                worksheet.Cells[row, 18].Value = dr["Total_Tax"];
                worksheet.Cells[row, 19].Value = dr["Invoice_Value"];
                row++;
            }
        }

        /// <summary>
        /// Gstr2AOnlyExcelFill
        /// </summary>
        /// <param name="dt2A"></param>
        /// <param name="worksheet"></param>
        private void Gstr2AOnlyExcelFill(System.Data.DataTable dt2A, ExcelWorksheet worksheet)
        {

            // Writes the 21-column 2A_Only layout: the Miracle_Only columns, then
            // Return_Filled_By_CP and Return_Period in 20 and 21. The table is the one named
            // GSTR_2AOnly, passed in by the export loop, and no colours are applied.
            int row = 3;

            foreach (System.Data.DataRow dr in dt2A.Rows)
            {
                var wsRow = worksheet.Row(row);

                worksheet.Cells[row, 1].Value = dr["Sr_No"].ConvertToString() == "0" ? "" : dr["Sr_No"].ConvertToString();
                worksheet.Cells[row, 2].Value = dr["Invoice_Number"].ConvertToString();
                worksheet.Cells[row, 3].Value = DateCell(dr["Invoice_Date"]);
                worksheet.Cells[row, 4].Value = dr["Note_No"].ConvertToString();
                worksheet.Cells[row, 5].Value = DateCell(dr["Note_Date"]);
                worksheet.Cells[row, 6].Value = dr["Section"].ConvertToString();
                worksheet.Cells[row, 7].Value = dr["Supplier_Name"].ConvertToString();
                worksheet.Cells[row, 8].Value = dr["GSTIN_of_Supplier"].ConvertToString();
                worksheet.Cells[row, 9].Value = dr["State_Of_Supply"].ConvertToString();
                worksheet.Cells[row, 10].Value = dr["Supply_Type"].ConvertToString();
                worksheet.Cells[row, 11].Value = dr["Invoice_Type"].ConvertToString();
                worksheet.Cells[row, 12].Value = dr["Reverse_Charge"].ConvertToString();
                worksheet.Cells[row, 13].Value = (dr["RC_Rate"].ToString() == "0" ? "" : dr["RC_Rate"]);
                worksheet.Cells[row, 14].Value = dr["Taxable_Value"];
                worksheet.Cells[row, 15].Value = dr["IGST_Amount"];
                worksheet.Cells[row, 16].Value = dr["CGST_Amount"];
                worksheet.Cells[row, 17].Value = dr["SGST_Amount"];
                worksheet.Cells[row, 18].Value = dr["Total_Tax"];
                worksheet.Cells[row, 19].Value = dr["Invoice_Value"];
                worksheet.Cells[row, 20].Value = dr["Return_Filled_By_CP"].ConvertToString();
                worksheet.Cells[row, 21].Value = dr["Return_Period"].ConvertToString();
                row++;
            }
        }

        // A blank date is written as an empty cell; unparsable text throws and the whole export fails.
        private static string DateCell(object value)
        {
            // DBNull.ToString() returns an empty string, so a null database value also takes the
            // blank branch. Other values are parsed by Convert.ToDateTime under the current
            // culture, then always written as two-digit day, two-digit month and four-digit year,
            // so day 5 of month 3 becomes 05/03/ followed by the year.
            return string.IsNullOrWhiteSpace(value.ToString()) ? "" : Convert.ToDateTime(value).ToString("dd/MM/yyyy");
        }

        /// <summary>
        /// Set Cell Color.
        /// </summary>
        /// <param name="row"></param>
        /// <param name="GR03F26"></param>
        /// <param name="FLDFLAG"></param>
        /// <param name="worksheet"></param>
        private void SetCellColor(int row, String GR03F26, String FLDFLAG, ExcelWorksheet worksheet)
        {

            // Highlights only rows whose FLDFLAG is exactly M. Each letter present anywhere in
            // GR03F26, in any order, turns one cell's font red, RGB(255, 0, 0), so several letters
            // redden several cells. For example, GR03F26 "BD" with flag M reddens columns 15 and
            // 17, while the same code with flag G changes nothing. Contains is case-sensitive, so
            // lower-case letters, and letters with no branch here such as F, have no effect.
            if (GR03F26.Contains("A") && FLDFLAG.Equals("M"))
            {
                // A maps to column 20, Invoice Value on both the 23- and the 26-column sheets.
                worksheet.Cells[row, 20].Style.Font.Color.SetColor(Color.FromArgb(255, 0, 0));
            }
            if (GR03F26.Contains("B") && FLDFLAG.Equals("M"))
            {
                // B maps to column 15, Taxable Amount.
                worksheet.Cells[row, 15].Style.Font.Color.SetColor(Color.FromArgb(255, 0, 0));
            }
            if (GR03F26.Contains("C") && FLDFLAG.Equals("M"))
            {
                // C maps to column 16 (Integrated Tax), D to 17 (Central Tax) and E to 18
                // (State/UT Tax).
                worksheet.Cells[row, 16].Style.Font.Color.SetColor(Color.FromArgb(255, 0, 0));

            }
            if (GR03F26.Contains("D") && FLDFLAG.Equals("M"))
            {
                worksheet.Cells[row, 17].Style.Font.Color.SetColor(Color.FromArgb(255, 0, 0));
            }
            if (GR03F26.Contains("E") && FLDFLAG.Equals("M"))
            {
                worksheet.Cells[row, 18].Style.Font.Color.SetColor(Color.FromArgb(255, 0, 0));
            }
            if (GR03F26.Contains("G") && FLDFLAG.Equals("M"))
            {
                // G maps to column 4, Invoice Date, and H to column 13, Reverse Charge.
                worksheet.Cells[row, 4].Style.Font.Color.SetColor(Color.FromArgb(255, 0, 0));
            }
            if (GR03F26.Contains("H") && FLDFLAG.Equals("M"))
            {
                worksheet.Cells[row, 13].Style.Font.Color.SetColor(Color.FromArgb(255, 0, 0));
            }
        }

        /// <summary>
        /// Data Type
        /// </summary>
        public enum DataType
        {
            /// <summary>
            /// Only Decimal, Date and Character change a column's style in CreateSheetStructure;
            /// UnDefined and Number leave the column unformatted.
            /// </summary>
            UnDefined = 0,
            Decimal = 1,
            Number = 2,
            Date = 3,
            Character = 4
        }

    }
}
