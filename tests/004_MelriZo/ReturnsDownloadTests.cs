using System;
using System.Data;
using System.IO;
using Enterprise.Tests.MelriZoUploadProvider;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Enterprise.Tests.MelriZo
{
    // ExecGSP260/ExecGSP264 start behind the licence check, at SyderioAPIHandler.
    [Collection("MelriZo")]
    public class ReturnsDownloadTests
    {
        const string Gstin = "24AAACB1234C1Z5", User = "buyer.24";

        [Fact]
        public void Gstr2A_AsksTheOtp_WritesThePeriodFile_And003MakesTheDbf()
        {
            using (Gateway g = new Gateway())
            {
                File.WriteAllText(Path.Combine(g.Data, Gstin + "_032024_B2B.json"),
                    "{\"b2b\":[{\"ctin\":\"27AAACS5678D1Z2\",\"cfs\":\"Y\",\"inv\":[{\"chksum\":\"x\",\"inum\":\"S-101\",\"idt\":\"05-03-2024\",\"val\":1180,\"pos\":\"24\",\"rchrg\":\"N\",\"inv_typ\":\"R\"," +
                    "\"itms\":[{\"num\":1,\"itm_det\":{\"rt\":18,\"txval\":1000,\"iamt\":180,\"camt\":0,\"samt\":0,\"csamt\":0}}]}]}]}");
                string down = Directory.CreateDirectory(Path.Combine(g.Dir, "down")).FullName;
                object h = Provider.New("MelriZo.GSP.Syderio.SyderioAPIHandler", "1001", Gstin, User, "24", "032024", down);

                using (g.AnswerOtp())
                    Assert.Equal("OK", Gateway.Call(h, "Download_GSTR2A", new object[] { new[] { "B2B" } }));

                JObject file = JObject.Parse(File.ReadAllText(Path.Combine(down, "032024.json")));
                Assert.Equal(1, (int)file["data"][0]["status"]);
                Assert.True(g.Server.Sessions.ContainsKey(Gstin + "|" + User));

                Assert.Equal(1, global::BelneBex.MR.WebGenerateDBFFromGSTR2AJson_New(down, Gstin));
                DataTable t = Provider.Query(down, "SELECT * FROM G2AB2B");
                Assert.Single(t.Rows);
                Assert.Contains(t.Rows[0].ItemArray, v => (v as string ?? "").Trim() == "S-101");
            }
        }

        [Fact]
        public void Gstr2A_SectionThePortalHasNot_IsKeptWithItsError()
        {
            using (Gateway g = new Gateway())
            {
                g.Server.Sessions[Gstin + "|" + User] = "t";
                string down = Directory.CreateDirectory(Path.Combine(g.Dir, "down")).FullName;
                object h = Provider.New("MelriZo.GSP.Syderio.SyderioAPIHandler", "1001", Gstin, User, "24", "032024", down);

                Assert.Equal("OK", Gateway.Call(h, "Download_GSTR2A", new object[] { new[] { "CDN" } }));

                JObject sec = (JObject)JObject.Parse(File.ReadAllText(Path.Combine(down, "032024.json")))["data"][0];
                Assert.Equal(0, (int)sec["status"]);
                Assert.Contains("RET11416", (string)sec["error"]);
            }
        }

        [Fact]
        public void Gstr2B_WritesTheStatementFile()
        {
            using (Gateway g = new Gateway())
            {
                g.Server.Sessions[Gstin + "|" + User] = "t";
                File.WriteAllText(Path.Combine(g.Data, Gstin + "_032024_2B.json"), "{\"data\":{\"gstin\":\"" + Gstin + "\",\"rtnprd\":\"032024\",\"docdata\":{}}}");
                string down = Directory.CreateDirectory(Path.Combine(g.Dir, "down")).FullName;
                object h = Provider.New("MelriZo.GSP.Syderio.SyderioAPIHandler", "1001", Gstin, User, "24", "032024", down);

                Assert.Equal("OK", Gateway.Call(h, "Download_GSTR2B"));

                JObject sec = (JObject)JObject.Parse(File.ReadAllText(Path.Combine(down, Gstin + "_032024_2B.json")))["data"][0];
                Assert.Equal(1, (int)sec["status"]);
                Assert.Equal("032024", (string)JObject.Parse((string)sec["sec_data"])["data"]["rtnprd"]);
            }
        }

        [Fact]
        public void WrongOtp_FailsTheSignIn()
        {
            using (Gateway g = new Gateway())
            {
                string down = Directory.CreateDirectory(Path.Combine(g.Dir, "down")).FullName;
                object h = Provider.New("MelriZo.GSP.Syderio.SyderioAPIHandler", "1001", Gstin, User, "24", "032024", down);
                System.Windows.Forms.Timer t = new System.Windows.Forms.Timer { Interval = 100 };
                t.Tick += (s, e) =>
                {
                    foreach (System.Windows.Forms.Form f in System.Windows.Forms.Application.OpenForms)
                        if (f is global::MelriZo.Syderio_GSTR1.frmOPTRequest o) { o.txtOTPRequest.Text = "000000"; o.DialogResult = System.Windows.Forms.DialogResult.OK; }
                };
                t.Start();
                using (t)
                    Assert.Equal("ERROR", Gateway.Call(h, "Download_GSTR2A", new object[] { new[] { "B2B" } }));
                Assert.False(File.Exists(Path.Combine(down, "032024.json")));
                Assert.Empty(g.Server.Sessions);
            }
        }
    }
}
