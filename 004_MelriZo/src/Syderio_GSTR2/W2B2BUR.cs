/*
 * Builds the "B2BUR" DataTable from a list of G2Detail batches, writing one row for each record in
 * a batch's ErrorRecords. GenerateDataTableFromJson_b2bur gets an empty table from
 * GetB2BURDataTableStructure and fills it in list order. Batches with a null ErrorRecords go to
 * GlobalClass.TotalErrorRecords_gstr2 along with the table. Each row also carries its batch's
 * total, processed and error counts. The result is null for a null list or after any exception,
 * which is logged.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace MelriZo.Syderio_GSTR2
{
    internal class W2B2BUR
    {
        #region Get B2BUR Table

        //Get B2BUR Table Structure
        public DataTable GenerateDataTableFromJson_b2bur(List<G2Detail> jmodelB2bur)
        {
            // Left null on a null input. An empty list instead returns the empty structure.
            DataTable dtReport = null;
            try
            {
                if (jmodelB2bur != null)
                {
                    dtReport = GetB2BURDataTableStructure();

                    foreach (var Detail in jmodelB2bur)
                    {
                        // A non-null but empty ErrorRecords adds no rows and does not reach the
                        // else branch.
                        if (Detail.ErrorRecords != null)
                        {
                            foreach (var item in Detail.ErrorRecords)
                            {
                                // Each row is filled and then added with Rows.Add. A row made by
                                // NewRow is not part of the table until then, and any column left
                                // unassigned stays DBNull.
                                DataRow dr = dtReport.NewRow();
                                dr["GSTIN"] = item.gstin;
                                dr["Return_Period"] = item.fp;
                                dr["GSTIN_Of_Receipient"] = item.ctin;
                                dr["Invoice_Number"] = item.inum;
                                dr["Invoice_Date"] = item.idt;
                                dr["Invoice_Value"] = Convert.ToDouble(item.val);
                                dr["Place_Of_Supply"] = item.pos;
                                dr["Invoice_Type"] = item.inv_typ;
                                // Rate is stored without Convert. The DataTable converts it to the
                                // double column type, and a value it cannot convert also ends in
                                // the catch.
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
                                // Every column name used here must match
                                // GetB2BURDataTableStructure exactly. Supply_Type exists in that
                                // structure, but a name that is not listed there would make the
                                // indexer throw.
                                dr["Supply_Type"] = item.sply_ty;
                                dr["Bill_Of_Entry_Value"] = Convert.ToDouble(item.boe_val);
                                dr["Advance_Amount"] = Convert.ToDouble(item.adamt);
                                dr["Errormessage"] = item.errormessage;
                                dr["Errorcode"] = item.errorcode;
                                // Copied from the batch onto every row. Two error records in a
                                // batch with ErrorRecordsCount 2 give two rows that both show 2.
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
                // Any rows built before the failure are dropped with the table.
                dtReport = null;
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return dtReport;
        }


        //b2bur structure
        private DataTable GetB2BURDataTableStructure()
        {
            // Returns a fresh table with no rows on each call. Place_Of_Supply and Rate are typed
            // double here, so the values put into them must convert to numbers.
            return new DataTable()
            {
                TableName = "B2BUR",
                Columns = 
                            {{"GSTIN", typeof (String)}, 
                            {"Return_Period", typeof (String)}, 
                            {"GSTIN_Of_Receipient", typeof (String)}, 
                            {"Invoice_Number", typeof (String)}, 
                            {"Invoice_Date", typeof (String)}, 
                            {"Invoice_Value", typeof (double)}, 
                            {"Place_Of_Supply", typeof (double)},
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
                            {"Supply_Type", typeof (String)},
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
