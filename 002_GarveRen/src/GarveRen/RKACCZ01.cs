/*
 * Records an imported or changed entity in the RKACCZ01 table, and for product (PROD) and
 * transaction (TRAN) entries also writes linked child rows to RKZC01. AddZoomingRecord builds or
 * accepts an RKACCZ01 model and inserts it. It then fills the cached dtCZ01 table from related
 * tables, or restamps its existing rows when the action is "D", and bulk-writes those rows. It may
 * also add an RKANDR02 row plus RKANDR04 detail rows. The helpers all read objZ01, so they only
 * work after AddZoomingRecord has set it.
 */
using System;
using System.Data;
using System.Linq;
using System.IO;

namespace GarveRen
{
    public class ZoomingHandler
    {
        /// <summary>
        /// May be null. Then PreapreZoomingModel returns null, and the RKANDR02 step skips every
        /// check that needs parameters.
        /// </summary>
        private Parameters objParameters;
        private GlobalDataHolder objGlobal;
        /// <summary>
        /// The model most recently inserted by AddZoomingRecord. PrepareZoomingModelC01,
        /// UpdateZoomingRecordCZ01, ProductCodeEffect and TransactionEffect all read it.
        /// </summary>
        private RKACCZ01 objZ01;
        /// <summary>
        /// Created once with RKZC01's schema and kept across calls, so rows built for one entity
        /// are still here on the next call unless cleared.
        /// </summary>
        private DataTable dtCZ01;

        /// <summary>
        /// Without objParameters, a caller must pass a ready model to AddZoomingRecord, or nothing
        /// is written.
        /// </summary>
        public ZoomingHandler(GlobalDataHolder objGlobal, Parameters objParameters = null)
        {
            this.objGlobal = objGlobal;
            this.objParameters = objParameters;
        }

        /// <summary>
        /// A non-blank childVoucherCode replaces the imported entity's code in both ZM01F04 and the
        /// record-number lookup, so the two always refer to the same code.
        /// </summary>
        private RKACCZ01 PreapreZoomingModel(string childVoucherCode = "")
        {
            if (objParameters == null) // cannot prepare model without this.
                return null;
            var objModel = new RKACCZ01();
            // The next id is MAX(RECNO())+1, zero-padded to ten digits; ZM01F02 gets the same
            // value.
            objModel.ZM01F01 = GetUniqueid("RKACCZ01");
            objModel.ZM01F02 = objModel.ZM01F01;
            // The "YR." prefix is stripped off again when RKANDR02's R02F02 is filled.
            objModel.ZM01F03 = "YR." + objParameters.DBFName;
            objModel.ZM01F04 = (String.IsNullOrWhiteSpace(childVoucherCode)) ? objParameters.Actual_Code_of_Imported_Entity : childVoucherCode;
            objModel.ZM01F05 = objParameters.EntryType.ToString();
            objModel.ZM01F06 = objParameters.ZoomingAction.ToString();
            objModel.ZM01F07 = objGlobal.objGlobalSetupData.YearNo;
            objModel.ZM01F08 = "";
            objModel.ZM01F09 = "";
            objModel.ZM01F10 = false;
            objModel.ZM01F11 = false;
            // The position of that code's row in the DBF named by the parameters, or 0 when not
            // found; the summary child rows reuse this number.
            objModel.ZM01F12 = GetRecordNumber(objParameters.DBFName, objParameters.CodeFieldName, (String.IsNullOrWhiteSpace(childVoucherCode)
                                                                                                            ? objParameters.Actual_Code_of_Imported_Entity : childVoucherCode));
            objModel.ZM01F13 = DateTime.Now;
            objModel.ZM01F14 = 0;

            return objModel;
        }

        /// <summary>
        /// Links a child row to the current objZ01. ZC01F05 joins the trimmed entry type and the
        /// action, e.g. "TRAN " and "E" give "TRAN-E".
        /// </summary>
        private RKZC01 PrepareZoomingModelC01(string recordFlag, string childCode, int recNo)
        {
            var objModel = new RKZC01();
            objModel.ZC01F01 = objZ01.ZM01F01;
            objModel.ZC01F02 = objZ01.ZM01F04;
            objModel.ZC01F03 = recordFlag;
            objModel.ZC01F04 = childCode;
            objModel.ZC01F05 = objZ01.ZM01F05.TrimEnd() + "-" + objZ01.ZM01F06;
            objModel.ZC01F06 = recNo;
            return objModel;
        }

        /// <summary>
        /// A null model is built from objParameters; if that also yields null, nothing is written
        /// at all.
        /// </summary>
        public void AddZoomingRecord(RKACCZ01 objModel = null, string childVoucherCode = "")
        {
            if (objModel == null)
                objModel = PreapreZoomingModel(childVoucherCode);
            if (objModel != null)
            {
                // objZ01 must be set before the switch below, because every child-row helper reads
                // it rather than objModel.
                objZ01 = objModel; // preserving the model for further development. Don't remove this line.
                // Each column is queued as a named parameter on _params, then
                // ExecuteQueryWithParameters runs with the table name.
                objGlobal.dbHandler_Year._params.Add("ZM01F01", objModel.ZM01F01);
                objGlobal.dbHandler_Year._params.Add("ZM01F02", objModel.ZM01F02);
                objGlobal.dbHandler_Year._params.Add("ZM01F03", objModel.ZM01F03);
                objGlobal.dbHandler_Year._params.Add("ZM01F04", objModel.ZM01F04);
                objGlobal.dbHandler_Year._params.Add("ZM01F05", objModel.ZM01F05);
                objGlobal.dbHandler_Year._params.Add("ZM01F06", objModel.ZM01F06);
                objGlobal.dbHandler_Year._params.Add("ZM01F07", objModel.ZM01F07);
                objGlobal.dbHandler_Year._params.Add("ZM01F08", objModel.ZM01F08);
                objGlobal.dbHandler_Year._params.Add("ZM01F09", objModel.ZM01F09);
                objGlobal.dbHandler_Year._params.Add("ZM01F10", objModel.ZM01F10);
                objGlobal.dbHandler_Year._params.Add("ZM01F11", objModel.ZM01F11);
                objGlobal.dbHandler_Year._params.Add("ZM01F12", objModel.ZM01F12);
                objGlobal.dbHandler_Year._params.Add("ZM01F13", objModel.ZM01F13);
                objGlobal.dbHandler_Year._params.Add("ZM01F14", objModel.ZM01F14);
                objGlobal.dbHandler_Year.ExecuteQueryWithParameters("RKACCZ01");
                // Only PROD and TRAN produce RKZC01 rows; every other entry type goes straight to
                // the RKANDR02 step.
                switch (objZ01.ZM01F05) // Action by entry type
                {
                    case "PROD":
                        PrepareCZ01();
                        // For "D", the rows left in dtCZ01 by the previous call are restamped with
                        // the new id and type-action and written again. On a first call the table
                        // is empty and nothing is written.
                        if (objZ01.ZM01F06 == "D")
                        {
                            UpdateZoomingRecordCZ01();
                            AddZoomingRecordCZ01();
                        }
                        else
                        {
                            // Cleared first so the rows written come only from this entity's
                            // related records.
                            dtCZ01.Rows.Clear();
                            ProductCodeEffect();
                            AddZoomingRecordCZ01();
                        }
                        break;
                    case "TRAN":
                        PrepareCZ01();
                        if (objZ01.ZM01F06 == "D")
                        {
                            UpdateZoomingRecordCZ01();
                            AddZoomingRecordCZ01();
                        }
                        else
                        {
                            dtCZ01.Rows.Clear();
                            TransactionEffect();
                            AddZoomingRecordCZ01();
                        }
                        break;
                }
                AddZoomingRecordRKANDR02(objModel);
            }
        }

        /// <summary>
        /// The WHERE 1=2 query returns no rows, only the column layout, which NewRow needs.
        /// </summary>
        private void PrepareCZ01()
        {
            if (dtCZ01 == null)
                dtCZ01 = objGlobal.dbHandler_Year.GetDataTable("SELECT * FROM RKZC01 WHERE 1=2");
        }

        /// <summary>
        /// Adds a row only when no row already has the same ZC01F01, flag and child code. For
        /// example, two detail lines with the same AB code keep only the first line's record
        /// number.
        /// </summary>
        private void PrepareZoomingRecordCZ01(RKZC01 objModel)
        {
            if (objModel != null && dtCZ01 != null)
            {
                if (dtCZ01.AsEnumerable().Where(r => r.Field<string>("ZC01F01") == objModel.ZC01F01 && r.Field<string>("ZC01F03") == objModel.ZC01F03
                                      && r.Field<string>("ZC01F04") == objModel.ZC01F04).Count() == 0)
                {
                    DataRow dr = dtCZ01.NewRow();
                    dr["ZC01F01"] = objModel.ZC01F01;
                    dr["ZC01F02"] = objModel.ZC01F02;
                    dr["ZC01F03"] = objModel.ZC01F03;
                    dr["ZC01F04"] = objModel.ZC01F04;
                    dr["ZC01F05"] = objModel.ZC01F05;
                    dr["ZC01F06"] = objModel.ZC01F06;
                    dtCZ01.Rows.Add(dr);
                }
            }
        }

        /// <summary>
        /// Only ZC01F01 and ZC01F05 change. The flag, child code, ZC01F02 and record number stay as
        /// they were for the earlier entity.
        /// </summary>
        private void UpdateZoomingRecordCZ01()
        {
            if (dtCZ01 == null) return;
            foreach (DataRow dr in dtCZ01.Rows)
            {
                dr["ZC01F01"] = objZ01.ZM01F01;
                dr["ZC01F05"] = objZ01.ZM01F05.TrimEnd() + "-" + objZ01.ZM01F06;
            }
        }

        /// <summary>
        /// FillDBF is skipped for an empty table, so an entity with no related records writes no
        /// child rows.
        /// </summary>
        private void AddZoomingRecordCZ01()
        {
            if (dtCZ01 != null && dtCZ01.Rows.Count > 0)
                objGlobal.dbHandler_Year.FillDBF(dtCZ01, "RKZC01");
        }

        /// <summary>
        /// The guards run in order, and any failure ends the method with nothing written.
        /// </summary>
        private void AddZoomingRecordRKANDR02(RKACCZ01 objModel)
        {
            // Requires the _LSYNCANDR setup flag and an RKANDR02.DBF file in the year folder.
            if (!objGlobal.objGlobalSetupData._LSYNCANDR || !File.Exists(Path.Combine(objGlobal.YearFilePath, "RKANDR02.DBF"))) return; // no suppport in Basic / file not found
            if (objModel == null) return;
            // The model's action must match objParameters.Action, even though ZM01F06 was built
            // from ZoomingAction.
            if (objParameters != null && objModel.ZM01F06 != objParameters.Action.ToString()) return;
            // Membership is tested with String.Contains on the comma list, so any substring of the
            // list passes, not just whole entries.
            if (!"ACCT,PROD,TRAN,ADDR,M01OP,M21OP,AFST,OSECLEAR,RKACCM13,RKACCM14,AUDT,AUDD".Contains(objModel.ZM01F05)) return;
            if (objParameters != null && objModel.ZM01F05 == "AUDT" && !"OS,BR,CR".Contains(objParameters.SubVoucherType)) return;
            // Deletes of TRAN, PROD and ACCT entries are never sent.
            if (objModel.ZM01F06 == "D" && "TRAN,PROD,ACCT".Contains(objModel.ZM01F05)) return; // no support
            string tenderDetails = "";
            string R02F11 = "";
            if (objParameters != null)
            {
                if ((objModel.ZM01F06 == "E" && "TRAN,OSECLEAR,AUDT".Contains(objModel.ZM01F05))
                || (objModel.ZM01F06 == "D" && objModel.ZM01F05 == "TRAN" && "BR,CR,OS".Contains(objParameters.SubVoucherType)))
                {
                    // Reads T49F02C from the RKACCT49 row whose T49F01 is the entity code and
                    // whose T49F00 is "A". An AUDT entry without such text writes nothing.
                    tenderDetails = objGlobal.dbHandler_Year.GetData("SELECT T49F02C FROM RKACCT49 WHERE T49F01=? AND T49F00=?", objModel.ZM01F04, "A").AsEnumerable().Select(r => r[0]).FirstOrDefault().ConvertToString();
                    if (objModel.ZM01F05 == "AUDT" && String.IsNullOrWhiteSpace(tenderDetails)) return;
                    // Ten uppercase hex characters from a new GUID. This key is stored in R02F11
                    // and repeated in each RKANDR04 row so the two tables link.
                    R02F11 = Guid.NewGuid().ToString().Replace("-", "").Substring(0, 10).ToUpper();
                }
            }
            // Gives back the plain DBF name.
            objGlobal.dbHandler_Year._params.Add("R02F02", objModel.ZM01F03.Replace("YR.",""));
            objGlobal.dbHandler_Year._params.Add("R02F03", objModel.ZM01F06);
            objGlobal.dbHandler_Year._params.Add("R02F04", objModel.ZM01F04);
            objGlobal.dbHandler_Year._params.Add("R02F05", objModel.ZM01F05);
            objGlobal.dbHandler_Year._params.Add("R02F06", (objParameters == null) ? "" : objParameters.Guid_of_Exported_Entity);
            objGlobal.dbHandler_Year._params.Add("R02F07", "");
            objGlobal.dbHandler_Year._params.Add("R02F08", "P");
            objGlobal.dbHandler_Year._params.Add("R02F09", objModel.ZM01F13);
            objGlobal.dbHandler_Year._params.Add("R02F10", DateTime.Now);
            objGlobal.dbHandler_Year._params.Add("R02F11", (String.IsNullOrWhiteSpace(tenderDetails)) ? "" : R02F11);
            objGlobal.dbHandler_Year._params.Add("R02F12", "S");
            objGlobal.dbHandler_Year._params.Add("R02F13", "");
            objGlobal.dbHandler_Year.ExecuteQueryWithParameters("RKANDR02");
            // One RKANDR04 row per non-empty comma item, e.g. "X,,Y" gives two rows, X and Y, both
            // keyed by R02F11.
            if (!String.IsNullOrWhiteSpace(tenderDetails)) // if the document has advance, then additional information is inserted in RKANDR04 file
            {
                string[] details = tenderDetails.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string str in details)
                {
                    objGlobal.dbHandler_Year._params.Add("R04F01", R02F11);
                    objGlobal.dbHandler_Year._params.Add("R04F02", str);
                    objGlobal.dbHandler_Year.ExecuteQueryWithParameters("RKANDR04");
                }
            }
        }

        /// <summary>
        /// An empty table or an unparsable maximum leaves recno at 0, so the first id is
        /// "0000000001"; a maximum of 41 gives "0000000042".
        /// </summary>
        public string GetUniqueid(string zoomingFile = "RKACCZ01")
        {
            int recno = 0;
            // The table name is joined directly into the SQL text.
            int.TryParse((objGlobal.dbHandler_Year.GetFieldValue("SELECT MAX(RECNO()) AS RNO FROM " + zoomingFile)).ConvertToString(), out recno);
            recno++;
            return recno.ToString().PadLeft(10, '0');
        }

        /// <summary>
        /// Returns 0 when codeField is blank, when no row matches, or when the value does not
        /// parse. With several matches, the first row returned is used.
        /// </summary>
        public int GetRecordNumber(string dbfName, string codeField, string code)
        {
            int recno = 0;
            string strRecno = "";
            if (!String.IsNullOrWhiteSpace(codeField))
            {
                // The table and field names are formatted into the SQL, and only the code is
                // passed as a parameter.
                strRecno = objGlobal.dbHandler_Year.GetData(String.Format("SELECT RECNO() AS RNO FROM {0} WHERE {1} = ?", dbfName, codeField), code).AsEnumerable().Select(r => r[0]).FirstOrDefault().ConvertToString();
            }
            int.TryParse(strRecno, out recno);
            return recno;
        }

        /// <summary>
        /// Reads objZ01.ZM01F04 as the product code. Each block depends on its own setup flag.
        /// </summary>
        private void ProductCodeEffect()
        {
            if (objGlobal.objGlobalSetupData._SRNOSTOCK)
            {
                // A BA row with ".T." and the product's record number is added when any RKACCT06
                // row has this code in FIELD11 and 'O' in FIELD40.
                if (Convert.ToInt32(objGlobal.dbHandler_Year.GetData("SELECT count(*) FROM RKACCT06 WHERE FIELD11=? AND FIELD40='O'", objZ01.ZM01F04).Rows[0][0]) > 0)
                    PrepareZoomingRecordCZ01(PrepareZoomingModelC01("BA", ".T.", objZ01.ZM01F12));
            }
            
            // Batch or location stock turns on the RKACCT11 rows. FIELD14 stands alone in the
            // WHERE clause as a condition.
            if (objGlobal.objGlobalSetupData._ABATCHSTK || objGlobal.objGlobalSetupData._LOCATIONW)
            {
                var dtRKT11 = objGlobal.dbHandler_Year.GetData(
                                @"SELECT RECNO() AS RNO ,FIELD01,FIELD13 FROM RKACCT11 WHERE FIELD08=? AND FIELD14" // BD and BE
                                                , objZ01.ZM01F04);
                // Each RKACCT11 row can give a BE row (FIELD13) and a BD row (FIELD01), both
                // carrying that row's own record number.
                foreach (DataRow dr in dtRKT11.Rows)
                {
                    if (!String.IsNullOrWhiteSpace(dr["FIELD13"].ConvertToString())) // BE
                        PrepareZoomingRecordCZ01(PrepareZoomingModelC01("BE", dr["FIELD13"].ConvertToString(), Convert.ToInt32(dr["RNO"])));
                    if (!String.IsNullOrWhiteSpace(dr["FIELD01"].ConvertToString())) // BD
                        PrepareZoomingRecordCZ01(PrepareZoomingModelC01("BD", dr["FIELD01"].ConvertToString(), Convert.ToInt32(dr["RNO"])));
                }
                // BB and BC marker rows are added only when at least one RKACCT11 row matched.
                if (dtRKT11.Rows.Count > 0)
                {
                    PrepareZoomingRecordCZ01(PrepareZoomingModelC01("BB", ".T.", objZ01.ZM01F12));
                    PrepareZoomingRecordCZ01(PrepareZoomingModelC01("BC", ".T.", objZ01.ZM01F12));
                }
            }
        }

        /// <summary>
        /// Builds the TRAN child rows from the header (RKACCT41), RKACCT01 rows and RKACCT02 detail
        /// lines for the voucher code in ZM01F04. Nothing is added when no header exists.
        /// </summary>
        private void TransactionEffect()
        {
            // The caller already sends "D" down the restamp path instead, so this guard returns
            // before any query.
            if (objZ01.ZM01F06 == "D") return;
            // Only the first header row is read.
            var dtMain = objGlobal.dbHandler_Year.GetData("SELECT FIELD04,FIELD05,FIELD31,FIELD75,RECNO() AS RNO FROM RKACCT41 WHERE FIELD01=?", objZ01.ZM01F04);
            bool serviceAccounting = false, itemAccoutning = false, serialNumberEffect = false;
            if (dtMain.Rows.Count > 0)
            {
                /***************** CZ01 ZOOMING FILE DATA PREPARATION BELOW ***************************/
                if (!String.IsNullOrWhiteSpace(dtMain.Rows[0]["FIELD04"].ConvertToString())) // AA - Voucher's Party Master, if filled
                    PrepareZoomingRecordCZ01(PrepareZoomingModelC01("AA", dtMain.Rows[0]["FIELD04"].ConvertToString(),Convert.ToInt32(dtMain.Rows[0]["RNO"])));
                if (!String.IsNullOrWhiteSpace(dtMain.Rows[0]["FIELD05"].ConvertToString())) // AA
                    PrepareZoomingRecordCZ01(PrepareZoomingModelC01("AA", dtMain.Rows[0]["FIELD05"].ConvertToString(), Convert.ToInt32(dtMain.Rows[0]["RNO"])));
                if (!String.IsNullOrWhiteSpace(dtMain.Rows[0]["FIELD31"].ConvertToString())) // AA
                    PrepareZoomingRecordCZ01(PrepareZoomingModelC01("AA", dtMain.Rows[0]["FIELD31"].ConvertToString(), Convert.ToInt32(dtMain.Rows[0]["RNO"])));
                // The AS row is added even when FIELD75 is blank.
                PrepareZoomingRecordCZ01(PrepareZoomingModelC01("AS", dtMain.Rows[0]["FIELD75"].ConvertToString(), Convert.ToInt32(dtMain.Rows[0]["RNO"]))); // AS Always
                // RKACCT01 codes are added as AA with no blank check. A blank code still adds a
                // row, deduplicated like any other.
                var dtSales = objGlobal.dbHandler_Year.GetData("SELECT FIELD03,RECNO() AS RNO FROM RKACCT01 WHERE FIELD01=?", objZ01.ZM01F04);
                foreach (DataRow dr in dtSales.Rows)
                    PrepareZoomingRecordCZ01(PrepareZoomingModelC01("AA", dr["FIELD03"].ConvertToString(), Convert.ToInt32(dr["RNO"])));
                // Detail lines are classified by FIELD99. IN/IJ lines give AF, TS lines give AG
                // for FIELD12 and FIELD27, and all other lines give AA for FIELD12 and FIELD16.
                var dtDetails = objGlobal.dbHandler_Year.GetData(
                                @"SELECT *,RECNO() AS RNO FROM RKACCT02 WHERE FIELD01=?", objZ01.ZM01F04);
                foreach (DataRow dr in dtDetails.Rows)
                {
                    if ("IN,IJ".Contains(dr["FIELD99"].ConvertToString())) // AF - item accounting - sales
                        PrepareZoomingRecordCZ01(PrepareZoomingModelC01("AF", dr["FIELD12"].ConvertToString(), Convert.ToInt32(dr["RNO"])));
                    else if (dr["FIELD99"].ConvertToString() == "TS") // AG - Account Code of Service (P & L Amount)
                    {
                        PrepareZoomingRecordCZ01(PrepareZoomingModelC01("AG", dr["FIELD12"].ConvertToString(), Convert.ToInt32(dr["RNO"])));
                        PrepareZoomingRecordCZ01(PrepareZoomingModelC01("AG", dr["FIELD27"].ConvertToString(), Convert.ToInt32(dr["RNO"])));
                        serviceAccounting = true;
                    }
                    else
                    {
                        PrepareZoomingRecordCZ01(PrepareZoomingModelC01("AA", dr["FIELD12"].ConvertToString(), Convert.ToInt32(dr["RNO"])));
                        PrepareZoomingRecordCZ01(PrepareZoomingModelC01("AA", dr["FIELD16"].ConvertToString(), Convert.ToInt32(dr["RNO"])));
                    }
                    // Every detail line adds its FIELD03 as AB.
                    PrepareZoomingRecordCZ01(PrepareZoomingModelC01("AB", dr["FIELD03"].ConvertToString(), Convert.ToInt32(dr["RNO"])));
                    // AC, AD and AE each need a non-blank code, a FIELD99 in the listed types, and
                    // a JSubstring(0,2) prefix from the listed pairs. All of these are tested with
                    // String.Contains on comma lists.
                    if (!String.IsNullOrWhiteSpace(dr["FIELD13"].ConvertToString()) && "SS,PP".Contains(dr["FIELD99"].ConvertToString()) && 
                                                                             "HS,HP".Contains(dr["FIELD13"].ConvertToString().JSubstring(0,2))) // AC
                        PrepareZoomingRecordCZ01(PrepareZoomingModelC01("AC", dr["FIELD13"].ConvertToString(), Convert.ToInt32(dr["RNO"])));
                    if (!String.IsNullOrWhiteSpace(dr["FIELD14"].ConvertToString())
                        && "SS,PP,HP,HS".Contains(dr["FIELD99"].ConvertToString()) && "OS,OP".Contains(dr["FIELD14"].ConvertToString().JSubstring(0, 2))) // AD
                        PrepareZoomingRecordCZ01(PrepareZoomingModelC01("AD", dr["FIELD14"].ConvertToString(), Convert.ToInt32(dr["RNO"])));
                    if (!String.IsNullOrWhiteSpace(dr["FIELD40"].ConvertToString())
                        && "SS,PP,HP,HS,OS,OP".Contains(dr["FIELD99"].ConvertToString()) && "QS,QP".Contains(dr["FIELD40"].ConvertToString().JSubstring(0, 2))) // AE
                        PrepareZoomingRecordCZ01(PrepareZoomingModelC01("AE", dr["FIELD40"].ConvertToString(), Convert.ToInt32(dr["RNO"])));
                    // A non-blank FIELD11 on any line later adds the AP marker. A non-blank
                    // FIELD20 or a TS line adds the AQ marker.
                    if (!String.IsNullOrWhiteSpace(dr["FIELD11"].ConvertToString()))
                    {
                        PrepareZoomingRecordCZ01(PrepareZoomingModelC01("AH", dr["FIELD11"].ConvertToString(), Convert.ToInt32(dr["RNO"])));
                        itemAccoutning = true;
                    }
                    if (!String.IsNullOrWhiteSpace(dr["FIELD20"].ConvertToString()))
                    {
                        PrepareZoomingRecordCZ01(PrepareZoomingModelC01("AG", dr["FIELD20"].ConvertToString(), Convert.ToInt32(dr["RNO"])));
                        serviceAccounting = true;
                    }
                    // The AI, AK, AL and AM rows pair a specific FIELD99 value with a specific
                    // two-character prefix in FIELD13 or FIELD14.
                    if (dr["FIELD99"].ConvertToString() == "VB" && dr["FIELD14"].ConvertToString().JSubstring(0,2) == "VA") // AI
                        PrepareZoomingRecordCZ01(PrepareZoomingModelC01("AI", dr["FIELD14"].ConvertToString(), Convert.ToInt32(dr["RNO"])));
                    if (dr["FIELD99"].ConvertToString() == "VC" && dr["FIELD13"].ConvertToString().JSubstring(0, 2) == "VB")
                        PrepareZoomingRecordCZ01(PrepareZoomingModelC01("AI", dr["FIELD13"].ConvertToString(), Convert.ToInt32(dr["RNO"])));
                    if (dr["FIELD99"].ConvertToString() == "VG" && dr["FIELD14"].ConvertToString().JSubstring(0,2) == "VD") // AK
                        PrepareZoomingRecordCZ01(PrepareZoomingModelC01("AK", dr["FIELD14"].ConvertToString(), Convert.ToInt32(dr["RNO"])));
                    if (dr["FIELD99"].ConvertToString() == "VE" && dr["FIELD14"].ConvertToString().JSubstring(0, 2) == "VG") // AL
                        PrepareZoomingRecordCZ01(PrepareZoomingModelC01("AL", dr["FIELD14"].ConvertToString(), Convert.ToInt32(dr["RNO"])));
                    if (dr["FIELD99"].ConvertToString() == "VF" && dr["FIELD13"].ConvertToString().JSubstring(0, 2) == "VE") // AM
                        PrepareZoomingRecordCZ01(PrepareZoomingModelC01("AM", dr["FIELD13"].ConvertToString(), Convert.ToInt32(dr["RNO"])));
                }
                // Serial-number effect is true when an RKACCT06 row has the voucher in FIELD01.
                // Failing that, it is true when the voucher code is contained in FIELD06, using
                // the $ operator.
                if (objGlobal.objGlobalSetupData._SRNOSTOCK)
                {
                    serialNumberEffect = Convert.ToInt32(objGlobal.dbHandler_Year.GetData("SELECT COUNT(*) FROM RKACCT06 WHERE FIELD01=?", objZ01.ZM01F04).Rows[0][0]) > 0;
                    if (!serialNumberEffect)
                        serialNumberEffect = Convert.ToInt32(objGlobal.dbHandler_Year.GetData("SELECT COUNT(*) FROM RKACCT06 WHERE ? $ FIELD06", objZ01.ZM01F04).Rows[0][0]) > 0;
                }
                // The AN to AR markers carry ".T." and the main record number, and each is added
                // only when its condition held for this voucher.
                if (dtSales.Rows.Count > 0)
                    PrepareZoomingRecordCZ01(PrepareZoomingModelC01("AN", ".T.", objZ01.ZM01F12)); // AN
                if (dtDetails.Rows.Count > 0)
                    PrepareZoomingRecordCZ01(PrepareZoomingModelC01("AO", ".T.", objZ01.ZM01F12)); // AO
                if (itemAccoutning)
                    PrepareZoomingRecordCZ01(PrepareZoomingModelC01("AP", ".T.", objZ01.ZM01F12)); // AP
                if (serviceAccounting)
                    PrepareZoomingRecordCZ01(PrepareZoomingModelC01("AQ", ".T.", objZ01.ZM01F12)); // AQ
                if (serialNumberEffect)
                    PrepareZoomingRecordCZ01(PrepareZoomingModelC01("AR", ".T.", objZ01.ZM01F12)); // AR
                /***************** CZ01 ZOOMING FILE DATA PREPARATION FINISHES HERE *******************/
                dtSales = null;
                dtDetails = null;
            }
        }
    }

    /******************************** CLASS DEFINITIONS BELOW **********************************************/
    public class RKACCZ01
    {
        /// <summary>
        /// A ten-digit zero-padded id from GetUniqueid. It is copied into each child row's ZC01F01.
        /// </summary>
        public string ZM01F01 { get; set; }
        public string ZM01F02 { get; set; }
        /// <summary>
        /// "YR." followed by the DBF name.
        /// </summary>
        public string ZM01F03 { get; set; }
        public string ZM01F04 { get; set; }
        /// <summary>
        /// The switch and the RKANDR02 filters compare this with codes such as PROD and TRAN.
        /// </summary>
        public string ZM01F05 { get; set; }
        /// <summary>
        /// "D" selects the restamp path and blocks some RKANDR02 rows.
        /// </summary>
        public string ZM01F06 { get; set; }
        public string ZM01F07 { get; set; }
        public string ZM01F08 { get; set; }
        public string ZM01F09 { get; set; }
        public bool ZM01F10 { get; set; }
        public bool ZM01F11 { get; set; }
        /// <summary>
        /// 0 when the code was not found in its DBF.
        /// </summary>
        public int ZM01F12 { get; set; }
        /// <summary>
        /// Creation time, reused as R02F09 in RKANDR02.
        /// </summary>
        public DateTime ZM01F13 { get; set; }
        public int ZM01F14 { get; set; }
    }

    /********************************** CLASS DEFINITION FINISHED HERE ******************************************/
}
