/*
 * Turns the ITC-reversal part of a GSTR-2 result into a DataTable named ITCRVSL. Each error record
 * becomes one row, and the parent G2Detail's three counters are repeated on every row. A detail
 * without ErrorRecords is passed, with the table being built, to
 * GlobalClass.TotalErrorRecords_gstr2 instead. A null list gives null; an exception also gives
 * null and is logged. The export manager later strips the three count columns before writing the
 * sheet.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace MelriZo.Syderio_GSTR2
{
    class W2ITCRVSL
    {
        /// <summary>
        /// To generate DataTable from JSON object
        /// </summary>
        /// <param name="jmodelItc"></param>
        /// <returns></returns>
        public DataTable GenerateDataTableFromJson_itc(List<G2Detail> jmodelItc)
        {
            // Null is a distinct result from an empty table: it means either no input list or a
            // failure.
            DataTable dtItc = null;
            try
            {
                // An empty list still returns a table that has all its columns and no rows.
                if (jmodelItc != null)
                {
                    dtItc = GetITCRVSLDataTableStructure();

                    foreach (G2Detail itm in jmodelItc)
                    {
                        // A detail whose ErrorRecords is null adds no rows of its own here.
                        if (itm.ErrorRecords != null)
                        {
                            foreach (G2ErrorRecord record in itm.ErrorRecords)
                            {
                                DataRow dr = dtItc.NewRow();
                                
                                dr["GSTIN"] = record.gstin;
                                dr["Return_Period"] = record.fp;
                                dr["Invoice_Value"] = Convert.ToDouble(record.val);
                                dr["Rate"] = Convert.ToDouble(record.rt);
                                dr["Taxable_Value"] = Convert.ToDouble(record.txval);
                                dr["IGST_Amount"] = Convert.ToDouble(record.iamt);
                                dr["CGST_Amount"] = Convert.ToDouble(record.camt);
                                dr["SGST_Amount"] = Convert.ToDouble(record.samt);
                                dr["Cess_Amount"] = Convert.ToDouble(record.csamt);
                                // Eligibility is one of the text fields copied as-is, with no
                                // conversion.
                                dr["Eligibility"] = record.elg;
                                dr["Total_IGST_ITC"] = Convert.ToDouble(record.tx_i);
                                dr["Total_SGST_ITC"] = Convert.ToDouble(record.tx_s);
                                dr["Total_CGST_ITC"] = Convert.ToDouble(record.tx_c);
                                dr["Total_Cess_ITC"] = Convert.ToDouble(record.tx_cs);
                                dr["Is_Sez"] = record.is_sez;
                                dr["Sez_GSTIN"] = record.stin;
                                dr["Bill_Of_Entry_Number"] = record.boe_num;
                                dr["Bill_Of_Entry_Value"] = Convert.ToDouble(record.boe_val);
                                dr["Bill_Of_Entry_Date"] = record.boe_dt;
                                dr["Port_Code"] = record.port_code;
                                dr["Advance_Amount"] = Convert.ToDouble(record.adamt);
                                dr["Errormessage"] = record.errormessage;
                                dr["Errorcode"] = record.errorcode;

                                // The counters come from the detail, not the record; a detail with
                                // 3 error records gives 3 rows that all carry the same three
                                // counts.
                                dr["TotalRecordsCount"] = itm.TotalRecordsCount;
                                dr["ProcessedRecordscount"] = itm.ProcessedRecordscount;
                                dr["ErrorRecordsCount"] = itm.ErrorRecordsCount;

                                dtItc.Rows.Add(dr);
                            }
                        }
                        else
                        {
                            // The helper receives the table itself, so anything it adds lands in
                            // the result that is returned.
                            GlobalClass.TotalErrorRecords_gstr2(dtItc, itm);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A table that was partly filled is discarded, so the caller gets either a full
                // table or null.
                dtItc = null;
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }

            return dtItc;
        }

        /// <summary>
        /// To get DataTable structure
        /// </summary>
        /// <returns></returns>
        private DataTable GetITCRVSLDataTableStructure()
        {
            // The column order here sets the order of the columns in the exported worksheet,
            // whatever the order of the assignments above; Bill_Of_Entry_Date comes before
            // Bill_Of_Entry_Value.
            DataTable dtImpg = new DataTable()
            {
                TableName = "ITCRVSL",
                Columns = {
                    {"GSTIN",typeof(string)},
                    {"Return_Period",typeof(string)},
                    {"Invoice_Value",typeof(double)},
                    {"Rate",typeof(double)},
                    {"Taxable_Value",typeof(double)},
                    {"IGST_Amount",typeof(double)},
                    {"CGST_Amount",typeof(double)},
                    {"SGST_Amount",typeof(double)},
                    {"Cess_Amount",typeof(double)},
                    {"Eligibility",typeof(string)},
                    {"Total_IGST_ITC",typeof(double)},
                    {"Total_SGST_ITC",typeof(double)},
                    {"Total_CGST_ITC",typeof(double)},
                    {"Total_Cess_ITC",typeof(double)},
                    {"Is_Sez",typeof(string)},
                    {"Sez_GSTIN",typeof(string)},
                    {"Bill_Of_Entry_Number",typeof(string)},
                    {"Bill_Of_Entry_Date",typeof(string)},
                    {"Bill_Of_Entry_Value",typeof(double)},
                    {"Port_Code",typeof(string)},
                    {"Advance_Amount",typeof(double)},
                    {"Errormessage",typeof(string)},
                    {"Errorcode",typeof(string)},
                    {"TotalRecordsCount",typeof(int)},
                    {"ProcessedRecordscount",typeof(int)},
                    {"ErrorRecordsCount",typeof(int)}
                }
            };

            return dtImpg;
        }
    }
}
