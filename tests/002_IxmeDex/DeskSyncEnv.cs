using System;
using System.IO;
using System.Windows.Forms;
using Enterprise.Tests.GarveRen;
using IxmeDex.Classes;

namespace Enterprise.Tests.IxmeDex
{
    /// <summary>
    /// The desktop sync server stand-in on a free loopback port, a working folder whose DSYNCTEST.txt
    /// and GETURLTEST.txt point at it, and sdata\Dsync.config beside the test host (the program's
    /// folder). Each node's Dsync.config is kept here, so one process can act as either node.
    /// </summary>
    public class DeskSyncEnv : IDisposable
    {
        public const string Guid = "5F0C2D9A41B34E7C9D1E2F3A4B5C6D7E";
        public const string YearList = "25~Y~2025-04-01~C~2026-03-31";
        public readonly global::DSyncServer.SyncServer Server = new global::DSyncServer.SyncServer().Start();
        public readonly string Work = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ds" + System.Guid.NewGuid().ToString("N"))).FullName;
        public readonly string SData = Path.Combine(Application.StartupPath, "sdata");
        public string Config { get { return Path.Combine(SData, "Dsync.config"); } }
        readonly string oldDir = Environment.CurrentDirectory;
        readonly bool madeSData;
        readonly byte[] oldConfig;

        public DeskSyncEnv()
        {
            madeSData = !Directory.Exists(SData);
            Directory.CreateDirectory(SData);
            if (File.Exists(Config))
            {
                oldConfig = File.ReadAllBytes(Config);
                File.Delete(Config);
            }
            File.WriteAllText(Path.Combine(Work, "DSYNCTEST.txt"), Server.Url);
            File.WriteAllText(Path.Combine(Work, "GETURLTEST.txt"), Server.Url);
            Environment.CurrentDirectory = Work;
            GlobalClass.SYNC_URL = "";
            GlobalClass.LastError = "";
        }

        /// <summary>Registers a node and returns its Dsync.config, leaving none behind.</summary>
        public byte[] RegisterNode(string custID)
        {
            if (File.Exists(Config)) File.Delete(Config);
            if (global::IxmeDex.MR.RegisterNode(custID) != 1) throw new InvalidOperationException(GlobalClass.LastError);
            return Take();
        }

        public byte[] Take()
        {
            byte[] b = File.ReadAllBytes(Config);
            File.Delete(Config);
            return b;
        }

        public void Use(byte[] config)
        {
            File.WriteAllBytes(Config, config);
        }

        /// <summary>A company folder (year 25) with the packet engine's tables and the queue of
        /// entries to send, SOLMEZAE.</summary>
        public static GarveRenCompany Company(string name, bool withData)
        {
            GarveRenCompany c = new GarveRenCompany(name, withData);
            GarveRenCompany.Exec(c.Year, "CREATE TABLE SOLMEZAE.DBF (FIELD01 C(1), FIELD02 C(10), FIELD03 C(1), FIELD04 C(20), FIELD05 C(1), FIELD06 C(1), FIELD07 C(10), FIELD08 C(10), FIELD09 C(1), FIELD10 T, FIELD11 C(10), FIELD12 C(32), FIELD13 C(10), FIELD14 C(2), FIELD15 C(10))");
            return c;
        }

        /// <summary>Queues an entry for the sync the way the program does.</summary>
        public static void Queue(GarveRenCompany c, string entryType, string action, string code, string syncType, string vouType, int second, string guid = "")
        {
            GarveRenCompany.Exec(c.Year, string.Format("INSERT INTO SOLMEZAE (FIELD01, FIELD02, FIELD03, FIELD04, FIELD05, FIELD06, FIELD07, FIELD09, FIELD10, FIELD12, FIELD14) VALUES ('S', '{0}', '{1}', '{2}', 'A', '{3}', 'U0000001', 'P', {{^2025-05-02 10:00:{4:00}}}, '{6}', '{5}')",
                entryType, action, code, syncType, second, vouType, guid));
        }

        public static void WaitFor(Func<bool> done, string what)
        {
            DateTime until = DateTime.Now.AddSeconds(60);
            Exception read = null;
            // the sync rewrites the company's tables while this polls them: a table caught half written reads as not yet done
            Func<bool> ready = () => { try { return done(); } catch (System.Data.OleDb.OleDbException e) { read = e; return false; } };
            while (!ready())
            {
                if (DateTime.Now > until) throw new TimeoutException(what + "; last error: " + GlobalClass.LastError, read);
                Application.DoEvents();
                System.Threading.Thread.Sleep(200);
            }
        }

        public void Dispose()
        {
            global::IxmeDex.MR.StopSync();
            // a notice still on its way to this thread is dropped, and each one shown is closed before other
            // tests show forms
            typeof(global::IxmeDex.Tray.FrmNotification).GetField("UiContext", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                .SetValue(null, new DropPosts());
            DateTime settled = DateTime.Now.AddSeconds(1);
            while (DateTime.Now < settled) { Application.DoEvents(); System.Threading.Thread.Sleep(50); }
            Func<Form[]> notices = () => System.Linq.Enumerable.ToArray(System.Linq.Enumerable.OfType<global::IxmeDex.Tray.FrmNotification>(Application.OpenForms));
            foreach (Form f in notices())
                try { f.BeginInvoke((Action)f.Close); } catch (InvalidOperationException) { }
            WaitFor(() => notices().Length == 0, "notices closed");
            Environment.CurrentDirectory = oldDir;
            Server.Dispose();
            GlobalClass.SYNC_URL = "";
            if (File.Exists(Config)) File.Delete(Config);
            if (oldConfig != null) File.WriteAllBytes(Config, oldConfig);
            if (madeSData) Directory.Delete(SData, true);
            try { Directory.Delete(Work, true); } catch (IOException) { }
        }

        class DropPosts : System.Threading.SynchronizationContext
        {
            public override void Post(System.Threading.SendOrPostCallback d, object state) { }
        }
    }
}
