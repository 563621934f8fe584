/*
 * Turns a list of G2Detail batches into one DataTable named "B2B", with one row for each entry in
 * a batch's ErrorRecords. GenerateDataTableFromJson_b2b gets an empty table with fixed columns
 * from GetB2BDataTableStructure, then copies each error record's fields into a new row and adds
 * the batch's three record counts to every row it produces. A batch whose ErrorRecords is null is
 * passed, together with the table, to GlobalClass.TotalErrorRecords_gstr2 instead. A null list
 * gives a null result, and so does any exception, which is logged first.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace MelriZo.Syderio_GSTR2
{
    internal class W2B2B
    {
        #region Get B2B Table

        //Get B2B Table Structure
        public DataTable GenerateDataTableFromJson_b2b(List<G2Detail> jmodelB2b)
        {
            // Stays null unless the list is non-null. An empty list still gets the full column set
            // with zero rows, so callers can tell the two cases apart.
            DataTable dtReport = null;
            try
            {
                if (jmodelB2b != null)
                {
                    dtReport = GetB2BDataTableStructure();

                    // Batches are read in list order, so rows come out grouped by batch. A null
                    // element throws at the ErrorRecords check and ends in the catch.
                    foreach (var Detail in jmodelB2b)
                    {
                        if (Detail.ErrorRecords != null)
                        {
                            foreach (var item in Detail.ErrorRecords)
                            {
                                // NewRow gives a detached row with this table's columns. Any
                                // column not assigned below stays DBNull, and a column name
                                // missing from the structure makes the indexer throw.
                                DataRow dr = dtReport.NewRow();
                                dr["GSTIN"] = item.gstin;
                                dr["Return_Period"] = item.fp;
                                dr["GSTIN_Of_Receipient"] = item.ctin;
                                dr["Invoice_Number"] = item.inum;
                                dr["Invoice_Date"] = item.idt;
                                dr["Invoice_Value"] = Convert.ToDouble(item.val);
                                // Place_Of_Supply and Rate are assigned without Convert, so the
                                // DataTable converts each value to its double column type when it
                                // is stored.
                                dr["Place_Of_Supply"] = item.pos;
                                dr["Reverse_Charge"] = item.rchrg;
                                dr["Invoice_Type"] = item.inv_typ;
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
                                dr["Bill_Of_Entry_Value"] = Convert.ToDouble(item.boe_val);
                                dr["Advance_Amount"] = Convert.ToDouble(item.adamt);
                                dr["Errormessage"] = item.errormessage;
                                dr["Errorcode"] = item.errorcode;
                                // These counts come from the batch, not the record, so they repeat
                                // on each of its rows. A batch with TotalRecordsCount 10 and three
                                // error records yields three rows that all hold 10.
                                dr["TotalRecordsCount"] = Detail.TotalRecordsCount;
                                dr["ProcessedRecordscount"] = Detail.ProcessedRecordscount;
                                dr["ErrorRecordsCount"] = Detail.ErrorRecordsCount;
                                dtReport.Rows.Add(dr);
                            }
                        }
                        else
                        {
                            // Reached only when ErrorRecords is null. An empty but non-null list
                            // adds no rows and skips this call.
                            GlobalClass.TotalErrorRecords_gstr2(dtReport, Detail);
                        }
                    } 
                    
                }
            }
            catch (Exception ex)
            {
                // Dropping the table here means a caller never receives a partly filled one.
                dtReport = null;
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return dtReport;
        }


        //b2b structure
        private DataTable GetB2BDataTableStructure()
        {
                       // Builds a new empty table on every call, so rows never carry over between
                       // reports. The column order here, not the order of assignment above, is the
                       // column order of the result.
                       return new DataTable()
                        {
                            TableName = "B2B",
                            Columns = 
                            {{"GSTIN", typeof (String)}, 
                            {"Return_Period", typeof (String)}, 
                            {"GSTIN_Of_Receipient", typeof (String)}, 
                            {"Invoice_Number", typeof (String)}, 
                            {"Invoice_Date", typeof (String)}, 
                            {"Invoice_Value", typeof (double)}, 
                            {"Place_Of_Supply", typeof (double)},
                            {"Reverse_Charge", typeof (String)},
                            {"Invoice_Type", typeof (String)}, 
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
