using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Enterprise.Tests.LorbeDor;
using IxmeDex;
using IxmeDex.Classes;
using IxmeDex.GUI;
using Xunit;

namespace Enterprise.Tests.IxmeDex
{
    [OnTestThread]
    public class SetupJobTests
    {
        // The node's registration lands in Dsync.config, which the program's other
        // reader (007) reads too.
        [Fact]
        public void RegisterNode_WritesTheSetupBothReadersRead()
        {
            using (var env = new DeskSyncEnv())
            {
                Assert.Equal(1, MR.RegisterNode("1001"));
                var node = env.Server.Nodes.Single();
                Assert.Equal("1001", node.CustID);
                Assert.Equal(node.NodeID.ToString(), MR.GetSoftSetup("nodeid"));
                Assert.Equal("1", MR.GetSoftSetup("issync"));
                Assert.Equal(env.Server.Url, MR.GetSoftSetup("syncserver"));
                Assert.Equal("1001", global::AxMRDLLST91.MR.GetMSyncSoftSetup("customerid"));
                // registering again logs the same node in
                Assert.Equal(1, MR.RegisterNode("1001"));
                Assert.Single(env.Server.Nodes);
            }
        }

        // The first node registers the company as main node, the second joins it.
        [Fact]
        public void RegisterCompany_NewOnMainNodeJoinedByTheOther()
        {
            using (var env = new DeskSyncEnv())
            {
                string cmp = Directory.CreateDirectory(Path.Combine(env.Work, "A", "YR25")).Parent.FullName;
                env.RegisterNode("1001");
                Assert.Equal(0, MR.RegisterCompany(cmp, "Alpha", "", DeskSyncEnv.Guid, "25", DeskSyncEnv.YearList));
                Assert.StartsWith("Node is not registered.", MR.GetLastError());

                env.Use(env.RegisterNode("1001"));
                Assert.Equal(0, MR.RegisterCompany(cmp, "Alpha", "", DeskSyncEnv.Guid, "24", DeskSyncEnv.YearList));
                Assert.Equal(1, MR.RegisterCompany(cmp, "Alpha", "", DeskSyncEnv.Guid, "25", DeskSyncEnv.YearList + "~R~24~Y~2024-04-01~C~2025-03-31"));
                Assert.Equal("", MR.GetLastError());
                Assert.Equal("1", MR.GetCmpSetup(DeskSyncEnv.Guid, "regtype", "25"));
                Assert.Equal("Alpha", MR.GetCmpSetup(DeskSyncEnv.Guid, "companyname", "25"));
                var company = env.Server.Companies.Single();
                Assert.Equal(company.SyncID.ToString(), MR.GetCmpSetup(DeskSyncEnv.Guid, "syncid", "25"));
                Assert.Equal(company.SDID, MR.GetCmpSetup(DeskSyncEnv.Guid, "syncdisplayid", "25"));
                Assert.Equal(new[] { 24, 25 }, company.Years.Keys.OrderBy(k => k));
                Assert.Equal("", MR.GetCmpSetup("unknown", "syncid", "25"));

                env.Use(env.RegisterNode("1001"));
                Assert.Equal(1, MR.RegisterCompany(cmp, "Alpha", "", DeskSyncEnv.Guid, "25", DeskSyncEnv.YearList));
                Assert.Equal("0", MR.GetCmpSetup(DeskSyncEnv.Guid, "regtype", "25"));
                Assert.Equal(company.SyncID.ToString(), MR.GetCmpSetup(DeskSyncEnv.Guid, "syncid", "25"));
                Assert.Equal(2, env.Server.Members.Count(m => m.SyncID == company.SyncID));
            }
        }

        // Only the main node opens node security, where it denies the other node.
        [Fact]
        public void SetRights_MainNodeDeniesTheOtherNode()
        {
            using (var env = new DeskSyncEnv())
            {
                string cmp = Directory.CreateDirectory(Path.Combine(env.Work, "A", "YR25")).Parent.FullName;
                env.Use(env.RegisterNode("1001"));
                MR.RegisterCompany(cmp, "Alpha", "", DeskSyncEnv.Guid, "25", DeskSyncEnv.YearList);
                byte[] main = env.Take();
                env.Use(env.RegisterNode("1001"));
                MR.RegisterCompany(cmp, "Alpha", "", DeskSyncEnv.Guid, "25", DeskSyncEnv.YearList);
                byte[] branch = env.Take();
                var other = env.Server.Members.Last();

                env.Use(branch);
                string said = null;
                Ui.Drive(() => MR.SetRights(DeskSyncEnv.Guid, "25"), Ui.Answer("OK", t => said = t));
                Assert.Contains("only from main node", said);

                env.Take();
                env.Use(main);
                Ui.Drive(() => MR.SetRights(DeskSyncEnv.Guid, "25"),
                    Ui.On<frmSecuritySetup>(f =>
                    {
                        DataGridView grid = (DataGridView)f.Controls.Find("dgvNodes", true)[0];
                        Assert.Equal(2, grid.Rows.Count);
                        grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().First(r => r.Cells["NodeID"].Value.ToString() == other.NodeID.ToString()).Cells[0];
                        Button deny = Ui.All(f).OfType<Button>().First(b => b.Text == "Deny");
                        deny.PerformClick();
                        f.Close();
                    }));
                Assert.Equal("D", other.Status);
                // the denied node's sync is refused
                env.Take();
                env.Use(branch);
                Assert.Equal(0, MR.StartSync(cmp, "25", DeskSyncEnv.YearList, DeskSyncEnv.Guid));
                Assert.StartsWith("Sync is not allowed", MR.GetLastError());
            }
        }

        // Rename the company and change the customer id, in the setup and on the
        // server; unregister the node while its sync runs.
        [Fact]
        public void RenameCompanyChangeCustomerAndUnregister()
        {
            using (var env = new DeskSyncEnv())
            using (var a = DeskSyncEnv.Company("Alpha", false))
            {
                env.Use(env.RegisterNode("1001"));
                MR.RegisterCompany(a.Folder, "Alpha", "", DeskSyncEnv.Guid, "25", DeskSyncEnv.YearList);
                MR.ChangeCompanyName(DeskSyncEnv.Guid, "Alpha Traders");
                Assert.Equal("Alpha Traders", MR.GetCmpSetup(DeskSyncEnv.Guid, "companyname", "25"));
                Assert.Equal("Alpha Traders", env.Server.Companies.Single().Name);
                MR.ChangeCustomerId(2002);
                Assert.Equal("2002", MR.GetSoftSetup("customerid"));
                Assert.Equal("2002", env.Server.Nodes.Single().CustID);

                Assert.False(MR.UnRegisterNode());
                Assert.True(MR.StartSync(a.Folder, "25", DeskSyncEnv.YearList, DeskSyncEnv.Guid) == 1, MR.GetLastError());
                bool done = false;
                Ui.Drive(() => done = MR.UnRegisterNode(), Ui.Answer("Yes"));
                Assert.True(done);
                Assert.Empty(env.Server.Nodes);
            }
        }

        // The file is encrypted beside itself as .enc and the source removed.
        [Fact]
        public void EncryptSysFile_WritesEncAndRemovesSource()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "enc" + Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                string src = Path.Combine(dir, "setup.xml");
                File.WriteAllText(src, "<Setup><Node>7</Node></Setup>");
                Assert.Equal(1, MR.EncryptSysFile(src));
                Assert.False(File.Exists(src));
                Assert.True(Utility.WFA_DecryptFile(Path.Combine(dir, "setup.enc"), src, GlobalClass.EncryKey));
                Assert.Equal("<Setup><Node>7</Node></Setup>", File.ReadAllText(src));
                Assert.Equal(0, MR.EncryptSysFile(Path.Combine(dir, "missing.xml")));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
