using System;
using System.Data;
using System.IO;
using System.Linq;
using Enterprise.Tests.MelriZoUploadProvider;
using Xunit;

namespace Enterprise.Tests.MelriZoGstPortal
{
    // E-invoices through the portal DLL: EP_GENEINV registers a voucher of the company's tables with
    // its e-way bill and writes the IRN and the bill to RKACCT61; a credit note's JSON is registered
    // at the portal directly. GSTR-1's e-invoice data then comes back into EInvData, EInv_Sec and
    // EInv_HSN, and the entry cancels the IRN.
    public class EInvoiceTests
    {
        const string Seller = "24AAACB1234C1ZL", Buyer = "24AAACS5678D1ZE";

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
                Provider.Sql(yr, "CREATE TABLE RKACCT41 (FIELD01 C(12), FIELD02 D, FIELD04 C(8), FIELD12 C(16), FIELD98 C(2))",
                    "INSERT INTO RKACCT41 VALUES ('SS0000000001', {^2024-03-05}, 'A0000001', 'INV/1', 'SS')",
                    "CREATE TABLE RKACCM01 (FIELD01 C(8), FIELD02 C(60), M01F05 C(15))", "INSERT INTO RKACCM01 VALUES ('A0000001', 'SHOP', '" + Buyer + "')",
                    "CREATE TABLE RKACCM02 (FIELD01 C(8), FIELD02 C(60), FIELD03 C(60), FIELD05 C(30), FIELD07 C(10), FIELD21 C(15), FIELD43 C(50), FIELD52 C(2))",
                    "INSERT INTO RKACCM02 VALUES ('A0000001', '4 Main Road', '', 'Vadodara', '390001', '', '', '24')",
                    "CREATE TABLE RKACCM21 (FIELD01 C(8), FIELD02 C(60), FIELD04 C(8), M21F28 C(3))", "INSERT INTO RKACCM21 VALUES ('P1', 'Cotton cloth', '5208', 'MTR')",
                    "CREATE TABLE RKACCT02 (FIELD01 C(12), FIELD03 C(8), FIELD06 N(12,3), FIELD07 N(12,2), FIELD08 N(14,2), FIELD09 C(4))",
                    "INSERT INTO RKACCT02 VALUES ('SS0000000001', 'P1', 10, 100, 1000, '0001')",
                    "CREATE TABLE RKACCT52 (T52F01 C(12), T52F03 C(1), T52F09 C(4), T52F11 C(30), T52F13 N(14,2), T52F15 N(14,2), T52F17 N(14,2), T52F18 N(6,2), T52F19 N(14,2), T52F39 N(14,2), T52F43 C(1))",
                    "INSERT INTO RKACCT52 VALUES ('SS0000000001', '2', '0001', '24-Gujarat', 1000, 90, 90, 18, 0, 0, '')",
                    "CREATE TABLE RKACCT61 (T61F01 C(12), T61F02 C(1), T61F03 C(15), T61F04 C(60), T61F05 C(15), T61F06 C(15), T61F07 D, T61F08 N(5,0), T61F11 C(12), T61F13 C(1), "
                    + "T61F14 T, T61F15 T, T61F16 C(64), T61F17 C(20), T61F18 T, T61F19 C(1), T61F20 M)",
                    "INSERT INTO RKACCT61 (T61F01, T61F02, T61F05, T61F08, T61F13) VALUES ('SS0000000001', '1', 'GJ05AB1234', 120, 'R')");
                Assert.True(1.Equals(Portal.Mr("EP_GENEINV", Seller, "SUPPLIER AND CO", "12 Ring Road", "", "Surat", "24-Gujarat", "395003", yr, "SS0000000001",
                    "0", "0", "0", "", "", "", "", 0, "", "24", 1)), Portal.LastError());
                DataRow t61 = Provider.Query(yr, "SELECT * FROM RKACCT61").Rows[0];
                string irn = ((string)t61["T61F16"]).Trim();
                Assert.Equal("A", t61["T61F19"]);
                Assert.Equal("141000000001", ((string)t61["T61F11"]).Trim());
                // 120 km: one day, to the end of the day after today.
                Assert.Equal(DateTime.Today, ((DateTime)t61["T61F14"]).Date);
                Assert.Equal(DateTime.Today.AddDays(1).AddHours(23).AddMinutes(59).AddSeconds(59), (DateTime)t61["T61F15"]);

                File.WriteAllText(json, "[" + Invoice("CN/1", "CRN") + "]");
                global::AxMRDLLGT95.GT95EINV portal = new global::AxMRDLLGT95.GT95EINV();
                portal.SetCompanyPath(Path.GetDirectoryName(yr.TrimEnd('\\')));
                DataTable issued = portal.GENEINV(json).TableContent;

                Assert.Equal(string.Join("#C#", new[] { "EInvData", "EInv_Sec", "EInv_HSN" }.Select(t => Path.Combine(rs, t + ".dbf"))),
                    Portal.Mr("GSTR1_DownloadeInvData", "032024", rs, Seller, yr));
                Assert.Equal(new[] { "B2B", "CDNR", "CDNUR", "EXP", "HSN" },
                    Provider.Query(rs, "SELECT * FROM EInvData ORDER BY SRNO").Rows.Cast<DataRow>().Select(r => ((string)r["sec_nm"]).Trim()));
                DataTable sec = Provider.Query(rs, "SELECT * FROM EInv_Sec ORDER BY SRNO");
                Assert.Equal("INV/1", ((string)sec.Rows[0]["inum"]).Trim());
                Assert.Equal(1000m, sec.Rows[0]["txval"]);
                Assert.Equal(issued.Rows[0]["IRN"], ((string)sec.Rows[1]["irn"]).Trim());
                Assert.Equal("CN/1", ((string)sec.Rows[1]["nt_num"]).Trim());
                DataRow hsn = Provider.Query(rs, "SELECT * FROM EInv_HSN").Rows.Cast<DataRow>().Single();
                Assert.Equal(20m, hsn["qty"]);
                Assert.Equal(2000m, hsn["txval"]);

                Assert.Equal(1, Portal.Mr("EP_CANEINV", irn, "2", "Wrong entry", yr));
                Assert.Equal(0, Portal.Mr("EP_CANEINV", irn, "2", "Wrong entry", yr));
                Assert.Equal("E-invoice " + irn + " is already cancelled", Portal.LastError());
            }
        }
    }
}
