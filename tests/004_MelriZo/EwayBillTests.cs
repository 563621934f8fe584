using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Windows.Forms;
using Enterprise.Tests.MelriZoUploadProvider;
using MelriZo.E_WayBill;
using MelriZo.GSP;
using MelriZo.GSP.Models;
using MelriZo.GSP.Models.EwayBill;
using MelriZo.GSP.Models.Response;
using Xunit;

namespace Enterprise.Tests.MelriZo
{
    // ExecGSP001/ExecGSP004 start behind the licence check, at eWayBillHandler and the gateway call
    // through GspHandler, with the voucher rows the host prepares in EWAYBILL.
    [Collection("MelriZo")]
    public class EwayBillTests
    {
        const string Gstin = "24AAACB1234C1Z5";

        static DataTable Vouchers(params string[] vouchers)
        {
            string[] cols = ("UNIQUEID USERGSTN SUPPLY_TYPE_CODE SUBSUPPLY_TYPE_CODE SUPPLY_OTHER_SPECIFY DOC_TYPE_CODE DOCNO TRANSACTIONTYPE FROMGSTIN FROMPARTYNAME FROMADD1 FROMADD2 FROMPLACE FROMPINCODE FROMSTATECODE DISPATCHSTATECODE " +
                "TOGSTIN TOGSTUIN TOREGTYPE TOPARTYNAME TOADD1 TOADD2 TOPLACE TOPINCODE TOSTATECODE SHIPTOSTATECODE TOTALVAL TOTALCGST TOTALSGST TOTALIGST TOTALCESS TOTALINVOICEVAL TOTCESSNONADVOLVAL OTHERVALUE " +
                "TRANSMODECODE TRANSDISTANCE TRANSPORTERNAME TRANSDOCNO TRANSPORTERID VEHICLENO VEHICLETYPE PRDNAME PRDDESC HSNCODE QTY UNITCODE ASSEBALEVAL TAXRATE CGSTAMT SGSTAMT IGSTAMT CESSAMT HSN_GS").Split(' ');
            DataTable t = new DataTable();
            foreach (string c in cols) t.Columns.Add(c, typeof(string));
            t.Columns.Add("DOCDATE", typeof(DateTime));
            t.Columns.Add("TRANSDOCDATE", typeof(DateTime));
            foreach (string v in vouchers)
            {
                DataRow r = t.NewRow();
                object[] vals = { v, Gstin, "O", "1", "", "INV", "INV/" + v, "1", Gstin, "BUYER AND CO", "12 Ring Road", "", "Surat", "395003", "24", "24",
                    "24AAACS5678D1Z2", "", "R", "SHOP", "4 Main Road", "", "Vadodara", "390001", "24", "24", "1000", "90", "90", "0", "0", "1180", "0", "0",
                    "1", "450", "", "", "", "GJ05AB1234", "R", "Cloth", "Cotton cloth", "5208", "10", "MTR", "1000", "9+9+0+0+0", "90", "90", "0", "0", "G" };
                for (int i = 0; i < vals.Length; i++) r[i] = vals[i];
                r["DOCDATE"] = new DateTime(2024, 3, 5);
                r["TRANSDOCDATE"] = new DateTime(2024, 3, 5);
                t.Rows.Add(r);
            }
            return t;
        }

        static string Year(Gateway g, params string[] vouchers)
        {
            string yr = Directory.CreateDirectory(Path.Combine(g.Dir, "co", "YR24")).FullName;
            using (OleDbConnection c = new OleDbConnection("Provider=vfpoledb;Data Source=" + yr))
            {
                c.Open();
                new OleDbCommand("CREATE TABLE RKACCT61 (T61F01 C(20), T61F02 C(2), T61F11 C(12), T61F14 T, T61F15 T)", c).ExecuteNonQuery();
                foreach (string v in vouchers)
                    new OleDbCommand("INSERT INTO RKACCT61 (T61F01, T61F02, T61F11) VALUES ('" + v + "', '1', '')", c).ExecuteNonQuery();
            }
            return yr;
        }

        static ResultData Exec(API api, object body, Dictionary<string, string> query = null)
        {
            object gsp = Provider.New("MelriZo.GSP.GspHandler");
            gsp.GetType().GetProperty("CustomerID").SetValue(gsp, "1001");
            ApiParameters ap = new ApiParameters();
            ap.ApiRequestData = new RequestData
            {
                RequestID = Guid.NewGuid().ToString("N").ToUpper(), GSTIN = Gstin, Body = body, QueryParameters = query ?? new Dictionary<string, string>(),
                HeaderParameters = new Dictionary<string, string> { { "user_name", "ewbuser" }, { "password", "secret" }, { "gstin", Gstin } }
            };
            return (ResultData)Gateway.Call(gsp, "ExecAPI", global::MelriZo.GSP.GSP.Adaequare, api, ap, "");
        }

        static DataRow T61(string yr, string vou)
        {
            return Provider.Query(yr, "SELECT * FROM RKACCT61 WHERE T61F01 = '" + vou + "'").Rows[0];
        }

        [Fact]
        public void Generate_WritesNumberAndValidityToRkacct61_ThenCancel()
        {
            using (Gateway g = new Gateway())
            {
                string yr = Year(g, "V0001", "V0002");
                eWayBillHandler h = new eWayBillHandler("V0001", yr, "", g.Dir, Gstin);
                List<MultiEwayBill> bills = h.GenerateData(Vouchers("V0001", "V0002"));
                Assert.Equal(new[] { "V0001", "V0002" }, bills.ConvertAll(b => b.voucherCode));

                DataTable summary = new DataTable();
                summary.Columns.Add("Status"); summary.Columns.Add("Document No"); summary.Columns.Add("Eway Bill No");
                foreach (MultiEwayBill b in bills)
                {
                    ResultData res = Exec(API.GENEWAYBILL, b.ewaybillData);
                    Assert.True(res.Success, res.ReturnMessage);
                    A0001_RESP resp = (A0001_RESP)res.ReturnObject;
                    h.VouCode = b.voucherCode;
                    h.UpdateDetailsInMiracle(EWResType.Generate, resp);
                    summary.Rows.Add("Success", b.ewaybillData.docNo, resp.ewayBillNo);
                }
                using (frmShowSummary f = new frmShowSummary(summary))
                {
                    f.Show();
                    Application.DoEvents();
                    Assert.True(f.Visible);
                }

                DataRow r = T61(yr, "V0001");
                string ewb = r["T61F11"].ToString().Trim();
                Assert.Equal(Gstin + "|INV|INV/V0001", g.Server.EwayBills[long.Parse(ewb)].DocKey);
                // 450 km: three days of 200 km, to the end of the third day after today.
                Assert.Equal(DateTime.Today.AddDays(3).AddHours(23).AddMinutes(59), (DateTime)r["T61F15"]);
                Assert.Equal(DateTime.Today, ((DateTime)r["T61F14"]).Date);

                ResultData cnl = Exec(API.CANEWB, new CancelEWB { ewbNo = long.Parse(ewb), cancelRsnCode = 2, cancelRmrk = "Order Cancelled" });
                Assert.True(cnl.Success, cnl.ReturnMessage);
                Assert.Equal(ewb, ((A0004_RESP)cnl.ReturnObject).EwayBillNo);
                Assert.Equal("CNL", g.Server.EwayBills[long.Parse(ewb)].Status);
            }
        }

        [Fact]
        public void SameDocumentTwice_IsRefused_AndACancelledBillCannotBeCancelledAgain()
        {
            using (Gateway g = new Gateway())
            {
                eWayBillHandler h = new eWayBillHandler("V0001", g.Dir, "", g.Dir, Gstin);
                MultiEwayBill b = h.GenerateData(Vouchers("V0001"))[0];
                long no = ((A0001_RESP)Exec(API.GENEWAYBILL, b.ewaybillData).ReturnObject).ewayBillNo;

                ResultData again = Exec(API.GENEWAYBILL, b.ewaybillData);
                Assert.False(again.Success);
                Assert.StartsWith("604 : ", again.ReturnMessage);

                Assert.True(Exec(API.CANEWB, new CancelEWB { ewbNo = no, cancelRsnCode = 1, cancelRmrk = "Duplicate" }).Success);
                ResultData twice = Exec(API.CANEWB, new CancelEWB { ewbNo = no, cancelRsnCode = 1, cancelRmrk = "Duplicate" });
                Assert.False(twice.Success);
                Assert.StartsWith("312 : ", twice.ReturnMessage);
            }
        }

        [Fact]
        public void Details_RefreshTheValidityInRkacct61()
        {
            using (Gateway g = new Gateway())
            {
                string yr = Year(g, "V0001");
                eWayBillHandler h = new eWayBillHandler("V0001", yr, "", g.Dir, Gstin);
                long no = ((A0001_RESP)Exec(API.GENEWAYBILL, h.GenerateData(Vouchers("V0001"))[0].ewaybillData).ReturnObject).ewayBillNo;

                ResultData det = Exec(API.GETEWAYBILL, null, new Dictionary<string, string> { { "ewbNo", no.ToString() } });
                Assert.True(det.Success, det.ReturnMessage);
                h.UpdateDetailsInMiracle(EWResType.Refresh, det.ReturnObject, true);

                DataRow r = T61(yr, "V0001");
                Assert.Equal(no.ToString(), r["T61F11"].ToString().Trim());
                Assert.Equal(DateTime.Today.AddDays(3).AddHours(23).AddMinutes(59), (DateTime)r["T61F15"]);
            }
        }
        [Fact]
        public void ReplyItemLine_KeepsFractionalQuantityRatesAndAmounts()
        {
            string item = "{\"itemNo\":1,\"productId\":0,\"productName\":\"Cloth\",\"productDesc\":\"Cotton cloth\",\"hsnCode\":5208,\"quantity\":2.5,\"qtyUnit\":\"MTR\"," +
                "\"cgstRate\":2.5,\"sgstRate\":2.5,\"igstRate\":0,\"cessRate\":0.5,\"cessNonAdvol\":12.75,\"taxableAmount\":1250.75}";
            ItemList m = Newtonsoft.Json.JsonConvert.DeserializeObject<ItemList>(item);
            global::MelriZo.GSP.Adaequare.Response.ItemList a = Newtonsoft.Json.JsonConvert.DeserializeObject<global::MelriZo.GSP.Adaequare.Response.ItemList>(item);
            Assert.Equal(new[] { 2.5m, 2.5m, 2.5m, 0m, 0.5m, 12.75m, 1250.75m },
                new decimal[] { m.Quantity, m.CgstRate, m.SgstRate, m.IgstRate, m.CessRate, m.CessNonAdvol, m.TaxableAmount });
            Assert.Equal(new[] { 2.5m, 2.5m, 2.5m, 0m, 0.5m, 12.75m, 1250.75m },
                new decimal[] { a.Quantity, a.CgstRate, a.SgstRate, a.IgstRate, a.CessRate, a.CessNonAdvol, a.TaxableAmount });
            Assert.Equal(5208, m.HsnCode);
            Assert.Equal("MTR", a.QtyUnit);
        }

        [Fact]
        public void VehicleUpdate_OfABillWithoutPartB_GivesItsValidity()
        {
            using (Gateway g = new Gateway())
            {
                string yr = Year(g, "V0001");
                eWayBillHandler h = new eWayBillHandler("V0001", yr, "", g.Dir, Gstin);
                MultiEwayBill b = h.GenerateData(Vouchers("V0001"))[0];
                b.ewaybillData.vehicleNo = "";
                A0001_RESP gen = (A0001_RESP)Exec(API.GENEWAYBILL, b.ewaybillData).ReturnObject;
                Assert.Equal("", gen.validUpto);

                ResultData veh = Exec(API.VEHEWB, new UpdateVehicle { EwbNo = gen.ewayBillNo.ToString(), VehicleNo = "GJ05CD9876", FromPlace = "Surat", FromState = 24, ReasonCode = "4", TransMode = "1" });
                Assert.True(veh.Success, veh.ReturnMessage);
                h.UpdateDetailsInMiracle(EWResType.UpdtVehicle, veh.ReturnObject);

                Assert.Equal(DateTime.Today.AddDays(1).AddHours(23).AddMinutes(59), (DateTime)T61(yr, "V0001")["T61F15"]);
            }
        }
    }
}
