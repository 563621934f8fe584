/*
 * Reshapes the rows of a source table, whose columns carry coded names, into a GSTR_2BOnly table
 * with readable column names. It produces one output row per input row, in the same order.
 * GetExcelDataNew copies most fields through the ConvertToString and FormatDateString extensions,
 * turns single-letter codes into words, and maps the invoice type code through
 * GetInvoiceTypeFromCode. Dates come out as text and amounts as decimal. No exception is caught,
 * so a missing source column or a value that cannot convert to decimal stops the whole conversion.
 */
using System;
using System.Data;
using System.Linq;
using BelneBex.Class;

namespace BelneBex.GSTR2BMatch
{
    class GSTR_2BOnly
    {
        public DataTable GetExcelDataNew(DataTable dtAll)
        {

            // The result table is built empty first, so an empty dtAll returns an empty table with
            // all columns, and a null dtAll throws.
            DataTable dtRes = Get2B_OnlyTableStructure();
            foreach (DataRow dr in dtAll.Rows)
            {
                var drRes  = dtRes.NewRow();
                drRes["Sr_No"] = dr["SRNO"].ConvertToString();
                drRes["Invoice_Number"] = dr["TAFIELD10"].ConvertToString();
                drRes["Vou_Number"] = dr["Tat41fvno"].ConvertToString();
                drRes["Invoice_Date"] = dr["TAFIELD11"].FormatDateString("dd/MM/yyyy");
                drRes["Note_No"] = dr["TQT56F03"].ConvertToString();
                drRes["Note_Date"] = dr["TQT56F02"].FormatDateString("dd/MM/yyyy");
                drRes["Section"] = dr["GR03F25"].ConvertToString();
                drRes["Supplier_Name"] = dr["GR03F40"].ConvertToString();
                drRes["GSTIN_of_Supplier"] = dr["MAM01F05"].ConvertToString();
                drRes["State_Of_Supply"] = Utilities.GetStateNameWithCode(dr["T52F11"].ConvertToString());
				drRes["Supply_Type"] = dr["T52F46"].ConvertToString() == "I" ? "INTER" : "INTRA";
                drRes["Invoice_Type"] = GetInvoiceTypeFromCode(dr["T52F06"].ConvertToString());
                // T52F43 equal to R drives two columns: Reverse_Charge becomes Yes and RC_Rate
                // copies T52F18. Otherwise Reverse_Charge is No and the rate is 0.
                drRes["Reverse_Charge"] = dr["T52F43"].ConvertToString() == "R" ? "Yes" : "No";
                // The typed column stores the integer 0 as decimal 0.
                drRes["RC_Rate"] = dr["T52F43"].ConvertToString() == "R" ? dr["T52F18"] : 0;
                // Amounts are copied raw. The decimal columns convert them on assignment, accept
                // DBNull, and throw if a value cannot be converted.
                drRes["Taxable_Value"] = dr["T52F13"];
                drRes["IGST_Amount"] = dr["T52F19"];
                drRes["CGST_Amount"] = dr["T52F17"];
                drRes["SGST_Amount"] = dr["T52F15"];
                drRes["Cess_Amount"] = dr["T52F39"];
                drRes["Total_Tax"] = dr["T52F25"];
                drRes["Invoice_Value"] = dr["TAFIELD06"];
                drRes["Return_Filled_By_CP"] = dr["RETURN_CP"].ConvertToString();
                drRes["Return_Period"] = dr["RETURN_PRD"].ConvertToString();
                drRes["Gstr1_5Period"] = dr["GR03F33"].ConvertToString();
                drRes["Gstr1_Filling_Date"] =dr["GR03F34"].FormatDateString("dd/MM/yyyy");
                // Any value other than Y, including a blank, is reported as No.
                drRes["ITC_Availibility"] = dr["GR03F35"].ConvertToString() == "Y" ? "Yes" : "No";
                drRes["Reason"] = dr["GR03F20"].ConvertToString();
                drRes["Applicable_Percent_of_TaxRate"] = dr["GR03F36"].ConvertToString();
                drRes["Source"] = dr["GR03F37"].ConvertToString();
                drRes["IRN"] = dr["GR03F38"].ConvertToString();
                drRes["IRN_Date"] = dr["GR03F39"].FormatDateString("dd/MM/yyyy");
                // GR03F26 and FLDFLAG keep their source names and values, unlike the renamed
                // columns above.
                drRes["GR03F26"] = dr["GR03F26"].ConvertToString();
                drRes["FLDFLAG"] = dr["FLDFLAG"].ConvertToString();
                dtRes.Rows.Add(drRes);
            }
            return dtRes;
        }

        /// <summary>
        /// All date columns are typed string so they can hold the formatted text, while the money
        /// and rate columns are decimal.
        /// </summary>
        private DataTable Get2B_OnlyTableStructure()
        {
            return new DataTable()
            {
                TableName = "GSTR_2BOnly",
                Columns =
                    {
                        {"Sr_No", typeof (string)},
                        {"Invoice_Number", typeof (string)},
                        {"Vou_Number",typeof(string)},
                        {"Invoice_Date",typeof(string)},
                        {"Note_No",typeof(string)},
                        {"Note_Date",typeof(string) },
                        {"Section",typeof(string)},
                        {"Supplier_Name",typeof(string)},
                        {"GSTIN_of_Supplier",typeof(string)},
                        {"State_Of_Supply",typeof(string)},
                        {"Supply_Type",typeof(string)},
                        {"Invoice_Type",typeof(string)},
                        {"Reverse_Charge",typeof(string) },
                        {"RC_Rate",typeof(decimal)},
                        {"Taxable_Value",typeof(decimal)},
                        {"IGST_Amount",typeof(decimal)},
                        {"CGST_Amount",typeof(decimal)},
                        {"SGST_Amount",typeof(decimal)},
                        {"Cess_Amount",typeof(decimal)},
                        {"Total_Tax",typeof(decimal)},
                        {"Invoice_Value",typeof(decimal)},
                        {"Return_Filled_By_CP",typeof(string) },
                        {"Return_Period",typeof(string)},
                        {"Gstr1_5Period",typeof(string)},
                        {"Gstr1_Filling_Date",typeof(string)},
                        {"ITC_Availibility",typeof(string)},
                        {"Reason",typeof(string)},
                        {"Applicable_Percent_of_TaxRate",typeof(string)},
                        {"Source",typeof(string)},
                        {"IRN",typeof(string)},
                        {"IRN_Date",typeof(string)},
                        {"GR03F26",typeof(string)},
                        {"FLDFLAG",typeof(string)},
                    }
            };
        }

        /// <summary>
        /// The lookup is case-sensitive. 7 or F gives SEZ supplies with payment, 8 or 9 gives
        /// DEEMED EXP, and S gives SEZ supplies without payment. Anything else, including null,
        /// empty or lowercase f, falls through to Regular.
        /// </summary>
        private string GetInvoiceTypeFromCode(string code)
        {
            // Every branch assigns res, so the empty initial value is never returned.
            string res = "";
            if(new[] { "7", "F" }.Contains(code))
            {
                res = "SEZ supplies with payment";
            }else if(new[] { "8", "9" }.Contains(code))
            {
                res = "DEEMED EXP";
            }else if(code=="S")
            {
                res = "SEZ supplies without payment";

            }
            else
            {
                res = "Regular";
            }
            return res;
        }
    }
}
