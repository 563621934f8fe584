/*
 * Writes GSTR-2B reconciliation results into EPPlus worksheets. Two methods copy each row of a
 * DataTable into consecutive sheet rows, starting at row 3 and leaving rows 1 and 2 untouched.
 * Each field goes into a fixed column, so the order of statements sets the column layout. A third
 * method groups rows by a match flag and writes a merged, bold, red heading row before each
 * non-empty group. It passes the row writing and the next free row number to CompactExcelFillRows.
 */
using BelneBex.Class;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;
using DataTable = System.Data.DataTable;

namespace BelneBex.GSTR2BMatch
{
    internal partial class GSTR2BMatchExportManager
    {
        #region Private Method

        /// <summary>
        /// Fills 28 columns, A to AB, with one sheet row per DataRow; an empty table writes
        /// nothing.
        /// </summary>
        private void MiracleOnlyExcelFill(DataTable dtMiracleOnly, ExcelWorksheet worksheet)
        {
            // Data begins on row 3, and each DataRow moves it down by exactly one row, so the
            // third DataRow lands on row 5.
            int currentRow = 3;
            int i;
            foreach (DataRow r in dtMiracleOnly.Rows)
            {
                worksheet.Row(currentRow);
                // The column index is reset for each row, and every later i++ moves one column
                // right. Inserting or removing a statement therefore shifts every column after it.
                i = 1;
                // A serial number whose text is "0" is written as an empty string, so that cell
                // stays blank instead of showing 0.
                worksheet.Cells[currentRow, i].Value = r["Sr_No"].ConvertToString()=="0"?"": r["Sr_No"].ConvertToString();
                i++; worksheet.Cells[currentRow, i].Value = r["Invoice_Number"].ConvertToString();
                i++; worksheet.Cells[currentRow, i].Value = r["Vou_Number"].ConvertToString();
                i++; worksheet.Cells[currentRow, i].Value = r["Invoice_Date"].ConvertToString();
                i++; worksheet.Cells[currentRow, i].Value = r["Note_No"].ConvertToString();
                i++; worksheet.Cells[currentRow, i].Value = r["Note_Date"].ConvertToString();
                i++; worksheet.Cells[currentRow, i].Value = r["Section"].ConvertToString();
                i++; worksheet.Cells[currentRow, i].Value = r["Supplier_Name"].ConvertToString();
                i++; worksheet.Cells[currentRow, i].Value = r["GSTIN_of_Supplier"].ConvertToString();
                i++; worksheet.Cells[currentRow, i].Value = r["State_Of_Supply"].ConvertToString();
                i++; worksheet.Cells[currentRow, i].Value = r["Supply_Type"].ConvertToString();
                i++; worksheet.Cells[currentRow, i].Value = r["Invoice_Type"].ConvertToString();
                i++; worksheet.Cells[currentRow, i].Value = r["Reverse_Charge"].ConvertToString();
                // Only a value whose text is exactly "0" is blanked. Anything else, including text
                // such as 0.00, is written as the original object rather than as a string.
                i++; worksheet.Cells[currentRow, i].Value = r["RC_Rate"].ToString() == "0" ? "" : r["RC_Rate"];
                // Amount fields are passed as raw objects, not converted text, so each cell keeps
                // the value's own type instead of a string.
                i++; worksheet.Cells[currentRow, i].Value = r["Taxable_Value"];
                i++; worksheet.Cells[currentRow, i].Value = r["IGST_Amount"];
                i++; worksheet.Cells[currentRow, i].Value = r["CGST_Amount"];
                i++; worksheet.Cells[currentRow, i].Value = r["SGST_Amount"];
                i++; worksheet.Cells[currentRow, i].Value = r["Cess_Amount"];
                i++; worksheet.Cells[currentRow, i].Value = r["Total_Tax"];
                i++; worksheet.Cells[currentRow, i].Value = r["Invoice_Value"];
                // From here on the source and filing fields are written as text in columns 22 to
                // 28.
                i++; worksheet.Cells[currentRow, i].Value = r["Gstr1_5Period"].ConvertToString();
                i++; worksheet.Cells[currentRow, i].Value = r["Gstr1_Filling_Date"].ConvertToString();
                i++; worksheet.Cells[currentRow, i].Value = r["ITC_Availibility"].ConvertToString();
                i++; worksheet.Cells[currentRow, i].Value = r["Applicable_Percent_of_TaxRate"].ConvertToString();
                i++; worksheet.Cells[currentRow, i].Value = r["Source"].ConvertToString();
                i++; worksheet.Cells[currentRow, i].Value = r["IRN"].ConvertToString();
                i++; worksheet.Cells[currentRow, i].Value = r["IRN_Date"].ConvertToString();
                currentRow++;
            }




        }
        /// <summary>
        /// Uses the same first 21 columns as the Miracle-only sheet, then fills 31 columns in all.
        /// Return_Filled_By_CP and Return_Period come before the filing fields, and Reason follows
        /// ITC_Availibility, so columns after 21 do not line up with the other sheet.
        /// </summary>
        private void Gstr2BOnlyExcelFill(DataTable dt2B, ExcelWorksheet worksheet)
        {
            int currentRow = 3;
            int i;
            foreach (DataRow r in dt2B.Rows)
            {
                worksheet.Row(currentRow);
                i = 1;                
                worksheet.Cells[currentRow, i].Value = r["Sr_No"].ConvertToString()=="0"?"":r["Sr_No"].ConvertToString();
                i++; worksheet.Cells[currentRow, i].Value = r["Invoice_Number"].ConvertToString();
                i++; worksheet.Cells[currentRow, i].Value = r["Vou_Number"].ConvertToString();
                i++; worksheet.Cells[currentRow, i].Value = r["Invoice_Date"].ConvertToString();
                i++; worksheet.Cells[currentRow, i].Value = r["Note_No"].ConvertToString();
                i++; worksheet.Cells[currentRow, i].Value = r["Note_Date"].ConvertToString();
                i++; worksheet.Cells[currentRow, i].Value = r["Section"].ConvertToString();
                i++; worksheet.Cells[currentRow, i].Value = r["Supplier_Name"].ConvertToString();
                i++; worksheet.Cells[currentRow, i].Value = r["GSTIN_of_Supplier"].ConvertToString();
                i++; worksheet.Cells[currentRow, i].Value = r["State_Of_Supply"].ConvertToString();
                i++; worksheet.Cells[currentRow, i].Value = r["Supply_Type"].ConvertToString();
                i++; worksheet.Cells[currentRow, i].Value = r["Invoice_Type"].ConvertToString();
                i++; worksheet.Cells[currentRow, i].Value = r["Reverse_Charge"].ConvertToString();
                i++; worksheet.Cells[currentRow, i].Value = r["RC_Rate"].ToString() == "0" ? "" : r["RC_Rate"];
                i++; worksheet.Cells[currentRow, i].Value = r["Taxable_Value"];
                i++; worksheet.Cells[currentRow, i].Value = r["IGST_Amount"];
                i++; worksheet.Cells[currentRow, i].Value = r["CGST_Amount"];
                i++; worksheet.Cells[currentRow, i].Value = r["SGST_Amount"];
                i++; worksheet.Cells[currentRow, i].Value = r["Cess_Amount"];
                i++; worksheet.Cells[currentRow, i].Value = r["Total_Tax"];
                i++; worksheet.Cells[currentRow, i].Value = r["Invoice_Value"];

                // Columns 22 and 23 are extra to this sheet, which pushes Gstr1_5Period to column
                // 24.
                i++; worksheet.Cells[currentRow, i].Value = r["Return_Filled_By_CP"].ConvertToString();
                i++; worksheet.Cells[currentRow, i].Value = r["Return_Period"].ConvertToString();
                i++; worksheet.Cells[currentRow, i].Value = r["Gstr1_5Period"].ConvertToString();
                i++; worksheet.Cells[currentRow, i].Value = r["Gstr1_Filling_Date"].ConvertToString();
                i++; worksheet.Cells[currentRow, i].Value = r["ITC_Availibility"].ConvertToString();
                // Reason sits in column 27, between the ITC availability and the applicable tax
                // rate.
                i++; worksheet.Cells[currentRow, i].Value = r["Reason"].ConvertToString();
                i++; worksheet.Cells[currentRow, i].Value = r["Applicable_Percent_of_TaxRate"].ConvertToString();
                i++; worksheet.Cells[currentRow, i].Value = r["Source"].ConvertToString();
                i++; worksheet.Cells[currentRow, i].Value = r["IRN"].ConvertToString();
                i++; worksheet.Cells[currentRow, i].Value = r["IRN_Date"].ConvertToString();
                currentRow++;
            }
        }
        /// <summary>
        /// Writes the compact sheet as sections, one per flag value, each with its own heading row
        /// followed by the rows that CompactExcelFillRows writes.
        /// </summary>
        private void CompactExcelFill(DataTable dtCompact, ExcelWorksheet worksheet)
        {
            int currentRow = 3;
            // The array order sets the section order on the sheet: Matched, Mismatched, Partial,
            // Miracle only, then GSTR 2B only. Rows carrying any other flag value never appear.
            string[] sflag = new string[] { "M", "S", "P", "U", "N" };

            foreach (string item in sflag)
            {
                // Builds a DataTable.Select filter by concatenating one of the fixed flag letters,
                // for example GSTR2Flg='M'.
                DataRow[] r = dtCompact.Select("GSTR2Flg='" + item + "'");
                // An empty group is skipped entirely, so no heading is written for a flag that has
                // no rows.
                if (r.Length > 0)
                {
                    // The heading spans columns 1 to 18, A to R, as one merged cell, and the label
                    // is set on that merged range.
                    worksheet.Cells[currentRow, 1, currentRow, 18].Merge = true;
                    switch (item)
                    {
                        case "M":
                            worksheet.Cells[currentRow, 1, currentRow, 18].Value = "Matched";
                            break;
                        case "S":
                            worksheet.Cells[currentRow, 1, currentRow, 18].Value = "Mismatched";
                            break;
                        case "P":
                            worksheet.Cells[currentRow, 1, currentRow, 18].Value = "Partial Matched";
                            break;
                        case "U":
                            worksheet.Cells[currentRow, 1, currentRow, 18].Value = "Miracle Only (Not in GSTR 2B)";
                            break;
                        case "N":
                            worksheet.Cells[currentRow, 1, currentRow, 18].Value = "GSTR 2B Only(Not in Miracle)";
                            break;
                        default:
                            break;
                    }
                    // Bold red font marks the heading row apart from the data rows below it.
                    worksheet.Cells[currentRow, 1, currentRow, 18].Style.Font.Bold = true;
                    worksheet.Cells[currentRow, 1, currentRow, 18].Style.Font.Color.SetColor(Color.Red);
                    // The heading takes one row, so the group's data starts on the next row.
                    currentRow += 1;
                    // The row number returned by the helper becomes the start for the next group.
                    // If it returns 6 after the Matched rows, the Mismatched heading goes on row
                    // 6.
                    currentRow = CompactExcelFillRows(r, item, currentRow, worksheet);
                }
            }
          
        }

        #endregion
    }
}
