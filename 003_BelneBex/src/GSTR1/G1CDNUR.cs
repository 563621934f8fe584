/*
 * Turns credit and debit note rows into a cdnur DataTable for an Excel sheet or a JSON return, and
 * maps between that table and a list of CDNUR objects. GetExcelData and GetJsonData first pass the
 * source rows through FilterData, which merges rows that share a note reference and tax rate,
 * while the New variants copy already shaped Cdnur columns one row for one row. Each built row
 * goes through isEmptyField, which appends any missing mandatory fields to the errString kept by
 * the instance. The Excel methods keep flagged rows, but the JSON methods stop at the first one.
 * GetModel groups the JSON table by Note_Number into CDNUR objects with numbered items, and
 * GetDataTableFromJson flattens such a list back into one row per item.
 */
using BelneBex.Class;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace BelneBex.GSTR1
{
    class G1CDNUR
    {
        /// <summary>
        /// Collects the mandatory-field messages from every isEmptyField call on this instance.
        /// Nothing in this class resets it, so messages from earlier calls stay in it.
        /// </summary>
        public string errString = "";
        public DataTable GetExcelData(DataTable dtAll)
        {
            // This structure has no invoice, GST-amount or PreGST columns, so the Excel table
            // carries only the note columns listed in GetCDNURDataTableStructure.
            DataTable _cdnrData = GetCDNURDataTableStructure();
            var filteredData = FilterData(dtAll);

            foreach (var item in filteredData)
            {
                DataRow dr = _cdnrData.NewRow();
                // T52F06 is trimmed before the match. X gives EXPWOP, 6 gives EXPWP, and any other
                // value, including empty, gives B2CL.
                if (Convert.ToString(item.T52F06).Trim() == "X")
                    dr["UR_Type"] = "EXPWOP";
                else if (Convert.ToString(item.T52F06).Trim() == "6")
                    dr["UR_Type"] = "EXPWP";
                else
                    dr["UR_Type"] = "B2CL";

                // The Excel output uses dd-MMM-yyyy and the JSON output uses dd-MM-yyyy. Keep each
                // method on its own format. The sheet's note columns hold the voucher; it has no
                // column for the original invoice, the reason or pre-GST.
                dr["Note_Date"] = Utilities.FormatDateString(item.T52F02, "dd-MMM-yyyy");
                // The note number prefers tafield12. When tafield12 is empty after trimming,
                // tafield10 is used, which matches the reference key FilterData groups on.
                if (string.IsNullOrEmpty(Convert.ToString(item.tafield12).Trim()))
                {
                    dr["Note_Number"] = Convert.ToString(item.tafield10).Trim();
                }
                else
                {
                    dr["Note_Number"] = Convert.ToString(item.tafield12).Trim();
                }
                // Note_Value comes from the group's first row and is not summed, so a note split
                // over several rates repeats the same value on each of its rows.
                dr["Note_Value"] = item.tafield06;
                // The comparison ignores case. Any value other than CN or DN leaves Note_Type
                // empty.
                if (Convert.ToString(item.T52F47).Equals("CN", StringComparison.OrdinalIgnoreCase))
                    dr["Note_Type"] = "C";
                else if (Convert.ToString(item.T52F47).Equals("DN", StringComparison.OrdinalIgnoreCase))
                    dr["Note_Type"] = "D";
                else
                    dr["Note_Type"] = "";
                dr["Place_Of_Supply"] = Utilities.GetStateNameWithCode(Convert.ToString(item.T52F11));
                dr["Rate"] = item.T52F18;
                // Taxable value and cess are group sums. For example, two source rows for
                // reference CN-01 at rate 18 with taxable values 100 and 50 give one row with 150.
                dr["Taxable_Value"] = item.T52F13;
                dr["Cess_Amount"] = item.T52F39;

                // The result is ignored here. A row with missing fields is still added, and only
                // errString records the problem.
                isEmptyField(dr);
                _cdnrData.Rows.Add(dr);
            }

            return _cdnrData;
        }
        /// <summary>
        /// The caller supplies _cdnrData. It must already have Invoice_Number, Invoice_Date, the
        /// three GST amount columns and PreGST in addition to the note columns, or the assignments
        /// below throw.
        /// </summary>
        public DataTable GetJsonData(DataTable _cdnrData, DataTable dtAll)
        {
            var filteredData = FilterData(dtAll);
            _cdnrData.TableName = "cdnur";
            foreach (var item in filteredData)
            {
                DataRow dr = _cdnrData.NewRow();
                if (Convert.ToString(item.T52F06).Trim() == "X")
                    dr["UR_Type"] = "EXPWOP";
                else if (Convert.ToString(item.T52F06).Trim() == "6")
                    dr["UR_Type"] = "EXPWP";
                else
                    dr["UR_Type"] = "B2CL";

                dr["Invoice_Number"] = Convert.ToString(item.TQT56F03).Trim();
                dr["Invoice_Date"] = Utilities.FormatDateString(item.TQT56F02, "dd-MM-yyyy");
                dr["Note_Date"] = Utilities.FormatDateString(item.T52F02, "dd-MM-yyyy");
                if (string.IsNullOrEmpty(Convert.ToString(item.tafield12).Trim()))
                {
                    dr["Note_Number"] = Convert.ToString(item.tafield10).Trim();
                }
                else
                {
                    dr["Note_Number"] = Convert.ToString(item.tafield12).Trim();
                }
                dr["Note_Value"] = item.tafield06;
                if (Convert.ToString(item.T52F47).Equals("CN", StringComparison.OrdinalIgnoreCase))
                    dr["Note_Type"] = "C";
                else if (Convert.ToString(item.T52F47).Equals("DN", StringComparison.OrdinalIgnoreCase))
                    dr["Note_Type"] = "D";
                else
                    dr["Note_Type"] = "";
                dr["Place_Of_Supply"] = Utilities.GetStateNameWithCode(Convert.ToString(item.T52F11));
                dr["Rate"] = item.T52F18;
                dr["Taxable_Value"] = item.T52F13;
                dr["SGST_Amount"] = item.T52F15;
                dr["IGST_Amount"] = item.T52F19;
                dr["CGST_Amount"] = item.T52F17;
                dr["Cess_Amount"] = item.T52F39;

                // Every row built from the source data is marked as not pre-GST.
                dr["PreGST"] = "N";
                // The break stops at the first flagged row. That row and all later rows are left
                // out of the table, and only the first row's missing fields reach errString.
                if (isEmptyField(dr))
                    break; // if we found required field empty then break foreach loop
                _cdnrData.Rows.Add(dr);
            }
            return _cdnrData;
        }
        /// <summary>
        /// Returns a list of anonymous objects, typed as dynamic. Callers read its members by name,
        /// so renaming a member here breaks those reads only at run time.
        /// </summary>
        private dynamic FilterData(DataTable dtAll)
        {
            return
                (from m in dtAll.AsEnumerable()
                group m by new
                {
                    // Rows are keyed by reference (TAFIELD12, or tafield10 when TAFIELD12 is null
                    // or whitespace) together with the T52F18 rate. Field<decimal> throws on a
                    // DBNull rate, and the same holds for the summed columns below.
                    Reference = string.IsNullOrWhiteSpace(m.Field<string>("TAFIELD12")) ? m.Field<string>("tafield10") : m.Field<string>("TAFIELD12"),
                    TaxRate = m.Field<decimal>("T52F18")
                } into g
                orderby
                g.First()["T52F02"],
                g.First()["TAT41F83"],
                g.First()["tafield12"],
                g.First()["tafield10"],
                g.First()["T52F18"]

                select new
                {
                    // Every field except taxable value, the tax amounts and cess comes from the
                    // first row of the group, so rows that share a reference and rate are assumed
                    // to carry the same header values.
                    TQT56F03 = g.First()["TQT56F03"],
                    T52F06 = g.First()["T52F06"],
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
                }).ToList();
        }
        /// <summary>
        /// Copies rows whose columns are already named Cdnur002 onward, with no grouping or code
        /// mapping. The note date gets the Excel dd-MMM-yyyy format.
        /// </summary>
        public DataTable GetExcelDataNew(DataTable dtAll)
        {
            DataTable _cdnrData = GetCDNURDataTableStructure();
            foreach (DataRow item in dtAll.Rows)
            {
                DataRow dr = _cdnrData.NewRow();
                dr["UR_Type"] = item["Cdnur002"].ConvertToString();
                dr["Note_Number"] = item["Cdnur003"].ConvertToString();
                dr["Note_Date"] = item["Cdnur004"].FormatDateString("dd-MMM-yyyy");
                dr["Note_Type"] = item["Cdnur005"].ConvertToString();
                dr["Place_Of_Supply"] = item["Cdnur009"].ConvertToString();
                dr["Note_Value"] = item["Cdnur010"];
                dr["Rate"] = item["Cdnur011"];
                dr["Taxable_Value"] = item["Cdnur012"];
                dr["Cess_Amount"] = item["Cdnur013"];

                // As in GetExcelData, flagged rows are still added and only errString records
                // them.
                isEmptyField(dr);
                _cdnrData.Rows.Add(dr);
            }
            return _cdnrData;
        }
        /// <summary>
        /// Like GetJsonData, this needs a caller-supplied table that has the invoice, GST-amount
        /// and PreGST columns. PreGST is taken from the source row here instead of being fixed.
        /// </summary>
        public DataTable GetJsonDataNew(DataTable _cdnrData, DataTable dtAll)
        {
            _cdnrData.TableName = "cdnur";
            foreach (DataRow item in dtAll.Rows)
            {
                DataRow dr = _cdnrData.NewRow();
                dr["UR_Type"] = item["Cdnur002"].ConvertToString();
                dr["Note_Number"] = item["Cdnur003"].ConvertToString();
                dr["Note_Date"] = item["Cdnur004"].FormatDateString("dd-MM-yyyy");
                dr["Note_Type"] = item["Cdnur005"].ConvertToString();
                dr["Invoice_Number"] = item["Cdnur006"].ConvertToString();
                dr["Invoice_Date"] = item["Cdnur007"].FormatDateString("dd-MM-yyyy");
                dr["Place_Of_Supply"] = item["Cdnur009"].ConvertToString();
                dr["Note_Value"] = item["Cdnur010"];
                dr["Rate"] = item["Cdnur011"];
                dr["Taxable_Value"] = item["Cdnur012"];
                dr["Cess_Amount"] = item["Cdnur013"];
                dr["PreGST"] = item["Cdnur014"].ConvertToString();
                dr["IGST_Amount"] = item["Cdnur015"];
                dr["CGST_Amount"] = item["Cdnur016"];
                dr["SGST_Amount"] = item["Cdnur017"];
                // As in GetJsonData, the first flagged row ends the loop, so it and all later rows
                // are dropped.
                if (isEmptyField(dr))
                    break; // if we found required field empty then break foreach loop
                _cdnrData.Rows.Add(dr);
            }
            return _cdnrData;
        }
        /// <summary>
        /// Builds one CDNUR per distinct Note_Number. Header fields come from the first row with
        /// that number, and each row becomes one item. The table must have the SGST, CGST and IGST
        /// columns, so it must come from one of the JSON methods.
        /// </summary>
        public List<CDNUR> GetModel(DataTable dt)
        {
            List<CDNUR> _cdnrData = new List<CDNUR>();
            List<string> InvoiceNumbers = dt.AsEnumerable().Select(s => s.Field<string>("Note_Number")).Distinct().ToList();
            foreach (string invoiceNumber in InvoiceNumbers)
            {
                // Rows with a null Note_Number match the null key from Distinct, so they form one
                // note together.
                var rows = dt.AsEnumerable().Where(r => r.Field<string>("Note_Number") == invoiceNumber);
                DataTable noteTable = rows.Any() ? rows.CopyToDataTable() : null;
                CDNUR objCDNR = new CDNUR();
                if ((noteTable != null) && (noteTable.Rows.Count > 0))
                {
                    objCDNR.ntty = Convert.ToString(noteTable.Rows[0]["Note_Type"]);
                    if (!string.IsNullOrEmpty(Convert.ToString(noteTable.Rows[0]["Place_Of_Supply"])))
                    {
                        // Only the first two characters of Place_Of_Supply are kept. A non-empty
                        // value shorter than two characters makes Substring throw, and an empty
                        // value leaves pos unset.
                        objCDNR.pos = Convert.ToString(noteTable.Rows[0]["Place_Of_Supply"]).Substring(0, 2);
                    }
                    objCDNR.typ = Convert.ToString(noteTable.Rows[0]["UR_Type"]);
                    objCDNR.nt_dt = Convert.ToString(noteTable.Rows[0]["Note_Date"]);
                    objCDNR.nt_num = Convert.ToString(noteTable.Rows[0]["Note_Number"]);
                    // Convert.ToDecimal throws on DBNull, so a missing note value or amount stops
                    // the whole method.
                    objCDNR.val = Convert.ToDecimal(noteTable.Rows[0]["Note_Value"]);
                    objCDNR.itms = new List<CDNURItem>();
                    for (int i = 0; i < noteTable.Rows.Count; i++)
                    {
                        CDNURItemDetail itemDetail = new CDNURItemDetail();
                        itemDetail.csamt = Convert.ToDecimal(noteTable.Rows[i]["Cess_Amount"]);
                        itemDetail.txval = Convert.ToDecimal(noteTable.Rows[i]["Taxable_Value"]);
                        itemDetail.rt = Convert.ToDecimal(noteTable.Rows[i]["Rate"]);
                        itemDetail.samt = Convert.ToDecimal(noteTable.Rows[i]["SGST_Amount"]);
                        itemDetail.camt = Convert.ToDecimal(noteTable.Rows[i]["CGST_Amount"]);
                        itemDetail.iamt = Convert.ToDecimal(noteTable.Rows[i]["IGST_Amount"]);
                        // Item numbers restart at 1 for each note and follow the row order within
                        // that note.
                        objCDNR.itms.Add(new CDNURItem() { num = i + 1, itm_det = itemDetail });
                    }
                    _cdnrData.Add(objCDNR);
                }
            }
            return _cdnrData;
        }
        /// <summary>
        /// Flattens the model into one row per item and repeats the note's header fields on each
        /// row. A null list returns null. Any exception is logged and also returns null, so a
        /// caller cannot tell the two cases apart.
        /// </summary>
        public DataTable GetDataTableFromJson(List<CDNUR> jmodelCDNUR)
        {
            DataTable _dataTable = null;
            try
            {
                if (jmodelCDNUR != null)
                {
                    _dataTable = GetCDNURDataTableStructure();
                    foreach (CDNUR item in jmodelCDNUR)
                    {
                        foreach (CDNURItem nitem in item.itms)
                        {
                            DataRow dr = _dataTable.NewRow();
                            dr["UR_Type"] = item.type;
                            dr["Note_Number"] = item.nt_num;
                            dr["Note_Date"] = item.nt_dt;
                            dr["Note_Type"] = item.ntty;
                            // Substring throws when pos is null or shorter than two characters,
                            // and the catch below then discards the rows already built.
                            dr["Place_Of_Supply"] = item.pos.Substring(0, 2);
                            dr["Note_Value"] = (object)item.val ?? DBNull.Value;
                            dr["Rate"] = nitem.itm_det.rt;
                            dr["Taxable_Value"] = nitem.itm_det.txval;
                            dr["Cess_Amount"] = nitem.itm_det.csamt;
                            _dataTable.Rows.Add(dr);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _dataTable = null;
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return _dataTable;
        }
        /// <summary>
        /// Builds the column set shared by the Excel output and GetDataTableFromJson. Its TableName
        /// matches the name the JSON methods set on the tables they are given.
        /// </summary>
        private DataTable GetCDNURDataTableStructure()
        {
            return new DataTable()
            {
                TableName = "cdnur",
                Columns = { { "UR_Type", typeof(string) },
                            { "Note_Number", typeof(string) },
                            { "Note_Date", typeof(string) },
                            { "Note_Type", typeof(string) },
                            { "Place_Of_Supply", typeof(string) },
                            { "Note_Value", typeof(decimal) },
                            { "Applicable_Percent_of_TaxRate", typeof(decimal) },
                            { "Rate", typeof(decimal) },
                            { "Taxable_Value", typeof(decimal) },
                            { "Cess_Amount", typeof(decimal) }
                }
            };
        }
        /// <summary>
        /// Returns true when any of the six mandatory columns is blank. For example, a row missing
        /// only Note_Date and Note_Value adds "Note Date, Note Value" to errString. Other columns,
        /// such as Rate, are not checked.
        /// </summary>
        public bool isEmptyField(DataRow dr)
        {
            string fieldastings = "";
            if (string.IsNullOrWhiteSpace(dr["UR_Type"].ToString()))
            {
                fieldastings = "UR Type";
            }
            if (string.IsNullOrWhiteSpace(dr["Note_Number"].ToString()))
                fieldastings = string.IsNullOrWhiteSpace(fieldastings) ? "Note Number" : fieldastings + ", Note Number";
            if (string.IsNullOrWhiteSpace(dr["Note_Date"].ToString()))
                fieldastings = string.IsNullOrWhiteSpace(fieldastings) ? "Note Date" : fieldastings + ", Note Date";
            if (string.IsNullOrWhiteSpace(dr["Note_Type"].ToString()))
                fieldastings = string.IsNullOrWhiteSpace(fieldastings) ? "Note Type" : fieldastings + ", Note Type";
            if (string.IsNullOrWhiteSpace(dr["Place_Of_Supply"].ToString()))
                fieldastings = string.IsNullOrWhiteSpace(fieldastings) ? "Place Of Supply" : fieldastings + ", Place Of Supply";
            // Note_Value is a decimal column, so it counts as blank only when it is DBNull. A
            // value of zero passes.
            if (string.IsNullOrWhiteSpace(dr["Note_Value"].ToString()))
                fieldastings = string.IsNullOrWhiteSpace(fieldastings) ? "Note Value" : fieldastings + ", Note Value";
            if (string.IsNullOrWhiteSpace(fieldastings))
                return false;
            else
            {
                if (string.IsNullOrWhiteSpace(errString))
                {
                    // The section prefix is written only once per instance. Later findings are
                    // appended after a comma, so the fields of several rows run together in one
                    // list.
                    errString = "Check CDNUR Section ->  Mandatory field list : " + fieldastings;
                }
                else
                {
                    errString = errString + ", " + fieldastings;
                }
                return true;
            }
        }
    }
}
