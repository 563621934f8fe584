/*
 * Creates the "IMPS" DataTable from G2Detail batches, with one row for each record in a batch's
 * ErrorRecords. Each row holds the invoice number, place of supply, amounts, error text and the
 * batch's record counts. GenerateDataTableFromJson_imps starts from the empty table returned by
 * GetIMPSDataTableStructure. It hands each batch whose ErrorRecords is null, together with that
 * table, to GlobalClass.TotalErrorRecords_gstr2. It returns null when the list is null or after
 * logging any exception.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace MelriZo.Syderio_GSTR2
{
    internal class W2IMPS
    {
        #region Get IMPS Table

        //Get IMPS Table Structure
        public DataTable GenerateDataTableFromJson_imps(List<G2Detail> jmodelImps)
        {            
            // An empty list still returns the empty structure, so null signals only a null list or
            // a failure.
            DataTable dtReport = null;
            try
            {
                if (jmodelImps != null)
                {
                    dtReport = GetIMPSDataTableStructure();

                    // Rows follow list order. A null batch throws at the ErrorRecords check and
                    // ends in the catch.
                    foreach (var Detail in jmodelImps)
                    {
                        // A non-null but empty ErrorRecords adds no rows and does not reach the
                        // else branch.
                        if (Detail.ErrorRecords != null)
                        {
                            foreach (var item in Detail.ErrorRecords)
                            {
                                // The row stays detached until Rows.Add, and any columns not
                                // assigned stay DBNull.
                                DataRow dr = dtReport.NewRow();
                                dr["GSTIN"] = item.gstin;
                                dr["Return_Period"] = item.fp;
                                dr["Invoice_Number"] = item.inum;
                                dr["Invoice_Value"] = Convert.ToDouble(item.val);
                                // Place_Of_Supply is a String column in this table, so pos is
                                // stored as text.
                                dr["Place_Of_Supply"] = item.pos;
                                // Rate is converted explicitly. Null becomes 0, while text that is
                                // not a number throws and ends in the catch.
                                dr["Rate"] = Convert.ToDouble(item.rt);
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
                                dr["Bill_Of_Entry_Value"] = Convert.ToDouble(item.boe_val);
                                dr["Advance_Amount"] = Convert.ToDouble(item.adamt);
                                dr["Errormessage"] = item.errormessage;
                                dr["Errorcode"] = item.errorcode;
                                // Copied from the batch onto each row. For example, a batch with
                                // ProcessedRecordscount 6 and two error records gives two rows
                                // that both hold 6.
                                dr["TotalRecordsCount"] = Detail.TotalRecordsCount;
                                dr["ProcessedRecordscount"] = Detail.ProcessedRecordscount;
                                dr["ErrorRecordsCount"] = Detail.ErrorRecordsCount;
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
                // Any rows already added are discarded along with the table.
                dtReport = null;
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return dtReport;
        }


        //imps structure
        private DataTable GetIMPSDataTableStructure()
        {
            // Returns a fresh empty table on each call. There is no Invoice_Date column, so idt is
            // not written, and the order of this list sets the output column order.
            return new DataTable()
            {
                TableName = "IMPS",
                Columns = 
                            {{"GSTIN", typeof (String)}, 
                            {"Return_Period", typeof (String)}, 
                            {"Invoice_Number", typeof (String)}, 
                            {"Invoice_Value", typeof (double)}, 
                            {"Place_Of_Supply", typeof (String)}, 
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
                            {"Bill_Of_Entry_Value", typeof (double)},                            
                            {"Advance_Amount", typeof (double)},
                            {"Errormessage",typeof(string)},
                            {"Errorcode",typeof(string)},
                            {"TotalRecordsCount",typeof(int)},
                            {"ProcessedRecordscount",typeof(int)},
                            {"ErrorRecordsCount",typeof(int)}
                            }
            };
        }


        #endregion
    }
}
