/*
 * Writes a block of data rows into an EPPlus worksheet, then appends totals rows chosen by a
 * section code, and returns the next free row so the caller can place the next block below it.
 * Each DataRow fills 36 columns in a fixed order, and some rows are coloured from two status
 * fields. For sections "M", "S" and "P" the rows are read back from the sheet as consecutive
 * pairs, the first of each pair added to one set of totals and the second to another, followed by
 * a row of Excel difference formulas. For "U" and "N" a single row of SUM formulas covers the
 * whole block. The column numbers used for colouring and totals rely on the order in which the
 * cells are filled, so reordering the fill lines shifts all of them.
 */
using System;
using BelneBex.Class;
using OfficeOpenXml;
using System.Data;
using System.Drawing;
using OfficeOpenXml.Style;

namespace BelneBex.GSTR2BMatch
{
    partial class GSTR2BMatchExportManager
    {
        /// <summary>
        /// Fills one worksheet row per element of rows, starting at the given 1-based row, then
        /// writes the totals for section and returns the row just after the last line written.
        /// Example: row 5 with four data rows and section "M" writes data on rows 5 to 8, totals on
        /// rows 9 to 11, and returns 12. A section code other than the five handled writes no
        /// totals and returns 9.
        /// </summary>
        private int ConsolidateExcelFillRows(DataRow[] rows, string section, int row, ExcelWorksheet worksheet)
        {
            // startRow keeps the first data row, because row is advanced past the block before the
            // totals loops and SUM formulas need that first row.
            var startRow = row;
            foreach (var dr in rows)
            {
                // The Row handle is taken before any cell is written, so that a whole-row font
                // colour can be applied to this same row further down.
                var currentRow = worksheet.Row(row);
                var column = 1;
                // column is post-incremented on every assignment, so each line lands one column to
                // the right of the previous one. The resulting positions put Taxable_Value in 16
                // (P) through Invoice_Value in 22 (V), and the highlight and totals code below
                // addresses them by number. A serial number whose text is "0" is shown as an empty
                // cell.
                worksheet.Cells[row, column++].Value = dr["Sr_No"].ConvertToString()=="0"?"": dr["Sr_No"].ConvertToString();
                worksheet.Cells[row, column++].Value = dr["Invoice_Number"].ConvertToString();
                worksheet.Cells[row, column++].Value = dr["Vou_Number"].ConvertToString();
                worksheet.Cells[row, column++].Value = dr["Source"].ConvertToString();
                worksheet.Cells[row, column++].Value = dr["Invoice_Date"].ConvertToString();
                worksheet.Cells[row, column++].Value = dr["Note_No"].ConvertToString();
                worksheet.Cells[row, column++].Value = dr["Note_Date"].ConvertToString();
                worksheet.Cells[row, column++].Value = dr["Section"].ConvertToString();
                worksheet.Cells[row, column++].Value = dr["Supplier_Name"].ConvertToString();
                worksheet.Cells[row, column++].Value = dr["GSTIN_of_Supplier"].ConvertToString();
                worksheet.Cells[row, column++].Value = dr["State_Of_Supply"].ConvertToString();
                worksheet.Cells[row, column++].Value = dr["Supply_Type"].ConvertToString();
                worksheet.Cells[row, column++].Value = dr["Invoice_Type"].ConvertToString();
                worksheet.Cells[row, column++].Value = dr["Reverse_Charge"].ConvertToString();
                // RC_Rate is compared through ToString rather than ConvertToString. A value whose
                // text is "0" becomes an empty string; otherwise the raw object is stored, so a
                // number stays numeric in the cell.
                worksheet.Cells[row, column++].Value = dr["RC_Rate"].ToString()=="0"?"": dr["RC_Rate"];
                // Columns 16 to 22 receive the raw column objects instead of strings, which keeps
                // them numeric for the SUM formulas and for the Convert.ToDecimal read-back below.
                worksheet.Cells[row, column++].Value = dr["Taxable_Value"];
                worksheet.Cells[row, column++].Value = dr["IGST_Amount"];
                worksheet.Cells[row, column++].Value = dr["CGST_Amount"];
                worksheet.Cells[row, column++].Value = dr["SGST_Amount"];
                worksheet.Cells[row, column++].Value = dr["Cess_Amount"];
                worksheet.Cells[row, column++].Value = dr["Total_Tax"];
                worksheet.Cells[row, column++].Value = dr["Invoice_Value"];
                worksheet.Cells[row, column++].Value = dr["Approved"];
                worksheet.Cells[row, column++].Value = dr["Status"];
                worksheet.Cells[row, column++].Value = dr["Return_Filled_By_CP"].ConvertToString();
                worksheet.Cells[row, column++].Value = dr["Remark"].ConvertToString();
                worksheet.Cells[row, column++].Value = dr["Type"];
                worksheet.Cells[row, column++].Value = dr["Return_Period"].ConvertToString();
                worksheet.Cells[row, column++].Value = dr["Gstr1_5Period"].ConvertToString();
                worksheet.Cells[row, column++].Value = dr["Gstr1_Filling_Date"].ConvertToString();
                worksheet.Cells[row, column++].Value = dr["ITC_Availibility"].ConvertToString();
                worksheet.Cells[row, column++].Value = dr["Reason"].ConvertToString();
                worksheet.Cells[row, column++].Value = dr["Applicable_Percent_of_TaxRate"].ConvertToString();
                worksheet.Cells[row, column++].Value = dr["Source2"].ConvertToString();
                worksheet.Cells[row, column++].Value = dr["IRN"].ConvertToString();
                worksheet.Cells[row, column++].Value = dr["IRN_Date"].ConvertToString();
                // Both status fields are read after every cell of the row is written. FLDFLAG is
                // trimmed so that padded values still compare equal to the single letters below.
                var gstrStatus = dr["GR03F26"].ConvertToString();
                var fldFlag = dr["FLDFLAG"].ToString().Trim();
                // A "G" flag colours the font of the whole row blue through the row style rather
                // than cell by cell. "G" and "M" are tested separately, but a single trimmed value
                // can match only one of them.
                if (fldFlag.Equals("G"))
                {
                    currentRow.Style.Font.Color.SetColor(Color.FromArgb(0, 0, 255));
                }
                if (fldFlag.Equals("M"))
                {
                    if (gstrStatus.Contains("A"))
                    {
                        worksheet.Cells[row, 21].Style.Font.Color.SetColor(Color.FromArgb(255, 0, 0));
                    }
                    if (gstrStatus.Contains("B"))
                    {
                        worksheet.Cells[row, 16].Style.Font.Color.SetColor(Color.FromArgb(255, 0, 0));
                    }
                    if (gstrStatus.Contains("C"))
                    {
                        worksheet.Cells[row, 17].Style.Font.Color.SetColor(Color.FromArgb(255, 0, 0));
                    }
                    if (gstrStatus.Contains("D"))
                    {
                        worksheet.Cells[row, 18].Style.Font.Color.SetColor(Color.FromArgb(255, 0, 0));
                    }
                    if (gstrStatus.Contains("E"))
                    {
                        worksheet.Cells[row, 19].Style.Font.Color.SetColor(Color.FromArgb(255, 0, 0));
                    }
                    if (gstrStatus.Contains("G"))
                    {
                        worksheet.Cells[row, 5].Style.Font.Color.SetColor(Color.FromArgb(255, 0, 0));
                    }
                    if (gstrStatus.Contains("H"))
                    {
                        worksheet.Cells[row, 14].Style.Font.Color.SetColor(Color.FromArgb(255, 0, 0));
                    }
                    if (gstrStatus.Contains("I"))
                    {
                        worksheet.Cells[row, 11].Style.Font.Color.SetColor(Color.FromArgb(255, 0, 0));
                    }

                }
                // row advances once per DataRow, so after the loop it points at the first row
                // below the block, where the totals start.
                row++;
            }
            // These are fourteen accumulators, reset on every call. Each one is tied to a column
            // number, not to its name. The seven on each line take columns 16 to 22 in order,
            // which hold Taxable_Value, IGST_Amount, CGST_Amount, SGST_Amount, Cess_Amount,
            // Total_Tax and Invoice_Value. The first line collects the first row of each pair and
            // the second line collects the second row.
            decimal matchedMiracleTaxableValueTotal = 0, matchedMiracleIgstAmountTotal = 0, matchedMiracleSgstAmountTotal = 0, matchedMiracleCessAmountTotal = 0, matchedMiracleTotalTax = 0, matchedMiracleInvoiceValue = 0, matchedMiracleInvoiceValueTotal = 0;
            decimal matchedGstrTaxableValueTotal = 0, matchedGstrIgstAmountTotal = 0, matchedGstrSgstAmountTotal = 0, matchedGstrCessAmountTotal = 0, matchedGstrTotalTax = 0, matchedGstrInvoiceValue = 0, matchedGstrInvoiceValueTotal = 0;
            // Sections "M", "S" and "P" share the same pairwise summing and three-row layout, and
            // differ only in labels, label width and trailing spacing. "U" and "N" use live SUM
            // formulas instead of read-back totals.
            switch (section)
            {
                case "M":
                    // Walks the block two rows at a time, adding row r to the first set of totals
                    // and row r + 1 to the second, so the rows must arrive as alternating pairs.
                    // Example: startRow 5 with four rows gives row 9, so r takes 5 and 7 and stops
                    // at 9 because 9 < 8 fails. With three rows, row is 8 and r takes only 5, so
                    // the unpaired row 7 is left out of both totals. An empty block runs no
                    // iteration and every total stays zero.
                    for (var r = startRow; r < (row - 1); r += 2)
                    {
                        // Values are read back from the cells just written, not from the DataRows.
                        // Convert.ToDecimal turns a null cell into 0 and parses a string cell
                        // using the current culture.
                        matchedMiracleTaxableValueTotal += Convert.ToDecimal(worksheet.Cells[r, 16].Value);
                        matchedGstrTaxableValueTotal += Convert.ToDecimal(worksheet.Cells[r + 1, 16].Value);
                        matchedMiracleIgstAmountTotal += Convert.ToDecimal(worksheet.Cells[r, 17].Value);
                        matchedGstrIgstAmountTotal += Convert.ToDecimal(worksheet.Cells[r + 1, 17].Value);
                        matchedMiracleSgstAmountTotal += Convert.ToDecimal(worksheet.Cells[r, 18].Value);
                        matchedGstrSgstAmountTotal += Convert.ToDecimal(worksheet.Cells[r + 1, 18].Value);
                        matchedMiracleCessAmountTotal += Convert.ToDecimal(worksheet.Cells[r, 19].Value);
                        matchedGstrCessAmountTotal += Convert.ToDecimal(worksheet.Cells[r + 1, 19].Value);
                        matchedMiracleTotalTax += Convert.ToDecimal(worksheet.Cells[r, 20].Value);
                        matchedGstrTotalTax += Convert.ToDecimal(worksheet.Cells[r + 1, 20].Value);
                        matchedMiracleInvoiceValue += Convert.ToDecimal(worksheet.Cells[r, 21].Value);
                        matchedGstrInvoiceValue += Convert.ToDecimal(worksheet.Cells[r + 1, 21].Value);
                        matchedMiracleInvoiceValueTotal += Convert.ToDecimal(worksheet.Cells[r, 22].Value);
                        matchedGstrInvoiceValueTotal += Convert.ToDecimal(worksheet.Cells[r + 1, 22].Value);
                    }
                    // The label is merged across columns 14 and 15 (N:O), which leaves columns 16
                    // to 22 free for the amounts, directly beneath the data columns they
                    // summarise.
                    worksheet.Cells[row, 14, row, 15].Merge = true;
                    worksheet.Cells[row, 14, row, 15].Value = "Matched - Miracle Total";
                    worksheet.Cells[row, 14, row, 15].Style.Font.Bold = true;
                    // The totals rows hold fixed numbers computed at export time. Editing a data
                    // cell in Excel afterwards does not change them, whereas the difference row
                    // below is a formula over these two totals rows.
                    worksheet.Cells[row, 16].Value = matchedMiracleTaxableValueTotal.ConvertToDecimal();
                    worksheet.Cells[row, 16].Style.Font.Bold = true;
                    worksheet.Cells[row, 17].Value = matchedMiracleIgstAmountTotal.ConvertToDecimal();
                    worksheet.Cells[row, 17].Style.Font.Bold = true;
                    worksheet.Cells[row, 18].Value = matchedMiracleSgstAmountTotal.ConvertToDecimal();
                    worksheet.Cells[row, 18].Style.Font.Bold = true;
                    worksheet.Cells[row, 19].Value = matchedMiracleCessAmountTotal.ConvertToDecimal();
                    worksheet.Cells[row, 19].Style.Font.Bold = true;
                    worksheet.Cells[row, 20].Value = matchedMiracleTotalTax.ConvertToDecimal();
                    worksheet.Cells[row, 20].Style.Font.Bold = true;
                    worksheet.Cells[row, 21].Value = matchedMiracleInvoiceValue.ConvertToDecimal();
                    worksheet.Cells[row, 21].Style.Font.Bold = true;
                    worksheet.Cells[row, 22].Value = matchedMiracleInvoiceValueTotal.ConvertToDecimal();
                    worksheet.Cells[row, 22].Style.Font.Bold = true;
                    // The first-side totals occupy the first row after the block and the
                    // second-side totals the row after it. The difference formulas depend on
                    // exactly this order.
                    row++;
                    worksheet.Cells[row, 14, row, 15].Merge = true;
                    worksheet.Cells[row, 14, row, 15].Value = "Matched - GSTR 2B Total";
                    worksheet.Cells[row, 14, row, 15].Style.Font.Bold = true;
                    worksheet.Cells[row, 16].Value = matchedGstrTaxableValueTotal.ConvertToDecimal();
                    worksheet.Cells[row, 16].Style.Font.Bold = true;
                    worksheet.Cells[row, 17].Value = matchedGstrIgstAmountTotal.ConvertToDecimal();
                    worksheet.Cells[row, 17].Style.Font.Bold = true;
                    worksheet.Cells[row, 18].Value = matchedGstrSgstAmountTotal.ConvertToDecimal();
                    worksheet.Cells[row, 18].Style.Font.Bold = true;
                    worksheet.Cells[row, 19].Value = matchedGstrCessAmountTotal.ConvertToDecimal();
                    worksheet.Cells[row, 19].Style.Font.Bold = true;
                    worksheet.Cells[row, 20].Value = matchedGstrTotalTax.ConvertToDecimal();
                    worksheet.Cells[row, 20].Style.Font.Bold = true;
                    worksheet.Cells[row, 21].Value = matchedGstrInvoiceValue.ConvertToDecimal();
                    worksheet.Cells[row, 21].Style.Font.Bold = true;
                    worksheet.Cells[row, 22].Value = matchedGstrInvoiceValueTotal.ConvertToDecimal();
                    worksheet.Cells[row, 22].Style.Font.Bold = true;
                    row++;
                    worksheet.Cells[row, 14, row, 15].Merge = true;
                    worksheet.Cells[row, 14, row, 15].Value = "Matched - Difference";
                    worksheet.Cells[row, 14, row, 15].Style.Font.Bold = true;
                    // Each difference cell subtracts the second totals row from the first in the
                    // same column, addressed by letter, where P to V are the letters of columns 16
                    // to 22. Example: if the first totals row is 9, row is now 11 and P11 gets the
                    // formula P9-P10.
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
                    // Leaves row on the line below the difference row, which is the value returned
                    // for sections "M" and "S".
                    row++;
                    break;
                // Uses the same summing and layout as "M", with "Mismatched" labels. The column
                // numbers are written out literally in each branch, so any change to the fill
                // order has to be repeated in every branch.
                case "S":
                    for (var r = startRow; r < (row - 1); r += 2)
                    {
                        matchedMiracleTaxableValueTotal += Convert.ToDecimal(worksheet.Cells[r, 16].Value);
                        matchedGstrTaxableValueTotal += Convert.ToDecimal(worksheet.Cells[r + 1, 16].Value);
                        matchedMiracleIgstAmountTotal += Convert.ToDecimal(worksheet.Cells[r, 17].Value);
                        matchedGstrIgstAmountTotal += Convert.ToDecimal(worksheet.Cells[r + 1, 17].Value);
                        matchedMiracleSgstAmountTotal += Convert.ToDecimal(worksheet.Cells[r, 18].Value);
                        matchedGstrSgstAmountTotal += Convert.ToDecimal(worksheet.Cells[r + 1, 18].Value);
                        matchedMiracleCessAmountTotal += Convert.ToDecimal(worksheet.Cells[r, 19].Value);
                        matchedGstrCessAmountTotal += Convert.ToDecimal(worksheet.Cells[r + 1, 19].Value);
                        matchedMiracleTotalTax += Convert.ToDecimal(worksheet.Cells[r, 20].Value);
                        matchedGstrTotalTax += Convert.ToDecimal(worksheet.Cells[r + 1, 20].Value);
                        matchedMiracleInvoiceValue += Convert.ToDecimal(worksheet.Cells[r, 21].Value);
                        matchedGstrInvoiceValue += Convert.ToDecimal(worksheet.Cells[r + 1, 21].Value);
                        matchedMiracleInvoiceValueTotal += Convert.ToDecimal(worksheet.Cells[r, 22].Value);
                        matchedGstrInvoiceValueTotal += Convert.ToDecimal(worksheet.Cells[r + 1, 22].Value);
                    }
                    worksheet.Cells[row, 14, row, 15].Merge = true;
                    worksheet.Cells[row, 14, row, 15].Value = "Mismatched - Miracle Total";
                    worksheet.Cells[row, 14, row, 15].Style.Font.Bold = true;
                    worksheet.Cells[row, 16].Value = matchedMiracleTaxableValueTotal.ConvertToDecimal();
                    worksheet.Cells[row, 16].Style.Font.Bold = true;
                    worksheet.Cells[row, 17].Value = matchedMiracleIgstAmountTotal.ConvertToDecimal();
                    worksheet.Cells[row, 17].Style.Font.Bold = true;
                    worksheet.Cells[row, 18].Value = matchedMiracleSgstAmountTotal.ConvertToDecimal();
                    worksheet.Cells[row, 18].Style.Font.Bold = true;
                    worksheet.Cells[row, 19].Value = matchedMiracleCessAmountTotal.ConvertToDecimal();
                    worksheet.Cells[row, 19].Style.Font.Bold = true;
                    worksheet.Cells[row, 20].Value = matchedMiracleTotalTax.ConvertToDecimal();
                    worksheet.Cells[row, 20].Style.Font.Bold = true;
                    worksheet.Cells[row, 21].Value = matchedMiracleInvoiceValue.ConvertToDecimal();
                    worksheet.Cells[row, 21].Style.Font.Bold = true;
                    worksheet.Cells[row, 22].Value = matchedMiracleInvoiceValueTotal.ConvertToDecimal();
                    worksheet.Cells[row, 22].Style.Font.Bold = true;
                    row++;
                    worksheet.Cells[row, 14, row, 15].Merge = true;
                    worksheet.Cells[row, 14, row, 15].Value = "Mismatched - GSTR 2B Total";
                    worksheet.Cells[row, 14, row, 15].Style.Font.Bold = true;
                    worksheet.Cells[row, 16].Value = matchedGstrTaxableValueTotal.ConvertToDecimal();
                    worksheet.Cells[row, 16].Style.Font.Bold = true;
                    worksheet.Cells[row, 17].Value = matchedGstrIgstAmountTotal.ConvertToDecimal();
                    worksheet.Cells[row, 17].Style.Font.Bold = true;
                    worksheet.Cells[row, 18].Value = matchedGstrSgstAmountTotal.ConvertToDecimal();
                    worksheet.Cells[row, 18].Style.Font.Bold = true;
                    worksheet.Cells[row, 19].Value = matchedGstrCessAmountTotal.ConvertToDecimal();
                    worksheet.Cells[row, 19].Style.Font.Bold = true;
                    worksheet.Cells[row, 20].Value = matchedGstrTotalTax.ConvertToDecimal();
                    worksheet.Cells[row, 20].Style.Font.Bold = true;
                    worksheet.Cells[row, 21].Value = matchedGstrInvoiceValue.ConvertToDecimal();
                    worksheet.Cells[row, 21].Style.Font.Bold = true;
                    worksheet.Cells[row, 22].Value = matchedGstrInvoiceValueTotal.ConvertToDecimal();
                    worksheet.Cells[row, 22].Style.Font.Bold = true;
                    row++;
                    worksheet.Cells[row, 14, row, 15].Merge = true;
                    worksheet.Cells[row, 14, row, 15].Value = "Mismatched - Difference";
                    worksheet.Cells[row, 14, row, 15].Style.Font.Bold = true;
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
                    row++;
                    break;
                // This partial-match block uses the same pairing and totals as "M". Its labels
                // span one column more, and an extra blank row follows the difference row.
                case "P":
                    for (var r = startRow; r < (row - 1); r += 2)
                    {
                        matchedMiracleTaxableValueTotal += Convert.ToDecimal(worksheet.Cells[r, 16].Value);
                        matchedGstrTaxableValueTotal += Convert.ToDecimal(worksheet.Cells[r + 1, 16].Value);
                        matchedMiracleIgstAmountTotal += Convert.ToDecimal(worksheet.Cells[r, 17].Value);
                        matchedGstrIgstAmountTotal += Convert.ToDecimal(worksheet.Cells[r + 1, 17].Value);
                        matchedMiracleSgstAmountTotal += Convert.ToDecimal(worksheet.Cells[r, 18].Value);
                        matchedGstrSgstAmountTotal += Convert.ToDecimal(worksheet.Cells[r + 1, 18].Value);
                        matchedMiracleCessAmountTotal += Convert.ToDecimal(worksheet.Cells[r, 19].Value);
                        matchedGstrCessAmountTotal += Convert.ToDecimal(worksheet.Cells[r + 1, 19].Value);
                        matchedMiracleTotalTax += Convert.ToDecimal(worksheet.Cells[r, 20].Value);
                        matchedGstrTotalTax += Convert.ToDecimal(worksheet.Cells[r + 1, 20].Value);
                        matchedMiracleInvoiceValue += Convert.ToDecimal(worksheet.Cells[r, 21].Value);
                        matchedGstrInvoiceValue += Convert.ToDecimal(worksheet.Cells[r + 1, 21].Value);
                        matchedMiracleInvoiceValueTotal += Convert.ToDecimal(worksheet.Cells[r, 22].Value);
                        matchedGstrInvoiceValueTotal += Convert.ToDecimal(worksheet.Cells[r + 1, 22].Value);
                    }
                    // The merge starts at column 13 instead of 14, so the label also covers the
                    // Invoice_Type column. The amounts still begin at column 16, so the difference
                    // formulas use the same letters.
                    worksheet.Cells[row, 13, row, 15].Merge = true;
                    worksheet.Cells[row, 13, row, 15].Value = "Partial Matched - Miracle Total";
                    worksheet.Cells[row, 13, row, 15].Style.Font.Bold = true;
                    worksheet.Cells[row, 16].Value = matchedMiracleTaxableValueTotal.ConvertToDecimal();
                    worksheet.Cells[row, 16].Style.Font.Bold = true;
                    worksheet.Cells[row, 17].Value = matchedMiracleIgstAmountTotal.ConvertToDecimal();
                    worksheet.Cells[row, 17].Style.Font.Bold = true;
                    worksheet.Cells[row, 18].Value = matchedMiracleSgstAmountTotal.ConvertToDecimal();
                    worksheet.Cells[row, 18].Style.Font.Bold = true;
                    worksheet.Cells[row, 19].Value = matchedMiracleCessAmountTotal.ConvertToDecimal();
                    worksheet.Cells[row, 19].Style.Font.Bold = true;
                    worksheet.Cells[row, 20].Value = matchedMiracleTotalTax.ConvertToDecimal();
                    worksheet.Cells[row, 20].Style.Font.Bold = true;
                    worksheet.Cells[row, 21].Value = matchedMiracleInvoiceValue.ConvertToDecimal();
                    worksheet.Cells[row, 21].Style.Font.Bold = true;
                    worksheet.Cells[row, 22].Value = matchedMiracleInvoiceValueTotal.ConvertToDecimal();
                    worksheet.Cells[row, 22].Style.Font.Bold = true;
                    row++;
                    worksheet.Cells[row, 13, row, 15].Merge = true;
                    worksheet.Cells[row, 13, row, 15].Value = "Partial Matched - GSTR 2B Total";
                    worksheet.Cells[row, 13, row, 15].Style.Font.Bold = true;
                    worksheet.Cells[row, 16].Value = matchedGstrTaxableValueTotal.ConvertToDecimal();
                    worksheet.Cells[row, 16].Style.Font.Bold = true;
                    worksheet.Cells[row, 17].Value = matchedGstrIgstAmountTotal.ConvertToDecimal();
                    worksheet.Cells[row, 17].Style.Font.Bold = true;
                    worksheet.Cells[row, 18].Value = matchedGstrSgstAmountTotal.ConvertToDecimal();
                    worksheet.Cells[row, 18].Style.Font.Bold = true;
                    worksheet.Cells[row, 19].Value = matchedGstrCessAmountTotal.ConvertToDecimal();
                    worksheet.Cells[row, 19].Style.Font.Bold = true;
                    worksheet.Cells[row, 20].Value = matchedGstrTotalTax.ConvertToDecimal();
                    worksheet.Cells[row, 20].Style.Font.Bold = true;
                    worksheet.Cells[row, 21].Value = matchedGstrInvoiceValue.ConvertToDecimal();
                    worksheet.Cells[row, 21].Style.Font.Bold = true;
                    worksheet.Cells[row, 22].Value = matchedGstrInvoiceValueTotal.ConvertToDecimal();
                    worksheet.Cells[row, 22].Style.Font.Bold = true;
                    row++;
                    worksheet.Cells[row, 13, row, 15].Merge = true;
                    worksheet.Cells[row, 13, row, 15].Value = "Partial Matched - Difference";
                    worksheet.Cells[row, 13, row, 15].Style.Font.Bold = true;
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
                    // The second increment leaves one empty row after the difference row, so "P"
                    // returns four rows past the block instead of three. Example: a block ending
                    // on row 8 gets totals on rows 9 to 11 and returns 13.
                    row++;
                    row++;
                    break;
                // Rows in this section are not paired, so one totals row sums every data row in
                // the block, using live formulas instead of read-back values.
                case "U"://Miracle Only
                    worksheet.Cells[row, 14, row, 15].Merge = true;
                    worksheet.Cells[row, 14, row, 15].Value = "Miracle Only Total";
                    worksheet.Cells[row, 14, row, 15].Style.Font.Bold = true;
                    // The range runs from startRow to the last data row. Example: startRow 5 with
                    // three rows makes row 8, and P8 gets =SUM(P5:P7). Because these cells are
                    // formulas, later edits to the data cells in Excel flow into the totals.
                    worksheet.Cells[row, 16].Formula = "=SUM(P" + startRow + ":P" + (row - 1) + ")";
                    worksheet.Cells[row, 16].Style.Font.Bold = true;
                    worksheet.Cells[row, 17].Formula = "=SUM(Q" + startRow + ":Q" + (row - 1) + ")";
                    worksheet.Cells[row, 17].Style.Font.Bold = true;
                    worksheet.Cells[row, 18].Formula = "=SUM(R" + startRow + ":R" + (row - 1) + ")";
                    worksheet.Cells[row, 18].Style.Font.Bold = true;
                    worksheet.Cells[row, 19].Formula = "=SUM(S" + startRow + ":S" + (row - 1) + ")";
                    worksheet.Cells[row, 19].Style.Font.Bold = true;
                    worksheet.Cells[row, 20].Formula = "=SUM(T" + startRow + ":T" + (row - 1) + ")";
                    worksheet.Cells[row, 20].Style.Font.Bold = true;
                    worksheet.Cells[row, 21].Formula = "=SUM(U" + startRow + ":U" + (row - 1) + ")";
                    worksheet.Cells[row, 21].Style.Font.Bold = true;
                    worksheet.Cells[row, 22].Formula = "=SUM(V" + startRow + ":V" + (row - 1) + ")";
                    worksheet.Cells[row, 22].Style.Font.Bold = true;
                    // Only one line is added after the block, so "U" returns the row immediately
                    // after its totals row.
                    row++;
                    break;
                // Writes the same single SUM-formula totals row as "U", differing only in its
                // label text.
                case "N"://Gstr 2B Only
                    worksheet.Cells[row, 14, row, 15].Merge = true;
                    worksheet.Cells[row, 14, row, 15].Value = "GSTR 2B Only Total";
                    worksheet.Cells[row, 14, row, 15].Style.Font.Bold = true;
                    worksheet.Cells[row, 16].Formula = "=SUM(P" + startRow + ":P" + (row - 1) + ")";
                    worksheet.Cells[row, 16].Style.Font.Bold = true;
                    worksheet.Cells[row, 17].Formula = "=SUM(Q" + startRow + ":Q" + (row - 1) + ")";
                    worksheet.Cells[row, 17].Style.Font.Bold = true;
                    worksheet.Cells[row, 18].Formula = "=SUM(R" + startRow + ":R" + (row - 1) + ")";
                    worksheet.Cells[row, 18].Style.Font.Bold = true;
                    worksheet.Cells[row, 19].Formula = "=SUM(S" + startRow + ":S" + (row - 1) + ")";
                    worksheet.Cells[row, 19].Style.Font.Bold = true;
                    worksheet.Cells[row, 20].Formula = "=SUM(T" + startRow + ":T" + (row - 1) + ")";
                    worksheet.Cells[row, 20].Style.Font.Bold = true;
                    worksheet.Cells[row, 21].Formula = "=SUM(U" + startRow + ":U" + (row - 1) + ")";
                    worksheet.Cells[row, 21].Style.Font.Bold = true;
                    worksheet.Cells[row, 22].Formula = "=SUM(V" + startRow + ":V" + (row - 1) + ")";
                    worksheet.Cells[row, 22].Style.Font.Bold = true;
                    row++;
                    break;
            }
            // The returned value is the first row below everything this call wrote, including any
            // totals rows and the extra blank row that "P" adds.
            return row;
        }
    }
}
