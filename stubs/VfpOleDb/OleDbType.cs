// Stands in for System.Data.OleDb.OleDbType: the members the code names.
namespace System.Data.OleDb
{
    internal enum OleDbType
    {
        Char = 129
    }
}
