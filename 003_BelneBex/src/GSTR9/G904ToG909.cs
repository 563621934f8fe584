/*
 * Six classes, G904 to G909, each reshape a table with columns Gst000 to Gst005 into a fixed,
 * named table for export. Each GetExcelData builds an empty table from its private GetStructure,
 * then adds one output row per input row. Gst000 always becomes Number, and a class-specific
 * subset of Gst001 to Gst005 becomes taxable value and CGST, SGST, IGST and cess amounts. A null
 * or empty input gives back the empty structured table rather than null. The classes share no
 * state, so they can be used in any order.
 */
using BelneBex.Class;
using System.Data;

namespace BelneBex.GSTR9
{
    /// <summary>
    /// Keeps only the number and the Gst001 value, as Taxable_Value.
    /// </summary>
    public class G909
    {
        /// <summary>
        /// The input must have columns Gst000 and Gst001, because the DataRow indexer throws on an
        /// unknown column name. Gst001 is assigned as it stands, so conversion to decimal is left
        /// to the output column, and a DBNull cell stays DBNull.
        /// </summary>
        public DataTable GetExcelData(DataTable dtAll)
        {
            DataTable RetVal = GetStructure();

            if (dtAll != null && dtAll.Rows.Count > 0)
            {
                foreach (DataRow dr in dtAll.Rows)
                {
                    // NewRow only gives a row with RetVal's schema. It is not part of the table
                    // until Rows.Add below.
                    DataRow acRow = RetVal.NewRow();
                    acRow["Number"] = dr["Gst000"].ConvertToString();
                    acRow["Taxable_Value"] = dr["Gst001"];
                    
                    RetVal.Rows.Add(acRow);
                }
            }
            return RetVal;
        }
        /// <summary>
        /// The table name and column names form the output schema. Taxable_Value is decimal, so
        /// numeric text assigned to it is converted on storing, and text that is not a number
        /// raises an error.
        /// </summary>
        private DataTable GetStructure()
        {
            var dt = new DataTable()
            {
                TableName = "G909",
                Columns =
            {
                {"Number",typeof(string)},
                {"Taxable_Value",typeof(decimal) },
                
            }
            };
            return dt;
        }
    }

    /// <summary>
    /// Maps Gst002 to Gst005 to the four tax amounts and drops Gst001. As in G909, values are
    /// copied without conversion.
    /// </summary>
    public class G908
    {
        public DataTable GetExcelData(DataTable dtAll)
        {
            DataTable RetVal = GetStructure();

            if (dtAll != null && dtAll.Rows.Count > 0)
            {
                foreach (DataRow dr in dtAll.Rows)
                {
                    DataRow acRow = RetVal.NewRow();
                    acRow["Number"] = dr["Gst000"].ConvertToString();
                    acRow["CGST_Amount"] = dr["Gst002"];
                    acRow["SGST_Amount"] = dr["Gst003"];
                    acRow["IGST_Amount"] = dr["Gst004"];
                    acRow["Cess_Amount"] = dr["Gst005"];
                    
                    RetVal.Rows.Add(acRow);
                }
            }
            return RetVal;
        }
        private DataTable GetStructure()
        {
            // Same five columns as G907 and G906. These three outputs differ only in table name
            // and in whether values pass through ConvertToDecimal first.
            var dt = new DataTable()
            {
                TableName = "G908",
                Columns =
            {
                {"Number",typeof(string)},
                {"CGST_Amount",typeof(decimal) },
                {"SGST_Amount" ,typeof(decimal)},
                {"IGST_Amount",typeof(decimal) },
                {"Cess_Amount",typeof(decimal) },
            }
            };
            return dt;
        }
    }
    /// <summary>
    /// Same columns as G908, but each amount goes through ConvertToDecimal before it is stored,
    /// instead of relying on the column's own conversion.
    /// </summary>
    public class G907
    {
        public DataTable GetExcelData(DataTable dtAll)
        {
            DataTable RetVal = GetStructure();

            // The null check comes before Rows.Count, so a null dtAll short-circuits and the empty
            // table is returned.
            if (dtAll != null && dtAll.Rows.Count > 0)
            {
                foreach (DataRow dr in dtAll.Rows)
                {
                    DataRow acRow = RetVal.NewRow();
                    acRow["Number"] = dr["Gst000"].ConvertToString();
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
            var dt = new DataTable()
            {
                TableName = "G907",
                Columns =
            {
                {"Number",typeof(string)},
                {"CGST_Amount",typeof(decimal) },
                {"SGST_Amount" ,typeof(decimal)},
                {"IGST_Amount",typeof(decimal) },
                {"Cess_Amount",typeof(decimal) },
            }
            };
            return dt;
        }
    }
    /// <summary>
    /// Same shape and copying as G908. Only the table name G906 differs.
    /// </summary>
    public class G906
    {
        public DataTable GetExcelData(DataTable dtAll)
        {
            DataTable RetVal = GetStructure();

            if (dtAll != null && dtAll.Rows.Count > 0)
            {
                foreach (DataRow dr in dtAll.Rows)
                {
                    DataRow acRow = RetVal.NewRow();
                    acRow["Number"] = dr["Gst000"].ConvertToString();
                    acRow["CGST_Amount"] = dr["Gst002"];
                    acRow["SGST_Amount"] = dr["Gst003"];
                    acRow["IGST_Amount"] = dr["Gst004"];
                    acRow["Cess_Amount"] = dr["Gst005"];

                    RetVal.Rows.Add(acRow);
                }
            }
            return RetVal;
        }
        private DataTable GetStructure()
        {
            var dt = new DataTable()
            {
                TableName = "G906",
                Columns =
            {
                {"Number",typeof(string)},
                {"CGST_Amount",typeof(decimal) },
                {"SGST_Amount" ,typeof(decimal)},
                {"IGST_Amount",typeof(decimal) },
                {"Cess_Amount",typeof(decimal) },
            }
            };
            return dt;
        }
    }
    /// <summary>
    /// Keeps all six input columns and passes every amount, Taxable_Value included, through
    /// ConvertToDecimal.
    /// </summary>
    public class G905
    {
        public DataTable GetExcelData(DataTable dtAll)
        {
            DataTable RetVal = GetStructure();

            if (dtAll != null && dtAll.Rows.Count > 0)
            {
                foreach (DataRow dr in dtAll.Rows)
                {
                    DataRow acRow = RetVal.NewRow();
                    acRow["Number"] = dr["Gst000"].ConvertToString();
                    acRow["Taxable_Value"] = dr["Gst001"].ConvertToDecimal();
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
            var dt = new DataTable()
            {
                TableName = "G905",
                Columns =
            {
                {"Number",typeof(string)},
                {"Taxable_Value",typeof(decimal) },
                {"CGST_Amount",typeof(decimal) },
                {"SGST_Amount" ,typeof(decimal)},
                {"IGST_Amount",typeof(decimal) },
                {"Cess_Amount",typeof(decimal) },
            }
            };
            return dt;
        }
    }
    /// <summary>
    /// Produces the same columns, with the same conversions, as G905, under the table name G904.
    /// </summary>
    public class G904
    {
        public DataTable GetExcelData(DataTable dtAll)
        {
            DataTable RetVal = GetStructure();

            if (dtAll != null && dtAll.Rows.Count > 0)
            {
                foreach (DataRow dr in dtAll.Rows)
                {
                    DataRow acRow = RetVal.NewRow();
                    acRow["Number"] = dr["Gst000"].ConvertToString();
                    acRow["Taxable_Value"] = dr["Gst001"].ConvertToDecimal();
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
            var dt = new DataTable()
            {
                TableName = "G904",
                Columns =
            {
                {"Number",typeof(string)},
                {"Taxable_Value",typeof(decimal) },
                {"CGST_Amount",typeof(decimal) },
                {"SGST_Amount" ,typeof(decimal)},
                {"IGST_Amount",typeof(decimal) },
                {"Cess_Amount",typeof(decimal) },
            }
            };
            return dt;
        }
    }
}
