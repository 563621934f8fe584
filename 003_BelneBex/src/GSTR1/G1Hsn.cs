/*
 * Converts GST HSN summary data between three forms: raw source rows, a flat "hsn" DataTable used
 * for Excel or JSON, and the HSN model with either one detail list or separate b2b and b2c lists.
 * The static GlobalClass.lNEWHSN flag picks the form at every step: it routes calls to the "2"
 * variants and adds three extra columns to the table layout. The flag must keep the same value
 * from building a table to converting it, because the model methods read columns that exist only
 * in one layout. Row checks go through isEmptyField, which appends to the shared errString field
 * that callers read after a conversion.
 */
using Newtonsoft.Json.Linq;
using BelneBex.Class;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace BelneBex.GSTR1
{
    class G1Hsn
    {
        /// <summary>
        /// Set once by the constructor and read only by GetModel and GetModel2. When true, the rate
        /// is copied into the model, and rows whose Types_of_Good is "S" get UQC "NA" and quantity
        /// 0.
        /// </summary>
        private bool rpAfterApril2021;
        /// <summary>
        /// Collects mandatory-field messages across every isEmptyField call on this instance. Only
        /// GetExcelDataNew and GetExcelDataNew2 clear it, so the other conversion methods add to
        /// whatever text is already there.
        /// </summary>
        public string errString = "";

        public G1Hsn(bool _rpAfterApril2021 = false)
        {
            this.rpAfterApril2021 = _rpAfterApril2021;
        }

        #region convert data to excel

        /// <summary>
        /// Builds the Excel table from the grouped rows returned by FilterData. Rate_Of_Tax is
        /// never filled here, so it stays DBNull. A row that fails the mandatory check is still
        /// added; the failure shows only in errString.
        /// </summary>
        public DataTable GetExcelData(DataTable dtAll)
        {
            DataTable hsnTable = this.GetHSNDataTableStructure();
            DataRow[] vw_Hsn = dtAll.Select("Gst_scode='" + Utilities.GetSecCode("hsn") + "'");

            // FilterData returns a list of anonymous objects as object, so dynamic is needed to
            // read its members.
            dynamic lstVw_HSNGroup = FilterData(dtAll);

            foreach (var m in lstVw_HSNGroup)
            {
                DataRow row = hsnTable.NewRow();
                row["HSN"] = m.hsn;
                row["HSNDescription"] = Utilities.RemoveSpecialChars(m.description);
                // A blank unit is replaced with "OTH-OTHERS", so UQC never fails the mandatory
                // check for these rows.
                row["UQC"] = string.IsNullOrEmpty(m.uqc) ? "OTH-OTHERS" : m.uqc;
                // Math.Round on a decimal rounds half to even, so 12.345 becomes 12.34 and 12.355
                // becomes 12.36.
                row["Total_Quantity"] = Math.Round(Convert.ToDecimal(m.qty), 2);
                row["Total_Value"] = m.inv_value;
                row["Taxable_Value"] = m.tax_value;
                row["IGST_Amount"] = m.igst;
                row["SGST_Amount"] = m.sgst;
                row["CGST_Amount"] = m.cgst;
                row["Cess_Amount"] = m.cess;
                this.isEmptyField(row); // for check error
                hsnTable.Rows.Add(row);
            }

            return hsnTable;
        }

        /// <summary>
        /// With lNEWHSN set, work passes to GetExcelDataNew2. Otherwise each source column Hsn002
        /// to Hsn012 is copied one-to-one into the fixed layout, and errString is cleared first.
        /// </summary>
        public DataTable GetExcelDataNew(DataTable dtAll)
        {
            if (GlobalClass.lNEWHSN)
            {
                return GetExcelDataNew2(dtAll);
            }

            errString = "";
            DataTable hsnTable = this.GetHSNDataTableStructure();
            foreach (DataRow m in dtAll.Rows)
            {
                DataRow row = hsnTable.NewRow();
                row["HSN"] = m["Hsn002"].ConvertToString();
                row["HSNDescription"] = Utilities.RemoveSpecialChars(m["Hsn003"].ConvertToString());
                row["UQC"] = m["Hsn004"].ConvertToString();
                row["Total_Quantity"] = m["Hsn005"];
                row["Total_Value"] = m["Hsn006"];
                row["Taxable_Value"] = m["Hsn008"];
                row["Rate_Of_Tax"] = m["Hsn007"];
                row["IGST_Amount"] = m["Hsn009"];
                row["CGST_Amount"] = m["Hsn010"];
                row["SGST_Amount"] = m["Hsn011"];
                row["Cess_Amount"] = m["Hsn012"];
                this.isEmptyField(row); // for check error
                hsnTable.Rows.Add(row);
            }
            return hsnTable;
        }

        /// <summary>
        /// Adds a heading row each time the Hsn015 value changes, so the input must already be
        /// sorted by Hsn015 to get one heading per group. For Hsn015 values X, X, Y the output is:
        /// X heading, row, row, Y heading, row. Because hsntype starts as "", a leading run of
        /// empty Hsn015 values gets no heading. Heading rows set only HSN and skip the mandatory
        /// check.
        /// </summary>
        public DataTable GetExcelDataNew2(DataTable dtAll)
        {
            errString = "";
            DataTable hsnTable = this.GetHSNDataTableStructure();
            string hsntype = "";
            // Reset here and then counts the rows whose Hsn014 is "A0" for the current table, so a
            // second call does not add to the first count.
            GlobalClass.nHSNCount = 0;
            foreach (DataRow m in dtAll.Rows)
            {
                DataRow row = hsnTable.NewRow();
                if (hsntype != m["Hsn015"].ConvertToString())
                {
                    DataRow rowext = hsnTable.NewRow();
                    hsntype = m["Hsn015"].ConvertToString();
                    rowext["HSN"] = hsntype;
                    hsnTable.Rows.Add(rowext);
                }
                row["HSN"] = m["Hsn002"].ConvertToString();
                row["HSNDescription"] = Utilities.RemoveSpecialChars(m["Hsn003"].ConvertToString());
                row["UQC"] = m["Hsn004"].ConvertToString();
                row["Total_Quantity"] = m["Hsn005"];
                row["Total_Value"] = m["Hsn006"];
                row["Rate_Of_Tax"] = m["Hsn007"];
                row["Taxable_Value"] = m["Hsn008"];
                row["IGST_Amount"] = m["Hsn009"];
                row["CGST_Amount"] = m["Hsn010"];
                row["SGST_Amount"] = m["Hsn011"];
                row["Cess_Amount"] = m["Hsn012"];
                if (m["Hsn014"].ConvertToString() == "A0")
                {
                    GlobalClass.nHSNCount++;
                }
                this.isEmptyField(row); // for check error
                hsnTable.Rows.Add(row);
            }
            return hsnTable;
        }

        #endregion

        #region convert data to json

        /// <summary>
        /// Fills a table supplied by the caller, which must already have the layout's columns. It
        /// stops at the first row that fails the mandatory check: that row and all later groups are
        /// left out, and errString holds the reason.
        /// </summary>
        public DataTable GetJsonData(DataTable _hsnData, DataTable dtAll)
        {
            dynamic lstVw_HSNGroup = FilterData(dtAll);
            _hsnData.TableName = "hsn";
            foreach (var m in lstVw_HSNGroup)
            {
                DataRow row = _hsnData.NewRow();
                row["HSN"] = m.hsn;
                row["HSNDescription"] = Utilities.RemoveSpecialChars(m.description);
                row["UQC"] = string.IsNullOrEmpty(m.uqc) ? "OTH-OTHERS" : m.uqc;
                row["Total_Quantity"] = Math.Round(Convert.ToDecimal(m.qty), 2);
                row["Total_Value"] = m.inv_value;
                row["Taxable_Value"] = m.tax_value;
                row["IGST_Amount"] = m.igst;
                row["SGST_Amount"] = m.sgst;
                row["CGST_Amount"] = m.cgst;
                row["Cess_Amount"] = m.cess;
                if (isEmptyField(row))
                    break;

                _hsnData.Rows.Add(row);
            }

            return _hsnData;
        }

        /// <summary>
        /// Keeps rows where T52F06 is not "3", T52F03 is "2" and T52F47 is blank. These string
        /// columns must not be DBNull, because Field&lt;string&gt; returns null and Trim would then
        /// throw. Groups are keyed on HSN (falling back to the lower-cased description), rate
        /// T52F18, and PAM21F28 (or "Other").
        /// </summary>
        private object FilterData(DataTable dtAll)
        {
            // Group By HSN,Rate And POS 
            var lstVw_HSNGroup = (from m in dtAll.AsEnumerable()
                                  where m.Field<string>("T52F06").Trim() != "3"
                                   && m.Field<string>("T52F03").Trim() == "2"
                                   && string.IsNullOrEmpty(m.Field<string>("T52F47").Trim())
                                  group m by new
                                  {
                                      // Only the key uses the fallback. The projected hsn is the
                                      // first row's raw T52F08, so a group keyed on its
                                      // description still outputs an empty HSN, and isEmptyField
                                      // will flag it. Likewise, uqc is read from the same PAM21F28
                                      // column used as the third key part.
                                      hsn = string.IsNullOrEmpty(m.Field<string>("T52F08").Trim()) ? m.Field<string>("M14GM14F02").ToLower() : m.Field<string>("T52F08").Trim(),
                                      rate = m.Field<decimal>("T52F18"),
                                      pos = string.IsNullOrEmpty(m.Field<string>("PAM21F28").Trim()) ? "Other" : m.Field<string>("PAM21F28").Trim()
                                  }).OrderBy(g => g.First()["T52F08"]).ThenBy(g => g.First()["M14GM14F02"]).ThenBy(g => g.First()["PAM21F28"]).Select(
                    g => new
                    {
                        hsn = g.First()["T52F08"].ToString().Trim(),
                        description = g.First()["M14GM14F02"].ToString().Trim(),
                        uqc = g.First()["PAM21F28"].ToString().Trim(),
                        qty = g.Sum(y => y.Field<decimal>("T02FIELD06")),
                        inv_value = (Convert.ToDecimal(g.Sum(y => y.Field<decimal>("T52F13"))) +
                            Convert.ToDecimal(g.Sum(y => y.Field<decimal>("T52F25"))) +
                            Convert.ToDecimal(g.Sum(y => y.Field<decimal>("T52F26"))) +
                            Convert.ToDecimal(g.Sum(y => y.Field<decimal>("T52F39")))),
                        tax_value = g.Sum(y => y.Field<decimal>("T52F13")),
                        igst = g.Sum(y => y.Field<decimal>("T52F19")),
                        sgst = g.Sum(y => y.Field<decimal>("T52F15")),
                        cgst = g.Sum(y => y.Field<decimal>("T52F17")),
                        cess = g.Sum(y => y.Field<decimal>("T52F39"))
                    }
                ).ToList();
            // inv_value is the taxable value plus T52F25, T52F26 and cess. For example, 100 + 9 +
            // 9 + 1 gives 119.
            return lstVw_HSNGroup;
        }

        /// <summary>
        /// Copies the source columns into the caller's table and also writes Types_of_Good, a
        /// column that GetHSNDataTableStructure does not create, so the caller's table must supply
        /// it. As in GetJsonData, the first row that fails the mandatory check ends the loop and is
        /// not added.
        /// </summary>
        public DataTable GetJsonDataNew(DataTable _hsnData, DataTable dtAll)
        {
            _hsnData.TableName = "hsn";
            foreach (DataRow m in dtAll.Rows)
            {
                DataRow row = _hsnData.NewRow();
                row["HSN"] = m["Hsn002"].ConvertToString();
                row["HSNDescription"] = Utilities.RemoveSpecialChars(m["Hsn003"].ConvertToString());
                row["UQC"] = m["Hsn004"].ConvertToString();
                row["Total_Quantity"] = m["Hsn005"];
                row["Total_Value"] = m["Hsn006"];
                row["Rate_Of_Tax"] = m["Hsn007"];
                row["Taxable_Value"] = m["Hsn008"];
                row["IGST_Amount"] = m["Hsn009"];
                row["CGST_Amount"] = m["Hsn010"];
                row["SGST_Amount"] = m["Hsn011"];
                row["Cess_Amount"] = m["Hsn012"];
                row["Types_of_Good"] = m["Hsn013"];
                // In the new layout, the official description comes from Hsn016 and the user text
                // from Hsn003. The group code and name are also kept so GetModel2 can split rows
                // by the code.
                if (GlobalClass.lNEWHSN)
                {
                    row["HSNDescription"] = Utilities.RemoveSpecialChars(m["Hsn016"].ConvertToString());
                    row["HSNUserDescription"] = Utilities.RemoveSpecialChars(m["Hsn003"].ConvertToString());
                    row["HSN_GCODE"] = m["Hsn014"].ConvertToString();
                    row["HSN_NM"] = m["Hsn015"].ConvertToString();
                }
                if (isEmptyField(row))
                    break;

                _hsnData.Rows.Add(row);
            }
            return _hsnData;
        }
        #endregion

        #region convert json to data table

        /// <summary>
        /// Numbers the rows from 1 in table order and keeps only the part of UQC before the first
        /// '-': "OTH-OTHERS" becomes "OTH", while "NOS" stays as it is. When rpAfterApril2021 is
        /// set, each row needs a non-null Rate_Of_Tax and a Types_of_Good column, because
        /// Convert.ToDecimal throws on DBNull.
        /// </summary>
        public HSN GetModel(DataTable dt)
        {
            if (GlobalClass.lNEWHSN)
            {
                return GetModel2(dt);
            }

            HSN jmodelHSN = new HSN();
            var data = new List<HSNDetail>();
            int i = 1;
            foreach (DataRow row in dt.Rows)
            {
                var hsnDetail = new HSNDetail();
                hsnDetail.num = i++;
                hsnDetail.hsn_sc = Convert.ToString(row["HSN"]);
                hsnDetail.desc = Convert.ToString(row["HSNDescription"]);
                if (!string.IsNullOrEmpty(Convert.ToString(row["UQC"])) && Convert.ToString(row["UQC"]).Contains("-"))
                {
                    hsnDetail.uqc = Convert.ToString(row["UQC"]).Split('-')[0];
                }
                else
                {
                    hsnDetail.uqc = Convert.ToString(row["UQC"]);
                }

                hsnDetail.qty = Convert.ToDecimal(row["Total_Quantity"]);
                hsnDetail.val = Convert.ToDecimal(row["Total_Value"]);
                if (this.rpAfterApril2021)
                {
                    // After April 2021 the total value is cleared and the rate is sent instead;
                    // service rows also drop their quantity and unit.
                    hsnDetail.val = null;
                    hsnDetail.rt = Convert.ToDecimal(row["Rate_Of_Tax"]);
                    if (Convert.ToString(row["Types_of_Good"]).ToUpper() == "S")
                    {
                        hsnDetail.uqc = "NA";
                        hsnDetail.qty = 0M;
                    }
                }
                hsnDetail.txval = Convert.ToDecimal(row["Taxable_Value"]);
                hsnDetail.iamt = Convert.ToDecimal(row["IGST_Amount"]);
                hsnDetail.samt = Convert.ToDecimal(row["SGST_Amount"]);
                hsnDetail.camt = Convert.ToDecimal(row["CGST_Amount"]);
                hsnDetail.csamt = Convert.ToDecimal(row["Cess_Amount"]);

                data.Add(hsnDetail);
            }
            jmodelHSN.data = data;
            return jmodelHSN;
        }

        /// <summary>
        /// Rows whose trimmed HSN_GCODE is "A0" go to hsn_b2b, and every other row goes to hsn_b2c.
        /// Only b2b entries are numbered, counting 1, 2, 3 among b2b rows alone. Neither list
        /// receives Total_Value. The HSN_GCODE and HSNUserDescription columns exist only in the
        /// lNEWHSN layout.
        /// </summary>
        public HSN GetModel2(DataTable dt)
        {
            HSN jmodelHSN = new HSN();
            var b2b = new List<HSNB2B>();
            var b2c = new List<HSNB2C>();
            int i = 1;
            foreach (DataRow row in dt.Rows)
            {
                var b2bDetail = new HSNB2B();
                // A fresh object of each kind is created on every pass, but only the one matching
                // the row's code is filled and stored.
                var b2cDetail = new HSNB2C();

                if (!string.IsNullOrEmpty(Convert.ToString(row["HSN_GCODE"])) && Convert.ToString(row["HSN_GCODE"]).Trim() == "A0")
                {
                    b2bDetail.num = i++;
                    b2bDetail.hsn_sc = Convert.ToString(row["HSN"]);
                    b2bDetail.desc = Convert.ToString(row["HSNDescription"]);
                    b2bDetail.user_desc = Convert.ToString(row["HSNUserDescription"]);
                    if (!string.IsNullOrEmpty(Convert.ToString(row["UQC"])) && Convert.ToString(row["UQC"]).Contains("-"))
                    {
                        b2bDetail.uqc = Convert.ToString(row["UQC"]).Split('-')[0];
                    }
                    else
                    {
                        b2bDetail.uqc = Convert.ToString(row["UQC"]);
                    }

                    b2bDetail.qty = Convert.ToDecimal(row["Total_Quantity"]);
                    if (this.rpAfterApril2021)
                    {
                        b2bDetail.rt = Convert.ToDecimal(row["Rate_Of_Tax"]);
                        if (Convert.ToString(row["Types_of_Good"]).ToUpper() == "S")
                        {
                            b2bDetail.uqc = "NA";
                            b2bDetail.qty = 0M;
                        }
                    }
                    b2bDetail.txval = Convert.ToDecimal(row["Taxable_Value"]);
                    b2bDetail.iamt = Convert.ToDecimal(row["IGST_Amount"]);
                    b2bDetail.samt = Convert.ToDecimal(row["SGST_Amount"]);
                    b2bDetail.camt = Convert.ToDecimal(row["CGST_Amount"]);
                    b2bDetail.csamt = Convert.ToDecimal(row["Cess_Amount"]);

                    b2b.Add(b2bDetail);
                }
                else
                {
                    b2cDetail.hsn_sc = Convert.ToString(row["HSN"]);
                    b2cDetail.desc = Convert.ToString(row["HSNDescription"]);
                    b2cDetail.user_desc = Convert.ToString(row["HSNUserDescription"]);
                    if (!string.IsNullOrEmpty(Convert.ToString(row["UQC"])) && Convert.ToString(row["UQC"]).Contains("-"))
                    {
                        b2cDetail.uqc = Convert.ToString(row["UQC"]).Split('-')[0];
                    }
                    else
                    {
                        b2cDetail.uqc = Convert.ToString(row["UQC"]);
                    }

                    b2cDetail.qty = Convert.ToDecimal(row["Total_Quantity"]);
                    if (this.rpAfterApril2021)
                    {
                        b2cDetail.rt = Convert.ToDecimal(row["Rate_Of_Tax"]);
                        if (Convert.ToString(row["Types_of_Good"]).ToUpper() == "S")
                        {
                            b2cDetail.uqc = "NA";
                            b2cDetail.qty = 0M;
                        }
                    }
                    b2cDetail.txval = Convert.ToDecimal(row["Taxable_Value"]);
                    b2cDetail.iamt = Convert.ToDecimal(row["IGST_Amount"]);
                    b2cDetail.samt = Convert.ToDecimal(row["SGST_Amount"]);
                    b2cDetail.camt = Convert.ToDecimal(row["CGST_Amount"]);
                    b2cDetail.csamt = Convert.ToDecimal(row["Cess_Amount"]);

                    b2c.Add(b2cDetail);
                }
                
            }
            jmodelHSN.hsn_b2b = b2b;
            jmodelHSN.hsn_b2c = b2c;
            return jmodelHSN;
        }

        /// <summary>
        /// Reverses GetModel into the fixed layout. A null model gives null. Null val or rt become
        /// 0. Any exception, including one raised by a null data list in the foreach, is logged and
        /// turns the result into null, so callers must check for null.
        /// </summary>
        public DataTable GetDataTableFromJson(HSN jmodelHSN)
        {
            if (GlobalClass.lNEWHSN)
            {
                return GetDataTableFromJson2(jmodelHSN);
            }

            DataTable dt = null;
            try
            {
                if (jmodelHSN != null)
                {
                    dt = GetHSNDataTableStructure();
                    foreach (HSNDetail hsndetail in jmodelHSN.data)
                    {
                        DataRow row = dt.NewRow();
                        row["HSN"] = hsndetail.hsn_sc;
                        row["HSNDescription"] = hsndetail.desc;
                        row["UQC"] = hsndetail.uqc;
                        row["Total_Quantity"] = hsndetail.qty;
                        // The null check is needed because GetModel clears val for returns after
                        // April 2021.
                        row["Total_Value"] = hsndetail.val == null ? 0 : hsndetail.val;
                        row["Rate_Of_Tax"] = hsndetail.rt == null ? 0 : hsndetail.rt;
                        row["Taxable_Value"] = hsndetail.txval;
                        row["IGST_Amount"] = hsndetail.iamt;
                        row["CGST_Amount"] = hsndetail.camt;
                        row["SGST_Amount"] = hsndetail.samt;
                        row["Cess_Amount"] = hsndetail.csamt;
                        dt.Rows.Add(row);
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
        /// Writes every b2b entry first, then every b2c entry, into one table, so the original row
        /// order is not kept. HSN_GCODE, HSN_NM and Total_Value are not set in the rebuilt rows.
        /// Null rates become 0, and failures are logged and return null just as in
        /// GetDataTableFromJson.
        /// </summary>
        public DataTable GetDataTableFromJson2(HSN jmodelHSN)
        {
            DataTable dt = null;
            try
            {
                if (jmodelHSN != null)
                {
                    dt = GetHSNDataTableStructure();
                    foreach (HSNB2B hsndetail in jmodelHSN.hsn_b2b)
                    {
                        DataRow row = dt.NewRow();
                        row["HSN"] = hsndetail.hsn_sc;
                        row["HSNDescription"] = hsndetail.desc;
                        row["HSNUserDescription"] = hsndetail.user_desc;
                        row["UQC"] = hsndetail.uqc;
                        row["Total_Quantity"] = hsndetail.qty;
                        row["Taxable_Value"] = hsndetail.txval;
                        row["CGST_Amount"] = hsndetail.camt;
                        row["SGST_Amount"] = hsndetail.samt;
                        row["IGST_Amount"] = hsndetail.iamt;
                        row["Rate_Of_Tax"] = hsndetail.rt == null ? 0 : hsndetail.rt;
                        row["Cess_Amount"] = hsndetail.csamt;
                        dt.Rows.Add(row);
                    }
                    foreach (HSNB2C hsndetail in jmodelHSN.hsn_b2c)
                    {
                        DataRow row = dt.NewRow();
                        row["HSN"] = hsndetail.hsn_sc;
                        row["HSNDescription"] = hsndetail.desc;
                        row["HSNUserDescription"] = hsndetail.user_desc;
                        row["UQC"] = hsndetail.uqc;
                        row["Total_Quantity"] = hsndetail.qty;
                        row["Taxable_Value"] = hsndetail.txval;
                        row["CGST_Amount"] = hsndetail.camt;
                        row["SGST_Amount"] = hsndetail.samt;
                        row["IGST_Amount"] = hsndetail.iamt;
                        row["Rate_Of_Tax"] = hsndetail.rt == null ? 0 : hsndetail.rt;
                        row["Cess_Amount"] = hsndetail.csamt;
                        dt.Rows.Add(row);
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

        #endregion

        #region HSN DataTable Structure for Excel or Json

        /// <summary>
        /// Defines the shared layout of eleven columns: three text columns and eight decimal amount
        /// columns. Three text columns are added when lNEWHSN is set. The flag is read each time a
        /// table is built, so the column set follows its current value.
        /// </summary>
        private DataTable GetHSNDataTableStructure()
        {
            DataTable dt = new DataTable();
            dt.TableName = "hsn";
            dt.Columns.Add("HSN", typeof(string));
            dt.Columns.Add("HSNDescription", typeof(string));
            dt.Columns.Add("UQC", typeof(string));
            dt.Columns.Add("Total_Quantity", typeof(decimal));
            dt.Columns.Add("Total_Value", typeof(decimal));
            dt.Columns.Add("Rate_Of_Tax", typeof(decimal));
            dt.Columns.Add("Taxable_Value", typeof(decimal));
            dt.Columns.Add("IGST_Amount", typeof(decimal));
            dt.Columns.Add("CGST_Amount", typeof(decimal));
            dt.Columns.Add("SGST_Amount", typeof(decimal));
            dt.Columns.Add("Cess_Amount", typeof(decimal));
            if (GlobalClass.lNEWHSN)
            {
                dt.Columns.Add("HSNUserDescription", typeof(string));
                dt.Columns.Add("HSN_GCODE", typeof(string));
                dt.Columns.Add("HSN_NM", typeof(string));
            }
            return dt;
        }

        /// <summary>
        /// Returns true when HSN or UQC is blank, and records which one. DBNull.ToString() gives
        /// "", so missing values count as blank. The first failure starts the message with its
        /// prefix, and later failures append ", " and their columns. For example, a row missing
        /// both gives "... : HSN, UQC", and a later row missing UQC turns it into "... : HSN, UQC,
        /// UQC".
        /// </summary>
        public bool isEmptyField(DataRow dr)
        {
            string columns = "";
            if (string.IsNullOrWhiteSpace(dr["HSN"].ToString()))
            {
                columns = "HSN";
            }
            if (string.IsNullOrWhiteSpace(dr["UQC"].ToString()))
            {
                columns = string.IsNullOrWhiteSpace(columns) ? "UQC" : columns + ", UQC";
            }

            if (string.IsNullOrWhiteSpace(columns))
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(errString))
            {
                errString = "Check HSN Section ->  Mandatory field list : " + columns;
            }
            else
            {
                errString = errString + ", " + columns;
            }
            return true;
        }

        #endregion
    }
}
