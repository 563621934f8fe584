using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using AxMRDLLST91.MApp;
using ElbeTor;
using ElbeTor.Syncfrms;
using LorbeDor;
using Xunit;

namespace Enterprise.Tests.ElbeTor
{
    // The tray menu opens its window on a thread of its own: these run alone, not beside other
    // folders' form tests.
    [CollectionDefinition("ElbeTor", DisableParallelization = true)]
    public class ElbeTorCollection { }

    [Collection("ElbeTor")]
    public class ElbeTorTests
    {
        [Fact]
        public void TrayIcon_MenuOpensOneProgressWindowAndLeftClickShowsHostWindow()
        {
            using (Form host = new Form())
            using (TrayIcon tray = new TrayIcon())
            {
                tray.Display();
                Assert.True(tray.ni.Visible);
                Assert.NotNull(tray.ni.Icon);
                ToolStripItem item = Assert.Single(tray.ni.ContextMenuStrip.Items.Cast<ToolStripItem>());
                Assert.Equal("Android Sync.", item.Text);

                item.PerformClick();
                Form progress = null;
                for (int i = 0; i < 100 && progress == null; i++)
                {
                    Thread.Sleep(50);
                    progress = TrayIcon.IsFormAlreadyOpen(typeof(FrmProgress));
                }
                Assert.NotNull(progress);
                item.PerformClick();
                Thread.Sleep(300);
                Assert.Single(Application.OpenForms.Cast<Form>(), f => f is FrmProgress);
                progress.Invoke(new MethodInvoker(progress.Close));

                // The host window is shown by a left click only.
                global::ElbeTor.GlobalClass.pHandle = host.Handle;
                try
                {
                    MethodInfo click = typeof(TrayIcon).GetMethod("ni_MouseClick", BindingFlags.NonPublic | BindingFlags.Instance);
                    click.Invoke(tray, new object[] { tray.ni, new MouseEventArgs(MouseButtons.Right, 1, 0, 0, 0) });
                    Assert.False(host.Visible);
                    click.Invoke(tray, new object[] { tray.ni, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0) });
                    Assert.True(host.Visible);
                }
                finally
                {
                    global::ElbeTor.GlobalClass.pHandle = IntPtr.Zero;
                }
            }
        }

        /// <summary>A company folder whose WifiUser.xml holds the given users (name, mobile, IMEI, rights, mode).</summary>
        static SyncConfig WifiUsers(string dir, params string[][] rows)
        {
            DataSet ds = new DataSet();
            DataTable users = ds.Tables.Add("User");
            foreach (string c in new[] { "Uname", "Mobile", "Imei", "Allow", "Mode" }) users.Columns.Add(c);
            foreach (string[] r in rows) users.Rows.Add(r);
            ds.WriteXml(Path.Combine(dir, "WifiUser.xml"));
            return new SyncConfig { CompanyPath = dir, CompanyName = "Test Co" };
        }

        [Fact]
        public void FrmSecurity_RightsEditedInGridAreSavedAndReadBack()
        {
            string dir = Path.Combine(Path.GetTempPath(), "wifi" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                SyncConfig cfg = WifiUsers(dir, new[] { "Ravi", "9800000001", "111", "LS", "A" }, new[] { "Mala", "9800000002", "222", "", "M" });

                using (FrmSecurity f = new FrmSecurity(cfg, new WifiSetup(cfg)))
                {
                    f.Show();
                    Assert.Equal("Wi-Fi Sync User Rights (Test Co)", f.Text);
                    DataGridView grid = (DataGridView)f.Controls.Find("dgusers", true)[0];
                    Assert.Equal(2, grid.Rows.Count);
                    Assert.Equal("Mala", grid.Rows[1].Cells["Name"].Value);
                    Assert.Equal(true, grid.Rows[0].Cells["StockLedger"].Value);
                    Assert.Equal(DBNull.Value, grid.Rows[0].Cells["AutoSync"].Value);
                    Assert.Equal(true, grid.Rows[1].Cells["AutoSync"].Value);

                    grid.Rows[0].Cells["Ledger"].Value = false;
                    grid.Rows[0].Cells["Receivable"].Value = true;
                    grid.Rows[0].Cells["Payable"].Value = true;
                    grid.Rows[0].Cells["AutoSync"].Value = true;
                    grid.Rows[1].Cells["AddressBook"].Value = true;
                    grid.Rows[1].Cells["AutoSync"].Value = false;
                    ((Button)f.Controls.Find("btnupdate", true)[0]).PerformClick();
                    Assert.False(f.Visible);
                }

                WifiSetup saved = new WifiSetup(cfg);
                Assert.Equal("SRP", saved.GetRights("111"));
                Assert.Equal("M", saved.GetSyncMode("111"));
                Assert.Equal("A", saved.GetRights("222"));
                Assert.Equal("A", saved.GetSyncMode("222"));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void FrmSecurity_RightsTickedAfterSortingByAColumnGoToTheUserTicked()
        {
            string dir = Path.Combine(Path.GetTempPath(), "wifi" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                SyncConfig cfg = WifiUsers(dir, new[] { "Ravi", "9800000001", "111", "L", "A" }, new[] { "Mala", "9800000002", "222", "", "A" },
                    new[] { "Anil", "9800000003", "333", "S", "M" });

                using (FrmSecurity f = new FrmSecurity(cfg, new WifiSetup(cfg)))
                {
                    f.Show();
                    DataGridView grid = (DataGridView)f.Controls.Find("dgusers", true)[0];
                    grid.Sort(grid.Columns["Name"], System.ComponentModel.ListSortDirection.Ascending);
                    Assert.Equal("Mala", grid.Rows[1].Cells["Name"].Value);

                    grid.Rows[1].Cells["Payable"].Value = true;
                    grid.Rows[1].Cells["AutoSync"].Value = true;
                    ((Button)f.Controls.Find("btnupdate", true)[0]).PerformClick();
                }

                WifiSetup saved = new WifiSetup(cfg);
                Assert.Equal("L", saved.GetRights("111"));
                Assert.Equal("A", saved.GetSyncMode("111"));
                Assert.Equal("P", saved.GetRights("222"));
                Assert.Equal("M", saved.GetSyncMode("222"));
                Assert.Equal("S", saved.GetRights("333"));
                Assert.Equal("M", saved.GetSyncMode("333"));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
