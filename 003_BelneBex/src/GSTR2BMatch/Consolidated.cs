/*
 * Builds the consolidated report table from a DataTable of raw rows. GetExcelDataNew makes an
 * empty table with a fixed schema and copies each input row into it. Along the way it turns
 * single-letter codes into readable labels through small lookup helpers, while amounts pass
 * through unchanged. No state lives between calls, so each call returns a new table. The input
 * must hold every source column the mapping reads.
 */
using BelneBex.Class;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace BelneBex.GSTR2BMatch
{
    class Consolidated
    {
        public Consolidated()
        {
        }

        /// <summary>
        /// Any source column missing from dtAll makes the DataRow indexer throw. An empty input
        /// gives an empty table that still has the full schema.
        /// </summary>
        public DataTable GetExcelDataNew(DataTable dtAll)
        {
            DataTable dt = GetConsolidatedTableStructure();
            foreach (DataRow dr in dtAll.Rows)
            {
                DataRow row = dt.NewRow();
                row["Sr_No"] = dr["SRNO"].ConvertToString();
                row["Invoice_Number"] = dr["TAFIELD10"].ConvertToString();
                row["Vou_Number"] = dr["Tat41fvno"].ConvertToString();
                // FLDFLAG "M" marks a row as MIRACLE. Any other value, including empty, gives
                // GSTR2B. The same flag picks which column supplies the supplier name.
                row["Source"] = dr["FLDFLAG"].ConvertToString() == "M" ? "MIRACLE" : "GSTR2B";
                row["Invoice_Date"] = dr["TAFIELD11"].FormatDateString("dd/MM/yyyy");
                row["Note_No"] = dr["TQT56F03"].ConvertToString();
                row["Note_Date"] = dr["TQT56F02"].FormatDateString("dd/MM/yyyy");
                row["Section"] = dr["GR03F25"].ConvertToString();
                row["Supplier_Name"] = dr["FLDFLAG"].ConvertToString() == "M" ? dr["MAM01F02"].ConvertToString() : dr["GR03F40"].ConvertToString();
                row["GSTIN_of_Supplier"] = dr["MAM01F05"].ConvertToString();
                row["State_Of_Supply"] = Utilities.GetStateNameWithCode(dr["T52F11"].ConvertToString());
                // Only "I" gives INTER. Every other value, empty included, falls to INTRA.
                row["Supply_Type"] = dr["T52F46"].ConvertToString() == "I" ? "INTER" : "INTRA";
                row["Invoice_Type"] = GetInvoiceTypeFromCode(dr["T52F06"].ConvertToString());
                row["Reverse_Charge"] = dr["T52F43"].ConvertToString() == "R" ? "Yes" : "No";
                // The rate is kept only for reverse-charge rows. The int 0 used otherwise is
                // converted to the decimal column type when assigned.
                row["RC_Rate"] = dr["T52F43"].ConvertToString() == "R" ? dr["T52F18"] : 0;
                // Amount fields are copied as raw objects, so each value must convert to decimal
                // or the assignment throws.
                row["Taxable_Value"] = dr["T52F13"];
                row["IGST_Amount"] = dr["T52F19"];
                row["CGST_Amount"] = dr["T52F17"];
                row["SGST_Amount"] = dr["T52F15"];
                row["Cess_Amount"] = dr["T52F39"];
                row["Total_Tax"] = dr["T52F25"];
                row["Invoice_Value"] = dr["TAFIELD06"];
                row["Approved"] = dr["APPROVED"].ConvertToString();
                row["Status"] = dr["STATUS"].ConvertToString();
                row["Return_Filled_By_CP"] = dr["RETURN_CP"].ConvertToString();
                row["Remark"] = dr["GR03F28"].ConvertToString();
                row["Type"] = GetTypeFromCode(dr["GSTR2FLG"].ConvertToString());
                row["Return_Period"] = dr["RETURN_PRD"].ConvertToString();
                row["Gstr1_5Period"] = dr["GR03F33"].ConvertToString();
                row["Gstr1_Filling_Date"] = dr["GR03F34"].FormatDateString("dd/MM/yyyy");
                // Only "Y" becomes "Yes". Anything else leaves an empty string rather than "No".
                row["ITC_Availibility"] = dr["GR03F35"].ConvertToString() == "Y" ? "Yes" : "";
                row["Reason"] = dr["GR03F20"].ConvertToString();
                row["Applicable_Percent_of_TaxRate"] = dr["GR03F36"].ConvertToString();
                row["Source2"] = dr["GR03F37"].ConvertToString();
                row["IRN"] = dr["GR03F38"].ConvertToString();
                row["IRN_Date"] = dr["GR03F39"].FormatDateString("dd/MM/yyyy");
                // These three raw code columns are copied alongside their decoded forms.
                row["GR03F26"] = dr["GR03F26"].ConvertToString();
                row["FLDFLAG"] = dr["FLDFLAG"].ConvertToString();
                row["GSTR2Flg"] = dr["GSTR2Flg"].ConvertToString();
                dt.Rows.Add(row);
            }
            return dt;
        }

        /// <summary>
        /// The column order here sets the report layout. The amount columns are decimal and the
        /// dates are already formatted strings.
        /// </summary>
        private DataTable GetConsolidatedTableStructure()
        {
            DataTable dt = new DataTable
            { TableName = "Consolidated",
                Columns =
                {
                    { "Sr_No",typeof(string) },
                    { "Invoice_Number",typeof(string) },
                    { "Vou_Number", typeof(string) },
                    { "Source",typeof(string) }, 
                    { "Invoice_Date",typeof(string) }, 
                    { "Note_No",typeof(string) }, 
                    { "Note_Date",typeof(string) },
                    { "Section",typeof(string) },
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
                    { "Cess_Amount",typeof(decimal) }, 
                    { "Total_Tax",typeof(decimal) }, 
                    { "Invoice_Value",typeof(decimal) }, 
                    { "Approved",typeof(string) }, 
                    { "Status",typeof(string) },
                    { "Return_Filled_By_CP",typeof(string) }, 
                    { "Remark",typeof(string) }, 
                    { "Type",typeof(string) }, 
                    { "Return_Period",typeof(string) }, 
                    { "Gstr1_5Period",typeof(string) }, 
                    { "Gstr1_Filling_Date",typeof(string) }, 
                    { "ITC_Availibility",typeof(string) }, 
                    { "Reason",typeof(string) }, 
                    { "Applicable_Percent_of_TaxRate",typeof(string) }, 
                    { "Source2",typeof(string) }, 
                    { "IRN",typeof(string) }, 
                    { "IRN_Date",typeof(string) }, 
                    { "GR03F26",typeof(string) }, 
                    { "FLDFLAG",typeof(string) }, 
                    { "GSTR2Flg",typeof(string) }
                } 
            };
            return dt;
        }

        /// <summary>
        /// The codes are tested against a literal with a substring check, so "7" or "F" gives SEZ
        /// with payment and "8" or "9" gives DEEMED EXP. The null or empty guard matters because
        /// Contains throws on null and matches an empty string, which would send empty codes into
        /// the first branch. An empty or unknown code ends as Regular.
        /// </summary>
        private string GetInvoiceTypeFromCode(string code)
        {
            string Type = "";
            if (!string.IsNullOrEmpty(code) && "7,F".Contains(code))
            {
                Type = "SEZ supplies with payment";
            }
            else if (!string.IsNullOrEmpty(code) && "8,9".Contains(code))
            {
                Type = "DEEMED EXP";
            }
            else if (code == "S")
            {
                Type = "SEZ supplies without payment";
            }
            else
            {
                Type = "Regular";
            }
            return Type;
        }

        /// <summary>
        /// Four codes have labels. Anything else, including null or empty, is reported as "Miracle
        /// Only", for example "X" becomes "Miracle Only".
        /// </summary>
        private string GetTypeFromCode(string code)
        {
            string Type = "";
            switch (code)
            {
                case "M":
                    Type = "Matched";
                    break;
                case "S":
                    Type = "Mismatched";
                    break;
                case "P":
                    Type = "Partial Matched";
                    break;
                case "N":
                    Type = "GSTR2B Only";
                    break;
                default:
                    Type = "Miracle Only";
                    break;
            }
            return Type;
        }
    }
}
