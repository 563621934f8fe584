/*
 * Writes match-result rows from DataTables into EPPlus worksheets, starting at worksheet row 3 and
 * leaving the rows above untouched. Each row's cells are filled in a fixed column order. Rows are
 * then colored by two columns: FLDFLAG turns a whole row blue, and the letters in GR03F26 turn
 * single cells red. PartialExcelFill treats its rows as consecutive pairs and adds two bold total
 * rows plus a difference row of live Excel formulas. The consolidated sheet is filled either flat
 * in table order by ConsolidateExcelFill, or by ConsolidateExcelFill_N, which writes groups in a
 * fixed GSTR2Flg order through ConsolidateExcelFillRows.
 */
using System;
using System.Data;
using System.Linq;
using System.Drawing;
using BelneBex.Class;
using OfficeOpenXml;
using OfficeOpenXml.Style;

namespace BelneBex.GSTR2BMatch
{
    /// <summary>
    /// GSTR2B Match Export Manager - handles Excel export generation for GSTR2B Match reports
    /// </summary>
    internal partial class GSTR2BMatchExportManager
    {
        #region PartialExcelFill

        /// <summary>
        /// Fills the partial-match sheet, one worksheet row per DataTable row across 33 columns,
        /// then appends three summary rows under the data. The totals pair each odd-offset data row
        /// with the row after it, so the DataTable must arrive already ordered as alternating
        /// pairs.
        /// </summary>
        private void PartialExcelFill(DataTable dtPartial, ExcelWorksheet worksheet)
        {
            // Data starts at row 3, and firstrow keeps that start for the totals loop after row
            // has been advanced past the data.
            int row = 3;
            int firstrow = row;
            int count;
            // Each accumulator pairs with another for the same column: one sums the first row of
            // each pair and the other sums the second row.
            decimal yu, io, ip, ko, jyu, jio, jip, jko, prev, next, vji, gvji, ii, jii;

            // The column index is reset to 1 for each record and moves up one step per field, so
            // the field order below fixes each column's position. The hard-coded indexes used by
            // the coloring and totals rely on that order.
            foreach (DataRow dr in dtPartial.Rows)
            {
                count = 1;
                var row1 = worksheet.Row(row);
                // A serial number of "0" is shown as a blank cell instead of a zero.
                worksheet.Cells[row, count].Value = (dr["Sr_No"].ConvertToString() == "0" ? "" : dr["Sr_No"].ConvertToString());
                count = count + 1;
                worksheet.Cells[row, count].Value = dr["Invoice_Number"].ConvertToString();
                count = count + 1;
                worksheet.Cells[row, count].Value = dr["Vou_Number"].ConvertToString();
                count = count + 1;
                worksheet.Cells[row, count].Value = dr["Source"].ConvertToString();
                count = count + 1;
                worksheet.Cells[row, count].Value = dr["Invoice_Date"].ConvertToString();
                count = count + 1;
                worksheet.Cells[row, count].Value = dr["Note_No"].ConvertToString();
                count = count + 1;
                worksheet.Cells[row, count].Value = dr["Note_Date"].ConvertToString();
                count = count + 1;
                worksheet.Cells[row, count].Value = dr["Section"].ConvertToString();
                count = count + 1;
                worksheet.Cells[row, count].Value = dr["Supplier_Name"].ConvertToString();
                count = count + 1;
                worksheet.Cells[row, count].Value = dr["GSTIN_of_Supplier"].ConvertToString();
                count = count + 1;
                worksheet.Cells[row, count].Value = dr["State_Of_Supply"].ConvertToString();
                count = count + 1;
                worksheet.Cells[row, count].Value = dr["Supply_Type"].ConvertToString();
                count = count + 1;
                worksheet.Cells[row, count].Value = dr["Invoice_Type"].ConvertToString();
                count = count + 1;
                worksheet.Cells[row, count].Value = dr["Reverse_Charge"].ConvertToString();
                count = count + 1;
                // Only an RC_Rate that prints as exactly "0" is blanked, and any other value is
                // written as the raw object. A value such as "0.00" therefore still appears.
                worksheet.Cells[row, count].Value = (dr["RC_Rate"].ToString() == "0" ? "" : dr["RC_Rate"]);
                count = count + 1;
                // Columns 16 to 22 hold the raw objects rather than strings. This keeps them
                // numeric for Excel, and the totals loop reads them back with Convert.ToDecimal.
                worksheet.Cells[row, count].Value = dr["Taxable_Value"];
                count = count + 1;
                worksheet.Cells[row, count].Value = dr["IGST_Amount"];
                count = count + 1;
                worksheet.Cells[row, count].Value = dr["CGST_Amount"];
                count = count + 1;
                worksheet.Cells[row, count].Value = dr["SGST_Amount"];
                count = count + 1;
                worksheet.Cells[row, count].Value = dr["Cess_Amount"];
                count = count + 1;
                worksheet.Cells[row, count].Value = dr["Total_Tax"];
                count = count + 1;
                worksheet.Cells[row, count].Value = dr["Invoice_Value"];
                count = count + 1;
                worksheet.Cells[row, count].Value = dr["Return_Filled_By_CP"].ConvertToString();
                count = count + 1;
                worksheet.Cells[row, count].Value = dr["Remark"].ConvertToString();
                count = count + 1;
                worksheet.Cells[row, count].Value = dr["Return_Period"].ConvertToString();
                count = count + 1;
                worksheet.Cells[row, count].Value = dr["Gstr1_5Period"].ConvertToString();
                count = count + 1;
                worksheet.Cells[row, count].Value = dr["Gstr1_Filling_Date"].ConvertToString();
                count = count + 1;
                worksheet.Cells[row, count].Value = dr["ITC_Availibility"].ConvertToString();
                count = count + 1;
                worksheet.Cells[row, count].Value = dr["Reason"].ConvertToString();
                count = count + 1;
                worksheet.Cells[row, count].Value = dr["Applicable_Percent_of_TaxRate"].ConvertToString();
                count = count + 1;
                worksheet.Cells[row, count].Value = dr["Source2"].ConvertToString();
                count = count + 1;
                worksheet.Cells[row, count].Value = dr["IRN"].ConvertToString();
                count = count + 1;
                worksheet.Cells[row, count].Value = dr["IRN_Date"].ConvertToString();

                //for difference point color differenciate
                string getvalue = dr["GR03F26"].ConvertToString();
                // FLDFLAG is trimmed before comparing, so padded values such as "G " still match.
                string flgvalue = dr["FLDFLAG"].ToString().Trim();
                // A "G" flag colors the font of the entire worksheet row blue, including any cells
                // beyond the written columns.
                if(flgvalue.Equals("G"))
                {
                    row1.Style.Font.Color.SetColor(System.Drawing.Color.FromArgb(0, 0, 255));
                }
                if (flgvalue.Equals("M"))
                {
                    if (getvalue.Contains("A"))
                    { worksheet.Cells[row, 21].Style.Font.Color.SetColor(System.Drawing.Color.FromArgb(255, 0, 0)); }
                    if (getvalue.Contains("B"))
                    { worksheet.Cells[row, 16].Style.Font.Color.SetColor(System.Drawing.Color.FromArgb(255, 0, 0)); }
                    if (getvalue.Contains("C"))
                    { worksheet.Cells[row, 17].Style.Font.Color.SetColor(System.Drawing.Color.FromArgb(255, 0, 0)); }
                    if (getvalue.Contains("D"))
                    { worksheet.Cells[row, 18].Style.Font.Color.SetColor(System.Drawing.Color.FromArgb(255, 0, 0)); }
                    if (getvalue.Contains("E"))
                    { worksheet.Cells[row, 19].Style.Font.Color.SetColor(System.Drawing.Color.FromArgb(255, 0, 0)); }
                    if (getvalue.Contains("G"))
                    { worksheet.Cells[row, 5].Style.Font.Color.SetColor(System.Drawing.Color.FromArgb(255, 0, 0)); }
                    if (getvalue.Contains("H"))
                    { worksheet.Cells[row, 14].Style.Font.Color.SetColor(System.Drawing.Color.FromArgb(255, 0, 0)); }
                    if (getvalue.Contains("I"))
                    { worksheet.Cells[row, 11].Style.Font.Color.SetColor(System.Drawing.Color.FromArgb(255, 0, 0)); }
                }

                // After the loop, row points at the first empty row below the data, and the
                // summary rows are written there.
                row++;
            }
            yu = 0;
            io = 0;
            ip = 0;
            ko = 0;
            jyu = 0;
            jio = 0;
            jip = 0;
            jko = 0;
            prev = 0;
            next = 0;
            gvji = 0;
            vji = 0;
            ii = 0;
            jii = 0;
            // Steps two rows at a time, summing row i into the first set and row i+1 into the
            // second. With four data rows in rows 3 to 6, row is 7 and the loop runs for i = 3 and
            // i = 5. With an odd count, such as rows 3 to 5, only i = 3 runs and the last row is
            // left out of both totals.
            for (int i = firstrow; i < row - 1; i = i + 2)
            {
                yu = yu + Convert.ToDecimal(worksheet.Cells[i, 16].Value);
                jyu = jyu + Convert.ToDecimal(worksheet.Cells[i + 1, 16].Value);
                io = io + Convert.ToDecimal(worksheet.Cells[i, 17].Value);
                jio = jio + Convert.ToDecimal(worksheet.Cells[i + 1, 17].Value);
                ip = ip + Convert.ToDecimal(worksheet.Cells[i, 18].Value);
                jip = jip + Convert.ToDecimal(worksheet.Cells[i + 1, 18].Value);
                ko = ko + Convert.ToDecimal(worksheet.Cells[i, 19].Value);
                jko = jko + Convert.ToDecimal(worksheet.Cells[i + 1, 19].Value);
                vji = vji + Convert.ToDecimal(worksheet.Cells[i, 20].Value);
                jii = jii + Convert.ToDecimal(worksheet.Cells[i + 1, 20].Value);
                gvji = gvji + Convert.ToDecimal(worksheet.Cells[i, 21].Value);
                ii = ii + Convert.ToDecimal(worksheet.Cells[i + 1, 21].Value);
                prev = prev + Convert.ToDecimal(worksheet.Cells[i, 22].Value);
                next = next + Convert.ToDecimal(worksheet.Cells[i + 1, 22].Value);
            }
            // The first summary row holds the sums of the first row of each pair, under a label
            // merged across columns 13 to 15.
            worksheet.Cells[row, 13, row, 15].Merge = true;
            worksheet.Cells[row, 13, row, 15].Value = "Partial Matched - Miracle Total";
            worksheet.Cells[row, 13, row, 15].Style.Font.Bold = true;
            worksheet.Cells[row, 16].Value = (yu).ConvertToDecimal();
            worksheet.Cells[row, 16].Style.Font.Bold = true;
            worksheet.Cells[row, 17].Value = (io).ConvertToDecimal();
            worksheet.Cells[row, 17].Style.Font.Bold = true;
            worksheet.Cells[row, 18].Value = (ip).ConvertToDecimal();
            worksheet.Cells[row, 18].Style.Font.Bold = true;
            worksheet.Cells[row, 19].Value = (ko).ConvertToDecimal();
            worksheet.Cells[row, 19].Style.Font.Bold = true;
            worksheet.Cells[row, 20].Value = (vji).ConvertToDecimal();
            worksheet.Cells[row, 20].Style.Font.Bold = true;
            worksheet.Cells[row, 21].Value = (gvji).ConvertToDecimal();
            worksheet.Cells[row, 21].Style.Font.Bold = true;
            worksheet.Cells[row, 22].Value = (prev).ConvertToDecimal();
            worksheet.Cells[row, 22].Style.Font.Bold = true;

            row++;

            // The second summary row holds the sums of the second row of each pair, in the same
            // columns 16 to 22.
            worksheet.Cells[row, 13, row, 15].Merge = true;
            worksheet.Cells[row, 13, row, 15].Value = "Partial Matched - GSTR 2B Total";
            worksheet.Cells[row, 13, row, 15].Style.Font.Bold = true;
            worksheet.Cells[row, 16].Value = (jyu).ConvertToDecimal();
            worksheet.Cells[row, 16].Style.Font.Bold = true;
            worksheet.Cells[row, 17].Value = (jio).ConvertToDecimal();
            worksheet.Cells[row, 17].Style.Font.Bold = true;
            worksheet.Cells[row, 18].Value = (jip).ConvertToDecimal();
            worksheet.Cells[row, 18].Style.Font.Bold = true;
            worksheet.Cells[row, 19].Value = (jko).ConvertToDecimal();
            worksheet.Cells[row, 19].Style.Font.Bold = true;
            worksheet.Cells[row, 20].Value = (jii).ConvertToDecimal();
            worksheet.Cells[row, 20].Style.Font.Bold = true;
            worksheet.Cells[row, 21].Value = (ii).ConvertToDecimal();
            worksheet.Cells[row, 21].Style.Font.Bold = true;
            worksheet.Cells[row, 22].Value = (next).ConvertToDecimal();
            worksheet.Cells[row, 22].Style.Font.Bold = true;

            row++;

            worksheet.Cells[row, 13, row, 15].Merge = true;
            worksheet.Cells[row, 13, row, 15].Value = "Partial Matched - Difference";
            worksheet.Cells[row, 13, row, 15].Style.Font.Bold = true;
            // The difference row uses formulas that reference the two total rows above it, so
            // Excel recalculates it if a total is edited. With four data rows, the totals sit in
            // rows 7 and 8 and this cell becomes "P7-P8". Letters P to V match columns 16 to 22.
            worksheet.Cells[row, 16].Formula = "P" + (row - 2) + "-P" + (row - 1);
            worksheet.Cells[row, 16].Style.Font.Bold = true;
            worksheet.Cells[row, 17].Formula = "Q" + (row - 2) + "-Q" + (row - 1);
            worksheet.Cells[row, 17].Style.Font.Bold = true;
            worksheet.Cells[row, 18].Formula = "R" + (row - 2) + "-R" + (row - 1);
            worksheet.Cells[row, 18].Style.Font.Bold = true;
            worksheet.Cells[row, 19].Formula = "S" + (row - 2) + "-S" + (row - 1);
            worksheet.Cells[row, 19].Style.Font.Bold = true;
            worksheet.Cells[row, 20].Formula = "T" + (row - 2) + "-T" + (row - 1);
            worksheet.Cells[row, 20].Style.Font.Bold = true;
            worksheet.Cells[row, 21].Formula = "U" + (row - 2) + "-U" + (row - 1);
            worksheet.Cells[row, 21].Style.Font.Bold = true;
            worksheet.Cells[row, 22].Formula = "V" + (row - 2) + "-V" + (row - 1);
            worksheet.Cells[row, 22].Style.Font.Bold = true;

            // row is a local, so this last increment has no effect outside the method.
            row++;
        }

        #endregion


        #region ConsolidateExcelFill

        /// <summary>
        /// Fills the consolidated sheet from row 3 in DataTable order, with no total rows. It
        /// writes 36 columns per record, because Approved, Status and Type are inserted among the
        /// fields used by the partial sheet.
        /// </summary>
        private void ConsolidateExcelFill(DataTable dtConsolidate, ExcelWorksheet worksheet)
        {
            int row = 3;
            int count;
            foreach (DataRow dr in dtConsolidate.Rows)
            {
                // The row handle is taken before the cells are filled so that the "G" flag below
                // can recolor the whole row.
                var row1 = worksheet.Row(row);
                count = 1;
                worksheet.Cells[row, count].Value = (dr["Sr_No"].ConvertToString() == "0" ? "" : dr["Sr_No"].ConvertToString());
                count = count + 1;
                worksheet.Cells[row, count].Value = dr["Invoice_Number"].ConvertToString();
                count = count + 1;
                worksheet.Cells[row, count].Value = dr["Vou_Number"].ConvertToString();
                count = count + 1;
                worksheet.Cells[row, count].Value = dr["Source"].ConvertToString();
                count = count + 1;
                worksheet.Cells[row, count].Value = dr["Invoice_Date"].ConvertToString();
                count = count + 1;
                worksheet.Cells[row, count].Value = dr["Note_No"].ConvertToString();
                count = count + 1;
                worksheet.Cells[row, count].Value = dr["Note_Date"].ConvertToString();
                count = count + 1;
                worksheet.Cells[row, count].Value = dr["Section"].ConvertToString();
                count = count + 1;
                worksheet.Cells[row, count].Value = dr["Supplier_Name"].ConvertToString();
                count = count + 1;
                worksheet.Cells[row, count].Value = dr["GSTIN_of_Supplier"].ConvertToString();
                count = count + 1;
                worksheet.Cells[row, count].Value = dr["State_Of_Supply"].ConvertToString();
                count = count + 1;
                worksheet.Cells[row, count].Value = dr["Supply_Type"].ConvertToString();
                count = count + 1;
                worksheet.Cells[row, count].Value = dr["Invoice_Type"].ConvertToString();
                count = count + 1;
                worksheet.Cells[row, count].Value = dr["Reverse_Charge"].ConvertToString();
                count = count + 1;
                worksheet.Cells[row, count].Value = (dr["RC_Rate"].ToString() == "0" ? "" : dr["RC_Rate"]);
                count = count + 1;
                worksheet.Cells[row, count].Value = dr["Taxable_Value"];
                count = count + 1;
                worksheet.Cells[row, count].Value = dr["IGST_Amount"];
                count = count + 1;
                worksheet.Cells[row, count].Value = dr["CGST_Amount"];
                count = count + 1;
                worksheet.Cells[row, count].Value = dr["SGST_Amount"];
                count = count + 1;
                worksheet.Cells[row, count].Value = dr["Cess_Amount"];
                count = count + 1;
                worksheet.Cells[row, count].Value = dr["Total_Tax"];

                count = count + 1;
                worksheet.Cells[row, count].Value = dr["Invoice_Value"];
                count = count + 1;

                // Approved and Status are inserted right after Invoice_Value (column 22). The
                // columns before them keep the same positions as on the partial sheet, so the
                // hard-coded color indexes below still point at the same fields.
                worksheet.Cells[row, count].Value = dr["Approved"];
                count = count + 1;

                worksheet.Cells[row, count].Value = dr["Status"];
                count = count + 1;

                worksheet.Cells[row, count].Value = dr["Return_Filled_By_CP"].ConvertToString();
                count = count + 1;
                worksheet.Cells[row, count].Value = dr["Remark"].ConvertToString();
                count = count + 1;
                // Type, Approved and Status are written as raw objects rather than through
                // ConvertToString.
                worksheet.Cells[row, count].Value = dr["Type"];
                count = count + 1;
                worksheet.Cells[row, count].Value = dr["Return_Period"].ConvertToString();
                count = count + 1;
                worksheet.Cells[row, count].Value = dr["Gstr1_5Period"].ConvertToString();
                count = count + 1;
                worksheet.Cells[row, count].Value = dr["Gstr1_Filling_Date"].ConvertToString();
                count = count + 1;
                worksheet.Cells[row, count].Value = dr["ITC_Availibility"].ConvertToString();
                count = count + 1;
                worksheet.Cells[row, count].Value = dr["Reason"].ConvertToString();
                count = count + 1;
                worksheet.Cells[row, count].Value = dr["Applicable_Percent_of_TaxRate"].ConvertToString();
                count = count + 1;
                worksheet.Cells[row, count].Value = dr["Source2"].ConvertToString();
                count = count + 1;
                worksheet.Cells[row, count].Value = dr["IRN"].ConvertToString();
                count = count + 1;
                worksheet.Cells[row, count].Value = dr["IRN_Date"].ConvertToString();

                //for difference point color differenciate-- color changes according to varients
                string getvalue = dr["GR03F26"].ConvertToString();
                // The coloring rules match PartialExcelFill: a trimmed "G" flag colors the whole
                // row blue, and an "M" flag colors the cells named by GR03F26 letters red, using
                // the same column numbers.
                string flgvalue = dr["FLDFLAG"].ToString().Trim();
                if(flgvalue.Equals("G"))
                {
                    row1.Style.Font.Color.SetColor(System.Drawing.Color.FromArgb(0, 0, 255));
                }
                if (flgvalue.Equals("M"))
                {
                    if (getvalue.Contains("A"))
                    { worksheet.Cells[row, 21].Style.Font.Color.SetColor(System.Drawing.Color.FromArgb(255, 0, 0)); }
                    if (getvalue.Contains("B"))
                    { worksheet.Cells[row, 16].Style.Font.Color.SetColor(System.Drawing.Color.FromArgb(255, 0, 0)); }
                    if (getvalue.Contains("C"))
                    { worksheet.Cells[row, 17].Style.Font.Color.SetColor(System.Drawing.Color.FromArgb(255, 0, 0)); }
                    if (getvalue.Contains("D"))
                    { worksheet.Cells[row, 18].Style.Font.Color.SetColor(System.Drawing.Color.FromArgb(255, 0, 0)); }
                    if (getvalue.Contains("E"))
                    { worksheet.Cells[row, 19].Style.Font.Color.SetColor(System.Drawing.Color.FromArgb(255, 0, 0)); }
                    if (getvalue.Contains("G"))
                    { worksheet.Cells[row, 5].Style.Font.Color.SetColor(System.Drawing.Color.FromArgb(255, 0, 0)); }
                    if (getvalue.Contains("H"))
                    { worksheet.Cells[row, 14].Style.Font.Color.SetColor(System.Drawing.Color.FromArgb(255, 0, 0)); }
                    if (getvalue.Contains("I"))
                    { worksheet.Cells[row, 11].Style.Font.Color.SetColor(System.Drawing.Color.FromArgb(255, 0, 0)); }
                }

                row++;
            }
        }

        /// <summary>
        /// Writes the consolidated rows grouped by their GSTR2Flg value, one group after another,
        /// rather than in table order. The next free row is passed to each call and taken back from
        /// it.
        /// </summary>
        private void ConsolidateExcelFill_N(DataTable dtConsolidate, ExcelWorksheet worksheet)
        {
            int enterrow = 3;
            // The array sets the group order on the sheet. Rows whose GSTR2Flg is none of these
            // five values are never written.
            string[] gstr2flgArray = new string[] { "M", "S", "P", "U", "N" };

            foreach (var gstr2Flg in gstr2flgArray)
            {
                // DataTable.Select takes a filter expression, and the flag is inserted between
                // single quotes as a string literal.
                DataRow[] selectRows = dtConsolidate.Select($"GSTR2Flg='{gstr2Flg}'");
                // An empty group is skipped, so it takes up no rows and enterrow stays where it
                // was.
                if (selectRows.Length == 0)
                    continue;

                // ConsolidateExcelFillRows returns the row where the next group starts, and that
                // value becomes the start for the following flag.
                enterrow = ConsolidateExcelFillRows(selectRows, gstr2Flg, enterrow, worksheet);
            }
        }

        #endregion

    }
}
