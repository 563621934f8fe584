using System;
using System.Data;
using System.Data.OleDb;
using System.IO;
using JalneLia;
using JalneLia.Class;
using MSyncServer;

namespace Enterprise.Tests.JalneLia
{
    /// <summary>
    /// A program folder (sdata\Msync.config), a company folder with its year folder YR24, and
    /// the sync stand-in found through MSYNCTEST.txt in the working directory.
    /// </summary>
    public class SyncEnv : IDisposable
    {
        public const string Yr = "24";
        public const string YearList = "24~Y~2024-04-01~C~2025-03-31~R~23~Y~2023-04-01~C~2024-03-31";
        public readonly string Root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "jl_" + Guid.NewGuid().ToString("N"))).FullName;
        public readonly SyncServer Srv = new SyncServer().Start();
        public readonly string Exe, Cmp, YrDir;
        public const string Node = "0123456789ABCDEF0123456789ABCDEF";
        readonly string oldPath = MR.objSyncMain.miraclePath;

        public SyncEnv()
        {
            Exe = Directory.CreateDirectory(Path.Combine(Root, "exe")).FullName;
            Cmp = Directory.CreateDirectory(Path.Combine(Root, "CMP0001")).FullName;
            YrDir = Directory.CreateDirectory(Path.Combine(Cmp, "YR" + Yr)).FullName;
            File.WriteAllText("MSYNCTEST.txt", Srv.Url);
            GlobalClass.SYNC_URL = "";
            global::LorbeDor.Class.GlobalClass.SYNC_URL = "";
            MR.objSyncMain.miraclePath = Exe;
            Sql(YrDir, "CREATE TABLE RKYRMM (FIELD01 C(8), FIELD02 C(8), FIELD03 C(254))");
            Sql(YrDir, "CREATE TABLE RKANDR02 (R02F02 C(20), R02F03 C(1), R02F04 C(50), R02F05 C(10), R02F06 C(40), R02F07 C(100), R02F08 C(1), R02F09 T, R02F10 T, R02F11 C(10), R02F12 C(1), R02F13 C(50))");
            Sql(YrDir, "CREATE TABLE RKANDR04 (R04F01 C(10), R04F02 C(40))");
            // The host keeps the invoice type and expense setup as XML in the year folder.
            File.WriteAllText(Path.Combine(YrDir, "RKACCM45I.XML"), "<ROOT_NODE></ROOT_NODE>");
            File.WriteAllText(Path.Combine(YrDir, "RKACCM45E.XML"), "<ROOT_NODE></ROOT_NODE>");
        }

        public void Dispose()
        {
            Srv.Dispose();
            File.Delete("MSYNCTEST.txt");
            GlobalClass.SYNC_URL = "";
            global::LorbeDor.Class.GlobalClass.SYNC_URL = "";
            MR.objSyncMain.miraclePath = oldPath;
            try { Directory.Delete(Root, true); } catch { }
        }

        public static void Sql(string folder, params string[] statements)
        {
            using (OleDbConnection con = new OleDbConnection("Provider=vfpoledb;Data Source=" + folder))
            {
                con.Open();
                foreach (string s in statements)
                {
                    using (OleDbCommand cmd = new OleDbCommand(s, con)) cmd.ExecuteNonQuery();
                }
            }
        }

        public static DataTable Query(string folder, string sql)
        {
            DataTable dt = new DataTable();
            using (OleDbConnection con = new OleDbConnection("Provider=vfpoledb;Data Source=" + folder))
            using (OleDbDataAdapter da = new OleDbDataAdapter(new OleDbCommand(sql, con)))
            {
                da.Fill(dt);
            }
            return dt;
        }

        /// <summary>sdata\Msync.config of the program folder: customer 101, this node, web and Wi-Fi on.</summary>
        public void SeedSoftware(string customer = "101", bool web = true, bool wifi = true)
        {
            DataTable dt = new DataTable("SoftwareSetup");
            foreach (string c in new[] { "CustomerID", "NodeID", "SFile", "SWeb", "SWifi", "SyncServer", "SyncInterval" }) dt.Columns.Add(c);
            dt.Rows.Add(customer, Node, "1", web ? "1" : "0", wifi ? "1" : "0", Environment.MachineName, "5");
            new SyncConfig().WriteConfig(Path.Combine(Exe, "sdata"), dt);
        }

        /// <summary>The company registered on the stand-in and in the company's Msync.config.</summary>
        public SyncCompany SeedCompany(string name = "Shree Traders", bool salesApp = false, bool consumerApp = false)
        {
            SyncCompany c = Srv.AddCompany(Node, name);
            c.CompanyGuid = "GUID-0001";
            DataTable dt = new DataTable("AdvanceSetup");
            foreach (string col in new[] { "IsSync", "SyncID", "SyncDisplayID", "CompanyGuid", "CompanyName", "CompanyLangId", "IsConsumerApp", "IsSalesApp", "IsConsumerVoucherSeries", "IsSalesVoucherSeries" }) dt.Columns.Add(col);
            dt.Rows.Add("1", c.SyncId, c.DisplayId, c.CompanyGuid, name, "02", consumerApp ? "1" : "0", salesApp ? "1" : "0", "0", "0");
            new SyncConfig().WriteConfig(Cmp, dt);
            return c;
        }

        /// <summary>A setup value hidden as the host keeps it, "[...]", with the setup key.</summary>
        public static string Hidden(string plain)
        {
            string key = (string)typeof(CompanySetup).GetField("SetupKey", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
            return "[" + new EncrDecrHandler("").WFA_Encrypt(plain, key) + "]";
        }

        /// <summary>Setup rows of the year (RKYRMM, FIELD01 'SETUPX', FIELD03 key + value).</summary>
        public void Setup(params string[] keyValues)
        {
            foreach (string kv in keyValues)
            {
                Sql(YrDir, "INSERT INTO RKYRMM (FIELD01, FIELD02, FIELD03) VALUES ('SETUPX', '', '" + kv + "')");
            }
        }
    }
}
