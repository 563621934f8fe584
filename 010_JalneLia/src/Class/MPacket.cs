/*
 * Declares a contract that builds a packet DataTable from a database handler, plus the LogType
 * values passed when writing logs.
 */
using JalneLia.Class;
using System.Data;

namespace JalneLia.Class
{
    public interface MPacket
    {
        DataTable GeneratePacket(DbHandler dbh, MobileDataTable mPacket, string _condition, string Opretion, string P_GUID, string APP);
    }
}

namespace JalneLia
{
    public enum LogType
    {
        Error,
        Info,
        Debug,
        MR,
        APIResponse
    }
}
