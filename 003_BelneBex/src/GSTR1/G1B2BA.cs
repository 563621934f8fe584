/*
 * Converts B2BA amendment rows between a source DataTable with columns B2ba002 to B2ba018, a flat
 * table with named columns, and nested B2BA objects for JSON. GetExcelDataNew and GetJsonDataNew
 * copy source rows into named columns. In quarterly mode they skip rows by month, and they stop at
 * the first row that lacks a mandatory field, whose names isEmptyField adds to errString. GetModel
 * groups the named rows by recipient and revised invoice number into B2BA, B2BAInvoice and
 * B2BAItem objects, and it picks which tax amounts become null. GetDataTableFromJson flattens
 * those objects back to one row per item.
 */
using Newtonsoft.Json;
using BelneBex.Class;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Windows.Forms;

namespace BelneBex.GSTR1
{
    class G1B2BA
    {
        /// <summary>
        /// Collects the mandatory-field messages built by isEmptyField. GetExcelDataNew clears it
        /// at the start, but GetJsonDataNew does not, so messages from an earlier call are kept and
        /// extended.
        /// </summary>
        public String errString = "";
        /// <summary>
        /// dtAll must contain the columns B2ba002 to B2ba018. The result has no IGST, CGST or SGST
        /// columns because GetB2BADataTableStructure defines none, so only rate, taxable value and
        /// cess are carried for each row.
        /// </summary>
        public System.Data.DataTable GetExcelDataNew(System.Data.DataTable dtAll)
        {
            errString = "";
            DataTable _b2baData = GetB2BADataTableStructure();
            foreach (DataRow drs in dtAll.Rows)
            {
                if (GlobalClass._Gstr1Qtr == true)
                {
                    // The month of the revised invoice date goes through an integer before it
                    // becomes a string, so a two-digit month such as "03" is looked up in
                    // _Gstr1Month as "3". A row whose month is listed is skipped.
                    if (GlobalClass._Gstr1Month.Contains(System.Convert.ToInt32(drs["B2ba007"].GetMonthMMFormat("MM")).ConvertToString()))
                        continue;
                }
                DataRow drow = _b2baData.NewRow();
                drow["GSTIN_of_Recipient"] = drs["B2ba002"].ConvertToString();
                drow["Receiver_Name"] = drs["B2ba003"].ConvertToString();
                drow["Original_Invoice_Number"] = drs["B2ba004"].ConvertToString();
                // The display table uses the dd-MMM-yyyy form, while GetJsonDataNew writes
                // dd-MM-yyyy for the same dates.
                drow["Original_Invoice_Date"] = drs["B2ba005"].FormatDateString("dd-MMM-yyyy");
                drow["Revised_Invoice_Number"] = drs["B2ba006"].ConvertToString();
                drow["Revised_Invoice_Date"] = drs["B2ba007"].FormatDateString("dd-MMM-yyyy");
                drow["Invoice_Value"] = drs["B2ba008"];
                drow["Place_Of_Supply"] = drs["B2ba009"].ConvertToString();
                drow["Reverse_Charge"] = drs["B2ba010"].ConvertToString();
                drow["Invoice_Type"] = drs["B2ba011"].ConvertToString();
                drow["ECommerceGSTN"] = drs["B2ba012"].ConvertToString();
                drow["Rate"] = drs["B2ba013"];
                drow["Taxable_Value"] = drs["B2ba014"];
                drow["Cess_Amount"] = drs["B2ba018"];

                // break ends the whole loop, not just this row. The incomplete row is not added,
                // and no rows after it are read.
                if (isEmptyField(drow) == true)
                {
                    break;
                }
                _b2baData.Rows.Add(drow);
            }
            return _b2baData;
        }

        /// <summary>
        /// The caller's table must already have IGST_Amount, CGST_Amount and SGST_Amount columns in
        /// addition to the structure columns, because assigning to an unknown column of a DataRow
        /// throws. Rows are appended to the table passed in, and its name is set to b2ba.
        /// </summary>
        public System.Data.DataTable GetJsonDataNew(System.Data.DataTable _b2baData, System.Data.DataTable dtAll)
        {
            _b2baData.TableName = "b2ba";
            foreach (DataRow drs in dtAll.Rows)
            {
                if (GlobalClass._Gstr1Qtr == true)
                {
                    if (GlobalClass._Gstr1Month.Contains(System.Convert.ToInt32(drs["B2ba007"].GetMonthMMFormat("MM")).ConvertToString()))
                        continue;
                }
                DataRow drow = _b2baData.NewRow();
                drow["GSTIN_of_Recipient"] = drs["B2ba002"].ConvertToString();
                drow["Receiver_Name"] = drs["B2ba003"].ConvertToString();
                drow["Original_Invoice_Number"] = drs["B2ba004"].ConvertToString();
                drow["Original_Invoice_Date"] = drs["B2ba005"].FormatDateString("dd-MM-yyyy");
                drow["Revised_Invoice_Number"] = drs["B2ba006"].ConvertToString();
                drow["Revised_Invoice_Date"] = drs["B2ba007"].FormatDateString("dd-MM-yyyy");
                drow["Invoice_Value"] = drs["B2ba008"];
                // This value is the place of supply that GetModel compares with the first two
                // characters of the filer's gstin to decide between central/state tax and
                // integrated tax.
                drow["Place_Of_Supply"] = drs["B2ba009"].GetStateCodeFromString();
                drow["Reverse_Charge"] = drs["B2ba010"].ConvertToString();
                drow["Invoice_Type"] = drs["B2ba011"].ConvertToString();
                drow["ECommerceGSTN"] = drs["B2ba012"].ConvertToString();
                drow["Rate"] = drs["B2ba013"];
                drow["Taxable_Value"] = drs["B2ba014"];
                drow["IGST_Amount"] = drs["B2ba015"];
                drow["CGST_Amount"] = drs["B2ba016"];
                drow["SGST_Amount"] = drs["B2ba017"];
                drow["Cess_Amount"] = drs["B2ba018"];
                if (isEmptyField(drow) == true)
                {
                    break;
                }

                _b2baData.Rows.Add(drow);
            }
            return _b2baData;
        }

        /// <summary>
        /// Expects the named columns that GetJsonDataNew fills. gstin needs at least two
        /// characters, or Substring throws when a zero-rate row is reached.
        /// </summary>
        public List<B2BA> GetModel(System.Data.DataTable dt, string gstin)
        {
            List<B2BA> _objListB2BA_GosNew = new List<B2BA>();
            // ctins
            List<string> ctinList = dt.AsEnumerable().Select(s => s.Field<string>("GSTIN_of_Recipient")).Distinct().ToList();
            foreach (string ctinNumber in ctinList)
            {
                List<B2BAInvoice> _listB2BAInvoice_GosNew = new List<B2BAInvoice>();
                // inum in ctin.
                // Distinct keeps the first-seen order of invoice numbers within this recipient.
                List<string> invoiceNumList = dt.AsEnumerable().Where(r => r.Field<string>("GSTIN_of_Recipient") == ctinNumber).Select(s => s.Field<string>("Revised_Invoice_Number")).Distinct().ToList();
                foreach (string invoiceNumber in invoiceNumList)
                {
                    // Rows are selected by both recipient and invoice number, so one number
                    // used under two recipients stays separate for each recipient.
                    IEnumerable<DataRow> ctinInumRows = dt.AsEnumerable().Where(r => r.Field<string>("GSTIN_of_Recipient") == ctinNumber && r.Field<string>("Revised_Invoice_Number") == invoiceNumber);
                    // CopyToDataTable throws on an empty sequence, so it is called only when Any
                    // finds at least one row.
                    DataTable dt_Ctin_Inum = ctinInumRows.Any() ? ctinInumRows.CopyToDataTable() : null;
                    B2BAInvoice _objInvB2BA_Gos = new B2BAInvoice();
                    if (dt_Ctin_Inum != null && dt_Ctin_Inum.Rows.Count > 0)
                    {
                        // Invoice header fields are read from the first row of the group only.
                        // Differing values in later rows of the same invoice are ignored.
                        _objInvB2BA_Gos.oinum = Convert.ToString(dt_Ctin_Inum.Rows[0]["Original_Invoice_Number"]);
                        _objInvB2BA_Gos.oidt = Convert.ToString(dt_Ctin_Inum.Rows[0]["Original_Invoice_Date"]);
                        _objInvB2BA_Gos.inum = Convert.ToString(dt_Ctin_Inum.Rows[0]["Revised_Invoice_Number"]);
                        _objInvB2BA_Gos.idt = Convert.ToString(dt_Ctin_Inum.Rows[0]["Revised_Invoice_Date"]);
                        _objInvB2BA_Gos.val = Convert.ToDouble(dt_Ctin_Inum.Rows[0]["Invoice_Value"]);
                        _objInvB2BA_Gos.pos = Convert.ToString(dt_Ctin_Inum.Rows[0]["Place_Of_Supply"]);
                        _objInvB2BA_Gos.rchrg = Convert.ToString(dt_Ctin_Inum.Rows[0]["Reverse_Charge"]);
                        // A blank e-commerce GSTIN is stored as null instead of an empty string.
                        _objInvB2BA_Gos.etin = String.IsNullOrEmpty(Convert.ToString(dt_Ctin_Inum.Rows[0]["ECommerceGSTN"])) ? null : Convert.ToString(dt_Ctin_Inum.Rows[0]["ECommerceGSTN"]);
                        _objInvB2BA_Gos.inv_typ = GetInvoiceTypeEnumFromString(Convert.ToString(dt_Ctin_Inum.Rows[0]["Invoice_Type"]));
                        _objInvB2BA_Gos.itms = new List<B2BAItem>();
                        // Each row of the group becomes one item, numbered from 1 in row order.
                        for (int i = 0; i < dt_Ctin_Inum.Rows.Count; i++)
                        {
                            B2BAItemDetail _objInvBtm_Gos = new B2BAItemDetail();
                            _objInvBtm_Gos.csamt = Convert.ToDecimal(dt_Ctin_Inum.Rows[i]["Cess_Amount"]);
                            _objInvBtm_Gos.txval = Convert.ToDecimal(dt_Ctin_Inum.Rows[i]["Taxable_Value"]);
                            _objInvBtm_Gos.rt = Convert.ToDecimal(dt_Ctin_Inum.Rows[i]["Rate"]);
                            _objInvBtm_Gos.samt = Convert.ToDecimal(dt_Ctin_Inum.Rows[i]["SGST_Amount"]);
                            _objInvBtm_Gos.camt = Convert.ToDecimal(dt_Ctin_Inum.Rows[i]["CGST_Amount"]);
                            _objInvBtm_Gos.iamt = Convert.ToDecimal(dt_Ctin_Inum.Rows[i]["IGST_Amount"]);

                            // For a zero rate the amounts are replaced by zeros on one side.
                            // Example: gstin "27..." and pos "27" give camt = 0, samt = 0 and iamt
                            // = null, while pos "29" gives iamt = 0 and camt = samt = null.
                            if (_objInvBtm_Gos.rt == 0)
                            {
                                if (gstin.Substring(0, 2).Equals(_objInvB2BA_Gos.pos))
                                {
                                    _objInvBtm_Gos.camt = 0;
                                    _objInvBtm_Gos.samt = 0;
                                    _objInvBtm_Gos.iamt = null;
                                }
                                else
                                {
                                    _objInvBtm_Gos.iamt = 0;
                                    _objInvBtm_Gos.camt = null;
                                    _objInvBtm_Gos.samt = null;
                                }
                            }
                            else
                            {
                                // For a nonzero rate the sign of iamt decides the kind of tax. For
                                // rate 18 with iamt 180, camt and samt become null. With iamt 0,
                                // iamt becomes null and the row's camt and samt are kept.
                                if (_objInvBtm_Gos.iamt > 0)
                                {
                                    _objInvBtm_Gos.camt = null;
                                    _objInvBtm_Gos.samt = null;
                                }
                                else
                                {
                                    _objInvBtm_Gos.iamt = null;
                                }
                            }
                            _objInvB2BA_Gos.itms.Add(new B2BAItem() { num = i + 1, itm_det = _objInvBtm_Gos });
                        }
                        _listB2BAInvoice_GosNew.Add(_objInvB2BA_Gos);
                    }
                }
                // A recipient gets a B2BA entry only if at least one of its invoices was built.
                if (_listB2BAInvoice_GosNew.Count > 0)
                    _objListB2BA_GosNew.Add(new B2BA() { ctin = ctinNumber, inv = _listB2BAInvoice_GosNew });
            }
            return _objListB2BA_GosNew;
        }

        /// <summary>
        /// Flattens the model into one row per item and repeats the recipient and invoice fields on
        /// each row. A null list yields null.
        /// </summary>
        public System.Data.DataTable GetDataTableFromJson(List<B2BA> jmodelB2BA)
        {
            DataTable _b2baData = null;
            try
            {
                if (jmodelB2BA != null)
                {
                    _b2baData = GetB2BADataTableStructure();
                    // The model carries no receiver name, so that column is dropped from the
                    // returned table.
                    _b2baData.Columns.Remove("Receiver_Name");
                    foreach (B2BA _objB2B_Additional in jmodelB2BA)
                    {
                        foreach (B2BAInvoice _objInv in _objB2B_Additional.inv)
                        {
                            foreach (B2BAItem _objItm in _objInv.itms)
                            {
                                DataRow drow = _b2baData.NewRow();
                                drow["GSTIN_of_Recipient"] = _objB2B_Additional.ctin;
                                drow["Original_Invoice_Number"] = _objInv.oinum;
                                drow["Original_Invoice_Date"] = _objInv.oidt;
                                drow["Revised_Invoice_Number"] = _objInv.inum;
                                drow["Revised_Invoice_Date"] = _objInv.idt;
                                // Boxing a null double? gives null, so ?? stores DBNull.Value in
                                // the decimal column.
                                drow["Invoice_Value"] = (object)_objInv.val ?? DBNull.Value;
                                // pos is turned back into a display name here, which mirrors the
                                // GetStateCodeFromString step in GetJsonDataNew.
                                drow["Place_Of_Supply"] = Utilities.GetStateNameWithCode(_objInv.pos);
                                drow["Reverse_Charge"] = _objInv.rchrg;
                                drow["Invoice_Type"] = GetInvoiceTypeNameFromEnum(_objInv.inv_typ);
                                drow["ECommerceGSTN"] = _objInv.etin;
                                // Only rate, taxable value and cess are copied. The tax amounts
                                // have no columns in this structure.
                                drow["Rate"] = _objItm.itm_det.rt;
                                drow["Taxable_Value"] = _objItm.itm_det.txval;
                                drow["Cess_Amount"] = _objItm.itm_det.csamt;
                                _b2baData.Rows.Add(drow);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception discards the partly filled table, so the caller gets null rather
                // than partial rows. The error is logged.
                _b2baData = null;
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return _b2baData;
        }

        /// <summary>
        /// Builds the shared column layout used by GetExcelDataNew and GetDataTableFromJson. Column
        /// names here must match the names used in every row assignment and in GetModel.
        /// </summary>
        private DataTable GetB2BADataTableStructure()
        {
            DataTable _b2baData_Gos = new DataTable();
            _b2baData_Gos.TableName = "b2ba";
            _b2baData_Gos.Columns.Add("GSTIN_of_Recipient", typeof(string));
            _b2baData_Gos.Columns.Add("Receiver_Name", typeof(string));
            _b2baData_Gos.Columns.Add("Original_Invoice_Number", typeof(string));
            _b2baData_Gos.Columns.Add("Original_Invoice_Date", typeof(string));
            _b2baData_Gos.Columns.Add("Revised_Invoice_Number", typeof(string));
            _b2baData_Gos.Columns.Add("Revised_Invoice_Date", typeof(string));
            _b2baData_Gos.Columns.Add("Invoice_Value", typeof(decimal));
            _b2baData_Gos.Columns.Add("Place_Of_Supply", typeof(string));
            _b2baData_Gos.Columns.Add("Reverse_Charge", typeof(string));
            _b2baData_Gos.Columns.Add("Applicable_Percent_of_TaxRate", typeof(decimal));
            _b2baData_Gos.Columns.Add("Invoice_Type", typeof(string));
            _b2baData_Gos.Columns.Add("ECommerceGSTN", typeof(string));
            _b2baData_Gos.Columns.Add("Rate", typeof(decimal));
            _b2baData_Gos.Columns.Add("Taxable_Value", typeof(decimal));
            _b2baData_Gos.Columns.Add("Cess_Amount", typeof(decimal));
            return _b2baData_Gos;
        }

        private string GetInvoiceTypeFromCode(string code)
        {
            string invType = "";
            switch (code)
            {
                case "1":
                case "2":
                    invType = "Regular";
                    break;
                case "S":
                    invType = "SEZ supplies without payment";
                    break;
                case "7":
                    invType = "SEZ supplies with payment";
                    break;
            }
            return invType;
        }

        /// <summary>
        /// An enum value with no case here, such as None, yields an empty string.
        /// </summary>
        private string GetInvoiceTypeNameFromEnum(B2BInvoiceType typ)
        {
            string invType = "";
            switch (typ)
            {
                case B2BInvoiceType.R:
                    invType = "Regular";
                    break;
                case B2BInvoiceType.SEWOP:
                    invType = "SEZ supplies without payment";
                    break;
                case B2BInvoiceType.SEWP:
                    invType = "SEZ supplies with payment";
                    break;
            }
            return invType;
        }

        /// <summary>
        /// Matching is case-insensitive through ToLower, and any other text maps to None.
        /// </summary>
        private B2BInvoiceType GetInvoiceTypeEnumFromString(string code)
        {
            switch (code.ToLower())
            {
                case "regular b2b":
                    return B2BInvoiceType.R;
                case "sez supplies without payment":
                    return B2BInvoiceType.SEWOP;
                case "sez supplies with payment":
                    return B2BInvoiceType.SEWP;
                default:
                    return B2BInvoiceType.None;
            }
        }

        /// <summary>
        /// Returns true when any mandatory field is blank or whitespace. Example: a blank GSTIN and
        /// place of supply give "GSTIN / UIN of Recipient, Place Of Supply", which is added to
        /// errString.
        /// </summary>
        public bool isEmptyField(DataRow dr)
        {
            string strErrors = "";
            if (string.IsNullOrWhiteSpace(dr["GSTIN_of_Recipient"].ToString()))
                strErrors = "GSTIN / UIN of Recipient";
            if (string.IsNullOrWhiteSpace(dr["Original_Invoice_Number"].ToString()))
                strErrors = (string.IsNullOrWhiteSpace(strErrors)) ? "Original Invoice Number" : strErrors + ", Original Invoice Number";
            if (string.IsNullOrWhiteSpace(dr["Original_Invoice_Date"].ToString()))
                strErrors = (string.IsNullOrWhiteSpace(strErrors)) ? "Original Invoice date" : strErrors + ", Original Invoice date";
            if (string.IsNullOrWhiteSpace(dr["Revised_Invoice_Number"].ToString()))
                strErrors = (string.IsNullOrWhiteSpace(strErrors)) ? "Revised Invoice Number" : strErrors + ", Revised Invoice Number";
            if (string.IsNullOrWhiteSpace(dr["Revised_Invoice_Date"].ToString()))
                strErrors = (string.IsNullOrWhiteSpace(strErrors)) ? "Revised Invoice date" : strErrors + ", Revised Invoice date";
            if (string.IsNullOrWhiteSpace(dr["Place_Of_Supply"].ToString()))
                strErrors = (string.IsNullOrWhiteSpace(strErrors)) ? "Place Of Supply" : strErrors + ", Place Of Supply";
            if (string.IsNullOrWhiteSpace(strErrors))
                return false;
            else
            {
                // Only the first message gets the section prefix. Later failures are appended
                // after a comma to the same string.
                if (string.IsNullOrWhiteSpace(errString))
                    errString = "Check B2BA Section ->  Mandatory field list : " + strErrors;
                else
                    errString += ", " + strErrors;
                return true;
            }
        }
    }
    /// <summary>
    /// One recipient GSTIN together with all of its amended invoices, as built by GetModel.
    /// </summary>
    public class B2BA
    {
        public string ctin { get; set; }
        public System.Collections.Generic.List<B2BAInvoice> inv { get; set; }
    }

    public class B2BAInvoice
    {
        public string oinum { get; set; }// Original Invoice Number
        public string oidt { get; set; }// Original invoice date
        public string inum { get; set; }//Revised invoice number
        public string idt { get; set; }// Revised invoice date
        [System.ComponentModel.DefaultValue(null)]
        public double? val { get; set; }// Invoice value
        public string pos { get; set; }// Place of supply
        public string rchrg { get; set; }// Reverse Charge
        public string etin { get; set; }
        /// <summary>
        /// StringEnumConverter writes the enum member's name, not its number, in the JSON.
        /// </summary>
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public B2BInvoiceType inv_typ { get; set; }// Invoice Type
        public System.Collections.Generic.List<B2BAItem> itms { get; set; }
    }

    public class B2BAItemDetail
    {
        [System.ComponentModel.DefaultValue(null)]
        public decimal txval { get; set; }// Taxable Value
        [System.ComponentModel.DefaultValue(null)]
        public decimal rt { get; set; }// Rate
        [System.ComponentModel.DefaultValue(null)]
        public decimal? iamt { get; set; }// Integrated Tax Amount
        [System.ComponentModel.DefaultValue(null)]
        public decimal? camt { get; set; }// Central Tax Amount
        [System.ComponentModel.DefaultValue(null)]
        public decimal? samt { get; set; }// State/UT Tax Amount
        [System.ComponentModel.DefaultValue(null)]
        public decimal csamt { get; set; }// Cess Amount
    }

    public class B2BAItem
    {
        /// <summary>
        /// Item position within its invoice, starting at 1.
        /// </summary>
        public int num { get; set; }
        public B2BAItemDetail itm_det { get; set; }
    }
}
