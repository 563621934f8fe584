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
    
        [Fact]
        public void DeleteRefusesUsedMasterAndDeletesUnusedOne()
        {
            using (var a = new GarveRenCompany("Alpha", true))
            using (var b = new GarveRenCompany("Beta", false))
            {
                string unused = Import(b, Export(a, "RKACCM01", "AU000001", SyncType.Master, "ACCT"));
                Import(b, Export(a, "RKACCT41", "SS0000000001", SyncType.Transaction, "TRAN"));
                string party = GarveRenCompany.Query(b.Year, "SELECT FIELD04 FROM RKACCT41").Rows[0][0].ToString().Trim();

                var used = new global::GarveRen.Delete.DeleteHandler(new Parameters { DBFName = "RKACCM01", Actual_Code_of_Imported_Entity = party, Action = global::GarveRen.Action.D }, b.Open());
                Assert.False(used.Delete(true, true));
                Assert.Equal("Record exist in RKACCT41", used.validationError);
                Assert.Single(GarveRenCompany.Query(b.Year, "SELECT * FROM RKACCM01 WHERE FIELD01 = '" + party + "'").Rows);

                Assert.True(new global::GarveRen.Delete.DeleteHandler(new Parameters { DBFName = "RKACCM01", Actual_Code_of_Imported_Entity = unused, Action = global::GarveRen.Action.D }, b.Open()).Delete(true, true));
                Assert.Empty(GarveRenCompany.Query(b.Year, "SELECT * FROM RKACCM01 WHERE FIELD01 = '" + unused + "'").Rows);
                Assert.Empty(GarveRenCompany.Query(b.Folder, "SELECT * FROM RKACCGID WHERE FIELD02 = '" + unused + "'").Rows);
            }
        }
    
        [Fact]
        public void DeletingGroupDeletesItsLinkedAccount()
        {
            using (var a = new GarveRenCompany("Alpha", true))
            {
                GarveRenCompany.Exec(a.Year, "INSERT INTO RKACCM11 (FIELD01, FIELD25) VALUES ('GR000001', 'AU000001')");
                Assert.True(new global::GarveRen.Delete.DeleteHandler(new Parameters { DBFName = "RKACCM11", Actual_Code_of_Imported_Entity = "GR000001", Action = global::GarveRen.Action.D }, a.Open()).Delete(true, true));
                Assert.Empty(GarveRenCompany.Query(a.Year, "SELECT * FROM RKACCM11").Rows);
                Assert.Empty(GarveRenCompany.Query(a.Year, "SELECT * FROM RKACCM01 WHERE FIELD01 = 'AU000001'").Rows);
            }
        }

        [Fact]
        public void DeleteRefusesVoucherInGstFreezeWhoseTransferDatesAreEmpty()
        {
            using (var a = new GarveRenCompany("Alpha", true))
            {
                GarveRenCompany.Exec(a.Year, "UPDATE RKACCT41 SET FIELD98 = 'A1'",
                    "INSERT INTO RKYRMM (FIELD01, FIELD02, FIELD03) VALUES ('GSTDFREEZE', '01/04/2025,31/03/2026', 'GST00001')",
                    "INSERT INTO RKACCT53 (T53F01) VALUES ('SS0000000001')");
                var delete = new global::GarveRen.Delete.DeleteHandler(new Parameters { DBFName = "RKACCT41", Actual_Code_of_Imported_Entity = "SS0000000001", SubVoucherType = "SS", Action = global::GarveRen.Action.D }, a.Open());
                Assert.False(delete.Delete(true, true));
                Assert.Equal("Voucher is in GST data freeze range;cannot Add,Modify or Delete", delete.validationError);
                Assert.Single(GarveRenCompany.Query(a.Year, "SELECT * FROM RKACCT41").Rows);
            }
        }

        [Fact]
        public void VoucherActionsSetBankDateOptionalFormAndAudit()
        {
            const string vou = "SS0000000001";
            using (var a = new GarveRenCompany("Alpha", true))
            {
                GlobalDataHolder global = a.Open();
                var parameters = new Parameters { DBFName = "RKACCT41", Actual_Code_of_Imported_Entity = vou, SubVoucherType = "SS" };

                Assert.True(new VouBase(vou, "B", "SS", global, parameters) { BRDate = new DateTime(2025, 5, 10), EntryNumber = "0001" }.TakeAction());
                Assert.Equal(new DateTime(2025, 5, 10), GarveRenCompany.Query(a.Year, "SELECT FIELD22 FROM RKACCT01 WHERE FIELD09 = '0001'").Rows[0][0]);

                Assert.True(new VouBase(vou, "O", "SS", global, parameters) { OptionalFlag = "1" }.TakeAction());
                Assert.Equal("1", GarveRenCompany.Query(a.Year, "SELECT FIELD75 FROM RKACCT41").Rows[0][0].ToString());
                Assert.Equal("X", GarveRenCompany.Query(a.Year, "SELECT FIELD04 FROM RKACCT02").Rows[0][0].ToString());
                // the optional voucher's debit leaves the party's balance
                Assert.Equal(0m, Convert.ToDecimal(GarveRenCompany.Query(a.Year, "SELECT MB1F98 FROM RKACAMB1 WHERE MB1F01 = 'AP000001'").Rows[0][0]));

                Assert.True(new VouBase(vou, "F", "SS", global, parameters) { FormNo = "F-12", FormDate = new DateTime(2025, 6, 1) }.TakeAction());
                Assert.Equal("F-12", GarveRenCompany.Query(a.Year, "SELECT T49F02C FROM RKACCT49 WHERE T49F00 = 'H' AND T49F01 = '" + vou + "'").Rows[0][0].ToString().Trim());

                Assert.True(new VouBase(vou, "U", "SS", global, parameters) { AuditFlag = "A" }.TakeAction());
                var audited = new VouBase(vou, "B", "SS", global, parameters) { BRDate = new DateTime(2025, 5, 11), EntryNumber = "0001" };
                Assert.False(audited.TakeAction());
                Assert.Equal("Audited Voucher can not be modified or deleted.", audited._errMsg);
            }
        }
    
        [Fact]
        public void ImportKeepsZoomingRecords()
        {
            using (var a = new GarveRenCompany("Alpha", true))
            using (var b = new GarveRenCompany("Beta", false))
            {
                string voucher = Import(b, Export(a, "RKACCT41", "SS0000000001", SyncType.Transaction, "TRAN"));
                DataRow z01 = GarveRenCompany.Query(b.Year, "SELECT * FROM RKACCZ01").Rows.Cast<DataRow>().Single();
                Assert.Equal(voucher, z01["ZM01F04"].ToString().Trim());
                Assert.Equal("YR.RKACCT41", z01["ZM01F03"].ToString().Trim());
                Assert.Equal("TRAN", z01["ZM01F05"].ToString().Trim());
                Assert.Equal("A", z01["ZM01F06"].ToString().Trim());
                Assert.Equal(1, Convert.ToInt32(z01["ZM01F12"]));

                string party = GarveRenCompany.Query(b.Year, "SELECT FIELD04 FROM RKACCT41").Rows[0][0].ToString().Trim();
                var links = GarveRenCompany.Query(b.Year, "SELECT ZC01F03, ZC01F04, ZC01F05 FROM RKZC01").AsEnumerable().Select(r => r[0].ToString().Trim() + ":" + r[1].ToString().Trim() + ":" + r[2].ToString().Trim()).ToList();
                Assert.Contains("AA:" + party + ":TRAN-A", links);
                Assert.Contains("AN:.T.:TRAN-A", links);
                Assert.Contains("AS:0:TRAN-A", links);
            }
        }

        [Fact]
        public void ImportKeepsApostropheInVoucherDetailMemo()
        {
            using (var a = new GarveRenCompany("Alpha", true))
            using (var b = new GarveRenCompany("Beta", false))
            {
                foreach (var c in new[] { a, b })
                    GarveRenCompany.Exec(c.Folder,
                        "INSERT INTO RKSYS14 (FIELD01, FIELD07) VALUES ('RKACCT49', 'T49F01')",
                        "INSERT INTO RKSYS17 (S17F00, S17F01, S17F02, S17F03, S17F11, S17F12, S17F20) VALUES ('Q050', 'RKACCT41', 'RKACCT49', 'FIELD01', .F., .F., 'T41')",
                        "INSERT INTO RKSYS17 (S17F00, S17F01, S17F02, S17F03, S17F11, S17F12, S17F20) VALUES ('Q051', 'RKACCT49', 'RKACCT41', 'T49F01', .T., .F., 'T41')",
                        "INSERT INTO RKSYS17 (S17F00, S17F01, S17F02, S17F03, S17F11, S17F12, S17F17, S17F20) VALUES ('Q196', 'RKACCT49', 'RKACCT41', 'T49F02C', .T., .F., 'M', 'T41')");
                GarveRenCompany.Exec(a.Year, "INSERT INTO RKACCT49 (T49F00, T49F01, T49F02C) VALUES ('H', 'SS0000000001', 'D''Souza Transport')");
                string voucher = Import(b, Export(a, "RKACCT41", "SS0000000001", SyncType.Transaction, "TRAN"));
                DataRow t49 = GarveRenCompany.Query(b.Year, "SELECT * FROM RKACCT49").Rows.Cast<DataRow>().Single();
                Assert.Equal(voucher, t49["T49F01"].ToString().Trim());
                Assert.Equal("D'Souza Transport", t49["T49F02C"].ToString().Trim());
            }
        }

        [Fact]
        public void ExportCarriesEveryConnectionOfAVoucherLine()
        {
            using (var a = new GarveRenCompany("Alpha", true))
            {
                GarveRenCompany.Exec(a.Folder,
                    "INSERT INTO RKSYS14 (FIELD01, FIELD07) VALUES ('RKACCT12', 'T12FLD02')",
                    "INSERT INTO RKSYS17 (S17F00, S17F01, S17F02, S17F03, S17F11, S17F12, S17F20) VALUES ('Q060', 'RKACCT41', 'RKACCT12', 'FIELD01', .F., .T., 'T41')",
                    "INSERT INTO SOLMEZA03 (SY3F01, SY3F02, SY3F03, SY3F04) VALUES ('RKACCT12', 'T12FLD04', 'EI_GUID_P', 'YRT41')",
                    "INSERT INTO SOLMEZA03 (SY3F01, SY3F02, SY3F03, SY3F04) VALUES ('RKACCT12', 'T12FLD06', 'EI_GUID_C', 'YRT41')");
                GarveRenCompany.Exec(a.Year, "DROP TABLE RKACCT12",
                    "CREATE TABLE RKACCT12.DBF (T12FLD02 C(3), T12FLD03 C(10), T12FLD04 C(16), T12FLD05 C(10), T12FLD06 C(16))",
                    "INSERT INTO RKACCT12 (T12FLD02, T12FLD04, T12FLD06) VALUES ('TSV', 'SS00000000010001', 'SI00000000010001')",
                    "INSERT INTO RKACCT12 (T12FLD02, T12FLD04, T12FLD06) VALUES ('TSV', 'SS00000000010001', 'SI00000000020001')");
                string packet = Export(a, "RKACCT41", "SS0000000001", SyncType.Transaction, "TRAN");
                var links = GarveRenCompany.Query(packet, "SELECT T12FLD06 FROM RKACCT12").AsEnumerable().Select(r => r[0].ToString().Trim()).OrderBy(c => c).ToList();
                Assert.Equal(new[] { "SI00000000010001", "SI00000000020001" }, links);
            }
        }

        [Fact]
        public void NewUserFieldPassesWithItsUserMasterWhenMasterRowIsInImport()
        {
            using (var a = new GarveRenCompany("Alpha", true))
            using (var b = new GarveRenCompany("Beta", false))
            {
                GarveRenCompany.Exec(b.Year, "DROP TABLE RKACCM41",
                    "CREATE TABLE RKACCM41.DBF (FIELD01 M, FIELD02 M, FIELD04 M, FIELD07 M, FIELD10 N(5), FIELD11 M, FIELD12 M, FIELD13 M, FIELD30 M, FIELD31 M, FIELD32 M, FIELD91 L)",
                    "INSERT INTO RKACCM41 (FIELD01, FIELD02, FIELD04, FIELD10, FIELD13, FIELD91) VALUES ('UMCOLOUR', 'UM000001', 'U', -1, 'Colour', .T.)",
                    "INSERT INTO RKACCM41 (FIELD01, FIELD02, FIELD04, FIELD10, FIELD13, FIELD91) VALUES ('UMCOLOUR', 'UM000002', 'C', 0, 'NAME', .T.)");
                string packet = Export(a, "RKACCM01", "AP000001", SyncType.Master, "ACCT");
                GlobalDataHolder global = b.Open();
                global.listOfSYS14.Add(new RKSYS14 { FIELD01 = "UMCOLOUR", FIELD05 = "U" });
                var import = new Sync_ImportHandler(new Parameters { ImportLocation = packet }, global);

                var m41 = new DataTable("RKACCM41");
                foreach (string c in new[] { "FIELD01", "FIELD02", "FIELD04", "FIELD07", "FIELD11", "FIELD12", "FIELD13", "FIELD30", "FIELD31", "FIELD32", "EI_M4102", "EI_M4103" })
                    m41.Columns.Add(c, typeof(string));
                m41.Columns.Add("FIELD10", typeof(decimal));
                m41.Columns.Add("FIELD91", typeof(bool));
                m41.Columns.Add("EI_M4101", typeof(bool));
                m41.Columns.Add("EI_M4104", typeof(bool));
                DataRow field = m41.Rows.Add("UF01", "XF000001", "C", "Colour", "N", "UMCOLOUR", "Colour", "UF01", "RKACCT41", "", "", "", 0m, false, true, false);
                DataRow master = m41.Rows.Add("UMCOLOUR", "XM000001", "U", "", "", "", "Colour", "", "", "", "", "", -1m, true, false, false);
                DataRow sub = m41.Rows.Add("UMCOLOUR", "XM000002", "C", "", "", "", "NAME", "", "", "", "", "", 0m, true, false, false);
                import.dsDataToImport.Tables.Add(m41);

                import.Validate_UserField_UserMaster();

                Assert.Equal("", field["EI_M4102"].ToString());
                Assert.Equal("A", field["EI_M4103"].ToString());
                Assert.Equal("UM000001", master["FIELD02"].ToString());
                Assert.Equal("UM000002", sub["FIELD02"].ToString());
            }
        }

        [Fact]
        public void ZoomingRecordOfAccountWhoseCodeHasApostrophe()
        {
            using (var a = new GarveRenCompany("Alpha", true))
            {
                GarveRenCompany.Exec(a.Year, "INSERT INTO RKACCM01 (FIELD01, FIELD02) VALUES ('D''SOUZA', 'D''Souza Stores')");
                var parameters = new Parameters { DBFName = "RKACCM01", CodeFieldName = "FIELD01", Actual_Code_of_Imported_Entity = "D'SOUZA", EntryType = "ACCT" };
                new ZoomingHandler(a.Open(), parameters).AddZoomingRecord();
                DataRow z01 = GarveRenCompany.Query(a.Year, "SELECT * FROM RKACCZ01").Rows.Cast<DataRow>().Single();
                Assert.Equal("D'SOUZA", z01["ZM01F04"].ToString().Trim());
                Assert.Equal(4, Convert.ToInt32(z01["ZM01F12"]));
            }
        }
    }
}
