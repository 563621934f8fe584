/*
 * Converts advance-tax rows between three shapes: raw source DataTables, an "at" DataTable, and a
 * List<AdvanceTaxInvoice> model. GetExcelData and GetJsonData first merge source rows by place of
 * supply and rate through FilterData, while the "New" variants map source rows one for one.
 * GetModel groups a filled table into one invoice per place of supply, and GetDataTableFromJson
 * flattens a model back into rows. The four mapping methods check each row they build with
 * isEmptyField, which appends to the shared errString field, so messages build up across calls on
 * one instance.
 */
using BelneBex.Class;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace BelneBex.GSTR1
{
    internal class G1AT
    {
        /// <summary>
        /// Starts empty; isEmptyField writes a header on the first blank row and appends to it
        /// after that.
        /// </summary>
        public string errString = "";
        public G1AT()
        {

        }

        #region Excel  to Datatable From Excel

        public DataTable GetExcelData(DataTable dtAll)
        {

            // Only four columns get values here; Applicable_Percent_of_TaxRate stays DBNull.
            DataTable dataTable = GetAtDataStructure();
            dynamic jsonObj = FilterData(dtAll);

            foreach (dynamic item in jsonObj)
            {
                DataRow dr = dataTable.NewRow();
                dr["Place_Of_Supply"] = Utilities.GetStateNameWithCode(Convert.ToString(item.T52F11));
                dr["Rate"] = item.T52F18;
                dr["Gross_Advanced_Received"] = item.T52F13;
                dr["Cess_Amount"] = item.T52F39;

                // The result is ignored, so a row with a blank place of supply is still added and
                // is only recorded in errString.
                isEmptyField(dr);
                dataTable.Rows.Add(dr);

            }
            return dataTable;
        }
        #endregion

        #region Json to Datatable for get data

        /// <summary>
        /// The caller's _at must already have the SGST, CGST, IGST and Inter_Intra_Flag columns set
        /// here. Rows are appended to that same table, which is then returned.
        /// </summary>
        public DataTable GetJsonData(DataTable _at, DataTable dtAll)
        {

            //get transformed data
            dynamic jsonObj = FilterData(dtAll);
            _at.TableName = "at";
            foreach (dynamic item in jsonObj)
            {
                DataRow dr = _at.NewRow();
                dr["Place_Of_Supply"] = Convert.ToString(item.T52F11).Trim();
                dr["Rate"] = item.T52F18;
                dr["SGST_Amount"] = item.T52F15;
                dr["CGST_Amount"] = item.T52F17;
                dr["IGST_Amount"] = item.T52F19;
                dr["Inter_Intra_Flag"] = Convert.ToString(item.T52F46).Trim();
                dr["Gross_Advanced_Received"] = item.T52F13;
                dr["Cess_Amount"] = item.T52F39;
                // The loop stops at the first blank place of supply, so that row and every group
                // after it are left out of _at.
                if (isEmptyField(dr))
                {
                    break;
                }
                _at.Rows.Add(dr);
            }
            return _at;
        }


        #region Function For Filter Data

        /// <summary>
        /// Rows are grouped by the T52F11/T52F18 pair, and the groups are ordered by those same two
        /// values. For example, two rows with T52F11 "27", T52F18 18 and T52F13 100 and 50 become
        /// one item with T52F13 150. The result is a list of anonymous objects, read through
        /// dynamic by the callers.
        /// </summary>
        dynamic FilterData(DataTable dtAll)
        {
            dynamic jsonObj = (from m in dtAll.AsEnumerable()
                               group m by new { pos = m.Field<string>("T52F11"), rate = m.Field<decimal>("T52F18") } into g
                               orderby g.First()["T52F11"], g.First()["T52F18"]
                               select new
                               {
                                   T52F11 = g.First()["T52F11"],
                                   T52F18 = g.First()["T52F18"],
                                   T52F46 = g.First()["T52F46"],
                                   T52F15 = g.Sum(y => y.Field<decimal>("T52F15")),
                                   T52F17 = g.Sum(y => y.Field<decimal>("T52F17")),
                                   T52F19 = g.Sum(y => y.Field<decimal>("T52F19")),
                                   T52F13 = g.Sum(y => y.Field<decimal>("T52F13")),
                                   T52F39 = g.Sum(y => y.Field<decimal>("T52F39"))
                               }).ToList();
            return jsonObj;
        }



        #endregion
        #endregion

        #region Excel  to Datatable From Excel New

        public DataTable GetExcelDataNew(DataTable dtAll)
        {

            DataTable dataTable = GetAtDataStructure();
            // There is no grouping here: each source row becomes exactly one output row, in source
            // order.
            foreach (DataRow item in dtAll.Rows)
            {
                DataRow dr = dataTable.NewRow();
                dr["Place_Of_Supply"] = item["At002"].ConvertToString();
                dr["Rate"] = item["At003"];
                dr["Gross_Advanced_Received"] = item["At004"];
                dr["Cess_Amount"] = item["At005"];

                isEmptyField(dr);
                dataTable.Rows.Add(dr);

            }
            return dataTable;
        }
        #endregion

        #region Json to Datatable for get data New

        public DataTable GetJsonDataNew(DataTable _at, DataTable dtAll)
        {
            _at.TableName = "at";
            foreach (DataRow item in dtAll.Rows)
            {
                DataRow dr = _at.NewRow();
                // Unlike GetExcelDataNew, the place of supply is passed through
                // GetStateCodeFromString rather than ConvertToString.
                dr["Place_Of_Supply"] = item["At002"].GetStateCodeFromString();
                dr["Rate"] = item["At003"];
                dr["Gross_Advanced_Received"] = item["At004"];
                dr["Cess_Amount"] = item["At005"];
                dr["IGST_Amount"] = item["At006"];
                dr["CGST_Amount"] = item["At007"];
                dr["SGST_Amount"] = item["At008"];
                dr["Inter_Intra_Flag"] = item["At009"].ConvertToString();
                // As in GetJsonData, the first blank place of supply ends the loop, so later
                // source rows are never added.
                if (isEmptyField(dr))
                {
                    break;
                }
                _at.Rows.Add(dr);
            }
            return _at;
        }


        #endregion

        #region Json Model

        public List<AdvanceTaxInvoice> GetModel(DataTable dt)
        {
            List<AdvanceTaxInvoice> jsonModel = new List<AdvanceTaxInvoice>();
            // Each distinct place of supply becomes one invoice, and every row with that value
            // becomes one item in it.
            List<string> posList = dt.AsEnumerable().Select(s => s.Field<string>("Place_Of_Supply")).Distinct().ToList();
            foreach (var pos in posList)
            {
                AdvanceTaxInvoice invoice = new AdvanceTaxInvoice();
                invoice.itms = new List<AdvanceTaxInvoiceDetial>();

                var rowCollection = dt.AsEnumerable().Where(r => r.Field<string>("Place_Of_Supply") == pos);
                // This can hold only matching rows of dt, so each invoice's items keep the table's
                // row order.
                DataTable posDt = rowCollection.Any() ? rowCollection.CopyToDataTable() : null;

                if (posDt != null && posDt.Rows.Count > 0)
                {
                    invoice.pos = pos;
                    // Only the first row's flag is checked. "S", in any case, gives INTRA; any
                    // other value, including blank, gives INTER.
                    invoice.sply_ty = Convert.ToString(posDt.Rows[0]["Inter_Intra_Flag"]).Equals("S", StringComparison.OrdinalIgnoreCase) ? AdvanceTaxSupplyType.INTRA : AdvanceTaxSupplyType.INTER;
                    for (int i = 0; i < posDt.Rows.Count; i++)
                    {
                        AdvanceTaxInvoiceDetial details = new AdvanceTaxInvoiceDetial();
                        details.rt = Convert.ToDecimal(posDt.Rows[i]["Rate"]);
                        details.ad_amt = Convert.ToDecimal(posDt.Rows[i]["Gross_Advanced_Received"]);
                        details.csamt = Convert.ToDecimal(posDt.Rows[i]["Cess_Amount"]);
                        details.iamt = Convert.ToDecimal(posDt.Rows[i]["IGST_Amount"]);
                        details.camt = Convert.ToDecimal(posDt.Rows[i]["CGST_Amount"]);
                        details.samt = Convert.ToDecimal(posDt.Rows[i]["SGST_Amount"]);
                        invoice.itms.Add(details);
                    }
                    jsonModel.Add(invoice);
                }
            }
            return jsonModel;
        }
        #endregion

        #region For SaveJson 

        public DataTable GetDataTableFromJson(List<AdvanceTaxInvoice> jmodelAT)
        {

            DataTable dtAll = null;

            try
            {
                // A null model returns null rather than an empty table.
                if (jmodelAT != null)
                {
                    dtAll = GetAtDataStructure();
                    foreach (AdvanceTaxInvoice item in jmodelAT)
                    {
                        foreach (AdvanceTaxInvoiceDetial detail in item.itms)
                        {
                            DataRow dr = dtAll.NewRow();

                            // Every item of an invoice repeats the invoice's pos, converted with
                            // GetStateNameWithCode.
                            dr["Place_Of_Supply"] = Utilities.GetStateNameWithCode(item.pos);
                            dr["Rate"] = detail.rt;
                            dr["Gross_Advanced_Received"] = detail.ad_amt;
                            dr["Cess_Amount"] = detail.csamt;

                            dtAll.Rows.Add(dr);

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On any exception, the partly filled table is dropped and null is returned after
                // logging.
                dtAll = null;
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);

            }
            return dtAll;
        }

        #endregion


        #region Local functions
        private DataTable GetAtDataStructure()
        {
            DataTable dataTable = new DataTable()
            {
                TableName = "at",
                Columns = {
                   {"Place_Of_Supply", typeof(string)},
                   {"Applicable_Percent_of_TaxRate", typeof(decimal)},
                   {"Rate", typeof(decimal)},
                   {"Gross_Advanced_Received", typeof(decimal)},
                   {"Cess_Amount", typeof(decimal)}
              }
            };
            return dataTable;
        }
        #endregion

        /// <summary>
        /// Returns true only when Place_Of_Supply is blank. An unassigned cell is DBNull, whose
        /// ToString is empty, so it also counts as blank.
        /// </summary>
        public bool isEmptyField(DataRow dr)
        {
            var blankFields = "";
            if (string.IsNullOrWhiteSpace(dr["Place_Of_Supply"].ToString()))
            {
                blankFields = "Place Of Supply";
            }

            if (string.IsNullOrWhiteSpace(blankFields)) { return false; }

            // The first blank row sets the header; each later one appends ", Place Of Supply". For
            // example, two blank rows give "Check AT Section ->  Mandatory field list : Place Of
            // Supply, Place Of Supply".
            if (string.IsNullOrWhiteSpace(errString))
            {
                errString = "Check AT Section ->  Mandatory field list : " + blankFields;
            }
            else
            {
                errString += ", " + blankFields;
            }
            return true;
        }
    }
}
