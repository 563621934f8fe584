/*
 * Converts GSTR2 supplier invoice rows between three shapes: a source table with columns B2b002 to
 * B2b020, DataTables with named columns for display or JSON preparation, and a nested B2B model
 * grouped by supplier GSTIN and then by invoice. GetExcelData and GetJsonData each copy source
 * rows one for one into the shared named-column layout. The JSON path also turns place of supply
 * into a state code, eligibility into a JSON code and dates into dd-MM-yyyy. GetModel reads a
 * table in the GetJsonData layout and builds the nested model, and GetDataTableFromJson flattens
 * that model back to one row per item. The private helpers supply the column layout and the
 * two-way mapping of invoice types.
 */
using BelneBex.Class;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
namespace BelneBex.GSTR2
{
    /// <summary>
    /// GSTR2B2b - [Table 4]: ITC Available – Supplies Received from Registered Persons (Other than the supplies attracting reverse charge)
    /// </summary>
    public class G2B2b
    {
        /// <summary>
        /// Holds no state, so one instance can serve every call in any order.
        /// </summary>
        public G2B2b()
        { }

        /// <summary>
        /// Creates & Returns a Datatable filled with data from dtAll  
        /// </summary>
        /// <param name="dtAll">Source of Data</param>
        /// <returns></returns>
        public DataTable GetExcelData(DataTable dtAll)
        {
            // The result always has the 18-column layout, so a null or empty dtAll yields an empty
            // table rather than null.
            DataTable dttemp = GetB2BDataTableStructure(); 
            if (dtAll != null && dtAll.Rows.Count > 0)
            {
                foreach (DataRow dr in dtAll.Rows)
                {
                    DataRow row = dttemp.NewRow();
                    // Source columns are read by fixed name, B2b002 through B2b015 in order;
                    // B2b001 is not read here.
                    row["GSTIN_of_Supplier"] = dr["B2b002"].ConvertToString();
                    row["Invoice_Number"] = dr["B2b003"].ConvertToString();
                    // The display date uses an abbreviated month name with a four-digit year,
                    // unlike the all-numeric dd-MM-yyyy form GetJsonData writes.
                    row["Invoice_Date"] = dr["B2b004"].FormatDateString("dd-MMM-yyyy");
                    // Amounts are copied as raw objects and the decimal columns convert them on
                    // assignment, so a value that cannot become a decimal throws here.
                    row["Invoice_Value"] = dr["B2b005"];
                    row["Place_Of_Supply"] = dr["B2b006"].ConvertToString();
                    row["Reverse_Charge"] = dr["B2b007"].ConvertToString();
                    row["Invoice_Type"] = dr["B2b008"].ConvertToString();
                    row["Rate"] = dr["B2b009"];
                    row["Taxable_Value"] = dr["B2b010"];
                    row["IGST_Amount"] = dr["B2b011"];
                    row["CGST_Amount"] = dr["B2b012"];
                    row["SGST_Amount"] = dr["B2b013"];
                    row["Cess_Amount"] = dr["B2b014"];
                    row["Eligibility_For_Itc"] = dr["B2b015"].ConvertToString();
                    // Availed ITC starts at zero; the double is stored into the decimal column as
                    // 0.
                    row["Availed_ITC_Integrated_Tax"] = (double)0;
                    row["Availed_ITC_Central_Tax"] = (double)0;
                    row["Availed_ITC_State_Tax"] = (double)0;
                    row["Availed_ITC_Cess"] = (double)0;
                    dttemp.Rows.Add(row);
                }
            }
            return dttemp;
        }

        /// <summary>
        /// Creates a new Datatable & format the data according to the requirement of Json Structure
        /// </summary>
        /// <param name="dt">Source Datatable</param>
        /// <param name="structDt">Structured Datatable passed to the function</param>
        /// <returns></returns>
        public DataTable GetJsonData(DataTable dt, DataTable structDt)
        {
            // The caller's table is renamed and appended to, keeping any rows it already holds; it
            // must already contain every column written below, including UploadBy, Cfs, Checksum,
            // flag and cflag, or the assignment throws.
            structDt.TableName = "b2b";
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    DataRow row = structDt.NewRow();
                    row["GSTIN_of_Supplier"] = dr["B2b002"].ConvertToString();
                    row["Invoice_Number"] = dr["B2b003"].ConvertToString();
                    // GetModel later copies this numeric day-month-year text unchanged into idt.
                    row["Invoice_Date"] = dr["B2b004"].FormatDateString("dd-MM-yyyy");
                    row["Invoice_Value"] = dr["B2b005"];
                    // Place of supply is reduced to its state code; GetDataTableFromJson expands
                    // the code back through Utilities.GetStateNameWithCode.
                    row["Place_Of_Supply"] = (dr["B2b006"].GetStateCodeFromString());
                    row["Reverse_Charge"] = dr["B2b007"].ConvertToString();
                    row["Invoice_Type"] = dr["B2b008"].ConvertToString();
                    row["Rate"] = dr["B2b009"];
                    row["Taxable_Value"] = dr["B2b010"];
                    row["IGST_Amount"] = dr["B2b011"];
                    row["CGST_Amount"] = dr["B2b012"];
                    row["SGST_Amount"] = dr["B2b013"];
                    row["Cess_Amount"] = dr["B2b014"];
                    // GetModel compares this column with the text Ineligible to decide where
                    // availed ITC comes from.
                    row["Eligibility_For_Itc"] = Eligibility_ITC.GetJsonCodeString(dr["B2b015"].ConvertToString());
                    row["Availed_ITC_Integrated_Tax"] = (double)0;
                    row["Availed_ITC_Central_Tax"] = (double)0;
                    row["Availed_ITC_State_Tax"] = (double)0;
                    row["Availed_ITC_Cess"] = (double)0;
                    // B2b016 to B2b020 are filled only on the JSON path; GetModel reads flag,
                    // cflag, Checksum and UploadBy, and does not read Cfs.
                    row["UploadBy"] = dr["B2b016"].ConvertToString();
                    row["Cfs"] = dr["B2b017"].ConvertToString();
                    row["Checksum"] = dr["B2b018"].ConvertToString();
                    row["flag"] = dr["B2b019"].ConvertToString();
                    row["cflag"] = dr["B2b020"].ConvertToString();
                    structDt.Rows.Add(row);
                }
            }
            return structDt;
        }

        /// <summary>
        /// Returns List of B2B objects filled from data in dt
        /// </summary>
        /// <param name="dt">source of model data</param>
        /// <returns>List of B2B objects</returns>
        public List<B2B> GetModel(DataTable dt)
        {
            List<B2B> jmodelB2B = new List<B2B>();

            // Expects the GetJsonData column layout. The outer grouping is by distinct supplier
            // GSTIN in order of first appearance.
            List<string> ctinList = dt.AsEnumerable().Select(s => s.Field<string>("GSTIN_of_Supplier")).Distinct().ToList();
            foreach (string ctinNumber in ctinList)
            {
                List<B2BInvoice> invoceList = new List<B2BInvoice>();
                // Invoice numbers are made distinct per supplier, so the same number under two
                // suppliers gives two separate invoices.
                List<string> invoiceNumberList = dt.AsEnumerable().Where(r => r.Field<string>("GSTIN_of_Supplier") == ctinNumber).Select(s => s.Field<string>("Invoice_Number")).Distinct().ToList();
                foreach (string invoiceNumber in invoiceNumberList)
                {
                    // Each invoice rescans every row of dt, so the work grows with rows times
                    // invoices.
                    EnumerableRowCollection<DataRow> query = dt.AsEnumerable().Where(r => (r.Field<string>("GSTIN_of_Supplier") == ctinNumber) && (r.Field<string>("Invoice_Number") == invoiceNumber));
                    // CopyToDataTable throws on an empty sequence, so the Any check turns a match
                    // with no rows into null instead.
                    DataTable drowB2B = query.Any() ? query.CopyToDataTable() : null;
                    B2BInvoice invoice = new B2BInvoice();
                    if (drowB2B != null && drowB2B.Rows.Count > 0)
                    {
                        invoice.inum = Convert.ToString(drowB2B.Rows[0]["Invoice_Number"]);
                        invoice.idt = Convert.ToString(drowB2B.Rows[0]["Invoice_Date"]);
                        invoice.val = Convert.ToDouble(drowB2B.Rows[0]["Invoice_Value"]);
                        invoice.pos = Convert.ToString(drowB2B.Rows[0]["Place_Of_Supply"]);
                        invoice.rchrg = Convert.ToString(drowB2B.Rows[0]["Reverse_Charge"]);
                        // The display name is matched in any case, and unrecognised text gives
                        // B2BInvoiceType.None.
                        invoice.inv_typ = GetInvoiceTypeEnumFromString(Convert.ToString(drowB2B.Rows[0]["Invoice_Type"]));
                        string flag= Convert.ToString(drowB2B.Rows[0]["flag"]);
                        // Status fields are copied only when flag is M, A, R or P in any case; for
                        // an empty or any other flag, flag, cflag, chksum and updby stay unset on
                        // the invoice.
                        if (!string.IsNullOrEmpty(flag))
                        {
                            if(flag.Equals("M", StringComparison.OrdinalIgnoreCase) || 
                                flag.Equals("A", StringComparison.OrdinalIgnoreCase) || 
                                flag.Equals("R", StringComparison.OrdinalIgnoreCase) || 
                                flag.Equals("P", StringComparison.OrdinalIgnoreCase))
                            {
                                invoice.flag = Convert.ToString(drowB2B.Rows[0]["flag"]);
                            invoice.cflag = Convert.ToString(drowB2B.Rows[0]["cflag"]);
                            invoice.chksum = Convert.ToString(drowB2B.Rows[0]["Checksum"]);
                            invoice.updby = Convert.ToString(drowB2B.Rows[0]["UploadBy"]);
                            }
                        }
                        invoice.itms = new List<B2BItem>();

                        // Each row of the group becomes one item, numbered from 1 in row order;
                        // three rows for one invoice give items 1, 2 and 3.
                        for (int i = 0; i < drowB2B.Rows.Count; i++)
                        {
                            B2BItemDetail itemdtl = new B2BItemDetail();
                            // Convert.ToDecimal throws on an empty cell, so every amount and rate
                            // column must hold a value.
                            itemdtl.csamt = Convert.ToDecimal(drowB2B.Rows[i]["Cess_Amount"]);
                            itemdtl.txval = Convert.ToDecimal(drowB2B.Rows[i]["Taxable_Value"]);
                            itemdtl.rt = Convert.ToDecimal(drowB2B.Rows[i]["Rate"]);
                            itemdtl.samt = Convert.ToDecimal(drowB2B.Rows[i]["SGST_Amount"]);
                            itemdtl.camt = Convert.ToDecimal(drowB2B.Rows[i]["CGST_Amount"]);
                            itemdtl.iamt = Convert.ToDecimal(drowB2B.Rows[i]["IGST_Amount"]);

                            B2BItcDetail itcdtl = new B2BItcDetail();
                            itcdtl.elg = Convert.ToString(drowB2B.Rows[i]["Eligibility_For_Itc"]);
                            // Only rows whose eligibility reads Ineligible, in any case, take the
                            // stored availed ITC columns, which GetJsonData sets to zero. Every
                            // other row claims the full tax: IGST 180, CGST 0, SGST 0 and cess 0
                            // give tx_i 180 and tx_c, tx_s and tx_cs 0.
                            if (itcdtl.elg.Equals("Ineligible", StringComparison.OrdinalIgnoreCase))
                            {
                                itcdtl.tx_i = Convert.ToDecimal(drowB2B.Rows[i]["Availed_ITC_Integrated_Tax"]);
                                itcdtl.tx_c = Convert.ToDecimal(drowB2B.Rows[i]["Availed_ITC_Central_Tax"]);
                                itcdtl.tx_s = Convert.ToDecimal(drowB2B.Rows[i]["Availed_ITC_State_Tax"]);
                                itcdtl.tx_cs = Convert.ToDecimal(drowB2B.Rows[i]["Availed_ITC_Cess"]);
                            }
                            else
                            {
                                itcdtl.tx_i = itemdtl.iamt;
                                itcdtl.tx_c = itemdtl.camt;
                                itcdtl.tx_s = itemdtl.samt;
                                itcdtl.tx_cs = itemdtl.csamt;
                            }

                            B2BItem item = new B2BItem()
                            {
                                num = i + 1,
                                itm_det = itemdtl,
                                itc = itcdtl
                            };

                            invoice.itms.Add(item);
                        }
                        invoceList.Add(invoice);
                    }
                }
                // A supplier enters the model only if it has at least one invoice.
                if (invoceList.Count > 0)
                {
                    jmodelB2B.Add(new B2B() { ctin = ctinNumber, inv = invoceList });
                }
            }
            return jmodelB2B;
        }

        /// <summary>
        /// Returns a Datatable with data from List<B2B> jmodelB2B.
        /// </summary>
        /// <param name="jmodelB2B">A List of B2B objects as Source of Data.</param>
        /// <returns>A Datatable filled with all the data.</returns>
        public DataTable GetDataTableFromJson(List<B2B> jmodelB2B)
        {
            // Returns null for null input or for any exception, which is logged, so callers must
            // check for null.
            DataTable dt = null;
            try
            {
                if (jmodelB2B != null)
                {
                    dt = GetB2BDataTableStructure();
                    // The status columns are added on top of the shared layout, which lacks them.
                    dt.Columns.Add("flag", typeof(string));
                    dt.Columns.Add("cflag", typeof(string));
                    dt.Columns.Add("Checksum", typeof(string));
                    dt.Columns.Add("UploadBy", typeof(string));
                    // Writes one output row per item, so an invoice with two items gives two rows
                    // that repeat the same header values. A null inv or itms list throws inside
                    // the try, and the method then returns null.
                    foreach (var gstin in jmodelB2B)
                    {
                        foreach (B2BInvoice invoice in gstin.inv)
                        {
                            foreach (B2BItem item in invoice.itms)
                            {
                                DataRow dr = dt.NewRow();
                                dr["GSTIN_of_Supplier"] = gstin.ctin;
                                dr["Invoice_Number"] = invoice.inum;
                                // idt is written as stored, with no date reformatting.
                                dr["Invoice_Date"] = invoice.idt;
                                dr["Invoice_Value"] = invoice.val;
                                dr["Place_Of_Supply"] = Utilities.GetStateNameWithCode(invoice.pos);
                                dr["Reverse_Charge"] = invoice.rchrg;
                                // B2BInvoiceType.None becomes an empty string here.
                                dr["Invoice_Type"] = GetInvoiceTypeNameFromEnum(invoice.inv_typ);
                                dr["Rate"] = item.itm_det.rt;
                                dr["Taxable_Value"] = item.itm_det.txval;
                                dr["IGST_Amount"] = item.itm_det.iamt;
                                dr["CGST_Amount"] = item.itm_det.camt;
                                dr["SGST_Amount"] = item.itm_det.samt;
                                dr["Cess_Amount"] = item.itm_det.csamt;
                                dr["flag"] = invoice.flag;
                                dr["cflag"] = invoice.cflag;
                                dr["Checksum"] = invoice.chksum;
                                dr["UploadBy"] = invoice.updby;
                                // Without an itc block, the eligibility and availed ITC cells stay
                                // DBNull.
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

        #region Json structure helper function
        /// <summary>
        /// Shared 18-column layout. Amounts and rate are decimal, while Invoice_Date is text, so a
        /// formatted date string is kept as it is.
        /// </summary>
        private DataTable GetB2BDataTableStructure()
        {
            DataTable dt = new DataTable();
            dt.TableName = "b2b";
            dt.Columns.Add("GSTIN_of_Supplier", typeof(string));
            dt.Columns.Add("Invoice_Number", typeof(string));
            dt.Columns.Add("Invoice_Date", typeof(string));
            dt.Columns.Add("Invoice_Value", typeof(decimal));
            dt.Columns.Add("Place_Of_Supply", typeof(string));
            dt.Columns.Add("Reverse_Charge", typeof(string));
            dt.Columns.Add("Invoice_Type", typeof(string));
            dt.Columns.Add("Rate", typeof(decimal));
            dt.Columns.Add("Taxable_Value", typeof(decimal));
            dt.Columns.Add("IGST_Amount", typeof(decimal));
            dt.Columns.Add("CGST_Amount", typeof(decimal));
            dt.Columns.Add("SGST_Amount", typeof(decimal));
            dt.Columns.Add("Cess_Amount", typeof(decimal));
            dt.Columns.Add("Eligibility_For_Itc", typeof(string));
            dt.Columns.Add("Availed_ITC_Integrated_Tax", typeof(decimal));
            dt.Columns.Add("Availed_ITC_Central_Tax", typeof(decimal));
            dt.Columns.Add("Availed_ITC_State_Tax", typeof(decimal));
            dt.Columns.Add("Availed_ITC_Cess", typeof(decimal));
            return dt;
        }

        /// <summary>
        /// Inverse of GetInvoiceTypeEnumFromString for the three known types; None or any other
        /// value returns an empty string.
        /// </summary>
        private string GetInvoiceTypeNameFromEnum(B2BInvoiceType typ)
        {
            string invTypeName = "";
            switch (typ)
            {
                case B2BInvoiceType.R:
                    invTypeName = "Regular";
                    break;

                case B2BInvoiceType.SEWOP:
                    invTypeName = "SEZ supplies without payment";
                    break;

                case B2BInvoiceType.SEWP:
                    invTypeName = "SEZ supplies with payment";
                    break;
            }
            return invTypeName;
        }

        private B2BInvoiceType GetInvoiceTypeEnumFromString(string code)
        {
            // Lower-casing the input lets the three names match in any case.
            switch (code.ToLower())
            {
                case "regular":
                    return B2BInvoiceType.R;
                case "sez supplies without payment":
                    return B2BInvoiceType.SEWOP;
                case "sez supplies with payment":
                    return B2BInvoiceType.SEWP;
                default:
                    return B2BInvoiceType.None;
            }
        }
        #endregion
    }

    #region Class B2B
    /// <summary>
    /// One supplier: ctin holds the supplier GSTIN and inv holds the invoices GetModel grouped
    /// under it.
    /// </summary>
    public class B2B
    {
        public string ctin { get; set; }
        public List<B2BInvoice> inv { get; set; }
    }
    /// <summary>
    /// Invoice header plus its items; GetModel fills flag, cflag, updby and chksum only for the
    /// flags M, A, R or P.
    /// </summary>
    public class B2BInvoice
    {
        [DefaultValue("")]
        public string flag { get; set; }
        [DefaultValue("")]
        public string cflag { get; set; }
        [DefaultValue("")]
        public string updby { get; set; }
        [DefaultValue("")]
        public string chksum { get; set; }
        public string inum { get; set; }
        public string idt { get; set; }
        public double val { get; set; }
        public string pos { get; set; }
        public string rchrg { get; set; }
        /// <summary>
        /// StringEnumConverter writes inv_typ by member name, such as R, instead of as a number.
        /// </summary>
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public B2BInvoiceType inv_typ { get; set; }
        public List<B2BItem> itms { get; set; }
    }
    public class B2BItemDetail
    {
        public decimal txval { get; set; }
        public decimal rt { get; set; }
        public decimal iamt { get; set; }
        public decimal camt { get; set; }
        public decimal samt { get; set; }
        [DefaultValue(null)]
        public decimal csamt { get; set; }
    }
    public class B2BItcDetail
    {
        public string elg { get; set; }
        [DefaultValue(null)]
        public decimal tx_i { get; set; }
        [DefaultValue(null)]
        public decimal tx_s { get; set; }
        [DefaultValue(null)]
        public decimal tx_c { get; set; }
        [DefaultValue(null)]
        public decimal tx_cs { get; set; }
    }

    /// <summary>
    /// num is the item's 1-based position within its invoice.
    /// </summary>
    public class B2BItem
    {
        public int num { get; set; }
        public B2BItemDetail itm_det { get; set; }
        public B2BItcDetail itc { get; set; }
    }
    #endregion Class B2B
}
