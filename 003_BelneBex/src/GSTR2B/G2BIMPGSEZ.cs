/*
 * Converts Impgsez records into a DataTable named Impgsez, one row per entry in each record's boe
 * list. The record's trdnm and ctin are repeated on each of its rows. Blank dates fall back to
 * 30-12-1899 before dd-MM-yyyy parsing. Any exception, such as a null boe list, is logged and
 * makes the method return null.
 */
using System;
using System.Collections.Generic;
using BelneBex.Class;
namespace BelneBex.GSTR2B
{
    public class G2BIMPGSEZ
    {
        /// <summary>
        /// A record with 3 entries in boe gives 3 rows. A record with an empty boe list gives none.
        /// </summary>
        public System.Data.DataTable GetDataTableFromJsonModel(List<Impgsez> model)
        {
            System.Data.DataTable dt = null;
            try
            {
                if (model != null)
                {
                    dt = GetDataTableColumns();
                    foreach (var item in model)
                    {
                        foreach (Boe itm in item.boe)
                        {
                            System.Data.DataRow dr = dt.NewRow();
                            dr["Bill_Number"] = itm.boenum.CheckForNull();
                            dr["Bill_Date"] = DateTime.ParseExact(string.IsNullOrWhiteSpace(itm.boedt) ? "30-12-1899" : itm.boedt, "dd-MM-yyyy", null);
                            dr["Ref_Date"] = DateTime.ParseExact(string.IsNullOrWhiteSpace(itm.refdt) ? "30-12-1899" : itm.refdt, "dd-MM-yyyy", null);
                            dr["Rec_Date"] = DateTime.ParseExact(string.IsNullOrWhiteSpace(itm.recdt) ? "30-12-1899" : itm.recdt, "dd-MM-yyyy", null);
                            dr["PortCode"] = itm.portcode.CheckForNull();
                            dr["Amended"] = itm.isamd.CheckForNull();
                            dr["Taxable_Value"] = itm.txval;
                            dr["IGST_Amount"] = string.IsNullOrWhiteSpace(itm.igst.ToString()) ? decimal.Zero : itm.igst;
                            dr["Cess_Amount"] = itm.cess;
                            // TradName and Ctin are copied directly, without the CheckForNull call
                            // used for the other string fields.
                            dr["TradName"] = item.trdnm;
                            dr["Ctin"] = item.ctin;

                            dt.Rows.Add(dr);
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
        /// Same columns as the Impg table, plus TradName and Ctin.
        /// </summary>
        public System.Data.DataTable GetDataTableColumns()
        {
            System.Data.DataTable dt = new System.Data.DataTable()
            {
                TableName = "Impgsez",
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
                        { "PortCode", typeof(string)},
                        { "TradName", typeof(string)},
                        { "Ctin", typeof(string)}

                }
            };
            return dt;
        }
    }
}
