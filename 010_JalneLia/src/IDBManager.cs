using System.Data;

namespace JalneLia
{
    /// <summary>
    /// Provider-neutral database access. ProviderType and ConnectionString are settings; Connection
    /// and Command are the objects that use them.
    /// </summary>
    public interface IDBManager
    {
        #region Properties
        /// <summary>
        /// Specifies which connection type to be used in this class.
        /// </summary>
        DataProvider ProviderType { get; set; }

        /// <summary>
        /// Specifies the connection string to be used in this class.
        /// </summary>
        string ConnectionString { get; set; }

        /// <summary>
        /// Gets the Connection object used by this IDBManager instance.
        /// </summary>
        IDbConnection Connection { get; }

        /// <summary>
        /// Gets or sets the Command to be executed.
        /// </summary>
        IDbCommand Command { get; set; }

        /// <summary>
        /// Parameters of the command.
        /// </summary>
        IDbDataParameter[] Parameters { get; set; }
        #endregion Properties

        /// <summary>
        /// Initialize the IDBManager instance.
        /// </summary>
        void Open();

        /// <summary>
        /// Clean the IDBManager instance.
        /// </summary>
        void Close();

        /// <summary>
        /// Release the resources of the IDBManager instance.
        /// </summary>
        void Dispose();

        /// <summary>
        /// Sizes Parameters; AddParameter then fills a slot by index, so create enough slots for
        /// the highest index.
        /// </summary>
        void CreateParameters(int paramsCount);

        /// <summary>
        /// Returns the count reported by the command, as for IDbCommand.ExecuteNonQuery.
        /// </summary>
        int ExecuteNonQuery(CommandType commandType, string commandText);
        void AddParameter(int index, string parameterName, object value);

    }
}
