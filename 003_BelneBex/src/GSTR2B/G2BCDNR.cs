/*
 * Flattens note records from the Cdnr models into a DataTable named cdnr, built by
 * GetDataTableColumns. The original method writes one row per note item and takes rate and amounts
 * from that item. GetDataTableFromJsonModelNew reads the GSTR2BNew model and writes one row per
 * note, with amounts taken from the note. Supplier-level fields (ctin, trdnm, supprd, supfildt)
 * are repeated on every row. On any exception the partial table is dropped, the error is logged
 * and null is returned.
 */
using System;
using System.Collections.Generic;
using BelneBex.Class;
namespace BelneBex.GSTR2B
{
    public class G2BCDNR
    {
        /// <summary>
        /// Walks supplier, then note (nt), then item. A supplier with one note of 2 items
        /// contributes 2 rows that share the same Note_Number. A null nt or items list throws, and
        /// the method then returns null.
        /// </summary>
        public System.Data.DataTable GetDataTableFromJsonModel(List<Cdnr> model)
        {
            System.Data.DataTable dt = null;
            try
            {
                if (model != null)
                {
                    dt = GetDataTableColumns();
                    foreach (var item in model)
                    {
                        foreach (var inv in item.nt)
                        {
                            foreach (var itm in inv.items)
                            {
                                System.Data.DataRow dr = dt.NewRow();
                                dr["Ctin"] = item.ctin.CheckForNull();
                                dr["Note_Type"] = inv.typ.CheckForNull();
                                dr["Note_SupType"] = inv.suptyp.CheckForNull();
                                dr["Note_Number"] = inv.ntnum.CheckForNull();
                                // The note date and supplier filing date must parse as dd-MM-yyyy.
                                // Unlike IRN_Date, they have no blank fallback, so an empty value
                                // fails the whole call.
                                dr["Note_Date"] = DateTime.ParseExact(inv.dt, "dd-MM-yyyy", null);
                                dr["Note_Value"] = inv.val;
                                dr["Place_Of_Supply"] = inv.pos.CheckForNull();

                                dr["Reason"] = inv.rsn.CheckForNull();
                                dr["Rate"] = itm.rt;
                                dr["Taxable_Value"] = itm.txval;
                                // A null igst becomes 0, because the nullable's ToString returns
                                // an empty string.
                                dr["IGST_Amount"] = string.IsNullOrWhiteSpace(itm.igst.ToString()) ? 0 : itm.igst;
                                dr["CGST_Amount"] = itm.cgst;
                                dr["SGST_Amount"] = itm.sgst;
                                dr["Cess_Amount"] = itm.cess;
                                dr["Legal_Name"] = item.trdnm.CheckForNull();
                                dr["Suplier_Period"] = item.supprd.CheckForNull();
                                dr["Suplier_Date"] = DateTime.ParseExact(item.supfildt, "dd-MM-yyyy", null);

                                dr["ITC_Availability"] = inv.itcavl.CheckForNull();
                                dr["Applicable_Rate"] = 0;
                                dr["Source_Type"] = inv.srctyp.CheckForNull();
                                dr["IRN"] = inv.irn.CheckForNull();
                                // A blank or null irngendate is replaced by 30-12-1899 before
                                // parsing, so IRN_Date is always filled. ParseExact only fails
                                // here on a non-blank value in another format.
                                dr["IRN_Date"] = DateTime.ParseExact(string.IsNullOrWhiteSpace(inv.irngendate) ? "30-12-1899" : inv.irngendate, "dd-MM-yyyy", null);
                                dr["Rev"] = inv.rev.CheckForNull();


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
        /// Creates a fresh empty cdnr table on each call. Both converters depend on these exact
        /// names, including the spellings Suplier_Period and Suplier_Date. A name in dr[...] that
        /// doesn't match a column throws ArgumentException, and the conversion then returns null.
        /// </summary>
        public System.Data.DataTable GetDataTableColumns()
        {
            System.Data.DataTable dt = new System.Data.DataTable()
            {
                TableName = "cdnr",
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
                        { "Source_Type", typeof(string)},

                        { "IRN", typeof(string)},
                        { "IRN_Date", typeof(DateTime)},
                        { "Rev", typeof(string)}
                }
            };
            return dt;
        }
        /// <summary>
        /// Per-note variant for GSTR2BNew.Cdnr. Amounts come from CdnrInv itself, and there is no
        /// item loop.
        /// </summary>
        public System.Data.DataTable GetDataTableFromJsonModelNew(List<BelneBex.GSTR2BNew.Cdnr> model)
        {
            System.Data.DataTable dt = null;
            try
            {
                if (model != null)
                {
                    dt = GetDataTableColumns();
                    foreach (BelneBex.GSTR2BNew.Cdnr item in model)
                    {
                        foreach (BelneBex.GSTR2BNew.CdnrInv inv in item.nt)
                        {
                            System.Data.DataRow dr = dt.NewRow();
                            dr["Ctin"] = item.ctin.CheckForNull();
                            dr["Note_Type"] = inv.typ.CheckForNull();
                            dr["Note_SupType"] = inv.suptyp.CheckForNull();
                            dr["Note_Number"] = inv.ntnum.CheckForNull();
                            dr["Note_Date"] = DateTime.ParseExact(inv.dt, "dd-MM-yyyy", null);
                            dr["Note_Value"] = inv.val;
                            dr["Place_Of_Supply"] = inv.pos.CheckForNull();

                            dr["Reason"] = inv.rsn.CheckForNull();
                            // Rate is not assigned in this variant, so that column stays DBNull in
                            // every row it produces.
                            dr["Taxable_Value"] = inv.txval;
                            dr["IGST_Amount"] = string.IsNullOrWhiteSpace(inv.igst.ToString()) ? 0 : inv.igst;
                            dr["CGST_Amount"] = inv.cgst;
                            dr["SGST_Amount"] = inv.sgst;
                            dr["Cess_Amount"] = inv.cess;
                            dr["Legal_Name"] = item.trdnm.CheckForNull();
                            dr["Suplier_Period"] = item.supprd.CheckForNull();
                            dr["Suplier_Date"] = DateTime.ParseExact(item.supfildt, "dd-MM-yyyy", null);

                            dr["ITC_Availability"] = inv.itcavl.CheckForNull();
                            dr["Applicable_Rate"] = 0;
                            dr["Source_Type"] = inv.srctyp.CheckForNull();
                            dr["IRN"] = inv.irn.CheckForNull();
                            dr["IRN_Date"] = DateTime.ParseExact(string.IsNullOrWhiteSpace(inv.irngendate) ? "30-12-1899" : inv.irngendate, "dd-MM-yyyy", null);
                            dr["Rev"] = inv.rev.CheckForNull();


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

    }
}
