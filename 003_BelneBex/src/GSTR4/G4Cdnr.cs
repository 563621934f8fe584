/*
 * Converts credit and debit note rows between three shapes. The first is raw columns named Cdn001
 * to Cdn017. The second is a flat "cdnr" DataTable with one row per rate line. The third is a
 * nested Cdnr, CdnrInvoice, CdnrItem model. GetExcelData keeps readable values, while GetJsonData
 * codes document type, supply type and reverse charge into the caller's table. GetModel groups the
 * flat table by supplier GSTIN and original invoice number, and GetDataTableFromJson expands the
 * model back to one row per item. The flat tables share the layout from GetCDNRDataTableStructure.
 */
using BelneBex.Class;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace BelneBex.GSTR4
{
    public class G4Cdnr
    {

        public G4Cdnr() { }


        /// <summary>
        /// Builds a fresh cdnr table for display, with one row per input row in order. Null or
        /// empty input gives the empty table. Every row gets Action "Add".
        /// </summary>
        public DataTable GetExcelData(DataTable dtAll)
        {
            DataTable d4 = GetCDNRDataTableStructure();
            if (dtAll != null && dtAll.Rows.Count > 0)
            {
                foreach (DataRow r in dtAll.Rows)
                {
                    DataRow nr = d4.NewRow();
                    nr["GSTIN_of_Supplier"] = r["Cdn001"].ConvertToString();
                    nr["Note_Refund_Voucher_No"] = r["Cdn002"].ConvertToString();
                    nr["Note_Refund_Voucher_Date"] = r["Cdn003"].FormatDateString("dd-MM-yyyy");
                    nr["Invoice_Number"] = r["Cdn004"].ConvertToString();
                    nr["Invoice_Date"] = r["Cdn005"].FormatDateString("dd-MM-yyyy");
                    nr["Document_Type"] = r["Cdn007"].ConvertToString();
                    nr["Supply_Type"] = r["Cdn009"].ConvertToString();
                    // The source is upper-cased before the match, so "y" and "Y" give "Yes". Blank
                    // or any other value gives "No".
                    nr["Reverse_Charge"] = r["Cdn010"].ConvertToString().ToUpper().Equals("Y") ? "Yes" : "No";
                    nr["Note_Refund_Voucher_Value"] = r["Cdn011"];
                    nr["Rate"] = r["Cdn012"];
                    nr["Taxable_Value"] = r["Cdn013"];
                    nr["IGST_Amount"] = r["Cdn014"];
                    nr["CGST_Amount"] = r["Cdn015"];
                    nr["SGST_Amount"] = r["Cdn016"];
                    nr["Cess_Amount"] = r["Cdn017"];
                    nr["Action"] = "Add";
                    d4.Rows.Add(nr);
                }
            }
            return d4;
        }

        /// <summary>
        /// Fills the caller's table and renames it "cdnr", so that table must already hold the cdnr
        /// columns; any rows it had are kept. A null or empty dt leaves the table unchanged apart
        /// from its name. Action is not written, so it stays DBNull.
        /// </summary>
        public DataTable GetJsonData(DataTable dt, DataTable structDt)
        {
            structDt.TableName = "cdnr";
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow r in dt.Rows)
                {
                    DataRow nr = structDt.NewRow();
                    nr["GSTIN_of_Supplier"] = r["Cdn001"].ConvertToString();
                    nr["Note_Refund_Voucher_No"] = r["Cdn002"].ConvertToString();
                    nr["Note_Refund_Voucher_Date"] = r["Cdn003"].FormatDateString("dd-MM-yyyy");
                    nr["Invoice_Number"] = r["Cdn004"].ConvertToString();
                    nr["Invoice_Date"] = r["Cdn005"].FormatDateString("dd-MM-yyyy");

                    // Document type text becomes a one-letter code through GetDocumentTypeCode.
                    // Unrecognised text becomes an empty string.
                    nr["Document_Type"] = GetDocumentTypeCode(r["Cdn007"].ConvertToString());
                    // Supply type is matched ignoring case: "intra state" gives "INTRA" and "INTER
                    // STATE" gives "INTER". Any other value writes nothing, so the cell stays
                    // DBNull.
                    if (r["Cdn009"].ConvertToString().Equals("Intra State", StringComparison.OrdinalIgnoreCase))
                    {
                        nr["Supply_Type"] = "INTRA";
                    }
                    else if (r["Cdn009"].ConvertToString().Equals("Inter State", StringComparison.OrdinalIgnoreCase))
                    {
                        nr["Supply_Type"] = "INTER";
                    }
                    // Only upper-cased, so "y" is stored as "Y".
                    nr["Reverse_Charge"] = r["Cdn010"].ConvertToString().ToUpper();
                    nr["Note_Refund_Voucher_Value"] = r["Cdn011"];
                    nr["Rate"] = r["Cdn012"];
                    nr["Taxable_Value"] = r["Cdn013"];
                    nr["IGST_Amount"] = r["Cdn014"];
                    nr["CGST_Amount"] = r["Cdn015"];
                    nr["SGST_Amount"] = r["Cdn016"];
                    nr["Cess_Amount"] = r["Cdn017"];
                    structDt.Rows.Add(nr);
                }
            }
            return structDt;
        }

        /// <summary>
        /// Groups rows by distinct GSTIN_of_Supplier and, within each, by distinct Invoice_Number,
        /// in first-seen order. Note number, dates, types, reverse charge and value are read from
        /// the first row of each group. Each row of the group becomes an item numbered from 1.
        /// Unlike the B2B GetModel, an empty table returns null rather than an empty list, and a
        /// null dt throws when Rows is read.
        /// </summary>
        public List<Cdnr> GetModel(DataTable dt)
        {
            List<Cdnr> cdn = null;
            if (dt.Rows.Count > 0)
            {
                cdn = new List<Cdnr>();
                foreach (var ctinNumber in dt.AsEnumerable()
                    .Select(s => s.Field<string>("GSTIN_of_Supplier")).Distinct().ToList())
                {
                    List<CdnrInvoice> invoices = new List<CdnrInvoice>();
                    foreach (var invoiceNumber in dt.AsEnumerable()
                        .Where(r => r.Field<string>("GSTIN_of_Supplier") == ctinNumber)
                        .Select(s => s.Field<string>("Invoice_Number")).Distinct().ToList())
                    {
                        var inv = (from r in dt.AsEnumerable() where r.Field<string>("GSTIN_of_Supplier") == ctinNumber && r.Field<string>("Invoice_Number") == invoiceNumber select r);
                        // The Any check is needed because CopyToDataTable throws on an empty
                        // sequence. The group always has at least one row, since its key came from
                        // these same rows.
                        var invratevalues = inv.Any() ? inv.CopyToDataTable() : null;

                        CdnrInvoice invoice = new CdnrInvoice();
                        if (invratevalues != null && invratevalues.Rows.Count > 0)
                        {
                            invoice.inum = Convert.ToString(invratevalues.Rows[0]["Invoice_Number"]);
                            invoice.idt = Convert.ToString(invratevalues.Rows[0]["Invoice_Date"]);
                            // Rows of different notes that share a GSTIN and original invoice
                            // number fall into one group. In that case only the first row's note
                            // number, date, type and value are kept, while every row still becomes
                            // an item.
                            invoice.ntty = Convert.ToString(invratevalues.Rows[0]["Document_Type"]);
                            invoice.sply_ty = Convert.ToString(invratevalues.Rows[0]["Supply_Type"]);
                            invoice.rchrg = Convert.ToString(invratevalues.Rows[0]["Reverse_Charge"]);
                            invoice.nt_dt = Convert.ToString(invratevalues.Rows[0]["Note_Refund_Voucher_Date"]);
                            invoice.nt_num = Convert.ToString(invratevalues.Rows[0]["Note_Refund_Voucher_No"]);
                            // The note value is converted with Convert.ToDecimal. A DBNull here or
                            // in any item amount makes the call throw and ends the whole method.
                            invoice.val = Convert.ToDecimal(invratevalues.Rows[0]["Note_Refund_Voucher_Value"]);

                            invoice.itms = new List<CdnrItem>();
                            for (int i = 0; i < invratevalues.Rows.Count; i++)
                            {
                                CdnrItemDetail itm = new CdnrItemDetail();
                                itm.csamt = Convert.ToDecimal(invratevalues.Rows[i]["Cess_Amount"]);
                                itm.txval = Convert.ToDecimal(invratevalues.Rows[i]["Taxable_Value"]);
                                itm.rt = Convert.ToDecimal(invratevalues.Rows[i]["Rate"]);
                                itm.samt = Convert.ToDecimal(invratevalues.Rows[i]["SGST_Amount"]);
                                itm.camt = Convert.ToDecimal(invratevalues.Rows[i]["CGST_Amount"]);
                                itm.iamt = Convert.ToDecimal(invratevalues.Rows[i]["IGST_Amount"]);

                                // num is the row's 1-based position within its group.
                                invoice.itms.Add(new CdnrItem { num = i + 1, itm_det = itm });
                            }
                            invoices.Add(invoice);
                        }
                    }
                    // A GSTIN is added only if it produced at least one note.
                    if (invoices.Count > 0)
                    {
                        cdn.Add(new Cdnr
                        {
                            ctin = ctinNumber,
                            nt = invoices
                        });
                    }
                }
            }
            return cdn;
        }

        /// <summary>
        /// Flattens the model into a new cdnr table with one row per item, repeating the note
        /// fields on each row. A null list returns null. Any exception, such as from a null nt or
        /// itms list, is logged via GlobalClass.WriteLog and the method returns null, dropping the
        /// rows built so far.
        /// </summary>
        public DataTable GetDataTableFromJson(List<Cdnr> jmodelCDN)
        {
            DataTable structdt = null;
            try
            {
                if (jmodelCDN != null)
                {
                    structdt = GetCDNRDataTableStructure();
                    foreach (var cfour in jmodelCDN)
                    {
                        foreach (var invoice in cfour.nt)
                        {
                            foreach (var item in invoice.itms)
                            {
                                DataRow dr = structdt.NewRow();
                                dr["GSTIN_of_Supplier"] = cfour.ctin;
                                dr["Note_Refund_Voucher_No"] = invoice.nt_num;
                                dr["Note_Refund_Voucher_Date"] = invoice.nt_dt;
                                dr["Supply_Type"] = invoice.sply_ty;
                                dr["Reverse_Charge"] = invoice.rchrg;
                                dr["Invoice_Number"] = invoice.inum;
                                dr["Invoice_Date"] = invoice.idt;
                                dr["Document_Type"] = invoice.ntty;
                                dr["Note_Refund_Voucher_Value"] = invoice.val;
                                dr["Rate"] = item.itm_det.rt;
                                dr["Taxable_Value"] = item.itm_det.txval;
                                dr["IGST_Amount"] = item.itm_det.iamt;
                                dr["CGST_Amount"] = item.itm_det.camt;
                                dr["SGST_Amount"] = item.itm_det.samt;
                                dr["Cess_Amount"] = item.itm_det.csamt;
                                // Action is copied from the note's flag, which is "A" unless the
                                // model changed it.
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
        /// Returns a new, empty table per call. The note number and both dates are strings, while
        /// the note value and every amount are decimal, so assigning a value that cannot convert
        /// throws.
        /// </summary>
        private DataTable GetCDNRDataTableStructure()
        {
            return new DataTable
            {
                TableName = "cdnr",
                Columns ={
                {"GSTIN_of_Supplier",typeof(string)},
                {"Note_Refund_Voucher_No",typeof(string)},
                {"Note_Refund_Voucher_Date",typeof(string)},
                {"Invoice_Number",typeof(string)},
                {"Invoice_Date",typeof(string)},
                {"Document_Type",typeof(string)},
                {"Supply_Type",typeof(string)},
                {"Reverse_Charge",typeof(string)},
                {"Note_Refund_Voucher_Value",typeof(decimal)},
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
        /// Maps the exact, case-sensitive texts "Credit Note", "Debit Note" and "Refund Voucher" to
        /// "C", "D" and "R". Null, empty or any other spelling, such as "credit note", returns an
        /// empty string.
        /// </summary>
        private string GetDocumentTypeCode(string documentType)
        {
            if (!string.IsNullOrEmpty(documentType))
            {
                if (documentType == "Credit Note")
                {
                    return "C";
                }
                if (documentType == "Debit Note")
                {
                    return "D";
                }
                if (documentType == "Refund Voucher")
                {
                    return "R";
                }
            }
            return string.Empty;
        }
    }

    public class Cdnr
    {
        public string ctin { get; set; }
        public List<CdnrInvoice> nt { get; set; }
    }

    /// <summary>
    /// One note against an original invoice. flag defaults to "A", and val is decimal, unlike the
    /// double used for B2B invoice values.
    /// </summary>
    public class CdnrInvoice
    {
        public string nt_num { get; set; }
        public string nt_dt { get; set; }
        public string inum { get; set; }
        public string idt { get; set; }
        public string ntty { get; set; }
        public string sply_ty { get; set; }
        public string rchrg { get; set; }
        public decimal val { get; set; }

        public List<CdnrItem> itms { get; set; }
        public string flag { get; set; } = "A";
    }

    public class CdnrItemDetail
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
    /// num holds the item's 1-based position as set by GetModel.
    /// </summary>
    public class CdnrItem
    {
        public CdnrItemDetail itm_det { get; set; }
        public int num { get; set; }
    }
}
