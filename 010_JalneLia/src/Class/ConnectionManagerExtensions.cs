using System;
using System.Data;
using LorbeDor;

namespace JalneLia
{
    /// <summary>
    /// The request-table updates the sync makes on 013's connection manager: the status
    /// (R02F08), message (R02F07) and change time (R02F10) of RKANDR02 requests, and the target
    /// nodes of a request kept in RKANDR04.
    /// </summary>
    public static class ConnectionManagerExtensions
    {
        /// <summary>Sets status and message of the year's requests that match whereClause.</summary>
        public static int UpdateAndr02(this ConnectionManager cm, string yr, string status, string msg, string whereClause)
        {
            cm.CreateParameters(3);
            cm.AddParameter(0, "@R02F08", status);
            cm.AddParameter(1, "@R02F07", msg ?? "");
            cm.AddParameter(2, "@R02F10", DateTime.Now);
            return cm.ExecuteNonQuery(CommandType.Text, "UPDATE YR" + yr + "\\RKANDR02 SET R02F08 = ?, R02F07 = ?, R02F10 = ? WHERE " + whereClause);
        }

        /// <summary>Marks the requests at the given record numbers ("3,7,9") skipped ('S').</summary>
        public static int SkipAndr02Record(this ConnectionManager cm, string yr, string recnoCsv, string reason)
        {
            return UpdateAndr02(cm, yr, "S", reason, "RECNO() IN (" + recnoCsv + ")");
        }

        /// <summary>The target nodes of a request (RKANDR04 rows of its key), comma separated.</summary>
        public static string FetchTnodeDetail(this ConnectionManager cm, string yr, string key)
        {
            cm.CreateParameters(1);
            cm.AddParameter(0, "@R04F01", key);
            string nodes = "";
            cm.ReOpen();
            using (IDbCommand cmd = cm.Connection.CreateCommand())
            {
                cmd.CommandText = "SELECT R04F02 FROM YR" + yr + "\\RKANDR04 WHERE R04F01 = ?";
                foreach (IDbDataParameter p in cm.Parameters) { cmd.Parameters.Add(p); }
                using (IDataReader rd = cmd.ExecuteReader())
                {
                    while (rd.Read()) { nodes += (nodes == "" ? "" : ",") + Convert.ToString(rd[0]).Trim(); }
                }
                cmd.Parameters.Clear();
            }
            cm.Close();
            return nodes;
        }
    }
}
