/*
 * Copies source rows into a new table named GXB2C, which fills the B2C sheet from A3 across
 * columns A to I. The three text fields pass through ConvertToString. The rate and the four amount
 * columns are stored as absolute decimals.
 */
using System;
using System.Data;
using BelneBex.Class;

namespace BelneBex.GANX1
{
    class GXB2C
    {
        /// <summary>
        /// Returns the empty structured table when the source is null or has no rows. A source
        /// table lacking any column read below makes the indexer throw.
        /// </summary>
        public DataTable GetExcelData(DataTable dtAll)
        {
            DataTable dt = GetStructure();
            if (dtAll != null && dtAll.Rows.Count > 0)
            {
                foreach (DataRow r in dtAll.Rows)
                {
                    DataRow dr = dt.NewRow();

                    dr["Place_Of_Supply"] = r["Place_Of_Supply"].ConvertToString();
                    dr["Differential_of_TaxRate"] = r["Differential_of_TaxRate"].ConvertToString();
                    dr["SupplyCovered_Under_Sec_7"] = r["SupplyCovered_Under_Sec_7"].ConvertToString();

                    // Math.Abs turns, for example, a rate of -18 into 18, so the sheet shows only
                    // non-negative figures.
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
        /// This order, from Place_Of_Supply through Cess_Amount, must match the template's B2C
        /// columns, because cells are written by position.
        /// </summary>
        private DataTable GetStructure()
        {
            return new DataTable()
            {
                TableName = "GXB2C",
                Columns =
                {
                    {"Place_Of_Supply",typeof(string)},
                    { "Differential_of_TaxRate",typeof(string)},
                    { "SupplyCovered_Under_Sec_7",typeof(string)},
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
