/*
 * Reshapes a raw source table into the fixed nine-column G3B table that the Excel export reads,
 * copying each kept source row to one output row under new column names.
 */
using BelneBex.Class;
using System.Data;

namespace BelneBex.GSTR3B
{
    public class G3b
    {
        public G3b()
        { }
        /// <summary>
        /// When the input is null or has no rows, the caller gets an empty structured table rather
        /// than null.
        /// </summary>
        public DataTable GetDataTable(DataTable dtAll)
        {
            DataTable dtG3BDataTable = GetG3BDataTableStructure();
            if (dtAll != null && dtAll.Rows.Count > 0)
            {
                foreach (DataRow dr in dtAll.Rows)
                {
                    // Section 32 rows with a zero amount in G3b003 are dropped, so the export
                    // lists only places with a non-zero taxable value.
                    if (dr["G3bmain"].ConvertToString() == "32" && dr["G3b003"].ConvertToDecimal() == 0)
                    {
                        continue;
                    }
                    DataRow drNew = dtG3BDataTable.NewRow();
                    drNew["Number"] = dr["G3bmain"].ConvertToString();
                    drNew["SubNumber1"] = dr["G3bsub"].ConvertToString();
                    drNew["Description"] = dr["G3b001"].ConvertToString();
                    // Joins two source fields with a hyphen: G3bsub1 "AB" and G3b002 "CD" give
                    // "AB-CD". The export groups section 32 rows by this exact text.
                    drNew["Place_Of_Supply"] = dr["G3bsub1"].ConvertToString() + "-" + dr["G3b002"].ConvertToString();
                    drNew["Taxable_Value"] = dr["G3b003"];
                    drNew["IGST_Amount"] = dr["G3b004"];
                    drNew["CGST_Amount"] = dr["G3b005"];
                    drNew["SGST_Amount"] = dr["G3b006"];
                    drNew["Cess_Amount"] = dr["G3b007"];
                    dtG3BDataTable.Rows.Add(drNew);
                }
            }
            return dtG3BDataTable;
        }
        private DataTable GetG3BDataTableStructure()
        {
            DataTable dt = new DataTable()
            {
                TableName = "G3B",
                Columns = {
                { "Number", typeof(string) },
                { "SubNumber1", typeof(string) },
                { "Description", typeof(string) },
                { "Place_Of_Supply", typeof(string) },
                { "Taxable_Value", typeof(decimal) },
                { "IGST_Amount", typeof(decimal) },
                { "CGST_Amount", typeof(decimal) },
                { "SGST_Amount", typeof(decimal) },
                { "Cess_Amount", typeof(decimal) }
                }
            };
            return dt;
        }
    }
}
