/*
 * Fills an "IMPG" DataTable from a list of G2Detail batches, adding one row per entry in each
 * batch's ErrorRecords. Each row holds the record's amounts, bill-of-entry and port fields, error
 * text and the batch's record counts. GenerateDataTableFromJson_impg gets the empty table from
 * GetIMPGDataTableStructure. Any batch with a null ErrorRecords goes, with the table, to
 * GlobalClass.TotalErrorRecords_gstr2. A null list or a logged exception yields null.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace MelriZo.Syderio_GSTR2
{
    internal class W2IMPG
    {
        #region Get IMPG Table

        //Get IMPG Table Structure
        public DataTable GenerateDataTableFromJson_impg(List<G2Detail> jmodelImpg)
        {
            // Null only for a null list or a failure. An empty list gives the column set with no
            // rows.
            DataTable dtReport = null;
            try
            {
                if (jmodelImpg != null)
                {
                    dtReport = GetIMPGDataTableStructure();

                    // Batches are processed in list order. A null batch throws at the next line
                    // and is caught below.
                    foreach (var Detail in jmodelImpg)
                    {
                        if (Detail.ErrorRecords != null)
                        {
                            foreach (var item in Detail.ErrorRecords)
                            {
                                // Unset columns on this row stay DBNull. Every name used below
                                // must exist in the structure, or the indexer throws.
                                DataRow dr = dtReport.NewRow();
                                dr["GSTIN"] = item.gstin;
                                dr["Return_Period"] = item.fp;
                                dr["Invoice_Value"] = Convert.ToDouble(item.val);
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
                                // Is_Sez, Sez_GSTIN, the bill of entry number and date, and
                                // Port_Code are String columns, so these values are stored as
                                // given.
                                dr["Is_Sez"] = item.is_sez;
                                dr["Sez_GSTIN"] = item.stin;
                                dr["Bill_Of_Entry_Number"] = item.boe_num;
                                dr["Bill_Of_Entry_Value"] = Convert.ToDouble(item.boe_val);
                                // Bill_Of_Entry_Date is set after Bill_Of_Entry_Value, although
                                // the structure lists it first. Assignment order has no effect on
                                // column order.
                                dr["Bill_Of_Entry_Date"] = item.boe_dt;
                                dr["Port_Code"] = item.port_code;
                                dr["Advance_Amount"] = Convert.ToDouble(item.adamt);
                                dr["Errormessage"] = item.errormessage;
                                dr["Errorcode"] = item.errorcode;
                                // The batch counts repeat on each of its rows. A batch with
                                // TotalRecordsCount 12 and four error records yields four rows
                                // that each hold 12.
                                dr["TotalRecordsCount"] = Detail.TotalRecordsCount;
                                dr["ProcessedRecordscount"] = Detail.ProcessedRecordscount;
                                dr["ErrorRecordsCount"] = Detail.ErrorRecordsCount;
                                dtReport.Rows.Add(dr);
                            }
                        }
                        else
                        {
                            // Reached only when ErrorRecords is null. An empty list adds no rows
                            // and skips this call.
                            GlobalClass.TotalErrorRecords_gstr2(dtReport, Detail);
                        }
                    }                     
                }
            }
            catch (Exception ex)
            {
                // The table is dropped, so a failure never returns partly filled data.
                dtReport = null;
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return dtReport;
        }


        //impg structure
        private DataTable GetIMPGDataTableStructure()
        {
            // Builds a new empty table per call. Its column order comes from this list.
            return new DataTable()
            {
                TableName = "IMPG",
                Columns = 
                            {{"GSTIN", typeof (String)}, 
                            {"Return_Period", typeof (String)}, 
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
                            {"Is_Sez", typeof (String)},
                            {"Sez_GSTIN", typeof (String)},
                            {"Bill_Of_Entry_Number", typeof (String)},
                            {"Bill_Of_Entry_Date", typeof (String)},
                            {"Bill_Of_Entry_Value", typeof (double)},                            
                            {"Port_Code", typeof (String)},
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
