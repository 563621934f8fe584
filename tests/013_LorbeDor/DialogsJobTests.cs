using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LorbeDor;
using LorbeDor.Class;
using MSyncServer;
using Xunit;

namespace Enterprise.Tests.LorbeDor
{
    /// <summary>The rights, voucher series and price-list upload dialogs.</summary>
    [Collection("LorbeDor")]
    public class DialogsJobTests : IDisposable
    {
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ld_" + Guid.NewGuid().ToString("N"))).FullName;
        readonly SyncServer srv = new SyncServer().Start();

        public DialogsJobTests()
        {
            GlobalClass.SYNC_URL = srv.Url;
        }

        public void Dispose()
        {
            srv.Dispose();
            GlobalClass.SYNC_URL = "";
            Directory.Delete(dir, true);
        }

        static DataTable UserRows(string node, string status, params int[] rids)
        {
            DataTable dt = new DataTable();
            foreach (string c in new[] { "FIELD03", "FIELD04", "FIELD05", "FIELD06", "FIELD09", "STATUS", "RNAME" }) dt.Columns.Add(c);
            dt.Columns.Add("RID", typeof(long));
            dt.Columns.Add("ISRIGHTS", typeof(long));
            foreach (int rid in rids) dt.Rows.Add("9876543210", "Ravi", "DEV1", "", node, status, "Right " + rid, rid, 0);
            return dt;
        }

        [Fact]
        public void Rights_SavesStatusAndGrantedRidsOnServer()
        {
            srv.AddUser(new AppUser { App = "S", NodeId = "CMP1", FIELD09 = "U1", STATUS = "P", Rights = { new AppRight { RID = 6 }, new AppRight { RID = 13 } } });
            DataRow[] rows = UserRows("U1", "P", 6, 13).Select();
            var f = new frmRights(dir, "CMP1", "SYNC1", "24", true, false, ref rows, null, "S");
            Ui.Drive(() => f.ShowDialog(),
                Ui.On<frmRights>(x =>
                {
                    Ui.Field<ComboBox>(x, "cmbStatus").SelectedValue = "A";
                    Ui.Field<DataTable>(x, "dtRights").Rows[1]["IsRights"] = true;
                    Ui.Click(x, "btnSave");
                }),
                Ui.Answer("OK"));
            AppUser u = srv.Users.Single();
            Assert.Equal("A", u.STATUS);
            Assert.Equal(new[] { 0, 1 }, u.Rights.Select(r => r.ISRIGHTS));
            Assert.Equal("6:0,13:1", (string)srv.RightsCalls.Single()["UserRights"]);
            Assert.Equal("1", rows[1]["ISRIGHTS"].ToString());
        }

        [Fact]
        public void VoucherSeries_WrittenToSalesUserFile()
        {
            DataTable users = UserRows("U1", "A", 6).DefaultView.ToTable("SalesUser", true, "Field03", "Field04", "Field05", "Field06", "Field09", "Status");
            GlobalClass.GenerateAppUser(dir, users, "SalesUser.mir");
            DataTable t92 = new DataTable();
            t92.Columns.Add("FIELD01");
            t92.Columns.Add("FIELD02");
            t92.Rows.Add("OS", " MOB/");
            t92.Rows.Add("CR", " REC/");
            t92.Rows.Add("BR", " BNK/");
            DataRow user = GlobalClass.ReadUserFile(dir, "SalesUser.mir").Rows[0];
            var f = new frmVno(dir, "SalesUser.mir", ref user, t92, "S");
            Ui.Drive(() => f.ShowDialog(),
                Ui.On<frmVno>(x =>
                {
                    Ui.Field<ComboBox>(x, "cmbOS").SelectedIndex = 1;
                    Ui.Field<ComboBox>(x, "cmbBR").SelectedIndex = 1;
                    Ui.Click(x, "btnSave");
                }),
                Ui.Answer("OK"));
            Assert.Equal("MOB/", GlobalClass.ReadspecificUserDetail_OS(dir, "SalesUser.mir", "U1"));
            Assert.Equal("", GlobalClass.ReadspecificUserDetail_CR(dir, "SalesUser.mir", "U1"));
            Assert.Equal("BNK/", GlobalClass.ReadspecificUserDetail_BR(dir, "SalesUser.mir", "U1"));
        }

        [Fact]
        public void PriceListUpload_ArrivesWholeInChunks()
        {
            byte[] data = Enumerable.Range(0, 1000).Select(i => (byte)(i * 7)).ToArray();
            string file = Path.Combine(dir, "plist.xlsx");
            File.WriteAllBytes(file, data);
            int keep = GlobalClass.Transferbyte;
            GlobalClass.Transferbyte = 300;
            try
            {
                var f = new FrmUpload_Pricelist { SyncId = "SYNC1", NodeId = "CMP1", SyncDisplayId = "D-1", CompanyPath = dir, CurrentYr = "24" };
                Ui.Drive(() => f.ShowDialog(),
                    Ui.On<FrmUpload_Pricelist>(x =>
                    {
                        Ui.Field<TextBox>(x, "txtFile").Text = file;
                        Ui.Click(x, "btnUpload");
                    }),
                    Ui.Answer("OK"));
            }
            finally { GlobalClass.Transferbyte = keep; }
            Assert.Equal(data, srv.PriceLists["SYNC1"]);
        }
    }
}
