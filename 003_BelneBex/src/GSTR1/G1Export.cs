/*
 * Converts export-invoice data between raw source tables, a fixed-column "exp" DataTable, and the
 * EXP/EXPInvoice/EXPItem model. Source rows either pass through FillterData, which merges them per
 * invoice and rate, or are read directly from Exp-numbered columns; each output row is checked by
 * isEmptyField. GetModel nests table rows into payment types, invoices and items, and
 * GetDataTableFromJson flattens such a model back into rows. The errString field collects the
 * missing-field messages from every call on the same instance, so one instance shows the combined
 * result of all its loads.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Newtonsoft.Json.Linq;
using BelneBex.Class;

namespace BelneBex.GSTR1
{
    class G1Export
    {
        /// <summary>
        /// Starts empty, and only isEmptyField writes it. Nothing in this class clears it, so
        /// messages from earlier rows and earlier calls pile up.
        /// </summary>
        public string errString = "";
        public G1Export()
        {

        }
        public DataTable GetExcelData(DataTable dtAll)
        {
            DataTable _expData = GetTableStructure();
            // FillterData returns an object holding a list of anonymous rows, so the loop reads
            // their properties through dynamic.
            dynamic _Result = FillterData(dtAll);

            foreach (var item in _Result)
            {
                DataRow _NewRow = _expData.NewRow();
                // Only "X" in T52F06, in any letter case, gives WOPAY. Any other value, including
                // an empty one, gives WPAY.
                _NewRow["Export_Type"] = Convert.ToString(item.T52F06).Equals("X", StringComparison.OrdinalIgnoreCase) ? "WOPAY" : "WPAY";
                _NewRow["Invoice_Number"] = Convert.ToString(item.TAFIELD12).Trim();
                _NewRow["Invoice_Date"] = Class.Utilities.FormatDateString(item.T52F02, "dd-MMM-yyyy");
                _NewRow["Invoice_Value"] = item.TAFIELD06;
                _NewRow["Port_Code"] = Convert.ToString(item.PQT53F09).Trim();
                _NewRow["Shipping_Bill_Number"] = Convert.ToString(item.PQT53F07).Trim();
                _NewRow["Shipping_Bill_Date"] = Class.Utilities.FormatDateString(item.PQT53F08, "dd-MMM-yyyy");
                _NewRow["Rate"] = item.T52F18;
                _NewRow["Taxable_Value"] = item.T52F13;

                // The check's result is not used here. A row missing mandatory fields is still
                // added, and only errString records the problem.
                isEmptyField(_NewRow);
                _expData.Rows.Add(_NewRow);
            }

            return _expData;
        }
        /// <summary>
        /// Fills a table the caller supplies instead of a new one. That table must already have an
        /// IGST_Amount column, because GetTableStructure does not create one.
        /// </summary>
        public DataTable GetJsonData(DataTable _expData, DataTable dtAll)
        {
            _expData.TableName = "exp";
            dynamic _Result = FillterData(dtAll);

            foreach (var item in _Result)
            {
                DataRow _NewRow = _expData.NewRow();
                _NewRow["Export_Type"] = Convert.ToString(item.T52F06).Equals("X", StringComparison.OrdinalIgnoreCase) ? "WOPAY" : "WPAY";
                _NewRow["Invoice_Number"] = Convert.ToString(item.TAFIELD12).Trim();
                // Dates use numeric months, for example 05-03-2024. The Excel variant uses month
                // names, for example 05-Mar-2024.
                _NewRow["Invoice_Date"] = Class.Utilities.FormatDateString(item.T52F02, "dd-MM-yyyy");
                _NewRow["Invoice_Value"] = item.TAFIELD06;
                _NewRow["Port_Code"] = Convert.ToString(item.PQT53F09).Trim();
                _NewRow["Shipping_Bill_Number"] = Convert.ToString(item.PQT53F07).Trim();
                _NewRow["Shipping_Bill_Date"] = Class.Utilities.FormatDateString(item.PQT53F08, "dd-MM-yyyy");
                _NewRow["Rate"] = item.T52F18;
                _NewRow["IGST_Amount"] = item.T52F19;
                _NewRow["Taxable_Value"] = item.T52F13;

                // Stops at the first row that lacks a mandatory field. That row and every row
                // after it are left out, and errString names the missing fields.
                if (isEmptyField(_NewRow)) { break; }
                _expData.Rows.Add(_NewRow);
            }

            return _expData;
        }

        public object FillterData(DataTable dtAll)
        {
            // Rows are grouped by invoice number and rate. T52F13 and the tax amounts are summed;
            // every other field comes from the group's first row. For example, two rows for one invoice at
            // rate 18 with taxable values 100 and 50 become one row with 150.
            var res = (from m in dtAll.AsEnumerable()
                       group m by new { TAFIELD12 = m.Field<string>("TAFIELD12"), T52F18 = m.Field<decimal>("T52F18") } into g
                       orderby g.First()["T52F02"], g.First()["TAT41F83"], g.First()["TAFIELD12"], g.First()["T52F18"]
                       select new
                       {
                           // Only the fields summed below are combined across the group. Every
                           // other field, invoice value included, comes from the group's first
                           // row.
                           T52F06 = g.First()["T52F06"],
                           TAFIELD12 = g.First()["TAFIELD12"],
                           T52F02 = g.First()["T52F02"],
                           PQT53F09 = g.First()["PQT53F09"],
                           PQT53F07 = g.First()["PQT53F07"],
                           PQT53F08 = g.First()["PQT53F08"],
                           T52F13 = g.Sum(y => y.Field<decimal>("T52F13")),
                           T52F14 = g.First()["T52F14"],
                           T52F15 = g.Sum(y => y.Field<decimal>("T52F15")),
                           T52F16 = g.First()["T52F16"],
                           T52F17 = g.Sum(y => y.Field<decimal>("T52F17")),
                           T52F19 = g.Sum(y => y.Field<decimal>("T52F19")),
                           TAFIELD06 = g.First()["TAFIELD06"],
                           T52F18 = g.First()["T52F18"]
                       }).ToList();

            return res;
        }

        /// <summary>
        /// Copies each source row one to one, with no grouping. It reads the Exp002–Exp012 columns
        /// but skips Exp011, since the Excel table has no IGST column.
        /// </summary>
        public DataTable GetExcelDataNew(DataTable dtAll)
        {
            DataTable _expData = GetTableStructure();
            foreach (DataRow dr in dtAll.Rows)
            {
                DataRow d = _expData.NewRow();
                d["Export_Type"] = dr["Exp002"].ConvertToString();
                d["Invoice_Number"] = dr["Exp003"].ConvertToString();
                d["Invoice_Date"] = dr["Exp004"].FormatDateString("dd-MMM-yyyy");
                d["Invoice_Value"] = dr["Exp005"];
                d["Port_Code"] = dr["Exp006"].ConvertToString();
                d["Shipping_Bill_Number"] = dr["Exp007"].ConvertToString();
                d["Shipping_Bill_Date"] = dr["Exp008"].FormatDateString("dd-MMM-yyyy");
                d["Rate"] = dr["Exp009"];
                d["Taxable_Value"] = dr["Exp010"];
                d["Cess_Amount"] = dr["Exp012"];
                isEmptyField(d);
                _expData.Rows.Add(d);
            }
            return _expData;
        }
        /// <summary>
        /// Like GetExcelDataNew, but it also copies Exp011 into IGST_Amount, so the caller's table
        /// must have that column. It stops at the first row that fails the mandatory-field check.
        /// </summary>
        public DataTable GetJsonDataNew(DataTable _expData, DataTable dtAll)
        {
            _expData.TableName = "exp";
            foreach (DataRow dr in dtAll.Rows)
            {
                DataRow d = _expData.NewRow();
                d["Export_Type"] = dr["Exp002"].ConvertToString();
                d["Invoice_Number"] = dr["Exp003"].ConvertToString();
                d["Invoice_Date"] = dr["Exp004"].FormatDateString("dd-MM-yyyy");
                d["Invoice_Value"] = dr["Exp005"];
                d["Port_Code"] = dr["Exp006"].ConvertToString();
                d["Shipping_Bill_Number"] = dr["Exp007"].ConvertToString();
                d["Shipping_Bill_Date"] = dr["Exp008"].FormatDateString("dd-MM-yyyy");
                d["Rate"] = dr["Exp009"];
                d["Taxable_Value"] = dr["Exp010"];
                d["IGST_Amount"] = dr["Exp011"];
                d["Cess_Amount"] = dr["Exp012"];
                if (isEmptyField(d)) { break; }
                _expData.Rows.Add(d);
            }
            return _expData;
        }
        /// <summary>
        /// Expects a table with IGST_Amount and Cess_Amount columns, such as one filled by
        /// GetJsonData or GetJsonDataNew. It builds one EXP per distinct Export_Type, holding one
        /// EXPInvoice per distinct invoice number.
        /// </summary>
        public List<EXP> GetModel(DataTable dt)
        {
            List<EXP> expList = new List<EXP>();
            var distinctexpType = dt.AsEnumerable().Select(s => s.Field<string>("Export_Type")).Distinct().ToList();
            foreach (var expType in distinctexpType)
            {
                List<EXPInvoice> exInvList = new List<EXPInvoice>();
                var distinctInvoice = dt.AsEnumerable().Where(r => r.Field<string>("Export_Type") == expType).Select(s => s.Field<string>("Invoice_Number")).Distinct().ToList();
                foreach (var invoiceNumber in distinctInvoice)
                {
                    // Rows are chosen by invoice number alone. An invoice number listed under two
                    // export types brings its rows from both types into each invoice.
                    var rows = from r in dt.AsEnumerable()
                               where r.Field<string>("Invoice_Number") == invoiceNumber
                               select r;
                    // CopyToDataTable throws on an empty sequence, so this guard is needed before
                    // calling it.
                    var _dt = rows.Any() ? rows.CopyToDataTable() : null;
                    EXPInvoice exInv = new EXPInvoice();
                    if (_dt != null && _dt.Rows.Count > 0)
                    {
                        // Invoice-level fields come from the first matching row. Each row then
                        // becomes a separate item, for example two rows at rates 0 and 18 give two
                        // items.
                        exInv.inum = Convert.ToString(_dt.Rows[0]["Invoice_Number"]);
                        exInv.idt = Convert.ToString(_dt.Rows[0]["Invoice_Date"]);
                        exInv.val = Convert.ToDecimal(_dt.Rows[0]["Invoice_Value"]);
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(_dt.Rows[0]["Port_Code"])))
                        {
                            exInv.sbpcode = Convert.ToString(_dt.Rows[0]["Port_Code"]);
                        }
                        int temp = 0;
                        // The shipping bill number is kept only if it parses as an int, so "12345"
                        // is kept and "SB-12" is not. The text is stored as it stands, not the
                        // parsed number.
                        if (!string.IsNullOrEmpty(Convert.ToString(_dt.Rows[0]["Shipping_Bill_Number"])) &&
                            int.TryParse(Convert.ToString(_dt.Rows[0]["Shipping_Bill_Number"]), out temp))
                        {
                            exInv.sbnum = _dt.Rows[0]["Shipping_Bill_Number"].ConvertToString();
                        }
                        if (!string.IsNullOrWhiteSpace(_dt.Rows[0]["Shipping_Bill_Date"].ConvertToString()))
                        {
                            exInv.sbdt = _dt.Rows[0]["Shipping_Bill_Date"].ConvertToString();
                        }
                        // Items take their taxable value, rate, IGST and cess from every matching
                        // row. This includes the first row, which also supplied the invoice
                        // header.
                        exInv.itms = new List<EXPItem>();
                        for (int i = 0; i < _dt.Rows.Count; i++)
                        {
                            EXPItem exItm = new EXPItem
                            {
                                txval = Convert.ToDecimal(_dt.Rows[i]["Taxable_Value"]),
                                rt = Convert.ToDecimal(_dt.Rows[i]["Rate"]),
                                iamt = Convert.ToDecimal(_dt.Rows[i]["IGST_Amount"]),
                                csamt = Convert.ToDecimal(_dt.Rows[i]["Cess_Amount"])
                            };
                            exInv.itms.Add(exItm);
                        }
                        exInvList.Add(exInv);
                    }
                }
                // A payment type whose invoices all came back empty is left out of the result.
                if (exInvList.Count > 0)
                {
                    expList.Add(new EXP
                    {
                        exp_typ = (EXPPaymentType)Enum.Parse(typeof(EXPPaymentType), expType),
                        inv = exInvList
                    });
                }
            }
            return expList;
        }
        /// <summary>
        /// Flattens the model into one row per item, repeating the invoice fields on each row. It
        /// returns null when the input is null or when any step throws; in the second case the
        /// exception is logged.
        /// </summary>
        public DataTable GetDataTableFromJson(List<EXP> jmodelEXP)
        {
            DataTable _expData = null;
            try
            {
                if (jmodelEXP != null)
                {
                    _expData = GetTableStructure();

                    foreach (var exp in jmodelEXP)
                    {
                        foreach (var _inv in exp.inv)
                        {
                            foreach (var Item in _inv.itms)
                            {
                                DataRow d = _expData.NewRow();

                                d["Export_Type"] = exp.exp_typ;
                                d["Invoice_Number"] = _inv.inum;
                                d["Invoice_Date"] = _inv.idt;
                                // Boxing sends a null invoice value to DBNull.Value instead of
                                // leaving a null in the decimal column.
                                d["Invoice_Value"] = (object)_inv.val ?? DBNull.Value;
                                d["Port_Code"] = _inv.sbpcode;
                                d["Shipping_Bill_Number"] = _inv.sbnum;
                                d["Shipping_Bill_Date"] = _inv.sbdt;
                                d["Rate"] = Item.rt;
                                d["Taxable_Value"] = Item.txval;
                                // No IGST value is written, because the table built by
                                // GetTableStructure has no IGST_Amount column.
                                d["Cess_Amount"] = Item.csamt;

                                _expData.Rows.Add(d);
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                _expData = null;
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return _expData;
        }

        /// <summary>
        /// Builds the ten-column "exp" layout used by the Excel and model-to-table paths. Dates are
        /// string columns, so rows keep the text produced by FormatDateString.
        /// </summary>
        private DataTable GetTableStructure()
        {
            DataTable dtStructure = new DataTable
            {
                TableName = "exp",
                Columns = {
                    {"Export_Type",typeof(string)},
                    {"Invoice_Number",typeof(string)},
                    {"Invoice_Date", typeof(string)},
                    {"Invoice_Value",typeof(decimal)},
                    {"Port_Code",typeof(string)},
                    {"Shipping_Bill_Number", typeof(string)},
                    {"Shipping_Bill_Date", typeof(string)},
                    {"Rate",typeof(decimal)},
                    {"Taxable_Value",typeof(decimal)},
                    {"Cess_Amount",typeof(decimal)}
                }
            };
            return dtStructure;
        }
        /// <summary>
        /// Returns true when Export_Type, Invoice_Number or Invoice_Date is blank or whitespace. It
        /// also adds the blank field names to errString.
        /// </summary>
        public bool isEmptyField(DataRow dr)
        {
            string eroCol = "";
            if (string.IsNullOrWhiteSpace(dr["Export_Type"].ToString())) { eroCol = "Export Type"; }
            // Names are joined with commas. For example, a row missing both the number and the
            // date gives "Invoice Number, Invoice date".
            if (string.IsNullOrWhiteSpace(dr["Invoice_Number"].ToString())) { eroCol = string.IsNullOrWhiteSpace(eroCol) ? "Invoice Number" : eroCol + ", Invoice Number"; }
            if (string.IsNullOrWhiteSpace(dr["Invoice_Date"].ToString())) { eroCol = string.IsNullOrWhiteSpace(eroCol) ? "Invoice date" : eroCol + ", Invoice date"; }
            if (string.IsNullOrWhiteSpace(eroCol))
            {
                return false;
            }
            else
            {
                // The "Check EXPORT Section" prefix is added only for the first failure. Later
                // failures add their field names after a comma, for example "...: Invoice date,
                // Export Type".
                if (string.IsNullOrWhiteSpace(errString))
                {
                    errString = "Check EXPORT Section ->  Mandatory field list : " + eroCol;
                }
                else
                {
                    errString = errString + ", " + eroCol;
                }
            }
            return true;
        }
    }
}
