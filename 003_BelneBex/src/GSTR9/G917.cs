using BelneBex.Class;
using System.Data;

namespace BelneBex.GSTR9
{
    /// <summary>
    /// HSN-wise summary of outward supplies, loaded at "17 HSN Outward"!B6. Source columns: Hsn_Sc
    /// (HSN code), Uqc, Qty, Gst001 (taxable value), Concess (Y/N, concessional rate), Rt (rate),
    /// and the shared Gst002 to Gst005 (CGST, SGST, IGST, cess).
    /// </summary>
    public class G917
    {
        protected virtual string TableName { get { return "G917"; } }

        public DataTable GetExcelData(DataTable dtAll)
        {
            DataTable RetVal = GetStructure();

            if (dtAll != null && dtAll.Rows.Count > 0)
            {
                foreach (DataRow dr in dtAll.Rows)
                {
                    DataRow acRow = RetVal.NewRow();
                    acRow["HSN"] = dr["Hsn_Sc"].ConvertToString();
                    acRow["UQC"] = dr["Uqc"].ConvertToString();
                    acRow["Total_Quantity"] = dr["Qty"].ConvertToDecimal();
                    acRow["Taxable_Value"] = dr["Gst001"].ConvertToDecimal();
                    acRow["Concessional"] = dr["Concess"].ConvertToString();
                    acRow["Rate"] = dr["Rt"].ConvertToDecimal();
                    acRow["CGST_Amount"] = dr["Gst002"].ConvertToDecimal();
                    acRow["SGST_Amount"] = dr["Gst003"].ConvertToDecimal();
                    acRow["IGST_Amount"] = dr["Gst004"].ConvertToDecimal();
                    acRow["Cess_Amount"] = dr["Gst005"].ConvertToDecimal();
                    RetVal.Rows.Add(acRow);
                }
            }
            return RetVal;
        }

        private DataTable GetStructure()
        {
            return new DataTable()
            {
                TableName = TableName,
                Columns =
                {
                    {"HSN", typeof(string)},
                    {"UQC", typeof(string)},
                    {"Total_Quantity", typeof(decimal)},
                    {"Taxable_Value", typeof(decimal)},
                    {"Concessional", typeof(string)},
                    {"Rate", typeof(decimal)},
                    {"CGST_Amount", typeof(decimal)},
                    {"SGST_Amount", typeof(decimal)},
                    {"IGST_Amount", typeof(decimal)},
                    {"Cess_Amount", typeof(decimal)},
                }
            };
        }
    }

    /// <summary>
    /// HSN-wise summary of inward supplies, loaded at "18 HSN Inward"!B6; the columns of G917.
    /// </summary>
    public class G918 : G917
    {
        protected override string TableName { get { return "G918"; } }
    }
}
