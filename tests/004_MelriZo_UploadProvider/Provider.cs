using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using UploadProvider;

namespace Enterprise.Tests.MelriZoUploadProvider
{
    // The upload provider stand-in on a free loopback port, and the working directory moved to a
    // folder holding SYDERIOTEST.TXT and GSTN_PUBLICKEY.TXT (the settings the clients read), with a
    // company folder and its year folder.
    public sealed class Provider : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "upl" + Guid.NewGuid().ToString("N"));
        public readonly string Work, Co, Yr;
        public readonly UploadProviderServer Server = new UploadProviderServer { Log = TextWriter.Null };
        readonly string oldCwd = Directory.GetCurrentDirectory();
        static readonly Assembly MelriZo = typeof(global::MelriZo.GlobalClass).Assembly;

        public Provider()
        {
            Work = Directory.CreateDirectory(Path.Combine(Dir, "work")).FullName;
            Co = Directory.CreateDirectory(Path.Combine(Dir, "my-co")).FullName;   // a company folder's name may hold a '-'
            Yr = Directory.CreateDirectory(Path.Combine(Co, "YR24")).FullName;
            Server.Start();
            Server.WriteSettings(Work);
            Directory.SetCurrentDirectory(Work);
            // the taxpayer API's session is kept for the run: each test signs in anew
            MelriZo.GetType("MelriZo.Class.SYDERIO_GSP_WebResponse").GetField("AuthToken").SetValue(null, null);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(oldCwd);
            Server.Dispose();
            try { Directory.Delete(Dir, true); } catch { }
        }

        public static void Sql(string folder, params string[] commands)
        {
            using (OleDbConnection c = new OleDbConnection("Provider=vfpoledb;Data Source=" + folder))
            {
                c.Open();
                foreach (string s in commands) new OleDbCommand(s, c).ExecuteNonQuery();
            }
        }

        public static DataTable Query(string folder, string sql)
        {
            DataTable t = new DataTable();
            using (OleDbConnection c = new OleDbConnection("Provider=vfpoledb;Data Source=" + folder))
                new OleDbDataAdapter(sql, c).Fill(t);
            return t;
        }

        // The handlers and their parameter classes are internal to the DLL.
        public static object New(string type, params object[] args)
        {
            return Activator.CreateInstance(MelriZo.GetType(type, true), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);
        }

        public static object Params(string type, object values)
        {
            object p = New(type);
            foreach (PropertyInfo v in values.GetType().GetProperties())
                p.GetType().GetProperty(v.Name).SetValue(p, v.GetValue(values));
            return p;
        }

        public static object Call(object target, string method, params object[] args)
        {
            try
            {
                return target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Single(m => m.Name == method && m.GetParameters().Length == args.Length).Invoke(target, args);
            }
            catch (TargetInvocationException ex) { throw ex.InnerException; }
        }

        public static IEnumerable<Control> All(Control c)
        {
            foreach (Control x in c.Controls)
            {
                yield return x;
                foreach (Control y in All(x)) yield return y;
            }
        }

        public static DataTable Grid(Form f)
        {
            return (DataTable)All(f).OfType<DataGridView>().First().DataSource;
        }

        public static void Click(Form f, string text)
        {
            All(f).OfType<Button>().First(b => b.Text.StartsWith(text)).PerformClick();
        }

        // Runs show; each window that opens meanwhile is handed to look (on the UI loop) and then
        // closed. Returns the windows' type names in the order they opened.
        public static List<string> Windows(Action show, Action<Form> look = null)
        {
            List<Form> seen = new List<Form>();
            Timer t = new Timer { Interval = 100 };
            t.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (!f.Visible || seen.Contains(f)) continue;
                    seen.Add(f);
                    f.BeginInvoke((Action)(() =>
                    {
                        try { if (look != null) look(f); }
                        finally { if (!f.IsDisposed && f.Visible) f.Close(); }
                    }));
                }
            };
            t.Start();
            try { show(); }
            finally { t.Stop(); t.Dispose(); }
            return seen.Select(f => f.GetType().Name).ToList();
        }
    }
}
