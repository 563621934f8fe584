/*
 * Copies source rows into a new table named GXDE for the DE sheet. The 17-column layout fills
 * columns A to Q starting at A3. It follows the same layout as the B2B table, with a Claim_Refund
 * text column added before HSN. Text fields go through ConvertToString and Document_Value keeps
 * its sign. The rate and the amount columns are made absolute.
 */
using BelneBex.Class;
using System;
using System.Data;

namespace BelneBex.GANX1
{
    class GXDE
    {
        /// <summary>
        /// A null or empty source returns the empty structured table. Any column read below that is
        /// missing from the source makes the indexer throw.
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
                    // Claim_Refund is copied as text and lands in column J, which moves HSN and
                    // every later column one cell right compared with the B2B layout.
                    dr["Claim_Refund"] = r["Claim_Refund"].ConvertToString();
                    dr["HSN"] = r["HSN"].ConvertToString();


                    // A negative tax figure is stored by magnitude, so -250 becomes 250.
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
        /// The position of each column here decides its sheet column, so this list must stay
        /// aligned with the DE template.
        /// </summary>
        private DataTable GetStructure()
        {
            return new DataTable()
            {
                TableName = "GXDE",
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
                     { "Claim_Refund",typeof(string)},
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
