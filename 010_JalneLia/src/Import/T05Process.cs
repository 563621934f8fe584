/*
 * Keeps running balances per account in RKACCT05 for vouchers whose account has an accepted
 * status. The constructor loads an empty copy of the table's columns and fixes the list of
 * accepted statuses. Fill_T05 queues an "O" row per voucher and raises or creates the account's
 * "X" balance row. Existing "X" balances are updated in the database at once, while new rows wait
 * in T05 until Save writes them. Delete takes a voucher's stored "O" amounts back out of the "X"
 * balances.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JalneLia.Import
{
    public class T05Process
    {
        DbHandler dbh;
        VouBase vBase;
        public DataTable T05;
        /// <summary>
        /// Statuses that qualify an account: "PR" always, and the seven others only when _GE00NPR4
        /// is on.
        /// </summary>
        List<string> AccStatus = new List<string>();

        public T05Process(DbHandler _dbh, VouBase _vBase, JalneLia.Class.SyncConfig sConfig)
        {
            dbh = _dbh;
            vBase = _vBase;
            // WHERE 1=2 matches no row, so T05 starts empty but with the table's columns.
            dbh.conManager.GetData("SELECT * FROM YR" + _vBase.YearNo + "\\RKACCT05 WHERE 1=2", ref T05);
            AccStatus.Add("PR");
            if (sConfig._mSetup._GE00NPR4)
            {
                AccStatus.Add("CA");
                AccStatus.Add("DA");
                AccStatus.Add("LA");
                AccStatus.Add("CL");
                AccStatus.Add("SL");
                AccStatus.Add("UL");
                AccStatus.Add("LI");
            }
        }

        public void Fill_T05(DataRow drT41)
        {
            // Throws when the constructor's load left T05 null or when no row is given.
            if (T05 == null || drT41 == null)
            {
                throw (new Exception("NOT VALIED DATA."));
            }
            string account = SqlText(drT41["Field04"].ToString());
            // Only an account whose RKACCM01 row has Field08 '2' and a status in AccStatus gets
            // entries. Any other account returns with nothing queued and no balance changed.
            string sStatus = dbh.conManager.GetValue("SELECT Field07 FROM YR" + vBase.YearNo + "\\RKACCM01 WHERE Field08 = '2' AND Field01='" + account + "' ");
            if (!AccStatus.Contains(sStatus))
            {
                return;
            }

            string sBalance = dbh.conManager.GetValue("SELECT FIELD10 FROM YR" + vBase.YearNo + "\\RKACCT05 WHERE Field04='X' AND Field05='" + account + "'");
            // With no "X" row in the database yet, the amount is added to the "X" row an earlier
            // call queued for the account, or, if there is none, one is queued with the voucher
            // amount as the opening balance. Otherwise the amount is added directly in the
            // database. For example, 500 + 200 becomes 700.
            DataRow[] queuedX = T05.Select("FIELD04 = 'X' AND FIELD05 = '" + account + "'");
            if (sBalance == "" && queuedX.Length > 0)
            {
                queuedX[0]["FIELD10"] = (double.Parse(queuedX[0]["FIELD10"].ToString()) + double.Parse(drT41["Field06"].ToString())).ToString();
            }
            else if (sBalance == "")
            {
                DataRow drX = T05.NewRow();
                drX["FIELD04"] = "X";
                drX["FIELD05"] = drT41["Field04"].ToString();
                drX["FIELD06"] = 0;
                drX["FIELD10"] = drT41["Field06"].ToString();
                drX["FIELD11"] = 0d;
                drX["FIELD12"] = 0;
                drX["FIELD22"] = "1899/12/30";
                drX["FIELD32"] = 0;
                drX["FIELD75"] = "0";
                drX["t05f45"] = 0;

                T05.Rows.Add(drX);
            }
            else
            {
                // double.Parse throws on a balance or amount it cannot read; Delete, by contrast,
                // skips a balance it cannot parse.
                sBalance = (double.Parse(sBalance) + double.Parse(drT41["Field06"].ToString())).ToString();
                dbh.conManager.ExecuteNonQuery(CommandType.Text, "UPDATE YR" + vBase.YearNo + "\\RKACCT05 SET Field10 = " + sBalance + " WHERE Field04 = 'X' AND Field05 = '" + account + "'");
            }
            // Each qualifying call queues one "O" row with the voucher code, account, amount, date
            // and year number. Delete later selects these rows by Field01.
            DataRow drO = T05.NewRow();
            drO["FIELD01"] = drT41["Field01"].ToString();
            drO["FIELD02"] = "   2";
            drO["FIELD04"] = "O";
            drO["FIELD05"] = drT41["Field04"].ToString();
            drO["FIELD06"] = 1;
            drO["FIELD10"] = drT41["Field06"].ToString();
            drO["FIELD11"] = 0d;
            drO["FIELD12"] = 0;
            drO["FIELD22"] = drT41["Field02"].ToString();
            drO["FIELD32"] = 0;
            drO["FIELD33"] = "N";
            drO["FIELD75"] = "0";
            drO["t05f45"] = vBase.YearNo;

            T05.Rows.Add(drO);
        }

        /// <summary>
        /// Undoes Fill_T05. It subtracts each "O" row's amount from its account's "X" balance, then
        /// deletes all "O" rows of the voucher. If the balance cannot be parsed, it is left as is.
        /// </summary>
        public void Delete()
        {
            DataTable dtVou = new DataTable();
            // Only stored "O" rows are read; rows still queued in T05 are not touched.
            dbh.conManager.GetData("SELECT Field05, FIELD10 FROM YR" + vBase.YearNo + "\\RKACCT05 WHERE Field04='O' AND Field01='" + SqlText(Convert.ToString(vBase.VouCode)) + "' ", ref dtVou);
            if (dtVou.Rows.Count > 0)
            {
                foreach (DataRow drVou in dtVou.Rows)
                {
                    // The balance is read afresh for each "O" row, so several rows on one account
                    // reduce it in turn: 700 less 200 gives 500.
                    string bal = dbh.conManager.GetValue("SELECT FIELD10 FROM YR" + vBase.YearNo + "\\RKACCT05 WHERE Field04='X' AND Field05='" + drVou["Field05"].ToString() + "' ");
                    double v;
                    if (Double.TryParse(bal, out v))
                    {
                        v = v - double.Parse(drVou["Field10"].ToString());
                        dbh.conManager.ExecuteNonQuery(CommandType.Text, "UPDATE YR" + vBase.YearNo + "\\RKACCT05 SET Field10 = " + v.ToString() + " WHERE Field04 = 'X' AND Field05 = '" + drVou["Field05"].ToString() + "'");
                    }
                }
                // The "O" rows are deleted only after every balance has been adjusted, and only
                // when some exist.
                dbh.conManager.ExecuteNonQuery(CommandType.Text, "Delete FROM YR" + vBase.YearNo + "\\RKACCT05 WHERE Field04='O' AND Field01='" + SqlText(Convert.ToString(vBase.VouCode)) + "' ");
            }
        }

        private static string SqlText(string value)
        {
            if (value != null && value.IndexOf('\'') >= 0)
            {
                throw new ArgumentException("Invalid character in key value: " + value);
            }
            return value;
        }

        public void Save()
        {
            // Nothing is written when no row was queued. FillDBF receives the table name already
            // wrapped in quotes.
            if (T05.Rows.Count > 0)
            {
                dbh.FillDBF(T05, "'YR" + vBase.YearNo + "\\RKACCT05'");
            }
        }
    }
}
