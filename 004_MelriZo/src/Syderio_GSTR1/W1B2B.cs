/*
 * Builds a DataTable named "B2B" from two sources that share the column layout in
 * GetB2BDataTableStructure. GenerateDataTableFromJson_b2b reads G1Detail results: it writes one
 * row per error record with the detail's counts, and passes details without error records to
 * GlobalClass.TotalErrorRecords_gstr1. GetDataTableFromJson_wb2b flattens the SYDERIO_GSP_MGSTR1
 * model, from group to invoice to item, into one row per item. Both methods return null for null
 * input and, after logging, for any exception, rather than a partial table.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace MelriZo.Syderio_GSTR1
{
    class W1B2B
    {
        /// <summary>
        /// Yields one row per error record. Null input or any exception gives null, and an empty
        /// list gives an empty table. For example, details holding 2 and 3 error records give 5
        /// rows, and each row carries its own detail's counts.
        /// </summary>
        public DataTable GenerateDataTableFromJson_b2b(List<G1Detail> jmodelB2b)
        {
            DataTable dt = null;
            try
            {
                if (jmodelB2b != null)
                {
                    dt = GetB2BDataTableStructure();
                    foreach (G1Detail record in jmodelB2b)
                    {
                        if (record.ErrorRecords != null)
                        {
                            foreach (G1ErrorRecord erroritem in record.ErrorRecords)
                            {
                                DataRow dr = dt.NewRow();
                                // Place_Of_Supply is a double column in this table, so the pos
                                // value must convert to a number. If it does not, the assignment
                                // throws and the method returns null.
                                dr["Place_Of_Supply"] = erroritem.pos;
                                dr["Rate"] = Convert.ToDouble(erroritem.rt);
                                dr["IGST_Amount"] = Convert.ToDouble(erroritem.iamt);
                                dr["CGST_Amount"] = Convert.ToDouble(erroritem.camt);
                                dr["SGST_Amount"] = Convert.ToDouble(erroritem.samt);
                                dr["Cess_Amount"] = Convert.ToDouble(erroritem.csamt);
                                dr["GSTIN_Of_Receipient"] = erroritem.ctin;
                                dr["Invoice_Number"] = erroritem.inum;
                                dr["Invoice_Date"] = erroritem.idt;
                                dr["Invoice_Value"] = Convert.ToDouble(erroritem.val);
                                dr["Reverse_Charge"] = erroritem.rchrg;
                                dr["ECommerceGSTN"] = erroritem.etin;
                                dr["Invoice_Type"] = erroritem.inv_typ;
                                dr["Taxable_Value"] = Convert.ToDouble(erroritem.txval);
                                dr["Errormessage"] = erroritem.errormessage;
                                dr["Errorcode"] = erroritem.errorcode;
                                dr["TotalRecordsCount"] = record.TotalRecordsCount;
                                dr["ProcessedRecordscount"] = record.ProcessedRecordscount;
                                dr["ErrorRecordsCount"] = record.ErrorRecordsCount;
                                // Empty but non-null ErrorRecords lists fall through here without
                                // adding rows or calling GlobalClass.
                                dt.Rows.Add(dr);
                            }
                        }
                        else
                        {
                            // Only a null ErrorRecords reaches this call, which receives the same
                            // table the rows go into.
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
        /// Both entry points call this, so a renamed or retyped column changes both outputs. Each
        /// call returns a new table.
        /// </summary>
        private DataTable GetB2BDataTableStructure()
        {
            DataTable dt = new DataTable
            {
                TableName = "B2B",
                Columns =
                    {
                        {"GSTIN_Of_Receipient",typeof(string)},
                        {"Invoice_Number",typeof(string)},
                        {"Invoice_Date",typeof(string)},
                        {"Invoice_Type",typeof(string)},
                        {"Place_Of_Supply",typeof(double)},
                        {"Reverse_Charge",typeof(string)},
                        {"Invoice_Value",typeof(double)},
                        {"Rate",typeof(double)},
                        {"IGST_Amount",typeof(double)},
                        {"CGST_Amount",typeof(double)},
                        {"SGST_Amount",typeof(double)},
                        {"Cess_Amount",typeof(double)},
                        {"Taxable_Value",typeof(double)},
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
        /// Writes one row per item, so the row count is the total number of items across all
        /// invoices of all groups. For example, one group with an invoice of two items plus another
        /// group with an invoice of one item gives three rows. IGST_Amount, ECommerceGSTN and the
        /// three count columns stay empty, because the model has no values for them.
        /// </summary>
        public DataTable GetDataTableFromJson_wb2b(List<SYDERIO_GSP_MGSTR1.B2b> jModelb2b)
        {
            DataTable dt = null;
            try
            {
                if (jModelb2b != null)
                {
                    dt = GetB2BDataTableStructure();
                    foreach (SYDERIO_GSP_MGSTR1.B2b INItem in jModelb2b)
                    {
                        // A null inv, itms or itm_det throws here or below, and the catch turns
                        // the whole result into null.
                        foreach (SYDERIO_GSP_MGSTR1.Inv item in INItem.inv)
                        {
                            foreach (SYDERIO_GSP_MGSTR1.Itm itmitem in item.itms)
                            {
                                DataRow row = dt.NewRow();
                                // Group-level fields are written again on every item row of every
                                // invoice in the group.
                                row["Errorcode"] = INItem.error_cd;
                                row["Errormessage"] = INItem.error_msg;
                                row["GSTIN_Of_Receipient"] = INItem.ctin;
                                row["Invoice_Number"] = item.inum;
                                row["Invoice_Date"] = item.idt;
                                // The int invoice value, and pos on the next line, are converted
                                // to the double columns of this table. A non-numeric pos therefore
                                // fails the whole call.
                                row["Invoice_Value"] = item.val;
                                row["Place_Of_Supply"] = item.pos;
                                row["Reverse_Charge"] = item.rchrg;
                                row["Invoice_Type"] = item.inv_typ;
                                // The int rate goes into a double column, and the detail's double
                                // amounts are stored unchanged.
                                row["Rate"] = itmitem.itm_det.rt;
                                row["SGST_Amount"] = itmitem.itm_det.samt;
                                row["CGST_Amount"] = itmitem.itm_det.camt;
                                row["Cess_Amount"] = itmitem.itm_det.csamt;
                                row["Taxable_Value"] = itmitem.itm_det.txval;
                                dt.Rows.Add(row);
                            }
                        }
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
