/*
 * Runs the packet's stored query limited to the current financial year and adjusts some display
 * columns. GeneratePacket always adds a date-range test on FIELD02 and then the caller's
 * condition. Non-empty results pass through T02ExtraProcess, and cash rows get their party name. A
 * delete replaces everything with one marker row.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using JalneLia.Class;
using JalneLia.Model;

namespace JalneLia.Export
{
    public class T02Packet : MPacket
    {
        #region FIELDS

        SyncConfig sConfig;

        bool IsRPT = false;

        string Year = "";

        #endregion

        #region CONSTRUCTOR

        public T02Packet(SyncConfig _sConfig, bool isReport)
        {
            sConfig = _sConfig;

            IsRPT = isReport;

            Year = sConfig.CurrentYear;
        }

        #endregion

        #region OVERRIDE METHODS

        public DataTable GeneratePacket(DbHandler dbh, MobileDataTable mPacket, string _condition, string OPR, string P_GUID, string APP)
        {
            DataTable Dt = new DataTable();

            string sSql = mPacket._query;
            sSql = sSql.Replace("{~~RK~~}", OPR);

            string sWhr = "";
            if (GlobalClass.IsBlankEmptyNull(mPacket._table.FIELD05) == false)
            {
                sWhr = " Where " + mPacket._table.FIELD05.Trim();
            }

            // The date test below is always added, so the condition is always joined with AND
            // rather than starting a WHERE clause.
            if (GlobalClass.IsBlankEmptyNull(sWhr))
                sWhr = " Where ";
            else
                sWhr += " AND ";

            // The table alias depends on whether the packet's FIELD02 is RKACCT02. The bounds are
            // written as DATE(year,month,day) with unpadded numbers from the year's start and end
            // dates, and both dates must have values.
            sWhr += (mPacket._table.FIELD02 == "RKACCT02" ? " RKACCT02" : " RKACCT02O") + ".FIELD02 between DATE(" + sConfig.CurrentYearObj._fStartDate.Value.Year + "," + sConfig.CurrentYearObj._fStartDate.Value.Month + "," + sConfig.CurrentYearObj._fStartDate.Value.Day + ") AND DATE(" + sConfig.CurrentYearObj._fEndDate.Value.Year + "," + sConfig.CurrentYearObj._fEndDate.Value.Month + "," + sConfig.CurrentYearObj._fEndDate.Value.Day + ") ";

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

            if (Dt.Rows.Count > 0)
                Dt = T02ExtraProcess(Dt);

            // Rows with CDType 'C' get ACCNM from the cash party lookup keyed by FIELD01 and
            // CASHPARTY; a result without a CDType column is left unchanged.
            if (Dt.Columns.Contains("CDType"))
            {
                foreach (DataRow r in Dt.Select("CDType='C'"))
                {
                    CashPartyDetail cshpty = GlobalClass.FetchTransactionCashPartyDetail(dbh,
                        sConfig.CurrentYear, r["FIELD01"].ToString(), r["CASHPARTY"].ToString());
                    r["ACCNM"] = cshpty.Accountname;
                }
            }
            // The marker row carries the condition in Field01 and the caller's GUID.
            if (OPR == "D")
            {
                Dt = Dt.Clone();
                DataRow r1 = Dt.NewRow();
                r1["Field01"] = _condition;
                r1["GUID"] = P_GUID;
                r1["OPR"] = OPR;
                Dt.Rows.Add(r1);
            }
            return Dt;
        }

        #endregion

        #region CLASS METHODS

        private DataTable T02ExtraProcess(DataTable dt)
        {
            // Runs only when the setup flag _PLDS0001 is 'Y' and both the FIELD08 and T02F46
            // columns exist.
            if (sConfig._mSetup._PLDS0001 == "Y" && dt.Columns.Contains("FIELD08") && dt.Columns.Contains("T02F46"))
            {
                foreach (DataRow r in dt.Rows)
                {
                    // This is a substring test: any T02F46 containing PP, HP or PR takes TADOCNO
                    // as its TAVOUNO, and other rows keep their value.
                    r["TAVOUNO"] = (r["T02F46"].ToString().Contains("PP") || r["T02F46"].ToString().Contains("HP") ||
                        r["T02F46"].ToString().Contains("PR")) ? r["TADOCNO"] : r["TAVOUNO"];
                }

                dt.AcceptChanges();
            }

            return dt;
        }

        #endregion
    }
}
