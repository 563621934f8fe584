/*
 * Turns each row of a source DataTable into a row of a new table named "Consolidated", with fixed
 * readable column names and the rows kept in source order. GetExcelDataNew builds the empty schema
 * from GetConsolidatedTableStructure, then copies the fields one row at a time. Along the way it
 * turns single-letter codes into labels through GetInvoiceTypeFromCode, GetTypeFromCode and
 * Utilities.GetStateNameWithCode. Nothing is kept between calls, so every call returns a new
 * table.
 */
using BelneBex.Class;
using System;
using System.Data;

namespace BelneBex.GSTR2A_Match
{
    class Consolidated
    {
        public Consolidated()
        {

        }

        /// <summary>
        /// The source table must hold every column read below, because DataRow's string indexer
        /// throws when a column name is absent. An empty source gives an empty table that still has
        /// the full schema.
        /// </summary>
        public DataTable GetExcelDataNew(DataTable dtAll)
        {
            dynamic dtConsolidated = GetConsolidatedTableStructure();

            foreach (DataRow drr in dtAll.Rows)
            {
                dynamic dr = dtConsolidated.NewRow();

                dr["Sr_No"] = drr["SRNO"].ConvertToString();
                dr["Invoice_Number"] = drr["TAFIELD10"].ConvertToString();
                dr["Source"] = drr["FLDFLAG"].ConvertToString() == "M" ? "MIRACLE" : "GSTR2A"; //-- M = MIRACLE, otherwise GSTR2A
                dr["Invoice_Date"] = drr["TAFIELD11"].ConvertToString();
                dr["Note_No"] = drr["TQT56F03"].ConvertToString();
                // Any date text containing "1899" is written as an empty string, so that date
                // shows blank.
                dr["Note_Date"] = drr["TQT56F02"].ConvertToString().Contains("1899") ? "" : drr["TQT56F02"].ConvertToString();
                dr["Section"] = drr["GR03F25"].ConvertToString();
                dr["Supplier_Name"] = drr["MAM01F02"].ConvertToString();
                dr["GSTIN_of_Supplier"] = drr["MAM01F05"].ConvertToString();
                dr["State_Of_Supply"] = Utilities.GetStateNameWithCode(drr["T52F11"].ConvertToString());

                // Only "I" gives INTER; any other value, including an empty one, falls to INTRA.
                dr["Supply_Type"] = drr["T52F46"].ConvertToString() == "I" ? "INTER" : "INTRA";
                dr["Invoice_Type"] = GetInvoiceTypeFromCode(drr["T52F06"].ConvertToString());
                dr["Reverse_Charge"] = drr["T52F43"].ConvertToString() == "R" ? "Yes" : "No";
                // The rate is copied only for reverse-charge rows, and other rows get 0. The
                // target columns are decimal, so a source value that cannot convert to decimal
                // makes the assignment throw.
                dr["RC_Rate"] = drr["T52F43"].ConvertToString() == "R" ? drr["T52F18"] : 0;
                dr["Taxable_Value"] = drr["T52F13"];
                dr["IGST_Amount"] = drr["T52F19"];
                dr["CGST_Amount"] = drr["T52F17"];
                dr["SGST_Amount"] = drr["T52F15"];
                dr["Total_Tax"] = drr["T52F25"];
                dr["Invoice_Value"] = drr["TAFIELD06"];
                dr["Approved"] = drr["APPROVED"].ConvertToString();
                dr["Status"] = drr["STATUS"].ConvertToString();
                dr["Return_Filled_By_CP"] = drr["RETURN_CP"].ConvertToString();
                dr["Remark"] = drr["GR03F28"].ConvertToString();

                dr["Type"] = GetTypeFromCode(drr["GSTR2FLG"].ConvertToString());
                dr["Return_Period"] = drr["RETURN_PRD"].ConvertToString();
                // GR03F26 and FLDFLAG are also kept under their raw names, so the raw flag stays
                // beside the Source label built from it.
                dr["GR03F26"] = drr["GR03F26"].ConvertToString();
                dr["FLDFLAG"] = drr["FLDFLAG"].ConvertToString();

                dtConsolidated.Rows.Add(dr);
            }

            return dtConsolidated;
        }

        private DataTable GetConsolidatedTableStructure()
        {
            // The order listed here sets the column order of the returned table. The seven rate
            // and amount columns, RC_Rate through Invoice_Value, are decimal and all the rest are
            // string.
            return new DataTable("Consolidated")
            {
                Columns =
                {
                    { "Sr_No",typeof (string)},
                    { "Invoice_Number",typeof (string)},
                    { "Source",typeof (string)},
                    { "Invoice_Date",typeof (string)},
                    { "Note_No",typeof (string)},
                    { "Note_Date",typeof (string)},
                    { "Section",typeof (string)},
                    { "Supplier_Name",typeof (string)},
                    { "GSTIN_of_Supplier",typeof (string)},
                    { "State_Of_Supply",typeof (string)},
                    { "Supply_Type",typeof (string)},
                    { "Invoice_Type",typeof (string)},
                    { "Reverse_Charge",typeof (string)},
                    { "RC_Rate",typeof (decimal)},
                    { "Taxable_Value",typeof (decimal)},
                    { "IGST_Amount",typeof (decimal)},
                    { "CGST_Amount",typeof (decimal)},
                    { "SGST_Amount",typeof (decimal)},
                    { "Total_Tax",typeof (decimal)},
                    { "Invoice_Value",typeof (decimal)},
                    { "Approved",typeof (string)},
                    { "Status",typeof (string)},
                    { "Return_Filled_By_CP",typeof (string)},
                    { "Remark",typeof (string)},
                    {"Type",typeof(string)},
                    {"Return_Period",typeof(string)},
                    {"GR03F26",typeof(string)},
                    {"FLDFLAG",typeof(string)}

                }
            };
        }

        private string GetInvoiceTypeFromCode(string code)
        {
            string TPRETType = "";
            // Code "7" or "F" gives "SEZ supplies with payment", and "8" or "9" gives "DEEMED
            // EXP". The IsNullOrEmpty guard keeps a null code from throwing in Contains. It also
            // keeps an empty code out of these branches, since every string contains the empty
            // string.
            if (!string.IsNullOrEmpty(code) && "7,F".Contains(code))
            {
                TPRETType = "SEZ supplies with payment";
            }
            else if (!string.IsNullOrEmpty(code) && "8,9".Contains(code))
            {
                TPRETType = "DEEMED EXP";
            }
            else if (code == "S")
            {
                TPRETType = "SEZ supplies without payment";
            }
            else
            {
                // Any code not matched above, such as null, empty or "X", ends here.
                TPRETType = "Regular";
            }

            return TPRETType;
        }

        private String GetTypeFromCode(string code)
        {
            string type = "";
            // For example, "P" gives "Partial Matched". Any code other than M, S, P or N,
            // including an empty one, is reported as "Miracle Only".
            switch (code)
            {
                case "M":
                    type = "Matched";
                    break;
                case "S":
                    type = "Mismatched";
                    break;
                case "P":
                    type = "Partial Matched";
                    break;
                case "N":
                    type = "GSTR2A Only";
                    break;
                default:
                    type = "Miracle Only";
                    break;
            }

            return type;
        }
    }
}
