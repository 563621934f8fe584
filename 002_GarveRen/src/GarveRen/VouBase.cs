using GarveRen;
using GarveRen.Delete;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Text;
using Newtonsoft.Json;

namespace GarveRen
{
    /// <summary>
    /// Every method works on the single voucher fixed by the constructor. Apart from the properties
    /// callers set, the only fields changed after construction are objSys10, which is reassigned
    /// from the cached RKSYS10 list, and _errMsg.
    /// </summary>
    class VouBase
    {
        /// <summary>
        /// Holds the RKSYS10 row whose FIELD01 equals the voucher type. ActionOPTN and
        /// DeleteT11Effect look it up again before reading its Y/N flags, so they do not rely on a
        /// value set earlier. It is null when no row matches.
        /// </summary>
        public RKSYS10 objSys10;
        /// <summary>
        /// Defaults to null. It is handed to each DeleteEntryT41. DeleteB2BData reads its Action,
        /// EntryType and SyncType with no null test, so that method needs a parameter object. The
        /// bill-by-bill code reads ExtraInformation only after a null check.
        /// </summary>
        public Parameters objParameter;
        /// <summary>
        /// Supplies both database handlers, the cached RKSYS10 and year-setup lists, the setup
        /// flags and the lock check. Its year handler's _params and _whereParams are filled here
        /// right before each ExecuteQueryWithParameters call, so nothing else should be queued on
        /// them in between.
        /// </summary>
        GlobalDataHolder objGlobal;
        /// <summary>
        /// _vouCode is the voucher key matched against FIELD01, or against the first 12 characters
        /// of a key, in nearly every query. _vouAction selects the TakeAction branch. _vouType is
        /// the voucher type code used to find the RKSYS10 row and to gate the type-specific
        /// branches.
        /// </summary>
        string _vouCode = "", _vouAction = "", _vouType = "";
        /// <summary>
        /// Receives DeleteEntryT41.errorMsg when an action stops on an audit or freeze check. Other
        /// false results, such as an unrecognised action code or a type rejected by ActionECClear,
        /// leave it unchanged.
        /// </summary>
        public string _errMsg = "";
        /// <summary>
        /// Only stores its arguments. No lookup or lock check happens until an action or delete
        /// method runs.
        /// </summary>
        public VouBase(string vouCode, string vouAction, string vouType, GlobalDataHolder objGlobal, Parameters objParam = null)
        {
            this._vouCode = vouCode;
            this._vouAction = vouAction;
            this._vouType = vouType;
            this.objParameter = objParam;
            this.objGlobal = objGlobal;
        }

        /// <summary>
        /// Date that ActionBREC writes into RKACCT01.FIELD22. It is passed as a query parameter,
        /// not as formatted text.
        /// </summary>
        public DateTime BRDate { get; set; }
        /// <summary>
        /// Line number that ActionBREC (in RKACCT01) and ActionECClear (in RKACCT02) match against
        /// FIELD09 together with the voucher code. Only lines with that number are touched.
        /// </summary>
        public string EntryNumber { get; set; }
        /// <summary>
        /// Written unchanged into RKACCT41.FIELD14 by ActionAUDT.
        /// </summary>
        public string AuditFlag { get; set; }
        /// <summary>
        /// A blank or whitespace value makes ActionFORM delete the voucher's RKACCT49 'H' row
        /// instead of saving the form details.
        /// </summary>
        public string FormNo { get; set; }
        public DateTime FormDate { get; set; }
        /// <summary>
        /// "0" takes the ActionOPTN branch that calls SaveM01Effect and SaveM21Effect with
        /// Action.A, and any other value takes the Action.D branch. The same text is stored in
        /// FIELD75 of RKACCT41 and RKACCT52, and also in RKACCT01 and RKACCT06 when the type's
        /// flags allow it.
        /// </summary>
        public string OptionalFlag { get; set; }

        /// <summary>
        /// Text that ActionECClear stores into RKACCT02.FIELD51 when the line's current FIELD51 and
        /// its type-specific column allow it.
        /// </summary>
        public string F51Value { get; set; }


        /// <summary>
        /// Runs the action chosen by the constructor's action code and returns that action's
        /// result. An unrecognised code returns false with no database access and no change to
        /// _errMsg. RetryableException from a lock check and any database errors reach the caller.
        /// </summary>
        public bool TakeAction()
        {
            switch (this._vouAction)
            {
                case "B":
                    return ActionBREC();
                case "U":
                    return ActionAUDT();
                case "O":
                    return ActionOPTN();
                case "C":
                    return ActionECClear();
                // "F" and "4" both save form details through ActionFORM.
                case "F":
                case "4":
                    return ActionFORM();
                default:
                    return false;
            }
        }

        /// <summary>
        /// Writes OptionalFlag into the voucher's FIELD75 columns and, when the type's RKSYS10
        /// flags call for it, adds or removes the voucher's account and item effects. The steps run
        /// in this order: lock check, three freeze checks that can stop it with _errMsg, header
        /// updates, then the M01 block and the M21 block.
        /// </summary>
        bool ActionOPTN()
        {
            // The lock check comes before any write. A voucher open for editing raises
            // RetryableException and is left untouched for a later attempt.
            if (objGlobal.CheckEntityLock("RKACCT41", _vouCode))
            {
                throw (new RetryableException("Item is locked. Item arrived for import is currently opened in 'Edit' mode."));
            }
            else
            {
                DeleteEntryT41 objDel = new DeleteEntryT41(objParameter, objGlobal);

                // The three freeze checks run in order. The first one that reports true copies its
                // errorMsg into _errMsg and returns false before any update is made.
                if (objDel.IsVoucherFreeze())
                {
                    _errMsg = objDel.errorMsg;
                    return false;
                }
                if (objDel.IsVoucherFreezeGST())
                {
                    _errMsg = objDel.errorMsg;
                    return false;
                }
                if (objDel.IsAccountFreeze())
                {
                    _errMsg = objDel.errorMsg;
                    return false;
                }

                // Once the checks pass, RKACCT41 and RKACCT52 get the new flag whatever the type
                // flags say. The RKACCT01, RKACCT02 and RKACCT06 changes below depend on RKSYS10.
                objGlobal.dbHandler_Year.ExecQuery(string.Format("UPDATE RKACCT41 SET FIELD75 = '{0}' WHERE FIELD01 = '{1}'",
                    OptionalFlag, _vouCode));

                objGlobal.dbHandler_Year.ExecQuery(string.Format("UPDATE RKACCT52 SET T52F75 = '{0}' WHERE T52F01 = '{1}'",
                   OptionalFlag, _vouCode));
                //UPDATING M01

                bool M01StatusY = false;
                // M01StatusY is true only when the type is non-blank, an RKSYS10 row matches it
                // and that row's FIELD06 is "Y". A missing row counts as not set rather than
                // throwing.
                if (!string.IsNullOrWhiteSpace(_vouType))
                {
                    objSys10 = objGlobal.listOfSYS10.Where(r => r.FIELD01 == _vouType).FirstOrDefault();
                    M01StatusY = objSys10 != null ? objSys10.FIELD06 == "Y" : false;
                }

                if (M01StatusY)
                {
                    // The write order differs by direction. For "0", RKACCT01 is updated before
                    // SaveM01Effect(Action.A), so that call runs after the rows carry the new
                    // flag. For any other value, SaveM01Effect(Action.D) runs first, while the
                    // rows still hold their previous flag, and the update follows.
                    if (this.OptionalFlag == "0")
                    {
                        objGlobal.dbHandler_Year.ExecQuery(string.Format("UPDATE RKACCT01 SET FIELD75='{0}' WHERE FIELD01 = '{1}'",
                            this.OptionalFlag, this._vouCode));
                        objGlobal.SaveM01Effect(Action.A, this._vouCode);
                    }
                    else
                    {
                        objGlobal.SaveM01Effect(Action.D, this._vouCode);
                        objGlobal.dbHandler_Year.ExecQuery(string.Format("UPDATE RKACCT01 SET FIELD75='{0}' WHERE FIELD01 = '{1}'",
                        this.OptionalFlag, this._vouCode));
                    }
                }

                //UPDATING M21
                bool M21StatusY = false;
                bool stockYN = false;

                if (!string.IsNullOrWhiteSpace(_vouType))
                {
                    objSys10 = objGlobal.listOfSYS10.Where(r => r.FIELD01 == _vouType).FirstOrDefault();
                    M21StatusY = objSys10 != null ? objSys10.FIELD07 == "Y" : false;
                    // stockYN also requires the setup's _TYPEACCOU to be "I", _SRNOSTOCK to be
                    // true and RKSYS10 FIELD10 to be "Y". Only then are the voucher's RKACCT06
                    // rows given the flag as well.
                    stockYN = objSys10 != null ? objGlobal.objGlobalSetupData._TYPEACCOU == "I" && objSys10.FIELD10 == "Y" && objGlobal.objGlobalSetupData._SRNOSTOCK : false;
                }

                // M21StatusY mirrors M01StatusY but reads RKSYS10 FIELD07. It controls the
                // RKACCT02 line changes and the SaveM21Effect calls.
                if (M21StatusY)
                {
                    if (OptionalFlag == "0")
                    {
                        // Undoes what the other branch stored: FIELD04 gets back the value parked
                        // in FIELD86, FIELD86 is emptied and FIELD85 becomes "0". For example, a
                        // line parked as FIELD04 = 'X', FIELD86 = 'C' returns to FIELD04 = 'C',
                        // FIELD86 = ''.
                        objGlobal.dbHandler_Year.ExecQuery(string.Format("UPDATE RKACCT02 SET FIELD04 = FIELD86, FIELD86 = '', FIELD85 = '0'  WHERE FIELD01 = '{0}'",
                          _vouCode));

                        if (stockYN)
                        {
                            objGlobal.dbHandler_Year.ExecQuery(string.Format("UPDATE RKACCT06 SET FIELD75 = '{0}' WHERE FIELD01 = '{1}'",
                                OptionalFlag, _vouCode));
                        }
                        // SaveM21Effect(Action.A) runs after the restore, once the lines carry
                        // their original FIELD04 again.
                        objGlobal.SaveM21Effect(Action.A, this._vouCode);
                    }
                    else
                    {
                        // SaveM21Effect(Action.D) runs before the lines are altered, while FIELD04
                        // still holds its real value.
                        objGlobal.SaveM21Effect(Action.D, this._vouCode);
                        // Parks FIELD04 in FIELD86, replaces it with 'X' and stores the flag in
                        // FIELD85. For example, FIELD04 = 'C' with flag '1' becomes FIELD86 = 'C',
                        // FIELD04 = 'X', FIELD85 = '1'.
                        objGlobal.dbHandler_Year.ExecQuery(string.Format("UPDATE RKACCT02 SET FIELD86 = FIELD04, FIELD04 = 'X', FIELD85 = '{0}'  WHERE FIELD01 = '{1}'",
                        OptionalFlag, _vouCode));

                        if (stockYN)
                        {
                            objGlobal.dbHandler_Year.ExecQuery(string.Format("UPDATE RKACCT06 SET FIELD75 = '{0}' WHERE FIELD01 = '{1}'",
                                OptionalFlag, _vouCode));
                        }
                    }
                }
                // Returns true once the header rows are updated, even when neither M01StatusY nor
                // M21StatusY was set and no effect changed.
                return true;
            }

        }
        /// <summary>
        /// Writes AuditFlag into RKACCT41.FIELD14 after the lock check only. Unlike the other
        /// actions it runs no freeze or audit check, and it returns true whenever no exception
        /// occurs.
        /// </summary>
        bool ActionAUDT()
        {
            if (objGlobal.CheckEntityLock("RKACCT41", _vouCode))
            {
                throw (new RetryableException("Item is locked. Item arrived for import is currently opened in 'Edit' mode."));
            }
            objGlobal.dbHandler_Year.ExecQuery(string.Format("UPDATE RKACCT41 SET FIELD14='{0}' WHERE FIELD01='{1}'", AuditFlag, _vouCode));
            return true;
        }
        /// <summary>
        /// Stores BRDate in RKACCT01.FIELD22 for the line matching the voucher code and
        /// EntryNumber, but only if CheckBRValid passes. A failed check returns false with _errMsg
        /// set.
        /// </summary>
        bool ActionBREC()
        {
            if (!CheckBRValid())
            {
                return false;
            }
            // _params supplies the SET values and _whereParams the values for the ? markers. They
            // are added in the same order as the markers in the condition passed to
            // ExecuteQueryWithParameters.
            objGlobal.dbHandler_Year._params.Add("FIELD22", BRDate);
            objGlobal.dbHandler_Year._whereParams.Add("FIELD01", _vouCode);
            objGlobal.dbHandler_Year._whereParams.Add("FIELD09", EntryNumber);
            objGlobal.dbHandler_Year.ExecuteQueryWithParameters("RKACCT01", "FIELD01=? AND FIELD09=?");
            return true;

        }
        /// <summary>
        /// Guard for ActionBREC. A held lock raises RetryableException, and an audited or frozen
        /// voucher returns false with DeleteEntryT41's errorMsg. Unlike ActionOPTN, it does not
        /// consult the GST freeze check.
        /// </summary>
        bool CheckBRValid()
        {
            DeleteEntryT41 objDel = new DeleteEntryT41(objParameter, objGlobal);

            if (objGlobal.CheckEntityLock("RKACCT41", _vouCode))
            {
                throw (new RetryableException("Item is locked. Item arrived for import is currently opened in 'Edit' mode."));
            }
            if (objDel.IsVoucherAudited())
            {
                _errMsg = objDel.errorMsg;
                return false;
            }
            if (objDel.IsVoucherFreeze())
            {
                _errMsg = objDel.errorMsg;
                return false;
            }

            return true;
        }
        /// <summary>
        /// Maintains the voucher's form row in RKACCT49, the one with T49F00 = 'H' and T49F01 equal
        /// to the voucher code. A blank FormNo deletes it, an existing row is updated, and
        /// otherwise a row is created. Every branch returns true after the lock check.
        /// </summary>
        bool ActionFORM()
        {
            if (objGlobal.CheckEntityLock("RKACCT41", _vouCode))
            {
                throw (new RetryableException("Item is locked. Item arrived for import is currently opened in 'Edit' mode."));
            }
            if (string.IsNullOrWhiteSpace(FormNo))
            {
                // Clearing FormNo is how a caller removes the form details; FormDate is ignored in
                // this case.
                objGlobal.dbHandler_Year.ExecQuery(string.Format("DELETE FROM RKACCT49 WHERE T49F01='{0}' AND T49F00='H'", _vouCode));
            }
            else if (objGlobal.dbHandler_Year.RecordExist(string.Format("SELECT COUNT(*) FROM RKACCT49 WHERE T49F00='H' AND T49F01='{0}'", _vouCode)))
            {
                // A row exists, so only T49F02C and T49F02D change. The key columns go into
                // _whereParams in the same order as the ? markers.
                objGlobal.dbHandler_Year._params.Add("T49F02C", FormNo);
                objGlobal.dbHandler_Year._params.Add("T49F02D", FormDate);
                objGlobal.dbHandler_Year._whereParams.Add("T49F00", "H");
                objGlobal.dbHandler_Year._whereParams.Add("T49F01", _vouCode);
                objGlobal.dbHandler_Year.ExecuteQueryWithParameters("RKACCT49", "T49F00=? AND T49F01=?");
            }
            else
            {
                // No row exists. The key columns move into _params alongside the form values and a
                // null condition is passed; this is how the branch creates the row instead of
                // updating one.
                objGlobal.dbHandler_Year._params.Add("T49F02C", FormNo);
                objGlobal.dbHandler_Year._params.Add("T49F02D", FormDate);
                objGlobal.dbHandler_Year._params.Add("T49F00", "H");
                objGlobal.dbHandler_Year._params.Add("T49F01", _vouCode);
                objGlobal.dbHandler_Year.ExecuteQueryWithParameters("RKACCT49", null);
            }

            return true;
        }
        /// <summary>
        /// Sets RKACCT02.FIELD51 to F51Value on the line matching the voucher code and EntryNumber.
        /// This happens only for the nine listed voucher types and only when the line's current
        /// FIELD51 allows it. Returns false for a rejected type or a failed audit or freeze check,
        /// and true otherwise, whether or not a row changed.
        /// </summary>
        bool ActionECClear()
        {
            // if no voucher code or voucher not valid type
            if (string.IsNullOrWhiteSpace(_vouCode) || !("OP,OS,HP,HS,QS,QP,VJ,VK,VA").Contains(_vouType))
            {
                // Rejects a blank voucher code or a type not found in the comma list. The list is
                // searched as one string with Contains, so the test matches substrings rather than
                // whole entries.
                return false;
            }
            else
            {
                DeleteEntryT41 objDel = new DeleteEntryT41(objParameter, objGlobal);

                // The lock is checked only after the type test, so an unsupported type returns
                // false even for a locked voucher.
                if (objGlobal.CheckEntityLock("RKACCT41", _vouCode))
                {
                    throw (new RetryableException("Item is locked. Item arrived for import is currently opened in 'Edit' mode."));
                }

                // Audit, voucher freeze and GST freeze are checked in that order, and the first
                // that reports true supplies _errMsg.
                if (objDel.IsVoucherAudited())
                {
                    _errMsg = objDel.errorMsg;
                    return false;
                }
                if (objDel.IsVoucherFreeze())
                {
                    _errMsg = objDel.errorMsg;
                    return false;
                }
                if (objDel.IsVoucherFreezeGST())
                {
                    _errMsg = objDel.errorMsg;
                    return false;
                }

                // The line's current FIELD51, read before any change, decides which branch below
                // runs.
                string t02FLD51 = ExtensionMethods.ConvertToString(objGlobal.dbHandler_Year.GetFieldValue(string.Format("SELECT FIELD51 FROM RKACCT02 WHERE FIELD01='{0}' AND FIELD09='{1}'", _vouCode, EntryNumber)));
                string fieldName = "";
                // Picks the column consulted when FIELD51 is neither "P" nor blank. VJ, VK, QS and
                // QP use FIELD40; OS, OP and VA use FIELD14; HS and HP use FIELD13.
                switch (_vouType)
                {
                    case "VJ":
                    case "VK":
                        fieldName = "FIELD40";
                        break;
                    case "OS":
                    case "OP":
                        fieldName = "FIELD14";
                        break;
                    case "HS":
                    case "HP":
                        fieldName = "FIELD13";
                        break;
                    case "QS":
                    case "QP":
                        fieldName = "FIELD40";
                        break;
                    case "VA":
                        fieldName = "FIELD14";
                        break;
                }

                // A FIELD51 of "P" or blank is overwritten without further checks.
                if (t02FLD51 == "P" || string.IsNullOrWhiteSpace(t02FLD51))
                {
                    objGlobal.dbHandler_Year.ExecQuery(string.Format("UPDATE RKACCT02 SET FIELD51='{2}' WHERE FIELD01='{0}' AND FIELD09='{1}'", _vouCode, EntryNumber, this.F51Value));
                }
                else
                {
                    // Otherwise the type's column is read. For VA, or when that column is blank, a
                    // FIELD51 of "D" is overwritten and any other value is kept. For example, an
                    // OS line with FIELD51 = 'D' and FIELD14 blank is updated. The same line with
                    // FIELD14 filled stays as it is, while a VA line with FIELD51 = 'D' is updated
                    // regardless of FIELD14.
                    string tempFld = ExtensionMethods.ConvertToString(objGlobal.dbHandler_Year.GetFieldValue(string.Format("SELECT " + fieldName + " FROM RKACCT02 WHERE FIELD01='{0}' AND FIELD09='{1}'", _vouCode, EntryNumber)));
                    if (_vouType == "VA" || string.IsNullOrWhiteSpace(tempFld))
                    {
                        if (t02FLD51 == "D")
                        {
                            objGlobal.dbHandler_Year.ExecQuery(string.Format("UPDATE RKACCT02 SET FIELD51='{2}' WHERE FIELD01='{0}' AND FIELD09='{1}'", _vouCode, EntryNumber, this.F51Value));
                        }
                    }

                }
            }
            return true;
        }

        /// <summary>
        /// Takes the voucher's lines out of the RKACCT11 balance rows. A line is processed when its
        /// item has an RKACCM21 row and the type flags make it batch- or location-tracked. SeekT11
        /// then finds the balance row, and the line's FIELD06 and FIELD21 amounts are subtracted
        /// both in the DataRow and in an UPDATE statement. The FIELD06 status letter is recomputed,
        /// and the balance row is deleted instead of updated when the checked totals reach zero.
        /// </summary>
        public void DeleteT11Effect()
        {
            if (!string.IsNullOrWhiteSpace(_vouType))
            {
                objSys10 = objGlobal.listOfSYS10.Where(r => r.FIELD01 == _vouType).FirstOrDefault();
            }
            // All lines are loaded at once, but each line still costs one RKACCM21 query and one
            // RKACCT11 query inside the loop.
            DataTable dtT02 = objGlobal.dbHandler_Year.GetDataTable(string.Format("SELECT * FROM RKACCT02 WHERE FIELD01='{0}'", _vouCode));
            bool IsBatch = false, IsLoca = false, forceLoca = false;
            // fieldNames is tested with Contains against each line's FIELD04. By default lines
            // marked "I" or "L" qualify. When RKSYS10 FIELD25 is VD, VG or VE and FIELD08 or
            // FIELD09 is "Y", only "J" lines qualify.
            string fieldNames = "I,L";
            string roughtJWpriemUpdation = objSys10.FIELD25;
            // Starts from the setup's _LOCATIONW flag and is forced true for textile TS vouchers
            // below. It is one of the alternatives that make an item location-tracked.
            bool IsLocationIsAccount = objGlobal.objGlobalSetupData._LOCATIONW;
            if (roughtJWpriemUpdation == "VD" || roughtJWpriemUpdation == "VG" || roughtJWpriemUpdation == "VE")
            {
                if (objSys10.FIELD08 == "Y" || objSys10.FIELD09 == "Y")
                {
                    fieldNames = "J";
                }
            }

            //textile|jobwork sales
            if (objGlobal.objGlobalSetupData._TEXTILE && _vouType == "TS")
            {
                IsLocationIsAccount = true;
                // Follows the RKACCT12 link whose T12FLD06 is this voucher to the voucher in
                // T12FLD04, then reads that voucher's RKACCT41 FIELD98. A value in the listed set
                // turns on forceLoca, which enables location tracking even when RKSYS10 FIELD09 is
                // not "Y".
                string T12FLD04 = ExtensionMethods.ConvertToString(objGlobal.dbHandler_Year.GetFieldValue(string.Format("SELECT T12FLD04 FROM RKACCT12 WHERE T12FLD06 = '{0}'", _vouCode)));
                string field98Value = ExtensionMethods.ConvertToString(objGlobal.dbHandler_Year.GetFieldValue(string.Format("SELECT FIELD98 FROM RKACCT41 WHERE FIELD01 = '{0}'", T12FLD04)));
                if ("T5,TA,T6,TB,TE,T8".Contains(field98Value))
                {
                    forceLoca = true;
                }
            }

            foreach (DataRow dt2 in dtT02.Rows)
            {
                DataTable dt21 = objGlobal.dbHandler_Year.GetDataTable(string.Format("SELECT FIELD51,FIELD52,FIELD57,FIELD59 FROM RKACCM21 WHERE FIELD01='{0}'", ExtensionMethods.ConvertToString(dt2["FIELD03"])));
                // A line whose item has no RKACCM21 row is skipped and leaves RKACCT11 untouched.
                if (dt21 == null || dt21.Rows.Count == 0) continue;
                // IsBatch needs RKSYS10 FIELD08 = "Y", item FIELD52 = "Y", and at least one of:
                // item FIELD51 = "Y", RKSYS10 FIELD33 = "Y", or the _BATCHSTOC setup flag. For
                // example, FIELD08 'Y', FIELD52 'Y', FIELD51 'N', FIELD33 'N' and _BATCHSTOC false
                // give false.
                IsBatch = ((objSys10.FIELD08 == "Y")) && (((ExtensionMethods.ConvertToString(dt21.Rows[0]["FIELD51"]) == "Y") || (objSys10.FIELD33 == "Y") || (objGlobal.objGlobalSetupData._BATCHSTOC)) && ExtensionMethods.ConvertToString(dt21.Rows[0]["FIELD52"]) == "Y");
                // IsLoca follows the same pattern. It needs RKSYS10 FIELD09 or forceLoca, then
                // item FIELD57, RKSYS10 FIELD33 or IsLocationIsAccount, and again item FIELD52 =
                // "Y".
                IsLoca = (objSys10.FIELD09 == "Y" || forceLoca) && ((ExtensionMethods.ConvertToString(dt21.Rows[0]["FIELD57"]) == "Y") || (objSys10.FIELD33 == "Y") || IsLocationIsAccount) && (ExtensionMethods.ConvertToString(dt21.Rows[0]["FIELD52"]) == "Y");
                if ((IsBatch || IsLoca) && fieldNames.Contains(ExtensionMethods.ConvertToString(dt2["FIELD04"])))
                {
                    // For HS, HP, SS and PP vouchers, a line with a non-blank FIELD13 is skipped.
                    // Lines of other types go on to the balance lookup.
                    if ((string.IsNullOrWhiteSpace(_vouType) || !("HS,HP,SS,PP").Contains(_vouType)) || string.IsNullOrWhiteSpace(ExtensionMethods.ConvertToString(dt2["FIELD13"])))
                    {
                        string t11_Where = "";
                        DataRow drt11 = null;
                        // SeekT11 fills t11_Where with the key clause and drt11 with the first
                        // matching RKACCT11 row. res is false when the line is neither batch- nor
                        // location-tracked or no row matches.
                        bool res = SeekT11(IsBatch, IsLoca, ExtensionMethods.ConvertToString(dt2["FIELD03"]), ExtensionMethods.ConvertToString(dt2["FIELD11"]), ExtensionMethods.ConvertToString(dt2["FIELD20"]), ref t11_Where, ref drt11);
                        // The branch needs res true, so drt11 is used only when a row was found.
                        // FIELD05 "C" lines reduce FIELD04 by the line's FIELD06, and reduce
                        // FIELD27 and FIELD29 by its FIELD21.
                        if (ExtensionMethods.ConvertToString(dt2["FIELD05"]) == "C" & res)
                        {
                            // drt11 is changed in memory first, so the status and delete tests
                            // below see the balances as they will be after the UPDATE. The UPDATE
                            // subtracts the same amounts from the stored columns in one statement.
                            drt11["FIELD04"] = ExtensionMethods.ConvertToDecimal(drt11["FIELD04"]) - ExtensionMethods.ConvertToDecimal(dt2["FIELD06"]);
                            drt11["FIELD27"] = ExtensionMethods.ConvertToDecimal(drt11["FIELD27"]) - ExtensionMethods.ConvertToDecimal(dt2["FIELD21"]);
                            drt11["FIELD29"] = ExtensionMethods.ConvertToDecimal(drt11["FIELD29"]) - ExtensionMethods.ConvertToDecimal(dt2["FIELD21"]);
                            string sql = "UPDATE RKACCT11 SET FIELD04=FIELD04-" + ExtensionMethods.ConvertToDecimal(dt2["FIELD06"]).ToString() + ",FIELD27=FIELD27-" + ExtensionMethods.ConvertToDecimal(dt2["FIELD21"]).ToString() + ",FIELD29=FIELD29-" + ExtensionMethods.ConvertToDecimal(dt2["FIELD21"]).ToString();
                            // FIELD06 status. With _NGBATSTK set it is "D" when the compared pair
                            // is equal and "A" otherwise. Without it, it is "A" when the first
                            // value is smaller and "D" otherwise. The pair is FIELD18 against
                            // FIELD27 for a FIELD59 = "Y" item whose FIELD04 fell to zero, and
                            // FIELD09 against FIELD04 in all other cases. For example, FIELD09 = 4
                            // and FIELD04 = 10 give "A" in both modes, while FIELD09 = 10 gives
                            // "D".
                            if (objGlobal.objGlobalSetupData._NGBATSTK)
                            {
                                if (ExtensionMethods.ConvertToString(dt21.Rows[0]["FIELD59"]) == "Y" && ExtensionMethods.ConvertToDecimal(drt11["FIELD04"]) == 0)
                                {
                                    sql += ",FIELD06='" + ((ExtensionMethods.ConvertToDecimal(drt11["FIELD18"]) == ExtensionMethods.ConvertToDecimal(drt11["FIELD27"])) ? "D" : "A") + "'";
                                }
                                else
                                {
                                    sql += ",FIELD06='" + ((ExtensionMethods.ConvertToDecimal(drt11["FIELD09"]) == ExtensionMethods.ConvertToDecimal(drt11["FIELD04"])) ? "D" : "A") + "'";
                                }
                            }
                            else
                            {
                                if (ExtensionMethods.ConvertToString(dt21.Rows[0]["FIELD59"]) == "Y" && ExtensionMethods.ConvertToDecimal(drt11["FIELD04"]) == 0)
                                {
                                    sql += ",FIELD06='" + ((ExtensionMethods.ConvertToDecimal(drt11["FIELD18"]) < ExtensionMethods.ConvertToDecimal(drt11["FIELD27"])) ? "A" : "D") + "'";
                                }
                                else
                                {
                                    sql += ",FIELD06='" + ((ExtensionMethods.ConvertToDecimal(drt11["FIELD09"]) < ExtensionMethods.ConvertToDecimal(drt11["FIELD04"])) ? "A" : "D") + "'";
                                }
                            }

                            // When FIELD04, FIELD05, FIELD09 and FIELD15 are all zero and FIELD14
                            // is false, the balance row is deleted and the UPDATE built above is
                            // not run.
                            if (ExtensionMethods.ConvertToDecimal(drt11["FIELD04"]) == 0 && ExtensionMethods.ConvertToDecimal(drt11["FIELD05"]) == 0 && ExtensionMethods.ConvertToDecimal(drt11["FIELD09"]) == 0 && !ExtensionMethods.ConvertToBoolean(drt11["FIELD14"]) && ExtensionMethods.ConvertToDecimal(drt11["FIELD15"]) == 0)
                            {
                                objGlobal.dbHandler_Year.ExecQuery("DELETE FROM RKACCT11 WHERE " + t11_Where);
                            }
                            else
                            {
                                objGlobal.dbHandler_Year.ExecQuery(sql + " WHERE " + t11_Where);
                            }

                        }
                        else if (ExtensionMethods.ConvertToString(dt2["FIELD05"]) == "D" & res)
                        {
                            // FIELD05 "D" lines reduce FIELD05 and FIELD09 by the line's FIELD06,
                            // and reduce FIELD28 and FIELD18 by its FIELD21, but add FIELD21 to
                            // FIELD29. For example, a line with FIELD06 = 3 and FIELD21 = 30, on a
                            // row with FIELD05 = 5, FIELD09 = 5 and FIELD29 = 100, leaves FIELD05
                            // = 2, FIELD09 = 2 and FIELD29 = 130.
                            drt11["FIELD05"] = ExtensionMethods.ConvertToDecimal(drt11["FIELD05"]) - ExtensionMethods.ConvertToDecimal(dt2["FIELD06"]);
                            drt11["FIELD28"] = ExtensionMethods.ConvertToDecimal(drt11["FIELD28"]) - ExtensionMethods.ConvertToDecimal(dt2["FIELD21"]);
                            drt11["FIELD29"] = ExtensionMethods.ConvertToDecimal(drt11["FIELD29"]) + ExtensionMethods.ConvertToDecimal(dt2["FIELD21"]);
                            string sql = "UPDATE RKACCT11 SET FIELD05=FIELD05-" + ExtensionMethods.ConvertToDecimal(dt2["FIELD06"]).ToString() + ",FIELD28 =FIELD28 -" + ExtensionMethods.ConvertToDecimal(dt2["FIELD21"]).ToString() + ",FIELD29=FIELD29+" + ExtensionMethods.ConvertToDecimal(dt2["FIELD21"]).ToString();
                            drt11["FIELD09"] = ExtensionMethods.ConvertToDecimal(drt11["FIELD09"]) - ExtensionMethods.ConvertToDecimal(dt2["FIELD06"]);
                            drt11["FIELD18"] = ExtensionMethods.ConvertToDecimal(drt11["FIELD18"]) - ExtensionMethods.ConvertToDecimal(dt2["FIELD21"]);
                            sql += ",FIELD09 = FIELD09 - " + ExtensionMethods.ConvertToDecimal(dt2["FIELD06"]).ToString() + ",FIELD18 = FIELD18 - " + ExtensionMethods.ConvertToDecimal(dt2["FIELD21"]).ToString();

                            // Same status rule as the "C" branch, evaluated on the values left
                            // after this line's subtraction.
                            if (objGlobal.objGlobalSetupData._NGBATSTK)
                            {
                                if (ExtensionMethods.ConvertToString(dt21.Rows[0]["FIELD59"]) == "Y" && ExtensionMethods.ConvertToDecimal(drt11["FIELD04"]) == 0)
                                {
                                    sql += ",FIELD06='" + ((ExtensionMethods.ConvertToDecimal(drt11["FIELD18"]) == ExtensionMethods.ConvertToDecimal(drt11["FIELD27"])) ? "D" : "A") + "'";
                                }
                                else
                                {
                                    sql += ",FIELD06='" + ((ExtensionMethods.ConvertToDecimal(drt11["FIELD09"]) == ExtensionMethods.ConvertToDecimal(drt11["FIELD04"])) ? "D" : "A") + "'";
                                }
                            }
                            else
                            {
                                if (ExtensionMethods.ConvertToString(dt21.Rows[0]["FIELD59"]) == "Y" && ExtensionMethods.ConvertToDecimal(drt11["FIELD04"]) == 0)
                                {
                                    sql += ",FIELD06='" + ((ExtensionMethods.ConvertToDecimal(drt11["FIELD18"]) < ExtensionMethods.ConvertToDecimal(drt11["FIELD27"])) ? "A" : "D") + "'";
                                }
                                else
                                {
                                    sql += ",FIELD06='" + ((ExtensionMethods.ConvertToDecimal(drt11["FIELD09"]) < ExtensionMethods.ConvertToDecimal(drt11["FIELD04"])) ? "A" : "D") + "'";
                                }
                            }

                            if (ExtensionMethods.ConvertToDecimal(drt11["FIELD04"]) == 0 && ExtensionMethods.ConvertToDecimal(drt11["FIELD05"]) == 0 && ExtensionMethods.ConvertToDecimal(drt11["FIELD09"]) == 0 && !ExtensionMethods.ConvertToBoolean(drt11["FIELD14"]) && ExtensionMethods.ConvertToDecimal(drt11["FIELD15"]) == 0)
                            {
                                // Rows of FIELD59 items are deleted only when FIELD27, FIELD28 and
                                // FIELD18 are also zero. Rows of other items are deleted on the
                                // first zero test alone.
                                if (ExtensionMethods.ConvertToString(dt21.Rows[0]["FIELD59"]) == "Y")
                                {
                                    if (ExtensionMethods.ConvertToDecimal(drt11["FIELD27"]) == 0 && ExtensionMethods.ConvertToDecimal(drt11["FIELD28"]) == 0 && ExtensionMethods.ConvertToDecimal(drt11["FIELD18"]) == 0 && !ExtensionMethods.ConvertToBoolean(drt11["FIELD14"]) && ExtensionMethods.ConvertToDecimal(drt11["FIELD15"]) == 0)
                                    {
                                        objGlobal.dbHandler_Year.ExecQuery("DELETE FROM RKACCT11 WHERE " + t11_Where);
                                    }
                                }
                                else
                                {
                                    objGlobal.dbHandler_Year.ExecQuery("DELETE FROM RKACCT11 WHERE " + t11_Where);
                                }

                            }
                            else
                            {
                                // Otherwise the built UPDATE runs with the same key clause. It
                                // applies to every row the clause matches, while the tests above
                                // looked only at the first.
                                objGlobal.dbHandler_Year.ExecQuery(sql + " WHERE " + t11_Where);
                            }
                        }
                        dt21 = null;
                        drt11 = null;
                    }
                }
            }
        }
        /// <summary>
        /// Builds the RKACCT11 key clause by comparing concatenated columns with the concatenated
        /// codes, then loads the matching rows and returns the first through drt11. With batch and
        /// location tracking it compares FIELD01+FIELD08+FIELD13 with batch+product+location; with
        /// batch only, FIELD01+FIELD08; with location only, FIELD08+FIELD13. For example, batch
        /// 'B1', product 'P9' and location 'L2' give FIELD01+FIELD08+FIELD13='B1P9L2'.
        /// </summary>
        bool SeekT11(bool IsBatch, bool IsLoca, string prodCode, string batchCode, string locCode, ref string t11Where, ref DataRow drt11)
        {
            if (IsBatch & IsLoca)
            {
                t11Where = "FIELD01+FIELD08+FIELD13='" + batchCode + prodCode + locCode + "'";
            }
            else if (IsBatch & (!IsLoca))
            {
                t11Where = "FIELD01+FIELD08='" + batchCode + prodCode + "'";
            }
            else if ((!IsBatch) & IsLoca)
            {
                t11Where = "FIELD08+FIELD13='" + prodCode + locCode + "'";
            }
            else
            {
                // Neither kind of tracking: returns false without querying and leaves both ref
                // arguments as they were.
                return false;
            }

            DataTable dt11 = objGlobal.dbHandler_Year.GetDataTable("SELECT * FROM RKACCT11 Where " + t11Where);
            if (dt11 != null && dt11.Rows.Count > 0)
            {
                drt11 = dt11.Rows[0];
                return true;
            }
            // No matching row: t11Where is already filled but drt11 is unchanged, and the false
            // result tells the caller not to use it.
            return false;
        }

        #region B2B BILL BY BILL
        /// <summary>
        /// Removes the voucher's bill-by-bill rows from RKACCT05. A delete action, or an edit of an
        /// ACCT entry, first reverses their effect on other bills through Process_T05. A
        /// transaction-sync edit instead saves the current FIELD11 into
        /// objParameter.B2B_FIELD11_NEW_REFERENCE. In every case the reference codes are then
        /// collected, all the voucher's rows are deleted, and company mappings for codes left
        /// unused are removed.
        /// </summary>
        public void DeleteB2BData()
        {
            if (this.objParameter.Action == Action.D || (this.objParameter.Action == Action.E && this.objParameter.EntryType == "ACCT"))
            {
                Process_T05(this._vouCode, true, true);
            }
            else if (this.objParameter.SyncType == SyncType.Transaction && this.objParameter.Action == Action.E)
            {
                // Reads FIELD11 of a row for this voucher while it still exists, before the delete
                // below.
                decimal newReference = Convert.ToDecimal(objGlobal.dbHandler_Year.GetFieldValue(string.Format(@"SELECT FIELD11 FROM RKACCT05 WHERE FIELD01 = '{0}'", this._vouCode)));
                this.objParameter.B2B_FIELD11_NEW_REFERENCE = newReference;
            }

            List<string> listOfGUIDCode = new List<string>();

            // The FIELD03 codes must be read before the delete, because DeleteB2BGID decides
            // afterwards which of them no other RKACCT05 row still uses.
            DataTable dt05 = objGlobal.dbHandler_Year.GetDataTable(string.Format(@"SELECT FIELD03 FROM RKACCT05 WHERE FIELD01 = '{0}'", this._vouCode));
            foreach (DataRow dr in dt05.Rows)
            {
                listOfGUIDCode.Add(ExtensionMethods.ConvertToString(dr["FIELD03"]));
            }
            objGlobal.dbHandler_Year.Delete("RKACCT05", "FIELD01", this._vouCode);
            DeleteB2BGID(listOfGUIDCode);
        }

        private void UpdateDataB2B()
        {
            DataTable dt05 = objGlobal.dbHandler_Year.GetDataTable(string.Format(@"SELECT * FROM RKACCT05 WHERE FIELD01='{0}' ORDER BY FIELD01,FIELD02", _vouCode));
            if (!(dt05 == null || dt05.Rows.Count <= 0))
            {
                DataTable TempT05 = null;
                decimal cCommAmt, nFCAmt;
                cCommAmt = 0; nFCAmt = 0;
                string cNCode = "";
                string cType = "";
                List<string> DelCode = new List<string>();
                bool isMultiCur = objGlobal.objGlobalSetupData._MULTICUR;

                foreach (DataRow dr in dt05.Rows)
                {
                    cType = ExtensionMethods.ConvertToString(dr["FIELD05"]);
                    if (ExtensionMethods.ConvertToString(dr["FIELD04"]) == "O")
                    {
                        ///ON-ACCOUNT PAYMENT/RECEIPT
                        cCommAmt = ExtensionMethods.ConvertToDecimal(dr["FIELD10"]);
                        if (isMultiCur)
                        {
                            nFCAmt = ExtensionMethods.ConvertToDecimal(dr["EXUB0003"]);
                        }
                        TempT05 = objGlobal.dbHandler_Year.GetDataTable(string.Format(@"SELECT * FROM RKACCT05 WHERE FIELD05='{0}' AND FIELD04='X'", cType));
                        DataRow drTemp = null;
                        if (TempT05.Rows.Count == 0)
                        {
                            //Add new Row
                            drTemp = TempT05.NewRow();
                            drTemp["FIELD04"] = "X";
                            drTemp["FIELD05"] = cType;
                            drTemp["FIELD75"] = "0";
                            TempT05.Rows.Add(drTemp);
                        }
                        else
                        {
                            //Update...
                            drTemp = TempT05.Rows[0];
                        }

                        if ((cCommAmt > 0 || nFCAmt > 0))
                        {
                            drTemp["FIELD10"] = ExtensionMethods.ConvertToDecimal(drTemp["FIELD10"]) - cCommAmt;
                            if (isMultiCur)
                            {
                                drTemp["EXUB0003"] = ExtensionMethods.ConvertToDecimal(drTemp["EXUB0003"]) - nFCAmt;
                            }
                        }
                        else
                        {
                            drTemp["FIELD11"] = ExtensionMethods.ConvertToDecimal(drTemp["FIELD11"]) - Math.Abs(cCommAmt);
                            if (isMultiCur)
                            {
                                drTemp["EXUB0005"] = ExtensionMethods.ConvertToDecimal(drTemp["EXUB0005"]) - Math.Abs(nFCAmt);
                            }
                        }

                        if (ExtensionMethods.ConvertToDecimal(drTemp["FIELD10"]) + ExtensionMethods.ConvertToDecimal(drTemp["FIELD11"]) == 0)
                        {
                            DelCode.Add(ExtensionMethods.ConvertToString(drTemp["FIELD03"]));
                            objGlobal.dbHandler_Year.ExecQuery(string.Format(@"DELETE FROM RKACCT05 WHERE FIELD05='{0}' AND FIELD04='X'", cType));
                        }
                        else
                        {
                            if (drTemp.RowState == DataRowState.Added)
                            {
                                objGlobal.dbHandler_Year.FillDBF(TempT05, "RKACCT05");
                            }
                            else
                            {
                                objGlobal.dbHandler_Year._params.Add("FIELD10", drTemp["FIELD10"]);
                                objGlobal.dbHandler_Year._params.Add("FIELD11", drTemp["FIELD11"]);
                                if (isMultiCur)
                                {
                                    objGlobal.dbHandler_Year._params.Add("EXUB0003", drTemp["EXUB0003"]);
                                    objGlobal.dbHandler_Year._params.Add("EXUB0005", drTemp["EXUB0005"]);
                                }
                                objGlobal.dbHandler_Year._whereParams.Add("FIELD05", cType);
                                objGlobal.dbHandler_Year._whereParams.Add("FIELD04", "X");
                                objGlobal.dbHandler_Year.ExecuteQueryWithParameters("RKACCT05", "FIELD05=? AND FIELD04=?");
                            }
                        }
                        TempT05 = null;
                    }
                    else if (ExtensionMethods.ConvertToString(dr["FIELD04"]) == "A")
                    {
                        ///SETTLEMENT OF A BILL
                        cNCode = ExtensionMethods.ConvertToString(dr["FIELD03"]);
                        TempT05 = objGlobal.dbHandler_Year.GetDataTable(string.Format(@"SELECT * FROM RKACCT05 WHERE FIELD03='{0}' AND FIELD04='N'", cNCode));
                        if (TempT05.Rows.Count > 0)
                        {
                            string strSql = "UPDATE RKACCT05 SET FIELD11=FIELD11+" + ExtensionMethods.ConvertToDecimal(dr["FIELD10"]).ToString();
                            if (isMultiCur)
                            {
                                strSql += ",EXUB0005=EXUB0005+" + ExtensionMethods.ConvertToDecimal(dr["EXUB0003"]).ToString();
                            }
                            strSql += " WHERE FIELD03='" + cNCode + "' AND FIELD04='N'";
                            objGlobal.dbHandler_Year.ExecQuery(strSql);
                        }
                        TempT05 = null;
                    }
                    else if (ExtensionMethods.ConvertToString(dr["FIELD04"]) == "N")
                    {
                        ///NEW REFERENCE
                        cNCode = ExtensionMethods.ConvertToString(dr["FIELD03"]);
                        TempT05 = objGlobal.dbHandler_Year.GetDataTable(string.Format(@"SELECT RECNO() AS rno,* FROM RKACCT05 WHERE FIELD03='{0}' AND FIELD04='A' AND FIELD15 = 'A'", cNCode));
                        foreach (DataRow drDelTemp in TempT05.Rows)
                        {
                            objGlobal.dbHandler_Year.ExecQuery("UPDATE RKACCT05 SET FIELD04='N',FIELD23='',FIELD07='',FIELD03='" + GenerateNewCode("RF", 12, "RKACCT05", "FIELD03", null) + "' WHERE recno()=" + ExtensionMethods.ConvertToString(drDelTemp["rno"]));
                            UpdateAdvancePayment(Convert.ToString(drDelTemp["FIELD01"]) + Convert.ToString(drDelTemp["FIELD02"]), ExtensionMethods.ConvertToString(drDelTemp["FIELD03"]), _vouCode + Convert.ToString(drDelTemp["FIELD02"]), DelCode, ExtensionMethods.ConvertToString(drDelTemp["T05F08"]), isMultiCur);
                        }

                        TempT05 = objGlobal.dbHandler_Year.GetDataTable(string.Format(@"SELECT RECNO() AS rno,* FROM RKACCT05 WHERE FIELD03='{0}' AND FIELD04='A'", cNCode));
                        foreach (DataRow drDelTemp in TempT05.Rows)
                        {
                            if (ExtensionMethods.ConvertToString(drDelTemp["FIELD15"]) == "A")
                            {
                                objGlobal.dbHandler_Year.ExecQuery("UPDATE RKACCT05 SET FIELD04='N',FIELD23='',FIELD07='' WHERE recno()=" + ExtensionMethods.ConvertToString(drDelTemp["rno"]));
                                UpdateAdvancePayment(Convert.ToString(drDelTemp["FIELD01"]) + Convert.ToString(drDelTemp["FIELD02"]), ExtensionMethods.ConvertToString(drDelTemp["FIELD03"]), _vouCode + Convert.ToString(drDelTemp["FIELD02"]), DelCode, ExtensionMethods.ConvertToString(drDelTemp["T05F08"]), isMultiCur);
                            }
                            else
                            {
                                objGlobal.dbHandler_Year.ExecQuery("UPDATE RKACCT05 SET FIELD04='O',FIELD23='',FIELD07='',FIELD03='',FIELD21='' WHERE recno()=" + ExtensionMethods.ConvertToString(drDelTemp["rno"]));
                                cCommAmt = ExtensionMethods.ConvertToDecimal(drDelTemp["FIELD10"]);
                                if (isMultiCur)
                                {
                                    nFCAmt = ExtensionMethods.ConvertToDecimal(drDelTemp["EXUB0003"]);
                                }
                                DataTable TempT0501 = objGlobal.dbHandler_Year.GetDataTable(string.Format(@"SELECT * FROM RKACCT05 WHERE FIELD05='{0}' AND FIELD04='X'", cType));
                                DataRow DrTemp = null;
                                if (TempT0501.Rows.Count == 0)
                                {
                                    //Add new Row
                                    DrTemp = TempT0501.NewRow();
                                    DrTemp["FIELD04"] = "X";
                                    DrTemp["FIELD05"] = cType;
                                    DrTemp["FIELD75"] = "0";
                                    TempT0501.Rows.Add(DrTemp);
                                }
                                else
                                {
                                    //Update...
                                    DrTemp = TempT0501.Rows[0];
                                }
                                if (cCommAmt > 0 || nFCAmt > 0)
                                {
                                    DrTemp["FIELD10"] = ExtensionMethods.ConvertToDecimal(DrTemp["FIELD10"]) + cCommAmt;
                                    if (isMultiCur)
                                    {
                                        DrTemp["EXUB0003"] = ExtensionMethods.ConvertToDecimal(DrTemp["EXUB0003"]) + nFCAmt;
                                    }
                                }
                                else
                                {
                                    DrTemp["FIELD11"] = ExtensionMethods.ConvertToDecimal(DrTemp["FIELD11"]) + Math.Abs(cCommAmt);
                                    if (isMultiCur)
                                    {
                                        DrTemp["EXUB0005"] = ExtensionMethods.ConvertToDecimal(DrTemp["EXUB0005"]) + Math.Abs(nFCAmt);
                                    }
                                }
                                if (DrTemp.RowState == DataRowState.Added)
                                {
                                    objGlobal.dbHandler_Year.FillDBF(TempT0501, "RKACCT05");
                                }
                                else
                                {
                                    objGlobal.dbHandler_Year._params.Add("FIELD10", DrTemp["FIELD10"]);
                                    objGlobal.dbHandler_Year._params.Add("FIELD11", DrTemp["FIELD11"]);
                                    if (isMultiCur)
                                    {
                                        objGlobal.dbHandler_Year._params.Add("EXUB0003", DrTemp["EXUB0003"]);
                                        objGlobal.dbHandler_Year._params.Add("EXUB0005", DrTemp["EXUB0005"]);
                                    }
                                    objGlobal.dbHandler_Year._whereParams.Add("FIELD05", cType);
                                    objGlobal.dbHandler_Year._whereParams.Add("FIELD04", "X");
                                    objGlobal.dbHandler_Year.ExecuteQueryWithParameters("RKACCT05", "FIELD05=? AND FIELD04=?");
                                }
                                TempT0501 = null;
                            }
                        }
                    }
                }
                DeleteB2BGID(DelCode);
            }
        }

        private void UpdateAdvancePayment(string cVCode, string cRCode, string cMCode, List<string> cDelCode, string cT05F08, bool isMultiCur)
        {
            decimal cCommAmt = 0.00M, cCommNewAmt = 0.00M, nFCAmt = 0.00M, cFCAmt = 0.00M;
            string cMes = "";
            foreach (DataRow drT05 in objGlobal.dbHandler_Year.GetDataTable("SELECT * FROM RKACCT05 WHERE FIELD01+FIELD02='" + cVCode + "' AND FIELD15 = 'A' AND T05F08 = '" + cT05F08 + "'").Rows)
            {
                if (ExtensionMethods.ConvertToString(drT05["FIELD04"]) == "N" || ExtensionMethods.ConvertToString(drT05["FIELD03"]) == cRCode)
                {
                    cCommAmt += ExtensionMethods.ConvertToDecimal(drT05["FIELD10"]);
                    if (isMultiCur)
                    {
                        cFCAmt += ExtensionMethods.ConvertToDecimal(drT05["EXUB0003"]);
                    }
                }
            }

            cCommAmt = Math.Abs(cCommAmt) - cCommNewAmt;
            cFCAmt = Math.Abs(cFCAmt) - nFCAmt;

            if (cCommAmt > 0)
            {
                string tmpCD = "", tmpRno = "0";
                foreach (DataRow drT05 in objGlobal.dbHandler_Year.GetDataTable("SELECT recno() as rno,* FROM RKACCT05 WHERE FIELD01+FIELD02='" + cVCode + "' AND FIELD15 = 'A' AND T05F08 = '" + cT05F08 + "'").Rows)
                {
                    if (ExtensionMethods.ConvertToString(drT05["FIELD03"]) != cRCode && ExtensionMethods.ConvertToString(drT05["FIELD04"]) == "N")
                    {
                        tmpCD = ExtensionMethods.ConvertToString(drT05["FIELD03"]);
                        tmpRno = ExtensionMethods.ConvertToString(drT05["rno"]);
                        break;
                    }
                }

                if (!string.IsNullOrWhiteSpace(tmpCD))
                {
                    objGlobal.dbHandler_Year.ExecQuery("UPDATE RKACCT05 SET FIELD10=" + Convert.ToDecimal(cCommAmt * ((cMes == "C") ? 1 : -1)).ToString()
                        + ((isMultiCur) ? ",EXUB0003=" + Convert.ToDecimal(cFCAmt * ((cMes == "C") ? 1 : -1)).ToString() : "") + " WHERE recno()=" + tmpRno);

                    cDelCode.Add(cRCode);
                    objGlobal.dbHandler_Year.ExecQuery("DELETE FROM RKACCT05 WHERE FIELD01+FIELD02='" + cVCode + "' AND FIELD03+FIELD04='" + cRCode + "N'");
                    foreach (DataRow drT05 in objGlobal.dbHandler_Year.GetDataTable("SELECT FIELD03 FROM RKACCT05 WHERE FIELD01+FIELD02='" + cVCode + "' AND FIELD15 = 'A' AND T05F08 = '" + cT05F08 + "' AND (FIELD04 = 'N' OR EMPTY(FIELD10)) AND (FIELD03<>'" + cRCode + "' OR FIELD03<>'" + tmpCD + "')").Rows)
                    {
                        cDelCode.Add(ExtensionMethods.ConvertToString(drT05["FIELD03"]));
                    }
                    objGlobal.dbHandler_Year.ExecQuery("DELETE FROM RKACCT05 WHERE FIELD01+FIELD02='" + cVCode + "' AND FIELD15 = 'A' AND T05F08 = '" + cT05F08 + "' AND (FIELD04 = 'N' OR EMPTY(FIELD10)) AND (FIELD03<>'" + cRCode + "' OR FIELD03<>'" + tmpCD + "')");
                }
                else
                {
                    objGlobal.dbHandler_Year.ExecQuery("DELETE FROM RKACCT05 WHERE FIELD01+FIELD02='" + cVCode + "' AND FIELD04='N' AND FIELD03='" + cRCode + "' AND FIELD10=0");
                }
            }
            else if (cCommAmt == 0)
            {
                foreach (DataRow dr in objGlobal.dbHandler_Year.GetDataTable("SELECT FIELD03 FROM RKACCT05 WHERE FIELD01+FIELD02='" + cVCode + "' AND FIELD15 = 'A' AND T05F08 = '" + cT05F08 + "' AND FIELD04 = 'N' AND FIELD03<>'" + cRCode + "'").Rows)
                {
                    cDelCode.Add(ExtensionMethods.ConvertToString(dr["FIELD03"]));
                }
                objGlobal.dbHandler_Year.ExecQuery("DELETE FROM RKACCT05 WHERE FIELD01+FIELD02='" + cVCode + "' AND FIELD15 = 'A' AND T05F08 = '" + cT05F08 + "' AND FIELD04 = 'N' AND FIELD03<>'" + cRCode + "'");
            }
        }

        /// <summary>
        /// Drops company RKACCGID mappings of type YRT05 for each listed code that no RKACCT05 row
        /// refers to any more. All codes are checked before any is deleted, so a code still used by
        /// another voucher keeps its mapping. A code listed twice is deleted twice, and the second
        /// delete finds nothing.
        /// </summary>
        private void DeleteB2BGID(List<string> _guid)
        {
            List<string> DelCode = new List<string>();

            foreach (string cGUID in _guid)
            {
                if (!objGlobal.dbHandler_Year.RecordExist("SELECT COUNT(*) FROM RKACCT05 WHERE FIELD03='" + cGUID + "'"))
                {
                    DelCode.Add(cGUID);
                }
            }

            foreach (string str in DelCode)
            {
                objGlobal.dbHandler_Company.ExecQuery("DELETE FROM RKACCGID WHERE FIELD01='YRT05' AND FIELD02='" + str + "'");
            }
        }

        private decimal GetAdjustedCursorValue(string code, string entryNo)
        {
            string guid_Code;

            List<B2BExtraInformation> lst = new List<B2BExtraInformation>();

            if (this.objParameter != null && !string.IsNullOrWhiteSpace(this.objParameter.ExtraInformation))
            {
                lst = JsonConvert.DeserializeObject<List<B2BExtraInformation>>(this.objParameter.ExtraInformation);
                guid_Code = ExtensionMethods.ConvertToString(objGlobal.dbHandler_Company.GetFieldValue(string.Format("SELECT FIELD03 FROM RKACCGID WHERE ALLTRIM(FIELD01)='YRT41' AND ALLTRIM(FIELD02)='{0}'", code)));
                foreach (B2BExtraInformation obj in lst.Where(e => e.guid_Code == guid_Code && e.entryNo == entryNo && e.referenceType == "A"))
                {
                }
            }
            return 0;
        }

        /// <summary>
        /// Applies (isDelete false) or reverses (isDelete true) the bill-by-bill effects of the
        /// voucher's RKACCT05 rows. It first relinks advance references named in ExtraInformation,
        /// then builds, for each row, a summary of the other bills sharing its reference code. It
        /// then walks the rows by FIELD04 ("O" on-account, "A" settlement, "N" reference),
        /// adjusting the per-type "X" totals, the referenced bills and the advance rows. Finally it
        /// rewrites each row's T05F17 to T05F19 columns and removes mappings for codes no longer
        /// used.
        /// </summary>
        public void Process_T05(string voucherCode, bool isDelete, bool isProcessAdvancePay)
        {
            List<B2BExtraInformation> lst = new List<B2BExtraInformation>();
            // Relinking happens only when applying with advance processing and a non-empty
            // ExtraInformation. A delete never rewrites FIELD03 here.
            if (isProcessAdvancePay && !isDelete && this.objParameter != null && !string.IsNullOrWhiteSpace(this.objParameter.ExtraInformation))
            {
                lst = JsonConvert.DeserializeObject<List<B2BExtraInformation>>(this.objParameter.ExtraInformation);
                foreach (B2BExtraInformation obj in lst.Where(e => e.referenceType == "A"))
                {
                    // Both GUIDs are turned into local codes through RKACCGID: YRT41 rows map a
                    // voucher and YRT05 rows map a bill reference.
                    string cVCode = ExtensionMethods.ConvertToString(objGlobal.dbHandler_Company.GetFieldValue(string.Format("SELECT FIELD02 FROM RKACCGID WHERE ALLTRIM(FIELD01)='YRT41' AND ALLTRIM(FIELD03)='{0}'", obj.guid_Code)));
                    string refCode = ExtensionMethods.ConvertToString(objGlobal.dbHandler_Company.GetFieldValue(string.Format("SELECT FIELD02 FROM RKACCGID WHERE ALLTRIM(FIELD01)='YRT05' AND ALLTRIM(FIELD03)='{0}'", obj.guid_referenceCode)));

                    // When the T05F20 column exists, the current FIELD03 is copied there first.
                    // The delete path can later restore it with SET FIELD03 = T05F20.
                    if (this.Is_T05F20_Exists())
                    {
                        objGlobal.dbHandler_Year.ExecQuery(string.Format(@"UPDATE RKACCT05 SET T05F20 = FIELD03 WHERE FIELD01 + FIELD02 = '{0}' AND FIELD04 = 'N' AND FIELD15 = 'A' ", cVCode + obj.entryNo));
                    }
                    // Every "N" row with FIELD15 'A' on that voucher and entry takes the
                    // referenced code, tying the advance to the bill named in ExtraInformation.
                    objGlobal.dbHandler_Year.ExecQuery(string.Format(@"UPDATE RKACCT05 SET FIELD03 = '{0}' WHERE FIELD01 + FIELD02 = '{1}' AND FIELD04 = 'N' AND FIELD15 = 'A' ", refCode, cVCode + obj.entryNo));

                }
            }

            // The voucher's rows with their record numbers, ordered by voucher and entry. An empty
            // result ends the method before any summary is built or any mapping is removed.
            DataTable dtT05 = objGlobal.dbHandler_Year.GetDataTable(string.Format(@"SELECT *, RECNO() as RECNO FROM RKACCT05 WHERE FIELD01='{0}' ORDER BY FIELD01,FIELD02", voucherCode));
            if (dtT05 == null || dtT05.Rows.Count <= 0)
            {
                return;
            }

            DataTable TempT05 = null;
            decimal cCommAmt, nFCAmt;
            cCommAmt = 0; nFCAmt = 0;
            // rno is the current row's record number. It is used to address the row with RECNO()
            // after other statements have changed its columns.
            Int64 rno = 0;
            string cAction = "", cNCode = "",tmpStr = "";
            string cType = "";
            List<string> DelCode = new List<string>();
            bool isMultiCur = objGlobal.objGlobalSetupData._MULTICUR;
            // isFlag is set once any advance row is linked in the "N" branch, and it is not
            // cleared between rows.
            bool isFlag = false;
            // Second copy of the voucher's rows with an extra FIELDE13 column. Each row fills it
            // with a text summary of the other rows sharing its FIELD03 code, and the "N" branch
            // below parses that text.
            DataTable tempBillOfRows = objGlobal.dbHandler_Year.GetDataTable(string.Format(@"SELECT *,'' AS FIELDE13 , RECNO() as RECNO FROM RKACCT05 WHERE FIELD01='{0}' ORDER BY FIELD01,FIELD02", voucherCode));
            foreach (DataRow crow in tempBillOfRows.Rows)
            {
                decimal cAmount1 =0.00M, cAmount2 =0.00M;
                // Only "N" rows carry an amount into the summary. For other rows cAmount1 and
                // cAmount2 stay 0, so every entry they produce shows 0.
                if (ExtensionMethods.ConvertToString(crow["FIELD04"]) == "N")
                {
                    cAmount1 = Math.Abs(ExtensionMethods.ConvertToDecimal(crow["FIELD10"]));
                    if (isMultiCur)
                        cAmount2 = Math.Abs(ExtensionMethods.ConvertToDecimal(crow["EXUB0003"]));
                }
                tmpStr = "";
                DataTable temB1 = objGlobal.dbHandler_Year.GetDataTable(string.Format(@"SELECT * FROM RKACCT05 WHERE FIELD03 = '{0}' ", ExtensionMethods.ConvertToString(crow["FIELD03"])));
                foreach (DataRow crow1 in temB1.Rows)
                {
                    // Rows of the same bill (same FIELD01+FIELD02) are skipped. Each other bill
                    // adds "billNo+T05F08,amount#", with ", fcAmount" inserted in multi-currency
                    // mode. The amount is the smaller of this row's absolute amount and the other
                    // row's absolute FIELD10. For example, an "N" row with FIELD10 = -500 and
                    // another bill V20001 with T05F08 'R1' and FIELD10 = 300 give "V20001R1,300#".
                    if (Convert.ToString(crow1["FIELD01"]) + Convert.ToString(crow1["FIELD02"]) != Convert.ToString(crow["FIELD01"]) + Convert.ToString(crow["FIELD02"]))
                    {
                        string cBillNo = Convert.ToString(crow1["FIELD01"]) + Convert.ToString(crow1["FIELD02"]);
                        string cRefCode = Convert.ToString(crow1["T05F08"]);
                        decimal cAmounta1 = Math.Min(cAmount1, Math.Abs(ExtensionMethods.ConvertToDecimal(crow1["FIELD10"])));
                        decimal cAmounta2 = 0.00M;
                        if (isMultiCur)
                            cAmounta2 = Math.Min(cAmount2, Math.Abs(ExtensionMethods.ConvertToDecimal(crow1["EXUB0003"])));
                        tmpStr += cBillNo + cRefCode + "," + cAmounta1.ToString() + ((isMultiCur) ? " , " + cAmounta2.ToString() : "") + "#";
                    }
                }
                crow["FIELDE13"] = tmpStr;
            }
            foreach (DataRow dr in dtT05.Rows)
            {
                cType = ExtensionMethods.ConvertToString(dr["FIELD05"]);
                cNCode = ExtensionMethods.ConvertToString(dr["FIELD03"]);
                cAction = ExtensionMethods.ConvertToString(dr["FIELD04"]);
                rno = Convert.ToInt64(dr["RECNO"]);
                // On-account row: its FIELD10, and EXUB0003 in multi-currency, is added to the
                // per-type total row (FIELD04 'X' with the same FIELD05), or taken from it when
                // deleting.
                if (cAction == "O")
                {
                    ///ON-ACCOUNT PAYMENT/RECEIPT
                    cCommAmt = ExtensionMethods.ConvertToDecimal(dr["FIELD10"]);
                    if (isMultiCur)
                    {
                        nFCAmt = ExtensionMethods.ConvertToDecimal(dr["EXUB0003"]);
                    }
                    TempT05 = objGlobal.dbHandler_Year.GetDataTable(string.Format(@"SELECT * FROM RKACCT05 WHERE FIELD05 = '{0}' AND FIELD04 = 'X' ", cType));
                    DataRow drTemp = null;
                    // No total row yet: a new DataRow is prepared with FIELD75 '0'. Its Added
                    // state later selects FillDBF instead of an UPDATE.
                    if (TempT05.Rows.Count == 0)
                    {
                        //Add new Row
                        drTemp = TempT05.NewRow();
                        drTemp["FIELD04"] = "X";
                        drTemp["FIELD05"] = cType;
                        drTemp["FIELD75"] = "0";
                        TempT05.Rows.Add(drTemp);
                    }
                    else
                    {
                        //Update...
                        drTemp = TempT05.Rows[0];
                    }

                    // Positive amounts (base or foreign) go into FIELD10/EXUB0003, and other
                    // amounts go into FIELD11/EXUB0005 as absolute values. For example, deleting
                    // an on-account row of 1000 from a total of FIELD10 = 1000, FIELD11 = 0 leaves
                    // 0, and the total row is deleted. Applying a row of -200 adds 200 to FIELD11.
                    if (isDelete)
                    {
                        if (cCommAmt > 0 || nFCAmt > 0)
                        {
                            drTemp["FIELD10"] = ExtensionMethods.ConvertToDecimal(drTemp["FIELD10"]) - cCommAmt;
                            if (isMultiCur)
                            {
                                drTemp["EXUB0003"] = ExtensionMethods.ConvertToDecimal(drTemp["EXUB0003"]) - nFCAmt;
                            }
                        }
                        else
                        {
                            drTemp["FIELD11"] = ExtensionMethods.ConvertToDecimal(drTemp["FIELD11"]) - Math.Abs(cCommAmt);
                            if (isMultiCur)
                            {
                                drTemp["EXUB0005"] = ExtensionMethods.ConvertToDecimal(drTemp["EXUB0005"]) - Math.Abs(nFCAmt);
                            }
                        }
                    }
                    else
                    {
                        if (cCommAmt > 0 || nFCAmt > 0)
                        {
                            drTemp["FIELD10"] = ExtensionMethods.ConvertToDecimal(drTemp["FIELD10"]) + cCommAmt;
                            if (isMultiCur)
                            {
                                drTemp["EXUB0003"] = ExtensionMethods.ConvertToDecimal(drTemp["EXUB0003"]) + nFCAmt;
                            }
                        }
                        else
                        {
                            drTemp["FIELD11"] = ExtensionMethods.ConvertToDecimal(drTemp["FIELD11"]) + Math.Abs(cCommAmt);
                            if (isMultiCur)
                            {
                                drTemp["EXUB0005"] = ExtensionMethods.ConvertToDecimal(drTemp["EXUB0005"]) + Math.Abs(nFCAmt);
                            }
                        }
                    }

                    // A total whose FIELD10 + FIELD11 is zero is deleted and its FIELD03 queued
                    // for mapping removal. A new row in that state is never inserted.
                    if (ExtensionMethods.ConvertToDecimal(drTemp["FIELD10"]) + ExtensionMethods.ConvertToDecimal(drTemp["FIELD11"]) == 0)
                    {
                        DelCode.Add(ExtensionMethods.ConvertToString(drTemp["FIELD03"]));
                        objGlobal.dbHandler_Year.ExecQuery(string.Format(@"DELETE FROM RKACCT05 WHERE FIELD05 = '{0}' AND FIELD04 = 'X' ", cType));
                    }
                    else
                    {
                        if (drTemp.RowState == DataRowState.Added)
                        {
                            objGlobal.dbHandler_Year.FillDBF(TempT05, "RKACCT05");
                        }
                        else
                        {
                            // Existing total: the new totals are written through the parameter
                            // lists, keyed by FIELD05 and then FIELD04 = 'X', in marker order.
                            objGlobal.dbHandler_Year._params.Add("FIELD10", drTemp["FIELD10"]);
                            objGlobal.dbHandler_Year._params.Add("FIELD11", drTemp["FIELD11"]);
                            if (isMultiCur)
                            {
                                objGlobal.dbHandler_Year._params.Add("EXUB0003", drTemp["EXUB0003"]);
                                objGlobal.dbHandler_Year._params.Add("EXUB0005", drTemp["EXUB0005"]);
                            }
                            objGlobal.dbHandler_Year._whereParams.Add("FIELD05", cType);
                            objGlobal.dbHandler_Year._whereParams.Add("FIELD04", "X");
                            objGlobal.dbHandler_Year.ExecuteQueryWithParameters("RKACCT05", "FIELD05 = ? AND FIELD04 = ?");
                        }
                    }
                    TempT05 = null;
                }
                else if (cAction == "A")
                {
                    ///SETTLEMENT OF A BILL
                    TempT05 = objGlobal.dbHandler_Year.GetDataTable(string.Format(@"SELECT * FROM RKACCT05 WHERE FIELD03 = '{0}' AND FIELD04 ='N' ", cNCode));
                    // Settlement row: the bill it settles is the "N" row with the same FIELD03.
                    // Deleting adds this row's FIELD10 (and EXUB0003) back to that bill's
                    // FIELD11/EXUB0005, and applying subtracts it. Without such a bill nothing
                    // changes, FIELD07 included.
                    if (TempT05.Rows.Count > 0)
                    {
                        if (isDelete)
                        {
                            string strSql = "UPDATE RKACCT05 SET FIELD11 = FIELD11 + " + ExtensionMethods.ConvertToDecimal(dr["FIELD10"]).ToString();
                            if (isMultiCur)
                            {
                                strSql += ",EXUB0005 = EXUB0005 + " + ExtensionMethods.ConvertToDecimal(dr["EXUB0003"]).ToString();
                            }
                            strSql += " WHERE FIELD03 ='" + cNCode + "' AND FIELD04 = 'N'";
                            objGlobal.dbHandler_Year.ExecQuery(strSql);
                        }
                        else
                        {
                            string strSql = "UPDATE RKACCT05 SET FIELD11 = FIELD11 - " + ExtensionMethods.ConvertToDecimal(dr["FIELD10"]).ToString();
                            if (isMultiCur)
                            {
                                strSql += ",EXUB0005 = EXUB0005 - " + ExtensionMethods.ConvertToDecimal(dr["EXUB0003"]).ToString();
                            }
                            strSql += " WHERE FIELD03 = '" + cNCode + "' AND FIELD04 = 'N'";
                            objGlobal.dbHandler_Year.ExecQuery(strSql);
                        }

                        // In both directions, this row's FIELD07 records the settled bill's
                        // voucher and entry.
                        objGlobal.dbHandler_Year.ExecQuery(string.Format(@"UPDATE RKACCT05 SET FIELD07 = '{0}' WHERE RECNO() = {1} ", ExtensionMethods.ConvertToString(TempT05.Rows[0]["FIELD01"]) + Convert.ToString(TempT05.Rows[0]["FIELD02"]), rno));
                    }
                    TempT05 = null;
                }
                else if (cAction == "N" && isDelete)
                {
                    ///NEW REFERENCE DELETION
                    decimal nAmt4 = 0.00M;
                    // Deleting a reference: advance rows settled against it (FIELD04 'A', FIELD15
                    // 'A') turn back into "N" rows. UpdateAdvancePayment in delete mode then
                    // recombines the advance's balance, and FIELD03 is restored from T05F20 when
                    // that column exists.
                    TempT05 = objGlobal.dbHandler_Year.GetDataTable(string.Format(@"SELECT RECNO() AS rno,* FROM RKACCT05 WHERE FIELD03 = '{0}' AND FIELD04 = 'A' AND FIELD15 = 'A' ", cNCode));
                    foreach (DataRow drDelTemp in TempT05.Rows)
                    {
                        objGlobal.dbHandler_Year.ExecQuery(String.Format(@"UPDATE RKACCT05 SET FIELD04 = 'N', FIELD23 = '', FIELD07 = '' WHERE recno() = {0}", ExtensionMethods.ConvertToString(drDelTemp["rno"])));
                        // nAmt4 starts at 0 and is passed by ref. Whatever UpdateAdvancePayment
                        // leaves in it carries into the next call in this branch.
                        UpdateAdvancePayment(Convert.ToString(drDelTemp["FIELD01"]) + Convert.ToString(drDelTemp["FIELD02"]), ExtensionMethods.ConvertToString(drDelTemp["FIELD03"]), isDelete, voucherCode + Convert.ToString(dr["FIELD02"]), DelCode, 0, ref nAmt4, ExtensionMethods.ConvertToString(drDelTemp["T05F08"]));
                        if (this.Is_T05F20_Exists())
                        {
                            objGlobal.dbHandler_Year.ExecQuery(String.Format(@"UPDATE RKACCT05 SET FIELD03 = T05F20 WHERE recno() = {0}", ExtensionMethods.ConvertToString(drDelTemp["rno"])));
                        }
                    }

                    // Rows still settled against the reference after the first loop. Advance rows
                    // are released the same way. Other rows become on-account rows (FIELD04 'O',
                    // FIELD03 and FIELD21 cleared), and their amount is added to the per-type 'X'
                    // total.
                    TempT05 = objGlobal.dbHandler_Year.GetDataTable(string.Format(@"SELECT RECNO() AS rno,* FROM RKACCT05 WHERE FIELD03= '{0}' AND FIELD04 = 'A'", cNCode));
                    foreach (DataRow drDelTemp in TempT05.Rows)
                    {
                        if (ExtensionMethods.ConvertToString(drDelTemp["FIELD15"]) == "A")
                        {
                            objGlobal.dbHandler_Year.ExecQuery("UPDATE RKACCT05 SET FIELD04 ='N' , FIELD23 = '', FIELD07 = '' WHERE recno() = " + ExtensionMethods.ConvertToString(drDelTemp["rno"]));
                            UpdateAdvancePayment(Convert.ToString(drDelTemp["FIELD01"]) + Convert.ToString(drDelTemp["FIELD02"]), ExtensionMethods.ConvertToString(drDelTemp["FIELD03"]), isDelete, voucherCode + Convert.ToString(dr["FIELD02"]), DelCode, 0, ref nAmt4, ExtensionMethods.ConvertToString(drDelTemp["T05F08"]));
                        }
                        else
                        {
                            objGlobal.dbHandler_Year.ExecQuery("UPDATE RKACCT05 SET FIELD04 = 'O', FIELD23 = '', FIELD07 = '', FIELD03 = '', FIELD21 = '' WHERE recno() =" + ExtensionMethods.ConvertToString(drDelTemp["rno"]));
                            cCommAmt = ExtensionMethods.ConvertToDecimal(drDelTemp["FIELD10"]);
                            if (isMultiCur)
                            {
                                nFCAmt = ExtensionMethods.ConvertToDecimal(drDelTemp["EXUB0003"]);
                            }
                            // cType is still the FIELD05 of the reference row being deleted, so
                            // the released amount goes into that type's total.
                            DataTable TempT0501 = objGlobal.dbHandler_Year.GetDataTable(string.Format(@"SELECT * FROM RKACCT05 WHERE FIELD05 = '{0}' AND FIELD04 = 'X' ", cType));
                            DataRow DrTemp = null;
                            if (TempT0501.Rows.Count == 0)
                            {
                                //Add new Row
                                DrTemp = TempT0501.NewRow();
                                DrTemp["FIELD04"] = "X";
                                DrTemp["FIELD05"] = cType;
                                DrTemp["FIELD75"] = "0";
                                TempT0501.Rows.Add(DrTemp);
                            }
                            else
                            {
                                //Update...
                                DrTemp = TempT0501.Rows[0];
                            }

                            if (cCommAmt > 0 || nFCAmt > 0)
                            {
                                DrTemp["FIELD10"] = ExtensionMethods.ConvertToDecimal(DrTemp["FIELD10"]) + cCommAmt;
                                if (isMultiCur)
                                {
                                    DrTemp["EXUB0003"] = ExtensionMethods.ConvertToDecimal(DrTemp["EXUB0003"]) + nFCAmt;
                                }
                            }
                            else
                            {
                                DrTemp["FIELD11"] = ExtensionMethods.ConvertToDecimal(DrTemp["FIELD11"]) + Math.Abs(cCommAmt);
                                if (isMultiCur)
                                {
                                    DrTemp["EXUB0005"] = ExtensionMethods.ConvertToDecimal(DrTemp["EXUB0005"]) + Math.Abs(nFCAmt);
                                }
                            }

                            if (DrTemp.RowState == DataRowState.Added)
                            {
                                objGlobal.dbHandler_Year.FillDBF(TempT0501, "RKACCT05");
                            }
                            else
                            {
                                objGlobal.dbHandler_Year._params.Add("FIELD10", DrTemp["FIELD10"]);
                                objGlobal.dbHandler_Year._params.Add("FIELD11", DrTemp["FIELD11"]);
                                if (isMultiCur)
                                {
                                    objGlobal.dbHandler_Year._params.Add("EXUB0003", DrTemp["EXUB0003"]);
                                    objGlobal.dbHandler_Year._params.Add("EXUB0005", DrTemp["EXUB0005"]);
                                }
                                objGlobal.dbHandler_Year._whereParams.Add("FIELD05", cType);
                                objGlobal.dbHandler_Year._whereParams.Add("FIELD04", "X");
                                objGlobal.dbHandler_Year.ExecuteQueryWithParameters("RKACCT05", "FIELD05 = ? AND FIELD04 = ?");
                            }
                            TempT0501 = null;
                        }
                    }
                }

                else if(cAction == "N" && isProcessAdvancePay)
                {
                    ///NEW REFERENCE 
                    decimal nFCAmt1 = 0.00M, nAmt = 0.00M;
                    // Applying a reference with advance processing. cCommAmt starts as this row's
                    // FIELD10 and shrinks by each amount an advance absorbs, so later advances can
                    // take at most what is left.
                    cCommAmt = ExtensionMethods.ConvertToDecimal(dr["FIELD10"]);
                    if (isMultiCur)
                    {
                        nFCAmt = ExtensionMethods.ConvertToDecimal(dr["EXUB0003"]);
                    }
                    TempT05 = objGlobal.dbHandler_Year.GetDataTable(string.Format(@"SELECT *, RECNO() AS RNO FROM RKACCT05 WHERE FIELD03 = '{0}'", cNCode));
                    foreach (DataRow crow1 in TempT05.Rows)
                    {
                        // Every other RKACCT05 row carrying the same code is examined, but only
                        // advance rows (FIELD15 'A') are linked.
                        if (rno != Convert.ToInt64(crow1["RNO"]))
                        {
                            string cAdvType = ExtensionMethods.ConvertToString(crow1["FIELD15"]);
                            // Finds the FIELDE13 summary of the voucher row with the same FIELD05
                            // and FIELD03 as the other row. SingleOrDefault throws if several
                            // voucher rows match.
                            string tempStr1 = (from i in tempBillOfRows.AsEnumerable() where i.Field<string>("FIELD05") == ExtensionMethods.ConvertToString(crow1["FIELD05"]) && i.Field<string>("FIELD03") == ExtensionMethods.ConvertToString(crow1["FIELD03"]) select i.Field<string>("FIELDE13")).SingleOrDefault();
                            if (cAdvType == "A")
                            {
                                // Marks the advance row as settled by this reference: FIELD04 'A',
                                // FIELD23 from this row's FIELD21, and FIELD07 set to this voucher
                                // and entry.
                                objGlobal.dbHandler_Year.ExecQuery(string.Format(@"UPDATE RKACCT05 SET FIELD04 = 'A', FIELD23 ='{0}', FIELD07 = '{1}' WHERE recno() = {2} ", ExtensionMethods.ConvertToString(dr["FIELD21"]), Convert.ToString(dr["FIELD01"]) + Convert.ToString(dr["FIELD02"]), ExtensionMethods.ConvertToString(crow1["RNO"])));
                                isFlag = true;
                                decimal nFCAmt2 = 0.00M, nCAmt2 = 0.00M;
                                // Sums the summary amounts whose key equals the advance row's bill
                                // plus T05F08, the same key format the summary loop wrote.
                                foreach (string kmm in tempStr1.Split(new char[] { '#' }))
                                {
                                    string[] a = kmm.Split(new char[] { ',' });
                                    if (a.Length > 1 && a[0] == Convert.ToString(crow1["FIELD01"]) + Convert.ToString(crow1["FIELD02"]) + Convert.ToString(crow1["T05F08"]))
                                    {
                                        nFCAmt2 += string.IsNullOrWhiteSpace(a[1])?0.00M: ExtensionMethods.ConvertToDecimal(a[1]);
                                        if (isMultiCur)
                                        {
                                            nCAmt2 += string.IsNullOrWhiteSpace(a[2]) ? 0.00M : ExtensionMethods.ConvertToDecimal(a[2]); 
                                        }
                                    }
                                }

                                // A summed amount is applied only when it is non-zero (base or
                                // foreign). It is capped by what remains: a remaining 1000 and a
                                // summed 400 give 400, while a remaining 300 and a summed 400 give
                                // 300.
                                if (!(nFCAmt2==0.00M && nCAmt2 ==0.00M))
                                {
                                    nFCAmt2 = Math.Min(Math.Abs(cCommAmt), Math.Abs(nFCAmt2));
                                    if (isMultiCur)
                                    {
                                        nCAmt2 = Math.Min(Math.Abs(nFCAmt), Math.Abs(nCAmt2));
                                    }
                                    // This row's FIELD11 is first set equal to FIELD10 (and
                                    // EXUB0005 to EXUB0003). After the loop it is replaced by the
                                    // total absorbed.
                                    objGlobal.dbHandler_Year.ExecQuery(string.Format(@"UPDATE RKACCT05 SET FIELD11 = FIELD10 WHERE RECNO() = {0} ", rno));
                                    if (isMultiCur)
                                    {
                                        objGlobal.dbHandler_Year.ExecQuery(string.Format(@"UPDATE RKACCT05 SET EXUB0005 = EXUB0003 WHERE RECNO() = {0} ", rno));

                                    }

                                    // UpdateAdvancePayment returns the base amount actually
                                    // applied to the advance. It is added to nAmt and taken off
                                    // cCommAmt: a remaining 1000 with 400 applied leaves cCommAmt
                                    // = 600 and nAmt = 400.
                                    decimal nAmt1 = UpdateAdvancePayment(Convert.ToString(crow1["FIELD01"]) + Convert.ToString(crow1["FIELD02"]), cNCode, isDelete, voucherCode + Convert.ToString(dr["FIELD02"]), DelCode, nFCAmt2, ref nCAmt2, Convert.ToString(crow1["T05F08"]));
                                    nAmt += nAmt1;
                                    cCommAmt -= nAmt1;
                                    if (isMultiCur)
                                    {
                                        nFCAmt1 += nCAmt2;
                                        nFCAmt -= nCAmt2; 
                                    }
                                }
                            }
                        }
                    }
                    // FIELD11 of this row ends as the sum of the amounts UpdateAdvancePayment
                    // returned, and EXUB0005 as the summed foreign amounts.
                    if (isFlag)
                    {
                        objGlobal.dbHandler_Year.ExecQuery(string.Format(@"UPDATE RKACCT05 SET FIELD11 = {0} WHERE RECNO() = {1} ", nAmt,rno));
                        if (isMultiCur)
                        {
                            objGlobal.dbHandler_Year.ExecQuery(string.Format(@"UPDATE RKACCT05 SET EXUB0005 = {0} WHERE RECNO() = {1} ", nFCAmt1, rno));
                        }
                    }
                }
               

                // Re-reads the row by record number after all the changes above, so the type
                // tested below is its current FIELD04. If the read returns no row, nothing is
                // written.
                DataTable temp = objGlobal.dbHandler_Year.GetDataTable(string.Format(@"SELECT * FROM RKACCT05 WHERE RECNO() = {0} ", rno));
                if (temp != null && temp.Rows.Count > 0)
                {
                    string tempType = ExtensionMethods.ConvertToString(temp.Rows[0]["FIELD04"]);
                    // T05F19 and T05F17 are cleared and T05F18 is set to the fixed date given
                    // here, before the type-specific values are written.
                    objGlobal.dbHandler_Year._params.Add("T05F19", "");
                    objGlobal.dbHandler_Year._params.Add("T05F17", "");
                    objGlobal.dbHandler_Year._params.Add("T05F18", new DateTime(1899, 12, 30));
                    objGlobal.dbHandler_Year._whereParams.Add("recno()", rno);
                    objGlobal.dbHandler_Year.ExecuteQueryWithParameters("RKACCT05", "recno() = ?");

                    // "N" row: it gets its own FIELD21 and FIELD22 with T05F19 '1'. Every row that
                    // settles it (FIELD03 + FIELD04 equal to its code + 'A') gets the same pair
                    // with T05F19 '2'.
                    if (tempType == "N")
                    {
                        objGlobal.dbHandler_Year._params.Add("T05F17", temp.Rows[0]["FIELD21"]);
                        objGlobal.dbHandler_Year._params.Add("T05F18", temp.Rows[0]["FIELD22"]);
                        objGlobal.dbHandler_Year._params.Add("T05F19", "1");
                        objGlobal.dbHandler_Year._whereParams.Add("recno()", rno);
                        objGlobal.dbHandler_Year.ExecuteQueryWithParameters("RKACCT05", "recno() = ?");

                        objGlobal.dbHandler_Year._params.Add("T05F17", temp.Rows[0]["FIELD21"]);
                        objGlobal.dbHandler_Year._params.Add("T05F18", temp.Rows[0]["FIELD22"]);
                        objGlobal.dbHandler_Year._params.Add("T05F19", "2");
                        objGlobal.dbHandler_Year._whereParams.Add("FIELD03 + FIELD04", ExtensionMethods.ConvertToString(temp.Rows[0]["FIELD03"]) + "A");
                        objGlobal.dbHandler_Year.ExecuteQueryWithParameters("RKACCT05", "FIELD03 + FIELD04 = ? ");
                    }

                    // "A" row: copies FIELD21 and FIELD22 from the bill named in its FIELD07, with
                    // T05F19 '2'. Without that bill, the cleared values remain.
                    if (tempType == "A")
                    {
                        DataTable tempnew = objGlobal.dbHandler_Year.GetDataTable(string.Format(@"SELECT * FROM RKACCT05 WHERE FIELD01 + FIELD02 = '{0}' ", ExtensionMethods.ConvertToString(temp.Rows[0]["FIELD07"])));
                        if (tempnew != null && tempnew.Rows.Count > 0)
                        {
                            objGlobal.dbHandler_Year._params.Add("T05F17", tempnew.Rows[0]["FIELD21"]);
                            objGlobal.dbHandler_Year._params.Add("T05F18", tempnew.Rows[0]["FIELD22"]);
                            objGlobal.dbHandler_Year._params.Add("T05F19", "2");
                            objGlobal.dbHandler_Year._whereParams.Add("recno()", rno);
                            objGlobal.dbHandler_Year.ExecuteQueryWithParameters("RKACCT05", "recno() = ?");
                        }
                    }

                    // Total rows ('X') get T05F19 '1' and on-account rows ('O') get '2'.
                    if (tempType == "X" || tempType == "O")
                    {
                        objGlobal.dbHandler_Year._params.Add("T05F19", (tempType == "X") ? "1" : "2");
                        objGlobal.dbHandler_Year._whereParams.Add("recno()", rno);
                        objGlobal.dbHandler_Year.ExecuteQueryWithParameters("RKACCT05", "recno() = ?");
                    }
                }
            }

            // Mapping removal runs last, after every deletion above, so it drops only codes that
            // no RKACCT05 row still uses.
            DeleteCodeFromRKACCGID_BillToBill(DelCode);
        }

        /// <summary>
        /// Moves amounts between the advance rows (FIELD15 'A', same T05F08) of bill cVCode. This
        /// happens when reference cRCode is applied against the bill (lDelete false, where the
        /// reference row has FIELD04 'A') or released (lDelete true, where it has 'N'). It totals
        /// the advance, sets the applied row to nCAmt, then keeps any balance in another "N" row,
        /// in a newly split "N" row, or by merging. It returns the base amount actually applied,
        /// with the foreign amount returned through nFCAmt, and appends deleted codes to cDelCode.
        /// </summary>
        decimal UpdateAdvancePayment(string cVCode, string cRCode, bool lDelete, string cMCode, List<string> cDelCode, decimal nCAmt, ref decimal nFCAmt, string cT05F08)
        {
            decimal tmpAmt = 0.00M, tmpAmt1 = 0.00M, nFCAmt1 = 0.00M, nBalAmt, nBalFCAmt;
            string cType = "", cTemp = "";
            cTemp = lDelete ? "N" : "A";
            bool canAddRow;
            bool isMultiCur = objGlobal.objGlobalSetupData._MULTICUR;
            // tmpAmt totals FIELD10 over the advance's "N" rows plus the cRCode row. In
            // multi-currency, nFCAmt1 totals EXUB0003, and tmpAmt1 keeps the EXUB0004 of the last
            // such row, the multiplier later used to turn a foreign amount back into FIELD10.
            foreach (DataRow drT05 in objGlobal.dbHandler_Year.GetDataTable(string.Format("SELECT * FROM RKACCT05 WHERE FIELD01 + FIELD02 = '{0}' AND FIELD15 = 'A' AND T05F08 = '{1}' ", cVCode, cT05F08)).Rows)
            {
                if (ExtensionMethods.ConvertToString(drT05["FIELD04"]) == "N" || ExtensionMethods.ConvertToString(drT05["FIELD03"]) == cRCode)
                {
                    tmpAmt += ExtensionMethods.ConvertToDecimal(drT05["FIELD10"]);
                    if (isMultiCur)
                    {
                        nFCAmt1 += ExtensionMethods.ConvertToDecimal(drT05["EXUB0003"]);
                        tmpAmt1 = ExtensionMethods.ConvertToDecimal(drT05["EXUB0004"]);
                    }
                }
            }

            // Requested amounts are taken as absolute values; the signs come back from the rows
            // themselves.
            nCAmt = Math.Abs(nCAmt);
            nFCAmt = Math.Abs(nFCAmt);

            foreach (DataRow drT05 in objGlobal.dbHandler_Year.GetDataTable( string.Format("SELECT recno() as rno,* FROM RKACCT05 WHERE FIELD03 = '{0}' AND FIELD04 = '{1}' AND FIELD01 + FIELD02 = '{2}' AND T05F08 = '{3}' ", cRCode, cTemp, cVCode, cT05F08)).Rows)
            {
                // cType records the row's sign: "D" for a negative FIELD10 and "C" otherwise. It
                // later sets the sign of balance rows. If no row matched it stays empty, which
                // makes those signs negative.
                cType = (ExtensionMethods.ConvertToDecimal(drT05["FIELD10"]) < 0) ? "D" : "C";
                if (!lDelete)
                {
                    // On apply, the row is reduced to the requested amount only when that amount
                    // fits within the total (or, in multi-currency, the foreign amount fits),
                    // keeping its sign. For example, FIELD10 = -1000 with nCAmt = 400 becomes
                    // -400.
                    if (nCAmt <= Math.Abs(tmpAmt) || (isMultiCur && nFCAmt <= Math.Abs(nFCAmt1)))
                    {
                        objGlobal.dbHandler_Year.ExecQuery(String.Format("UPDATE RKACCT05 SET FIELD10 = {0}"
                            + "  WHERE recno()= {1} ", nCAmt * ((ExtensionMethods.ConvertToDecimal(drT05["FIELD10"]) < 0) ? -1 : 1), ExtensionMethods.ConvertToString(drT05["rno"])));
                        if (isMultiCur)
                        {
                            // Multi-currency rewrites the same row again. EXUB0003 takes the
                            // foreign amount with its sign, and FIELD10 becomes the foreign amount
                            // times EXUB0004 with that sign.
                            decimal tmpAmt01 = ExtensionMethods.ConvertToDecimal(drT05["EXUB0003"]), tmpAmt02 = ExtensionMethods.ConvertToDecimal(drT05["EXUB0004"]), tmpAmt3 = nFCAmt * (tmpAmt01 < 0 ? -1 : 1);
                            objGlobal.dbHandler_Year.ExecQuery(String.Format("UPDATE RKACCT05 SET EXUB0003 = {0} , FIELD10 = {1}"
                                + "  WHERE recno() = {2} ", tmpAmt3, nFCAmt * tmpAmt02 * (tmpAmt3 < 0 ? -1 : 1), ExtensionMethods.ConvertToString(drT05["rno"])));
                        }
                    }
                }
            }

            // Balance left on the advance: a total of 1000 with 400 applied leaves 600. In delete
            // mode Process_T05 passes 0, so the balance is the whole total.
            nBalAmt = Math.Abs(tmpAmt) - nCAmt;
            nBalFCAmt = Math.Abs(nFCAmt1) - nFCAmt;

            // The foreign balance decides in multi-currency mode, and the base balance otherwise.
            if ((isMultiCur ? nBalFCAmt : nBalAmt) > 0)
            {
                string tmpCD = "", tmpRno = "0";
                canAddRow = true;
                // Looks for another advance row to receive the balance. It takes the first "N" row
                // whose code differs from cRCode.
                foreach (DataRow drT05 in objGlobal.dbHandler_Year.GetDataTable("SELECT recno() as rno,* FROM RKACCT05 WHERE FIELD01 + FIELD02 = '" + cVCode + "' AND FIELD15 = 'A' AND T05F08 = '" + cT05F08 + "'").Rows)
                {
                    if (ExtensionMethods.ConvertToString(drT05["FIELD03"]) == cRCode)
                    {
                        canAddRow = false;
                    }
                    else if (ExtensionMethods.ConvertToString(drT05["FIELD04"]) == "N")
                    {
                        tmpCD = ExtensionMethods.ConvertToString(drT05["FIELD03"]);
                        tmpRno = ExtensionMethods.ConvertToString(drT05["rno"]);
                        break;
                    }
                }

                if (!string.IsNullOrWhiteSpace(tmpCD))
                {
                    // Delete mode folds the balance into that row, removes the released reference
                    // row and queues cRCode. Apply mode only updates the receiving row, since the
                    // applied row was already reduced above.
                    if (lDelete)
                    {
                        // The receiving row's FIELD10 becomes the balance signed by cType, for
                        // example 600 for "C" or -600 for "D". In multi-currency, EXUB0003 gets
                        // the signed foreign balance and FIELD10 is recomputed from it and the
                        // row's own EXUB0004.
                        objGlobal.dbHandler_Year.ExecQuery(String.Format("UPDATE RKACCT05 SET FIELD10 = {0}"
                            + "  WHERE recno()= {1} ", nBalAmt * (cType == "C" ? 1 : -1), tmpRno));
                        if (isMultiCur)
                        {
                            objGlobal.dbHandler_Year.ExecQuery(String.Format("UPDATE RKACCT05 SET EXUB0003 = {0} , FIELD10 = ( ( {1} * EXUB0004 ) * {2} )"
                                + "  WHERE recno() = {3} ", nBalFCAmt * (cType == "C" ? 1 : -1), nBalFCAmt, cType == "C" ? 1 : -1, tmpRno));
                        }

                        cDelCode.Add(cRCode);
                        objGlobal.dbHandler_Year.ExecQuery(string.Format("DELETE FROM RKACCT05 WHERE FIELD01 + FIELD02 = '{0}' AND FIELD03 + FIELD04 = '{1}' ", cVCode, cRCode + cTemp));
                    }
                    else
                    {
                        objGlobal.dbHandler_Year.ExecQuery(String.Format("UPDATE RKACCT05 SET FIELD10 = {0}"
                            + "  WHERE recno()= {1} ", nBalAmt * (cType == "C" ? 1 : -1), tmpRno));
                        if (isMultiCur)
                        {
                            objGlobal.dbHandler_Year.ExecQuery(String.Format("UPDATE RKACCT05 SET EXUB0003 = {0} , FIELD10 = ( ( {1} * EXUB0004 ) * {2} )"
                                + "  WHERE recno() = {3} ", nBalFCAmt * (cType == "C" ? 1 : -1), nBalFCAmt, cType == "C" ? 1 : -1, tmpRno));
                        }
                    }

                    // Tidies the advance. Every row that is "N" or has a zero FIELD10 is deleted
                    // and queued, except cRCode and receiving rows that still hold a non-zero
                    // amount.
                    foreach (DataRow drT05 in objGlobal.dbHandler_Year.GetDataTable("SELECT recno() as rno,* FROM RKACCT05 WHERE FIELD01 + FIELD02 = '" + cVCode + "' AND FIELD15 = 'A' AND T05F08 = '" + cT05F08 + "'").Rows)
                    {
                        string cCD = ExtensionMethods.ConvertToString(drT05["FIELD03"]);
                        string ctr = ExtensionMethods.ConvertToString(drT05["FIELD04"]);
                        string cRno = ExtensionMethods.ConvertToString(drT05["rno"]);
                        decimal cTamt = ExtensionMethods.ConvertToDecimal(drT05["FIELD10"]);

                        if ((cCD == cRCode || cCD == tmpCD) && cTamt != 0)
                        {
                            continue;
                        }

                        if (ctr == "N" || cTamt == 0)
                        {
                            cDelCode.Add(cCD);
                            objGlobal.dbHandler_Year.ExecQuery(String.Format(@"DELETE FROM RKACCT05 WHERE recno() = {0} ", cRno));
                        }
                    }
                }
                else
                {
                    string guid_Code;

                    // No other "N" row: the reference row itself is loaded. A zero-amount one is
                    // deleted at once, but its loaded copy is still used below.
                    DataTable dtT05tmp = objGlobal.dbHandler_Year.GetDataTable(String.Format(@"SELECT recno() as rno,* FROM RKACCT05 WHERE FIELD01 + FIELD02 + FIELD03 + FIELD04 = '{0}' ", cVCode + cRCode + cTemp));
                    if (dtT05tmp.Rows.Count > 0)
                    {
                        decimal cTmpAmt = ExtensionMethods.ConvertToDecimal(dtT05tmp.Rows[0]["FIELD10"]);
                        string cRNo = ExtensionMethods.ConvertToString(dtT05tmp.Rows[0]["rno"]);
                        if (cTmpAmt == 0)
                        {
                            objGlobal.dbHandler_Year.ExecQuery(string.Format(@"DELETE FROM RKACCT05 WHERE recno() = {0} ", cRNo));
                        }

                        // On apply, the balance is split off as a new "N" row copied from the
                        // reference row. FIELD10 carries the signed balance (in multi-currency,
                        // the foreign balance times EXUB0004, with EXUB0005 reset). FIELD03 gets a
                        // fresh RF code, FIELD11 zero and FIELD07 empty. For example, a 1000
                        // advance with 400 applied keeps the reference row at 400 and inserts a
                        // new 600 row.
                        if (!lDelete)
                        {
                            dtT05tmp.Rows[0]["FIELD10"] = nBalAmt * (cType == "C" ? 1 : -1);
                            if (isMultiCur)
                            {
                                decimal nAmt4 = ExtensionMethods.ConvertToDecimal(dtT05tmp.Rows[0]["EXUB0004"]);

                                dtT05tmp.Rows[0]["FIELD10"] = nBalFCAmt * nAmt4 * (cType == "C" ? 1 : -1);
                                dtT05tmp.Rows[0]["EXUB0003"] = nBalFCAmt * (cType == "C" ? 1 : -1);
                                dtT05tmp.Rows[0]["EXUB0005"] = 0;
                            }

                            dtT05tmp.Rows[0]["FIELD03"] = GenerateNewCode("RF", 12, "RKACCT05", "FIELD03", null);
                            dtT05tmp.Rows[0]["FIELD11"] = 0;
                            dtT05tmp.Rows[0]["FIELD04"] = "N";
                            dtT05tmp.Rows[0]["FIELD07"] = "";
                            // An empty RKACCT05 result supplies the table schema, so ImportRow can
                            // copy the modified row into a fresh table for FillDBF.
                            DataTable dtT05Import = objGlobal.dbHandler_Year.GetDataTable("SELECT * FROM RKACCT05 WHERE 1 = 0 ");
                            dtT05Import.ImportRow(dtT05tmp.Rows[0]);
                            objGlobal.dbHandler_Year.FillDBF(dtT05Import, "RKACCT05");

                            //Insert new GUID Code
                            guid_Code = ExtensionMethods.ConvertToString(objGlobal.dbHandler_Company.GetFieldValue(string.Format("SELECT FIELD03 FROM RKACCGID WHERE ALLTRIM(FIELD01)='YRT41' AND ALLTRIM(FIELD02)='{0}'", ExtensionMethods.ConvertToString(dtT05tmp.Rows[0]["FIELD01"]))));
                            // The bill's GUID from its YRT41 mapping selects the ExtraInformation
                            // entries with the same entry number and referenceType "N". Each such
                            // entry adds a YRT05 mapping from the new code to its
                            // guid_referenceCode.
                            List<B2BExtraInformation> lst = new List<B2BExtraInformation>();
                            if (this.objParameter != null && !string.IsNullOrWhiteSpace(this.objParameter.ExtraInformation))
                            {
                                lst = JsonConvert.DeserializeObject<List<B2BExtraInformation>>(this.objParameter.ExtraInformation);
                            }

                            foreach (B2BExtraInformation obj in lst.Where(e => e.guid_Code == guid_Code && e.entryNo == Convert.ToString(dtT05tmp.Rows[0]["FIELD02"]) && e.referenceType == "N"))
                            {
                                DataTable dtT05GID = objGlobal.dbHandler_Company.GetDataTable("SELECT * FROM RKACCGID WHERE 1 = 0");
                                DataRow drT05GID = dtT05GID.NewRow();
                                drT05GID["FIELD01"] = "YRT05";
                                drT05GID["FIELD02"] = dtT05tmp.Rows[0]["FIELD03"];
                                drT05GID["FIELD03"] = obj.guid_referenceCode;
                                dtT05GID.Rows.Add(drT05GID);

                                objGlobal.InsertDataToDBF("RKACCGID", dtT05GID);
                            }
                        }
                    }
                }
            }
            else
            {
                // A negative balance on apply means more was requested than the advance holds. The
                // cRCode row and the other "N" rows are re-totalled, those "N" rows are deleted
                // and queued, and the reference row's FIELD10 is set to the whole total. For
                // example, 300 available and 500 requested give nBalAmt = -200; the row becomes
                // 300 signed by cType, and 300 is returned with the row's sign.
                if ((nBalAmt < 0) && (!lDelete))
                {
                    tmpAmt = 0; nFCAmt1 = 0;
                    foreach (DataRow drT05 in objGlobal.dbHandler_Year.GetDataTable("SELECT recno() as rno,* FROM RKACCT05 WHERE FIELD01 + FIELD02 = '" + cVCode + "' AND FIELD15 = 'A' AND T05F08 = '" + cT05F08 + "'").Rows)
                    {
                        string cCD = ExtensionMethods.ConvertToString(drT05["FIELD03"]);
                        string cTr = ExtensionMethods.ConvertToString(drT05["FIELD04"]);
                        decimal nTAmt = ExtensionMethods.ConvertToDecimal(drT05["FIELD10"]);
                        string cTRno = ExtensionMethods.ConvertToString(drT05["rno"]);
                        if (cCD == cRCode)
                        {
                            tmpAmt += nTAmt;
                            if (isMultiCur)
                            {
                                nFCAmt1 += ExtensionMethods.ConvertToDecimal(drT05["EXUB0003"]);
                            }
                        }
                        else if (cTr == "N")
                        {
                            tmpAmt += nTAmt;
                            if (isMultiCur)
                            {
                                nFCAmt1 += ExtensionMethods.ConvertToDecimal(drT05["EXUB0003"]);
                            }
                            cDelCode.Add(cCD);
                            objGlobal.dbHandler_Year.ExecQuery(String.Format("DELETE FROM RKACCT05 WHERE recno() = {0} ", cTRno));
                        }
                    }
                    objGlobal.dbHandler_Year.ExecQuery(String.Format("UPDATE RKACCT05 SET FIELD10 = {0}"
                        + "  WHERE FIELD01 + FIELD02 = '{1}' AND FIELD03 = '{2}' AND FIELD04 = 'A' ", Math.Abs(tmpAmt) * (cType == "C" ? 1 : -1), cVCode, cRCode));
                    if (isMultiCur)
                    {
                        objGlobal.dbHandler_Year.ExecQuery(String.Format("UPDATE RKACCT05 SET EXUB0003 = {0} , FIELD10 = ( ( {1} * EXUB0004 ) * {2} )"
                            + "  WHERE FIELD01 + FIELD02 = '{3}' AND FIELD03 = '{4}' AND FIELD04 = 'A' ", Math.Abs(nFCAmt1) * (cType == "C" ? 1 : -1), Math.Abs(nFCAmt1), cType == "C" ? 1 : -1, cVCode, cRCode));
                    }
                    nCAmt = Math.Abs(tmpAmt);
                    nFCAmt = Math.Abs(nFCAmt1);
                }

                // Exact match: the first row carrying cRCode is kept, and every other "N" advance
                // row on the bill is deleted and queued.
                if (nBalAmt == 0)
                {
                    canAddRow = true;

                    foreach (DataRow drT05 in objGlobal.dbHandler_Year.GetDataTable("SELECT recno() as rno,* FROM RKACCT05 WHERE FIELD01 + FIELD02 = '" + cVCode + "' AND FIELD15 = 'A' AND T05F08 = '" + cT05F08 + "'").Rows)
                    {
                        string cCD = ExtensionMethods.ConvertToString(drT05["FIELD03"]);
                        string cTr = ExtensionMethods.ConvertToString(drT05["FIELD04"]);
                        string cTRno = ExtensionMethods.ConvertToString(drT05["rno"]);
                        if (cCD == cRCode && canAddRow)
                        {
                            canAddRow = false;
                        }
                        else if (cTr == "N")
                        {
                            cDelCode.Add(cCD);
                            objGlobal.dbHandler_Year.ExecQuery(String.Format("DELETE FROM RKACCT05 WHERE recno() = {0} ", cTRno));
                        }
                    }
                }
            }

            // On apply, the result takes the sign of the referencing row on the current voucher
            // entry cMCode. In multi-currency, the foreign amount takes that row's EXUB0003 sign,
            // and the base amount is recomputed as |foreign × tmpAmt1| with the same sign.
            if (!lDelete)
            {
                foreach (DataRow drT05 in objGlobal.dbHandler_Year.GetDataTable("SELECT recno() as rno,* FROM RKACCT05 WHERE FIELD01 + FIELD02 = '" + cMCode + "' AND FIELD03 = '" + cRCode + "'").Rows)
                {
                    decimal cAmt = ExtensionMethods.ConvertToDecimal(drT05["FIELD10"]);
                    nCAmt *= (cAmt < 0) ? -1 : 1;

                    if (isMultiCur)
                    {
                        decimal cAmt1 = ExtensionMethods.ConvertToDecimal(drT05["EXUB0003"]);
                        nFCAmt = nFCAmt * ((cAmt1 < 0) ? -1 : 1);
                        nCAmt = Math.Abs(nFCAmt * tmpAmt1) * ((cAmt1 < 0) ? -1 : 1);
                    }
                }
            }
            // Process_T05 adds this value to the reference row's FIELD11 total and subtracts it
            // from the amount still available.
            return nCAmt;
        }

        /// <summary>
        /// Creates a code from the prefix plus the first (length - prefix.Length) upper-case hex
        /// digits of a new GUID. It retries until neither the target table nor the given DataTable
        /// holds the code. For example, prefix "RF" with length 12 gives "RF" plus 10 digits.
        /// length - prefix.Length must lie between 0 and 32, or Substring throws.
        /// </summary>
        private string GenerateNewCode(string prefix, int length, string dbfName, string codeField, DataTable dtToCheckExists, bool isCheckInternally = false)
        {
            string code = "";
            bool isExists = false;
            do
            {
                code = prefix + Guid.NewGuid().ToString().Replace("-", "").ToUpper().Substring(0, (length - prefix.Length));
                if (isCheckInternally)
                {
                    // Internal mode searches dtToCheckExists with DataTable.Select. isExists
                    // becomes true when no row matches, which ends the loop.
                    isExists = dtToCheckExists.Select(string.Format(" {0} = '{1}' ", codeField, code)).Length == 0;
                }
                else
                {
                    // Otherwise the code is looked up in dbfName through objGlobal.GetData, and it
                    // is accepted once the returned table has no rows.
                    DataTable dtLocal = objGlobal.GetData(dbfName, string.Format(@"SELECT * FROM {0} WHERE {1} = '{2}' ", dbfName, codeField, code));
                    if (dtLocal != null && dtLocal.Rows.Count <= 0)
                    {
                        isExists = true;
                    }
                }
            } while (!isExists);
            return code;
        }

        /// <summary>
        /// Same rule as DeleteB2BGID: codes with no remaining RKACCT05 row lose their YRT05 mapping
        /// in the company table. Every code is checked before any delete runs.
        /// </summary>
        private void DeleteCodeFromRKACCGID_BillToBill(List<string> listOfCode)
        {
            List<string> listOfDelete = new List<string>();
            foreach (string str in listOfCode)
            {
                if (!objGlobal.dbHandler_Year.RecordExist(string.Format("SELECT COUNT(*) FROM RKACCT05 WHERE FIELD03 = '{0}' ", str)))
                {
                    listOfDelete.Add(str);
                }
            }
            foreach (string str in listOfDelete)
            {
                objGlobal.dbHandler_Company.ExecQuery(string.Format("DELETE FROM RKACCGID WHERE FIELD01 = 'YRT05' AND FIELD02 = '{0}' ", str));
            }
        }

        /// <summary>
        /// Detects the optional T05F20 column by loading RKACCT05's schema with a WHERE 1 = 0
        /// query. That query runs on every call, including once per row inside Process_T05's loops.
        /// </summary>
        private bool Is_T05F20_Exists()
        {
            bool isExists = false;
            DataTable dt = objGlobal.dbHandler_Year.GetDataTable("SELECT * FROM RKACCT05 WHERE 1 = 0");
            if (dt != null && dt.Columns.Count >0)
            {
                if (dt.Columns.Contains("T05F20"))
                    isExists = true;
            }
            return isExists;
        }
        #endregion

        /// <summary>
        /// Unwinds serial-number stock for the voucher's lines whose item has both FIELD52 and
        /// FIELD34 set to "Y". RKACCT06 serial rows tied to a "C" line are deleted or moved to the
        /// line's FIELD13 reference. Serial rows tied to any other line have their outgoing columns
        /// cleared or repointed. Deleted serial codes then lose their YRT06 mapping.
        /// </summary>
        public void DeleteSerialNoWiseStock()
        {
            // The LEFT JOIN keeps lines without an item row. Their FIELD52 and FIELD34 are not
            // "Y", so the test below skips them.
            DataTable dtT02 = objGlobal.dbHandler_Year.GetDataTable(String.Format(@"SELECT T02.FIELD01,T02.FIELD09,T02.FIELD13,T02.FIELD05,M21.FIELD52,M21.FIELD34 FROM RKACCT02 AS T02 LEFT JOIN RKACCM21 AS M21 ON T02.FIELD03=M21.FIELD01 WHERE T02.FIELD01='{0}'", _vouCode));
            string cC = "", cL = "";
            List<string> _serialGUID = new List<string>();
            foreach (DataRow dr in dtT02.Rows)
            {
                if (ExtensionMethods.ConvertToString(dr["FIELD52"]) != "Y" || ExtensionMethods.ConvertToString(dr["FIELD34"]) != "Y")
                {
                    continue;
                }

                cC = ExtensionMethods.ConvertToString(dr["FIELD09"]);
                cL = ExtensionMethods.ConvertToString(dr["FIELD13"]);
                string tmpSerialCode = "";

                // "C" lines match serial rows by FIELD01 = voucher and trimmed FIELD03 = the
                // line's FIELD09. Other lines match by FIELD06 and trimmed FIELD08.
                if (ExtensionMethods.ConvertToString(dr["FIELD05"]) == "C")
                {
                    foreach (DataRow drSN in objGlobal.dbHandler_Year.GetDataTable(String.Format(@"SELECT * FROM RKACCT06 WHERE FIELD01 = '{0}' AND ALLTRIM(FIELD03) = '{1}'", _vouCode, cC)).Rows)
                    {
                        tmpSerialCode = ExtensionMethods.ConvertToString(drSN["FIELD00"]);
                        // With no FIELD13 reference, the serial row is deleted and its FIELD00
                        // queued for mapping removal. With one, the row is reassigned: FIELD01 and
                        // FIELD03 take the JSubstring pieces of FIELD13 at offset 0 (length 12)
                        // and offset 12 (length 4), and FIELD04 is cleared.
                        if (string.IsNullOrWhiteSpace(cL))
                        {
                            //Delete from RKACCT06
                            objGlobal.dbHandler_Year.ExecQuery(String.Format(@"DELETE FROM RKACCT06 WHERE FIELD00 = '{0}' AND FIELD01 = '{1}'", tmpSerialCode, _vouCode));
                            _serialGUID.Add(tmpSerialCode);
                        }
                        else
                        {
                            objGlobal.dbHandler_Year.ExecQuery(String.Format(@"UPDATE RKACCT06 SET FIELD01='{0}',FIELD03='{1}',FIELD04='' WHERE FIELD00='{2}'", cL.JSubstring(0, 12), cL.JSubstring(12, 4), tmpSerialCode));
                        }
                    }
                }
                else
                {
                    foreach (DataRow drSN in objGlobal.dbHandler_Year.GetDataTable(String.Format(@"SELECT * FROM RKACCT06 WHERE FIELD06 = '{0}' AND ALLTRIM(FIELD08) = '{1}'", _vouCode, cC)).Rows)
                    {
                        tmpSerialCode = ExtensionMethods.ConvertToString(drSN["FIELD00"]);
                        if (string.IsNullOrWhiteSpace(cL))
                        {
                            // Without a reference, the outgoing columns are reset: text fields
                            // emptied, FIELD21 zero, and FIELD07 given the {} empty-date literal.
                            // The literal is passed as a format argument so its braces are not
                            // read as a placeholder.
                            objGlobal.dbHandler_Year.ExecQuery(String.Format(@"UPDATE RKACCT06 SET FIELD06='',FIELD07= {0},FIELD08='',FIELD09='',FIELD15='',FIELD21=0,FIELD25='' WHERE FIELD00='{1}'", "{}", tmpSerialCode));
                        }
                        else
                        {
                            // With a reference, FIELD06 and FIELD08 point to it using the same 12
                            // and 4 character pieces, and FIELD25 becomes 'I'.
                            objGlobal.dbHandler_Year.ExecQuery(String.Format(@"UPDATE RKACCT06 SET FIELD06='{0}',FIELD08='{1}',FIELD25='I' WHERE FIELD00='{2}'", cL.JSubstring(0, 12), cL.JSubstring(12, 4), tmpSerialCode));
                        }
                    }
                }
            }

            DeleteSerialNoGUID(_serialGUID);

            _serialGUID = null;
        }

        /// <summary>
        /// Removes YRT06 company mappings for serial codes that no RKACCT06 row uses any more,
        /// checking every code before deleting any.
        /// </summary>
        private void DeleteSerialNoGUID(List<string> listSerialCodeNo)
        {
            List<string> listOfDelete = new List<string>();
            foreach (string str in listSerialCodeNo)
            {
                if (!objGlobal.dbHandler_Year.RecordExist(string.Format("SELECT COUNT(*) FROM RKACCT06 WHERE FIELD00 = '{0}'", str)))
                {
                    listOfDelete.Add(str);
                }
            }
            foreach (string str in listOfDelete)
            {
                objGlobal.dbHandler_Company.ExecQuery(string.Format("DELETE FROM RKACCGID WHERE FIELD01 = 'YRT06' AND FIELD02 = '{0}'", str));
            }
        }

        /// <summary>
        /// Deletes child vouchers linked to this voucher through RKACCT12 rows whose T12FLD04
        /// starts with the voucher code, and records a zooming delete for each. A link is skipped
        /// unless T12FLD02 is in the listed document lines. "JII" links also need this voucher's
        /// RKACCT41 T41F08 to contain "F".
        /// </summary>
        public void DeleteChildVouData()
        {
            DataTable dt = objGlobal.dbHandler_Year.GetDataTable(string.Format("SELECT * FROM RKACCT12 WHERE LEFT(T12FLD04,12) = '{0}'", _vouCode));
            DataTable dt1 = objGlobal.dbHandler_Year.GetDataTable(string.Format("SELECT T41F08 FROM RKACCT41 WHERE FIELD01 = '{0}'", _vouCode));
            string docLine = "";
            foreach (DataRow dr in dt.Rows)
            {
                docLine = ExtensionMethods.ConvertToString(dr["T12FLD02"]);
                // The comma list is searched with Contains, so the test is a substring match
                // rather than a whole-entry match.
                if (string.IsNullOrWhiteSpace(docLine) || !("TSV,RTD,SEP,APV,JII,CNV,GDS,TDS,GPI,PIS,BOR,REV").Contains(docLine))
                {
                    continue;
                }
                if (docLine == "JII" && (dt1.Rows.Count == 0 || !ExtensionMethods.ConvertToString(dt1.Rows[0]["T41F08"]).Contains("F")))
                {
                    continue;
                }
                // A fresh Parameters object per child. Its code is the first 12 characters of
                // T12FLD06 and its sub-type the first 2, passed to DeleteHandler as an RKACCT41
                // delete.
                Parameters objParam = new Parameters();
                objParam.Actual_Code_of_Imported_Entity = ExtensionMethods.ConvertToString(dr["T12FLD06"]).JSubstring(0, 12);
                objParam.SubVoucherType = ExtensionMethods.ConvertToString(dr["T12FLD06"]).JSubstring(0, 2);
                objParam.DBFName = "RKACCT41";
                objParam.Action = Action.D;
                DeleteHandler deleteHandler = new DeleteHandler(objParam, objGlobal);
                // A failed child delete throws DesktopSynchronizationException with the handler's
                // validationError, so the remaining links are not processed.
                if (!deleteHandler.Delete(false, true))
                {
                    throw (new DesktopSynchronizationException(deleteHandler.validationError));
                }
                //Zooming
                objParam.EntryType = EntryType.TRAN.ToString();
                // The same parameter object is reused for the zooming record, now marked as a TRAN
                // entry keyed on FIELD01.
                objParam.ZoomingAction = Action.D;
                objParam.CodeFieldName = "FIELD01";
                ZoomingHandler objZooming = new ZoomingHandler(objGlobal, objParam);
                objZooming.AddZoomingRecord(null, objParam.Actual_Code_of_Imported_Entity);
                objParam = null;
                deleteHandler = null;
            }
        }

        /// <summary>
        /// Deletes the voucher's RKACCT09 rows and their YRT09 company mappings. The FIELD03 codes
        /// are read before the delete and joined into a quoted IN list: codes A and B give 'A','B'.
        /// With no rows the list is empty and the company delete is skipped.
        /// </summary>
        public void DeleteCostCenterData()
        {
            DataTable dtT09 = objGlobal.dbHandler_Year.GetDataTable(string.Format(@"SELECT FIELD03 FROM RKACCT09 WHERE FIELD01 = '{0}'", _vouCode));
            objGlobal.dbHandler_Year.ExecQuery(string.Format(@"DELETE FROM RKACCT09 WHERE FIELD01 = '{0}'", _vouCode));
            string strFilter = string.Join(",", dtT09.AsEnumerable().Select(r => "'" + r.Field<string>("FIELD03") + "'"));
            if (!string.IsNullOrWhiteSpace(strFilter))
            {
                objGlobal.dbHandler_Company.ExecQuery(string.Format("DELETE FROM RKACCGID WHERE FIELD01 = 'YRT09' AND FIELD02 IN ({0})", strFilter));
            }
        }

        /// <summary>
        /// Removes the voucher's RKACCT04 rows (FIELD01 starting with the voucher code). First, for
        /// each row, objGlobal.Get_CVCODE_T04 lists related RKACCT04 keys from its FIELD03. Each
        /// related row's FIELD03 is rewritten without this row's FIELD01 in its CVCODE entry. Only
        /// then are the voucher's rows deleted.
        /// </summary>
        public void DeleteRKACCT04Data()
        {
            DataTable dtT04 = objGlobal.dbHandler_Year.GetDataTable(string.Format(@"SELECT * FROM RKACCT04 WHERE LEFT(FIELD01,12) = '{0}' ", _vouCode));
            string t04GUID = "";
            string t04field03 = "";
            string field03value = "";
            foreach (DataRow dr in dtT04.Rows)
            {
                t04GUID = ExtensionMethods.ConvertToString(dr["FIELD01"]);
                t04field03 = ExtensionMethods.ConvertToString(dr["FIELD03"]);
                foreach (string key in objGlobal.Get_CVCODE_T04(t04field03, true))
                {
                    // The related row's FIELD03 is read fresh on each pass. When several of this
                    // voucher's rows touch one related row, their removals therefore build on one
                    // another.
                    field03value = ExtensionMethods.ConvertToString(objGlobal.dbHandler_Year.GetFieldValue(string.Format("SELECT FIELD03 FROM RKACCT04 WHERE FIELD01 = '{0}'", key)));
                    string newstr = RemoveCodeFromField03_T04(field03value, t04GUID);
                    objGlobal.dbHandler_Year._params.Add("FIELD03", newstr);
                    objGlobal.dbHandler_Year._whereParams.Add("FIELD01", key);
                    objGlobal.dbHandler_Year.ExecuteQueryWithParameters("RKACCT04", "FIELD01 = ?");
                }
            }

            // Deleted last, after every related row has been rewritten.
            objGlobal.dbHandler_Year.ExecQuery(string.Format("DELETE FROM RKACCT04 WHERE LEFT(FIELD01,12)='{0}'", _vouCode));
        }

        private string RemoveCodeFromField03_T04(string field03, string codeToRemove)
        {
            var sb = new StringBuilder();

            // A null or empty input returns an empty string.
            if (!string.IsNullOrEmpty(field03))
            {
                var parts = field03.Split(new[] { "@#~R~#@" }, StringSplitOptions.RemoveEmptyEntries);

                foreach (var part in parts)
                {
                    var keyValue = part.Split(new[] { "=" }, StringSplitOptions.RemoveEmptyEntries);

                    // Parts without '=', or with nothing on one side of it, are left out of the
                    // result.
                    if (keyValue.Length > 1)
                    {
                        var key = keyValue[0].Trim();
                        // Quotes around the value are trimmed, so CVCODE='AB,1' and CVCODE=AB,1
                        // read the same.
                        var value = keyValue[1].Trim().Trim('\'');

                        // A CVCODE part with an empty value falls through to the else branch and
                        // is kept unchanged.
                        if (key == "CVCODE" && !string.IsNullOrEmpty(value))
                        {
                            var updatedCodes = new List<string>();
                            var codes = value.Split(new[] { "#" }, StringSplitOptions.RemoveEmptyEntries);

                            if (codes != null && codes.Length > 0)
                            {
                                foreach (var code in codes)
                                {
                                    var vouCodeField = code.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                                    if (vouCodeField != null && vouCodeField.Length > 0)
                                    {
                                        if (vouCodeField[0].Trim() != codeToRemove) updatedCodes.Add(code);
                                    }
                                }

                                // Clear discards anything appended from earlier parts, so the
                                // CVCODE entry opens the result. With every entry removed it
                                // becomes CVCODE=''.
                                sb.Clear().AppendFormat("CVCODE='{0}'", (updatedCodes.Count > 0 ? string.Join("#", updatedCodes) : ""));
                            }
                        }
                        else
                        {
                            sb.Append("@#~R~#@" + part);
                        }
                    }
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Undoes the voucher's TDS rows in RKACCTDS. First, advance ('AH') rows give their amounts
        /// back to the rows they point to. Then each row's TDSF17 selects a clean-up of rows whose
        /// TDSF16 mentions this voucher, and its TDSF19 list releases RKACCT43 entries. Finally all
        /// the voucher's rows are deleted.
        /// </summary>
        public void DeleteTdsData()
        {
            string checkAdv = "";
            foreach (DataRow dr in objGlobal.dbHandler_Year.GetDataTable(string.Format(@"SELECT * FROM RKACCTDS WHERE TDSF00 = '{0}'", _vouCode)).Rows)
            {
                string tdsType = ExtensionMethods.ConvertToString(dr["TDSF17"]);
                string f2 = ExtensionMethods.ConvertToString(dr["TDSF02"]);
                string f9 = Convert.ToString(dr["TDSF09"]);
                // Adv_GiveEffect runs once per TDSF02 value, tracked in a comma-joined string. The
                // Contains test on that string is a substring match.
                if (tdsType == "AH" && !checkAdv.Contains(f2))
                {
                    checkAdv = checkAdv + f2 + ",";
                    Adv_GiveEffect(f9, f2);
                }
            }

            // Second pass, reading the rows fresh after the advance adjustments.
            foreach (DataRow drtds in objGlobal.dbHandler_Year.GetDataTable(string.Format(@"SELECT * FROM RKACCTDS WHERE TDSF00 = '{0}'", _vouCode)).Rows)
            {
                string TDSF17 = ExtensionMethods.ConvertToString(drtds["TDSF17"]);
                string TDSF19 = ExtensionMethods.ConvertToString(drtds["TDSF19"]).Trim();
                if (TDSF17 == "HH" || TDSF17 == "CC")
                {
                    // These helpers act on every row whose TDSF16 contains the voucher code, not
                    // just on the current row, so they run again for each matching row of this
                    // voucher.
                    DeleteHavala();
                }
                if (TDSF17 == "LL")
                {
                    DelSalHavala();//Invoice Level Haj Table Only
                }
                if (TDSF17 == "AD")
                {
                    Delete_TCS206C1H_Havala();
                }
                if (!string.IsNullOrEmpty(TDSF19))
                {
                    // TDSF19 is a comma list of RKACCT43 codes. Blank items are ignored, and every
                    // other code has FIELD04 cleared on its rows with FIELD06 'C', 'L' or 'S'.
                    string[] arrDal = TDSF19.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    if (arrDal != null && arrDal.Length > 0)
                    {
                        foreach (string dal in arrDal)
                        {
                            if (!string.IsNullOrEmpty(dal.Trim()))
                            {
                                objGlobal.dbHandler_Year.ExecQuery(string.Format(@"UPDATE RKACCT43 SET FIELD04 = '' WHERE FIELD01 ='{0}' AND (FIELD06 = 'C' OR FIELD06= 'L' OR FIELD06= 'S' )", dal));
                            }
                        }
                    }
                }
            }

            // The voucher's own rows are deleted only after both passes.
            objGlobal.dbHandler_Year.ExecQuery(string.Format(@"DELETE FROM RKACCTDS WHERE TDSF00 = '{0}'", _vouCode));
        }

        /// <summary>
        /// For each AH row of this voucher with the given TDSF09 and TDSF02, negates TDSF28 when
        /// TDSF27 is "A", and TDSF04 otherwise. The result is added to TDSF18 of the row whose
        /// TDSF00+TDSF09 equals the AH row's TDSF16, and "voucher+TDSF09," is removed from that
        /// row's TDSF16 list. For example, TDSF04 = 50 with TDSF27 not "A" lowers the target's
        /// TDSF18 by 50.
        /// </summary>
        private void Adv_GiveEffect(string TDSF09, string TDSF02)
        {
            DataTable dtTds = objGlobal.dbHandler_Year.GetDataTable(string.Format(@"SELECT * FROM RKACCTDS WHERE TDSF00 = '{0}' AND TDSF09 = '{1}' AND TDSF17 = 'AH' AND TDSF02 = '{2}'", _vouCode, TDSF09, TDSF02));
            string TDSF16 = "";
            decimal TDSF04 = 0.00M;
            foreach (DataRow drtds in dtTds.Rows)
            {
                string TDSF27 = ExtensionMethods.ConvertToString(drtds["TDSF27"]);
                TDSF16 = ExtensionMethods.ConvertToString(drtds["TDSF16"]);
                TDSF04 = TDSF27 == "A" ? ExtensionMethods.ConvertToDecimal(drtds["TDSF28"]) * (-1) : ExtensionMethods.ConvertToDecimal(drtds["TDSF04"]) * (-1);
                objGlobal.dbHandler_Year.ExecQuery(string.Format("UPDATE RKACCTDS SET TDSF18 = TDSF18 + {0} WHERE TDSF00 + TDSF09 = '{1}'", TDSF04, TDSF16));
                // TDSF16 is re-read after the TDSF18 update and written back with this voucher's
                // entry removed. A target without that entry is written back unchanged.
                string TDSF16_1 = ExtensionMethods.ConvertToString(objGlobal.dbHandler_Year.GetFieldValue(string.Format(@"SELECT TDSF16 FROM RKACCTDS WHERE TDSF00 + TDSF09 = '{0}'", TDSF16)));
                TDSF16_1 = TDSF16_1.Replace(_vouCode + TDSF09 + ",", "");
                objGlobal.dbHandler_Year.ExecQuery(string.Format("UPDATE RKACCTDS SET TDSF16 = '{0}' WHERE TDSF00 + TDSF09 ='{1}'", TDSF16_1, TDSF16));
            }
        }

        /// <summary>
        /// Works on rows whose TDSF16 contains the voucher code ($ is the xBase
        /// substring-containment operator). An 'NN' row adds its TDSF04 onto rows with its own
        /// TDSF00+TDSF09 key that still mention the voucher, and is then deleted by record number.
        /// Any other row has TDSF16 cleared and TDSF17 set to 'NN'.
        /// </summary>
        private void DeleteHavala()
        {
            decimal TDSF04 = 0.00M;
            string docCodeTDSF00 = "";
            foreach (DataRow dr in objGlobal.dbHandler_Year.GetDataTable(string.Format(@"SELECT recno() as rNo,* FROM RKACCTDS WHERE '{0}' $ TDSF16", _vouCode)).Rows)
            {
                TDSF04 = ExtensionMethods.ConvertToDecimal(dr["TDSF04"]);
                docCodeTDSF00 = ExtensionMethods.ConvertToString(dr["TDSF00"]) + Convert.ToString(dr["TDSF09"]);
                if (ExtensionMethods.ConvertToString(dr["TDSF17"]) == "NN")
                {
                    objGlobal.dbHandler_Year.ExecQuery(string.Format("UPDATE RKACCTDS SET TDSF04 = TDSF04 + {0} WHERE TDSF00 + TDSF09 = '{1}' AND '{2}' $ TDSF16", TDSF04, docCodeTDSF00, _vouCode));
                    // The query aliases the record number as rNo and the code reads it as rno.
                    // DataRow column lookup ignores case, so both name the same column.
                    objGlobal.dbHandler_Year.ExecQuery(string.Format(@"DELETE FROM RKACCTDS WHERE RECNO() = {0}", ExtensionMethods.ConvertToString(dr["rno"])));
                }
                else
                {
                    objGlobal.dbHandler_Year.ExecQuery(string.Format("UPDATE RKACCTDS SET TDSF16 = '' ,TDSF17 = 'NN' WHERE TDSF00 + TDSF09 = '{0}' AND '{1}' $ TDSF16", docCodeTDSF00, _vouCode));
                }
            }
        }

        /// <summary>
        /// Deletes every RKACCTDS row whose TDSF16 contains the voucher code.
        /// </summary>
        private void DelSalHavala()
        {
            objGlobal.dbHandler_Year.ExecQuery(String.Format("DELETE FROM RKACCTDS WHERE '{0}' $ TDSF16", _vouCode));
        }

        /// <summary>
        /// Releases rows whose TDSF16 contains the voucher code by clearing TDSF16 and setting
        /// TDSF17 to 'AB'. The update is keyed on each row's TDSF00+TDSF09 together with the same
        /// containment test.
        /// </summary>
        private void Delete_TCS206C1H_Havala()
        {
            string docCodeTDSF00 = "";
            foreach (DataRow dr in objGlobal.dbHandler_Year.GetDataTable(string.Format(@"SELECT recno() as rNo,* FROM RKACCTDS WHERE '{0}' $ TDSF16", _vouCode)).Rows)
            {
                docCodeTDSF00 = ExtensionMethods.ConvertToString(dr["TDSF00"]) + Convert.ToString(dr["TDSF09"]);
                objGlobal.dbHandler_Year.ExecQuery(string.Format("UPDATE RKACCTDS SET TDSF16 = '',TDSF17 = 'AB' WHERE TDSF00 + TDSF09 = '{0}' AND '{1}' $ TDSF16", docCodeTDSF00, _vouCode));
            }
        }

        /// <summary>
        /// Removes this voucher from RKACCT45 entries keyed by its lines' FIELD63 codes. For VG, VE
        /// and E2 vouchers, the "voucher+entry," text is cut out of FIELD05 (VG) or out of FIELD06,
        /// with FIELD08's third character set to 'P'. For VJ, VD, VG and E1 vouchers, the header's
        /// FIELD22 code is handed to another voucher still using it, or its RKACCT45 rows are
        /// deleted when none does.
        /// </summary>
        public void Delete_RKACCT45_Data()
        {
            // The type test is a substring search of the comma list, like the other list checks in
            // this class.
            if (("VG,VE,E2").Contains(_vouType))
            {
                foreach (DataRow dr in objGlobal.dbHandler_Year.GetDataTable(string.Format("SELECT * FROM RKACCT02 WHERE FIELD01 = '{0}' AND FIELD63 <> 'JWPRIMEBATCH' ", _vouCode)).Rows)
                {
                    string IGSTCode = ExtensionMethods.ConvertToString(dr["FIELD63"]);
                    // AP is the text this voucher left in the list: voucher code, entry number and
                    // a trailing comma. STRTRAN removes it.
                    string AP = ExtensionMethods.ConvertToString(dr["FIELD01"]) + Convert.ToString(dr["FIELD09"]) + ",";
                    if (_vouType == "VG")
                    {
                        objGlobal.dbHandler_Year.ExecQuery(string.Format(@"UPDATE RKACCT45
                                                                              SET FIELD05 = STRTRAN(FIELD05 ,'{0}' ,'')
                                                                            WHERE FIELD01 = '{1}' ", AP, IGSTCode));
                    }
                    else
                    {
                        // FIELD08 keeps its first two characters and gets 'P' as the third, so
                        // 'ABR' becomes 'ABP'.
                        objGlobal.dbHandler_Year.ExecQuery(string.Format(@"UPDATE RKACCT45
                                                                              SET FIELD06 = STRTRAN(FIELD06 ,'{0}' ,''),
                                                                                  FIELD08 = SUBSTR(FIELD08,1,2) + 'P'
                                                                            WHERE FIELD01 = '{1}' ", AP, IGSTCode));
                    }
                }
            }

            if (("VJ,VD,VG,E1").Contains(_vouType))
            {
                string SIGSTCode = "";
                bool isAvailable = true;
                DataTable dt41 = objGlobal.dbHandler_Year.GetDataTable(string.Format(@"SELECT FIELD22 FROM RKACCT41 WHERE FIELD01 = '{0}'", _vouCode));
                if (dt41.Rows.Count > 0)
                {
                    SIGSTCode = ExtensionMethods.ConvertToString(dt41.Rows[0]["FIELD22"]);
                }
                // A blank FIELD22, or no RKACCT41 row, ends this part without changes.
                if (!string.IsNullOrWhiteSpace(SIGSTCode))
                {
                    // RKSYS10 FIELD25 of this type selects the year-setup row with FIELD04
                    // '_JOBBATCH' and FIELD02 'SP' + that value. Both lookups use SingleOrDefault
                    // and throw when more than one row matches.
                    RKSYS10 dtSyS10 = objGlobal.listOfSYS10.Where(r => r.FIELD01 == _vouType).SingleOrDefault();
                    string mainVoucherType = dtSyS10 == null ? "" : dtSyS10.FIELD25;
                    RKSYSF02 fld02 = objGlobal.listOfSYSF02_YearSetup.Where(r => r.FIELD04 == "_JOBBATCH" && r.FIELD02 == "SP" + mainVoucherType).SingleOrDefault();
                    string FLD13 = fld02 == null ? "" : fld02.FIELD13;

                    // The handover is tried when that row's FIELD13 is found in "Y,E" or the type
                    // is VJ. Otherwise isAvailable stays true and the rows are deleted below.
                    if (("Y,E").Contains(FLD13) || _vouType == "VJ")
                    {
                        bool checkSALE = false;
                        string SALE = "";
                        string tempCode = "";

                        // Any line of another voucher using the same code clears isAvailable. SALE
                        // follows the latest such line's voucher until a line with FIELD98 "VD"
                        // appears. From then on only VD lines change SALE, and tempCode takes
                        // their FIELD12.
                        foreach (DataRow dr in objGlobal.dbHandler_Year.GetDataTable(string.Format(@"SELECT * FROM RKACCT02 WHERE FIELD63 = '{0}' AND FIELD01 <> '{1}' ", SIGSTCode, _vouCode)).Rows)
                        {
                            isAvailable = false;
                            if (!checkSALE)
                            {
                                SALE = ExtensionMethods.ConvertToString(dr["FIELD01"]);
                            }
                            if (ExtensionMethods.ConvertToString(dr["FIELD98"]) == "VD")
                            {
                                tempCode = ExtensionMethods.ConvertToString(dr["FIELD12"]);
                                SALE = ExtensionMethods.ConvertToString(dr["FIELD01"]);
                                checkSALE = true;
                            }
                        }

                        if (!isAvailable)
                        {
                            foreach (DataRow dr in objGlobal.dbHandler_Year.GetDataTable(string.Format(@"SELECT * FROM RKACCT45 WHERE FIELD01 = '{0}'", SIGSTCode)).Rows)
                            {
                                string field00 = "";
                                // The column to clear depends on FIELD07: 'R' or 'P' clear
                                // FIELD04, 'O' clears FIELD03, and anything else clears FIELD05.
                                if (("R,P").Contains(ExtensionMethods.ConvertToString(dr["FIELD07"])))
                                {
                                    field00 = "FIELD04";
                                }
                                else if (ExtensionMethods.ConvertToString(dr["FIELD07"]) == "O")
                                {
                                    field00 = "FIELD03";
                                }
                                else
                                {
                                    field00 = "FIELD05";
                                }

                                // A VD successor is written into FIELD04 and a VG successor into
                                // FIELD05, each with FIELD07 'R' and FIELD09 = tempCode. A
                                // successor of any other type leaves the row as it was.
                                if (SALE.JSubstring(0, 2) == "VD")
                                {
                                    objGlobal.dbHandler_Year.ExecQuery(string.Format(@"UPDATE RKACCT45
                                                                              SET FIELD07 = 'R',
                                                                                  FIELD04 = '{0}',
                                                                                  FIELD09 = '{1}',
                                                                                  {2} = '' 
                                                                            WHERE FIELD01 = '{3}' ", SALE, tempCode, field00, SIGSTCode));
                                }
                                if (SALE.JSubstring(0, 2) == "VG")
                                {
                                    objGlobal.dbHandler_Year.ExecQuery(string.Format(@"UPDATE RKACCT45
                                                                              SET FIELD07 = 'R',
                                                                                  FIELD05 = '{0}',
                                                                                  FIELD09 = '{1}',
                                                                                  {2} = '' 
                                                                            WHERE FIELD01 = '{3}' ", SALE, tempCode, field00, SIGSTCode));
                                }
                            }
                        }
                    }
                    // No other voucher uses the code, so its RKACCT45 rows are deleted. The
                    // literal 'JWPRIMEBATCH' code is the exception, and it is also excluded in the
                    // first part.
                    if (isAvailable)
                    {
                        if (SIGSTCode != "JWPRIMEBATCH")
                        {
                            objGlobal.dbHandler_Year.Delete("RKACCT45", "FIELD01", SIGSTCode);
                        }
                    }

                }
            }
        }
    }
}
