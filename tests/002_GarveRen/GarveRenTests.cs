using System;
using System.Data;
using System.IO;
using System.Linq;
using GarveRen;
using Xunit;

namespace Enterprise.Tests.GarveRen
{
    public class GarveRenTests
    {
        // Exports one entity of the company the way the sync agent does: configure, the three stages.
        internal static string Export(GarveRenCompany company, string dbf, string code, SyncType type, string entryType, global::GarveRen.Action action = global::GarveRen.Action.A)
        {
            string packet = Directory.CreateDirectory(Path.Combine(company.Folder, "DSYNC", Guid.NewGuid().ToString("N"))).FullName;
            GlobalDataHolder global = company.Open();
            global.dbHandler_Export = new global::RenteZo.DbHandler(packet);
            var parameters = new Parameters { SyncType = type, Action = action, DBFName = dbf, CodeFieldName = "FIELD01", EntryType = entryType, Code_of_Exported_Entity = code, ExportLocation = packet, SubVoucherType = type == SyncType.Transaction ? "SS" : "" };
            var export = new Sync_ExportHandler(parameters, global);
            export.Configure(new DBFInformation { Name = dbf, CodeFieldName = "FIELD01", Data = global.GetData(dbf, "SELECT * FROM " + dbf + " WHERE FIELD01 = '" + code + "'") });
            export.Process_Before();
            export.Process();
            export.Process_After();
            return packet;
        }

        internal static string Import(GarveRenCompany company, string packet)
        {
            return new Sync_ImportHandler(new Parameters { ImportLocation = packet }, company.Open()).Import();
        }

        [Fact]
        public void ExportWritesMasterAndVoucherPackets()
        {
            using (var a = new GarveRenCompany("Alpha", true))
            {
                string account = Export(a, "RKACCM01", "AP000001", SyncType.Master, "ACCT");
                var info = GarveRenCompany.Query(account, "SELECT * FROM SYNCEXPINFO").AsEnumerable().ToDictionary(r => r["FIELD01"].ToString().Trim(), r => r["FIELD02"].ToString().Trim());
                Assert.Equal("M", info["SYNCTYPE"]);
                Assert.Equal("Ramesh Traders", info["ACCOUNTNAME"].Trim());
                Assert.Equal("AP000001", GarveRenCompany.Query(account, "SELECT FIELD01 FROM RKACCM01").Rows[0][0].ToString());
                Assert.True(File.Exists(Path.Combine(account, "CODECURSOR.DBF")) && File.Exists(Path.Combine(account, "RKACCM00.DBF")));

                string voucher = Export(a, "RKACCT41", "SS0000000001", SyncType.Transaction, "TRAN");
                Assert.Equal(2, GarveRenCompany.Query(voucher, "SELECT * FROM RKACCT01").Rows.Count);
                Assert.Equal("IC000001", GarveRenCompany.Query(voucher, "SELECT FIELD03 FROM RKACCT02").Rows[0][0].ToString());
                Assert.Equal(2, GarveRenCompany.Query(voucher, "SELECT * FROM RKACCM01").Rows.Count);
                // every exported master and the voucher carry a GUID, kept in the company's RKACCGID
                Assert.Equal(4, GarveRenCompany.Query(voucher, "SELECT * FROM RKACCGID").Rows.Count);
                Assert.Equal(4, GarveRenCompany.Query(a.Folder, "SELECT * FROM RKACCGID").Rows.Count);
            }
        }
    
        [Fact]
        public void ImportRemapsCodesAppendsAndUpdatesOnSecondImport()
        {
            using (var a = new GarveRenCompany("Alpha", true))
            using (var b = new GarveRenCompany("Beta", false))
            {
                string party = Import(b, Export(a, "RKACCM01", "AP000001", SyncType.Master, "ACCT"));
                Assert.NotEqual("AP000001", party);
                Assert.Equal("Ramesh Traders", GarveRenCompany.Query(b.Year, "SELECT FIELD02 FROM RKACCM01 WHERE FIELD01 = '" + party + "'").Rows[0][0].ToString().Trim());
                string guid = GarveRenCompany.Query(a.Folder, "SELECT FIELD03 FROM RKACCGID WHERE FIELD02 = 'AP000001'").Rows[0][0].ToString();
                Assert.Equal(party, GarveRenCompany.Query(b.Folder, "SELECT FIELD02 FROM RKACCGID WHERE FIELD03 = '" + guid + "'").Rows[0][0].ToString().Trim());

                string voucher = Import(b, Export(a, "RKACCT41", "SS0000000001", SyncType.Transaction, "TRAN"));
                DataTable t41 = GarveRenCompany.Query(b.Year, "SELECT * FROM RKACCT41");
                Assert.Equal(voucher, t41.Rows[0]["FIELD01"].ToString().Trim());
                Assert.Equal(party, t41.Rows[0]["FIELD04"].ToString().Trim());
                DataTable t01 = GarveRenCompany.Query(b.Year, "SELECT FIELD03 FROM RKACCT01 WHERE FIELD01 = '" + voucher + "'");
                Assert.Equal(2, t01.Rows.Count);
                Assert.Contains(party, t01.AsEnumerable().Select(r => r[0].ToString().Trim()));
                Assert.Equal(2, GarveRenCompany.Query(b.Year, "SELECT * FROM RKACCM01").Rows.Count);
                Assert.Single(GarveRenCompany.Query(b.Year, "SELECT * FROM RKACCM21").Rows);

                GarveRenCompany.Exec(a.Year, "UPDATE RKACCM01 SET FIELD02 = 'Ramesh Traders Pvt' WHERE FIELD01 = 'AP000001'");
                Assert.Equal(party, Import(b, Export(a, "RKACCM01", "AP000001", SyncType.Master, "ACCT", global::GarveRen.Action.E)));
                DataTable m01 = GarveRenCompany.Query(b.Year, "SELECT FIELD02 FROM RKACCM01 WHERE FIELD01 = '" + party + "'");
                Assert.Equal("Ramesh Traders Pvt", m01.Rows.Cast<DataRow>().Single()[0].ToString().Trim());
            }
        }
    }
}
