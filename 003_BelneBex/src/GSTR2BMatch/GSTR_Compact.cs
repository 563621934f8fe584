/*
 * Reshapes the rows of a source table into a GSTR_2BCompact table with readable column names, one
 * output row per input row. GetExcelDataNew decodes status letters, picks the source and supplier
 * name by FLDFLAG, and formats the ITC return period through GetITCReturnPeriod. Amount columns
 * are decimal and dates are text. Exceptions are caught only inside the period formatter. A
 * missing source column or an amount that cannot be converted therefore ends the conversion.
 */
using System;
using System.Data;
using BelneBex.Class;

namespace BelneBex.GSTR2BMatch
{
    class GSTR_Compact
    {
        public DataTable GetExcelDataNew(DataTable dtAll)
        {

            DataTable dtRes = GetCompactTableStructure();
            foreach (DataRow dr in dtAll.Rows)
            {
                var drRes = dtRes.NewRow();
                drRes["Sr_No"] = dr["SRNO"].ConvertToString();
                switch (dr["T52F54"].ConvertToString()) {
                    case "U":
                        drRes["Itc_Status"] = "Unclaimed";
                        break;
                    case "C":
                        drRes["Itc_Status"] = "Claimed";
                        break;
                    case "I":
                        drRes["Itc_Status"] = "Ineligible";
                        break;
                    case "W":
                        drRes["Itc_Status"] = "Wrong ITC";
                        break;
                }

                // Blank or whitespace periods become an empty string without calling
                // GetITCReturnPeriod; other values go through it.
                drRes["Itc_Ret_Period"] = string.IsNullOrWhiteSpace(dr["T52F55"].ConvertToString()) ? "" : GetITCReturnPeriod(dr["T52F55"].ConvertToString());
                drRes["Invoice_Number"] = dr["TAFIELD10"].ConvertToString();
                // FLDFLAG M sets Source to MIRACLE, and the supplier name then comes from MAM01F02
                // instead of GR03F40.
                drRes["Source"] = dr["FLDFLAG"].ConvertToString() == "M" ? "MIRACLE" : "GSTR2B";
                drRes["Invoice_Date"] = dr["TAFIELD11"].FormatDateString("dd/MM/yyyy");
                drRes["Section"] = dr["GR03F25"].ConvertToString();
                drRes["Supplier_Name"] = dr["FLDFLAG"].ConvertToString() == "M" ? dr["MAM01F02"].ConvertToString() : dr["GR03F40"].ConvertToString();
                drRes["GSTIN_of_Supplier"] = dr["MAM01F05"].ConvertToString();
                drRes["Reverse_Charge"] = dr["T52F43"].ConvertToString() == "R" ? "Yes" : "No";
                // RC_Rate copies T52F18 only for reverse-charge rows; otherwise the integer 0 is
                // stored as decimal 0.
                drRes["RC_Rate"] = dr["T52F43"].ConvertToString() == "R" ? dr["T52F18"] : 0;
                drRes["Taxable_Value"] = dr["T52F13"];
                drRes["IGST_Amount"] = dr["T52F19"];
                drRes["CGST_Amount"] = dr["T52F17"];
                drRes["SGST_Amount"] = dr["T52F15"];
                drRes["Cess_Amount"] = dr["T52F39"];
                drRes["Invoice_Value"] = dr["TAFIELD06"];
                drRes["Return_Period"] = dr["RETURN_PRD"].ConvertToString();
                drRes["Gstr1_Filling_Date"] = dr["GR03F34"].FormatDateString("dd/MM/yyyy");
                // Y and N map to Yes and No; any other value, blank included, yields an empty
                // string.
                switch (dr["GR03F35"].ConvertToString()) {
                    case "Y":
                        drRes["ITC_Availibility"] = "Yes";
                        break;
                    case "N":
                        drRes["ITC_Availibility"] = "No";
                        break;
                    default:
                        drRes["ITC_Availibility"] = "";
                        break;
                }
                
                drRes["GR03F26"] = dr["GR03F26"].ConvertToString();
                drRes["FLDFLAG"] = dr["FLDFLAG"].ConvertToString();
                drRes["GSTR2Flg"] = dr["GSTR2Flg"].ConvertToString();
                dtRes.Rows.Add(drRes);
            }
            return dtRes;
        }

        /// <summary>
        /// A six-character value is read as four year digits followed by two month digits. It is
        /// formatted as the abbreviated month name, a dash and the year, in the current culture.
        /// Non-numeric parts or a month outside 1 to 12 throw, the empty catch swallows the
        /// exception, and the input is returned unchanged. Input of any other length is also
        /// returned unchanged.
        /// </summary>
        private string GetITCReturnPeriod(string rtPeriod) {
            try
            {

                if (rtPeriod.Length == 6) {
                    DateTime dtp = new DateTime(Convert.ToInt32(rtPeriod.Substring(0, 4)), Convert.ToInt32(rtPeriod.Substring(4, 2)), 1);
                    return dtp.ToString("MMM-yyyy");
                }
            }
            catch { }
            return rtPeriod;
            
        }

        /// <summary>
        /// Column order here sets the output order; every column except the amounts is text.
        /// </summary>
        private DataTable GetCompactTableStructure()
        {
            return new DataTable()
            {
                TableName = "GSTR_2BCompact",
                Columns =
                    {
                        {"Sr_No", typeof (string)},
                        {"Itc_Status", typeof (string)},
                        {"Itc_Ret_Period", typeof (string)},
                        {"Invoice_Number", typeof (string)},
                        {"Source", typeof (string)},
                        {"Invoice_Date",typeof(string)},
                        {"Section", typeof (string)},
                        {"Supplier_Name",typeof(string)},
                        {"GSTIN_of_Supplier",typeof(string)},
                        {"Reverse_Charge",typeof(string) },
                        {"RC_Rate",typeof(decimal)},
                        {"Taxable_Value",typeof(decimal)},
                        {"IGST_Amount",typeof(decimal)},
                        {"CGST_Amount",typeof(decimal)},
                        {"SGST_Amount",typeof(decimal)},
                        {"Cess_Amount",typeof(decimal)},
                        {"Invoice_Value",typeof(decimal)},
                        {"Return_Period",typeof(string)},
                        {"Gstr1_Filling_Date",typeof(string)},
                        {"ITC_Availibility",typeof(string)},
                        {"GR03F26",typeof(string)},
                        {"FLDFLAG",typeof(string)},
                        {"GSTR2Flg",typeof(string)},
                    }
            };
        }

    }
}
