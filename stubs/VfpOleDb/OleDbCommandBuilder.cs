// Stands in for System.Data.OleDb.OleDbCommandBuilder with the Visual FoxPro OLE DB provider: builds
// the INSERT with "?" parameters from the adapter's SELECT, so that adapter.Update saves the added
// rows of a table.
using System.Data.Common;

namespace System.Data.OleDb
{
    internal sealed class OleDbCommandBuilder : DbCommandBuilder
    {
        public OleDbCommandBuilder(OleDbDataAdapter adapter) { DataAdapter = adapter; }

        public new OleDbCommand GetInsertCommand() { return (OleDbCommand)base.GetInsertCommand(); }
        public new OleDbCommand GetInsertCommand(bool useColumnsForParameterNames) { return (OleDbCommand)base.GetInsertCommand(useColumnsForParameterNames); }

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
