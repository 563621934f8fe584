/*
 * Turns CDNUR section data into a DataTable named CDNUR. GenerateDataTableFromJson_cdnur reads the
 * upload response details and writes one row per error record, repeating that detail's counts.
 * GetDataTableFromJson_wcdnur flattens SYDERIO_GSP_MGSTR1.Cdnur entries into one row per line
 * item. Both start from GetCDNURDataTableStructure, so their rows share one column layout. Both
 * return null for null input or when any row throws.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace MelriZo.Syderio_GSTR1
{
    class W1CDNUR
    {
        /// <summary>
        /// Rows come only from ErrorRecords. A detail whose ErrorRecords is null is passed, with
        /// the table, to GlobalClass.TotalErrorRecords_gstr1 instead. An empty list adds nothing
        /// and does not reach that call.
        /// </summary>
        public DataTable GenerateDataTableFromJson_cdnur(List<G1Detail> jmodelCdnur)
        {
            DataTable dt = null;
            try
            {
                if (jmodelCdnur != null)
                {
                    dt = GetCDNURDataTableStructure();
                    foreach (var item in jmodelCdnur)
                    {
                        if (item.ErrorRecords != null)
                        {
                            foreach (var item1 in item.ErrorRecords)
                            {
                                var row = dt.NewRow();
                                row["Rate"] = Convert.ToDouble(item1.rt);
                                row["IGST_Amount"] = Convert.ToDouble(item1.iamt);
                                row["CGST_Amount"] = Convert.ToDouble(item1.camt);
                                row["SGST_Amount"] = Convert.ToDouble(item1.samt);
                                row["Cess_Amount"] = Convert.ToDouble(item1.csamt);
                                row["Invoice_Number"] = item1.inum;
                                row["Invoice_Date"] = item1.idt;
                                row["Invoice_Value"] = Convert.ToDouble(item1.val);
                                row["Taxable_Value"] = Convert.ToDouble(item1.txval);
                                row["Document_Type"] = item1.ntty;
                                row["Note_Refund_Voucher_Number"] = item1.nt_num;
                                row["Note_Refund_Voucher_Date"] = item1.nt_dt;
                                row["Reason_For_Note"] = item1.rsn;
                                row["Pre_GST"] = item1.p_gst;
                                row["Errormessage"] = item1.errormessage;
                                row["Errorcode"] = item1.errorcode;
                                // All rows of one detail carry the same three counts. A detail
                                // with 3 error records yields 3 rows, each showing that detail's
                                // TotalRecordsCount, ProcessedRecordscount and ErrorRecordsCount.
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
                // Setting dt to null drops any rows already built, so callers get either a
                // complete table or null. FrmSummary leaves null tables out of its DataSet.
                dt = null;
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return dt;
        }
        /// <summary>
        /// Builds a fresh empty table on every call, so tables from separate calls never share
        /// rows. The column order here is the order a bound grid shows by default.
        /// </summary>
        private DataTable GetCDNURDataTableStructure()
        {
            DataTable dt = new DataTable()
            {
                TableName= "CDNUR",
                Columns =
                {
                    {"Note_Refund_Voucher_Number", typeof(string)},
                    {"Note_Refund_Voucher_Date", typeof(string)},
                    {"Document_Type", typeof(string)},
                    {"Invoice_Number", typeof(string)},
                    {"Invoice_Date", typeof(string)},
                    {"Reason_For_Note", typeof(string)},
                    {"Invoice_Value", typeof(decimal)},
                    {"Rate", typeof(decimal)},
                    {"Taxable_Value", typeof(double)},
                    {"IGST_Amount", typeof(object)},
                    {"CGST_Amount", typeof(decimal)},
                    {"SGST_Amount", typeof(decimal)},
                    {"Cess_Amount", typeof(decimal)},
                    {"Pre_GST", typeof(string)},
                    {"Errormessage", typeof(string)},
                    {"Errorcode", typeof(string)},
                    {"TotalRecordsCount", typeof(Int32)},
                    {"ProcessedRecordscount", typeof(Int32)},
                    {"ErrorRecordsCount", typeof(Int32)}
                }
            };
            return dt;
        }
        /// <summary>
        /// Writes one row per entry in each note's itms and copies the note-level fields, error_msg
        /// and error_cd onto each row. A note whose itms is null throws, and the method then
        /// returns null. CGST, SGST, Reason_For_Note and the three count columns are never set and
        /// read as DBNull.
        /// </summary>
        public DataTable GetDataTableFromJson_wcdnur(List<SYDERIO_GSP_MGSTR1.Cdnur> jmodelCDNUR)
        {
            DataTable dt = null;
            try
            {
                if (jmodelCDNUR != null)
                {
                    dt = GetCDNURDataTableStructure();
                    foreach (var item in jmodelCDNUR)
                    {
                        foreach (var item1 in item.itms)
                        {
                            var row = dt.NewRow();
                            row["Errormessage"] = item.error_msg;
                            row["Note_Refund_Voucher_Number"] = item.nt_num;
                            row["Note_Refund_Voucher_Date"] = item.nt_dt;
                            row["Document_Type"] = item.ntty;
                            row["Invoice_Number"] = item.inum;
                            row["Invoice_Date"] = item.idt;
                            row["Invoice_Value"] = item.val;
                            row["Pre_GST"] = item.p_gst;
                            // Item values are assigned without a Convert call, so each column's
                            // declared type governs what is stored.
                            row["Rate"] = item1.itm_det.rt;
                            row["Taxable_Value"] = item1.itm_det.txval;
                            row["IGST_Amount"] = item1.itm_det.iamt;
                            row["Cess_Amount"] = item1.itm_det.csamt;
                            row["Errorcode"] = item.error_cd;
                            dt.Rows.Add(row);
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
    }
}
