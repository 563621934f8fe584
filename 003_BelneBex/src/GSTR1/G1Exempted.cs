/*
 * Turns transaction rows into a summary of up to four rows of nil-rated, exempted and non-GST
 * supply values, and converts that summary between a DataTable and the NIL/NilDetial model that
 * Json.NET serializes. GetExcelData sums raw transaction columns, while GetExcelDataNew and
 * GetJsonDataNew copy rows whose amounts are already in the Exemp001 to Exemp004 columns. Every
 * table here uses the column layout from GetExempDataStructure, and each method that builds rows
 * drops those whose three amounts are all zero. GetModel maps a summary table to NIL with
 * GetCodeFromString, and GetDataTableFromJson goes back with GetStringFromCode, so the label text
 * and supply-type codes must stay in step between those two methods.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BelneBex.Class;
using Newtonsoft.Json.Converters;

namespace BelneBex.GSTR1
{
    internal class G1Exempted
    {
        public string errString = "";

        /// <summary>
        /// Builds the summary by filtering dtAll twelve times, once for each mix of amount column,
        /// T52F46 value and T52F45 test, and summing T52F13 plus T52F26 over the matching rows.
        /// Field&lt;decimal&gt; throws if either amount cell is DBNull, so every row that passes a
        /// filter needs both values.
        /// </summary>
        public DataTable GetExcelData(DataTable dtAll)
        {
            DataTable _Detail1 = GetExempDataStructure();

            // Val1 to Val4 feed Nil_Value and select on M13GM13F03 == "N". Within each group of
            // four the order is T52F46 "I" with T52F45 "R" or "C", then "S" with "R" or "C", then
            // "I" without, then "S" without, matching the four row labels below. A null T52F45 is
            // neither "R" nor "C", so such rows land in the unregistered buckets.
            decimal Val1 = dtAll.AsEnumerable().Where((DataRow m) => m.Field<string>("M13GM13F03") == "N" && m.Field<string>("T52F46") == "I" && (m.Field<string>("T52F45") == "R" || m.Field<string>("T52F45") == "C")).Sum((DataRow m) => m.Field<decimal>("T52F13") + m.Field<decimal>("T52F26"));

            decimal Val2 = dtAll.AsEnumerable().Where((DataRow m) => m.Field<string>("M13GM13F03") == "N" && m.Field<string>("T52F46") == "S" && (m.Field<string>("T52F45") == "R" || m.Field<string>("T52F45") == "C")).Sum((DataRow m) => m.Field<decimal>("T52F13") + m.Field<decimal>("T52F26"));

            decimal Val3 = dtAll.AsEnumerable().Where((DataRow m) => m.Field<string>("M13GM13F03") == "N" && m.Field<string>("T52F46") == "I" && (m.Field<string>("T52F45") != "R" && m.Field<string>("T52F45") != "C")).Sum((DataRow m) => m.Field<decimal>("T52F13") + m.Field<decimal>("T52F26"));

            decimal Val4 = dtAll.AsEnumerable().Where((DataRow m) => m.Field<string>("M13GM13F03") == "N" && m.Field<string>("T52F46") == "S" && (m.Field<string>("T52F45") != "R" && m.Field<string>("T52F45") != "C")).Sum((DataRow m) => m.Field<decimal>("T52F13") + m.Field<decimal>("T52F26"));

            // Val5 to Val8 feed Exempted_Value and select on T52F06 == "E", in the same four-way
            // order as above.
            decimal Val5 = dtAll.AsEnumerable().Where((DataRow m) => m.Field<string>("T52F06") == "E" && m.Field<string>("T52F46") == "I" && (m.Field<string>("T52F45") == "R" || m.Field<string>("T52F45") == "C")).Sum((DataRow m) => m.Field<decimal>("T52F13") + m.Field<decimal>("T52F26"));

            decimal Val6 = dtAll.AsEnumerable().Where((DataRow m) => m.Field<string>("T52F06") == "E" && m.Field<string>("T52F46") == "S" && (m.Field<string>("T52F45") == "R" || m.Field<string>("T52F45") == "C")).Sum((DataRow m) => m.Field<decimal>("T52F13") + m.Field<decimal>("T52F26"));

            decimal Val7 = dtAll.AsEnumerable().Where((DataRow m) => m.Field<string>("T52F06") == "E" && m.Field<string>("T52F46") == "I" && (m.Field<string>("T52F45") != "R" && m.Field<string>("T52F45") != "C")).Sum((DataRow m) => m.Field<decimal>("T52F13") + m.Field<decimal>("T52F26"));

            decimal Val8 = dtAll.AsEnumerable().Where((DataRow m) => m.Field<string>("T52F06") == "E" && m.Field<string>("T52F46") == "S" && (m.Field<string>("T52F45") != "R" && m.Field<string>("T52F45") != "C")).Sum((DataRow m) => m.Field<decimal>("T52F13") + m.Field<decimal>("T52F26"));

            // Val9 to Val12 feed NonGST_Value and select on T52F06 == "3", in the same order.
            decimal Val9 = dtAll.AsEnumerable().Where((DataRow m) => m.Field<string>("T52F06") == "3" && m.Field<string>("T52F46") == "I" && (m.Field<string>("T52F45") == "R" || m.Field<string>("T52F45") == "C")).Sum((DataRow m) => m.Field<decimal>("T52F13") + m.Field<decimal>("T52F26"));

            decimal Val10 = dtAll.AsEnumerable().Where((DataRow m) => m.Field<string>("T52F06") == "3" && m.Field<string>("T52F46") == "S" && (m.Field<string>("T52F45") == "R" || m.Field<string>("T52F45") == "C")).Sum((DataRow m) => m.Field<decimal>("T52F13") + m.Field<decimal>("T52F26"));

            decimal Val11 = dtAll.AsEnumerable().Where((DataRow m) => m.Field<string>("T52F06") == "3" && m.Field<string>("T52F46") == "I" && (m.Field<string>("T52F45") != "R" && m.Field<string>("T52F45") != "C")).Sum((DataRow m) => m.Field<decimal>("T52F13") + m.Field<decimal>("T52F26"));

            decimal Val12 = dtAll.AsEnumerable().Where((DataRow m) => m.Field<string>("T52F06") == "3" && m.Field<string>("T52F46") == "S" && (m.Field<string>("T52F45") != "R" && m.Field<string>("T52F45") != "C")).Sum((DataRow m) => m.Field<decimal>("T52F13") + m.Field<decimal>("T52F26"));

            // Each label row is added only if at least one of its three sums is nonzero, so the
            // result has zero to four rows. Example: one row with "N", "I", "R", T52F06 neither
            // "E" nor "3", T52F13 = 100 and T52F26 = 18 gives Val1 = 118 and a single row:
            // Inter-State supplies to registered persons, 118, 0, 0.
            if (Val1 != Decimal.Zero || Val5 != Decimal.Zero || Val9 != Decimal.Zero)
            {
                _Detail1.Rows.Add("Inter-State supplies to registered persons", Val1, Val5, Val9);
            }

            if (Val2 != Decimal.Zero || Val6 != Decimal.Zero || Val10 != Decimal.Zero)
            {
                _Detail1.Rows.Add("Intra-State supplies to registered persons", Val2, Val6, Val10);
            }

            if (Val3 != Decimal.Zero || Val7 != Decimal.Zero || Val11 != Decimal.Zero)
            {
                _Detail1.Rows.Add("Inter-State supplies to unregistered persons", Val3, Val7, Val11);
            }

            if (Val4 != Decimal.Zero || Val8 != Decimal.Zero || Val12 != Decimal.Zero)
            {
                _Detail1.Rows.Add("Intra-State supplies to unregistered persons", Val4, Val8, Val12);
            }

            return _Detail1;
        }

        /// <summary>
        /// The caller's table only gets its name changed. The variable is then pointed at the new
        /// table from GetExcelData, so callers must use the return value rather than the table they
        /// passed in.
        /// </summary>
        public DataTable GetJsonData(DataTable _exemp, DataTable dtAll)
        {
            _exemp.TableName = "exemp";
            _exemp = GetExcelData(dtAll);
            return _exemp;
        }

        /// <summary>
        /// Copies each source row's Exemp001 to Exemp004 values into a fresh table, keeping row
        /// order from dtAll, which matters because GetModel reads rows by position.
        /// </summary>
        public DataTable GetExcelDataNew(DataTable dtAll)
        {
            errString = "";
            DataTable _exemp = GetExempDataStructure();

            foreach (DataRow item in dtAll.Rows)
            {
                DataRow dr1 = _exemp.NewRow();
                dr1["Description"] = item["Exemp001"].ConvertToString();
                // Assigning the raw cell into a decimal column lets the DataRow convert it; DBNull
                // is accepted, and a value that cannot be converted makes the assignment throw.
                dr1["Nil_Value"] = item["Exemp002"];
                dr1["Exempted_Value"] = item["Exemp003"];
                dr1["NonGST_Value"] = item["Exemp004"];

                // Rows built with NewRow but never added stay detached and are discarded, so
                // all-zero lines never reach GetModel.
                if (dr1["Nil_Value"].ConvertToDecimal() != Decimal.Zero ||
                    dr1["Exempted_Value"].ConvertToDecimal() != Decimal.Zero ||
                    dr1["NonGST_Value"].ConvertToDecimal() != Decimal.Zero)
                {
                    _exemp.Rows.Add(dr1);
                }
            }

            return _exemp;
        }

        /// <summary>
        /// Does the same copy as GetExcelDataNew, but appends to the caller's table, which must
        /// already have the Description, Nil_Value, Exempted_Value and NonGST_Value columns.
        /// Existing rows are kept, so calling it twice on the same table repeats every row.
        /// </summary>
        public DataTable GetJsonDataNew(DataTable _exemp, DataTable dtAll)
        {
            _exemp.TableName = "exemp";

            foreach (DataRow item in dtAll.Rows)
            {
                DataRow dr1 = _exemp.NewRow();
                dr1["Description"] = item["Exemp001"].ConvertToString();
                dr1["Nil_Value"] = item["Exemp002"];
                dr1["Exempted_Value"] = item["Exemp003"];
                dr1["NonGST_Value"] = item["Exemp004"];

                if (dr1["Nil_Value"].ConvertToDecimal() != Decimal.Zero ||
                    dr1["Exempted_Value"].ConvertToDecimal() != Decimal.Zero ||
                    dr1["NonGST_Value"].ConvertToDecimal() != Decimal.Zero)
                {
                    _exemp.Rows.Add(dr1);
                }
            }

            return _exemp;
        }

        /// <summary>
        /// Reads only the first four rows, because there are four supply types; amounts are read
        /// through ConvertToDecimal, so a null amount cell does not throw here.
        /// </summary>
        public NIL GetModel(DataTable dt)
        {
            // The list starts empty, so a table with no rows, or only all-zero rows, yields a NIL
            // with an empty inv list rather than null.
            List<NilDetial> _ExempDetails = new List<NilDetial>();
            NilDetial _Detail1 = new NilDetial();

            // A description that matches none of the four labels becomes INTRB2B, and two rows
            // with the same label give two separate entries.
            if (dt.Rows.Count >= 1)
            {
                _Detail1.sply_ty =
                    this.GetCodeFromString(dt.Rows[0]["Description"].ToString());
                _Detail1.nil_amt = dt.Rows[0]["Nil_Value"].ConvertToDecimal();
                _Detail1.expt_amt = dt.Rows[0]["Exempted_Value"].ConvertToDecimal();
                _Detail1.ngsup_amt = dt.Rows[0]["NonGST_Value"].ConvertToDecimal();

                if (_Detail1.nil_amt != Decimal.Zero ||
                    _Detail1.expt_amt != Decimal.Zero ||
                    _Detail1.ngsup_amt != Decimal.Zero)
                {
                    _ExempDetails.Add(_Detail1);
                }
            }

            if (dt.Rows.Count >= 2)
            {
                // A new object is needed before each fill, because reusing the previous one would
                // overwrite the entry already added to the list.
                _Detail1 = new NilDetial();

                _Detail1.sply_ty =
                    this.GetCodeFromString(dt.Rows[1]["Description"].ToString());
                _Detail1.nil_amt = dt.Rows[1]["Nil_Value"].ConvertToDecimal();
                _Detail1.expt_amt = dt.Rows[1]["Exempted_Value"].ConvertToDecimal();
                _Detail1.ngsup_amt = dt.Rows[1]["NonGST_Value"].ConvertToDecimal();

                if (_Detail1.nil_amt != Decimal.Zero ||
                    _Detail1.expt_amt != Decimal.Zero ||
                    _Detail1.ngsup_amt != Decimal.Zero)
                {
                    _ExempDetails.Add(_Detail1);
                }
            }

            if (dt.Rows.Count >= 3)
            {
                _Detail1 = new NilDetial();

                _Detail1.sply_ty =
                    this.GetCodeFromString(dt.Rows[2]["Description"].ToString());
                _Detail1.nil_amt = dt.Rows[2]["Nil_Value"].ConvertToDecimal();
                _Detail1.expt_amt = dt.Rows[2]["Exempted_Value"].ConvertToDecimal();
                _Detail1.ngsup_amt = dt.Rows[2]["NonGST_Value"].ConvertToDecimal();

                if (_Detail1.nil_amt != Decimal.Zero ||
                    _Detail1.expt_amt != Decimal.Zero ||
                    _Detail1.ngsup_amt != Decimal.Zero)
                {
                    _ExempDetails.Add(_Detail1);
                }
            }

            if (dt.Rows.Count >= 4)
            {
                _Detail1 = new NilDetial();

                _Detail1.sply_ty =
                    this.GetCodeFromString(dt.Rows[3]["Description"].ToString());
                _Detail1.nil_amt = dt.Rows[3]["Nil_Value"].ConvertToDecimal();
                _Detail1.expt_amt = dt.Rows[3]["Exempted_Value"].ConvertToDecimal();
                _Detail1.ngsup_amt = dt.Rows[3]["NonGST_Value"].ConvertToDecimal();

                if (_Detail1.nil_amt != Decimal.Zero ||
                    _Detail1.expt_amt != Decimal.Zero ||
                    _Detail1.ngsup_amt != Decimal.Zero)
                {
                    _ExempDetails.Add(_Detail1);
                }
            }

            return new NIL { inv = _ExempDetails };
        }

        /// <summary>
        /// Matches the labels exactly and case-sensitively; anything else, including null or empty
        /// text, falls through to INTRB2B, the same code the first label gives.
        /// </summary>
        public NilSupplyType GetCodeFromString(string opt)
        {
            if (opt == "Inter-State supplies to registered persons")
            {
                return NilSupplyType.INTRB2B;
            }
            if (opt == "Intra-State supplies to registered persons")
            {
                return NilSupplyType.INTRAB2B;
            }
            if (opt == "Inter-State supplies to unregistered persons")
            {
                return NilSupplyType.INTRB2C;
            }
            if (opt == "Intra-State supplies to unregistered persons")
            {
                return NilSupplyType.INTRAB2C;
            }
            return NilSupplyType.INTRB2B;
        }

        /// <summary>
        /// Returns null both when the model is null and when conversion throws, for example on a
        /// null inv list, so callers must check for null rather than expect an empty table; the
        /// exception is logged through GlobalClass.WriteLog.
        /// </summary>
        public DataTable GetDataTableFromJson(NIL jmodelEXEMP)
        {
            DataTable _Detail = null;

            try
            {
                if (jmodelEXEMP != null)
                {
                    _Detail = GetExempDataStructure();

                    foreach (NilDetial item in jmodelEXEMP.inv)
                    {
                        DataRow dr = _Detail.NewRow();
                        // Description gets the same long text used by GetExcelData, so this table
                        // can be fed back into GetModel.
                        dr["Description"] = this.GetStringFromCode(item.sply_ty);
                        dr["Nil_Value"] = item.nil_amt;
                        dr["Exempted_Value"] = item.expt_amt;
                        dr["NonGST_Value"] = item.ngsup_amt;

                        if (dr["Nil_Value"].ConvertToDecimal() != Decimal.Zero ||
                            dr["Exempted_Value"].ConvertToDecimal() != Decimal.Zero ||
                            dr["NonGST_Value"].ConvertToDecimal() != Decimal.Zero)
                        {
                            _Detail.Rows.Add(dr);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _Detail = null;
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }

            return _Detail;
        }

        /// <summary>
        /// Acts as the inverse of GetCodeFromString. Any code other than the three checked, INTRB2B
        /// included, gives the inter-State registered label, so an INTRB2B entry round-trips to the
        /// same text.
        /// </summary>
        private string GetStringFromCode(NilSupplyType code)
        {
            if (code == NilSupplyType.INTRAB2B)
            {
                return "Intra-State supplies to registered persons";
            }
            if (code == NilSupplyType.INTRB2C)
            {
                return "Inter-State supplies to unregistered persons";
            }
            if (code == NilSupplyType.INTRAB2C)
            {
                return "Intra-State supplies to unregistered persons";
            }
            return "Inter-State supplies to registered persons";
        }

        /// <summary>
        /// Creates a new, empty table on every call, so callers never share rows; the column names
        /// here are the ones every other method reads and writes by name.
        /// </summary>
        private DataTable GetExempDataStructure()
        {
            DataTable _exemp = new DataTable
            {
                TableName = "exemp",
                Columns = {
                    { "Description", typeof(string) },
                    { "Nil_Value",typeof(decimal) },
                    { "Exempted_Value",typeof(decimal) },
                    { "NonGST_Value",typeof(decimal) }
                }
            };

            return _exemp;
        }
    }

    /// <summary>
    /// Holds the summary entries under the inv key; GetModel fills it and GetDataTableFromJson
    /// reads it.
    /// </summary>
    public class NIL
    {
        public List<NilDetial> inv { get; set; }
    }

    public class NilDetial
    {
        /// <summary>
        /// StringEnumConverter writes sply_ty as the enum member name, such as "INTRB2B", instead
        /// of its number, and reads it back the same way.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public NilSupplyType sply_ty { get; set; }
        [System.ComponentModel.DefaultValue(null)]
        public decimal expt_amt { get; set; }
        [System.ComponentModel.DefaultValue(null)]
        public decimal nil_amt { get; set; }
        [System.ComponentModel.DefaultValue(null)]
        public decimal ngsup_amt { get; set; }
    }
}
