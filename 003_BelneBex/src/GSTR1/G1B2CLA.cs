/*
 * Moves B2CLA rows between source rows with B2cla002–B2cla014 columns, a DataTable with named
 * columns, and the B2CLA object list. GetExcelDataNew and GetJsonDataNew copy source rows into a
 * named-column table and check each row with isEmptyField. That check adds missing-field text to
 * the shared errString and ends the copy at the first incomplete row. GetModel groups such a table
 * into B2CLA objects, and GetDataTableFromJson flattens objects back into one row per item.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using BelneBex.Class;

namespace BelneBex.GSTR1
{
    class G1B2CLA
    {
        /// <summary>
        /// Collects mandatory-field messages across isEmptyField calls. Only GetExcelDataNew clears
        /// it, so messages from GetJsonDataNew add to any text already there.
        /// </summary>
        public string errString = "";
        /// <summary>
        /// Builds a fresh table from GetB2CLADataTableStructure, so the IGST, CGST and SGST source
        /// columns are not copied. Dates use the dd-MMM-yyyy pattern, and Sale_from_Bonded_WH is N
        /// on every row.
        /// </summary>
        public DataTable GetExcelDataNew(DataTable dtAll)
        {
            errString = "";
            DataTable dataTable = GetB2CLADataTableStructure();
            foreach(DataRow drRow in dtAll.Rows)
            {
                DataRow drNew = dataTable.NewRow();

                drNew["Original_Invoice_Number"] = drRow["B2cla002"].ConvertToString();
                drNew["Original_Invoice_Date"] = drRow["B2cla003"].FormatDateString("dd-MMM-yyyy");
                drNew["Original_Place_Of_Supply"] = drRow["B2cla004"].ConvertToString();
                drNew["Revised_Invoice_Number"] = drRow["B2cla005"].ConvertToString();
                drNew["Revised_Invoice_Date"] = drRow["B2cla006"].FormatDateString("dd-MMM-yyyy");
                drNew["Invoice_Value"] = drRow["B2cla007"];
                drNew["Rate"] = drRow["B2cla008"];
                drNew["Taxable_Value"] = drRow["B2cla009"];
                drNew["Cess_Amount"] = drRow["B2cla013"];
                drNew["ECommerceGSTN"] = drRow["B2cla014"].ConvertToString();
                drNew["Sale_from_Bonded_WH"] = "N";

                // The row is checked before it is added, so an incomplete row is left out and the
                // loop ends there. With rows A, B (blank revised date) and C, only A is returned,
                // and errString names the field missing in B.
                if (isEmptyField(drNew) == true) break;

                dataTable.Rows.Add(drNew);
            }
            return dataTable;
        }

        /// <summary>
        /// Writes into the caller's table, which must already define IGST_Amount, CGST_Amount and
        /// SGST_Amount. GetB2CLADataTableStructure does not define them, and the DataRow indexer
        /// throws for an unknown column name.
        /// </summary>
        public DataTable GetJsonDataNew(DataTable _b2claData,DataTable dtAll)
        {
            _b2claData.TableName = "b2cla";
            foreach (DataRow drRow in dtAll.Rows)
            {
                DataRow drNew = _b2claData.NewRow();
                drNew["Original_Invoice_Number"] = drRow["B2cla002"].ConvertToString();
                // Dates here use the dd-MM-yyyy pattern, and the place of supply goes through
                // GetStateCodeFromString. These are the values GetModel copies into the objects.
                drNew["Original_Invoice_Date"] = drRow["B2cla003"].FormatDateString("dd-MM-yyyy");
                drNew["Original_Place_Of_Supply"] = drRow["B2cla004"].GetStateCodeFromString();
                drNew["Revised_Invoice_Number"] = drRow["B2cla005"].ConvertToString();
                drNew["Revised_Invoice_Date"] = drRow["B2cla006"].FormatDateString("dd-MM-yyyy");
                drNew["Invoice_Value"] = drRow["B2cla007"];
                drNew["Rate"] = drRow["B2cla008"];
                drNew["Taxable_Value"] = drRow["B2cla009"];
                drNew["IGST_Amount"] = drRow["B2cla010"];
                drNew["CGST_Amount"] = drRow["B2cla011"];
                drNew["SGST_Amount"] = drRow["B2cla012"];
                drNew["Cess_Amount"] = drRow["B2cla013"];
                drNew["ECommerceGSTN"] = drRow["B2cla014"].ConvertToString();

                if (isEmptyField(drNew) == true) break;

                _b2claData.Rows.Add(drNew);
            }
            return _b2claData;
        }

        /// <summary>
        /// Expects the column set GetJsonDataNew fills, since IGST_Amount is read for every item.
        /// It builds one B2CLA per distinct Original_Place_Of_Supply, with one invoice per distinct
        /// Revised_Invoice_Number under that place.
        /// </summary>
        public List<B2CLA> GetModel(DataTable dt)
        {
            List<B2CLA> b2cLA = new List<B2CLA>();
            foreach (string pos in dt.AsEnumerable().Select(s => s.Field<string>("Original_Place_Of_Supply")).Distinct().ToList())
            {
                List<B2CLAInvoice> invoices = new List<B2CLAInvoice>();
                foreach (string invoiceNumber in dt.AsEnumerable().Where(r => r.Field<string>("Original_Place_Of_Supply") == pos).Select(s => s.Field<string>("Revised_Invoice_Number")).Distinct().ToList())
                {
                    // Item rows are selected by revised invoice number alone. Rows with that
                    // number under another place of supply are therefore gathered into this
                    // invoice too.
                    var invoice = dt.AsEnumerable().Where(r => r.Field<string>("Revised_Invoice_Number") == invoiceNumber);
                    var dtInvoice = (invoice.Any()) ? invoice.CopyToDataTable() : null;
                    B2CLAInvoice b2clainv = new B2CLAInvoice();
                    if (dtInvoice != null && dtInvoice.Rows.Count > 0)
                    {
                        // Header values come from the first matching row only. Later rows of the
                        // same invoice add items, but their header columns are not read.
                        b2clainv.oinum = Convert.ToString(dtInvoice.Rows[0]["Original_Invoice_Number"]);
                        b2clainv.oidt = Convert.ToString(dtInvoice.Rows[0]["Original_Invoice_Date"]);
                        b2clainv.inum = Convert.ToString(dtInvoice.Rows[0]["Revised_Invoice_Number"]);
                        b2clainv.idt = Convert.ToString(dtInvoice.Rows[0]["Revised_Invoice_Date"]);
                        b2clainv.val = Convert.ToDouble(dtInvoice.Rows[0]["Invoice_Value"]);
                        b2clainv.etin = (string.IsNullOrEmpty(Convert.ToString(dtInvoice.Rows[0]["ECommerceGSTN"]))) ? null : Convert.ToString(dtInvoice.Rows[0]["ECommerceGSTN"]);
                        b2clainv.itms = new List<B2CLAItem>();

                        // Each row becomes one item numbered from 1, so an invoice with three rows
                        // gives items 1, 2 and 3 in table order.
                        for (int i = 0; i < dtInvoice.Rows.Count; i++)
                        {
                            B2CLAItemDetail b2claitmdetail = new B2CLAItemDetail();
                            b2claitmdetail.csamt = Convert.ToDecimal(dtInvoice.Rows[i]["Cess_Amount"]);
                            b2claitmdetail.txval = Convert.ToDecimal(dtInvoice.Rows[i]["Taxable_Value"]);
                            b2claitmdetail.rt = Convert.ToDecimal(dtInvoice.Rows[i]["Rate"]);
                            b2claitmdetail.iamt = Convert.ToDecimal(dtInvoice.Rows[i]["IGST_Amount"]);

                            B2CLAItem b2claitm = new B2CLAItem() { num = i + 1, itm_det = b2claitmdetail };
                            b2clainv.itms.Add(b2claitm);
                        }

                        invoices.Add(b2clainv);
                    }
                }
                // An empty input table has no places at all, so it yields an empty list.
                if (invoices.Count > 0)
                {
                    b2cLA.Add(new B2CLA { pos = pos, inv = invoices });
                }
            }
            return b2cLA;
        }
        
        /// <summary>
        /// Returns null when the list is null or when any step throws, for instance a null inv or
        /// itms list. The exception is logged through GlobalClass.WriteLog. Otherwise each item
        /// becomes one row that repeats its invoice's header values.
        /// </summary>
        public DataTable GetDataTableFromJson(List<B2CLA> jmodelB2CLA)
        {
            DataTable dt = null;
            try
            {
                if (jmodelB2CLA != null)
                {
                    dt = GetB2CLADataTableStructure();
                    foreach (B2CLA b2cla in jmodelB2CLA)
                    {
                        foreach (B2CLAInvoice b2clainv in b2cla.inv)
                        {
                            foreach (B2CLAItem b2claitm in b2clainv.itms)
                            {
                                DataRow dr = dt.NewRow();
                                dr["Original_Invoice_Number"] = b2clainv.oinum;
                                dr["Original_Invoice_Date"] = b2clainv.oidt;
                                dr["Original_Place_Of_Supply"] = Utilities.GetStateNameWithCode(b2cla.pos);
                                dr["Revised_Invoice_Number"] = b2clainv.inum;
                                dr["Revised_Invoice_Date"] = b2clainv.idt;
                                dr["Invoice_Value"] = (object)b2clainv.val ?? DBNull.Value;
                                dr["ECommerceGSTN"] = b2clainv.etin;
                                dr["Rate"] = b2claitm.itm_det.rt;
                                dr["Taxable_Value"] = b2claitm.itm_det.txval;
                                dr["Cess_Amount"] = b2claitm.itm_det.csamt;

                                dt.Rows.Add(dr);
                            }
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
        /// Defines the column layout used by GetExcelDataNew and GetDataTableFromJson. Amounts are
        /// typed decimal, while invoice numbers and dates are string, so dates are kept as
        /// formatted text.
        /// </summary>
        private DataTable GetB2CLADataTableStructure()
        {
            System.Data.DataTable dataTable = new System.Data.DataTable()
            {
                TableName = "b2cla",
                Columns =
                {
                        { "Original_Invoice_Number", typeof(string) },
                        { "Original_Invoice_Date", typeof(string) },
                        { "Original_Place_Of_Supply", typeof(string) },
                        { "Revised_Invoice_Number", typeof(string) },
                        { "Revised_Invoice_Date", typeof(string) },
                        { "Invoice_Value", typeof(decimal) },
                        { "Applicable_Percent_of_TaxRate", typeof(decimal) },
                        { "Rate", typeof(decimal) },
                        { "Taxable_Value", typeof(decimal) },
                        { "Cess_Amount", typeof(decimal) },
                        { "ECommerceGSTN", typeof(string) },
                        { "Sale_from_Bonded_WH", typeof(string) }
                }
            };

            return dataTable;
        }

        /// <summary>
        /// Checks the five mandatory columns, treating null, empty and whitespace-only text as
        /// missing. Returns true when any of them is missing.
        /// </summary>
        public bool isEmptyField(System.Data.DataRow dr)
        {
            string missingFields = "";
            
            if (string.IsNullOrWhiteSpace(dr["Original_Invoice_Number"].ToString()))
            {
                missingFields = "Original Invoice Number";
            }
            if (string.IsNullOrWhiteSpace(dr["Original_Invoice_Date"].ToString()))
            {
                // Names are joined with commas. With the original number and revised date blank,
                // missingFields becomes "Original Invoice Number, Revised Invoice date".
                missingFields = (string.IsNullOrWhiteSpace(missingFields))?"Original Invoice date":missingFields+(", Original Invoice date");
            }
            if (string.IsNullOrWhiteSpace(dr["Original_Place_Of_Supply"].ToString()))
            {
                missingFields = (string.IsNullOrWhiteSpace(missingFields)) ? "Original Place Of Supply" : missingFields + (", Original Place Of Supply");
            }
            if (string.IsNullOrWhiteSpace(dr["Revised_Invoice_Number"].ToString()))
            {
                missingFields = (string.IsNullOrWhiteSpace(missingFields)) ? "Revised Invoice Number" : missingFields + (", Revised Invoice Number");
            }
            if (string.IsNullOrWhiteSpace(dr["Revised_Invoice_Date"].ToString()))
            {
                missingFields = (string.IsNullOrWhiteSpace(missingFields)) ? "Revised Invoice date" : missingFields + (", Revised Invoice date");
            }

            if (string.IsNullOrWhiteSpace(missingFields)) return false;
            else
            {
                // The first failure starts errString with the Check B2CLA Section prefix. Later
                // failures append only their field names after a comma.
                if (string.IsNullOrWhiteSpace(errString))
                    errString = "Check B2CLA Section ->  Mandatory field list : " + missingFields;
                else
                    errString = errString + ", " + missingFields;
                return true;
            }
        }
    }
}
