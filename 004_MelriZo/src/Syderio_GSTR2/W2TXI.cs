/*
 * Turns the TXI section of a GSTR-2 result into a DataTable named TXI, with the same 26 columns as
 * the ITCRVSL table. Each error record inside each G2Detail becomes one row, with nullable amounts
 * converted to double and the detail's three counters repeated on the row. A detail with no
 * ErrorRecords is passed, with the table, to GlobalClass.TotalErrorRecords_gstr2. The method
 * returns null for a null list or after any exception, which it logs. Otherwise it returns the
 * table, which may have no rows.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace MelriZo.Syderio_GSTR2
{
    class W2TXI
    {
        /// <summary>
        /// To generate DataTable from JSON object
        /// </summary>
        /// <param name="jmodelTxi"></param>
        /// <returns></returns>
        public DataTable GenerateDataTableFromJson_txi(List<G2Detail> jmodelTxi)
        {
            // Starts as null, so a missing input list is reported as null rather than as an empty
            // table.
            DataTable dtTxi = null;
            try
            {
                if (jmodelTxi != null)
                {
                    // Built before the loop, so an empty list still returns a table with all its
                    // columns.
                    dtTxi = GetTXIDataTableStructure();

                    foreach (G2Detail itm in jmodelTxi)
                    {
                        // Row building depends on ErrorRecords being present; a null list sends
                        // the detail to the summary helper instead.
                        if (itm.ErrorRecords != null)
                        {
                            foreach (G2ErrorRecord record in itm.ErrorRecords)
                            {
                                DataRow dr = dtTxi.NewRow();

                                dr["GSTIN"] = record.gstin;
                                dr["Return_Period"] = record.fp;
                                // A null amount becomes 0.0 in the row, so a record with no
                                // invoice value shows 0 in the sheet.
                                dr["Invoice_Value"] = Convert.ToDouble(record.val);
                                dr["Rate"] = Convert.ToDouble(record.rt);
                                dr["Taxable_Value"] = Convert.ToDouble(record.txval);
                                dr["IGST_Amount"] = Convert.ToDouble(record.iamt);
                                dr["CGST_Amount"] = Convert.ToDouble(record.camt);
                                dr["SGST_Amount"] = Convert.ToDouble(record.samt);
                                dr["Cess_Amount"] = Convert.ToDouble(record.csamt);
                                dr["Eligibility"] = record.elg;
                                dr["Total_IGST_ITC"] = Convert.ToDouble(record.tx_i);
                                dr["Total_SGST_ITC"] = Convert.ToDouble(record.tx_s);
                                dr["Total_CGST_ITC"] = Convert.ToDouble(record.tx_c);
                                dr["Total_Cess_ITC"] = Convert.ToDouble(record.tx_cs);
                                // SEZ and bill-of-entry text fields are copied unchanged from the
                                // record.
                                dr["Is_Sez"] = record.is_sez;
                                dr["Sez_GSTIN"] = record.stin;
                                dr["Bill_Of_Entry_Number"] = record.boe_num;
                                dr["Bill_Of_Entry_Value"] = Convert.ToDouble(record.boe_val);
                                dr["Bill_Of_Entry_Date"] = record.boe_dt;
                                dr["Port_Code"] = record.port_code;
                                dr["Advance_Amount"] = Convert.ToDouble(record.adamt);
                                dr["Errormessage"] = record.errormessage;
                                dr["Errorcode"] = record.errorcode;

                                // The same counters are written on each row of one detail; for 2
                                // records, both rows hold identical totals.
                                dr["TotalRecordsCount"] = itm.TotalRecordsCount;
                                dr["ProcessedRecordscount"] = itm.ProcessedRecordscount;
                                dr["ErrorRecordsCount"] = itm.ErrorRecordsCount;

                                // A row is added only after every column is set, so a failure in a
                                // conversion leaves it out of the table.
                                dtTxi.Rows.Add(dr);
                            }
                        }
                        else
                        {
                            // The helper gets the table being built, so anything it adds is part
                            // of the returned result.
                            GlobalClass.TotalErrorRecords_gstr2(dtTxi, itm);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The table is discarded on any failure, so callers never receive a partly built
                // one.
                dtTxi = null;
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }

            return dtTxi;
        }

        /// <summary>
        /// To get DataTable structure
        /// </summary>
        /// <returns></returns>
        private DataTable GetTXIDataTableStructure()
        {
            // Same columns and order as the ITCRVSL schema; the order here decides the column
            // order in the exported sheet.
            DataTable dtImpg = new DataTable()
            {
                TableName = "TXI",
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
