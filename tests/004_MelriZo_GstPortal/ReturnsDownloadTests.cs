using System.Data;
using System.IO;
using System.Linq;
using Enterprise.Tests.MelriZoUploadProvider;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Enterprise.Tests.MelriZoGstPortal
{
    // GSTR-2A and GSTR-2B of the recipient through the portal DLL, from the supplier's GSTR-1, on
    // into DBF through BelneBex.
    public class ReturnsDownloadTests
    {
        const string Supplier = "24AAACB1234C1Z5", Buyer = "24AAACS5678D1Z2";

        // The supplier's GSTR-1 for the buyer, uploaded (and filed when asked); the buyer's year
        // folder is returned.
        static string Supply(Portal p, bool file = false)
        {
            string yr = p.Company("sup", Supplier);
            string json = Path.Combine(p.Dir, "g1.json");
            File.WriteAllText(json, Portal.Gstr1(Supplier, "032024", Portal.Invoice(Buyer, "S-1", "05-03-2024", 1000), Portal.Invoice(Buyer, "S-2", "06-03-2024", 2000)));
            Assert.NotEqual("", Portal.Mr("GSTR1_UploadGSTR1_VFP", "032024", json, yr, Supplier, "R1"));
            if (file)
            {
                p.Taxpayer(Supplier, "SUPPLIER AND CO", "ABCPM1234K");
                Assert.NotEqual("", Portal.Mr("GSTR1_Submit_VFP", "032024", "R1", yr));
            }
            return p.Company("buy", Buyer);
        }

        static string[] Invoices(string folder, string table)
        {
            return Provider.Query(folder, "SELECT * FROM " + table).Rows.Cast<DataRow>()
                .Select(r => r.ItemArray.OfType<string>().Select(v => v.Trim()).First(v => v.StartsWith("S-"))).OrderBy(v => v).ToArray();
        }

        [Fact]
        public void Gstr2A_LandsInDbf_AndTheJsonIsKept()
        {
            using (Portal p = new Portal())
            {
                string yr = Supply(p), dbf = p.Folder("g2a"), json = Path.Combine(p.Dir, "2a.json");
                Assert.True(1.Equals(Portal.Mr("DownloadGSTR2A_GP", Buyer, "032024", yr, dbf, json, "J")), Portal.LastError());
                Assert.Equal(new[] { "S-1", "S-2" }, Invoices(dbf, "G2AB2B"));
                Assert.Equal(Supplier, (string)JObject.Parse(File.ReadAllText(json))["b2b"][0]["ctin"]);
            }
        }

        [Fact]
        public void Gstr2A_OfAPeriodWithNothing_Returns2()
        {
            using (Portal p = new Portal())
            {
                string yr = Supply(p);
                Assert.Equal(2, Portal.Mr("DownloadGSTR2A_GP", Buyer, "022024", yr, p.Folder("g2a"), Path.Combine(p.Dir, "2a.json"), "J"));
                Assert.Equal("No records found for the return period 022024", Portal.LastError());
            }
        }

        [Fact]
        public void Gstr2B_OfTheFiledReturn_LeavesOutWhatImsRejected()
        {
            using (Portal p = new Portal())
            {
                string yr = Supply(p, true), rs = p.Folder("rs"), act = p.Folder("act"), dbf = p.Folder("g2b");
                Portal.Mr("IMS_getInvoices", Buyer, yr, rs);
                File.Copy(Path.Combine(rs, "ImsSection.dbf"), Path.Combine(act, "IMS_B2B.dbf"));
                Provider.Sql(act, "UPDATE IMS_B2B SET ACT = 'R' WHERE inum = 'S-2'");
                Assert.StartsWith("Reference_ID", (string)Portal.Mr("IMS_SaveAction", Buyer, yr, act));
                Assert.StartsWith("2B", (string)Portal.Mr("IMS_Generate2B", Buyer, yr, "032024"));

                Assert.True(1.Equals(Portal.Mr("DownloadGSTR2B_GP", Buyer, "032024", yr, dbf, Path.Combine(p.Dir, "2b.json"), "J")), Portal.LastError());
                Assert.Equal(new[] { "S-1" }, Invoices(dbf, "G2BB2B"));
            }
        }
    }
}
