/*
 * Builds a DataTable named "CDNR" for credit and debit notes, from either G1Detail error results
 * or the SYDERIO_GSP_MGSTR1 Cdnr model, with columns set by GetCDNRDataTableStructure. The error
 * path writes one row per error record, including the note fields and its detail's counts, and
 * hands details with a null ErrorRecords to GlobalClass.TotalErrorRecords_gstr1. The model path
 * flattens group, then note, then item into one row per item. Null input gives null, and any
 * exception is logged and gives null.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace MelriZo.Syderio_GSTR1
{
    class W1CDNR
    {
        /// <summary>
        /// One row per error record; for example, details with 1 and 2 error records give three
        /// rows. An empty list gives an empty table, and null input or a failure gives null.
        /// </summary>
        public DataTable GenerateDataTableFromJson_cdnr(List<G1Detail> jmodelCdnr)
        {
            DataTable dt = null;
            try
            {
                if (jmodelCdnr != null)
                {
                    dt = GetCDNRDataTableStructure();
                    foreach (G1Detail record in jmodelCdnr)
                    {
                        if (record.ErrorRecords != null)
                        {
                            foreach (G1ErrorRecord erroritem in record.ErrorRecords)
                            {
                                DataRow dr = dt.NewRow();
                                // Unlike the other sections, no Place_Of_Supply is written: the
                                // CDNR table has no such column, and setting one would throw.
                                dr["Rate"] = Convert.ToDouble(erroritem.rt);
                                dr["IGST_Amount"] = Convert.ToDouble(erroritem.iamt);
                                dr["CGST_Amount"] = Convert.ToDouble(erroritem.camt);
                                dr["SGST_Amount"] = Convert.ToDouble(erroritem.samt);
                                dr["Cess_Amount"] = Convert.ToDouble(erroritem.csamt);
                                dr["GSTIN_Of_Receipient"] = erroritem.ctin;
                                dr["Invoice_Number"] = erroritem.inum;
                                dr["Invoice_Date"] = erroritem.idt;
                                dr["Invoice_Value"] = Convert.ToDouble(erroritem.val);
                                dr["Taxable_Value"] = Convert.ToDouble(erroritem.txval);
                                dr["Document_Type"] = erroritem.ntty;
                                dr["Note_Refund_Voucher_Number"] = erroritem.nt_num;
                                dr["Note_Refund_Voucher_Date"] = erroritem.nt_dt;
                                // Reason_For_Note is filled only on this path; the model-based
                                // rows leave it empty.
                                dr["Reason_For_Note"] = erroritem.rsn;
                                dr["Pre_GST"] = erroritem.p_gst;
                                dr["Errormessage"] = erroritem.errormessage;
                                dr["Errorcode"] = erroritem.errorcode;
                                dr["TotalRecordsCount"] = record.TotalRecordsCount;
                                dr["ProcessedRecordscount"] = record.ProcessedRecordscount;
                                dr["ErrorRecordsCount"] = record.ErrorRecordsCount;
                                dt.Rows.Add(dr);
                            }
                        }
                        else
                        {
                            // Only a null ErrorRecords leads here; an empty list adds no rows and
                            // makes no call.
                            GlobalClass.TotalErrorRecords_gstr1(dt, record);
                        }
                    }
                    return dt;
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
        /// Shared by both paths and returned new on each call. Invoice_Value is decimal here,
        /// whereas it is double in the B2B and B2CL tables.
        /// </summary>
        private DataTable GetCDNRDataTableStructure()
        {
            DataTable dt = new DataTable
            {
                TableName = "CDNR",
                Columns =
                    {
                        {"GSTIN_Of_Receipient",typeof(string)},
                        {"Invoice_Number",typeof(string)},
                        {"Invoice_Date",typeof(string)},
                        {"Note_Refund_Voucher_Number",typeof(string)},
                        {"Note_Refund_Voucher_Date",typeof(string)},
                        {"Document_Type",typeof(string)},
                        {"Reason_For_Note",typeof(string)},
                        {"Invoice_Value",typeof(decimal)},
                        {"Rate",typeof(decimal)},
                        {"Taxable_Value",typeof(double)},
                        {"IGST_Amount",typeof(object)},
                        {"CGST_Amount",typeof(decimal)},
                        {"SGST_Amount",typeof(decimal)},
                        {"Cess_Amount",typeof(decimal)},
                        {"Pre_GST",typeof(string)},
                        {"Errormessage",typeof(string)},
                        {"Errorcode",typeof(string)},
                        {"TotalRecordsCount",typeof(int)},
                        {"ProcessedRecordscount",typeof(int)},
                        {"ErrorRecordsCount",typeof(int)}
                    }
            };
            return dt;
        }

        /// <summary>
        /// Writes one row per item of each note of each group; for example, a group with two notes
        /// of one and two items gives three rows. The group's ctin and error fields repeat on all
        /// of them, and the note fields repeat on each of that note's item rows. IGST_Amount,
        /// Reason_For_Note and the count columns stay empty.
        /// </summary>
        public DataTable GetDataTableFromJson_wcdnr(List<SYDERIO_GSP_MGSTR1.Cdnr> jmodelCDNR)
        {
            DataTable dt = null;
            try
            {
                if (jmodelCDNR != null)
                {
                    dt = GetCDNRDataTableStructure();
                    foreach (SYDERIO_GSP_MGSTR1.Cdnr INItem in jmodelCDNR)
                    {
                        // A null nt, itms or itm_det throws, and the catch returns null in place
                        // of the rows built so far.
                        foreach (SYDERIO_GSP_MGSTR1.Nt item in INItem.nt)
                        {
                            foreach (SYDERIO_GSP_MGSTR1.Itm_cdnr itmitem in item.itms)
                            {
                                DataRow row = dt.NewRow();
                                row["Errormessage"] = INItem.error_msg;
                                row["GSTIN_Of_Receipient"] = INItem.ctin;
                                row["Invoice_Number"] = item.inum;
                                row["Invoice_Date"] = item.idt;
                                row["Note_Refund_Voucher_Number"] = item.nt_num;
                                row["Note_Refund_Voucher_Date"] = item.nt_dt;
                                row["Document_Type"] = item.ntty;
                                // The note's int val is stored into the decimal Invoice_Value
                                // column.
                                row["Invoice_Value"] = item.val;
                                row["Pre_GST"] = item.p_gst;
                                row["Rate"] = itmitem.itm_det.rt;
                                row["Taxable_Value"] = itmitem.itm_det.txval;
                                row["SGST_Amount"] = itmitem.itm_det.samt;
                                row["CGST_Amount"] = itmitem.itm_det.camt;
                                row["Cess_Amount"] = itmitem.itm_det.csamt;
                                // The error code is written last, but row values are only
                                // committed when Rows.Add runs, so the order of these assignments
                                // does not matter.
                                row["Errorcode"] = INItem.error_cd;
                                dt.Rows.Add(row);
                            }
                        }
                    }
                }
            }
            catch (Exception e1)
            {
                dt = null;
                GlobalClass.WriteLog(e1, GlobalClass.LogType.Error);
            }
            return dt;
        }
    }
}
