/*
 * Writes mismatched invoice records from a DataTable into an Excel worksheet, one row per record
 * starting at row 3, and colours the font of rows or cells according to each record's flag and
 * reason codes. After the data rows it reads the amount columns back from the sheet and sums
 * alternate rows into two sets of totals. It writes those totals as two bold summary rows, then
 * adds a difference row whose cells are Excel formulas subtracting the second total from the
 * first. Everything goes to the worksheet passed in, and nothing is returned.
 */
using BelneBex.Class;
using OfficeOpenXml;
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace BelneBex.GSTR2BMatch
{
    internal partial class GSTR2BMatchExportManager
    {
        /// <summary>
        /// Fills columns 1 to 33 for each DataRow, so the table must contain every column name read
        /// below; the amount columns 16 to 22 are the ones totalled afterwards.
        /// </summary>
        private void MisMatchedExcelFill(DataTable dtMisMatched, ExcelWorksheet worksheet)
        {
            // Data starts at row 3; rows 1 and 2 are not written by this method.
            int k = 3;
            // Keeps the first data row, because k moves past the data and the totals loop needs to
            // know where to start.
            int l = k;
            int j;
            foreach (DataRow dr in dtMisMatched.Rows)
            {
                // Takes the row handle before k advances so that the blue colouring below applies
                // to the whole record row.
                var row = worksheet.Row(k);
                j = 1;
                // A serial number of "0" is shown as an empty cell instead of a zero.
                worksheet.Cells[k, j].Value = dr["Sr_No"].ToString() == "0" ? "" : dr["Sr_No"].ConvertToString();
                j = j + 1;
                worksheet.Cells[k, j].Value = dr["Invoice_Number"].ConvertToString();
                j = j + 1;
                worksheet.Cells[k, j].Value = dr["Vou_Number"].ConvertToString();
                j = j + 1;
                worksheet.Cells[k, j].Value = dr["Source"].ConvertToString();
                j = j + 1;
                worksheet.Cells[k, j].Value = dr["Invoice_Date"].ConvertToString();
                j = j + 1;
                worksheet.Cells[k, j].Value = dr["Note_No"].ConvertToString();
                j = j + 1;
                worksheet.Cells[k, j].Value = dr["Note_Date"].ConvertToString();
                j = j + 1;
                worksheet.Cells[k, j].Value = dr["Section"].ConvertToString();
                j = j + 1;
                worksheet.Cells[k, j].Value = dr["Supplier_Name"].ConvertToString();
                j = j + 1;
                worksheet.Cells[k, j].Value = dr["GSTIN_of_Supplier"].ConvertToString();
                j = j + 1;
                worksheet.Cells[k, j].Value = dr["State_Of_Supply"].ConvertToString();
                j = j + 1;
                worksheet.Cells[k, j].Value = dr["Supply_Type"].ConvertToString();
                j = j + 1;
                worksheet.Cells[k, j].Value = dr["Invoice_Type"].ConvertToString();
                j = j + 1;
                worksheet.Cells[k, j].Value = dr["Reverse_Charge"].ConvertToString();
                j = j + 1;
                // A zero RC_Rate becomes an empty string; any other value is stored as the raw
                // column object rather than as text.
                worksheet.Cells[k, j].Value = dr["RC_Rate"].ToString() == "0" ? "" : dr["RC_Rate"];
                j = j + 1;
                // Amounts are stored as raw objects, not strings, so they can be read back as
                // numbers for the totals and used by the difference formulas in columns P to V.
                worksheet.Cells[k, j].Value = dr["Taxable_Value"];
                j = j + 1;
                worksheet.Cells[k, j].Value = dr["IGST_Amount"];
                j = j + 1;
                worksheet.Cells[k, j].Value = dr["CGST_Amount"];
                j = j + 1;
                worksheet.Cells[k, j].Value = dr["SGST_Amount"];
                j = j + 1;
                worksheet.Cells[k, j].Value = dr["Cess_Amount"];
                j = j + 1;
                worksheet.Cells[k, j].Value = dr["Total_Tax"];
                j = j + 1;
                worksheet.Cells[k, j].Value = dr["Invoice_Value"];
                j = j + 1;
                worksheet.Cells[k, j].Value = dr["Return_Filled_By_CP"].ConvertToString();
                j = j + 1;
                worksheet.Cells[k, j].Value = dr["Remark"].ConvertToString();
                j = j + 1;
                worksheet.Cells[k, j].Value = dr["Return_Period"].ConvertToString();
                j = j + 1;
                worksheet.Cells[k, j].Value = dr["Gstr1_5Period"].ConvertToString();
                j = j + 1;
                worksheet.Cells[k, j].Value = dr["Gstr1_Filling_Date"].ConvertToString();
                j = j + 1;
                worksheet.Cells[k, j].Value = dr["ITC_Availibility"].ConvertToString();
                j = j + 1;
                worksheet.Cells[k, j].Value = dr["Reason"].ConvertToString();
                j = j + 1;
                worksheet.Cells[k, j].Value = dr["Applicable_Percent_of_TaxRate"].ConvertToString();
                j = j + 1;
                worksheet.Cells[k, j].Value = dr["Source2"].ConvertToString();
                j = j + 1;
                worksheet.Cells[k, j].Value = dr["IRN"].ConvertToString();
                j = j + 1;
                worksheet.Cells[k, j].Value = dr["IRN_Date"].ConvertToString();

                // GR03F26 holds letter codes; each letter it contains marks one field as
                // mismatched, and several letters can appear together.
                string reason = dr["GR03F26"].ConvertToString();
                string fldFlag = dr["FLDFLAG"].ToString().Trim();
                // Flag "G" colours the font of the whole row blue, regardless of the reason codes.
                if (fldFlag.Equals("G"))
                {
                    row.Style.Font.Color.SetColor(Color.FromArgb(0, 0, 255));
                }
                if (fldFlag.Equals("M"))
                {
                    if (reason.Contains("A"))
                    {
                        worksheet.Cells[k, 21].Style.Font.Color.SetColor(Color.FromArgb(255, 0, 0));
                    }
                    if (reason.Contains("B"))
                    {
                        worksheet.Cells[k, 16].Style.Font.Color.SetColor(Color.FromArgb(255, 0, 0));
                    }
                    if (reason.Contains("C"))
                    {
                        worksheet.Cells[k, 17].Style.Font.Color.SetColor(Color.FromArgb(255, 0, 0));
                    }
                    if (reason.Contains("D"))
                    {
                        worksheet.Cells[k, 18].Style.Font.Color.SetColor(Color.FromArgb(255, 0, 0));
                    }
                    if (reason.Contains("E"))
                    {
                        worksheet.Cells[k, 19].Style.Font.Color.SetColor(Color.FromArgb(255, 0, 0));
                    }
                    if (reason.Contains("G"))
                    {
                        worksheet.Cells[k, 5].Style.Font.Color.SetColor(Color.FromArgb(255, 0, 0));
                    }
                    if (reason.Contains("H"))
                    {
                        worksheet.Cells[k, 14].Style.Font.Color.SetColor(Color.FromArgb(255, 0, 0));
                    }
                    if (reason.Contains("I"))
                    {
                        worksheet.Cells[k, 11].Style.Font.Color.SetColor(Color.FromArgb(255, 0, 0));
                    }
                }
                // After the last record, k is one past the final data row, which is 3 plus the
                // number of records.
                k = k + 1;
            }

            // The first set of totals collects rows l, l+2, l+4 and so on, and the set ending in 2
            // collects the row just after each of those.
            decimal taxableValue = 0;
            decimal iGSTAmount = 0;
            decimal cGSTAmount = 0;
            decimal sGSTAmount = 0;
            decimal cessAmount = 0;
            decimal totalTax = 0;
            decimal invoiceValue = 0;
            decimal taxableValue2 = 0;
            decimal iGSTAmount2 = 0;
            decimal cGSTAmount2 = 0;
            decimal sGSTAmount2 = 0;
            decimal cessAmount2 = 0;
            decimal totalTax2 = 0;
            decimal invoiceValue2 = 0;

            // Steps through the rows two at a time, adding row i to the first set and row i+1 to
            // the second. With four records, for example, rows 3 to 6 are filled and k is 7, so i
            // takes the values 3 and 5: rows 3 and 5 feed the first set and rows 4 and 6 feed the
            // second. With an odd count the last row has no partner and is added to neither set.
            // With no records the loop does not run and every total stays zero.
            for (int i = l; i < (k - 1); i = i + 2)
            {
                // The values are read back from the cells just written rather than from the
                // DataTable; Convert.ToDecimal turns a null cell value into 0.
                taxableValue = taxableValue + Convert.ToDecimal(worksheet.Cells[i, 16].Value);
                taxableValue2 = taxableValue2 + Convert.ToDecimal(worksheet.Cells[i + 1, 16].Value);
                iGSTAmount = iGSTAmount + Convert.ToDecimal(worksheet.Cells[i, 17].Value);
                iGSTAmount2 = iGSTAmount2 + Convert.ToDecimal(worksheet.Cells[i + 1, 17].Value);
                cGSTAmount = cGSTAmount + Convert.ToDecimal(worksheet.Cells[i, 18].Value);
                cGSTAmount2 = cGSTAmount2 + Convert.ToDecimal(worksheet.Cells[i + 1, 18].Value);
                sGSTAmount = sGSTAmount + Convert.ToDecimal(worksheet.Cells[i, 19].Value);
                sGSTAmount2 = sGSTAmount2 + Convert.ToDecimal(worksheet.Cells[i + 1, 19].Value);
                cessAmount = cessAmount + Convert.ToDecimal(worksheet.Cells[i, 20].Value);
                cessAmount2 = cessAmount2 + Convert.ToDecimal(worksheet.Cells[i + 1, 20].Value);
                totalTax = totalTax + Convert.ToDecimal(worksheet.Cells[i, 21].Value);
                totalTax2 = totalTax2 + Convert.ToDecimal(worksheet.Cells[i + 1, 21].Value);
                invoiceValue = invoiceValue + Convert.ToDecimal(worksheet.Cells[i, 22].Value);
                invoiceValue2 = invoiceValue2 + Convert.ToDecimal(worksheet.Cells[i + 1, 22].Value);
            }

            // The label sits in merged columns 14 and 15, directly left of the amount columns it
            // sums.
            worksheet.Cells[k, 14, k, 15].Merge = true;
            worksheet.Cells[k, 14, k, 15].Value = "Mismatched - Miracle Total";
            worksheet.Cells[k, 14, k, 15].Style.Font.Bold = true;

            // Each total is written as a value under its own amount column, 16 to 22.
            worksheet.Cells[k, 16].Value = taxableValue.ConvertToDecimal();
            worksheet.Cells[k, 16].Style.Font.Bold = true;
            worksheet.Cells[k, 17].Value = iGSTAmount.ConvertToDecimal();
            worksheet.Cells[k, 17].Style.Font.Bold = true;
            worksheet.Cells[k, 18].Value = cGSTAmount.ConvertToDecimal();
            worksheet.Cells[k, 18].Style.Font.Bold = true;
            worksheet.Cells[k, 19].Value = sGSTAmount.ConvertToDecimal();
            worksheet.Cells[k, 19].Style.Font.Bold = true;
            worksheet.Cells[k, 20].Value = cessAmount.ConvertToDecimal();
            worksheet.Cells[k, 20].Style.Font.Bold = true;
            worksheet.Cells[k, 21].Value = totalTax.ConvertToDecimal();
            worksheet.Cells[k, 21].Style.Font.Bold = true;
            worksheet.Cells[k, 22].Value = invoiceValue.ConvertToDecimal();
            worksheet.Cells[k, 22].Style.Font.Bold = true;
            // Moves down one row so the second set of totals sits directly below the first; the
            // difference formulas depend on this spacing.
            k = k + 1;

            // The second summary row holds the totals gathered from the i+1 rows.
            worksheet.Cells[k, 14, k, 15].Merge = true;
            worksheet.Cells[k, 14, k, 15].Value = "Mismatched - GSTR 2B Total";
            worksheet.Cells[k, 14, k, 15].Style.Font.Bold = true;

            worksheet.Cells[k, 16].Value = taxableValue2.ConvertToDecimal();
            worksheet.Cells[k, 16].Style.Font.Bold = true;
            worksheet.Cells[k, 17].Value = iGSTAmount2.ConvertToDecimal();
            worksheet.Cells[k, 17].Style.Font.Bold = true;
            worksheet.Cells[k, 18].Value = cGSTAmount2.ConvertToDecimal();
            worksheet.Cells[k, 18].Style.Font.Bold = true;
            worksheet.Cells[k, 19].Value = sGSTAmount2.ConvertToDecimal();
            worksheet.Cells[k, 19].Style.Font.Bold = true;
            worksheet.Cells[k, 20].Value = cessAmount2.ConvertToDecimal();
            worksheet.Cells[k, 20].Style.Font.Bold = true;
            worksheet.Cells[k, 21].Value = totalTax2.ConvertToDecimal();
            worksheet.Cells[k, 21].Style.Font.Bold = true;
            worksheet.Cells[k, 22].Value = invoiceValue2.ConvertToDecimal();
            worksheet.Cells[k, 22].Style.Font.Bold = true;
            k = k + 1;

            // The difference row is written directly below the two total rows.
            worksheet.Cells[k, 14, k, 15].Merge = true;
            worksheet.Cells[k, 14, k, 15].Value = "Mismatched - Difference";
            worksheet.Cells[k, 14, k, 15].Style.Font.Bold = true;

            // Refers to the two rows above by relative position. For example, with totals in rows
            // 7 and 8 this row is 9 and the formula is "P7-P8": the first total minus the second,
            // recalculated by Excel when the file is opened.
            worksheet.Cells[k, 16].Formula = "P" + (k - 2).ToString() + "-P" + (k - 1).ToString();
            worksheet.Cells[k, 16].Style.Font.Bold = true;

            worksheet.Cells[k, 17].Formula = "Q" + (k - 2).ToString() + "-Q" + (k - 1).ToString();
            worksheet.Cells[k, 17].Style.Font.Bold = true;

            worksheet.Cells[k, 18].Formula = "R" + (k - 2).ToString() + "-R" + (k - 1).ToString();
            worksheet.Cells[k, 18].Style.Font.Bold = true;

            worksheet.Cells[k, 19].Formula = "S" + (k - 2).ToString() + "-S" + (k - 1).ToString();
            worksheet.Cells[k, 19].Style.Font.Bold = true;

            worksheet.Cells[k, 20].Formula = "T" + (k - 2).ToString() + "-T" + (k - 1).ToString();
            worksheet.Cells[k, 20].Style.Font.Bold = true;

            worksheet.Cells[k, 21].Formula = "U" + (k - 2).ToString() + "-U" + (k - 1).ToString();
            worksheet.Cells[k, 21].Style.Font.Bold = true;

            // Column V is column 22, Invoice_Value; the letters P to V line up with columns 16 to
            // 22, so these formulas must change together with the numeric column indexes.
            worksheet.Cells[k, 22].Formula = "V" + (k - 2).ToString() + "-V" + (k - 1).ToString();
            worksheet.Cells[k, 22].Style.Font.Bold = true;

            k = k + 1;
        }
    }
}
