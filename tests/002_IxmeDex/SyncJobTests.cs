using System.IO;
using System.Linq;
using System.Windows.Forms;
using Enterprise.Tests.GarveRen;
using Enterprise.Tests.LorbeDor;
using IxmeDex;
using IxmeDex.Classes;
using IxmeDex.GUI;
using Xunit;

namespace Enterprise.Tests.IxmeDex
{
    [OnTestThread]
    public class SyncJobTests
    {
        static string Account(GarveRenCompany c, string name)
        {
            return GarveRenCompany.Query(c.Year, "SELECT FIELD01 FROM RKACCM01 WHERE FIELD02 = '" + name + "'").Rows.Cast<System.Data.DataRow>().Select(r => r[0].ToString()).FirstOrDefault();
        }

        static byte[] Node(DeskSyncEnv env, GarveRenCompany c, string name)
        {
            env.Use(env.RegisterNode("1001"));
            Assert.Equal(1, MR.RegisterCompany(c.Folder, name, "", DeskSyncEnv.Guid, "25", DeskSyncEnv.YearList));
            return env.Take();
        }

        static void Sync(DeskSyncEnv env, byte[] node, GarveRenCompany c, System.Func<bool> done, string what)
        {
            env.Use(node);
            Assert.True(MR.StartSync(c.Folder, "25", DeskSyncEnv.YearList, DeskSyncEnv.Guid) == 1, MR.GetLastError());
            MR.ForceSync();
            DeskSyncEnv.WaitFor(done, what);
            MR.StopSync();
            env.Take();
        }

        // A master and a voucher queued in node A reach node B through the server;
        // then a change of the master does; the pending count follows the packets.
        [Fact]
        public void ForcedSync_MovesMasterAndVoucherFromNodeAToNodeB()
        {
            using (var env = new DeskSyncEnv())
            using (var a = DeskSyncEnv.Company("Alpha", true))
            using (var b = DeskSyncEnv.Company("Beta", false))
            {
                byte[] nodeA = Node(env, a, "Alpha"), nodeB = Node(env, b, "Alpha");
                DeskSyncEnv.Queue(a, "ACCT", "A", "AP000001", "M", "", 1);
                DeskSyncEnv.Queue(a, "TRAN", "A", "SS0000000001", "T", "SS", 2);

                Sync(env, nodeA, a, () => env.Server.Packets.Count == 2, "node A uploads two packets");
                Assert.Equal(new[] { "S", "S" }, GarveRenCompany.Query(a.Year, "SELECT FIELD09 FROM SOLMEZAE").Rows.Cast<System.Data.DataRow>().Select(r => r[0].ToString()));
                env.Use(nodeB);
                Assert.Equal(2, MR.GetPendingPktCount(DeskSyncEnv.Guid, "25"));
                env.Take();

                Sync(env, nodeB, b, () => GarveRenCompany.Query(b.Year, "SELECT * FROM RKACCT41").Rows.Count == 1, "node B imports the voucher");
                string party = Account(b, "Ramesh Traders");
                Assert.NotNull(party);
                Assert.Equal(party, GarveRenCompany.Query(b.Year, "SELECT FIELD04 FROM RKACCT41").Rows[0][0].ToString().Trim());
                Assert.Equal(2, GarveRenCompany.Query(b.Year, "SELECT * FROM RKACCT01").Rows.Count);
                env.Use(nodeB);
                Assert.Equal(0, MR.GetPendingPktCount(DeskSyncEnv.Guid, "25"));
                env.Take();

                GarveRenCompany.Exec(a.Year, "UPDATE RKACCM01 SET FIELD02 = 'Ramesh Traders Pvt' WHERE FIELD01 = 'AP000001'");
                DeskSyncEnv.Queue(a, "ACCT", "E", "AP000001", "M", "", 3);
                Sync(env, nodeA, a, () => env.Server.Packets.Count == 3, "node A uploads the change");
                Sync(env, nodeB, b, () => Account(b, "Ramesh Traders Pvt") == party, "node B takes the change");
                Assert.Null(Account(b, "Ramesh Traders"));
            }
        }

        // An account deleted in node A (its row and GUID gone, the GUID in the queue) is
        // deleted in node B, which keeps a zooming record of it.
        [Fact]
        public void ForcedSync_DeletesInNodeBAnAccountDeletedInNodeA()
        {
            using (var env = new DeskSyncEnv())
            using (var a = DeskSyncEnv.Company("Alpha", true))
            using (var b = DeskSyncEnv.Company("Beta", false))
            {
                byte[] nodeA = Node(env, a, "Alpha"), nodeB = Node(env, b, "Alpha");
                DeskSyncEnv.Queue(a, "ACCT", "A", "AU000001", "M", "", 1);
                Sync(env, nodeA, a, () => env.Server.Packets.Count == 1, "node A uploads the account");
                Sync(env, nodeB, b, () => Account(b, "Unused Account") != null, "node B takes the account");
                string code = Account(b, "Unused Account");

                string guid = GarveRenCompany.Query(a.Folder, "SELECT FIELD03 FROM RKACCGID WHERE FIELD02 = 'AU000001'").Rows[0][0].ToString();
                GarveRenCompany.Exec(a.Year, "DELETE FROM RKACCM01 WHERE FIELD01 = 'AU000001'");
                GarveRenCompany.Exec(a.Folder, "DELETE FROM RKACCGID WHERE FIELD02 = 'AU000001'");
                DeskSyncEnv.Queue(a, "ACCT", "D", "AU000001", "M", "", 2, guid);
                Sync(env, nodeA, a, () => env.Server.Packets.Count == 2, "node A uploads the deletion");
                Sync(env, nodeB, b, () => Account(b, "Unused Account") == null, "node B deletes the account");
                Assert.Empty(GarveRenCompany.Query(b.Folder, "SELECT * FROM RKACCGID WHERE FIELD03 = '" + guid + "'").Rows);
                Assert.Single(GarveRenCompany.Query(b.Year, "SELECT * FROM RKACCZ01 WHERE ZM01F06 = 'D' AND ZM01F04 = '" + code + "'").Rows);
            }
        }

        // The status window, from the host's call and from the tray menu, while the sync runs.
        [Fact]
        public void StatusWindow_FromHostAndTrayMenu()
        {
            using (var env = new DeskSyncEnv())
            using (var a = DeskSyncEnv.Company("Alpha", true))
            {
                env.Use(Node(env, a, "Alpha"));
                string text = null;
                Assert.Equal(1, MR.StartSync(a.Folder, "25", DeskSyncEnv.YearList, DeskSyncEnv.Guid));
                Ui.Drive(() => MR.ShowStatusForm(), Ui.On<frmStatus>(f => { text = f.Controls[0].Text; f.Close(); }));
                Assert.Contains("Company        : Alpha", text);
                Assert.Contains("Node ID        : " + env.Server.Nodes.Single().NodeID, text);

                ToolStripItem item = GlobalClass.trIcon.ni.ContextMenuStrip.Items[0];
                Assert.Equal("M-Sync Status", item.Text);
                bool shown = false;
                Ui.Drive(() => item.PerformClick(), Ui.On<frmStatus>(f => { shown = true; f.Close(); }));
                Assert.True(shown);
            }
        }

        // Full export from node A, full import in node B, and node B's request for full data.
        [Fact]
        public void FullExportImportAndRequest()
        {
            using (var env = new DeskSyncEnv())
            using (var a = DeskSyncEnv.Company("Alpha", true))
            using (var b = DeskSyncEnv.Company("Beta", false))
            {
                byte[] nodeA = Node(env, a, "Alpha"), nodeB = Node(env, b, "Alpha");
                string result = null;
                env.Use(nodeA);
                Ui.Drive(() => MR.FullExportA(DeskSyncEnv.Guid, "25"), Ui.On<frmFullImportExport>(f =>
                {
                    Ui.Click(f, "btnStart");
                    result = f.Controls.Find("lblResult", true)[0].Text;
                    f.Close();
                }));
                // three accounts, a product and a voucher
                Assert.Equal("5 exported, 5 uploaded.", result);
                env.Take();

                env.Use(nodeB);
                Ui.Drive(() => MR.FullImportA(DeskSyncEnv.Guid, "25"), Ui.On<frmFullImportExport>(f =>
                {
                    Ui.Click(f, "btnStart");
                    result = f.Controls.Find("lblResult", true)[0].Text;
                    f.Close();
                }));
                Assert.Equal("5 downloaded, 5 imported.", result);
                Assert.Equal(3, GarveRenCompany.Query(b.Year, "SELECT * FROM RKACCM01").Rows.Count);
                Assert.Single(GarveRenCompany.Query(b.Year, "SELECT * FROM RKACCT41").Rows);

                Assert.Equal(1, MR.StartSync(b.Folder, "25", DeskSyncEnv.YearList, DeskSyncEnv.Guid));
                Ui.Drive(() => MR.FullImportRequest(), Ui.On<frmExport>(f =>
                {
                    Ui.Click(f, "btnRequest");
                    result = f.Controls.Find("lblStatus", true)[0].Text;
                    f.Close();
                }));
                Assert.Contains("A full data request is open.", result);
                Assert.Equal("R", env.Server.FullRequests.Values.Single());
            }
        }
    }
}
