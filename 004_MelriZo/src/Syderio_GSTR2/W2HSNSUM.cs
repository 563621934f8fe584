/*
 * Builds the "HSNSUM" DataTable from G2Detail batches. Each record in a batch's ErrorRecords
 * becomes a row of GSTIN, return period, numeric amounts and error text, tagged with the batch's
 * record counts. GenerateDataTableFromJson_hsnsum gets its empty table from
 * GetHSNSUMDataTableStructure. Batches with a null ErrorRecords are passed, with the table, to
 * GlobalClass.TotalErrorRecords_gstr2. The result is null for a null list or after any exception,
 * which is logged.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace MelriZo.Syderio_GSTR2
{
    internal class W2HSNSUM
    {
        #region Get HSNSUM Table

        //Get HSNSUM Table Structure
        public DataTable GenerateDataTableFromJson_hsnsum(List<G2Detail> jmodelHsnsum)
        {
            // A non-null but empty list returns the structure with zero rows.
            DataTable dtReport = null;
            try
            {
                if (jmodelHsnsum != null)
                {
                    dtReport = GetHSNSUMDataTableStructure();

                    // Rows keep list order. A null batch throws on the next line and goes to the
                    // catch.
                    foreach (var Detail in jmodelHsnsum)
                    {
                        if (Detail.ErrorRecords != null)
                        {
                            foreach (var item in Detail.ErrorRecords)
                            {
                                // GSTIN and Return_Period are the only text identifiers in this
                                // table. There are no invoice number, date or eligibility columns
                                // to fill, and any unassigned column stays DBNull.
                                DataRow dr = dtReport.NewRow();
                                dr["GSTIN"] = item.gstin;
                                dr["Return_Period"] = item.fp;
                                // This value is converted explicitly like the other amounts, so a
                                // null value is stored as 0.
                                dr["Invoice_Value"] = Convert.ToDouble(item.val);
                                // Here Rate is converted explicitly, so null becomes 0, and text
                                // that is not a number throws before the row is added.
                                dr["Rate"] = Convert.ToDouble(item.rt);
                                dr["Taxable_Value"] = Convert.ToDouble(item.txval);
                                dr["IGST_Amount"] = Convert.ToDouble(item.iamt);
                                dr["CGST_Amount"] = Convert.ToDouble(item.camt);
                                dr["SGST_Amount"] = Convert.ToDouble(item.samt);
                                dr["Cess_Amount"] = Convert.ToDouble(item.csamt);
                                dr["Total_IGST_ITC"] = Convert.ToDouble(item.tx_i);
                                dr["Total_SGST_ITC"] = Convert.ToDouble(item.tx_s);
                                dr["Total_CGST_ITC"] = Convert.ToDouble(item.tx_c);
                                dr["Total_Cess_ITC"] = Convert.ToDouble(item.tx_cs);
                                dr["Bill_Of_Entry_Value"] = Convert.ToDouble(item.boe_val);
                                dr["Advance_Amount"] = Convert.ToDouble(item.adamt);
                                dr["Errormessage"] = item.errormessage;
                                dr["Errorcode"] = item.errorcode;
                                // Repeated on every row of the batch. Three error records in a
                                // batch with ErrorRecordsCount 3 give three rows that all hold 3.
                                dr["TotalRecordsCount"] = Detail.TotalRecordsCount;
                                dr["ProcessedRecordscount"] = Detail.ProcessedRecordscount;
                                dr["ErrorRecordsCount"] = Detail.ErrorRecordsCount;
                                dtReport.Rows.Add(dr);
                            }
                        }
                        else
                        {
                            // Reached only when ErrorRecords is null, not when it is empty.
                            GlobalClass.TotalErrorRecords_gstr2(dtReport, Detail);
                        }
                    }                                        
                }
            }
            catch (Exception ex)
            {
                // No partial table survives a failure; the caller gets null.
                dtReport = null;
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return dtReport;
        }


        //hsnsum structure
        private DataTable GetHSNSUMDataTableStructure()
        {
            // Each call returns a fresh empty table. Its column order is fixed by this list, not
            // by the assignment order above.
            return new DataTable()
            {
                TableName = "HSNSUM",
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
