/*
 * Moves B2CSA rows between source rows with B2csa002–B2csa014 columns, a DataTable with named
 * columns, and the B2CSA object list. GetExcelDataNew and GetJsonDataNew copy source rows into a
 * named-column table and check each row with isEmptyField. That check adds missing-field text to
 * the shared errString and ends the copy at the first incomplete row. GetModel makes one B2CSA per
 * distinct combination of month, places, flag, type and e-commerce GSTIN, and decides which tax
 * amounts stay null. GetDataTableFromJson flattens objects back into one row per item.
 */
using System;
using System.Globalization;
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
    class G1B2CSA
    {
        /// <summary>
        /// Collects mandatory-field messages. Nothing in this class clears it, so text from earlier
        /// calls on the same instance stays.
        /// </summary>
        public string errString = "";
        /// <summary>
        /// Builds a fresh table from GetB2CSADataTableStructure. The month text is upper-cased, and
        /// the IGST, CGST, SGST and flag source columns are not copied.
        /// </summary>
        public DataTable GetExcelDataNew(DataTable dtAll)
        {
            DataTable dataTable = GetB2CSADataTableStructure();
            foreach (DataRow drRow in dtAll.Rows)
            {
                DataRow drNew = dataTable.NewRow();

                drNew["Financial_Year"] = drRow["B2csa002"].ConvertToString();
                drNew["Original_Month"] = drRow["B2csa003"].ConvertToString().ToUpper();
                drNew["Revised_Place_Of_Supply"] = drRow["B2csa005"].ConvertToString();
                drNew["B2cs_Type"] = drRow["B2csa006"].ConvertToString();
                drNew["Rate"] = drRow["B2csa007"];
                drNew["Taxable_Value"] = drRow["B2csa008"];
                drNew["Cess_Amount"] = drRow["B2csa012"];
                drNew["ECommerceGSTN"] = drRow["B2csa013"].ConvertToString();

                // A row missing a mandatory field is not added and ends the loop, so every later
                // row is dropped as well.
                if (isEmptyField(drNew) == true) break;

                dataTable.Rows.Add(drNew);
            }
            return dataTable;
        }

        /// <summary>
        /// Writes into the caller's table, which must already define IGST_Amount, CGST_Amount,
        /// SGST_Amount and Inter_Intra_Flag. GetB2CSADataTableStructure does not define them, and
        /// the DataRow indexer throws for an unknown column. GetModel later compares the state code
        /// stored here with the first two gstin characters.
        /// </summary>
        public DataTable GetJsonDataNew(DataTable _b2csaData, DataTable dtAll)
        {
            _b2csaData.TableName = "b2csa";
            foreach (DataRow drRow in dtAll.Rows)
            {
                DataRow drNew = _b2csaData.NewRow();
                drNew["Financial_Year"] = drRow["B2csa002"].ConvertToString();
                drNew["Original_Month"] = drRow["B2csa003"].ConvertToString();
                drNew["Revised_Place_Of_Supply"] = drRow["B2csa005"].GetStateCodeFromString();
                drNew["B2cs_Type"] = drRow["B2csa006"].ConvertToString();
                drNew["Rate"] = drRow["B2csa007"];
                drNew["Taxable_Value"] = drRow["B2csa008"];
                drNew["IGST_Amount"] = drRow["B2csa009"];
                drNew["CGST_Amount"] = drRow["B2csa010"];
                drNew["SGST_Amount"] = drRow["B2csa011"];
                drNew["Cess_Amount"] = drRow["B2csa012"];
                drNew["ECommerceGSTN"] = drRow["B2csa013"].ConvertToString();
                drNew["Inter_Intra_Flag"] = drRow["B2csa014"].ConvertToString();

                if (isEmptyField(drNew) == true) break;

                _b2csaData.Rows.Add(drNew);
            }
            return _b2csaData;
        }

        /// <summary>
        /// Also needs an Original_Place_Of_Supply column, which neither copy method fills. gstin
        /// must have at least two characters whenever a zero-rate item is met, or Substring throws.
        /// </summary>
        public List<B2CSA> GetModel(DataTable dt, string gstin)
        {
            List<B2CSA> b2csa = new List<B2CSA>();
            List<string> originalPOSs = new List<string>();
            // Only these flag and type values are iterated. A row with another Inter_Intra_Flag or
            // B2cs_Type, or a differently cased one, matches no combination and is left out.
            List<string> types = new List<string>() { "I", "S" };
            List<string> etypes = new List<string>() { "E", "OE" };
            List<string> etins = new List<string>();
            List<string> newPOSs = new List<string>();

            // Distinct lists include null when a column has empty cells. The string == test below
            // makes null match null, so such rows still group together.
            List<string> originalMonths = dt.AsEnumerable().Select(s => s.Field<string>("Original_Month")).Distinct().ToList();
            originalPOSs = dt.AsEnumerable().Select(s => s.Field<string>("Original_Place_Of_Supply")).Distinct().ToList();
            etins = dt.AsEnumerable().Select(s => s.Field<string>("ECommerceGSTN")).Distinct().ToList();
            newPOSs = dt.AsEnumerable().Select(s => s.Field<string>("Revised_Place_Of_Supply")).Distinct().ToList();
            // Every combination of the six lists is tested, and only combinations with matching
            // rows produce a B2CSA. Two months, one original place, one GSTIN and two new places
            // give 2×1×2×2×1×2 = 16 filters.
            foreach (string originalMonth in originalMonths)
            {
                foreach (string originalPOS in originalPOSs)
                {
                    foreach (string supplyType in types)
                    {
                        foreach (string type in etypes)
                        {
                            foreach (string etin in etins)
                            {
                                foreach (string pos in newPOSs)
                                {
                                    DataTable dtB2CSA = null;

                                    var drB2CSAs = dt.AsEnumerable().Where(r => r.Field<string>("Original_Month") == originalMonth)
                                                .Where(r => r.Field<string>("Original_Place_Of_Supply") == originalPOS)
                                                .Where(r => r.Field<string>("Inter_Intra_Flag") == supplyType)
                                                .Where(r => r.Field<string>("B2cs_Type") == type)
                                                .Where(r => r.Field<string>("ECommerceGSTN") == etin)
                                                .Where(r => r.Field<string>("Revised_Place_Of_Supply") == pos);

                                    if (drB2CSAs.Any())
                                    {
                                        dtB2CSA = drB2CSAs.CopyToDataTable();
                                    }

                                    B2CSA b2csaitem = new B2CSA();

                                    if (dtB2CSA != null && dtB2CSA.Rows.Count > 0)
                                    {
                                        // Months 1 to 3 take the second part of the split year,
                                        // and later months take the first. So omn 2 gives 02
                                        // followed by _year[1], and omn 7 gives 07 followed by
                                        // _year[0].
                                        int omn = Convert.ToString(dtB2CSA.Rows[0]["Original_Month"]).GetMonthNumber();
                                        string[] _year=Convert.ToString(dtB2CSA.Rows[0]["Financial_Year"]).GetSeprateYear();

                                        b2csaitem.omon = omn.ToString("d2") + ((omn < 4) ? _year[1] : _year[0]);
                                        // Header values come from the first row of the group.
                                        // Financial_Year is not a grouping key, so grouped rows
                                        // with different years all get the first row's year.
                                        b2csaitem.sply_ty = (Convert.ToString(dtB2CSA.Rows[0]["Inter_Intra_Flag"]).Equals("S", StringComparison.OrdinalIgnoreCase)) ? B2CSSupplyType.INTRA : B2CSSupplyType.INTER;
                                        // Enum.Parse is case-sensitive and throws
                                        // ArgumentException when the text is not a B2CSType member
                                        // name.
                                        b2csaitem.typ = (B2CSType)Enum.Parse(typeof(B2CSType), Convert.ToString(dtB2CSA.Rows[0]["B2cs_Type"]));
                                        b2csaitem.etin = Convert.ToString(dtB2CSA.Rows[0]["ECommerceGSTN"]);
                                        b2csaitem.pos = Convert.ToString(dtB2CSA.Rows[0]["Revised_Place_Of_Supply"]);
                                        b2csaitem.itms = new List<B2CSAItem>();
                                        for (int i = 0; i < dtB2CSA.Rows.Count; i++)
                                        {
                                            B2CSAItem b2csaitmdetail = new B2CSAItem();
                                            b2csaitmdetail.csamt = Convert.ToDecimal(dtB2CSA.Rows[i]["Cess_Amount"]);
                                            b2csaitmdetail.txval = Convert.ToDecimal(dtB2CSA.Rows[i]["Taxable_Value"]);
                                            b2csaitmdetail.rt = Convert.ToDecimal(dtB2CSA.Rows[i]["Rate"]);
                                            b2csaitmdetail.samt = Convert.ToDecimal(dtB2CSA.Rows[i]["SGST_Amount"]);
                                            b2csaitmdetail.camt = Convert.ToDecimal(dtB2CSA.Rows[i]["CGST_Amount"]);
                                            b2csaitmdetail.iamt = Convert.ToDecimal(dtB2CSA.Rows[i]["IGST_Amount"]);


                                            // A one-character place code gets a leading zero, so 7
                                            // becomes 07 before the gstin comparison. The check
                                            // runs for every item but changes pos only once.
                                            if (b2csaitem.pos.Trim().Length == 1)
                                            {
                                                b2csaitem.pos = "0" + b2csaitem.pos;
                                            }
                                            // For a zero rate, the choice follows the place,
                                            // whatever the source amounts were. When the first two
                                            // gstin characters equal pos, CGST and SGST become 0
                                            // and IGST null. Otherwise IGST becomes 0 and CGST and
                                            // SGST null.
                                            if (b2csaitmdetail.rt == 0)
                                            {
                                                if(gstin.Substring(0, 2).Equals(b2csaitem.pos))
                                                {
                                                    b2csaitmdetail.camt = 0;
                                                    b2csaitmdetail.samt = 0;
                                                    b2csaitmdetail.iamt = null;
                                                }
                                                else
                                                {
                                                    b2csaitmdetail.iamt = 0;
                                                    b2csaitmdetail.camt = null;
                                                    b2csaitmdetail.samt = null;
                                                }
                                            }
                                            else
                                            {
                                                // For a non-zero rate, a positive IGST keeps IGST
                                                // and drops CGST and SGST. Otherwise IGST is
                                                // dropped, so rate 18 with IGST 0, CGST 9 and SGST 9
                                                // ends with iamt null.
                                                if (b2csaitmdetail.iamt > 0)
                                                {
                                                    b2csaitmdetail.camt = null;
                                                    b2csaitmdetail.samt = null;
                                                }
                                                else
                                                {
                                                    b2csaitmdetail.iamt = null;
                                                }
                                            }

                                            b2csaitem.itms.Add(b2csaitmdetail);
                                        }

                                        b2csa.Add(b2csaitem);
                                    }

                                }

                            }
                        }
                    }
                }
            }
            return b2csa;
        }
        /// <summary>
        /// Returns null for a null list or after any exception, such as a null itms list; the
        /// exception is logged. Adds the three tax columns that the shared layout lacks, then
        /// writes one row per item.
        /// </summary>
        public DataTable GetDataTableFromJson(List<B2CSA> jmodelB2CSA)
        {
            DataTable dt = null;
            try
            {
                if (jmodelB2CSA != null)
                {

                    dt = GetB2CSADataTableStructure();
                    dt.Columns.Add("IGST_Amount", typeof(decimal));
                    dt.Columns.Add("CGST_Amount", typeof(decimal));
                    dt.Columns.Add("SGST_Amount", typeof(decimal));
                    foreach (B2CSA b2csa in jmodelB2CSA)
                    {
                        foreach (B2CSAItem b2csaitm in b2csa.itms)
                        {
                            DataRow dr = dt.NewRow();
                            // An empty omon yields month 13, which GetMonthName turns into an
                            // empty name on a 12-month calendar, and an empty year. Otherwise the
                            // first two characters are the month, so 03 followed by year text Y
                            // gives month 3 and Financial_Year Y.
                            var month = string.IsNullOrEmpty(b2csa.omon) ? 13 : Convert.ToInt32(b2csa.omon.Substring(0, 2));
                            dr["Financial_Year"] = string.IsNullOrEmpty(b2csa.omon) ? "" : b2csa.omon.Substring(2);
                            // The name comes from the current culture, so the same month is
                            // spelled differently on machines with different culture settings.
                            dr["Original_Month"] = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(month);
                            dr["Revised_Place_Of_Supply"] = Utilities.GetStateNameWithCode(b2csa.pos);
                            dr["B2cs_Type"] = b2csa.typ;
                            dr["ECommerceGSTN"] = b2csa.etin;
                            dr["Rate"] = b2csaitm.rt;
                            dr["Taxable_Value"] = b2csaitm.txval;
                            dr["Cess_Amount"] = b2csaitm.csamt;

                            // Tax cells are written only for amounts that have a value, leaving
                            // DBNull where an amount is null.
                            if (b2csaitm.iamt.HasValue)
                            {
                                dr["IGST_Amount"] = b2csaitm.iamt;
                            }
                            if (b2csaitm.camt.HasValue)
                            {
                                dr["CGST_Amount"] = b2csaitm.camt;
                            }
                            if (b2csaitm.samt.HasValue)
                            {
                                dr["SGST_Amount"] = b2csaitm.samt;
                            }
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
        /// Defines the shared layout for GetExcelDataNew and GetDataTableFromJson. It has no IGST,
        /// CGST, SGST, flag or original place columns.
        /// </summary>
        private DataTable GetB2CSADataTableStructure()
        {
            System.Data.DataTable dataTable = new System.Data.DataTable()
            {
                TableName = "b2csa",
                Columns =
                {
                        { "Financial_Year", typeof(string) },
                        { "Original_Month", typeof(string) },
                        { "Revised_Place_Of_Supply", typeof(string) },
                        { "B2cs_Type", typeof(string) },
                        { "Applicable_Percent_of_TaxRate", typeof(decimal) },
                        { "Rate", typeof(decimal) },
                        { "Taxable_Value", typeof(decimal) },
                        { "Cess_Amount", typeof(decimal) },
                        { "ECommerceGSTN", typeof(string) }
                }
            };
            return dataTable;
        }
        /// <summary>
        /// Returns true when Financial_Year, Original_Month, Revised_Place_Of_Supply or B2cs_Type
        /// is null, empty or whitespace. Missing names are joined with commas, and the revised
        /// place is reported as Place Of Supply.
        /// </summary>
        public bool isEmptyField(System.Data.DataRow dr)
        {
            string missingFields = "";

            if (string.IsNullOrWhiteSpace(dr["Financial_Year"].ToString()))
            {
                missingFields = "Financial Year";
            }
            if (string.IsNullOrWhiteSpace(dr["Original_Month"].ToString()))
            {
                missingFields = (string.IsNullOrWhiteSpace(missingFields)) ? "Original Month" : missingFields + (", Original Month");
            }
            if (string.IsNullOrWhiteSpace(dr["Revised_Place_Of_Supply"].ToString()))
            {
                missingFields = (string.IsNullOrWhiteSpace(missingFields)) ? "Place Of Supply" : missingFields + (", Place Of Supply");
            }
            if (string.IsNullOrWhiteSpace(dr["B2cs_Type"].ToString()))
            {
                missingFields = (string.IsNullOrWhiteSpace(missingFields)) ? "Type" : missingFields + (", Type");
            }

            if (string.IsNullOrWhiteSpace(missingFields)) return false;
            else
            {
                // The first failure starts errString with the Check B2CSA Section prefix. Later
                // ones append their field names after a comma, building one combined message.
                if (string.IsNullOrWhiteSpace(errString))
                    errString = "Check B2CSA Section ->  Mandatory field list : " + missingFields;
                else
                    errString = errString + ", " + missingFields;
                return true;
            }
        }
    }
}
