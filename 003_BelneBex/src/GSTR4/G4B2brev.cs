/*
 * Maps reverse-charge B2B rows, whose raw columns are B2brev001 to B2brev013, into flat tables
 * named "b2brev". GetExcelData keeps readable values for display. GetJsonData codes place of
 * supply, reverse charge and invoice type. Both build their own table from
 * GetB2BREVDataTableStructure and return an empty one for null or empty input.
 */
using BelneBex.Class;
using System;
using System.Data;

namespace BelneBex.GSTR4
{
    public class G4B2brev
    {
      public G4B2brev() { }

        /// <summary>
        /// One output row per input row in order, and every row gets Action "Add".
        /// </summary>
        public DataTable GetExcelData(DataTable dtAll)
        {
            DataTable d4 = GetB2BREVDataTableStructure();
            if (dtAll != null && dtAll.Rows.Count > 0)
            {
                foreach (DataRow r in dtAll.Rows)
                {
                    DataRow nr = d4.NewRow();
                    nr["GSTIN_of_Supplier"] = r["B2brev001"].ConvertToString();
                    nr["Invoice_Number"] = r["B2brev002"].ConvertToString();
                    nr["Invoice_Date"] = r["B2brev003"].FormatDateString("dd-MM-yyyy");
                    nr["Invoice_Value"] = r["B2brev004"];
                    nr["Place_Of_Supply"] = r["B2brev005"].ConvertToString();
                    // The source is upper-cased before the match, so "y" and "Y" give "Yes".
                    // Anything else, including blank, gives "No".
                    nr["Reverse_Charge"] = r["B2brev006"].ConvertToString().ToUpper().Equals("Y") ? "Yes" : "No";
                    nr["Invoice_Type"] = r["B2brev007"].ConvertToString();
                    nr["Rate"] = r["B2brev008"];
                    nr["Taxable_Value"] = r["B2brev009"];
                    nr["IGST_Amount"] = r["B2brev010"];
                    nr["CGST_Amount"] = r["B2brev011"];
                    nr["SGST_Amount"] = r["B2brev012"];
                    nr["Cess_Amount"] = r["B2brev013"];
                    nr["Action"] = "Add";
                    d4.Rows.Add(nr);
                }
            }
            return d4;
        }

        /// <summary>
        /// Produces the coded form. Place of supply becomes a state code via
        /// Utilities.GetStateCode, reverse charge is upper-cased as is, and invoice type becomes
        /// "R" or empty. Unlike the B2B version it builds a new table instead of filling one passed
        /// in. Action is left unset, so those cells stay DBNull.
        /// </summary>
        public DataTable GetJsonData(DataTable dtAll)
        {
            DataTable d4 = GetB2BREVDataTableStructure();
            if (dtAll != null && dtAll.Rows.Count > 0)
            {
                foreach (DataRow r in dtAll.Rows)
                {
                    DataRow nr = d4.NewRow();
                    nr["GSTIN_of_Supplier"] = r["B2brev001"].ConvertToString();
                    nr["Invoice_Number"] = r["B2brev002"].ConvertToString();
                    nr["Invoice_Date"] = r["B2brev003"].FormatDateString("dd-MM-yyyy");
                    nr["Invoice_Value"] = r["B2brev004"];
                    nr["Place_Of_Supply"] = Utilities.GetStateCode(r["B2brev005"].ConvertToString());
                    nr["Reverse_Charge"] = r["B2brev006"].ConvertToString().ToUpper();
                    nr["Invoice_Type"] = GetInvoiceTypeFromString(r["B2brev007"].ConvertToString());
                    nr["Rate"] = r["B2brev008"];
                    nr["Taxable_Value"] = r["B2brev009"];
                    nr["IGST_Amount"] = r["B2brev010"];
                    nr["CGST_Amount"] = r["B2brev011"];
                    nr["SGST_Amount"] = r["B2brev012"];
                    nr["Cess_Amount"] = r["B2brev013"];
                    d4.Rows.Add(nr);
                }
            }
            return d4;
        }
        /// <summary>
        /// Returns a new table per call. Amount columns are decimal, so a raw value that cannot
        /// convert makes the row assignment throw.
        /// </summary>
        private DataTable GetB2BREVDataTableStructure()
        {
            return new DataTable
            {
                TableName = "b2brev",
                Columns ={
                {"GSTIN_of_Supplier",typeof(string)},
                {"Invoice_Number",typeof(string)},
                {"Invoice_Date",typeof(string)},
                {"Invoice_Value",typeof(decimal)},
                {"Place_Of_Supply",typeof(string)},
                {"Reverse_Charge",typeof(string)},
                {"Invoice_Type",typeof(string)},
                {"Rate",typeof(decimal)},
                {"Taxable_Value",typeof(decimal)},
                {"IGST_Amount",typeof(decimal)},
                {"CGST_Amount",typeof(decimal)},
                {"SGST_Amount",typeof(decimal)},
                {"Cess_Amount",typeof(decimal)},
                {"Action",typeof(string)}
                }
            };
        }

        /// <summary>
        /// Returns "R" for "regular" in any letter case and an empty string for anything else.
        /// </summary>
        private string GetInvoiceTypeFromString(string code)
        {
            if (code.ToLower() == "regular")
            {
                return "R";
            }
            return string.Empty;
        }
    }
}
