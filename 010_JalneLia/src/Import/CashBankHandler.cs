/*
 * Turns one imported cash or bank voucher into rows on a VouBase and stores it, for add, edit and
 * delete actions. Save copies the header dictionary into a T41 row, fills a blank voucher number,
 * and builds one T01 row per account through SetT01Entry. It then calls VouBase's audit, removal,
 * validation and save steps in a fixed order. MB1Process shifts the stored T01 amounts in
 * RKACAMB1: backwards before an edit or delete, forwards after the save.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JalneLia.Import
{
    public class CashBankHandler : Class.IVouHandler
    {   
        private DbHandler _dbh;
        private JalneLia.Class.SyncConfig _sConfig;
        private msyncMain _objMSync;
        /// <summary>
        /// prefix and sufix are filled by reference only when GetVouNo runs, and they keep their
        /// values between Save calls. UpdateLastInsertedId receives whatever they hold.
        /// </summary>
        private int sufix;
        private string vouType = "";
        private string prefix = "";
        public CashBankHandler(DbHandler dbH, JalneLia.Class.SyncConfig sConfig,JalneLia.msyncMain objMSync)
        {
            _dbh = dbH;
            _sConfig = sConfig;
            this._objMSync = objMSync;
        }
        /// <summary>
        /// Returns without writing when an edit or delete targets an audited voucher, or when
        /// either header account is audited. A delete ends once the old voucher is removed; an edit
        /// removes it and then saves the new version.
        /// </summary>
        public void Save(VoucherData vd)
        {
            
            vouType = vd.RKACCT41["FIELD99"].ConverttoString();
            Import.VouBase objVouBase = new Import.VouBase(_dbh, _sConfig, vouType, vd, this._objMSync);
            DataRow drT41;

            drT41 = objVouBase.T41.NewRow();
            // Every key in RKACCT41 must name a T41 column, since the DataRow indexer throws for
            // an unknown one. The assignments after the loop then override single fields.
            foreach (string key in vd.RKACCT41.Keys)
            {
                drT41[key] = vd.RKACCT41[key];
            }
            // FIELD98 repeats the type. FIELD07 repeats FIELD06, the value SetT01Entry posts as
            // each ledger row's amount.
            drT41["FIELD98"] = vd.RKACCT41["FIELD99"];
            drT41["FIELD06"] = vd.RKACCT41["FIELD06"];
            drT41["FIELD07"] = vd.RKACCT41["FIELD06"];
            // The default applies only when T41 has the column; a DBNull value also counts as
            // blank, because its ToString is empty.
            if (objVouBase.T41.Columns.Contains("FIELD17") && drT41["FIELD17"].ToString() == "")
            {
                drT41["FIELD17"] = "U0000000";
            }
            if (vouType.ConverttoString().SearchIn("BP,BR,BC"))
            {
                drT41["FIELD10"] = vd.RKACCT41["FIELD10"];
                drT41["FIELD11"] = vd.RKACCT41["FIELD11"];
            }
            else if (vouType == "CR")
            {
                // CR numbers are right-aligned: "123" becomes five spaces plus "123" in FIELD12
                // (width 8), and seven spaces plus "123" in T41FVNO (width 10).
                drT41["FIELD12"] = vd.RKACCT41["FIELD12"].ConverttoString().PadLeft(8, ' ');
                drT41["T41FVNO"] = vd.RKACCT41["FIELD12"].ConverttoString().PadLeft(10, ' ');
            }

            // A blank number is generated only when one of the two setup flags is on; both
            // branches do the same thing. With both flags off, FIELD12 stays blank.
            if (vd.RKACCT41["FIELD12"].ConverttoString().Trim() == "")
            {
                if (_sConfig._mSetup._SP000040)
                {
                    string vouNo = objVouBase.GetVouNo(Convert.ToString(vd.RKACCT41["FIELD99"]), ref prefix, ref sufix, objVouBase.GetVoucherSeries());
                    drT41["FIELD12"] = vouNo;
                    // The counter is right-aligned to width 6 when MiracleVersionNo is "9.5", else
                    // to width 5. For example, prefix "P" with sufix 42 gives "P", four spaces and
                    // "42", or "P", three spaces and "42".
                    drT41["T41FVNO"] = (prefix + sufix.ToString().PadLeft(_sConfig.MiracleVersionNo == "9.5" ? 6 : 5, ' '));
                }
                else if (_sConfig._mSetup._SP000027)
                {
                    string vouNo = objVouBase.GetVouNo(Convert.ToString(vd.RKACCT41["FIELD99"]), ref prefix, ref sufix, objVouBase.GetVoucherSeries());
                    drT41["FIELD12"] = vouNo;
                    drT41["T41FVNO"] = (prefix + sufix.ToString().PadLeft(_sConfig.MiracleVersionNo == "9.5" ? 6 : 5, ' '));
                }
            }
            // Only adds get a new T41F83 sequence, computed from the FIELD02 date;
            // Convert.ToDateTime throws if that field holds no date.
            if (vd.OPR == ActionType.A.ToString())
            {
                drT41["T41F83"] = objVouBase.GetVouSequence(Convert.ToDateTime(drT41["FIELD02"]), "Rkacct41", "t41f83");
                if (vd.RKACCT41["FIELD12"].ConverttoString().Trim() == "")
                {
                    // The generated number is written back into the caller's dictionary, so vd
                    // shows it after Save returns.
                    vd.RKACCT41["FIELD12"] = drT41["FIELD12"];
                }
            }
            objVouBase.T41.Rows.Add(drT41);
            DataRow drT40 = objVouBase.T40.NewRow();
            drT40["T40F02"] = vd.RKACCT40.ConverttoString();

            objVouBase.T40.Rows.Add(drT40);
            // The FIELD05 account is handled before FIELD04. When it is found in RKACCM01, its row
            // is therefore the first T01 row, the one whose FIELD01 MB1Process reads.
            List<string> lstRKAC = new List<string>();
            lstRKAC.Add(vd.RKACCT41["FIELD05"].ConverttoString());
            lstRKAC.Add(vd.RKACCT41["FIELD04"].ConverttoString());
            foreach (string item in lstRKAC)
            {
                SetT01Entry(vd, objVouBase, vouType, item);
            }
            string reflectValue = "";
            // When Z01 exists, one row keyed by a random number is queued, and the same key goes
            // to each AddZ01AccountEffect call. Otherwise an empty key is passed.
            if (objVouBase.Z01 != null)
            {
                DataRow dr = objVouBase.Z01.NewRow();
                string randKey = objVouBase.GenRandomNo();
                reflectValue = randKey;
                dr["ZM01F01"] = randKey; dr["ZM01F02"] = randKey;
                dr["ZM01F06"] = vd.OPR; dr["ZM01F08"] = vd.RKACCT41["FIELD99"];
                objVouBase.Z01.Rows.Add(dr);
            }
            DataRow drT49 = objVouBase.T49.NewRow();
            drT49["T49F02C"] = vd.RKACCT49;
            objVouBase.T49.Rows.Add(drT49);
            objVouBase.PreSave();

            if (vd.OPR == ActionType.E.ToString() || vd.OPR == ActionType.D.ToString())
            {
                if (objVouBase.ISAuditedVoucher())
                {
                    return;
                }
            }
            if (objVouBase.ISAuditedAccount(vd.RKACCT41["FIELD04"].ConverttoString()) || objVouBase.ISAuditedAccount(vd.RKACCT41["FIELD05"].ConverttoString()))
            {
                return;
            }

            if (vd.OPR == ActionType.E.ToString() || vd.OPR == ActionType.D.ToString())
            {
                // Deletes are logged before removal, and only for BR and CR vouchers.
                if (vd.OPR == ActionType.D.ToString() && GlobalClass.IsAuditTral)
                {
                    if (objVouBase.T41.Rows[0]["FIELD99"].ConverttoString() == "BR")
                    {
                        RenteZo.MR.AddVoucherLog(objVouBase.T41.Rows[0]["FIELD01"].ConverttoString(), "D", "SUPERVISOR", "S", _sConfig.CompanyPath, _sConfig.CurrentYear, "", "Bank Receipt", "BR");
                    }
                    else if (objVouBase.T41.Rows[0]["FIELD99"].ConverttoString() == "CR")
                    {
                        RenteZo.MR.AddVoucherLog(objVouBase.T41.Rows[0]["FIELD01"].ConverttoString(), "D", "SUPERVISOR", "S", _sConfig.CompanyPath, _sConfig.CurrentYear, "", "Cash Receipt", "CR");
                    }
                }
                // The reverse pass runs ahead of Delete and reads the voucher's RKACCT01 rows as
                // stored at that point.
                MB1Process(objVouBase, true);
                objVouBase.AddZ01AccountEffect(vd.RKACCT41["FIELD04"].ConverttoString(), true, reflectValue);
                objVouBase.AddZ01AccountEffect(vd.RKACCT41["FIELD05"].ConverttoString(), true, reflectValue);
                objVouBase.Delete();
                // A delete stops here; an edit goes on to save the new version.
                if (vd.OPR == ActionType.D.ToString())
                {
                    return;
                }
                objVouBase.InsertReflactEffectRequest(vd.RKACCT41["FIELD04"].ConverttoString());
                objVouBase.InsertReflactEffectRequest(vd.RKACCT41["FIELD05"].ConverttoString());
            }

            objVouBase.VouValid();

            // Edits already added these effects in the branch above, so each voucher gets them
            // only once.
            if (vd.OPR != ActionType.E.ToString())
            {
                objVouBase.AddZ01AccountEffect(vd.RKACCT41["FIELD04"].ConverttoString(), true, reflectValue);
                objVouBase.AddZ01AccountEffect(vd.RKACCT41["FIELD05"].ConverttoString(), true, reflectValue);
            }
            // objT05 may be null; when it is set, Fill_T05 queues balance rows from the first T41
            // row before Save.
            if (objVouBase.objT05 != null)
            {
                objVouBase.objT05.Fill_T05(objVouBase.T41.Rows[0]);
            }

            objVouBase.Save();

            // The log entry uses vd.OPR itself, so an edit is logged as E and an add as A.
            if (GlobalClass.IsAuditTral)
            {
                if (objVouBase.T41.Rows[0]["FIELD99"].ConverttoString() == "BR")
                {
                    RenteZo.MR.AddVoucherLog(objVouBase.T41.Rows[0]["FIELD01"].ConverttoString(), vd.OPR, "SUPERVISOR", "S", _sConfig.CompanyPath, _sConfig.CurrentYear, "", "Bank Receipt", "BR");
                }
                else if (objVouBase.T41.Rows[0]["FIELD99"].ConverttoString() == "CR")
                {
                    RenteZo.MR.AddVoucherLog(objVouBase.T41.Rows[0]["FIELD01"].ConverttoString(), vd.OPR, "SUPERVISOR", "S", _sConfig.CompanyPath, _sConfig.CurrentYear, "", "Cash Receipt", "CR");
                }
            }

            // The forward pass runs after Save, so it reads the voucher rows just stored.
            MB1Process(objVouBase, false);
            objVouBase.UpdateLastInsertedId(ref prefix, ref sufix, vouType);
            objVouBase.InsertZ01RecNo(true);
            objVouBase.InsertReflactEffectRequest(vd.RKACCT41["FIELD04"].ConverttoString());
            objVouBase.InsertReflactEffectRequest(vd.RKACCT41["FIELD05"].ConverttoString());
            objVouBase.ResetVoubase();
            
        }

        /// <summary>
        /// Builds one T01 row for account item and queues it; an item not found in RKACCM01 adds no
        /// row. For BP, CP, BR and CR, the account's FIELD07 type picks the side: a BK or CS
        /// account gets C for BP and CP and D for BR and CR, and the other account gets the
        /// opposite. For example, BP with bank B in FIELD05 and party Q in FIELD04 gives B: C,
        /// FIELD03 B, FIELD04 Q; and Q: D, FIELD03 Q, FIELD04 B.
        /// </summary>
        private void SetT01Entry(VoucherData vd, VouBase objVouBase, string vouType, string item)
        {
            System.Data.DataRow drT01 = objVouBase.objT01.T01.NewRow();
            drT01["FIELD98"] = vd.RKACCT41["FIELD99"];
            drT01["FIELD99"] = vd.RKACCT41["FIELD99"];
            drT01["FIELD02"] = vd.RKACCT41["FIELD02"];
            // The key passes SqlText before it is pasted between quotes. dtm01 is a field reused
            // by every call.
            _dbh.conManager.GetData("SELECT FIELD07 FROM YR" + objVouBase.YearNo + "\\RKACCM01 WHERE FIELD01 = '" + SqlText(item.ConverttoString()) + "' ", ref dtm01);
            if (dtm01.Rows.Count > 0)
            {
                drT01["FIELD05"] = vd.RKACCT41["FIELD06"];
                drT01["FIELD21"] = dtm01.Rows[0]["FIELD07"].ConverttoString();
                if (vouType == "BP" || vouType == "CP")
                {
                    if (dtm01.Rows[0]["FIELD07"].ConverttoString().SearchIn("BK,CS"))
                    {
                        drT01["FIELD03"] = vd.RKACCT41["FIELD05"];
                        drT01["FIELD04"] = vd.RKACCT41["FIELD04"];
                        drT01["FIELD06"] = CrDrAction.C.ToString();
                        if (vouType == "BP")
                        {
                            drT01["FIELD15"] = vd.RKACCT41["FIELD10"];
                            drT01["FIELD16"] = vd.RKACCT41["FIELD11"];
                        }
                    }
                    else
                    {
                        drT01["FIELD03"] = vd.RKACCT41["FIELD04"];
                        drT01["FIELD04"] = vd.RKACCT41["FIELD05"];
                        drT01["FIELD06"] = CrDrAction.D.ToString();
                    }
                }
                else if (vouType == "BR" || vouType == "CR")
                {
                    if (dtm01.Rows[0]["FIELD07"].ConverttoString().SearchIn("BK,CS"))
                    {
                        drT01["FIELD03"] = vd.RKACCT41["FIELD05"];
                        drT01["FIELD04"] = vd.RKACCT41["FIELD04"];
                        drT01["FIELD06"] = CrDrAction.D.ToString();
                        if (vouType == "BR")
                        {
                            drT01["FIELD15"] = vd.RKACCT41["FIELD10"];
                            drT01["FIELD16"] = vd.RKACCT41["FIELD11"];
                        }
                    }
                    else
                    {
                        drT01["FIELD03"] = vd.RKACCT41["FIELD04"];
                        drT01["FIELD04"] = vd.RKACCT41["FIELD05"];
                        drT01["FIELD06"] = CrDrAction.C.ToString();
                    }
                    // BR and CR rows also carry the header number, right-aligned to width 8.
                    drT01["FIELD12"] = vd.RKACCT41["FIELD12"].ConverttoString().PadLeft(8, ' ');
                }
                else if (vouType == "BC")
                {
                    // For BC, the side comes from header FIELD16 ("P" or "R") and from whether
                    // item is the FIELD04 account, not from the account type. Any other FIELD16
                    // value leaves the side fields unset.
                    if (vd.RKACCT41["FIELD16"].ConverttoString() == "P")
                    {
                        if (item.ConverttoString() != vd.RKACCT41["FIELD04"].ConverttoString())
                        {
                            drT01["FIELD03"] = vd.RKACCT41["FIELD05"];
                            drT01["FIELD04"] = vd.RKACCT41["FIELD04"];
                            drT01["FIELD06"] = CrDrAction.C.ToString();
                            drT01["FIELD15"] = vd.RKACCT41["FIELD10"];
                            drT01["FIELD16"] = vd.RKACCT41["FIELD11"];
                        }
                        else
                        {
                            drT01["FIELD03"] = vd.RKACCT41["FIELD04"];
                            drT01["FIELD04"] = vd.RKACCT41["FIELD05"];
                            drT01["FIELD06"] = CrDrAction.D.ToString();
                        }
                    }
                    else if (vd.RKACCT41["FIELD16"].ConverttoString() == "R")
                    {
                        if (item.ConverttoString() != vd.RKACCT41["FIELD04"].ConverttoString())
                        {
                            drT01["FIELD03"] = vd.RKACCT41["FIELD05"];
                            drT01["FIELD04"] = vd.RKACCT41["FIELD04"];
                            drT01["FIELD06"] = CrDrAction.D.ToString();
                            drT01["FIELD15"] = vd.RKACCT41["FIELD10"];
                            drT01["FIELD16"] = vd.RKACCT41["FIELD11"];
                        }
                        else
                        {
                            drT01["FIELD03"] = vd.RKACCT41["FIELD04"];
                            drT01["FIELD04"] = vd.RKACCT41["FIELD05"];
                            drT01["FIELD06"] = CrDrAction.C.ToString();
                        }
                    }
                }
                // Reached for every account that is found, whatever the voucher type, so an
                // unmatched type still queues a row with only the common fields.
                objVouBase.objT01.T01.Rows.Add(drT01);
            }
        }

        /// <summary>
        /// Shifts each stored RKACCT01 amount of the voucher in the RKACAMB1 row of its FIELD03
        /// account. A C row changes MB1F97 and a D row changes MB1F98; MB1F99 is recomputed from
        /// MB1F90, MB1F97 and MB1F98 as read before the update. Accounts with no RKACAMB1 row are
        /// skipped.
        /// </summary>
        private void MB1Process(VouBase objVouBase, bool isReverse)
        {
            string sql = string.Empty;
            // The voucher is found by FIELD01 of the first queued T01 row, so T01 needs at least
            // one row or Rows[0] throws.
            _dbh.conManager.GetData("SELECT * FROM YR" + objVouBase.YearNo + "\\RKACCT01 WHERE FIELD01 = '" + SqlText(objVouBase.objT01.T01.Rows[0]["FIELD01"].ConverttoString()) + "' ", ref dtt01);
            if (dtt01.Rows.Count > 0)
            {
                // The reverse pass subtracts this first row's amount for every row. Rows written
                // by SetT01Entry all carry the header FIELD06, so it equals each row's own amount.
                decimal amount = Convert.ToDecimal(dtt01.Rows[0]["FIELD05"]);
                foreach (System.Data.DataRow drT01 in dtt01.Rows)
                {
                    // The balance is read afresh for each stored row, so two rows on one account
                    // apply one after the other.
                    _dbh.conManager.GetData("SELECT * FROM YR" + objVouBase.YearNo + "\\RKACAMB1 WHERE MB1F01 = '" + SqlText(drT01["FIELD03"].ConverttoString()) + "' ", ref dtmb1);
                    if (dtmb1.Rows.Count > 0)
                    {
                        decimal amount_t01 = Convert.ToDecimal(drT01["FIELD05"]);
                        decimal opYearDR = Convert.ToDecimal(dtmb1.Rows[0]["MB1F90"]);
                        decimal opYearCr = Convert.ToDecimal(dtmb1.Rows[0]["MB1F97"]);
                        decimal closeYearDr = Convert.ToDecimal(dtmb1.Rows[0]["MB1F98"]);
                        if (isReverse)
                        {
                            if (drT01["FIELD06"].ConverttoString() == CrDrAction.C.ToString())
                            {
                                sql = "UPDATE YR" + objVouBase.YearNo + "\\RKACAMB1 ";
                                // With MB1F90 1000, MB1F97 200, MB1F98 50 and amount 100,
                                // reversing a C row sets MB1F97 to 100 and MB1F99 to 1000 + 200 -
                                // 100 - 50 = 1050.
                                sql += " SET MB1F97 = " + ((opYearCr - amount)).ToString() + ",";
                                sql += " MB1F99 = " + ((opYearDR + opYearCr - amount - closeYearDr)).ToString() + " ";
                                sql += "WHERE MB1F01 = '" + dtmb1.Rows[0]["MB1F01"].ConverttoString() + "' ";
                            }
                            else if (drT01["FIELD06"].ConverttoString() == CrDrAction.D.ToString())
                            {
                                sql = "UPDATE YR" + objVouBase.YearNo + "\\RKACAMB1 ";
                                // With the same figures, reversing a D row sets MB1F98 to -50 and
                                // MB1F99 to 1000 + 200 - 50 + 100 = 1250.
                                sql += " SET MB1F98 = " + ((closeYearDr - amount)).ToString() + ",";
                                sql += " MB1F99 = " + ((opYearDR + opYearCr - closeYearDr + amount)).ToString() + " ";
                                sql += "WHERE MB1F01 = '" + dtmb1.Rows[0]["MB1F01"].ConverttoString() + "' ";
                            }
                        }
                        else
                        {
                            if (drT01["FIELD06"].ConverttoString() == CrDrAction.C.ToString())
                            {
                                sql = "UPDATE YR" + objVouBase.YearNo + "\\RKACAMB1 ";
                                // A forward C row of 100 sets MB1F97 to 300 and MB1F99 to 1000 +
                                // 200 + 100 - 50 = 1250.
                                sql += " SET MB1F97 = " + ((opYearCr + amount_t01)).ToString() + ",";
                                sql += " MB1F99 = " + ((opYearDR + opYearCr + amount_t01 - closeYearDr)).ToString() + " ";
                                sql += "WHERE MB1F01 = '" + dtmb1.Rows[0]["MB1F01"].ConverttoString() + "' ";
                            }
                            else if (drT01["FIELD06"].ConverttoString() == CrDrAction.D.ToString())
                            {
                                sql = "UPDATE YR" + objVouBase.YearNo + "\\RKACAMB1 ";
                                // A forward D row of 100 sets MB1F98 to 150 and MB1F99 to 1000 +
                                // 200 - 100 - 50 = 1050.
                                sql += " SET MB1F98 = " + ((closeYearDr + amount_t01)).ToString() + ",";
                                sql += " MB1F99 = " + ((opYearDR + opYearCr - amount_t01 - closeYearDr)).ToString() + " ";
                                sql += "WHERE MB1F01 = '" + dtmb1.Rows[0]["MB1F01"].ConverttoString() + "' ";
                            }
                        }
                        _dbh.conManager.ExecuteNonQuery(CommandType.Text, sql);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null and quote-free values unchanged. It throws ArgumentException for any value
        /// with a single quote, which would end the quoted SQL literal the value is pasted into.
        /// </summary>
        private static string SqlText(string value)
        {
            if (value != null && value.IndexOf('\'') >= 0)
            {
                throw new ArgumentException("Invalid character in key value: " + value);
            }
            return value;
        }

        /// <summary>
        /// Result tables filled by reference through GetData and reused by every SetT01Entry and
        /// MB1Process call.
        /// </summary>
        private DataTable dtm01 = new DataTable();
        private DataTable dtmb1 = new DataTable();
        private DataTable dtt01 = new DataTable();

        /// <summary>
        /// ToString gives "C" or "D", the codes written to and compared with T01 FIELD06.
        /// </summary>
        public enum CrDrAction { C, D }
        public enum VoucherType { BP, BR, CP, CR, BC }
    }
}
