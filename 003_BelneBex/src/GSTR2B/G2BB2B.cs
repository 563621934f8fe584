/*
 * Flattens supplier B2B invoice data into a DataTable named b2b that has a fixed set of 22
 * columns. GetDataTableFromJsonModel walks the supplier, invoice and item lists of the GSTR2B
 * model and writes one row per item. GetDataTableFromJsonModelNew reads the GSTR2BNew model, whose
 * invoices carry their tax amounts directly, and writes one row per invoice. Both start from
 * GetB2BDataTableStructure and assign columns by name, so every name they use must match that
 * structure exactly. Any failure while filling discards the whole table: the exception is logged
 * and null is returned.
 */
using System;
using System.Data;
using System.Collections.Generic;
using BelneBex.Class;

namespace BelneBex.GSTR2B
{
    public class G2BB2B
    {
        /// <summary>
        /// Rows come from a triple loop. For example, one supplier with two invoices of three items
        /// each gives six rows, and each row repeats the supplier and invoice fields beside that
        /// item's rate and tax amounts. A null model returns null without logging. A null inv or
        /// items list throws inside the loop and is handled by the catch below.
        /// </summary>
        public DataTable GetDataTableFromJsonModel(List<B2b> model)
        {
            DataTable dt = null;
            try
            {
                if(model != null)
                {
                    dt = GetB2BDataTableStructure();
                    foreach(var b2b in model)
                    {
                        foreach(var inv in b2b.inv)
                        {
                            foreach(var itm in inv.items)
                            {
                                DataRow dr = dt.NewRow();

                                dr["GSTIN_Supplier"] = b2b.ctin.CheckForNull();
                                dr["Invoice_Number"] = inv.inum.CheckForNull();
                                // ParseExact demands exactly dd-MM-yyyy: "05-04-2024" gives 5
                                // April 2024. A null date, or one in any other shape, throws and
                                // ends the whole conversion.
                                dr["Invoice_Date"] = DateTime.ParseExact(inv.dt, "dd-MM-yyyy", null);
                                dr["Invoice_Value"] = inv.val;
                                dr["Place_Of_Supply"] = inv.pos.CheckForNull();
                                dr["Reverse_Charge"] = inv.rev.CheckForNull();
                                dr["Invoice_Type"] = inv.typ.CheckForNull();
                                dr["Rate"] = itm.rt;
                                dr["Taxable_Value"] = itm.txval;
                                // A null igst prints as an empty string, so this check stores 0
                                // rather than leaving the decimal column without a value.
                                dr["IGST_Amount"] = string.IsNullOrWhiteSpace(itm.igst.ToString()) ? 0 : itm.igst;
                                dr["CGST_Amount"] = itm.cgst;
                                dr["SGST_Amount"] = itm.sgst;
                                dr["Cess_Amount"] = itm.cess;
                                dr["Legal_Name"] = b2b.trdnm.CheckForNull();
                                dr["Suplier_Period"] = b2b.supprd.CheckForNull();
                                dr["Suplier_Date"] = DateTime.ParseExact(b2b.supfildt, "dd-MM-yyyy", null);
                                dr["ITC_Availability"] = inv.itcavl.CheckForNull();
                                // Applicable_Rate is set to 0 on every row; nothing in the input
                                // feeds it.
                                dr["Applicable_Rate"] = 0;
                                dr["Reason"] = inv.rsn.CheckForNull();
                                dr["Source_Type"] = inv.srctyp.CheckForNull();
                                dr["IRN"] = inv.irn.CheckForNull();
                                // A blank IRN generation date is replaced by 30-12-1899, so
                                // ParseExact still succeeds and IRN_Date is never left empty.
                                dr["IRN_Date"] = DateTime.ParseExact(string.IsNullOrWhiteSpace(inv.irngendate) ? "30-12-1899" : inv.irngendate , "dd-MM-yyyy", null);

                                dt.Rows.Add(dr);
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                // Rows added before the failure are thrown away with the table, so callers get
                // either a complete table or null.
                dt = null;
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return dt;
        }

        /// <summary>
        /// Returns a new empty table on each call, so rows from one conversion never carry into
        /// another. Column types drive conversion on assignment: the double amounts from the models
        /// are stored into decimal columns, and the three date columns take DateTime values.
        /// </summary>
        public DataTable GetB2BDataTableStructure()
        {
            DataTable dt = new DataTable()
            {
                TableName = "b2b",
                Columns =
                {
                    { "GSTIN_Supplier", typeof(string) },
                    { "Invoice_Number", typeof(string) },
                    { "Invoice_Date", typeof(DateTime) },
                    { "Invoice_Value", typeof(decimal) },
                    { "Place_Of_Supply", typeof(string) },
                    { "Reverse_Charge", typeof(string) },
                    { "Invoice_Type", typeof(string) },
                    { "Rate", typeof(decimal) },
                    { "Taxable_Value", typeof(decimal) },
                    { "IGST_Amount", typeof(decimal) },
                    { "CGST_Amount", typeof(decimal) },
                    { "SGST_Amount", typeof(decimal) },
                    { "Cess_Amount", typeof(decimal) },
                    { "Legal_Name", typeof(string) },
                    { "Suplier_Period", typeof(string) },
                    { "Suplier_Date", typeof(DateTime) },
                    { "ITC_Availability", typeof(string) },
                    { "Applicable_Rate", typeof(string) },
                    { "Reason", typeof(string) },
                    { "Source_Type", typeof(string) },
                    { "IRN",typeof(string) },
                    { "IRN_Date", typeof(DateTime) }
                }
            };

            return dt;
        }

        /// <summary>
        /// Builds the same table as GetDataTableFromJsonModel, but GSTR2BNew invoices have no item
        /// list. Each invoice therefore gives exactly one row, carrying its invoice-level taxable
        /// value and tax amounts. Rate is never assigned here, so it stays DBNull in every row.
        /// </summary>
        public DataTable GetDataTableFromJsonModelNew(List<GSTR2BNew.B2b> model)
        {
            DataTable dt = null;
            try
            {
                if (model != null)
                {
                    dt = GetB2BDataTableStructure();
                    foreach (var b2b in model)
                    {
                        foreach (var inv in b2b.inv)
                        {
                            DataRow dr = dt.NewRow();

                            dr["GSTIN_Supplier"] = b2b.ctin.CheckForNull();
                            dr["Invoice_Number"] = inv.inum.CheckForNull();
                            dr["Invoice_Date"] = DateTime.ParseExact(inv.dt, "dd-MM-yyyy", null);
                            dr["Invoice_Value"] = inv.val;
                            dr["Place_Of_Supply"] = inv.pos.CheckForNull();
                            dr["Reverse_Charge"] = inv.rev.CheckForNull();
                            dr["Invoice_Type"] = inv.typ.CheckForNull();
                            dr["Taxable_Value"] = inv.txval;
                            dr["IGST_Amount"] = string.IsNullOrWhiteSpace(inv.igst.ToString()) ? 0 : inv.igst;
                            dr["CGST_Amount"] = inv.cgst;
                            dr["SGST_Amount"] = inv.sgst;
                            dr["Cess_Amount"] = inv.cess;
                            dr["Legal_Name"] = b2b.trdnm.CheckForNull();
                            dr["Suplier_Period"] = b2b.supprd.CheckForNull();
                            dr["Suplier_Date"] = DateTime.ParseExact(b2b.supfildt, "dd-MM-yyyy", null);
                            dr["ITC_Availability"] = inv.itcavl.CheckForNull();
                            dr["Applicable_Rate"] = 0;
                            dr["Reason"] = inv.rsn.CheckForNull();
                            dr["Source_Type"] = inv.srctyp.CheckForNull();
                            dr["IRN"] = inv.irn.CheckForNull();
                            // Uses the same 30-12-1899 substitute as the item-level converter, so
                            // a missing IRN date does not throw.
                            dr["IRN_Date"] = DateTime.ParseExact(string.IsNullOrWhiteSpace(inv.irngendate) ? "30-12-1899" : inv.irngendate, "dd-MM-yyyy", null);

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
