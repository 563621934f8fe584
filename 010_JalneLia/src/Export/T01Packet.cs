/*
 * Runs the packet's stored query for transaction rows and fills each row's DVNO with a voucher
 * number chosen from that row's own columns. GeneratePacket first stores the DbHandler in a field,
 * because the per-row helper uses it to look up cash party names. When the query returns no rows,
 * a single delete marker row is returned instead, with the condition in FIELD03.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using JalneLia.Class;
using JalneLia.Model;

namespace JalneLia.Export
{
    class T01Packet : MPacket
    {
        #region FIELDS

        SyncConfig sConfig;

        /// <summary>
        /// Set at the start of each GeneratePacket call; GetMobileVouNo depends on it being
        /// assigned.
        /// </summary>
        DbHandler dbh;

        #endregion

        #region CONSTRUCTOR

        public T01Packet(SyncConfig _sConfig)
        {
            sConfig = _sConfig;
        }

        #endregion

        #region OVERRIDE METHODS

        public DataTable GeneratePacket(DbHandler _dbh, MobileDataTable mPacket, string _condition, string OPR, string P_GUID, string APP)
        {
            DataTable Dt = new DataTable();

            dbh = _dbh;

            string sSql = mPacket._query;
            sSql = sSql.Replace("{~~RK~~}", OPR);

            string sWhr = "";
            if (GlobalClass.IsBlankEmptyNull(mPacket._table.FIELD05) == false)
            {
                sWhr = " Where " + mPacket._table.FIELD05.Trim();
            }

            if ((GlobalClass.IsBlankEmptyNull(_condition) == false && GlobalClass.IsBlankEmptyNull(mPacket._table.FIELD04) == false)
                && GlobalClass.IsBlankEmptyNull(sWhr) == false)
            {
                sWhr = string.Format(sWhr + " AND " + mPacket._table.FIELD04, _condition.Replace("'", "''"));
            }
            else if (GlobalClass.IsBlankEmptyNull(_condition) == false
                && GlobalClass.IsBlankEmptyNull(mPacket._table.FIELD04) == false)
            {
                sWhr = string.Format(" WHERE " + mPacket._table.FIELD04, _condition.Replace("'", "''"));
            }

            dbh.conManager.GetData(sSql + sWhr, ref Dt);

            // DVNO, and ACCNM for cash rows, are written in place.
            if (Dt.Rows.Count != 0)
                Dt = T01ExtraProcess(Dt);

            // The marker depends only on an empty result; OPR itself is not checked here.
            if (Dt.Rows.Count == 0)
            {
                Dt = Dt.Clone();
                DataRow r1 = Dt.NewRow();
                r1["FIELD03"] = _condition;
                r1["OPR"] = "D";
                Dt.Rows.Add(r1);
            }
            return Dt;
        }

        #endregion

        #region CLASS METHODS

        private DataTable T01ExtraProcess(DataTable dt)
        {
            foreach (DataRow r in dt.Rows)
            {
                r["DVNO"] = GetMobileVouNo(r);
                
            }
            // Marks the edited rows unchanged so the written values do not appear as pending
            // edits.
            dt.AcceptChanges();

            return dt;
        }

        private string GetMobileVouNo(DataRow dr)
        {
            string issueno = "";

            string tcod = dr["FIELD98"].ToString();
            string TransTyp = dr["FIELD99"].ToString();

            // Side effect: cash rows also get the cash party's name in ACCNM, looked up by FIELD01
            // and CASHPARTY.
            if (dr["CDType"].ToString() == "C")
            {
                CashPartyDetail cshpty = GlobalClass.FetchTransactionCashPartyDetail(dbh,
                    sConfig.CurrentYear, dr["FIELD01"].ToString(), dr["CASHPARTY"].ToString());
                dr["ACCNM"] = cshpty.Accountname;
            }

            // For type codes PP, PR, BP, BR, BC and JR, a match of the FIELD98 code in _DOCCHK
            // takes precedence over _VNUMPRN; for other types the order is reversed.
            if (TransTyp == "PP" || TransTyp == "PR" || TransTyp == "BP" || TransTyp == "BR" || TransTyp == "BC" || TransTyp == "JR")
            {
                if (sConfig._mSetup._DOCCHK.Contains(tcod))
                {
                    // Takes the first non-blank of FIELD15, FIELD10 and FIELD12; for example, with
                    // FIELD15 blank and FIELD10 'X' the result is 'X'.
                    issueno = GlobalClass.IsBlankEmptyNull(dr["FIELD15"].ToString()) ? GlobalClass.IsBlankEmptyNull(dr["FIELD10"].ToString()) ? dr["FIELD12"].ToString() : dr["FIELD10"].ToString() : dr["FIELD15"].ToString();
                }
                else if (sConfig._mSetup._VNUMPRN.Contains(tcod))
                {
                    issueno = dr["FIELD12"].ToString();
                }
            }
            else
            {
                if (sConfig._mSetup._VNUMPRN.Contains(tcod))
                {
                    issueno = dr["FIELD12"].ToString();
                }
                else if (sConfig._mSetup._DOCCHK.Contains(tcod))
                {
                    issueno = GlobalClass.IsBlankEmptyNull(dr["FIELD15"].ToString()) ? GlobalClass.IsBlankEmptyNull(dr["FIELD10"].ToString()) ? dr["FIELD12"].ToString() : dr["FIELD10"].ToString() : dr["FIELD15"].ToString();
                }
            }

            // A JR row with code B1 that matched neither list still falls back to FIELD12; any
            // other unmatched row keeps an empty DVNO.
            if (issueno.Trim().Length == 0 && TransTyp == "JR" && tcod == "B1")
            {
                issueno = dr["FIELD12"].ToString(); 
            }

            return issueno;
        }

        #endregion
    }
}
