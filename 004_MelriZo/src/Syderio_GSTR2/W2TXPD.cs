/*
 * Turns the TXPD section of a GSTR-2 result into a DataTable named TXPD, with the same 26 columns
 * as the TXI and ITCRVSL tables. It walks every G2Detail and adds one row for each error record,
 * converting nullable amounts to double and repeating the detail's three counters on every row. A
 * detail without ErrorRecords is passed to GlobalClass.TotalErrorRecords_gstr2 together with the
 * table. A null list gives null; any exception also gives null and is logged.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace MelriZo.Syderio_GSTR2
{
    class W2TXPD
    {
        /// <summary>
        /// To generate DataTable from JSON object
        /// </summary>
        /// <param name="jmodelTxpd"></param>
        /// <returns></returns>
        public DataTable GenerateDataTableFromJson_txpd(List<G2Detail> jmodelTxpd)
        {
            // Null is returned unchanged when no list is given, separate from an empty but
            // structured table.
            DataTable dtTxpd = null;
            try
            {
                if (jmodelTxpd != null)
                {
                    // The schema is created first, so an empty list still yields a table with
                    // columns and no rows.
                    dtTxpd = GetTXPDDataTableStructure();

                    foreach (G2Detail itm in jmodelTxpd)
                    {
                        // Only details with an error list produce rows here; the others are
                        // handled by the summary helper.
                        if (itm.ErrorRecords != null)
                        {
                            foreach (G2ErrorRecord record in itm.ErrorRecords)
                            {
                                DataRow dr = dtTxpd.NewRow();

                                dr["GSTIN"] = record.gstin;
                                dr["Return_Period"] = record.fp;
                                dr["Invoice_Value"] = Convert.ToDouble(record.val);
                                dr["Rate"] = Convert.ToDouble(record.rt);
                                dr["Taxable_Value"] = Convert.ToDouble(record.txval);
                                dr["IGST_Amount"] = Convert.ToDouble(record.iamt);
                                dr["CGST_Amount"] = Convert.ToDouble(record.camt);
                                dr["SGST_Amount"] = Convert.ToDouble(record.samt);
                                dr["Cess_Amount"] = Convert.ToDouble(record.csamt);
                                // Text fields such as eligibility and port code are copied without
                                // conversion, so their values reach the sheet unchanged.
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

                                // Counters belong to the detail and are duplicated on each of its
                                // rows; totals should be read once per detail, not summed across
                                // rows.
                                dr["TotalRecordsCount"] = itm.TotalRecordsCount;
                                dr["ProcessedRecordscount"] = itm.ProcessedRecordscount;
                                dr["ErrorRecordsCount"] = itm.ErrorRecordsCount;

                                // Rows are added one at a time, so an exception partway through
                                // stops the loop and leads to the null result below.
                                dtTxpd.Rows.Add(dr);
                            }
                        }
                        else
                        {
                            // The helper receives the table itself, so what it writes becomes part
                            // of the result.
                            GlobalClass.TotalErrorRecords_gstr2(dtTxpd, itm);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A table that was partly filled is dropped, so the caller gets null instead of
                // incomplete rows.
                dtTxpd = null;
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }

            return dtTxpd;
        }

        /// <summary>
        /// To get DataTable structure
        /// </summary>
        /// <returns></returns>
        private DataTable GetTXPDDataTableStructure()
        {
            // The declared order, with Bill_Of_Entry_Date before Bill_Of_Entry_Value, is the order
            // the columns take in the worksheet.
            DataTable dtImpg = new DataTable()
            {
                TableName = "TXPD",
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
