/*
 * Builds the document-summary table of issued and cancelled number ranges, converts it to and from
 * a JSON model, and checks mandatory fields. GetExcelData groups raw voucher rows by document kind
 * and by the text prefix before each number. It then turns each group's lowest and highest numbers
 * into one range row with its span and gap count. GetJsonData reruns that and maps each kind to
 * its JSON code, while the New methods copy prebuilt range rows instead. GetModel folds a coded
 * table into DocIssue, and GetDataTableFromJson unfolds it back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.ComponentModel;
using BelneBex.Class;

namespace BelneBex.GSTR1
{
    class G1Docs
    {
        /// <summary>
        /// Collects the messages from isEmptyField and is never reset here, so it grows across
        /// every table this instance processes.
        /// </summary>
        public string errString = "";
        public G1Docs()
        {
        }

        public DataTable GetExcelData(DataTable dtAll)
        {
            // The outer key is the kind from GetInvType and the inner key is the series prefix;
            // the lists hold distinct numbers. seriesWidth keeps the widest zero-padded numeric
            // text seen per "kind|series", so the range ends can be printed with their leading
            // zeros.
            Dictionary<string, Dictionary<String, List<Int64>>> inv_range = new Dictionary<string, Dictionary<String, List<Int64>>>();
            DataTable dtExceldocs = GetDocsDataTableStructure();
            Dictionary<string, int> seriesWidth = new Dictionary<string, int>();

            // First pass collects every number; rows with a blank number are dropped inside
            // AddInvoiceDetails.
            foreach (DataRow row in dtAll.Rows)
            {
                AddInvoiceDetails(row["TAFIELD12"].ToString().Trim(), GetInvType(row["T52F98"].ToString()), inv_range, seriesWidth);
            }

            foreach (string docType in inv_range.Keys)
            {
                Dictionary<String, List<Int64>> data = inv_range[docType];

                Int64 minNumber = 0;
                Int64 maxNumber = 0;

                foreach (string series in data.Keys)
                {
                    DataRow dr = dtExceldocs.NewRow();

                    minNumber = data[series].Min();
                    maxNumber = data[series].Max();

                    dr["Nature_of_Doc"] = Class.Utilities.docs_nature[docType];
                    int width;
                    // A missing key leaves width at 0, and PadLeft(0) adds nothing. With width 3,
                    // 7 becomes "007", so series "INV" gives "INV007". A number of 0 (no numeric
                    // part) shows the series alone.
                    seriesWidth.TryGetValue(docType + "|" + series, out width);
                    dr["Sr_no_From"] = series + (minNumber == 0 ? "" : minNumber.ToString().PadLeft(width, '0'));
                    dr["Sr_no_To"] = series + (maxNumber == 0 ? "" : maxNumber.ToString().PadLeft(width, '0'));
                    // The span counts every number between the two ends, and the shortfall against
                    // the distinct numbers seen is reported as cancelled. For example, 1, 2 and 4
                    // give a total of 4 and 1 cancelled.
                    dr["Total_Number"] = data[series].Max() - data[series].Min() + 1;
                    dr["Cancelled"] = data[series].Max() - data[series].Min() + 1 - data[series].Count;

                    // The result is ignored here: the row is added even when fields are missing,
                    // and only errString records it.
                    isEmptyField(dr);
                    dtExceldocs.Rows.Add(dr);
                }
            }
            return dtExceldocs;
        }

        public DataTable GetJsonData(DataTable _docsData, DataTable dtAll)
        {
            _docsData.TableName = "docs";
            // GetExcelData builds a new table from dtAll, which replaces the table passed in.
            _docsData = GetExcelData(dtAll);

            foreach (DataRow row1 in _docsData.Rows)
            {
                // Rewrites each display name to its JSON code in place; that coded form is what
                // GetModel parses with Convert.ToInt32.
                row1["Nature_of_Doc"] = Class.Utilities.docs_nature_Json[row1["Nature_of_Doc"].ToString()];
            }
            return _docsData;
        }

        /// <summary>
        /// Copies already-summarised range rows (Docs001 to Docs005) without recomputing them.
        /// Range ends are cleaned by RemoveSpecialChars, and Convert.ToInt64 throws on a count cell
        /// it cannot convert.
        /// </summary>
        public DataTable GetExcelDataNew(DataTable dtAll)
        {
            DataTable dt = GetDocsDataTableStructure();
            foreach (DataRow row in dtAll.Rows)
            {
                DataRow _dr = dt.NewRow();
                _dr["Nature_of_Doc"] = row["Docs001"].ConvertToString();
                _dr["Sr_no_From"] = RemoveSpecialChars(row["Docs002"].ConvertToString());
                _dr["Sr_no_To"] = RemoveSpecialChars(row["Docs003"].ConvertToString());
                _dr["Total_Number"] = Convert.ToInt64(row["Docs004"]);
                _dr["Cancelled"] = Convert.ToInt64(row["Docs005"]);
                isEmptyField(_dr);
                dt.Rows.Add(_dr);
            }
            return dt;
        }

        public DataTable GetJsonDataNew(DataTable _dt, DataTable dtAll)
        {
            _dt.TableName = "docs";
            foreach (DataRow row in dtAll.Rows)
            {
                DataRow _dr = _dt.NewRow();
                _dr["Nature_of_Doc"] = Class.Utilities.docs_nature_Json[row["Docs001"].ConvertToString()];
                _dr["Sr_no_From"] = RemoveSpecialChars(row["Docs002"].ConvertToString());
                _dr["Sr_no_To"] = RemoveSpecialChars(row["Docs003"].ConvertToString());
                _dr["Total_Number"] = System.Convert.ToInt64(row["Docs004"]);
                _dr["Cancelled"] = System.Convert.ToInt64(row["Docs005"]);
                // Stops at the first row missing a mandatory field: that row and all later ones
                // are left out, while earlier rows stay in _dt.
                if (isEmptyField(_dr))
                {
                    break;
                }
                _dt.Rows.Add(_dr);
            }
            return _dt;
        }

        /// <summary>
        /// Groups rows by their Nature_of_Doc code in first-seen order, and each group becomes one
        /// DocDet whose Docs entries are numbered from 1. Convert.ToInt32 requires each code to be
        /// numeric text, so the table must be the coded one from GetJsonData or GetJsonDataNew, not
        /// the display-name one.
        /// </summary>
        public DocIssue GetModel(DataTable dt)
        {
            DocIssue _JModelDocs = new DocIssue();
            List<DocDet> _JDocDet = new List<DocDet>();
            foreach (String docNumber in dt.AsEnumerable().Select(s => s.Field<string>("Nature_of_Doc")).Distinct().ToList())
            {
                var _drDocRow = from r in dt.AsEnumerable()
                                where r.Field<string>("Nature_of_Doc") == docNumber
                                select r;
                // Each code was taken from these same rows, so the query always has at least one
                // match.
                DataTable _dtDoc = _drDocRow.Any() ? _drDocRow.CopyToDataTable() : null;
                int j = 1;
                List<Docs> Jdocs = new List<Docs>();
                if (_dtDoc != null)
                {
                    foreach (DataRow row in _dtDoc.Rows)
                    {
                        Docs _JDocs = new Docs();
                        _JDocs.num = j;
                        _JDocs.from = System.Convert.ToString(row["Sr_no_From"]);
                        _JDocs.to = System.Convert.ToString(row["Sr_no_To"]);
                        _JDocs.totnum = System.Convert.ToInt64(row["Total_Number"]);
                        _JDocs.cancel = System.Convert.ToInt64(row["Cancelled"]);
                        // For example, totnum 10 and cancel 3 give net_issue 7; Math.Abs keeps the
                        // value non-negative if cancel exceeds totnum.
                        _JDocs.net_issue = Math.Abs(_JDocs.totnum - _JDocs.cancel);
                        Jdocs.Add(_JDocs);
                        j = j + 1;
                    }
                }
                DocDet _JDocDetData = new DocDet();
                _JDocDetData.doc_num = Convert.ToInt32(docNumber);
                _JDocDetData.doc_typ = Class.Utilities.docs_nature_Json_reverse[_JDocDetData.doc_num];
                _JDocDetData.docs = Jdocs;
                _JDocDet.Add(_JDocDetData);
            }
            _JModelDocs.doc_det = _JDocDet;
            return _JModelDocs;
        }

        /// <summary>
        /// Reverses GetModel by making one row per Docs entry and mapping the code back to its
        /// display name through a search of docs_nature_Json values. Any exception is logged and
        /// gives null, as does a null model.
        /// </summary>
        public DataTable GetDataTableFromJson(DocIssue JmodelDocs)
        {
            DataTable futuredocdata = null;
            try
            {
                if (JmodelDocs != null)
                {
                    futuredocdata = GetDocsDataTableStructure();
                    foreach (DocDet row in JmodelDocs.doc_det)
                    {                        
                        foreach (Docs row1 in row.docs)
                        {
                            DataRow _dr = futuredocdata.NewRow();
                            _dr["Nature_of_Doc"] = Class.Utilities.docs_nature_Json.Where(x => x.Value == row.doc_num.ToString()).FirstOrDefault().Key;
                            _dr["Sr_no_From"] = row1.from;
                            _dr["Sr_no_To"] = row1.to;
                            _dr["Total_Number"] = row1.totnum;
                            _dr["Cancelled"] = row1.cancel;
                            futuredocdata.Rows.Add(_dr);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                futuredocdata = null;
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return futuredocdata;
        }

        /// <summary>
        /// Maps the voucher code to a document kind, ignoring case. Unrecognised codes fall into
        /// the empty kind, which GetExcelData still groups and reports.
        /// </summary>
        private string GetInvType(string vouCode)
        {
            switch (vouCode.ToUpper())
            {
                case "SS":
                case "G8":
                case "C4":
                    return "sales";

                case "ND":
                case "N3":
                    return "dnote";

                case "NC":
                case "N1":
                case "SR":
                    return "cnote";

                case "CR":
                case "BR":
                    return "receipt";

                case "CP":
                case "BP":
                    return "payment";

                default:
                    return "";
            }
        }

        private static string RemoveSpecialChars(string mData)
        {
            // Removes every character except whitespace, ASCII letters, digits, '/' and '-'; for
            // example, "INV#001" becomes "INV001".
            var rgx = new System.Text.RegularExpressions.Regex("[^\\sA-Za-z0-9/-]");
            return rgx.Replace(mData, "");
        }

        private void AddInvoiceDetails(string inv_no, string inv_type, Dictionary<string, Dictionary<String, List<Int64>>> inv_range, Dictionary<string, int> seriesWidth)
        {
            if (string.IsNullOrEmpty(inv_no.Trim()))
                return;

            // Whatever GetRightInt returns is treated as the trailing numeric part. Text that
            // fails to parse leaves tempVal at 0.
            string numericValue = GlobalClass.GetRightInt(inv_no);

            Int64 tempVal = 0;
            Int64.TryParse(numericValue, out tempVal);
            if (!inv_range.ContainsKey(inv_type))
            {
                inv_range.Add(inv_type, new Dictionary<string, List<Int64>>());
            }

            string series = "";
            // With no numeric part, the whole number becomes the series. Otherwise the trailing
            // numeric text is removed from the number to leave the series prefix.
            if (string.IsNullOrEmpty(numericValue.Trim()))
                series = inv_no;
            else
                series = inv_no.Substring(0, inv_no.Length - numericValue.Length);

            string widthKey = inv_type + "|" + series;
            // A width is recorded only for zero-padded text longer than one character, and the
            // widest one seen is kept. For example, "007" sets width 3, while "7" or "123" record
            // nothing because they print the same without padding.
            if (numericValue.Length > 1 && numericValue.StartsWith("0") && (!seriesWidth.ContainsKey(widthKey) || seriesWidth[widthKey] < numericValue.Length))
                seriesWidth[widthKey] = numericValue.Length;

            // Numbers are kept distinct per series, so a repeated number counts only once toward
            // the cancelled calculation.
            if (inv_range[inv_type].ContainsKey(series))
            {
                if (!inv_range[inv_type][series].Contains(tempVal))
                {
                    inv_range[inv_type][series].Add(tempVal);
                }
            }
            else
            {
                inv_range[inv_type].Add(series, new List<Int64>() { tempVal });
            }
            numericValue = null;
        }

        private DataTable GetDocsDataTableStructure()
        {
            DataTable dtDocs = new DataTable()
            {
                TableName = "docs",
                Columns =
                    {
                        {"Nature_of_Doc", typeof(String)},
                        {"Sr_no_From", typeof(String)},
                        {"Sr_no_To", typeof(String)},
                        {"Total_Number", typeof(Int64)},
                        {"Cancelled", typeof(Int64)},
                    }
            };
            return dtDocs;
        }

        /// <summary>
        /// Returns true if any of the three text fields is blank, and appends their names; for
        /// example, both range ends blank add "Sr.No.From, Sr.No.To". The first failure starts
        /// errString with its heading, and later ones are joined with commas.
        /// </summary>
        public bool isEmptyField(DataRow dr)
        {
            string field = "";

            if (string.IsNullOrWhiteSpace(dr["Nature_of_Doc"].ToString()))
                field = "Nature of Document";
            if (string.IsNullOrWhiteSpace(dr["Sr_no_From"].ToString()))
                field = string.IsNullOrWhiteSpace(field) ? "Sr.No.From" : field + ", Sr.No.From";
            if (string.IsNullOrWhiteSpace(dr["Sr_no_To"].ToString()))
                field = string.IsNullOrWhiteSpace(field) ? "Sr.No.To" : field + ", Sr.No.To";

            if (string.IsNullOrWhiteSpace(field))
                return false;
            else if (string.IsNullOrWhiteSpace(errString))
                errString = "Check Docs Section ->  Mandatory field list : " + field;
            else
                errString += ", " + field;
            return true;
        }
    }

    /// <summary>
    /// One numbered range inside a DocDet. GetModel builds it, and GetDataTableFromJson reads it
    /// back but ignores num and net_issue.
    /// </summary>
    public class Docs
    {
        public int num { get; set; }
        public string from { get; set; }
        public string to { get; set; }
        [DefaultValue((string)null)]
        public Int64 totnum { get; set; }

        [DefaultValue((string)null)]
        public Int64 cancel { get; set; }

        [DefaultValue((string)null)]
        public Int64 net_issue { get; set; }
    }

    /// <summary>
    /// doc_num holds the numeric JSON code, and doc_typ holds the value GetModel takes from
    /// docs_nature_Json_reverse.
    /// </summary>
    public class DocDet
    {
        public int doc_num { get; set; }
        public string doc_typ { get; set; }
        public List<Docs> docs { get; set; }
    }

    public class DocIssue
    {
        public List<DocDet> doc_det { get; set; }
    }
}
