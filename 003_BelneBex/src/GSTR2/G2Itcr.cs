/*
 * Moves ITC reversal figures between a sheet with columns Itcr001 to Itcr006 and the ItcRvsl
 * model. GetExcelData and GetJsonData copy the six columns identically and differ only in whether
 * they build or reuse the table. GetModel picks the rule object for each row by its position, not
 * by Description. GetDataTableFromJson writes seven rows in a fixed order with fixed descriptions.
 * Row order is therefore the contract: rows 0 to 6 map to rule2_2, rule7_1_m, rule8_1_h,
 * rule7_2_a, rule7_2_b, revitc and other.
 */
using BelneBex.Class;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Windows.Forms;

namespace BelneBex.GSTR2
{
    /// <summary>
    /// Holds no fields, so one instance can serve any number of calls.
    /// </summary>
    public class G2Itcr
    {
        #region Constructor
        public G2Itcr() { }
        #endregion

        #region Method

        /// <summary>
        /// Returns a new table with one row per source row, in source order. Null or empty input
        /// gives an empty table, not null.
        /// </summary>
        public DataTable GetExcelData(DataTable dt)
        {
            DataTable structDt = GetItcRvslDataTableStructure();
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow r in dt.Rows)
                {
                    DataRow dr = structDt.NewRow();
                    dr["Description"] = r["Itcr001"].ConvertToString();
                    dr["Tobe_Added_Or_Reduced"] = r["Itcr002"].ConvertToString();
                    // The amounts arrive as strings and the DataRow converts them to the decimal
                    // columns on assignment, so text that is not numeric throws here.
                    dr["IGST_Amount"] = r["Itcr003"].ConvertToString();
                    dr["SGST_Amount"] = r["Itcr004"].ConvertToString();
                    dr["CGST_Amount"] = r["Itcr005"].ConvertToString();
                    dr["Cess_Amount"] = r["Itcr006"].ConvertToString();
                    structDt.Rows.Add(dr);
                }
            }
            return structDt;
        }


        /// <summary>
        /// Has the same mapping as GetExcelData, but it appends to the caller's structDt, renames
        /// it "itcr", and needs all six columns to be present in it.
        /// </summary>
        public DataTable GetJsonData(DataTable dt, DataTable structDt)
        {
            structDt.TableName = "itcr";
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow r in dt.Rows)
                {
                    DataRow dr = structDt.NewRow();
                    dr["Description"] = r["Itcr001"].ConvertToString();
                    dr["Tobe_Added_Or_Reduced"] = r["Itcr002"].ConvertToString();
                    dr["IGST_Amount"] = r["Itcr003"].ConvertToString();
                    dr["SGST_Amount"] = r["Itcr004"].ConvertToString();
                    dr["CGST_Amount"] = r["Itcr005"].ConvertToString();
                    dr["Cess_Amount"] = r["Itcr006"].ConvertToString();
                    structDt.Rows.Add(dr);
                }
            }
            return structDt;
        }

        /// <summary>
        /// Returns null for a null or empty table. Any other table must have at least seven rows,
        /// or row access throws IndexOutOfRangeException. Rows after the seventh are ignored, and
        /// Description and Tobe_Added_Or_Reduced are not read.
        /// </summary>
        public ItcRvsl GetModel(DataTable dt)
        {
            ItcRvsl jmodelItcr = null;
            if (dt != null && dt.Rows.Count > 0)
            {
                Rule22 rule2_2 = new Rule22();
                rule2_2.iamt = Convert.ToDecimal(dt.Rows[0]["IGST_Amount"]);
                rule2_2.camt = Convert.ToDecimal(dt.Rows[0]["CGST_Amount"]);
                rule2_2.samt = Convert.ToDecimal(dt.Rows[0]["SGST_Amount"]);
                rule2_2.csamt = Convert.ToDecimal(dt.Rows[0]["Cess_Amount"]);

                // Row 1 fills rule7_1_m, which matches line (b) written by GetDataTableFromJson.
                Rule71M rule7_1_m = new Rule71M();
                rule7_1_m.iamt = Convert.ToDecimal(dt.Rows[1]["IGST_Amount"]);
                rule7_1_m.camt = Convert.ToDecimal(dt.Rows[1]["CGST_Amount"]);
                rule7_1_m.samt = Convert.ToDecimal(dt.Rows[1]["SGST_Amount"]);
                rule7_1_m.csamt = Convert.ToDecimal(dt.Rows[1]["Cess_Amount"]);

                // Row 2 fills rule8_1_h rather than rule7_2_a, which matches line (c) in
                // GetDataTableFromJson. Reordering either method alone would swap figures between
                // rules.
                Rule81H rule8_1_h = new Rule81H();
                rule8_1_h.iamt = Convert.ToDecimal(dt.Rows[2]["IGST_Amount"]);
                rule8_1_h.camt = Convert.ToDecimal(dt.Rows[2]["CGST_Amount"]);
                rule8_1_h.samt = Convert.ToDecimal(dt.Rows[2]["SGST_Amount"]);
                rule8_1_h.csamt = Convert.ToDecimal(dt.Rows[2]["Cess_Amount"]);

                Rule72A rule7_2_a = new Rule72A();
                rule7_2_a.iamt = Convert.ToDecimal(dt.Rows[3]["IGST_Amount"]);
                rule7_2_a.camt = Convert.ToDecimal(dt.Rows[3]["CGST_Amount"]);
                rule7_2_a.samt = Convert.ToDecimal(dt.Rows[3]["SGST_Amount"]);
                rule7_2_a.csamt = Convert.ToDecimal(dt.Rows[3]["Cess_Amount"]);

                Rule72B rule7_2_b = new Rule72B();
                rule7_2_b.iamt = Convert.ToDecimal(dt.Rows[4]["IGST_Amount"]);
                rule7_2_b.camt = Convert.ToDecimal(dt.Rows[4]["CGST_Amount"]);
                rule7_2_b.samt = Convert.ToDecimal(dt.Rows[4]["SGST_Amount"]);
                rule7_2_b.csamt = Convert.ToDecimal(dt.Rows[4]["Cess_Amount"]);

                RevItc revItc = new RevItc();
                revItc.iamt = Convert.ToDecimal(dt.Rows[5]["IGST_Amount"]);
                revItc.camt = Convert.ToDecimal(dt.Rows[5]["CGST_Amount"]);
                revItc.samt = Convert.ToDecimal(dt.Rows[5]["SGST_Amount"]);
                revItc.csamt = Convert.ToDecimal(dt.Rows[5]["Cess_Amount"]);

                Other other = new Other();
                other.iamt = Convert.ToDecimal(dt.Rows[6]["IGST_Amount"]);
                other.camt = Convert.ToDecimal(dt.Rows[6]["CGST_Amount"]);
                other.samt = Convert.ToDecimal(dt.Rows[6]["SGST_Amount"]);
                other.csamt = Convert.ToDecimal(dt.Rows[6]["Cess_Amount"]);

                // The model is only created after all seven rows are read, so a failure on any row
                // leaves no partly filled ItcRvsl.
                jmodelItcr = new ItcRvsl();
                jmodelItcr.rule2_2 = rule2_2;
                jmodelItcr.rule7_1_m = rule7_1_m;
                jmodelItcr.rule7_2_a = rule7_2_a;
                jmodelItcr.rule7_2_b = rule7_2_b;
                jmodelItcr.rule8_1_h = rule8_1_h;
                jmodelItcr.revitc = revItc;
                jmodelItcr.other = other;

            }
            return jmodelItcr;
        }

        /// <summary>
        /// Returns seven rows labelled (a) to (g), in the order GetModel reads them. It returns
        /// null for null input, or after logging an exception such as one from a null rule member.
        /// </summary>
        public DataTable GetDataTableFromJson(ItcRvsl jmodelItcr)
        {
            DataTable dt = null;
            try
            {
                if (jmodelItcr != null)
                {
                    dt = GetItcRvslDataTableStructure();
                    DataRow dr = dt.NewRow();
                    // Tobe_Added_Or_Reduced is never set in these rows, so it stays DBNull.
                    dr["Description"] = "(a) Amount in terms of rule 37 (2)";
                    dr["IGST_Amount"] = jmodelItcr.rule2_2.iamt;
                    dr["SGST_Amount"] = jmodelItcr.rule2_2.samt;
                    // Columns are set by name, so assigning SGST before CGST does not depend on
                    // the column order in the structure.
                    dr["CGST_Amount"] = jmodelItcr.rule2_2.camt;
                    dr["Cess_Amount"] = jmodelItcr.rule2_2.csamt;
                    dt.Rows.Add(dr);
                    dr = dt.NewRow();
                    dr["Description"] = "(b) Amount in terms of rule 42 (1) (m)";
                    dr["IGST_Amount"] = jmodelItcr.rule7_1_m.iamt;
                    dr["SGST_Amount"] = jmodelItcr.rule7_1_m.samt;
                    dr["CGST_Amount"] = jmodelItcr.rule7_1_m.camt;
                    dr["Cess_Amount"] = jmodelItcr.rule7_1_m.csamt;
                    dt.Rows.Add(dr);
                    dr = dt.NewRow();
                    dr["Description"] = "(c) Amount in terms of rule 43(1) (h)";
                    dr["IGST_Amount"] = jmodelItcr.rule8_1_h.iamt;
                    dr["SGST_Amount"] = jmodelItcr.rule8_1_h.samt;
                    dr["CGST_Amount"] = jmodelItcr.rule8_1_h.camt;
                    dr["Cess_Amount"] = jmodelItcr.rule8_1_h.csamt;
                    dt.Rows.Add(dr);
                    dr = dt.NewRow();
                    dr["Description"] = "(d) Amount in terms of rule 42 (2)(a)";
                    dr["IGST_Amount"] = jmodelItcr.rule7_2_a.iamt;
                    dr["SGST_Amount"] = jmodelItcr.rule7_2_a.samt;
                    dr["CGST_Amount"] = jmodelItcr.rule7_2_a.camt;
                    dr["Cess_Amount"] = jmodelItcr.rule7_2_a.csamt;
                    dt.Rows.Add(dr);
                    dr = dt.NewRow();
                    dr["Description"] = "(e) Amount in terms of rule 42(2)(b)";
                    dr["IGST_Amount"] = jmodelItcr.rule7_2_b.iamt;
                    dr["SGST_Amount"] = jmodelItcr.rule7_2_b.samt;
                    dr["CGST_Amount"] = jmodelItcr.rule7_2_b.camt;
                    dr["Cess_Amount"] = jmodelItcr.rule7_2_b.csamt;
                    dt.Rows.Add(dr);
                    dr = dt.NewRow();
                    dr["Description"] = "(f) On account of amount paid subsequent to reversal of ITC";
                    dr["IGST_Amount"] = jmodelItcr.revitc.iamt;
                    dr["SGST_Amount"] = jmodelItcr.revitc.samt;
                    dr["CGST_Amount"] = jmodelItcr.revitc.camt;
                    dr["Cess_Amount"] = jmodelItcr.revitc.csamt;
                    dt.Rows.Add(dr);
                    dr = dt.NewRow();
                    // The seventh row carries the other member, which GetModel reads from row 6.
                    dr["Description"] = "(g) Any other liability (Specify)";
                    dr["IGST_Amount"] = jmodelItcr.other.iamt;
                    dr["SGST_Amount"] = jmodelItcr.other.samt;
                    dr["CGST_Amount"] = jmodelItcr.other.camt;
                    dr["Cess_Amount"] = jmodelItcr.other.csamt;
                    dt.Rows.Add(dr);
                }
            }
            catch (Exception ex)
            {
                // A partly built table is discarded, so callers get either all seven rows or null.
                dt = null;
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return dt;
        }


        /// <summary>
        /// Creates a new table named "itcr" with two string columns followed by four decimal
        /// columns, in the order IGST, CGST, SGST and Cess.
        /// </summary>
        private DataTable GetItcRvslDataTableStructure()
        {
            DataTable dtStruct = new DataTable()
            {
                TableName = "itcr",
                Columns =
                {
                    { "Description", typeof(string)},
                    { "Tobe_Added_Or_Reduced", typeof(string)},
                    { "IGST_Amount", typeof(decimal)},
                    { "CGST_Amount", typeof(decimal)},
                    { "SGST_Amount", typeof(decimal)},
                    { "Cess_Amount", typeof(decimal)}
                }
            };
            return dtStruct;
        }
        #endregion
    }
}
