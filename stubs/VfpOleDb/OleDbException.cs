// Stands in for System.Data.OleDb.OleDbException: the error the Visual FoxPro OLE DB provider reports.
using System.Data.Common;

namespace System.Data.OleDb
{
    internal sealed class OleDbException : DbException
    {
        internal OleDbException(string message) : base(message) { }
        internal OleDbException(string message, Exception inner) : base(message, inner) { }
    }
}
