using System.Data;
using System.Linq;
using GarveRen;
using Xunit;

namespace Enterprise.Tests.GarveRen
{
    /// <summary>
    /// The rules the import rests on: link conditions, new codes, the GUID map.
    /// </summary>
    public class ImportRulesTests
    {
        [Theory]
        [InlineData("!m.oYear._TDS AND (m.oYear._JWIN OR m.oYear._JWOUT)", "_JWOUT=Y", true)]
        [InlineData("m.oYear._SELBTYPE == 'R'", "_SELBTYPE=R", true)]
        [InlineData("m.oYear._SELBTYPE <> 'R'", "_SELBTYPE=R", false)]
        [InlineData(".F.", "", false)]
        public void LinkConditionFollowsYearSetup(string condition, string setup, bool expected)
        {
            using (var a = new GarveRenCompany("Alpha", false))
            {
                GarveRenCompany.Exec(a.Folder, "UPDATE RKSYS17 SET S17F13 = '" + condition.Replace("'", "\"") + "' WHERE S17F00 = 'Q011'");
                foreach (string pair in setup.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries))
                    GarveRenCompany.Exec(a.Year, "INSERT INTO RKSYSF02 (FIELD04, FIELD13) VALUES ('" + pair.Split('=')[0] + "', '" + pair.Split('=')[1] + "')");
                GlobalDataHolder global = a.Open();
                Assert.Equal(expected, global.EvaluateCondition_S17F13("Q011"));

                var handler = new Sync_CommonHandler(SynchronizationType.Export, global);
                handler.Open_Environment();
                Assert.Equal(expected, handler.listOfS17.Any(i => i.S17F00 == "Q011"));
            }
        }

        [Theory]
        [InlineData("RKACCM01", "AP000001", SyncType.Master, "ACCT", 8)]
        [InlineData("RKACCM21", "IC000001", SyncType.Master, "PROD", 8)]
        [InlineData("RKACCT41", "SS0000000001", SyncType.Transaction, "TRAN", 12)]
        public void NewCodeKeepsPrefixAndLengthOfItsTable(string dbf, string code, SyncType type, string entryType, int length)
        {
            using (var a = new GarveRenCompany("Alpha", true))
            using (var b = new GarveRenCompany("Beta", false))
            {
                string newCode = GarveRenTests.Import(b, GarveRenTests.Export(a, dbf, code, type, entryType));
                Assert.NotEqual(code, newCode);
                Assert.Equal(length, newCode.Length);
                Assert.StartsWith(code.Substring(0, 2), newCode);
                Assert.Single(GarveRenCompany.Query(b.Year, "SELECT * FROM " + dbf + " WHERE FIELD01 = '" + newCode + "'").Rows);
            }
        }

        [Fact]
        public void GuidMapKeepsCodeAndAddsNoRowOnRepeatedAdd()
        {
            using (var a = new GarveRenCompany("Alpha", true))
            using (var b = new GarveRenCompany("Beta", false))
            {
                string first = GarveRenTests.Import(b, GarveRenTests.Export(a, "RKACCM21", "IC000001", SyncType.Master, "PROD"));
                string second = GarveRenTests.Import(b, GarveRenTests.Export(a, "RKACCM21", "IC000001", SyncType.Master, "PROD"));
                Assert.Equal(first, second);
                Assert.Single(GarveRenCompany.Query(b.Year, "SELECT * FROM RKACCM21").Rows);
                Assert.Single(GarveRenCompany.Query(b.Folder, "SELECT * FROM RKACCGID").Rows);
            }
        }
    
        [Fact]
        public void GuidMapRefusesNewVoucherImportedBefore()
        {
            using (var a = new GarveRenCompany("Alpha", true))
            using (var b = new GarveRenCompany("Beta", false))
            {
                string packet = GarveRenTests.Export(a, "RKACCT41", "SS0000000001", SyncType.Transaction, "TRAN");
                GarveRenTests.Import(b, packet);
                var refused = Assert.Throws<DesktopSynchronizationException>(() => GarveRenTests.Import(b, packet));
                Assert.Equal("Already Imported", refused.Message);
                Assert.Single(GarveRenCompany.Query(b.Year, "SELECT * FROM RKACCT41").Rows);
            }
        }
    }
}
