/*
 * Applies one import table to the database, one column at a time: each column name is the target
 * table, the column's first value is an operation code ("A" to add, "D" to delete) and its other
 * distinct values are Field01 codes. The database handler passed to the constructor runs the
 * lookups, deletes and bulk fills, so it must be ready before Import is called.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace JalneLia.Import
{
    class UFieldHandler
    {
        DbHandler Dbh;
        Class.SyncConfig SConfig;
        msyncMain MSync;
        public UFieldHandler(DbHandler db, Class.SyncConfig config, msyncMain mainSync)
        {
            this.Dbh = db;
            this.SConfig = config;
            this.MSync = mainSync;
        }
        /// <summary>
        /// Returns false if any delete batch removes no rows or any step throws; otherwise returns
        /// true, including for an empty table.
        /// </summary>
        public bool Import(DataTable table)
        {
            bool flag = true;
            // A table carrying an error column is skipped and still counts as a success.
            if (table.Columns.Contains("ERROR")    || table.Columns.Contains("Error"))
            {
                return true;
            }
            try
            {
                string opr = "";
                if (table.Rows.Count > 0)
                {
                    List<string> spCodes = new List<string>();
                    foreach (DataColumn col in table.Columns)
                    {
                        // Distinct values only: a column ["D","a","a","b"] gives ["D","a","b"], so
                        // the op is "D" and codes a and b are handled once each.
                        DataTable newTable = table.DefaultView.ToTable(true, col.ColumnName);
                        //--Take Operation---------------
                        opr = newTable.Rows[0][0].ToString();
                        //--End---------------
                        newTable.Rows.RemoveAt(0);
                        foreach (DataRow row in newTable.AsEnumerable())
                        {
                            // Counts rows whose trimmed Field01 matches this code; quotes are
                            // doubled to keep the literal intact.
                            int spcode = Convert.ToInt32(Dbh.conManager.GetValue("Select count(Field01) from " + col.ColumnName + " where trim(Field01) = trim('" + row[col.ColumnName].ToString().Trim().Replace("'", "''") + "')"));
                            if (opr.Equals("A"))
                            {
                                string tableName = col.ColumnName;
                                DataTable dt = newTable;
                                // The whole remaining column is bulk-filled as field01 on the
                                // first pass, and the break stops further per-row work.
                                dt.Columns[0].ColumnName = "field01";
                                Dbh.FillDBF(dt, tableName);
                                break;
                            }
                            else
                            {
                                // Only non-empty codes that already exist are queued for deletion.
                                if (opr.Equals("D") && !row[0].Equals("") && (spcode > 0))
                                    spCodes.Add(row[col.ColumnName].ToString());
                            }
                        }
                        if (spCodes.Count > 0)
                        {
                            string rid = "";
                            string qry = "";
                            int result = 0;
                            foreach (string sp in spCodes)
                            {
                                rid = "('" + sp.Replace("'", "''") + "')";

                                if (opr.Equals("A"))
                                {
                                    result = 1;
                                }
                                else if (opr.Equals("D"))
                                {
                                    qry = "Delete from " + col.ColumnName + " Where trim(field01) in " + rid + ";";
                                    result = result + Dbh.conManager.ExecuteNonQuery(CommandType.Text, qry);
                                }
                            }
                            // Fails the import when the summed affected-row count for this column
                            // is zero.
                            if (result < 1)
                            {
                                flag = false;
                            }
                        }
                        // Cleared so codes queued for one column are not reused for the next.
                        spCodes.Clear();
                    }
                }
            }
            catch (Exception)
            {
                // Any database or conversion error ends processing of all remaining columns.
                flag = false;
            }
            return flag;
        }
    }
}
