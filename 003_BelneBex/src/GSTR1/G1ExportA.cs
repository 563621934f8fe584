/*
 * Converts export amendment records between three shapes: a source table with Expa-numbered
 * columns, a table with named columns, and a nested EXPA, EXPAInvoice, EXPAItem model that
 * Newtonsoft.Json serializes. GetExcelDataNew and GetJsonDataNew copy source rows into the named
 * table, and check each row with isEmptyField, which records missing fields in the shared
 * errString. GetModel groups a named table by export type and revised invoice number to build the
 * model. GetDataTableFromJson flattens a model back into one row per item. GetTableStructure
 * supplies the column layout that GetExcelDataNew and GetDataTableFromJson fill.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Newtonsoft.Json;
using BelneBex.Class;

namespace BelneBex.GSTR1
{
    class G1ExportA
    {
        /// <summary>
        /// Holds the mandatory-field messages that isEmptyField builds; callers read it after a
        /// conversion to learn why rows were left out.
        /// </summary>
        public string errString = "";
        public G1ExportA()
        {
        }

        /// <summary>
        /// Maps each source row to the named layout, with dates written with an abbreviated month
        /// name, and stops at the first row that lacks a mandatory field.
        /// </summary>
        public DataTable GetExcelDataNew(DataTable dtAll)
        {
            // Only this method clears errString; GetJsonDataNew adds to whatever is already there.
            errString = "";
            DataTable _expaData = GetTableStructure();

            foreach (DataRow dr1 in dtAll.Rows)
            {
                DataRow drnew = _expaData.NewRow();
                drnew["Export_Type"] = dr1["Expa002"].ConvertToString();
                drnew["Original_Invoice_Number"] = dr1["Expa003"].ConvertToString();
                drnew["Original_Invoice_Date"] = dr1["Expa004"].FormatDateString("dd-MMM-yyyy");
                drnew["Revised_Invoice_Number"] = dr1["Expa005"].ConvertToString();
                drnew["Revised_Invoice_Date"] = dr1["Expa006"].FormatDateString("dd-MMM-yyyy");
                // Numeric cells are copied as they are, so an empty cell stays DBNull, and
                // isEmptyField then reports Invoice_Value as missing.
                drnew["Invoice_Value"] = dr1["Expa007"];
                drnew["Port_Code"] = dr1["Expa008"].ConvertToString();
                drnew["Shipping_Bill_Number"] = dr1["Expa009"].ConvertToString();
                drnew["Shipping_Bill_Date"] = dr1["Expa010"].FormatDateString("dd-MMM-yyyy");
                drnew["Rate"] = dr1["Expa011"];
                drnew["Taxable_Value"] = dr1["Expa012"];
                // Expa013 is not read here, because the table from GetTableStructure has no
                // IGST_Amount column.
                drnew["Cess_Amount"] = dr1["Expa014"];

                // The loop ends at the first incomplete row, so rows after it are never read, even
                // if they are complete.
                if (isEmptyField(drnew)) break;

                _expaData.Rows.Add(drnew);
            }

            return _expaData;
        }

        /// <summary>
        /// Fills a table the caller supplies, which must also have an IGST_Amount column, since
        /// that column is written below and is not part of GetTableStructure.
        /// </summary>
        public DataTable GetJsonDataNew(DataTable _expaData, DataTable dtAll)
        {
            _expaData.TableName = "expa";

            foreach (DataRow dr1 in dtAll.Rows)
            {
                DataRow drnew = _expaData.NewRow();
                drnew["Export_Type"] = dr1["Expa002"].ConvertToString();
                drnew["Original_Invoice_Number"] = dr1["Expa003"].ConvertToString();
                // Dates use a numeric month here, unlike the month names in GetExcelDataNew.
                drnew["Original_Invoice_Date"] = dr1["Expa004"].FormatDateString("dd-MM-yyyy");
                drnew["Revised_Invoice_Number"] = dr1["Expa005"].ConvertToString();
                drnew["Revised_Invoice_Date"] = dr1["Expa006"].FormatDateString("dd-MM-yyyy");
                drnew["Invoice_Value"] = dr1["Expa007"];
                drnew["Port_Code"] = dr1["Expa008"].ConvertToString();
                drnew["Shipping_Bill_Number"] = dr1["Expa009"].ConvertToString();
                drnew["Shipping_Bill_Date"] = dr1["Expa010"].FormatDateString("dd-MM-yyyy");
                drnew["Rate"] = dr1["Expa011"];
                drnew["Taxable_Value"] = dr1["Expa012"];
                drnew["IGST_Amount"] = dr1["Expa013"];
                drnew["Cess_Amount"] = dr1["Expa014"];

                if (isEmptyField(drnew)) break;

                _expaData.Rows.Add(drnew);
            }

            return _expaData;
        }

        /// <summary>
        /// Builds one EXPA per distinct Export_Type, each holding one EXPAInvoice per distinct
        /// Revised_Invoice_Number with one EXPAItem per matching row; the table must carry an
        /// IGST_Amount column.
        /// </summary>
        public List<EXPA> GetModel(DataTable dt)
        {
            List<EXPA> EXPAList = new List<EXPA>();

            // Get the unique EXPType and loop through 
            List<string> distExpType = dt.AsEnumerable().Select(s => s.Field<string>("Export_Type")).Distinct().ToList();
            foreach (string expType in distExpType)
            {
                List<EXPAInvoice> inv = new List<EXPAInvoice>();

                // Get the unique Revised_Invoice_Number and loop through
                List<string> distInvoiceNumber = dt.AsEnumerable().Where(r => r.Field<string>("Export_Type") == expType).Select(s => s.Field<string>("Revised_Invoice_Number")).Distinct().ToList();
                foreach (string invoiceNumber in distInvoiceNumber)
                {
                    // Get the rows from the dataTable that have this invoice number
                    EnumerableRowCollection<DataRow> SingleInvnum = dt.AsEnumerable().Where(r => r.Field<string>("Revised_Invoice_Number") == invoiceNumber);
                    // CopyToDataTable throws on an empty sequence, so Any is checked first and
                    // null stands for no rows.
                    DataTable SingleInvNumberTable = (SingleInvnum.Any() ? SingleInvnum.CopyToDataTable() : null);

                    // If there are rows with this invoice number, 
                    EXPAInvoice invobj = new EXPAInvoice();
                    if (SingleInvNumberTable != null && SingleInvNumberTable.Rows.Count > 0)
                    {
                        // Invoice-level fields come from the first matching row only; later rows
                        // add items and do not change the header.
                        invobj.oinum = Convert.ToString(SingleInvNumberTable.Rows[0]["Original_Invoice_Number"]);
                        invobj.oidt = Convert.ToString(SingleInvNumberTable.Rows[0]["Original_Invoice_Date"]);
                        invobj.inum = Convert.ToString(SingleInvNumberTable.Rows[0]["Revised_Invoice_Number"]);
                        invobj.idt = Convert.ToString(SingleInvNumberTable.Rows[0]["Revised_Invoice_Date"]);
                        // Convert.ToDecimal throws InvalidCastException on DBNull, so a blank
                        // value cell makes this method fail.
                        invobj.val = Convert.ToDecimal(SingleInvNumberTable.Rows[0]["Invoice_Value"]);
                        invobj.sbpcode = Convert.ToString(SingleInvNumberTable.Rows[0]["Port_Code"]);
                        invobj.sbnum = Convert.ToString(SingleInvNumberTable.Rows[0]["Shipping_Bill_Number"]);
                        invobj.sbdt = SingleInvNumberTable.Rows[0]["Shipping_Bill_Date"].ConvertToString();
                        invobj.itms = new List<EXPAItem>();

                        // For example, three rows with the same invoice number and rates 0, 5 and
                        // 18 give one invoice with three items.
                        for (int indx = 0; indx < SingleInvNumberTable.Rows.Count; indx++)
                        {
                            EXPAItem EXPAItemobj = new EXPAItem();
                            EXPAItemobj.txval = Convert.ToDecimal(SingleInvNumberTable.Rows[indx]["Taxable_Value"]);
                            EXPAItemobj.rt = Convert.ToDecimal(SingleInvNumberTable.Rows[indx]["Rate"]);
                            EXPAItemobj.iamt = Convert.ToDecimal(SingleInvNumberTable.Rows[indx]["IGST_Amount"]);
                            EXPAItemobj.csamt = Convert.ToDecimal(SingleInvNumberTable.Rows[indx]["Cess_Amount"]);
                            invobj.itms.Add(EXPAItemobj);
                        }
                        inv.Add(invobj);
                    }
                }

                // If the distinct invoice list for this expType is greater than zero (which it, by definition, should be),
                if (inv.Count > 0)
                {
                    // Enum.Parse throws unless expType names an EXPPaymentType member, letter case
                    // included.
                    EXPAList.Add(new EXPA()
                    {
                        exp_typ = (EXPPaymentType)Enum.Parse(typeof(EXPPaymentType), expType),
                        inv = inv,
                    });
                }
            }
            return EXPAList;
        }

        /// <summary>
        /// Flattens the model into one row per item and repeats the invoice fields on each row; it
        /// returns null when the input is null or when any step throws.
        /// </summary>
        public DataTable GetDataTableFromJson(List<EXPA> jmodelEXPA)
        {
            DataTable _dt = null;
            try
            {
                if (jmodelEXPA != null)
                {
                    _dt = GetTableStructure();

                    foreach (EXPA expAModel in jmodelEXPA)
                    {
                        foreach (EXPAInvoice expAInv in expAModel.inv)
                        {
                            foreach (EXPAItem expAItm in expAInv.itms)
                            {
                                DataRow _drnew = _dt.NewRow();
                                // The enum is placed in a string column, which exp_typ round-trips
                                // through by name in GetModel.
                                _drnew["Export_Type"] = expAModel.exp_typ;
                                _drnew["Original_Invoice_Number"] = expAInv.oinum;
                                _drnew["Original_Invoice_Date"] = expAInv.oidt;
                                _drnew["Revised_Invoice_Number"] = expAInv.inum;
                                _drnew["Revised_Invoice_Date"] = expAInv.idt;
                                // Boxing a null decimal? gives null, so the coalesce stores DBNull
                                // for a missing invoice value.
                                _drnew["Invoice_Value"] = (object)expAInv.val ?? DBNull.Value;
                                _drnew["Port_Code"] = expAInv.sbpcode;
                                _drnew["Shipping_Bill_Number"] = expAInv.sbnum;
                                _drnew["Shipping_Bill_Date"] = expAInv.sbdt;
                                _drnew["Rate"] = expAItm.rt;
                                _drnew["Taxable_Value"] = expAItm.txval;
                                // iamt is not copied, because the structure has no IGST_Amount
                                // column.
                                _drnew["Cess_Amount"] = expAItm.csamt;

                                _dt.Rows.Add(_drnew);
                            }
                        }
                    }                    
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and any rows built so far are discarded, so callers see
                // a null result and never a partial one.
                _dt = null;
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }

            return _dt;
        }

        /// <summary>
        /// Builds a new table on each call, so callers never share rows; dates are kept as strings
        /// in whatever format the filler uses.
        /// </summary>
        private DataTable GetTableStructure()
        {
            return new DataTable()
            {
                TableName = "expa",
                Columns =
                {
                    { "Export_Type", typeof(string) },
                    { "Original_Invoice_Number", typeof(string) },
                    { "Original_Invoice_Date", typeof(string)},
                    { "Revised_Invoice_Number", typeof(string) },
                    { "Revised_Invoice_Date", typeof(string)},
                    { "Invoice_Value", typeof(decimal)},
                    { "Port_Code", typeof(string)},
                    { "Shipping_Bill_Number", typeof(string)},
                    { "Shipping_Bill_Date", typeof(string)},
                    { "Rate", typeof(decimal)},
                    { "Taxable_Value", typeof(decimal)},
                    { "Cess_Amount", typeof(decimal)},                    
                }
            };
        }

        /// <summary>
        /// Returns true when any of the six header columns is blank or whitespace, and appends
        /// their readable names to errString; item columns such as Rate are not checked.
        /// </summary>
        public bool isEmptyField(DataRow dr)
        {
            string fields = "";

            if (string.IsNullOrWhiteSpace(dr["Export_Type"].ToString())) fields = "Export Type";
            if (string.IsNullOrWhiteSpace(dr["Original_Invoice_Number"].ToString())) fields = string.IsNullOrWhiteSpace(fields)? "Original Invoice Number": fields + ", Original Invoice Number";
            if (string.IsNullOrWhiteSpace(dr["Original_Invoice_Date"].ToString())) fields = string.IsNullOrWhiteSpace(fields) ? "Original Invoice date" : fields + ", Original Invoice date";
            if (string.IsNullOrWhiteSpace(dr["Revised_Invoice_Number"].ToString())) fields = string.IsNullOrWhiteSpace(fields) ? "Revised Invoice Number" : fields + ", Revised Invoice Number";
            if (string.IsNullOrWhiteSpace(dr["Revised_Invoice_Date"].ToString())) fields = string.IsNullOrWhiteSpace(fields) ? "Revised Invoice date" : fields + ", Revised Invoice date";
            // A DBNull decimal gives an empty string from ToString, so a missing value is caught
            // here.
            if (string.IsNullOrWhiteSpace(dr["Invoice_Value"].ToString())) fields = string.IsNullOrWhiteSpace(fields) ? "Invoice Value" : fields + ", Invoice Value";

            // For example, if Export_Type and Invoice_Value are blank, fields is "Export Type,
            // Invoice Value"; a first failure sets errString to the prefix plus that list, and a
            // later failure appends ", " and its list.
            if (string.IsNullOrWhiteSpace(fields)) return false;

            if (string.IsNullOrWhiteSpace(errString))
                errString = "Check ExportA Section ->  Mandatory field list : " + fields;
            else
                errString = errString + ", " + fields;

            return true;
        }

    }

    #region EXPA Model
    public class EXPA
    {
        /// <summary>
        /// Writes exp_typ as the member name instead of its number, which is the form Enum.Parse
        /// reads in GetModel.
        /// </summary>
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public EXPPaymentType exp_typ { get; set; }
        public List<EXPAInvoice> inv { get; set; }
    }

    public class EXPAInvoice
    {
        public string oinum { get; set; }
        public string oidt { get; set; }
        public string inum { get; set; }
        public string idt { get; set; }
        /// <summary>
        /// The value is nullable so GetDataTableFromJson can tell a missing invoice value from
        /// zero.
        /// </summary>
        [System.ComponentModel.DefaultValue(null)]
        public decimal? val { get; set; }
        public string sbpcode { get; set; }
        public string sbnum { get; set; }
        public string sbdt { get; set; }
        /// <summary>
        /// GetDataTableFromJson iterates this list directly, so an invoice with a null itms makes
        /// that method throw, log and return null.
        /// </summary>
        public List<EXPAItem> itms { get; set; }
    }

    public class EXPAItem
    {
        [System.ComponentModel.DefaultValue(null)]
        public decimal rt { get; set; }
        [System.ComponentModel.DefaultValue(null)]
        public decimal txval { get; set; }
        [System.ComponentModel.DefaultValue(null)]
        public decimal iamt { get; set; }
        [System.ComponentModel.DefaultValue(null)]
        public decimal csamt { get; set; }
    }
    #endregion
}
