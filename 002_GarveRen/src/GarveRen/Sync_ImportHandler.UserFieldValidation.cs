/*
 * Merges imported rows into the year's RKACCT11 file and flags, validates and cross-checks
 * imported user field and invoice/expense rows. It also adds further codes to the child code lists
 * so that linked voucher, petrol pump reading, RKACCT03 and RKACCT06 rows are imported too. The
 * methods share state: dsDataToImport holds the import tables, objCommonHandler holds the child
 * code lists, and objGlobal gives access to the target files and setup flags. Order matters.
 * Fill_AdditionalColumn_M41 sets EI_M4101, and Validate_UserField_UserMaster only examines rows
 * with that flag set. Within the validation, the first loop writes EI_M4103 on plain rows, and the
 * second loop then reads those values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace GarveRen
{
    public partial class Sync_ImportHandler
    {
        /// <summary>
        /// Act_AppendT11
        /// </summary>
        public void Act_AppendT11()
        {
            // For each RKACCT11 child code, merges the matching import row into the target
            // RKACCT11 file. It updates a row found through looked-up dealer and account codes, or
            // inserts the row if none is found. In a Transaction sync it also writes debit and
            // credit totals from newly appended RKACCT02 rows. The four totals are reset per code
            // in the Transaction branch, so they hold one code's sums only.
            decimal _T02DrAmount = 0;
            decimal _T02CrAmount = 0;
            decimal _T28DrAmount = 0;
            decimal _T28CrAmount = 0;
            // Only child codes tagged RKACCT11 are processed. A code whose key is not 24
            // characters long is skipped with no update.
            foreach (CodeTable cl in objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "RKACCT11")) //loop through all dealer related tables
            {
                //read productcode and store values from t08 and t13 to match later
                string _productCode, _locationCode;

                // The 24-character key is split by offsets: JSubstring(8, 8) gives the product
                // part and the last eight characters give the location part. The whole key is also
                // matched against FIELD11+FIELD03+FIELD20 in RKACCT02 and against
                // FIELD01+FIELD08+FIELD13 in the import table.
                if (cl.CH_02.Length == 24) //t08 + t13
                {
                    _productCode = cl.CH_02.JSubstring(8, 8);
                    string _dealerCode = "";
                    // The product part is mapped to a dealer code through the RKACCM21 child
                    // codes. SingleOrDefault throws if two such codes share the product; with
                    // none, the dealer code stays empty.
                    CodeTable single_coalesce = objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "RKACCM21" && i.CH_02 == _productCode).SingleOrDefault();
                    if (single_coalesce != null)
                    {
                        _dealerCode = single_coalesce.CH_03;
                    }
                    _locationCode = cl.CH_02.JSubstring(cl.CH_02.Length - 8);
                    string _rkAcCode = "";
                    // The location part is looked up the same way through RKACCM28, giving the
                    // account code that is paired with the dealer code to find the target row.
                    single_coalesce = objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "RKACCM28" && i.CH_02 == _locationCode).SingleOrDefault();
                    if (single_coalesce != null)
                    {
                        _rkAcCode = single_coalesce.CH_03;
                    }
                    if (objParameters.SyncType == SyncType.Transaction)
                    {
                        // The chained assignments set all four totals to zero before this code's
                        // RKACCT02 rows are summed.
                        _T02CrAmount = 0;
                        decimal _crAmt28 = _T02CrAmount;
                        _T28CrAmount = _crAmt28;
                        _T02DrAmount = _crAmt28;
                        _T28DrAmount = _crAmt28;

                        // The stored RKACCT02 record count limits the query through RECNO(), so
                        // only rows appended after that count are summed. Without a holder the
                        // count is 0 and every matching row is read.
                        RecordCountHolder T02RCBefore = listOfRecordCount.Where(i => i.DBFName == "RKACCT02").SingleOrDefault();
                        if (T02RCBefore == null)
                        {
                            T02RCBefore = new RecordCountHolder();
                            T02RCBefore.RecordCount = 0;
                        }
                        // Quotes in the key are doubled so the key can sit inside the SQL string
                        // literal.
                        DataTable dt_T02 = objGlobal.GetData("RKACCT02", string.Format("SELECT * FROM RKACCT02 WHERE FIELD11+FIELD03+FIELD20 = '{0}' AND RECNO() > {1} ", cl.CH_02.Replace("'", "''"), T02RCBefore.RecordCount));

                        if (dt_T02 != null && dt_T02.Rows.Count > 0)
                        {
                            foreach (DataRow dr in dt_T02.Rows)
                            {
                                //add new amounts
                                if (((dr["FIELD05"].ConvertToString() == "C" ? "R" : "I") == "I"))
                                {
                                    _T02DrAmount += dr["FIELD06"].ConvertToDecimal();
                                    _T28DrAmount += dr["FIELD21"].ConvertToDecimal();
                                }
                                else
                                {
                                    _T02CrAmount += dr["FIELD06"].ConvertToDecimal();
                                    _T28CrAmount += dr["FIELD21"].ConvertToDecimal();
                                }
                            }
                        }
                    }
                    // The key has its quotes doubled here too, as in the GetData call above.
                    DataRow[] temp = dsDataToImport.Tables["RKACCT11"].Select(string.Format(" FIELD01 + FIELD08 + FIELD13 = '{0}' ", cl.CH_02.Replace("'", "''")));

                    // Only the first matching import row is used below; with no match, nothing is
                    // written for this code.
                    if (temp != null && temp.Length > 0) //found data
                    {
                        // A Master sync with openFlag "N" skips import rows whose FIELD14 is true;
                        // every other combination goes on to update or insert.
                        if (!(objParameters.SyncType == SyncType.Master && objGlobal.objGlobalSetupData.openFlag == "N" //!seasonCheck
                            && temp[0]["FIELD14"].ConvertToBoolean())) //lockFlag true
                        {
                            // With openFlag "N", the import row's FIELD15 and FIELD26 are zeroed
                            // in place. They then add nothing to existing values below, and an
                            // inserted row carries zeros.
                            if (objGlobal.objGlobalSetupData.openFlag == "N") //seasonCheck
                            {
                                temp[0]["FIELD15"] = 0;
                                temp[0]["FIELD26"] = 0;
                            }

                            DataTable dt_Exists = null;
                            // The target row is searched by the looked-up account and dealer
                            // codes, not by the import row's own FIELD13 and FIELD08. FIELD02 is
                            // compared in upper case.
                            dt_Exists = objGlobal.GetData("RKACCT11", String.Format("SELECT * FROM RKACCT11 WHERE FIELD13 = '{0}' AND FIELD08 = '{1}' AND UPPER(FIELD02) = '{2}' ",
                                                                                   (_rkAcCode ?? "").Replace("'", "''"), (_dealerCode ?? "").Replace("'", "''"), temp[0]["FIELD02"].ConvertToString().ToUpper().Replace("'", "''")));

                            if (dt_Exists != null && dt_Exists.Rows.Count > 0)//exists in target dbf
                            {
                                objGlobal.dbHandler_Year._params.Add("FIELD06", temp[0]["FIELD06"]);
                                objGlobal.dbHandler_Year._params.Add("FIELD14", temp[0]["FIELD14"]);
                                // Worked example with existing FIELD15 100, existing FIELD04 500
                                // and import FIELD15 20. With openFlag "O": FIELD15 becomes 20 and
                                // FIELD04 stays 500. With any other flag: FIELD15 becomes 120 and
                                // FIELD04 520. With "N" the import value was already zeroed, so
                                // the result is 100 and 500. FIELD26 and FIELD27 follow the same
                                // pattern.
                                objGlobal.dbHandler_Year._params.Add("FIELD15", (objGlobal.objGlobalSetupData.openFlag == "O" ? 0 : dt_Exists.Rows[0]["FIELD15"].ConvertToDecimal()) + temp[0]["FIELD15"].ConvertToDecimal());
                                decimal field04 = dt_Exists.Rows[0]["FIELD04"].ConvertToDecimal() + (objGlobal.objGlobalSetupData.openFlag == "O" ? 0 : temp[0]["FIELD15"].ConvertToDecimal());
                                objGlobal.dbHandler_Year._params.Add("FIELD04", field04);
                                objGlobal.dbHandler_Year._params.Add("FIELD26", (objGlobal.objGlobalSetupData.openFlag == "O" ? 0 : dt_Exists.Rows[0]["FIELD26"].ConvertToDecimal()) + temp[0]["FIELD26"].ConvertToDecimal());
                                decimal field27 = dt_Exists.Rows[0]["FIELD27"].ConvertToDecimal() + (objGlobal.objGlobalSetupData.openFlag == "O" ? 0 : temp[0]["FIELD26"].ConvertToDecimal());
                                objGlobal.dbHandler_Year._params.Add("FIELD27", field27);

                                // The where values are added in the order of the ? placeholders in
                                // the condition, and those placeholders bind by position, so both
                                // sides must keep the same order. FIELD02 is matched here by its
                                // exact text, while the search above compared it in upper case.
                                objGlobal.dbHandler_Year._whereParams.Add("FIELD13", _rkAcCode);
                                objGlobal.dbHandler_Year._whereParams.Add("FIELD08", _dealerCode);
                                objGlobal.dbHandler_Year._whereParams.Add("FIELD02", temp[0]["FIELD02"].ConvertToString());

                                objGlobal.dbHandler_Year.ExecuteQueryWithParameters("RKACCT11", "FIELD13 = ? AND FIELD08 = ? AND FIELD02 = ?");

                                if (objParameters.SyncType == SyncType.Transaction)
                                {
                                    // The transaction totals are added to the values read from
                                    // dt_Exists before the first update. FIELD04 and FIELD27 also
                                    // include the opening amount written above, so it is kept.
                                    objGlobal.dbHandler_Year._params.Add("FIELD04", field04 + _T02CrAmount);
                                    // These columns add this code's totals to the values read
                                    // before the first update. For example, an existing FIELD05 of
                                    // 300 with a debit total of 40 writes 340.
                                    objGlobal.dbHandler_Year._params.Add("FIELD05", dt_Exists.Rows[0]["FIELD05"].ConvertToDecimal() + _T02DrAmount);
                                    objGlobal.dbHandler_Year._params.Add("FIELD09", dt_Exists.Rows[0]["FIELD09"].ConvertToDecimal() + _T02DrAmount);
                                    objGlobal.dbHandler_Year._params.Add("FIELD18", dt_Exists.Rows[0]["FIELD18"].ConvertToDecimal() + _T28CrAmount);
                                    objGlobal.dbHandler_Year._params.Add("FIELD27", field27 + _T28CrAmount);
                                    objGlobal.dbHandler_Year._params.Add("FIELD28", dt_Exists.Rows[0]["FIELD28"].ConvertToDecimal() + _T28DrAmount);
                                    objGlobal.dbHandler_Year._params.Add("FIELD29", dt_Exists.Rows[0]["FIELD29"].ConvertToDecimal() + _T28CrAmount);

                                    objGlobal.dbHandler_Year._whereParams.Add("FIELD13", _rkAcCode);
                                    objGlobal.dbHandler_Year._whereParams.Add("FIELD08", _dealerCode);
                                    objGlobal.dbHandler_Year._whereParams.Add("FIELD02", temp[0]["FIELD02"].ConvertToString());

                                    objGlobal.dbHandler_Year.ExecuteQueryWithParameters("RKACCT11", "FIELD13 = ? AND FIELD08 = ? AND FIELD02 = ?");
                                }
                            }
                            else //not exists in target dbf
                            {
                                // Clone copies only the schema, so ImportRow yields a one-row
                                // table holding just this import row for InsertDataToDBF.
                                DataTable t = dsDataToImport.Tables["RKACCT11"].Clone();
                                t.ImportRow(temp[0]);

                                objGlobal.InsertDataToDBF("RKACCT11", t);

                                // The table name is added once per inserted row, so the list can
                                // hold it several times.
                                listOfDbf_NewRecordAdded.Add("RKACCT11");

                                if (objParameters.SyncType == SyncType.Transaction)
                                {
                                    // For the newly inserted row, the totals replace whatever the
                                    // import row carried in these columns instead of being added
                                    // to it.
                                    objGlobal.dbHandler_Year._params.Add("FIELD04", _T02CrAmount);
                                    objGlobal.dbHandler_Year._params.Add("FIELD05", _T02DrAmount);
                                    objGlobal.dbHandler_Year._params.Add("FIELD09", _T02DrAmount);
                                    objGlobal.dbHandler_Year._params.Add("FIELD18", _T28CrAmount);
                                    objGlobal.dbHandler_Year._params.Add("FIELD27", _T28CrAmount);
                                    objGlobal.dbHandler_Year._params.Add("FIELD28", _T28DrAmount);
                                    objGlobal.dbHandler_Year._params.Add("FIELD29", _T28CrAmount);

                                    // The where values come from the import row that was just
                                    // inserted, not from the looked-up codes used in the
                                    // existing-row search.
                                    objGlobal.dbHandler_Year._whereParams.Add("FIELD13", temp[0]["FIELD13"].ConvertToString());
                                    objGlobal.dbHandler_Year._whereParams.Add("FIELD08", temp[0]["FIELD08"].ConvertToString());
                                    objGlobal.dbHandler_Year._whereParams.Add("FIELD02", temp[0]["FIELD02"].ConvertToString());

                                    objGlobal.dbHandler_Year.ExecuteQueryWithParameters("RKACCT11", "FIELD13 = ? AND FIELD08 = ? AND FIELD02 = ?");
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fill_AdditionalColumn_M41
        /// </summary>
        public void Fill_AdditionalColumn_M41()
        {
            // Sets EI_M4101 on RKACCM41 rows, and EI_M4501 and EI_M4503 on RKACCM45 rows, for the
            // later validation and import steps. A Configuration sync sets nothing. Rows that are
            // not flagged keep their earlier values.
            if (objParameters.SyncType == SyncType.Transaction)
            {
                // Removing these names changes the shared list for the rest of the run. Removing a
                // name that is not present does nothing.
                listOfDbfNameForM41Special.Remove("RKACCT41");
                listOfDbfNameForM41Special.Remove("RKACCT02");
                listOfDbfNameForM41Special.Remove("RKACCT01");

                // The distinct FIELD98 values of the imported RKACCT41 rows decide which user
                // fields and invoice types are in use.
                List<string> userfieldList = dsDataToImport.Tables["RKACCT41"].AsEnumerable().Select(i => i.Field<string>("FIELD98")).Distinct().ToList(); //user fields referenced in T41
                #region DistrFlags
                if (objGlobal.objGlobalSetupData.Is_M41) //userfield
                {
                    foreach (DataRow dr in dsDataToImport.Tables["RKACCM41"].Rows)
                    {
                        string _field30 = dr["FIELD30"].ConvertToString();
                        string _field31 = dr["FIELD31"].ConvertToString();

                        // A user field is flagged if its FIELD30 is among those values, or if its
                        // FIELD31 names a table still in the special list.
                        if ((userfieldList.Contains(_field30) || listOfDbfNameForM41Special.Contains(_field31))) //if userfield is referenced in t10 or t07
                        {
                            dr["EI_M4101"] = true;
                        }
                    }
                }

                if (objGlobal.objGlobalSetupData.Is_M45) //invoicetype or expense type
                {
                    foreach (DataRow dr in dsDataToImport.Tables["RKACCM45"].Rows)
                    {
                        string _mcode = dr["FIELD22"].ConvertToString();
                        string _remark = dr["FIELD32"].ConvertToString();
                        // An RKACCM45 row is flagged and given "A" only when its FIELD22 is in use
                        // and its FIELD32 is "E"; both must hold.
                        if ((userfieldList.Contains(_mcode) && _remark == "E")) //if invoicetype then userfield else expense type
                        {
                            dr["EI_M4501"] = true;
                            dr["EI_M4503"] = "A";
                        }
                    }
                }
                #endregion
            }
            else if (objParameters.SyncType != SyncType.Configuration)
            {
                // This branch does not read RKACCT41. User fields are flagged by table name alone,
                // and RKACCM45 rows by FIELD32 "E" alone.
                if (objGlobal.objGlobalSetupData.Is_M41)
                {
                    foreach (DataRow dr in dsDataToImport.Tables["RKACCM41"].Rows)
                    {
                        string _field31 = dr["FIELD31"].ConvertToString();

                        if (listOfDbfNameForM41Special.Contains(_field31))
                        {
                            dr["EI_M4101"] = true;
                        }
                    }
                }

                if (objGlobal.objGlobalSetupData.Is_M45)
                {
                    foreach (DataRow dr in dsDataToImport.Tables["RKACCM45"].Rows)
                    {
                        string _remark = dr["FIELD32"].ConvertToString();
                        if ((_remark == "E")) //if not expense type it is invoicetype
                        {
                            dr["EI_M4501"] = true;
                            dr["EI_M4503"] = "A";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Validate_UserField_UserMaster
        /// </summary>
        public void Validate_UserField_UserMaster()
        {
            // Gives each flagged RKACCM41 import row a match action in EI_M4103 ("A", "E" or "N")
            // and an error text in EI_M4102. It compares each row against the whole target
            // RKACCM41 table, which is loaded once. The first loop handles plain user fields, and
            // the second handles user master rows (FIELD91 true, FIELD10 -1). The second loop
            // reads actions the first loop wrote on dependent rows, so the loops must stay in this
            // order.
            bool _codeExists;
            string UF_M4100RowLevelError = "";
            string UF_M4102MatchAction = "";

            DataTable _RKACCM41 = objGlobal.GetData("RKACCM41", "SELECT * FROM RKACCM41"); //dt to match check

            // Only plain rows (FIELD91 false) that Fill_AdditionalColumn_M41 flagged are checked
            // here.
            foreach (DataRow drImport_RKACCM41 in dsDataToImport.Tables["RKACCM41"].Select(" NOT FIELD91 AND EI_M4101 ")) //ADD/EDIT NORMAL ROW
            {
                _codeExists = false;
                UF_M4100RowLevelError = "";
                //columns to match and process
                string _ufCode = drImport_RKACCM41["FIELD01"].ConvertToString();
                string _ufDataType = drImport_RKACCM41["FIELD04"].ConvertToString(); //data type
                string _field31 = drImport_RKACCM41["FIELD31"].ConvertToString();
                string _field32 = drImport_RKACCM41["FIELD32"].ConvertToString();
                string _field30 = drImport_RKACCM41["FIELD30"].ConvertToString();
                string _tallyName = drImport_RKACCM41["FIELD07"].ConvertToString();

                // The existing row is looked up by table name FIELD31 and code FIELD01; these two
                // values go into the filter without quote doubling.
                DataRow[] _existsRow = _RKACCM41.Select(string.Format(" FIELD31 = '{0}' AND FIELD01 = '{1}' ", _field31, _ufCode));

                // If no target row has this table and code, _codeExists is set true and the action
                // is "A".
                if (_existsRow == null || _existsRow.Length == 0)
                {
                    _codeExists = true;
                    UF_M4102MatchAction = "A";
                }
                else if (_existsRow[0]["FIELD04"].ConvertToString() == _ufDataType) //check data type
                {
                    // With the same data type, the action is "A" when no non-master target row
                    // matches on all of FIELD31, FIELD32, FIELD30, FIELD01 and FIELD07. It is "E"
                    // when such a row matches exactly.
                    _codeExists = _RKACCM41.Select(string.Format(" FIELD31 = '{0}' AND FIELD32 = '{1}' AND \r\n                                                          FIELD30 = '{2}' AND FIELD01 = '{3}' AND \r\n                                                          FIELD07 = '{4}' AND NOT FIELD91 ", _field31, _field32.Replace("'", "''"), _field30.Replace("'", "''"), _ufCode, _tallyName.Replace("'", "''"))).Length == 0;
                    UF_M4102MatchAction = _codeExists ? "A" : "E";
                    if (UF_M4102MatchAction == "E")
                    {
                        // On edit, a target FIELD11 of "N" overrides an import "Y"; any other pair
                        // keeps the import value.
                        if (_existsRow[0]["FIELD11"].ConvertToString() == "N" && drImport_RKACCM41["FIELD11"].ConvertToString() == "Y")
                        {
                            drImport_RKACCM41["FIELD11"] = "N";
                        }

                        string _field12Exists = _existsRow[0]["FIELD12"].ConvertToString();
                        string _field12P4100 = drImport_RKACCM41["FIELD12"].ConvertToString();
                        // Any difference in FIELD12 sets Is41Mismatch, whether checked here or
                        // just below. When only the import has a value, that value is cleared, so
                        // an edit never adds a user master the target row lacks.
                        if (!string.IsNullOrEmpty(_field12P4100) && string.IsNullOrEmpty(_field12Exists) || (!string.IsNullOrEmpty(_field12Exists) && string.IsNullOrEmpty(_field12P4100)))
                        {
                            Is41Mismatch = true;
                            if (string.IsNullOrEmpty(_field12Exists) && !string.IsNullOrEmpty(_field12P4100))
                            {
                                drImport_RKACCM41["FIELD12"] = "";
                            }
                        }
                        if (_field12Exists != _field12P4100)
                        {
                            Is41Mismatch = true;
                        }
                        // The edited row takes the target's FIELD02 value.
                        drImport_RKACCM41["FIELD02"] = _existsRow[0]["FIELD02"].ConvertToString();
                    }
                }
                else
                {
                    // A data type that differs from the target row's is rejected with action "N"
                    // and this message.
                    UF_M4100RowLevelError = "Data Type Mismatch";
                    UF_M4102MatchAction = "N";
                }

                //if new code userfield  then start checking usermasters
                string userMasterDbfName = drImport_RKACCM41["FIELD12"].ConvertToString();
                // The user master check runs only in the add cases, where _codeExists was set, and
                // only if the row names a user master in FIELD12. Edit and mismatch cases keep the
                // action set above.
                if (_codeExists && !string.IsNullOrEmpty(userMasterDbfName))
                {
                    // The name must appear in listOfSYS14 with FIELD05 "U", otherwise the row is
                    // added without the check. SingleOrDefault throws if two entries match.
                    if (objGlobal.listOfSYS14.Where(i => i.FIELD01 == userMasterDbfName && i.FIELD05 == "U").SingleOrDefault() != null)
                    {
                        bool userMasterCheckPassed = true;
                        // Each import row for that user master must match an existing target
                        // master row by FIELD01 and FIELD13, ignoring case. The target row must
                        // be of the same kind as the import row (master row FIELD10 = -1, or
                        // sub-row) and have the same data type, otherwise the whole field is
                        // skipped.
                        foreach (DataRow drUFWithUserMaster in dsDataToImport.Tables["RKACCM41"].Select($"TRIM(FIELD01) = '{userMasterDbfName}'"))
                        {
                            string _field01 = drUFWithUserMaster["FIELD01"].ConvertToString();
                            string _field13 = drUFWithUserMaster["FIELD13"].ConvertToString();
                            string _field04 = drUFWithUserMaster["FIELD04"].ConvertToString();
                            // Candidate target rows are FIELD91 rows with the same FIELD01 and
                            // FIELD13, compared through ToUpper. Only the first one is compared
                            // below.
                            EnumerableRowCollection<DataRow> row
                                = _RKACCM41.AsEnumerable().Where(i => i.Field<string>("FIELD01").ToUpper() == _field01.ToUpper()
                                && i.Field<string>("FIELD13").ToUpper() == _field13.ToUpper()
                                && i.Field<bool>("FIELD91"));
                            // CopyToDataTable throws on an empty sequence, so Any turns "no match"
                            // into null, which fails the check.
                            DataTable temp = row.Any() ? row.CopyToDataTable() : null; //subs
                            if (temp == null)
                            {
                                userMasterCheckPassed = false;
                                break;
                            }
                            if ((Convert.ToInt32(temp.Rows[0]["FIELD10"]) == -1) == (Convert.ToInt32(drUFWithUserMaster["FIELD10"]) == -1) && temp.Rows[0]["FIELD04"].ConvertToString() == _field04) //master to master, subs to subs
                            {
                                drUFWithUserMaster["FIELD02"] = temp.Rows[0]["FIELD02"].ConvertToString(); // update field02 for mm
                            }
                            else
                            {
                                userMasterCheckPassed = false;
                                break;
                            }
                        }
                        // _codeExists is always true inside this block, so the outcome depends on
                        // the check alone. One failing row marks the whole field "N" with this
                        // error.
                        UF_M4102MatchAction = _codeExists & userMasterCheckPassed ? "A" : "N";
                        if (UF_M4102MatchAction == "N")
                        {
                            UF_M4100RowLevelError = "Associated User Master is not valid";
                        }
                    }
                    else
                    {
                        UF_M4102MatchAction = "A";
                    }
                }
                // Both columns are written for every row of this loop, including rows that skipped
                // the user master check.
                drImport_RKACCM41["EI_M4103"] = UF_M4102MatchAction;
                drImport_RKACCM41["EI_M4102"] = UF_M4100RowLevelError;
            }
            // Handles user master rows. A master code already present as a master in the target is
            // marked "E", and its sub rows are left untouched. Otherwise the master is added only
            // if an import row depends on it or its EI_M4104 is already set.
            foreach (DataRow drImport_RKACCM41 in dsDataToImport.Tables["RKACCM41"].Select(" FIELD91 AND FIELD10 = -1 ")) //ADD/EDIT Masters
            {
                _codeExists = false;
                string _field01 = drImport_RKACCM41["FIELD01"].ConvertToString();
                bool _field02NotEmpty = drImport_RKACCM41["EI_M4104"].ConvertToBoolean();
                if (_RKACCM41.Select(string.Format(" FIELD91 AND FIELD01 = '{0}' ", _field01)).Length > 0) //not in ucm set no new masters either edit or new
                {
                    drImport_RKACCM41["EI_M4103"] = "E";
                    continue;
                }
                // Import rows whose FIELD12 names this master count as dependents. A plain row
                // counts when it is flagged and not rejected in the first loop; a master row
                // always counts but leads into the chain walk below.
                if (!_field02NotEmpty && !string.IsNullOrEmpty(_field01)) //dependents check
                {
                    foreach (DataRow drImport_RKACCM41UsrMasterCheck in dsDataToImport.Tables["RKACCM41"].Select(string.Format(" FIELD12 = '{0}' ", _field01)))
                    {
                        if ((drImport_RKACCM41UsrMasterCheck["EI_M4101"].ConvertToBoolean() && drImport_RKACCM41UsrMasterCheck["EI_M4103"].ConvertToString() != "N") || drImport_RKACCM41UsrMasterCheck["FIELD91"].ConvertToBoolean())
                        {
                            _codeExists = true;
                            if (!drImport_RKACCM41UsrMasterCheck["FIELD91"].ConvertToBoolean()) //master not subs
                            {
                                break;
                            }
                            else
                            {
                                // The walk follows FIELD12 links through master rows until it
                                // reaches a plain row, looking only at the first row of each step.
                                // Example: master M1; a master row with FIELD12 M1 and FIELD01 M2;
                                // a flagged plain row with action "A" and FIELD12 M2. The walk
                                // goes M1 to M2, finds the plain row and keeps _codeExists true. A
                                // missing link or a rejected plain row sets it false.
                                string sCheckField1 = _field01;
                                while (true)
                                {
                                    DataRow[] _RKACCM41SubR = dsDataToImport.Tables["RKACCM41"].Select($" FIELD12 = '{sCheckField1}' ");
                                    if (_RKACCM41SubR == null || _RKACCM41SubR.Length == 0)
                                    {
                                        _codeExists = false;
                                        break;
                                    }
                                    else if (!_RKACCM41SubR[0]["FIELD91"].ConvertToBoolean())
                                    {
                                        if (_RKACCM41SubR[0]["EI_M4101"].ConvertToBoolean() && _RKACCM41SubR[0]["EI_M4103"].ConvertToString() != "N")
                                        {
                                            break;
                                        }
                                        else
                                        {
                                            _codeExists = false;
                                            break;
                                        }

                                    }
                                    sCheckField1 = _RKACCM41SubR[0]["FIELD01"].ConvertToString();
                                }
                                // After one walk the dependents loop ends, whatever the walk
                                // found.
                                break;
                            }
                        }
                    }
                }
                // A passed check or an already set EI_M4104 marks the master, and each sub row
                // with the same FIELD01 and FIELD10 >= 0, as "A" with EI_M4104 true.
                if (_codeExists || _field02NotEmpty)
                {
                    drImport_RKACCM41["EI_M4103"] = "A";
                    drImport_RKACCM41["EI_M4104"] = true;

                    foreach (DataRow drImport_RKACCM41Subs in dsDataToImport.Tables["RKACCM41"].Select($" FIELD91 AND FIELD10 >=0 AND FIELD01 = '{_field01}'"))
                    {
                        drImport_RKACCM41Subs["EI_M4103"] = "A";
                        drImport_RKACCM41Subs["EI_M4104"] = true;
                    }
                }
                else
                {
                    // Otherwise only the sub rows are marked "N"; the master row's own EI_M4103
                    // keeps its earlier value.
                    foreach (DataRow drImport_RKACCM41Subs in dsDataToImport.Tables["RKACCM41"].Select($" FIELD91 AND FIELD10 >=0 AND FIELD01 = '{_field01}'"))
                    {
                        drImport_RKACCM41Subs["EI_M4103"] = "N";
                    }
                }
            }
        }
        #region PreValidation_M45_M41
        /// <summary>
        /// Checks that each RKACCM45 and RKACCM41 child code exists in the loaded XML tables before
        /// import. The first missing code throws and stops the check. An RKACCM45 code matches
        /// either FIELD22 joined with FIELD54, or FIELD01 alone.
        /// </summary>
        public void PreValidation_M45_M41()
        {
            List<CodeTable> _temp;

            _temp = objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "RKACCM45").ToList();
            if (_temp != null)
            {
                foreach (CodeTable cl in _temp)
                {
                    if (objGlobal.ds_XML_Files.Tables["RKACCM45"].Select(string.Format("FIELD22+FIELD54='{0}' OR FIELD01 = '{0}'", cl.CH_02)).Length == 0)
                    {
                        throw new Exception("Invoice Type/Expence does not exist.");
                    }
                }
            }

            _temp = objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "RKACCM41").ToList();
            if (_temp != null)
            {
                foreach (CodeTable cl in _temp)
                {
                    if (objGlobal.ds_XML_Files.Tables["RKACCM41"].Select(string.Format("FIELD01='{0}'", cl.CH_02)).Length == 0)
                    {
                        throw new Exception("Userfield does not exist.");
                    }                    
                }
            }
        }
        #endregion
        #region fill_connectedVoucher
        /// <summary>
        /// When RKACCT12 was exported, follows each code in codeList through the connected vouchers
        /// in RKACCT12 in the import database. The 12-character voucher codes found are added to
        /// both child code lists as RKACCT41 entries.
        /// </summary>
        private void Fill_ConnectedVouchers()
        {
            if (!objParameters.listOfExportedDBFName.Contains("RKACCT12")) return;

            // check if the value of T41F01 exists in connected Vouchers T12FLD04            
            List<string> _codeList = new List<string>(codeList);
            // Only connected rows whose T12FLD02 is one of these nine types are followed.
            List<string> vouRefType = new List<string> { "TSV", "RTD", "SEP", "APV", "JII", "CNV", "GDS", "TDS", "BOR" };

            foreach (string f41Code in _codeList)
            {
                // The join links voucher rows whose T12FLD04 equals the RKACCT41 code; quotes in
                // the code are doubled for the literal.
                String sqlQuery = "SELECT * FROM RKACCT41 t41 JOIN RKACCT12 t12 ON t12.T12FLD04 = t41.FIELD01 WHERE t41.FIELD01 = '{0}' ";

                DataTable dt = objGlobal.dbHandler_Import.GetDataTable(String.Format(sqlQuery, (f41Code ?? "").Replace("'", "''")));
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        if (vouRefType.Contains(row["T12FLD02"].ConvertToString()))
                        {
                            string codeToAdd;

                            // Every listed type passes except "JII"; a "JII" row passes only when
                            // T41F08 is "F".
                            if ((row["T12FLD02"].ConvertToString() != "JII") || !(row["T41F08"].ConvertToString() != "F"))
                            {
                                //bill to bill
                                codeToAdd = row["T12FLD06"].ConvertToString();

                                // An empty T12FLD06, or one shorter than 12 characters, is
                                // skipped; a longer value is cut by JSubstring(0, 12).
                                if (!string.IsNullOrEmpty(codeToAdd) && codeToAdd.Length >= 12)
                                {
                                    codeToAdd = codeToAdd.JSubstring(0, 12);

                                    // Duplicates are checked against the child list only. A new
                                    // entry is added to both lists as the same object.
                                    if (!(objCommonHandler.listChildCodeTable.Where(i => i.CH_01.Equals("RKACCT41") && i.CH_02.Equals(codeToAdd)).Count() > 0))
                                    {
                                        CodeTable t = new CodeTable();
                                        t.CH_01 = "RKACCT41";
                                        t.CH_02 = codeToAdd;

                                        objCommonHandler.listChildCodeTable.Add(t);
                                        objCommonHandler.listCodeTable.Add(t);
                                    }
                                }
                            }                            
                        }
                    }
                }
            }
        }
        #endregion
        #region fill_petrolpump
        /// <summary>
        /// For each petrol pump reading table present in the import, passes its FIELD01 codes to
        /// Process_ChildMain. A table that is absent is skipped.
        /// </summary>
        private void Fill_PetrolPump()
        {
            //-T/U/R
            if (dsDataToImport.Tables.Contains("UPREAD"))
            {
                List<string> upreadCodeList = dsDataToImport.Tables["UPREAD"].AsEnumerable().Select(f => f.Field<string>("FIELD01")).ToList();
                if (upreadCodeList != null)
                    objCommonHandler.Process_ChildMain("UPREAD", upreadCodeList);
            }
            if (dsDataToImport.Tables.Contains("UTREAD"))
            {
                List<string> utreadCodeList = dsDataToImport.Tables["UTREAD"].AsEnumerable().Select(f => f.Field<string>("FIELD01")).ToList();
                if (utreadCodeList != null)
                    objCommonHandler.Process_ChildMain("UTREAD", utreadCodeList);
            }
        }
        #endregion

        /// <summary>
        /// When RKACCT03 rows are imported, their FIELD01 codes are passed to Process_ChildMain in
        /// the same way.
        /// </summary>
        private void Fill_T03()
        {
            if (!dsDataToImport.Tables.Contains("RKACCT03")) return;

            //-T03
            List<string> t03CodeList;
            t03CodeList = dsDataToImport.Tables["RKACCT03"].AsEnumerable().Select(f => f.Field<string>("FIELD01")).ToList();
            if (t03CodeList != null)
                objCommonHandler.Process_ChildMain("RKACCT03", t03CodeList);
        }
        /// <summary>
        /// When RKACCT06 was exported, adds the FIELD00 code of each linked RKACCT06 import row as
        /// an RKACCT06 child code with CH_07 "A". Rows are linked through the main import file's
        /// codes or through RKACCM21 product codes. Empty codes and codes already in the child list
        /// are skipped.
        /// </summary>
        private void Fill_T06()
        {
            if (!objParameters.listOfExportedDBFName.Contains("RKACCT06")) return;
            foreach (DataRow dr in dt_MainImportFile.Rows)
            {
                string _fieldCode = dr["FIELD01"].ConvertToString();

                // Rows are linked by FIELD01 and by FIELD06 in every sync type, and by FIELD11
                // only in a Master sync with openFlag "N".
                foreach (DataRow t06_rows in dsDataToImport.Tables["RKACCT06"].Select($" FIELD01 = '{_fieldCode}' "))
                {
                    string codeToAdd = t06_rows["FIELD00"].ConvertToString(); //t06 code

                    if (!string.IsNullOrEmpty(codeToAdd) && !(objCommonHandler.listChildCodeTable.Where(i => i.CH_01.Equals("RKACCT06") && i.CH_02.Equals(codeToAdd)).Count() > 0))
                    {
                        CodeTable t = new CodeTable();
                        t.CH_01 = "RKACCT06";
                        t.CH_02 = codeToAdd;
                        t.CH_07 = "A";

                        objCommonHandler.listChildCodeTable.Add(t);
                        objCommonHandler.listCodeTable.Add(t);
                    }
                }

                foreach (DataRow t06_rows in dsDataToImport.Tables["RKACCT06"].Select($" FIELD06 = '{_fieldCode}' "))
                {
                    string codeToAdd = t06_rows["FIELD00"].ConvertToString(); //t06 code

                    if (!string.IsNullOrEmpty(codeToAdd) && !(objCommonHandler.listChildCodeTable.Where(i => i.CH_01.Equals("RKACCT06") && i.CH_02.Equals(codeToAdd)).Count() > 0))
                    {
                        CodeTable t = new CodeTable();
                        t.CH_01 = "RKACCT06";
                        t.CH_02 = codeToAdd;
                        t.CH_07 = "A";

                        objCommonHandler.listChildCodeTable.Add(t);
                        objCommonHandler.listCodeTable.Add(t);
                    }
                }

                if (objParameters.SyncType == SyncType.Master && objGlobal.objGlobalSetupData.openFlag == "N")
                {
                    foreach (DataRow t06_rows in dsDataToImport.Tables["RKACCT06"].Select($" FIELD11 = '{_fieldCode}' "))
                    {
                        string codeToAdd = t06_rows["FIELD00"].ConvertToString(); //t06 code

                        if (!string.IsNullOrEmpty(codeToAdd) && !(objCommonHandler.listChildCodeTable.Where(i => i.CH_01.Equals("RKACCT06") && i.CH_02.Equals(codeToAdd)).Count() > 0))
                        {
                            CodeTable t = new CodeTable();
                            t.CH_01 = "RKACCT06";
                            t.CH_02 = codeToAdd;
                            t.CH_07 = "A";

                            objCommonHandler.listChildCodeTable.Add(t);
                            objCommonHandler.listCodeTable.Add(t);
                        }
                    }
                }
            }

            // The loop runs over a copy because its body adds to listChildCodeTable, and adding to
            // a List while enumerating it throws.
            foreach (CodeTable cl in new List<CodeTable>(objCommonHandler.listChildCodeTable).Where(i => i.CH_01 == "RKACCM21"))
            {
                // The first eight characters of each RKACCM21 code are matched against FIELD11.
                // Only rows with FIELD40 "O" are taken, and none in a Master sync with openFlag
                // "N".
                string productCode = cl.CH_02.JSubstring(0, 8);

                foreach (DataRow t06_rows in dsDataToImport.Tables["RKACCT06"].Select($" FIELD11 = '{productCode}' "))
                {
                    if (t06_rows["FIELD40"].ConvertToString() == "O")
                    {
                        if (!(objParameters.SyncType == SyncType.Master && objGlobal.objGlobalSetupData.openFlag == "N"))
                        {
                            string codeToAdd = t06_rows["FIELD00"].ConvertToString(); //t06 code

                            if (!string.IsNullOrEmpty(codeToAdd) && !(objCommonHandler.listChildCodeTable.Where(i => i.CH_01.Equals("RKACCT06") && i.CH_02.Equals(codeToAdd)).Count() > 0))
                            {
                                CodeTable t = new CodeTable();
                                t.CH_01 = "RKACCT06";
                                t.CH_02 = codeToAdd;
                                t.CH_07 = "A";

                                objCommonHandler.listChildCodeTable.Add(t);
                                objCommonHandler.listCodeTable.Add(t);
                            }
                        }
                    }
                }
            }
        }
    }
}
