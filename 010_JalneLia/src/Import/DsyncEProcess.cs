/*
 * Writes one SOLMEZAE row per T41 row of a VouBase, but only when the _DS000001 setup flag is on;
 * otherwise Save does nothing. Each row pairs fixed codes with the voucher's FIELD01 and FIELD98,
 * the current time, and a FIELD03 value looked up in rkaccgid.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JalneLia.Import
{
    public class DsyncEProcess
    {
        DbHandler dbh;
        VouBase vBase;
        JalneLia.Class.SyncConfig sConfig;

        public DsyncEProcess(DbHandler _dbh, VouBase _vBase, JalneLia.Class.SyncConfig _sConfig)
        {
            dbh = _dbh;
            vBase = _vBase;
            sConfig = _sConfig;
        }

        public void Save()
        {
            if (!sConfig._mSetup._DS000001)
            {
                return;
            }
            // The ? placeholders are positional, so parameter indexes 0 to 14 must follow the
            // order of the column list.
            string sSql = string.Format(@"INSERT INTO YR{0}\SOLMEZAE (FIELD01, FIELD02, FIELD03, FIELD04, 
                                        FIELD05, FIELD06, FIELD07, FIELD08, FIELD09, FIELD10, FIELD11, 
                                        FIELD12, FIELD13, FIELD14, FIELD15) 
                                        VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)", vBase.YearNo);

            foreach (DataRow drT41 in vBase.T41.Rows)
            {
                // Parameters are set up again for every row, so each insert gets its own 15
                // values.
                dbh.conManager.CreateParameters(15);
                dbh.conManager.AddParameter(0, "@FIELD01", "S");
                dbh.conManager.AddParameter(1, "@FIELD02", "TRAN");
                dbh.conManager.AddParameter(2, "@FIELD03", "A");
                dbh.conManager.AddParameter(3, "@FIELD04", drT41["FIELD01"]);
                dbh.conManager.AddParameter(4, "@FIELD05", "A");
                dbh.conManager.AddParameter(5, "@FIELD06", "T");
                dbh.conManager.AddParameter(6, "@FIELD07", "U0000000");
                dbh.conManager.AddParameter(7, "@FIELD08", "");
                dbh.conManager.AddParameter(8, "@FIELD09", "P");
                dbh.conManager.AddParameter(9, "@FIELD10", DateTime.Now);
                dbh.conManager.AddParameter(10, "@FIELD11", "");
                // This key is pasted into the query text instead of being passed as a parameter,
                // so it goes through SqlText, which throws on a single quote.
                dbh.conManager.AddParameter(11, "@FIELD12", dbh.conManager.GetValue("SELECT FIELD03 FROM rkaccgid WHERE FIELD02 ='" + SqlText(Convert.ToString(drT41["FIELD01"])) + "' AND field01='YRT41'"));
                dbh.conManager.AddParameter(12, "@FIELD13", "");
                dbh.conManager.AddParameter(13, "@FIELD14", drT41["FIELD98"]);
                dbh.conManager.AddParameter(14, "@FIELD15", "");
                dbh.conManager.ExecuteNonQuery(CommandType.Text, sSql);
            }
        }

        /// <summary>
        /// Returns null and quote-free values unchanged; any value with a single quote throws
        /// ArgumentException.
        /// </summary>
        private static string SqlText(string value)
        {
            if (value != null && value.IndexOf('\'') >= 0)
            {
                throw new ArgumentException("Invalid character in key value: " + value);
            }
            return value;
        }
    }
}
