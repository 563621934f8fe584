using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using AxMRDLLST91;
using AxMRDLLST91.Class;
using Xunit;

namespace Enterprise.Tests.AxMRDLLST91
{
    [CollectionDefinition("AxMRDLLST91", DisableParallelization = true)]
    public class MRCollection : ICollectionFixture<SubServerFixture> { }

    // Starts the server stand-in (look-up service, build server, subscription server, hub) on a free
    // loopback port, serving a copy of the built AxMRDLLSUB.dll, and points the code at it with
    // GETURLTEST.txt in a temporary working directory. The code keeps its files beside the program
    // (Application.StartupPath, the test host's folder here): what the tests put there is removed after.
    public class SubServerFixture : IDisposable
    {
        public readonly string Work = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "mr" + Guid.NewGuid().ToString("N"))).FullName;
        public readonly string SData = Path.Combine(Application.StartupPath, "sdata");
        public readonly string SubDll = Path.Combine(Application.StartupPath, "AxMRDLLSUB.dll");
        readonly string oldDir = Environment.CurrentDirectory;
        readonly bool madeSData, madeSubDll;
        public readonly global::SubServer.SubServer Server;

        public SubServerFixture()
        {
            string served = Path.Combine(Work, "AxMRDLLSUB.dll");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AxMRDLLSUB.dll"), served);
            Server = new global::SubServer.SubServer(served);
            Server.Start();
            File.WriteAllText(Path.Combine(Work, "GETURLTEST.txt"), Server.BaseURL);
            Environment.CurrentDirectory = Work;
            madeSData = !Directory.Exists(SData);
            madeSubDll = !File.Exists(SubDll);
            Directory.CreateDirectory(SData);
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = oldDir;
            Server.Stop();
            if (madeSData) Directory.Delete(SData, true);
            if (madeSubDll) File.Delete(SubDll);
            Directory.Delete(Work, true);
        }
    }

    [Collection("AxMRDLLST91")]
    public class MRTests
    {
        readonly SubServerFixture fx;
        public MRTests(SubServerFixture fx) { this.fx = fx; }

        static void WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 100 && !done(); i++) Thread.Sleep(100);
        }

        [Fact]
        public void LicenceFile_RoundTrip()
        {
            string file = Path.Combine(fx.Work, "rkldata.dbf");
            Assert.Equal("", MR.MR_GetSetDongleInfo(file, "S", "_CUSTID='7'"));
            Assert.DoesNotContain("_CUSTID", File.ReadAllText(file));
            Assert.Equal("_CUSTID='7'", MR.MR_GetSetDongleInfo(file, "g", ""));
            Assert.Equal("", MR.MR_GetSetDongleInfo(Path.Combine(fx.Work, "none.dbf"), "G", ""));
        }

        // The server refuses: the AMC comes back expired; a licence file whose own expiry has passed is an error.
        [Theory]
        [InlineData(30, true, false)]
        [InlineData(-1, false, true)]
        public void CheckSubscription_WritesTheRefusalAndAmcExpiredReadsIt(int dataExpiryDays, bool expired, bool error)
        {
            string file = Path.Combine(fx.SData, "rkldata.dbf");
            File.Delete(file);
            MR.CheckSubscriptionHDD("101", "20260101", "D1", "1", dataExpiryDays, "0", "");
            WaitFor(() => File.Exists(file) && MR.MR_GetSetDongleInfo(file, "G", "").Contains("_CEXINFO="));
            Assert.Contains("_AMCEXP='" + DateTime.Today.AddDays(-1).ToString("yyyyMMdd") + "'", MR.MR_GetSetDongleInfo(file, "G", ""));
            AMCParams p = MR.AmcExpired();
            File.Delete(file);
            Assert.Equal(expired, p.IsAMCExpired);
            Assert.Equal(error, p.IsError);
        }

        [Fact]
        public void AmcExpired_WithoutLicenceFile_IsAnError()
        {
            File.Delete(Path.Combine(fx.SData, "rkldata.dbf"));
            Assert.True(MR.AmcExpired("1").IsError);
        }

        [Fact]
        public void GetExpiry_AnswersExpired()
        {
            bool expired = false, error = true;
            string type = "";
            DateTime? d = MR.GetExpiry("101", "1", "20260101", ref expired, ref error, ref type);
            Assert.True(d < DateTime.Today);
            Assert.True(expired);
            Assert.False(error);
        }

        [Fact]
        public void ModuleLicences_AreNotGranted()
        {
            Assert.Equal("Y", MR.eInvoiceLicensed(101, "27AAAAA0000A1Z5"));
            Assert.Equal("Y", MR.SYDERIOLicensed(101, "27AAAAA0000A1Z5"));
            Assert.Equal("Y", MR.PAGLicensed(101, "A0001"));
        }

        [Fact]
        public void DemoExpiry_IsPast()
        {
            MR.CheckDemoExpiry("55", "20260101");
            Assert.True(string.CompareOrdinal(MR.GetDemoExpiry(), DateTime.Today.ToString("yyyyMMdd")) < 0);
            Assert.StartsWith("ERROR:", new SignalRHandler("demoexpirymonitor").RequestData("55", 10));
        }

        [Fact]
        public void ServerDate_ApiResult_TermsVersion()
        {
            string today = DateTime.Today.ToString("yyyyMMdd");
            Assert.Equal(today, MR.GetAPIResult("A0005"));
            Assert.Equal("", MR.GetAPIResult("A9999"));
            MR.GetServerDate();
            WaitFor(() => MR.GetServerDate() == today);
            Assert.Equal(today, MR.GetServerDate());
            Assert.Equal(1, MR.GetTnCVersion("1"));
            Assert.Equal(0, MR.GetTnCVersion(""));
        }

        [Fact]
        public void SyncSetupReaders_ReadTheConfigFiles()
        {
            string xml = "<DSyncRegistration><IsSync_SoftwareSetup>true</IsSync_SoftwareSetup><NodeID>3</NodeID><CustomerID>101</CustomerID>"
                + "<SyncInterval>5</SyncInterval><SyncServer>http://127.0.0.1:9/</SyncServer></DSyncRegistration>";
            File.WriteAllText(Path.Combine(fx.SData, "Dsync.config"), MR.WFA_Encrypt(xml, GlobalClass.EncryKey));
            File.WriteAllText(Path.Combine(fx.SData, "Msync.config"), "<NewDataSet><Setup><CustomerID>102</CustomerID><NodeID>\"7\"</NodeID>"
                + "<SFile>1</SFile><SWeb>0</SWeb><SWifi>1</SWifi><SyncServer>http://127.0.0.1:8/</SyncServer><SyncInterval>15</SyncInterval></Setup></NewDataSet>");
            try
            {
                Assert.Equal(new[] { "1", "101", "3", "http://127.0.0.1:9/", "5", "" },
                    Array.ConvertAll(new[] { "issync", "CustomerID", "nodeid", "syncserver", "syncinterval", "other" }, MR.GetMSyncSoftSetup));
                Assert.False(File.Exists(Path.Combine(fx.SData, "dsynctmp.config")));
                Assert.Equal(new[] { "102", "7", "1", "0", "1", "http://127.0.0.1:8/", "15" },
                    Array.ConvertAll(new[] { "customerid", "nodeid", "sfile", "sweb", "swifi", "syncserver", "syncinterval" }, MR.GetSoftSetup));
            }
            finally
            {
                File.Delete(Path.Combine(fx.SData, "Dsync.config"));
                File.Delete(Path.Combine(fx.SData, "Msync.config"));
            }
            Assert.Equal("", MR.GetSoftSetup("customerid"));
        }

        [Fact]
        public void CheckSubDLL_DownloadsLoadsAndCalls()
        {
            File.Delete(fx.SubDll);
            MR.rd = null;
            Assert.True(MR.CheckSubDLL());
            Assert.True(File.Exists(fx.SubDll));
            Assert.Equal(DateTime.Today.ToString("yyyyMMdd"), MR.rd.CallDLLMethod("GetAPIResult", new object[] { "A0005" }));
        }

        [Fact]
        public void Utilities()
        {
            Assert.Equal(1, MR.Internet());
            Assert.Equal(fx.Server.BaseURL, MR.OpenURL(fx.Server.BaseURL + "api/URL/RK002/U0002"));
            Assert.StartsWith("ERROR=", MR.OpenURL(fx.Server.BaseURL + "none"));
            string enc = MR.WFA_Encrypt("hello", "1234567890123456");
            Assert.Equal("hello", MR.WFA_Decrypt(enc, "1234567890123456"));
            Assert.Equal(enc, MR.Encrypt("hello", "1234567890123456"));
            Assert.Equal("", MR.WFA_Encrypt("hello", "short"));
            Assert.Equal("", MR.Decrypt(enc, "6543210987654321"));
        }
    }
}
