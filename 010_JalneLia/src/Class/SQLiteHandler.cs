/*
 * Writes DataTables into SQLite files with the .mir extension inside an upload folder. The
 * constructor stores its settings and, while the static Flag_01 is false, rebuilds a MobileMeta
 * key/value table. InsertData and InsertFieldHelpData each connect through Open, drop and recreate
 * their tables, insert rows with parameters, and close in a finally block. F01 and F02 hold the
 * connection and command of the latest Open, so every call on an instance replaces them.
 */
using JalneLia.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;

namespace JalneLia.Class
{
    internal class SQLiteHandler
    {
        /// <summary>
        /// Static, so it is shared by every instance. Once set, later constructors skip the
        /// MobileMeta rebuild.
        /// </summary>
        public static bool Flag_01 { get; set; }
        /// <summary>
        /// Connection created by the latest Open. Close disposes it.
        /// </summary>
        SQLiteConnection F01 { get; set; }
        /// <summary>
        /// Command bound to F01. Each Open replaces it.
        /// </summary>
        SQLiteCommand F02 { get; set; }
        string CompanyPath { get; set; }
        string Version { get; set; }
        string PacketType { get; set; }
        string UploadFolder { get; set; }
        public string Appcode { get; set; }
        public string MetaApps { get; set; }
        /// <summary>
        /// Writes the MobileMeta table once: drops it if it exists and creates it again
        /// with version, packet type and selection settings.
        /// </summary>
        public SQLiteHandler(string cmpPath, string ver, string packetType, string uploadFolder, string appCode, string metaApp)
        {
            this.CompanyPath = cmpPath;
            this.Version = ver;
            this.PacketType = packetType;
            this.UploadFolder = uploadFolder;
            this.Appcode = appCode;
            this.MetaApps = metaApp;
            // The metadata is written to the shared file, which is O.mir when Appcode is "O" and
            // SC.mir otherwise.
            if (!Flag_01)
            {
                Open(false);
                try
                {

                    F02.CommandText = "Drop table if exists MobileMeta;";
                    F02.ExecuteNonQuery();

                    // Each row is a name in Field01 with its value in Field02, for example
                    // ('Version', ver).
                    F02.CommandText = "Create table if not exists MobileMeta (Field01 Text,Field02 Text)";
                    F02.ExecuteNonQuery();
                    F02.CommandText = @"Insert into MobileMeta 
                                         values ('Version',@Version), ('PacketType',@PacketType),
                                        ('ANDRCP',@ANDRCP),
                                        ('ANDRSA',@ANDRSA),
                                        ('ANDRSP',@ANDRSP),
                                        ('app',@App)
                                        ";
                    // string.Format("{0}", x) turns a null into an empty string, and a bool into
                    // "True" or "False".
                    F02.Parameters.AddWithValue("@Version", string.Format("{0}", Version));
                    F02.Parameters.AddWithValue("@PacketType", string.Format("{0}", PacketType));
                    F02.Parameters.AddWithValue("@ANDRCP", string.Format("{0}", MR.objSyncMain.IsSpecificProductSelection_C));
                    F02.Parameters.AddWithValue("@ANDRSA", string.Format("{0}", MR.objSyncMain.IsSpecificAccountSelection_S));
                    F02.Parameters.AddWithValue("@ANDRSP", string.Format("{0}", MR.objSyncMain.IsSpecificProductSelection_S));
                    F02.Parameters.AddWithValue("@App", string.Format("{0}", MetaApps));
                    F02.ExecuteNonQuery();
                    F02.Dispose();
                }
                catch (Exception ex)
                {
                    // A failure is logged, not thrown, so the constructor still completes.
                    GlobalClass.WriteLog(ex, LogType.Error, CompanyPath);
                }
                finally
                {
                    Close();
                }
                // This is set even when the write failed, so no later instance retries the
                // rebuild.
                Flag_01 = true;
            }
        }


        /// <summary>
        /// Open or Create Connection
        /// </summary>
        /// <param name="specific">True for specific account table</param>
        private void Open(bool specific, string tableName = "TBL")
        {
            F01 = new SQLiteConnection();
            string fileName = "";
            if (specific)
            {
                fileName = tableName + ".mir";
            }
            else
            {
                fileName = (Appcode == "O" ? "O" : "SC") + ".mir";
            }
            // For example, UploadFolder "C:\Up" gives "Data Source=C:\Up\SC.mir". Path.Combine
            // adds the separator between folder and file name.
            F01.ConnectionString = Path.Combine(@"Data Source=" + UploadFolder, fileName);
            F02 = F01.CreateCommand();
            try
            {
                // An open failure is only logged. Commands then fail inside the caller's try
                // block, and the caller returns false.
                F01.Open();
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, LogType.Error, CompanyPath);
            }
        }

        /// <summary>
        /// Close Connection
        /// </summary>
        private void Close()
        {
            try
            {
                // Errors are logged and swallowed, so the finally blocks that call this never
                // throw from here.
                F01.Close();
                F01.Dispose();
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, LogType.Error, CompanyPath);
            }
        }


        /// <summary>
        /// Insert Data into Sqlite Database.
        /// </summary>
        internal bool InsertData(DataTable tbl)
        {
            bool res = false;
            try
            {
                List<string> lstSpecificTable = new List<string>();
                // These five tables each go to their own file named after the table. Every other
                // table goes to the shared O or SC file.
                lstSpecificTable.AddRange(new string[] { "RKACCM01", "RKACCM21", "C01", "RKACCVER", "RKYRMM" });
                if (lstSpecificTable.Contains(tbl.TableName.ToUpper()))
                {
                    Open(true, tbl.TableName.ToUpper());
                }
                else
                {
                    Open(false);
                }

                string vColumeItem = "";
                string vRowItem = "";
                foreach (DataColumn col in tbl.Columns)
                {
                    // String columns and any type whose name contains "date" become Text. All
                    // others, such as Int32 or Decimal, become Number.
                    if (col.DataType.Name.ToLower() == "string" || col.DataType.Name.ToLower().Contains("date"))
                    {
                        vColumeItem += "`" + col.ColumnName.Trim('\'') + "` Text,";
                    }
                    else
                    {
                        vColumeItem += "`" + col.ColumnName.Trim('\'') + "` Number,";
                    }
                }
                // Drops the trailing comma. A table with no columns makes the length -1, throws,
                // and ends in the logged false result.
                vColumeItem = vColumeItem.Substring(0, vColumeItem.Length - 1);
                if (tbl.TableName.Equals("PSRegister"))
                {
                    // Only the column names of PSRegister are rewritten. For example, "Amt.%"
                    // becomes "AmtDOTPR", so the names are usable in the CREATE statement.
                    vColumeItem = vColumeItem.Replace("~$~", "__").Replace(".", "DOT").Replace("%", "PR").Replace("/", "SLASH");
                }


                // Dropping first means every call replaces the earlier contents rather than adding
                // to them.
                F02.CommandText = "Drop Table if exists " + tbl.TableName.ToUpper();
                F02.ExecuteNonQuery();

                F02.CommandText = @"
                                    CREATE TABLE if Not Exists " + tbl.TableName.ToUpper() + @"
                                    ( " + vColumeItem.ToUpper() + @" )
                                    ";
                F02.ExecuteNonQuery();

                foreach (DataRow row in tbl.Rows)
                {
                    vRowItem = "";
                    // Parameters are reset for each row because F02 is reused across rows.
                    F02.Parameters.Clear();
                    int paramIndex = 0;

                    foreach (DataColumn col in tbl.Columns)
                    {
                        // The index advances for every column, so numbering can skip (@p0,@p2)
                        // when a null literal takes the place of @p1.
                        string paramName = "@p" + paramIndex++;
                        if (col.DataType.Name.ToLower() == "string" || col.DataType.Name.ToLower().Contains("date"))
                        {
                            vRowItem += paramName + ",";
                            // A DBNull in a text column turns into an empty string.
                            F02.Parameters.AddWithValue(paramName, row[col.ColumnName].ToString().Trim('\''));
                        }
                        else
                        {
                            // An empty or blank numeric value, including DBNull, is written as SQL
                            // null. For example, ("A", "") in (string, int) columns gives Values
                            // (@p0,null).
                            if (row[col.ColumnName].ToString().Trim('\'').Trim().Length > 0)
                            {
                                vRowItem += paramName + ",";
                                F02.Parameters.AddWithValue(paramName, row[col.ColumnName].ToString().Trim('\''));
                            }
                            else
                            {
                                vRowItem += "null,";
                            }
                        }
                    }
                    vRowItem = vRowItem.Substring(0, vRowItem.Length - 1);


                    F02.CommandText = "Insert into " + tbl.TableName + " Values (" + vRowItem + ")";
                    F02.ExecuteNonQuery();
                }

                F02.Dispose();
                res = true;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, LogType.Error, CompanyPath);
            }
            finally
            {
                Close();
            }
            return res;
        }

        /// <summary>
        /// Insert FieldHelp Table.
        /// </summary>
        internal bool InsertFieldHelpData(DataTable tbl)
        {
            bool res = false;
            try
            {
                Open(false);
                foreach (DataColumn col in tbl.Columns)
                {
                    // The Text or Number choice affects only the column type. Every value is still
                    // bound as a string.
                    string type = col.DataType.Name.ToLower();
                    if (type == "string" || type.Contains("date"))
                    {
                        type = "Text";
                    }
                    else
                    {
                        type = "Number";
                    }
                    F02.CommandText = "Drop table if exists " + col.ColumnName.ToUpper();
                    F02.ExecuteNonQuery();

                    F02.CommandText = "Create table if not exists " + col.ColumnName.ToUpper() + " (FIELD01 " + type + ")";
                    F02.ExecuteNonQuery();

                    foreach (DataRow row in tbl.Rows)
                    {
                        string data = row[col.ColumnName].ToString();
                        F02.Parameters.Clear();
                        F02.Parameters.AddWithValue("@data", data);
                        F02.CommandText = "insert into " + col.ColumnName + " values (@data)";
                        F02.ExecuteNonQuery();
                    }
                }
                F02.Dispose();
                res = true;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, LogType.Error, CompanyPath);
            }
            finally
            {
                Close();
            }
            return res;

        }

        /// <summary>
        /// Dispose all unmanage resources.
        /// </summary>
        public void Disposs()
        {
            F02?.Dispose();
            F01?.Dispose();
        }
    }
}
