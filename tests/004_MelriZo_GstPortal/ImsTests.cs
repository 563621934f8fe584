using System.Data;
using System.IO;
using System.Linq;
using Enterprise.Tests.MelriZoUploadProvider;
using Xunit;

namespace Enterprise.Tests.MelriZoGstPortal
{
    // IMS through the portal DLL: the supplier's GSTR-1 reaches the recipient's IMS, where the
    // recipient's actions are saved from IMS_B2B.dbf and their status read back.
    public class ImsTests
    {
        const string Supplier = "24AAACB1234C1Z5", Buyer = "24AAACS5678D1Z2";

        static string Supply(Portal p)
        {
            string yr = p.Company("sup", Supplier);
            string json = Path.Combine(p.Dir, "g1.json");
            File.WriteAllText(json, Portal.Gstr1(Supplier, "032024", Portal.Invoice(Buyer, "S-1", "05-03-2024", 1000), Portal.Invoice(Buyer, "S-2", "06-03-2024", 2000)));
            Assert.NotEqual("", Portal.Mr("GSTR1_UploadGSTR1", "032024", json, yr));
            return p.Company("buy", Buyer);
        }

        [Fact]
        public void Invoices_ActionsSaved_StatusAndCountsRead()
        {
            using (Portal p = new Portal())
            {
                p.Taxpayer(Supplier, "SUPPLIER AND CO", "ABCPM1234K");
                string yr = Supply(p), rs = p.Folder("rs"), act = p.Folder("act");

                Assert.Equal("IMS Section File is ready at : " + Path.Combine(rs, "ImsSection.dbf"), Portal.Mr("IMS_getInvoices", Buyer, yr, rs));
                DataTable sec = Provider.Query(rs, "SELECT * FROM ImsSection ORDER BY inum");
                Assert.Equal(new[] { "S-1", "S-2" }, sec.Rows.Cast<DataRow>().Select(r => ((string)r["inum"]).Trim()));
                Assert.Equal("SUPPLIER AND CO", ((string)sec.Rows[0]["tradenm"]).Trim());
                Assert.Equal("N", ((string)sec.Rows[0]["act"]).Trim());

                File.Copy(Path.Combine(rs, "ImsSection.dbf"), Path.Combine(act, "IMS_B2B.dbf"));
                Provider.Sql(act, "UPDATE IMS_B2B SET ACT = 'A' WHERE inum = 'S-1'", "UPDATE IMS_B2B SET ACT = 'R' WHERE inum = 'S-2'");
                string saved = (string)Portal.Mr("IMS_SaveAction", Buyer, yr, act);
                Assert.StartsWith("Reference_ID : IMS", saved);
                Assert.Equal("IMS Saved Action Status : P, Count : 2, Error Count : 0",
                    Portal.Mr("IMS_GetSavedActionStatus", Buyer, yr, rs, saved.Substring("Reference_ID : ".Length)));

                Assert.Equal("IMS GetCount File is ready at : " + Path.Combine(rs, "ImsCount.dbf"), Portal.Mr("IMS_getCount", Buyer, yr, rs));
                DataRow b2b = Provider.Query(rs, "SELECT * FROM ImsCount").Rows.Cast<DataRow>().Single(r => ((string)r["sec_nm"]).Trim() == "B2B");
                Assert.Equal(new[] { 0m, 1m, 1m, 2m }, new[] { "noaction", "accept", "reject", "ttl_cnt" }.Select(c => (decimal)b2b[c]));

                Assert.Equal("IMS Get Status : N for period : 032024", Portal.Mr("IMS_getStatus", Buyer, yr, rs));
            }
        }

        [Fact]
        public void SavedActionStatus_OfAnUnknownReference_IsAnError()
        {
            using (Portal p = new Portal())
            {
                string yr = Supply(p);
                Assert.Equal("", Portal.Mr("IMS_GetSavedActionStatus", Buyer, yr, p.Folder("rs"), "IMS0000"));
                Assert.Equal("Some error occur during IMS Get Saved Action Status. status : 0", Portal.LastError());
            }
        }
    }
}
