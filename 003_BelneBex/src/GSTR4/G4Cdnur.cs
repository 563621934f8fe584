/*
 * Converts note and refund voucher rows between three shapes: a source table with
 * Cdnur001…Cdnur016 columns, a fixed table whose columns are defined by
 * GetCDNURDataTableStructure, and a list of Cdnur models. GetExcelData and GetJsonData both map
 * source columns into the fixed column set, but GetJsonData also turns the document type and
 * supply type into short codes. GetModel groups fixed-table rows by invoice number into Cdnur
 * objects with numbered items. GetDataTableFromJson flattens Cdnur objects back into one row per
 * item. The class keeps no state, so its methods can be called in any order.
 */
using BelneBex.Class;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace BelneBex.GSTR4
{
    public class G4Cdnur
    {
        public G4Cdnur() { }

        /// <summary>
        /// Builds a new fixed table with one row per source row. Note and invoice text is copied,
        /// both dates are formatted with the dd-MM-yyyy pattern, and amounts pass through
        /// unchanged. Document and supply types keep their full text, and every row is marked
        /// Action "Add". A null or empty input returns the empty fixed table, never null.
        /// </summary>
        public DataTable GetExcelData(DataTable dtAll)
        {
            DataTable structDt = GetCDNURDataTableStructure();
            if (dtAll != null && dtAll.Rows.Count > 0)
            {
                foreach (DataRow dr in dtAll.Rows)
                {
                    DataRow ro = structDt.NewRow();
                    ro["Note_Refund_Voucher_No"] = dr["Cdnur001"].ConvertToString();
                    ro["Note_Refund_Voucher_Date"] = dr["Cdnur002"].FormatDateString("dd-MM-yyyy");
                    ro["Invoice_Number"] = dr["Cdnur003"].ConvertToString();
                    ro["Invoice_Date"] = dr["Cdnur004"].FormatDateString("dd-MM-yyyy");
                    ro["Document_Type"] = dr["Cdnur006"].ConvertToString();
                    ro["Supply_Type"] = dr["Cdnur008"].ConvertToString();
                    ro["Inward_Supply_Type"] = dr["Cdnur009"].ConvertToString();
                    // The value, rate and amount columns are typed decimal, so each source value
                    // must be convertible to decimal when it is assigned.
                    ro["Note_Refund_Voucher_Value"] = dr["Cdnur010"];
                    ro["Rate"] = dr["Cdnur011"];
                    ro["Taxable_Value"] = dr["Cdnur012"];
                    ro["IGST_Amount"] = dr["Cdnur013"];
                    ro["CGST_Amount"] = dr["Cdnur014"];
                    ro["SGST_Amount"] = dr["Cdnur015"];
                    ro["Cess_Amount"] = dr["Cdnur016"];
                    ro["Action"] = "Add";
                    structDt.Rows.Add(ro);
                }
            }
            return structDt;
        }

        /// <summary>
        /// Appends rows to the table the caller passes instead of building one, after renaming it
        /// "cdnur", and returns that same instance. The caller's table must carry the column names
        /// from GetCDNURDataTableStructure. Unlike GetExcelData, this stores codes and leaves
        /// Action unset.
        /// </summary>
        public DataTable GetJsonData(DataTable dt, DataTable structDt)
        {
            structDt.TableName = "cdnur";
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    DataRow ro = structDt.NewRow();
                    ro["Note_Refund_Voucher_No"] = dr["Cdnur001"].ConvertToString();
                    ro["Note_Refund_Voucher_Date"] = dr["Cdnur002"].FormatDateString("dd-MM-yyyy");
                    ro["Invoice_Number"] = dr["Cdnur003"].ConvertToString();
                    ro["Invoice_Date"] = dr["Cdnur004"].FormatDateString("dd-MM-yyyy");
                    // Document type text becomes a one-letter code; for example "Debit Note"
                    // becomes "D", and unrecognised text becomes an empty string.
                    ro["Document_Type"] = GetDocumentTypeCode(dr["Cdnur006"].ConvertToString());
                    
                    // The comparison ignores case, so "inter state" becomes "INTER". Any other
                    // value leaves Supply_Type unassigned, so it stays DBNull.
                    if (dr["Cdnur008"].ConvertToString().Equals("Intra State", StringComparison.OrdinalIgnoreCase))
                    {
                        ro["Supply_Type"] = "INTRA";
                    }
                    else if (dr["Cdnur008"].ConvertToString().Equals("Inter State", StringComparison.OrdinalIgnoreCase))
                    {
                        ro["Supply_Type"] = "INTER";
                    }

                    ro["Inward_Supply_Type"] = dr["Cdnur009"].ConvertToString();
                    ro["Note_Refund_Voucher_Value"] = dr["Cdnur010"];
                    ro["Rate"] = dr["Cdnur011"];
                    ro["Taxable_Value"] = dr["Cdnur012"];
                    ro["IGST_Amount"] = dr["Cdnur013"];
                    ro["CGST_Amount"] = dr["Cdnur014"];
                    ro["SGST_Amount"] = dr["Cdnur015"];
                    ro["Cess_Amount"] = dr["Cdnur016"];
                    structDt.Rows.Add(ro);
                }
            }
            return structDt;
        }

        /// <summary>
        /// Each distinct Invoice_Number becomes one Cdnur whose header fields come from the first
        /// matching row, while every matching row becomes one item. For example, rows for INV1,
        /// INV2, INV1 give two models: INV1 with items 1 and 2, and INV2 with item 1.
        /// </summary>
        public List<Cdnur> GetModel(DataTable dt)
        {
            List<Cdnur> lstCdnur = new List<Cdnur>();

            // Distinct keeps first-seen order, so the output follows the order in which invoice
            // numbers first appear; rows with a null invoice number form one group together.
            List<string> invoiceNumbersList = (from s in dt.AsEnumerable() select s.Field<string>("Invoice_Number")).Distinct().ToList();
            foreach (string invoiceNumber in invoiceNumbersList)
            {
                EnumerableRowCollection<DataRow> filteredRows = dt.AsEnumerable()
                                          .Where(r => r.Field<string>("Invoice_Number") == invoiceNumber);


                DataTable dtCdnurInvoice = filteredRows.Any() ? filteredRows.CopyToDataTable() : null;


                Cdnur cdnurModel = new Cdnur();

                if (dtCdnurInvoice != null && dtCdnurInvoice.Rows.Count > 0)
                {
                    cdnurModel.inum = Convert.ToString(dtCdnurInvoice.Rows[0]["Invoice_Number"]);
                    cdnurModel.idt = Convert.ToString(dtCdnurInvoice.Rows[0]["Invoice_Date"]);
                    cdnurModel.ntty = Convert.ToString(dtCdnurInvoice.Rows[0]["Document_Type"]);
                    cdnurModel.sply_ty = Convert.ToString(dtCdnurInvoice.Rows[0]["Supply_Type"]);
                    cdnurModel.typ = Convert.ToString(dtCdnurInvoice.Rows[0]["Inward_Supply_Type"]);
                    cdnurModel.nt_dt = Convert.ToString(dtCdnurInvoice.Rows[0]["Note_Refund_Voucher_Date"]);
                    cdnurModel.nt_num = Convert.ToString(dtCdnurInvoice.Rows[0]["Note_Refund_Voucher_No"]);
                    // The note value is read only from the first row of the group.
                    // Convert.ToDecimal throws on DBNull, so every value and amount must be
                    // filled.
                    cdnurModel.val = Convert.ToDecimal(dtCdnurInvoice.Rows[0]["Note_Refund_Voucher_Value"]);


                    cdnurModel.itms = new List<CdnurItem>();
                    // Item numbers start at 1 and follow the rows' order in the table.
                    for (int i = 0; i < dtCdnurInvoice.Rows.Count; i++)
                    {
                        CdnurItemDetail itmDet = new CdnurItemDetail();
                        itmDet.csamt = Convert.ToDecimal(dtCdnurInvoice.Rows[i]["Cess_Amount"]);
                        itmDet.txval = Convert.ToDecimal(dtCdnurInvoice.Rows[i]["Taxable_Value"]);
                        itmDet.rt = Convert.ToDecimal(dtCdnurInvoice.Rows[i]["Rate"]);
                        itmDet.samt = Convert.ToDecimal(dtCdnurInvoice.Rows[i]["SGST_Amount"]);
                        itmDet.camt = Convert.ToDecimal(dtCdnurInvoice.Rows[i]["CGST_Amount"]);
                        itmDet.iamt = Convert.ToDecimal(dtCdnurInvoice.Rows[i]["IGST_Amount"]);
                        cdnurModel.itms.Add(new CdnurItem {
                            num = i + 1,
                            itm_det = itmDet
                        });
                    }
                    lstCdnur.Add(cdnurModel);
                }
            }
            return lstCdnur;
        }

        /// <summary>
        /// Reverses GetModel: each item becomes one row that repeats its note and invoice fields,
        /// and the note's flag goes into Action. Null input returns null. Any exception, such as a
        /// note with null itms or a null item detail, is logged and returns null rather than a
        /// partly filled table.
        /// </summary>
        public DataTable GetDataTableFromJson(List<Cdnur> jmodelCDNUR)
        {
            DataTable dt = null;
            try
            {

                if (jmodelCDNUR != null)
                {

                    dt = GetCDNURDataTableStructure();
                    foreach (Cdnur cdnur in jmodelCDNUR)
                    {
                        foreach (CdnurItem itm in cdnur.itms)
                        {
                            DataRow dr = dt.NewRow();

                            dr["Document_Type"] = cdnur.ntty;
                            dr["Note_Refund_Voucher_No"] = cdnur.nt_num;
                            dr["Note_Refund_Voucher_Date"] = cdnur.nt_dt;
                            dr["Supply_Type"] = cdnur.sply_ty;
                            dr["Inward_Supply_Type"] = cdnur.typ;
                            dr["Invoice_Number"] = cdnur.inum;
                            dr["Invoice_Date"] = cdnur.idt;
                            dr["Note_Refund_Voucher_Value"] = cdnur.val;
                            dr["Rate"] = itm.itm_det.rt;
                            dr["Taxable_Value"] = itm.itm_det.txval;
                            dr["IGST_Amount"] = itm.itm_det.iamt;
                            dr["CGST_Amount"] = itm.itm_det.camt;
                            dr["SGST_Amount"] = itm.itm_det.samt;
                            dr["Cess_Amount"] = itm.itm_det.csamt;
                            dr["Action"] = cdnur.flag;
                            dt.Rows.Add(dr);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                dt = null;
                GlobalClass.WriteLog(e, GlobalClass.LogType.Error);
            }
            return dt;
        }

        /// <summary>
        /// Column set shared by every method here: text for numbers, dates, types and Action, and
        /// decimal for value, rate and amounts. A new table is built on each call.
        /// </summary>
        private DataTable GetCDNURDataTableStructure()
        {
            DataTable dt = new DataTable
            {

                TableName = "cdnur",
                Columns =
                {
                    {"Note_Refund_Voucher_No",typeof(string)},
                    {"Note_Refund_Voucher_Date",typeof(string)},
                    {"Invoice_Number",typeof(string)},
                    {"Invoice_Date",typeof(string)},
                    {"Document_Type",typeof(string)},
                    {"Supply_Type",typeof(string)},
                    {"Inward_Supply_Type",typeof(string)},
                    {"Note_Refund_Voucher_Value", typeof(decimal)},
                    {"Rate",typeof(decimal)},
                    {"Taxable_Value",typeof(decimal)},
                    {"IGST_Amount", typeof(decimal)},
                    {"CGST_Amount", typeof(decimal)},
                    {"SGST_Amount", typeof(decimal)},
                    {"Cess_Amount",typeof(decimal)},
                    {"Action",typeof(string)},
                }
            };
            return dt;
        }

        /// <summary>
        /// Matches exact, case-sensitive text only; null, empty or any other text returns an empty
        /// string.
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
}
