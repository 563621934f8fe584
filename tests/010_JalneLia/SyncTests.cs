using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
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
        void Company()
        {
            env.SeedSoftware();
            cmp = env.SeedCompany();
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

        static string Decrypt(byte[] mir)
        {
            string a = Path.GetTempFileName(), b = a + ".txt";
            File.WriteAllBytes(a, mir);
            new EncrDecrHandler("").WFA_DecryptFile(a, b, GlobalClass.EncryKey);
            string s = File.ReadAllText(b);
            File.Delete(a); File.Delete(b);
            return s;
        }

        // Job 1: a pending account request becomes a packet, is uploaded in chunks, and the request is set done.
        [Fact]
        public void WebSync_PendingRequestUploadedAndDone()
        {
            Company();
            SyncEnv.Sql(env.YrDir,
                "INSERT INTO RKANDR04 (R04F01, R04F02) VALUES ('N1', 'PHONENODE0001')",
                "INSERT INTO RKANDR02 (R02F02, R02F03, R02F04, R02F05, R02F08, R02F11, R02F12) VALUES ('RKACCM01', 'E', 'A0001', 'O', 'P', 'N1', 'S')");
            sh._sSetup.SyncInterval = 0;
            UploadManager um = new UploadManager(sh._sSetup, m);
            um.dm = new DownloadManager(sh._sSetup, m);
            um.im = new ImportManager(sh._sSetup, m);
            BackgroundWorker bw = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            typeof(UploadManager).GetField("bw", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(um, bw);
            // The state checkCondition leaves when the subscription, sync id and node checks have passed.
            m.IsSubscriptionOK = m.IsSyncIDVerify = m.IsActiveNodeExist = true;
            typeof(UploadManager).GetMethod("bw_DoWork", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(um, new object[] { bw, null });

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
    }
}
