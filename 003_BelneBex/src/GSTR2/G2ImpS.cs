/*
 * Maps rows of a sheet with columns Imps002 to Imps010 into two table layouts, builds ImpS
 * documents from a table, and flattens documents back into rows. Both layout methods read the same
 * columns. GetJsonData also passes Place_Of_Supply through GetStateCodeFromString and the
 * eligibility text through Eligibility_ITC.GetJsonCodeString, which is the reverse of G2ImpG,
 * where GetExcelData does the eligibility conversion. GetModel groups rows by Invoice_Number into
 * documents with numbered items, and GetDataTableFromJson expands them again, converting pos with
 * Utilities.GetStateNameWithCode. Every table built here has the same 11-column structure.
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
    /// Holds no fields, so calls need no set order and share no state.
    /// </summary>
    public class G2ImpS
    {
        #region Constructor
        public G2ImpS() { }
        #endregion

        #region Method

        /// <summary>
        /// Returns a new table with one row per source row, in source order. Null or empty input
        /// gives an empty table. Dates use dd-MMM-yyyy, and place of supply and eligibility are
        /// copied as text without conversion.
        /// </summary>
        public DataTable GetExcelData(DataTable dt)
        {
            DataTable structDt = GetImpSDataTableStructure();
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow r in dt.Rows)
                {
                    DataRow dr = structDt.NewRow();
                    dr["Invoice_Number"] = r["Imps002"].ConvertToString();
                    dr["Invoice_Date"] = r["Imps003"].FormatDateString("dd-MMM-yyyy");
                    // Amounts are assigned as raw objects and converted to decimal by the DataRow,
                    // so a value that cannot be converted throws.
                    dr["Invoice_Value"] = r["Imps004"];
                    dr["Place_Of_Supply"] = r["Imps005"].ConvertToString();
                    dr["Rate"] = r["Imps006"];
                    dr["Taxable_Value"] = r["Imps007"];
                    dr["IGST_Amount"] = r["Imps008"];
                    dr["Cess_Amount"] = r["Imps009"];
                    dr["Eligibility_For_Itc"] = r["Imps010"].ConvertToString();
                    // The availed amounts always start at 0.0 and are not read from the source.
                    dr["Availed_ITC_Integrated_Tax"] = 0.0;
                    dr["Availed_ITC_Cess"] = 0.0;
                    structDt.Rows.Add(dr);
                }
            }
            return structDt;
        }


        /// <summary>
        /// Appends to the caller's structDt and renames it "ImpS". structDt must already have each
        /// column written below, or the indexer throws ArgumentException.
        /// </summary>
        public DataTable GetJsonData(DataTable dt, DataTable structDt)
        {
            structDt.TableName = "ImpS";
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow r in dt.Rows)
                {
                    DataRow dr = structDt.NewRow();
                    dr["Invoice_Number"] = r["Imps002"].ConvertToString();
                    // The JSON layout uses dd-MM-yyyy, while GetExcelData uses dd-MMM-yyyy.
                    dr["Invoice_Date"] = r["Imps003"].FormatDateString("dd-MM-yyyy");
                    dr["Invoice_Value"] = r["Imps004"];
                    // The place of supply is stored as the result of GetStateCodeFromString rather
                    // than the sheet text.
                    dr["Place_Of_Supply"] = r["Imps005"].GetStateCodeFromString();
                    dr["Rate"] = r["Imps006"];
                    dr["Taxable_Value"] = r["Imps007"];
                    dr["IGST_Amount"] = r["Imps008"];
                    dr["Cess_Amount"] = r["Imps009"];
                    dr["Eligibility_For_Itc"] = Eligibility_ITC.GetJsonCodeString(r["Imps010"].ConvertToString());
                    dr["Availed_ITC_Integrated_Tax"] = 0.0;
                    dr["Availed_ITC_Cess"] = 0.0;
                    structDt.Rows.Add(dr);
                }
            }
            return structDt;

        }

        /// <summary>
        /// Builds one ImpS per distinct Invoice_Number. The number, date, value and place of supply
        /// come from the group's first row, and items are numbered from 1 in row order. Example:
        /// rows X, Y, X give X with items 1 and 2 and Y with item 1. An empty table gives an empty
        /// list.
        /// </summary>
        public List<ImpS> GetModel(DataTable dt)
        {
            List<ImpS> jmodelImpS = new List<ImpS>();

            // DBNull invoice numbers read as null and are grouped together.
            List<string> invoiceNumbers = dt.AsEnumerable().Select(s => s.Field<string>("Invoice_Number")).Distinct().ToList();
            if (invoiceNumbers.Count > 0)
            {
                foreach (var invoiceNumber in invoiceNumbers)
                {
                    var result = dt.AsEnumerable().Where(r => r.Field<string>("Invoice_Number") == invoiceNumber);
                    DataTable newdt = result.Any() ? result.CopyToDataTable() : null; //Extracting from Main data table the data of one document number
                    ImpS jmodel = new ImpS();
                    if (newdt != null && newdt.Rows.Count > 0)
                    {
                        jmodel.inum = Convert.ToString(newdt.Rows[0]["Invoice_Number"]);
                        jmodel.idt = Convert.ToString(newdt.Rows[0]["Invoice_Date"]);
                        // A DBNull value here makes Convert.ToDecimal throw, and nothing in
                        // GetModel catches it.
                        jmodel.ival = Convert.ToDecimal(newdt.Rows[0]["Invoice_Value"]);
                        jmodel.pos = Convert.ToString(newdt.Rows[0]["Place_Of_Supply"]);
                        jmodel.itms = new List<ImpSItem>();
                        for (int i = 0; i < newdt.Rows.Count; i++)
                        {
                            ImpSItem item = new ImpSItem();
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
                        jmodelImpS.Add(jmodel);
                    }
                }
            }
            return jmodelImpS;
        }

        /// <summary>
        /// Writes one row per item, repeating the document's header values on each row. It returns
        /// null for a null list or after logging any exception, for example from a document with a
        /// null itms.
        /// </summary>
        public DataTable GetDataTableFromJson(List<ImpS> jmodelImpS)
        {
            DataTable dt = null;
            try
            {
                if (jmodelImpS != null)
                {
                    dt = GetImpSDataTableStructure();
                    foreach (var jmodel in jmodelImpS)
                    {
                        foreach (ImpSItem itm_det in jmodel.itms)
                        {
                            DataRow dr = dt.NewRow();
                            dr["Invoice_Number"] = jmodel.inum;
                            dr["Invoice_Date"] = jmodel.idt;
                            dr["Invoice_Value"] = jmodel.ival;
                            // The stored pos value goes through Utilities.GetStateNameWithCode
                            // before it is written to the row.
                            dr["Place_Of_Supply"] = Utilities.GetStateNameWithCode(jmodel.pos);
                            dr["Rate"] = itm_det.rt;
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
                // Any partial table is dropped, so the result is either complete or null.
                dt = null;
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return dt;
        }


        /// <summary>
        /// Creates a new 11-column table named "imps". Dates are string columns and amounts are
        /// decimal columns.
        /// </summary>
        private DataTable GetImpSDataTableStructure()
        {
            DataTable dtStruct = new DataTable()
            {
                TableName = "imps",
                Columns =
                {
                    { "Invoice_Number", typeof(string)},
                    { "Invoice_Date", typeof(string)},
                    { "Invoice_Value", typeof(decimal)},
                    { "Place_Of_Supply", typeof(string)},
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
