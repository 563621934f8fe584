using JalneLia.Class;
using System;
using System.Data;

namespace JalneLia.Import
{
    /// <summary>
    /// The ledger lines (RKACCT01) of a cash or bank voucher, as IEProcess is for the item lines
    /// (RKACCT02): the rows are added by CashBankHandler, stamped with the voucher code here and
    /// written with the voucher.
    /// </summary>
    public class AEProcess
    {
        DbHandler dbh;
        public DataTable T01 = null;

        VouBase vBase;

        public AEProcess(DbHandler _dbh, VouBase _vBase)
        {
            vBase = _vBase;
            dbh = _dbh;
            dbh.conManager.GetData("SELECT * FROM " + "YR" + _vBase.YearNo + "\\" + "RKACCT01 WHERE 1=2", ref T01);
        }

        public void PreSave()
        {
            for (int i = 0; i < T01.Rows.Count; i++)
            {
                T01.Rows[i]["FIELD01"] = vBase.VouCode;
            }
        }

        public void VouValid()
        {
            if (T01.Rows.Count == 0)
            {
                throw new Exception("NO ANY LEDGER ENTRY IN VOUCHER....!!!!");
            }
        }

        public void Save()
        {
            dbh.FillDBF(T01, "'YR" + vBase.YearNo + "\\" + "RKACCT01" + "'");
        }

        public void Delete()
        {
            dbh.conManager.CreateParameters(1);
            dbh.conManager.AddParameter(0, "@FIELD01", vBase.VouCode);
            dbh.conManager.ExecuteNonQuery(CommandType.Text, "DELETE FROM ('YR" + vBase.YearNo + "\\" + "RKACCT01') WHERE FIELD01 = ?");
        }

        public void Reset()
        {
            if (T01 != null)
            {
                T01.Rows.Clear();
                T01.AcceptChanges();
            }
        }
    }
}
