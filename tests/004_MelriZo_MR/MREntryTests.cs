using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using Enterprise.Tests.AxMRDLLST91;
using Enterprise.Tests.MelriZoUploadProvider;
using Newtonsoft.Json.Linq;
using Xunit;
using MR = global::MelriZo.MR;

namespace Enterprise.Tests.MelriZoMR
{
    // The host's own calls of MelriZo.MR that need no licence: the last error, the AES helpers, and
    // an e-way bill cancel whose result comes back to the caller.
    [OnTestThread]
    public class MREntryTests
    {
        // AES-128-CBC with the key (zero-padded to 16 bytes) as the IV; the ciphertext is what
        // `openssl enc -aes-128-cbc` gives for the same key and IV.
        [Fact]
        public void EncryptDecrypt_RoundTrip_WrongKeyGivesEmpty()
        {
            string enc = MR.Encrypt("hello-world", "secretkey123");
            Assert.Equal("8z/k1Rqld+km6qsahjTWRw==", enc);
            Assert.Equal("hello-world", MR.Decrypt(enc, "secretkey123"));
            Assert.Equal("", MR.Decrypt(enc, "wrongkey"));
        }

        [Fact]
        public void GetLastError_TellsWhyTheCallFailed()
        {
            Assert.Equal(0, MR.ShowTPDetailsSingle("24AAACB1234C1Z5", "1001", Path.GetTempPath(), " ", "2024-25", "P001", "O"));
            Assert.Equal("Invalid GSTIN!", MR.GetLastError());
        }

        // SYDERIO_CancelEwayBill asks no licence: the cancel runs in its worker behind the progress
        // dialog, the result window shows once the worker has ended, and the entry returns 1 once the
        // provider cancelled.
        [Fact]
        public void CancelEwayBill_ReturnsTheProvidersResult()
        {
            using (Provider p = new Provider())
            {
                const string Own = "27AAPFU0939F1ZV";
                File.WriteAllText(Path.Combine(p.Work, "GETURLTEST.txt"), p.Server.Url);
                JObject bill = new JObject
                {
                    ["supplyType"] = "O", ["docType"] = "INV", ["docNo"] = "INV-1", ["docDate"] = DateTime.Today.ToString("dd/MM/yyyy"),
                    ["fromGstin"] = Own, ["toGstin"] = "27AABCU9603R1ZM", ["fromPincode"] = 411001, ["toPincode"] = 422001, ["fromStateCode"] = 27,
                    ["toStateCode"] = 27, ["totalValue"] = 1000, ["cgstValue"] = 90, ["sgstValue"] = 90, ["totInvValue"] = 1180, ["transDistance"] = 200,
                    ["itemList"] = new JArray(new JObject { ["itemNo"] = 1, ["hsnCode"] = "5208" })
                };
                string ewbNo;
                using (WebClient wc = new WebClient())
                {
                    wc.Headers["GSTINNO"] = Own;
                    ewbNo = (string)JObject.Parse(wc.UploadString(p.Server.Url.TrimEnd('/') + "/asp/ewaybill/generate", new JObject { ["ewbValue"] = bill }.ToString()))["OutputResponse"]["ewayBillNo"];
                }

                DataTable shown = null;
                Timer t = new Timer { Interval = 100 };
                t.Tick += (s, e) =>
                {
                    Form f = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x is global::MelriZo.E_WayBill.frmCancelEway && x.Visible);
                    if (f == null || shown != null) return;
                    f.BeginInvoke((Action)(() => { shown = Provider.Grid(f); f.Close(); }));
                };
                t.Start();
                int ret;
                try { ret = MR.SYDERIO_CancelEwayBill(Own, "Pune", ewbNo, "1", "Duplicate", "V1", p.Yr, "1001"); }
                finally { t.Stop(); t.Dispose(); }

                Assert.Equal(1, ret);
                Assert.Equal("CNL", p.Server.EwayBills[long.Parse(ewbNo)].Status);
                Assert.Equal(ewbNo, shown.Rows[0]["EwayBillNo"]);
            }
        }
    }

    // The licence checks answer through 007's subscription stand-in, which refuses.
    [Collection("AxMRDLLST91")]
    public class MRLicenceTests
    {
        public MRLicenceTests(SubServerFixture fx) { }

        [Fact]
        public void RefusedLicence_LeavesTheTaxpayerTablesUntouched()
        {
            string yr = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "mrz" + Guid.NewGuid().ToString("N"), "YR24")).FullName;
            try
            {
                Provider.Sql(yr, "CREATE TABLE RKGSTR05 (GR05F01 C(10), GR05F03 C(15), GR05F04 C(20))");
                Assert.Equal(0, MR.GetTPDetails("24AAACB1234C1Z5", "1001", yr, "27AAACS5678D1Z2", "P001"));
                Assert.Equal("Subscription has expired for Client ID : 1001, GSTIN : 24AAACB1234C1Z5. To renew, please contact ZalvaRa.", MR.GetLastError());
                Assert.Equal(0, Provider.Query(yr, "SELECT * FROM RKGSTR05").Rows.Count);
            }
            finally { Directory.Delete(Path.GetDirectoryName(yr), true); }
        }

        // The many-accounts grid shows an unlicensed user the stored details: the account's code, C(8),
        // finds its RKGSTR05 row by GR05F01, C(10).
        [Fact]
        public void ManyAccountsGrid_ShowsTheStoredDetails()
        {
            string yr = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "mrz" + Guid.NewGuid().ToString("N"), "YR24")).FullName;
            try
            {
                Provider.Sql(yr, "CREATE TABLE RKACCM01 (FIELD01 C(8), FIELD02 C(40), M01F05 C(15))",
                    "CREATE TABLE RKGSTR05 (GR05F01 C(10), GR05F04 C(20), GR05F05 T, GR05F06 C(100), GR05F11 C(30))",
                    "CREATE TABLE RKGSTR06 (GR06F01 C(10), GR06F02 C(6), GR06F03 C(10))",
                    "INSERT INTO RKACCM01 VALUES ('P001', 'Supplier', '27AAACS5678D1Z2')",
                    "INSERT INTO RKGSTR05 (GR05F01, GR05F04, GR05F06) VALUES ('P001', 'Active', 'SUPPLIER PRIVATE LIMITED')");
                DataRow shown = null;
                Assert.Equal(new[] { "FrmMultiAccount" }, Provider.Windows(() => Assert.Equal(1, MR.ShowTPDetailsMulti("24AAACB1234C1Z5", "1001", yr, "2024-25", "")),
                    f => shown = Provider.Grid(f).Rows[0]));
                Assert.Equal("Active", shown["GSTIN Status"]);
                Assert.Equal("SUPPLIER PRIVATE LIMITED", shown["Legal Name Of Business"]);
            }
            finally { Directory.Delete(Path.GetDirectoryName(yr), true); }
        }
    }
}
