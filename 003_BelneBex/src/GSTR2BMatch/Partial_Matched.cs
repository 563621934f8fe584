/*
 * Turns a source DataTable of invoice rows into a "Partial_Matched" table with the same columns
 * and mapping as the Mismatched builder. GetExcelDataNew gets the empty schema from
 * GetPartialMatchTableStructure, then copies each input row, in order, by column name. It picks
 * the source label and supplier name from FLDFLAG, maps codes to labels through inline tests and
 * GetInvoiceTypeFromCode, and writes dates as dd/MM/yyyy strings.
 */
using System;
using System.Data;
using BelneBex.Class;

namespace BelneBex.GSTR2BMatch
{
    class Partial_Matched
    {
        /// <summary>
        /// Adds exactly one output row per input row, so an empty input returns an empty table with
        /// all columns. Any source column named below that dtAll lacks makes the DataRow indexer
        /// throw ArgumentException.
        /// </summary>
        public DataTable GetExcelDataNew(DataTable dtAll)
        {
            DataTable dt = GetPartialMatchTableStructure();

            foreach (DataRow row in dtAll.Rows)
            {
                DataRow dr = dt.NewRow();
                dr["Sr_No"] = row["SRNO"].ConvertToString();
                dr["Invoice_Number"] = row["TAFIELD10"].ConvertToString();
                dr["Vou_Number"] = row["Tat41fvno"].ConvertToString();
                // Only FLDFLAG "M" gives MIRACLE; blank or any other flag gives GSTR2B.
                dr["Source"] = row["FLDFLAG"].ConvertToString() == "M" ? "MIRACLE" : "GSTR2B";
                dr["Invoice_Date"] = row["TAFIELD11"].FormatDateString("dd/MM/yyyy");
                dr["Note_No"] = row["TQT56F03"].ConvertToString();
                dr["Note_Date"] = row["TQT56F02"].FormatDateString("dd/MM/yyyy");
                dr["Section"] = row["GR03F25"].ConvertToString();
                // The supplier name follows the flag: MAM01F02 when it is "M", GR03F40 in every
                // other case.
                dr["Supplier_Name"] = row["FLDFLAG"].ConvertToString() == "M" ? row["MAM01F02"].ConvertToString() : row["GR03F40"].ConvertToString();
                dr["GSTIN_of_Supplier"] = row["MAM01F05"].ConvertToString();
                dr["State_Of_Supply"] = Utilities.GetStateNameWithCode(row["T52F11"].ConvertToString());
                // "I" is the only code reported as INTER; everything else, blank included, shows
                // as INTRA.
                dr["Supply_Type"] = row["T52F46"].ConvertToString() == "I" ? "INTER" : "INTRA";
                dr["Invoice_Type"] = GetInvoiceTypeFromCode(row["T52F06"].ConvertToString());
                dr["Reverse_Charge"] = row["T52F43"].ConvertToString() == "R" ? "Yes" : "No";
                // T52F18 is kept only when T52F43 is "R", otherwise the rate is 0. The decimal
                // column converts the value on assignment and throws if it cannot.
                dr["RC_Rate"] = row["T52F43"].ConvertToString() == "R" ? row["T52F18"] : 0;
                dr["Taxable_Value"] = row["T52F13"];
                dr["IGST_Amount"] = row["T52F19"];
                dr["CGST_Amount"] = row["T52F17"];
                dr["SGST_Amount"] = row["T52F15"];
                dr["Cess_Amount"] = row["T52F39"];
                dr["Total_Tax"] = row["T52F25"];
                // Amounts are copied as objects and converted by their decimal columns; a DBNull
                // source stays DBNull.
                dr["Invoice_Value"] = row["TAFIELD06"];
                dr["Return_Filled_By_CP"] = row["RETURN_CP"].ConvertToString();
                dr["Remark"] = row["GR03F28"].ConvertToString();
                dr["Return_Period"] = row["RETURN_PRD"].ConvertToString();
                dr["Gstr1_5Period"] = row["GR03F33"].ConvertToString();
                dr["Gstr1_Filling_Date"] = row["GR03F34"].FormatDateString("dd/MM/yyyy");
                // "Y" becomes "Yes"; any other value leaves a blank cell, not "No".
                dr["ITC_Availibility"] = row["GR03F35"].ConvertToString() == "Y" ? "Yes" : "";
                dr["Reason"] = row["GR03F20"].ConvertToString();
                dr["Applicable_Percent_of_TaxRate"] = row["GR03F36"].ConvertToString();
                dr["Source2"] = row["GR03F37"].ConvertToString();
                dr["IRN"] = row["GR03F38"].ConvertToString();
                dr["IRN_Date"] = row["GR03F39"].FormatDateString("dd/MM/yyyy");
                // GR03F26 and FLDFLAG are copied raw, matching the two strings SetCellColor takes.
                dr["GR03F26"] = row["GR03F26"].ConvertToString();
                dr["FLDFLAG"] = row["FLDFLAG"].ConvertToString();
                dt.Rows.Add(dr);
            }

            return dt;
        }

        /// <summary>
        /// Every name written in GetExcelDataNew must be declared here, and this order is the
        /// returned table's column order. Amounts are decimal columns and dates are strings already
        /// formatted.
        /// </summary>
        private DataTable GetPartialMatchTableStructure()
        {
            DataTable dt = new DataTable("Partial_Matched");
            dt.Columns.Add(new DataColumn("Sr_No", typeof(string)));
            dt.Columns.Add(new DataColumn("Invoice_Number", typeof(string)));
            dt.Columns.Add(new DataColumn("Vou_Number", typeof(string)));
            dt.Columns.Add(new DataColumn("Source", typeof(string)));
            dt.Columns.Add(new DataColumn("Invoice_Date", typeof(string)));
            dt.Columns.Add(new DataColumn("Note_No", typeof(string)));
            dt.Columns.Add(new DataColumn("Note_Date", typeof(string)));
            dt.Columns.Add(new DataColumn("Section", typeof(string)));
            dt.Columns.Add(new DataColumn("Supplier_Name", typeof(string)));
            dt.Columns.Add(new DataColumn("GSTIN_of_Supplier", typeof(string)));
            dt.Columns.Add(new DataColumn("State_Of_Supply", typeof(string)));
            dt.Columns.Add(new DataColumn("Supply_Type", typeof(string)));
            dt.Columns.Add(new DataColumn("Invoice_Type", typeof(string)));
            dt.Columns.Add(new DataColumn("Reverse_Charge", typeof(string)));
            dt.Columns.Add(new DataColumn("RC_Rate", typeof(decimal)));
            dt.Columns.Add(new DataColumn("Taxable_Value", typeof(decimal)));
            dt.Columns.Add(new DataColumn("IGST_Amount", typeof(decimal)));
            dt.Columns.Add(new DataColumn("CGST_Amount", typeof(decimal)));
            dt.Columns.Add(new DataColumn("SGST_Amount", typeof(decimal)));
            dt.Columns.Add(new DataColumn("Cess_Amount", typeof(decimal)));
            dt.Columns.Add(new DataColumn("Total_Tax", typeof(decimal)));
            dt.Columns.Add(new DataColumn("Invoice_Value", typeof(decimal)));
            dt.Columns.Add(new DataColumn("Return_Filled_By_CP", typeof(string)));
            dt.Columns.Add(new DataColumn("Remark", typeof(string)));
            dt.Columns.Add(new DataColumn("Return_Period", typeof(string)));
            dt.Columns.Add(new DataColumn("Gstr1_5Period", typeof(string)));
            dt.Columns.Add(new DataColumn("Gstr1_Filling_Date", typeof(string)));
            dt.Columns.Add(new DataColumn("ITC_Availibility", typeof(string)));
            dt.Columns.Add(new DataColumn("Reason", typeof(string)));
            dt.Columns.Add(new DataColumn("Applicable_Percent_of_TaxRate", typeof(string)));
            dt.Columns.Add(new DataColumn("Source2", typeof(string)));
            dt.Columns.Add(new DataColumn("IRN", typeof(string)));
            dt.Columns.Add(new DataColumn("IRN_Date", typeof(string)));
            dt.Columns.Add(new DataColumn("GR03F26", typeof(string)));
            dt.Columns.Add(new DataColumn("FLDFLAG", typeof(string)));

            return dt;

        }

        /// <summary>
        /// The substring Contains means "7,F" and "8,9" also match "," and two-character pieces
        /// such as "7,". Null and empty are kept out of both Contains calls, which throw on null.
        /// "7" gives SEZ supplies with payment, "8" gives DEEMED EXP and "S" gives SEZ supplies
        /// without payment. Anything else, lowercase "s" included, gives Regular.
        /// </summary>
        private string GetInvoiceTypeFromCode(string code)
        {
            string result = "";
            if (!string.IsNullOrEmpty(code) && "7,F".Contains(code))
            {
                result = "SEZ supplies with payment";
            }
            else if (!string.IsNullOrEmpty(code) && "8,9".Contains(code))
            {
                result = "DEEMED EXP";
            }
            else if (code == "S")
            {
                result = "SEZ supplies without payment";
            }
            else
            {
                result = "Regular";
            }

            return result;
        }
    }
}
