/*
 * Copies source rows into a new table named GXB2B, the name the exporter looks up for the B2B
 * sheet. The table has a fixed 16-column layout that lands in columns A to P. Text fields go
 * through ConvertToString and Document_Value through ConvertToDecimal, keeping its sign. The rate
 * and the five amount columns are made non-negative with Math.Abs. Every column read must exist in
 * the source table, or the DataRow indexer throws.
 */
using BelneBex.Class;
using System;
using System.Data;

namespace BelneBex.GANX1
{
    class GXB2B
    {
        /// <summary>
        /// A null or empty source still yields the structured, empty table, so the exporter always
        /// receives the expected columns.
        /// </summary>
        public DataTable GetExcelData(DataTable dtAll)
        {
            DataTable dt = GetStructure();
            if (dtAll != null && dtAll.Rows.Count > 0)
            {
                foreach (DataRow r in dtAll.Rows)
                {
                    DataRow dr = dt.NewRow();

                    dr["GSTIN_of_Recipient"] = r["GSTIN_of_Recipient"].ConvertToString();
                    dr["Receiver_Name"] = r["Receiver_Name"].ConvertToString();
                    dr["Document_Type"] = r["Document_Type"].ConvertToString();

                    dr["Document_Number"] = r["Document_Number"].ConvertToString();
                    dr["Document_Date"] = r["Document_Date"].ConvertToString();
                    dr["Document_Value"] = r["Document_Value"].ConvertToDecimal();
                    dr["Place_Of_Supply"] = r["Place_Of_Supply"].ConvertToString();
                    dr["Differential_of_TaxRate"] = r["Differential_of_TaxRate"].ConvertToString();
                    dr["SupplyCovered_Under_Sec_7"] = r["SupplyCovered_Under_Sec_7"].ConvertToString();
                    dr["HSN"] = r["HSN"].ConvertToString();


                    // For example, a source Taxable_Value of -1500.50 is stored as 1500.50, while
                    // a Document_Value of -1500.50 stays negative because it is not wrapped in
                    // Math.Abs.
                    dr["Rate_Of_Tax"] = Math.Abs(r["Rate_Of_Tax"].ConvertToDecimal());
                    dr["Taxable_Value"] = Math.Abs(r["Taxable_Value"].ConvertToDecimal());
                    dr["IGST_Amount"] = Math.Abs(r["IGST_Amount"].ConvertToDecimal());
                    dr["CGST_Amount"] = Math.Abs(r["CGST_Amount"].ConvertToDecimal());
                    dr["SGST_Amount"] = Math.Abs(r["SGST_Amount"].ConvertToDecimal());
                    dr["Cess_Amount"] = Math.Abs(r["Cess_Amount"].ConvertToDecimal());

                    dt.Rows.Add(dr);
                }
            }
            return dt;
        }

        /// <summary>
        /// Column order here is the cell order on the sheet. Inserting or reordering a column
        /// shifts every later value by one cell to the right.
        /// </summary>
        private DataTable GetStructure()
        {
            return new DataTable()
            {
                TableName = "GXB2B",
                Columns =
                {

                    {"GSTIN_of_Recipient",typeof(string)},
                    { "Receiver_Name",typeof(string)},
                    { "Document_Type",typeof(string)},
                    { "Document_Number",typeof(string)},
                    { "Document_Date",typeof(string)},
                    { "Document_Value",typeof(decimal)},
                    { "Place_Of_Supply",typeof(string)},
                    { "Differential_of_TaxRate",typeof(string)},
                    { "SupplyCovered_Under_Sec_7",typeof(string)},
                    {"HSN",typeof(string)},
                    { "Rate_Of_Tax",typeof(decimal)},
                    {"Taxable_Value",typeof(decimal)},
                    {"IGST_Amount",typeof(decimal)},
                    {"CGST_Amount",typeof(decimal)},
                    {"SGST_Amount",typeof(decimal)},
                    {"Cess_Amount",typeof(decimal)}
                }
            };
        }
    }
}
