/*
 * Reaches Visual FoxPro data through the vfpoledb OLE DB provider and bulk-inserts DataTable rows
 * into a DBF table. DbHandler first probes the folder with a short-lived VFPOledb connection, then
 * opens its own ConnectionManager with the same connection string. The collating sequence is
 * "machine" when a machine.txt file exists in the working directory, otherwise "general". FillDBF
 * copies matching columns into a schema-only table, replaces nulls with type defaults, marks the
 * rows as added and lets an OleDbCommandBuilder insert them, trying up to five times.
 */
using ConnectionManager = LorbeDor.ConnectionManager;
using DataProvider = LorbeDor.DataProvider;
using System;
using System.Data;
using System.Data.OleDb;
using System.Threading;
using System.IO;
using System.Data.SQLite;

namespace JalneLia
{
	public class DbHandler
	{
		/// <summary>
		/// Becomes true only after the constructor's Open succeeds. If the probe fails, conManager
		/// stays null, and if Open throws, the error is logged and this stays false.
		/// </summary>
		public bool isConnected = false;
        public ConnectionManager conManager;
        public string dbPath = "";
        public DbHandler(string _dbPath)
        {
            try
            {
                if (this.VFPOledbAvailable(_dbPath))
                {
                    this.dbPath = _dbPath;
                    this.conManager = new ConnectionManager(DataProvider.VFPOledb, dbPath);
                    String collSeq = !File.Exists("machine.txt") ? "general" : "machine";
                    this.conManager.ConnectionString = String.Format(
                    "Provider=vfpoledb;Data Source=" + dbPath + ";Collating Sequence={0};"
                    , collSeq);
                    this.conManager.Open();
                    isConnected = true;
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, LogType.Error, _dbPath);
            }
        }

        ~DbHandler()
		{
            conManager = null;
		}

        /// <summary>
        /// Returns true when a connection to the folder opens; it is closed again at once. A
        /// missing folder or a provider error is logged and returns false.
        /// </summary>
        public bool VFPOledbAvailable(string dbPath)
        {
            try
            {
                VFPOledb vfp = new VFPOledb(dbPath);
                vfp.Close();
                return true;
            }
            catch(Exception ex)
            {
                GlobalClass.WriteLog(ex, LogType.Error, dbPath);
                return false;
            }
        }

		public void FillDBF(DataTable dt, string _dbfName)
		{
			using(OleDbDataAdapter da = new OleDbDataAdapter())
			{
				DataTable dbfTable = new DataTable();
				OleDbCommand com = new OleDbCommand();
				// The 1=2 condition matches no rows, so the fill brings only the DBF's column
				// schema into dbfTable.
				com.CommandText = "SELECT * FROM " + _dbfName  + " WHERE 1=2";
				GlobalClass.WriteLog("DBHandler.FillDBF() : " + _dbfName, LogType.MR, this.dbPath);
                GlobalClass.WriteLog("DBHandler.FillDBF() : " + conManager.ConnectionString, LogType.MR, this.dbPath);
                if (conManager.Connection.State != ConnectionState.Open)
                {
                    conManager.Open();
                }
				// The connection manager is 013's: where its connection is another assembly's
				// OleDbConnection type, a connection of this one to the same tables is used.
				com.Connection = conManager.Connection as OleDbConnection ?? new OleDbConnection(conManager.ConnectionString);
				// Setting SelectCommand before the builder is created is required, because
				// OleDbCommandBuilder derives the INSERT from that query.
				da.SelectCommand = com;
				da.Fill(dbfTable);
				ProcessNull(dt, dbfTable);

				foreach(DataRow dr in dbfTable.Rows)
				{
					// ProcessNull ends with AcceptChanges, which leaves every row Unchanged. The
					// adapter inserts only Added rows, so each row is re-marked here.
					dr.SetAdded();
				}

				// Tries the update at most five times, with i running from 1 to 5 and a 500 ms
				// pause after each failure. A successful break leaves i below 6.
				int i = 1;
				for (;i < 6; i++)
				{
					try
					{
						OleDbCommandBuilder bld = new OleDbCommandBuilder(da);
                        bld.QuotePrefix = "[";
                        bld.QuoteSuffix = "]";
						OleDbCommand cmd = bld.GetInsertCommand(true);
						da.Update(dbfTable);
						break;
					}
					catch(Exception ex)
					{
						GlobalClass.WriteLog(ex.Message, LogType.Error, this.dbPath);
						Thread.Sleep(500);
					}
				}

                // Runs on both the success and the failure path, so the connection is closed
                // before the exception below is thrown.
                conManager.Close();

				if (i == 6)
				{
					throw new Exception("Error while fill dbf : " + _dbfName);
				}
			}
		}

		/// <summary>
		/// Builds one DBF row per source row, copying only the columns whose names exist in both
		/// tables. Columns the source lacks stay null until ProcessEmpty fills them.
		/// </summary>
		private void ProcessNull(DataTable srcDt, DataTable dbfDt)
		{
			foreach(DataRow dr in srcDt.Rows)
			{
                DataRow drow = dbfDt.NewRow();
				foreach(DataColumn dc in dbfDt.Columns)
				{
					if (srcDt.Columns.Contains(dc.ColumnName))
					{
						drow[dc.ColumnName] = dr[dc.ColumnName];
					}
				}
				dbfDt.Rows.Add(drow);
			}
			ProcessEmpty(dbfDt);
			dbfDt.AcceptChanges();
		}

		/// <summary>
		/// Replaces DBNull with defaults by column type: "" for String, 0 for Decimal and Int32, 30
		/// Dec 1899 for DateTime, and false for Boolean. Columns of any other type keep DBNull.
		/// </summary>
		private void ProcessEmpty(DataTable srcDt)
		{
			foreach(DataRow dr in srcDt.Rows)
			{
				foreach(DataColumn dc in srcDt.Columns)
				{
					if (dr[dc] == DBNull.Value)
					{
						Type dataType = dc.DataType;
						if (dataType == typeof(System.String))
						{
							dr[dc] = "";
						}
						else if (dataType == typeof(System.Decimal))
						{
							dr[dc] = 0;
						}
						else if (dataType == typeof(System.Int32))
						{
							dr[dc] = 0;
						}
						else if (dataType == typeof(System.DateTime))
						{
							dr[dc] = new DateTime(1899, 12, 30);
						}
						else if (dataType == typeof(System.Boolean))
						{
							dr[dc] = false;
						}
					}
				}
			}
		}
	}

    /// <summary>
    /// Holds one OleDbConnection, opened in the constructor. A missing folder raises
    /// FileNotFoundException, and provider errors propagate through the rethrow.
    /// </summary>
    public class VFPOledb
    {
		private OleDbConnection con;

		public VFPOledb(string dbfFilesPath)
		{
			try
			{
				if (System.IO.Directory.Exists(dbfFilesPath))
				{
                    String collSeq = !File.Exists("machine.txt") ? "general" : "machine";
                    this.con = new OleDbConnection(String.Format(
                    "Provider=vfpoledb;Data Source=" + dbfFilesPath + ";Collating Sequence={0};"
                    , collSeq));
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

		~VFPOledb()
		{
			try
			{
				if (con != null && con.State != System.Data.ConnectionState.Closed)
					con.Close();
			}
			catch (Exception)
			{ 
			}
		}

		/// <summary>
		/// Swallows any error on closing, so VFPOledbAvailable's result depends only on whether the
		/// connection opened.
		/// </summary>
		public void Close()
		{
            try
            {
                if (con != null && con.State != System.Data.ConnectionState.Closed)
                    con.Close();
            }
            catch (Exception)
            {
            }
		}

        /// <summary>
        /// Opens the connection again only when it is not already open; an error on opening
        /// propagates to the caller.
        /// </summary>
        public void ReOpenConnection()
        {
            try
            {
                if (con != null && con.State != System.Data.ConnectionState.Open)
                    con.Open();
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
