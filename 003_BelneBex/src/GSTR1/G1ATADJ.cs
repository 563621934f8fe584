/*
 * Builds advance-adjustment data for a GSTR1 section in three shapes: a grid table (place of
 * supply, rate, advance, cess), a fuller table that also carries tax amounts and an inter/intra
 * flag, and a list of AdvanceAdjustedDetails grouped by place of supply. GetExcelData and
 * GetJsonData first aggregate the T52F* columns through FilterData, while the New variants copy
 * the Atadj* columns row by row. GetModel turns the fuller table into the list, and
 * GetDataTableFromJson turns a list back into the grid table. Every row built by the four fill
 * methods passes through isEmptyField, which appends messages to errString on this instance.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BelneBex.Class;

namespace BelneBex.GSTR1
{
    class G1ATADJ
    {
        /// <summary>
        /// Holds the messages from every isEmptyField call made on this instance; nothing here
        /// resets it, so messages from earlier conversions remain.
        /// </summary>
        public String errString = "";

        public DataTable GetExcelData(DataTable dtAll) {
            DataTable _atadj = GetAtadjDataStructure();
            // Declared dynamic because FilterData returns a list of anonymous objects typed as
            // object, so members such as T52F11 are resolved at runtime.
            dynamic _ATADJList = FilterData(dtAll);

            foreach (var mymodel in _ATADJList)
            {
                DataRow _atadjrows = _atadj.NewRow();
                _atadjrows["Place_Of_Supply"] = Class.Utilities.GetStateNameWithCode(Convert.ToString(mymodel.T52F11));
                _atadjrows["Rate"] = mymodel.T52F18;
                _atadjrows["Gross_Advanced_Received"] = mymodel.T52F13;
                _atadjrows["Cess_Amount"] = mymodel.T52F39;

                // The result is ignored here, so a row with a blank place of supply is still
                // added; the check only records a message in errString.
                isEmptyField(_atadjrows);
                _atadj.Rows.Add(_atadjrows);
            }
            return _atadj;
        }

        /// <summary>
        /// The caller's table must already hold SGST_Amount, CGST_Amount, IGST_Amount and
        /// Inter_Intra_Flag columns, which GetAtadjDataStructure does not create.
        /// </summary>
        public DataTable GetJsonData(DataTable _atadj, DataTable dtAll) {
            dynamic _ATADJList = FilterData(dtAll);
            _atadj.TableName = "atadj";

            foreach (var mymodel in _ATADJList)
            {
                DataRow _atadjrows = _atadj.NewRow();
                // Unlike GetExcelData, the place of supply keeps its trimmed source text here
                // instead of going through GetStateNameWithCode.
                _atadjrows["Place_Of_Supply"] = Convert.ToString(mymodel.T52F11).Trim();
                _atadjrows["Rate"] = mymodel.T52F18;
                _atadjrows["SGST_Amount"] = mymodel.T52F15;
                _atadjrows["CGST_Amount"] = mymodel.T52F17;
                _atadjrows["IGST_Amount"] = mymodel.T52F19;
                _atadjrows["Inter_Intra_Flag"] = Convert.ToString(mymodel.T52F46).Trim();
                _atadjrows["Gross_Advanced_Received"] = mymodel.T52F13;
                _atadjrows["Cess_Amount"] = mymodel.T52F39;

                // The first blank place of supply ends the loop, so that row and all later ones
                // are dropped while earlier rows stay; for example, if the third group is blank,
                // only the first two are added.
                if (isEmptyField(_atadjrows))
                {
                    break;
                }
                else
                {
                    _atadj.Rows.Add(_atadjrows);
                }
            }
            return _atadj;
        }

        /// <summary>
        /// Field&lt;string&gt; and Field&lt;decimal&gt; throw if a column is missing, and the
        /// decimal reads also throw on a DBNull value, so every row must carry all eight T52F*
        /// columns with non-null amounts.
        /// </summary>
        private object FilterData(DataTable dtAll) {
            // Groups rows by place of supply and rate, ordered by place of supply and then rate.
            // Advance received, cess and tax amounts are summed; the flag comes from the
            // first row of each group. For example, two rows for the same place at rate 18 with
            // advances 1000 and 500 give one entry with 1500.
            var _ATADJList = dtAll.AsEnumerable().GroupBy(m => new
            {
                T52F11 = m.Field<string>("T52F11"),
                T52F18 = m.Field<decimal>("T52F18")
            }).OrderBy(m => m.First()["T52F11"]).ThenBy(m => m.First()["T52F18"])
            .Select(g => new
            {
                T52F11 = g.First()["T52F11"], T52F18 = g.First()["T52F18"],
                T52F46 = g.First()["T52F46"], T52F15 = g.Sum(y => y.Field<decimal>("T52F15")),
                T52F17 = g.Sum(y => y.Field<decimal>("T52F17")), T52F19 = g.Sum(y => y.Field<decimal>("T52F19")),
                T52F13 = g.Sum(y => y.Field<decimal>("T52F13")),
                T52F39 = g.Sum(y => y.Field<decimal>("T52F39"))
            });

            // ToList runs the grouping once here, so the callers' loops iterate over finished
            // results.
            return _ATADJList.ToList();
        }

        /// <summary>
        /// Copies Atadj002 to Atadj005 one-to-one with no grouping, so repeated place and rate
        /// pairs stay as separate rows.
        /// </summary>
        public DataTable GetExcelDataNew(DataTable dtAll)
        {
            DataTable _atadj = GetAtadjDataStructure();

            foreach (DataRow dr in dtAll.Rows)
            {
                DataRow _atadjrows = _atadj.NewRow();
                _atadjrows["Place_Of_Supply"] = dr["Atadj002"].ConvertToString();
                _atadjrows["Rate"] = dr["Atadj003"];
                _atadjrows["Gross_Advanced_Received"] = dr["Atadj004"];
                _atadjrows["Cess_Amount"] = dr["Atadj005"];

                isEmptyField(_atadjrows);
                _atadj.Rows.Add(_atadjrows);
            }
            return _atadj;
        }

        public DataTable GetJsonDataNew(DataTable _atadj,DataTable dtAll)
        {
            _atadj.TableName = "atadj";
            foreach (DataRow dr in dtAll.Rows)
            {
                DataRow _atadjrows = _atadj.NewRow();
                // This variant reduces the place of supply to a state code through
                // GetStateCodeFromString, where GetExcelDataNew keeps the text via
                // ConvertToString.
                _atadjrows["Place_Of_Supply"] = dr["Atadj002"].GetStateCodeFromString();
                _atadjrows["Rate"] = dr["Atadj003"];
                _atadjrows["Gross_Advanced_Received"] = dr["Atadj004"];
                _atadjrows["Cess_Amount"] =dr["Atadj005"];
                _atadjrows["IGST_Amount"] = dr["Atadj006"];
                _atadjrows["CGST_Amount"] = dr["Atadj007"];
                _atadjrows["SGST_Amount"] = dr["Atadj008"];
                _atadjrows["Inter_Intra_Flag"] = dr["Atadj009"].ConvertToString();

                if (isEmptyField(_atadjrows))
                {
                    break;
                }
                else
                {
                    _atadj.Rows.Add(_atadjrows);
                }
            }
            return _atadj;
        }

        public List<AdvanceAdjustedDetails> GetModel(DataTable dt)
        {
            List<AdvanceAdjustedDetails> advAdjDetailsList = new List<AdvanceAdjustedDetails>();
            // Distinct keeps the order of first appearance, so the output list follows the table's
            // order of places of supply.
            List<string> posList = dt.AsEnumerable().Select(s => s.Field<string>("Place_Of_Supply")).Distinct().ToList();
            
            foreach (string pos in posList)
            {
                AdvanceAdjustedDetails advAdjDetails = new AdvanceAdjustedDetails();
                advAdjDetails.itms = new List<AdvanceAdjustedItem>();
                EnumerableRowCollection<DataRow> query = from r in dt.AsEnumerable() where r.Field<string>("Place_Of_Supply") == pos select r;
                // The Any check guards CopyToDataTable, which throws on an empty sequence.
                DataTable posData = query.Any() ? query.CopyToDataTable() : null;
                
                if (posData != null && posData.Rows.Count > 0)
                {
                    advAdjDetails.pos = pos;
                    // Only the first row of each place decides the supply type: "S" in any case
                    // gives INTER, and any other value, including an empty one, gives INTRA.
                    advAdjDetails.sply_ty = Convert.ToString(posData.Rows[0]["Inter_Intra_Flag"]).Equals("S", StringComparison.OrdinalIgnoreCase) ? AdvanceAdjustedDetailsSupplyType.INTER : AdvanceAdjustedDetailsSupplyType.INTRA;

                    for (int i = 0; i < posData.Rows.Count; i++)
                    {
                        AdvanceAdjustedItem advAdjItem = new AdvanceAdjustedItem();
                        // Convert.ToDecimal throws on DBNull, so every rate and amount column must
                        // be filled; for example, two rows for place 29 at rates 5 and 18 become
                        // one details entry with two items.
                        advAdjItem.rt = Convert.ToDecimal(posData.Rows[i]["Rate"]);
                        advAdjItem.ad_amt = Convert.ToDecimal(posData.Rows[i]["Gross_Advanced_Received"]);
                        advAdjItem.csamt = Convert.ToDecimal(posData.Rows[i]["Cess_Amount"]);
                        advAdjItem.iamt = Convert.ToDecimal(posData.Rows[i]["IGST_Amount"]);
                        advAdjItem.camt = Convert.ToDecimal(posData.Rows[i]["CGST_Amount"]);
                        advAdjItem.samt = Convert.ToDecimal(posData.Rows[i]["SGST_Amount"]);
                        advAdjDetails.itms.Add(advAdjItem);
                    }
                    advAdjDetailsList.Add(advAdjDetails);
                }
            }            

            return advAdjDetailsList;
        }

        /// <summary>
        /// Returns null for a null list and also when any exception occurs, after logging it; an
        /// item becomes one grid row, and its tax amounts are not copied.
        /// </summary>
        public DataTable GetDataTableFromJson(List<AdvanceAdjustedDetails> jmodelATADJ) {
            DataTable dt = null;
            try
            {
                if (jmodelATADJ != null)
                {
                    dt = GetAtadjDataStructure();

                    foreach (AdvanceAdjustedDetails model in jmodelATADJ)
                    {
                        foreach (AdvanceAdjustedItem item in model.itms)
                        {
                            DataRow row = dt.NewRow();
                            // The place of supply is repeated on every item's row, converted from
                            // the model's code to a state name with code.
                            row["Place_Of_Supply"] = Class.Utilities.GetStateNameWithCode(model.pos);
                            row["Rate"] = item.rt;
                            row["Gross_Advanced_Received"] = item.ad_amt;
                            row["Cess_Amount"] = item.csamt;
                            dt.Rows.Add(row);
                        }

                    }
                }
            }
            catch (System.Exception ex)
            {
                dt = null;
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }

            return dt;
        }

        /// <summary>
        /// Schema shared by the grid-shaped outputs: it has no tax amount or flag columns, so it
        /// fits GetExcelData, GetExcelDataNew and GetDataTableFromJson only.
        /// </summary>
        private DataTable GetAtadjDataStructure()
        {
            DataTable dt = new DataTable()
            {
                TableName = "atadj",
                Columns =
                                {
                                    { "Place_Of_Supply", typeof(string) },
                                    { "Applicable_Percent_of_TaxRate", typeof(decimal) },
                                    { "Rate", typeof(decimal) },
                                    { "Gross_Advanced_Received", typeof(decimal) },
                                    { "Cess_Amount", typeof(decimal) }
                                }
            };
            return dt;
        }

        public bool isEmptyField(DataRow dr) {
            String s = "";

            // ToString on DBNull gives an empty string, so a null place of supply counts as blank
            // here.
            if (String.IsNullOrWhiteSpace(dr["Place_Of_Supply"].ToString())){
                s = "Place Of Supply";
            }
            if (String.IsNullOrWhiteSpace(s))
            {
                return false;

            }
            else
            {
                // The first message gets the section prefix and later ones are joined with commas;
                // two blank rows give "Check ATADJ Section ->  Mandatory field list : Place Of
                // Supply, Place Of Supply".
                if (String.IsNullOrWhiteSpace(errString)) { errString = "Check ATADJ Section ->  Mandatory field list : " + s; }
                else errString = errString + ", " + s;

                return true;
            }
        }
    }
}
