/*
 * Builds GSTR-1 B2B invoice tables from sales data, turns such a table into a nested B2B model,
 * and flattens that model back into a table. GetExcelData and GetJsonData first group raw sales
 * rows through FilterData, while the New pair maps already shaped B2b columns one row at a time
 * and can skip months listed in GlobalClass. All four row builders check mandatory fields with
 * isEmptyField, which appends to the shared errString; the JSON builders stop at the first failing
 * row, the Excel builders keep it. GetModel and GetDataTableFromJson convert between the JSON
 * table and the model.
 */
#pragma warning disable
using BelneBex.Class;
using Microsoft.CSharp.RuntimeBinder;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace BelneBex.GSTR1
{
    class G1B2B
    {
        /// <summary>
        /// Collects every mandatory-field message that isEmptyField produces on this instance; it
        /// starts empty and is only ever appended to, so messages from earlier calls stay in it.
        /// </summary>
        public string errString = "";
        public G1B2B()
        {

        }
        /// <summary>
        /// Reads grouped rows from FilterData, so one output row stands for one invoice at one tax
        /// rate, and fills the Excel-facing columns. A row missing a mandatory field is still
        /// added; isEmptyField only records its message in errString.
        /// </summary>
        public DataTable GetExcelData(DataTable dtAll)
        {
            DataTable _b2bData = GetB2BDataTableStructure();
            dynamic data = FilterData(dtAll);
            foreach (var item in data)
            {
                DataRow dr = _b2bData.NewRow();
                dr["GSTIN_of_Recipient"] = item.MAM01F05;
                dr["Invoice_Number"] = Convert.ToString(item.TAFIELD12).Trim();
                // The Excel sheet gets the month as text (dd-MMM-yyyy), while GetJsonData writes
                // the same date as dd-MM-yyyy.
                dr["Invoice_Date"] = Utilities.FormatDateString(item.T52F02, "dd-MMM-yyyy");
                dr["Invoice_Value"] = item.TAFIELD06;
                // The Excel sheet shows the state name together with its code; the JSON path keeps
                // the bare code from T52F11.
                dr["Place_Of_Supply"] = Utilities.GetStateNameWithCode(Convert.ToString(item.T52F11));
                // Only the value A marks reverse charge; any other value, null included, becomes
                // N.
                dr["Reverse_Charge"] = (item.T52F43 == "A" ? "Y" : "N");
                // Unknown codes give an empty string, which isEmptyField then reports as a missing
                // Invoice Type.
                dr["Invoice_Type"] = GetInvoiceTypeFromCode(Convert.ToString(item.T52F06));
                dr["ECommerceGSTN"] = "";
                dr["Rate"] = item.T52F18;
                dr["Taxable_Value"] = item.T52F13;
                dr["Cess_Amount"] = item.T52F39;

                isEmptyField(dr);
                _b2bData.Rows.Add(dr);
            }
            return _b2bData;
        }
        /// <summary>
        /// Fills a table the caller passes in, which must already hold columns such as
        /// Inter_Intra_Flag, SGST_Rate and IGST_Amount, since GetB2BDataTableStructure has none of
        /// them. Rows come from FilterData, so the tax amounts are per-invoice, per-rate sums.
        /// </summary>
        public DataTable GetJsonData(DataTable _b2bData, DataTable dtAll)
        {
            dynamic data = FilterData(dtAll);
            _b2bData.TableName = "b2b";
            foreach (var item in data)
            {
                DataRow dr = _b2bData.NewRow();
                dr["GSTIN_of_Recipient"] = Convert.ToString(item.MAM01F05).Trim();
                dr["Invoice_Number"] = Convert.ToString(item.TAFIELD12).Trim();
                dr["Invoice_Date"] = Utilities.FormatDateString(item.T52F02, "dd-MM-yyyy");
                dr["Invoice_Value"] = item.TAFIELD06;
                dr["Place_Of_Supply"] = Convert.ToString(item.T52F11).Trim();
                dr["Reverse_Charge"] = (item.T52F43 == "A" ? "Y": "N");
                dr["Invoice_Type"] = GetInvoiceTypeFromCode(Convert.ToString(item.T52F06).Trim());
                dr["ECommerceGSTN"] = "";
                dr["Taxable_Value"] = item.T52F13;
                dr["Cess_Amount"] = item.T52F39;
                dr["Inter_Intra_Flag"] = Convert.ToString(item.T52F46).Trim();
                dr["SGST_Rate"] = item.T52F14;
                dr["SGST_Amount"] = item.T52F15;
                dr["CGST_Rate"] = item.T52F16;
                dr["CGST_Amount"] = item.T52F17;

                dr["Rate"] = item.T52F18;
                dr["IGST_Amount"] = item.T52F19;
                // The first row missing a mandatory field ends the loop: that row and every later
                // group are left out, and errString holds the reason.
                if (isEmptyField(dr))
                {
                    break;
                }
                _b2bData.Rows.Add(dr);
            }
            return _b2bData;
        }
        /// <summary>
        /// Returns a list of anonymous objects that callers read through dynamic, so a renamed
        /// property fails only at run time.
        /// </summary>
        private dynamic FilterData(DataTable dtAll)
        {
            // Groups sales rows by invoice number and tax rate, so each invoice yields one row per
            // rate. Taxable value, cess and the tax amounts are summed within the group. Every
            // other field is taken from the first row of the group. Example: two rows at 18% with
            // taxable values 100 and 50 give one row at 18% with 150.
            return (from m in dtAll.AsEnumerable()
                    group m by new { t = m.Field<string>("TAFIELD12"), tax = m.Field<decimal>("T52F18") } into g
                    orderby g.First()["T52F02"], g.First()["TAT41F83"], g.First()["TAFIELD12"], g.First()["T52F18"]
                    select new
                    {
                        // For rows whose TAFIELD16 is C, the recipient GSTIN comes from T08T08F13
                        // when that is non-blank, else from MAM01F05; every other row uses
                        // MAM01F05.
                        MAM01F05 = (Convert.ToString(g.First()["TAFIELD16"]).Trim() == "C" ? (string.IsNullOrEmpty(Convert.ToString(g.First()["T08T08F13"]).Trim()) ? g.First()["MAM01F05"] : g.First()["T08T08F13"]) : g.First()["MAM01F05"]),
                        TAFIELD12 = g.First()["TAFIELD12"],
                        T52F02 = g.First()["T52F02"],
                        T52F11 = g.First()["T52F11"],
                        T52F43 = g.First()["T52F43"],
                        T52F06 = g.First()["T52F06"],
                        T52F44 = g.First()["T52F44"],
                        T52F13 = g.Sum(y => y.Field<decimal>("T52F13")),
                        T52F39 = g.Sum(y => y.Field<decimal>("T52F39")),
                        T52F14 = g.First()["T52F14"],
                        T52F15 = g.Sum(y => y.Field<decimal>("T52F15")),
                        T52F16 = g.First()["T52F16"],
                        T52F17 = g.Sum(y => y.Field<decimal>("T52F17")),
                        T52F19 = g.Sum(y => y.Field<decimal>("T52F19")),
                        T52F46 = g.First()["T52F46"],
                        TAFIELD06 = g.First()["TAFIELD06"],
                        T52F18 = g.First()["T52F18"],
                        _Bifurcation = "",
                    }).ToList();
        }
        #region New Function to take Excel and Json file from data table
        /// <summary>
        /// Maps each pre-shaped B2b row to one output row with no grouping, and also copies the
        /// receiver name. As in GetExcelData, a row with missing fields is still added after its
        /// message is recorded in errString.
        /// </summary>
        public DataTable GetExcelDataNew(DataTable dtAll)
        {
            DataTable _b2bData = GetB2BDataTableStructure();
            foreach (DataRow drAll in dtAll.Rows)
            {
                // A row is kept unless quarterly mode is on and its invoice month is listed in
                // GlobalClass._Gstr1Month. The month text passes through Convert.ToInt32 first, so
                // 03 becomes the number 3 before its string form is searched for.
                if (GlobalClass._Gstr1Qtr == false || !GlobalClass._Gstr1Month.Contains(Convert.ToInt32(drAll["B2b004"].GetMonthMMFormat("MM")).ConvertToString()))
                {
                    DataRow dr = _b2bData.NewRow();
                    dr["GSTIN_of_Recipient"] = drAll["B2b002"].ConvertToString();
                    dr["Invoice_Number"] = drAll["B2b003"].ConvertToString();
                    dr["Invoice_Date"] = drAll["B2b004"].FormatDateString("dd-MMM-yyyy");
                    dr["Invoice_Value"] = drAll["B2b005"];
                    dr["Place_Of_Supply"] = drAll["B2b006"].ConvertToString();
                    dr["Reverse_Charge"] = drAll["B2b007"].ConvertToString();
                    dr["Invoice_Type"] = drAll["B2b008"].ConvertToString();
                    dr["ECommerceGSTN"] = drAll["B2b009"].ConvertToString();
                    dr["Rate"] = drAll["B2b010"];
                    dr["Taxable_Value"] = drAll["B2b011"];
                    dr["Cess_Amount"] = drAll["B2b015"];
                    dr["Receiver_Name"] = drAll["B2b016"].ConvertToString();
                    isEmptyField(dr);
                    _b2bData.Rows.Add(dr);
                }
            }
            return _b2bData;
        }
        /// <summary>
        /// Same month filter and mapping as GetExcelDataNew, but into the table the caller
        /// supplies, which must have the IGST, CGST and SGST amount columns. Place of supply is
        /// reduced to a state code, and the date uses dd-MM-yyyy.
        /// </summary>
        public DataTable GetJsonDataNew(DataTable _b2bData, DataTable dtAll)
        {
            _b2bData.TableName = "b2b";
            foreach (DataRow drAll in dtAll.Rows)
            {
                if (GlobalClass._Gstr1Qtr == false || !GlobalClass._Gstr1Month.Contains(Convert.ToInt32(drAll["B2b004"].GetMonthMMFormat("MM")).ConvertToString()))
                {
                    DataRow dr = _b2bData.NewRow();
                    dr["GSTIN_of_Recipient"] = drAll["B2b002"].ConvertToString();
                    dr["Invoice_Number"] = drAll["B2b003"].ConvertToString();
                    dr["Invoice_Date"] = drAll["B2b004"].FormatDateString("dd-MM-yyyy");
                    dr["Invoice_Value"] = drAll["B2b005"];
                    dr["Place_Of_Supply"] = drAll["B2b006"].GetStateCodeFromString();
                    dr["Reverse_Charge"] = drAll["B2b007"].ConvertToString();
                    dr["Invoice_Type"] = drAll["B2b008"].ConvertToString();
                    dr["ECommerceGSTN"] = drAll["B2b009"].ConvertToString();
                    dr["Rate"] = drAll["B2b010"];
                    dr["Taxable_Value"] = drAll["B2b011"];
                    dr["IGST_Amount"] = drAll["B2b012"];
                    dr["CGST_Amount"] = drAll["B2b013"];
                    dr["SGST_Amount"] = drAll["B2b014"];
                    dr["Cess_Amount"] = drAll["B2b015"];
                    // Stops at the first row missing a mandatory field, leaving that row and the
                    // rest of dtAll out of the result.
                    if (isEmptyField(dr))
                    {
                        break;
                    }
                    _b2bData.Rows.Add(dr);
                }
            }
            return _b2bData;
        }
        #endregion
        #region for creating model of table from json input 
        /// <summary>
        /// Builds one B2B entry per distinct recipient GSTIN, each listing that recipient's
        /// distinct invoice numbers; gstin is the filer's own GSTIN, used only to pick tax fields
        /// for zero-rate items. Every table row of an invoice becomes one numbered item, while the
        /// invoice header fields come from its first row.
        /// </summary>
        public List<B2B> GetModel(DataTable dt,string gstin)
        {
            List<B2B> jData = new List<B2B>();
            foreach (string ctinNumber in dt.AsEnumerable().Select(s => s.Field<string>("GSTIN_of_Recipient")).Distinct().ToList())
            {
                List<B2BInvoice> inv = new List<B2BInvoice>();
                foreach (string sInvoiceNumbers in dt.AsEnumerable().Where(r => r.Field<string>("GSTIN_of_Recipient") == ctinNumber).Select(s => s.Field<string>("Invoice_Number")).Distinct().ToList())
                {
                    // Rows are matched on invoice number alone, so every row carrying this number
                    // is gathered into the invoice.
                    var emp = dt.AsEnumerable().Where(r => r.Field<string>("Invoice_Number") == sInvoiceNumbers);
                    // CopyToDataTable throws on an empty sequence, hence the Any check before it.
                    DataTable dts = emp.Any() ? emp.CopyToDataTable() : null;
                    B2BInvoice _b2bInv = new B2BInvoice();
                    if (dts != null && dts.Rows.Count > 0)
                    {
                        _b2bInv.inum = Convert.ToString(dts.Rows[0]["Invoice_Number"]);
                        _b2bInv.idt = Convert.ToString(dts.Rows[0]["Invoice_Date"]);

                        _b2bInv.val =  Convert.ToDouble(dts.Rows[0]["Invoice_Value"]);
                        _b2bInv.pos = Convert.ToString(dts.Rows[0]["Place_Of_Supply"]);
                        _b2bInv.rchrg = Convert.ToString(dts.Rows[0]["Reverse_Charge"]);
                        // An empty e-commerce GSTIN becomes null rather than an empty string.
                        _b2bInv.etin = string.IsNullOrEmpty(Convert.ToString(dts.Rows[0]["ECommerceGSTN"])) ? null : Convert.ToString(dts.Rows[0]["ECommerceGSTN"]);
                        _b2bInv.inv_typ = GetInvoiceTypeEnumFromString(Convert.ToString(dts.Rows[0]["Invoice_Type"]));
                        _b2bInv.itms = new List<B2BItem>();

                        for (int i = 0; i < dts.Rows.Count; i++)
                        {
                            B2BItemDetail _itemDetail = new B2BItemDetail();

                            _itemDetail.csamt = Convert.ToDecimal(dts.Rows[i]["Cess_Amount"]);
                            _itemDetail.txval = Convert.ToDecimal(dts.Rows[i]["Taxable_Value"]);
                            _itemDetail.rt = Convert.ToDecimal(dts.Rows[i]["Rate"]);
                            // For SEZ supplies without payment the SGST and CGST columns are not
                            // read, so samt and camt keep whatever B2BItemDetail starts with
                            // unless the branches below set them.
                            if (B2BInvoiceType.SEWOP != _b2bInv.inv_typ)
                            {
                                _itemDetail.samt = Convert.ToDecimal(dts.Rows[i]["SGST_Amount"]);
                                _itemDetail.camt = Convert.ToDecimal(dts.Rows[i]["CGST_Amount"]);
                            }
                            _itemDetail.iamt = Convert.ToDecimal(dts.Rows[i]["IGST_Amount"]);
                            // Picks which tax fields stay and which become null. Zero rate: if the
                            // filer's state code (the first two GSTIN characters) equals the place
                            // of supply, camt and samt are 0 and iamt null; otherwise iamt is 0
                            // and the others null. Non-zero rate with iamt above 0 keeps only
                            // IGST; otherwise iamt is nulled. Example: rate 18, iamt 0, camt 9,
                            // samt 9 keeps camt and samt.
                            if (_itemDetail.rt == 0)
                            {
                                if (!string.IsNullOrWhiteSpace(gstin) && gstin.Substring(0, 2).Equals(_b2bInv.pos))
                                {
                                    _itemDetail.camt = 0;
                                    _itemDetail.samt = 0;
                                    _itemDetail.iamt = null;
                                }
                                else
                                {
                                    _itemDetail.iamt = 0;
                                    _itemDetail.camt = null;
                                    _itemDetail.samt = null;
                                }
                            }
                            else if (_itemDetail.iamt > 0)
                            {
                                _itemDetail.camt = null;
                                _itemDetail.samt = null;
                            }
                            else
                            {
                                _itemDetail.iamt = null;
                            }

                            // Item numbers start at 1 within each invoice and follow the row order
                            // of its table.
                            _b2bInv.itms.Add(new B2BItem()
                            {
                                num = i + 1,
                                itm_det = _itemDetail
                            });
                        }
                        inv.Add(_b2bInv);
                    }
                }
                // A recipient is added only when at least one invoice was built for it.
                if (inv.Count > 0)
                {
                    jData.Add(new B2B()
                    {
                        ctin = ctinNumber,
                        inv = inv
                    });
                }
            }
            return jData;
        }
        /// <summary>
        /// Flattens the model to one row per item, copying the invoice fields onto each. It returns
        /// null when jmodel is null or when any step throws; in the latter case the exception is
        /// logged and rows built so far are dropped.
        /// </summary>
        public DataTable GetDataTableFromJson(List<B2B> jmodel)
        {
            DataTable _b2bData = null;
            try
            {
                if (jmodel != null)
                {
                    _b2bData = GetB2BDataTableStructure();
                    // The JSON model carries no receiver name, so that column is dropped from the
                    // layout.
                    _b2bData.Columns.Remove("Receiver_Name");
                    foreach (var b in jmodel)
                    {
                        foreach (var i in b.inv)
                        {
                            foreach (var itm in i.itms)
                            {
                                DataRow dr = _b2bData.NewRow();
                                dr["GSTIN_of_Recipient"] = b.ctin;
                                dr["Invoice_Number"] = i.inum;
                                dr["Invoice_Date"] = i.idt;
                                // A null val is stored as DBNull.
                                dr["Invoice_Value"] = (object)i.val ?? DBNull.Value;
                                // Turns the bare state code back into the name-with-code form that
                                // GetExcelData writes.
                                dr["Place_Of_Supply"] = Utilities.GetStateNameWithCode(i.pos);
                                dr["Reverse_Charge"] = i.rchrg;
                                dr["Invoice_Type"] = GetInvoiceTypeNameFromEnum(i.inv_typ);
                                dr["ECommerceGSTN"] = i.etin;
                                dr["Rate"] = itm.itm_det.rt;
                                dr["Taxable_Value"] = itm.itm_det.txval;
                                dr["Cess_Amount"] = itm.itm_det.csamt;
                                _b2bData.Rows.Add(dr);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _b2bData = null;
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }

            return _b2bData;
        }
        #endregion
        #region GetB2bDataTableStructure 
        /// <summary>
        /// Defines the column layout shared by the Excel builders and GetDataTableFromJson. It has
        /// no IGST, CGST or SGST columns, so the JSON builders rely on the caller's table instead.
        /// </summary>
        private DataTable GetB2BDataTableStructure()
        {
            return new DataTable
            {
                TableName = "b2b",
                Columns = {
            { "GSTIN_of_Recipient", typeof(string) },
            { "Receiver_Name", typeof(string) },
            { "Invoice_Number", typeof(string) },
            { "Invoice_Date", typeof(string) },
            { "Invoice_Value", typeof(decimal) },
            { "Place_Of_Supply", typeof(string) },
            { "Reverse_Charge", typeof(string) },
            { "Applicable_Percent_of_TaxRate", typeof(decimal) },
            { "Invoice_Type", typeof(string) },
            { "ECommerceGSTN", typeof(string) },
            { "Rate", typeof(decimal) },
            { "Taxable_Value", typeof(decimal) },
            { "Cess_Amount", typeof(decimal) }
            }
            };
        }
        #endregion

        #region All Convert enum to various type set
        /// <summary>
        /// Maps a source invoice type code to its display text: 1 and 2 are both Regular, S and 7
        /// are the two SEZ kinds, and any other code yields an empty string.
        /// </summary>
        private string GetInvoiceTypeFromCode(string code)
        {
            string s = "";
            switch (code)
            {
                case "1":
                case "2":
                    s = "Regular";
                    break;
                case "S":
                    s = "SEZ supplies without payment";
                    break;
                case "7":
                    s = "SEZ supplies with payment";
                    break;
                default:
                    break;
            }
            return s;
        }
        /// <summary>
        /// Turns the enum back into display text for the four known types; None and any other value
        /// give an empty string.
        /// </summary>
        private string GetInvoiceTypeNameFromEnum(B2BInvoiceType typ)
        {
            string s = "";
            switch (typ)
            {
                case B2BInvoiceType.R:
                    s = "Regular";
                    break;
                case B2BInvoiceType.SEWOP:
                    s = "SEZ supplies without payment";
                    break;
                case B2BInvoiceType.SEWP:
                    s = "SEZ supplies with payment";
                    break;
                case B2BInvoiceType.DE:
                    s = "Deemed Exp";
                    break;
                default:
                    break;
            }
            return s;
        }
        /// <summary>
        /// Matches after lowering the text, so Regular and REGULAR B2B both give R; unmatched text
        /// gives None.
        /// </summary>
        private B2BInvoiceType GetInvoiceTypeEnumFromString(string code)
        {
            switch (code.ToLower())
            {
                case "regular":
                case "regular b2b":
                    return B2BInvoiceType.R;
                case "sez supplies without payment":
                    return B2BInvoiceType.SEWOP;
                case "sez supplies with payment":
                    return B2BInvoiceType.SEWP;
                case "deemed exp":
                    return B2BInvoiceType.DE;
                default:
                    return B2BInvoiceType.None;
            }
        }
        #endregion 
        /// <summary>
        /// Returns true when any mandatory field is blank, and then appends the names to errString,
        /// joined by commas in check order; the first failure also adds the section heading.
        /// Example: on a fresh instance, a row missing invoice number and date sets errString to
        /// the heading followed by Invoice Number, Invoice date. Reverse charge, rate and amounts
        /// are not checked.
        /// </summary>
        public Boolean isEmptyField(DataRow dr)
        {
            string tagValue = "";
            if (string.IsNullOrWhiteSpace(dr["GSTIN_of_Recipient"].ToString()))
            {
                tagValue = "GSTIN / UIN of Recipient";
            }
            if (string.IsNullOrWhiteSpace(dr["Invoice_Number"].ToString()))
            {
                tagValue = string.IsNullOrWhiteSpace(tagValue) ? "Invoice Number" : (tagValue + ", Invoice Number");
            }
            if (string.IsNullOrWhiteSpace(dr["Invoice_Date"].ToString()))
            {
                tagValue = string.IsNullOrWhiteSpace(tagValue) ? "Invoice date" : (tagValue + ", Invoice date");
            }
            // DBNull prints as an empty string, so a null invoice value counts as missing.
            if (string.IsNullOrWhiteSpace(dr["Invoice_Value"].ToString()))
            {
                tagValue = string.IsNullOrWhiteSpace(tagValue) ? "Invoice Value" : (tagValue + ", Invoice Value");
            }
            if (string.IsNullOrWhiteSpace(dr["Place_Of_Supply"].ToString()))
            {
                tagValue = string.IsNullOrWhiteSpace(tagValue) ? "Place Of Supply" : (tagValue + ", Place Of Supply");
            }
            if (string.IsNullOrWhiteSpace(dr["Invoice_Type"].ToString()))
            {
                tagValue = string.IsNullOrWhiteSpace(tagValue) ? "Invoice Type" : (tagValue + ", Invoice Type");
            }

            if (string.IsNullOrWhiteSpace(tagValue))
            {
                return false;
            }
            else
            {
                if (string.IsNullOrWhiteSpace(errString))
                {
                    errString = "Check B2B Section ->  Mandatory field list : " + tagValue;
                }
                else
                {
                    errString = errString + ", " + tagValue;
                }

                return true;
            }
        }
    }
}
