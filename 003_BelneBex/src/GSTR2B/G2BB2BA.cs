/*
 * Flattens amended B2B invoice data from the GSTR2B model classes into a System.Data.DataTable
 * named b2ba. The original converter writes one row per line item, and the New variant writes one
 * row per invoice. Both converters start from the empty table built by GetB2BADataTableStructure,
 * so every column name written row by row must match that schema exactly. Supplier-level fields
 * are repeated on each row. Any exception while filling rows is logged through
 * GlobalClass.WriteLog, and the method returns null instead of a partial table.
 */
using System;
using System.Collections.Generic;
using BelneBex.Class;
namespace BelneBex.GSTR2B
{
    public class G2BB2BA
    {
        /// <summary>
        /// Builds one row per item across every supplier and invoice. For example, a supplier with
        /// 2 invoices holding 3 and 1 items yields 4 rows. Returns null when model is null. It also
        /// returns null when anything in the loops throws, such as a null inv or items list or a
        /// badly formed date, because the catch discards the rows already added.
        /// </summary>
        public System.Data.DataTable GetDataTableFromJsonModel(List<B2ba> model)
        {
            System.Data.DataTable dt = null;
            try
            {
                if (model != null)
                {
                    dt = GetB2BADataTableStructure();
                    foreach (B2ba b2ba in model)
                    {
                        foreach (B2baInv inv in b2ba.inv)
                        {
                            foreach (B2baItm itm in inv.items)
                            {
                                System.Data.DataRow dr = dt.NewRow();
                                dr["GSTIN_Supplier"] = b2ba.ctin.CheckForNull();
                                dr["Invoice_Number"] = inv.inum.CheckForNull();
                                // inv.dt must be exactly two-digit day, two-digit month and
                                // four-digit year separated by hyphens, as in 05-03-2023. A blank
                                // or null value has no fallback here and throws, which turns the
                                // whole result into null. The same holds for supfildt and oidt
                                // below.
                                dr["Invoice_Date"] = DateTime.ParseExact(inv.dt, "dd-MM-yyyy", null);
                                dr["Invoice_Value"] = inv.val;
                                dr["Place_Of_Supply"] = inv.pos.CheckForNull();
                                dr["Reverse_Charge"] = inv.rev.CheckForNull();
                                dr["Invoice_Type"] = inv.typ.CheckForNull();
                                dr["Rate"] = itm.rt;
                                dr["Taxable_Value"] = itm.txval;
                                // For a null igst, ToString on the nullable gives an empty string,
                                // so the row gets 0. Any present value, including 0.0, passes
                                // through unchanged.
                                dr["IGST_Amount"] = string.IsNullOrWhiteSpace(itm.igst.ToString()) ? 0 : itm.igst;
                                dr["CGST_Amount"] = itm.cgst;
                                dr["SGST_Amount"] = itm.sgst;
                                dr["Cess_Amount"] = itm.cess;
                                dr["Legal_Name"] = b2ba.trdnm.CheckForNull();
                                dr["Suplier_Period"] = b2ba.supprd.CheckForNull();
                                dr["Suplier_Date"] = DateTime.ParseExact(b2ba.supfildt, "dd-MM-yyyy", null);
                                dr["ITC_Availability"] = inv.itcavl.CheckForNull();
                                // The literal number 0 is written into a column that the schema
                                // declares as string.
                                dr["Applicable_Rate"] = 0;
                                dr["Reason"] = inv.rsn.CheckForNull();
                                dr["Invoice_Number_O"] = inv.oinum.CheckForNull();
                                dr["Invoice_Date_O"] = DateTime.ParseExact(inv.oidt, "dd-MM-yyyy", null);

                                dt.Rows.Add(dr);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Callers get null both for a null model and for a failed conversion, so the two
                // cases can't be told apart from the return value.
                dt = null;
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }

            return dt;
        }

        /// <summary>
        /// Returns a new empty table on each call, so each conversion fills its own instance. The
        /// converters assign values by column name. Adding a column therefore needs both a schema
        /// entry here and a matching assignment; without the assignment, the column stays DBNull.
        /// </summary>
        public System.Data.DataTable GetB2BADataTableStructure()
        {
            System.Data.DataTable dt = new System.Data.DataTable()
            {
                TableName = "b2ba",
                Columns =
                                        {
                                                { "GSTIN_Supplier", typeof(string) },
                                                { "Invoice_Number", typeof(string)},
                                                { "Invoice_Date", typeof(DateTime)},
                                                { "Invoice_Value", typeof(decimal)},
                                                { "Place_Of_Supply", typeof(string)},

                                                { "Reverse_Charge", typeof(string)},
                                                { "Invoice_Type", typeof(string)},
                                                {  "Rate", typeof(decimal)},
                                                {  "Taxable_Value", typeof(decimal)},
                                                {  "IGST_Amount", typeof(decimal)},

                                                {  "CGST_Amount", typeof(decimal)},
                                                {  "SGST_Amount", typeof(decimal)},
                                                {  "Cess_Amount", typeof(decimal)},
                                                { "Legal_Name", typeof(string)},
                                              {"Suplier_Period", typeof(string)},

                                                {"Suplier_Date", typeof(DateTime)},
                                                { "ITC_Availability", typeof(string)},
                                                {"Applicable_Rate", typeof(string)},
                                                {"Reason", typeof(string)},
                                                {"Invoice_Number_O", typeof(string)},
                                                {"Invoice_Date_O", typeof(DateTime)},


                                        }
            };


            return dt;
        }
        /// <summary>
        /// Variant for the GSTR2BNew model, where tax amounts sit on the invoice itself. It writes
        /// one row per invoice instead of one per item, and fills the same b2ba schema. Rate has no
        /// per-item source here and is set to 0 on every row.
        /// </summary>
        public System.Data.DataTable GetDataTableFromJsonModelNew(List<BelneBex.GSTR2BNew.B2b> model)
        {
            System.Data.DataTable dt = null;
            try
            {
                if (model != null)
                {
                    dt = GetB2BADataTableStructure();
                    foreach (BelneBex.GSTR2BNew.B2b b2ba in model)
                    {
                        foreach (BelneBex.GSTR2BNew.B2BInv inv in b2ba.inv)
                        {
                            System.Data.DataRow dr = dt.NewRow();
                            dr["GSTIN_Supplier"] = b2ba.ctin.CheckForNull();
                            dr["Invoice_Number"] = inv.inum.CheckForNull();
                            dr["Invoice_Date"] = DateTime.ParseExact(inv.dt, "dd-MM-yyyy", null);
                            dr["Invoice_Value"] = inv.val;
                            dr["Place_Of_Supply"] = inv.pos.CheckForNull();
                            dr["Reverse_Charge"] = inv.rev.CheckForNull();
                            dr["Invoice_Type"] = inv.typ.CheckForNull();
                            dr["Rate"] = 0;
                            dr["Taxable_Value"] = inv.txval;
                            dr["IGST_Amount"] = string.IsNullOrWhiteSpace(inv.igst.ToString()) ? 0 : inv.igst;
                            dr["CGST_Amount"] = inv.cgst;
                            dr["SGST_Amount"] = inv.sgst;
                            dr["Cess_Amount"] = inv.cess;
                            dr["Legal_Name"] = b2ba.trdnm.CheckForNull();
                            dr["Suplier_Period"] = b2ba.supprd.CheckForNull();
                            dr["Suplier_Date"] = DateTime.ParseExact(b2ba.supfildt, "dd-MM-yyyy", null);
                            dr["ITC_Availability"] = inv.itcavl.CheckForNull();
                            dr["Applicable_Rate"] = 0;
                            dr["Reason"] = inv.rsn.CheckForNull();
                            dr["Invoice_Number_O"] = inv.oinum.CheckForNull();
                            dr["Invoice_Date_O"] = DateTime.ParseExact(inv.oidt, "dd-MM-yyyy", null);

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
