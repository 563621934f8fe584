/*
 * Holds the item-entry rows of one voucher for the year's RKACCT02 table. The constructor loads
 * only the table's schema; the caller adds rows, PreSave stamps defaults taken from vBase.vd by
 * row index, VouValid rejects an empty voucher, and Save writes the rows through FillDBF. Delete
 * removes stored rows by voucher code, and Reset empties T02 for reuse.
 */
using JalneLia.Class;
using System;
using System.Data;

namespace JalneLia.Import
{
    public class IEProcess
    {
        DbHandler dbh;
        public DataTable T02 = null;

        VouBase vBase;

        public IEProcess(DbHandler _dbh, VouBase _vBase)
        {
            vBase = _vBase;
            dbh = _dbh;
            // The always-false WHERE 1=2 returns the column layout with no rows.
            dbh.conManager.GetData("SELECT * FROM " + "YR" + _vBase.YearNo + "\\" + "RKACCT02 WHERE 1=2", ref T02);
        }

        public void PreSave()
        {
            if (T02.Rows.Count > 0)
            {
                FillDefaultValue_T02();
            }
        }

        public void VouValid()
        {
            if (T02.Rows.Count == 0)
            {
                throw new Exception("NO ANY ITEM ENTRY IN VOUCHER....!!!!");
            }
        }

        public void Save()
        {
            dbh.FillDBF(T02, "'YR" + vBase.YearNo + "\\" + "RKACCT02" + "'");
        }

        public void Delete()
        {
            dbh.conManager.ExecuteNonQuery(CommandType.Text, "DELETE FROM ('YR" + vBase.YearNo + "\\" + "RKACCT02') WHERE FIELD01 = '" + vBase.VouCode + "' ");
        }

        public void FillDefaultValue_T02()
        {
            for (int i = 0; i < T02.Rows.Count; i++)
            {
                // Row i of T02 is paired with entry i of vd.RKACCT02, so that list must have at
                // least as many entries, in the same order.
                T02.Rows[i]["FIELD34"] = vBase.vd.RKACCT02[i]["FIELD09"];
                // T02F46 is copied from FIELD08 only when the source entry has no T02F46 key of
                // its own.
                if (!vBase.vd.RKACCT02[i].ContainsKey("T02F46"))
                {
                    T02.Rows[i]["T02F46"] = vBase.vd.RKACCT02[i]["FIELD08"];
                }
                T02.Rows[i]["FIELD01"] = vBase.VouCode;
                T02.Rows[i]["FIELD04"] = "X";
                T02.Rows[i]["FIELD05"] = "D";
                // Every row gets the total item count, e.g. 3 on each row of a three-item voucher.
                T02.Rows[i]["FIELD10"] = T02.Rows.Count;
                // Empty source values for FIELD21 and FIELD22 are stored as 0.
                T02.Rows[i]["FIELD21"] = vBase.vd.RKACCT02[i]["FIELD21"].ToString() != "" ? vBase.vd.RKACCT02[i]["FIELD21"] : 0;
                T02.Rows[i]["FIELD22"] = vBase.vd.RKACCT02[i]["FIELD22"].ToString() != "" ? vBase.vd.RKACCT02[i]["FIELD22"] : 0;
                T02.Rows[i]["FIELD26"] = "";
                T02.Rows[i]["FIELD27"] = "";
                T02.Rows[i]["FIELD38"] = "N";
                T02.Rows[i]["T02F45"] = vBase.YearNo;
                T02.Rows[i]["FIELD85"] = 0;
                T02.Rows[i]["T02F97"] = "01";
                T02.Rows[i]["T02F96"] = "G";
            }
        }

        public void Reset()
        {
            if (T02 != null)
            {
                T02.Rows.Clear();
                // AcceptChanges after Clear leaves no pending deleted rows in the table.
                T02.AcceptChanges();
            }
        }
    }
}
