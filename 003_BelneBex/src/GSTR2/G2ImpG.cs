/*
 * Maps rows of a sheet with columns Impg002 to Impg012 into two table layouts, builds ImpG
 * documents from a table, and turns documents back into rows. GetExcelData and GetJsonData read
 * the same source columns but differ in date pattern, in whether they write Document_Type or
 * Is_Sez, and in where the eligibility text goes through Eligibility_ITC.GetJsonCodeString.
 * GetModel groups JSON-layout rows by Invoice_Number into ImpG documents with numbered items.
 * GetDataTableFromJson reverses that, repeating each document's header values on every item row.
 * The structure method builds a new table on each call, while GetJsonData fills and renames the
 * table its caller passes in.
 */
using BelneBex.Class;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace BelneBex.GSTR2
{
    /// <summary>
    /// Holds no fields, so one instance can serve any number of calls in any order.
    /// </summary>
    public class G2ImpG
    {
        #region Constructor
        public G2ImpG() { }
        #endregion

        #region Method

        /// <summary>
        /// Returns a new table in the full structure with one row per source row, in source order.
        /// Null or empty input gives an empty structured table, not null. Dates use dd-MMM-yyyy,
        /// Document_Type is kept as text, and eligibility text goes through
        /// Eligibility_ITC.GetJsonCodeString.
        /// </summary>
        public DataTable GetExcelData(DataTable dt)
        {
            DataTable structDt = GetImpGDataTableStructure();
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow r in dt.Rows)
                {
                    DataRow dr = structDt.NewRow();
                    dr["Port_Code"] = r["Impg002"].ConvertToString();
                    dr["Invoice_Number"] = r["Impg003"].ConvertToString();
                    dr["Invoice_Date"] = r["Impg004"].FormatDateString("dd-MMM-yyyy");
                    // Amounts are copied as raw objects, and the DataRow converts them to the
                    // decimal column type on assignment, so a value that cannot be converted
                    // throws here.
                    dr["Invoice_Value"] = r["Impg005"];
                    dr["Document_Type"] = r["Impg006"].ConvertToString();
                    dr["Sez_GSTN"] = r["Impg007"].ConvertToString();
                    dr["Rate"] = r["Impg008"];
                    dr["Taxable_Value"] = r["Impg009"];
                    dr["IGST_Amount"] = r["Impg010"];
                    dr["Cess_Amount"] = r["Impg011"];
                    dr["Eligibility_For_Itc"] = Eligibility_ITC.GetJsonCodeString(r["Impg012"].ConvertToString());
                    // The availed amounts are not read from the source. They start at 0.0, and
                    // GetModel later copies them into tx_i and tx_cs.
                    dr["Availed_ITC_Integrated_Tax"] = 0.0;
                    dr["Availed_ITC_Cess"] = 0.0;
                    structDt.Rows.Add(dr);
                }
            }
            return structDt;
        }


        /// <summary>
        /// Appends rows to the caller's structDt rather than a new table, after any rows already in
        /// it, and renames it "impg". structDt must already have Is_Sez and every other column
        /// written below, or the indexer throws ArgumentException.
        /// </summary>
        public DataTable GetJsonData(DataTable dt, DataTable structDt)
        {
            structDt.TableName = "impg";
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow r in dt.Rows)
                {
                    DataRow dr = structDt.NewRow();
                    dr["Port_Code"] = r["Impg002"].ConvertToString();
                    dr["Invoice_Number"] = r["Impg003"].ConvertToString();
                    // This layout uses dd-MM-yyyy, while GetExcelData uses dd-MMM-yyyy.
                    dr["Invoice_Date"] = r["Impg004"].FormatDateString("dd-MM-yyyy");
                    dr["Invoice_Value"] = r["Impg005"];
                    // The match is exact and case-sensitive. "Received from SEZ" gives "Y", while
                    // "received from sez" or an empty cell gives "N".
                    dr["Is_Sez"] = (r["Impg006"].ConvertToString().Equals("Received from SEZ")) ? "Y" : "N";
                    dr["Sez_GSTN"] = r["Impg007"].ConvertToString();
                    dr["Rate"] = r["Impg008"];
                    dr["Taxable_Value"] = r["Impg009"];
                    dr["IGST_Amount"] = r["Impg010"];
                    dr["Cess_Amount"] = r["Impg011"];
                    // The eligibility text is copied as it stands here, unlike GetExcelData, which
                    // converts it.
                    dr["Eligibility_For_Itc"] = r["Impg012"].ConvertToString();
                    dr["Availed_ITC_Integrated_Tax"] = 0.0;
                    dr["Availed_ITC_Cess"] = 0.0;
                    structDt.Rows.Add(dr);
                }
            }
            return structDt;
            
        }

        /// <summary>
        /// Builds one ImpG per distinct Invoice_Number. Header fields come from the first row of
        /// each group, and header values in later rows are ignored. Example: rows A, A, B give two
        /// documents, A with items numbered 1 and 2 and B with item 1. An empty table gives an
        /// empty list.
        /// </summary>
        public List<ImpG> GetModel(DataTable dt)
        {
            List<ImpG> jmodelImpg = new List<ImpG>();

            // Field<string> returns null for DBNull, so rows with a blank invoice number collect
            // into one group of their own.
            List<string> invoiceNumbers = dt.AsEnumerable().Select(s => s.Field<string>("Invoice_Number")).Distinct().ToList();
            if (invoiceNumbers.Count > 0)
            {
                foreach (var invoiceNumber in invoiceNumbers)
                {
                    var result = dt.AsEnumerable().Where(r => r.Field<string>("Invoice_Number") == invoiceNumber);
                    DataTable newdt = result.Any() ? result.CopyToDataTable() : null; //Extracting from Main data table the data of one invoice number
                    ImpG jmodel = new ImpG();
                    if (newdt != null && newdt.Rows.Count > 0)
                    {
                        jmodel.is_sez = Convert.ToString(newdt.Rows[0]["Is_Sez"]);
                        jmodel.stin = Convert.ToString(newdt.Rows[0]["Sez_GSTN"]);
                        jmodel.boe_num = Convert.ToString(newdt.Rows[0]["Invoice_Number"]);
                        jmodel.boe_dt = Convert.ToString(newdt.Rows[0]["Invoice_Date"]);
                        // A DBNull amount makes Convert.ToDecimal throw InvalidCastException.
                        // GetModel has no catch, so the exception reaches the caller.
                        jmodel.boe_val = Convert.ToDecimal(newdt.Rows[0]["Invoice_Value"]);
                        jmodel.port_code = Convert.ToString(newdt.Rows[0]["Port_Code"]);
                        jmodel.itms = new List<ImpGItem>();
                        for (int i = 0; i < newdt.Rows.Count; i++)
                        {
                            ImpGItem item = new ImpGItem();
                            // Item numbers restart at 1 for each invoice and follow the row order
                            // within that invoice.
                            item.num = i + 1;
                            item.txval = Convert.ToDecimal(newdt.Rows[i]["Taxable_Value"]);
                            item.rt = Convert.ToDecimal(newdt.Rows[i]["Rate"]);
                            item.iamt = Convert.ToDecimal(newdt.Rows[i]["IGST_Amount"]);
                            item.csamt = Convert.ToDecimal(newdt.Rows[i]["Cess_Amount"]);
                            item.elg = Convert.ToString(newdt.Rows[i]["Eligibility_For_Itc"]);
                            item.tx_i = Convert.ToDecimal(newdt.Rows[i]["Availed_ITC_Integrated_Tax"]);
                            item.tx_cs = Convert.ToDecimal(newdt.Rows[i]["Availed_ITC_Cess"]);
                            jmodel.itms.Add(item);
                        }
                        jmodelImpg.Add(jmodel);
                    }
                }
            }
            return jmodelImpg;
        }

        /// <summary>
        /// Writes one row per item, with header values repeated on each row. It returns null for a
        /// null list, and also when anything throws, for example a document whose itms is null, in
        /// which case the exception is logged first.
        /// </summary>
        public DataTable GetDataTableFromJson(List<ImpG> jmodelImpg)
        {
            DataTable dt = null;
            try
            {
                if (jmodelImpg != null)
                {
                    dt = GetImpGDataTableStructure();
                    // Is_Sez leads the column order. Together with the removal below, this gives
                    // exactly the columns that GetJsonData writes and GetModel reads.
                    dt.Columns.Add("Is_Sez", typeof(string)).SetOrdinal(0);
                    dt.Columns.Remove("Document_Type");   //in excel we dont need this column.
                    foreach (var jmodel in jmodelImpg)
                    {
                        foreach (ImpGItem itm_det in jmodel.itms)
                        {
                            DataRow dr = dt.NewRow();
                            dr["Is_Sez"] = jmodel.is_sez;
                            dr["Sez_GSTN"] = jmodel.stin;
                            dr["Invoice_Number"] = jmodel.boe_num;
                            dr["Invoice_Date"] = jmodel.boe_dt;
                            dr["Port_Code"] = jmodel.port_code;
                            dr["Rate"] = itm_det.rt;
                            dr["Invoice_Value"] = jmodel.boe_val;  //all lines have same value
                            dr["Taxable_Value"] = itm_det.txval;
                            dr["IGST_Amount"] = itm_det.iamt;
                            dr["Cess_Amount"] = itm_det.csamt;
                            dr["Eligibility_For_Itc"] = itm_det.elg;
                            dr["Availed_ITC_Integrated_Tax"] = itm_det.tx_i;
                            dr["Availed_ITC_Cess"] = itm_det.tx_cs;
                            dt.Rows.Add(dr);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A partly filled table is discarded, so callers see either a complete table or
                // null.
                dt = null;
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return dt;
        }
        

        /// <summary>
        /// Creates a new 13-column table named "impg". Dates are string columns, so formatted date
        /// text is kept exactly as written. Amounts are decimal columns.
        /// </summary>
        private DataTable GetImpGDataTableStructure()
        {
            DataTable dtStruct = new DataTable()
            {
                TableName = "impg",
                Columns =
                {
                    { "Port_Code", typeof(string) },
                    { "Invoice_Number", typeof(string)},
                    { "Invoice_Date", typeof(string)},
                    { "Invoice_Value", typeof(decimal)},
                    { "Document_Type", typeof(string)},
                    { "Sez_GSTN", typeof(string)},
                    { "Rate", typeof(decimal)},
                    { "Taxable_Value", typeof(decimal)},
                    { "IGST_Amount", typeof(decimal)},
                    { "Cess_Amount", typeof(decimal)},
                    { "Eligibility_For_Itc", typeof(string)},
                    { "Availed_ITC_Integrated_Tax", typeof(decimal)},
                    { "Availed_ITC_Cess", typeof(decimal)}
                }
            };
            return dtStruct;
        }
        #endregion
    }
}
