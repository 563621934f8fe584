/*
 * Builds a DataTable named "B2CS" either from G1Detail error results or from the flat B2cs list of
 * SYDERIO_GSP_MGSTR1. The error path writes one row per error record, copying in that detail's
 * counts, and hands details with a null ErrorRecords to GlobalClass.TotalErrorRecords_gstr1. The
 * model path has no nesting to walk, so each B2cs entry becomes exactly one row. Both paths use
 * GetB2CSDataTableStructure and return null on null input or on a logged exception.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace MelriZo.Syderio_GSTR1
{
    class W1B2CS
    {
        /// <summary>
        /// Empty input gives an empty table, and null input or any exception gives null. Each error
        /// record adds one row that also repeats its detail's three counts.
        /// </summary>
        public DataTable GenerateDataTableFromJson_b2cs(List<G1Detail> jmodelB2cs)
        {
            DataTable dt = null;
            try
            {
                if (jmodelB2cs != null)
                {
                    dt = GetB2CSDataTableStructure();
                    foreach (G1Detail record in jmodelB2cs)
                    {
                        if (record.ErrorRecords != null)
                        {
                            foreach (G1ErrorRecord erroritem in record.ErrorRecords)
                            {
                                DataRow dr = dt.NewRow();
                                dr["Place_Of_Supply"] = erroritem.pos;
                                // The converted doubles are stored as the columns' types: decimal
                                // for Rate, CGST, SGST and cess, object for IGST_Amount (which
                                // keeps the double), and double for Taxable_Value.
                                dr["Rate"] = Convert.ToDouble(erroritem.rt);
                                dr["IGST_Amount"] = Convert.ToDouble(erroritem.iamt);
                                dr["CGST_Amount"] = Convert.ToDouble(erroritem.camt);
                                dr["SGST_Amount"] = Convert.ToDouble(erroritem.samt);
                                dr["Cess_Amount"] = Convert.ToDouble(erroritem.csamt);
                                dr["ECommerceGSTN"] = erroritem.etin;
                                dr["Taxable_Value"] = Convert.ToDouble(erroritem.txval);
                                // B2cs_Type is set only from the error record's typ here, and from
                                // the model's typ in the other path.
                                dr["B2cs_Type"] = erroritem.typ;
                                dr["Errormessage"] = erroritem.errormessage;
                                dr["Errorcode"] = erroritem.errorcode;
                                dr["TotalRecordsCount"] = record.TotalRecordsCount;
                                dr["ProcessedRecordscount"] = record.ProcessedRecordscount;
                                dr["ErrorRecordsCount"] = record.ErrorRecordsCount;
                                dt.Rows.Add(dr);
                            }
                        }
                        else
                        {
                            // Reached only for a null ErrorRecords; an empty list neither adds
                            // rows nor calls this.
                            GlobalClass.TotalErrorRecords_gstr1(dt, record);
                        }
                    }
                    return dt;
                }
            }
            catch (Exception ex)
            {
                dt = null;
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return dt;
        }

        /// <summary>
        /// Rate and most amounts are decimal, Taxable_Value is double, and IGST_Amount is object,
        /// so each value assigned is stored as that column's type.
        /// </summary>
        private DataTable GetB2CSDataTableStructure()
        {
            DataTable dt = new DataTable
            {
                TableName = "B2CS",
                Columns =
                {
                    {"B2cs_Type",typeof(string)},
                    {"Place_Of_Supply",typeof(string)},
                    {"Rate",typeof(decimal)},
                    {"Taxable_Value",typeof(double)},
                    {"IGST_Amount",typeof(object)},
                    {"CGST_Amount",typeof(decimal)},
                    {"SGST_Amount",typeof(decimal)},
                    {"Cess_Amount",typeof(decimal)},
                    {"ECommerceGSTN",typeof(string)},
                    {"Errormessage",typeof(string)},
                    {"Errorcode",typeof(string)},
                    {"TotalRecordsCount",typeof(int)},
                    {"ProcessedRecordscount",typeof(int)},
                    {"ErrorRecordsCount",typeof(int)}
                }
            };
            return dt;
        }

        /// <summary>
        /// One row per entry; for example, three entries give three rows. A null entry in the list
        /// throws, and the catch then returns null in place of the partial table.
        /// </summary>
        public DataTable GetDataTableFromJson_wb2cs(List<SYDERIO_GSP_MGSTR1.B2cs> jmodelB2CS)
        {
            DataTable dt = null;
            try
            {
                if (jmodelB2CS != null)
                {
                    dt = GetB2CSDataTableStructure();
                    foreach (SYDERIO_GSP_MGSTR1.B2cs item in jmodelB2CS)
                    {
                        DataRow row = dt.NewRow();
                        row["Errorcode"] = item.error_cd;
                        row["Errormessage"] = item.error_msg;
                        row["B2cs_Type"] = item.typ;
                        row["Place_Of_Supply"] = item.pos;
                        // The int rate and the double amounts are converted to the decimal columns
                        // when stored.
                        row["Rate"] = item.rt;
                        row["Taxable_Value"] = item.txval;
                        // The model has no IGST or e-commerce value, so IGST_Amount, ECommerceGSTN
                        // and the three count columns stay empty.
                        row["SGST_Amount"] = item.samt;
                        row["CGST_Amount"] = item.camt;
                        row["Cess_Amount"] = item.csamt;
                        dt.Rows.Add(row);
                    }
                }
            }
            catch (Exception e1)
            {
                dt = null;
                GlobalClass.WriteLog(e1, GlobalClass.LogType.Error);
            }
            return dt;
        }
    }
}
