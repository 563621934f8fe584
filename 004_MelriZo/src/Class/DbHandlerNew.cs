/*
 * Wraps one Visual FoxPro OLE DB connection (vfpoledb) to a directory of tables and runs SQL text
 * against it. The constructor checks the directory and test-opens the connection. Each public
 * query method then reopens the connection through ReOpenConnection and closes it again in its
 * finally block, so the connection stays open only for one call. ExecuteQueryWithParameters builds
 * an INSERT or UPDATE from the shared _params and _whereParams dictionaries, which callers fill
 * first and which are emptied after every run. FillDBF appends a DataTable's rows into a table,
 * retrying failed writes.
 */
namespace MelriZo.Class
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.OleDb;
    using System.IO;
    using System.Text;
    using System.Threading;

    /// <summary>
    /// Callers fill _params (column to value) and, for updates, _whereParams, then call
    /// ExecuteQueryWithParameters; both dictionaries are cleared after that call whether it
    /// succeeds or fails.
    /// </summary>
    public class DbHandlerNew
    {
        private OleDbConnection con;
        public Dictionary<string, object> _params;
        public Dictionary<string, object> _whereParams;

        /// <summary>
        /// Throws DirectoryNotFoundException when _dbPath is not an existing directory.
        /// </summary>
        public DbHandlerNew(string _dbPath)
        {
            try
            {
                if (!Directory.Exists(_dbPath))
                {
                    throw new DirectoryNotFoundException("Directory does not exist : " + _dbPath);
                }
                // The relative path is resolved against the process's current directory; a
                // "machine.txt" file there selects the machine collating sequence, otherwise
                // general is used.
                if (File.Exists("machine.txt"))
                {
                    this.con = new OleDbConnection("Provider=vfpoledb;Data Source=" + _dbPath + ";Collating Sequence=machine;");
                }
                else
                {
                    this.con = new OleDbConnection("Provider=vfpoledb;Data Source=" + _dbPath + ";Collating Sequence=general;");
                }
                this._params = new Dictionary<string, object>();
                this._whereParams = new Dictionary<string, object>();
                // Opening and closing at once makes a bad path or provider fail here, in the
                // constructor, rather than on the first query.
                this.con.Open();
                this.con.Close();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Closes a connection left open; any exception is swallowed, since one thrown from a
        /// finalizer cannot be handled.
        /// </summary>
        ~DbHandlerNew()
        {
            try
            {
                if ((this.con != null) && (this.con.State != ConnectionState.Closed))
                {
                    this.con.Close();
                }
                this.con = null;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Only closes, never disposes, so ReOpenConnection can open the same connection again;
        /// errors while closing are ignored.
        /// </summary>
        public void Close()
        {
            try
            {
                if ((this.con != null) && (this.con.State != ConnectionState.Closed))
                {
                    this.con.Close();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// With a null condition an INSERT is built from _params; otherwise an UPDATE is built
        /// whose WHERE text is condition. For example, _params {NAME:"A", AMT:5} and table T give
        /// "INSERT INTO T(NAME,AMT) VALUES(? ,? )". _params {AMT:5}, condition "ID = ?" and
        /// _whereParams {ID:7} give "UPDATE T SET AMT= ? WHERE ID = ?". Returns the affected row
        /// count.
        /// </summary>
        public int ExecuteQueryWithParameters(string tableName, string condition = null)
        {
            int num = 0;
            try
            {
                using (OleDbCommand command = new OleDbCommand())
                {
                    command.CommandType = CommandType.Text;
                    this.ReOpenConnection();
                    command.Connection = this.con;
                    StringBuilder builder = new StringBuilder();
                    StringBuilder builder2 = new StringBuilder();
                    if (condition == null)
                    {
                        builder.Append("INSERT INTO " + tableName + "(");
                        builder2.Append(" VALUES(");
                        foreach (string str in this._params.Keys)
                        {
                            builder.Append(str + ",");
                            builder2.Append("? ,");
                            // OLE DB binds each ? by position, not by name, so parameters are
                            // added in the same key order used to write the column list.
                            command.Parameters.Add(new OleDbParameter(str, this._params[str]));
                        }
                        // Remove drops the comma left after the last column or placeholder before
                        // the closing parenthesis is appended.
                        builder = builder.Remove(builder.Length - 1, 1).Append(")");
                        builder2 = builder2.Remove(builder2.Length - 1, 1).Append(")");
                        command.CommandText = builder.ToString() + builder2.ToString();
                    }
                    else
                    {
                        builder.Append("UPDATE " + tableName + " SET ");
                        foreach (string str2 in this._params.Keys)
                        {
                            builder.Append(str2 + "= ?,");
                            command.Parameters.Add(new OleDbParameter(str2, this._params[str2]));
                        }
                        // Where-values are added after all SET values because their ? markers come
                        // later in the text. They must be in the same order as the ? markers
                        // inside condition.
                        foreach (string str3 in this._whereParams.Keys)
                        {
                            command.Parameters.Add(new OleDbParameter(str3, this._whereParams[str3]));
                        }
                        builder = builder.Remove(builder.Length - 1, 1).Append(" WHERE " + condition);
                        command.CommandText = builder.ToString();
                    }
                    builder.Clear();
                    builder2.Clear();
                    num = command.ExecuteNonQuery();
                }
            }
            catch (Exception exception)
            {
                throw exception;
            }
            finally
            {
                // Runs even when the command fails, so _params and _whereParams never carry over
                // into the next call.
                this.ClearParameters();
                this.Close();
            }
            return num;
        }

        private void ClearParameters()
        {
            this._params.Clear();
            this._whereParams.Clear();
        }

        /// <summary>
        /// True when the query's scalar result converts to a number above zero, as with a COUNT
        /// query. No row gives a null scalar, which Convert.ToInt32 turns into 0, so the result is
        /// false.
        /// </summary>
        public bool RecordExist(string query)
        {
            try
            {
                bool flag;
                this.ReOpenConnection();
                using (OleDbCommand command = new OleDbCommand(query, this.con))
                {
                    flag = Convert.ToInt32(command.ExecuteScalar()) > 0;
                }
                return flag;
            }
            catch (Exception exception)
            {
                throw exception;
            }
            finally
            {
                this.Close();
            }
        }

        /// <summary>
        /// Returns a new DataTable filled with every row the query yields, with the connection
        /// closed afterwards.
        /// </summary>
        public DataTable GetData(string query)
        {
            try
            {
                this.ReOpenConnection();
                DataTable dataTable = new DataTable();
                using (OleDbDataAdapter adapter = new OleDbDataAdapter(query, this.con))
                {
                    adapter.Fill(dataTable);
                }
                return dataTable;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                this.Close();
            }
        }

        /// <summary>
        /// Runs a statement that returns no rows and gives back the affected row count.
        /// </summary>
        public int ExecQuery(string query)
        {
            try
            {
                int num;
                this.ReOpenConnection();
                using (OleDbCommand command = new OleDbCommand())
                {
                    command.Connection = this.con;
                    command.CommandText = query;
                    num = command.ExecuteNonQuery();
                }
                return num;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                this.Close();
            }
        }

        /// <summary>
        /// Returns the first column of the first row, or null when the query yields no rows.
        /// </summary>
        public object GetFieldValue(string query)
        {
            try
            {
                object obj2;
                this.ReOpenConnection();
                using (OleDbCommand command = new OleDbCommand())
                {
                    command.Connection = this.con;
                    command.CommandText = query;
                    obj2 = command.ExecuteScalar();
                }
                return obj2;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                this.Close();
            }
        }

        /// <summary>
        /// Same as GetFieldValue but converted to int; a null result (no rows) becomes 0.
        /// </summary>
        public int GetRecordCount(string query)
        {
            try
            {
                int num;
                this.ReOpenConnection();
                using (OleDbCommand command = new OleDbCommand())
                {
                    command.Connection = this.con;
                    command.CommandText = query;
                    num = Convert.ToInt32(command.ExecuteScalar());
                }
                return num;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                this.Close();
            }
        }

        /// <summary>
        /// Opens only when the connection is not already Open, so nested or repeated calls do not
        /// fail on an open connection.
        /// </summary>
        public void ReOpenConnection()
        {
            try
            {
                if ((this.con != null) && (this.con.State != ConnectionState.Open))
                {
                    this.con.Open();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Appends every row of dt to table _dbf. dt itself is changed: columns of _dbf that dt
        /// lacks are added, and its nulls are replaced by defaults.
        /// </summary>
        public void FillDBF(DataTable dt, string _dbf)
        {
            try
            {
            using (OleDbDataAdapter adapter = new OleDbDataAdapter())
            {
                DataTable dataTable = new DataTable();
                // "WHERE 1=2" matches no row, so the fill loads only the table's column schema.
                // The adapter keeps this select so the command builder can derive the INSERT from
                // it.
                OleDbCommand command = new OleDbCommand
                {
                    CommandText = "SELECT * FROM " + _dbf + " WHERE 1=2"
                };
                this.ReOpenConnection();
                command.Connection = this.con;
                adapter.SelectCommand = command;
                adapter.Fill(dataTable);
                // The schema table is needed only here, to supply the column list; it is replaced
                // by a copy of dt on the next line.
                this.ProcessNull(dt, dataTable);
                dataTable = dt.Copy();
                foreach (DataRow row in dataTable.Rows)
                {
                    // ProcessNull's AcceptChanges left every row Unchanged, which SetAdded
                    // requires; marking them Added makes Update send an INSERT for each row.
                    row.SetAdded();
                }
                // num counts attempts: five tries at most, 500 ms apart, each failure logged; once
                // the fifth try fails, num reaches 6 and an exception naming the table is thrown.
                int num = 1;
                while (true)
                {
                    if (num >= 6)
                    {
                        if (num == 6)
                        {
                            throw new Exception("Error while fill dbf : " + _dbf);
                        }
                        break;
                    }
                    try
                    {
                        // Bracket quoting keeps column names that are reserved words valid in the
                        // generated INSERT.
                        new OleDbCommandBuilder(adapter) { QuotePrefix = "[", QuoteSuffix = "]" }.GetInsertCommand(true);
                        adapter.Update(dataTable);
                        break;
                    }
                    catch (Exception exception)
                    {
                        GlobalClass.WriteLog(exception, GlobalClass.LogType.Error);
                        Thread.Sleep(500);
                        num++;
                    }
                }
            }
            }
            finally
            {
                this.Close();
            }
        }

        /// <summary>
        /// Replaces each DBNull with a type default: "" for string, 0 for decimal and int, 30 Dec
        /// 1899 for DateTime, false for bool. Columns of other types keep DBNull.
        /// </summary>
        private void ProcessEmpty(DataTable srcDt)
        {
            foreach (DataRow row in srcDt.Rows)
            {
                Type type;
                foreach (DataColumn column in srcDt.Columns)
                {
                    if (row[column] == DBNull.Value)
                    {
                        type = column.DataType;
                        if (type == typeof(string))
                        {
                            row[column] = "";
                        }
                        else if (type == typeof(decimal))
                        {
                            row[column] = 0;
                        }
                        else if (type == typeof(int))
                        {
                            row[column] = 0;
                        }
                        else if (type == typeof(DateTime))
                        {
                            row[column] = new DateTime(1899, 12, 30);
                        }
                        else if (type == typeof(bool))
                        {
                            row[column] = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Makes srcDt carry every column of dbfDt, filling the new, empty columns through
        /// ProcessEmpty. AcceptChanges then marks all rows Unchanged so that FillDBF can call
        /// SetAdded on them.
        /// </summary>
        private void ProcessNull(DataTable srcDt, DataTable dbfDt)
        {
            foreach (DataColumn column in dbfDt.Columns)
            {
                if (!srcDt.Columns.Contains(column.ColumnName))
                {
                    srcDt.Columns.Add(column.ColumnName, column.DataType);
                }
            }
            this.ProcessEmpty(srcDt);
            srcDt.AcceptChanges();
        }
    }
}
