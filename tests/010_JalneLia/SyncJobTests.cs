using System;
using System.Data;
using System.IO;
using System.Linq;
using JalneLia;
using JalneLia.Class;
using MSyncServer;
using Xunit;

namespace Enterprise.Tests.JalneLia
{
    /// <summary>The web sync's check for a year without invoice type setup, and the download of an app's packet into the pending queue.</summary>
    [Collection("JalneLia")]
    public class SyncJobTests : IDisposable
    {
        readonly SyncEnv env = new SyncEnv();

        public void Dispose() { env.Dispose(); }

        // The web sync's checks pass for a company whose year has no invoice type or expense setup yet.
        [Fact]
        public void WebSyncCheck_WithoutInvoiceTypeSetup()
        {
            env.SeedSoftware();
            env.SeedCompany();
            File.Delete(Path.Combine(env.YrDir, "RKACCM45I.XML"));
            File.Delete(Path.Combine(env.YrDir, "RKACCM45E.XML"));
            string err = "";
            Assert.True(new SyncHandler(env.Cmp, SyncEnv.Yr, SyncEnv.YearList, "24", new msyncMain(env.Exe), "-999999").ISWebSyncValied(ref err), err);
        }

        // A packet the apps left on the service is downloaded into Dwn\, verified, and queued in RKANP01.
        [Fact]
        public void Download_QueuesAppPacket()
        {
            env.SeedSoftware();
            SyncCompany c = env.SeedCompany();
            byte[] data = { 0x50, 0x4B, 0x05, 0x06, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0 };
            env.Srv.AddPacketForDesktop(new SyncPacket { SyncId = c.SyncId, YearNo = SyncEnv.Yr, FromNode = "PHONE1", Data = data });
            msyncMain m = new msyncMain(env.Exe);
            SyncHandler sh = new SyncHandler(env.Cmp, SyncEnv.Yr, SyncEnv.YearList, "24", m, "-999999");
            string err = "";
            Assert.True(sh.ISWebSyncValied(ref err), err);
            string msg = "";
            GlobalClass.CheckSyncURI(ref msg);
            new DownloadManager(sh._sSetup, m).DownloadFile();
            DataRow q = SyncEnv.Query(env.YrDir, "SELECT * FROM RKANP01").Rows.Cast<DataRow>().Single();
            Assert.Equal("P", q["FIELD03"].ToString());
            Assert.Equal("PHONE1", q["FIELD04"].ToString().Trim());
            Assert.Equal(data, File.ReadAllBytes(q["FIELD02"].ToString().Trim()));
            Assert.True(env.Srv.ToDesktop.Single().Delivered);
        }
    }
}
