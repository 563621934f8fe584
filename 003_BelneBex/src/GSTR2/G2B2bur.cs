/*
 * Converts GSTR2 rows for supplies from unregistered persons between a source table with columns
 * B2bur002 to B2bur014, DataTables with named columns for display or JSON preparation, and a
 * nested B2BUR model. GetExcelData keeps the supplier name and the display text. GetJsonData drops
 * the supplier name and turns place of supply, supply type and eligibility into codes. GetModel
 * groups a table in the GetJsonData layout by invoice number alone into a single B2BUR entry, and
 * GetDataTableFromJson flattens it back to one row per item without a supplier name column.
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
    /// GSTR2B2bur - ITC Available – Supplies Received from Unregistered Persons
    /// </summary>
    public class G2B2bur
    {
        public G2B2bur()
        { }

        /// <summary>
        /// Creates & Returns a Datatable filled with data from dt
        /// </summary>
        /// <param name="dt">Source of Data</param>
        /// <returns></returns>
        public DataTable GetExcelData(DataTable dt)
        {
            // The result always has the 17-column layout, so a null or empty dt gives an empty
            // table.
            DataTable dttemp = GetB2BURDataTableStructure();
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    DataRow row = dttemp.NewRow();
                    // Supplier_Name is filled only here; the JSON path and the model carry no
                    // supplier name.
                    row["Supplier_Name"] = dr["B2bur002"].ConvertToString();
                    row["Invoice_Number"] = dr["B2bur003"].ConvertToString();
                    // Display date with an abbreviated month, unlike the numeric-month form
                    // written by GetJsonData.
                    row["Invoice_Date"] = dr["B2bur004"].FormatDateString("dd-MMM-yyyy");
                    row["Invoice_Value"] = dr["B2bur005"];
                    row["Place_Of_Supply"] = dr["B2bur006"].ConvertToString();
                    row["Supply_Type"] = dr["B2bur007"].ConvertToString();
                    row["Rate"] = dr["B2bur008"];
                    row["Taxable_Value"] = dr["B2bur009"];
                    row["IGST_Amount"] = dr["B2bur010"];
                    row["CGST_Amount"] = dr["B2bur011"];
                    row["SGST_Amount"] = dr["B2bur012"];
                    row["Cess_Amount"] = dr["B2bur013"];
                    row["Eligibility_For_Itc"] = dr["B2bur014"].ConvertToString();
                    // Availed ITC starts at zero and is stored as decimal 0.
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
            // structDt is the caller's table; it is renamed and appended to, and it must already
            // have every column written below.
            structDt.TableName = "b2bur";
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    DataRow row = structDt.NewRow();
                    // B2bur002, the supplier name, is skipped here, so Supplier_Name stays empty
                    // if structDt has that column.
                    row["Invoice_Number"] = dr["B2bur003"].ConvertToString();
                    row["Invoice_Date"] = dr["B2bur004"].FormatDateString("dd-MM-yyyy");
                    row["Invoice_Value"] = dr["B2bur005"];
                    // Place of supply becomes a state code, which GetDataTableFromJson expands
                    // back through Utilities.GetStateNameWithCode.
                    row["Place_Of_Supply"] = dr["B2bur006"].GetStateCodeFromString();
                    // Only "Intra State" and "Inter State", in any case, are mapped. Any other
                    // value leaves Supply_Type unset, and GetModel then leaves sply_ty out.
                    if (dr["B2bur007"].ConvertToString().Equals("Intra State", StringComparison.OrdinalIgnoreCase))
                        row["Supply_Type"] = "INTRA";
                    else if (dr["B2bur007"].ConvertToString().Equals("Inter State", StringComparison.OrdinalIgnoreCase))
                        row["Supply_Type"] = "INTER";
                    row["Rate"] = dr["B2bur008"];
                    row["Taxable_Value"] = dr["B2bur009"];
                    row["IGST_Amount"] = dr["B2bur010"];
                    row["CGST_Amount"] = dr["B2bur011"];
                    row["SGST_Amount"] = dr["B2bur012"];
                    row["Cess_Amount"] = dr["B2bur013"];
                    // Eligibility becomes its JSON code. Unlike G2B2b, GetModel here does not test
                    // it and reads availed ITC from the columns below.
                    row["Eligibility_For_Itc"] = Eligibility_ITC.GetJsonCodeString(dr["B2bur014"].ConvertToString());
                    row["Availed_ITC_Integrated_Tax"] = (double)0;
                    row["Availed_ITC_Central_Tax"] = (double)0;
                    row["Availed_ITC_State_Tax"] = (double)0;
                    row["Availed_ITC_Cess"] = (double)0;
                    structDt.Rows.Add(row);
                }
            }
            return structDt;
        }

        /// <summary>
        /// Returns a List of B2BUR objects filled with data from dt
        /// </summary>
        /// <param name="dt">source of model data</param>
        /// <returns>List of B2BUR objects</returns>
        public List<B2BUR> GetModel(DataTable dt)
        {
            List<B2BUR> jmodelB2BUR = new List<B2BUR>();
            List<B2BURInvoice> invList = new List<B2BURInvoice>();
            // Expects the GetJsonData layout. Rows are grouped by invoice number only, so rows
            // that share a number merge into one invoice; an empty dt returns an empty list.
            List<string> invNoList = dt.AsEnumerable().Select(s => s.Field<string>("Invoice_Number")).Distinct().ToList();

            if (invNoList.Count > 0)
            {
                foreach (string invoiceNumber in invNoList)
                {
                    // Each invoice rescans all rows of dt.
                    EnumerableRowCollection<DataRow> query = dt.AsEnumerable().Where(r => r.Field<string>("Invoice_Number") == invoiceNumber);
                    // The Any check keeps CopyToDataTable from throwing on an empty match.
                    DataTable drowB2BUR = query.Any() ? query.CopyToDataTable() : null;
                    B2BURInvoice invoice = new B2BURInvoice();
                    if (drowB2BUR != null && drowB2BUR.Rows.Count > 0)
                    {
                        invoice.inum = Convert.ToString(drowB2BUR.Rows[0]["Invoice_Number"]);
                        invoice.idt = Convert.ToString(drowB2BUR.Rows[0]["Invoice_Date"]);
                        invoice.val = Convert.ToDouble(drowB2BUR.Rows[0]["Invoice_Value"]);
                        invoice.pos = Convert.ToString(drowB2BUR.Rows[0]["Place_Of_Supply"]);
                        // An empty or unknown value leaves sply_ty at its unset default, which
                        // the JSON leaves out, as G2B2b does with an unknown invoice type.
                        Enum.TryParse(Convert.ToString(drowB2BUR.Rows[0]["Supply_Type"]), out B2BURSupplyType supplyType);
                        invoice.sply_ty = supplyType;
                        invoice.itms = new List<B2BURItem>();
                        // Items are numbered from 1 in row order within the invoice.
                        for (int i = 0; i < drowB2BUR.Rows.Count; i++)
                        {
                            B2BURItemDetail itemdtl = new B2BURItemDetail();
                            // Each amount goes through Convert.ToDecimal, which throws on an empty
                            // cell, so every amount and rate column must hold a value.
                            itemdtl.csamt = Convert.ToDecimal(drowB2BUR.Rows[i]["Cess_Amount"]);
                            itemdtl.txval = Convert.ToDecimal(drowB2BUR.Rows[i]["Taxable_Value"]);
                            itemdtl.rt = Convert.ToDecimal(drowB2BUR.Rows[i]["Rate"]);
                            itemdtl.samt = Convert.ToDecimal(drowB2BUR.Rows[i]["SGST_Amount"]);
                            itemdtl.camt = Convert.ToDecimal(drowB2BUR.Rows[i]["CGST_Amount"]);
                            itemdtl.iamt = Convert.ToDecimal(drowB2BUR.Rows[i]["IGST_Amount"]);

                            B2BURItcDetail itcdtl = new B2BURItcDetail();
                            itcdtl.elg = Convert.ToString(drowB2BUR.Rows[i]["Eligibility_For_Itc"]);
                            // Availed ITC is read as stored, zero after GetJsonData, whatever the
                            // eligibility.
                            itcdtl.tx_i = Convert.ToDecimal(drowB2BUR.Rows[i]["Availed_ITC_Integrated_Tax"]);
                            itcdtl.tx_c = Convert.ToDecimal(drowB2BUR.Rows[i]["Availed_ITC_Central_Tax"]);
                            itcdtl.tx_s = Convert.ToDecimal(drowB2BUR.Rows[i]["Availed_ITC_State_Tax"]);
                            itcdtl.tx_cs = Convert.ToDecimal(drowB2BUR.Rows[i]["Availed_ITC_Cess"]);

                            B2BURItem item = new B2BURItem()
                            {
                                num = i + 1,
                                itm_det = itemdtl,
                                itc = itcdtl
                            };

                            invoice.itms.Add(item);
                        }
                        invList.Add(invoice);
                    }
                }
                // All invoices go into one B2BUR entry; with no invoices the returned list stays
                // empty rather than holding an entry with no invoices.
                if (invList.Count > 0) { jmodelB2BUR.Add(new B2BUR() { inv = invList }); }
            }
            return jmodelB2BUR;
        }

        /// <summary>
        /// Returns a Datatable with data from List<B2BUR> jmodelB2BUR.
        /// </summary>
        /// <param name="jmodelB2BUR">A List of B2BUR objects as Source of Data.</param>
        /// <returns>A Datatable filled with all the data.</returns> 
        public DataTable GetDataTableFromJson(List<B2BUR> jmodelB2BUR)
        {
            // Returns null for null input or for any exception, which is logged.
            DataTable dt = null;
            try
            {
                if (jmodelB2BUR != null)
                {
                    dt = GetB2BURDataTableStructure();
                    // Supplier_Name is removed because the model has no field to fill it.
                    dt.Columns.Remove("Supplier_Name");
                    // Writes one row per item, and each row repeats its invoice header; flag,
                    // cflag, chksum and updby are not written back.
                    foreach (B2BUR gstin in jmodelB2BUR)
                    {
                        foreach (B2BURInvoice invoice in gstin.inv)
                        {
                            foreach (B2BURItem item in invoice.itms)
                            {
                                DataRow dr = dt.NewRow();
                                dr["Invoice_Number"] = invoice.inum;
                                dr["Invoice_Date"] = invoice.idt;
                                dr["Invoice_Value"] = invoice.val;
                                dr["Supply_Type"] = invoice.sply_ty;
                                dr["Place_Of_Supply"] = Utilities.GetStateNameWithCode(invoice.pos);
                                dr["Rate"] = item.itm_det.rt;
                                dr["Taxable_Value"] = item.itm_det.txval;
                                dr["CGST_Amount"] = item.itm_det.camt;
                                dr["SGST_Amount"] = item.itm_det.samt;
                                dr["IGST_Amount"] = item.itm_det.iamt;
                                dr["Cess_Amount"] = item.itm_det.csamt;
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
        /// 17-column layout: the G2B2b layout with Supplier_Name and Supply_Type in place of
        /// supplier GSTIN, reverse charge and invoice type.
        /// </summary>
        private DataTable GetB2BURDataTableStructure()
        {
            DataTable dt = new DataTable();
            dt.TableName = "b2bur";
            dt.Columns.Add("Supplier_Name", typeof(string));
            dt.Columns.Add("Invoice_Number", typeof(string));
            dt.Columns.Add("Invoice_Date", typeof(string));
            dt.Columns.Add("Invoice_Value", typeof(decimal));
            dt.Columns.Add("Place_Of_Supply", typeof(string));
            dt.Columns.Add("Supply_Type", typeof(string));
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
        #endregion
    }

    #region Class B2BUR
    /// <summary>
    /// Unlike B2B there is no supplier key; GetModel builds at most one B2BUR holding every
    /// invoice.
    /// </summary>
    public class B2BUR
    {
        public List<B2BURInvoice> inv { get; set; }
    }
    /// <summary>
    /// GetModel in this class does not set flag, cflag, updby or chksum, and this header has no
    /// reverse charge or invoice type.
    /// </summary>
    public class B2BURInvoice
    {
        public string flag { get; set; }
        public string cflag { get; set; }
        public string updby { get; set; }
        public string chksum { get; set; }
        public string inum { get; set; }
        public string idt { get; set; }
        public double val { get; set; }
        public string pos { get; set; }
        /// <summary>
        /// StringEnumConverter writes sply_ty by enum member name instead of as a number.
        /// </summary>
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public B2BURSupplyType sply_ty { get; set; }
        public List<B2BURItem> itms { get; set; }
    }
    public class B2BURItemDetail
    {
        public decimal txval { get; set; }
        public decimal rt { get; set; }
        public decimal iamt { get; set; }
        public decimal camt { get; set; }
        public decimal samt { get; set; }
        [DefaultValue(null)]
        public decimal csamt { get; set; }
    }
    public class B2BURItcDetail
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
    public class B2BURItem
    {
        public int num { get; set; }
        public B2BURItemDetail itm_det { get; set; }
        public B2BURItcDetail itc { get; set; }
    }
    #endregion Class B2BUR
}
