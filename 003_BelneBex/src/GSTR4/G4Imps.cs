/*
 * Converts import-of-services invoices between a spreadsheet-sourced table with Imps001–Imps008
 * columns, a fixed named-column table, and the Imp/ImpItm model. GetExcelData and GetJsonData map
 * the generic columns, and GetModel groups named rows by invoice number. GetDataTableFromJson
 * flattens the model back to one row per item. The layout follows the B2bur converter but has no
 * supply type, no CGST/SGST columns and no wrapper object around the invoice list.
 */
using BelneBex.Class;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace BelneBex.GSTR4
{
    public class G4Imps
    {
        public G4Imps()
        { }

        /// <summary>
        /// Copies each source row into a table from GetImpSDataTableStructure with Action set to
        /// "Add". A null or empty source gives the empty table rather than null. Text that cannot
        /// be stored as a decimal in a numeric column makes the assignment throw.
        /// </summary>
        public DataTable GetExcelData(DataTable dt)
        {
            DataTable outDT = GetImpSDataTableStructure();
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    DataRow drout = outDT.NewRow();
                    drout["Invoice_Number"] = row["Imps001"].ConvertToString();
                    drout["Invoice_Date"] = row["Imps002"].FormatDateString("dd-MM-yyyy");
                    drout["Invoice_Value"] = row["Imps003"];
                    drout["Place_Of_Supply"] = row["Imps004"].ConvertToString();
                    drout["Rate"] = row["Imps005"];
                    drout["Taxable_Value"] = row["Imps006"];
                    drout["IGST_Amount"] = row["Imps007"];
                    drout["Cess_Amount"] = row["Imps008"];
                    drout["Action"] = "Add";
                    outDT.Rows.Add(drout);
                }
            }
            return outDT;
        }

        /// <summary>
        /// Renames and fills the caller's table, returning the same instance. Place of supply goes
        /// through Utilities.GetStateCode and Action is left unset. A null structDt throws at the
        /// rename.
        /// </summary>
        public DataTable GetJsonData(DataTable dt, DataTable structDt)
        {
            structDt.TableName = "imps";
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    DataRow drout = structDt.NewRow();
                    drout["Invoice_Number"] = row["Imps001"].ConvertToString();
                    drout["Invoice_Date"] = row["Imps002"].FormatDateString("dd-MM-yyyy");
                    drout["Invoice_Value"] = row["Imps003"];
                    drout["Place_Of_Supply"] = Utilities.GetStateCode(row["Imps004"].ConvertToString());
                    drout["Rate"] = row["Imps005"];
                    drout["Taxable_Value"] = row["Imps006"];
                    drout["IGST_Amount"] = row["Imps007"];
                    drout["Cess_Amount"] = row["Imps008"];
                    structDt.Rows.Add(drout);
                }
            }
            return structDt;
        }

        /// <summary>
        /// Returns one Imp per distinct Invoice_Number, taking header fields from the group's first
        /// row and adding one item per row. For example, rows X, X, Y give two Imp objects holding
        /// two and one items. Unlike the B2bur model, there is no wrapper and items carry no
        /// number. An empty table gives an empty list, and a null table throws.
        /// </summary>
        public List<Imp> GetModel(DataTable dt)
        {
            List<Imp> lstImps = new List<Imp>();
            List<string> listInvoiceNumbers = new List<string>();
            listInvoiceNumbers = dt.AsEnumerable().Select(s => s.Field<string>("Invoice_Number")).Distinct().ToList();
            if (listInvoiceNumbers.Count > 0)
            {
                foreach (string invoiceNumber in listInvoiceNumbers)
                {
                    var rows = dt.AsEnumerable().Where(r => r.Field<string>("Invoice_Number") == invoiceNumber);
                    DataTable filteredTable = rows.Any() ? rows.CopyToDataTable() : null;
                    Imp imps = new Imp();
                    if (filteredTable != null && filteredTable.Rows.Count > 0)
                    {
                        imps.inum = Convert.ToString(filteredTable.Rows[0]["Invoice_Number"]);
                        imps.idt = Convert.ToString(filteredTable.Rows[0]["Invoice_Date"]);
                        // Invoice value and rate use Convert.ToDecimal, which throws on DBNull.
                        // The taxable value and tax amounts go through ConvertToDecimal instead.
                        imps.val = Convert.ToDecimal(filteredTable.Rows[0]["Invoice_Value"]);
                        imps.pos = Convert.ToString(filteredTable.Rows[0]["Place_Of_Supply"]);

                        imps.itms = new List<ImpItm>();
                        for (int i = 0; i < filteredTable.Rows.Count; i++)
                        {
                            ImpItm impItm = new ImpItm();
                            // Empty taxable value, IGST and cess cells become 0.
                            impItm.txval = filteredTable.Rows[i]["Taxable_Value"].ConvertToDecimal();
                            impItm.rt = Convert.ToDecimal(filteredTable.Rows[i]["Rate"]);
                            impItm.iamt = filteredTable.Rows[i]["IGST_Amount"].ConvertToDecimal();
                            impItm.csamt = filteredTable.Rows[i]["Cess_Amount"].ConvertToDecimal();
                            imps.itms.Add(impItm);
                        }
                        lstImps.Add(imps);
                    }
                }
            }
            return lstImps;
        }

        /// <summary>
        /// Writes one row per item and repeats the invoice header on each. The place of supply is
        /// expanded with Utilities.GetStateNameWithCode, and the flag is copied into Action. A null
        /// list, or an exception such as one from a null itms list, returns null after logging.
        /// </summary>
        public DataTable GetDataTableFromJson(List<Imp> jmodelImpS)
        {
            DataTable dt = null;
            try
            {
                if (jmodelImpS != null)
                {
                    dt = GetImpSDataTableStructure();

                    foreach (Imp jmodel in jmodelImpS)
                    {
                        foreach (ImpItm itemsJson in jmodel.itms)
                        {
                            DataRow dr = dt.NewRow();

                            dr["Invoice_Number"] = jmodel.inum;
                            dr["Invoice_Date"] = jmodel.idt;
                            dr["Invoice_Value"] = jmodel.val;
                            dr["Place_Of_Supply"] = Utilities.GetStateNameWithCode(jmodel.pos);
                            dr["Rate"] = itemsJson.rt;
                            dr["Taxable_Value"] = itemsJson.txval;
                            dr["IGST_Amount"] = itemsJson.iamt;
                            dr["Cess_Amount"] = itemsJson.csamt;
                            dr["Action"] = jmodel.flag;
                            dt.Rows.Add(dr);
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

        /// <summary>
        /// Builds the nine-column "imps" table shared by GetExcelData and GetDataTableFromJson.
        /// Invoice value, rate and amounts are decimal, and the rest are strings.
        /// </summary>
        private DataTable GetImpSDataTableStructure()
        {
            DataTable dt = new DataTable
            {
                TableName = "imps",
                Columns =
                {
                    { "Invoice_Number" , typeof(string)},
                    { "Invoice_Date" , typeof(string)},
                    { "Invoice_Value" , typeof(decimal)},
                    { "Place_Of_Supply" , typeof(string)},
                    { "Rate" , typeof(decimal)},
                    { "Taxable_Value" , typeof(decimal)},
                    { "IGST_Amount" , typeof(decimal)},
                    { "Cess_Amount" , typeof(decimal)},
                    { "Action", typeof(string) }
                }
            };
            return dt;
        }
    }

    public class Imp
    {
        public string inum { get; set; }
        public string idt { get; set; }
        public decimal val { get; set; }
        public string pos { get; set; }
        public List<ImpItm> itms { get; set; }
        /// <summary>
        /// Defaults to "A", which GetDataTableFromJson writes to Action when the model leaves it
        /// unset.
        /// </summary>
        public string flag { get; set; } = "A";
    }

    /// <summary>
    /// The properties are non-nullable decimals, so a new item has every amount at 0 until it is
    /// set.
    /// </summary>
    public class ImpItm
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
}
