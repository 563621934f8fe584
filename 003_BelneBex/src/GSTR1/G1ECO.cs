/*
 * Builds and converts the e-commerce operator section tables. GetExcelData and GetJsonData group a
 * source table by nature code and operator GSTIN through FilterData, sum the amounts, and write
 * rows in the layout from GetEcoDataTableStructure. The "New" variants instead copy ECOF01 to
 * ECOF08 row by row, without grouping or code mapping. Every row passes through isEmptyField,
 * which reports missing mandatory text into errString, shared across calls on the same instance.
 * GetModel splits a filled table into the collect-tax and pay-tax lists of an ECO model, and
 * GetDataTableFromJson turns such a model back into rows.
 */
using BelneBex.Class;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace BelneBex.GSTR1
{
    class G1ECO
    {
        /// <summary>
        /// isEmptyField only appends to this: the first failure sets the "Check Eco Section"
        /// prefix, and later ones add comma-separated field names.
        /// </summary>
        public string errString = "";
        public G1ECO()
        {

        }

        /// <summary>
        /// Every grouped row is added even when isEmptyField reports a missing field, because its
        /// result is ignored here. Errors only reach errString.
        /// </summary>
        public DataTable GetExcelData(DataTable dtAll)
        {
            DataTable _ecoData = GetEcoDataTableStructure();

            var joinedData = FilterData(dtAll);

            // Items are anonymous objects from FilterData, so their members are read through
            // dynamic binding.
            foreach (dynamic item in joinedData)
            {
                DataRow dr = _ecoData.NewRow();

                // Only codes "C" and "P" get a label; anything else, including an empty code,
                // becomes "None". "None" is not blank, so the nature check in isEmptyField never
                // fails on grouped rows.
                dr["Nature_of_supply"] = GetNatureofsupplyFromCode(Convert.ToString(item.MAM01F23));
                dr["Gstin_of_ecomm_operator"] = item.MAM01F24;
                dr["Ecomm_operator_name"] = item.MAM01F02;

                dr["Net_Value_of_Supplies"] = item.T52F13;
                dr["IGST_Amount"] = item.T52F19;
                dr["CGST_Amount"] = item.T52F17;
                dr["SGST_Amount"] = item.T52F15;
                dr["Cess_Amount"] = item.T52F39;

                isEmptyField(dr);

                _ecoData.Rows.Add(dr);
            }
            return _ecoData;
        }


        /// <summary>
        /// The caller supplies the target table, which must already have the eco columns. The loop
        /// stops at the first row that fails isEmptyField, so that row and all later groups are
        /// left out of the result.
        /// </summary>
        public DataTable GetJsonData(DataTable _ecoData, DataTable dtAll)
        {
            var joinedData = FilterData(dtAll);

            _ecoData.TableName = "eco";

            foreach (dynamic item in joinedData)
            {
                DataRow dr = _ecoData.NewRow();

                dr["Nature_of_supply"] = GetNatureofsupplyFromCode(Convert.ToString(item.MAM01F23));
                dr["Gstin_of_ecomm_operator"] = Convert.ToString(item.MAM01F24).Trim();
                dr["Ecomm_operator_name"] = Convert.ToString(item.MAM01F02);
                dr["Net_Value_of_Supplies"] = item.T52F13;
                dr["IGST_Amount"] = item.T52F19;
                dr["CGST_Amount"] = item.T52F17;
                dr["SGST_Amount"] = item.T52F15;
                dr["Cess_Amount"] = item.T52F39;

                if (isEmptyField(dr)) { break; }


                _ecoData.Rows.Add(dr);
            }

            return _ecoData;
        }

        private dynamic FilterData(DataTable dtAll)
        {
            // Groups by nature code and operator, ordered by both. Net value, cess and the three tax
            // amounts are summed over the group, while operator name comes from the group's
            // first row. For example, two rows with net values 100 and 50 give 150.
            var joinedData =
                (from rw in dtAll.AsEnumerable()
                 group rw by new { ECOF01 = rw.Field<string>("MAM01F23"), ECOF02 = rw.Field<string>("MAM01F24") } into grp
                 orderby grp.First()["MAM01F23"], grp.First()["MAM01F24"]
                 select grp)
               .Select(s => new
               {
                   MAM01F23 = Convert.ToString(s.First()["MAM01F23"]),
                   MAM01F24 = Convert.ToString(s.First()["MAM01F24"]),
                   MAM01F02 = Convert.ToString(s.First()["MAM01F02"]),
                   T52F13 = s.Sum(y => y.Field<decimal>("T52F13")),
                   T52F39 = s.Sum(y => y.Field<decimal>("T52F39")),
                   T52F15 = s.Sum(y => y.Field<decimal>("T52F15")),
                   T52F17 = s.Sum(y => y.Field<decimal>("T52F17")),
                   T52F19 = s.Sum(y => y.Field<decimal>("T52F19")),
               }).ToList();
            // The list of anonymous objects is returned as dynamic, so callers can reach its
            // members only by name at run time. Amount cells must hold non-null decimals, since
            // Field<decimal> throws on DBNull.
            return joinedData;
        }

      

        /// <summary>
        /// Source columns ECOF01 to ECOF08 are taken in order as nature, GSTIN, name and the five
        /// amounts. Nature text is copied raw, so it must already read like the labels GetModel
        /// looks for.
        /// </summary>
        public DataTable GetExcelDataNew(DataTable dtAll)
        {
            DataTable _ecoData = GetEcoDataTableStructure();
            foreach (DataRow row in dtAll.Rows)
            {
                DataRow dr = _ecoData.NewRow();
                dr["Nature_of_supply"] = row["ECOF01"].ConvertToString();
                dr["Gstin_of_ecomm_operator"] = row["ECOF02"].ConvertToString();
                dr["Ecomm_operator_name"] = row["ECOF03"].ConvertToString();
                // Amounts go in as objects; the decimal columns convert them on assignment, and
                // DBNull stays a null cell.
                dr["Net_Value_of_Supplies"] = row["ECOF04"];
                dr["IGST_Amount"] = row["ECOF05"];
                dr["CGST_Amount"] = row["ECOF06"];
                dr["SGST_Amount"] = row["ECOF07"];
                dr["Cess_Amount"] = row["ECOF08"];
                isEmptyField(dr);
                _ecoData.Rows.Add(dr);
            }
            return _ecoData;
        }

        /// <summary>
        /// As in GetJsonData, the first row failing isEmptyField ends the loop, so only the rows
        /// before it are returned.
        /// </summary>
        public DataTable GetJsonDataNew(DataTable _ecoData, DataTable dtAll)
        {
            _ecoData.TableName = "eco";
            foreach (DataRow row in dtAll.Rows)
            {
                DataRow dr = _ecoData.NewRow();
                dr["Nature_of_supply"] = row["ECOF01"].ConvertToString();
                dr["Gstin_of_ecomm_operator"] = row["ECOF02"].ConvertToString();
                dr["Ecomm_operator_name"] = row["ECOF03"].ConvertToString();
                dr["Net_Value_of_Supplies"] = row["ECOF04"];
                dr["IGST_Amount"] = row["ECOF05"];
                dr["CGST_Amount"] = row["ECOF06"];
                dr["SGST_Amount"] = row["ECOF07"];
                dr["Cess_Amount"] = row["ECOF08"];

                if (isEmptyField(dr)) { break; }

                _ecoData.Rows.Add(dr);
            }
            return _ecoData;
        }

        /// <summary>
        /// A row goes to clttx only when its nature text contains "Liable to collect tax u/s".
        /// Every other row, including "Liable to pay tax u/s 9(5)" and "None", goes to paytx.
        /// Convert.ToDecimal throws on a DBNull amount, so amount cells must be filled.
        /// </summary>
        public ECO GetModel(DataTable dt)
        {
            List<ClttxDetail> lst = new List<ClttxDetail>();
            List<PaytxDetail> lst2 = new List<PaytxDetail>();
            foreach (DataRow dr in dt.Rows)
            {
                ClttxDetail clttx = new ClttxDetail();
                PaytxDetail paytx = new PaytxDetail();
                // The Contains test is a substring match, so a longer label that begins with the
                // collect text still selects clttx.
                if (!string.IsNullOrEmpty(Convert.ToString(dr["Nature_of_supply"])) && Convert.ToString(dr["Nature_of_supply"]).Contains("Liable to collect tax u/s"))
                {
                    clttx.etin = Convert.ToString(dr["Gstin_of_ecomm_operator"]);

                    clttx.suppval = Convert.ToDecimal(dr["Net_Value_of_Supplies"]);
                    clttx.igst = Convert.ToDecimal(dr["IGST_Amount"]);
                    clttx.cgst = Convert.ToDecimal(dr["CGST_Amount"]);
                    clttx.sgst = Convert.ToDecimal(dr["SGST_Amount"]);
                    clttx.cess = Convert.ToDecimal(dr["Cess_Amount"]);
                    lst.Add(clttx);
                }
                else
                {
                    paytx.etin = Convert.ToString(dr["Gstin_of_ecomm_operator"]);

                    paytx.suppval = Convert.ToDecimal(dr["Net_Value_of_Supplies"]);
                    paytx.igst = Convert.ToDecimal(dr["IGST_Amount"]);
                    paytx.cgst = Convert.ToDecimal(dr["CGST_Amount"]);
                    paytx.sgst = Convert.ToDecimal(dr["SGST_Amount"]);
                    paytx.cess = Convert.ToDecimal(dr["Cess_Amount"]);
                    lst2.Add(paytx);
                }
            }
            var jsonModel = new ECO
            {
                clttx = lst,
                paytx = lst2
            };
            return jsonModel;
        }

        /// <summary>
        /// Nature of supply and operator name are not written back, so the rows keep only their
        /// order: all clttx rows first, then all paytx rows. A null model returns null. Any
        /// exception, such as a null list, is logged and also gives null.
        /// </summary>
        public DataTable GetDataTableFromJson(ECO jmodelECO)
        {
            DataTable _ecoDt = null;
            try
            {
                if (jmodelECO != null)
                {
                    _ecoDt = GetEcoDataTableStructure();

                    // Both lists must be non-null here; a null list throws inside the try and
                    // makes the whole result null.
                    foreach (ClttxDetail item in jmodelECO.clttx)
                    {
                        DataRow dr = _ecoDt.NewRow();

                        dr["Gstin_of_ecomm_operator"] = item.etin;
                        dr["Net_Value_of_Supplies"] = item.suppval;
                        dr["IGST_Amount"] = item.igst;
                        dr["CGST_Amount"] = item.cgst;
                        dr["SGST_Amount"] = item.sgst;
                        dr["Cess_Amount"] = item.cess;

                        _ecoDt.Rows.Add(dr);



                    }
                    foreach (PaytxDetail item in jmodelECO.paytx)
                    {
                        DataRow dr = _ecoDt.NewRow();

                        dr["Gstin_of_ecomm_operator"] = item.etin;
                        dr["Net_Value_of_Supplies"] = item.suppval;
                        dr["IGST_Amount"] = item.igst;
                        dr["CGST_Amount"] = item.cgst;
                        dr["SGST_Amount"] = item.sgst;
                        dr["Cess_Amount"] = item.cess;

                        _ecoDt.Rows.Add(dr);
                    }

                }
            }
            catch (Exception ex)
            {
                _ecoDt = null;
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return _ecoDt;
        }

        /// <summary>
        /// Each method builds a new table from this one layout: three text columns, then five
        /// decimal amount columns.
        /// </summary>
        private DataTable GetEcoDataTableStructure()
        {
            return
                 new DataTable
                 {
                     TableName = "eco",
                     Columns =
                     {
                        { "Nature_of_supply", typeof(string) },
                        { "Gstin_of_ecomm_operator", typeof(string) },
                        { "Ecomm_operator_name", typeof(string) },
                        { "Net_Value_of_Supplies",typeof(decimal)},
                        { "IGST_Amount",typeof(decimal)},
                        { "CGST_Amount",typeof(decimal)},
                        { "SGST_Amount",typeof(decimal)},
                        { "Cess_Amount",typeof(decimal)},
                     }
                 };
        }

        /// <summary>
        /// The lookup is case-sensitive, so "c" or "p" also map to "None".
        /// </summary>
        private string GetNatureofsupplyFromCode(string code)
        {
            string result = "None";

            switch (code)
            {
                case "C":
                    result = "Liable to collect tax u/s";
                    break;
                case "P":
                    result = "Liable to pay tax u/s 9(5)";
                    break;
            }
            return result;
        }

        /// <summary>
        /// Returns true if either mandatory text field is blank. A DBNull cell gives an empty
        /// string through ToString, so it counts as blank. For example, if both fields are empty on
        /// the first failure, errString becomes "Check Eco Section -&gt;  Mandatory field list :
        /// Nature of Supply, GSTIN of E-Commerce Operator". A later row missing only the GSTIN then
        /// appends ", GSTIN of E-Commerce Operator".
        /// </summary>
        public bool isEmptyField(DataRow dr)
        {
            string str = "";
            if (string.IsNullOrWhiteSpace(dr["Nature_of_supply"].ToString()))
            {
                str = "Nature of Supply";
            }

            if (string.IsNullOrWhiteSpace(dr["Gstin_of_ecomm_operator"].ToString()))
            {

                str = string.IsNullOrWhiteSpace(str) ? "GSTIN of E-Commerce Operator" : str + ", GSTIN of E-Commerce Operator";
            }

            if (string.IsNullOrWhiteSpace(str)) { return false; }

            // Only the first failure adds the prefix; later failures append just the field names.
            if (string.IsNullOrWhiteSpace(errString))
            {
                errString = "Check Eco Section " + "->  Mandatory field list : " + str;
            }
            else
            {
                errString += ", " + str;
            }

            return true;
        }

    }
}
