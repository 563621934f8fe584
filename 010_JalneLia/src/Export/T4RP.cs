/*
 * Builds a table of outstanding bills for party accounts, meaning master rows with FIELD07 'PR'.
 * It covers every such party, or only the one passed in. For each party, GenerateData takes the
 * closing balance from GetClBal and walks the party's ledger, newest first, across the current
 * year and a set number of earlier years. It spreads the balance over the bills it finds, emitting
 * one row per bill it uses and a remainder row when the bills run out. The debit or credit side is
 * fixed when the object is built. That side decides which balance sign counts as outstanding,
 * which year limit and extra voucher types apply, and which ledger entries are read.
 */
using Year = AxMRDLLST91.MSync.Year;
using ConnectionManager = LorbeDor.ConnectionManager;
using DataProvider = LorbeDor.DataProvider;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JalneLia.Class;

namespace JalneLia.Export
{
    /// <summary>
    /// Packet builder for outstanding bills. Each instance serves one side and, optionally, one
    /// party.
    /// </summary>
    internal class T4RP : MPacket
    {
        /// <summary>
        /// _oPayable selects the credit side "C"; otherwise crdr keeps its "D" default. An empty
        /// _oParty makes GenerateData read all party masters.
        /// </summary>
        public T4RP(SyncConfig _sConfig,bool _oPayable,string _oParty="")
        {
            this.sConfig = _sConfig;
            if (_oPayable)
            {
                crdr = "C";
            }
            this.oParty = _oParty;
        }

        SyncConfig sConfig;
        /// <summary>
        /// Side marker, "D" or "C". It is compared with ledger FIELD06 and picks the setup year
        /// limit and voucher type list.
        /// </summary>
        string crdr = "D";
        string oParty = "";

        public DataTable GeneratePacket(DbHandler dbh, MobileDataTable mPacket, string _condition, string Opretion, string P_GUID, string APP)
        {
            // Only the connection manager and the operation are passed on; the packet comes
            // entirely from GenerateData.
            return this.GenerateData(dbh.conManager, Opretion);
        }

        private DataTable GenerateData(ConnectionManager db, string OPR)
        {
            // Allowed earlier years plus the current one, e.g. a setup value of 2 gives 3 years.
            // This is capped at the number of configured years.
            int crYearsToSync = (crdr == "C" ? sConfig._mSetup._NOPRVYR_P : sConfig._mSetup._NOPRVYR_R) + 1;
            if (crYearsToSync > sConfig.Years.Count)
            {
                crYearsToSync = sConfig.Years.Count;
            }

            // Row order counter. It counts down from 99999, so each added row gets a lower RORDER
            // than the row before it.
            int order = 99999;

            DateTime dtCurrent = DateTime.Now;
            DateTime? billDate = null;
            DateTime? dtAccountTill = null;
            bool lOpPrevExists = false;

            // Voucher types whose ledger entries count as bills. The setup adds more from a
            // '#'-separated list for the chosen side.
            List<string> vTypes = new List<string>() { "SS", "PP", "SR", "PR", "M1", "M2", "M3", "M4", "TY","A5", "B1" };
            string[] acTypes = crdr == "C" ? sConfig._mSetup._VTYPEINCLP.Split('#') : sConfig._mSetup._VTYPEINCLR.Split('#');
            vTypes.AddRange(acTypes);

            DataTable dtPacket = this.GetEmptyTable();

            // The cut-off date is today clamped into the current year: a year that has not started
            // uses its start date, and a year that has ended uses its end date.
            if (sConfig.CurrentYearObj._fStartDate > DateTime.Now)
            {
                dtCurrent = (DateTime)sConfig.CurrentYearObj._fStartDate;
            }
            else if (sConfig.CurrentYearObj._fEndDate < DateTime.Now)
            {
                dtCurrent = (DateTime)sConfig.CurrentYearObj._fEndDate;
            }

            DataTable dtPartyMasters = new DataTable();
            if (GlobalClass.IsBlankEmptyNull(oParty))
            {
                db.GetData("SELECT FIELD01,FIELD09,MB1F99 FROM " +
                        "('YR" + sConfig.CurrentYear + "\\RKACCM01') AS M01 LEFT JOIN " +
                        "('YR" + sConfig.CurrentYear + "\\RKACAMB1') AS MB1 ON " +
                        "M01.FIELD01=MB1.MB1F01 WHERE FIELD07='PR'", ref dtPartyMasters);
            }
            else
            {
                db.GetData("SELECT FIELD01,FIELD09,MB1F99 FROM " +
                        "('YR" + sConfig.CurrentYear + "\\RKACCM01') AS M01 LEFT JOIN " +
                        "('YR" + sConfig.CurrentYear + "\\RKACAMB1') AS MB1 ON " +
                        "M01.FIELD01=MB1.MB1F01 WHERE FIELD07='PR' AND FIELD01='" + oParty + "'", ref dtPartyMasters);
            }

            foreach (DataRow drParty in dtPartyMasters.Rows)
            {
                // Opening balance plus credits minus debits, up to the cut-off date.
                decimal outbalance = GetClBal(drParty["FIELD01"].ToString(), dtCurrent, sConfig.CurrentYear, db);
                // On the debit side a negative balance is outstanding, on the credit side a
                // positive one. A party with any other balance yields no rows.
                if ((crdr == "D" && outbalance < 0) || (crdr == "C" && outbalance > 0))
                {
                    // Reset for each party. It is set only when a searched year has a zero opening
                    // balance.
                    lOpPrevExists = false;
                    decimal outBal = Math.Abs(outbalance);
                    decimal adjust = 0;
                    List<Year> yearsSync = new List<Year>();
                    // Takes the first crYearsToSync entries of sConfig.Years, in list order, whose
                    // year number is not after the current year.
                    foreach (Year yM in sConfig.Years)
                    {
                        if (int.Parse(yM._yearNo) <= int.Parse(sConfig.CurrentYear))
                        {
                            if (yearsSync.Count >= crYearsToSync)
                                break;
                            yearsSync.Add(yM);
                        }
                    }
                    foreach (Year y in yearsSync)
                    {
                        // An earlier year is searched only if the party also exists in that year's
                        // account master.
                        if (y._yearNo == sConfig.CurrentYear || db.RecordExist(System.Data.CommandType.Text, "SELECT count(FIELD01) FROM " +
                            "('YR" + y._yearNo + "\\RKACCM01') WHERE FIELD01='" + drParty["FIELD01"].ToString() + "'"))
                        {
                            DataTable dtBillAdj = new DataTable();
                            // Reads the party's entries on this side up to the cut-off, newest
                            // first. The record number breaks ties, so the allocation order is
                            // fixed.
                            db.GetData("SELECT recno() as seq,FIELD98,FIELD99,FIELD01,FIELD02,FIELD05,FIELD12,T41FVNO,FIELD15 FROM " +
                                "('YR" + y._yearNo + "\\RKACCT01') WHERE FIELD03='" + drParty["FIELD01"].ToString() + "' AND FIELD06='" +
                                crdr + "'  AND FIELD02 <= DATE(" + dtCurrent.Year + "," + dtCurrent.Month + "," +
                                dtCurrent.Day + ") ORDER BY FIELD03 DESC,FIELD02 DESC,T41FVNO DESC,seq DESC", ref dtBillAdj);
                            foreach (DataRow dr in dtBillAdj.Rows)
                            {
                                if (vTypes.Contains(dr["FIELD98"].ToString()))
                                {
                                    // Checked before allocating, so the bill that brings the
                                    // balance to zero is still emitted and the next bill ends the
                                    // loop.
                                    if (outBal <= 0)
                                        break;
                                    decimal outstandAmt = Convert.ToDecimal(dr["FIELD05"]);
                                    // Each bill takes the smaller of its amount and what is left.
                                    // E.g. a balance of 1500 against bills of 1000 then 800 yields
                                    // 1000 and 500, and a third bill is not read.
                                    adjust = outstandAmt <= outBal ? outstandAmt : outBal;
                                    outBal = outBal - adjust;
                                    billDate = Convert.ToDateTime(dr["FIELD02"]);
                                    int dueDays = 0;
                                    // A non-numeric or empty party FIELD09 leaves zero days, so
                                    // the due date equals the bill date.
                                    int.TryParse(drParty["FIELD09"].ToString(), out dueDays);
                                    DateTime dueDt = Convert.ToDateTime(dr["FIELD02"]).AddDays(dueDays);
                                    int curDays = 0;
                                    if (billDate != null)
                                    {
                                        // Age in whole days, counted inclusively: a bill on the
                                        // 1st with a cut-off on the 10th gives 9 days plus 1, so
                                        // 10.
                                        TimeSpan ts = (dtCurrent - (DateTime)billDate);
                                        ts = ts.Add(TimeSpan.FromDays(1));
                                        curDays = ts.Days;
                                    }

                                    DataRow drNew = dtPacket.NewRow();
                                    drNew["FIELD01"] = dr["FIELD01"];
                                    drNew["FIELD02"] = dr["FIELD02"];
                                    drNew["FIELD04"] = drParty["FIELD01"];
                                    drNew["FIELD06"] = dr["FIELD05"];   //Bill Amt
                                    drNew["FIELD98"] = dr["FIELD98"];
                                    drNew["FIELD99"] = dr["FIELD99"];
                                    drNew["T41FVNO"] = dr["T41FVNO"];
                                    drNew["PENDAMT"] = adjust;
                                    // Every row carries the signed party balance, not just the
                                    // part allocated to that bill.
                                    drNew["PRTYAMT"] = outbalance;  //Op balance
                                    drNew["YR_NO"] = y._yearNo;
                                    drNew["CUMBAL"] = 0;
                                    // PP entries take their text from FIELD15 instead of FIELD12.
                                    if (dr["FIELD98"].ToString() == "PP")
                                    {
                                        drNew["FIELD12"] = dr["FIELD15"];
                                    }
                                    else
                                    {
                                        drNew["FIELD12"] = dr["FIELD12"];
                                    }
                                    drNew["DUEDATE"] = dueDt;
                                    drNew["DUEDAYS"] = curDays.ToString();
                                    drNew["RORDER"] = order;
                                    drNew["OPR"] = "A";
                                    dtPacket.Rows.Add(drNew);

                                    order--;
                                }
                            }
                            // Once the balance is used up, no earlier year is searched.
                            if (outBal <= 0)
                                break;

                            #region Prev balance filter
                            // dtAccountTill keeps the earliest of the bill dates held at the end
                            // of each searched year.
                            if (billDate != null)
                            {
                                if (dtAccountTill == null)
                                    dtAccountTill = billDate;
                                else
                                {
                                    if (dtAccountTill > billDate)
                                        dtAccountTill = billDate;
                                }
                            }
                            DataTable dtOB = new DataTable();
                            db.GetData("SELECT MB1F90 FROM ('YR" + y._yearNo + "\\RKACAMB1') WHERE " +
                                "MB1F01='" + drParty["FIELD01"].ToString() + "'", ref dtOB);
                            // A non-zero opening balance means the remainder lies further back, so
                            // the window moves to the day before this year's start and the next
                            // listed year is searched. A zero opening balance stops the search and
                            // marks the remainder as other amount. A missing balance row simply
                            // stops the search.
                            if (dtOB.Rows.Count > 0)
                            {
                                if (Convert.ToDecimal(dtOB.Rows[0]["MB1F90"]) != 0)
                                {
                                    dtAccountTill = (DateTime)y._fStartDate;
                                    dtAccountTill = ((DateTime)dtAccountTill).AddDays(-1);
                                }
                                else
                                {
                                    lOpPrevExists = true;
                                    break;
                                }
                            }
                            else
                            {
                                break;
                            }
                            #endregion
                        }
                    }
                    // Whatever no bill absorbed becomes one row with no bill number and no due
                    // date. It is typed OA when a searched year's opening balance was zero, and OP
                    // otherwise.
                    if (outBal > 0)
                    {
                        DataRow drNew = dtPacket.NewRow();
                        drNew["FIELD01"] = "";
                        drNew["FIELD04"] = drParty["FIELD01"];
                        drNew["FIELD06"] = 0;   //Bill Amt
                        drNew["FIELD98"] = lOpPrevExists ? "OA" : "OP";
                        drNew["FIELD99"] = lOpPrevExists ? "OA" : "OP";
                        drNew["T41FVNO"] = "";
                        drNew["PENDAMT"] = outBal;
                        drNew["PRTYAMT"] = outbalance;  //Op balance
                        drNew["YR_NO"] = sConfig.CurrentYear;
                        drNew["CUMBAL"] = 0;
                        drNew["FIELD12"] = lOpPrevExists ? "Other Amount" : "Prev Balance";
                        drNew["DUEDATE"] = DBNull.Value;
                        drNew["DUEDAYS"] = "";
                        drNew["RORDER"] = order;
                        drNew["OPR"] = "A";
                        dtPacket.Rows.Add(drNew);

                        order--;
                    }
                }
            }
            // When a requested party exists but produced no rows, one row with OPR "D" and zero
            // amounts is emitted for it. That row is dated with dtAccountTill when that date was
            // set.
            if (dtPartyMasters.Rows.Count > 0 && dtPacket.Rows.Count == 0 && oParty!="")
            {
                DataRow drNew = dtPacket.NewRow();
                drNew["FIELD01"] = "";
                if (dtAccountTill != null)
                    drNew["FIELD02"] = dtAccountTill;
                drNew["FIELD04"] = oParty;
                drNew["FIELD06"] = 0;
                drNew["FIELD98"] = "";
                drNew["FIELD99"] = "";
                drNew["T41FVNO"] = "";
                drNew["PENDAMT"] = 0;
                drNew["PRTYAMT"] = 0;
                drNew["YR_NO"] = sConfig.CurrentYear;
                drNew["CUMBAL"] = 0;
                drNew["FIELD12"] = "";
                drNew["DUEDATE"] = DBNull.Value;
                drNew["DUEDAYS"] = "";
                drNew["RORDER"] = order;
                drNew["OPR"] = "D";
                drNew["GUID"] = "";
                dtPacket.Rows.Add(drNew);
            }
            return dtPacket;
        }

        /// <summary>
        /// Sums the party's ledger for year _yr up to _date, counting only entries whose Field75 is
        /// '0'. The opening MB1F90 is zero when the party has no balance row. FIELD06 "C" totals
        /// are added and every other side is subtracted, e.g. opening 100, credits 500 and debits
        /// 200 give 400.
        /// </summary>
        private decimal GetClBal(string _partyID, DateTime _date, string _yr, ConnectionManager db)
        {
            decimal obal = 0;
            decimal crBal = 0;
            decimal drBal = 0;

            DataTable dtOB = new DataTable();
            db.GetData("SELECT MB1F90 FROM ('YR" + _yr + "\\RKACAMB1') WHERE MB1F01='" + _partyID + "'", ref dtOB);
            if (dtOB.Rows.Count > 0)
            {
                obal = Convert.ToDecimal(dtOB.Rows[0][0]);
            }

            DataTable dtNum = new DataTable();
            string command = "SELECT SUM(FIELD05) AS FIELD05,FIELD06 FROM ('YR" + _yr + "\\RKACCT01') " +
                "GROUP BY FIELD06 WHERE FIELD03='" + _partyID + "' AND Field75='0' " +
                "AND FIELD02 <= DATE(" + _date.Year.ToString() + "," + _date.Month.ToString() + "," + _date.Day.ToString() + ")";
            db.GetData(command, ref dtNum);
            foreach (DataRow dr in dtNum.Rows)
            {
                if (dr["FIELD06"].ToString() == "C")
                {
                    crBal = Convert.ToDecimal(dr["FIELD05"]);
                }
                else
                {
                    drBal = Convert.ToDecimal(dr["FIELD05"]);
                }
            }

            return obal + crBal - drBal;
        }
        /// <summary>
        /// Packet schema. GenerateData fills these columns by name, so renaming one here breaks
        /// those assignments.
        /// </summary>
        private DataTable GetEmptyTable()
        {
            DataTable dt = new DataTable();

            dt.Columns.Add("FIELD01", typeof(string));
            dt.Columns.Add("FIELD02", typeof(DateTime));
            dt.Columns.Add("FIELD04", typeof(string));
            dt.Columns.Add("FIELD06", typeof(decimal));
            dt.Columns.Add("FIELD98", typeof(string));
            dt.Columns.Add("FIELD99", typeof(string));
            dt.Columns.Add("T41FVNO", typeof(string));
            dt.Columns.Add("PENDAMT", typeof(decimal));
            dt.Columns.Add("PRTYAMT", typeof(decimal));
            dt.Columns.Add("YR_NO", typeof(string));
            dt.Columns.Add("CUMBAL", typeof(decimal));
            dt.Columns.Add("FIELD12", typeof(string));
            dt.Columns.Add("DUEDATE", typeof(DateTime));
            dt.Columns.Add("DUEDAYS", typeof(string));
            dt.Columns.Add("RORDER", typeof(int));
            dt.Columns.Add("LPRDREC", typeof(string));
            dt.Columns.Add("OPR", typeof(string));
            dt.Columns.Add("ORDF02", typeof(string));
            dt.Columns.Add("GUID", typeof(string));

            return dt;
        }
    }
}
