/*
 * Copies source rows into a new table named GXIMPGSEZ for the IMPGSEZ sheet. The 13 columns fill A
 * to M from row 3. It extends the IMPG layout with recipient GSTIN and name at the front and
 * Place_Of_Supply before HSN. Bill_of_Entry_Value keeps its sign, while the rate, taxable value,
 * IGST and cess are made absolute.
 */
using System;
using System.Data;
using BelneBex.Class;

namespace BelneBex.GANX1
{
    class GXIMPGSEZ
    {
        /// <summary>
        /// A null or empty source still returns the structured table, with no rows.
        /// </summary>
        public DataTable GetExcelData(DataTable dtAll)
        {
            DataTable dt = GetStructure();
            if (dtAll != null && dtAll.Rows.Count > 0)
            {
                foreach (DataRow r in dtAll.Rows)
                {
                    DataRow dr = dt.NewRow();

                    // The two recipient columns come first, so Document_Type lands in column C
                    // rather than in column A as it does in the IMPG layout.
                    dr["GSTIN_of_Recipient"] = r["GSTIN_of_Recipient"].ConvertToString();
                    dr["Receiver_Name"] = r["Receiver_Name"].ConvertToString();
                    dr["Document_Type"] = r["Document_Type"].ConvertToString();

                    dr["Port_Code"] = r["Port_Code"].ConvertToString();
                    dr["Bill_of_Entry_Number"] = r["Bill_of_Entry_Number"].ConvertToString();
                    dr["Bill_of_Entry_Date"] = r["Bill_of_Entry_Date"].ConvertToString();
                    dr["Bill_of_Entry_Value"] = r["Bill_of_Entry_Value"].ConvertToDecimal();
                    dr["Place_Of_Supply"] = r["Place_Of_Supply"].ConvertToString();
                    dr["HSN"] = r["HSN"].ConvertToString();

                    // The tax figures are stored by magnitude, so -18 becomes 18.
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
        /// Sheet columns follow this order exactly. Blank lines inside the list add no columns.
        /// </summary>
        private DataTable GetStructure()
        {
            return new DataTable()
            {
                TableName = "GXIMPGSEZ",
                Columns =
                {

                    { "GSTIN_of_Recipient",typeof(string)},
                    { "Receiver_Name",typeof(string)},
                    { "Document_Type",typeof(string)},

                    { "Port_Code",typeof(string)},
                    { "Bill_of_Entry_Number",typeof(string)},
                    { "Bill_of_Entry_Date",typeof(string)},
                    { "Bill_of_Entry_Value",typeof(decimal)},
                    {"Place_Of_Supply",typeof(string)},
                    { "HSN",typeof(string)},


                    { "Rate_Of_Tax",typeof(decimal)},
                    { "Taxable_Value",typeof(decimal)},
                    {"IGST_Amount",typeof(decimal)},

                    {"Cess_Amount",typeof(decimal)}
                }
            };
        }
    }
}
