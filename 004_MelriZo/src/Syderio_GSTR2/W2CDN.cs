/*
 * Produces the "CDN" DataTable. For each G2Detail batch in the list, every record in ErrorRecords
 * becomes a row holding invoice fields, note fields, tax amounts and error text, plus the batch's
 * record counts. GenerateDataTableFromJson_cdn takes its empty table from GetCDNDataTableStructure
 * before the loop. It passes any batch with a null ErrorRecords, together with that table, to
 * GlobalClass.TotalErrorRecords_gstr2. A null list returns null, and any exception is logged and
 * also returns null.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace MelriZo.Syderio_GSTR2
{
    internal class W2CDN
    {
        #region Get CDN Table


        //Get CDN Table Structure
        public DataTable GenerateDataTableFromJson_cdn(List<G2Detail> jmodelCdn)
        {
            // An empty input list still returns the structure with no rows, unlike a null list.
            DataTable dtReport = null;
            try
            {
                if (jmodelCdn != null)
                {
                    dtReport = GetCDNDataTableStructure();

                    // Rows appear in list order, grouped by batch. A null batch throws at the next
                    // line and is handled by the catch.
                    foreach (var Detail in jmodelCdn)
                    {
                        if (Detail.ErrorRecords != null)
                        {
                            foreach (var item in Detail.ErrorRecords)
                            {
                                // Columns left unset on this row stay DBNull. A name not defined
                                // in the structure makes the indexer throw.
                                DataRow dr = dtReport.NewRow();
                                dr["GSTIN"] = item.gstin;
                                dr["Return_Period"] = item.fp;
                                dr["GSTIN_Of_Receipient"] = item.ctin;
                                dr["Invoice_Number"] = item.inum;
                                dr["Invoice_Date"] = item.idt;
                                // A null value is stored as 0, like the other amounts.
                                dr["Invoice_Value"] = Convert.ToDouble(item.val);
                                // Rate goes in without Convert and is converted to the double
                                // column type by the DataTable itself.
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
                                // The note type, number, date, reason and Pre_GST values are kept
                                // as text, matching their String columns, so no conversion happens
                                // here.
                                dr["Refund_Voucher_Note_Type"] = item.ntty;
                                dr["Refund_Voucher_Note_Number"] = item.nt_num;
                                dr["Refund_Voucher_Note_Date"] = item.nt_dt;
                                dr["Reason_For_Note"] = item.rsn;
                                dr["Pre_GST"] = item.p_gst;
                                dr["Bill_Of_Entry_Value"] = Convert.ToDouble(item.boe_val);
                                dr["Advance_Amount"] = Convert.ToDouble(item.adamt);
                                dr["Errormessage"] = item.errormessage;
                                dr["Errorcode"] = item.errorcode;
                                // The same batch counts are repeated on each row of the batch. For
                                // example, a batch with ProcessedRecordscount 8 and two error
                                // records gives two rows that both hold 8.
                                dr["TotalRecordsCount"] = Detail.TotalRecordsCount;
                                dr["ProcessedRecordscount"] = Detail.ProcessedRecordscount;
                                dr["ErrorRecordsCount"] = Detail.ErrorRecordsCount;
                                dtReport.Rows.Add(dr);
                            }
                        }
                        else
                        {
                            // Only reached when ErrorRecords is null. An empty list adds no rows
                            // and skips this call.
                            GlobalClass.TotalErrorRecords_gstr2(dtReport, Detail);
                        }
                    }                     
                }
            }
            catch (Exception ex)
            {
                // Nulling the table means a failure never returns a half-filled one.
                dtReport = null;
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return dtReport;
        }


        //CDN structure
        private DataTable GetCDNDataTableStructure()
        {
            // Builds a new empty table on every call. The order of this list, not the assignment
            // order above, fixes the output column order.
            return new DataTable()
            {
                TableName = "CDN",
                Columns = 
                            {{"GSTIN", typeof (String)}, 
                            {"Return_Period", typeof (String)}, 
                            {"GSTIN_Of_Receipient", typeof (String)}, 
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
                            {"Refund_Voucher_Note_Number", typeof (String)},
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
