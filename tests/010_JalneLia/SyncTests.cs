using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Ui = Enterprise.Tests.LorbeDor.Ui;
using JalneLia;
using JalneLia.Class;
using MSyncServer;
using Xunit;

namespace Enterprise.Tests.JalneLia
{
    /// <summary>Web, file and Wi-Fi sync from the step after the subscription check.</summary>
    [Collection("JalneLia")]
    public class SyncTests : IDisposable
    {
        readonly SyncEnv env = new SyncEnv();
        SyncCompany cmp;
        msyncMain m;
        SyncHandler sh;

        public void Dispose() { env.Dispose(); }

        /// <summary>A company with one account and its masters, set up as the sync handler reads it.</summary>
        void Company(bool salesApp = false)
        {
            env.SeedSoftware();
            cmp = env.SeedCompany(salesApp: salesApp);
            SyncEnv.Sql(env.YrDir,
                "CREATE TABLE RKACCM01 (FIELD01 C(8), FIELD02 C(60), FIELD04 C(1), FIELD05 C(8), FIELD07 C(2), FIELD16 C(8), FIELD18 C(8), FIELD34 C(25), FIELD40 C(15), FIELD51 C(8), M01F03 C(1), M01F05 C(15), M01F14 C(1))",
                "CREATE TABLE RKACCM11 (FIELD01 C(8), FIELD02 C(60))",
                "CREATE TABLE RKACCM08 (M08F01 C(8), M08F02 C(25))",
                "CREATE TABLE RKACCM09 (M09F01 C(8), M09F02 C(25))",
                "CREATE TABLE RKACAMB1 (MB1F01 C(8), MB1F90 N(14,4), MB1F97 N(14,4), MB1F98 N(14,4), MB1F99 N(14,4))",
                "INSERT INTO RKACCM01 (FIELD01, FIELD02, FIELD05, FIELD07) VALUES ('A0001', 'Ramesh Stores', 'G01', '24')",
                "INSERT INTO RKACCM11 (FIELD01, FIELD02) VALUES ('G01', 'Sundry Debtors')",
                "INSERT INTO RKACAMB1 (MB1F01, MB1F90, MB1F99) VALUES ('A0001', 1500, 250)");
            m = new msyncMain(env.Exe);
            sh = new SyncHandler(env.Cmp, SyncEnv.Yr, SyncEnv.YearList, "24", m, "-999999");
            string err = "";
            Assert.True(sh.ISWebSyncValied(ref err), err);
            string msg = "";
            GlobalClass.CheckSyncURI(ref msg);
        }

        /// <summary>
        /// One pass of the web sync loop (interval 0), from the state checkCondition leaves when the
        /// subscription, sync id and node checks have passed.
        /// </summary>
        void UploadPass()
        {
            UploadManager um = Loop();
            work.Invoke(um, new object[] { worker.GetValue(um), null });
        }

        static readonly FieldInfo worker = typeof(UploadManager).GetField("bw", BindingFlags.NonPublic | BindingFlags.Instance);
        static readonly MethodInfo work = typeof(UploadManager).GetMethod("bw_DoWork", BindingFlags.NonPublic | BindingFlags.Instance);

        /// <summary>The upload manager as its Start leaves it once checkCondition has passed.</summary>
        UploadManager Loop()
        {
            sh._sSetup.SyncInterval = 0;
            UploadManager um = new UploadManager(sh._sSetup, m);
            um.dm = new DownloadManager(sh._sSetup, m);
            um.im = new ImportManager(sh._sSetup, m);
            BackgroundWorker bw = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            bw.DoWork += (o, e) => work.Invoke(um, new object[] { o, e });
            worker.SetValue(um, bw);
            m.IsSubscriptionOK = m.IsSyncIDVerify = m.IsActiveNodeExist = true;
            return um;
        }

        /// <summary>The year's voucher tables an imported order or receipt is written into.</summary>
        void VoucherTables()
        {
            SyncEnv.Sql(env.YrDir,
                "CREATE TABLE RKACCT01 (FIELD01 C(12), FIELD02 D, FIELD03 C(8), FIELD04 C(8), FIELD05 N(14,2), FIELD06 C(1), FIELD12 C(8), FIELD15 C(20), FIELD16 C(20), FIELD21 C(2), FIELD98 C(2), FIELD99 C(2))",
                "CREATE TABLE RKZC01 (ZC01F01 C(10), ZC01F02 C(12), ZC01F03 C(2), ZC01F04 C(8), ZC01F05 C(10), ZC01F06 C(10))",
                "CREATE TABLE RKACCT41 (FIELD01 C(12), FIELD02 D, FIELD03 N(5), FIELD04 C(8), FIELD06 N(17,4), FIELD07 N(17,4), FIELD12 C(25), FIELD13 C(8), FIELD14 C(1), FIELD16 C(1), FIELD17 C(8), FIELD20 N(5), FIELD21 C(1), FIELD31 C(8), FIELD74 C(2), FIELD75 C(1), FIELD98 C(2), FIELD99 C(2), T41FVNO C(25), T41F83 C(4), T41F84 C(1), T41F96 C(1), T41F45 C(2), T41F97 C(2))",
                "CREATE TABLE RKACCT02 (FIELD01 C(12), FIELD02 D, FIELD03 C(8), FIELD04 C(1), FIELD05 C(1), FIELD06 N(14,4), FIELD07 N(12,4), FIELD08 N(14,4), FIELD09 C(4), FIELD10 N(5), FIELD12 C(8), FIELD14 C(16), FIELD16 C(2), FIELD21 N(14,4), FIELD22 N(14,4), FIELD26 C(8), FIELD27 C(8), FIELD34 C(4), FIELD38 C(1), FIELD85 N(5), FIELD98 C(2), FIELD99 C(2), T02F24 C(8), T02F37 C(1), T02F45 C(2), T02F46 N(14,4), T02F83 C(4), T02F96 C(1), T02F97 C(2))",
                "CREATE TABLE RKACCT40 (T40F01 C(12), T40F02 C(50), T40F09 C(4))",
                "CREATE TABLE RKACCT14 (T14F01 C(12), T14F03 C(1), T14F04 C(8), T14F31 C(8))",
                "CREATE TABLE RKACCT49 (T49F00 C(1), T49F01 C(12), T49F02C C(32))",
                "CREATE TABLE RKACCT52 (T52F01 C(12), T52F02 D, T52F03 C(8), T52F04 C(8), T52F05 C(8), T52F06 C(8), T52F07 C(8), T52F08 C(8), T52F09 C(8), T52F10 C(8), T52F11 C(8), T52F12 C(8), T52F13 N(14,4), T52F14 N(14,4), T52F15 N(14,4), T52F16 N(14,4), T52F17 N(14,4), T52F18 N(14,4), T52F19 N(14,4), T52F20 N(14,4), T52F21 C(8), T52F22 C(8), T52F23 C(8), T52F24 C(8), T52F25 N(14,4), T52F26 N(14,4), T52F27 C(20), T52F29 C(8), T52F30 C(8), T52F31 C(8), T52F35 C(8), T52F37 N(14,4), T52F38 N(14,4), T52F39 N(14,4), T52F41 N(14,4), T52F42 N(14,4), T52F43 C(8), T52F44 C(8), T52F45 C(8), T52F46 N(14,4), T52F47 C(8), T52F48 C(8), T52F49 N(14,4), T52F50 C(8), T52F75 C(8), T52F97 C(8), T52F98 C(8))",
                "CREATE TABLE RKACCM14 (M14F01 C(8), M14F03 C(8), M14F04 C(8))",
                "CREATE TABLE RKACCM18 (M18F01 C(8), M18F02 C(8), M18F03 D)",
                "CREATE TABLE RKACCT08 (FIELD01 C(12))",
                "CREATE TABLE RKACCZ01 (ZM01F01 C(10), ZM01F02 C(10), ZM01F03 C(20), ZM01F04 C(12), ZM01F05 C(10), ZM01F06 C(1), ZM01F07 C(2), ZM01F08 C(2), ZM01F09 C(1), ZM01F12 N(10), ZM01F13 T)",
                "CREATE TABLE RKACCM21 (FIELD01 C(8), FIELD02 C(60), FIELD11 C(8), FIELD12 C(8), FIELD77 C(8), M21F27 C(8))",
                "CREATE TABLE RKACCT92 (FIELD01 C(2), FIELD02 C(10), FIELD03 N(8))",
                "INSERT INTO RKACCT92 (FIELD01, FIELD02, FIELD03) VALUES ('OS', ' MOB/', 7)");
            SyncEnv.Sql(env.Cmp, "CREATE TABLE RKACCGID (FIELD01 C(5), FIELD02 C(12), FIELD03 C(32), FIELD04 C(1), FIELD05 C(1), FIELD06 C(2))");
        }

        /// <summary>A packet as a phone leaves it on the service ("~W~" text, encrypted, zipped), downloaded and imported.</summary>
        void PhonePacket(string text, string name = "p")
        {
            string dir = Directory.CreateDirectory(Path.Combine(env.Root, "phone")).FullName;
            File.WriteAllText(Path.Combine(dir, "p.txt"), text);
            new EncrDecrHandler("").WFA_EncryptFile(Path.Combine(dir, "p.txt"), Path.Combine(dir, name + ".mir"), GlobalClass.EncryKey);
            MemoryStream zip = new MemoryStream();
            using (Ionic.Zip.ZipFile z = new Ionic.Zip.ZipFile()) { z.AddFile(Path.Combine(dir, name + ".mir"), ""); z.Save(zip); }
            env.Srv.AddPacketForDesktop(new SyncPacket { SyncId = cmp.SyncId, YearNo = SyncEnv.Yr, FromNode = "PHONE1", Data = zip.ToArray() });
            new DownloadManager(sh._sSetup, m).DownloadFile();
            new ImportManager(sh._sSetup, m).ImportPendingData();
        }

        static string Decrypt(byte[] mir)
        {
            string a = Path.GetTempFileName(), b = a + ".txt";
            File.WriteAllBytes(a, mir);
            new EncrDecrHandler("").WFA_DecryptFile(a, b, GlobalClass.EncryKey);
            string s = File.ReadAllText(b);
            File.Delete(a); File.Delete(b);
            return s;
        }

        // A pending account request becomes a packet, is uploaded in chunks, and the request is set done.
        [Fact]
        public void WebSync_PendingRequestUploadedAndDone()
        {
            Company();
            SyncEnv.Sql(env.YrDir,
                "INSERT INTO RKANDR04 (R04F01, R04F02) VALUES ('N1', 'PHONENODE0001')",
                "INSERT INTO RKANDR02 (R02F02, R02F03, R02F04, R02F05, R02F08, R02F11, R02F12) VALUES ('RKACCM01', 'E', 'A0001', 'O', 'P', 'N1', 'S')");
            UploadPass();

            SyncPacket p = env.Srv.Uploaded.Single();
            Assert.Equal("PHONENODE0001", p.Tnode);
            Assert.Equal("RKACCM01", p.TBL);
            using (Ionic.Zip.ZipFile z = Ionic.Zip.ZipFile.Read(new MemoryStream(p.Data)))
            {
                MemoryStream ms = new MemoryStream();
                z["RKACCM01.mir"].Extract(ms);
                string text = Decrypt(ms.ToArray());
                Assert.Contains("TABLE=RKACCM01", text);
                Assert.Contains("A0001~W~Ramesh Stores", text);
                Assert.Contains("Sundry Debtors", text);
            }
            Assert.Equal("D", SyncEnv.Query(env.YrDir, "SELECT R02F08 FROM RKANDR02").Rows[0][0].ToString());
        }

        // The company packet lists a year without a start date with that date empty.
        [Fact]
        public void WebSync_CompanyPacketYearWithoutStartDate()
        {
            Company();
            m.GUIRequired = false;
            sh._sSetup.FillYears("24~Y~2024-04-01~C~2025-03-31~R~23~Y~~C~2024-03-31");
            SyncEnv.Sql(env.YrDir,
                "INSERT INTO RKANDR04 (R04F01, R04F02) VALUES ('N1', 'PHONENODE0001')",
                "INSERT INTO RKANDR02 (R02F02, R02F03, R02F04, R02F05, R02F08, R02F11, R02F12) VALUES ('CMP', 'E', '', 'O', 'P', 'N1', 'S')");
            UploadPass();

            using (Ionic.Zip.ZipFile z = Ionic.Zip.ZipFile.Read(new MemoryStream(env.Srv.Uploaded.Single().Data)))
            {
                MemoryStream ms = new MemoryStream();
                z["CMP.mir"].Extract(ms);
                Assert.Contains("24~Y~2024-04-01~C~2025-03-31~R~23~Y~~C~2024-03-31", Decrypt(ms.ToArray()));
            }
        }

        // An account whose code holds an apostrophe is uploaded with the other pending requests.
        [Fact]
        public void WebSync_AccountCodeWithApostropheUploaded()
        {
            Company();
            SyncEnv.Sql(env.YrDir,
                "INSERT INTO RKACCM01 (FIELD01, FIELD02, FIELD05, FIELD07) VALUES ('D''SOUZA', 'D''Souza Stores', 'G01', '24')",
                "INSERT INTO RKANDR04 (R04F01, R04F02) VALUES ('N1', 'PHONENODE0001')",
                "INSERT INTO RKANDR02 (R02F02, R02F03, R02F04, R02F05, R02F08, R02F11, R02F12) VALUES ('RKACCM01', 'E', 'D''SOUZA', 'O', 'P', 'N1', 'S')",
                "INSERT INTO RKANDR02 (R02F02, R02F03, R02F04, R02F05, R02F08, R02F11, R02F12) VALUES ('RKACCM01', 'E', 'A0001', 'O', 'P', 'N1', 'S')");
            UploadPass();

            Assert.NotEmpty(env.Srv.Uploaded);
            Assert.Equal(new[] { "D", "D" }, SyncEnv.Query(env.YrDir, "SELECT R02F08 FROM RKANDR02").Rows.Cast<DataRow>().Select(r => r[0].ToString()).ToArray());
        }

        // Salesman app: the price list of a destination (RKACCM25) is sent to a salesman with no
        // account or product restriction.
        [Fact]
        public void WebSync_SalesmanPriceListUploaded()
        {
            env.Setup("ANDRPLSTY");
            Company(salesApp: true);
            SyncEnv.Sql(env.YrDir,
                "CREATE TABLE RKACCM24 (FIELD01 C(8), FIELD27 C(1))",
                "CREATE TABLE RKACCM25 (FIELD01 C(24), FIELD02 C(24), FIELD03 N(13,4), FIELD04 N(13,4), FIELD05 N(13,4), FIELD24 C(2), FIELD31 C(8))",
                "INSERT INTO RKACCM24 (FIELD01, FIELD27) VALUES ('D001', 'S')",
                "INSERT INTO RKACCM25 (FIELD01, FIELD02, FIELD03, FIELD24, FIELD31) VALUES ('A0001', 'P001', 95, '11', 'D001')",
                "INSERT INTO RKANDR04 (R04F01, R04F02) VALUES ('N1', 'PHONENODE0001')",
                "INSERT INTO RKANDR02 (R02F02, R02F03, R02F04, R02F05, R02F08, R02F11, R02F12) VALUES ('RKACCM25', 'E', 'D001', 'S', 'P', 'N1', 'S')");
            UploadPass();

            SyncPacket p = env.Srv.Uploaded.Single();
            Assert.Equal("RKACCM25", p.TBL);
            using (Ionic.Zip.ZipFile z = Ionic.Zip.ZipFile.Read(new MemoryStream(p.Data)))
            {
                MemoryStream ms = new MemoryStream();
                z["RKACCM25.mir"].Extract(ms);
                Assert.Contains("A0001", Decrypt(ms.ToArray()));
            }
        }

        // With SQLite packets: a full request is built as the SQLite database the apps read, and uploaded.
        [Fact]
        public void WebSync_FullRequestAsSQLitePacket()
        {
            env.Setup("SQLITEY");
            Company();
            SyncEnv.Sql(env.YrDir,
                "INSERT INTO RKANDR04 (R04F01, R04F02) VALUES ('N1', 'PHONENODE0001')",
                "INSERT INTO RKANDR02 (R02F02, R02F03, R02F05, R02F08, R02F11, R02F12) VALUES ('FULL', 'A', 'O', 'P', 'N1', 'F')");
            UploadPass();

            SyncPacket p = env.Srv.Uploaded.Single();
            Assert.Equal("FULL", p.TBL);
            string db = Path.Combine(env.Root, "RKACCM01.mir");
            using (Ionic.Zip.ZipFile z = Ionic.Zip.ZipFile.Read(new MemoryStream(p.Data))) z["RKACCM01.mir"].Extract(env.Root);
            using (System.Data.SQLite.SQLiteConnection c = new System.Data.SQLite.SQLiteConnection("Data Source=" + db))
            {
                c.Open();
                Assert.Equal("Ramesh Stores", Convert.ToString(new System.Data.SQLite.SQLiteCommand("SELECT FIELD02 FROM RKACCM01 WHERE trim(FIELD01) = 'A0001'", c).ExecuteScalar()).Trim());
            }
            Assert.Equal("D", SyncEnv.Query(env.YrDir, "SELECT R02F08 FROM RKANDR02").Rows[0][0].ToString());
        }

        // Start and stop: the web sync starts, its loop is refused by the subscription check
        // (007's refusing stand-in) so nothing is uploaded, and it stops.
        [Fact]
        public void WebSync_StartRefusedBySubscriptionThenStop()
        {
            env.SeedSoftware(wifi: false);
            cmp = env.SeedCompany();
            SyncEnv.Sql(env.YrDir, "INSERT INTO RKANDR02 (R02F02, R02F03, R02F04, R02F05, R02F08, R02F11, R02F12) VALUES ('RKACCM01', 'E', 'A0001', 'O', 'P', 'N1', 'S')");
            m = new msyncMain(env.Exe);
            Assert.Equal(1, m.StartWebSync(env.Cmp, SyncEnv.Yr, SyncEnv.YearList, "24", "SD", 0, 0, 0, "-999999"));
            Assert.NotNull(m.shWeb.um);
            string log = Path.Combine(env.Cmp, "msync.log");
            for (DateTime until = DateTime.Now.AddSeconds(20); DateTime.Now < until && !(File.Exists(log) && File.ReadAllText(log).Contains("AMC Error : cust_101")); System.Threading.Thread.Sleep(200)) { }
            Assert.Contains("AMC Error : cust_101", File.ReadAllText(log));
            m.StopWebSync();
            Assert.Null(m.shWeb);
            Assert.Empty(env.Srv.Uploaded);
            Assert.Equal("P", SyncEnv.Query(env.YrDir, "SELECT R02F08 FROM RKANDR02").Rows[0][0].ToString());
        }

        // Force sync says it started and runs the upload pass at once.
        [Fact]
        public void ForceSync_RunsPassNow()
        {
            Company();
            SyncEnv.Sql(env.YrDir,
                "INSERT INTO RKANDR04 (R04F01, R04F02) VALUES ('N1', 'PHONENODE0001')",
                "INSERT INTO RKANDR02 (R02F02, R02F03, R02F04, R02F05, R02F08, R02F11, R02F12) VALUES ('RKACCM01', 'E', 'A0001', 'O', 'P', 'N1', 'S')");
            m.shWeb = sh;
            sh.um = Loop();
            string shown = "";
            Ui.Drive(() => m.ForceSyncWeb(), Ui.Answer("OK", t => shown = t));
            Assert.Equal("Force synchronization started.", shown);
            for (DateTime until = DateTime.Now.AddSeconds(20); DateTime.Now < until && sh.um.IsRunning; System.Threading.Thread.Sleep(100)) Application.DoEvents();
            Assert.Equal("RKACCM01", env.Srv.Uploaded.Single().TBL);
            Assert.Equal("D", SyncEnv.Query(env.YrDir, "SELECT R02F08 FROM RKANDR02").Rows[0][0].ToString());
        }

        // An order a phone left on the service is downloaded, imported into the order tables, and its GUID kept.
        [Fact]
        public void Import_PhoneOrderSavedAsVoucher()
        {
            Company(salesApp: true);
            VoucherTables();
            PhonePacket("VERSION=2\nDTYPE=SEMI\n"
                + "TABLE=RKACCT41\nFIELD=FIELD02~W~FIELD04~W~FIELD99~W~FIELD06~W~FIELD07~W~FIELD16~W~OPR~W~GUID\n"
                + "DATA=2024-05-10~W~A0001~W~OS~W~500~W~0~W~D~W~A~W~ORD-GUID-1\n"
                + "TABLE=RKACCT02\nFIELD=FIELD09~W~FIELD03~W~FIELD06~W~FIELD07~W~FIELD08~W~FIELD21~W~FIELD22~W~GUID~W~OPR\n"
                + "DATA=1~W~P001~W~5~W~100~W~500~W~0~W~0~W~ORD-GUID-1~W~A\n");

            Assert.Equal("S", SyncEnv.Query(env.YrDir, "SELECT FIELD03 FROM RKANP01").Rows[0][0].ToString());
            DataRow t41 = SyncEnv.Query(env.YrDir, "SELECT * FROM RKACCT41").Rows.Cast<DataRow>().Single();
            Assert.Equal("A0001", t41["FIELD04"].ToString().Trim());
            Assert.Equal("MOB/8", t41["FIELD12"].ToString().Replace(" ", ""));
            string code = t41["FIELD01"].ToString().Trim();
            DataRow t02 = SyncEnv.Query(env.YrDir, "SELECT * FROM RKACCT02").Rows.Cast<DataRow>().Single();
            Assert.Equal(code, t02["FIELD01"].ToString().Trim());
            Assert.Equal(500m, Convert.ToDecimal(t02["FIELD08"]));
            Assert.Equal(code, SyncEnv.Query(env.Cmp, "SELECT FIELD02 FROM RKACCGID WHERE FIELD03 = 'ORD-GUID-1'").Rows[0][0].ToString().Trim());
            Assert.Equal(8m, Convert.ToDecimal(SyncEnv.Query(env.YrDir, "SELECT FIELD03 FROM RKACCT92").Rows[0][0]));
        }

        // With SQLite packets: an order the phone sends as JSON keeps its amounts to the paisa.
        [Fact]
        public void Import_PhoneJsonOrderKeepsAmounts()
        {
            env.Setup("SQLITEY");
            Company(salesApp: true);
            VoucherTables();
            string json = "{\"VERSION\":2,\"Tables\":["
                + "{\"TableName\":\"RKACCT41\",\"Fields\":[\"FIELD02\",\"FIELD04\",\"FIELD99\",\"FIELD06\",\"FIELD07\",\"FIELD16\",\"OPR\",\"GUID\"],"
                + "\"Data\":[{\"FIELD02\":\"2024-05-10T00:00:00\",\"FIELD04\":\"A0001\",\"FIELD99\":\"OS\",\"FIELD06\":123456.78,\"FIELD07\":0,\"FIELD16\":\"D\",\"OPR\":\"A\",\"GUID\":\"ORD-GUID-2\"}]},"
                + "{\"TableName\":\"RKACCT02\",\"Fields\":[\"FIELD09\",\"FIELD03\",\"FIELD06\",\"FIELD07\",\"FIELD08\",\"FIELD21\",\"FIELD22\",\"GUID\",\"OPR\"],"
                + "\"Data\":[{\"FIELD09\":\"1\",\"FIELD03\":\"P001\",\"FIELD06\":3,\"FIELD07\":41152.26,\"FIELD08\":123456.78,\"FIELD21\":0,\"FIELD22\":0,\"GUID\":\"ORD-GUID-2\",\"OPR\":\"A\"}]}]}";
            // The service hands a SQLite setup's packet over as its JSON text.
            env.Srv.AddPacketForDesktop(new SyncPacket { SyncId = cmp.SyncId, YearNo = SyncEnv.Yr, FromNode = "PHONE1", Data = System.Text.Encoding.ASCII.GetBytes(json) });
            new DownloadManager(sh._sSetup, m).DownloadFile();
            new ImportManager(sh._sSetup, m).ImportPendingData();

            Assert.Equal(123456.78m, Convert.ToDecimal(SyncEnv.Query(env.YrDir, "SELECT FIELD08 FROM RKACCT02").Rows.Cast<DataRow>().Single()[0]));
        }

        // Order deleted on the phone: the order leaves the tables, also in a company whose
        // year keeps the zoom file RKACCZ01 but not its child RKZC01.
        [Fact]
        public void Import_PhoneOrderDeleted()
        {
            Company(salesApp: true);
            VoucherTables();
            foreach (string f in Directory.GetFiles(env.YrDir).Where(f => Path.GetFileName(f).ToUpper() == "RKZC01.DBF")) File.Delete(f);
            string order = "VERSION=2\nDTYPE=SEMI\n"
                + "TABLE=RKACCT41\nFIELD=FIELD02~W~FIELD04~W~FIELD99~W~FIELD06~W~FIELD07~W~FIELD16~W~OPR~W~GUID\n"
                + "DATA=2024-05-10~W~A0001~W~OS~W~500~W~0~W~D~W~{0}~W~ORD-GUID-1\n"
                + "TABLE=RKACCT02\nFIELD=FIELD09~W~FIELD03~W~FIELD06~W~FIELD07~W~FIELD08~W~FIELD21~W~FIELD22~W~GUID~W~OPR\n"
                + "DATA=1~W~P001~W~5~W~100~W~500~W~0~W~0~W~ORD-GUID-1~W~{0}\n";
            PhonePacket(string.Format(order, "A"));
            Assert.Single(SyncEnv.Query(env.YrDir, "SELECT * FROM RKACCT41").Rows.Cast<DataRow>());
            PhonePacket(string.Format(order, "D"));

            Assert.All(SyncEnv.Query(env.YrDir, "SELECT FIELD03 FROM RKANP01").Rows.Cast<DataRow>(), r => Assert.Equal("S", r[0].ToString()));
            Assert.Empty(SyncEnv.Query(env.YrDir, "SELECT * FROM RKACCT41").Rows.Cast<DataRow>());
            Assert.Empty(SyncEnv.Query(env.YrDir, "SELECT * FROM RKACCT02").Rows.Cast<DataRow>());
        }

        // File sync writes <folder>\<CompanyGuid>_<yr>.zip holding the company's packets.
        [Fact]
        public void FileSync_ZipHoldsCompanyPackets()
        {
            Company();
            string outDir = Directory.CreateDirectory(Path.Combine(env.Root, "out")).FullName;
            string shown = "";
            int r = 0;
            Ui.Drive(() => r = m.FileSync(env.Cmp, SyncEnv.Yr, SyncEnv.YearList, cmp.CompanyGuid, "02", "24", "Shree Traders"),
                new Ui.Step { Name = "folder", Match = f => f.GetType().Name != "MessageBoxForm" && f.GetType().Name != "FrmWait", Act = f => PickFolder(f, outDir) },
                Ui.Answer("OK", t => shown = t));
            Assert.Equal(1, r);
            string zip = Path.Combine(outDir, cmp.CompanyGuid + "_" + SyncEnv.Yr + ".zip");
            Assert.Contains(zip, shown);
            using (Ionic.Zip.ZipFile z = Ionic.Zip.ZipFile.Read(zip))
            {
                MemoryStream ms = new MemoryStream();
                z["RKACCM01.mir"].Extract(ms);
                Assert.Contains("A0001~W~Ramesh Stores", Decrypt(ms.ToArray()));
            }
            // A year whose folder is missing: the reason reaches the caller.
            Assert.Equal(0, m.FileSync(env.Cmp, "23", SyncEnv.YearList, cmp.CompanyGuid, "02", "24", "Shree Traders"));
            Assert.Equal("Company year path not found (" + Path.Combine(env.Cmp, "YR23") + ")!", MR.GetLastError());
        }

        // Receipts: a cash receipt from the phone becomes a voucher with its two ledger lines
        // (RKACCT01), and the party's balance takes the credit.
        [Fact]
        public void Import_PhoneCashReceiptPostsLedgerLines()
        {
            Company(salesApp: true);
            VoucherTables();
            SyncEnv.Sql(env.YrDir, "INSERT INTO RKACCM01 (FIELD01, FIELD02, FIELD07) VALUES ('C0001', 'Cash', 'CS')");
            PhonePacket("VERSION=2\nDTYPE=SEMI\n"
                + "TABLE=RKACCT41\nFIELD=FIELD02~W~FIELD04~W~FIELD05~W~FIELD99~W~FIELD06~W~FIELD12~W~FIELD16~W~OPR~W~GUID\n"
                + "DATA=2024-05-11~W~A0001~W~C0001~W~CR~W~300~W~~W~~W~A~W~RCPT-GUID-1\n");

            Assert.Equal("S", SyncEnv.Query(env.YrDir, "SELECT FIELD03 FROM RKANP01").Rows[0][0].ToString());
            string code = SyncEnv.Query(env.YrDir, "SELECT FIELD01 FROM RKACCT41 WHERE FIELD99 = 'CR'").Rows[0][0].ToString().Trim();
            DataRow[] lines = SyncEnv.Query(env.YrDir, "SELECT * FROM RKACCT01").Rows.Cast<DataRow>().ToArray();
            Assert.Equal(2, lines.Length);
            Assert.All(lines, l => Assert.Equal(code, l["FIELD01"].ToString().Trim()));
            Assert.Equal("C", lines.Single(l => l["FIELD03"].ToString().Trim() == "A0001")["FIELD06"].ToString());
            Assert.Equal("D", lines.Single(l => l["FIELD03"].ToString().Trim() == "C0001")["FIELD06"].ToString());
            Assert.Equal(300m, Convert.ToDecimal(SyncEnv.Query(env.YrDir, "SELECT MB1F97 FROM RKACAMB1 WHERE MB1F01 = 'A0001'").Rows[0][0]));
        }

        // Receipt deleted on the phone: its ledger lines go, the balances are as before the
        // receipt, and each zoom row keeps its own key.
        [Fact]
        public void Import_PhoneCashReceiptDeleted()
        {
            Company(salesApp: true);
            VoucherTables();
            SyncEnv.Sql(env.YrDir,
                "INSERT INTO RKACCM01 (FIELD01, FIELD02, FIELD07) VALUES ('C0001', 'Cash', 'CS')",
                "INSERT INTO RKACAMB1 (MB1F01, MB1F90, MB1F97, MB1F98, MB1F99) VALUES ('C0001', 1000, 100, 0, 1100)");
            string receipt = "VERSION=2\nDTYPE=SEMI\n"
                + "TABLE=RKACCT41\nFIELD=FIELD02~W~FIELD04~W~FIELD05~W~FIELD99~W~FIELD06~W~FIELD12~W~FIELD16~W~OPR~W~GUID\n"
                + "DATA=2024-05-11~W~A0001~W~C0001~W~CR~W~300~W~~W~~W~{0}~W~RCPT-GUID-1\n";
            PhonePacket(string.Format(receipt, "A"));
            PhonePacket(string.Format(receipt, "D"));

            Assert.Empty(SyncEnv.Query(env.YrDir, "SELECT * FROM RKACCT01").Rows.Cast<DataRow>());
            Assert.Equal(1100m, Convert.ToDecimal(SyncEnv.Query(env.YrDir, "SELECT MB1F99 FROM RKACAMB1 WHERE MB1F01 = 'C0001'").Rows[0][0]));
            string[] keys = SyncEnv.Query(env.YrDir, "SELECT ZM01F01 FROM RKACCZ01").Rows.Cast<DataRow>().Select(r => r[0].ToString()).ToArray();
            Assert.Equal(keys.Length, keys.Distinct().Count());
        }

        // A user field help value deleted on the phone leaves the company's help table.
        [Fact]
        public void Import_PhoneFieldHelpValueDeleted()
        {
            Company();
            SyncEnv.Sql(env.Cmp, "CREATE TABLE UFREMARK (FIELD01 C(20))",
                "INSERT INTO UFREMARK (FIELD01) VALUES ('Urgent')", "INSERT INTO UFREMARK (FIELD01) VALUES ('Normal')");
            PhonePacket("VERSION=2\nDTYPE=SEMI\nTABLE=UFREMARK\nFIELD=FIELD01~W~OPR\nDATA=Urgent~W~D\n", "FieldHelp");

            Assert.Equal(new[] { "Normal" }, SyncEnv.Query(env.Cmp, "SELECT FIELD01 FROM UFREMARK").Rows.Cast<DataRow>().Select(r => r[0].ToString().Trim()));
        }

        // Requests: a packet request a phone sends is queued in RKANDR02 for the next upload pass.
        [Fact]
        public void Import_PhoneRequestQueued()
        {
            Company();
            PhonePacket("VERSION=2\nDTYPE=SEMI\n"
                + "TABLE=Request\nFIELD=PACKETNAME~W~ACTIONTYPE~W~PACKETTYPE~W~CURRENTYEAR~W~TNODE~W~_CODE~W~_CODEGUID~W~R02F05\n"
                + "DATA=RKACCM01~W~E~W~S~W~24~W~PHONENODE0001~W~A0001~W~~W~ACCT\n");

            Assert.Equal("S", SyncEnv.Query(env.YrDir, "SELECT FIELD03 FROM RKANP01").Rows[0][0].ToString());
            DataRow r = SyncEnv.Query(env.YrDir, "SELECT * FROM RKANDR02").Rows.Cast<DataRow>().Single();
            Assert.Equal(new[] { "RKACCM01", "E", "A0001", "ACCT", "P", "S" },
                new[] { "R02F02", "R02F03", "R02F04", "R02F05", "R02F08", "R02F12" }.Select(c => r[c].ToString().Trim()).ToArray());
            // The node is kept in RKANDR04 under the short key the request carries.
            Assert.Equal("PHONENODE0001", SyncEnv.Query(env.YrDir, "SELECT R04F02 FROM RKANDR04 WHERE R04F01 = '" + r["R02F11"].ToString().Trim() + "'").Rows[0][0].ToString().Trim());
        }

        // A phone on the Wi-Fi line protocol, from INFO to EXIT, receives the company's packets.
        [Fact]
        public void Wifi_SessionSendsPackets()
        {
            Company();
            File.WriteAllText(Path.Combine(env.Cmp, "WifiUser.xml"), "<NewDataSet><User><Uname>Ravi</Uname><Mobile>98200</Mobile><Imei>IMEI1</Imei><Allow>LS</Allow><Mode>A</Mode></User></NewDataSet>");
            StreamReader rd;
            StreamWriter wr;
            using (System.Net.Sockets.TcpClient phone = Phone(out rd, out wr))
            {
                phone.ReceiveTimeout = 20000;
                Func<string, string> ask = c => { wr.WriteLine(c); return rd.ReadLine(); };
                Assert.Equal("INFO~R~OK", ask("INFO~R~Ravi~C~98201~C~IMEI1"));
                Assert.StartsWith("REGISTER~R~Shree Traders~R~" + cmp.CompanyGuid + "~R~24~Y~2024-04-01~C~2025-03-31", ask("REGISTER~R~Ravi~C~98201~C~IMEI1"));
                Assert.StartsWith("CMP~R~Shree Traders~R~" + cmp.CompanyGuid, ask("CMP~R~IMEI1"));
                Assert.Equal("RIGHTS~R~LS", ask("RIGHTS~R~IMEI1"));
                Assert.Equal("AUTH~R~avail", ask("AUTH~R~" + cmp.CompanyGuid + "~C~24~C~IMEI1"));
                Assert.Equal("FSTART~R~SEND", ask("SEND"));
                string packets = "";
                for (string reply = ask("FSTART"); reply != "FINISH~R~CLOSE"; reply = ask("FSTART"))
                {
                    string f = Path.GetTempFileName();
                    File.WriteAllText(f, reply);
                    packets += Decrypt(File.ReadAllBytes(f));
                    File.Delete(f);
                    Assert.Equal("FEND~R~END", rd.ReadLine());
                    string next = ask("MDATA");
                    if (next == "FINISH~R~CLOSE") break;
                    Assert.Equal("FSTART~R~SEND", next);
                }
                wr.WriteLine("EXIT");
                Assert.Contains("A0001~W~Ramesh Stores", packets);
            }
            Assert.Equal("98201", new global::ElbeTor.WifiSetup(sh._sSetup).GetSyncMobile("IMEI1"));
        }

        // A year of the company's list without a start date goes to the phone with that date empty.
        [Fact]
        public void Wifi_YearWithoutStartDateSentEmpty()
        {
            Company();
            sh._sSetup.FillYears("24~Y~2024-04-01~C~2025-03-31~R~23~Y~~C~2024-03-31");
            StreamReader rd;
            StreamWriter wr;
            using (System.Net.Sockets.TcpClient phone = Phone(out rd, out wr))
            {
                phone.ReceiveTimeout = 20000;
                wr.WriteLine("YEAR~R~" + cmp.CompanyGuid);
                Assert.Equal("YEAR~R~24~Y~2024-04-01~C~2025-03-31~W~23~Y~~C~2024-03-31", rd.ReadLine());
                wr.WriteLine("EXIT");
            }
        }

        // Under the standard-rate closing method, the closing value sent with a product is its
        // closing quantity at the standard rate.
        [Fact]
        public void ClosingStock_StandardRateValuesClosingQuantity()
        {
            Company();
            VoucherTables();
            sh._sSetup._mSetup._CLSTKMETH = "S";
            DataTable dt = new DataTable();
            foreach (string c in new[] { "FIELD01", "FIELD58", "M21F30", "M29F13", "Field80", "Field81", "Field98", "Field99" }) dt.Columns.Add(c);
            dt.Rows.Add("P0001", "Y", "Y", "12.5", "10", "100", "8", "");
            bool stop = false;
            new Clstkhandler(sh._sSetup, new DbHandler(env.Cmp), dt.Select()).CalcClStock_V2(ref stop);
            Assert.Equal(100m, Convert.ToDecimal(dt.Rows[0]["Field99"]));
        }

        // A report asked for in the owner app is fetched into RKANDR05, and a report the host has
        // rendered into YRnn\APS is uploaded and its request set uploaded.
        [Fact]
        public void ReportRequests_FetchedAndRenderedFileUploaded()
        {
            Company();
            string sdata = Reports();
            SyncEnv.Sql(sdata, "INSERT INTO RKANDR05 (AM05F00, AM05F02, AM05F04, AM05F08, AM05F10, AM05F13, AM05F14) VALUES ('RQ1', '7', 'P', 'S', 'LEDGER7', '1', '24')");
            byte[] pdf = System.Text.Encoding.ASCII.GetBytes("%PDF-1.4 ledger");
            File.WriteAllBytes(Path.Combine(Directory.CreateDirectory(Path.Combine(env.YrDir, "APS")).FullName, "LEDGER7.PDF"), pdf);
            env.Srv.AddReportRequest(Newtonsoft.Json.Linq.JObject.FromObject(new { SyncID = cmp.SyncId, YearNo = SyncEnv.Yr, AM05F02 = "7", Fetched = true }));
            m.FillUserTable(env.Cmp, ref m.dtOwnerUse, "OwnerUser.mir");
            sh._sSetup.SyncInterval = 0;
            sh._sSetup.MiraclePath = env.Exe;

            // As the web sync starts it: the second Start wakes both workers out of their first wait.
            RequestManager rm = new RequestManager(sh._sSetup, m);
            DataTable r05 = null;
            try
            {
                rm.Start();
                rm.Start();
                for (DateTime until = DateTime.Now.AddSeconds(20); DateTime.Now < until; System.Threading.Thread.Sleep(200))
                {
                    r05 = SyncEnv.Query(sdata, "SELECT AM05F02, AM05F08, AM05F15 FROM RKANDR05");
                    if (r05.Rows.Count == 2 && r05.Rows[0]["AM05F08"].ToString() == "U") break;
                }
            }
            finally { rm.Stop(); }
            Assert.Equal("U", r05.Rows[0]["AM05F08"].ToString());
            Assert.Equal(pdf, env.Srv.ReportFiles["7"]);
            Assert.Equal("8", r05.Rows[1]["AM05F02"].ToString().Trim());
            Assert.Equal("P", r05.Rows[1]["AM05F08"].ToString());
            Assert.Equal("U01", r05.Rows[1]["AM05F15"].ToString().Trim());
        }

        /// <summary>
        /// The report requests' tables, named as the program keeps them (sdata\RKANDR05.dbf beside it,
        /// YRnn\rkandr06.dbf), the owner app user PHONE9, and the ledger PHONE9 asked for on the service.
        /// </summary>
        string Reports()
        {
            File.WriteAllText(Path.Combine(env.Root, "o.xml"), "<NewDataSet><Table><Field03>Owner</Field03><Field04>U01</Field04><Field09>PHONE9</Field09></Table></NewDataSet>");
            new EncrDecrHandler("").WFA_EncryptFile(Path.Combine(env.Root, "o.xml"), Path.Combine(env.Cmp, "OwnerUser.mir"), GlobalClass.EncryKey);
            string sdata = Directory.CreateDirectory(Path.Combine(env.Exe, "sdata")).FullName;
            SyncEnv.Sql(sdata, "CREATE TABLE RKANDR05 (AM05F00 C(12), AM05F01 T, AM05F02 C(12), AM05F03 C(32), AM05F04 C(1), AM05F05 C(1), AM05F06 C(12), AM05F07 C(40), AM05F08 C(1), AM05F09 T, AM05F10 C(100), AM05F11 C(12), AM05F12 C(200), AM05F13 C(5), AM05F14 C(2), AM05F15 C(40), AM05F16 C(10), AM05F17 C(10))");
            SyncEnv.Sql(env.YrDir, "CREATE TABLE rkandr06 (AM06F02 C(12), AM06F03 C(40), AM06F04 C(40), AM06F07 C(40))");
            env.Srv.AddReportRequest(Newtonsoft.Json.Linq.JObject.FromObject(new { SyncID = cmp.SyncId, YearNo = SyncEnv.Yr, AM05F02 = "8", AM05F03 = "PHONE9", AM05F04 = "P", AM05F05 = "T", AM05F06 = "LEDGER", AM05F07 = "LEDGER.FRX", AM05F11 = "" }));
            return sdata;
        }

        // With the report app: on a company whose tables are named as the program keeps them, force
        // sync wakes the request worker the web sync started, which fetches the app's report request.
        [Fact]
        public void ForceSync_StartsRequestWorker()
        {
            env.Setup("ANDROIDIOSY");
            env.SeedSoftware(wifi: false);
            cmp = env.SeedCompany();
            string sdata = Reports();
            m = new msyncMain(env.Exe);
            Assert.Equal(1, m.StartWebSync(env.Cmp, SyncEnv.Yr, SyncEnv.YearList, "24", "SD", 0, 0, 0, "-999999"));
            DataTable r05 = null;
            try
            {
                // The upload loop is refused by the subscription check first, as in WebSync_StartRefusedBySubscriptionThenStop.
                string log = Path.Combine(env.Cmp, "msync.log");
                for (DateTime until = DateTime.Now.AddSeconds(20); DateTime.Now < until && !(File.Exists(log) && File.ReadAllText(log).Contains("AMC Error")); System.Threading.Thread.Sleep(200)) { }
                m.ForceSyncWeb(true);
                for (DateTime until = DateTime.Now.AddSeconds(20); DateTime.Now < until && (r05 == null || r05.Rows.Count == 0); System.Threading.Thread.Sleep(200))
                    r05 = SyncEnv.Query(sdata, "SELECT AM05F02, AM05F08 FROM RKANDR05");
            }
            finally { m.StopWebSync(); }
            Assert.Equal("8", r05.Rows.Cast<DataRow>().Single()["AM05F02"].ToString().Trim());
            Assert.Equal("P", r05.Rows[0]["AM05F08"].ToString());
        }

        // The company catalog chosen is uploaded to the service as the company's catalog.
        [Fact]
        public void CatalogUpload_SendsChosenPdf()
        {
            env.Setup("ISPRIBEVANY");
            Company();
            string pdf = Path.Combine(env.Root, "catalog.pdf");
            File.WriteAllBytes(pdf, System.Text.Encoding.ASCII.GetBytes("%PDF-1.4 catalog"));
            m.shWeb = sh;
            sh.um = new UploadManager(sh._sSetup, m);
            string shown = "";
            Ui.Drive(() => m.UploadCompanyCatalog(), Ui.PickFile(pdf), Ui.Answer("OK", t => shown = t));
            Assert.Equal("File Uploded.", shown);
            SyncPacket p = env.Srv.Uploaded.Single();
            Assert.Equal("CATALOG", p.PacketType);
            Assert.Equal(cmp.DisplayId + ".pdf", p.FileName);
            Assert.Equal(File.ReadAllBytes(pdf), p.Data);
        }

        // Approval popups: a new phone is registered once allowed, and a phone not set to
        // sync without asking gets its data only once its sync is allowed.
        [Theory]
        [InlineData("Allow", "AUTH~R~avail")]
        [InlineData("Deny", "AUTH~R~navail~R~Canceled from server!")]
        public void Wifi_NewPhoneAndManualSyncAskFirst(string syncAnswer, string authReply)
        {
            Company();
            StreamReader rd;
            StreamWriter wr;
            using (Phone(out rd, out wr))
            {
                // The popups show on the session's thread; this one keeps the test's forms pumping meanwhile.
                Func<string, string> ask = c =>
                {
                    wr.WriteLine(c);
                    System.Threading.Tasks.Task<string> t = rd.ReadLineAsync();
                    while (!t.Wait(20)) Application.DoEvents();
                    return t.Result;
                };
                string reg = "", auth = "";
                Ui.Drive(() => reg = ask("REGISTER~R~Ravi~C~98201~C~IMEI2"), Ui.On<FrmNewRequest>(f => All(f).OfType<Button>().First(b => b.Text == "&Allow").PerformClick()));
                Assert.StartsWith("REGISTER~R~Shree Traders~R~" + cmp.CompanyGuid, reg);
                Ui.Drive(() => auth = ask("AUTH~R~" + cmp.CompanyGuid + "~C~24~C~IMEI2"), Ui.On<Frmnewsyncreq>(f => All(f).OfType<Button>().First(b => b.Text == "&" + syncAnswer).PerformClick()));
                Assert.Equal(authReply, auth);
                wr.WriteLine("EXIT");
            }
            Assert.Equal("98201", new global::ElbeTor.WifiSetup(sh._sSetup).GetSyncMobile("IMEI2"));
        }

        /// <summary>A phone connected to a Wi-Fi line session of the company, with its line reader and writer.</summary>
        System.Net.Sockets.TcpClient Phone(out StreamReader rd, out StreamWriter wr)
        {
            System.Net.Sockets.TcpListener l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            l.Start();
            System.Net.Sockets.TcpClient phone = new System.Net.Sockets.TcpClient("127.0.0.1", ((System.Net.IPEndPoint)l.LocalEndpoint).Port);
            Activator.CreateInstance(typeof(SyncHandler).Assembly.GetType("JalneLia.Class.WSync"), l.AcceptTcpClient(), sh._sSetup, m);
            l.Stop();
            rd = new StreamReader(phone.GetStream());
            wr = new StreamWriter(phone.GetStream()) { AutoFlush = true };
            return phone;
        }

        /// <summary>Mono's folder dialog: OK pressed, and the dialog's chosen folder set before it returns.</summary>
        static void PickFolder(Form f, string path)
        {
            object dialog = f.GetType().GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
            All(f).OfType<Button>().First(b => b.Text.Replace("&", "") == "OK").PerformClick();
            typeof(FolderBrowserDialog).GetField("selectedPath", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dialog, path);
        }

        static System.Collections.Generic.IEnumerable<Control> All(Control c)
        {
            foreach (Control x in c.Controls)
            {
                yield return x;
                foreach (Control y in All(x)) yield return y;
            }
        }
    }
}
