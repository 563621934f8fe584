/*
 * Manages one ADO.NET connection, command, adapter and parameter array for a chosen provider, and
 * runs statements and queries through them. Open must come first, since ExecuteNonQuery and
 * GetData use the stored connection and ReOpen only reopens a connection that already exists.
 * Parameters are built by CreateParameters, filled by index through AddParameter or AddParameters,
 * and attached to the command by PrepareCommand inside ExecuteNonQuery. UpdateDataTableInDatabase
 * appends rows to a table and writes them back through an OLE DB command builder.
 */
using System; 
using LorbeDor;
using System.Data; 
using System.Windows.Forms; 
namespace TelneTo.Class 
{ 
  public class ConnectionManager : IDBManager, IDisposable 
  { 
    /// <summary>
    /// Set by Open on its first call and cleared by Dispose; every command built here runs on this
    /// connection.
    /// </summary>
    IDbConnection idbConnection; 
    IDbDataAdapter idataAdapter; 
    IDbCommand idbCommand; 
    private DataProvider providerType; 
    IDbDataParameter[] idbdataParameters;
    private string connectionString; 
    public ConnectionManager() { } 
    public ConnectionManager(DataProvider dataProvider) 
    { 
      providerType = dataProvider; 
    } 
    public ConnectionManager(DataProvider dataProvider, string connectionString) 
    { 
      providerType = dataProvider; 
      this.connectionString = connectionString; 
    } 
    public IDbConnection Connection 
    { 
      get { return idbConnection; } 
    } 
    public IDbCommand Command 
    { 
      get { return idbCommand; } 
      set 
      { 
        idbCommand = value; 
      } 
    } 
    public IDbDataParameter[] Parameters 
    { 
      get { return idbdataParameters; } 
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
    public void Open() 
    { 
      // Only the first call builds the connection and applies the connection string, so a later
      // change to ConnectionString does not reach the existing connection.
      if (idbConnection == null) 
      { 
        idbConnection = DBManagerFactory.GetConnection(providerType); 
        idbConnection.ConnectionString = connectionString; 
        idbConnection.Open(); 
      } 
      else if (idbConnection.State != ConnectionState.Open) 
      { 
        idbConnection.Open(); 
      } 
    } 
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
      // Skipping a connection that is already closed means Dispose can call this after an earlier
      // Close without effect.
      if (idbConnection != null && idbConnection.State != ConnectionState.Closed) 
      { 
        idbConnection.Close(); 
      } 
    } 

    public void AddParameter(int index, string parameterName, object value) 
    { 
      // CreateParameters must have run first; an index at or past the array length is ignored
      // without error.
      if (index < idbdataParameters.Length) 
      { 
        idbdataParameters[index].ParameterName = parameterName; 
        idbdataParameters[index].Value = value; 
      } 
    } 
    public int ExecuteNonQuery(CommandType commandType, string commandText) 
    { 
      idbCommand = DBManagerFactory.GetCommand(ProviderType); 
      PrepareCommand(idbCommand, Connection, commandType, commandText, Parameters); 
      int val = idbCommand.ExecuteNonQuery(); 
      // Detaching the parameters after execution lets the same Parameters array be attached again
      // on the next call.
      idbCommand.Parameters.Clear(); 
      return val; 
    } 
    public void GetData(string query, ref DataTable dt)
    {
      try
      {
        DataSet ds = new DataSet(); 
        ReOpen();
        idataAdapter = DBManagerFactory.GetAdapter(providerType); 
        idbCommand = DBManagerFactory.GetCommand(ProviderType);
        PrepareCommand(idbCommand, Connection, CommandType.Text, query, null);
        idataAdapter.SelectCommand = idbCommand; 
        idataAdapter.Fill(ds);
        // Only the first result table is returned, copied out of the local DataSet; on any
        // exception the error is logged, the connection closed, and dt keeps its previous value.
        dt = ds.Tables[0].Copy();
        idbCommand.Dispose();
        idataAdapter = null;
      }
      catch (Exception ex)
      {
        GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
        Close();
      }
    } 
    public void UpdateDataTableInDatabase(string tableName, DataTable dt)
    {
      var sqlDs = new DataSet();      
      idataAdapter = DBManagerFactory.GetAdapter(ProviderType); 
      idbCommand = DBManagerFactory.GetCommand(ProviderType);
      idbCommand.CommandText = string.Format("SELECT * FROM {0}", tableName);
      idbCommand.Connection = Connection;
      idataAdapter.SelectCommand = idbCommand;
      // Filling with every existing row gives the DataSet the table's schema; rows added after
      // this are marked Added, so Update inserts only those, e.g. 10 rows loaded plus 3 from dt
      // gives 3 inserts.
      idataAdapter.Fill(sqlDs);
      foreach (DataRow drow in dt.Rows)
      {
        sqlDs.Tables[0].Rows.Add(drow.ItemArray);
      }
      
       // The adapter must be an OleDbDataAdapter or the cast throws; the bracket quotes let table
       // and column names contain spaces, and the insert command is derived from the select above.
       var commandBuilder = new System.Data.OleDb.OleDbCommandBuilder((System.Data.OleDb.OleDbDataAdapter)idataAdapter);
      commandBuilder.QuotePrefix = "[";
      commandBuilder.QuoteSuffix = "]";
      commandBuilder.GetInsertCommand();
      idataAdapter.Update(sqlDs);
    } 
    public void CreateParameters(int paramsCount) 
    { 
      idbdataParameters = new IDbDataParameter[paramsCount]; 
      // The array from the factory replaces the one allocated on the line before.
      idbdataParameters = DBManagerFactory.GetParameters(ProviderType, paramsCount); 
    } 
    public void AddParameters(int index, string parameterName, object objValue) 
    { 
      if (index < idbdataParameters.Length) 
      { 
        idbdataParameters[index].ParameterName = parameterName; 
        idbdataParameters[index].Value = objValue; 
      } 
    } 
    public void AttachParameters(IDbCommand command, IDbDataParameter[] commandParameters)
    {
      foreach (IDbDataParameter p in commandParameters)
      {
        // An InputOutput parameter left at null is given DBNull.Value so it is sent as a database
        // NULL.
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
        AttachParameters(command, commandParameters);
      }
    }
    public void Dispose() 
    { 
      GC.SuppressFinalize(this); 
      Close(); 
      // Dropping the references after closing means a later Open would build a new connection.
      idbCommand = null; 
      idbConnection = null; 
    } 
  } 
} 
