using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using MInstall.Handler;
using MInstall.MWizard;
using Xunit;

namespace Enterprise.Tests.MInstall
{
    [CollectionDefinition("MInstall", DisableParallelization = true)]
    public class MInstallCollection : ICollectionFixture<SetupFixture> { }

    // A temporary working directory whose GETURLTEST.txt points the setup at the server stand-in on a
    // free loopback port (URL look-up, the subscription DLL, the refusing AMC check, demo companies:
    // it holds Gujarat__Trading only).
    public class SetupFixture : IDisposable
    {
        public readonly string Work = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "mi" + Guid.NewGuid().ToString("N"))).FullName;
        readonly string oldDir = Environment.CurrentDirectory;
        public readonly global::SubServer.SubServer Server;

        public SetupFixture()
        {
            string served = Path.Combine(Work, "AxMRDLLSUB.dll");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AxMRDLLSUB.dll"), served);
            string company = Directory.CreateDirectory(Path.Combine(Work, "company", "CMP9999")).FullName;
            File.WriteAllText(Path.Combine(company, "company.txt"), "demo");
            Directory.CreateDirectory(Path.Combine(Work, "demo"));
            ZipFile.CreateFromDirectory(Path.Combine(Work, "company"), Path.Combine(Work, "demo", "Gujarat__Trading.zip"), CompressionLevel.Fastest, false);
            Server = new global::SubServer.SubServer(served) { DemoFolder = Path.Combine(Work, "demo") };
            Server.Start();
            File.WriteAllText(Path.Combine(Work, "GETURLTEST.txt"), Server.BaseURL);
            Environment.CurrentDirectory = Work;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = oldDir;
            Server.Stop();
            Directory.Delete(Work, true);
        }
    }

    [Collection("MInstall")]
    [OnTestThread]
    public class MInstallTests : IDisposable
    {
        readonly string tmp, target;

        // a fresh payload folder and target folder for each test, the payload unpacked and read
        public MInstallTests(SetupFixture fx)
        {
            string run = Directory.CreateDirectory(Path.Combine(fx.Work, Guid.NewGuid().ToString("N"))).FullName;
            tmp = Directory.CreateDirectory(Path.Combine(run, "tmp")).FullName;
            target = Path.Combine(run, "target");
            MInstallDataHolder.tmp_path = tmp;
            MInstallDataHolder.sys_path = Directory.CreateDirectory(Path.Combine(run, "sys")).FullName;
            MInstallDataHolder.cf_path = Directory.CreateDirectory(Path.Combine(run, "cf")).FullName;
            MInstallDataHolder.Rinstall = false;
            MInstallDataHolder.Exit = false;
            MInstallDataHolder.old_copy = MInstallDataHolder.old_inst = MInstallDataHolder.server_name = "";
        }

        public void Dispose()
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().ToArray()) f.Dispose();
        }

        static void Pump(Func<bool> done)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (!done() && sw.Elapsed < TimeSpan.FromSeconds(30))
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        // the wizard as loaded (payload unpacked, install.ini read) and its folder page set to the target
        frminstall Wizard()
        {
            frminstall frm = new frminstall();
            frm.Show();
            frm.wzS31.txtfolder.Text = target;
            MInstallDataHolder.selected_path = target + Path.DirectorySeparatorChar;
            return frm;
        }

        static void Install(frminstall frm)
        {
            InstallHandler.BeforeInstall(frm);
            Task t = Task.Run(() => InstallHandler.Install(frm));
            Pump(() => t.IsCompleted);
            t.Wait();
        }

        [Fact]
        public void Wizard_WalksItsPagesAndInstallsTheNewCopyWithTheDemoCompany()
        {
            frminstall frm = new frminstall();
            frm.Show();
            Assert.Equal(1, MInstallDataHolder.cur_wiz);
            Assert.Equal(MInstallDataHolder.w1_heading, frm.wzS11.lblheading.Text);
            frm.btnnext.PerformClick();
            frm.btnnext.PerformClick();
            Assert.Equal(2, MInstallDataHolder.cur_wiz); // the licence must be accepted
            frm.wzS21.chkagree.Checked = true;
            frm.btnnext.PerformClick();
            frm.wzS31.txtfolder.Text = target;
            frm.btnnext.PerformClick();
            Assert.Equal(4, MInstallDataHolder.cur_wiz);
            frm.btnnext.PerformClick();
            Assert.Equal(6, MInstallDataHolder.cur_wiz);
            frm.btnprevious.PerformClick();   // back from the demo company to the installation type
            Assert.Equal(4, MInstallDataHolder.cur_wiz);
            frm.btnnext.PerformClick();
            frm.btnnext.PerformClick();
            Assert.Equal(5, MInstallDataHolder.cur_wiz);
            Pump(() => MInstallDataHolder.Exit);

            Assert.True(MInstallDataHolder.Exit);
            foreach (string f in new[] { "accounts.exe", "readme.txt", "settings.dat", "sdata/readme.txt", "help/index.txt", "CMP9999/company.txt", "sdata/INSTINFO.MIR" })
                Assert.True(File.Exists(Path.Combine(target, f)), f);
            Assert.Equal(frm.wzS51.pbar.Maximum, frm.wzS51.pbar.Value);
            Assert.Equal("&Finish", frm.btnnext.Text);
        }

        [Fact]
        public void ExtractResources_ReadConfiguration_FillTheWizardsSettings()
        {
            RegistrationHandler.ExtractResources();
            RegistrationHandler.ReadConfiguration();

            Assert.Equal(new[] { "SD", "ME" }, MInstallDataHolder.w4_copy.Select(c => c.Code));
            Assert.Equal(new[] { "AC", "MU", "AD" }, MInstallDataHolder.w4_inst.Select(c => c.Code));
            Assert.Equal("Multi user (LAN)", MInstallDataHolder.w4_inst[1].Name);
            Assert.Equal(4, MInstallDataHolder.w6_state.Length);
            Assert.Equal(new[] { "data.zip" }, MInstallDataHolder.zip);
            Assert.Equal(new[] { "accounts.exe", "readme.txt,ignoreversion", "settings.dat,ignorifreinstall" }, MInstallDataHolder.other);
            Assert.Empty(MInstallDataHolder.regsvr);
            Assert.Equal("sdata", MInstallDataHolder.rdir);
            Assert.Equal("accounts.exe", MInstallDataHolder.rexe);
            Assert.True(File.Exists(Path.Combine(tmp, "mfontsetup9030.exe")));
            Assert.True(File.Exists(Path.Combine(tmp, "accounts.exe")));
            Assert.False(File.Exists(Path.Combine(tmp, "rc.zip")));
            Assert.False(File.Exists(Path.Combine(tmp, "install.ini")));
        }

        // the old install's copy, type and server from its legacy info and settings files; an older
        // program (the same build) may be updated, a newer one (the framework's own, 4.x) may not
        [Theory]
        [InlineData(true, true)]
        [InlineData(false, false)]
        public void CheckReinstall_ReadsTheOldInstall_CheckVersion_RefusesANewerOne(bool sameBuild, bool allowed)
        {
            RegistrationHandler.ExtractResources();
            RegistrationHandler.ReadConfiguration();
            string tpath = target + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(Path.Combine(target, "sdata"));
            File.Copy(sameBuild ? Path.Combine(tmp, "accounts.exe") : typeof(object).Assembly.Location, Path.Combine(target, "accounts.exe"));
            File.WriteAllText(Path.Combine(target, "instinfo.txt"), "_InstCopyTypeME\r\n_InstallTypeMU\r\n");
            File.WriteAllText(Path.Combine(target, "settings.dat"), "SW00A012" + "SERVER1".PadRight(25));

            Assert.True(InstallHandler.CheckReinstall(tpath));
            Assert.Equal("ME", MInstallDataHolder.old_copy);
            Assert.Equal("MU", MInstallDataHolder.old_inst);
            Assert.Equal("SERVER1", MInstallDataHolder.server_name);
            Assert.Equal(allowed, InstallHandler.CheckVersion(tpath, tmp));
            Assert.False(InstallHandler.CheckReinstall(Path.Combine(tmp, "none") + Path.DirectorySeparatorChar));
        }

        // a reinstall leaves the files marked ignorifreinstall and fetches no demo company; a new
        // install fetches the one chosen, or goes on without it when the server has none
        [Theory]
        [InlineData(false, "Gujarat", true)]
        [InlineData(false, "Delhi", false)]
        [InlineData(true, "Gujarat", false)]
        public void Install_CopiesAndExtracts_DemoCompanyOnlyOnNewInstall(bool reinstall, string state, bool demo)
        {
            frminstall frm = Wizard();
            MInstallDataHolder.Rinstall = reinstall;
            frm.wzS61.cmbState.SelectedItem = state;

            Install(frm);

            Assert.True(File.Exists(Path.Combine(target, "accounts.exe")));
            Assert.True(File.Exists(Path.Combine(target, "help", "index.txt")));
            Assert.Equal(!reinstall, File.Exists(Path.Combine(target, "settings.dat")));
            Assert.Equal(demo, File.Exists(Path.Combine(target, "CMP9999", "company.txt")));
        }

        // a reinstall over the old program puts the archive's new files in place of the old ones
        [Fact]
        public void Install_OverAnOldInstall_ReplacesItsFiles()
        {
            frminstall frm = Wizard();
            MInstallDataHolder.Rinstall = true;
            Directory.CreateDirectory(Path.Combine(target, "help"));
            File.WriteAllText(Path.Combine(target, "help", "index.txt"), "old");

            Install(frm);

            Assert.NotEqual("old", File.ReadAllText(Path.Combine(target, "help", "index.txt")));
        }

        // INSTINFO.MIR holds what the next setup reads back; the shortcuts can't be made here (no
        // WScript.Shell), which AfterInstall passes over
        [Theory]
        [InlineData("AD", false, "SRV", "SD", "AC", "")]
        [InlineData("MU", true, "SRV", "SD", "MU", "SRV")]
        [InlineData("AC", false, "", "SD", "AC", "")]
        public void AfterInstall_WritesInstInfoThatCheckReinstallReads(string inst, bool server, string svr, string copy, string oldInst, string oldSvr)
        {
            frminstall frm = Wizard();
            frm.wzS41.cmbtype.SelectedValue = inst;
            frm.wzS41.chkserver.Checked = server;
            frm.wzS41.txtsvr.Text = svr;
            Install(frm);
            InstallHandler.AfterInstall(frm);

            Assert.True(InstallHandler.CheckReinstall(MInstallDataHolder.selected_path));
            Assert.Equal(copy, MInstallDataHolder.old_copy);
            Assert.Equal(oldInst, MInstallDataHolder.old_inst);
            Assert.Equal(oldSvr, MInstallDataHolder.server_name);
        }

        [Fact]
        public void ShortcutOnly_WritesNoInstInfo_AndGoesToTheShortcut()
        {
            frminstall frm = Wizard();
            frm.wzS31.chkshortcut.Checked = true;
            frm.wzS41.cmbcopy.SelectedValue = "ME";
            Directory.CreateDirectory(Path.Combine(target, "sdata"));
            InstallHandler.BeforeInstall(frm);
            InstallHandler.AfterInstall(frm);
            Assert.False(File.Exists(Path.Combine(target, "sdata", "INSTINFO.MIR")));

            Assert.ThrowsAny<Exception>(() => InstallHandler.Shortcut(frm)); // no WScript.Shell here
            Assert.Equal("miracleexcise.exe", MInstallDataHolder.rexe);
            Assert.False(MInstallDataHolder.Exit);
        }

        // the AMC is refused: by the server when the install holds a licence file (the subscription DLL
        // is fetched and asked), at once when it holds none
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void AmcExpired_IsRefused(bool licenceFile)
        {
            RegistrationHandler.ExtractResources();
            RegistrationHandler.ReadConfiguration();
            MInstallDataHolder.selected_path = target + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(Path.Combine(target, "sdata"));
            if (licenceFile)
            {
                MethodInfo setDongle = typeof(RegistrationHandler).GetMethod("MR_GetSetDongleInfo", BindingFlags.NonPublic | BindingFlags.Static);
                setDongle.Invoke(null, new object[] { Path.Combine(target, "sdata", "rkldata.dbf"), "S", "_CUSTID=101@@~@@_EXEDT=20260101@@~@@_EXPDT=20991231" });
            }
            string subType = "";

            Assert.True(RegistrationHandler.AmcExpired(ref subType));
            Assert.Equal(licenceFile, File.Exists(Path.Combine(tmp, "AxMRDLLSUB.dll")));
            Assert.Equal(licenceFile ? "W" : "", subType);
        }

        // the message is split on @#@ into heading, body and bottom text; the button pressed comes back
        [Theory]
        [InlineData("Heading@#@Body@#@Bottom", "Heading", "Body", "Bottom")]
        [InlineData("Heading@#@Body", "Heading", "Body", "")]
        [InlineData("Body", "", "Body", "")]
        public void ShowMessage_ShowsFrmMsgAndReturnsTheButton(string msg, string heading, string body, string bottom)
        {
            string[] shown = null;
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                FrmMsg f = Application.OpenForms.OfType<FrmMsg>().FirstOrDefault();
                if (f == null || !f.Visible) return;
                timer.Stop();
                shown = f.Controls.OfType<Label>().Select(l => l.Text).ToArray();
                f.Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<Button>().Single(b => b.DialogResult == DialogResult.No).PerformClick();
            };
            timer.Start();

            Assert.Equal(DialogResult.No, InstallHandler.ShowMessage(msg, MessageBoxButtons.YesNo, MessageBoxIcon.Question, System.Drawing.Color.Red));
            Assert.Equal(new[] { heading, body, bottom }, shown);
        }
    }
}
