// Stands in for System.Data.OleDb.OleDbCommand with the Visual FoxPro OLE DB provider: runs one
// FoxPro statement (or the ExecScript procedure) against the tables of its connection's folder.
using System.Collections.Generic;
using System.Data.Common;

namespace System.Data.OleDb
{
    internal sealed class OleDbCommand : DbCommand
    {
        readonly OleDbParameterCollection parameters = new OleDbParameterCollection();

        public OleDbCommand() { }
        public OleDbCommand(string commandText, OleDbConnection connection) { CommandText = commandText; Connection = connection; }

        public override string CommandText { get; set; } = "";
        public override int CommandTimeout { get; set; } = 30;
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; } = UpdateRowSource.Both;
        public new OleDbConnection Connection { get; set; }
        public new OleDbParameterCollection Parameters { get { return parameters; } }

        protected override DbConnection DbConnection { get { return Connection; } set { Connection = (OleDbConnection)value; } }
        protected override DbParameterCollection DbParameterCollection { get { return parameters; } }
        protected override DbTransaction DbTransaction { get; set; }

        public override void Cancel() { }
        public override void Prepare() { }
        protected override DbParameter CreateDbParameter() { return new OleDbParameter(); }

        VfpResult Run()
        {
            List<object> args = new List<object>();
            foreach (OleDbParameter p in parameters) args.Add(p.Value);
            return VfpEngine.Execute(Connection, CommandText, CommandType, args);
        }

        public override int ExecuteNonQuery() { return Run().RecordsAffected; }

        public override object ExecuteScalar()
        {
            VfpResult r = Run();
            return r.Rows.Count > 0 && r.Columns.Count > 0 ? r.Rows[0][0] : null;
        }

        public new OleDbDataReader ExecuteReader() { return (OleDbDataReader)ExecuteDbDataReader(CommandBehavior.Default); }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            VfpResult r = Run();
            if ((behavior & CommandBehavior.SchemaOnly) != 0) r.Rows.Clear();
            return new OleDbDataReader(r, (behavior & CommandBehavior.CloseConnection) != 0 ? Connection : null);
        }
    }
}
