/*
 * Flattens amended note records (Cdnra) into a DataTable named cdnra, one row per note item, using
 * the schema from GetDataTableColumns. Each row carries the supplier fields, the note fields and
 * the item amounts. It also carries the original note's type, number and date, read from onttyp,
 * ontnum and ontdt. Any exception discards the table, is logged, and makes the method return null.
 */
using System;
using System.Collections.Generic;
using BelneBex.Class;
namespace BelneBex.GSTR2B
{
    public class G2BCDNRA
    {
        /// <summary>
        /// Walks supplier, then note, then item. A note with 3 items produces 3 rows that repeat
        /// the same note and original-note values. Returns null for a null model.
        /// </summary>
        public System.Data.DataTable GetDataTableFromJsonModel(List<Cdnra> model)
        {
            System.Data.DataTable dt = null;
            try
            {
                if (model != null)
                {
                    dt = GetDataTableColumns();
                    foreach (var item in model)
                    {
                        foreach (CdnInv inv in item.nt)
                        {
                            foreach (var itm in inv.items)
                            {
                                System.Data.DataRow dr = dt.NewRow();
                                dr["Ctin"] = item.ctin.CheckForNull();
                                dr["Note_Type"] = inv.typ.CheckForNull();
                                dr["Note_SupType"] = inv.suptyp.CheckForNull();
                                dr["Note_Number"] = inv.ntnum.CheckForNull();
                                // dt and supfildt have no blank fallback. An empty or differently
                                // formatted value throws, and the caught exception makes the
                                // result null.
                                dr["Note_Date"] = DateTime.ParseExact(inv.dt, "dd-MM-yyyy", null);
                                dr["Note_Value"] = inv.val;
                                dr["Place_Of_Supply"] = inv.pos.CheckForNull();

                                dr["Reason"] = inv.rsn.CheckForNull();
                                dr["Rate"] = itm.rt;
                                dr["Taxable_Value"] = itm.txval;
                                // igst is nullable, and a null value yields 0 through the empty
                                // ToString result.
                                dr["IGST_Amount"] = string.IsNullOrWhiteSpace(itm.igst.ToString()) ? 0 : itm.igst;
                                dr["CGST_Amount"] = itm.cgst;
                                dr["SGST_Amount"] = itm.sgst;
                                dr["Cess_Amount"] = itm.cess;
                                dr["Legal_Name"] = item.trdnm.CheckForNull();
                                dr["Suplier_Period"] = item.supprd.CheckForNull();
                                dr["Suplier_Date"] = DateTime.ParseExact(item.supfildt, "dd-MM-yyyy", null);

                                dr["ITC_Availability"] = inv.itcavl.CheckForNull();
                                dr["Applicable_Rate"] = 0;
                                dr["Rev"] = inv.rev.CheckForNull();
                                dr["Origional_Note_Type"] = inv.onttyp.CheckForNull();
                                dr["Origional_Note_Number"] = inv.ontnum.CheckForNull();
                                // Only the original note date gets the 30-12-1899 fallback for
                                // blank input.
                                dr["Origional_Note_Date"] = DateTime.ParseExact(string.IsNullOrWhiteSpace(inv.ontdt) ? "30-12-1899" : inv.ontdt, "dd-MM-yyyy", null);


                                dt.Rows.Add(dr);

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
        /// <summary>
        /// Returns a fresh table on each call. The column names, including the Origional_Note_*
        /// ones, must match the names written in the converter, or the row assignment throws.
        /// </summary>
        public System.Data.DataTable GetDataTableColumns()
        {
            System.Data.DataTable dt = new System.Data.DataTable()
            {
                TableName = "cdnra",
                Columns =
                {

                        { "Ctin", typeof(string) },
                        { "Note_Type", typeof(string) },
                        { "Note_SupType", typeof(string)},
                        { "Note_Number", typeof(string)},
                        { "Note_Date", typeof(DateTime)},
                        { "Note_Value", typeof(decimal)},
                        { "Place_Of_Supply", typeof(string)},
                        { "Reason", typeof(string)},
                        { "Rate", typeof(decimal)},
                        { "Taxable_Value", typeof(decimal)},

                        { "IGST_Amount", typeof(decimal)},
                        { "CGST_Amount", typeof(decimal)},
                        { "SGST_Amount", typeof(decimal)},
                        { "Cess_Amount", typeof(decimal)},
                        { "Legal_Name", typeof(string)},
                        { "Suplier_Period", typeof(string)},
                        { "Suplier_Date", typeof(DateTime)},
                        { "ITC_Availability", typeof(string)},
                        { "Applicable_Rate", typeof(string)},
                        { "Rev", typeof(string)},
                        { "Origional_Note_Type", typeof(string)},
                        { "Origional_Note_Number", typeof(string)},
                        { "Origional_Note_Date", typeof(DateTime)}
                }
            };
            return dt;
        }
    }
}
