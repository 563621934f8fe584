/*
 * Copies source rows into a new table named GXREV for the REV sheet. The 13 columns fill A to M
 * from row 3. Seven text fields, including Supply_Type, pass through ConvertToString. The rate and
 * the five amounts are stored as absolute decimals.
 */
using System;
using System.Data;
using BelneBex.Class;

namespace BelneBex.GANX1
{
    class GXREV
    {
        /// <summary>
        /// A null or empty source yields the empty structured table. A source table lacking any
        /// column read below makes the indexer throw.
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
                    dr["Place_Of_Supply"] = r["Place_Of_Supply"].ConvertToString();
                    dr["Differential_of_TaxRate"] = r["Differential_of_TaxRate"].ConvertToString();
                    dr["SupplyCovered_Under_Sec_7"] = r["SupplyCovered_Under_Sec_7"].ConvertToString();
                    // Supply_Type sits between the Sec 7 field and HSN, putting it in column F on
                    // the sheet.
                    dr["Supply_Type"] = r["Supply_Type"].ConvertToString();
                    dr["HSN"] = r["HSN"].ConvertToString();

                    // Math.Abs makes each figure non-negative, so a CGST_Amount of -90 is written
                    // as 90.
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
        /// The order of this list decides the REV sheet columns, so the template and this structure
        /// must change together.
        /// </summary>
        private DataTable GetStructure()
        {
            return new DataTable()
            {
                TableName = "GXREV",
                Columns =
                {

                    { "GSTIN_of_Recipient",typeof(string)},
                    { "Receiver_Name",typeof(string)},
                    { "Place_Of_Supply",typeof(string)},
                    { "Differential_of_TaxRate",typeof(string)},
                    { "SupplyCovered_Under_Sec_7",typeof(string)},
                    {"Supply_Type",typeof(string)},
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
