using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LorbeDor;
using LorbeDor.Class;
using MSyncServer;
using LMS = LorbeDor.MS;
using Xunit;

namespace Enterprise.Tests.LorbeDor
{
    /// <summary>App users and rights, delete users, product selection and its copy.</summary>
    [Collection("LorbeDor")]
    public class UserRightsJobTests : IDisposable
    {
        readonly Company cmp = new Company("24");
        readonly SyncServer srv = new SyncServer().Start();

        public UserRightsJobTests()
        {
            GlobalClass.SYNC_URL = srv.Url;
            cmp.RequestTables();
            cmp.Exec(@"CREATE TABLE YR\RKACCM01 (FIELD01 C(8), FIELD02 C(40), FIELD06 C(8), FIELD07 C(2), FIELD16 C(8))",
                     @"CREATE TABLE YR\RKACCM08 (M08F01 C(8), M08F02 C(30))",
                     @"INSERT INTO YR\RKACCM01 (FIELD01, FIELD02, FIELD06, FIELD07, FIELD16) VALUES ('A0000001', 'Sharma Traders', 'G0000003', 'PR', 'C001')");
            srv.AddUser(new AppUser { App = "S", NodeId = "CMP1", FIELD09 = "USR001", FIELD04 = "Ravi", STATUS = "A", Rights = { new AppRight { RID = 6, ISRIGHTS = 1 } } });
            srv.AddUser(new AppUser { App = "S", NodeId = "CMP1", FIELD09 = "USR002", FIELD04 = "Anita", STATUS = "P", Rights = { new AppRight { RID = 6 } } });
        }

        public void Dispose()
        {
            srv.Dispose();
            GlobalClass.SYNC_URL = "";
            cmp.Dispose();
        }

        bool SetUserRights(params Ui.Step[] steps)
        {
            bool result = false;
            Ui.Drive(() => result = LMS.SetUserRights("CUST1", cmp.Path, "CMP1", "SYNC1", "24", true, false, "S", true, false, true, false, false, false, false, false, false), steps);
            return result;
        }

        // Writes a user's saved product selection, as the product selection screen saves it.
        void SaveSelection(string node, string product)
        {
            DataSet ds = new DataSet();
            DataTable sel = new DataTable("SP_" + node);
            sel.Columns.Add("Field01");
            sel.Rows.Add(product);
            ds.Tables.Add(sel);
            GlobalClass.EncryptSourceFile(cmp.Path, "AndrProd.Mir", ds);
        }

        [Fact]
        public void FullRequest_QueuedForApprovedUsersAndUserFileWritten()
        {
            bool queued = SetUserRights(
                Ui.On<FrmUserRights>(f =>
                {
                    Ui.Field<CheckBox>(f, "chkSelectAllFull").Checked = true;
                    Ui.Click(f, "btnFullRequest");
                }),
                Ui.Answer("OK"));
            Assert.True(queued);
            DataTable r02 = cmp.Query(@"SELECT R02F02, R02F03, R02F08, R02F11, R02F12 FROM YR\RKANDR02");
            Assert.Equal(new object[] { "FULL", "A", "P", "F" }, new[] { 0, 1, 2, 4 }.Select(i => (object)r02.Rows.Cast<DataRow>().Single()[i].ToString().Trim()));
            DataTable r04 = cmp.Query(@"SELECT R04F01, R04F02 FROM YR\RKANDR04");
            Assert.Equal("USR001", r04.Rows.Cast<DataRow>().Single()["R04F02"].ToString().Trim());
            Assert.Equal(r02.Rows[0]["R02F11"].ToString().Trim(), r04.Rows[0]["R04F01"].ToString().Trim());
            DataTable users = GlobalClass.ReadUserFile(cmp.Path, "SalesUser.mir");
            Assert.Equal(new[] { "USR001" }, users.Rows.Cast<DataRow>().Select(r => r["Field09"].ToString()));
        }

        [Fact]
        public void DeleteUsers_RemovesTickedUsersOnServer()
        {
            SetUserRights(
                Ui.On<FrmUserRights>(f =>
                {
                    Ui.Field<DataGridView>(f, "dgvUsers").Rows[1].Cells["colFullRequest"].Value = 1;
                    Ui.Click(f, "btnDeleteUsers");
                }),
                Ui.Answer("Yes"),
                Ui.On<FrmUserRights>(f => f.Close()));
            Assert.Equal(new[] { "USR001" }, srv.Users.Select(u => u.FIELD09));
            Assert.Equal("D", (string)srv.RightsCalls.Single()["Status"]);
        }

        [Fact]
        public void ProductSelection_SavedInAndrProdAndRequestQueued()
        {
            cmp.Exec(@"CREATE TABLE YR\RKACCM21 (FIELD01 C(8), FIELD02 C(40), FIELD11 C(8), FIELD12 C(8), FIELD40 C(20))",
                     @"CREATE TABLE YR\RKACCM26 (M26F01 C(8), M26F02 C(30))",
                     @"CREATE TABLE YR\RKACCM27 (M27F01 C(8), M27F02 C(30))",
                     @"INSERT INTO YR\RKACCM21 (FIELD01, FIELD02, FIELD11, FIELD12, FIELD40) VALUES ('P0000001', 'Tea 1kg', '', '', 'TEA')",
                     @"INSERT INTO YR\RKACCM21 (FIELD01, FIELD02, FIELD11, FIELD12, FIELD40) VALUES ('P0000002', 'Sugar 1kg', '', '', 'SUG')");
            SetUserRights(
                Ui.On<FrmUserRights>(f => Ui.Call(f, "OpenProductSelectionForm")),
                Ui.On<frmProductSelection>(p =>
                {
                    DataTable dt = (DataTable)Ui.Field<BindingSource>(p, "bs").DataSource;
                    dt.Select("FIELD01='P0000002'")[0]["IsSelected"] = true;
                    Ui.Click(p, "btnSave");
                }),
                Ui.Answer("Yes"),
                Ui.Answer("OK"),
                Ui.On<FrmUserRights>(f => f.Close()));
            DataSet ds = GlobalClass.DecryptSourceFile(cmp.Path, "AndrProd.Mir");
            Assert.Equal(new[] { "P0000002" }, ds.Tables["SP_USR001"].Rows.Cast<DataRow>().Select(r => r[0].ToString()));
            DataTable r02 = cmp.Query(@"SELECT R02F02, R02F05 FROM YR\RKANDR02");
            Assert.Equal("RKACCM21|PROD", string.Join("|", r02.Rows.Cast<DataRow>().Single().ItemArray.Select(v => v.ToString().Trim())));
        }

        [Fact]
        public void ProductSelection_WithGroupsKeepsUngroupedTicks()
        {
            cmp.Exec(@"CREATE TABLE YR\RKACCM21 (FIELD01 C(8), FIELD02 C(40), FIELD11 C(8), FIELD12 C(8), FIELD40 C(20))",
                     @"CREATE TABLE YR\RKACCM26 (M26F01 C(8), M26F02 C(30))",
                     @"CREATE TABLE YR\RKACCM27 (M27F01 C(8), M27F02 C(30))",
                     @"INSERT INTO YR\RKACCM26 (M26F01, M26F02) VALUES ('G0000001', 'Beverages')",
                     @"INSERT INTO YR\RKACCM21 (FIELD01, FIELD02, FIELD11, FIELD12, FIELD40) VALUES ('P0000001', 'Tea 1kg', 'G0000001', '', 'TEA')",
                     @"INSERT INTO YR\RKACCM21 (FIELD01, FIELD02, FIELD11, FIELD12, FIELD40) VALUES ('P0000002', 'Sugar 1kg', '', '', 'SUG')");
            SaveSelection("USR001", "P0000002");
            Ui.Drive(() => LMS.SetUserRights("CUST1", cmp.Path, "CMP1", "SYNC1", "24", true, false, "S", true, false, true, true, false, false, false, false, false),
                Ui.On<FrmUserRights>(f => Ui.Call(f, "OpenProductSelectionForm")),
                Ui.On<frmProductSelection>(p => Ui.Click(p, "btnSave")),
                Ui.Answer("Yes"),
                Ui.Answer("OK"),
                Ui.On<FrmUserRights>(f => f.Close()));
            DataSet after = GlobalClass.DecryptSourceFile(cmp.Path, "AndrProd.Mir");
            Assert.Equal(new[] { "P0000002" }, after.Tables["SP_USR001"].Rows.Cast<DataRow>().Select(r => r[0].ToString()));
        }

        // Ticking the blank city lists the accounts that have no city.
        [Fact]
        public void AccountSelection_BlankCityShowsAccountsWithoutCity()
        {
            cmp.Exec(@"ALTER TABLE YR\RKACCM01 ADD COLUMN FIELD05 C(8)",
                     @"ALTER TABLE YR\RKACCM01 ADD COLUMN FIELD18 C(8)",
                     @"CREATE TABLE YR\RKACCM11 (FIELD01 C(8), FIELD02 C(40), FIELD04 C(8))",
                     @"CREATE TABLE YR\RKACCM09 (M09F01 C(8), M09F02 C(30))",
                     @"INSERT INTO YR\RKACCM11 (FIELD01, FIELD02, FIELD04) VALUES ('G0000020', 'Sundry Debtors', 'G0000003')",
                     @"INSERT INTO YR\RKACCM08 (M08F01, M08F02) VALUES ('C001', 'Surat')",
                     @"UPDATE YR\RKACCM01 SET FIELD05 = 'G0000020'",
                     @"INSERT INTO YR\RKACCM01 (FIELD01, FIELD02, FIELD05, FIELD16) VALUES ('A0000002', 'Patel Stores', 'G0000020', '')");
            DbHandler dbh = new DbHandler(cmp.Path);
            string[] shown = null;
            Ui.Drive(() => new frmAcctSelection(ref dbh, "24", "USR001", "AndrAcct.Mir", "S").ShowDialog(),
                Ui.On<frmAcctSelection>(f =>
                {
                    DataGridView city = Ui.Field<DataGridView>(f, "dgvCity");
                    int blank = city.Rows.Cast<DataGridViewRow>().Single(r => r.Cells["m08f02"].Value.ToString() == "").Index;
                    Ui.Call(city, "OnCellContentClick", new DataGridViewCellEventArgs(city.Columns["IsSelected"].Index, blank));
                    shown = Ui.Field<DataGridView>(f, "dgvAccount").Rows.Cast<DataGridViewRow>().Select(r => r.Cells["field02"].Value.ToString().Trim()).ToArray();
                    f.Close();
                }));
            Assert.Equal(new[] { "Patel Stores" }, shown);
        }

        [Fact]
        public void CopySelection_ToTickedUsersWithRequests()
        {
            SaveSelection("USR001", "P0000002");
            DataTable users = new DataTable();
            foreach (string c in new[] { "FIELD03", "FIELD04", "FIELD09", "Status" }) users.Columns.Add(c);
            users.Rows.Add("1", "Ravi", "USR001", "A");
            users.Rows.Add("2", "Anita", "USR002", "A");
            users.Rows.Add("3", "Mohan", "USR003", "A");
            DataRow[] ticked = users.Select("FIELD09 <> 'USR001'");
            DbHandler dbh = new DbHandler(cmp.Path);
            var c1 = new frmCopy(ref dbh, "24", users, ticked, "AndrProd.Mir", "S") { Tag = "PRODUCT" };
            Ui.Drive(() => c1.ShowDialog(), Ui.On<frmCopy>(f => Ui.Click(f, "btnCopy")), Ui.Answer("OK"));
            DataSet after = GlobalClass.DecryptSourceFile(cmp.Path, "AndrProd.Mir");
            foreach (string node in new[] { "USR001", "USR002", "USR003" })
                Assert.Equal("P0000002", after.Tables["SP_" + node].Rows[0][0].ToString());
            Assert.Equal(new[] { "USR002", "USR003" }, cmp.Query(@"SELECT R04F02 FROM YR\RKANDR04").Rows.Cast<DataRow>().Select(r => r[0].ToString().Trim()).OrderBy(x => x));
            Assert.Equal(2, cmp.Query(@"SELECT R02F02 FROM YR\RKANDR02 WHERE R02F02 = 'RKACCM21' AND R02F05 = 'PROD'").Rows.Count);
        }
    }
}
