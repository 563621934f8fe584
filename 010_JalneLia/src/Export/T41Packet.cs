/*
 * Runs the packet's stored query and shapes the RPT41F01 and RPT41F02 columns according to whether
 * the output is a report. In report mode RPT41F01 is rebuilt from the user dictionary given to the
 * constructor, keyed by each row's trimmed Field01. Otherwise both columns are dropped.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JalneLia.Class;

namespace JalneLia.Export
{
    class T41Packet : MPacket
    {
        #region FIELDS

        bool IsRPT = false;

        string Year = "";

        string CmpPath = "";

        Dictionary<string, string> User = new Dictionary<string, string>();

        #endregion

        #region CONSTRUCTOR

        /// <summary>
        /// Of these, GeneratePacket reads only the report flag and the user dictionary.
        /// </summary>
        public T41Packet(bool isReport, string yearNo = null, string companypath = null, Dictionary<string, string> users = null)
        {
            IsRPT = isReport;
            Year = yearNo;
            CmpPath = companypath;
            User = users;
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

            // A delete is reduced to one marker row before the report step, so in report mode that
            // row also gets its RPT41F01 lookup.
            if (OPR == "D")
            {
                Dt = Dt.Clone();
                DataRow r1 = Dt.NewRow();
                r1["Field01"] = _condition;
                r1["GUID"] = P_GUID;
                r1["OPR"] = OPR;
                Dt.Rows.Add(r1);
            }

            if (IsRPT)
            {
                if (Dt.Columns.Contains("RPT41F01"))
                {
                    Dt.Columns.Remove("RPT41F01");
                }

                // The column is removed and added again so it starts empty as a string column;
                // rows whose Field01 is not a key stay DBNull.
                Dt.Columns.Add("RPT41F01");

                foreach (DataRow r in Dt.AsEnumerable())
                {
                    var NodeId = r["Field01"].ToString().Trim();
                    if (User.ContainsKey(NodeId))
                        r["RPT41F01"] = User[NodeId];
                }

                Dt.AcceptChanges();
            }
            else
            {
                // Both columns must exist in the query result, since DataColumnCollection.Remove
                // throws for a name it does not contain.
                Dt.Columns.Remove("RPT41F01");

                Dt.Columns.Remove("RPT41F02");
            }

            return Dt;
        }

        #endregion
    }
}
