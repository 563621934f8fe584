using JalneLia.Class;
using System;
using System.Data;

namespace JalneLia.Export
{
    class RKACCM24 : MPacket
    {
        public RKACCM24()
        { }

        public DataTable GeneratePacket(DbHandler dbh, MobileDataTable mPacket, string _condition, string OPR, string P_GUID, string APP)
        {
            /// Declaration
            DataTable dtPacket = new DataTable();   /// Main DataTable
            // The {~~RK~~} token in the stored query is replaced with the operation code, so the
            // query can return OPR as a column.
            string strSql = mPacket._query;
            strSql = strSql.Replace("{~~RK~~}", OPR);

            /// Table Column Name like core
            /// FIELD01 = ColnName
            /// FIELD02 = Function
            /// FIELD03 = Key_Filed
            /// FIELD04 = Key_Condition
            /// FIELD05 = Additional_Condition
            string strCondition = "";
            if (!GlobalClass.IsBlankEmptyNull(mPacket._table.FIELD05)) { strCondition = " Where " + mPacket._table.FIELD05.Trim(); }

            if (!GlobalClass.IsBlankEmptyNull(_condition) && !GlobalClass.IsBlankEmptyNull(mPacket._table.FIELD04) && !GlobalClass.IsBlankEmptyNull(strCondition))
            {
                // FIELD04 is a format template whose {0} takes the key, with quotes doubled so it
                // stays inside a quoted SQL literal. FIELD05, when present, is joined with AND.
                strCondition = String.Format(strCondition + " AND " + mPacket._table.FIELD04, _condition.Replace("'", "''"));
            }
            else if (!GlobalClass.IsBlankEmptyNull(_condition) && !GlobalClass.IsBlankEmptyNull(mPacket._table.FIELD04))
            {
                strCondition = String.Format(" WHERE " + mPacket._table.FIELD04, _condition.Replace("'", "''"));
            }

            dbh.conManager.GetData(strSql + strCondition, ref dtPacket);

            /// Delete Operation
            if (OPR == "D" || dtPacket.Rows.Count == 0)              /// As old structure still mobile only support single master key. So if any issue with this structrue only can find till FTP fetch of packet from database.
            {
                dtPacket = dtPacket.Clone();

                DataRow dr = dtPacket.NewRow();
                dr["FIELD01"] = _condition;
                dr["GUID"] = P_GUID;              ///Temp add for itemTax purpose this file contain tCode, Line not sure so Reamin guid value come from M09
                dr["OPR"] = "D";

                dtPacket.Rows.Add(dr);
            }
            return dtPacket;
        }
    }
}
