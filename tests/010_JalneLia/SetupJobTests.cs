using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Ui = Enterprise.Tests.LorbeDor.Ui;
using JalneLia;
using JalneLia.APIHandler;
using JalneLia.Class;
using JalneLia.Model;
using MSyncServer;
using Xunit;

namespace Enterprise.Tests.JalneLia
{
    /// <summary>The mobile-sync setup jobs, from behind the handshake: the forms and handlers the gated MR calls open.</summary>
    [Collection("JalneLia")]
    public class SetupJobTests : IDisposable
    {
        readonly SyncEnv env = new SyncEnv();

        public void Dispose() { env.Dispose(); }

        SyncConfig Config(string yr = SyncEnv.Yr)
        {
            SyncConfig sc = new SyncConfig();
            sc.ReadConfig(env.Exe, env.Cmp, yr);
            return sc;
        }

        // RegisterNode / RegisterNodeForFree open the software setup, which writes sdata\Msync.config.
        [Theory]
        [InlineData(false, true)]
        [InlineData(true, false)]
        public void RegisterNode_WritesSoftwareSetup(bool free, bool web)
        {
            Ui.Drive(() => Assert.Equal(DialogResult.OK, new frmSoftwareSetup("101", free).ShowDialog()),
                Ui.On<frmSoftwareSetup>(f => { Ui.Field<CheckBox>(f, "chkWeb").Checked = true; Ui.Click(f, "btnSave"); }));
            SyncConfig sc = Config("");
            Assert.Equal("101", sc.CustomerID);
            Assert.Equal(32, sc.NodeID.Length);
            Assert.Equal(web, sc.SWeb);
            Assert.Equal(Environment.MachineName, sc.SyncServer);
            string node = sc.NodeID;
            Ui.Drive(() => new frmSoftwareSetup("101", free).ShowDialog(), Ui.On<frmSoftwareSetup>(f => Ui.Click(f, "btnSave")));
            Assert.Equal(node, Config("").NodeID);
        }

        // The setup seeded and read without UI; the year list and the company setup flags.
        [Fact]
        public void SeedAndReadSetup()
        {
            env.SeedSoftware("101", web: true, wifi: false);
            SyncCompany c = env.SeedCompany();
            env.Setup("GE000133Y", "ANDROIDIOSN", "SQLITEY", "CLSTKMETHA", "NOPRVYR_P2", "RG000080Y");
            SyncConfig sc = Config();
            sc.FillYears(SyncEnv.YearList);
            Assert.True(sc.SWeb && sc.IsSync && !sc.SWifi);
            Assert.Equal(c.SyncId, sc.SyncID);
            Assert.Equal(new[] { "24", "23" }, sc.Years.Select(y => y._yearNo));
            Assert.Equal(new DateTime(2025, 3, 31), sc.CurrentYearObj._fEndDate);
            CompanySetup cs = new CompanySetup(SyncEnv.Yr);
            cs.LoadSetup(new DbHandler(env.Cmp), env.Exe, false);
            Assert.True(cs._GE000133 && cs.SQLite && !cs.ANDROIDIOS && !cs._GE000132);
            Assert.Equal("A", cs._CLSTKMETH);
            Assert.Equal(2, cs._NOPRVYR_P);
            Assert.Equal("Y", cs._RG000080);
        }

        // The company handler registers, verifies and registers years on the sync service.
        [Fact]
        public void RegisterCompany_Handlers()
        {
            // The sync address from the URL look-up service that GETURLTEST.txt points at.
            File.Delete("MSYNCTEST.txt");
            File.WriteAllText("GETURLTEST.txt", env.Srv.Url);
            string msg = "";
            try { Assert.True(GlobalClass.CheckSyncURI(ref msg)); }
            finally { File.Delete("GETURLTEST.txt"); }
            Assert.Equal(env.Srv.Url, GlobalClass.SYNC_URL);
            CompanyHandler ch = new CompanyHandler();
            DataTable reg = ch.RegisterSync(new Company { NodeId = SyncEnv.Node, CompanyGuid = "G1", CompanyName = "Shree Traders", CompanyLangId = "02" });
            string display = reg.Rows[0]["field01"].ToString(), sync = reg.Rows[0]["field03"].ToString();
            Assert.Equal(10, display.Length);
            Assert.Equal(32, sync.Length);
            Assert.True(ch.VerifysyncRegistration(new VerifyCompany { NodeId = SyncEnv.Node, SyncId = sync }));
            Assert.False(ch.VerifysyncRegistration(new VerifyCompany { NodeId = "OTHER", SyncId = sync }));
            Assert.True(ch.RegisterSyncYears(new RegisterYear { SyncId = sync, NodeId = SyncEnv.Node, Year = 24, StartDate = "2024-04-01", EndDate = "2025-03-31" }));
            Assert.True(ch.DeleteSyncYears(sync));
            Assert.Empty(env.Srv.Companies.Single().Years);
        }

        // OK on the advance setup writes Msync.config, adds the MOB/ order series to RKACCT92 and sets the apps.
        [Fact]
        public void RegisterCompany_AdvanceSetupSaves()
        {
            env.SeedSoftware();
            SyncCompany c = env.SeedCompany();
            SyncEnv.Sql(env.YrDir, "CREATE TABLE RKACCT92 (FIELD01 C(2), FIELD02 C(10), FIELD04 C(2), T92F05 C(2), T92F06 C(1), T92F07 C(1), T92F09 N(3,0), T92F10 N(3,0), T92F11 N(3,0))");
            var f = new frmAdvanceSetup(env.Cmp, "Shree Traders", "", "GUID-0001", "02", SyncEnv.Yr, SyncEnv.YearList, true, true, false);
            Ui.Drive(() => f.ShowDialog(), Ui.On<frmAdvanceSetup>(x =>
            {
                Ui.Field<CheckBox>(x, "chkSalesman").Checked = true;
                Ui.Click(x, "btnOk");
            }));
            SyncConfig sc = Config();
            Assert.True(sc.IsSync && sc.IsSalesAppRights && !sc.IsConsumerAppRights);
            Assert.Equal(c.DisplayId, sc.SyncDisplayID);
            Assert.Equal("OS", c.AppType);
            DataTable t92 = SyncEnv.Query(env.YrDir, "SELECT * FROM RKACCT92");
            Assert.Equal("OS", t92.Rows.Cast<DataRow>().Single()["FIELD01"].ToString().Trim());
            Assert.Equal("MOB/", t92.Rows[0]["FIELD02"].ToString().Trim());
        }

        // A new company name goes to Msync.config and to the service; years are registered again.
        [Fact]
        public void ChangeCompanyName_AndRegisterYear()
        {
            env.SeedSoftware();
            SyncCompany c = env.SeedCompany("Old Name");
            msyncMain m = new msyncMain(env.Exe);
            m.ChangeCompanyName(env.Cmp, "New Name", "02", "Wholesale");
            Assert.Equal("New Name", Config().CompanyName);
            Assert.Equal("New Name", c.CompanyName);
            Assert.Equal("Wholesale", c.Description);
            m.RegisterYear(env.Cmp, SyncEnv.Yr, SyncEnv.YearList);
            Assert.Null(m.shWeb);
            Assert.Equal(new[] { 23, 24 }, c.Years.Keys);
            Assert.Equal("2024-04-01", c.Years[24].Item1);
        }

        // The owner app rights are sent, the approved users kept in OwnerUser.mir and a full request queued.
        [Fact]
        public void WebRights_SavesRightsAndQueuesFullRequest()
        {
            env.SeedSoftware();
            env.SeedCompany();
            env.Srv.AddUser(new AppUser { App = "O", NodeId = SyncEnv.Node, FIELD09 = "PHONE1", FIELD04 = "Ravi", FIELD03 = "9876543210", STATUS = "A", RRIGHTS = "LR" });
            msyncMain m = new msyncMain(env.Exe);
            Ui.Drive(() => m.WebRights(env.Cmp, SyncEnv.Yr, SyncEnv.YearList),
                Ui.On<frmUserRights>(x =>
                {
                    ((DataTable)Ui.Field<DataGridView>(x, "dgvUsers").DataSource).Rows[0]["FullRequest"] = 1;
                    Ui.Click(x, "btnFullDataRequest");
                }),
                Ui.Answer("OK"));
            Assert.Equal("LR", (string)env.Srv.RightsCalls.Single()["UserRights"]);
            Assert.Equal("PHONE1", m.dtOwnerUse.Rows.Cast<DataRow>().Single()["FIELD09"].ToString());
            DataRow r02 = SyncEnv.Query(env.YrDir, "SELECT * FROM RKANDR02").Rows.Cast<DataRow>().Single();
            Assert.Equal("FULL", r02["R02F02"].ToString().Trim());
            Assert.Equal("P", r02["R02F08"].ToString());
            DataRow r04 = SyncEnv.Query(env.YrDir, "SELECT * FROM RKANDR04").Rows.Cast<DataRow>().Single();
            Assert.Equal(r02["R02F11"].ToString(), r04["R04F01"].ToString());
            Assert.Equal("PHONE1", r04["R04F02"].ToString().Trim());
        }

        // The status window and the QR code of the display id.
        [Fact]
        public void StatusAndQrCode()
        {
            string status = "";
            Ui.Drive(() => new frmStatus(new msyncMain(env.Exe), false).ShowDialog(),
                Ui.On<frmStatus>(x => { status = Ui.Field<Label>(x, "lblStatus").Text; x.Close(); }));
            Assert.Contains("Web Sync   : Not Started", status);
            System.Drawing.Image img = null;
            Ui.Drive(() => new frmQrCode("MS12345678", "Sync Display ID : MS12345678").ShowDialog(),
                Ui.On<frmQrCode>(x => { img = Ui.Field<PictureBox>(x, "picQr").Image; x.Close(); }));
            System.Drawing.Bitmap b = (System.Drawing.Bitmap)img;
            Assert.True(b.Width >= 200);
            Assert.Equal(System.Drawing.Color.Black.ToArgb(), b.GetPixel(45, 45).ToArgb());
        }

        // An active app user of the company, and the last error.
        [Theory]
        [InlineData("A", true)]
        [InlineData("P", false)]
        public void IsAnyActiveUser_ReadsActiveNodes(string status, bool active)
        {
            SyncCompany c = env.SeedCompany();
            env.Srv.AddUser(new AppUser { App = "S", NodeId = SyncEnv.Node, FIELD09 = "PHONE2", STATUS = status });
            string msg = "";
            GlobalClass.CheckSyncURI(ref msg);
            msyncMain m = new msyncMain(env.Exe);
            m.CheckActiveNodeExists(new VerifyCompany { NodeId = SyncEnv.Node, SyncId = c.SyncId }, env.Cmp);
            Assert.Equal(active, m.IsActiveNodeExist);
            m.CheckActiveNodeExists(new VerifyCompany { NodeId = SyncEnv.Node, SyncId = "UNKNOWN" }, env.Cmp);
            Assert.False(m.IsActiveNodeExist);
            Assert.Contains("Company not registered.", MR.GetLastError());
            m.WebRights(Path.Combine(env.Root, "NOCMP"), SyncEnv.Yr, SyncEnv.YearList);
            Assert.Equal("Company path not found (" + Path.Combine(env.Root, "NOCMP") + ")!", MR.GetLastError());
        }
    }
}
