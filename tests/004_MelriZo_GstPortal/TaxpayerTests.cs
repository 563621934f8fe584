using System;
using System.Data;
using System.IO;
using System.Linq;
using Enterprise.Tests.MelriZoUploadProvider;
using Xunit;

namespace Enterprise.Tests.MelriZoGstPortal
{
    // A party's taxpayer details and return status from the portal into RKGSTR05/06, signed in and
    // not; its returns are the GSTR-1 it filed at the portal.
    public class TaxpayerTests
    {
        const string Party = "24AAACB1234C1Z5", Company = "24AAACS5678D1Z2";

        static string Year(Portal p)
        {
            string yr = p.Company("co", Company);
            Provider.Sql(yr,
                "CREATE TABLE RKGSTR05 (GR05F01 C(10), GR05F02 C(10), GR05F03 C(15), GR05F04 C(20), GR05F05 T, GR05F06 C(100), GR05F07 C(100), GR05F08 C(10), GR05F09 D, GR05F10 D, " +
                "GR05F11 C(30), GR05F12 C(100), GR05F13 C(100), GR05F14 C(254), GR05F15 C(254), GR05F16 C(254), GR05F17 C(50), GR05F18 T, GR05F19 C(1))",
                "CREATE TABLE RKGSTR06 (GR06F01 C(10), GR06F02 C(6), GR06F03 C(10), GR06F04 C(20), GR06F05 D)");
            return yr;
        }

        [Theory]
        [InlineData("W")]
        [InlineData("O")]
        public void DetailsAndReturnStatus_LandInRkgstr05And06(string login)
        {
            using (Portal p = new Portal())
            {
                p.Taxpayer(Party, "SUPPLIER AND CO", "ABCPM1234K");
                string sup = p.Company("sup", Party), json = Path.Combine(p.Dir, "g1.json");
                File.WriteAllText(json, Portal.Gstr1(Party, "032024", Portal.Invoice(Company, "S-1", "05-03-2024", 1000)));
                Assert.NotEqual("", Portal.Mr("GSTR1_UploadGSTR1_VFP", "032024", json, sup, Party, "R1"));
                Assert.NotEqual("", Portal.Mr("GSTR1_Submit_VFP", "032024", "R1", sup));
                string yr = Year(p);

                Assert.True(1.Equals(Portal.Mr("GP_GetTPDetails", yr, Party, "P001", login)), Portal.LastError());
                DataRow r = Provider.Query(yr, "SELECT * FROM RKGSTR05").Rows.Cast<DataRow>().Single();
                Assert.Equal(Party, ((string)r["GR05F03"]).Trim());
                Assert.Equal("SUPPLIER AND CO", ((string)r["GR05F07"]).Trim());
                Assert.Equal(new DateTime(2017, 7, 1), r["GR05F09"]);

                Assert.True(1.Equals(Portal.Mr("GP_GetTPReturnStatus", yr, Party, "2023-24", "P001", login)), Portal.LastError());
                DataRow s = Provider.Query(yr, "SELECT * FROM RKGSTR06").Rows.Cast<DataRow>().Single();
                Assert.Equal(new[] { "032024", "GSTR1", "Filed" }, new[] { "GR06F02", "GR06F03", "GR06F04" }.Select(c => ((string)s[c]).Trim()));
                Assert.Equal(DateTime.Today, s["GR06F05"]);
            }
        }

        // A party keyed by its GSTIN alone is refreshed without the row of the account that has
        // the same GSTIN.
        [Fact]
        public void DetailsByGstin_KeepTheAccountsRow()
        {
            using (Portal p = new Portal())
            {
                p.Taxpayer(Party, "SUPPLIER AND CO", "ABCPM1234K");
                string yr = Year(p);
                Provider.Sql(yr, "INSERT INTO RKGSTR05 (GR05F01, GR05F03, GR05F04) VALUES ('P001', '" + Party + "', 'Active')");
                Assert.True(1.Equals(Portal.Mr("GP_GetTPDetails", yr, Party, Party, "O")), Portal.LastError());
                Assert.Equal(new[] { "", "P001" }, Provider.Query(yr, "SELECT GR05F01 FROM RKGSTR05").Rows.Cast<DataRow>()
                    .Select(r => Convert.ToString(r[0]).Trim()).OrderBy(c => c));
            }
        }

        [Fact]
        public void UnknownParty_IsAnError()
        {
            using (Portal p = new Portal())
            {
                Assert.Equal(0, Portal.Mr("GP_GetTPDetails", Year(p), "27AAACZ9999Z1Z9", "P001", "W"));
                Assert.Equal("No records found for GSTIN 27AAACZ9999Z1Z9", Portal.LastError());
            }
        }
    }
}
