using System.Data;
using System.IO;
using System.Linq;
using Xunit;

namespace Enterprise.Tests.MelriZo25
{
    // E-invoices through the portal DLL. BelneBex's e-invoice export is not written, so the
    // invoice JSON it would give is written here and registered at the portal; GSTR-1's e-invoice
    // data then comes back into EInvData, EInv_Sec and EInv_HSN, and the entry cancels the IRN.
    public class EInvoiceTests
    {
        const string Seller = "24AAACB1234C1Z5", Buyer = "24AAACS5678D1Z2";

        static string Invoice(string no, string typ)
        {
            return "{\"Version\":\"1.1\",\"TranDtls\":{\"TaxSch\":\"GST\",\"SupTyp\":\"B2B\"},\"DocDtls\":{\"Typ\":\"" + typ + "\",\"No\":\"" + no + "\",\"Dt\":\"05/03/2024\"}," +
                "\"SellerDtls\":{\"Gstin\":\"" + Seller + "\",\"LglNm\":\"SUPPLIER AND CO\",\"Loc\":\"Surat\",\"Pin\":395003,\"Stcd\":\"24\"}," +
                "\"BuyerDtls\":{\"Gstin\":\"" + Buyer + "\",\"LglNm\":\"SHOP\",\"Pos\":\"24\",\"Loc\":\"Vadodara\",\"Pin\":390001,\"Stcd\":\"24\"}," +
                "\"ItemList\":[{\"SlNo\":\"1\",\"PrdDesc\":\"Cotton cloth\",\"HsnCd\":\"5208\",\"Qty\":10,\"Unit\":\"MTR\",\"AssAmt\":1000,\"GstRt\":18,\"IgstAmt\":0,\"CgstAmt\":90,\"SgstAmt\":90,\"CesAmt\":0,\"TotItemVal\":1180}]," +
                "\"ValDtls\":{\"AssVal\":1000,\"CgstVal\":90,\"SgstVal\":90,\"IgstVal\":0,\"TotInvVal\":1180}}";
        }

        [Fact]
        public void Registered_ComeBackAsGstr1Data_ThenCancelled()
        {
            using (Portal p = new Portal())
            {
                string yr = p.Company("co", Seller), rs = p.Folder("rs"), json = Path.Combine(p.Dir, "einv.json");
                File.WriteAllText(json, "[" + Invoice("INV/1", "INV") + "," + Invoice("CN/1", "CRN") + "]");
                global::AxMRDLLGT95.GT95EINV portal = new global::AxMRDLLGT95.GT95EINV();
                portal.SetCompanyPath(Path.GetDirectoryName(yr.TrimEnd('\\')));
                DataTable issued = portal.GENEINV(json).TableContent;
                string irn = (string)issued.Rows[0]["IRN"];

                Assert.Equal(string.Join("#C#", new[] { "EInvData", "EInv_Sec", "EInv_HSN" }.Select(t => Path.Combine(rs, t + ".dbf"))),
                    Portal.Mr("GSTR1_DownloadeInvData", "032024", rs, Seller, yr));
                Assert.Equal(new[] { "B2B", "CDNR", "CDNUR", "EXP", "HSN" },
                    Portal.Table(rs, "SELECT * FROM EInvData ORDER BY SRNO").Rows.Cast<DataRow>().Select(r => ((string)r["sec_nm"]).Trim()));
                DataTable sec = Portal.Table(rs, "SELECT * FROM EInv_Sec ORDER BY SRNO");
                Assert.Equal("INV/1", ((string)sec.Rows[0]["inum"]).Trim());
                Assert.Equal(1000m, sec.Rows[0]["txval"]);
                Assert.Equal(issued.Rows[1]["IRN"], ((string)sec.Rows[1]["irn"]).Trim());
                Assert.Equal("CN/1", ((string)sec.Rows[1]["nt_num"]).Trim());
                DataRow hsn = Portal.Table(rs, "SELECT * FROM EInv_HSN").Rows.Cast<DataRow>().Single();
                Assert.Equal(20m, hsn["qty"]);
                Assert.Equal(2000m, hsn["txval"]);

                Assert.Equal(1, Portal.Mr("EP_CANEINV", irn, "2", "Wrong entry", yr));
                Assert.Equal(0, Portal.Mr("EP_CANEINV", irn, "2", "Wrong entry", yr));
                Assert.Equal("E-invoice " + irn + " is already cancelled", Portal.LastError());
            }
        }
    }
}
