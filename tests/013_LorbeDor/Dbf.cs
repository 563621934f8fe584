using System;
using System.Data;
using System.Data.OleDb;
using System.IO;

namespace Enterprise.Tests.LorbeDor
{
    /// <summary>A company folder with a YR year folder, whose DBF tables a test makes and reads.</summary>
    internal sealed class Company : IDisposable
    {
        public readonly string Path = Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ld_" + Guid.NewGuid().ToString("N"))).FullName;
        public readonly string Year;

        public Company(string year)
        {
            Year = year;
            Directory.CreateDirectory(System.IO.Path.Combine(Path, "YR" + year));
        }

        /// <summary>Runs FoxPro statements, "YR\" standing for the year folder.</summary>
        public void Exec(params string[] sql)
        {
            using (var c = new OleDbConnection("Provider=vfpoledb;Data Source=" + Path))
            {
                c.Open();
                foreach (string s in sql) new OleDbCommand(s.Replace("YR\\", "YR" + Year + "\\"), c).ExecuteNonQuery();
            }
        }

        public DataTable Query(string sql)
        {
            using (var c = new OleDbConnection("Provider=vfpoledb;Data Source=" + Path))
            {
                c.Open();
                DataTable dt = new DataTable();
                new OleDbDataAdapter { SelectCommand = new OleDbCommand(sql.Replace("YR\\", "YR" + Year + "\\"), c) }.Fill(dt);
                return dt;
            }
        }

        /// <summary>The request tables the full-data and selection requests go to.</summary>
        public void RequestTables()
        {
            Exec(@"CREATE TABLE YR\RKANDR02 (R02F02 C(10), R02F03 C(1), R02F04 C(100), R02F05 C(10), R02F06 C(10), R02F07 C(10), R02F08 C(1), R02F09 T, R02F10 T, R02F11 C(11), R02F12 C(1), R02F13 C(10))",
                 @"CREATE TABLE YR\RKANDR04 (R04F01 C(11), R04F02 C(40))");
        }

        public void Dispose()
        {
            try { Directory.Delete(Path, true); } catch { }
        }
    }
}
