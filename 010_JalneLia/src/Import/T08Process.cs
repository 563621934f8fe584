/*
 * Holds the RKACCT08 rows added through Fill_T08 and writes them with the voucher. The constructor
 * loads an empty RKACCT08 schema only when the first T41 row's Field16 is C. Otherwise T08 stays
 * null, and Fill_T08, PreSave and Save do nothing. PreSave stamps the voucher code and state
 * fields on each row, and Save then appends the rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JalneLia.Import
{
    public class T08Process
    {
        DbHandler dbh;
        VouBase vBase;
        public DataTable T08;      
        public T08Process(DbHandler _dbh, VouBase _vBase, Class.SyncConfig sConfig)
        {
            dbh = _dbh;
            vBase = _vBase;

            // This needs at least one T41 row, so the caller must add the header row first. WHERE
            // 1=2 returns only the columns, never any rows.
            if (_vBase.T41.Rows[0]["Field16"].ToString() == "C")
            {
                dbh.conManager.GetData("SELECT * FROM YR" + _vBase.YearNo + "\\RKACCT08 WHERE 1=2", ref T08);
            }
        }

        public void Fill_T08(Dictionary<string, object> dtT08)
        {
            if (T08 == null)
            {
                return;
            }
              DataRow TableRow = T08.NewRow();
            // Keys with no matching column are skipped, and values are stored as strings.
            foreach (string key in dtT08.Keys)
            {
                if (T08.Columns.Contains(key))
                {
                    TableRow[key] = dtT08[key].ToString();
                }
            }
            
            T08.Rows.Add(TableRow);
        }

        public void PreSave()
        {
            if (T08 == null)
            {
                return;
            }
            foreach (DataRow dr in T08.Rows)
            {
                dr["Field01"] = vBase.VouCode;
                dr["t08f14"] = "";
                dr["t08f15"] = "";
                // A non-empty t08f13 must have at least two characters. Its first two select the
                // state code and name when known; otherwise both stay empty.
                if (dr["t08f13"].ToString() != "" && GlobalClass._gstStateName.ContainsKey(dr["t08f13"].ToString().Substring(0, 2)))
                {
                    dr["t08f14"] = dr["t08f13"].ToString().Substring(0, 2);
                    dr["t08f15"] = GlobalClass._gstStateName[dr["t08f13"].ToString().Substring(0, 2)];
                }
            }
            T08.AcceptChanges();
        }
        public void Delete()
        {           
        }
        public void Save()
        {
            //Insert ADJ(Adjest account )
            if (T08 != null && T08.Rows.Count > 0)
            {
                dbh.FillDBF(T08, "'YR" + vBase.YearNo + "\\RKACCT08'");
            }           
        }
    }
}
