// Stands in for System.Data.OleDb.OleDbDataAdapter with the Visual FoxPro OLE DB provider: fills
// DataTables and DataSets from a SELECT and saves added rows through the commands it is given.
using System.Data.Common;

namespace System.Data.OleDb
{
    internal sealed class OleDbDataAdapter : DbDataAdapter, IDbDataAdapter
    {
        public OleDbDataAdapter() { }
        public OleDbDataAdapter(string selectCommandText, OleDbConnection connection) { SelectCommand = new OleDbCommand(selectCommandText, connection); }
        public OleDbDataAdapter(OleDbCommand selectCommand) { SelectCommand = selectCommand; }

        OleDbCommand select, insert, update, delete;

        public new OleDbCommand SelectCommand { get { return select; } set { select = value; } }

        IDbCommand IDbDataAdapter.SelectCommand { get { return select; } set { select = (OleDbCommand)value; } }
        IDbCommand IDbDataAdapter.InsertCommand { get { return insert; } set { insert = (OleDbCommand)value; } }
        IDbCommand IDbDataAdapter.UpdateCommand { get { return update; } set { update = (OleDbCommand)value; } }
        IDbCommand IDbDataAdapter.DeleteCommand { get { return delete; } set { delete = (OleDbCommand)value; } }

        internal event EventHandler<RowUpdatingEventArgs> RowUpdating;

        protected override void OnRowUpdating(RowUpdatingEventArgs value)
        {
            EventHandler<RowUpdatingEventArgs> h = RowUpdating;
            if (h != null) h(this, value);
        }
    }
}
