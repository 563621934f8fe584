/*
 * Holds the nil, exempted, non-GST and compounding-dealer values as exactly two rows in a table
 * named "exemp": row 0 for inter-state and row 1 for intra-state supplies. GetExcelData and
 * GetJsonData first seed both rows with zeros, then overwrite them from source rows whose
 * Exempt001 label matches, ignoring case. GetModel relies on that fixed order, reading row 0 into
 * inter and row 1 into intra. GetDataTableFromJson writes the two rows back in the same order.
 */
using BelneBex.Class;
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

namespace BelneBex.GSTR2
{
    public class G2Nil
    {
        public G2Nil()
        {

        }

        /// <summary>
        /// Seeds the two rows only inside the check, so a null or empty source returns a table with
        /// no rows at all. GetJsonData, by contrast, always seeds them.
        /// </summary>
        public DataTable GetExcelData(DataTable dt)
        {
            DataTable dt_struct = GetNILDataTableStructure();

            if (dt != null && dt.Rows.Count > 0)
            {
                // The order of these two adds fixes the row positions that the loop below and
                // GetModel index by.
                dt_struct.Rows.Add(new object[] { "Inter-State supplies", 0.00, 0.00, 0.00, 0.00 });
                dt_struct.Rows.Add(new object[] { "Intra-State supplies", 0.00, 0.00, 0.00, 0.00 });
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // A label that matches neither text is skipped. If a label appears twice, the
                    // later row's values overwrite the earlier ones.
                    if (dt.Rows[i]["Exempt001"].ConvertToString().Equals("Inter-State supplies", StringComparison.OrdinalIgnoreCase))
                    {
                        // Target columns are set by ordinal: 1 compounding dealer from Exempt002,
                        // 2 nil from Exempt003, 3 exempted from Exempt004, 4 non-GST from
                        // Exempt005.
                        dt_struct.Rows[0][1] = dt.Rows[i]["Exempt002"];
                        dt_struct.Rows[0][2] = dt.Rows[i]["Exempt003"];
                        dt_struct.Rows[0][3] = dt.Rows[i]["Exempt004"];
                        dt_struct.Rows[0][4] = dt.Rows[i]["Exempt005"];
                    }
                    else if (dt.Rows[i]["Exempt001"].ConvertToString().Equals("Intra-State supplies", StringComparison.OrdinalIgnoreCase))
                    {
                        dt_struct.Rows[1][1] = dt.Rows[i]["Exempt002"];
                        dt_struct.Rows[1][2] = dt.Rows[i]["Exempt003"];
                        dt_struct.Rows[1][3] = dt.Rows[i]["Exempt004"];
                        dt_struct.Rows[1][4] = dt.Rows[i]["Exempt005"];
                    }
                }
            }
            return dt_struct;
        }

        /// <summary>
        /// Same mapping as GetExcelData, but it always returns both seeded rows, with zeros for any
        /// label that does not appear. dt must not be null, because dt.Rows is read without a
        /// check.
        /// </summary>
        public DataTable GetJsonData(DataTable dt)
        {
            DataTable dt_struct = GetNILDataTableStructure();

            dt_struct.Rows.Add(new object[] { "Inter-State supplies", 0.00, 0.00, 0.00, 0.00 });
            dt_struct.Rows.Add(new object[] { "Intra-State supplies", 0.00, 0.00, 0.00, 0.00 });
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                if (dt.Rows[i]["Exempt001"].ConvertToString().Equals("Inter-State supplies", StringComparison.OrdinalIgnoreCase))
                {
                    dt_struct.Rows[0][1] = dt.Rows[i]["Exempt002"];
                    dt_struct.Rows[0][2] = dt.Rows[i]["Exempt003"];
                    dt_struct.Rows[0][3] = dt.Rows[i]["Exempt004"];
                    dt_struct.Rows[0][4] = dt.Rows[i]["Exempt005"];
                }
                else if (dt.Rows[i]["Exempt001"].ConvertToString().Equals("Intra-State supplies", StringComparison.OrdinalIgnoreCase))
                {
                    dt_struct.Rows[1][1] = dt.Rows[i]["Exempt002"];
                    dt_struct.Rows[1][2] = dt.Rows[i]["Exempt003"];
                    dt_struct.Rows[1][3] = dt.Rows[i]["Exempt004"];
                    dt_struct.Rows[1][4] = dt.Rows[i]["Exempt005"];
                }
            }
            return dt_struct;
        }

        /// <summary>
        /// Needs at least two rows in inter-then-intra order, or Rows[1] throws. A DBNull in any
        /// value column makes Convert.ToDecimal throw.
        /// </summary>
        public NilSupplies GetModel(DataTable dt)
        {
            NilSupplies _NIL = new NilSupplies();
            NilSuppliesItem _NILItemInter = new NilSuppliesItem();
            _NILItemInter.cpddr = Convert.ToDecimal(dt.Rows[0]["Compounding_Dealer_Supplies_Value"]);
            _NILItemInter.nilsply = Convert.ToDecimal(dt.Rows[0]["Nil_Value"]);
            _NILItemInter.exptdsply = Convert.ToDecimal(dt.Rows[0]["Exempted_Value"]);
            _NILItemInter.ngsply = Convert.ToDecimal(dt.Rows[0]["NonGST_Value"]);
            _NIL.inter = _NILItemInter;
            NilSuppliesItem _NILItemIntra = new NilSuppliesItem();
            _NILItemIntra.cpddr = Convert.ToDecimal(dt.Rows[1]["Compounding_Dealer_Supplies_Value"]);
            _NILItemIntra.nilsply = Convert.ToDecimal(dt.Rows[1]["Nil_Value"]);
            _NILItemIntra.exptdsply = Convert.ToDecimal(dt.Rows[1]["Exempted_Value"]);
            _NILItemIntra.ngsply = Convert.ToDecimal(dt.Rows[1]["NonGST_Value"]);
            _NIL.intra = _NILItemIntra;
            return _NIL;
        }

        /// <summary>
        /// A null model returns null. A null inter or intra throws inside the try, which logs the
        /// error and returns null.
        /// </summary>
        public DataTable GetDataTableFromJson(NilSupplies jmodelNIL)
        {
            DataTable dt = null;
            try
            {
                if (jmodelNIL != null)
                {
                    dt = GetNILDataTableStructure();
                    // Both rows are added inter first, then intra, so GetModel reads them back
                    // into the same fields.
                    DataRow dr_inter = dt.NewRow();
                    DataRow dr_intra = dt.NewRow();
                    dr_inter["Supply_Type"] = "Inter-State supplies";
                    dr_inter["Compounding_Dealer_Supplies_Value"] = jmodelNIL.inter.cpddr;
                    dr_inter["Nil_Value"] = jmodelNIL.inter.nilsply;
                    dr_inter["Exempted_Value"] = jmodelNIL.inter.exptdsply;
                    dr_inter["NonGST_Value"] = jmodelNIL.inter.ngsply;
                    dt.Rows.Add(dr_inter);
                    dr_intra["Supply_Type"] = "Intra-State supplies";
                    dr_intra["Compounding_Dealer_Supplies_Value"] = jmodelNIL.intra.cpddr;
                    dr_intra["Nil_Value"] = jmodelNIL.intra.nilsply;
                    dr_intra["Exempted_Value"] = jmodelNIL.intra.exptdsply;
                    dr_intra["NonGST_Value"] = jmodelNIL.intra.ngsply;
                    dt.Rows.Add(dr_intra);
                }
            }
            catch (Exception ex)
            {
                dt = null;
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return dt;
        }

        /// <summary>
        /// Returns a new five-column table named "exemp": a label column followed by four decimal
        /// value columns, in the ordinal order the copy loops use.
        /// </summary>
        private DataTable GetNILDataTableStructure()
        {
            DataTable dt_struct = new DataTable()
            {
                TableName = "exemp",
                Columns =
                {
                    {"Supply_Type",typeof(string)},
                    {"Compounding_Dealer_Supplies_Value",typeof(decimal)},
                    {"Nil_Value",typeof(decimal)},
                    {"Exempted_Value",typeof(decimal)},
                    {"NonGST_Value",typeof(decimal)}
                }
            };
            return dt_struct;
        }
    }

    /// <summary>
    /// Split into inter and intra parts. G2Nil never sets flag or chksum.
    /// </summary>
    public class NilSupplies
    {
        public string flag { get; set; }
        public string chksum { get; set; }
        public NilSuppliesItem inter { get; set; }
        public NilSuppliesItem intra { get; set; }
    }

    /// <summary>
    /// The four values for one supply type, filled by position from a table row.
    /// </summary>
    public class NilSuppliesItem
    {
        [DefaultValue(null)]
        public decimal exptdsply { get; set; }
        [DefaultValue(null)]
        public decimal cpddr { get; set; }
        [DefaultValue(null)]
        public decimal nilsply { get; set; }
        [DefaultValue(null)]
        public decimal ngsply { get; set; }
    }
}
