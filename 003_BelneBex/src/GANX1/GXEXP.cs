/*
 * Copies source rows into a new table named GXEXP for the EXP sheet. The 13-column layout fills A
 * to M from row 3, and it carries no CGST or SGST columns. Text fields pass through
 * ConvertToString and Document_Value keeps its sign. The rate, taxable value, IGST and cess are
 * made absolute.
 */
using BelneBex.Class;
using System;
using System.Data;

namespace BelneBex.GANX1
{
    class GXEXP
    {
        /// <summary>
        /// A null or empty source yields the empty structured table. Every column read must exist
        /// in the source table.
        /// </summary>
        public DataTable GetExcelData(DataTable dtAll)
        {
            DataTable dt = GetStructure();
            if (dtAll != null && dtAll.Rows.Count > 0)
            {
                foreach (DataRow r in dtAll.Rows)
                {
                    DataRow dr = dt.NewRow();
                    dr["Document_Type"] = r["Document_Type"].ConvertToString();

                    dr["Document_Number"] = r["Document_Number"].ConvertToString();
                    dr["Document_Date"] = r["Document_Date"].ConvertToString();
                    dr["Document_Value"] = r["Document_Value"].ConvertToDecimal();
                    dr["Export_Type"] = r["Export_Type"].ConvertToString();
                    dr["Port_Code"] = r["Port_Code"].ConvertToString();
                    dr["Shipping_Bill_Number"] = r["Shipping_Bill_Number"].ConvertToString();
                    dr["Shipping_Bill_Date"] = r["Shipping_Bill_Date"].ConvertToString();
                    dr["HSN"] = r["HSN"].ConvertToString();


                    // Only these four numeric columns use Math.Abs, so a Taxable_Value of -900 is
                    // written as 900.
                    dr["Rate_Of_Tax"] = Math.Abs(r["Rate_Of_Tax"].ConvertToDecimal());
                    dr["Taxable_Value"] = Math.Abs(r["Taxable_Value"].ConvertToDecimal());
                    dr["IGST_Amount"] = Math.Abs(r["IGST_Amount"].ConvertToDecimal());
                    dr["Cess_Amount"] = Math.Abs(r["Cess_Amount"].ConvertToDecimal());

                    dt.Rows.Add(dr);
                }
            }
            return dt;
        }

        /// <summary>
        /// Column positions here map one-to-one onto the EXP sheet's columns A to M.
        /// </summary>
        private DataTable GetStructure()
        {
            return new DataTable()
            {
                TableName = "GXEXP",
                Columns =
                {

                    { "Document_Type",typeof(string)},
                    { "Document_Number",typeof(string)},
                    { "Document_Date",typeof(string)},
                    { "Document_Value",typeof(decimal)},
                    { "Export_Type",typeof(string)},
                    { "Port_Code",typeof(string)},
                    { "Shipping_Bill_Number",typeof(string)},
                    { "Shipping_Bill_Date",typeof(string)},
                    {"HSN",typeof(string)},
                    { "Rate_Of_Tax",typeof(decimal)},
                    {"Taxable_Value",typeof(decimal)},
                    {"IGST_Amount",typeof(decimal)},
                    {"Cess_Amount",typeof(decimal)}
                }
            };
        }
    }
}
