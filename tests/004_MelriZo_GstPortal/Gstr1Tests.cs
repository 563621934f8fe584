using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Enterprise.Tests.MelriZoUploadProvider;
using Xunit;

namespace Enterprise.Tests.MelriZoGstPortal
{
    // GSTR-1 through the portal DLL: the entries the host calls, with the portal stand-in.
    public class Gstr1Tests
    {
        const string Supplier = "24AAACB1234C1Z5", Buyer = "24AAACS5678D1Z2", Pan = "ABCPM1234K";

        static string Upload(Portal p, string yr, params string[] b2b)
        {
            string json = Path.Combine(p.Dir, "g1.json");
            File.WriteAllText(json, Portal.Gstr1(Supplier, "032024", b2b));
            return (string)Portal.Mr("GSTR1_UploadGSTR1_VFP", "032024", json, yr, Supplier, "R1");
        }

        [Fact]
        public void Upload_ThenSummary_FillsGstr1MainAndSub()
        {
            using (Portal p = new Portal())
            {
                string yr = p.Company("sup", Supplier);
                string refId = Upload(p, yr, Portal.Invoice(Buyer, "S-1", "05-03-2024", 1000), Portal.Invoice(Buyer, "S-2", "06-03-2024", 2000));
                Assert.False(string.IsNullOrEmpty(refId), Portal.LastError());
                Assert.Equal("GSTR1#C#11-04-2024#C#RTF", Portal.Mr("GSTR1_CheckStatus", "032024", 0, yr));
                Assert.EndsWith("#C#" + refId + "#C#P", (string)Portal.Mr("GSTR1_PrepareOffline", "032024", 0, yr));

                string rs = p.Folder("rs");
                Assert.Equal(Path.Combine(rs, "GSTR1Main.dbf") + "#C#" + Path.Combine(rs, "GSTR1Sub.dbf"), Portal.Mr("GSTR1_GetGSTR1Summary", "032024", "R1", rs, 0, yr));
                DataRow main = Provider.Query(rs, "SELECT * FROM GSTR1Main").Rows.Cast<DataRow>().Single();
                Assert.Equal("B2B", ((string)main["sec_nm"]).Trim());
                Assert.Equal(Supplier, ((string)main["gstin"]).Trim());
                Assert.Equal(2m, main["ttl_rec"]);
                Assert.Equal(3000m, main["ttl_tax"]);
                Assert.Equal(270m, main["ttl_cgst"]);
                Assert.Equal(3540m, main["ttl_val"]);
                DataRow sub = Provider.Query(rs, "SELECT * FROM GSTR1Sub").Rows.Cast<DataRow>().Single();
                Assert.Equal("B2B_4A", ((string)sub["sec_nm_s"]).Trim());
                Assert.Equal(1m, sub["srno"]);
            }
        }

        [Fact]
        public void Submit_FilesWithEvc_ThenUploadIsRefused()
        {
            using (Portal p = new Portal())
            {
                string yr = p.Company("sup", Supplier);
                p.Taxpayer(Supplier, "SUPPLIER AND CO", Pan);
                Assert.NotEqual("", Upload(p, yr, Portal.Invoice(Buyer, "S-1", "05-03-2024", 1000)));

                string filed = (string)Portal.Mr("GSTR1_Submit_VFP", "032024", "R1", yr);
                Assert.StartsWith("Ref. ID. : AA24032024", filed);
                Assert.Equal("FIL", Portal.Mr("GSTR1_CheckStatus", "032024", 1, yr));

                Assert.Equal("", Upload(p, yr, Portal.Invoice(Buyer, "S-2", "06-03-2024", 500)));
                Assert.Equal("GSTR1 status is Filed, so can't Upload.", Portal.LastError());
            }
        }

        [Fact]
        public void ErrorFile_MadeOnce_ThenDownloadedAsZip()
        {
            using (Portal p = new Portal())
            {
                string yr = p.Company("sup", Supplier);
                Upload(p, yr, Portal.Invoice(Buyer, "S-1", "05-03-2024", 1000), Portal.Invoice("24BADGSTIN", "S-9", "05-03-2024", 10));
                Assert.EndsWith("#C#PE", (string)Portal.Mr("GSTR1_PrepareOffline", "032024", 0, yr));
                string rs = p.Folder("rs");

                Assert.Equal("1", Portal.Mr("GSTR1_DownloadGSTR1ErrorFile_VFP", "032024", rs, yr));
                Assert.Equal("GSTR1 error file is download at : " + Path.Combine(rs, "GSTR1_ERR.ZIP"), Portal.Mr("GSTR1_DownloadGSTR1ErrorFile_VFP", "032024", rs, yr));
                using (ZipArchive zip = ZipFile.OpenRead(Path.Combine(rs, "GSTR1_ERR.ZIP")))
                using (StreamReader r = new StreamReader(zip.Entries.Single().Open()))
                {
                    string errors = r.ReadToEnd();
                    Assert.Contains("24BADGSTIN", errors);
                    Assert.DoesNotContain("S-1", errors);
                }
            }
        }

        [Fact]
        public void Reset_ClearsTheUploads_SoASecondResetFindsNothing()
        {
            using (Portal p = new Portal())
            {
                string yr = p.Company("sup", Supplier);
                Assert.NotEqual("", Upload(p, yr, Portal.Invoice(Buyer, "S-1", "05-03-2024", 1000)));
                Assert.Equal("GSTR1#C#11-04-2024#C#NF", Portal.Mr("GSTR1_ResetGSTR1_VFP", "032024", Supplier, yr));
                Assert.Equal("", Portal.Mr("GSTR1_GetFormDetails", "032024", yr));

                Assert.Equal("", Portal.Mr("GSTR1_ResetGSTR1_VFP", "032024", Supplier, yr));
                Assert.Equal("No offline transaction for the given return period", Portal.LastError());
            }
        }

        [Theory]
        [InlineData("132024", "Invalid return period : 132024, it should be in MMYYYY format.")]
        [InlineData("0324", "Invalid return period : 0324, it should be in MMYYYY format.")]
        public void BadPeriod_IsRefusedBeforeThePortal(string period, string error)
        {
            using (Portal p = new Portal())
            {
                Assert.Equal("", Portal.Mr("GSTR1_CheckStatus", period, 0, p.Company("sup", Supplier)));
                Assert.Equal(error, Portal.LastError());
            }
        }

        [Fact]
        public void FileOfAnotherPeriod_IsRefused()
        {
            using (Portal p = new Portal())
            {
                string yr = p.Company("sup", Supplier);
                string json = Path.Combine(p.Dir, "g1.json");
                File.WriteAllText(json, Portal.Gstr1(Supplier, "022024", Portal.Invoice(Buyer, "S-1", "05-02-2024", 1000)));
                Assert.Equal("", Portal.Mr("GSTR1_UploadGSTR1_VFP", "032024", json, yr, Supplier, "R1"));
                Assert.Equal("Return period of json file : 022024 and given return period : 032024 should be same.", Portal.LastError());
            }
        }
    }
}
