/*
 * Writes one section of the GSTR 2B match report into an EPPlus worksheet: one spreadsheet row per
 * DataRow, starting at a given row, followed by the bold total rows for that section. The section
 * code chooses the font colour of each data row and the form of the totals. "M", "S" and "P" treat
 * the rows as pairs, with the first row of each pair summed as the Miracle side and the second as
 * the GSTR 2B side, then add a difference row. "U" and "N" add one SUM row, and other codes add no
 * totals. The caller gets back the next free row, so several sections can be stacked by passing
 * each returned row into the next call.
 */
using System;
using OfficeOpenXml;
using System.Data;
using Newtonsoft.Json;
using BelneBex.Class;
using System.Drawing;
using OfficeOpenXml.Style;
using OfficeOpenXml.Style.XmlAccess;
namespace BelneBex.GSTR2BMatch
{
    /// <summary>
    /// GSTR2BMatchExportManager
    /// </summary>
    internal partial class GSTR2BMatchExportManager
    {
        #region Excel Report


        /// <summary>
        /// Fills rows.Length rows from the given row onwards, then the totals for the section. It
        /// returns the row just below the last thing written: start + n + 3 for "M", "S" and "P",
        /// start + n + 1 for "U" and "N", and start + n for any other code.
        /// </summary>
        private int CompactExcelFillRows(DataRow[] rows, string section, int row, ExcelWorksheet worksheet)
        {
            // Keeps the first data row, because every totals block below starts its ranges and
            // pair loops from here after row has moved past the data.
            int lastRow = row;
            int col;
            foreach (DataRow it in rows)
            {
                col = 1;
                // Taken before the cells are filled so that the font colour set in the switch
                // below applies to the whole spreadsheet row.
                var currentRow = worksheet.Row(row);
                // A serial number of "0" is written as an empty cell rather than the digit.
                worksheet.Cells[row, col].Value = it["Sr_No"].ConvertToString() == "0" ? "" : it["Sr_No"].ConvertToString();
                col++;
                worksheet.Cells[row, col].Value = it["Itc_Status"].ConvertToString();
                col++;
                worksheet.Cells[row, col].Value = it["Itc_Ret_Period"].ConvertToString();
                col++;
                worksheet.Cells[row, col].Value = it["Invoice_Number"].ConvertToString();
                col++;
                worksheet.Cells[row, col].Value = it["Source"].ConvertToString();
                col++;
                worksheet.Cells[row, col].Value = it["Invoice_Date"].ConvertToString();
                col++;
                worksheet.Cells[row, col].Value = it["Section"].ConvertToString();
                col++;
                worksheet.Cells[row, col].Value = it["Supplier_Name"].ConvertToString();
                col++;
                worksheet.Cells[row, col].Value = it["GSTIN_of_Supplier"].ConvertToString();
                col++;
                worksheet.Cells[row, col].Value = it["Reverse_Charge"].ConvertToString();
                col++;
                // RC_Rate is tested with ToString rather than ConvertToString, and when it is not
                // "0" the raw column object is written as it is instead of a converted string.
                worksheet.Cells[row, col].Value = it["RC_Rate"].ToString() == "0" ? "" : it["RC_Rate"];
                col++;
                // Columns 12 to 17 (L to Q) hold the decimal amounts: taxable, IGST, CGST, SGST,
                // cess and invoice value. Every total below reads or references these six column
                // positions, so moving a field here shifts all the totals.
                worksheet.Cells[row, col].Value = it["Taxable_Value"].ConvertToDecimal();
                col++;
                worksheet.Cells[row, col].Value = it["IGST_Amount"].ConvertToDecimal();
                col++;
                worksheet.Cells[row, col].Value = it["CGST_Amount"].ConvertToDecimal();
                col++;
                worksheet.Cells[row, col].Value = it["SGST_Amount"].ConvertToDecimal();
                col++;
                // Cess is stored as a decimal like the other amounts, so the matched total can
                // read it.
                worksheet.Cells[row, col].Value = it["Cess_Amount"].ConvertToDecimal();
                col++;
                worksheet.Cells[row, col].Value = it["Invoice_Value"].ConvertToDecimal();
                col++;
                worksheet.Cells[row, col].Value = it["Return_Period"].ConvertToString();
                col++;
                worksheet.Cells[row, col].Value = it["Gstr1_Filling_Date"].ConvertToString();
                col++;
                worksheet.Cells[row, col].Value = it["ITC_Availibility"].ConvertToString();
                // The GR03F26 text is only used as an argument to SetCellColor for the "S" and "P"
                // sections.
                String _cellValue = it["GR03F26"].ConvertToString();
                // The flag is trimmed, so a padded "G " still counts as "G" in the comparisons
                // below.
                String _rowColor = it["FLDFLAG"].ToString().Trim();

                // Rows flagged "G" get a green font in "M" and a blue font in every other section
                // except "U", which leaves rows uncoloured.
                switch (section)
                {
                    case "U":
                        break;

                    case "M":
                        // Reads and trims the flag again instead of using _rowColor; the result is
                        // the same.
                        if (it["FLDFLAG"].ToString().Trim().Equals("G"))
                        {
                            currentRow.Style.Font.Color.SetColor(Color.FromArgb(0, 128, 0));
                        }
                        break;


                    case "S":
                        if (_rowColor.Equals("G"))
                        {
                            currentRow.Style.Font.Color.SetColor(Color.FromArgb(0, 0, 255));
                        }
                        // SetCellColor runs for every "S" row, whatever the flag, after the row
                        // font colour has been set.
                        SetCellColor(row, _cellValue, _rowColor.ToString(), worksheet);
                        break;

                    case "P":
                        if (_rowColor.Equals("G"))
                        {
                            currentRow.Style.Font.Color.SetColor(Color.FromArgb(0, 0, 255));
                        }
                        SetCellColor(row, _cellValue, _rowColor.ToString(), worksheet);
                        break;

                    // This branch covers "N" as well as any unknown section code, so those rows
                    // still turn blue when flagged "G".
                    default:
                        if (_rowColor.Equals("G"))
                        {
                            currentRow.Style.Font.Color.SetColor(Color.FromArgb(0, 0, 255));
                        }
                        break;
                }
                // Advances to the next sheet row; after the loop, row is the first empty row below
                // the data.
                row = row + 1;
            }
            // These strings build the "+" formulas for "S" and "P". q, r, s, t, u and ab collect
            // the first row of each pair for columns L to Q, and v, w, x, y, z and aa collect the
            // second row.
            var q = "";
            var r = "";
            var s = "";
            var t = "";
            var u = "";
            var v = "";
            var w = "";
            var x = "";
            var y = "";
            var z = "";
            var aa = "";
            var ab = "";
            switch (section)
            {
                case "M":
                    // For "M" the two sides are summed here in code. L to Q gather the first row
                    // of each pair and L2 to Q2 the second, so the Miracle and GSTR 2B totals are
                    // written as fixed numbers rather than formulas.
                    decimal L = 0,
                        L2 = 0,
                        M = 0,
                        M2 = 0,
                        N = 0,
                        N2 = 0,
                        O = 0,
                        O2 = 0,
                        P = 0,
                        P2 = 0,
                        Q = 0,
                        Q2 = 0;
                    int i = lastRow;
                    // Steps two rows at a time while a pair still fits. With start 5 and four
                    // rows, row is 9, so it sums 5 with 6 and then 7 with 8. With three rows, row
                    // is 8, so only 5 and 6 are summed and row 7 is left out of both totals.
                    while (i < row - 1)
                    {
                        // Convert.ToDecimal turns a null cell value into 0, so empty amount cells
                        // add nothing to the totals.
                        L += Convert.ToDecimal(worksheet.Cells[i, 12].Value);
                        L2 += Convert.ToDecimal(worksheet.Cells[i + 1, 12].Value);
                        M += Convert.ToDecimal(worksheet.Cells[i, 13].Value);
                        M2 += Convert.ToDecimal(worksheet.Cells[i + 1, 13].Value);
                        N += Convert.ToDecimal(worksheet.Cells[i, 14].Value);
                        N2 += Convert.ToDecimal(worksheet.Cells[i + 1, 14].Value);
                        O += Convert.ToDecimal(worksheet.Cells[i, 15].Value);
                        O2 += Convert.ToDecimal(worksheet.Cells[i + 1, 15].Value);
                        P += Convert.ToDecimal(worksheet.Cells[i, 16].Value);
                        P2 += Convert.ToDecimal(worksheet.Cells[i + 1, 16].Value);
                        Q += Convert.ToDecimal(worksheet.Cells[i, 17].Value);
                        Q2 += Convert.ToDecimal(worksheet.Cells[i + 1, 17].Value);
                        i = i + 2;
                    }
                    //formula starts in miracle
                    worksheet.Cells[row, 9, row, 11].Merge = true;
                    worksheet.Cells[row, 9, row, 11].Value = "Matched - Miracle Total";
                    worksheet.Cells[row, 9, row, 11].Style.Font.Bold = true;
                    // These are stored values, so editing a data cell in Excel later does not
                    // change the matched totals.
                    worksheet.Cells[row, 12].Value = L.ConvertToDecimal();
                    worksheet.Cells[row, 12].Style.Font.Bold = true;
                    worksheet.Cells[row, 13].Value = M.ConvertToDecimal();
                    worksheet.Cells[row, 13].Style.Font.Bold = true;
                    worksheet.Cells[row, 14].Value = N.ConvertToDecimal();
                    worksheet.Cells[row, 14].Style.Font.Bold = true;
                    worksheet.Cells[row, 15].Value = O.ConvertToDecimal();
                    worksheet.Cells[row, 15].Style.Font.Bold = true;
                    worksheet.Cells[row, 16].Value = P.ConvertToDecimal();
                    worksheet.Cells[row, 16].Style.Font.Bold = true;
                    worksheet.Cells[row, 17].Value = Q.ConvertToDecimal();
                    worksheet.Cells[row, 17].Style.Font.Bold = true;

                    // The GSTR 2B total goes on the row directly under the Miracle total, which
                    // the difference formulas below rely on.
                    row++;
                    worksheet.Cells[row, 9, row, 11].Merge = true;
                    worksheet.Cells[row, 9, row, 11].Value = "Matched - GSTR 2B Total";
                    worksheet.Cells[row, 9, row, 11].Style.Font.Bold = true;
                    worksheet.Cells[row, 12].Value = L2.ConvertToDecimal();
                    worksheet.Cells[row, 12].Style.Font.Bold = true;
                    worksheet.Cells[row, 13].Value = M2.ConvertToDecimal();
                    worksheet.Cells[row, 13].Style.Font.Bold = true;
                    worksheet.Cells[row, 14].Value = N2.ConvertToDecimal();
                    worksheet.Cells[row, 14].Style.Font.Bold = true;
                    worksheet.Cells[row, 15].Value = O2.ConvertToDecimal();
                    worksheet.Cells[row, 15].Style.Font.Bold = true;
                    worksheet.Cells[row, 16].Value = P2.ConvertToDecimal();
                    worksheet.Cells[row, 16].Style.Font.Bold = true;
                    worksheet.Cells[row, 17].Value = Q2.ConvertToDecimal();
                    worksheet.Cells[row, 17].Style.Font.Bold = true;

                    row++;
                    worksheet.Cells[row, 9, row, 11].Merge = true;
                    worksheet.Cells[row, 9, row, 11].Value = "Matched - Difference";
                    worksheet.Cells[row, 9, row, 11].Style.Font.Bold = true;
                    // The difference is the Miracle total two rows up minus the GSTR 2B total one
                    // row up. With the totals in rows 9 and 10, row 11 gets "L9-L10".
                    worksheet.Cells[row, 12].Formula = "L" + (row - 2) + "-L" + (row - 1);
                    worksheet.Cells[row, 12].Style.Font.Bold = true;
                    worksheet.Cells[row, 13].Formula = "M" + (row - 2) + "-M" + (row - 1);
                    worksheet.Cells[row, 13].Style.Font.Bold = true;
                    worksheet.Cells[row, 14].Formula = "N" + (row - 2) + "-N" + (row - 1);
                    worksheet.Cells[row, 14].Style.Font.Bold = true;
                    worksheet.Cells[row, 15].Formula = "O" + (row - 2) + "-O" + (row - 1);
                    worksheet.Cells[row, 15].Style.Font.Bold = true;
                    worksheet.Cells[row, 16].Formula = "P" + (row - 2) + "-P" + (row - 1);
                    worksheet.Cells[row, 16].Style.Font.Bold = true;
                    worksheet.Cells[row, 17].Formula = "Q" + (row - 2) + "-Q" + (row - 1);
                    worksheet.Cells[row, 17].Style.Font.Bold = true;
                    // Leaves row on the first free row below the three total rows.
                    row++;
                    break;

                case "S":
                    int j = lastRow;
                    // Uses the same pair walk as "M", but builds formula text instead of adding up
                    // values.
                    while (j < row - 1)
                    {
                        // With start 5 and four rows, q becomes "L5+L7+" and v becomes "L6+L8+".
                        // Each term is added with a trailing "+" that is removed after the loop.
                        q = q + "L" + j + "+";
                        v = v + "L" + (j + 1) + "+";
                        r = r + "M" + j + "+";
                        w = w + "M" + (j + 1) + "+";
                        s = s + "N" + j + "+";
                        x = x + "N" + (j + 1) + "+";
                        t = t + "O" + j + "+";
                        y = y + "O" + (j + 1) + "+";
                        u = u + "P" + j + "+";
                        z = z + "P" + (j + 1) + "+";
                        ab = ab + "Q" + j + "+";
                        aa = aa + "Q" + (j + 1) + "+";
                        j = j + 2;
                    }
                    // Drops the final "+". At least two rows are needed: with zero or one row the
                    // loop never runs, the strings stay empty, and Substring(0, -1) throws
                    // ArgumentOutOfRangeException.
                    q = q.Substring(0, q.Length - 1);
                    r = r.Substring(0, r.Length - 1);
                    s = s.Substring(0, s.Length - 1);
                    t = t.Substring(0, t.Length - 1);
                    u = u.Substring(0, u.Length - 1);
                    ab = ab.Substring(0, ab.Length - 1);
                    v = v.Substring(0, v.Length - 1);
                    w = w.Substring(0, w.Length - 1);
                    x = x.Substring(0, x.Length - 1);
                    y = y.Substring(0, y.Length - 1);
                    z = z.Substring(0, z.Length - 1);
                    aa = aa.Substring(0, aa.Length - 1);
                    //for mismatch Miracle
                    worksheet.Cells[row, 9, row, 11].Merge = true;
                    // The Miracle total is written as formulas that refer to the first row of each
                    // pair, so it recalculates in Excel when those cells change.
                    worksheet.Cells[row, 9, row, 11].Value = "Mismatched - Miracle Total";
                    worksheet.Cells[row, 9, row, 11].Style.Font.Bold = true;
                    // Column Q takes ab and not the next letter, because ab holds the Q terms for
                    // the first row of each pair.
                    worksheet.Cells[row, 12].Formula = q;
                    worksheet.Cells[row, 12].Style.Font.Bold = true;
                    worksheet.Cells[row, 13].Formula = r;
                    worksheet.Cells[row, 13].Style.Font.Bold = true;
                    worksheet.Cells[row, 14].Formula = s;
                    worksheet.Cells[row, 14].Style.Font.Bold = true;
                    worksheet.Cells[row, 15].Formula = t;
                    worksheet.Cells[row, 15].Style.Font.Bold = true;
                    worksheet.Cells[row, 16].Formula = u;
                    worksheet.Cells[row, 16].Style.Font.Bold = true;
                    worksheet.Cells[row, 17].Formula = ab;
                    worksheet.Cells[row, 17].Style.Font.Bold = true;
                    row++;
                    //for mismatch gstr 2b
                    worksheet.Cells[row, 9, row, 11].Merge = true;
                    // The GSTR 2B total uses the second-row formulas v to aa and sits directly
                    // under the Miracle total.
                    worksheet.Cells[row, 9, row, 11].Value = "Mismatched - GSTR 2B Total";
                    worksheet.Cells[row, 9, row, 11].Style.Font.Bold = true;
                    worksheet.Cells[row, 12].Formula = v;
                    worksheet.Cells[row, 12].Style.Font.Bold = true;
                    worksheet.Cells[row, 13].Formula = w;
                    worksheet.Cells[row, 13].Style.Font.Bold = true;
                    worksheet.Cells[row, 14].Formula = x;
                    worksheet.Cells[row, 14].Style.Font.Bold = true;
                    worksheet.Cells[row, 15].Formula = y;
                    worksheet.Cells[row, 15].Style.Font.Bold = true;
                    worksheet.Cells[row, 16].Formula = z;
                    worksheet.Cells[row, 16].Style.Font.Bold = true;
                    worksheet.Cells[row, 17].Formula = aa;
                    worksheet.Cells[row, 17].Style.Font.Bold = true;
                    row++;
                    //for mismatch difference
                    worksheet.Cells[row, 9, row, 11].Merge = true;
                    worksheet.Cells[row, 9, row, 11].Value = "Mismatched - Difference";
                    worksheet.Cells[row, 9, row, 11].Style.Font.Bold = true;
                    // Subtracts the GSTR 2B total (row - 1) from the Miracle total (row - 2), the
                    // same layout as the matched difference.
                    worksheet.Cells[row, 12].Formula = "L" + (row - 2) + "-L" + (row - 1);
                    worksheet.Cells[row, 12].Style.Font.Bold = true;
                    worksheet.Cells[row, 13].Formula = "M" + (row - 2) + "-M" + (row - 1);
                    worksheet.Cells[row, 13].Style.Font.Bold = true;
                    worksheet.Cells[row, 14].Formula = "N" + (row - 2) + "-N" + (row - 1);
                    worksheet.Cells[row, 14].Style.Font.Bold = true;
                    worksheet.Cells[row, 15].Formula = "O" + (row - 2) + "-O" + (row - 1);
                    worksheet.Cells[row, 15].Style.Font.Bold = true;
                    worksheet.Cells[row, 16].Formula = "P" + (row - 2) + "-P" + (row - 1);
                    worksheet.Cells[row, 16].Style.Font.Bold = true;
                    worksheet.Cells[row, 17].Formula = "Q" + (row - 2) + "-Q" + (row - 1);
                    worksheet.Cells[row, 17].Style.Font.Bold = true;
                    // Leaves row below the three mismatched total rows.
                    row++;
                    break;

                case "P":
                    int k = lastRow;
                    // Apart from the labels, the "P" totals follow exactly the same steps as "S",
                    // including the pairing of rows and the need for at least two rows.
                    while (k < row - 1)
                    {
                        q = q + "L" + k + "+";
                        v = v + "L" + (k + 1) + "+";
                        r = r + "M" + k + "+";
                        w = w + "M" + (k + 1) + "+";
                        s = s + "N" + k + "+";
                        x = x + "N" + (k + 1) + "+";
                        t = t + "O" + k + "+";
                        y = y + "O" + (k + 1) + "+";
                        u = u + "P" + k + "+";
                        z = z + "P" + (k + 1) + "+";
                        ab = ab + "Q" + k + "+";
                        aa = aa + "Q" + (k + 1) + "+";
                        k = k + 2;
                    }
                    // Removes the trailing "+". It throws ArgumentOutOfRangeException for the same
                    // empty-string case as in "S".
                    q = q.Substring(0, q.Length - 1);
                    r = r.Substring(0, r.Length - 1);
                    s = s.Substring(0, s.Length - 1);
                    t = t.Substring(0, t.Length - 1);
                    u = u.Substring(0, u.Length - 1);
                    ab = ab.Substring(0, ab.Length - 1);
                    v = v.Substring(0, v.Length - 1);
                    w = w.Substring(0, w.Length - 1);
                    x = x.Substring(0, x.Length - 1);
                    y = y.Substring(0, y.Length - 1);
                    z = z.Substring(0, z.Length - 1);
                    aa = aa.Substring(0, aa.Length - 1);
                    //for perticial Miracle
                    worksheet.Cells[row, 9, row, 11].Merge = true;
                    // Miracle side of the partial totals, built from the first row of each pair.
                    worksheet.Cells[row, 9, row, 11].Value = "Partial Matched - Miracle Total";
                    worksheet.Cells[row, 9, row, 11].Style.Font.Bold = true;
                    worksheet.Cells[row, 12].Formula = q;
                    worksheet.Cells[row, 12].Style.Font.Bold = true;
                    worksheet.Cells[row, 13].Formula = r;
                    worksheet.Cells[row, 13].Style.Font.Bold = true;
                    worksheet.Cells[row, 14].Formula = s;
                    worksheet.Cells[row, 14].Style.Font.Bold = true;
                    worksheet.Cells[row, 15].Formula = t;
                    worksheet.Cells[row, 15].Style.Font.Bold = true;
                    worksheet.Cells[row, 16].Formula = u;
                    worksheet.Cells[row, 16].Style.Font.Bold = true;
                    worksheet.Cells[row, 17].Formula = ab;
                    worksheet.Cells[row, 17].Style.Font.Bold = true;
                    row++;
                    //for Partial gstr 2b
                    worksheet.Cells[row, 9, row, 11].Merge = true;
                    // GSTR 2B side of the partial totals, built from the second row of each pair.
                    worksheet.Cells[row, 9, row, 11].Value = "Partial Matched - GSTR 2B Total";
                    worksheet.Cells[row, 9, row, 11].Style.Font.Bold = true;
                    worksheet.Cells[row, 12].Formula = v;
                    worksheet.Cells[row, 12].Style.Font.Bold = true;
                    worksheet.Cells[row, 13].Formula = w;
                    worksheet.Cells[row, 13].Style.Font.Bold = true;
                    worksheet.Cells[row, 14].Formula = x;
                    worksheet.Cells[row, 14].Style.Font.Bold = true;
                    worksheet.Cells[row, 15].Formula = y;
                    worksheet.Cells[row, 15].Style.Font.Bold = true;
                    worksheet.Cells[row, 16].Formula = z;
                    worksheet.Cells[row, 16].Style.Font.Bold = true;
                    worksheet.Cells[row, 17].Formula = aa;
                    worksheet.Cells[row, 17].Style.Font.Bold = true;
                    row++;
                    //for Partial difference
                    worksheet.Cells[row, 9, row, 11].Merge = true;
                    worksheet.Cells[row, 9, row, 11].Value = "Partial Matched - Difference";
                    worksheet.Cells[row, 9, row, 11].Style.Font.Bold = true;
                    // Partial difference, Miracle total minus GSTR 2B total, taken from the two
                    // rows just above.
                    worksheet.Cells[row, 12].Formula = "L" + (row - 2) + "-L" + (row - 1);
                    worksheet.Cells[row, 12].Style.Font.Bold = true;
                    worksheet.Cells[row, 13].Formula = "M" + (row - 2) + "-M" + (row - 1);
                    worksheet.Cells[row, 13].Style.Font.Bold = true;
                    worksheet.Cells[row, 14].Formula = "N" + (row - 2) + "-N" + (row - 1);
                    worksheet.Cells[row, 14].Style.Font.Bold = true;
                    worksheet.Cells[row, 15].Formula = "O" + (row - 2) + "-O" + (row - 1);
                    worksheet.Cells[row, 15].Style.Font.Bold = true;
                    worksheet.Cells[row, 16].Formula = "P" + (row - 2) + "-P" + (row - 1);
                    worksheet.Cells[row, 16].Style.Font.Bold = true;
                    worksheet.Cells[row, 17].Formula = "Q" + (row - 2) + "-Q" + (row - 1);
                    worksheet.Cells[row, 17].Style.Font.Bold = true;
                    row++;
                    break;

                case "U":
                    // Rows are not paired here; one SUM covers every data row of the section.
                    worksheet.Cells[row, 9, row, 11].Merge = true;
                    worksheet.Cells[row, 9, row, 11].Value = "Miracle Only Total";
                    worksheet.Cells[row, 9, row, 11].Style.Font.Bold = true;
                    // The range runs from the first data row to the last one. With start 5 and
                    // three rows, row is 8 and the formula is "=SUM(L5:L7)".
                    worksheet.Cells[row, 12].Formula = "=SUM(L" + lastRow + ":L" + (row - 1) + ")";
                    worksheet.Cells[row, 12].Style.Font.Bold = true;
                    worksheet.Cells[row, 13].Formula = "=SUM(M" + lastRow + ":M" + (row - 1) + ")";
                    worksheet.Cells[row, 13].Style.Font.Bold = true;
                    worksheet.Cells[row, 14].Formula = "=SUM(N" + lastRow + ":N" + (row - 1) + ")";
                    worksheet.Cells[row, 14].Style.Font.Bold = true;
                    worksheet.Cells[row, 15].Formula = "=SUM(O" + lastRow + ":O" + (row - 1) + ")";
                    worksheet.Cells[row, 15].Style.Font.Bold = true;
                    worksheet.Cells[row, 16].Formula = "=SUM(P" + lastRow + ":P" + (row - 1) + ")";
                    worksheet.Cells[row, 16].Style.Font.Bold = true;
                    worksheet.Cells[row, 17].Formula = "=SUM(Q" + lastRow + ":Q" + (row - 1) + ")";
                    worksheet.Cells[row, 17].Style.Font.Bold = true;
                    row++;
                    break;

                case "N":
                    // The GSTR 2B-only total has the same single SUM layout as the "U" block, with
                    // only the label changed.
                    worksheet.Cells[row, 9, row, 11].Merge = true;
                    worksheet.Cells[row, 9, row, 11].Value = "GSTR 2B Only Total";
                    worksheet.Cells[row, 9, row, 11].Style.Font.Bold = true;
                    // Sums column L over the section's data rows, the same range form as in the
                    // "U" block.
                    worksheet.Cells[row, 12].Formula = "=SUM(L" + lastRow + ":L" + (row - 1) + ")";
                    worksheet.Cells[row, 12].Style.Font.Bold = true;
                    worksheet.Cells[row, 13].Formula = "=SUM(M" + lastRow + ":M" + (row - 1) + ")";
                    worksheet.Cells[row, 13].Style.Font.Bold = true;
                    worksheet.Cells[row, 14].Formula = "=SUM(N" + lastRow + ":N" + (row - 1) + ")";
                    worksheet.Cells[row, 14].Style.Font.Bold = true;
                    worksheet.Cells[row, 15].Formula = "=SUM(O" + lastRow + ":O" + (row - 1) + ")";
                    worksheet.Cells[row, 15].Style.Font.Bold = true;
                    worksheet.Cells[row, 16].Formula = "=SUM(P" + lastRow + ":P" + (row - 1) + ")";
                    worksheet.Cells[row, 16].Style.Font.Bold = true;
                    worksheet.Cells[row, 17].Formula = "=SUM(Q" + lastRow + ":Q" + (row - 1) + ")";
                    worksheet.Cells[row, 17].Style.Font.Bold = true;
                    row++;
                    break;

                // Any other section code gets no total row, so the return value is just the row
                // after its data.
                default:
                    break;
            }
            // Callers should continue writing from this row, because it already allows for any
            // total rows written above.
            return row;
        }

        #endregion Excel Report

    }
}
