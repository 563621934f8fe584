using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Ui = Enterprise.Tests.LorbeDor.Ui;
using JalneLia;
using JalneLia.Class;
using MSyncServer;
using Xunit;

namespace Enterprise.Tests.JalneLia
{
    /// <summary>App rights, Wi-Fi users, user fields and invoice types, from behind the handshake.</summary>
    [Collection("JalneLia")]
    public class RightsJobTests : IDisposable
    {
        readonly SyncEnv env = new SyncEnv();

        public void Dispose() { env.Dispose(); }

        SyncConfig Config()
        {
            SyncConfig sc = new SyncConfig();
            sc.ReadConfig(env.Exe, env.Cmp, SyncEnv.Yr);
            return sc;
        }

        // Salesman rights open 013's rights dialog, whose user file is read back; the consumer
        // app needs the order setup.
        [Fact]
        public void AppRights_SalesmanThroughMS_ConsumerNeedsOrders()
        {
            env.SeedSoftware();
            env.SeedCompany(salesApp: true, consumerApp: true);
            SyncEnv.Sql(env.YrDir, "CREATE TABLE RKACCM01 (FIELD01 C(8), FIELD02 C(40), FIELD06 C(8), FIELD07 C(2), FIELD16 C(8))",
                "CREATE TABLE RKACCM08 (M08F01 C(8), M08F02 C(25))");
            env.Srv.AddUser(new AppUser { App = "S", NodeId = SyncEnv.Node, FIELD09 = "PHONE3", FIELD04 = "Mohan", STATUS = "A", Rights = { new AppRight { RID = 6, RNAME = "Order", ISRIGHTS = 1 } } });
            msyncMain m = new msyncMain(env.Exe);
            string message = "";
            Ui.Drive(() => m.SetAppRights_MS92("C", env.Cmp, SyncEnv.Yr, SyncEnv.YearList, false, false), Ui.Answer("OK", t => message = t));
            Assert.StartsWith("Order Required for Consumer App.", message);
            Ui.Drive(() => m.SetAppRights_MS92("S", env.Cmp, SyncEnv.Yr, SyncEnv.YearList, false, false),
                new Ui.Step { Name = "FrmUserRights filled", Act = x => x.Close(),
                    Match = x => x is global::LorbeDor.FrmUserRights && Ui.Field<DataGridView>(x, "dgvUsers").Rows.Count > 0 });
            Assert.Equal("PHONE3", m.dtSalesUser.Rows.Cast<DataRow>().Single()["Field09"].ToString());
        }

        /// <summary>The software and company, with one sales order user field (Remark) in the year's setup records.</summary>
        void SeedRemarkField(string moreTags = "")
        {
            env.SeedSoftware();
            env.SeedCompany();
            string xml = "<RKM41U><OS><A1>" + SyncEnv.Hidden("REMARK01RKACCT41OS01C200") + "</A1><A3>[Remark]</A3><A7>[H]</A7><B0>[1]</B0>" + moreTags + "</OS></RKM41U>";
            SyncEnv.Sql(env.YrDir, "CREATE TABLE rkyrxml (FIELD01 C(8), FIELD02 C(10), FIELD03 M)",
                "INSERT INTO rkyrxml (FIELD01, FIELD02, FIELD03) VALUES ('YM41', 'RKM41U', '" + xml + "')");
        }

        // The sales order user fields chosen are kept in MsyncUf.XML and a version request queued.
        [Fact]
        public void UserFieldSetup_WritesStoreAndRequest()
        {
            SeedRemarkField();
            SyncConfig sc = Config();
            Ui.Drive(() => new frmUserField(env.Cmp, SyncEnv.Yr, sc).ShowDialog(),
                Ui.On<frmUserField>(x =>
                {
                    DataGridView g = x.Controls.Find("dgv_OS_H_RKACCT41", true).OfType<DataGridView>().Single();
                    DataRow r = ((DataTable)g.DataSource).Rows[0];
                    r["IsActive"] = 1;
                    x.BindingContext[g.DataSource].EndCurrentEdit();
                    // Save is also the form's cancel button: its handler is run as the click runs it.
                    Ui.Call(x, "bntSave_Click", null, EventArgs.Empty);
                }),
                Ui.Answer("OK"));
            string store = Path.Combine(env.YrDir, "MsyncUf.XML");
            new EncrDecrHandler(env.Cmp).WFA_DecryptFile(store, store + ".plain", GlobalClass.EncryKey);
            DataSet ds = new DataSet();
            ds.ReadXml(store + ".plain");
            Assert.Equal("REMARK01", ds.Tables["OS_H_RKACCT41"].Rows[0]["FIELD01"].ToString());
            Assert.Equal("VER", SyncEnv.Query(env.YrDir, "SELECT R02F02 FROM RKANDR02").Rows[0][0].ToString().Trim());
        }

        // Empty setup values, "[]", read as no value, also in number columns.
        [Fact]
        public void UserFieldDetail_EmptyValuesLeftUnset()
        {
            SeedRemarkField("<B2>[]</B2><C2>[]</C2>");
            DataRow r = new UserFieldDetail().GenerateUserFieldDetail(new CompanySetup(SyncEnv.Yr), new DbHandler(env.Cmp), SyncEnv.Yr, Config()).Rows.Cast<DataRow>().Single();
            Assert.Equal("REMARK01", r["FIELD01"]);
            Assert.Equal(DBNull.Value, r["FIELD12"]);
            Assert.Equal(DBNull.Value, r["FIELD22"]);
        }

        // A version below 9.60, "9.5" as the program reads it, takes the setup records also where
        // the dot groups thousands.
        [Fact]
        public void OldVersionUnderGermanCulture_TakesTheSetupRecords()
        {
            SeedRemarkField();
            SyncConfig sc = Config();
            sc.MiracleVersionNo = "9.5";
            sc._mSetup = new CompanySetup(SyncEnv.Yr);
            System.Globalization.CultureInfo old = System.Threading.Thread.CurrentThread.CurrentCulture;
            File.WriteAllText(Path.Combine(env.YrDir, "RKACCM45I.XML"), "<ROOT_NODE><R1><A1>" + SyncEnv.Hidden("IT0000011SSSS") +
                "</A1><A2>[Tax Invoice]</A2><A9>[A]</A9><D2>[T]</D2><L6>[G]</L6></R1></ROOT_NODE>");
            DataTable dt, types;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                dt = new UserFieldDetail().GenerateUserFieldDetail(new CompanySetup(SyncEnv.Yr), new DbHandler(env.Cmp), SyncEnv.Yr, sc);
                types = new ReadExpenseInvoiceType().ReadDetail("RKACCM45I.XML", sc);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = old;
            }
            Assert.Equal("REMARK01", dt.Rows.Cast<DataRow>().Single()["FIELD01"]);
            Assert.Equal("Tax Invoice", types.Rows.Cast<DataRow>().Single()["FIELD02"].ToString());
        }

        // The invoice types chosen are kept in the year's store, where the sync reads them back.
        [Fact]
        public void SetInvExpense_StoresChosenInvoiceTypes()
        {
            env.SeedSoftware();
            env.SeedCompany();
            env.Setup("SSINVREQY");
            File.WriteAllText(Path.Combine(env.YrDir, "RKACCM45I.XML"), "<ROOT_NODE><R1><A1>" + SyncEnv.Hidden("IT0000011SSSS") +
                "</A1><A2>[Tax Invoice]</A2><A9>[A]</A9><D2>[T]</D2><L6>[G]</L6></R1></ROOT_NODE>");
            msyncMain m = new msyncMain(env.Exe);
            Ui.Drive(() => m.SetInvExpense(env.Cmp, SyncEnv.Yr, SyncEnv.YearList),
                Ui.On<frmInvExpense>(x =>
                {
                    ((DataTable)Ui.Field<DataGridView>(x, "dgInvoice").DataSource).Rows[0]["Select"] = true;
                    Ui.Click(x, "btnSave");
                }));
            SyncConfig sc = Config();
            sc._mSetup = new CompanySetup(SyncEnv.Yr) { _SSInvReq = true };
            MDataStructure md = new MDataStructure();
            md.FillGstExp_InvDetail(sc);
            Assert.Equal("Tax Invoice", md._GstInvoice.Rows.Cast<DataRow>().Single()["FIELD02"].ToString());
            Assert.Equal("RKACCM45", SyncEnv.Query(env.YrDir, "SELECT R02F02 FROM RKANDR02").Rows[0][0].ToString().Trim());
        }
    }
}
