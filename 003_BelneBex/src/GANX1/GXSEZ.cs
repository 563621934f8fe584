/*
 * Copies every row of a source table into a new typed GXSEZ table built by GetStructure. Text
 * columns go through ConvertToString and amounts through ConvertToDecimal, and the rate, taxable
 * value, IGST and cess are made non-negative with Math.Abs.
 */
using System;
using System.Data;
using BelneBex.Class;

namespace BelneBex.GANX1
{
    internal class GXSEZ
    {
        public DataTable GetExcelData(DataTable dtAll)
        {
            DataTable dt1 = GetStructure();

            // A null or empty input still returns the empty table with all its columns, never
            // null.
            if (dtAll != null && dtAll.Rows.Count > 0)
            {
                foreach (DataRow dr in dtAll.Rows)
                {
                    DataRow dr1 = dt1.NewRow();
                    // Each named source column must exist in dtAll; a missing one makes the
                    // DataRow indexer throw, and nothing here catches it.
                    dr1["GSTIN_of_Recipient"] = dr["GSTIN_of_Recipient"].ConvertToString();
                    dr1["Receiver_Name"] = dr["Receiver_Name"].ConvertToString();
                    dr1["Document_Type"] = dr["Document_Type"].ConvertToString();
                    dr1["Document_Number"] = dr["Document_Number"].ConvertToString();
                    dr1["Document_Date"] = dr["Document_Date"].ConvertToString();
                    // Document_Value is not wrapped in Math.Abs, so -500 stays -500 here, while
                    // the same value in Taxable_Value becomes 500.
                    dr1["Document_Value"] = dr["Document_Value"].ConvertToDecimal();
                    dr1["Place_Of_Supply"] = dr["Place_Of_Supply"].ConvertToString();
                    dr1["GST_Payment_Type"] = dr["GST_Payment_Type"].ConvertToString();
                    dr1["Differential_of_TaxRate"] = dr["Differential_of_TaxRate"].ConvertToString();
                    dr1["Claim_Refund"] = dr["Claim_Refund"].ConvertToString();
                    dr1["HSN"] = dr["HSN"].ConvertToString();
                    dr1["Rate_Of_Tax"] = Math.Abs(dr["Rate_Of_Tax"].ConvertToDecimal());
                    dr1["Taxable_Value"] = Math.Abs(dr["Taxable_Value"].ConvertToDecimal());
                    dr1["IGST_Amount"] = Math.Abs(dr["IGST_Amount"].ConvertToDecimal());
                    dr1["Cess_Amount"] = Math.Abs(dr["Cess_Amount"].ConvertToDecimal());

                    dt1.Rows.Add(dr1);
                }
            }
            return dt1;
        }

        /// <summary>
        /// Builds a fresh table on each call, so separate results share no rows. Its column names
        /// must match the ones GetExcelData writes, or setting dr1 by name throws.
        /// </summary>
        private DataTable GetStructure()
        {
            DataTable dtResult = new DataTable
            {
                TableName = "GXSEZ",
                Columns =
                {
                    {"GSTIN_of_Recipient", typeof (string)},
                    {"Receiver_Name", typeof (string)},
                    {"Document_Type", typeof (string)},
                    {"Document_Number", typeof (string)},
                    {"Document_Date", typeof (string)},
                    {"Document_Value", typeof (decimal)},
                    {"Place_Of_Supply", typeof (string)},
                    {"GST_Payment_Type", typeof (string)},
                    {"Differential_of_TaxRate", typeof (string)},
                    {"Claim_Refund", typeof (string)},
                    {"HSN", typeof (string)},
                    {"Rate_Of_Tax", typeof (decimal)},
                    {"Taxable_Value", typeof (decimal)},
                    {"IGST_Amount", typeof (decimal)},
                    {"Cess_Amount", typeof (decimal)},

                }
            };

            return dtResult;
        }

    }
}
