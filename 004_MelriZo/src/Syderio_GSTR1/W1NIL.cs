/*
 * Turns NIL section error details from an upload response into a DataTable named NIL, one row per
 * error record. GenerateDataTableFromJson_nil fills the layout from GetNILDataTableStructure,
 * copies each detail's three counts onto its rows, and returns null for null input or on any
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace MelriZo.Syderio_GSTR1
{
    class W1NIL
    {
        /// <summary>
        /// A detail whose ErrorRecords is null is passed, with the table, to
        /// GlobalClass.TotalErrorRecords_gstr1. An empty ErrorRecords list adds nothing and skips
        /// that call.
        /// </summary>
        public DataTable GenerateDataTableFromJson_nil(List<G1Detail> jmodelExemp)
        {
            DataTable dt = null;
            try
            {
                if (jmodelExemp != null)
                {
                    dt = GetNILDataTableStructure();
                    foreach (var item in jmodelExemp)
                    {
                        if (item.ErrorRecords != null)
                        {
                            foreach (var item1 in item.ErrorRecords)
                            {
                                var row = dt.NewRow();
                                row["GSTIN"] = item1.gstin;
                                row["Return_Period"] = item1.fp;
                                row["GrossTurnover"] = Convert.ToDouble(item1.gt);
                                row["Current_GrossTurnover"] = Convert.ToDouble(item1.cur_gt);
                                row["Supply_Type"] = item1.sply_ty;
                                row["Rate"] = Convert.ToDouble(item1.rt);
                                row["Advance_Amount"] = Convert.ToDouble(item1.ad_amt);
                                row["IGST_Amount"] = Convert.ToDouble(item1.iamt);
                                row["CGST_Amount"] = Convert.ToDouble(item1.camt);
                                row["SGST_Amount"] = Convert.ToDouble(item1.samt);
                                row["Cess_Amount"] = Convert.ToDouble(item1.csamt);
                                // Document and count fields are copied without conversion into
                                // string columns.
                                row["Document_Number"] = item1.doc_num;
                                row["Number"] = item1.num;
                                row["Total_Number"] = item1.totnum;
                                row["Cancel"] = item1.cancel;
                                row["Net_Issue"] = item1.net_issue;
                                row["Errormessage"] = item1.errormessage;
                                row["Errorcode"] = item1.errorcode;
                                // These counts come from the detail, not from the error record, so
                                // they repeat across all of that detail's rows.
                                row["TotalRecordsCount"] = item.TotalRecordsCount;
                                row["ProcessedRecordscount"] = item.ProcessedRecordscount;
                                row["ErrorRecordsCount"] = item.ErrorRecordsCount;
                                dt.Rows.Add(row);
                            }
                        }
                        else
                        {
                            GlobalClass.TotalErrorRecords_gstr1(dt, item);
                        }
                    }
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
        /// Returns a fresh empty table on each call, with turnover, tax and document-count columns.
        /// Advance_Amount and IGST_Amount are object columns and keep the assigned value's type.
        /// </summary>
        private DataTable GetNILDataTableStructure()
        {
            DataTable dt = new DataTable()
            {
                TableName = "NIL",
                Columns =
                {
                    {"GSTIN", typeof(string)},
                    {"Return_Period", typeof(string)},
                    {"GrossTurnover", typeof(decimal)},
                    {"Current_GrossTurnover", typeof(decimal)},
                    {"Supply_Type", typeof(string)},
                    {"Rate", typeof(decimal)},
                    {"Advance_Amount", typeof(object)},
                    {"IGST_Amount", typeof(object)},
                    {"CGST_Amount", typeof(decimal)},
                    {"SGST_Amount", typeof(decimal)},
                    {"Cess_Amount", typeof(decimal)},
                    {"Document_Number", typeof(string)},
                    {"Number", typeof(string)},
                    {"Total_Number", typeof(string)},
                    {"Cancel", typeof(string)},
                    {"Net_Issue", typeof(string)},
                    {"Errormessage", typeof(string)},
                    {"Errorcode", typeof(string)},
                    {"TotalRecordsCount", typeof(Int32)},
                    {"ProcessedRecordscount", typeof(Int32)},
                    {"ErrorRecordsCount", typeof(Int32)}
                }
            };
            return dt;
        }
    }
}
