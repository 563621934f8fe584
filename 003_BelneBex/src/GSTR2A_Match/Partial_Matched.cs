/*
 * Produces a table named Partial_Matched holding one typed row for each row of an input DataTable.
 * GetExcelDataNew creates the schema with GetPartialMatchTableStructure, then copies values across
 * by column name. It sets Source from FLDFLAG, clears note dates containing 1899, and turns codes
 * into labels, with GetInvoiceTypeFromCode handling the invoice type. Since the class has no
 * fields, each call is independent, and an empty input still yields a table with every column
 * defined.
 */
using BelneBex.Class;
using System;
using System.Data;
using System.Linq;

namespace BelneBex.GSTR2A_Match
{
    class Partial_Matched
    {
        public Partial_Matched()
        {

        }

        /// <summary>
        /// dtAll must contain every column read in the loop, and the output names must match the
        /// schema, or the DataRow indexer throws ArgumentException.
        /// </summary>
        public DataTable GetExcelDataNew(DataTable dtAll)
        {
            DataTable output = GetPartialMatchTableStructure();

            foreach (DataRow item in dtAll.Rows)
            {
                // NewRow gives a detached row with the output columns, and it is only placed in
                // the table by Rows.Add, so input order is preserved.
                DataRow newRow = output.NewRow();

                newRow["Sr_No"] = item["SRNO"].ConvertToString();
                newRow["Invoice_Number"] = item["TAFIELD10"].ConvertToString();  // Invoice_No
                // Only FLDFLAG exactly M becomes MIRACLE, and every other value, including empty,
                // becomes GSTR2A.
                newRow["Source"] = item["FLDFLAG"].ConvertToString() == "M" ? "MIRACLE" : "GSTR2A"; // Source  
                newRow["Invoice_Date"] = item["TAFIELD11"].ConvertToString(); // GSTR_DATE
                newRow["Note_No"] = item["TQT56F03"].ConvertToString(); // NOTE NO
                // Note date text that contains 1899 anywhere is turned into an empty string, and
                // other values pass through as text.
                newRow["Note_Date"] = item["TQT56F02"].ConvertToString().Contains("1899") ? "" : item["TQT56F02"].ConvertToString(); // NOTE DATE
                newRow["Section"] = item["GR03F25"].ConvertToString(); // SECTION
                newRow["Supplier_Name"] = item["MAM01F02"].ConvertToString(); // Supplier Name
                newRow["GSTIN_of_Supplier"] = item["MAM01F05"].ConvertToString(); // GSTIN
                newRow["State_Of_Supply"] = Utilities.GetStateNameWithCode(item["T52F11"].ConvertToString());
                newRow["Supply_Type"] = item["T52F46"].ConvertToString() == "I" ? "INTER" : "INTRA";
                newRow["Invoice_Type"] = GetInvoiceTypeFromCode(item["T52F06"].ConvertToString());
                newRow["Reverse_Charge"] = item["T52F43"].ConvertToString() == "R" ? "Yes" : "No"; // R
                // The rate from T52F18 is kept only when T52F43 is exactly R, the case where
                // Reverse_Charge is Yes. Otherwise it is 0.
                newRow["RC_Rate"] = item["T52F43"].ConvertToString() == "R" ? item["T52F18"] : 0; // Rate of Tax
                // Raw objects go into decimal columns, so each value other than DBNull must
                // convert to decimal, or the assignment throws.
                newRow["Taxable_Value"] = item["T52F13"];
                newRow["IGST_Amount"] = item["T52F19"];
                newRow["CGST_Amount"] = item["T52F17"];
                newRow["SGST_Amount"] = item["T52F15"];
                newRow["Total_Tax"] = item["T52F25"];
                newRow["Invoice_Value"] = item["TAFIELD06"];  // value
                newRow["Return_Filled_By_CP"] = item["RETURN_CP"].ConvertToString();
                newRow["Remark"] = item["GR03F28"].ConvertToString();  //GR03F28
                newRow["Return_Period"] = item["RETURN_PRD"].ConvertToString();
                newRow["GR03F26"] = item["GR03F26"].ConvertToString();
                newRow["FLDFLAG"] = item["FLDFLAG"].ConvertToString();
                output.Rows.Add(newRow);
            }
            return output;
        }

        /// <summary>
        /// The column order defined here is the order of the returned table. Amounts and rates are
        /// decimal and every other column is string.
        /// </summary>
        private DataTable GetPartialMatchTableStructure()
        {
            return new DataTable
            {
                TableName = "Partial_Matched",
                Columns =
                {
                    { "Sr_No",typeof(string) },
                    {"Invoice_Number",typeof(string) },
                    {"Source",typeof(string) },
                    { "Invoice_Date",typeof(string) },
                    {"Note_No",typeof(string) },
                    {"Note_Date",typeof(string) },
                    {"Section",typeof(string) },
                    { "Supplier_Name",typeof(string) },
                    { "GSTIN_of_Supplier",typeof(string) },
                    { "State_Of_Supply",typeof(string) },
                    { "Supply_Type",typeof(string) },
                    { "Invoice_Type",typeof(string) },
                    { "Reverse_Charge",typeof(string) },
                    { "RC_Rate",typeof(decimal) },
                    { "Taxable_Value",typeof(decimal) },
                    { "IGST_Amount",typeof(decimal) },
                    { "CGST_Amount",typeof(decimal) },
                    { "SGST_Amount",typeof(decimal) },
                    { "Total_Tax",typeof(decimal) },
                    { "Invoice_Value",typeof(decimal) },
                    { "Return_Filled_By_CP",typeof(string) },
                    { "Remark",typeof(string) },
                    { "Return_Period",typeof(string) },
                    { "GR03F26",typeof(string) },
                    { "FLDFLAG",typeof(string) }
                }
            };
        }

        /// <summary>
        /// Applies case-sensitive substring tests in order: 7 or F gives SEZ with payment, 8 or 9
        /// gives DEEMED EXP, and then exact S gives SEZ without payment. The empty guard is
        /// required because an empty string is contained in every string, and Contains(null)
        /// throws. Null, empty and other codes return Regular.
        /// </summary>
        private string GetInvoiceTypeFromCode(string code)
        {
            string output = "";
            if (!string.IsNullOrEmpty(code) && "7,F".Contains(code))
            {
                output = "SEZ supplies with payment";
            }
            else if (!string.IsNullOrEmpty(code) && "8,9".Contains(code))
            {
                output = "DEEMED EXP";
            }
            else if (code == "S")
            {
                output = "SEZ supplies without payment";
            }
            else
            {
                output = "Regular";
            }
            return output;
        }
    }
}
