/*
 * Lists the kinds of log entry the program can record.
 */
using System.Data.SqlClient;
using System.Windows.Forms;
using Newtonsoft.Json;
using System.Net.NetworkInformation;

namespace RenteZo
{
    public enum LogType
    {
        /// <summary>
        /// Error is value 0, so default(LogType) is Error.
        /// </summary>
        Error,
        Info,
        Debug,
        MR,
        APIResponse
    }
}
