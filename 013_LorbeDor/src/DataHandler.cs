/*
 * Wraps access to the vfpoledb OLE DB provider. DBManagerFactory builds the provider objects, and
 * creates OleDb instances only for DataProvider.VFPOledb. ConnectionManager keeps one connection
 * plus the current command, adapter and parameter array; each query method reopens that
 * connection, runs one command and closes it again. DbHandler first probes the data folder with
 * VFPOledb, then builds the connection string and opens a ConnectionManager; it adds bulk inserts
 * into a table and request-row inserts. Open must run once before any query, and CreateParameters
 * and AddParameter must run before ExecuteNonQuery or RecordExist, since those read the shared
 * parameter array.
 */
using System;
using System.Linq;
using System.IO;
using System.Data;
using LorbeDor.Class;
using System.Threading;
using System.Data.OleDb;

namespace LorbeDor
{
     /// <summary>
     /// Static factory whose private constructor prevents instances; each method switches on the
     /// provider and builds System.Data.OleDb objects only for VFPOledb.
     /// </summary>
     public sealed class DBManagerFactory
    {
        // no public instance
        DBManagerFactory()
        {

        }

        /// <summary>
        /// To get an instance of connection object for specified backend
        /// </summary>
        /// <returns></returns>
        public static IDbConnection GetConnection(DataProvider dataProvider)
        {
            IDbConnection objConnection = null;

            // Any other provider yields null, and callers such as Open use the result directly, so
            // VFPOledb is in effect required.
            if (dataProvider == DataProvider.VFPOledb)
            {
                objConnection = new System.Data.OleDb.OleDbConnection();
            }
         
            else
                return null;

            return objConnection;
        }

        /// <summary>
        /// To get an instance of command object for specified backend
        /// </summary>
        /// <returns></returns>
        public static IDbCommand GetCommand(DataProvider dataProvider)
        {
            IDbCommand objCommand = null;
            if (dataProvider == DataProvider.VFPOledb)
            {
                objCommand = new System.Data.OleDb.OleDbCommand();
            }

            else
                return null;

            return objCommand;
        }

        /// <summary>
        /// To get an instance of dataAdapter object for specified backend
        /// </summary>
        /// <returns></returns>
        public static IDbDataAdapter GetAdapter(DataProvider dataProvider)
        {
            IDbDataAdapter objAdapter = null;
            if (dataProvider == DataProvider.VFPOledb)
            {
                objAdapter = new System.Data.OleDb.OleDbDataAdapter();
            }

            else
                return null;

            return objAdapter;
        }

        /// <summary>
        /// To get an instance of parameter object for specified backend
        /// </summary>
        /// <returns></returns>
        public static IDbDataParameter GetParameter(DataProvider dataProvider)
        {
            IDbDataParameter objParameter = null;

            // Unlike the other getters there is no else branch; for other providers the still-null
            // local is returned.
            if (dataProvider == DataProvider.VFPOledb)
            {
                objParameter = new System.Data.OleDb.OleDbParameter();
            }
            return objParameter;

        }

        /// <summary>
        /// To get an instance of parameters object for specified backend
        /// </summary>
        /// <returns></returns>
        public static IDbDataParameter[] GetParameters(DataProvider providerType, int paramsCount)
        {
            // For VFPOledb every slot gets a fresh OleDbParameter, so a paramsCount of 3 yields
            // three empty parameters ready for AddParameter; for other providers the sized array
            // is replaced by null.
            IDbDataParameter[] parameters = new IDbDataParameter[paramsCount];
            if (providerType == DataProvider.VFPOledb)
            {
                for (int i = 0; i < paramsCount; i++)
                {
                    parameters[i] = new System.Data.OleDb.OleDbParameter();
                }
            }

            else
                parameters = null;

            return parameters;
        }
    }
    /// <summary>
    /// Reuses one connection for one data source across calls; every query method builds a new
    /// command, attaches the shared Parameters array where it uses one, runs, and closes the
    /// connection. CompanyPath is only passed to GlobalClass.WriteLog when an error is logged.
    /// </summary>
    public class ConnectionManager : IDBManager, IDisposable
    {
        private string CompanyPath = "";
        private IDbConnection idbConnection;
        private IDbDataAdapter idataAdapter;
        private IDbCommand idbCommand;
        private DataProvider providerType;
        /// <summary>
        /// Set by CreateParameters and read by ExecuteNonQuery and RecordExist; it stays set after
        /// a call, so the next call reuses it unless CreateParameters runs again.
        /// </summary>
        private IDbDataParameter[] idbdataParameters;
        private string connectionString;

        /// <summary>
        /// Leaves providerType at its default and connectionString null; both must be set through
        /// the properties before Open.
        /// </summary>
        public ConnectionManager(string _CompanyPath)
        {
            CompanyPath = _CompanyPath;
        }
        public ConnectionManager(DataProvider dataProvider, string _CompanyPath)
        {
            this.providerType = dataProvider;
            CompanyPath = _CompanyPath;
        }

        public ConnectionManager(DataProvider dataProvider, string connectionString, string _CompanyPath)
        {
            this.providerType = dataProvider;
            this.connectionString = connectionString;
            CompanyPath = _CompanyPath;
        }

        /// <summary>
        /// Null until the first Open creates the connection.
        /// </summary>
        public IDbConnection Connection
        {
            get
            {
                return idbConnection;
            }
        }

        public IDbCommand Command
        {
            get
            {
                return idbCommand;
            }
            set
            {
                idbCommand = value;
            }
        }

        public IDbDataParameter[] Parameters
        {
            get
            {
                return idbdataParameters;
            }
            set
            {
                idbdataParameters = value;
            }
        }

        public IDbDataAdapter DataAdapter
        {
            get
            {
                return idataAdapter;
            }
            set
            {
                idataAdapter = value;
            }
        }
        public DataProvider ProviderType
        {
            get
            {
                return providerType;
            }
            set
            {
                providerType = value;
            }
        }
        public string ConnectionString
        {
            get
            {
                return connectionString;
            }
            set
            {
                connectionString = value;
            }
        }
        /// <summary>
        /// To open db connection
        /// </summary>
        public void Open()
        {
            // The first call creates the connection from the factory and applies ConnectionString;
            // later calls only reopen it when it is not already open.
            if (idbConnection == null)
            {
                idbConnection = DBManagerFactory.GetConnection(providerType);
                idbConnection.ConnectionString = connectionString;
                idbConnection.Open();
            }
            else
            {
                if (idbConnection.State != System.Data.ConnectionState.Open)
                {
                    idbConnection.Open();
                }
            }
        }

        /// <summary>
        /// To open db connection if required
        /// </summary>
        public void ReOpen()
        {
            try
            {
                // Does nothing when Open was never called, since only an existing connection is
                // reopened; errors propagate unchanged.
                if (idbConnection != null && idbConnection.State != System.Data.ConnectionState.Open)
                {
                    idbConnection.Open();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// To close db connection
        /// </summary>
        public void Close()
        {
            // Skips a connection that was never created or is already closed, so repeated calls
            // leave it alone.
            if (idbConnection != null && idbConnection.State != System.Data.ConnectionState.Closed)
            {
                idbConnection.Close();
            }
        }

        /// <summary>
        /// To execute NonQuery db command and returns the no of affected rows
        /// </summary>
        /// <param name="commandType">command type</param>
        /// <param name="commandText">command query</param>
        /// <returns></returns>
        public int ExecuteNonQuery(System.Data.CommandType commandType, string commandText)
        {
            int i = 0;

            // The previous call closed the connection, so it is reopened before every statement.
            ReOpen();
            try
            {
                // A fresh command for every call replaces the one held in idbCommand.
                idbCommand = DBManagerFactory.GetCommand(this.ProviderType);

                PrepareCommand(this.idbCommand, this.Connection, commandType, commandText, this.Parameters);

                i = idbCommand.ExecuteNonQuery();
                // Detaching the parameters lets the same objects be added to the next command,
                // because an OleDbParameter can belong to only one collection at a time.
                this.idbCommand.Parameters.Clear();
                // The connection closes after every statement, so a loop of inserts opens and
                // closes it once per row.
                this.Close();

            }
            catch (Exception ex)
            {
                // A failure closes the connection before logging and rethrowing, so the caller
                // always finds it closed.
                this.Close();
                GlobalClass.WriteLog(ex, LogType.Error, CompanyPath);
                throw ex;
            }

            return i;

        }

        /// <summary>
        /// To check if record exits in db or not
        /// </summary>
        /// <param name="commandType">command type</param>
        /// <param name="commandText">command query</param>
        /// <returns></returns>
        public bool RecordExist(System.Data.CommandType commandType, string commandText)
        {
            int count = 0;

            this.ReOpen();
            try
            {
               
                    idbCommand = DBManagerFactory.GetCommand(this.ProviderType);

                    PrepareCommand(this.idbCommand, this.Connection, commandType, commandText, this.Parameters);

                    // ExecuteScalar returns the first column of the first row; no rows gives null
                    // and leaves count at 0, while a value converting to a positive int, such as a
                    // COUNT of 2, gives true.
                    object o = idbCommand.ExecuteScalar();
                    if (o != null)
                    {
                        count = Convert.ToInt32(o);
                    }
                    this.idbCommand.Parameters.Clear();
              
            }
            catch (Exception ex)
            {
                this.Close();
                GlobalClass.WriteLog(ex, LogType.Error, CompanyPath);
                throw ex;
            }
            this.Close();
            return (count > 0 ? true : false);
        }

        /// <summary>
        /// Returns the data of given query in dataTable
        /// </summary>
        /// <param name="query">SQL query</param>
        /// <param name="dt">datatable</param>
        public void GetData(string query, ref DataTable dt)
        {
            DataSet ds = new DataSet();
            // dt is replaced with a new empty table before querying, so on any error the caller
            // gets that empty table and the exception is only logged.
            dt = new DataTable();
            this.ReOpen();
            try
            {
                idataAdapter = DBManagerFactory.GetAdapter(this.providerType);
                idbCommand = DBManagerFactory.GetCommand(this.ProviderType);
                // No parameters are attached, so the query text must carry all its values.
                PrepareCommand(this.idbCommand, this.Connection, CommandType.Text, query, null);
                idataAdapter.SelectCommand = idbCommand;
                idataAdapter.Fill(ds);
                // Only the first result table is returned, as a separate copy.
                dt = ds.Tables[0].Copy();
                this.idbCommand.Dispose();
                idataAdapter = null;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, LogType.Error, CompanyPath);
            }

            this.Close();
        }

        /// <summary>
        /// Get Value of first row and first column from datatable
        /// </summary>
        /// <param name="query">SQl Query</param>
        /// <returns>Returns data in string</returns>
        public string GetValue(string query)
        {
            // Returns the first cell as text, for example "42". It returns an empty string when
            // there is no table or no row, or when the query fails, in which case the error is
            // only logged.
            string Value = "";

            this.ReOpen();
            try
            {
                DataSet ds = new DataSet();
                idataAdapter = DBManagerFactory.GetAdapter(this.providerType);
                idbCommand = DBManagerFactory.GetCommand(this.ProviderType);
                PrepareCommand(this.idbCommand, this.Connection, CommandType.Text, query, null);
                idataAdapter.SelectCommand = idbCommand;

                idataAdapter.Fill(ds);

                if (ds.Tables.Count > 0)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        Value = ds.Tables[0].Rows[0][0].ToString();
                    }
                }
                this.idbCommand.Dispose();
                idataAdapter = null;
                this.Close();
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, LogType.Error, CompanyPath);

                this.Close();
            }
            return Value;
        }

        /// <summary>
        /// To update a datatable in db
        /// </summary>
        /// <param name="tableName">Table name to be updated</param>
        /// <param name="dt">rows to be added to the table</param>
        public void UpdateDataTableInDatabase(string tableName, DataTable dt)
        {
            // Loads every row of tableName, appends dt's rows, and lets a command builder produce
            // the INSERT that Update runs for the added rows. Connection is used as it is, without
            // ReOpen or Close; DataAdapter.Fill opens and closes a closed connection by itself.
            DataSet ds = new DataSet();

            idataAdapter = DBManagerFactory.GetAdapter(this.ProviderType);
            idbCommand = DBManagerFactory.GetCommand(this.ProviderType);
            idbCommand.CommandText = string.Format("SELECT * FROM {0}", tableName);
            idbCommand.Connection = this.Connection;
            idataAdapter.SelectCommand = idbCommand;

            idataAdapter.Fill(ds);


            foreach (DataRow dr in dt.Rows)
            {
                // ItemArray copies values by position, so dt's columns must follow tableName's
                // column order.
                ds.Tables[0].Rows.Add(dr.ItemArray);
            }

            // The cast needs the OleDbDataAdapter that the VFPOledb factory path returns; the
            // bracket prefix and suffix wrap the names in the generated statements.
            OleDbDataAdapter dataAdapter = (OleDbDataAdapter)idataAdapter;
            OleDbCommandBuilder commandBuilder = new OleDbCommandBuilder(dataAdapter);
            commandBuilder.QuotePrefix = "[";
            commandBuilder.QuoteSuffix = "]";
            commandBuilder.GetInsertCommand();
            this.idataAdapter.Update(ds);
        }

        /// <summary>
        /// To create db command parameters
        /// </summary>
        /// <param name="paramsCount">Parameters count</param>
        public void CreateParameters(int paramsCount)
        {
            // This first allocation is overwritten at once by the factory result: for VFPOledb, an
            // array of paramsCount fresh OleDbParameter objects.
            idbdataParameters = new IDbDataParameter[paramsCount];

            idbdataParameters = DBManagerFactory.GetParameters(this.ProviderType, paramsCount);
        }

        /// <summary>
        /// To add a parameter in command's parameters
        /// </summary>
        /// <param name="index">index</param>
        /// <param name="parameterName">parameter name</param>
        /// <param name="objValue">value</param>
        public void AddParameter(int index, string parameterName, object objValue)
        {
            // An index at or past the array length is ignored without error; the array itself must
            // exist, so CreateParameters has to run first.
            if (index < idbdataParameters.Length)
            {
                idbdataParameters[index].ParameterName = parameterName;
                idbdataParameters[index].Value = objValue;
            }
        }
        
        /// <summary>
        /// To attach parameters to command
        /// </summary>
        /// <param name="command">command in which we need to attach parameters</param>
        /// <param name="commandParameters">parameters which needs to attach with command</param>
        public void AttachParameters(IDbCommand command, IDbDataParameter[] commandParameters)
        {
            foreach (IDbDataParameter p in commandParameters)
            {
                // InputOutput parameters with a null value are sent as DBNull.Value; other
                // directions keep their value as set.
                if ((p.Direction == ParameterDirection.InputOutput) && (p.Value == null))
                {
                    p.Value = DBNull.Value;
                }
                command.Parameters.Add(p);
            }
            return;
        }

        /// <summary>
        /// To prepare a command
        /// </summary>
        /// <param name="command">command which needs to prepare</param>
        /// <param name="connection">db connection object</param>
        /// <param name="commandType">command type</param>
        /// <param name="commandText">command query</param>
        /// <param name="commandParameters">command parameters</param>
        public void PrepareCommand(IDbCommand command,
                                   System.Data.IDbConnection connection,
                                   System.Data.CommandType commandType,
                                   string commandText,
                                   System.Data.IDbDataParameter[] commandParameters)
        {
            // Sets up the given command in place; parameters are attached only when an array is
            // passed.
            command.Connection = connection;
            command.CommandText = commandText;
            command.CommandType = commandType;

            if (commandParameters != null)
            {
                AttachParameters(command, commandParameters);
            }

            return;
        }

        /// <summary>
        /// Writes one RKANDR02 row under the YR{CurrentYear} folder path; when Tnode is not empty,
        /// it first writes one RKANDR04 row per comma-separated entry, all sharing a new key that
        /// R02F11 also stores. For example, CurrentYear "24" and Tnode "A,B" give two RKANDR04 rows
        /// and then one RKANDR02 row.
        /// </summary>
        public void InsertANDR02Request(string PacketName, string ActionType, string PacketType, string CurrentYear, string Tnode = "", string _Condition = "", string _ConditionGUID = "", string TM = "")
        {
            string uniqueKey = "";
            string Query = "";

            if (Tnode!="")
            {
                // A GUID string always has its first hyphen at position 8, so the first 11
                // characters hold eight hex digits, a hyphen and two more digits; for example
                // "1a2b3c4d-5e..." becomes "1A2B3C4D5E", always 10 characters.
                uniqueKey = Guid.NewGuid().ToString().Substring(0, 11).ToUpper().Replace("-", "");
                // New keys are drawn until none is found in R02F11; each check opens and closes
                // the connection.
                while (this.RecordExist(CommandType.Text, string.Format("SELECT R02F11 FROM YR{0}\\RKANDR02 WHERE R02F11 = '{1}'", CurrentYear,uniqueKey)))
                {
                    uniqueKey = Guid.NewGuid().ToString().Substring(0, 11).ToUpper().Replace("-", "");
                }
                // Split keeps empty entries, so "A,,B" writes three rows, and the middle one has
                // an empty R04F02.
                string[] Tnodes=Tnode.Split(',');
                foreach (string tn in Tnodes)
                {
                    Query = String.Format(@"INSERT INTO YR{0}\\RKANDR04 (R04F01, R04F02) 
                    VALUES (?, ?)", CurrentYear);

                    // The parameters are rebuilt for every row; otherwise the array from the
                    // previous call would stay attached to this one.
                    this.CreateParameters(2);
                    this.AddParameter(0, "@R04F01", uniqueKey);
                    this.AddParameter(1, "@R04F02", tn);

                    this.ExecuteNonQuery(CommandType.Text, Query);

                }
            }

            
            // When Tnode is empty, uniqueKey is still the empty string, so R02F11 is stored empty
            // and no RKANDR04 rows are written.
            Query = string.Format(@"INSERT INTO YR{0}\RKANDR02 (R02F02, R02F03, R02F04, R02F05, R02F06, R02F07, R02F08, R02F09, R02F10, R02F11, R02F12, R02F13) VALUES (?, ?, ?, ?,?,?,?,?,?,?,?,?)", CurrentYear);

            // Create parameters

            this.CreateParameters(12);
            // OLE DB binds ? placeholders by position, so the index order here must match the
            // column list; the @ names play no part in the matching.
            this.AddParameter(0, "@R02F02", PacketName);
            this.AddParameter(1, "@R02F03", ActionType);
            this.AddParameter(2, "@R02F04", _Condition);
            this.AddParameter(3, "@R02F05", TM);
            this.AddParameter(4, "@R02F06", _ConditionGUID);
            this.AddParameter(5, "@R02F07", "");
            // R02F08 is always "P" for a new row, and R02F09 and R02F10 both get the current local
            // time.
            this.AddParameter(6, "@R02F08", "P");
            this.AddParameter(7, "@R02F09", DateTime.Now);
            this.AddParameter(8, "@R02F10", DateTime.Now);
            this.AddParameter(9, "@R02F11", uniqueKey);
            this.AddParameter(10, "@R02F12", PacketType);
            this.AddParameter(11, "@R02F13", "");

            // Execute query

            this.ExecuteNonQuery(CommandType.Text, Query);
        }

        /// <summary>
        /// Suppresses finalization, closes the connection and drops the command and connection
        /// references; the adapter and parameters stay. A later Open would build a new connection
        /// from ConnectionString.
        /// </summary>
        public void Dispose()
        {
            System.GC.SuppressFinalize(this);
            this.Close();
            idbCommand = null;
            idbConnection = null;
        }
    }
    /// <summary>
    /// Opens one ConnectionManager for a data folder and exposes it publicly. Construction errors
    /// are only logged, so callers must check isConnected.
    /// </summary>
    public class DbHandler
    {
        public bool isConnected = false;
        public ConnectionManager conManager;
        public string dbPath = "";

        public DbHandler(string _dbPath)
        {
            try
            {
                // The probe opens and closes a throwaway connection; if it fails, conManager stays
                // null and isConnected stays false.
                if (VFPOledbAvailable(_dbPath))
                {
                    dbPath = _dbPath;
                    conManager = new ConnectionManager(DataProvider.VFPOledb, _dbPath);
                    // machine.txt is looked up relative to the current working directory; if it
                    // exists, the collating sequence changes from general to machine.
                    string collatingSequence = File.Exists(@"machine.txt") ? "machine" : "general";
                    // dbPath is joined directly into Data Source; only the collating sequence goes
                    // through the format placeholder.
                    conManager.ConnectionString = string.Format(@"Provider=vfpoledb;Data Source=" + dbPath + ";Collating Sequence={0};", collatingSequence);
                    conManager.Open();
                    isConnected = true;
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, LogType.Error, dbPath);
            }
        }
        ~DbHandler()
        {
            conManager = null;
        }

        /// <summary>
        /// Logs the error and returns false, instead of throwing, when the folder is missing or the
        /// provider cannot open it.
        /// </summary>
        public bool VFPOledbAvailable(string dbPath)
        {
            try
            {
                VFPOledb _vfpOledb = new VFPOledb(dbPath);
                _vfpOledb.Close();
                return true;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, LogType.Error, dbPath);
                return false;
            }

        }
        /// <summary>
        /// Inserts every row of dt into the table _dbf. It reads the table's empty schema, copies
        /// matching columns by name, replaces nulls with type defaults, and sends the rows as
        /// inserts, trying up to five times.
        /// </summary>
        public void FillDBF(DataTable dt, string _dbf)
        {
            using (OleDbDataAdapter oda = new OleDbDataAdapter())
            {
                DataTable dtTemp = new DataTable();
                OleDbCommand _ocmd = new OleDbCommand();
                // WHERE 1=2 matches no rows, so Fill returns only the table's column layout.
                _ocmd.CommandText = "SELECT * FROM " + _dbf + " WHERE 1=2";
                if (conManager.Connection.State != ConnectionState.Open)
                {
                    conManager.Open();
                }
                // The cast requires the manager to hold an OleDbConnection, which the VFPOledb
                // provider supplies.
                _ocmd.Connection = (OleDbConnection)conManager.Connection;
                oda.SelectCommand = _ocmd;
                oda.Fill(dtTemp);
                // ProcessNull ends with AcceptChanges, which leaves the rows Unchanged; SetAdded
                // needs that state and marks them Added, so Update issues one INSERT per row.
                ProcessNull(dt, dtTemp);
                foreach (DataRow dr in dtTemp.Rows)
                {
                    dr.SetAdded();
                }
                int i;
                // Five attempts, 500 ms apart. A success breaks with i between 1 and 5, so i
                // reaches 6 only after all five fail; if the third attempt succeeds, the loop
                // exits with i = 3 and nothing is thrown.
                for (i = 1; i < 6; i++)
                {
                    try
                    {
                        OleDbCommandBuilder builder = new OleDbCommandBuilder(oda);
                        builder.QuotePrefix = "[";
                        builder.QuoteSuffix = "]";
                        // Passing true makes the builder name the insert parameters after the
                        // columns.
                        builder.GetInsertCommand(true);
                        oda.Update(dtTemp);
                        break;
                    }
                    catch (Exception ex)
                    {
                        // Each failed attempt logs only the exception message before waiting.
                        GlobalClass.WriteLog(ex.Message, LogType.Error, dbPath);
                        Thread.Sleep(500);
                    }
                }
                // The connection is closed whether or not the inserts succeeded, before the final
                // check.
                conManager.Close();
                if (i == 6)
                {
                    throw new Exception("Error while fill dbf : " + _dbf);
                }

            }
        }

        /// <summary>
        /// Builds one dbfDt row per source row and copies only the columns whose names appear in
        /// both tables. Columns found only in the source are dropped; columns found only in the
        /// table stay DBNull until ProcessEmpty fills them.
        /// </summary>
        void ProcessNull(DataTable srcDt, DataTable dbfDt)
        {
            foreach (DataRow srcDr in srcDt.Rows)
            {
                DataRow dbfDr = dbfDt.NewRow();
                foreach (DataColumn dbfDc in dbfDt.Columns)
                {
                    if (srcDt.Columns.Contains(dbfDc.ColumnName))
                    {
                        dbfDr[dbfDc.ColumnName] = srcDr[dbfDc.ColumnName];
                    }
                }
                dbfDt.Rows.Add(dbfDr);
            }
            ProcessEmpty(dbfDt);
            dbfDt.AcceptChanges();
        }

        /// <summary>
        /// Replaces DBNull by column type: "" for string, 0 for decimal and int, false for bool,
        /// and the fixed date 30 December 1899 for DateTime; columns of any other type keep DBNull.
        /// </summary>
        void ProcessEmpty(DataTable dbfDt)
        {
            foreach (DataRow dr in dbfDt.Rows)
            {
                foreach (DataColumn dc in dbfDt.Columns)
                {
                    if (dr[dc] == DBNull.Value)
                    {
                        Type t = dc.DataType;
                        if (t == typeof(string))
                        {
                            dr[dc] = "";
                        }
                        else if (t == typeof(decimal))
                        {
                            dr[dc] = 0;
                        }
                        else if (t == typeof(int))
                        {
                            dr[dc] = 0;
                        }
                        else if (t == typeof(DateTime))
                        {
                            dr[dc] = new DateTime(1899, 12, 30);
                        }
                        else if (t == typeof(bool))
                        {
                            dr[dc] = false;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Delegates to ConnectionManager, whose version prefixes both table names with the
        /// YR{CurrentYear} folder.
        /// </summary>
        public void InsertANDR02Request(string PacketName, string ActionType, string PacketType, string CurrentYear, string Tnode, string _Condition, string _ConditionGUID, string TM)
        {
            conManager.InsertANDR02Request(PacketName, ActionType, PacketType, CurrentYear, Tnode, _Condition, _ConditionGUID, TM);
        }

        /// <summary>
        /// Follows the same steps as ConnectionManager.InsertANDR02Request, but names RKANDR02 and
        /// RKANDR04 directly in the data source folder, with no year subfolder.
        /// </summary>
        public void InsertANDR02Request(string PacketName, string ActionType, string PacketType,string Tnode, string _Condition, string _ConditionGUID, string TM)
        {

            string uniqueKey = "";
            string Query = "";

            if (Tnode != "")
            {
                uniqueKey = Guid.NewGuid().ToString().Substring(0, 11).ToUpper().Replace("-", "");
                while (conManager.RecordExist(CommandType.Text, string.Format("SELECT R02F11 FROM RKANDR02 WHERE R02F11 = '{0}'", uniqueKey)))
                {
                    uniqueKey = Guid.NewGuid().ToString().Substring(0, 11).ToUpper().Replace("-", "");
                }
                string[] Tnodes = Tnode.Split(',');
                foreach (string tn in Tnodes)
                {
                    Query = @"INSERT INTO RKANDR04 (R04F01, R04F02) 
                    VALUES (?, ?)";

                    conManager.CreateParameters(2);
                    conManager.AddParameter(0, "@R04F01", uniqueKey);
                    conManager.AddParameter(1, "@R04F02", tn);

                    conManager.ExecuteNonQuery(CommandType.Text, Query);

                }
            }


            Query = @"INSERT INTO RKANDR02 
                                         (R02F02, R02F03, R02F04, R02F05, R02F06, R02F07, R02F08, R02F09, R02F10, R02F11, R02F12, R02F13)
                                  VALUES (?,?,?,?,?,?,?,?,?,?,?,?)";

            // Create parameters
            conManager.CreateParameters(12);
            conManager.AddParameter(0, "@R02F02", PacketName);
            conManager.AddParameter(1, "@R02F03", ActionType);
            conManager.AddParameter(2, "@R02F04", _Condition);
            conManager.AddParameter(3, "@R02F05", TM);
            conManager.AddParameter(4, "@R02F06", _ConditionGUID);
            conManager.AddParameter(5, "@R02F07", "");
            conManager.AddParameter(6, "@R02F08", "P");
            conManager.AddParameter(7, "@R02F09", DateTime.Now);
            conManager.AddParameter(8, "@R02F10", DateTime.Now);
            conManager.AddParameter(9, "@R02F11", uniqueKey);
            conManager.AddParameter(10, "@R02F12", PacketType);
            conManager.AddParameter(11, "@R02F13", "");

            // Execute query
            conManager.ExecuteNonQuery(CommandType.Text, Query);
        }
    }


     /// <summary>
     /// Wraps one OleDb connection to a folder, opened in the constructor; DbHandler uses it only
     /// to probe whether the folder can be opened.
     /// </summary>
     public class VFPOledb
    {
        OleDbConnection con;
        public VFPOledb(string dbfFilesPath)
        {
            try
            {
                // A missing folder throws FileNotFoundException before any connection is built;
                // errors from Open also propagate.
                if (Directory.Exists(dbfFilesPath))
                {
                    string collatingSequence = File.Exists(@"machine.txt") ? "machine" : "general";
                    con = new OleDbConnection(string.Format(@"Provider=vfpoledb;Data Source=" + dbfFilesPath + ";Collating Sequence={0};", collatingSequence));
                    con.Open();
                }
                else
                {
                    throw new FileNotFoundException("Directory does not exist at specified location.");
                }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Closes a connection that is still open and ignores any error, so collection never throws
        /// from here.
        /// </summary>
        ~VFPOledb()
        {
            try
            {
                if (con != null && con.State != ConnectionState.Closed)
                {
                    con.Close();
                }
            }
            catch (Exception)
            {
            }

        }
        public void Close()
        {
            try
            {
                if (con != null && con.State != ConnectionState.Closed)
                {
                    con.Close();
                }
            }
            catch (Exception)
            {
            }
           
        }
        /// <summary>
        /// Reopens only a connection that exists and is not Open; errors propagate to the caller.
        /// </summary>
        public void ReOpenConnection()
        {
            try
            {
                if (con != null && (con.State == ConnectionState.Open) == false)
                {
                    con.Open();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
