/*
 * Reads and writes a folder of Visual FoxPro tables through one OLE DB connection that stays
 * closed between calls: most query methods open it through ReOpenConnection, run a single command
 * or adapter fill, and close it again in a finally block. Insert, update and parameterised
 * existence checks take their values from the shared _params and _whereParams dictionaries, which
 * the caller fills beforehand and which are emptied after every such call. FillDBF bulk-inserts a
 * DataTable after aligning its columns with the target table and replacing nulls with defaults.
 * The generic Get methods map result columns onto same-named public properties by reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.IO;
using System.Reflection;
namespace RenteZo
{

    public class DbHandler
    {
        /// <summary>
        /// Built once in the constructor and reused by every method; each call opens and closes it
        /// rather than holding it open.
        /// </summary>
        OleDbConnection con;
        /// <summary>
        /// Column name to value pairs for ExecuteQueryWithParameters, filled by the caller before
        /// the call and cleared afterwards whether the command succeeds or fails.
        /// </summary>
        public Dictionary<string, object> _params;
        /// <summary>
        /// Values for the ? markers in an UPDATE condition or a RecordExistWithParameters query,
        /// bound after any _params values in this dictionary's enumeration order.
        /// </summary>
        public Dictionary<string, object> _whereParams;

        #region Constructor
        /// <summary>
        /// Throws DirectoryNotFoundException when the folder is missing, and rethrows any failure
        /// of the test open, so a constructed handler has a connection that opened at least once.
        /// </summary>
        public DbHandler(string _dbPath)
        {
            try
            {
                if (Directory.Exists(_dbPath))
                {
                    // A file named machine.txt in the current working directory switches the
                    // collating sequence from general to machine; VFPOledbAvailable applies the
                    // same rule.
                    if (File.Exists("machine.txt"))
                        con = new System.Data.OleDb.OleDbConnection("Provider=vfpoledb;Data Source=" + _dbPath + ";Collating Sequence=machine;");
                    else
                        con = new System.Data.OleDb.OleDbConnection("Provider=vfpoledb;Data Source=" + _dbPath + ";Collating Sequence=general;");
                    _params = new Dictionary<string, object>();
                    _whereParams = new Dictionary<string, object>();
                    // Opening and closing at once checks the provider and path during construction
                    // instead of at the first query.
                    con.Open();
                    con.Close();
                }
                else
                {
                    throw new DirectoryNotFoundException("Directory does not exist : " + _dbPath);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        #endregion
        #region Destructor
        //  ~ DbHandler() : This is destructor
        ~DbHandler()
        {
            try
            {
                // The finalizer only closes a connection left open, for example by a method that
                // ends without calling Close, and ignores any error while doing so.
                if (con != null && con.State != ConnectionState.Closed)
                    con.Close();
                con = null;

            }
            catch
            {
            }
        }

        #endregion



        /// <summary>
        /// Errors from closing are swallowed so that the finally blocks calling this never replace
        /// the original exception.
        /// </summary>
        public void Close()
        {
            try
            {
                if (con != null && con.State != ConnectionState.Closed)
                    con.Close();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Opens only when the connection is not already open, so nested or repeated calls do not
        /// throw for opening twice.
        /// </summary>
        public void ReOpenConnection()
        {
            try
            {
                if (con != null && con.State != ConnectionState.Open)
                    con.Open();

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// True when the first column of the first row converts to a number above zero; a query
        /// with no rows gives a null scalar, which converts to 0 and so returns false.
        /// </summary>
        public bool RecordExist(string query)
        {
            try
            {
                ReOpenConnection();
                using (OleDbCommand cmd = new OleDbCommand(query, con))
                {
                    return Convert.ToInt32(cmd.ExecuteScalar()) > 0;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                Close();
            }
        }

        /// <summary>
        /// The adapter fills the table from the open connection, and the finally block closes the
        /// connection even if the fill throws.
        /// </summary>
        public DataTable GetData(string query)
        {
            try
            {
                ReOpenConnection();
                DataTable dt = new DataTable();
                using (OleDbDataAdapter da = new OleDbDataAdapter(query, con))
                {
                    da.Fill(dt);
                }
                return dt;
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                Close();
            }
        }

        /// <summary>
        /// Same as GetData, with the values of the query's ? markers passed as parameters.
        /// </summary>
        public DataTable GetData(string query, params object[] values)
        {
            try
            {
                ReOpenConnection();
                DataTable dt = new DataTable();
                using (OleDbCommand cmd = new OleDbCommand(query, con))
                {
                    // OLE DB binds ? markers by position, not by name, so the values must be given
                    // in the same order as the markers appear in the query.
                    foreach (object value in values)
                        cmd.Parameters.Add(new OleDbParameter("?", value));
                    using (OleDbDataAdapter da = new OleDbDataAdapter(cmd))
                    {
                        da.Fill(dt);
                    }
                }
                return dt;
            }
            finally
            {
                Close();
            }
        }

        /// <summary>
        /// Returns the provider's count of affected rows.
        /// </summary>
        public int ExecQuery(string query)
        {
            try
            {
                ReOpenConnection();
                using (OleDbCommand cmd = new OleDbCommand())
                {
                    cmd.Connection = con;
                    cmd.CommandText = query;
                    return cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                Close();
            }
        }

        /// <summary>
        /// Same as ExecQuery, with the values of the query's ? markers passed as parameters.
        /// </summary>
        public int ExecQuery(string query, params object[] values)
        {
            try
            {
                ReOpenConnection();
                using (OleDbCommand cmd = new OleDbCommand(query, con))
                {
                    foreach (object value in values)
                        cmd.Parameters.Add(new OleDbParameter("?", value));
                    return cmd.ExecuteNonQuery();
                }
            }
            finally
            {
                Close();
            }
        }

        /// <summary>
        /// Returns the first column of the first row, or null when the query yields no rows.
        /// </summary>
        public object GetFieldValue(string query)
        {
            try
            {
                ReOpenConnection();
                using (OleDbCommand cmd = new OleDbCommand())
                {
                    cmd.Connection = con;
                    cmd.CommandText = query;
                    return cmd.ExecuteScalar();
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                Close();
            }
        }

        /// <summary>
        /// Inserts every row of dt into table _dbf; dt itself gains any missing table columns and
        /// loses its nulls, because ProcessNull works on the caller's table before it is copied.
        /// </summary>
        public void FillDBF(DataTable dt, string _dbf)
        {
            using (OleDbDataAdapter da = new OleDbDataAdapter())
            {
                DataTable fields = new DataTable();

                OleDbCommand cmd = new OleDbCommand();
                // The always-false condition returns no rows but gives the adapter the table's
                // column layout and types, and the same command later lets the command builder
                // derive the INSERT.
                cmd.CommandText = "SELECT * FROM " + _dbf + " WHERE 1=2";
                ReOpenConnection();
                cmd.Connection = con;
                da.SelectCommand = cmd;
                da.Fill(fields);

                ProcessNull(dt, fields);
                fields = dt.Copy();

                // SetAdded turns each row into a pending insert so that Update issues one INSERT
                // per row; it needs rows in the Unchanged state, which the AcceptChanges in
                // ProcessNull ensures.
                foreach (DataRow _row in fields.Rows)
                    _row.SetAdded();

                int i;
                // Up to five attempts with i running from 1 to 5, logging each failure and waiting
                // 500 ms before the next; rows already inserted before a failure have been
                // accepted by the adapter, so a retry sends only the rows still pending.
                for (i = 1; i < 6; i++)
                {
                    try
                    {
                        OleDbCommandBuilder lobjCommandBuilder = new OleDbCommandBuilder(da)
                        {
                            QuotePrefix = "[",
                            QuoteSuffix = "]"
                        };
                        // Passing true makes the builder name its parameters after the columns;
                        // the bracket quotes allow column names that are reserved words or contain
                        // spaces.
                        lobjCommandBuilder.GetInsertCommand(true);
                        da.Update(fields);
                        break;
                    }

                    catch (Exception ex)
                    {
                        GlobalClass.WriteLog(ex);
                        System.Threading.Thread.Sleep(500);
                    }
                }
                // i reaches 6 only when all five attempts ended in an exception, because a success
                // leaves the loop through break with i at most 5.
                if (i == 6)
                    throw new Exception("Error while fill dbf : " + _dbf);
            }
        }

        /// <summary>
        /// Adds every column of the target table that srcDt lacks, with the table's type, so the
        /// rows to insert carry the full layout; columns are matched by name.
        /// </summary>
        private void ProcessNull(DataTable srcDt,DataTable dbfDt)
        {
            foreach (DataColumn col in dbfDt.Columns)
                if (!srcDt.Columns.Contains(col.ColumnName))
                    srcDt.Columns.Add(col.ColumnName,col.DataType);
            ProcessEmpty(srcDt);
            // Accepting the changes makes all rows Unchanged, which SetAdded in FillDBF requires.
            srcDt.AcceptChanges();
        }

        /// <summary>
        /// Replaces DBNull in string, decimal, int, DateTime and bool columns with an empty string,
        /// zero, the placeholder date below or false; columns of any other type keep their nulls.
        /// </summary>
        private void ProcessEmpty(DataTable srcDt)
        {
            foreach (DataRow row in srcDt.Rows)
                foreach (DataColumn col in srcDt.Columns)
                    if (row[col] == DBNull.Value)
                    {
                        // The DateTime placeholder is the same value that FormatDateString turns
                        // into an empty string, so filled dates read back as blank.
                        var type = col.DataType;
                        if (type == typeof(string))
                            row[col] = "";
                        else if (type == typeof(decimal))
                            row[col] = 0;
                        else if (type == typeof(int))
                            row[col] = 0;
                        else if (type == typeof(DateTime))
                            row[col] = new DateTime(1899, 12, 30);
                        else if (type == typeof(bool))
                            row[col] = false;
                    }
        }


        /// <summary>
        /// Execute Insert/Update query with parameters
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="condition">Update Criteria</param>
        /// <returns></returns>
        public int ExecuteQueryWithParameters(string tableName, string condition = null)
        {
            int _r = 0;
            try
            {
                using (OleDbCommand OleDbcmd = new OleDbCommand())
                {
                    OleDbcmd.CommandType = CommandType.Text;
                    ReOpenConnection();
                    OleDbcmd.Connection = con;
                    StringBuilder _cols = new StringBuilder();
                    StringBuilder _vals = new StringBuilder();

                    // A null condition builds an INSERT; any other value, even an empty string,
                    // builds an UPDATE whose WHERE clause is the condition text.
                    if (condition == null)
                    {
                        //Insert Query
                        _cols.Append("INSERT INTO " + tableName + "(");
                        _vals.Append(" VALUES(");

                        foreach (String dwKey in _params.Keys)
                        {
                            _cols.Append(dwKey + ",");
                            _vals.Append("? ,");
                            OleDbcmd.Parameters.Add(new OleDbParameter(dwKey, _params[dwKey]));
                        }

                        // Removing the last character drops the trailing comma; with _params A and
                        // B on table T the parts become "INSERT INTO T(A,B)" and " VALUES(? ,? )".
                        _cols = _cols.Remove(_cols.Length - 1, 1).Append(")");
                        _vals = _vals.Remove(_vals.Length - 1, 1).Append(")");
                        OleDbcmd.CommandText = _cols.ToString() + _vals.ToString();
                    }
                    else
                    {
                        //Update Query
                        _cols.Append("UPDATE " + tableName + " SET ");
                        foreach (String dwKey in _params.Keys)
                        {
                            _cols.Append(dwKey + "= ?,");
                            OleDbcmd.Parameters.Add(new OleDbParameter(dwKey, _params[dwKey]));
                        }

                        // The condition's own ? markers follow the SET markers positionally, so
                        // the _whereParams values are added after all _params values, in the order
                        // the markers appear in the condition.
                        foreach (String dwKey in _whereParams.Keys)
                        {                            
                            OleDbcmd.Parameters.Add(new OleDbParameter(dwKey, _whereParams[dwKey]));
                        }
                        _cols = _cols.Remove(_cols.Length - 1, 1).Append(" WHERE " + condition);
                        OleDbcmd.CommandText = _cols.ToString();
                    }
                    _cols.Clear();
                    _vals.Clear();

                    _r = OleDbcmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Clear previous parameters
                ClearParameters();
                Close();
            }
            return _r;
        }

        public DataTable GetDataTable(string query)
        {
            return GetData(query);
        }

        public DataTable GetDataTableByTableName(string tableName)
        {
            return GetData("SELECT * FROM " + tableName);
        }

        /// <summary>
        /// Rows of tableName whose field is one of the quoted codes, read in chunks of IN lists.
        /// </summary>
        public DataTable GetDataTableUsingChunk(string tableName, string field, List<string> quotedCodes)
        {
            // Starts from an empty table with the full layout, so a null or empty list still
            // returns the right columns.
            DataTable dt = GetData("SELECT * FROM " + tableName + " WHERE 1=2");
            // Codes are sent 20 per IN list; 45 codes give three queries covering 20, 20 and 5
            // codes.
            for (int i = 0; quotedCodes != null && i < quotedCodes.Count; i += 20)
            {
                // Surrounding single quotes are stripped because the values are bound as
                // parameters rather than written into the SQL text.
                object[] codes = quotedCodes.Skip(i).Take(20).Select(c => (object)c.Trim('\'')).ToArray();
                // Merge appends rows because the filled tables carry no primary key, so a code
                // listed twice can return its rows twice.
                dt.Merge(GetData("SELECT * FROM " + tableName + " WHERE " + field + " IN (" + string.Join(",", codes.Select(c => "?")) + ")", codes));
            }
            return dt;
        }

        /// <summary>
        /// Binds code as the single positional parameter; only _whereParams is cleared and _params
        /// keeps any pending values.
        /// </summary>
        public int Delete(string tableName, string field, string code)
        {
            _whereParams.Clear();
            return ExecQuery("DELETE FROM " + tableName + " WHERE " + field + " = ?", code);
        }

        /// <summary>
        /// Same as RecordExist, with the values of _whereParams for the query's ? markers.
        /// </summary>
        public bool RecordExistWithParameters(string query)
        {
            try
            {
                ReOpenConnection();
                using (OleDbCommand cmd = new OleDbCommand(query, con))
                {
                    // Every _whereParams value is bound in enumeration order, and both
                    // dictionaries are cleared in the finally block even if the query fails.
                    foreach (String dwKey in _whereParams.Keys)
                        cmd.Parameters.Add(new OleDbParameter(dwKey, _whereParams[dwKey]));
                    return Convert.ToInt32(cmd.ExecuteScalar()) > 0;
                }
            }
            finally
            {
                ClearParameters();
                Close();
            }
        }

        /// <summary>
        /// Empty copy of tableName (structure only) in targetFolder.
        /// </summary>
        public void CreateDBF(string tableName, string targetFolder)
        {
            // Copies the table's .DBF and .FPT files from the connection's folder, matched
            // case-insensitively and overwriting existing copies; a table without a memo file
            // simply has no .FPT to copy.
            foreach (string ext in new[] { ".DBF", ".FPT" })
                foreach (string file in Directory.GetFiles(con.DataSource).Where(f => Path.GetFileName(f).Equals(tableName + ext, StringComparison.OrdinalIgnoreCase)))
                    File.Copy(file, Path.Combine(targetFolder, tableName + ext), true);
            // A second handler on targetFolder runs ZAP, which removes all records from the copy
            // and leaves its structure; its constructor throws if targetFolder does not exist.
            new DbHandler(targetFolder).ExecQuery("ZAP " + tableName);
        }

        /// <summary>
        /// columnDefinition is appended as written, so it must hold the column name followed by the
        /// FoxPro type, such as a name and C(20).
        /// </summary>
        public void AddColumn(string tableName, string columnDefinition)
        {
            ExecQuery("ALTER TABLE " + tableName + " ADD COLUMN " + columnDefinition);
        }

        public void CreateCodeCusrosrDBF()
        {
            // Creates the table in the connection's folder with ten character fields of width 100.
            ExecQuery("CREATE TABLE CODECURSOR.DBF (CH_01 C(100), CH_02 C(100), CH_03 C(100), CH_04 C(100), CH_05 C(100), CH_06 C(100), CH_07 C(100), CH_08 C(100), CH_09 C(100), CH_10 C(100))");
        }

        public void CreatePacketInfoDBF()
        {
            // Creates the table with a 20-character field and a memo field, whose text goes into a
            // separate .FPT file.
            ExecQuery("CREATE TABLE SYNCEXPINFO.DBF (FIELD01 C(20), FIELD02 M)");
        }

        /// <summary>
        /// Called in finally blocks so that values meant for one parameterised command never leak
        /// into the next one.
        /// </summary>
        private void ClearParameters()
        {
            _params.Clear();
            _whereParams.Clear();
        }
        #region List
        /// <summary>
        /// Returns the query's first scalar as an int; no rows gives 0.
        /// </summary>
        public int GetRecordCount(string query)
        {
            try
            {
                ReOpenConnection();
                using (OleDbCommand cmd = new OleDbCommand())
                {
                    cmd.Connection = con;
                    cmd.CommandText = query;
                    return Convert.ToInt32(cmd.ExecuteScalar());
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                Close();
            }
        }

        /// <summary>
        /// Builds one T per row, using its parameterless constructor; only the reader is closed at
        /// the end, and the connection stays open until a later method closes it.
        /// </summary>
        public List<T> GetListObject<T>(string Query)
        {
            List<T> listOfObjects = new List<T>();
            OleDbDataReader sqlreader = null;

            try
            {
                ReOpenConnection();
                using (OleDbCommand cmd = new OleDbCommand(Query, con))
                {
                    using (sqlreader = cmd.ExecuteReader())
                    {
                        while (sqlreader.Read())
                        {
                            T item = Activator.CreateInstance<T>();
                            // For T of long, each row contributes its first column converted to
                            // long, and no properties are read.
                            if (typeof(T) == typeof(long)) // Added to Support Integer Return
                            {
                                item = (T)Convert.ChangeType(sqlreader[0], typeof(T));
                                listOfObjects.Add(item);
                            }
                            else
                            {
                                foreach (PropertyInfo property in typeof(T).GetProperties())
                                {
                                    // A property with no matching column makes GetOrdinal throw,
                                    // and that exception, like any conversion failure, is
                                    // swallowed, so unmatched properties keep their default
                                    // values.
                                    try
                                    {
                                        if (!(sqlreader.IsDBNull(sqlreader.GetOrdinal(property.Name))))
                                        {
                                            Type inpType = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                                            // Enum properties are parsed from the column's text,
                                            // which may be a member name or a number; an empty
                                            // value leaves the default.
                                            if (inpType.IsEnum)
                                            {
                                                var val = Convert.ToString(sqlreader[property.Name]);
                                                if (!string.IsNullOrEmpty(val))
                                                {
                                                    property.SetValue(item, Enum.Parse(inpType, val), null);
                                                }
                                            }
                                            else
                                            {
                                                property.SetValue(item, Convert.ChangeType(sqlreader[property.Name], inpType), null);
                                            }
                                        }
                                    }
                                    catch (Exception Strex)
                                    {
                                        // do nothing
                                    }
                                }
                                listOfObjects.Add(item);
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {             
                throw;
            }
            finally
            {
                // close reader
                if (sqlreader != null && !sqlreader.IsClosed)
                    sqlreader.Close();
            }

            return listOfObjects;
        }

        /// <summary>
        /// Unlike GetListObject, a property with no matching column or a failed conversion throws
        /// out of this method.
        /// </summary>
        public T GetObject<T>(string Query)
        {
            OleDbDataReader sqlreader = null;
            T ReturnObject = Activator.CreateInstance<T>();

           
            try
            {
                ReOpenConnection();
                using (OleDbCommand cmd = new OleDbCommand(Query, con))
                {
                    using (sqlreader = cmd.ExecuteReader())
                    {
                        while (sqlreader.Read())
                        {
                            T item = Activator.CreateInstance<T>();
                            foreach (PropertyInfo property in typeof(T).GetProperties())
                            {
                                if (!(sqlreader.IsDBNull(sqlreader.GetOrdinal(property.Name))))
                                {
                                    Type inpType = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                                    if (inpType.IsEnum)
                                    {
                                        var val = Convert.ToString(sqlreader[property.Name]);
                                        if (!string.IsNullOrEmpty(val))
                                        {
                                            property.SetValue(item, Enum.Parse(inpType, val), null);
                                        }
                                    }
                                    else
                                    {
                                        property.SetValue(item, Convert.ChangeType(sqlreader[property.Name], inpType), null);
                                    }
                                }
                            }
                            // Each row overwrites the previous result, so the object returned
                            // comes from the last row read.
                            ReturnObject = item;
                        }
                        // With no rows at all the method returns default(T), which is null for a
                        // class, rather than the instance created at the start.
                        if (!sqlreader.HasRows)
                        {
                            return default(T);
                        }
                        
                    }
                }
                return ReturnObject;
            }
            catch (Exception ex)
            {             
                throw;
            }
            finally
            {
                // close reader
                if (sqlreader != null && !sqlreader.IsClosed)
                    sqlreader.Close();
            }
        }


        /// <summary>
        /// Maps only the first row of the result; properties whose column is missing or null keep
        /// their defaults, and the connection is not closed here.
        /// </summary>
        public T GetObjectDatatable<T>(string Query)
        {
            T ReturnObject = Activator.CreateInstance<T>();

            try
            {
                ReOpenConnection();
                DataTable _dt = new DataTable();
                
                using (OleDbDataAdapter _adp = new OleDbDataAdapter(Query,con))
                {
                    _adp.Fill(_dt);
                }

                if (_dt == null || _dt.Rows.Count == 0)
                    return default(T);


                T item = Activator.CreateInstance<T>();
                foreach (PropertyInfo property in typeof(T).GetProperties())
                {
                    if (_dt.Columns.Contains(property.Name) && _dt.Rows[0][property.Name] != System.DBNull.Value)
                    {
                        Type inpType = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                       
                        // A date column going into a string property is formatted through
                        // FormatDateString as day/month/year, so the null-date placeholder becomes
                        // an empty string.
                        if(inpType== typeof(string) && _dt.Columns[property.Name].DataType == typeof(DateTime))
                        {
                            property.SetValue(item, Convert.ToDateTime(_dt.Rows[0][property.Name]).FormatDateString("dd/MM/yyyy"), null);
                        }
                        else if(_dt.Columns[property.Name].DataType == typeof(string))
                        {
                            // String columns are trimmed, which removes the space padding of
                            // fixed-width character fields.
                            property.SetValue(item, Convert.ToString(_dt.Rows[0][property.Name]).Trim(), null);
                        }
                        else
                        {
                            property.SetValue(item, Convert.ChangeType(_dt.Rows[0][property.Name], inpType), null);
                        }                        
                    }
                }
                ReturnObject = item;
            }
            catch (Exception ex)
            {                
                throw;
            }
            return ReturnObject;
        }

        /// <summary>
        /// Maps every row like GetObjectDatatable, but also parses enum properties from the trimmed
        /// column text.
        /// </summary>
        public List<T> GetListObjectDataTable<T>(string Query)
        {
            List<T> listOfObjects = new List<T>();
            
            try
            {
                ReOpenConnection();
                DataTable _dt = new DataTable();
                using (OleDbDataAdapter _adp = new OleDbDataAdapter(Query, con))
                {
                    _adp.Fill(_dt);
                }
                // An empty result returns null rather than an empty list, so callers must check
                // for null before enumerating.
                if (_dt == null || _dt.Rows.Count == 0)
                    return null;

                for (int i = 0; i < _dt.Rows.Count; i++)
                {
                    T item = Activator.CreateInstance<T>();
                    foreach (PropertyInfo property in typeof(T).GetProperties())
                    {
                        if (!_dt.Columns.Contains(property.Name))
                            continue;

                        if (_dt.Rows[i][property.Name] == System.DBNull.Value)
                            continue;

                        Type inpType = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;

                        // The checks run in order: date column into string property, then enum
                        // property, then trimmed string column, then a general conversion to the
                        // property's underlying type.
                        if (inpType == typeof(string) && _dt.Columns[property.Name].DataType == typeof(DateTime))
                        {
                            property.SetValue(item, Convert.ToDateTime(_dt.Rows[i][property.Name]).FormatDateString("dd/MM/yyyy"), null);
                        }
                        else if (inpType.IsEnum)
                        {
                            var val = Convert.ToString(_dt.Rows[i][property.Name]).Trim();
                            if (!string.IsNullOrEmpty(val))
                                property.SetValue(item, Enum.Parse(inpType, val), null);
                        }
                        else if (_dt.Columns[property.Name].DataType==typeof(string))
                        {
                            property.SetValue(item, Convert.ToString(_dt.Rows[i][property.Name]).Trim(), null);
                        }
                        else
                        {
                            property.SetValue(item, Convert.ChangeType(_dt.Rows[i][property.Name], inpType), null);
                        }
                    }
                    listOfObjects.Add(item);
                }
            }
            catch (Exception ex)
            {              
                throw;
            }
            return listOfObjects;
        }
        #endregion
    }
}
