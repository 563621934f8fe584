/*
 * Wraps one OleDb connection to a directory of Visual FoxPro tables opened through the vfpoledb
 * provider. The constructor opens the connection, and FillDBF and DeleteOldData call
 * ReOpenConnection first, so they still work after Close. FillDBF reads the target table's empty
 * schema, adds any missing columns to the caller's DataTable and replaces nulls with type
 * defaults. It then marks every row as added and inserts the rows through a command builder,
 * retrying on failure. DeleteOldData empties and packs one fixed table, while Close and the
 * finalizer shut the connection and swallow errors.
 */
namespace RalroMex
{
    using System;
    using System.Data;
    using System.Data.OleDb;
    using System.IO;
    using System.Threading;
    public class VFPOledb
    {
        /// <summary>
        /// Shared by every method and assigned and opened in the constructor.
        /// </summary>
        private OleDbConnection con;

        public VFPOledb(string dbfFilesPath)
        {
            try
            {
                // A missing path is reported as FileNotFoundException before the provider is ever
                // asked to open it.
                if (Directory.Exists(dbfFilesPath))
                {
                    this.con = new OleDbConnection("Provider=vfpoledb;Data Source=" + dbfFilesPath + ";Collating Sequence=general;");
                    this.con.Open();
                }
                else
                {
                    throw new FileNotFoundException("Directory does not exist at specified location.");
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Exceptions are swallowed because one escaping a finalizer would end the process.
        /// </summary>
        ~VFPOledb()
        {
            try
            {
                if ((this.con != null) && (this.con.State != ConnectionState.Closed))
                {
                    this.con.Close();
                }
            }
            catch (Exception)
            {
            }
        }

        public void Close()
        {
            try
            {
                if ((this.con != null) && (this.con.State != ConnectionState.Closed))
                {
                    this.con.Close();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Opens only a connection that is not already Open; failures propagate to the caller.
        /// </summary>
        public void ReOpenConnection()
        {
            try
            {
                if ((this.con != null) && (this.con.State != ConnectionState.Open))
                {
                    this.con.Open();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The caller's dt is changed in place: columns are added, nulls are replaced and
        /// AcceptChanges is called.
        /// </summary>
        public void FillDBF(DataTable dt, string _dbf)
        {
            using (OleDbDataAdapter adapter = new OleDbDataAdapter())
            {
                DataTable dtStruct = new DataTable();
                OleDbCommand command = new OleDbCommand();
                // The condition matches no rows, so Fill loads only the table's column schema into
                // dtStruct.
                command.CommandText = "SELECT * FROM " + _dbf + " WHERE 1=2";
                this.ReOpenConnection();
                command.Connection = this.con;
                adapter.SelectCommand = command;
                adapter.Fill(dtStruct);
                // After this call every row in dt is Unchanged, because ProcessNull ends with
                // AcceptChanges.
                this.ProcessNull(dt, dtStruct, true);
                // The copy keeps those Unchanged states, and Update inserts only Added rows, so
                // without SetAdded nothing would be written.
                dtStruct = dt.Copy();
                foreach (DataRow row in dtStruct.Rows)
                {
                    row.SetAdded();
                }
                int i;
                // Tries at most five times, pausing 500 ms after each failure.
                for (i = 1; i < 6; i++)
                {
                    try
                    {
                        OleDbCommandBuilder builder = new OleDbCommandBuilder(adapter)
                        {
                            QuotePrefix = "[",
                            QuoteSuffix = "]"
                        };
                        // Passing true makes the generated INSERT name its parameters after the
                        // columns, with names quoted in brackets.
                        builder.GetInsertCommand(true);
                        adapter.Update(dtStruct);
                        break;
                    }
                    catch (Exception)
                    {
                        Thread.Sleep(500);
                        continue;
                    }
                }
                // i reaches 6 only when all five attempts failed; the original error is not passed
                // on.
                if (i == 6)
                {
                    throw new Exception("Error while fill dbf : " + _dbf);
                }
            }
        }

        /// <summary>
        /// Only when _log is true, each column of dbfDt that mySQLDt lacks is added with the same
        /// type. Existing rows hold DBNull in those columns until ProcessEmpty fills them.
        /// </summary>
        private void ProcessNull(DataTable mySQLDt, DataTable dbfDt, bool _log = true)
        {
            if (_log)
            {
                foreach (DataColumn col in dbfDt.Columns)
                {
                    if (!mySQLDt.Columns.Contains(col.ColumnName))
                    {
                        mySQLDt.Columns.Add(col.ColumnName, col.DataType);
                    }
                }
            }
            this.ProcessEmpty(mySQLDt);
            mySQLDt.AcceptChanges();
        }

        /// <summary>
        /// Covers string, decimal, int, DateTime and bool only; DBNull in a column of any other
        /// type is left as is.
        /// </summary>
        private void ProcessEmpty(DataTable mySQLDt)
        {
            foreach (DataRow row in mySQLDt.Rows)
            {
                foreach (DataColumn column in mySQLDt.Columns)
                {
                    if (row[column] == DBNull.Value)
                    {
                        Type dataType = column.DataType;
                        if (dataType == typeof(string))
                        {
                            row[column] = string.Empty;
                        }
                        else if (dataType == typeof(decimal))
                        {
                            row[column] = 0;
                        }
                        else if (dataType == typeof(int))
                        {
                            row[column] = 0;
                        }
                        else if (dataType == typeof(DateTime))
                        {
                            // A fixed placeholder date stands in for a missing value.
                            row[column] = new DateTime(1899, 12, 30);
                        }
                        else if (dataType == typeof(bool))
                        {
                            row[column] = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs a FoxPro script through ExecScript that deletes every row of RKACCT16 and then
        /// PACKs the table to remove them physically. PACK needs exclusive access, hence SET
        /// EXCLUSIVE ON. The method returns ExecuteNonQuery's result.
        /// </summary>
        public int DeleteOldData()
        {
            try
            {
                this.ReOpenConnection();
                using (OleDbCommand updateCommand = new OleDbCommand())
                {
                    updateCommand.CommandType = CommandType.StoredProcedure;
                    updateCommand.CommandText = "ExecScript";
                    updateCommand.Connection = this.con;
                    updateCommand.Parameters.Add("myScript", OleDbType.Char).Value = "SET EXCLUSIVE ON\r\n                                                                                      DELETE FROM RKACCT16\r\n                                                                                      PACK";
                    return updateCommand.ExecuteNonQuery();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
