using BelneBex.Class;
using System;
using System.Data;

namespace BelneBex.GANX1
{
    class GXECOM
    {
        /// <summary>
        /// Returns the structured table with no rows when the source is null or empty.
        /// </summary>
        public DataTable GetExcelData(DataTable dtAll)
        {
            DataTable dt = GetStructure();
            if (dtAll != null && dtAll.Rows.Count > 0)
            {
                foreach (DataRow r in dtAll.Rows)
                {
                    DataRow dr = dt.NewRow();
                    // The source column is GSTIN_of_Ecom, but its value is written into the output
                    // column named GSTIN_of_Recipient. Only the output column name has to match
                    // this table's structure.
                    dr["GSTIN_of_Recipient"] = r["GSTIN_of_Ecom"].ConvertToString();
                    dr["Receiver_Name"] = r["Receiver_Name"].ConvertToString();
                    // These value fields stay text, so a negative figure such as -100 keeps its
                    // sign, unlike the amounts below.
                    dr["Value_of_supplies_made"] = r["Value_of_supplies_made"].ConvertToString();
                    dr["Value_of_Suppies_Returned"] = r["Value_of_Suppies_Returned"].ConvertToString();
                    dr["Net_Value_of_Supplies"] = r["Net_Value_of_Supplies"].ConvertToString();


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
        /// The order of these nine columns must match the template's ECOM sheet.
        /// </summary>
        private DataTable GetStructure()
        {
            return new DataTable()
            {
                TableName = "GXECOM",
                Columns =
                {

                    {"GSTIN_of_Recipient",typeof(string)},
                    { "Receiver_Name",typeof(string)},
                    { "Value_of_supplies_made",typeof(string)},
                    { "Value_of_Suppies_Returned",typeof(string)},
                    { "Net_Value_of_Supplies",typeof(string)},
                    {"IGST_Amount",typeof(decimal)},
                    {"CGST_Amount",typeof(decimal)},
                    {"SGST_Amount",typeof(decimal)},
                    {"Cess_Amount",typeof(decimal)}
                }
            };
        }
    }
}
