/*
 * Converts B2B invoice rows between three shapes. The first is raw rows with columns B2b001 to
 * B2b013. The second is a flat "b2b" DataTable with one row per rate line. The third is a nested
 * B2b, B2bInv, B2bItm model. GetExcelData and GetJsonData both read the raw columns: the first
 * keeps readable values for display, and the second encodes place of supply, reverse charge and
 * invoice type as codes. GetModel groups a flat table by supplier GSTIN and invoice number into
 * the model, and GetDataTableFromJson flattens the model back to one row per item. The flat tables
 * share the column layout from GetB2BDataTableStructure.
 */
using BelneBex.Class;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace BelneBex.GSTR4
{
    public class G4B2b
    {
    public G4B2b() { }

        /// <summary>
        /// Builds a new b2b table for display, with one output row per input row in the same order.
        /// A null or empty input gives the empty table rather than null. Every row is marked "Add"
        /// in Action.
        /// </summary>
        public DataTable GetExcelData(DataTable dtAll)
        {
            DataTable d4 = GetB2BDataTableStructure();
            if (dtAll != null && dtAll.Rows.Count > 0)
            {
                foreach (DataRow r in dtAll.Rows)
                {
                    DataRow nr = d4.NewRow();
                    nr["GSTIN_of_Supplier"] = r["B2b001"].ConvertToString();
                    nr["Invoice_Number"] = r["B2b002"].ConvertToString();
                    nr["Invoice_Date"] = r["B2b003"].FormatDateString("dd-MM-yyyy");
                    // Amounts are copied as raw objects and the decimal columns convert them, so a
                    // value that cannot become a decimal makes the assignment throw.
                    nr["Invoice_Value"] = r["B2b004"];
                    nr["Place_Of_Supply"] = r["B2b005"].ConvertToString();
                    // The source is upper-cased before the match, so "y" and "Y" both give "Yes".
                    // Blank, "N" or anything else gives "No".
                    nr["Reverse_Charge"] = r["B2b006"].ConvertToString().ToUpper().Equals("Y") ? "Yes" : "No";
                    nr["Invoice_Type"] = r["B2b007"].ConvertToString();
                    nr["Rate"] = r["B2b008"];
                    nr["Taxable_Value"] = r["B2b009"];
                    nr["IGST_Amount"] = r["B2b010"];
                    nr["CGST_Amount"] = r["B2b011"];
                    nr["SGST_Amount"] = r["B2b012"];
                    nr["Cess_Amount"] = r["B2b013"];
                    nr["Action"] = "Add";
                    d4.Rows.Add(nr);
                }
            }
            return d4;
        }

        /// <summary>
        /// Unlike GetExcelData, this appends to the caller's table and renames it "b2b". That table
        /// must already hold the named columns, and any rows it had are kept. dtAll is used without
        /// a null check. Action is not written here, so it stays DBNull if the column exists.
        /// </summary>
        public DataTable GetJsonData(DataTable dtAll, DataTable _b2bData)
        {
            _b2bData.TableName = "b2b";
            foreach (DataRow r in dtAll.Rows)
            {
                DataRow nr = _b2bData.NewRow();
                nr["GSTIN_of_Supplier"] = r["B2b001"].ConvertToString();
                nr["Invoice_Number"] = r["B2b002"].ConvertToString();
                nr["Invoice_Date"] = r["B2b003"].FormatDateString("dd-MM-yyyy");
                nr["Invoice_Value"] = r["B2b004"];
                // Place of supply goes through Utilities.GetStateCode. Reverse charge is only
                // upper-cased, so "y" is stored as "Y".
                nr["Place_Of_Supply"] = Utilities.GetStateCode(r["B2b005"].ConvertToString());
                nr["Reverse_Charge"] = r["B2b006"].ConvertToString().ToUpper();
                nr["Invoice_Type"] = GetInvoiceTypeEnumFromString(r["B2b007"].ConvertToString());
                nr["Rate"] = r["B2b008"];
                nr["Taxable_Value"] = r["B2b009"];
                nr["IGST_Amount"] = r["B2b010"];
                nr["CGST_Amount"] = r["B2b011"];
                nr["SGST_Amount"] = r["B2b012"];
                nr["Cess_Amount"] = r["B2b013"];
                _b2bData.Rows.Add(nr);
            }
            return _b2bData;
        }

        /// <summary>
        /// Groups a flat b2b table by distinct GSTIN_of_Supplier, then by distinct Invoice_Number
        /// within that GSTIN, in first-seen order. Each invoice's header fields come from the first
        /// row of its group, and each row of the group becomes one item. For example, rows (A, 1,
        /// 5), (A, 1, 12) and (A, 2, 18) give one B2b for A: invoice 1 holds items num 1 and 2, and
        /// invoice 2 holds item num 1. An empty table returns an empty list, not null.
        /// </summary>
        public List<B2b> GetModel(DataTable dt)
        {
            List<B2b> b2blist = new List<B2b>();
            foreach (var ctinNumber in dt.AsEnumerable()
                .Select(s => s.Field<string>("GSTIN_of_Supplier")).Distinct().ToList())
            {
                List<B2bInv> invoices = new List<B2bInv>();
                foreach (var invoiceNumber in dt.AsEnumerable()
                    .Where(r => r.Field<string>("GSTIN_of_Supplier") == ctinNumber)
                    .Select(s => s.Field<string>("Invoice_Number")).Distinct().ToList())
                {
                    var inv = (from r in dt.AsEnumerable() where r.Field<string>("GSTIN_of_Supplier") == ctinNumber && r.Field<string>("Invoice_Number") == invoiceNumber select r);
                    // The Any check is needed because CopyToDataTable throws on an empty sequence.
                    // The group always has at least one row, since its key was read from these
                    // same rows.
                    var invratevalues = inv.Any() ? inv.CopyToDataTable() : null;

                    B2bInv invoice = new B2bInv();
                    if (invratevalues != null && invratevalues.Rows.Count > 0)
                    {
                        invoice.inum = Convert.ToString(invratevalues.Rows[0]["Invoice_Number"]);
                        invoice.idt = Convert.ToString(invratevalues.Rows[0]["Invoice_Date"]);
                        // The invoice value is converted to double while item amounts are
                        // converted to decimal. A DBNull in any converted column makes the Convert
                        // call throw, which ends the whole method.
                        invoice.val = Convert.ToDouble(invratevalues.Rows[0]["Invoice_Value"]);
                        invoice.pos = Convert.ToString(invratevalues.Rows[0]["Place_Of_Supply"]);
                        invoice.rchrg = Convert.ToString(invratevalues.Rows[0]["Reverse_Charge"]);
                        invoice.inv_typ = Convert.ToString(invratevalues.Rows[0]["Invoice_Type"]);

                        invoice.itms = new List<B2bItm>();
                        for (int i = 0; i < invratevalues.Rows.Count; i++)
                        {
                            B2bItmDet itm = new B2bItmDet();
                            itm.csamt = Convert.ToDecimal(invratevalues.Rows[i]["Cess_Amount"]);
                            itm.txval = Convert.ToDecimal(invratevalues.Rows[i]["Taxable_Value"]);
                            itm.rt = Convert.ToDecimal(invratevalues.Rows[i]["Rate"]);
                            itm.samt = Convert.ToDecimal(invratevalues.Rows[i]["SGST_Amount"]);
                            itm.camt = Convert.ToDecimal(invratevalues.Rows[i]["CGST_Amount"]);
                            itm.iamt = Convert.ToDecimal(invratevalues.Rows[i]["IGST_Amount"]);

                            // num is the row's 1-based position within its invoice group.
                            invoice.itms.Add(new B2bItm { num = i + 1, itm_det = itm });
                        }
                        invoices.Add(invoice);
                    }
                }
                // A GSTIN is added only if it produced at least one invoice.
                if (invoices.Count > 0)
                {
                    b2blist.Add(new B2b
                    {
                        ctin = ctinNumber,
                        inv = invoices
                    });
                }
            }

            return b2blist;
        }
        /// <summary>
        /// Flattens the model into a new b2b table with one row per item, repeating the supplier
        /// and invoice fields on each row. A null list returns null, not an empty table. Any
        /// exception, such as from a null inv or itms list, is logged through GlobalClass.WriteLog
        /// and also gives null, discarding the rows already built.
        /// </summary>
        public DataTable GetDataTableFromJson(List<B2b> jmodelB2B)
        {
            DataTable structdt = null;
            try
            {
                if (jmodelB2B != null)
                {
                    structdt = GetB2BDataTableStructure();
                    foreach (var cfour in jmodelB2B)
                    {
                        foreach (var invoice in cfour.inv)
                        {
                            foreach (var item in invoice.itms)
                            {
                                DataRow dr = structdt.NewRow();
                                dr["GSTIN_of_Supplier"] = cfour.ctin;
                                dr["Invoice_Number"] = invoice.inum;
                                dr["Invoice_Date"] = invoice.idt;
                                dr["Invoice_Value"] = invoice.val;
                                // Place of supply is passed through Utilities.GetStateNameWithCode
                                // rather than kept as stored.
                                dr["Place_Of_Supply"] = Utilities.GetStateNameWithCode(invoice.pos);
                                dr["Reverse_Charge"] = invoice.rchrg;
                                dr["Invoice_Type"] = invoice.inv_typ;
                                dr["Rate"] = item.itm_det.rt;
                                dr["Taxable_Value"] = item.itm_det.txval;
                                dr["IGST_Amount"] = item.itm_det.iamt;
                                dr["CGST_Amount"] = item.itm_det.camt;
                                dr["SGST_Amount"] = item.itm_det.samt;
                                dr["Cess_Amount"] = item.itm_det.csamt;
                                // Action takes the invoice's flag, which is "A" unless the model
                                // set another value.
                                dr["Action"] = invoice.flag;
                                structdt.Rows.Add(dr);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                structdt = null;
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return structdt;
        }
        /// <summary>
        /// Returns a fresh, empty table on each call, so callers never share rows. Dates are kept
        /// as strings and every amount column is decimal.
        /// </summary>
        private DataTable GetB2BDataTableStructure()
        {
            return new DataTable
            {
                TableName = "b2b",
                Columns ={
                {"GSTIN_of_Supplier",typeof(string)},
                {"Invoice_Number",typeof(string)},
                {"Invoice_Date",typeof(string)},
                {"Invoice_Value",typeof(decimal)},
                {"Place_Of_Supply",typeof(string)},
                {"Reverse_Charge",typeof(string)},
                {"Invoice_Type",typeof(string)},
                {"Rate",typeof(decimal)},
                {"Taxable_Value",typeof(decimal)},
                {"IGST_Amount",typeof(decimal)},
                {"CGST_Amount",typeof(decimal)},
                {"SGST_Amount",typeof(decimal)},
                {"Cess_Amount",typeof(decimal)},
                {"Action",typeof(string)}
                }
            };
        }

        /// <summary>
        /// "regular" in any letter case returns "R", compared after current-culture lowercasing.
        /// Any other text, including an empty string, returns an empty string.
        /// </summary>
        private string GetInvoiceTypeEnumFromString(string code)
        {
            if (code.ToLower() == "regular")
            {
                return "R";
            }
            return string.Empty;
        }

    }

    public class B2b
    {        
        public string ctin { get; set; }
        public List<B2bInv> inv { get; set; }
    }
    /// <summary>
    /// One invoice of a supplier. flag defaults to "A", and GetDataTableFromJson copies it into
    /// Action.
    /// </summary>
    public class B2bInv
    {
        public string inum { get; set; }
        public string idt { get; set; }
        public double val { get; set; }
        public string pos { get; set; }
        public string rchrg { get; set; }
        public string inv_typ { get; set; }

        public List<B2bItm> itms { get; set; }
        public string flag { get; set; } = "A";
    }
    public class B2bItmDet
    {        
        [System.ComponentModel.DefaultValue((string)null)]
        public decimal rt { get; set; }

        [System.ComponentModel.DefaultValue((string)null)]
        public decimal txval { get; set; }

        [System.ComponentModel.DefaultValue((string)null)]
        public decimal iamt { get; set; }

        [System.ComponentModel.DefaultValue((string)null)]
        public decimal camt { get; set; }

        [System.ComponentModel.DefaultValue((string)null)]
        public decimal samt { get; set; }

        [System.ComponentModel.DefaultValue((string)null)]
        public decimal csamt { get; set; }
    }
    /// <summary>
    /// num is the item's 1-based position as set by GetModel.
    /// </summary>
    public class B2bItm
    {
        public B2bItmDet itm_det { get; set; }
        public int num { get; set; }
    }
}
