/*
 * Checks whether one voucher, identified by the code in the parameters, may be removed, and then
 * deletes it with its linked data from the year tables and one company table. CanDelete runs the
 * audit, date-freeze, GST-freeze, audited-account and follow-up-document checks in turn and stops
 * at the first one that fires; that check leaves its message in errorMsg. Delete can run those
 * checks first. It then reverses stored effects through the global holder and VouBase helpers, and
 * corrects quantities and status fields on rows of other vouchers, as the setup flags select.
 * Last, it removes every table row keyed by the voucher code.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace GarveRen.Delete
{
    internal class DeleteEntryT41 : IDeleteEntry
    {
        /// <summary>
        /// Source of Actual_Code_of_Imported_Entity, the voucher code used as the key in every
        /// query here. Its first two characters act as the voucher-type prefix that picks branches
        /// throughout. SubVoucherType selects the V4, TZ and T5 branches.
        /// </summary>
        Parameters objParameter;

        /// <summary>
        /// Gives access to the year and company database handlers, the setup flags in
        /// objGlobalSetupData and the effect-saving methods used by Delete.
        /// </summary>
        GlobalDataHolder objGlobal;

        /// <summary>
        /// Starts empty and is never reset. A check that returns true overwrites it, so after a
        /// false from CanDelete it holds the message of the check that stopped the chain.
        /// </summary>
        public string errorMsg = "";

        public DeleteEntryT41(Parameters objParam, GlobalDataHolder objGlobal)
        {
            objParameter = objParam;

            this.objGlobal = objGlobal;
        }

        /// <summary>
        /// Checks run in a fixed order and the first hit returns false, so only that check's
        /// message reaches errorMsg. The later checks, and their database queries, are skipped.
        /// </summary>
        public bool CanDelete()
        {
            if (IsVoucherAudited())
            {
                return false;
            }
            if (IsVoucherFreeze())
            {
                return false;
            }
            if (IsVoucherFreezeGST())
            {
                return false;
            }
            if (IsAccountFreeze())
            {
                return false;
            }
            if (CheckParentVoucher())
            {
                return false;
            }
            return true; ;
        }

        /// <summary>
        /// FIELD14 of the voucher's RKACCT41 row is compared exactly and case-sensitively with "A".
        /// Any other value lets the voucher pass.
        /// </summary>
        public bool IsVoucherAudited()
        {
            string value = objGlobal.dbHandler_Year.GetFieldValue(string.Format("SELECT FIELD14 FROM RKACCT41 WHERE FIELD01 = '{0}' ", objParameter.Actual_Code_of_Imported_Entity)).ConvertToString();
            if (value == "A")
            {
                errorMsg = "Audited Voucher can not be modified or deleted.";
                return true;
            }
            return false;

        }

        /// <summary>
        /// The freeze setting is one RKYRMM value split on "#@#". Part 0 holds "from,to" bounds in
        /// dd/MM/yyyy form, and part 2 is either "ALL" or text that must contain the voucher
        /// prefix. For example, part 2 "SS,PP" freezes a voucher whose code starts with "PP". The
        /// voucher is frozen when its RKACCT41 FIELD02 date lies inside the bounds, both ends
        /// included.
        /// </summary>
        public bool IsVoucherFreeze()
        {
            bool ret = false;
            string Field02 = objGlobal.dbHandler_Year.GetFieldValue(@"SELECT FIELD02 FROM RKYRMM WHERE ALLTRIM(FIELD01) = 'SETUPX' AND ALLTRIM(FIELD03) = 'FR000036'").ConvertToString();
            if (!string.IsNullOrEmpty(Field02))
            {
                // Empty parts are dropped before counting. "a#@##@#ALL" gives only ["a","ALL"], so
                // the length test fails and no freeze applies.
                string[] strFieldsA = Field02.Split(new string[] { "#@#" }, StringSplitOptions.RemoveEmptyEntries);
                if (strFieldsA != null && strFieldsA.Length >= 3)
                {
                    // "ALL" is matched after trimming and upper-casing. The prefix test is a plain
                    // case-sensitive substring search on the untrimmed part.
                    if (strFieldsA[2].Trim().ToUpper() == "ALL" || strFieldsA[2].Contains(objParameter.Actual_Code_of_Imported_Entity.JSubstring(0, 2)))
                    {
                        string[] strFieldsB = strFieldsA[0].Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        if (strFieldsB != null && strFieldsB.Length >= 2)
                        {
                            DateTime vDate = Convert.ToDateTime(objGlobal.dbHandler_Year.GetFieldValue(string.Format("SELECT FIELD02 FROM RKACCT41 WHERE FIELD01 = '{0}' ", objParameter.Actual_Code_of_Imported_Entity)));
                            // Each bound must be non-blank and exactly 10 characters after
                            // trimming. If either one fails, the voucher is not treated as frozen,
                            // whatever its date.
                            if (!string.IsNullOrEmpty(strFieldsB[0].Trim()) &&
                                !string.IsNullOrEmpty(strFieldsB[1].Trim()) &&
                                (strFieldsB[0].Trim().Length == 10 && strFieldsB[1].Trim().Length == 10) && vDate >= StrToDate(strFieldsB[0]) && vDate <= StrToDate(strFieldsB[1]))
                            {
                                errorMsg = "Voucher is in data freeze range so vocuher is not deleted.";
                                ret = true;
                            }
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// The GST freeze range is a single "from,to" RKYRMM value. For vouchers whose FIELD98 is
        /// A1, A2 or A3, the two dates stored in RKACCT53 (T53F02, T53F03) are tested. For any
        /// other voucher, its own FIELD02 date is tested.
        /// </summary>
        public bool IsVoucherFreezeGST()
        {
            bool ret = false;
            string[] vATBT = new string[] { "A1", "A2", "A3" };
            string Field02 = objGlobal.dbHandler_Year.GetFieldValue(@"SELECT FIELD02 FROM RKYRMM WHERE ALLTRIM(FIELD01) == 'GSTDFREEZE' AND ALLTRIM(FIELD03) == 'GST00001'").ConvertToString();
            if (!string.IsNullOrEmpty(Field02))
            {
                string[] strFieldsB = Field02.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                if (strFieldsB != null && strFieldsB.Length >= 2)
                {
                    if (strFieldsB[0].Trim().Length == 10 && strFieldsB[1].Trim().Length == 10)
                    {
                        DateTime dtFrmFrezzDate = StrToDate(strFieldsB[0]);
                        DateTime dtToFrzzDate = StrToDate(strFieldsB[1]);
                        DataTable dtStkTRData = objGlobal.dbHandler_Year.GetDataTable(string.Format("SELECT T53F02, T53F03 FROM RKACCT53 WHERE T53F01 = '{0}' ", objParameter.Actual_Code_of_Imported_Entity));
                        DataTable dtVouData = objGlobal.dbHandler_Year.GetDataTable(string.Format(@"SELECT FIELD02, FIELD98 FROM RKACCT41 WHERE FIELD01 = '{0}' ", objParameter.Actual_Code_of_Imported_Entity));
                        // Both the RKACCT53 row and the RKACCT41 row must exist. A voucher with no
                        // RKACCT53 row is never reported here, even if its own date lies inside
                        // the range.
                        if (dtVouData.Rows.Count > 0 && dtStkTRData.Rows.Count > 0)
                        {
                            DateTime vdate = Convert.ToDateTime(dtVouData.Rows[0]["FIELD02"]);
                            if (vATBT.Contains(dtVouData.Rows[0]["FIELD98"]))
                            {
                                // A null T53F02, or one equal to the fixed date in the comparison,
                                // falls back to the voucher date. The line below treats T53F03 the
                                // same way.
                                DateTime vdateUpdated = dtStkTRData.Rows[0]["T53F02"] != DBNull.Value && Convert.ToDateTime(dtStkTRData.Rows[0]["T53F02"]) != new DateTime(1899, 12, 30) ? Convert.ToDateTime(dtStkTRData.Rows[0]["T53F02"]) : vdate;
                                DateTime vdateDispatch = dtStkTRData.Rows[0]["T53F03"] != DBNull.Value && Convert.ToDateTime(dtStkTRData.Rows[0]["T53F03"]) != new DateTime(1899, 12, 30) ? Convert.ToDateTime(dtStkTRData.Rows[0]["T53F03"]) : vdate;

                                // The two tests are independent. If either date falls inside the
                                // inclusive range, the voucher is frozen, and both tests write the
                                // same message.
                                if (vdateUpdated >= dtFrmFrezzDate && vdateUpdated <= dtToFrzzDate)
                                {
                                    errorMsg = "Voucher is in GST data freeze range;cannot Add,Modify or Delete";
                                    ret = true;
                                }

                                if (vdateDispatch >= dtFrmFrezzDate && vdateDispatch <= dtToFrzzDate)
                                {
                                    errorMsg = "Voucher is in GST data freeze range;cannot Add,Modify or Delete";
                                    ret = true;

                                }
                            }
                            else
                            {
                                if (vdate >= dtFrmFrezzDate && vdate <= dtToFrzzDate)
                                {
                                    errorMsg = "Voucher is in GST data freeze range;cannot Add,Modify or Delete";
                                    ret = true;
                                }
                            }
                        }
                    }
                }
            }

            return ret;


        }

        /// <summary>
        /// Collects the account codes (FIELD03) from the voucher's RKACCT01 rows into a quoted IN
        /// list. Accounts X1 and Y2 give "'X1','Y2'". It then loads those accounts from RKACCM01
        /// and reports the voucher if any matched account has M01F03 equal to "A".
        /// </summary>
        public bool IsAccountFreeze()
        {
            bool ret = false;

            string vAccCodes = "";
            DataTable dtT01Data = objGlobal.dbHandler_Year.GetDataTable(string.Format("SELECT FIELD03 FROM RKACCT01 WHERE FIELD01 = '{0}' ", objParameter.Actual_Code_of_Imported_Entity));
            if (dtT01Data != null && dtT01Data.Rows.Count > 0)
            {
                // Field<string> reads each FIELD03 as a string before quoting, so a code that
                // contains a quote character would break the IN list.
                vAccCodes = string.Join(",", dtT01Data.AsEnumerable().Select(r => "'" + r.Field<string>("FIELD03").ConvertToString() + "'"));
                DataTable dtM01Data = objGlobal.dbHandler_Year.GetDataTable(string.Format("SELECT FIELD01, M01F03 FROM RKACCM01 WHERE FIELD01 IN ({0}) ", vAccCodes));
                if (dtM01Data != null && dtM01Data.Rows.Count > 0)
                {
                    foreach (DataRow t01Rows in dtT01Data.Rows)
                    {
                        // Stops at the first line whose account is marked "A". Accounts missing
                        // from RKACCM01 count as not audited.
                        if (dtM01Data.AsEnumerable().FirstOrDefault(M1 => M1["FIELD01"].ConvertToString() == t01Rows["FIELD03"].ConvertToString() && M1["M01F03"].ConvertToString() == "A") != null)
                        {
                            errorMsg = "Audited account is present in voucher, so cant Delete Voucher";
                            ret = true;
                            break;
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Reports the voucher when the upper-cased FIELD70 of its RKACCT41 row is one of the
        /// single letters listed.
        /// </summary>
        public bool CheckExtVou()
        {
            bool ret = false;
            string[] StrArray = new string[] { "I", "S", "J", "V", "R", "C", "D", "P", "B", "G", "X", "U" };

            if (StrArray.Contains(objGlobal.dbHandler_Year.GetFieldValue("SELECT FIELD70 FROM RKACCT41 WHERE FIELD01 == '" + objParameter.Actual_Code_of_Imported_Entity + "'").ConvertToString().ToUpper()))
            {
                errorMsg = "Voucher is created by another module;Cannot delete from here";
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Applies only to the OS, OP, HS, HP, QS and QP prefixes; every other voucher returns
        /// false. It blocks deletion when any detail line has FIELD19 "N", or when another RKACCT02
        /// row refers to one of this voucher's lines by the key FIELD01+FIELD09.
        /// </summary>
        public bool CheckParentVoucher()
        {
            bool ret = false;
            string vouCode = objParameter.Actual_Code_of_Imported_Entity.JSubstring(0, 2);
            bool isSale = vouCode == "HS" || vouCode == "HP";
            bool isQuotationToSale = vouCode == "QS" || vouCode == "QP";
            if (new string[] { "OS", "OP", "HP", "HS", "QS", "QP" }.Contains(vouCode))
            {
                DataTable dtAcct02 = objGlobal.dbHandler_Year.GetDataTable("SELECT * FROM RKACCT02 WHERE FIELD01 == '" + objParameter.Actual_Code_of_Imported_Entity + "'");
                // The "N" test runs first. If it fires, the per-line reference searches below are
                // skipped.
                if (dtAcct02.AsEnumerable().FirstOrDefault(Row => Row["FIELD19"].ConvertToString() == "N") != null)
                {
                    errorMsg = "Bill/Challan/Order prepared for this Quotation Cannot Delete Entry";
                    ret = true;
                }
                else
                {
                    foreach (DataRow row in dtAcct02.Rows)
                    {
                        // This line's identity is its voucher code followed by its FIELD09. A
                        // voucher "QS..." with line "0001" gives "QS...0001".
                        string key = row["FIELD01"].ConvertToString() + row["FIELD09"].ConvertToString();
                        if (isQuotationToSale)
                        {
                            // QS and QP lines are found through another row's FIELD40 holding the
                            // key.
                            if (objGlobal.dbHandler_Year.RecordExist("SELECT COUNT(FIELD01) FROM RKACCT02 WHERE FIELD40='" + key + "'"))
                            {
                                errorMsg = "Bill/Challan/Order prepared for this Quotation Cannot Delete Entry";
                                ret = true;
                                break;
                            }
                        }
                        else
                        {
                            if (isSale)
                            {
                                // HS and HP lines match only when another row's FIELD13 followed
                                // by that row's own FIELD09 forms the same key.
                                if (objGlobal.dbHandler_Year.RecordExist("SELECT COUNT(FIELD01) FROM RKACCT02 WHERE FIELD13+FIELD09='" + key + "'"))
                                {
                                    errorMsg = "Bill prepared for this entry,Can't delete entry";
                                    ret = true;
                                    break;
                                }
                            }
                            else
                            {
                                // Only OS and OP reach this branch, and they are matched through
                                // another row's FIELD14.
                                if (objGlobal.dbHandler_Year.RecordExist("SELECT COUNT(FIELD01) FROM RKACCT02 WHERE FIELD14='" + key + "'"))
                                {
                                    errorMsg = "Bill or Challan Prepared for this Order,Can't delete entry";
                                    ret = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Parses strictly as day/month/year in the invariant culture and throws FormatException on
        /// any other shape. The freeze checks test for 10 characters first, but they pass the
        /// untrimmed text here.
        /// </summary>
        private DateTime StrToDate(string StrDate)
        {
            return DateTime.ParseExact(StrDate, "dd/MM/yyyy", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Deletes the RKACCT12 rows whose first 12 characters of T12FLD06 equal the voucher code.
        /// </summary>
        private void UpdateT12(string vouType)
        {
            objGlobal.dbHandler_Year.ExecQuery("DELETE FROM RKACCT12 WHERE SUBSTR(T12FLD06,1,12) == '" + objParameter.Actual_Code_of_Imported_Entity + "'");
            // For the PP prefix, it also deletes the rows linked through T12FLD04, except those
            // whose T12FLD05 is CHP or BP. Each of those deletes matches the full T12FLD04 value,
            // so it removes every row that shares it.
            if (vouType == "PP")
            {
                DataTable dtAcct12 = objGlobal.dbHandler_Year.GetDataTable("SELECT * FROM RKACCT12 WHERE SUBSTR(T12FLD04,1,12) == '" + objParameter.Actual_Code_of_Imported_Entity + "'");
                foreach (DataRow row in dtAcct12.Rows)
                {
                    if (!(row["T12FLD05"].ConvertToString() == "CHP" || row["T12FLD05"].ConvertToString() == "BP"))
                        objGlobal.dbHandler_Year.ExecQuery("DELETE FROM RKACCT12 WHERE T12FLD04 == '" + row["T12FLD04"].ConvertToString() + "'");
                }
            }
        }

        /// <summary>
        /// Removes RKYRIMG rows by code prefix. For RKACCT01 and RKACCT02 the prefix is each line's
        /// FIELD01+FIELD09, matched on FIELD03. For other tables the prefix is the voucher code,
        /// matched on FIELD04 when lSelfCode is set and on FIELD03 otherwise.
        /// </summary>
        private void Del_ImgUFld(string VouCode, string ForTable, bool lSelfCode = false)
        {
            // This is a substring test on the joined name list, so RKACCT41 takes the else branch.
            if ("RKACCT01,RKACCT02".Contains(ForTable))
            {
                DataTable M1Data = objGlobal.dbHandler_Year.GetDataTable("SELECT FIELD01, FIELD09 FROM '" + ForTable + "' WHERE FIELD01 ='" + VouCode + "'");
                foreach (DataRow dataRow in M1Data.Rows)
                {
                    objGlobal.dbHandler_Year.ExecQuery(string.Format("DELETE FROM RKYRIMG WHERE FIELD03 LIKE '" + dataRow["FIELD01"].ConvertToString() + dataRow["FIELD09"].ConvertToString() + "%'"));
                }
            }
            else
            {
                string vField = lSelfCode ? "FIELD04" : "FIELD03";
                objGlobal.dbHandler_Year.ExecQuery(string.Format("DELETE FROM RKYRIMG WHERE " + vField + " LIKE '" + VouCode + "%'"));
            }

        }

        /// <summary>
        /// Returns false only when validation is requested and a check fires; then nothing has been
        /// changed. With checkValidation false, deletion goes ahead without any checks. Otherwise
        /// it returns true, and failures surface only as exceptions from the handlers.
        /// </summary>
        public bool Delete(bool checkValidation = true)
        {
            if (checkValidation)
            {
                if (!CanDelete())
                {
                    return false;
                }
            }
            // The M01 and M21 effects are reversed while all of the voucher's rows still exist.
            objGlobal.SaveM01Effect(Action.D, objParameter.Actual_Code_of_Imported_Entity);
            objGlobal.SaveM21Effect(Action.D, objParameter.Actual_Code_of_Imported_Entity);
            // Each optional block below builds its own VouBase with the same arguments. Child
            // voucher data is cleared unconditionally.
            VouBase vouBase = new VouBase(objParameter.Actual_Code_of_Imported_Entity, objParameter.Action.ToString(), objParameter.SubVoucherType, objGlobal, objParameter);
            vouBase.DeleteChildVouData();
            if (objGlobal.objGlobalSetupData._BATCHSTOC || objGlobal.objGlobalSetupData._LOCATIONW)
            {
                VouBase vouBase1 = new VouBase(objParameter.Actual_Code_of_Imported_Entity, objParameter.Action.ToString(), objParameter.SubVoucherType, objGlobal, objParameter);
                vouBase1.DeleteT11Effect();
            }
            if (objGlobal.objGlobalSetupData._BILLTOBIL)
            {
                VouBase vouBase1 = new VouBase(objParameter.Actual_Code_of_Imported_Entity, objParameter.Action.ToString(), objParameter.SubVoucherType, objGlobal, objParameter);
                vouBase1.DeleteB2BData();
            }
            if (objGlobal.objGlobalSetupData._TDS || objGlobal.objGlobalSetupData._TCS || objGlobal.objGlobalSetupData._TCS206C1H)
            {
                VouBase vouBase1 = new VouBase(objParameter.Actual_Code_of_Imported_Entity, objParameter.Action.ToString(), objParameter.SubVoucherType, objGlobal, objParameter);
                vouBase1.DeleteTdsData();
            }
            if (objGlobal.objGlobalSetupData._SRNOSTOCK)
            {
                VouBase vouBase1 = new VouBase(objParameter.Actual_Code_of_Imported_Entity, objParameter.Action.ToString(), objParameter.SubVoucherType, objGlobal, objParameter);
                vouBase1.DeleteSerialNoWiseStock();
            }
            if (objGlobal.objGlobalSetupData._COSTCENT)
            {
                VouBase vouBase1 = new VouBase(objParameter.Actual_Code_of_Imported_Entity, objParameter.Action.ToString(), objParameter.SubVoucherType, objGlobal, objParameter);
                vouBase1.DeleteCostCenterData();
            }
            if (objGlobal.objGlobalSetupData._SHACCREQ)
            {
                VouBase vouBase1 = new VouBase(objParameter.Actual_Code_of_Imported_Entity, objParameter.Action.ToString(), objParameter.SubVoucherType, objGlobal, objParameter);
                vouBase1.DeleteRKACCT04Data();
                // For sub type V4, each line with FIELD05 "D" clears FIELD14 on the source row
                // named by its own FIELD14. If no row matches FIELD01+FIELD09, the key is tried
                // against FIELD01 + DTOS(FIELD02), the xBase date-to-yyyymmdd form.
                if (objParameter.SubVoucherType == "V4")
                {
                    DataTable dtAcct02 = objGlobal.dbHandler_Year.GetDataTable(string.Format("SELECT * FROM RKACCT02 WHERE FIELD01 = '{0}'", objParameter.Actual_Code_of_Imported_Entity));
                    foreach (DataRow row in dtAcct02.Rows)
                    {
                        string orgCode = row["FIELD05"].ConvertToString();
                        string orgKey = row["FIELD14"].ConvertToString();
                        if (orgCode == "D")
                        {
                            if (objGlobal.dbHandler_Year.GetRecordCount(string.Format("SELECT COUNT(*) FROM RKACCT02 WHERE FIELD01 + FIELD09 = '{0}'", orgKey)) > 0)
                            {
                                objGlobal.dbHandler_Year.ExecQuery(string.Format("UPDATE RKACCT02 SET FIELD14 = '' WHERE FIELD01 + FIELD09 = '{0}' ", orgKey));
                            }
                            else
                            {
                                DateTime tempDate = Convert.ToDateTime(row["USHDATE"]);
                                tempDate.ToString("yyyy,MM,dd");
                                objGlobal.dbHandler_Year.ExecQuery(string.Format("UPDATE RKACCT02 SET FIELD14 = '' WHERE FIELD01 + DTOS(FIELD02) = '{0}' ", orgKey));
                            }
                        }
                    }
                }
            }
            // Substring test on "HS,HP" with the two-character prefix. HS and HP vouchers also
            // lose their RKACCT62 rows.
            if ("HS,HP".Contains(objParameter.Actual_Code_of_Imported_Entity.JSubstring(0, 2)))
            {
                objGlobal.dbHandler_Year.Delete("RKACCT62", "T62F01", objParameter.Actual_Code_of_Imported_Entity);
            }
            UpdateT12(objParameter.Actual_Code_of_Imported_Entity.JSubstring(0, 2));
            objGlobal.dbHandler_Year.Delete("RKACCT01", "FIELD01", objParameter.Actual_Code_of_Imported_Entity);
            // RKACCT42 rows are tagged by source table in T42FLD02. Here "T01" plus the first 12
            // characters of T42FLD01 must equal the tag followed by the code. The T02 and T41
            // deletes further down follow the same pattern.
            objGlobal.dbHandler_Year.ExecQuery("DELETE FROM RKACCT42 WHERE T42FLD02 + SUBSTR(T42FLD01,1,12) == 'T01" + objParameter.Actual_Code_of_Imported_Entity + "'");
            objGlobal.dbHandler_Year.Delete("RKACCT40", "T40F01", objParameter.Actual_Code_of_Imported_Entity);

            if (objGlobal.objGlobalSetupData._JWIN || objGlobal.objGlobalSetupData._JWOUT)
            {
                // Job-work reversal applies only to the VG, VC and VB prefixes. Each of their
                // detail lines gives back its quantities to the line it was drawn from.
                if (objParameter.Actual_Code_of_Imported_Entity.JSubstring(0, 2) == "VG" || objParameter.Actual_Code_of_Imported_Entity.JSubstring(0, 2) == "VC" || objParameter.Actual_Code_of_Imported_Entity.JSubstring(0, 2) == "VB")
                {
                    foreach (DataRow row in objGlobal.dbHandler_Year.GetDataTable(string.Format("SELECT FIELD05,FIELD40,FIELD06,FIELD13,FIELD14,FIELD21 FROM RKACCT02 WHERE FIELD01 = '{0}'", objParameter.Actual_Code_of_Imported_Entity)).Rows)
                    {
                        string vKey = "";
                        bool vClrImg = false;
                        string vFld = "";
                        decimal vQty = row["FIELD06"].ConvertToDecimal();
                        decimal vJWQty = row["FIELD21"].ConvertToDecimal();
                        string vOrgCode = row["FIELD05"].ConvertToString();
                        string vFilter = "";
                        // Choosing the linked key: VB lines with FIELD05 "C" use FIELD40 and the
                        // JWORD filter. VC lines use FIELD13 with JWVB, and clear that FIELD13
                        // afterwards. All other lines use FIELD14 with JWVB.
                        if (objParameter.Actual_Code_of_Imported_Entity.JSubstring(0, 2) == "VB" && vOrgCode == "C")
                        {
                            vKey = row["FIELD40"].ConvertToString();
                            vFilter = "JWORD";
                        }
                        else if (objParameter.Actual_Code_of_Imported_Entity.JSubstring(0, 2) == "VC")
                        {
                            vKey = row["FIELD13"].ConvertToString();
                            vFilter = "JWVB";
                            vClrImg = true;
                            vFld = "FIELD13";
                        }
                        else
                        {
                            vKey = row["FIELD14"].ConvertToString();
                            vFilter = "JWVB";
                        }
                        // Subtracts this line's quantities from the linked row. A linked FIELD50
                        // of 10 minus a FIELD06 of 4 leaves 6. FIELD51 becomes "C" when FIELD50
                        // equals FIELD06 and "P" otherwise.
                        objGlobal.ExecuteQuery("RKACCT02", string.Format(@"UPDATE RKACCT02
                                                                    SET FIELD50  = FIELD50 - {0},
                                                                        FIELD52  = FIELD52 - {1},
                                                                        FIELD51  = IIF(FIELD50 = FIELD06, 'C' ,'P')
                                                                  WHERE FIELD01 + FIELD09 = '{2}' ", vQty, vJWQty, vKey));

                        if (vClrImg)
                        {
                            objGlobal.ExecuteQuery("RKACCT02", string.Format("UPDATE RKACCT02 SET {0} = '' WHERE FIELD01 + FIELD09 = '{1}' ", vFld, vKey));
                        }

                        // Each processed line also adds one RKACCZ01 record naming the RKACCT02
                        // key and filter. Its ZM01F02 repeats the new unique id.
                        ZoomingHandler objzh = new ZoomingHandler(objGlobal, null);
                        RKACCZ01 objRzoom = new RKACCZ01();
                        objRzoom.ZM01F01 = objzh.GetUniqueid("RKACCZ01");
                        objRzoom.ZM01F02 = objRzoom.ZM01F01;
                        objRzoom.ZM01F03 = "YR.RKACCT02";
                        objRzoom.ZM01F04 = vKey;
                        objRzoom.ZM01F05 = vFilter;
                        objRzoom.ZM01F06 = "E";
                        objRzoom.ZM01F07 = objGlobal.objGlobalSetupData.YearNo;
                        objRzoom.ZM01F08 = "";
                        objRzoom.ZM01F09 = "";
                        objRzoom.ZM01F10 = false;
                        objRzoom.ZM01F11 = false;
                        objRzoom.ZM01F12 = 0;
                        objRzoom.ZM01F13 = DateTime.Now;
                        objRzoom.ZM01F14 = 0;
                        objzh.AddZoomingRecord(objRzoom, "");
                    }
                }

                // Job-work data in RKACCT04 and RKACCT45 is cleared even for prefixes that skipped
                // the loop above.
                objGlobal.dbHandler_Year.ExecQuery("DELETE FROM RKACCT04 WHERE SUBSTR(FIELD01,1,12) == '" + objParameter.Actual_Code_of_Imported_Entity + "'");

                VouBase vouBase1 = new VouBase(objParameter.Actual_Code_of_Imported_Entity, objParameter.Action.ToString(), objParameter.SubVoucherType, objGlobal, objParameter);
                vouBase1.Delete_RKACCT45_Data();
            }

            if (objGlobal.objGlobalSetupData._EMBROIDE)
            {
                if (objParameter.Actual_Code_of_Imported_Entity.JSubstring(0, 2) == "VF" || objParameter.Actual_Code_of_Imported_Entity.JSubstring(0, 2) == "VB")
                {
                    foreach (DataRow row in objGlobal.dbHandler_Year.GetDataTable(string.Format("SELECT FIELD06,FIELD13,FIELD14,FIELD98,FIELD99 FROM RKACCT02 WHERE FIELD01 = '{0}'", objParameter.Actual_Code_of_Imported_Entity)).Rows)
                    {
                        string vKey = "";
                        string vQWB = row["FIELD98"].ConvertToString();
                        string vJWB = row["FIELD99"].ConvertToString();
                        decimal vQty = row["FIELD06"].ConvertToDecimal();
                        // VF lines reduce FIELD50 on the row named by FIELD13 and clear that row's
                        // FIELD13. VB lines with FIELD98 "E5" reduce the row named by FIELD14.
                        if (vJWB == "VF")
                        {
                            vKey = row["FIELD13"].ConvertToString();
                            {
                                objGlobal.ExecuteQuery("RKACCT02", string.Format(@"UPDATE RKACCT02
                                                                    SET FIELD50 = FIELD50 - {0},
                                                                        FIELD51 = IIF(FIELD50 = FIELD06, 'C' ,'P'),
                                                                        FIELD13 = ''
                                                                  WHERE FIELD01 + FIELD09 = '{1}' ", vQty, vKey));
                            }
                        }
                        else
                        {
                            if (vQWB == "E5" && vJWB == "VB")
                            {
                                vKey = row["FIELD14"].ConvertToString();
                                objGlobal.ExecuteQuery("RKACCT02", string.Format(@"UPDATE RKACCT02
                                                                    SET FIELD50 = FIELD50 - {0},
                                                                        FIELD51 = IIF(FIELD50 = FIELD06, 'C' ,'P')
                                                                  WHERE FIELD01 + FIELD09 = '{1}' ", vQty, vKey));
                            }
                        }

                        // The record is written even when neither branch above set a key, in which
                        // case ZM01F04 is empty.
                        ZoomingHandler objzh = new ZoomingHandler(objGlobal, null);
                        RKACCZ01 objRzoom = new RKACCZ01();
                        objRzoom.ZM01F01 = objzh.GetUniqueid("RKACCZ01");
                        objRzoom.ZM01F02 = objRzoom.ZM01F01;
                        objRzoom.ZM01F03 = "YR.RKACCT02";
                        objRzoom.ZM01F04 = vKey;
                        objRzoom.ZM01F05 = "JWVB";
                        objRzoom.ZM01F06 = "E";
                        objRzoom.ZM01F07 = objGlobal.objGlobalSetupData.YearNo;
                        objRzoom.ZM01F08 = "";
                        objRzoom.ZM01F09 = "";
                        objRzoom.ZM01F10 = false;
                        objRzoom.ZM01F11 = false;
                        objRzoom.ZM01F12 = 0;
                        objRzoom.ZM01F13 = DateTime.Now;
                        objRzoom.ZM01F14 = 0;
                        objzh.AddZoomingRecord(objRzoom, "");
                    }
                }
                // With the job-work flags also on, Delete_RKACCT45_Data runs a second time here.
                VouBase vouBase1 = new VouBase(objParameter.Actual_Code_of_Imported_Entity, objParameter.Action.ToString(), objParameter.SubVoucherType, objGlobal, objParameter);
                vouBase1.Delete_RKACCT45_Data();
            }
            // In this yard setup, for sub type TZ, each line's related row named in EXUK0009 has
            // its FIELD51 changed from "S" to "C". Any other status is left as it is.
            if (objGlobal.objGlobalSetupData._LMYARD && objGlobal.objGlobalSetupData._SELBTYPE == "A" && objParameter.SubVoucherType == "TZ")
            {
                foreach (DataRow row in objGlobal.dbHandler_Year.GetDataTable(string.Format("SELECT * FROM RKACCT02 WHERE FIELD01 = '{0}' ", objParameter.Actual_Code_of_Imported_Entity)).Rows)
                {
                    string vRelCode = row["EXUK0009"].ConvertToString();
                    if (!string.IsNullOrWhiteSpace(vRelCode))
                    {
                        objGlobal.ExecuteQuery("RKACCT02", string.Format("UPDATE RKACCT02 SET FIELD51  = IIF(FIELD51 == 'S','C',FIELD51) WHERE FIELD01 + FIELD09 = '{0}' ", vRelCode));
                    }
                }
            }

            // For textile sub type T5, lines whose FIELD14 points to a PP, VB or IN voucher have
            // their roll names removed from that voucher's comma list in RKACCT51 PUE008.
            if (objGlobal.objGlobalSetupData._TEXTILE && objParameter.SubVoucherType == "T5")
            {
                foreach (DataRow row in objGlobal.dbHandler_Year.GetDataTable(string.Format("SELECT * FROM RKACCT02 WHERE FIELD01 = '{0}' ", objParameter.Actual_Code_of_Imported_Entity)).Rows)
                {
                    string relvou = row["FIELD14"].ConvertToString();
                    string vouCode = relvou.JSubstring(0, 2);
                    if (!string.IsNullOrWhiteSpace(relvou))
                    {
                        if (vouCode == "PP" || vouCode == "VB" || vouCode == "IN")
                        {
                            string vPackingCholan = objParameter.Actual_Code_of_Imported_Entity + Convert.ToString(row["FIELD09"]);
                            string qVPackCholN = objGlobal.dbHandler_Year.GetFieldValue(string.Format("SELECT T51F02C FROM RKACCT51 WHERE T51F01 + T51F09 = '{0}' AND T51F00 = 'A'", vPackingCholan)).ConvertToString();
                            string vPPE008 = objGlobal.dbHandler_Year.GetFieldValue(string.Format("SELECT PUE008 FROM RKACCT51 WHERE T51F01 + T51F09 = '{0}' AND T51F00 = 'A'", relvou)).ConvertToString();
                            // T51F02C is split into rolls on "~R~", and each roll into parts on
                            // "~C~"; the name removed is part 1.
                            string[] vPackRoll = qVPackCholN.Split(new string[] { "~R~" }, StringSplitOptions.RemoveEmptyEntries);
                            if (vPackRoll != null && vPackRoll.Length != 0)
                            {
                                foreach (string vRollC in vPackRoll)
                                {
                                    string[] vRollCN = vRollC.Split(new string[] { "~C~" }, StringSplitOptions.RemoveEmptyEntries);
                                    if (vRollCN != null && vRollCN.Length > 1)
                                    {
                                        string vcpNameCombi = vRollCN[1];
                                        if (vPPE008.Contains(vcpNameCombi))
                                        {
                                            // Trace: with PUE008 "A,B,C" and rolls named A then B,
                                            // "A,B,C" becomes ",B,C". Removing B gives ",,C",
                                            // which collapses to ",C", and that value is stored.
                                            vPPE008 = vPPE008.Replace(vcpNameCombi, "");
                                            vPPE008 = vPPE008.Replace(",,", ",");
                                        }
                                    }
                                }
                                vPPE008 = vPPE008.Replace(",,", ",");
                                // A list that is left with only commas is stored as an empty
                                // string.
                                if (string.IsNullOrWhiteSpace(vPPE008.Trim(',')))
                                {
                                    vPPE008 = "";
                                }
                                objGlobal.dbHandler_Year.ExecQuery(string.Format("UPDATE RKACCT51 SET PUE008 = '{0}' WHERE T51F01 + T51F09 = '{1}' ", vPPE008, relvou));
                            }
                        }
                    }
                }
            }

            // Detail rows are deleted only now, because the job-work, embroidery, yard and textile
            // loops above all read them.
            objGlobal.dbHandler_Year.Delete("RKACCT02", "FIELD01", objParameter.Actual_Code_of_Imported_Entity);
            objGlobal.dbHandler_Year.ExecQuery("DELETE FROM RKACCT42 WHERE T42FLD02 + SUBSTR(T42FLD01,1,12) == 'T02" + objParameter.Actual_Code_of_Imported_Entity + "'");
            objGlobal.dbHandler_Year.Delete("RKACCT51", "T51F01", objParameter.Actual_Code_of_Imported_Entity);
            objGlobal.dbHandler_Year.ExecQuery("DELETE FROM RKACCT42 WHERE T42FLD02 + T42FLD01 == 'T41" + objParameter.Actual_Code_of_Imported_Entity + "'");
            objGlobal.dbHandler_Year.Delete("RKACCT41", "FIELD01", objParameter.Actual_Code_of_Imported_Entity);
            objGlobal.dbHandler_Year.Delete("RKACCT60", "T60F01", objParameter.Actual_Code_of_Imported_Entity);
            // RKACCT61 and RKACCT63 are touched only when their DBF file exists in the year
            // folder.
            if (File.Exists(Path.Combine(objGlobal.YearFilePath, "RKACCT61.DBF")))
            { objGlobal.dbHandler_Year.Delete("RKACCT61", "T61F01", objParameter.Actual_Code_of_Imported_Entity); }

            if (File.Exists(Path.Combine(objGlobal.YearFilePath, "RKACCT63.DBF")))
            { objGlobal.dbHandler_Year.Delete("RKACCT63", "T63F01", objParameter.Actual_Code_of_Imported_Entity); }


            objGlobal.dbHandler_Year.Delete("RKACCT14", "T14F01", objParameter.Actual_Code_of_Imported_Entity);
            objGlobal.dbHandler_Year.Delete("RKACCT51", "T51F01", objParameter.Actual_Code_of_Imported_Entity);
            // The GST tables are cleared only when the GST setup flag is on.
            if (objGlobal.objGlobalSetupData._LGST)
            {
                objGlobal.dbHandler_Year.Delete("RKACCT52", "T52F01", objParameter.Actual_Code_of_Imported_Entity);
                objGlobal.dbHandler_Year.Delete("RKACCT53", "T53F01", objParameter.Actual_Code_of_Imported_Entity);
                objGlobal.dbHandler_Year.Delete("RKACCT55", "T55F01", objParameter.Actual_Code_of_Imported_Entity);
                objGlobal.dbHandler_Year.Delete("RKACCT56", "T56F01", objParameter.Actual_Code_of_Imported_Entity);
                objGlobal.dbHandler_Year.Delete("RKACCT57", "T57F01", objParameter.Actual_Code_of_Imported_Entity);
                objGlobal.dbHandler_Year.Delete("RKACCT58", "T58F01", objParameter.Actual_Code_of_Imported_Entity);
                objGlobal.dbHandler_Year.Delete("RKACCT59", "T59F01", objParameter.Actual_Code_of_Imported_Entity);
            }
            objGlobal.dbHandler_Year.Delete("RKACCT46", "T46F01", objParameter.Actual_Code_of_Imported_Entity);
            objGlobal.dbHandler_Year.Delete("RKACCT49", "T49F01", objParameter.Actual_Code_of_Imported_Entity);
            objGlobal.dbHandler_Year.Delete("RKACCT08", "FIELD01", objParameter.Actual_Code_of_Imported_Entity);
            if (objGlobal.objGlobalSetupData._USERFIELD)
            {
                Del_ImgUFld(objParameter.Actual_Code_of_Imported_Entity, "RKACCT01");
                Del_ImgUFld(objParameter.Actual_Code_of_Imported_Entity, "RKACCT02");
                Del_ImgUFld(objParameter.Actual_Code_of_Imported_Entity, "RKACCT41");
            }

            // The last step runs against the company database rather than the year database,
            // removing the voucher's RKACCGID entry by FIELD02.
            objGlobal.dbHandler_Company.Delete("RKACCGID", "FIELD02", objParameter.Actual_Code_of_Imported_Entity);
            return true;
        }
    }
}
