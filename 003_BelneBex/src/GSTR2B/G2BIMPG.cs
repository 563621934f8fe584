/*
 * Converts Impg records into a DataTable named Impg, one row per record with no nested loop. Every
 * date field falls back to 30-12-1899 when blank, so parsing only fails on a non-blank value that
 * isn't in dd-MM-yyyy form. The New variant reads GSTR2BNew.Impg and always writes 30-12-1899 into
 * Rec_Date. Any exception is logged, and null is returned instead of a partial table.
 */
using System;
using System.Collections.Generic;
using BelneBex.Class;
namespace BelneBex.GSTR2B
{
    public class G2BIMPG
    {
        public System.Data.DataTable GetDataTableFromJsonModel(List<Impg> model)
        {
            System.Data.DataTable dt = null;
            try
            {
                if (model != null)
                {
                    dt = GetDataTableColumns();
                    foreach (var item in model)
                    {
                        System.Data.DataRow dr = dt.NewRow();
                        dr["Bill_Number"] = item.boenum.CheckForNull();
                        // For example, a boedt of "" is parsed as 30-12-1899. A value such as
                        // "2023-03-05" throws FormatException, and the whole call returns null.
                        dr["Bill_Date"] = DateTime.ParseExact(string.IsNullOrWhiteSpace(item.boedt) ? "30-12-1899" : item.boedt, "dd-MM-yyyy", null);
                        dr["Ref_Date"] = DateTime.ParseExact(string.IsNullOrWhiteSpace(item.refdt) ? "30-12-1899" : item.refdt, "dd-MM-yyyy", null);
                        dr["Rec_Date"] = DateTime.ParseExact(string.IsNullOrWhiteSpace(item.recdt) ? "30-12-1899" : item.recdt, "dd-MM-yyyy", null);
                        dr["PortCode"] = item.portcode.CheckForNull();
                        dr["Amended"] = item.isamd.CheckForNull();
                        dr["Taxable_Value"] = item.txval;
                        // igst is a non-nullable decimal here, so its text is never blank and the
                        // value is copied as is.
                        dr["IGST_Amount"] = string.IsNullOrWhiteSpace(item.igst.ToString()) ? decimal.Zero : item.igst;
                        dr["Cess_Amount"] = item.cess;

                        dt.Rows.Add(dr);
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
        /// The column order here differs from the assignment order in the converters. That has no
        /// effect, because rows are filled by column name.
        /// </summary>
        public System.Data.DataTable GetDataTableColumns()
        {
            System.Data.DataTable dt = new System.Data.DataTable()
            {
                TableName = "Impg",
                Columns =
                {

                        { "Bill_Date", typeof(DateTime) },
                        { "Amended", typeof(string) },
                        { "Rec_Date", typeof(DateTime)},
                        { "Ref_Date", typeof(DateTime)},
                        { "Taxable_Value", typeof(decimal)},
                        { "Bill_Number", typeof(string)},
                        { "Cess_Amount", typeof(decimal)},
                        { "IGST_Amount", typeof(decimal)},
                        { "PortCode", typeof(string)}

                }
            };
            return dt;
        }
        /// <summary>
        /// Same mapping for GSTR2BNew.Impg, except Rec_Date. That column is set to the fixed date
        /// 30-12-1899 on every row instead of being read from the item.
        /// </summary>
        public System.Data.DataTable GetDataTableFromJsonModelNew(List<BelneBex.GSTR2BNew.Impg> model)
        {
            System.Data.DataTable dt = null;
            try
            {
                if (model != null)
                {
                    dt = GetDataTableColumns();
                    foreach (BelneBex.GSTR2BNew.Impg item in model)
                    {
                        System.Data.DataRow dr = dt.NewRow();
                        dr["Bill_Number"] = item.boenum.CheckForNull();
                        dr["Bill_Date"] = DateTime.ParseExact(string.IsNullOrWhiteSpace(item.boedt) ? "30-12-1899" : item.boedt, "dd-MM-yyyy", null);
                        dr["Ref_Date"] = DateTime.ParseExact(string.IsNullOrWhiteSpace(item.refdt) ? "30-12-1899" : item.refdt, "dd-MM-yyyy", null);
                        dr["Rec_Date"] = DateTime.ParseExact("30-12-1899", "dd-MM-yyyy", null);
                        dr["PortCode"] = item.portcode.CheckForNull();
                        dr["Amended"] = item.isamd.CheckForNull();
                        dr["Taxable_Value"] = item.txval;
                        dr["IGST_Amount"] = string.IsNullOrWhiteSpace(item.igst.ToString()) ? 0 : item.igst;
                        dr["Cess_Amount"] = item.cess;

                        dt.Rows.Add(dr);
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
