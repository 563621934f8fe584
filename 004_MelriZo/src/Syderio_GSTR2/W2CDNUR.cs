/*
 * Converts a list of G2Detail batches into the "CDNUR" DataTable, with one row per entry in each
 * batch's ErrorRecords. Each row also repeats its batch's three record counts.
 * GenerateDataTableFromJson_cdnur creates the empty table through GetCDNURDataTableStructure and
 * fills it. A batch whose ErrorRecords is null is handed, with the table, to
 * GlobalClass.TotalErrorRecords_gstr2 instead. A null input, or an exception that is then logged,
 * gives a null table.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace MelriZo.Syderio_GSTR2
{
    internal class W2CDNUR
    {
        #region Get CDNUR Table


        //Get CDNUR Table Structure
        public DataTable GenerateDataTableFromJson_cdnur(List<G2Detail> jmodelCdnur)
        {
            // Null only for a null list or a failure. An empty list yields the empty structure.
            DataTable dtReport = null;
            try
            {
                if (jmodelCdnur != null)
                {
                    dtReport = GetCDNURDataTableStructure();

                    // Rows follow list order. A null batch throws at the ErrorRecords check and
                    // ends in the catch.
                    foreach (var Detail in jmodelCdnur)
                    {
                        // An empty but non-null ErrorRecords adds nothing and bypasses the else
                        // branch.
                        if (Detail.ErrorRecords != null)
                        {
                            foreach (var item in Detail.ErrorRecords)
                            {
                                DataRow dr = dtReport.NewRow();
                                // This table has no GSTIN_Of_Receipient column, so the record's
                                // ctin is not written. Assigning it without adding the column
                                // first would make the indexer throw.
                                dr["GSTIN"] = item.gstin;
                                dr["Return_Period"] = item.fp;
                                dr["Invoice_Number"] = item.inum;
                                dr["Invoice_Date"] = item.idt;
                                // A null value is stored as 0, like the other amounts.
                                dr["Invoice_Value"] = Convert.ToDouble(item.val);
                                // Rate is not run through Convert. The DataTable converts it to
                                // double when it is stored.
                                dr["Rate"] = item.rt;
                                dr["Taxable_Value"] = Convert.ToDouble(item.txval);
                                dr["IGST_Amount"] = Convert.ToDouble(item.iamt);
                                dr["CGST_Amount"] = Convert.ToDouble(item.camt);
                                dr["SGST_Amount"] = Convert.ToDouble(item.samt);
                                dr["Cess_Amount"] = Convert.ToDouble(item.csamt);
                                dr["Eligibility"] = item.elg;
                                dr["Total_IGST_ITC"] = Convert.ToDouble(item.tx_i);
                                dr["Total_SGST_ITC"] = Convert.ToDouble(item.tx_s);
                                dr["Total_CGST_ITC"] = Convert.ToDouble(item.tx_c);
                                dr["Total_Cess_ITC"] = Convert.ToDouble(item.tx_cs);
                                // The note fields are copied as text. There is no note number
                                // column here, so only the type, date, reason and Pre_GST are
                                // kept.
                                dr["Refund_Voucher_Note_Type"] = item.ntty;
                                dr["Refund_Voucher_Note_Date"] = item.nt_dt;
                                dr["Reason_For_Note"] = item.rsn;
                                dr["Pre_GST"] = item.p_gst;
                                dr["Bill_Of_Entry_Value"] = Convert.ToDouble(item.boe_val);
                                dr["Advance_Amount"] = Convert.ToDouble(item.adamt);
                                dr["Errormessage"] = item.errormessage;
                                dr["Errorcode"] = item.errorcode;
                                // These three values are per batch. A batch with TotalRecordsCount
                                // 5 and two error records gives two rows that each hold 5.
                                dr["TotalRecordsCount"] = Detail.TotalRecordsCount;
                                dr["ProcessedRecordscount"] = Detail.ProcessedRecordscount;
                                dr["ErrorRecordsCount"] = Detail.ErrorRecordsCount;
                                // The row joins the table only here; until Rows.Add it stays
                                // detached.
                                dtReport.Rows.Add(dr);
                            }
                        }
                        else
                        {
                            GlobalClass.TotalErrorRecords_gstr2(dtReport, Detail);
                        }
                    }                     
                }
            }
            catch (Exception ex)
            {
                // Discards the rows built so far, so callers never see a partial table.
                dtReport = null;
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return dtReport;
        }


        //CDNUR structure
        private DataTable GetCDNURDataTableStructure()
        {
            // Returns a new, empty table on each call. The order of this list sets the result's
            // column order.
            return new DataTable()
            {
                TableName = "CDNUR",
                Columns = 
                            {{"GSTIN", typeof (String)}, 
                            {"Return_Period", typeof (String)}, 
                            {"Invoice_Number", typeof (String)}, 
                            {"Invoice_Date", typeof (String)}, 
                            {"Invoice_Value", typeof (double)}, 
                            {"Rate", typeof (double)}, 
                            {"Taxable_Value", typeof (double)}, 
                            {"IGST_Amount", typeof (double)}, 
                            {"CGST_Amount", typeof (double)}, 
                            {"SGST_Amount", typeof (double)}, 
                            {"Cess_Amount", typeof (double)}, 
                            {"Eligibility", typeof (String)}, 
                            {"Total_IGST_ITC", typeof (double)}, 
                            {"Total_SGST_ITC", typeof (double)}, 
                            {"Total_CGST_ITC", typeof (double)},
                            {"Total_Cess_ITC", typeof (double)},
                            {"Refund_Voucher_Note_Type", typeof (String)},
                            {"Refund_Voucher_Note_Date", typeof (String)},
                            {"Reason_For_Note", typeof (String)},
                            {"Pre_GST", typeof (String)},
                            {"Bill_Of_Entry_Value", typeof (double)},
                            {"Advance_Amount", typeof (double)},
                            {"Errormessage",typeof(string)},
                            {"Errorcode",typeof(string)},
                            {"TotalRecordsCount",typeof(int)},
                            {"ProcessedRecordscount",typeof(int)},
                            {"ErrorRecordsCount",typeof(int)} }
            };
        }


        #endregion
    }
}
