/*
 * Copies source rows into a new six-column table named GXIMPS, which fills A to F of the IMPS
 * sheet from row 3. Place_Of_Supply and HSN are copied as text. The rate, taxable value, IGST and
 * cess are made absolute.
 */
using BelneBex.Class;
using System;
using System.Data;

namespace BelneBex.GANX1
{
    class GXIMPS
    {
        /// <summary>
        /// Returns the empty structured table when the source is null or empty.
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

                    dr["HSN"] = r["HSN"].ConvertToString();
                    

                    // For example, -5000 becomes 5000 in Taxable_Value.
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
        /// Column order here must match the IMPS template's columns A to F.
        /// </summary>
        private DataTable GetStructure()
        {
            return new DataTable()
            {
                TableName = "GXIMPS",
                Columns =
                {

                    {"Place_Of_Supply",typeof(string)},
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
