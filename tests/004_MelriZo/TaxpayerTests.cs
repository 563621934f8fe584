using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using Enterprise.Tests.MelriZoUploadProvider;
using MelriZo.GSP;
using MelriZo.GSP.Models;
using Xunit;

namespace Enterprise.Tests.MelriZo
{
    // GetTPDetails/GetTPReturnStatus start behind the licence check, at the gateway call through
    // GspHandler and the write through SyderioMDataHandler.
    [Collection("MelriZo")]
    public class TaxpayerTests
    {
        const string Gstin = "24AAACB1234C1Z5", Party = "27AAACS5678D1Z2";

        static string Year(Gateway g)
        {
            string yr = Directory.CreateDirectory(Path.Combine(g.Dir, "co", "YR24")).FullName;
            using (OleDbConnection c = new OleDbConnection("Provider=vfpoledb;Data Source=" + yr))
            {
                c.Open();
                foreach (string sql in new[] {
                    "CREATE TABLE RKGSTR05 (GR05F01 C(10), GR05F02 C(10), GR05F03 C(15), GR05F04 C(20), GR05F05 T, GR05F06 C(100), GR05F07 C(100), GR05F08 C(10), GR05F09 D, GR05F10 D, " +
                    "GR05F11 C(30), GR05F12 C(100), GR05F13 C(100), GR05F14 C(254), GR05F15 C(254), GR05F16 C(254), GR05F17 C(50), GR05F18 T, GR05F19 C(1))",
                    "CREATE TABLE RKGSTR06 (GR06F01 C(10), GR06F02 C(6), GR06F03 C(10), GR06F04 C(20), GR06F05 D)",
                    "INSERT INTO RKGSTR06 (GR06F01, GR06F02, GR06F03, GR06F04) VALUES ('P001', '012020', 'GSTR1', 'old')",
                    "CREATE TABLE SOLMEZAE (FIELD01 C(1), FIELD02 C(4), FIELD03 C(1), FIELD04 C(10), FIELD05 C(1), FIELD06 C(1), FIELD07 C(10), FIELD08 C(10), FIELD09 C(1), FIELD10 T, FIELD11 C(10), FIELD12 C(40), FIELD13 C(10), FIELD14 C(10), FIELD15 C(10))",
                    "CREATE TABLE ..\\RKACCGID (FIELD02 C(10), FIELD03 C(40))",
                    "INSERT INTO ..\\RKACCGID (FIELD02, FIELD03) VALUES ('P001', 'GUID-P001')" })
                    new OleDbCommand(sql, c).ExecuteNonQuery();
            }
            return yr;
        }

        static ResultData Exec(API api, Dictionary<string, string> query)
        {
            object gsp = Provider.New("MelriZo.GSP.GspHandler");
            gsp.GetType().GetProperty("CustomerID").SetValue(gsp, "1001");
            ApiParameters ap = new ApiParameters();
            ap.ApiRequestData = new RequestData { RequestID = Guid.NewGuid().ToString("N").ToUpper(), GSTIN = Gstin, HeaderParameters = new Dictionary<string, string>(), QueryParameters = query };
            return (ResultData)Gateway.Call(gsp, "ExecAPI_V2", global::MelriZo.GSP.GSP.Syderio, api, ap);
        }

        [Fact]
        public void Details_AndReturnStatus_LandInRkgstr05And06()
        {
            using (Gateway g = new Gateway())
            {
                File.WriteAllText(Path.Combine(g.Data, Party + "_TP.json"),
                    "{\"gstin\":\"" + Party + "\",\"lgnm\":\"SUPPLIER PRIVATE LIMITED\",\"tradeNam\":\"SUPPLIER\",\"sts\":\"Active\",\"rgdt\":\"01/07/2017\",\"cxdt\":\"\",\"dty\":\"Regular\",\"ctb\":\"Private Limited Company\"," +
                    "\"stj\":\"Ward 1\",\"ctj\":\"Range 2\",\"nba\":[\"Wholesale\",\"Retail\"],\"pradr\":{\"addr\":{\"bno\":\"12\",\"st\":\"MG Road\",\"loc\":\"Pune\",\"stcd\":\"Maharashtra\",\"pncd\":\"411001\"},\"ntr\":\"Wholesale\"}," +
                    "\"adadr\":[{\"addr\":{\"loc\":\"Mumbai\"}},{\"addr\":{\"loc\":\"Nagpur\"}}]}");
                File.WriteAllText(Path.Combine(g.Data, Party + "_RET.json"),
                    "[{\"ret_prd\":\"042024\",\"rtntype\":\"GSTR1\",\"status\":\"Filed\",\"dof\":\"11-05-2024\"},{\"ret_prd\":\"032024\",\"rtntype\":\"GSTR1\",\"status\":\"Filed\",\"dof\":\"11-04-2024\"}]");
                string yr = Year(g);

                ResultData tp = Exec(API.GET_TPDETAILS, new Dictionary<string, string> { { "gstin", Party } });
                Assert.True(tp.Success, tp.ReturnMessage);
                object md = Provider.New("MelriZo.GSP.Syderio.SyderioMDataHandler", yr);
                Gateway.Call(md, "UpdateTaxpayerDetails", "P001", tp.ReturnObject);

                ResultData rs = Exec(API.GET_TPRETSTATUS, new Dictionary<string, string> { { "gstin", Party }, { "fy", "2024-25" } });
                Assert.True(rs.Success, rs.ReturnMessage);
                Gateway.Call(md, "UpdateReturnStatus", "P001", rs.ReturnObject);

                DataTable regs = Provider.Query(yr, "SELECT * FROM RKGSTR05");
                Assert.Single(regs.Rows);
                DataRow r = regs.Rows[0];
                // The return status refresh is stamped on the account's registration row.
                Assert.Equal(DateTime.Today, ((DateTime)r["GR05F18"]).Date);
                Assert.Equal(Party, r["GR05F03"].ToString().Trim());
                Assert.Equal("AAACS5678D", r["GR05F08"].ToString().Trim());
                Assert.Equal(new DateTime(2017, 7, 1), (DateTime)r["GR05F09"]);
                Assert.Equal("12,MG Road,Pune,Maharashtra,411001", r["GR05F14"].ToString().Trim());
                Assert.Equal("Mumbai,Nagpur", r["GR05F15"].ToString().Trim());
                Assert.Equal("Wholesale,Retail", r["GR05F16"].ToString().Trim());
                DataTable rets = Provider.Query(yr, "SELECT * FROM RKGSTR06");
                Assert.Single(rets.Rows);
                Assert.Equal("042024", rets.Rows[0]["GR06F02"].ToString().Trim());
                Assert.Equal(new DateTime(2024, 5, 11), (DateTime)rets.Rows[0]["GR06F05"]);
                // Each update is queued for the sync with the account's record GUID.
                DataTable queue = Provider.Query(yr, "SELECT * FROM SOLMEZAE");
                Assert.Equal(2, queue.Rows.Count);
                Assert.Equal("GUID-P001", queue.Rows[0]["FIELD12"].ToString().Trim());
            }
        }

        [Fact]
        public void UnknownParty_FailsWithTheGatewaysMessage()
        {
            using (Gateway g = new Gateway())
            {
                ResultData tp = Exec(API.GET_TPDETAILS, new Dictionary<string, string> { { "gstin", Party } });
                Assert.False(tp.Success);
                Assert.Equal("No records found for the provided GSTIN.", tp.ReturnMessage);
            }
        }
    }
}
