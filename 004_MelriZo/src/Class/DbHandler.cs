/*
 * Opens a Visual FoxPro OLE DB connection to a data path and turns queries over its tables into
 * DataTables. The constructor can derive a month's first and last day from a period string, probes
 * the path with VFPOledb, then opens a ConnectionManager and sets isConnected. If any of these
 * steps fail, isConnected stays false and conManager may be null. Six Prisavo loaders share one
 * pattern: they drop and recreate a one-column helper table, fill it with the distinct T52F01 keys
 * of a G1 table, and join RKACCT52 with account and master tables to it. They keep rows whose
 * T52F03 is '2', and EXEMP also keeps '3'. Every loader returns null when an exception reaches it.
 */
using System;
using System.Data;
using LorbeDor;
using System.Windows.Forms;

namespace MelriZo.Class
{
    public class DbHandler
    {
        /// <summary>
        /// Set true only after the connection opened; otherwise conManager may be null and loaders
        /// fall into their catch blocks.
        /// </summary>
        public bool isConnected = false;
        public string startDate;
        public string endDate;
        /// <summary>
        /// A FoxPro strict-date filter on t52.T52F02 from startDate to endDate inclusive; with no
        /// period given, the braces hold empty text.
        /// </summary>
        public string dateCondition;
        public ConnectionManager conManager;
        /// <summary>
        /// fp is a month and year in MMyyyy form; an empty fp skips the date range.
        /// </summary>
        public DbHandler(string dbPath, string fp="")
        {
            try
            {
                if (!string.IsNullOrEmpty(fp))
                {
                    // Parsing uses the current culture; text not in MMyyyy form throws, the error
                    // is logged below, and no connection is opened.
                    DateTime myDate = DateTime.ParseExact(fp, "MMyyyy", null);
                    startDate = new DateTime(myDate.Year, myDate.Month, 1).ToString("yyyy-MM-dd");
                    // The last day is the first of the next month minus one day, so month 02 ends
                    // on the 28th, or on the 29th in a leap year, and month 12 rolls into the next
                    // year before stepping back to the 31st.
                    endDate = new DateTime(myDate.Year, myDate.Month, 1).AddMonths(1).AddDays(-1).ToString("yyyy-MM-dd");
                }
                // The connection is opened only when the probe succeeds; a failed probe has
                // already logged its own error.
                if (VFPOledbAvailable(dbPath))
                {
                    conManager = new ConnectionManager(DataProvider.VFPOledb);
                    conManager.ConnectionString = "Provider=vfpoledb;Data Source=" + dbPath + ";Collating Sequence=general;";
                    conManager.Open();
                    dateCondition = " t52.T52F02 >={^" +startDate + "} AND t52.T52F02 <={^" + endDate+ "} ";
                    isConnected = true;
                }
            }
            catch(Exception ex)
            {
                GlobalClass.WriteLog(ex,GlobalClass.LogType.Error);  
            }
        }

        /// <summary>
        /// Only clears the conManager reference.
        /// </summary>
        ~DbHandler()
        {
            conManager = null;
        }

        /// <summary>
        /// Returns whether constructing a VFPOledb for dbPath and closing it succeeds; any
        /// exception is logged and turned into false.
        /// </summary>
        public bool VFPOledbAvailable(string dbPath)
        {
            try
            {
                new VFPOledb(dbPath).Close();
                return true;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex,GlobalClass.LogType.Error);  
                return false;
            }
        }

        /// <summary>
        /// Drops a helper table left over from an earlier call. A missing table is not an error.
        /// </summary>
        private void DropHelperTable(string tableName)
        {
            // Every exception from the DROP is ignored, not only a missing table, so a table that
            // could not be dropped surfaces as a CREATE TABLE failure next.
            try
            {
                conManager.ExecuteNonQuery(CommandType.Text, "DROP TABLE " + tableName);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// dbName goes straight into FROM, and a non-blank orderBy goes into ORDER BY, e.g.
        /// RKACCT52 with T52F02 gives SELECT * FROM RKACCT52 order by T52F02. GetData logs its own
        /// failures and leaves dbTable as created here, so a failed query returns an empty table;
        /// null comes back when conManager is null.
        /// </summary>
        public DataTable LoadDBFInDataTable(string dbName,string orderBy)
        {
            try
            {
                DataTable dbTable = new DataTable();
                if(string.IsNullOrWhiteSpace(orderBy))
                {
                    conManager.GetData("SELECT * FROM "+dbName, ref dbTable);
                }
                else
                {
                    conManager.GetData("SELECT * FROM " + dbName + " order by " + orderBy, ref dbTable);
                }
                return dbTable;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex,GlobalClass.LogType.Error);  
                return null;
            }
        }

        /// <summary>
        /// The steps run in a fixed order of drop, create, fill and then query, because the final
        /// join reads G1B2B_New. A failure in the create or insert comes back here as null, while a
        /// failed SELECT is logged inside GetData and yields an empty table.
        /// </summary>
        public DataTable LoadDBFInDataTable_PrisavoB2B(string dbName)
        {
            try
            {
                DataTable dbTable = new DataTable();
                // CREATE TABLE fails if G1B2B_New is left over from an earlier call, so any such
                // table is dropped first.
                DropHelperTable("G1B2B_New");
                string DbCreateG1B2B = "CREATE TABLE G1B2B_New(T52F01 CHAR(12))";
                conManager.ExecuteNonQuery(CommandType.Text, DbCreateG1B2B);
                                
                // GROUP BY keeps one row per T52F01, so a key listed three times in G1B2B still
                // matches each RKACCT52 row once instead of three times.
                string DbInsertG1B2B = "Insert into  G1B2B_New(T52F01) Select T52F01 From G1B2B Group by T52F01";
                conManager.ExecuteNonQuery(CommandType.Text, DbInsertG1B2B);

                // The inner joins drop any RKACCT52 row that lacks a match in RKACCT41, RKACCM01,
                // RKACCT02, RKACCM21 or the helper table. RKACCT02 is matched on two key columns
                // joined end to end on each side. Round(...,2) keeps two decimals, e.g. 10.126
                // becomes 10.13.
                conManager.GetData("SELECT t52.T52F01,m01.M01F05 as mpm01f05,m01.FIELD02 as Mpm01f02, t41.FIELD12 as TAFIELD12,t41.T41F83 as TAT41F83,\r\n" +
                                                   "t52.T52F02,t52.T52F03,t52.T52F08, t52.T52F11, t52.T52F43, t52.T52F06, t52.T52F44, t52.T52F13, \r\n" +
                                                    "t52.T52F42, t52.T52F14, t52.T52F15, t52.T52F16, \r\n" +
                                                    "t52.T52F17,t52.T52F18, t52.T52F19,t52.T52F46,t52.T52F39\r\n" +
                                                   ", Round(t41.FIELD06,2) as TAFIELD06\r\n" +
                                                   ", t52.T52F18 as T52F18,t02.FIELD06 as T02FIELD06,t02.FIELD21 as T02FIELD21,m21.M21F28 as Pam21F28\r\n" +

                                    "FROM RKACCT52 t52 JOIN RKACCT41 t41 ON t52.T52F01 = t41.FIELD01                                      \r\n" +
                                                      "JOIN RKACCM01 m01 ON t52.T52F35 = m01.FIELD01\r\n" +
                                                      "JOIN RKACCT02 t02 ON (t52.T52F01 + t52.T52F09) = (t02.FIELD01 + t02.FIELD09)\r\n" +
                                                      "JOIN RKACCM21 m21 ON t02.FIELD03 = m21.FIELD01\r\n" +
                                                      "JOIN G1B2B_New g1 ON t52.T52f01 = g1.T52F01\r\n" +
                                      "WHERE t52.T52F03='2' " , ref dbTable);
                return dbTable;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                return null;
            }
        }

      

        /// <summary>
        /// Follows the same drop, create, fill and query order as the B2B loader, built on G1B2CS.
        /// </summary>
        public DataTable LoadDBFInDataTable_PrisavoB2CS(string dbName)
        {
            try
            {
                DataTable dbTable = new DataTable();
                // Any G1B2CS_New left over from an earlier call is dropped first.
                DropHelperTable("G1B2CS_New");
                string DbCreateG1B2CS = "CREATE TABLE G1B2CS_New(T52F01 CHAR(12))";
                conManager.ExecuteNonQuery(CommandType.Text, DbCreateG1B2CS);

                string DbInsertG1B2CS = "Insert into  G1B2CS_New(T52F01) Select T52F01 From G1B2CS Group by T52F01";
                conManager.ExecuteNonQuery(CommandType.Text, DbInsertG1B2CS);
                // Left joins to RKACCT41, RKACCM01 and RKACCT08 keep RKACCT52 rows that have no
                // match there, with nulls in those columns. RKACCT02, RKACCM21 and the helper
                // table are still inner joins, so a row missing from any of them is dropped.
                // Party1 comes from RKACCM01 and Party2 from RKACCT08.
                conManager.GetData("SELECT t52.T52F01,m01.FIELD02 as Party1,t08.FIELD02 as Party2, t41.FIELD12 as TAFIELD12,t41.T41F83 as TAT41F83,\r\n" +
                                                   "t52.T52F02,t52.T52F03,t52.T52F08, t52.T52F11, t52.T52F43, t52.T52F06, t52.T52F44, t52.T52F13, \r\n" +
                                                    "t52.T52F42, t52.T52F14, t52.T52F15, t52.T52F16, \r\n" +
                                                    "t52.T52F17,t52.T52F18, t52.T52F19,t52.T52F46,t52.T52F39\r\n" +
                                                   ", Round(t41.FIELD06,2) as TAFIELD06\r\n" +
                                                   ", t52.T52F18 as T52F18,t02.FIELD06 as T02FIELD06,t02.FIELD21 as T02FIELD21,m21.M21F28 as Pam21F28\r\n" +

                                    "FROM RKACCT52 t52 left JOIN RKACCT41 t41 ON t52.T52F01 = t41.FIELD01\r\n" +
                                                      "LEFT JOIN RKACCM01 m01 ON t52.T52F35 = m01.FIELD01\r\n" +
                                                      "LEFT JOIN RKACCT08 t08 ON t52.T52F01 = t08.FIELD01\r\n" +
                                                      "JOIN RKACCT02 t02 ON (t52.T52F01 + t52.T52F09) = (t02.FIELD01 + t02.FIELD09)\r\n" +
                                                      "JOIN RKACCM21 m21 ON t02.FIELD03 = m21.FIELD01\r\n" +
                                                      "JOIN G1B2CS_New g1 ON t52.T52F01 = g1.T52f01\r\n" +
                                      "WHERE t52.T52F03='2' ", ref dbTable);

                return dbTable;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                return null;
            }
        }

        /// <summary>
        /// Follows the same drop, create, fill and query order, built on G1B2CL.
        /// </summary>
        public DataTable LoadDBFInDataTable_PrisavoB2CL(string dbName)
        {
            try
            {
                DataTable dbTable = new DataTable();


                // Any G1B2CL_New left over from an earlier call is dropped first.
                DropHelperTable("G1B2CL_New");
                string DbCreateG1B2CL = "CREATE TABLE G1B2CL_New(T52F01 CHAR(12))";
                conManager.ExecuteNonQuery(CommandType.Text, DbCreateG1B2CL);

                string DbInsertG1B2CL = "Insert into  G1B2CL_New(T52F01) Select T52F01 From G1B2CL Group by T52F01";
                conManager.ExecuteNonQuery(CommandType.Text, DbInsertG1B2CL);

                // Differs from the B2CS query only in joining RKACCT41 as an inner join, so rows
                // with no RKACCT41 match are dropped here; RKACCM01 and RKACCT08 stay left joins.
                conManager.GetData("SELECT t52.T52F01,m01.FIELD02 as Party1,t08.FIELD02 as Party2, t41.FIELD12 as TAFIELD12,t41.T41F83 as TAT41F83,\r\n" +
                                                   "t52.T52F02,t52.T52F03,t52.T52F08, t52.T52F11, t52.T52F43, t52.T52F06, t52.T52F44, t52.T52F13, \r\n" +
                                                    "t52.T52F42, t52.T52F14, t52.T52F15, t52.T52F16, \r\n" +
                                                    "t52.T52F17,t52.T52F18, t52.T52F19,t52.T52F46,t52.T52F39\r\n" +
                                                   ", Round(t41.FIELD06,2) as TAFIELD06\r\n" +
                                                   ", t52.T52F18 as T52F18,t02.FIELD06 as T02FIELD06,t02.FIELD21 as T02FIELD21,m21.M21F28 as Pam21F28\r\n" +

                                    "FROM RKACCT52 t52 JOIN RKACCT41 t41 ON t52.T52F01 = t41.FIELD01\r\n" +
                                                      "LEFT JOIN RKACCM01 m01 ON t52.T52F35 = m01.FIELD01" +

                                                      "\r\n LEFT JOIN RKACCT08 t08 ON t52.T52F01 = t08.FIELD01" +
                                                      "\r\n JOIN RKACCT02 t02 ON (t52.T52F01 + t52.T52F09) = (t02.FIELD01 + t02.FIELD09)\r\n" +
                                                      "JOIN RKACCM21 m21 ON t02.FIELD03 = m21.FIELD01\r\n" +
                                                      "JOIN G1B2CL_New g1 ON t52.T52F01 = g1.T52f01\r\n" +
                                      "WHERE t52.T52F03='2'", ref dbTable);
                return dbTable;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                return null;
            }
        }

        /// <summary>
        /// Needs no helper table; it reads G1CDNR directly and returns all of its columns plus
        /// rounded field06 and several looked-up columns.
        /// </summary>
        public DataTable LoadDBFInDataTable_PrisavoCDNR(string dbName)
        {
            try
            {
                DataTable dbTable = new DataTable();
                // RKACCT41 is matched on text trimmed on both sides, so surrounding spaces do not
                // block a match, and this inner join drops rows that have no match. NOT EMPTY
                // drops rows whose Tqt56f03 is blank. RKACCT02 matches on T52F01 alone, so a
                // G1CDNR row repeats once per matching RKACCT02 row.
                conManager.GetData("SELECT a.*,Round(t41.field06,2) as field06,t02.FIELD21 as T02FIELD21,m21.M21F28 as Pam21F28,m01.FIELD02 as Mpm01f02,t56.T56f02\r\n" +
                                    "FROM G1CDNR as a \r\n"+
                                    "join RKACCT41 as t41 on ALLTRIM(a.Tqt56f03)=ALLTRIM(t41.Field12)\r\n" +
                                    "left join RKACCT53 t53 ON t53.T53F01 = a.T52F01\r\n" +
                                    "left join RKACCT56 t56 ON (a.T52F01 + a.T52F09) = (t56.T56F01 + t56.T56F09)\r\n" +
                                    "left join RKACCM01 m01 ON a.T52F35 = m01.FIELD01 \r\n" +
                                    "left join RKACCT02 t02 on a.T52F01=t02.FIELD01 \r\n" +
                                    "left join RKACCM21 m21 ON t02.FIELD03 = m21.FIELD01" +

                                    "  where NOT EMPTY(a.Tqt56f03) ", ref dbTable);
                return dbTable;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                return null;
            }
        }

        /// <summary>
        /// Follows the same drop, create, fill and query order, built on G1EXEMP.
        /// </summary>
        public DataTable LoadDBFInDataTable_PrisavoEXEMP(string dbName)
        {
            try
            {
                DataTable dbTable = new DataTable();
                // Any G1EXEMP_New left over from an earlier call is dropped first.
                DropHelperTable("G1EXEMP_New");
                string DbCreateG1EXEMP = "CREATE TABLE G1EXEMP_New(T52F01 CHAR(12))";
                conManager.ExecuteNonQuery(CommandType.Text, DbCreateG1EXEMP);

                string DbInsertG1EXEMP = "Insert into  G1EXEMP_New(T52F01) Select T52F01 From G1EXEMP Group by T52F01";
                conManager.ExecuteNonQuery(CommandType.Text, DbInsertG1EXEMP);

                // Unlike the other helper-table loaders, it also keeps T52F03 = '3' and joins
                // neither RKACCT02 nor RKACCM21, so the T02 and Pam21 columns are absent from its
                // result.
                conManager.GetData("SELECT t52.T52F01,m01.M01F05 as mpm01f05,m01.FIELD02 as Mpm01f02, t41.FIELD12 as TAFIELD12,t41.T41F83 as TAT41F83,\r\n" +
                                                   "t52.T52F02,t52.T52F03,t52.T52F08, t52.T52F11, t52.T52F43, t52.T52F06, t52.T52F44, t52.T52F13, \r\n" +
                                                    "t52.T52F42, t52.T52F14, t52.T52F15, t52.T52F16, \r\n" +
                                                    "t52.T52F17,t52.T52F18, t52.T52F19,t52.T52F46,t52.T52F39\r\n" +
                                                   ", Round(t41.FIELD06,2) as TAFIELD06\r\n" +
                                                   ", t52.T52F18 as T52F18\r\n" +

                                    "FROM RKACCT52 t52 JOIN RKACCT41 t41 ON t52.T52F01 = t41.FIELD01                                      \r\n" +
                                                      "JOIN RKACCM01 m01 ON t52.T52F35 = m01.FIELD01\r\n" +
                                                      "JOIN G1EXEMP_New g1 ON t52.T52f01 = g1.T52F01\r\n" +

                                      "WHERE (t52.T52F03='2' OR t52.T52F03='3') ", ref dbTable);
                return dbTable;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                return null;
            }
        }


        /// <summary>
        /// Follows the same pattern on G1AT; its query matches the B2B loader's except that it
        /// joins G1AT_New.
        /// </summary>
        public DataTable LoadDBFInDataTable_PrisavoAT(string dbName)
        {
            try
            {
                DataTable dbTable = new DataTable();
                // Any G1AT_New left over from an earlier call is dropped first.
                DropHelperTable("G1AT_New");
                string DbCreateG1AT = "CREATE TABLE G1AT_New(T52F01 CHAR(12))";
                conManager.ExecuteNonQuery(CommandType.Text, DbCreateG1AT);

                string DbInsertG1AT = "Insert into  G1AT_New(T52F01) Select T52F01 From G1AT Group by T52F01";
                conManager.ExecuteNonQuery(CommandType.Text, DbInsertG1AT);

                conManager.GetData("SELECT t52.T52F01,m01.M01F05 as mpm01f05,m01.FIELD02 as Mpm01f02, t41.FIELD12 as TAFIELD12,t41.T41F83 as TAT41F83,\r\n" +
                                                   "t52.T52F02,t52.T52F03,t52.T52F08, t52.T52F11, t52.T52F43, t52.T52F06, t52.T52F44, t52.T52F13, \r\n" +
                                                    "t52.T52F42, t52.T52F14, t52.T52F15, t52.T52F16, \r\n" +
                                                    "t52.T52F17,t52.T52F18, t52.T52F19,t52.T52F46,t52.T52F39\r\n" +
                                                   ", Round(t41.FIELD06,2) as TAFIELD06\r\n" +
                                                   ", t52.T52F18 as T52F18,t02.FIELD06 as T02FIELD06,t02.FIELD21 as T02FIELD21,m21.M21F28 as Pam21F28\r\n" +

                                    "FROM RKACCT52 t52 JOIN RKACCT41 t41 ON t52.T52F01 = t41.FIELD01                                      \r\n" +
                                                      "JOIN RKACCM01 m01 ON t52.T52F35 = m01.FIELD01\r\n" +
                                                      "JOIN RKACCT02 t02 ON (t52.T52F01 + t52.T52F09) = (t02.FIELD01 + t02.FIELD09)\r\n" +
                                                      "JOIN RKACCM21 m21 ON t02.FIELD03 = m21.FIELD01\r\n" +
                                                      "JOIN G1AT_New g1 ON t52.T52f01 = g1.T52F01\r\n" +
                                      "WHERE t52.T52F03='2' ", ref dbTable);
                return dbTable;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                return null;
            }
        }

        /// <summary>
        /// Follows the same drop, create, fill and query order, built on G1EXP.
        /// </summary>
        public DataTable LoadDBFInDataTable_PrisavoEXP(string dbName)
        {
            try
            {
                DataTable dbTable = new DataTable();
                // Any G1EXP_New left over from an earlier call is dropped first.
                DropHelperTable("G1EXP_New");
                string DbCreateG1EXP = "CREATE TABLE G1EXP_New(T52F01 CHAR(12))";
                conManager.ExecuteNonQuery(CommandType.Text, DbCreateG1EXP);

                string DbInsertG1EXP = "Insert into  G1EXP_New(T52F01) Select T52F01 From G1EXP Group by T52F01";
                conManager.ExecuteNonQuery(CommandType.Text, DbInsertG1EXP);

                // Adds RKACCT53 columns under PQ aliases. Because RKACCT53 is an inner join, an
                // RKACCT52 row with no RKACCT53 match is left out, and a row with several matches
                // appears once per match.
                conManager.GetData("SELECT t52.T52F01,m01.M01F05 as mpm01f05,m01.FIELD02 as Mpm01f02, t41.FIELD12 as TAFIELD12,t41.T41F83 as TAT41F83,\r\n" +
                                                   "t52.T52F02,t52.T52F03,t52.T52F08, t52.T52F11, t52.T52F43, t52.T52F06, t52.T52F44, t52.T52F13, \r\n" +
                                                    "t52.T52F42, t52.T52F14, t52.T52F15, t52.T52F16, \r\n" +
                                                    "t52.T52F17,t52.T52F18, t52.T52F19,t52.T52F46,t52.T52F39,\r\n" +
                                                    "Round(t41.FIELD06,2) as TAFIELD06,\r\n" +
                                                    "t53.T53F07 as PQT53F07,t53.T53F08 as PQT53F08,t53.T53F09 as PQT53F09,\r\n" +
                                                    "t52.T52F18 as T52F18,t02.FIELD06 as T02FIELD06,t02.FIELD21 as T02FIELD21,m21.M21F28 as Pam21F28\r\n" +

                                    "FROM RKACCT52 t52 JOIN RKACCT41 t41 ON t52.T52F01 = t41.FIELD01                                      \r\n" +
                                                      "JOIN RKACCM01 m01 ON t52.T52F35 = m01.FIELD01\r\n" +

                                                      "JOIN RKACCT02 t02 ON (t52.T52F01 + t52.T52F09) = (t02.FIELD01 + t02.FIELD09)\r\n" +
                                                      "JOIN RKACCM21 m21 ON t02.FIELD03 = m21.FIELD01\r\n" +
                                                      "JOIN RKACCT53 t53 ON t52.T52F01 = t53.T53F01\r\n" +

                                                      "JOIN G1EXP_New g1 ON t52.T52F01 = g1.T52F01\r\n" +
                                      "WHERE t52.T52F03='2' ", ref dbTable);
                return dbTable;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                return null;
            }
        }

        /// <summary>
        /// Joins G2B2B directly, with no helper table or GROUP BY, so a T52F01 listed n times there
        /// yields each matching RKACCT52 row n times. It takes t41.FIELD10 as TAFIELD10 where the
        /// G1 loaders take FIELD12.
        /// </summary>
        public DataTable LoadDBFInDataTable_G2PrisavoB2B(string dbName)
        {
            try
            {
                DataTable dbTable = new DataTable();
                conManager.GetData("SELECT t52.T52F01,m01.M01F05 as mpm01f05,m01.FIELD02 as Mpm01f02, t41.FIELD10 as TAFIELD10,t41.T41F83 as TAT41F83,\r\n" +
                                                   "t52.T52F02,t52.T52F03,t52.T52F08, t52.T52F11, t52.T52F43, t52.T52F06, t52.T52F44, t52.T52F13, \r\n" +
                                                    "t52.T52F42, t52.T52F14, t52.T52F15, t52.T52F16, \r\n" +
                                                    "t52.T52F17,t52.T52F18, t52.T52F19,t52.T52F46,t52.T52F39\r\n" +
                                                   ", Round(t41.FIELD06,2) as TAFIELD06\r\n" +
                                                   ", t52.T52F18 as T52F18,t02.FIELD06 as T02FIELD06,t02.FIELD21 as T02FIELD21,m21.M21F28 as Pam21F28\r\n" +

                                    "FROM RKACCT52 t52 JOIN RKACCT41 t41 ON t52.T52F01 = t41.FIELD01                                      \r\n" +
                                                      "JOIN RKACCM01 m01 ON t52.T52F35 = m01.FIELD01\r\n" +
                                                      "JOIN RKACCT02 t02 ON (t52.T52F01 + t52.T52F09) = (t02.FIELD01 + t02.FIELD09)\r\n" +
                                                      "JOIN RKACCM21 m21 ON t02.FIELD03 = m21.FIELD01\r\n" +
                                                      "JOIN G2B2B g2 ON t52.T52f01 = g2.T52F01\r\n" +
                                      "WHERE t52.T52F03='2' ", ref dbTable);
                return dbTable;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                return null;
            }
        }

        /// <summary>
        /// Runs the same query as the G2B2B loader, joined to G2B2BUR instead.
        /// </summary>
        public DataTable LoadDBFInDataTable_G2PrisavoB2BUR(string dbName)
        {
            try
            {
                DataTable dbTable = new DataTable();
                conManager.GetData("SELECT t52.T52F01,m01.M01F05 as mpm01f05,m01.FIELD02 as Mpm01f02, t41.FIELD10 as TAFIELD10,t41.T41F83 as TAT41F83,\r\n" +
                                                   "t52.T52F02,t52.T52F03,t52.T52F08, t52.T52F11, t52.T52F43, t52.T52F06, t52.T52F44, t52.T52F13, \r\n" +
                                                    "t52.T52F42, t52.T52F14, t52.T52F15, t52.T52F16, \r\n" +
                                                    "t52.T52F17,t52.T52F18, t52.T52F19,t52.T52F46,t52.T52F39\r\n" +
                                                   ", Round(t41.FIELD06,2) as TAFIELD06\r\n" +
                                                   ", t52.T52F18 as T52F18,t02.FIELD06 as T02FIELD06,t02.FIELD21 as T02FIELD21,m21.M21F28 as Pam21F28\r\n" +

                                    "FROM RKACCT52 t52 JOIN RKACCT41 t41 ON t52.T52F01 = t41.FIELD01                                      \r\n" +
                                                      "JOIN RKACCM01 m01 ON t52.T52F35 = m01.FIELD01\r\n" +
                                                      "JOIN RKACCT02 t02 ON (t52.T52F01 + t52.T52F09) = (t02.FIELD01 + t02.FIELD09)\r\n" +
                                                      "JOIN RKACCM21 m21 ON t02.FIELD03 = m21.FIELD01\r\n" +
                                                      "JOIN G2B2BUR g2 ON t52.T52f01 = g2.T52F01\r\n" +
                                      "WHERE t52.T52F03='2' ", ref dbTable);
                return dbTable;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                return null;
            }
        }
    }
}
