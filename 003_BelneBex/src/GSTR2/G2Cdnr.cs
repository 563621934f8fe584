/*
 * Moves credit and debit note rows between four shapes: a source table with columns Cdn002 to
 * Cdn023, a display table, a filing table, and a nested model of supplier, note and item objects.
 * GetExcelData and GetJsonData both read the source columns. They differ in date format, in
 * eligibility text, and in the extra status columns that only GetJsonData fills. GetModel groups
 * the filing table into the nested model, and GetDataTableFromJson flattens such a model back to
 * one row per item. Both table builders start from the same private column layout, so a column
 * renamed there must be renamed in every mapping.
 */
using BelneBex.Class;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace BelneBex.GSTR2
{
    /// <summary>
    /// Holds no fields; every method works only on its arguments, so one instance can be reused for
    /// any number of conversions.
    /// </summary>
    public class G2Cdnr
    {
        public G2Cdnr()
        {

        }
        /// <summary>
        /// Returns a new table in the shared layout with one row per source row, or an empty table
        /// when dt is null or has no rows. The eligibility text is copied unchanged and the four
        /// availed ITC amounts are always zero. The table has no flag, checksum or uploader
        /// columns, so it is not the input GetModel expects.
        /// </summary>
        public DataTable GetExcelData(DataTable dt)
        {
            DataTable structDt = GetCDNRDataTableStructure();

            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow item in dt.Rows)
                {
                    DataRow newDr = structDt.NewRow();
                    // Source columns are read by name, so every Cdn column used below must exist
                    // in dt or the row indexer throws.
                    newDr["GSTIN_of_Supplier"] = item["Cdn002"].ConvertToString();
                    newDr["Note_Refund_Voucher_No"] = item["Cdn003"].ConvertToString();
                    // Dates use the pattern dd-MMM-yyyy here, unlike the dd-MM-yyyy used by
                    // GetJsonData for the filing table.
                    newDr["Note_Refund_Voucher_Date"] = item["Cdn004"].FormatDateString("dd-MMM-yyyy");
                    newDr["Invoice_Number"] = item["Cdn005"].ConvertToString();
                    newDr["Invoice_Date"] = item["Cdn006"].FormatDateString("dd-MMM-yyyy");
                    newDr["PreGST"] = item["Cdn007"].ConvertToString();
                    newDr["Document_Type"] = item["Cdn008"].ConvertToString();
                    newDr["Reason For Issue Document"] = item["Cdn009"].ConvertToString();
                    newDr["Supply_Type"] = item["Cdn010"].ConvertToString();
                    // Numeric values are assigned without conversion, so the decimal column
                    // accepts each one only if it can be converted to decimal; a DBNull source
                    // value stays DBNull.
                    newDr["Note_Refund_Voucher_Value"] = item["Cdn011"];
                    newDr["Rate"] = item["Cdn012"];
                    newDr["Taxable_Value"] = item["Cdn013"];
                    newDr["IGST_Amount"] = item["Cdn014"];
                    newDr["CGST_Amount"] = item["Cdn015"];
                    newDr["SGST_Amount"] = item["Cdn016"];
                    newDr["Cess_Amount"] = item["Cdn017"];
                    newDr["Eligibility_For_Itc"] = item["Cdn018"].ConvertToString();
                    // Availed ITC starts at zero; GetModel keeps these columns only for Ineligible
                    // items and otherwise uses the item's tax amounts.
                    newDr["Availed_ITC_Integrated_Tax"] = 0.0;
                    newDr["Availed_ITC_Central_Tax"] = 0.0;
                    newDr["Availed_ITC_State_Tax"] = 0.0;
                    newDr["Availed_ITC_Cess"] = 0.0;

                    structDt.Rows.Add(newDr);
                }
            }
            return structDt;
        }
        /// <summary>
        /// Appends one row per source row to the caller's structDt and returns that same table,
        /// renamed cdnr. Existing rows are kept. structDt must already hold the shared columns plus
        /// UploadBy, Cfs, Checksum, flag and cflag. Dates become dd-MM-yyyy, and the eligibility
        /// text is replaced by the result of Eligibility_ITC.GetJsonCodeString.
        /// </summary>
        public DataTable GetJsonData(DataTable dt, DataTable structDt)
        {
            structDt.TableName = "cdnr";
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow item in dt.Rows)
                {
                    DataRow newDr = structDt.NewRow();
                    newDr["GSTIN_of_Supplier"] = item["Cdn002"].ConvertToString();
                    newDr["Note_Refund_Voucher_No"] = item["Cdn003"].ConvertToString();
                    newDr["Note_Refund_Voucher_Date"] = item["Cdn004"].FormatDateString("dd-MM-yyyy");
                    newDr["Invoice_Number"] = item["Cdn005"].ConvertToString();
                    newDr["Invoice_Date"] = item["Cdn006"].FormatDateString("dd-MM-yyyy");
                    newDr["PreGST"] = item["Cdn007"].ConvertToString();
                    newDr["Document_Type"] = item["Cdn008"].ConvertToString();
                    newDr["Reason For Issue Document"] = item["Cdn009"].ConvertToString();
                    newDr["Supply_Type"] = item["Cdn010"].ConvertToString();
                    newDr["Note_Refund_Voucher_Value"] = item["Cdn011"];
                    newDr["Rate"] = item["Cdn012"];
                    newDr["Taxable_Value"] = item["Cdn013"];
                    newDr["IGST_Amount"] = item["Cdn014"];
                    newDr["CGST_Amount"] = item["Cdn015"];
                    newDr["SGST_Amount"] = item["Cdn016"];
                    newDr["Cess_Amount"] = item["Cdn017"];
                    // GetModel compares this column against the word Ineligible, so which branch
                    // an item takes there depends on the text GetJsonCodeString returns here.
                    newDr["Eligibility_For_Itc"] = Eligibility_ITC.GetJsonCodeString(item["Cdn018"].ConvertToString());
                    newDr["Availed_ITC_Integrated_Tax"] = 0.0;
                    newDr["Availed_ITC_Central_Tax"] = 0.0;
                    newDr["Availed_ITC_State_Tax"] = 0.0;
                    newDr["Availed_ITC_Cess"] = 0.0;
                    // GetModel reads flag, cflag, Checksum and UploadBy from these status columns;
                    // Cfs is only stored.
                    newDr["UploadBy"] = item["Cdn019"].ConvertToString();
                    newDr["Cfs"] = item["Cdn020"].ConvertToString();
                    newDr["Checksum"] = item["Cdn021"].ConvertToString();
                    newDr["flag"] = item["Cdn022"].ConvertToString();
                    newDr["cflag"] = item["Cdn023"].ConvertToString();
                    structDt.Rows.Add(newDr);
                }
            }
            return structDt;
        }
        /// <summary>
        /// Builds the filing model grouped by supplier, then by invoice and note number, one item
        /// per row; expects the columns written by GetJsonData, including flag, cflag, Checksum
        /// and UploadBy.
        /// </summary>
        public List<CDN> GetModel(DataTable dt)
        {
            // Null is returned, not an empty list, when dt has no rows; dt itself must not be
            // null.
            List<CDN> modelCDN = null;
            if (dt.Rows.Count > 0)
            {
                modelCDN = new List<CDN>();
                // Suppliers keep first-seen order, and Distinct on strings keeps one entry per
                // exact GSTIN text, so values differing only in case or spacing form separate
                // groups.
                List<string> CTINLIST = dt.AsEnumerable().Select(s => s.Field<string>("GSTIN_of_Supplier")).Distinct().ToList();

                foreach (var ctinNumber in CTINLIST)
                {
                    List<CDNInvoice> invoiceList = new List<CDNInvoice>();
                    // The anonymous type compares by value, so Distinct yields one key per invoice
                    // and note pair; rows (INV1, N1), (INV1, N1), (INV1, N2) give two keys, the
                    // first covering two rows.
                    var INVOICELIST = dt.AsEnumerable().Where(r=> r.Field<string>("GSTIN_of_Supplier") == ctinNumber).Select(s => new { Inv = s.Field<string>("Invoice_Number"), Note = s.Field<string>("Note_Refund_Voucher_No") }).Distinct().ToList();

                    foreach (var noteKey in INVOICELIST)
                    {
                        // Rows are matched on supplier, invoice number and note number together, so
                        // the same invoice number from two suppliers, or under two notes, stays
                        // separate.
                        var drList = dt.AsEnumerable().Where(r => r.Field<string>("GSTIN_of_Supplier") == ctinNumber).Where(r => r.Field<string>("Invoice_Number") == noteKey.Inv && r.Field<string>("Note_Refund_Voucher_No") == noteKey.Note);
                        // CopyToDataTable keeps the column layout of dt, so the column-name
                        // lookups below work on the copy.
                        DataTable dtOneInvoice = drList.Any() ? drList.CopyToDataTable() : null;

                        CDNInvoice jModelInvoice = new CDNInvoice();
                        if (dtOneInvoice != null && dtOneInvoice.Rows.Count > 0)
                        {
                            // Header fields come from the first row only; later rows of the same
                            // note contribute just their item amounts.
                            jModelInvoice.inum = Convert.ToString(dtOneInvoice.Rows[0]["Invoice_Number"]);
                            jModelInvoice.idt = Convert.ToString(dtOneInvoice.Rows[0]["Invoice_Date"]);
                            jModelInvoice.ntty = Convert.ToString(dtOneInvoice.Rows[0]["Document_Type"]); //dri:document type
                            jModelInvoice.rsn = Convert.ToString(dtOneInvoice.Rows[0]["Reason For Issue Document"]);
                            jModelInvoice.nt_dt = Convert.ToString(dtOneInvoice.Rows[0]["Note_Refund_Voucher_Date"]); //dnd: note refund voucher date
                            jModelInvoice.nt_num = Convert.ToString(dtOneInvoice.Rows[0]["Note_Refund_Voucher_No"]);   //dnr: note refund voucher number
                            // The note value becomes a double while item amounts below become
                            // decimals, matching the property types of the model.
                            jModelInvoice.val = Convert.ToDouble(dtOneInvoice.Rows[0]["Note_Refund_Voucher_Value"]);  //val:Note Refund Voucher Value
                            jModelInvoice.p_gst = Convert.ToString(dtOneInvoice.Rows[0]["PreGST"]);


                            // Convert.ToString turns DBNull into an empty string, so a missing
                            // flag takes the empty-flag path rather than throwing.
                            string flag = Convert.ToString(dtOneInvoice.Rows[0]["flag"]);
                            //S  'U'Ignore
                            if (!flag.Equals("U", StringComparison.OrdinalIgnoreCase) && !flag.Equals("S", StringComparison.OrdinalIgnoreCase))
                            {
                                // Notes flagged U or S never reach this block and are left out of
                                // the model entirely. An empty flag still produces the note and
                                // its items but leaves flag, cflag, chksum and updby unset.
                                if (!string.IsNullOrEmpty(flag))
                                {
                                    // Only M, A, R or P copy the status fields. Any other
                                    // non-empty flag still yields the note with its items, but
                                    // without those fields.
                                    if (flag.Equals("M", StringComparison.OrdinalIgnoreCase) || flag.Equals("A", StringComparison.OrdinalIgnoreCase) || flag.Equals("R", StringComparison.OrdinalIgnoreCase) || flag.Equals("P", StringComparison.OrdinalIgnoreCase))
                                    {
                                        jModelInvoice.flag = Convert.ToString(dtOneInvoice.Rows[0]["flag"]);
                                        jModelInvoice.cflag = Convert.ToString(dtOneInvoice.Rows[0]["cflag"]); //cfs
                                        jModelInvoice.chksum = Convert.ToString(dtOneInvoice.Rows[0]["Checksum"]);
                                        jModelInvoice.updby = Convert.ToString(dtOneInvoice.Rows[0]["UploadBy"]);
                                    }
                                }
                                jModelInvoice.itms = new List<CDNItem>();

                                // Each row of the note becomes one item numbered from 1 in row
                                // order, so a note spread over three rows gives items 1, 2 and 3.
                                for (int i = 0; i < dtOneInvoice.Rows.Count; i++)
                                {
                                    // item detail
                                    CDNItemDetail msdItemDetail = new CDNItemDetail();
                                    // Convert.ToDecimal needs a number in each amount column of
                                    // every row; each item keeps its own rate and amounts.
                                    msdItemDetail.csamt = Convert.ToDecimal(dtOneInvoice.Rows[i]["Cess_Amount"]);
                                    msdItemDetail.txval = Convert.ToDecimal(dtOneInvoice.Rows[i]["Taxable_Value"]);
                                    msdItemDetail.rt = Convert.ToDecimal(dtOneInvoice.Rows[i]["Rate"]);
                                    msdItemDetail.samt = Convert.ToDecimal(dtOneInvoice.Rows[i]["SGST_Amount"]);
                                    msdItemDetail.camt = Convert.ToDecimal(dtOneInvoice.Rows[i]["CGST_Amount"]);
                                    msdItemDetail.iamt = Convert.ToDecimal(dtOneInvoice.Rows[i]["IGST_Amount"]);
                                    // item itc
                                    CDNItcDetail msdItemITCDetail = new CDNItcDetail();
                                    msdItemITCDetail.elg = Convert.ToString(dtOneInvoice.Rows[i]["Eligibility_For_Itc"]);

                                    // For Ineligible the availed amounts come from the Availed
                                    // columns, which GetJsonData sets to zero. Any other
                                    // eligibility claims the full tax, so an item with IGST 180
                                    // gets tx_i 180.
                                    if (msdItemITCDetail.elg.Equals("Ineligible", StringComparison.OrdinalIgnoreCase))
                                    {
                                        msdItemITCDetail.tx_i = Convert.ToDecimal(dtOneInvoice.Rows[i]["Availed_ITC_Integrated_Tax"]);
                                        msdItemITCDetail.tx_c = Convert.ToDecimal(dtOneInvoice.Rows[i]["Availed_ITC_Central_Tax"]);
                                        msdItemITCDetail.tx_s = Convert.ToDecimal(dtOneInvoice.Rows[i]["Availed_ITC_State_Tax"]);
                                        msdItemITCDetail.tx_cs = Convert.ToDecimal(dtOneInvoice.Rows[i]["Availed_ITC_Cess"]);
                                    }
                                    else
                                    {
                                        msdItemITCDetail.tx_i = msdItemDetail.iamt;
                                        msdItemITCDetail.tx_c = msdItemDetail.camt;
                                        msdItemITCDetail.tx_s = msdItemDetail.samt;
                                        msdItemITCDetail.tx_cs = msdItemDetail.csamt;
                                    }

                                    // main item
                                    jModelInvoice.itms.Add(
                                        new CDNItem
                                        {
                                            num = i + 1,
                                            itm_det = msdItemDetail,
                                            itc = msdItemITCDetail

                                        });
                                    
                                }
                                // Only notes that passed the flag check are collected for the
                                // supplier.
                                invoiceList.Add(jModelInvoice);
                            }
                       
                        }
                    }
                    // A supplier whose notes were all flagged U or S gets no entry, so the result
                    // can have fewer groups than distinct suppliers.
                    if (invoiceList.Count > 0)
                    {
                        modelCDN.Add(new CDN
                        {
                            ctin = ctinNumber,
                            nt = invoiceList
                        });
                    }
                }
            }
            return modelCDN;
        }
        /// <summary>
        /// Flattens the model into one row per item, repeating the supplier and note fields on
        /// every row. Returns null for a null model, and also when anything throws, such as a note
        /// whose item list is null; the exception is logged instead of raised.
        /// </summary>
        public DataTable GetDataTableFromJson(List<CDN> jmodelCDN)
        {
            DataTable dt = null;
            try
            {
                if (jmodelCDN != null)
                {
                    dt = GetCDNRDataTableStructure();
                    // The model has no supply type, so that column is dropped and the four status
                    // columns are added; the result then holds every column GetModel reads and can
                    // be fed back to it.
                    dt.Columns.Remove("Supply_Type");
                    dt.Columns.Add("flag", typeof(string));
                    dt.Columns.Add("cflag", typeof(string));
                    dt.Columns.Add("Checksum", typeof(string));
                    dt.Columns.Add("UploadBy", typeof(string));
                    foreach (var jMdlCTIN in jmodelCDN)
                    {
                        foreach (var jInvoice in jMdlCTIN.nt)
                        {
                            foreach (var item in jInvoice.itms)
                            {
                                DataRow dr = dt.NewRow();
                                dr["GSTIN_of_Supplier"] = jMdlCTIN.ctin;
                                dr["Note_Refund_Voucher_No"] = jInvoice.nt_num;
                                dr["Note_Refund_Voucher_Date"] = jInvoice.nt_dt;
                                dr["Reason For Issue Document"] = jInvoice.rsn;
                                dr["PreGST"] = jInvoice.p_gst;
                                dr["Invoice_Number"] = jInvoice.inum;
                                dr["Invoice_Date"] = jInvoice.idt;
                                dr["Document_Type"] = jInvoice.ntty;
                                dr["Note_Refund_Voucher_Value"] = jInvoice.val;
                                dr["Rate"] = item.itm_det.rt;
                                dr["Taxable_Value"] = item.itm_det.txval;
                                dr["IGST_Amount"] = item.itm_det.iamt;
                                dr["CGST_Amount"] = item.itm_det.camt;
                                dr["SGST_Amount"] = item.itm_det.samt;
                                dr["Cess_Amount"] = item.itm_det.csamt;

                                // Status fields are copied as they are, so notes whose flag was
                                // not M, A, R or P carry nulls here, which the row stores as
                                // DBNull.
                                dr["flag"] = jInvoice.flag;
                                dr["cflag"] = jInvoice.cflag;
                                dr["Checksum"] = jInvoice.chksum;
                                dr["UploadBy"] = jInvoice.updby;

                                // Without an ITC block, eligibility and the availed amounts stay
                                // DBNull; GetModel would then read the empty eligibility as not
                                // Ineligible and claim the full tax.
                                if (item.itc != null)
                                {
                                    dr["Eligibility_For_Itc"] = item.itc.elg;
                                    dr["Availed_ITC_Integrated_Tax"] = item.itc.tx_i;
                                    dr["Availed_ITC_Central_Tax"] = item.itc.tx_c;
                                    dr["Availed_ITC_State_Tax"] = item.itc.tx_s;
                                    dr["Availed_ITC_Cess"] = item.itc.tx_cs;
                                }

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
        /// Builds a fresh table named cdnr with 21 columns in a fixed order; each call returns a
        /// new instance, so callers may add or remove columns without affecting other callers. Text
        /// fields, dates included, are strings, and the rate and all amounts are decimals.
        /// </summary>
        private DataTable GetCDNRDataTableStructure()
        {
            return new DataTable
            {
                TableName = "cdnr",
                Columns =
                {
                    { "GSTIN_of_Supplier", typeof(string ) },
                    { "Note_Refund_Voucher_No", typeof(string ) },
                    { "Note_Refund_Voucher_Date", typeof(string ) },
                    { "Invoice_Number", typeof(string ) },
                    { "Invoice_Date", typeof(string ) },
                    { "PreGST", typeof(string ) },
                    { "Document_Type", typeof(string ) },
                    { "Reason For Issue Document", typeof(string ) },
                    { "Supply_Type", typeof(string  ) },
                    { "Note_Refund_Voucher_Value", typeof(decimal ) },
                    { "Rate", typeof(decimal ) },
                    { "Taxable_Value", typeof(decimal ) },
                    { "IGST_Amount", typeof(decimal ) },
                    { "CGST_Amount", typeof(decimal ) },
                    { "SGST_Amount", typeof(decimal ) },
                    { "Cess_Amount", typeof(decimal ) },
                    { "Eligibility_For_Itc", typeof(string ) },
                    { "Availed_ITC_Integrated_Tax", typeof(decimal ) },
                    { "Availed_ITC_Central_Tax", typeof(decimal ) },
                    { "Availed_ITC_State_Tax", typeof(decimal ) },
                    { "Availed_ITC_Cess", typeof(decimal ) }
                }
            };
        }
    }
    /// <summary>
    /// One supplier group: ctin holds the supplier GSTIN and nt the notes GetModel kept for that
    /// supplier.
    /// </summary>
    public class CDN
    {
        public string ctin { get; set; }
        public List<CDNInvoice> nt { get; set; }
    }
    /// <summary>
    /// Header of one note with its items. GetModel fills the four status fields only for flags M,
    /// A, R or P, and val is a double, unlike the decimal item amounts.
    /// </summary>
    public class CDNInvoice
    {
        public string flag { get; set; }
        public string cflag { get; set; }
        public string updby { get; set; }
        public string chksum { get; set; }
        public string ntty { get; set; }        //dri:document type
        public string nt_num { get; set; }      //dnr note refund voucher number
        public string nt_dt { get; set; }       //dnd note refund voucher date
        public string rsn { get; set; }         
        public string p_gst { get; set; }
        public string inum { get; set; }        //Invoice Number
        public string idt { get; set; }         //Invoice Date
        public double val { get; set; }         //Note Refund Voucher Value
        public List<CDNItem> itms { get; set; }
    }
    /// <summary>
    /// Tax figures for one item, copied from one table row by GetModel and written back to one row
    /// by GetDataTableFromJson.
    /// </summary>
    public class CDNItemDetail
    {
        public decimal txval { get; set; }       //Taxable Value
        public decimal rt { get; set; }          //Rate
        public decimal iamt { get; set; }        //IGST amount
        public decimal camt { get; set; }        //CGST amount
        public decimal samt { get; set; }       //SGST amount
        [System.ComponentModel.DefaultValue(null)]
        public decimal csamt { get; set; }      //CESS amount
    }
    /// <summary>
    /// Eligibility and availed ITC for one item; GetModel sets the amounts from the item's own
    /// taxes unless elg reads Ineligible.
    /// </summary>
    public class CDNItcDetail
    {
        public string elg { get; set; }        //Eligibility for ITC: Code
        [System.ComponentModel.DefaultValue(null)]
        public decimal tx_i { get; set; }      //integrated tax
        [System.ComponentModel.DefaultValue(null)]
        public decimal tx_s { get; set; }      //state tax
        [System.ComponentModel.DefaultValue(null)]
        public decimal tx_c { get; set; }      //central tax
        [System.ComponentModel.DefaultValue(null)]
        public decimal tx_cs { get; set; }     //Cess

    }
    /// <summary>
    /// Top-level return container with one member per section; the code here produces only the cdn
    /// section.
    /// </summary>
    public class MGSTR2
    {
        public string gstin { get; set; }
        public string fp { get; set; }
        public List<B2B> b2b { get; set; }
        public List<B2BUR> b2bur { get; set; }
        public List<CDN> cdn { get; set; }
        public List<CDNUR> cdnur { get; set; }
        public List<ImpG> imp_g { get; set; }
        public List<ImpS> imp_s { get; set; }
        public HSN hsnsum { get; set; }
        public NilSupplies nil_supplies { get; set; }
        public ItcRvsl itc_rvsl { get; set; }
    }
    /// <summary>
    /// Pairs a one-based item number with its tax detail and its ITC block.
    /// </summary>
    public class CDNItem
    {
        public int num { get; set; }
        public CDNItemDetail itm_det { get; set; }
        public CDNItcDetail itc { get; set; }
    }
}
