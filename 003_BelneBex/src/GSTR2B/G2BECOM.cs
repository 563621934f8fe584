/*
 * Converts the GSTR2B supplier model into a DataTable named ecom, and defines that model.
 * GetDataTableFromJsonModel flattens suppliers, invoices and items into one row per item.
 * GetDataTableFromJsonModelNew turns each GSTR2BNew invoice into one row. Both start from
 * GetEcomDataTableStructure and assign columns by name, so the names there and here must agree.
 * B2b, B2bInv and B2bItm form a three-level tree (supplier, invoice, item) that G2BB2B also reads.
 * On any exception the partial table is dropped, the error is logged and null is returned.
 */
using System;
using System.Data;
using System.Collections.Generic;
using BelneBex.Class;

namespace BelneBex.GSTR2B
{
    public class G2BECOM
    {
        /// <summary>
        /// Walks the tree depth-first, so rows come out grouped by supplier and then by invoice, in
        /// input order. Two invoices with one and four items yield five rows, and the supplier and
        /// invoice fields repeat on each. Returns null for a null model. A null inv or items list
        /// throws and is caught below.
        /// </summary>
        public DataTable GetDataTableFromJsonModel(List<B2b> model)
        {
            DataTable dt = null;
            try
            {
                if(model != null)
                {
                    dt = GetEcomDataTableStructure();
                    foreach(var b2b in model)
                    {
                        foreach(var inv in b2b.inv)
                        {
                            foreach(var itm in inv.items)
                            {
                                DataRow dr = dt.NewRow();

                                dr["GSTIN_Supplier"] = b2b.ctin.CheckForNull();
                                dr["Invoice_Number"] = inv.inum.CheckForNull();
                                // The dd-MM-yyyy format is matched exactly: "31-01-2024" parses,
                                // while "2024-01-31" or null throws and makes the whole result
                                // null.
                                dr["Invoice_Date"] = DateTime.ParseExact(inv.dt, "dd-MM-yyyy", null);
                                dr["Invoice_Value"] = inv.val;
                                dr["Place_Of_Supply"] = inv.pos.CheckForNull();
                                dr["Reverse_Charge"] = inv.rev.CheckForNull();
                                dr["Invoice_Type"] = inv.typ.CheckForNull();
                                dr["Rate"] = itm.rt;
                                dr["Taxable_Value"] = itm.txval;
                                // igst is nullable. A null value prints as empty text and is
                                // stored as 0; any present value is stored as it is.
                                dr["IGST_Amount"] = string.IsNullOrWhiteSpace(itm.igst.ToString()) ? 0 : itm.igst;
                                dr["CGST_Amount"] = itm.cgst;
                                dr["SGST_Amount"] = itm.sgst;
                                dr["Cess_Amount"] = itm.cess;
                                dr["Legal_Name"] = b2b.trdnm.CheckForNull();
                                dr["Suplier_Period"] = b2b.supprd.CheckForNull();
                                // The supplier filing date has no fallback, unlike IRN_Date below,
                                // so every supplier needs a valid supfildt.
                                dr["Suplier_Date"] = DateTime.ParseExact(b2b.supfildt, "dd-MM-yyyy", null);
                                dr["ITC_Availability"] = inv.itcavl.CheckForNull();
                                dr["Applicable_Rate"] = 0;
                                dr["Reason"] = inv.rsn.CheckForNull();
                                dr["Source_Type"] = inv.srctyp.CheckForNull();
                                dr["IRN"] = inv.irn.CheckForNull();
                                // An empty or whitespace irngendate is replaced with 30-12-1899,
                                // which always parses.
                                dr["IRN_Date"] = DateTime.ParseExact(string.IsNullOrWhiteSpace(inv.irngendate) ? "30-12-1899" : inv.irngendate, "dd-MM-yyyy", null);

                                dt.Rows.Add(dr);
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                // Because dt is discarded here, a caller can only tell a failed conversion from a
                // null model by reading the log.
                dt = null;
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return dt;
        }

        /// <summary>
        /// Builds a fresh, empty table on every call, with the same 22 columns and types as the b2b
        /// table; only TableName differs.
        /// </summary>
        public DataTable GetEcomDataTableStructure()
        {
            DataTable dt = new DataTable()
            {
                TableName = "ecom",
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
        /// Writes one row per GSTR2BNew invoice, taking the amounts from the invoice itself. Rate
        /// is left empty because that model has no item rate.
        /// </summary>
        public DataTable GetDataTableFromJsonModelNew(List<GSTR2BNew.B2b> model)
        {
            DataTable dt = null;
            try
            {
                if (model != null)
                {
                    dt = GetEcomDataTableStructure();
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


    /// <summary>
    /// Supplier level: ctin, trdnm, supprd and supfildt are copied into every row made from this
    /// supplier's invoices.
    /// </summary>
    public class B2b
    {
        public string ctin { get; set; }
        public double sgst { get; set; }
        public double cgst { get; set; }
        public double cess { get; set; }
        public double? igst { get; set; }
        public string trdnm { get; set; }
        public string supfildt { get; set; }
        public string supprd { get; set; }
        public int ttldocs { get; set; }
        public double txval { get; set; }
        /// <summary>
        /// Must be non-null for the converters; each entry becomes one or more rows.
        /// </summary>
        public List<B2bInv> inv { get; set; }
    }

    /// <summary>
    /// Invoice level: the number, dates, value, place of supply and ITC fields repeat on each row
    /// produced from this invoice's items.
    /// </summary>
    public class B2bInv
    {
        /// <summary>
        /// Invoice date held as text; the converters require the dd-MM-yyyy format.
        /// </summary>
        public string dt { get; set; }
        public double val { get; set; }
        public string oinum { get; set; }
        public string rev { get; set; }
        public string itcavl { get; set; }
        public double diffprcnt { get; set; }
        public string pos { get; set; }
        public string typ { get; set; }
        public string inum { get; set; }
        public string rsn { get; set; }
        /// <summary>
        /// One row is written per entry, so an invoice with an empty list produces no rows and does
        /// not appear in the table.
        /// </summary>
        public List<B2bItm> items { get; set; }
        public string oidt { get; set; }
        public string irn { get; set; }
        /// <summary>
        /// Blank values are accepted here, because the converters substitute 30-12-1899.
        /// </summary>
        public string irngendate { get; set; }
        public string srctyp { get; set; }
    }

    /// <summary>
    /// Item level: supplies the Rate, Taxable_Value and tax amount columns.
    /// </summary>
    public class B2bItm
    {
        public double sgst { get; set; }
        public double rt { get; set; }
        public int num { get; set; }
        public double txval { get; set; }
        public double cgst { get; set; }
        public double cess { get; set; }
        /// <summary>
        /// A null value here becomes 0 in IGST_Amount.
        /// </summary>
        public double? igst { get; set; }
    }

}
