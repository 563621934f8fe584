 /*
  * Writes a table of matched invoice rows onto an Excel worksheet through EPPlus, one row per
  * DataRow starting at row 3, then appends three bold summary rows under the amount columns. Each
  * data row lays 35 fields into columns 1 to 35, with the seven amounts in columns 18 to 24 (R to
  * X). The totals pass then reads those amount cells back from the sheet in row pairs: the first
  * row of each pair feeds the "Miracle" totals and the second feeds the "GSTR 2B" totals. A final
  * row holds Excel formulas that subtract the second totals row from the first.
  */
 using BelneBex.Class;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using OfficeOpenXml.Table.PivotTable;
using System;
using System.Drawing;

namespace BelneBex.GSTR2BMatch
{
    partial class GSTR2BMatchExportManager
    {



        #region MatchGSTR2B  

      
        /// <summary>
        /// Fills the data rows and then builds the summary from the cells it has just written, so
        /// the summary sees exactly what the rows hold. The column numbers in the loop and in the
        /// totals pass must stay in step: adding or moving a column before column 18 shifts the
        /// amounts away from R to X and breaks the totals and formulas.
        /// </summary>
        private void MatchExcelFill(System.Data.DataTable dtMatch, ExcelWorksheet worksheet)
        {
           
            // Data starts at row 3, and rows 1 and 2 are left untouched here. rowindex keeps
            // moving down, so after the loop it points at the first free row, where the summary
            // goes.
            int rowindex = 3;
            // Keeps the first data row so the totals pass can start there after rowindex has moved
            // on.
            int rowindex_total = rowindex;
            int c = 0;

            foreach (System.Data.DataRow dr in dtMatch.Rows)
            {
                // The row is fetched before its cells are filled so that the whole row can be
                // restyled below when the flag asks for it.
                OfficeOpenXml.ExcelRow excelRow = worksheet.Row(rowindex);



                c = 1;
                // A serial number of "0" is shown as a blank cell instead of 0.
                worksheet.Cells[rowindex, c].Value = dr["Sr_No"].ConvertToString() == "0" ? "" : dr["Sr_No"].ConvertToString();
                c = c + 1;
                worksheet.Cells[rowindex, c].Value = dr["Itc_Status"].ConvertToString();
                c = c + 1;
                worksheet.Cells[rowindex, c].Value = dr["Itc_Ret_Period"].ConvertToString();
                c = c + 1;
                worksheet.Cells[rowindex, c].Value = dr["Invoice_Number"].ConvertToString();
                c = c + 1;
                worksheet.Cells[rowindex, c].Value = dr["Vou_Number"].ConvertToString();
                c = c + 1;
                worksheet.Cells[rowindex, c].Value = dr["Source"].ConvertToString();
                c = c + 1;
                worksheet.Cells[rowindex, c].Value = dr["Invoice_Date"].ConvertToString();
                c = c + 1;
                worksheet.Cells[rowindex, c].Value = dr["Note_No"].ConvertToString();
                c = c + 1;
                worksheet.Cells[rowindex, c].Value = dr["Note_Date"].ConvertToString();
                c = c + 1;
                worksheet.Cells[rowindex, c].Value = dr["Section"].ConvertToString();
                c = c + 1;
                worksheet.Cells[rowindex, c].Value = dr["Supplier_Name"].ConvertToString();
                c = c + 1;
                worksheet.Cells[rowindex, c].Value = dr["GSTIN_of_Supplier"].ConvertToString();
                c = c + 1;
                worksheet.Cells[rowindex, c].Value = dr["State_Of_Supply"].ConvertToString();
                c = c + 1;
                worksheet.Cells[rowindex, c].Value = dr["Supply_Type"].ConvertToString();
                c = c + 1;
                worksheet.Cells[rowindex, c].Value = dr["Invoice_Type"].ConvertToString();
                c = c + 1;
                worksheet.Cells[rowindex, c].Value = dr["Reverse_Charge"].ConvertToString();
                c = c + 1;
                // Only the exact text "0" is blanked. Any other value is stored as the raw column
                // object, not as a string, so Excel can keep it as a number.
                worksheet.Cells[rowindex, c].Value = dr["RC_Rate"].ToString() == "0" ? "" : dr["RC_Rate"];
                c = c + 1;
                // Columns 18 to 24 (R to X) take the raw values with no string conversion, so they
                // stay numeric for the sums below and for the difference formulas.
                worksheet.Cells[rowindex, c].Value = dr["Taxable_Value"];
                c = c + 1;
                worksheet.Cells[rowindex, c].Value = dr["IGST_Amount"];
                c = c + 1;
                worksheet.Cells[rowindex, c].Value = dr["CGST_Amount"];
                c = c + 1;
                worksheet.Cells[rowindex, c].Value = dr["SGST_Amount"];
                c = c + 1;
                worksheet.Cells[rowindex, c].Value = dr["Cess_Amount"];
                c = c + 1;
                worksheet.Cells[rowindex, c].Value = dr["Total_Tax"];
                c = c + 1;
                worksheet.Cells[rowindex, c].Value = dr["Invoice_Value"];
                c = c + 1;
                worksheet.Cells[rowindex, c].Value = dr["Return_Filled_By_CP"].ConvertToString();
                c = c + 1;
                worksheet.Cells[rowindex, c].Value = dr["Remark"].ConvertToString();
                c = c + 1;
                worksheet.Cells[rowindex, c].Value = dr["Return_Period"].ConvertToString();
                c = c + 1;
                worksheet.Cells[rowindex, c].Value = dr["Gstr1_5Period"].ConvertToString();
                c = c + 1;
                worksheet.Cells[rowindex, c].Value = dr["Gstr1_Filling_Date"].ConvertToString();
                c = c + 1;
                worksheet.Cells[rowindex, c].Value = dr["ITC_Availibility"].ConvertToString();
                c = c + 1;
                worksheet.Cells[rowindex, c].Value = dr["Reason"].ConvertToString();
                c = c + 1;
                worksheet.Cells[rowindex, c].Value = dr["Applicable_Percent_of_TaxRate"].ConvertToString();
                c = c + 1;
                worksheet.Cells[rowindex, c].Value = dr["Source2"].ConvertToString();
                c = c + 1;
                worksheet.Cells[rowindex, c].Value = dr["IRN"].ConvertToString();
                c = c + 1;
                // This is column 35, the last one written for each row.
                worksheet.Cells[rowindex, c].Value = dr["IRN_Date"].ConvertToString();



                // The flag is trimmed and compared exactly, so "G" with surrounding spaces still
                // matches, but a lower-case "g" does not. Flagged rows get a dark green font
                // across the whole row. Other rows keep the default colour.
                if (dr["FLDFLAG"].ToString().Trim().Equals("G"))
                {
                    excelRow.Style.Font.Color.SetColor(Color.FromArgb(0, 128, 0)); ;   // dark green
                }

                // After the last row, rowindex equals 3 plus the row count. For example, 4 rows
                // fill rows 3 to 6 and leave rowindex at 7.
                rowindex = rowindex + 1;

            }

            // Two sets of seven running sums: the plain names collect the first row of each pair
            // and the "_1" names collect the second row.
            decimal Taxable_Value;
            decimal IGST_Amount;
            decimal CGST_Amount;
            decimal SGST_Amount;
            decimal Cess_Amount;
            decimal Total_Tax;
            decimal Invoice_Value;

            decimal Taxable_Value_1;
            decimal IGST_Amount_1;
            decimal CGST_Amount_1;
            decimal SGST_Amount_1;
            decimal Cess_Amount_1;
            decimal Total_Tax_1;
            decimal Invoice_Value_1;


            Taxable_Value = 0;
            IGST_Amount = 0;
            CGST_Amount = 0;
            SGST_Amount = 0;
            Cess_Amount = 0;
            Total_Tax = 0;
            Invoice_Value = 0;

            Taxable_Value_1 = 0;
            IGST_Amount_1 = 0;
            CGST_Amount_1 = 0;
            SGST_Amount_1 = 0;
            Cess_Amount_1 = 0;
            Total_Tax_1 = 0;
            Invoice_Value_1 = 0;
            // The loop steps two rows at a time and stops before rowindex - 1, so it only takes
            // complete pairs. With 4 rows (rowindex 7), i is 3 and then 5, which pairs rows 3 with
            // 4 and 5 with 6. With 3 rows (rowindex 6), only i = 3 runs, so row 5 is left out of
            // both sums. With no rows (rowindex 3), the loop does not run and every sum stays 0.
            for (int i = rowindex_total; i < rowindex - 1; i = i + 2)
            {
                // Values are read back from the sheet instead of the DataTable. Convert.ToDecimal
                // returns 0 for an empty (null) cell.
                Taxable_Value = Taxable_Value + Convert.ToDecimal(worksheet.Cells[i, 18].Value);

                Taxable_Value_1 = Taxable_Value_1 + Convert.ToDecimal(worksheet.Cells[i + 1, 18].Value);
              
                IGST_Amount = IGST_Amount + Convert.ToDecimal(worksheet.Cells[i, 19].Value);
                
                IGST_Amount_1 = IGST_Amount_1 + Convert.ToDecimal(worksheet.Cells[i + 1, 19].Value);

                CGST_Amount = CGST_Amount + Convert.ToDecimal(worksheet.Cells[i, 20].Value);
               
                CGST_Amount_1 = CGST_Amount_1 + Convert.ToDecimal(worksheet.Cells[i + 1, 20].Value);

                SGST_Amount = SGST_Amount + Convert.ToDecimal(worksheet.Cells[i, 21].Value);
                
                SGST_Amount_1 = SGST_Amount_1 + Convert.ToDecimal(worksheet.Cells[i + 1, 21].Value);

                Cess_Amount = Cess_Amount + Convert.ToDecimal(worksheet.Cells[i, 22].Value);
               
                Cess_Amount_1 = Cess_Amount_1 + Convert.ToDecimal(worksheet.Cells[i + 1, 22].Value);

                Total_Tax = Total_Tax + Convert.ToDecimal(worksheet.Cells[i, 23].Value);

                Total_Tax_1 = Total_Tax_1 + Convert.ToDecimal(worksheet.Cells[i + 1, 23].Value);

                Invoice_Value = Invoice_Value + Convert.ToDecimal(worksheet.Cells[i, 24].Value);

                Invoice_Value_1 = Invoice_Value_1 + Convert.ToDecimal(worksheet.Cells[i + 1, 24].Value);
            }

            // The label is merged over columns 16 and 17 (P:Q), just left of the amount columns it
            // describes. This first summary row lies directly below the last data row.
            worksheet.Cells[rowindex, 16, rowindex, 17].Merge = true;
            worksheet.Cells[rowindex, 16, rowindex, 17].Value = "Matched - Miracle Total";
            worksheet.Cells[rowindex, 16, rowindex, 17].Style.Font.Bold = true;
            // Each column's total sits under its own amount column, in bold, to match the label.
            worksheet.Cells[rowindex, 18].Value = Taxable_Value.ConvertToDecimal();
            worksheet.Cells[rowindex, 18].Style.Font.Bold = true;
            worksheet.Cells[rowindex, 19].Value = IGST_Amount.ConvertToDecimal();
            worksheet.Cells[rowindex, 19].Style.Font.Bold = true;
            worksheet.Cells[rowindex, 20].Value = CGST_Amount.ConvertToDecimal();
            worksheet.Cells[rowindex, 20].Style.Font.Bold = true;
            worksheet.Cells[rowindex, 21].Value = SGST_Amount.ConvertToDecimal();
            worksheet.Cells[rowindex, 21].Style.Font.Bold = true;
            worksheet.Cells[rowindex, 22].Value = Cess_Amount.ConvertToDecimal();
            worksheet.Cells[rowindex, 22].Style.Font.Bold = true;
            worksheet.Cells[rowindex, 23].Value = Total_Tax.ConvertToDecimal();
            worksheet.Cells[rowindex, 23].Style.Font.Bold = true;
            worksheet.Cells[rowindex, 24].Value = Invoice_Value.ConvertToDecimal();
            worksheet.Cells[rowindex, 24].Style.Font.Bold = true;
            // Moves down to the second summary row, which holds the sums taken from the second row
            // of each pair.
            rowindex = rowindex + 1;
            worksheet.Cells[rowindex, 16, rowindex, 17].Merge = true;
            worksheet.Cells[rowindex, 16, rowindex, 17].Value = "Matched - GSTR 2B Total";
            worksheet.Cells[rowindex, 16, rowindex, 17].Style.Font.Bold = true;
            worksheet.Cells[rowindex, 18].Value = Taxable_Value_1.ConvertToDecimal();
            worksheet.Cells[rowindex, 18].Style.Font.Bold = true;
            worksheet.Cells[rowindex, 19].Value = IGST_Amount_1.ConvertToDecimal();
            worksheet.Cells[rowindex, 19].Style.Font.Bold = true;
            worksheet.Cells[rowindex, 20].Value = CGST_Amount_1.ConvertToDecimal();
            worksheet.Cells[rowindex, 20].Style.Font.Bold = true;
            worksheet.Cells[rowindex, 21].Value = SGST_Amount_1.ConvertToDecimal();
            worksheet.Cells[rowindex, 21].Style.Font.Bold = true;
            worksheet.Cells[rowindex, 22].Value = Cess_Amount_1.ConvertToDecimal();
            worksheet.Cells[rowindex, 22].Style.Font.Bold = true;
            worksheet.Cells[rowindex, 23].Value = Total_Tax_1.ConvertToDecimal();
            worksheet.Cells[rowindex, 23].Style.Font.Bold = true;
            worksheet.Cells[rowindex, 24].Value = Invoice_Value_1.ConvertToDecimal();
            worksheet.Cells[rowindex, 24].Style.Font.Bold = true;
            rowindex = rowindex + 1;
            // The third row holds no stored numbers, only formulas. Excel works out the
            // differences when the workbook is opened, so they stay correct if someone edits a
            // total by hand.
            worksheet.Cells[rowindex, 16, rowindex, 17].Merge = true;
            worksheet.Cells[rowindex, 16, rowindex, 17].Value = "Matched - Difference";
            worksheet.Cells[rowindex, 16, rowindex, 17].Style.Font.Bold = true;
            // rowindex - 2 is the first totals row and rowindex - 1 is the second. With 4 data
            // rows, the totals sit in rows 7 and 8, and this cell in row 9 becomes "R7-R8". The
            // letters R to X must match the numeric columns 18 to 24 used above.
            worksheet.Cells[rowindex, 18].Formula = "R" + (rowindex - 2).ToString() + "-R" + (rowindex - 1).ToString();
            worksheet.Cells[rowindex, 18].Style.Font.Bold = true;
            worksheet.Cells[rowindex, 19].Formula = "S" + (rowindex - 2).ToString() + "-S" + (rowindex - 1).ToString();
            worksheet.Cells[rowindex, 19].Style.Font.Bold = true;
            worksheet.Cells[rowindex, 20].Formula = "T" + (rowindex - 2).ToString() + "-T" + (rowindex - 1).ToString();
            worksheet.Cells[rowindex, 20].Style.Font.Bold = true;
            worksheet.Cells[rowindex, 21].Formula = "U" + (rowindex - 2).ToString() + "-U" + (rowindex - 1).ToString();
            worksheet.Cells[rowindex, 21].Style.Font.Bold = true;
            worksheet.Cells[rowindex, 22].Formula = "V" + (rowindex - 2).ToString() + "-V" + (rowindex - 1).ToString();
            worksheet.Cells[rowindex, 22].Style.Font.Bold = true;
            worksheet.Cells[rowindex, 23].Formula = "W" + (rowindex - 2).ToString() + "-W" + (rowindex - 1).ToString();
            worksheet.Cells[rowindex, 23].Style.Font.Bold = true;
            worksheet.Cells[rowindex, 24].Formula = "X" + (rowindex - 2).ToString() + "-X" + (rowindex - 1).ToString();
            worksheet.Cells[rowindex, 24].Style.Font.Bold = true;
            // rowindex now points at the row below the summary block.
            rowindex = rowindex + 1;
        }
        #endregion
    }
}
