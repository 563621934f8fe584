using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using TdUpdateServer;
using Xunit;
using Ui = Enterprise.Tests.LorbeDor.Ui;
using MR = TalraVex.MR;
using MRWeb = TalraVex.MRWeb;

namespace Enterprise.Tests.TalraVex
{
    [CollectionDefinition("TalraVex", DisableParallelization = true)]
    public class TalraVexCollection { }

    // Against the Telegram.Td stand-in and the update server stand-in (on a free loopback port, named by
    // TGUPDATETEST.txt in a temporary working directory). The code keeps its files beside the program
    // (Application.StartupPath, the test host's folder here): what the tests put there is removed after.
    [Collection("TalraVex")]
    public class TelegramTests : IDisposable
    {
        const string Mobile = "9876543210";
        static readonly string App = Application.StartupPath;
        static readonly string[] Natives = { "zlib1.dll", "libssl-1_1.dll", "libcrypto-1_1.dll" };
        readonly bool hadTdDll = File.Exists(Path.Combine(App, "Telegram.Td.dll"));
        readonly string work = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "tg" + Guid.NewGuid().ToString("N"))).FullName;
        readonly string oldDir = Environment.CurrentDirectory;
        readonly string user = "u" + Guid.NewGuid().ToString("N");
        readonly UpdateServer server = new UpdateServer().Start();

        public TelegramTests()
        {
            foreach (string f in Natives) File.Delete(Path.Combine(App, f));
            File.WriteAllText(Path.Combine(work, "TGUPDATETEST.txt"), server.Url);
            Environment.CurrentDirectory = work;
        }

        public void Dispose()
        {
            MR.Logout();
            MRWeb.Logout(user);
            Environment.CurrentDirectory = oldDir;
            server.Dispose();
            foreach (string f in Natives.Concat(hadTdDll ? new string[0] : new[] { "Telegram.Td.dll" })) File.Delete(Path.Combine(App, f));
            foreach (string d in new[] { Path.Combine(App, "MReport"), Path.Combine(App, "td_miracle"), Path.Combine(App, user), work })
                if (Directory.Exists(d)) Directory.Delete(d, true);
        }

        // Types the code the stand-in wrote into its database folder into the code dialog.
        static int DesktopLogin()
        {
            int result = 0;
            Ui.Drive(() => result = MR.Login(Mobile, 1), new Ui.Step
            {
                Name = "Telegram Login",
                Match = f => f.Text == "Telegram Login",
                Act = f =>
                {
                    f.Controls.OfType<TextBox>().First().Text = File.ReadAllText(Path.Combine(App, "td_miracle", "login_code.txt"));
                    f.Controls.OfType<Button>().First(b => b.DialogResult == DialogResult.OK).PerformClick();
                }
            });
            return result;
        }

        static string Outbox(string database, string name)
        {
            return File.ReadAllText(Directory.GetFiles(Path.Combine(database, "outbox"), "*" + name).Single());
        }

        [Fact]
        public void DesktopLogin_DownloadsUnpacksAndLogsIn()
        {
            Assert.Equal(1, DesktopLogin());
            Assert.True(File.Exists(Path.Combine(App, "MReport", "TELEGRAM.zip")));
            Assert.All(Natives, f => Assert.True(File.Exists(Path.Combine(App, f))));
            Assert.Equal("91" + Mobile, File.ReadAllText(Path.Combine(App, "td_miracle", "session.txt")));
            Assert.Equal(1, MR.IsConnected());
        }

        [Fact]
        public void DesktopLogin_StopsWhenTheDownloadFailsItsSha1Check()
        {
            server.DamageDownload = true;
            Assert.Equal(0, MR.Login(Mobile, 1));
            Assert.Contains("zlib1.dll", MR.GetLastError());
            Assert.False(File.Exists(Path.Combine(App, "MReport", "TELEGRAM.zip")));
            Assert.False(File.Exists(Path.Combine(App, "zlib1.dll")));
            Assert.False(Directory.Exists(Path.Combine(App, "td_miracle")));
        }

        [Fact]
        public void DesktopSend_TextAndFile()
        {
            DesktopLogin();
            Assert.Equal(1, MR.SendTG(1, "91234 56780", "Invoice INV-7 is due", Mobile, 1));
            string doc = Path.Combine(work, "INV-7.txt");
            File.WriteAllText(doc, "bill INV-7");
            Assert.Equal(1, MR.SendTG(2, "9123456780", doc, Mobile, 1));
            string db = Path.Combine(App, "td_miracle");
            Assert.Equal("Invoice INV-7 is due", Outbox(db, "-919123456780.txt"));
            Assert.Equal("bill INV-7", Outbox(db, "-919123456780-INV-7.txt"));
        }

        [Theory]
        [InlineData(1, "12345", "text", "Mobile number 12345 is not registered in Telegram.")]
        [InlineData(2, "9123456780", "missing.pdf", "File not found: missing.pdf")]
        public void DesktopSend_ReportsWhatFailed(int msgType, string to, string msg, string error)
        {
            DesktopLogin();
            Assert.Equal(0, MR.SendTG(msgType, to, msg, Mobile, 1));
            Assert.EndsWith(Environment.NewLine + error, MR.GetLastError());
        }

        [Fact]
        public void DesktopStatusLogoutAndReset()
        {
            DesktopLogin();
            MR.Logout();
            Assert.Equal(0, MR.IsConnected());
            Assert.Equal(0, MR.SendTG(1, "9123456780", "hello", Mobile, 1));
            Assert.Contains("Please first login in telegram.", MR.GetLastError());
            Assert.Equal(1, MR.ResetSession(1));
            Assert.False(Directory.Exists(Path.Combine(App, "td_miracle")));
        }

        static void InstallTdLib()
        {
            using (ZipArchive zip = ZipFile.OpenRead(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TELEGRAM.zip")))
                foreach (ZipArchiveEntry e in zip.Entries.Where(e => Natives.Contains(e.Name)))
                    e.ExtractToFile(Path.Combine(App, e.Name), true);
        }

        string WebLogin()
        {
            InstallTdLib();
            Assert.Equal("2", MRWeb.Login(Mobile, user));
            return MRWeb.Authenticate(File.ReadAllText(Path.Combine(App, user, "td_miracle", "login_code.txt")), user);
        }

        [Fact]
        public void WebLogin_WithCode()
        {
            InstallTdLib();
            Assert.Equal("2", MRWeb.Login(Mobile, user));
            Assert.Equal("0", MRWeb.IsConnected(user));
            Assert.Equal("PHONE_CODE_INVALID", MRWeb.Authenticate("0", user));
            Assert.Equal("1", MRWeb.Authenticate(File.ReadAllText(Path.Combine(App, user, "td_miracle", "login_code.txt")), user));
            Assert.Equal("1", MRWeb.IsConnected(user));
            Assert.Equal("1", MRWeb.Login(Mobile, user));
        }

        [Fact]
        public void WebSendLogoutAndReset()
        {
            Assert.Equal("1", WebLogin());
            Assert.Equal("1", MRWeb.SendTG(1, "9123456780", "Receipt R-3 for Rs 500", user));
            Assert.Equal("Receipt R-3 for Rs 500", Outbox(Path.Combine(App, user, "td_miracle"), "-919123456780.txt"));
            Assert.Equal("1", MRWeb.Logout(user));
            Assert.Equal("Please first login in telegram.", MRWeb.SendTG(1, "9123456780", "again", user));
            Assert.Equal("2", MRWeb.Login(Mobile, user));
            Assert.Equal("1", MRWeb.ResetSession(user));
            Assert.False(Directory.Exists(Path.Combine(App, user)));
        }
    }
}
