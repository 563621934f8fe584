/*
 * Builds the CDNR section of a GSTR1 return, both as DataTables and as model objects. There are
 * two paths. GetExcelData and GetJsonData read raw voucher rows through FilterData, which merges
 * them per note and rate. GetExcelDataNew and GetJsonDataNew copy prepared Cdnr-coded columns one
 * to one. GetModel nests a JSON-shaped table into CDNR objects by recipient GSTIN and note number,
 * and GetDataTableFromJson flattens such objects back into rows. The four row builders pass each
 * row to isEmptyField, which adds missing mandatory fields to the shared errString; only
 * GetExcelDataNew clears that string first.
 */
using BelneBex.Class;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace BelneBex.GSTR1
{
    class G1CDNR
    {
        /// <summary>
        /// Holds the list of missing mandatory fields that isEmptyField builds, with names joined
        /// by commas. It keeps growing across calls and rows until GetExcelDataNew sets it back to
        /// empty.
        /// </summary>
        public string errString = "";
        public G1CDNR() { }
        /// <summary>
        /// Fills a fresh table from the grouped vouchers of FilterData, one row per note and rate.
        /// The result of isEmptyField is not checked here, so a row with gaps is still added and
        /// only errString records it. This method does not clear errString, so text from earlier
        /// calls stays.
        /// </summary>
        public DataTable GetExcelData(DataTable dtAll)
        {
            DataTable _cdnrData = GetCDNRDataTableStructure();
            // FilterData returns its anonymous rows typed as object, so every member below is read
            // through dynamic. A misspelt or renamed member fails only at run time, with a
            // RuntimeBinderException.
            dynamic TABLEITEM = this.FilterData(dtAll);

            foreach (var item in TABLEITEM)
            {
                DataRow dr = _cdnrData.NewRow();
                dr["GSTIN_of_Recipient"] = Convert.ToString(item.mpm01f05).Trim();
                // The export uses a month-name date, e.g. 05-Apr-2018, while GetJsonData uses
                // 05-04-2018. The sheet's note columns hold the voucher; it has no column for the
                // original invoice, the reason or pre-GST.
                dr["Note_Date"] = Utilities.FormatDateString(item.T52F02, "dd-MMM-yyyy");

                // The note number is tafield12 when it is not blank; otherwise tafield10 is used.
                // FilterData groups by the same choice, so each output row matches one group.
                if (string.IsNullOrEmpty(Convert.ToString(item.tafield12).Trim()))
                    dr["Note_Number"] = Convert.ToString(item.tafield10).Trim();
                else
                    dr["Note_Number"] = Convert.ToString(item.tafield12).Trim();

                // The note value comes from the group's first row and is not summed. A note split
                // over rates 5 and 18 therefore shows its full value on both rows.
                dr["Note_Value"] = item.tafield06;

                // The voucher kind maps case-insensitively, so "cn" gives C and "DN" gives D. Any
                // other value leaves Note_Type empty, and isEmptyField then names it.
                if (Convert.ToString(item.T52F47).Equals("CN", StringComparison.OrdinalIgnoreCase))
                {
                    dr["Note_Type"] = "C";
                }
                else if (Convert.ToString(item.T52F47).Equals("DN", StringComparison.OrdinalIgnoreCase))
                {
                    dr["Note_Type"] = "D";
                }
                else
                    dr["Note_Type"] = "";

                // The state code is turned into the display text the sheet expects. GetModel later
                // reads back only the first two characters of this text.
                dr["Place_Of_Supply"] = Utilities.GetStateNameWithCode(Convert.ToString(item.T52F11));
                dr["Rate"] = item.T52F18;
                dr["Taxable_Value"] = item.T52F13;
                dr["Cess_Amount"] = item.T52F39;

                // Must run after every column is set, because it reads the row's finished values.
                isEmptyField(dr);
                _cdnrData.Rows.Add(dr);
            }
            return _cdnrData;
        }


        /// <summary>
        /// Get cdnr data to make json
        /// </summary>
        /// <param name="dtAll">All vouchers, applies filter depending upon the category</param>
        /// <returns>Data table of cdnr section</returns>
        public DataTable GetJsonData(DataTable _cdnrData, DataTable dtAll)
        {


            // The caller supplies the target table, so it must already hold the columns written
            // below, including Invoice_Number, PreGST and the three tax amounts, or the indexers
            // throw.
            dynamic TABLEITEM = this.FilterData(dtAll);
            _cdnrData.TableName = "cdnr";

            foreach (var item in TABLEITEM)
            {
                DataRow dr1 = _cdnrData.NewRow();

                dr1["GSTIN_of_Recipient"] = Convert.ToString(item.mpm01f05).Trim();
                // The invoice number and date are read from the first row of the group. They are
                // filled here but not by GetExcelData.
                dr1["Invoice_Number"] = Convert.ToString(item.TQT56F03).Trim();
                dr1["Invoice_Date"] = Utilities.FormatDateString(item.TQT56F02, "dd-MM-yyyy");
                dr1["Note_Date"] = Utilities.FormatDateString(item.T52F02, "dd-MM-yyyy");

                if (string.IsNullOrEmpty(Convert.ToString(item.tafield12).Trim()))
                    dr1["Note_Number"] = Convert.ToString(item.tafield10).Trim();
                else
                    dr1["Note_Number"] = Convert.ToString(item.tafield12).Trim();

                dr1["Note_Value"] = item.tafield06;

                if (Convert.ToString(item.T52F47).Equals("CN", StringComparison.OrdinalIgnoreCase))
                {
                    dr1["Note_Type"] = "C";
                }
                else if (Convert.ToString(item.T52F47).Equals("DN", StringComparison.OrdinalIgnoreCase))
                {
                    dr1["Note_Type"] = "D";
                }
                else
                    dr1["Note_Type"] = "";

                dr1["Place_Of_Supply"] = Utilities.GetStateNameWithCode(Convert.ToString(item.T52F11));
                dr1["Taxable_Value"] = item.T52F13;//combine all item for taxable value sum
                dr1["Rate"] = item.T52F18;
                dr1["SGST_Amount"] = item.T52F15;
                dr1["CGST_Amount"] = item.T52F17;
                dr1["IGST_Amount"] = item.T52F19;
                dr1["Cess_Amount"] = item.T52F39;
                // Every row from this path is marked as not pre-GST. No voucher field is read for
                // it.
                dr1["PreGST"] = "N";

                // When isEmptyField finds a gap, the loop stops. That row and every later voucher
                // are not added, while the names already joined into errString are kept.
                if (isEmptyField(dr1))
                    break;

                _cdnrData.Rows.Add(dr1);
            }
            return _cdnrData;
        }

        /// <summary>
        /// Code block to Filter The cdnr data group by note number and rate
        /// </summary>
        /// <param name="dtAll">Original data Table</param>
        /// <returns>object with all necessary columns</returns>
        private object FilterData(DataTable dtAll)
        {
            // Groups vouchers by note number (TAFIELD12, or tafield10 when TAFIELD12 is blank) and
            // by rate. Taxable value, cess and the tax amounts are summed; every other field is
            // taken from the group's first row. For example, two rows for note 17 at rate 18 with taxable values
            // 100 and 50 give one row with taxable value 150. TAFIELD12 must not be null, because
            // Trim is called on it.
            var TABLEITEM = (from m in dtAll.AsEnumerable()
                             let tafield121 = string.IsNullOrEmpty(m.Field<string>("TAFIELD12").Trim()) ? m.Field<string>("tafield10") : m.Field<string>("TAFIELD12")
                             let T52F18 = m.Field<decimal>("T52F18")

                             group m by new
                             {
                                 // Rows fall in the same group only when both the chosen note
                                 // number and the decimal rate match. A note at rates 12 and 18
                                 // gives two groups.
                                 tafield121,
                                 T52F18
                             } into g
                             orderby
                             g.First()["T52F02"],
                             g.First()["TAT41F83"],
                             g.First()["tafield12"],
                             g.First()["tafield10"],
                             g.First()["T52F18"]

                             select new
                             {

                                 // When TAFIELD16, trimmed, is "C", the recipient GSTIN is taken
                                 // from T08T08F13 unless that is blank; otherwise it comes from
                                 // mpm01f05.
                                 mpm01f05 = Convert.ToString(g.First()["TAFIELD16"]).Trim() == "C" ?
                                 (string.IsNullOrEmpty(Convert.ToString(g.First()["T08T08F13"]).Trim()) ? g.First()["mpm01f05"] :
                                 g.First()["T08T08F13"]) : g.First()["mpm01f05"],

                                 TQT56F03 = g.First()["TQT56F03"],
                                 TQT56F02 = g.First()["TQT56F02"],
                                 tafield10 = g.First()["tafield10"],
                                 tafield12 = g.First()["tafield12"],
                                 T52F02 = g.First()["T52F02"],
                                 T52F47 = g.First()["T52F47"],
                                 T52F11 = g.First()["T52F11"],
                                 tafield06 = g.First()["tafield06"],
                                 T52F18 = g.First()["T52F18"],
                                 T52F15 = g.Sum(y => y.Field<decimal>("T52F15")),
                                 T52F17 = g.Sum(y => y.Field<decimal>("T52F17")),
                                 T52F19 = g.Sum(y => y.Field<decimal>("T52F19")),
                                 T52F13 = g.Sum(y => y.Field<decimal>("T52F13")),
                                 T52F39 = g.Sum(y => y.Field<decimal>("T52F39"))


                             });
            // ToList runs the query once, so later loops through dynamic do not group and sort
            // again.
            return TABLEITEM.ToList();
        }
        /// <summary>
        /// Get cdnr data to make excel
        /// </summary>
        /// <param name="dtAll">All vouchers, applies filter depending upon the category</param>
        /// <returns>Data table of cdnr section</returns>
        public DataTable GetExcelDataNew(DataTable dtAll)
        {

            // Clearing here means errString after this call lists only this run's missing fields.
            errString = "";
            DataTable _cdnrData = this.GetCDNRDataTableStructure();

            foreach (DataRow dr in dtAll.Rows)
            {
                // In quarterly mode, a note is skipped when its month is in _Gstr1Month. The month
                // is read as MM, passed through Convert.ToInt32 so "04" becomes 4, and then
                // compared as text.
                if (GlobalClass._Gstr1Qtr && GlobalClass._Gstr1Month.Contains(Convert.ToInt32(dr["Cdnr006"].GetMonthMMFormat("MM")).ConvertToString())) continue;
                DataRow _row1 = _cdnrData.NewRow();
                _row1["GSTIN_of_Recipient"] = dr["Cdnr002"].ConvertToString();
                _row1["Note_Number"] = dr["Cdnr005"].ConvertToString();
                _row1["Note_Date"] = dr["Cdnr006"].FormatDateString("dd-MMM-yyyy");
                _row1["Note_Type"] = dr["Cdnr007"].ConvertToString();
                _row1["Place_Of_Supply"] = dr["Cdnr009"].ConvertToString();
                _row1["Reverse_Charge"] = dr["Cdnr019"].ConvertToString();
                _row1["Note_Supply_Type"] = dr["Cdnr020"].ConvertToString();
                _row1["Note_Value"] = dr["Cdnr010"];
                _row1["Rate"] = dr["Cdnr011"];
                _row1["Taxable_Value"] = dr["Cdnr012"];
                _row1["Cess_Amount"] = dr["Cdnr013"];
                _row1["Receiver_Name"] = (dr["Cdnr018"].ConvertToString());

                // The return value is ignored, as in GetExcelData, so rows with gaps are kept and
                // only reported.
                isEmptyField(_row1);
                _cdnrData.Rows.Add(_row1);

            }


            return _cdnrData;
        }

        /// <summary>
        /// Get cdnr data to make json
        /// </summary>
        /// <param name="dtAll">All vouchers, applies filter depending upon the category</param>
        /// <returns>Data table of cdnr section</returns>
        public DataTable GetJsonDataNew(DataTable _cdnrData, DataTable dtAll)
        {


            // Unlike GetExcelDataNew, this method does not reset errString, so earlier messages
            // stay.
            _cdnrData.TableName = "cdnr";
            foreach (DataRow dr in dtAll.Rows)
            {
                // Uses the same quarterly month skip as GetExcelDataNew, so both outputs hold the
                // same set of notes.
                if (GlobalClass._Gstr1Qtr && GlobalClass._Gstr1Month.Contains(Convert.ToInt32(dr["Cdnr006"].GetMonthMMFormat("MM")).ConvertToString())) continue;
                DataRow _row1 = _cdnrData.NewRow();

                _row1["GSTIN_of_Recipient"] = dr["Cdnr002"].ConvertToString();
                _row1["Invoice_Number"] = dr["Cdnr003"].ConvertToString();
                _row1["Invoice_Date"] = dr["Cdnr004"].FormatDateString("dd-MM-yyyy");
                _row1["Note_Number"] = dr["Cdnr005"].ConvertToString();
                _row1["Note_Date"] = dr["Cdnr006"].FormatDateString("dd-MM-yyyy");
                _row1["Note_Type"] = dr["Cdnr007"].ConvertToString();
                _row1["Place_Of_Supply"] = dr["Cdnr009"].ConvertToString();
                _row1["Reverse_Charge"] = dr["Cdnr019"].ConvertToString();
                _row1["Note_Supply_Type"] = dr["Cdnr020"].ConvertToString();
                _row1["Note_Value"] = dr["Cdnr010"];
                _row1["Rate"] = dr["Cdnr011"];
                _row1["Taxable_Value"] = dr["Cdnr012"];
                _row1["Cess_Amount"] = dr["Cdnr013"];
                _row1["PreGST"] = dr["Cdnr014"].ConvertToString();
                _row1["IGST_Amount"] = dr["Cdnr015"];
                _row1["CGST_Amount"] = dr["Cdnr016"];
                _row1["SGST_Amount"] = dr["Cdnr017"];
                _row1["Receiver_Name"] = (dr["Cdnr018"].ConvertToString());
                // A row with any missing mandatory field ends the loop, so no row after it is
                // added.
                if (this.isEmptyField(_row1))
                    break;

                _cdnrData.Rows.Add(_row1);
            }

            return _cdnrData;
        }
        /// <summary>
        /// Get cdnr list as per the gov structure to convert into json
        /// </summary>
        /// <param name="dt">data table with orignal data</param>
        /// <returns>List of CDNR</returns>
        public List<CDNR> GetModel(DataTable dt)
        {

            // Builds one CDNR entry per distinct recipient GSTIN, in the order each GSTIN first
            // appears in the table.
            List<CDNR> ctins = new List<CDNR>();
            // A null GSTIN becomes its own entry, because Distinct keeps null and the ==
            // comparison below matches it.
            var ctiN1 = dt.AsEnumerable().Select(s => s.Field<string>("GSTIN_of_Recipient")).Distinct().ToList();
            foreach (var ctinNumber in ctiN1)
            {
                List<CDNRInvoice> invoices = new List<CDNRInvoice>();
                var invoiceNumbers = dt.AsEnumerable()
                                       .Where(r => r.Field<string>("GSTIN_of_Recipient") == ctinNumber)
                                       .Select(s => s.Field<string>("Note_Number"))
                                       .Distinct()
                                       .ToList();
                foreach (var invoiceNumber in invoiceNumbers)
                {
                    var invoiceRows = dt.AsEnumerable()
                                        .Where(r => r.Field<string>("GSTIN_of_Recipient") == ctinNumber && r.Field<string>("Note_Number") == invoiceNumber);

                    // The note numbers come from these same rows, so the filter always finds at
                    // least one row and invTable is never null here.
                    DataTable invTable = invoiceRows.Any() ? invoiceRows.CopyToDataTable() : null;
                    CDNRInvoice invoice = new CDNRInvoice();

                    if (invTable != null && invTable.Rows.Count > 0)
                    {
                        invoice.ntty = Convert.ToString(invTable.Rows[0]["Note_Type"]);
                        // Text is mapped to the enum after lowercasing and trimming. Anything not
                        // listed, including "Regular" as written by GetDataTableFromJson, falls
                        // back to R.
                        invoice.inv_typ = this.GetInvoiceTypeEnumFromString(Convert.ToString(invTable.Rows[0]["Note_Supply_Type"]));
                        invoice.nt_dt = Convert.ToString(invTable.Rows[0]["Note_Date"]);
                        invoice.nt_num = Convert.ToString(invTable.Rows[0]["Note_Number"]);
                        // Header fields come from the note's first row. A DBNull here or in any
                        // amount below makes Convert.ToDecimal throw.
                        invoice.val = Convert.ToDecimal(invTable.Rows[0]["Note_Value"]);
                        // Place of supply keeps only the first two characters. A value shorter
                        // than two characters makes Substring throw.
                        invoice.pos = invTable.Rows[0]["Place_Of_Supply"].ConvertToString().Substring(0, 2);
                        invoice.rchrg = invTable.Rows[0]["Reverse_Charge"].ConvertToString();

                        invoice.itms = new List<CDNRItem>();
                        // Each row of the note becomes one item, numbered from 1. A note with rows
                        // at rates 5 and 18 gives items 1 and 2.
                        for (int i = 0; i < invTable.Rows.Count; i++)
                        {
                            CDNRItemDetail itmDet = new CDNRItemDetail();
                            itmDet.csamt = Convert.ToDecimal(invTable.Rows[i]["Cess_Amount"]);
                            itmDet.txval = Convert.ToDecimal(invTable.Rows[i]["Taxable_Value"]);
                            itmDet.rt = Convert.ToDecimal(invTable.Rows[i]["Rate"]);
                            itmDet.samt = Convert.ToDecimal(invTable.Rows[i]["SGST_Amount"]);
                            itmDet.camt = Convert.ToDecimal(invTable.Rows[i]["CGST_Amount"]);
                            itmDet.iamt = Convert.ToDecimal(invTable.Rows[i]["IGST_Amount"]);
                            invoice.itms.Add(new CDNRItem
                            {
                                num = i + 1,
                                itm_det = itmDet
                            });
                        }
                        invoices.Add(invoice);
                    }
                }

                // A GSTIN is added only when it has at least one note.
                if (invoices.Count > 0)
                {
                    ctins.Add(new CDNR
                    {
                        ctin = ctinNumber,
                        nt = invoices
                    });
                }
            }
            return ctins;
        }
        /// <summary>
        /// Convert list of CDNR into data table. Only used in case of importing json files. Otherwise not required.
        /// </summary>
        /// <param name="jmodelCDNR">model CDNR section prepared from json.</param>
        /// <returns>Data table of CDNR Section</returns>
        public DataTable GetDataTableFromJson(List<CDNR> jmodelCDNR)
        {
            // Stays null when the input list is null or when any step below throws.
            DataTable dttable = null;
            try
            {
                if (jmodelCDNR != null)
                {
                    dttable = GetCDNRDataTableStructure();
                    // The JSON model has no receiver name, so that column is dropped from the
                    // structure.
                    dttable.Columns.Remove("Receiver_Name");
                    foreach (CDNR itemCtin in jmodelCDNR)
                    {
                        foreach (CDNRInvoice itemInvoice in itemCtin.nt)
                        {
                            foreach (CDNRItem item in itemInvoice.itms)
                            {
                                DataRow dr = dttable.NewRow();
                                dr["GSTIN_of_Recipient"] = itemCtin.ctin;
                                dr["Note_Number"] = itemInvoice.nt_num;
                                dr["Note_Date"] = itemInvoice.nt_dt;
                                dr["Note_Type"] = itemInvoice.ntty;
                                dr["Note_Supply_Type"] = this.GetInvoiceTypeNameFromEnum(itemInvoice.inv_typ);
                                // The first two characters of pos are read as the state code and
                                // turned back into the display text that GetModel trims again.
                                dr["Place_Of_Supply"] = Utilities.GetStateNameWithCode(itemInvoice.pos.Substring(0, 2));
                                dr["Reverse_Charge"] = itemInvoice.rchrg;
                                // When val boxes to null, the cell is set to DBNull instead.
                                dr["Note_Value"] = (object)itemInvoice.val ?? DBNull.Value;
                                dr["Rate"] = item.itm_det.rt;
                                dr["Taxable_Value"] = item.itm_det.txval;
                                dr["Cess_Amount"] = item.itm_det.csamt;
                                dttable.Rows.Add(dr);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure discards the rows built so far, so the caller gets null and the
                // exception is only logged.
                dttable = null;
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }

            return dttable;
        }
        /// <summary>
        /// Make structure for the part of the data which is matching CDNR sub category
        /// </summary>
        /// <returns>DataTable Which has CDNR structure</returns>
        private DataTable GetCDNRDataTableStructure()
        {
            // This is the shared column set for the Excel paths and the JSON import. GetJsonData
            // and GetJsonDataNew instead write into a table the caller passes in.
            DataTable cdnrDataTable = new DataTable
            {
                TableName = "cdnr",
                Columns = {
                    { "GSTIN_of_Recipient", typeof(System.String) },
                    { "Receiver_Name", typeof(System.String) },
                    { "Note_Number", typeof(System.String) },
                    { "Note_Date", typeof(System.String) },
                    { "Note_Type", typeof(string)},
                    { "Place_Of_Supply", typeof(System.String) },
                    { "Reverse_Charge", typeof(System.String) },
                    { "Note_Supply_Type", typeof(System.String) },
                    { "Note_Value", typeof(System.Decimal) },
                    { "Applicable_Percent_of_TaxRate", typeof(System.Decimal) },
                    { "Rate", typeof(System.Decimal) },
                    { "Taxable_Value", typeof(System.Decimal) },
                    { "Cess_Amount", typeof(System.Decimal) }
                }
            };
            return cdnrDataTable;
        }
        /// <summary>
        /// Get invoice type name from B2BInvoiceType
        /// </summary>
        /// <param name="typ">Invoice type enum</param>
        /// <returns>Invoice type string</returns>
        private string GetInvoiceTypeNameFromEnum(B2BInvoiceType typ)
        {
            // An enum value that is not listed below gives an empty string.
            string stTyp = "";
            switch (typ)
            {
                case B2BInvoiceType.R:
                    stTyp = "Regular";
                    break;
                case B2BInvoiceType.SEWOP:
                    stTyp = "SEZ supplies without payment";
                    break;
                case B2BInvoiceType.SEWP:
                    stTyp = "SEZ supplies with payment";
                    break;
                case B2BInvoiceType.DE:
                    stTyp = "Deemed Exp";
                    break;
            }
            return stTyp;
        }
        /// <summary>
        /// Get invoice type B2BInvoiceType from string
        /// </summary>
        /// <param name="code">Invoice type string</param>
        /// <returns>Invoice type B2BInvoiceType</returns>
        private B2BInvoiceType GetInvoiceTypeEnumFromString(string code)
        {
            // Throws when code is null, because ToLower is called before any check.
            switch (code.ToLower().Trim())
            {
                case "regular b2b":
                    return B2BInvoiceType.R;
                case "sez supplies without payment":
                    return B2BInvoiceType.SEWOP;
                case "sez supplies with payment":
                    return B2BInvoiceType.SEWP;
                case "deemed exp":
                    return B2BInvoiceType.DE;
                // Unknown text falls back to R.
                default:
                    return B2BInvoiceType.R;
            }
        }

        /// <summary>
        /// Lists the missing mandatory fields of a row and adds them to errString. It returns true
        /// when at least one field is named. For example, a row missing Note Date and Note Type
        /// gives "Note Date, Note Type".
        /// </summary>
        public bool isEmptyField(System.Data.DataRow dr)
        {
            string str = "";
            if (string.IsNullOrWhiteSpace(dr["GSTIN_of_Recipient"].ToString()))
            {
                str = "GSTIN / UIN of Recipient";
            }
            if (string.IsNullOrWhiteSpace(dr["Receiver_Name"].ToString()))
            {
                // The return file carries no receiver name, so it is named only after a missing
                // GSTIN and never fails a row alone.
                str = string.IsNullOrWhiteSpace(str) ? "" : str + ", " + "Receiver Name";
            }
            if (string.IsNullOrWhiteSpace(dr["Note_Number"].ToString()))
            {
                str = string.IsNullOrWhiteSpace(str) ? "Note Number" : str + ", " + "Note Number";
            }
            if (string.IsNullOrWhiteSpace(dr["Note_Date"].ToString()))
            {
                str = string.IsNullOrWhiteSpace(str) ? "Note Date" : str + ", " + "Note Date";
            }
            if (string.IsNullOrWhiteSpace(dr["Note_Type"].ToString()))
            {
                str = string.IsNullOrWhiteSpace(str) ? "Note Type" : str + ", " + "Note Type";
            }
            if (string.IsNullOrWhiteSpace(dr["Place_Of_Supply"].ToString()))
            {
                str = string.IsNullOrWhiteSpace(str) ? "Place Of Supply" : str + ", " + "Place Of Supply";
            }
            if (string.IsNullOrWhiteSpace(dr["Reverse_Charge"].ToString()))
            {
                str = string.IsNullOrWhiteSpace(str) ? "Reverse Charge" : str + ", " + "Reverse Charge";
            }
            if (string.IsNullOrWhiteSpace(dr["Note_Supply_Type"].ToString()))
            {
                str = string.IsNullOrWhiteSpace(str) ? "Note Supply Type" : str + ", " + "Note Supply Type";
            }
            // A zero amount prints as "0", so only DBNull or empty text counts as missing here.
            if (string.IsNullOrWhiteSpace(dr["Note_Value"].ToString()))
            {
                str = string.IsNullOrWhiteSpace(str) ? "Note Value" : str + ", " + "Note Value";
            }
            // Nothing was named, so errString is left as it is.
            if (string.IsNullOrWhiteSpace(str))
            {
                return false;
            }
            // The heading is written only once. Later rows add ", " and their own names, for
            // example "... : Note Date, Note Type, Note Number".
            if (string.IsNullOrWhiteSpace(errString))
            {
                errString = "Check CDNR Section ->  Mandatory field list : " + str;
            }
            else
            {
                errString = errString + ", " + str;
            }
            return true;
        }
    }
}
