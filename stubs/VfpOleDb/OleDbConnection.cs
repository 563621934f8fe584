// Stands in for System.Data.OleDb.OleDbConnection with the Visual FoxPro OLE DB provider
// (Provider=vfpoledb): "Data Source" is the folder that holds the tables (DBF files), or a database
// container (.dbc), whose folder holds them and in which CREATE TABLE creates its tables.
using System.Data.Common;
using System.IO;

namespace System.Data.OleDb
{
    internal sealed class OleDbConnection : DbConnection
    {
        string connectionString = "";
        ConnectionState state = ConnectionState.Closed;
        internal string Folder = "";
        internal string Collation = "FOXMACHINE";
        internal string CurrentTable;
        internal string Dbc;

        public OleDbConnection() { }
        public OleDbConnection(string connectionString) { ConnectionString = connectionString; }

        public override string ConnectionString
        {
            get { return connectionString; }
            set
            {
                connectionString = value ?? "";
                DbConnectionStringBuilder b = new DbConnectionStringBuilder();
                b.ConnectionString = connectionString;
                object v;
                Folder = b.TryGetValue("Data Source", out v) ? Convert.ToString(v).Trim() : "";
                Dbc = null;
                Collation = b.TryGetValue("Collating Sequence", out v) && string.Equals(Convert.ToString(v).Trim(), "general", StringComparison.OrdinalIgnoreCase) ? "FOXGEN" : "FOXMACHINE";
            }
        }

        public override string Database { get { return ""; } }
        public override string DataSource { get { return Folder; } }
        public override string ServerVersion { get { return "09.00.0000.5815"; } }
        public override ConnectionState State { get { return state; } }

        public override void Open()
        {
            if (state == ConnectionState.Open) throw new InvalidOperationException("The connection was not closed. The connection's current state is open.");
            string dir = VfpPath.Folder(Folder);
            if (Path.GetExtension(Folder).Equals(".dbc", StringComparison.OrdinalIgnoreCase))
            {
                Dbc = VfpPath.Table(null, Folder);
                if (!File.Exists(Dbc)) throw new OleDbException("Invalid path or file name.");
                dir = Path.GetDirectoryName(Dbc);
            }
            if (Folder.Length == 0 || !Directory.Exists(dir)) throw new OleDbException("Invalid path or file name.");
            Folder = dir;
            state = ConnectionState.Open;
        }

        public override void Close() { state = ConnectionState.Closed; }

        public override void ChangeDatabase(string databaseName) { throw new NotSupportedException(); }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) { throw new NotSupportedException("Transactions are not supported by this provider."); }

        /// <summary>DataSourceInformation, as the command builder asks for it: "?" markers, no named parameters.</summary>
        public override DataTable GetSchema(string collectionName)
        {
            if (!string.Equals(collectionName, DbMetaDataCollectionNames.DataSourceInformation, StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException("Schema collection '" + collectionName + "' is not supported.");
            DataTable t = new DataTable(DbMetaDataCollectionNames.DataSourceInformation);
            t.Columns.Add(DbMetaDataColumnNames.ParameterMarkerFormat, typeof(string));
            t.Columns.Add(DbMetaDataColumnNames.ParameterMarkerPattern, typeof(string));
            t.Columns.Add(DbMetaDataColumnNames.ParameterNameMaxLength, typeof(int));
            t.Columns.Add(DbMetaDataColumnNames.ParameterNamePattern, typeof(string));
            t.Rows.Add("?", "?", 0, DBNull.Value);
            return t;
        }

        protected override DbCommand CreateDbCommand() { return new OleDbCommand { Connection = this }; }
    }
}
