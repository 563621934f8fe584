using System;
using System.Data;
using System.IO;
using System.Linq;
using LorbeDor;

namespace BelneBex.Class
{
    /// <summary>
    /// The company's FoxPro tables through the OLE DB provider (013's ConnectionManager). The
    /// loaders read the section tables the host prepares in dbPath, one data-set table per DBF;
    /// the writers turn the GSTR-2A/2B data sets into DBF tables in dbPath.
    /// </summary>
    public partial class DbHandler
    {
        public bool isConnected = false;
        public string startDate;
        public string endDate;
        public string dateCondition;
        public ConnectionManager conManager;
        private string dbPath = "";

        /// <summary>
        /// fp is a month as "MMyyyy"; it gives startDate, endDate and dateCondition.
        /// </summary>
        public DbHandler(string _dbPath, string fp)
        {
            try
            {
                if (!string.IsNullOrEmpty(fp))
                {
                    DateTime myDate = DateTime.ParseExact(fp, "MMyyyy", null);
                    startDate = new DateTime(myDate.Year, myDate.Month, 1).ToString("yyyy-MM-dd");
                    endDate = new DateTime(myDate.Year, myDate.Month, 1).AddMonths(1).AddDays(-1).ToString("yyyy-MM-dd");
                    dateCondition = " t52.T52F02 >={^" + startDate + "} AND t52.T52F02 <={^" + endDate + "} ";
                }
                new VFPOledb(_dbPath).Close();
                dbPath = _dbPath;
                conManager = new ConnectionManager(DataProvider.VFPOledb, _dbPath);
                string collatingSequence = File.Exists(@"machine.txt") ? "machine" : "general";
                conManager.ConnectionString = string.Format("Provider=vfpoledb;Data Source={0};Collating Sequence={1};", _dbPath, collatingSequence);
                conManager.Open();
                isConnected = true;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
        }

        /// <summary>Whether dbPath holds the table's DBF, whatever the case of its file name.</summary>
        private bool TableExists(string dbf)
        {
            return Directory.GetFiles(dbPath).Any(f => string.Equals(Path.GetFileName(f), dbf + ".dbf", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// A handler's export: opens dbPath (fp as in the constructor), hands the connection to load
        /// and what it loaded to export. False when the database does not open or anything throws
        /// (logged); the connection is closed on every path.
        /// </summary>
        public static bool Export<T>(string dbPath, string fp, Func<DbHandler, T> load, Func<T, bool> export)
        {
            DbHandler dbH = null;
            try
            {
                GlobalClass.ddl.ChangeProgress("Generating data...");
                dbH = new DbHandler(dbPath, fp);
                if (!dbH.isConnected)
                {
                    GlobalClass.WriteLog(new Exception("VFPOLEDB Connection Problem!"), GlobalClass.LogType.Error);
                    return false;
                }
                T data = load(dbH);
                GlobalClass.WriteLog("Exporting data...", GlobalClass.LogType.Info);
                return export(data);
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                return false;
            }
            finally
            {
                if (dbH != null && dbH.conManager != null)
                    dbH.conManager.Close();
            }
        }

        /// <summary>
        /// The sheet tables of the sections loaded: each (table, convert) whose table is in dsAll,
        /// converted; empty results are left out.
        /// </summary>
        public static DataSet Sheets(DataSet dsAll, params (string table, Func<DataTable, DataTable> convert)[] sections)
        {
            DataSet dsData = new DataSet();
            foreach (var s in sections.Where(s => dsAll.Tables.Contains(s.table)))
            {
                DataTable dt = s.convert(dsAll.Tables[s.table]);
                if (dt != null && dt.Rows.Count > 0)
                    dsData.Tables.Add(dt);
            }
            return dsData;
        }

        #region Loaders
        /// <summary>
        /// Adds one table per DBF that exists in dbPath, named as the section the callers read.
        /// </summary>
        private DataSet LoadTables(params string[] tableAndDbf)
        {
            DataSet ds = new DataSet();
            for (int i = 0; i < tableAndDbf.Length; i += 2)
            {
                string dbf = tableAndDbf[i + 1];
                if (!TableExists(dbf))
                    continue;
                DataTable dt = new DataTable();
                conManager.GetData("SELECT * FROM " + dbf, ref dt);
                dt.TableName = tableAndDbf[i];
                ds.Tables.Add(dt);
            }
            return ds;
        }

        /// <summary>The GSTR-1 section tables asked for: section b2b from G1B2B.DBF, and so on.</summary>
        public DataSet LoadMiracleDataGSTR1(string[] sections)
        {
            return LoadTables(sections.SelectMany(s => new[] { s, "G1" + s.ToUpper() }).ToArray());
        }

        public DataSet LoadMiracleDataGSTR2(GSTR1.GSTR2Section section)
        {
            string[] sections = { "b2b", "b2bur", "cdnr", "cdnur", "impg", "imps", "hsn", "exemp", "itcr" };
            return LoadTables(sections.Where(s => section == GSTR1.GSTR2Section.All || s == section.ToString())
                .SelectMany(s => new[] { s, "G2" + s.ToUpper() }).ToArray());
        }

        public DataSet LoadMiracleDataGSTR2AMatch()
        {
            return LoadTables("Matched", "G2AMATCHED", "Mismatched", "G2AMISMATCHED", "Partial_Matched", "G2APARTIAL",
                "Consolidated", "G2ACONSOLIDATED", "Miracle_Only", "G2AMIRACLEONLY", "GSTR_2AOnly", "G2AONLY");
        }

        public DataSet LoadMiracleDataGSTR2BMatch()
        {
            return LoadTables("Matched", "G2BMATCHED", "Mismatched", "G2BMISMATCHED", "Partial_Matched", "G2BPARTIAL",
                "Consolidated", "G2BCONSOLIDATED", "Miracle_Only", "G2BMIRACLEONLY", "GSTR_2BOnly", "G2BONLY", "GSTR_2BCompact", "G2BCOMPACT");
        }

        public DataSet LoadMiracleDataGSTR9A()
        {
            return LoadTables("G9A06", "G9A06", "G9A07", "G9A07", "G9A08", "G9A08", "G9A09", "G9A09");
        }

        public DataSet LoadMiracleDataGANX1()
        {
            return LoadTables("GXB2C", "GXB2C", "GXB2B", "GXB2B", "GXEXP", "GXEXP", "GXSEZ", "GXSEZ", "GXDE", "GXDE",
                "GXREV", "GXREV", "GXIMPS", "GXIMPS", "GXIMPG", "GXIMPG", "GXIMPGSEZ", "GXIMPGSEZ", "GXECOM", "GXECOM");
        }

        public DataSet LoadMiracleDataGSTR7()
        {
            return LoadTables("TDS", "G7TDS", "TDSA", "G7TDSA");
        }

        public DataTable LoadMiracleDataGSTR3B()
        {
            DataSet ds = LoadTables("G3B", "G3B");
            return ds.Tables.Count > 0 ? ds.Tables[0] : null;
        }

        public DataSet LoadMiracleDataGSTR9()
        {
            return LoadTables("G904", "G904", "G905", "G905", "G906", "G906", "G907", "G907", "G908", "G908", "G909", "G909", "G917", "G917", "G918", "G918");
        }

        public DataSet LoadMiracleDataITC04()
        {
            return LoadTables("MFGTOJW", "MFGTOJW", "JWTOMFG", "JWTOMFG", "JWTOMFGO", "JWTOMFGO");
        }

        public DataSet LoadMiracleDataGSTR4(GSTR4.GSTR4Section section)
        {
            return LoadTables("b2b", "G4B2B", "b2brev", "G4B2BREV", "b2bur", "G4B2BUR", "imps", "G4IMPS", "cdnr", "G4CDNR", "cdnur", "G4CDNUR", "txos", "G4TXOS");
        }

        public DataSet LoadMiracleDataGSTR4A(GSTR4.GSTR4Section section)
        {
            return LoadTables("b2b", "G4AB2B", "b2brev", "G4AB2BREV", "urp", "G4AURP", "imps", "G4AIMPS");
        }

        public DataTable LoadMiracleDataEWAYBILL()
        {
            DataSet ds = LoadTables("EWAYBILL", "EWAYBILL");
            return ds.Tables.Count > 0 ? WithEWayBillNames(ds.Tables[0]) : new DataTable("EWAYBILL");
        }
        #endregion

        #region Writers
        public bool CreateDBFFilesGSTR2A(DataSet ds)
        {
            return CreateDBFFiles(ds, "G2A");
        }

        public bool CreateDBFFilesGSTR2A_New(DataSet ds)
        {
            return CreateDBFFiles(ds, "G2A");
        }

        public bool CreateDBFFilesGSTR2B(DataSet ds)
        {
            return CreateDBFFiles(ds, "G2B");
        }

        public void createB2BDBFs()
        {
            CreateTable(WithFileColumns(new GSTR2.G2AB2B().GetB2BDataTableStructure()), "G2AB2B");
        }

        public void createCDNDBFs()
        {
            CreateTable(WithFileColumns(new GSTR2.G2ACDN().GetDataTableColumns()), "G2ACDN");
        }

        public void createB2BADBFs()
        {
            CreateTable(WithFileColumns(new GSTR2.G2AB2BA().GetB2BADataTableStructure()), "G2AB2BA");
        }

        private static DataTable WithFileColumns(DataTable dt)
        {
            dt.Columns.Add("fp", typeof(string));
            dt.Columns.Add("FileName", typeof(string));
            return dt;
        }

        /// <summary>
        /// Each table of the set goes to &lt;prefix&gt;&lt;TABLE&gt;.DBF (b2b of GSTR-2A to G2AB2B.DBF),
        /// created when missing, its rows appended. False when the set holds no rows.
        /// </summary>
        private bool CreateDBFFiles(DataSet ds, string prefix)
        {
            if (ds == null || ds.Tables.Cast<DataTable>().All(t => t.Rows.Count == 0))
                return false;
            foreach (DataTable dt in ds.Tables)
            {
                string dbf = prefix + dt.TableName.ToUpper();
                CreateTable(dt, dbf);
                DataTable rows = dt.Copy();
                string[] names = FieldNames(rows);
                for (int i = 0; i < names.Length; i++)
                    rows.Columns[i].ColumnName = names[i];
                new LorbeDor.DbHandler(dbPath).FillDBF(rows, dbf);
            }
            return true;
        }

        /// <summary>
        /// The table's column names as field names: a free table's field name holds 10 characters,
        /// so longer names are cut, and a cut name that repeats an earlier one ends in a number
        /// (Original_Invoice_Number, Original_Invoice_Date: ORIGINAL_I, ORIGINAL_1).
        /// </summary>
        private static string[] FieldNames(DataTable dt)
        {
            var names = new System.Collections.Generic.List<string>();
            foreach (DataColumn dc in dt.Columns)
            {
                string name = dc.ColumnName.Length > 10 ? dc.ColumnName.Substring(0, 10) : dc.ColumnName;
                for (int n = 1; names.Contains(name, StringComparer.OrdinalIgnoreCase); n++)
                    name = name.Substring(0, Math.Min(name.Length, 10 - n.ToString().Length)) + n;
                names.Add(name);
            }
            return names.ToArray();
        }

        private void CreateTable(DataTable dt, string dbf)
        {
            if (TableExists(dbf))
                return;
            string[] names = FieldNames(dt);
            string fields = string.Join(", ", dt.Columns.Cast<DataColumn>().Select((dc, i) => names[i] + " " + FieldType(dt, dc)));
            conManager.ExecuteNonQuery(CommandType.Text, "CREATE TABLE " + dbf + " FREE (" + fields + ")");
        }

        private static string FieldType(DataTable dt, DataColumn dc)
        {
            if (dc.DataType == typeof(DateTime)) return "D";
            if (dc.DataType == typeof(bool)) return "L";
            if (dc.DataType == typeof(int) || dc.DataType == typeof(long)) return "N(10,0)";
            if (dc.DataType == typeof(decimal) || dc.DataType == typeof(double)) return "N(18,2)";
            int width = dt.Rows.Cast<DataRow>().Select(r => Convert.ToString(r[dc]).Length).DefaultIfEmpty(0).Max();
            return "C(" + Math.Min(254, Math.Max(50, width)) + ")";
        }
        #endregion
    }
}
