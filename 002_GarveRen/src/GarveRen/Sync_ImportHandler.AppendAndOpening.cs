/*
 * Merges an imported data set (dsDataToImport) into the local company and year tables.
 * objCommonHandler.listChildCodeTable links each imported record to its local counterpart: CH_01
 * names the table, CH_02 holds the imported key, CH_03 the local key and CH_07 a status such as
 * "E" for a record that already exists. The Act_Update_* methods fill CH_03 from the company
 * RKACCGID table, which maps a record GUID (FIELD03) to a local key (FIELD02), and set CH_07. The
 * append methods then insert or update rows under local keys. The opening methods handle only
 * items already marked "E", clearing or recomputing opening balances for them.
 */
using System;
using System.Data;
using System.Linq;
namespace GarveRen
{
    public partial class Sync_ImportHandler
    {
        /// <summary>
        /// Supplies Code_of_Exported_Entity, the imported key that ACT_AppendM46 looks up among the
        /// RKACCM21 code-table items.
        /// </summary>
        Parameters objParameters;
        /// <summary>
        /// Schema template for RKACCGID rows. ACT_AppendT43 clones it for each new mapping, so it
        /// must be filled before that method reaches its new-record branch.
        /// </summary>
        DataTable dt_RKACCGID;

        /// <summary>
        /// For each RKACCT43 code-table item, updates the local record when CH_03 already exists
        /// and otherwise queues the imported rows under the new key. New rows are inserted in one
        /// batch at the end, while their GUID mappings are inserted one by one as they are built.
        /// </summary>
        public void ACT_AppendT43()
        {
            string _dbfName = "RKACCT43";
            if (dsDataToImport.Tables.Contains(_dbfName))
            {
                // Empty table with the import schema that collects new rows for the single insert
                // after the loop.
                DataTable dt_Entry = dsDataToImport.Tables[_dbfName].Clone();

                foreach (CodeTable currCTItem in objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == _dbfName).ToList())
                {
                    // Checks whether the local key CH_03 already exists in RKACCT43, which chooses
                    // between the update branch and the insert branch.
                    DataTable dt_Account = objGlobal.GetData("RKACCT43", string.Format("SELECT * FROM RKACCT43 WHERE ALLTRIM(FIELD01) = '{0}'", currCTItem.CH_03));
                    if (dt_Account != null && dt_Account.Rows.Count > 0)
                    {
                        currCTItem.CH_07 = "E";

                        var tempDR = dsDataToImport.Tables[_dbfName].AsEnumerable().Where(i => i.Field<string>("FIELD01") == currCTItem.CH_02);
                        if (tempDR != null && tempDR.Any())
                        {
                            // CopyToDataTable yields detached copies, so edits to these rows do
                            // not reach dsDataToImport.
                            DataTable dt = tempDR.CopyToDataTable();
                            foreach (DataRow drCurrent in dt.Rows)
                            {
                                // Each imported row adds four value parameters and one where
                                // parameter to the year handler, then runs a parameterized
                                // statement on RKACCT43 restricted to FIELD01 = ? with CH_03.
                                objGlobal.dbHandler_Year._params.Add("FIELD02", drCurrent["FIELD02"].ConvertToString());
                                objGlobal.dbHandler_Year._params.Add("FIELD04", drCurrent["FIELD04"].ConvertToString());
                                objGlobal.dbHandler_Year._params.Add("FIELD05", drCurrent["FIELD05"].ConvertToString());
                                objGlobal.dbHandler_Year._params.Add("FIELD07", drCurrent["FIELD07"].ConvertToString());
                                objGlobal.dbHandler_Year._whereParams.Add("FIELD01", currCTItem.CH_03);
                                objGlobal.dbHandler_Year.ExecuteQueryWithParameters("RKACCT43", "FIELD01 = ?");
                            }
                        }
                    }
                    else
                    {
                        // No local record exists yet, so the imported rows are added under the new
                        // key together with a GUID mapping.
                        var tempDR = dsDataToImport.Tables[_dbfName].AsEnumerable().Where(i => i.Field<string>("FIELD01").ConvertToString() == currCTItem.CH_02);
                        if (tempDR != null && tempDR.Any())
                        {
                            DataTable dt = tempDR.CopyToDataTable();
                            foreach (DataRow drCurrent in dt.Rows)
                            {
                                // The imported key is replaced by the local key before the row
                                // joins the batch. This edits the copy, not the imported table.
                                drCurrent["FIELD01"] = currCTItem.CH_03;
                                dt_Entry.ImportRow(drCurrent);

                                // Finds the GUID recorded in the import for this T43 key, meaning
                                // FIELD01 trimmed to "YRT43" and FIELD02 equal to the old key.
                                // SingleOrDefault yields null when nothing matches and throws when
                                // more than one row matches.
                                string t43GUID = dsDataToImport.Tables["RKACCGID"].AsEnumerable().Where(i => (i.Field<string>("FIELD01").ConvertToString().Trim() == "YRT43" && i.Field<string>("FIELD02").ConvertToString() == currCTItem.CH_02)).Select(i => i.Field<string>("FIELD03")).SingleOrDefault();
                                // One RKACCGID row is inserted per imported row, mapping the GUID
                                // to the new key so that later GUID lookups resolve to CH_03.
                                DataTable dtToInsert = dt_RKACCGID.Clone();
                                DataRow drGID = dtToInsert.NewRow();
                                drGID["FIELD01"] = "YRT43";
                                drGID["FIELD02"] = currCTItem.CH_03;
                                drGID["FIELD03"] = t43GUID;
                                dtToInsert.Rows.Add(drGID);
                                objGlobal.InsertDataToDBF("RKACCGID", dtToInsert);
                            }
                        }
                    }
                }

                // Skipped when every item already existed locally, because then nothing was
                // queued.
                if (dt_Entry != null && dt_Entry.Rows.Count > 0)
                    objGlobal.InsertDataToDBF(_dbfName, dt_Entry);
            }
        }

        /// <summary>
        /// Inserts all imported RKACCM46 rows after pointing them at the local key of the exporting
        /// RKACCM21 entity and translating M46F13 and M46F14 through GUID pairs.
        /// </summary>
        public void ACT_AppendM46()
        {
            string _dbfName = "RKACCM46";
            if (dsDataToImport.Tables.Contains(_dbfName))
            {
                DataTable dtTable = dsDataToImport.Tables[_dbfName];
                if (dtTable != null && dtTable.Rows.Count > 0)
                {
                    // The RKACCM21 item for the exporting entity must already hold its local key
                    // in CH_03. When no such item exists, nothing from RKACCM46 is inserted.
                    CodeTable currCTItem = objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "RKACCM21" && i.CH_02 == objParameters.Code_of_Exported_Entity).FirstOrDefault();
                    if (currCTItem != null)
                    {
                        foreach (DataRow dr in dtTable.Rows)
                        {
                            // Rows are edited in place inside dsDataToImport and then inserted
                            // exactly as edited.
                            dr["M46F02"] = currCTItem.CH_03;
                            string drM46F13 = Convert.ToString(dr["M46F13"]);
                            string drM46F14 = Convert.ToString(dr["M46F14"]);
                            // EI_CHGUID holds '#'-separated "key,guid" pairs. Example: for
                            // "A1,g1#B2,g2" with M46F13 = "B2", g2 is looked up in company
                            // RKACCGID and M46F13 becomes that row's FIELD02.
                            string[] guidValue = dr["EI_CHGUID"].ConvertToString().Split(new string[] { "#" }, StringSplitOptions.RemoveEmptyEntries);
                            // drM46F13 keeps the value read before any replacement, so every pair
                            // is compared with the original. If several pairs match, the last
                            // lookup wins, and pairs without exactly two parts are ignored.
                            if (!string.IsNullOrWhiteSpace(drM46F13))
                            {
                                foreach (string guidValue2 in guidValue)
                                {
                                    string[] guidValue3 = guidValue2.Split(',');
                                    if (guidValue3.Length == 2)
                                    {
                                        if (guidValue3[0] == drM46F13)
                                        {
                                            dr["M46F13"] = objGlobal.dbHandler_Company.GetFieldValue($"SELECT FIELD02 FROM RKACCGID WHERE FIELD03 = '{guidValue3[1]}' ").ConvertToString();
                                        }
                                    }
                                }
                            }

                            // Same translation for M46F14, again compared against its original
                            // value.
                            if (!string.IsNullOrWhiteSpace(drM46F14))
                            {
                                foreach (string guidValue2 in guidValue)
                                {
                                    string[] guidValue3 = guidValue2.Split(',');
                                    if (guidValue3.Length == 2)
                                    {
                                        if (guidValue3[0] == drM46F14)
                                        {
                                            dr["M46F14"] = objGlobal.dbHandler_Company.GetFieldValue($"SELECT FIELD02 FROM RKACCGID WHERE FIELD03 = '{guidValue3[1]}' ").ConvertToString();
                                        }
                                    }
                                }
                            }
                        }
                        objGlobal.InsertDataToDBF(_dbfName, dtTable);
                    }
                }
            }
        }

        /// <summary>
        /// Resolves each RKACCT06 code-table item to its local key through the GUID map and sets
        /// its status. An item with no GUID mapping is left unchanged.
        /// </summary>
        void Act_Update_T06()
        {
            string _dbfName = "RKACCT06";
            if (dsDataToImport.Tables.Contains(_dbfName))
            {
                foreach (CodeTable currCTItem in objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == _dbfName).ToList())
                {
                    string _columnStatus = "";
                    string drT06_GUID = "";
                    string drT06_KeyGUID = "";
                    // Matches every imported row whose trimmed FIELD00 equals the imported key,
                    // but only the first row's EI_GUID is used.
                    var rowsOK = dsDataToImport.Tables[_dbfName].AsEnumerable().Where(r => r.Field<string>("FIELD00").Trim() == currCTItem.CH_02);
                    DataTable dtOK = rowsOK.Any() ? rowsOK.CopyToDataTable() : null;
                    if (dtOK != null)
                    {
                        drT06_GUID = Convert.ToString(dtOK.Rows[0]["EI_GUID"]);
                    }
                    DataTable dtKeyGUID = objGlobal.dbHandler_Company.GetDataTable($"SELECT * FROM RKACCGID WHERE FIELD03 = '{drT06_GUID}' ");
                    if (dtKeyGUID.Rows.Count > 0)
                    {
                        drT06_KeyGUID = dtKeyGUID.Rows[0]["FIELD02"].ConvertToString();
                        DataTable dtTable = objGlobal.GetData(_dbfName, string.Format("SELECT * FROM {0} WHERE ALLTRIM(FIELD00) = '{1}'", _dbfName, drT06_KeyGUID));
                        if (dtTable != null && dtTable.Rows.Count > 0)
                        {
                            // When more than one imported row shares the key, the existing local
                            // rows are deleted and the status becomes "A", so the rows can be
                            // appended afresh. A single row gives "E". If the key is missing from
                            // RKACCT06, the status stays empty.
                            if (dtOK != null && dtOK.Rows.Count > 1)
                            {
                                objGlobal.dbHandler_Year.ExecQuery($"DELETE FROM RKACCT06 WHERE FIELD00 = '{drT06_KeyGUID}'");
                                _columnStatus = "A";
                            }
                            else
                            {
                                _columnStatus = "E";
                            }
                        }
                        // CH_03 receives the local key even when the status is empty.
                        currCTItem.CH_03 = drT06_KeyGUID;
                        currCTItem.CH_07 = _columnStatus;
                    }
                }
            }
        }

        /// <summary>
        /// Works like Act_Update_T06, except the key is trimmed N03F10 followed by trimmed N03F03,
        /// and a found record only gets "E" with nothing deleted.
        /// </summary>
        void Act_Update_N03()
        {
            string _dbfName = "RKACCN03";
            if (dsDataToImport.Tables.Contains(_dbfName))
            {
                foreach (CodeTable currCTItem in objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == _dbfName).ToList())
                {
                    string _columnStatus = "";
                    string id_RecordValue = "";
                    string drKeyGUID = "";
                    // Example: N03F10 "AB " and N03F03 " 12" give "AB12". The RKACCN03 query
                    // builds the same key with ALLTRIM, so the two comparisons agree.
                    var rowsOK = dsDataToImport.Tables[_dbfName].AsEnumerable().Where(r => r.Field<string>("N03F10").Trim() + r.Field<string>("N03F03").Trim() == currCTItem.CH_02);
                    DataTable dtOK = rowsOK.Any() ? rowsOK.CopyToDataTable() : null;
                    if (dtOK != null)
                    {
                        drKeyGUID = Convert.ToString(dtOK.Rows[0]["EI_GUID"]);
                    }
                    DataTable dtKeyGUID = objGlobal.dbHandler_Company.GetDataTable($"SELECT * FROM RKACCGID WHERE FIELD03 = '{drKeyGUID}' ");
                    if (dtKeyGUID.Rows.Count > 0)
                    {
                        id_RecordValue = dtKeyGUID.Rows[0]["FIELD02"].ConvertToString();
                        DataTable dtTable = objGlobal.GetData(_dbfName, string.Format("SELECT * FROM {0} WHERE ALLTRIM(N03F10) + ALLTRIM(N03F03) = '{1}'", _dbfName, id_RecordValue));
                        if (dtTable != null && dtTable.Rows.Count > 0)
                        {
                            _columnStatus = "E";
                        }
                        currCTItem.CH_03 = id_RecordValue;
                        currCTItem.CH_07 = _columnStatus;
                    }
                }
            }
        }

        /// <summary>
        /// Same resolution keyed on trimmed N05F01. A found record gets "E" and a missing one gets
        /// an empty status.
        /// </summary>
        void Act_Update_N05()
        {
            string _dbfName = "RKACCN05";
            if (dsDataToImport.Tables.Contains(_dbfName))
            {
                foreach (CodeTable currCTItem in objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == _dbfName).ToList())
                {
                    string _columnStatus = "";
                    string id_RecordValue = "";
                    string drKeyGUID = "";
                    var rowsOK = dsDataToImport.Tables[_dbfName].AsEnumerable().Where(r => r.Field<string>("N05F01").Trim() == currCTItem.CH_02);
                    DataTable dtOK = rowsOK.Any() ? rowsOK.CopyToDataTable() : null;
                    if (dtOK != null)
                    {
                        drKeyGUID = Convert.ToString(dtOK.Rows[0]["EI_GUID"]);
                    }
                    DataTable dtKeyGUID = objGlobal.dbHandler_Company.GetDataTable($"SELECT * FROM RKACCGID WHERE FIELD03 = '{drKeyGUID}' ");
                    if (dtKeyGUID.Rows.Count > 0)
                    {
                        id_RecordValue = dtKeyGUID.Rows[0]["FIELD02"].ConvertToString();
                        DataTable dtTable = objGlobal.GetData(_dbfName, string.Format("SELECT * FROM {0} WHERE ALLTRIM(N05F01) = '{1}'", _dbfName, id_RecordValue));
                        if (dtTable != null && dtTable.Rows.Count > 0)
                        {
                            _columnStatus = "E";
                        }
                        currCTItem.CH_03 = id_RecordValue;
                        currCTItem.CH_07 = _columnStatus;
                    }
                }
            }
        }

        /// <summary>
        /// Same resolution keyed on trimmed N04F03 followed by trimmed N04F04, mirrored by the
        /// ALLTRIM concatenation in the query.
        /// </summary>
        void Act_Update_N04()
        {
            string _dbfName = "RKACCN04";
            if (dsDataToImport.Tables.Contains(_dbfName))
            {
                foreach (CodeTable currCTItem in objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == _dbfName).ToList())
                {
                    string _columnStatus = "";
                    string id_RecordValue = "";
                    string drKeyGUID = "";
                    var rowsOK = dsDataToImport.Tables[_dbfName].AsEnumerable().Where(r => r.Field<string>("N04F03").Trim() + r.Field<string>("N04F04").Trim() == currCTItem.CH_02);
                    DataTable dtOK = rowsOK.Any() ? rowsOK.CopyToDataTable() : null;
                    if (dtOK != null)
                    {
                        drKeyGUID = Convert.ToString(dtOK.Rows[0]["EI_GUID"]);
                    }
                    DataTable dtKeyGUID = objGlobal.dbHandler_Company.GetDataTable($"SELECT * FROM RKACCGID WHERE FIELD03 = '{drKeyGUID}' ");
                    if (dtKeyGUID.Rows.Count > 0)
                    {
                        id_RecordValue = dtKeyGUID.Rows[0]["FIELD02"].ConvertToString();
                        DataTable dtTable = objGlobal.GetData(_dbfName, string.Format("SELECT * FROM {0} WHERE ALLTRIM(N04F03) + ALLTRIM(N04F04) = '{1}'", _dbfName, id_RecordValue));
                        if (dtTable != null && dtTable.Rows.Count > 0)
                        {
                            _columnStatus = "E";
                        }
                        currCTItem.CH_03 = id_RecordValue;
                        currCTItem.CH_07 = _columnStatus;
                    }
                }
            }
        }

        /// <summary>
        /// For each existing RKACCM01 record, deletes RKACCT05 rows whose FIELD01 is "OPBL"
        /// followed by the local key. For example, key "A001" deletes "OPBLA001".
        /// </summary>
        void Act_Delete_T05_Opening()
        {
            foreach (CodeTable currCTItem in objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "RKACCM01" && i.CH_07 == "E").ToList())
            {
                objGlobal.ExecuteQuery("RKACCT05", string.Format("DELETE FROM RKACCT05 WHERE FIELD01 = '{0}'", "OPBL" + currCTItem.CH_03));
            }
        }

        /// <summary>
        /// Same as Act_Delete_T05_Opening but on RKACCT09, using the prefix "OPCC".
        /// </summary>
        void Act_Delete_T09_Opening()
        {
            foreach (CodeTable currCTItem in objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "RKACCM01" && i.CH_07 == "E").ToList())
            {
                objGlobal.ExecuteQuery("RKACCT09", string.Format("DELETE FROM RKACCT09 WHERE FIELD01 = '{0}'", "OPCC" + currCTItem.CH_03));
            }
        }

        /// <summary>
        /// For each existing RKACCM21 record, strips the opening amounts out of RKACCT11, provided
        /// the import holds a matching flagged row. The import must contain a RKACCT11 table.
        /// </summary>
        void Act_T11_Opening()
        {
            foreach (CodeTable currCTItem_M21 in objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "RKACCM21" && i.CH_07 == "E").ToList())
            {
                // Picks imported rows where FIELD14 is true and FIELD08 equals CH_02.JSubstring(0,
                // 8).
                foreach (DataRow dr_T11 in dsDataToImport.Tables["RKACCT11"].Select($" FIELD14 AND  FIELD08 = '{currCTItem_M21.CH_02.JSubstring(0, 8)}' "))
                {
                    // The statement ignores the row. It moves FIELD15 out of FIELD04 and FIELD26
                    // out of FIELD27, then zeroes both, so repeats for further matching rows
                    // subtract zero. Example: FIELD04 100 with FIELD15 30 becomes 70 and 0.
                    objGlobal.ExecuteQuery("RKACCT11", $@"UPDATE RKACCT11 SET FIELD04 = FIELD04 -FIELD15, FIELD27 = FIELD27-FIELD26, FIELD15 = 0,FIELD26 = 0
                                            WHERE ALLTRIM(FIELD08) + ALLTRIM(FIELD02) = '{currCTItem_M21.CH_03}'");
                }
            }
        }

        /// <summary>
        /// Applies imported opening balances to existing RKACCM01 records in RKACAMB1, then
        /// recomputes each record's closing balance.
        /// </summary>
        void Act_M01_Opening()
        {
            foreach (CodeTable currCTItem in objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "RKACCM01" && i.CH_07 == "E").ToList())
            {
                string _oldGUID = currCTItem.CH_02;
                string _key = currCTItem.CH_03;
                // Imported openings are applied only when master opening is enabled. The closing
                // recalculation below runs either way.
                if (objGlobal.objGlobalSetupData.IsMasterOpening)
                {
                    foreach (DataRow drMB1 in dsDataToImport.Tables["RKACAMB1"].Select($"MB1F01 = '{_oldGUID}' "))
                    {
                        double drMB1F90 = Convert.ToDouble(drMB1["MB1F90"]);
                        // Flags "M" and "Y" add to the stored opening, "O" overwrites it, and any
                        // other flag leaves it as is. Example: stored 100 and imported 40 give 140
                        // under "M" and 40 under "O". Several imported rows for one key accumulate
                        // under "M", while under "O" the last one wins.
                        if (objGlobal.objGlobalSetupData.openFlag == "M" || objGlobal.objGlobalSetupData.openFlag == "Y")
                        {
                            objGlobal.ExecuteQuery("RKACAMB1", $"UPDATE RKACAMB1 SET MB1F90  = MB1F90 + {drMB1F90}  WHERE MB1F01 = '{_key}'");
                        }
                        else if (objGlobal.objGlobalSetupData.openFlag == "O")
                        {
                            objGlobal.ExecuteQuery("RKACAMB1", $"UPDATE RKACAMB1 SET MB1F90  = {drMB1F90}  WHERE MB1F01 = '{_key}'");
                        }
                    }
                }
                // MB1F99 = MB1F90 + MB1F97 - MB1F98. For example, 140 + 30 - 20 = 150.
                objGlobal.ExecuteQuery("RKACAMB1", $"UPDATE RKACAMB1 SET MB1F99  = MB1F90 + MB1F97 - MB1F98  WHERE MB1F01 = '{_key}'");
            }
        }
        /// <summary>
        /// Applies imported opening quantities to existing RKACCM21 items in RKACPMB2, including
        /// the PUN fields when _GOLDRETL is set, then recomputes the closing figures.
        /// </summary>
        void Act_M21_Opening()
        {
            // Marks that the serial-count branch produced the values for the current item. It is
            // reset after use so it does not carry over to the next item.
            bool _CALBAL = false;
            foreach (CodeTable currCTItem_M21 in objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "RKACCM21" && i.CH_07 == "E").ToList())
            {
                string _oldGUID = currCTItem_M21.CH_02;
                string _key = currCTItem_M21.CH_03;
                if (objGlobal.objGlobalSetupData.IsMasterOpening)
                {
                    decimal drMB2F80 = 0, drMB2F82 = 0, drPUN021 = 0, drPUN017 = 0;
                    DataRow[] dr_M21 = dsDataToImport.Tables["RKACCM21"].Select($@"FIELD01 = '{_oldGUID}' ");
                    DataRow[] drMB2 = dsDataToImport.Tables["RKACPMB2"].Select($@"MB2F01 = '{_oldGUID}' ");

                    // For serial-numbered items (FIELD34 "Y") with serial stock import on, both
                    // opening quantities equal the count of RKACCT06 rows with FIELD40 'O' under
                    // the old or new key. For example, 3 such rows set both to 3.
                    if (objGlobal.objGlobalSetupData.IsSerialNoStock_Import && dr_M21.Length > 0 && dr_M21[0]["FIELD34"].ConvertToString() == "Y")
                    {
                        drMB2F80 = drMB2F82 = (decimal)objGlobal.GetData("RKACCT06", $"SELECT * FROM RKACCT06 " +
                            $"WHERE (FIELD11 = '{_oldGUID}' OR FIELD11 = '{_key}') " +
                            $"AND FIELD40 = 'O' ").Rows.Count;
                        _CALBAL = true;
                    }
                    else
                    {
                        // Otherwise the values come from the first imported RKACPMB2 row, or 0
                        // when there is none. The PUN values are read only under _GOLDRETL.
                        drMB2F80 = drMB2.Length > 0 ? Convert.ToDecimal(drMB2[0]["MB2F80"]) : 0;
                        drMB2F82 = drMB2.Length > 0 ? Convert.ToDecimal(drMB2[0]["MB2F82"]) : 0;

                        if(objGlobal.objGlobalSetupData._GOLDRETL)
                        {
                            drPUN021 = drMB2.Length > 0 ? Convert.ToDecimal(drMB2[0]["PUN021"]) : 0;
                            drPUN017 = drMB2.Length > 0 ? Convert.ToDecimal(drMB2[0]["PUN017"]) : 0;
                        }
                    }

                    // The serial count overwrites the stored quantities whatever openFlag is, and
                    // it leaves PUN021 and PUN017 untouched.
                    if (_CALBAL)
                    {
                        objGlobal.ExecuteQuery("RKACPMB2", $"UPDATE RKACPMB2 SET MB2F80 = {drMB2F80}, MB2F82 = {drMB2F82}  WHERE MB2F01 = '{_key}'");
                        _CALBAL = false;
                    }
                    else if (objGlobal.objGlobalSetupData.openFlag == "M" || objGlobal.objGlobalSetupData.openFlag == "Y")
                    {
                        // "M" and "Y" add to the stored opening, "O" overwrites it, and any other
                        // flag changes nothing, as in Act_M01_Opening.
                        objGlobal.ExecuteQuery("RKACPMB2", $"UPDATE RKACPMB2 SET MB2F80 = MB2F80 + {drMB2F80}, MB2F82 = MB2F82 + {drMB2F82}  WHERE MB2F01 = '{_key}'");

                        if (objGlobal.objGlobalSetupData._GOLDRETL)
                        {
                            objGlobal.ExecuteQuery("RKACPMB2", $"UPDATE RKACPMB2 SET PUN021 = PUN021 + {drPUN021}, PUN017 = PUN017 + {drPUN017}  WHERE MB2F01 = '{_key}'");
                        }
                    }
                    else if (objGlobal.objGlobalSetupData.openFlag == "O")
                    {
                        objGlobal.ExecuteQuery("RKACPMB2", $"UPDATE RKACPMB2 SET MB2F80 = {drMB2F80}, MB2F82 = {drMB2F82}  WHERE MB2F01 = '{_key}'");

                        if (objGlobal.objGlobalSetupData._GOLDRETL)
                        {
                            objGlobal.ExecuteQuery("RKACPMB2", $"UPDATE RKACPMB2 SET PUN021 = {drPUN021}, PUN017 = {drPUN017}  WHERE MB2F01 = '{_key}'");
                        }
                    }
                }
                // Always recomputes the closing quantities as opening plus inward minus outward,
                // even when no opening was imported.
                objGlobal.ExecuteQuery("RKACPMB2", $"UPDATE RKACPMB2 SET MB2F98  = (MB2F80 + MB2F94 - MB2F96) , MB2F93 = (MB2F82 + MB2F91 - MB2F92) WHERE MB2F01 = '{_key}'");

                if (objGlobal.objGlobalSetupData._GOLDRETL)
                {
                    // Applies the same opening plus in minus out recalculation to the gold PUN
                    // fields.
                    objGlobal.ExecuteQuery("RKACPMB2", $"UPDATE RKACPMB2 SET PUN022 = (PUN021 + PUN023 - PUN024) , PUN018 = (PUN017 + PUN019 - PUN020) WHERE MB2F01 = '{_key}'");
                }
            }
        }
    }
}
