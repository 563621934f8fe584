/*
 * Turns a list of G1Detail results for the AT section into a DataTable named "AT". Each error
 * record under a detail becomes one row, and that row also carries the detail's total, processed
 * and error counts. A detail whose ErrorRecords is null is handed, together with the table, to
 * GlobalClass.TotalErrorRecords_gstr1 instead. Any exception is logged and makes the result null.
 */
using MelriZo.Syderio_GSTR1;
using System;
using System.Collections.Generic;
using System.Data;

namespace MelriZo.Syderio_GSTR1
{
    class W1AT
    {
        /// <summary>
        /// Returns null for null input or on any failure. An empty list gives an empty table with
        /// all columns. For example, one detail with three error records gives three rows, and each
        /// row repeats the same three counts.
        /// </summary>
        public DataTable GenerateDataTableFromJson_at(List<G1Detail> jmodelAt)
        {
            DataTable dt = null;
            try
            {
                if (jmodelAt != null)
                {
                    dt = GetATDataTableStructure();
                    foreach (G1Detail record in jmodelAt)
                    {
                        // An empty but non-null ErrorRecords list adds no rows and also skips the
                        // GlobalClass call.
                        if (record.ErrorRecords != null)
                        {
                            foreach (G1ErrorRecord erroritem in record.ErrorRecords)
                            {
                                DataRow dr = dt.NewRow();
                                dr["Place_Of_Supply"] = erroritem.pos;
                                dr["Supply_Type"] = erroritem.sply_ty;
                                dr["Rate"] = Convert.ToDouble(erroritem.rt);
                                dr["IGST_Amount"] = Convert.ToDouble(erroritem.iamt);
                                dr["CGST_Amount"] = Convert.ToDouble(erroritem.camt);
                                dr["SGST_Amount"] = Convert.ToDouble(erroritem.samt);
                                dr["Cess_Amount"] = Convert.ToDouble(erroritem.csamt);
                                dr["Errormessage"] = erroritem.errormessage;
                                dr["Errorcode"] = erroritem.errorcode;
                                // The counts belong to the detail, not the error record, so they
                                // are the same on every row produced from one detail.
                                dr["TotalRecordsCount"] = record.TotalRecordsCount;
                                dr["ProcessedRecordscount"] = record.ProcessedRecordscount;
                                dr["ErrorRecordsCount"] = record.ErrorRecordsCount;
                                dt.Rows.Add(dr);
                            }
                        }
                        else
                        {
                            GlobalClass.TotalErrorRecords_gstr1(dt, record);
                        }
                    }
                    return dt;
                }
            }
            catch (Exception ex)
            {
                // Rows added before the failure are dropped with the table; the caller sees only
                // null, and the cause appears only in the log.
                dt = null;
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return dt;
        }

        /// <summary>
        /// Returns a new empty table on each call, so rows from one conversion cannot mix with
        /// another.
        /// </summary>
        private DataTable GetATDataTableStructure()
        {
            DataTable dt = new DataTable
            {
                TableName = "AT",
                Columns =
                    {
                        {"Place_Of_Supply",typeof(string)},
                        {"Supply_Type",typeof(string)},
                        {"Rate",typeof(decimal)},
                        {"IGST_Amount",typeof(object)},
                        {"CGST_Amount",typeof(decimal)},
                        {"SGST_Amount",typeof(decimal)},
                        {"Cess_Amount",typeof(decimal)},
                        {"Errormessage",typeof(string)},
                        {"Errorcode",typeof(string)},
                        {"TotalRecordsCount",typeof(int)},
                        {"ProcessedRecordscount",typeof(int)},
                        {"ErrorRecordsCount",typeof(int)}

                    }
            };
            return dt;
        }
    }
}
