/*
 * Runs the packet's stored query with its fixed filter and the caller's condition, and returns the
 * rows unchanged. A delete is reduced to a single row holding the condition in am06F03 and OPR set
 * to D. An empty result for any other operation is returned empty.
 */
using System;
using System.Data;
using JalneLia.Class;

namespace JalneLia.Export
{
    class RKANDR06 : MPacket
    {
        #region CONSTRUCTOR

        public RKANDR06()
        {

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

            // FIELD04 is a format template that receives the condition with single quotes doubled;
            // it is ANDed onto the FIELD05 filter when that filter is present.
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

            if (OPR == "D")
            {
                // Clone keeps the query's columns, so am06F03 and OPR must be among them.
                Dt = Dt.Clone();
                DataRow r1 = Dt.NewRow();
                r1["am06F03"] = _condition;
                r1["OPR"] = OPR;
                Dt.Rows.Add(r1);
            }
            return Dt;
        }

        #endregion
    }
}
