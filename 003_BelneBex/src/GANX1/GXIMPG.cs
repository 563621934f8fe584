/*
 * Copies source rows into a new table named GXIMPG for the IMPG sheet. The ten columns fill A to J
 * from row 3. Bill_of_Entry_Value is converted to decimal and keeps its sign. The rate, taxable
 * value, IGST and cess are stored as absolute values.
 */
using BelneBex.Class;
using System;
using System.Data;

namespace BelneBex.GANX1
{
    class GXIMPG
    {
        /// <summary>
        /// Returns the empty structured table for a null or empty source. Any missing source column
        /// makes the indexer throw.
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

                    dr["Port_Code"] = r["Port_Code"].ConvertToString();
                    dr["Bill_of_Entry_Number"] = r["Bill_of_Entry_Number"].ConvertToString();
                    dr["Bill_of_Entry_Date"] = r["Bill_of_Entry_Date"].ConvertToString();
                    dr["Bill_of_Entry_Value"] = r["Bill_of_Entry_Value"].ConvertToDecimal();
                    dr["HSN"] = r["HSN"].ConvertToString();


                    // A value of -42.5 becomes 42.5 here, while Bill_of_Entry_Value above is not
                    // made absolute.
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
        /// The order of this list fixes where each value lands on the IMPG sheet.
        /// </summary>
        private DataTable GetStructure()
        {
            return new DataTable()
            {
                TableName = "GXIMPG",
                Columns =
                {

                    { "Document_Type",typeof(string)},

                    { "Port_Code",typeof(string)},
                    { "Bill_of_Entry_Number",typeof(string)},
                    { "Bill_of_Entry_Date",typeof(string)},
                    { "Bill_of_Entry_Value",typeof(decimal)},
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
