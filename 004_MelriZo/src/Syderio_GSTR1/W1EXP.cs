/*
 * Converts EXP section data into a DataTable named EXP. GenerateDataTableFromJson_exp reads the
 * upload response details and writes one row per error record. GetDataTableFromJson_wexp flattens
 * SYDERIO_GSP_MGSTR1.Exp entries down through invoices to their items. Both use
 * GetEXPDataTableStructure for the layout. Both return null for null input or when any row throws,
 * which discards rows already built.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace MelriZo.Syderio_GSTR1
{
    class W1EXP
    {
        /// <summary>
        /// Only details that carry ErrorRecords add rows; the others are handed, with the table, to
        /// GlobalClass.TotalErrorRecords_gstr1. An empty input list gives an empty, non-null table,
        /// which FrmSummary leaves out of its DataSet.
        /// </summary>
        public DataTable GenerateDataTableFromJson_exp(List<G1Detail> jmodelExp)
        {
            DataTable dt = null;
            try
            {
                if (jmodelExp != null)
                {
                    dt = GetEXPDataTableStructure();
                    foreach (var item in jmodelExp)
                    {
                        if (item.ErrorRecords != null)
                        {
                            foreach (var item1 in item.ErrorRecords)
                            {
                                var row = dt.NewRow();
                                row["Rate"] = Convert.ToDouble(item1.rt);
                                row["IGST_Amount"] = Convert.ToDouble(item1.iamt);
                                row["CGST_Amount"] = Convert.ToDouble(item1.camt);
                                row["SGST_Amount"] = Convert.ToDouble(item1.samt);
                                row["Cess_Amount"] = Convert.ToDouble(item1.csamt);
                                row["Invoice_Number"] = item1.inum;
                                row["Invoice_Date"] = item1.idt;
                                row["Invoice_Value"] = Convert.ToDouble(item1.val);
                                row["Taxable_Value"] = Convert.ToDouble(item1.txval);
                                // Shipping bill fields are copied as given, without conversion.
                                row["Shipping_Port_Number"] = item1.sbpcode;
                                row["Shipping_Bill_Number"] = item1.sbnum;
                                row["Shipping_Bill_Date"] = item1.sbdt;
                                row["Errormessage"] = item1.errormessage;
                                row["Errorcode"] = item1.errorcode;
                                // The detail-level counts repeat on each of that detail's error
                                // rows.
                                row["TotalRecordsCount"] = item.TotalRecordsCount;
                                row["ProcessedRecordscount"] = item.ProcessedRecordscount;
                                row["ErrorRecordsCount"] = item.ErrorRecordsCount;
                                dt.Rows.Add(row);
                            }
                        }
                        else
                        {
                            GlobalClass.TotalErrorRecords_gstr1(dt, item);
                        }
                    }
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
        /// Returns a new empty table on every call. The column order is the order a bound grid
        /// shows by default.
        /// </summary>
        private DataTable GetEXPDataTableStructure()
        {
            DataTable dt = new DataTable()
            {
                TableName = "EXP",
                Columns =
                {
                    {"Invoice_Number", typeof(string)},
                    {"Invoice_Date", typeof(string)},
                    {"Invoice_Value", typeof(decimal)},
                    {"Shipping_Port_Number", typeof(string)},
                    {"Shipping_Bill_Number",  typeof(string)},
                    {"Shipping_Bill_Date",  typeof(string)},
                    {"Rate", typeof(decimal)},
                    {"Taxable_Value", typeof(double)},
                    {"IGST_Amount", typeof(object)},
                    {"CGST_Amount", typeof(decimal)},
                    {"SGST_Amount", typeof(decimal)},
                    {"Cess_Amount", typeof(decimal)},
                    {"Errormessage", typeof(string)},
                    {"Errorcode", typeof(string)},
                    {"TotalRecordsCount", typeof(Int32)},
                    {"ProcessedRecordscount", typeof(Int32)},
                    {"ErrorRecordsCount", typeof(Int32)}
                }
            };
            return dt;

        }
        /// <summary>
        /// Three nested loops give one row per item. For example, an entry with two invoices
        /// holding 3 and 1 items yields 4 rows, each repeating the entry's error_msg and error_cd
        /// and the invoice header. A null inv or itms list throws, and the method returns null.
        /// </summary>
        public DataTable GetDataTableFromJson_wexp(List<SYDERIO_GSP_MGSTR1.Exp> jmodelEXP)
        {
            DataTable dt = null;
            try
            {
                if (jmodelEXP != null)
                {
                    dt = GetEXPDataTableStructure();
                    foreach (var item in jmodelEXP)
                    {
                        foreach (var item1 in item.inv)
                        {
                            foreach (var item2 in item1.itms)
                            {
                                var row = dt.NewRow();
                                row["Errormessage"] = item.error_msg;
                                row["Invoice_Number"] = item1.inum;
                                row["Invoice_Date"] = item1.idt;
                                row["Invoice_Value"] = item1.val;
                                row["Shipping_Port_Number"] = item1.sbpcode;
                                row["Shipping_Bill_Number"] = item1.sbnum;
                                row["Shipping_Bill_Date"] = item1.sbdt;
                                // Only Rate, Taxable_Value and Cess_Amount come from the item.
                                // IGST, CGST, SGST and the three count columns stay DBNull.
                                row["Rate"] = item2.rt;
                                row["Taxable_Value"] = item2.txval;
                                row["Cess_Amount"] = item2.csamt;
                                row["Errorcode"] = item.error_cd;
                                dt.Rows.Add(row);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                dt = null;
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return dt;
        }
    }
}
