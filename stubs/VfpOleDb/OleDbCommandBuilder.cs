// Stands in for System.Data.OleDb.OleDbCommandBuilder with the Visual FoxPro OLE DB provider: builds
// the INSERT (and, where the select names key columns, UPDATE and DELETE) with "?" parameters from
// the adapter's SELECT, so that adapter.Update saves the rows of a table.
using System.Data.Common;

namespace System.Data.OleDb
{
    internal sealed class OleDbCommandBuilder : DbCommandBuilder
    {
        public OleDbCommandBuilder() { }
        public OleDbCommandBuilder(OleDbDataAdapter adapter) { DataAdapter = adapter; }

        public new OleDbDataAdapter DataAdapter { get { return (OleDbDataAdapter)base.DataAdapter; } set { base.DataAdapter = value; } }

        public new OleDbCommand GetInsertCommand() { return (OleDbCommand)base.GetInsertCommand(); }
        public new OleDbCommand GetInsertCommand(bool useColumnsForParameterNames) { return (OleDbCommand)base.GetInsertCommand(useColumnsForParameterNames); }
        public new OleDbCommand GetUpdateCommand() { return (OleDbCommand)base.GetUpdateCommand(); }
        public new OleDbCommand GetDeleteCommand() { return (OleDbCommand)base.GetDeleteCommand(); }

        protected override void ApplyParameterInfo(DbParameter parameter, DataRow row, StatementType statementType, bool whereClause) { }
        protected override string GetParameterName(int parameterOrdinal) { return "p" + parameterOrdinal; }
        protected override string GetParameterName(string parameterName) { return "@" + parameterName; }
        protected override string GetParameterPlaceholder(int parameterOrdinal) { return "?"; }

        void Handler(object sender, RowUpdatingEventArgs e) { RowUpdatingHandler(e); }

        protected override void SetRowUpdatingHandler(DbDataAdapter adapter)
        {
            OleDbDataAdapter a = (OleDbDataAdapter)adapter;
            if (adapter == base.DataAdapter) a.RowUpdating -= Handler;
            else a.RowUpdating += Handler;
        }
    }
}
