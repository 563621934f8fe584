/*
 * Turns a source DataTable of invoice rows into a "Matched" table with fixed column names and
 * types. GetExcelDataNew gets the empty schema from GetMatchTableStructure, then copies each input
 * row's values by column name. On the way it turns codes into labels through inline tests,
 * GetITCReturnPeriod and GetInvoiceTypeFromCode, and writes dates as dd/MM/yyyy strings. The raw
 * GR03F26 and FLDFLAG codes go out unchanged as the last two columns; they are the same pair of
 * inputs SetCellColor takes.
 */
using System;
using System.Data;
using BelneBex.Class;

namespace BelneBex.GSTR2BMatch
{
    class Matched
    {
        /// <summary>
        /// Adds one output row per input row and keeps input order. An empty dtAll gives an empty
        /// table that still has every column. Every source column read below must exist in dtAll,
        /// or the DataRow indexer throws ArgumentException.
        /// </summary>
        public DataTable GetExcelDataNew(DataTable dtAll)
        {
            DataTable dt = GetMatchTableStructure();

            foreach (DataRow row in dtAll.Rows)
            {
                DataRow dr = dt.NewRow();
                dr["Sr_No"] = row["SRNO"].ConvertToString();

                switch (row["T52F54"].ConvertToString())
                {
                    case "U":
                        dr["Itc_Status"] = "Unclaimed";
                        break;
                    case "C":
                        dr["Itc_Status"] = "Claimed";
                        break;

                    case "I":
                        dr["Itc_Status"] = "Ineligible";
                        break;

                    case "W":
                        dr["Itc_Status"] = "Wrong ITC";
                        break;

                    default:
                        break;
                }

               
                // A blank period becomes an empty string and never reaches the parser. A
                // six-character yyyyMM value such as "202304" becomes "Apr-2023", with the month
                // name taken from the current culture.
                dr["Itc_Ret_Period"] = string.IsNullOrWhiteSpace(row["T52F55"].ConvertToString()) ? "" : GetITCReturnPeriod(row["T52F55"].ConvertToString());
                dr["Invoice_Number"] = row["TAFIELD10"].ConvertToString();
                // Only "M" is labeled MIRACLE; any other flag, blank included, is reported as
                // GSTR2B.
                dr["Source"] = row["FLDFLAG"].ConvertToString() == "M" ? "MIRACLE" : "GSTR2B";
                dr["Invoice_Date"] = row["TAFIELD11"].FormatDateString("dd/MM/yyyy");
                dr["Vou_Number"] = row["Tat41fvno"].ConvertToString();
                dr["Note_No"] = row["TQT56F03"].ConvertToString();
                dr["Note_Date"] = row["TQT56F02"].FormatDateString("dd/MM/yyyy");
                dr["Section"] = row["GR03F25"].ConvertToString();
                // The supplier name comes from MAM01F02 for "M" rows and from GR03F40 for every
                // other row.
                dr["Supplier_Name"] = row["FLDFLAG"].ConvertToString() == "M" ? row["MAM01F02"].ConvertToString() : row["GR03F40"].ConvertToString();
                dr["GSTIN_of_Supplier"] = row["MAM01F05"].ConvertToString();
                dr["State_Of_Supply"] = Utilities.GetStateNameWithCode(row["T52F11"].ConvertToString());
                // Only "I" yields INTER, so a blank or unknown code is shown as INTRA.
                dr["Supply_Type"] = row["T52F46"].ConvertToString() == "I" ? "INTER" : "INTRA";
                dr["Invoice_Type"] =  GetInvoiceTypeFromCode(row["T52F06"].ConvertToString());
                dr["Reverse_Charge"] = row["T52F43"].ConvertToString() == "R" ? "Yes" : "No";
                // The rate is copied only for reverse-charge rows and is 0 otherwise. The decimal
                // column converts the assigned object, so a value that cannot become a decimal
                // throws on assignment.
                dr["RC_Rate"] = row["T52F43"].ConvertToString() == "R" ? row["T52F18"] : 0;
                // Amounts are copied as raw objects and converted by their decimal columns; a
                // DBNull source stays DBNull.
                dr["Taxable_Value"] = row["T52F13"];
                dr["IGST_Amount"] = row["T52F19"];
                dr["CGST_Amount"] = row["T52F17"];
                dr["SGST_Amount"] = row["T52F15"];
                dr["Cess_Amount"] = row["T52F39"];
                dr["Total_Tax"] = row["T52F25"];
                dr["Invoice_Value"] = row["TAFIELD06"];
                dr["Return_Filled_By_CP"] = row["RETURN_CP"].ConvertToString();
                dr["Remark"] = row["GR03F28"].ConvertToString();
                dr["Return_Period"] = row["RETURN_PRD"].ConvertToString();
                dr["Gstr1_5Period"] = row["GR03F33"].ConvertToString();
                dr["Gstr1_Filling_Date"] = row["GR03F34"].FormatDateString("dd/MM/yyyy");
                // Only "Y" shows "Yes"; anything else leaves the cell blank rather than "No",
                // unlike Reverse_Charge.
                dr["ITC_Availibility"] = row["GR03F35"].ConvertToString() == "Y" ? "Yes" : "";
                dr["Reason"] = row["GR03F20"].ConvertToString();
                dr["Applicable_Percent_of_TaxRate"] = row["GR03F36"].ConvertToString();
                dr["Source2"] = row["GR03F37"].ConvertToString();
                dr["IRN"] = row["GR03F38"].ConvertToString();
                dr["IRN_Date"] = row["GR03F39"].FormatDateString("dd/MM/yyyy");
                dr["GR03F26"] = row["GR03F26"].ConvertToString();
                dr["FLDFLAG"] = row["FLDFLAG"].ConvertToString();
                dt.Rows.Add(dr);
            }

            return dt;
        }

        /// <summary>
        /// Reads the first four characters as the year and the next two as the month, then formats
        /// the first day of that month. Input of any other length comes back unchanged. A
        /// non-numeric part or a bad month, such as "202313", throws inside the try, and that input
        /// also comes back unchanged.
        /// </summary>
        private string GetITCReturnPeriod(string rtPeriod)
        {
            try
            {
                if(rtPeriod.Length == 6)
                {
                    DateTime d = new DateTime(Convert.ToInt32(rtPeriod.Substring(0, 4)), Convert.ToInt32(rtPeriod.Substring(4, 2)), 1);
                    return d.ToString("MMM-yyyy");
                }
            }
            catch { }

            return rtPeriod;
        }

        /// <summary>
        /// Columns are added in the order the returned table will have them, and every name written
        /// in GetExcelDataNew must appear here. Money columns are decimal, while dates are kept as
        /// preformatted strings.
        /// </summary>
        private DataTable GetMatchTableStructure()
        {
            DataTable dt = new DataTable("Matched");
            dt.Columns.Add(new DataColumn("Sr_No", typeof(string)));
            dt.Columns.Add(new DataColumn("Itc_Status", typeof(string)));
            dt.Columns.Add(new DataColumn("Itc_Ret_Period", typeof(string)));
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
        /// The tests use substring Contains, so "7,F" matches "7" and "F" but also "," or "7,". The
        /// null checks are needed because Contains throws on null. "F" gives SEZ supplies with
        /// payment, "9" gives DEEMED EXP and "S" gives SEZ supplies without payment. Null, empty or
        /// lowercase "f" fall through to Regular.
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
