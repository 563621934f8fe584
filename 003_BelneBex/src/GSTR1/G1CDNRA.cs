/*
 * Converts revised note rows between three shapes: a source DataTable with Cdnra-numbered columns,
 * a flat DataTable with named columns, and nested CDNRA objects for JSON. GetExcelDataNew and
 * GetJsonDataNew copy source rows into the flat table, skipping rows whose revised note month is
 * excluded in quarterly mode and checking mandatory fields through isEmptyField. GetModel groups
 * the flat table by recipient GSTIN and original note number into CDNRA objects, and
 * GetDataTableFromJson flattens such objects back to one row per item. Validation messages collect
 * in the shared errString field, which only GetExcelDataNew clears.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using BelneBex.Class;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BelneBex.GSTR1
{
    class G1CDNRA
    {
        /// <summary>
        /// Holds the mandatory-field message built by isEmptyField; each failing row appends its
        /// list after a comma, so read it after a GetExcelDataNew or GetJsonDataNew call.
        /// </summary>
        public string errString = "";

        /// <summary>
        /// Builds a new table from the source rows with dates formatted dd-MMM-yyyy. It fills
        /// neither Supply_Type nor the IGST, CGST and SGST columns, which its structure lacks, so
        /// its result cannot be passed to GetModel.
        /// </summary>
        public DataTable GetExcelDataNew(DataTable dtAll)
        {
            errString = "";
            DataTable dt = GetCDNRADataTableStructure();
            foreach (DataRow dtrow in dtAll.Rows)
            {
                // In quarterly mode a row whose revised note date (Cdnra009) falls in a month
                // listed in _Gstr1Month is skipped; the month goes through Convert.ToInt32, so
                // "03" becomes 3 before it is turned back into a string for the lookup.
                if (GlobalClass._Gstr1Qtr && GlobalClass._Gstr1Month.Contains(Convert.ToInt32(dtrow["Cdnra009"].GetMonthMMFormat("MM")).ConvertToString()))
                {
                    continue;
                }
                DataRow dr = dt.NewRow();
                dr["GSTIN_of_Recipient"] = dtrow["Cdnra002"].ConvertToString();
                dr["Receiver_Name"] = dtrow["Cdnra003"].ConvertToString();
                dr["Original_Note_Number"] = dtrow["Cdnra004"].ConvertToString();
                dr["Original_Note_Date"] = dtrow["Cdnra005"].FormatDateString("dd-MMM-yyyy");
                dr["Revised_Note_Number"] = dtrow["Cdnra008"].ConvertToString();
                dr["Revised_Note_Date"] = dtrow["Cdnra009"].FormatDateString("dd-MMM-yyyy");
                dr["Note_Type"] = dtrow["Cdnra010"].ConvertToString();
                dr["Place_Of_Supply"] = dtrow["Cdnra021"].ConvertToString();
                dr["Reverse_Charge"] = dtrow["Cdnra022"].ConvertToString();
                dr["Note_Supply_Type"] = dtrow["Cdnra023"].ConvertToString();
                dr["Note_Value"] = dtrow["Cdnra013"];
                dr["Rate"] = dtrow["Cdnra014"];
                dr["Taxable_Value"] = dtrow["Cdnra015"];
                dr["Cess_Amount"] = dtrow["Cdnra016"];
                // The first row missing a mandatory field ends the loop: that row is not added and
                // no later source row is read, so the table holds only the rows before it.
                if (isEmptyField(dr))
                {
                    break;
                }
                dt.Rows.Add(dr);
            }
            return dt;
        }

        /// <summary>
        /// Appends to a table the caller supplies, using dd-MM-yyyy dates. That table must already
        /// have Supply_Type, IGST_Amount, CGST_Amount and SGST_Amount columns, since
        /// GetCDNRADataTableStructure does not create them. errString is not cleared here, so new
        /// messages add to any left from earlier calls.
        /// </summary>
        public DataTable GetJsonDataNew(DataTable _cdnraData, DataTable dtAll)
        {
            _cdnraData.TableName = "cdnra";
            foreach (DataRow dtrow in dtAll.Rows)
            {
                if (GlobalClass._Gstr1Qtr && GlobalClass._Gstr1Month.Contains(Convert.ToInt32(dtrow["Cdnra009"].GetMonthMMFormat("MM")).ConvertToString()))
                {
                    continue;
                }
                DataRow dr = _cdnraData.NewRow();
                dr["GSTIN_of_Recipient"] = dtrow["Cdnra002"].ConvertToString();
                dr["Receiver_Name"] = dtrow["Cdnra003"].ConvertToString();
                dr["Original_Note_Number"] = dtrow["Cdnra004"].ConvertToString();
                dr["Original_Note_Date"] = dtrow["Cdnra005"].FormatDateString("dd-MM-yyyy");
                dr["Revised_Note_Number"] = dtrow["Cdnra008"].ConvertToString();
                dr["Revised_Note_Date"] = dtrow["Cdnra009"].FormatDateString("dd-MM-yyyy");
                dr["Note_Type"] = dtrow["Cdnra010"].ConvertToString();
                dr["Supply_Type"] = dtrow["Cdnra012"].ConvertToString();
                dr["Place_Of_Supply"] = dtrow["Cdnra021"].ConvertToString();
                dr["Reverse_Charge"] = dtrow["Cdnra022"].ConvertToString();
                dr["Note_Supply_Type"] = dtrow["Cdnra023"].ConvertToString();
                dr["Note_Value"] = dtrow["Cdnra013"];
                dr["Rate"] = dtrow["Cdnra014"];
                dr["Taxable_Value"] = dtrow["Cdnra015"];
                dr["Cess_Amount"] = dtrow["Cdnra016"];
                dr["IGST_Amount"] = dtrow["Cdnra018"];
                dr["CGST_Amount"] = dtrow["Cdnra019"];
                dr["SGST_Amount"] = dtrow["Cdnra020"];
                // Same rule as GetExcelDataNew: the first invalid row stops the loop and is not
                // added.
                if (isEmptyField(dr))
                {
                    break;
                }
                _cdnraData.Rows.Add(dr);
            }
            return _cdnraData;
        }

        /// <summary>
        /// Groups rows by recipient, then by original note number within that recipient; the first
        /// row of each group supplies the note header and every row in the group becomes one item.
        /// Because it reads the three tax amount columns, it needs a table filled by
        /// GetJsonDataNew, and an empty amount cell (DBNull) makes Convert.ToDecimal throw.
        /// </summary>
        public List<CDNRA> GetModel(DataTable dt)
        {
            var cdnraModels = new List<CDNRA>();

            foreach (var ctinNumber in dt.AsEnumerable().Select(s => s.Field<string>("GSTIN_of_Recipient")).Distinct().ToList())
            {
                #region Invoice Hierarchy Items

                var invoiceItemList = new List<CDNRAInvoice>();

                foreach (var invoiceNumber in dt.AsEnumerable().Where(r => r.Field<string>("GSTIN_of_Recipient") == ctinNumber).Select(s => s.Field<string>("Original_Note_Number")).Distinct().ToList())
                {
                    // This lookup filters on both the recipient and the note number, so each
                    // recipient's note gets only its own rows.
                    var orgInvRows = dt.AsEnumerable().Where(r => r.Field<string>("GSTIN_of_Recipient") == ctinNumber && r.Field<string>("Original_Note_Number") == invoiceNumber);
                    // CopyToDataTable throws on an empty sequence, so the Any check guards the
                    // call and an empty group yields null instead.
                    var orgInvoice = orgInvRows.Any() ? orgInvRows.CopyToDataTable() : null;
                    var invoiceModel = new CDNRAInvoice();

                    if (orgInvoice != null && orgInvoice.Rows.Count > 0)
                    {
                        invoiceModel.ntty = Convert.ToString(orgInvoice.Rows[0]["Note_Type"]);
                        invoiceModel.ont_num = Convert.ToString(orgInvoice.Rows[0]["Original_Note_Number"]);
                        invoiceModel.ont_dt = Convert.ToString(orgInvoice.Rows[0]["Original_Note_Date"]);
                        invoiceModel.nt_num = Convert.ToString(orgInvoice.Rows[0]["Revised_Note_Number"]);
                        invoiceModel.nt_dt = Convert.ToString(orgInvoice.Rows[0]["Revised_Note_Date"]);
                        invoiceModel.val = Convert.ToDecimal(orgInvoice.Rows[0]["Note_Value"]);
                        // Keeps only the first two characters of the place of supply; a value
                        // shorter than two characters makes Substring throw
                        // ArgumentOutOfRangeException.
                        invoiceModel.pos = orgInvoice.Rows[0]["Place_Of_Supply"].ConvertToString().Substring(0, 2);
                        invoiceModel.rchrg = orgInvoice.Rows[0]["Reverse_Charge"].ConvertToString();
                        // The text is matched case-insensitively after trimming; anything
                        // unrecognised, including an empty cell, becomes R.
                        invoiceModel.inv_typ = GetInvoiceTypeEnumFromString(Convert.ToString(orgInvoice.Rows[0]["Note_Supply_Type"]));

                        invoiceModel.itms = new List<CDNRAItem>();

                        for (int i = 0; i < orgInvoice.Rows.Count; i++)
                        {
                            var invoiceItem = new CDNRAItemDetail();
                            invoiceItem.csamt = Convert.ToDecimal(orgInvoice.Rows[i]["Cess_Amount"]);
                            invoiceItem.txval = Convert.ToDecimal(orgInvoice.Rows[i]["Taxable_Value"]);
                            invoiceItem.rt = Convert.ToDecimal(orgInvoice.Rows[i]["Rate"]);
                            invoiceItem.samt = Convert.ToDecimal(orgInvoice.Rows[i]["SGST_Amount"]);
                            invoiceItem.camt = Convert.ToDecimal(orgInvoice.Rows[i]["CGST_Amount"]);
                            invoiceItem.iamt = Convert.ToDecimal(orgInvoice.Rows[i]["IGST_Amount"]);

                            // Items are numbered from 1 in row order within the note, so a note
                            // built from three rows gets items 1, 2 and 3.
                            invoiceModel.itms.Add(new CDNRAItem { itm_det = invoiceItem, num = i + 1 });
                        }

                        invoiceItemList.Add(invoiceModel);
                    }

                }
                #endregion

                // A recipient is added only when at least one note was built for it.
                if(invoiceItemList.Count > 0)
                {
                    cdnraModels.Add(new CDNRA
                    {
                        ctin = ctinNumber,
                        nt = invoiceItemList
                    });
                }
            }

            return cdnraModels;
        }

        /// <summary>
        /// Flattens parsed CDNRA objects to one row per item, repeating the recipient and note
        /// header on each row. The receiver name and the IGST, CGST and SGST amounts are not
        /// written back. A null list gives null, and any exception, such as a note whose itms list
        /// is null, is logged and also gives null, so the result alone does not tell the two cases
        /// apart.
        /// </summary>
        public DataTable GetDataTableFromJson(List<CDNRA> jmodelCDNRA)
        {
            DataTable cdnraDataTable = null;

            try
            {
                if (jmodelCDNRA != null)
                {

                    cdnraDataTable = GetCDNRADataTableStructure();

                    // CDNRA objects carry no receiver name, so this column would have nothing to
                    // fill it.
                    cdnraDataTable.Columns.Remove("Receiver_Name");

                    if (cdnraDataTable.Columns.Contains("Supply_Type"))
                    {
                        cdnraDataTable.Columns.Remove("Supply_Type");
                    }

                    foreach (CDNRA cdnraModel in jmodelCDNRA)
                    {
                        foreach (CDNRAInvoice invoiceModel in cdnraModel.nt)
                        {
                            foreach (CDNRAItem itemsModel in invoiceModel.itms)
                            {
                                DataRow dr = cdnraDataTable.NewRow();

                                dr["GSTIN_of_Recipient"] = cdnraModel.ctin;
                                dr["Original_Note_Number"] = invoiceModel.ont_num;
                                dr["Original_Note_Date"] = invoiceModel.ont_dt;
                                dr["Revised_Note_Number"] = invoiceModel.nt_num;
                                dr["Revised_Note_Date"] = invoiceModel.nt_dt;
                                dr["Note_Type"] = invoiceModel.ntty;
                                dr["Place_Of_Supply"] = invoiceModel.pos;
                                dr["Reverse_Charge"] = invoiceModel.rchrg;
                                // R becomes "Regular", which GetInvoiceTypeEnumFromString does not
                                // list by name but still maps back to R through its default case.
                                dr["Note_Supply_Type"] = GetInvoiceTypeNameFromEnum(invoiceModel.inv_typ);
                                // A null note value is stored as DBNull.Value because a decimal
                                // DataColumn does not accept a C# null.
                                dr["Note_Value"] = (object)invoiceModel.val ?? DBNull.Value;
                                dr["Rate"] = itemsModel.itm_det.rt;
                                dr["Taxable_Value"] = itemsModel.itm_det.txval;
                                dr["Cess_Amount"] = itemsModel.itm_det.csamt;

                                cdnraDataTable.Rows.Add(dr);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                cdnraDataTable = null;
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }

            return cdnraDataTable;
        }

        /// <summary>
        /// Base column set for both fill paths; the amount columns are typed decimal, so a value
        /// assigned from a source row must convert to decimal or the assignment throws.
        /// </summary>
        private DataTable GetCDNRADataTableStructure()
        {
            DataTable dt = new DataTable
            {
                TableName = "cdnra",
                Columns = { 
                       {"GSTIN_of_Recipient", typeof(string)},
                       {"Receiver_Name", typeof(string)},
                       {"Original_Note_Number", typeof(string)},
                        {"Original_Note_Date", typeof(string)},
                        {"Revised_Note_Number", typeof(string)},
                        {"Revised_Note_Date", typeof(string)},
                        {"Note_Type", typeof(string)},
                        {"Place_Of_Supply", typeof(string)},
                        {"Reverse_Charge", typeof(string)},
                        {"Note_Supply_Type", typeof(string)},
                        {"Note_Value", typeof(decimal)},
                        {"Applicable_Percent_of_TaxRate", typeof(decimal)},
                        {"Rate", typeof(decimal)},
                        {"Taxable_Value", typeof(decimal)},
                        {"Cess_Amount", typeof(decimal)}
                    }
            };
            return dt;
        }

        /// <summary>
        /// Any enum value other than the four listed gives an empty string.
        /// </summary>
        private string GetInvoiceTypeNameFromEnum(B2BInvoiceType typ)
        {
            string invoiceTypeName = "";
            switch (typ)
            {
                case B2BInvoiceType.R:
                    invoiceTypeName = "Regular";
                    break;
                case B2BInvoiceType.SEWOP:
                    invoiceTypeName = "SEZ supplies without payment";
                    break;
                case B2BInvoiceType.SEWP:
                    invoiceTypeName = "SEZ supplies with payment";
                    break;
                case B2BInvoiceType.DE:
                    invoiceTypeName = "Deemed Exp";
                    break;
            }
            return invoiceTypeName;
        }

        private B2BInvoiceType GetInvoiceTypeEnumFromString(string code)
        {
            switch (code.ToLower().Trim())
            {
                case "regular b2b": return B2BInvoiceType.R;
                case "sez supplies without payment": return B2BInvoiceType.SEWOP;
                case "sez supplies with payment": return B2BInvoiceType.SEWP;
                case "deemed exp": return B2BInvoiceType.DE;
                default: return B2BInvoiceType.R;
            }
        }

        /// <summary>
        /// Returns true when any mandatory column is blank and appends the missing field names to
        /// errString, with the "Check CDNRA Section" prefix added only for the first failure.
        /// Reverse charge is not checked. For example, a row missing the recipient and the original
        /// note date adds "GSTIN / UIN of Recipient, Original Note Date".
        /// </summary>
        public bool isEmptyField(DataRow dr)
        {
            string errInfo = "";
            if (string.IsNullOrWhiteSpace(dr["GSTIN_of_Recipient"].ToString())) { errInfo = "GSTIN / UIN of Recipient"; }
            if (string.IsNullOrWhiteSpace(dr["Original_Note_Number"].ToString())) { errInfo = string.IsNullOrWhiteSpace(errInfo) ? "Original Note Number" : errInfo + ", Original Note Number"; }
            if (string.IsNullOrWhiteSpace(dr["Original_Note_Date"].ToString())) { errInfo = string.IsNullOrWhiteSpace(errInfo) ? "Original Note Date" : errInfo + ", Original Note Date"; }
            if (string.IsNullOrWhiteSpace(dr["Revised_Note_Number"].ToString())) { errInfo = string.IsNullOrWhiteSpace(errInfo) ? "Revised Note Number" : errInfo + ", Revised Note Number"; }
            if (string.IsNullOrWhiteSpace(dr["Revised_Note_Date"].ToString())) { errInfo = string.IsNullOrWhiteSpace(errInfo) ? "Revised Note Date" : errInfo + ", Revised Note Date"; }
            if (string.IsNullOrWhiteSpace(dr["Note_Type"].ToString())) { errInfo = string.IsNullOrWhiteSpace(errInfo) ? "Note Type" : errInfo + ", Note Type"; }
            if (string.IsNullOrWhiteSpace(dr["Place_Of_Supply"].ToString())) { errInfo = string.IsNullOrWhiteSpace(errInfo) ? "Place Of Supply" : errInfo + ", Place Of Supply"; }
            if (string.IsNullOrWhiteSpace(dr["Note_Supply_Type"].ToString())) { errInfo = string.IsNullOrWhiteSpace(errInfo) ? "Note Supply Type" : errInfo + ", Note Supply Type"; }
            // Note_Value is a decimal column; an unset cell holds DBNull, whose ToString is empty,
            // so it counts as missing while a value of 0 does not.
            if (string.IsNullOrWhiteSpace(dr["Note_Value"].ToString())) { errInfo = string.IsNullOrWhiteSpace(errInfo) ? "Note Value" : errInfo + ", Note Value"; }

            if (string.IsNullOrWhiteSpace(errInfo))
            {
                return false;
            }
            else
            {
                if (string.IsNullOrWhiteSpace(errString))
                {
                    errString = "Check CDNRA Section ->  Mandatory field list : " + errInfo;
                }
                else
                {
                    errString = errString + ", " + errInfo;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Root JSON object for one recipient GSTIN; GetModel fills only ctin and nt.
    /// </summary>
    public class CDNRA
    {
        public string ctin { get; set; }
        public string cfs { get; set; }
        public List<CDNRAInvoice> nt { get; set; }
    }

    public class CDNRAInvoice
    {
        public string flag { get; set; }
        public string chksum { get; set; }
        public string ont_num { get; set; }
        public string ont_dt { get; set; }
        public string nt_num { get; set; }
        public string nt_dt { get; set; }
        public string ntty { get; set; }
        public string pos { get; set; }
        public string rchrg { get; set; }
        /// <summary>
        /// Written to JSON as the enum member name, for example "SEWOP", instead of a number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public B2BInvoiceType inv_typ { get; set; }
        [DefaultValue(null)]
        public decimal? val { get; set; }
        public List<CDNRAItem> itms { get; set; }
    }

    /// <summary>
    /// Per-item amounts; GetModel fills all six, while GetDataTableFromJson reads back only rt,
    /// txval and csamt.
    /// </summary>
    public class CDNRAItemDetail
    {
        [DefaultValue(null)]
        public decimal rt { get; set; }
        [DefaultValue(null)]
        public decimal txval { get; set; }
        public decimal iamt { get; set; }
        public decimal camt { get; set; }
        public decimal samt { get; set; }
        [DefaultValue(null)]
        public decimal csamt { get; set; }
    }

    public class CDNRAItem
    {
        /// <summary>
        /// 1-based position of the item within its note, as assigned in GetModel.
        /// </summary>
        public int num { get; set; }
        public CDNRAItemDetail itm_det { get; set; }
    }

}
