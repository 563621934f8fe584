/*
 * Turns the nil-rated part of a GSTR-2 result into a DataTable named NIL, with one row per error
 * record. Its columns are fewer than in the other section tables: there are no eligibility, SEZ,
 * bill-of-entry number or date, or port-code columns. Each row repeats its parent detail's three
 * counters. Details without ErrorRecords are passed to GlobalClass.TotalErrorRecords_gstr2 with
 * the table. A null input or any exception gives null, and the exception is logged.
 */
using System;
using System.Collections.Generic;
using System.Data;


namespace MelriZo.Syderio_GSTR2
{
    class W2NIL
    {
        /// <summary>
        /// To generate DataTable from JSON object
        /// </summary>
        /// <param name="jmodelNil"></param>
        /// <returns></returns>
        public DataTable GenerateDataTableFromJson_nil(List<G2Detail> jmodelNil)
        {
            // The result stays null when no list is given, which callers must handle separately
            // from an empty table.
            DataTable dtNil = null;
            try
            {
                if (jmodelNil != null)
                {
                    // The schema is built only once a list is known to exist, so even an empty
                    // list returns a table with columns.
                    dtNil = GetNILDataTableStructure();

                    foreach (G2Detail itm in jmodelNil)
                    {
                        // Records are read only when a detail carries an error list; otherwise the
                        // summary helper below handles the detail.
                        if (itm.ErrorRecords != null)
                        {
                            foreach (G2ErrorRecord record in itm.ErrorRecords)
                            {
                                DataRow dr = dtNil.NewRow();

                                dr["GSTIN"] = record.gstin;
                                dr["Return_Period"] = record.fp;
                                dr["Invoice_Value"] = Convert.ToDouble(record.val);
                                dr["Rate"] = Convert.ToDouble(record.rt);
                                dr["Taxable_Value"] = Convert.ToDouble(record.txval);
                                dr["IGST_Amount"] = Convert.ToDouble(record.iamt);
                                dr["CGST_Amount"] = Convert.ToDouble(record.camt);
                                dr["SGST_Amount"] = Convert.ToDouble(record.samt);
                                dr["Cess_Amount"] = Convert.ToDouble(record.csamt);
                                dr["Total_IGST_ITC"] = Convert.ToDouble(record.tx_i);
                                dr["Total_SGST_ITC"] = Convert.ToDouble(record.tx_s);
                                dr["Total_CGST_ITC"] = Convert.ToDouble(record.tx_c);
                                dr["Total_Cess_ITC"] = Convert.ToDouble(record.tx_cs);
                                // The bill-of-entry value is kept, but its number and date are
                                // not, because this schema has no columns for them.
                                dr["Bill_Of_Entry_Value"] = Convert.ToDouble(record.boe_val);
                                dr["Advance_Amount"] = Convert.ToDouble(record.adamt);
                                dr["Errormessage"] = record.errormessage;
                                dr["Errorcode"] = record.errorcode;

                                // These totals are copied from the detail onto every row, so
                                // summing them across rows counts them once per record.
                                dr["TotalRecordsCount"] = itm.TotalRecordsCount;
                                dr["ProcessedRecordscount"] = itm.ProcessedRecordscount;
                                dr["ErrorRecordsCount"] = itm.ErrorRecordsCount;

                                dtNil.Rows.Add(dr);
                            }
                        }
                        else
                        {
                            // The table is passed in so the helper can add to the result that is
                            // returned.
                            GlobalClass.TotalErrorRecords_gstr2(dtNil, itm);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any partial content is dropped, so callers see null rather than an incomplete
                // table.
                dtNil = null;
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }

            return dtNil;
        }

        /// <summary>
        /// To get DataTable structure
        /// </summary>
        /// <returns></returns>
        private DataTable GetNILDataTableStructure()
        {
            // The order declared here is the order in which the columns reach the worksheet.
            DataTable dtImpg = new DataTable()
            {
                TableName = "NIL",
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
                    {"Total_IGST_ITC",typeof(double)},
                    {"Total_SGST_ITC",typeof(double)},
                    {"Total_CGST_ITC",typeof(double)},
                    {"Total_Cess_ITC",typeof(double)},
                    {"Bill_Of_Entry_Value",typeof(double)},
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
