using System.Data;

namespace LorbeDor
{
    public enum DataProvider
    {
        VFPOledb,
        SQLite
    }
    /// <summary>
    /// Common surface over the two providers in DataProvider.
    /// </summary>
    public interface IDBManager
    {
        //DataProvider Enum Type Value
        DataProvider ProviderType { get; set; }
        //Get or Set ConnectionString
        string ConnectionString { get; set; }
        //Get Connection
        IDbConnection Connection { get; }
        //Get Command
        IDbCommand Command { get; set; }
        //Get or Set Paramters
        IDbDataParameter[] Parameters { get; set; }
        //Create Connection and Open
        void Open();
        //Close Connection
        void Close();
        void Dispose();
        /// <summary>
        /// Parameters must be created before AddParameter fills them by index.
        /// </summary>
        void CreateParameters(int paramsCount);
        int ExecuteNonQuery(CommandType commandType, string commandText);
        void AddParameter(int index, string parameterName, object value);
    }
}
