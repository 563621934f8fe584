/*
 * Builds a DataTable named "B2CL" from either G1Detail error results or the SYDERIO_GSP_MGSTR1
 * B2cl model, using one shared column layout. The error-result path writes one row per error
 * record with its detail's counts, and passes details with a null ErrorRecords to
 * GlobalClass.TotalErrorRecords_gstr1. The model path flattens group, invoice and item into one
 * row per item. Null input gives null, and any exception is logged and also gives null.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace MelriZo.Syderio_GSTR1
{
    class W1B2CL
    {
        /// <summary>
        /// One row per error record; for example, a single detail with four error records gives
        /// four rows. An empty list gives an empty table, and null input or a failed conversion
        /// gives null.
        /// </summary>
        public DataTable GenerateDataTableFromJson_b2cl(List<G1Detail> jmodelB2cl)
        {
            DataTable dt = null;
            try
            {
                if (jmodelB2cl != null)
                {
                    dt = GetB2CLDataTableStructure();
                    foreach (G1Detail record in jmodelB2cl)
                    {
                        if (record.ErrorRecords != null)
                        {
                            foreach (G1ErrorRecord erroritem in record.ErrorRecords)
                            {
                                DataRow dr = dt.NewRow();
                                // Place_Of_Supply is a string column here, unlike the double
                                // column in the B2B table, so any pos text is stored as given.
                                dr["Place_Of_Supply"] = erroritem.pos;
                                dr["Rate"] = Convert.ToDouble(erroritem.rt);
                                dr["IGST_Amount"] = Convert.ToDouble(erroritem.iamt);
                                dr["CGST_Amount"] = Convert.ToDouble(erroritem.camt);
                                dr["SGST_Amount"] = Convert.ToDouble(erroritem.samt);
                                dr["Cess_Amount"] = Convert.ToDouble(erroritem.csamt);
                                dr["Invoice_Number"] = erroritem.inum;
                                dr["Invoice_Date"] = erroritem.idt;
                                dr["Invoice_Value"] = Convert.ToDouble(erroritem.val);
                                dr["ECommerceGSTN"] = erroritem.etin;
                                dr["Taxable_Value"] = Convert.ToDouble(erroritem.txval);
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
                            // Reached only when ErrorRecords is null; an empty list adds nothing
                            // and skips this call.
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
        /// Shared by both entry points. A new table is returned on each call, so separate
        /// conversions do not share rows.
        /// </summary>
        private DataTable GetB2CLDataTableStructure()
        {
            DataTable dt = new DataTable
            {
                TableName = "B2CL",
                Columns =
                    {
                        {"Invoice_Number",typeof(string)},
                        {"Invoice_Date",typeof(string)},
                        {"Place_Of_Supply",typeof(string)},
                        {"Invoice_Value",typeof(double)},
                        {"Rate",typeof(double)},
                        {"Taxable_Value",typeof(double)},
                        {"IGST_Amount",typeof(double)},
                        {"CGST_Amount",typeof(double)},
                        {"SGST_Amount",typeof(double)},
                        {"Cess_Amount",typeof(double)},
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
        /// One row per item across all invoices and groups; for example, a group of two invoices
        /// with three items each gives six rows. A null inv, itms or itm_det throws, and the catch
        /// returns null in place of the partial table.
        /// </summary>
        public DataTable GetDataTableFromJson_wb2cl(List<SYDERIO_GSP_MGSTR1.B2cl> jmodelB2CL)
        {
            DataTable dt = null;
            try
            {
                if (jmodelB2CL != null)
                {
                    dt = GetB2CLDataTableStructure();
                    foreach (SYDERIO_GSP_MGSTR1.B2cl INItem in jmodelB2CL)
                    {
                        foreach (SYDERIO_GSP_MGSTR1.Inv_b2cl item in INItem.inv)
                        {
                            foreach (SYDERIO_GSP_MGSTR1.Itm_b2cl itmitem in item.itms)
                            {
                                DataRow row = dt.NewRow();
                                row["Errormessage"] = INItem.error_msg;
                                // pos comes from the group, not the invoice, so every row from one
                                // B2cl group has the same place of supply.
                                row["Place_Of_Supply"] = INItem.pos;
                                row["Invoice_Number"] = item.inum;
                                row["Invoice_Date"] = item.idt;
                                row["Invoice_Value"] = item.val;
                                row["Rate"] = itmitem.itm_det.rt;
                                row["Taxable_Value"] = itmitem.itm_det.txval;
                                // Only the IGST and cess amounts exist in this detail.
                                // CGST_Amount, SGST_Amount, ECommerceGSTN and the count columns
                                // stay empty.
                                row["IGST_Amount"] = itmitem.itm_det.iamt;
                                row["Cess_Amount"] = itmitem.itm_det.csamt;
                                row["Errorcode"] = INItem.error_cd;
                                dt.Rows.Add(row);
                            }
                        }
                    }
                }
            }
            catch (Exception e1)
            {
                // The log is the only place the cause of a failure is kept; the caller gets null.
                dt = null;
                GlobalClass.WriteLog(e1, GlobalClass.LogType.Error);
            }
            return dt;
        }
    }
}
