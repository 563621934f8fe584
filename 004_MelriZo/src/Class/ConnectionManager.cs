/*
 * Wraps one provider connection, a shared parameter array and the latest command and adapter
 * behind IDBManager. Connections, commands, adapters and parameters all come from DBManagerFactory
 * for the configured DataProvider. A caller sets the provider and connection string, calls Open,
 * optionally fills parameters with CreateParameters and then AddParameter, and runs statements
 * through ExecuteNonQuery or GetData. Both of those pass through PrepareCommand and
 * AttachParameters. The same Parameters array is attached to every command until CreateParameters
 * replaces it.
 */
using System;
using System.Data;
using System.Data.OleDb;
using LorbeDor;

namespace MelriZo.Class
{
    public class ConnectionManager : IDBManager, IDisposable
    {
        /// <summary>
        /// Created by the first Open and kept after that; Dispose drops it, so a later Open builds
        /// a new one.
        /// </summary>
        private IDbConnection idbConnection;
        private IDbDataAdapter idataAdapter;
        private IDbCommand idbCommand;
        private DataProvider providerType;
        /// <summary>
        /// Shared by every command this instance builds; while it is null, PrepareCommand attaches
        /// no parameters.
        /// </summary>
        private IDbDataParameter[] idbdataParameters;
        private string connectionString;

        public ConnectionManager()
        { }
        public ConnectionManager(DataProvider dataProvider)
        {
            this.providerType = dataProvider;
        }
        public ConnectionManager(DataProvider dataProvider, string connectionString)
        {
            this.providerType = dataProvider;
            this.connectionString = connectionString;
        }

        public IDbConnection Connection
        {
            get { return idbConnection; }
        }
        public IDbCommand Command
        {
            get { return idbCommand; }
            set { idbCommand = value; }
        }
        public IDbDataParameter[] Parameters
        {
            get { return idbdataParameters; }
            set { idbdataParameters = value; }
        }
        public IDbDataAdapter DataAdapter
        {
            get { return idataAdapter; }
            set { idataAdapter = value; }
        }
        public DataProvider ProviderType
        {
            get { return providerType; }
            set { providerType = value; }
        }
        public string ConnectionString
        {
            get { return connectionString; }
            set { connectionString = value; }
        }

        /// <summary>
        /// The first call builds the connection from providerType and connectionString, so both
        /// must be set beforehand; later calls reuse that connection and reopen it only when it is
        /// not already open.
        /// </summary>
        public void Open()
        {
            if (idbConnection == null)
            {
                idbConnection = DBManagerFactory.GetConnection(this.providerType);
                idbConnection.ConnectionString = connectionString;
                idbConnection.Open();
            }
            else if (idbConnection.State != ConnectionState.Open)
            {
                idbConnection.Open();
            }
        }

        /// <summary>
        /// Unlike Open, this never creates a connection, so without a prior Open it does nothing
        /// and GetData then runs its command with a null connection.
        /// </summary>
        public void ReOpen()
        {
            try
            {
                if (idbConnection != null && idbConnection.State != ConnectionState.Open)
                {
                    idbConnection.Open();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void Close()
        {
            if (idbConnection != null && idbConnection.State != ConnectionState.Closed)
                idbConnection.Close();
        }

        /// <summary>
        /// CreateParameters must run first, since a null array throws here; an index at or past the
        /// length is silently ignored, e.g. index 3 on a three-slot array changes nothing.
        /// </summary>
        public void AddParameter(int index, string parameterName, object value)
        {
            if (index < idbdataParameters.Length)
            {
                idbdataParameters[index].ParameterName = parameterName;
                idbdataParameters[index].Value = value;
            }
        }


        /// <summary>
        /// Uses whatever connection Open left, without opening it.
        /// </summary>
        public int ExecuteNonQuery(CommandType commandType, string commandText)
        {
            idbCommand = DBManagerFactory.GetCommand(this.ProviderType);
            PrepareCommand(idbCommand, this.Connection, commandType, commandText, this.Parameters);
            int result = idbCommand.ExecuteNonQuery();
            // Detaches the shared parameter objects so the next command can attach the same ones
            // again.
            idbCommand.Parameters.Clear();

            return result;
        }

        /// <summary>
        /// On any failure the error is logged, the connection is closed and dt keeps the table the
        /// caller passed in, so callers see no exception.
        /// </summary>
        public void GetData(string query, ref DataTable dt)
        {
            try
            {
                DataSet ds = new DataSet();
                ReOpen();
                idataAdapter = DBManagerFactory.GetAdapter(this.providerType);
                idbCommand = DBManagerFactory.GetCommand(this.ProviderType);

                PrepareCommand(idbCommand, this.Connection, CommandType.Text, query, this.Parameters);
                idataAdapter.SelectCommand = idbCommand;
                idataAdapter.Fill(ds);
                idbCommand.Parameters.Clear();
                dt = ds.Tables[0].Copy();
                idbCommand.Dispose();
                idataAdapter = null;
            }
            catch (Exception ex)
            {
                 GlobalClass.WriteLog(ex,GlobalClass.LogType.Error);
                 Close();
            }
        }


        /// <summary>
        /// Reads the whole target table, then adds each dt row by position through ItemArray, so
        /// dt's columns must follow the target's order; Update then inserts only those added rows,
        /// e.g. a three-row dt gives three inserts. The adapter must be an OleDbDataAdapter or the
        /// cast throws.
        /// </summary>
        public void UpdateDataTableInDatabase(string tableName, DataTable dt)
        {
            DataSet targetSet = new DataSet();
            idataAdapter = DBManagerFactory.GetAdapter(this.ProviderType);
            idbCommand = DBManagerFactory.GetCommand(this.ProviderType);
            idbCommand.CommandText = string.Format("SELECT * FROM {0}", tableName);
            idbCommand.Connection = this.Connection;
            idataAdapter.SelectCommand = idbCommand;
            idataAdapter.Fill(targetSet);
            foreach (DataRow dr in dt.Rows)
            {
                targetSet.Tables[0].Rows.Add(dr.ItemArray);
            }
            OleDbCommandBuilder commandBuilder = new OleDbCommandBuilder((OleDbDataAdapter)idataAdapter);
            // Brackets quote the generated table and column names inside the INSERT.
            commandBuilder.QuotePrefix = "[";
            commandBuilder.QuoteSuffix = "]";
            commandBuilder.GetInsertCommand();
            idataAdapter.Update(targetSet);
        }

        public void CreateParameters(int paramsCount)
        {
            idbdataParameters = DBManagerFactory.GetParameters(this.ProviderType, paramsCount);
        }

        public void AddParameters(int index, string parameterName, object objValue)
        {
            if (index < idbdataParameters.Length)
            {
                idbdataParameters[index].ParameterName = parameterName;
                idbdataParameters[index].Value = objValue;
            }
        }

        /// <summary>
        /// An InputOutput parameter with a null value is given DBNull so the provider receives a
        /// database null.
        /// </summary>
        public void AttachParameters(IDbCommand command, IDbDataParameter[] commandParameters)
        {
            foreach (IDbDataParameter p in commandParameters)
            {
                if ((p.Direction == ParameterDirection.InputOutput) && (p.Value == null))
                {
                    p.Value = DBNull.Value;
                }

                command.Parameters.Add(p);
            }
        }

        public void PrepareCommand(IDbCommand command, IDbConnection connection, CommandType commandType, string commandText, IDbDataParameter[] commandParameters)
        {
            command.Connection = connection;
            command.CommandText = commandText;
            command.CommandType = commandType;

            if (commandParameters != null)
            {
                this.AttachParameters(command, commandParameters);
            }
        }
        /// <summary>
        /// After this, a later Open on the same instance creates a fresh connection.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
            this.Close();
            idbCommand = null;
            idbConnection = null;
        }
    }
}
