using System;
using System.Collections.Generic;
using Enterprise.Tests.MelriZoUploadProvider;
using BelneBex.eInvoice;
using MelriZo.GSP;
using MelriZo.GSP.Models;
using MelriZo.GSP.Models.eInvoice;
using MelriZo.GSP.Models.Response;
using Xunit;
using eInvoiceResponse = MelriZo.GSP.Syderio.Response.eInvoiceResponse;

namespace Enterprise.Tests.MelriZo
{
    // GeneInvSyderio/CaneInvSyderio/GenewbSyderio and ExecGSP0030/0031 start behind the licence
    // check, at the gateway calls through GspHandler (the invoice body as BelneBex's model holds it).
    [Collection("MelriZo")]
    public class EInvoiceTests
    {
        const string Gstin = "24AAACB1234C1Z5";

        static ResultData Exec(global::MelriZo.GSP.GSP gsp, API api, object body)
        {
            object h = Provider.New("MelriZo.GSP.GspHandler");
            h.GetType().GetProperty("CustomerID").SetValue(h, "1001");
            ApiParameters ap = new ApiParameters();
            ap.ApiRequestData = new RequestData
            {
                RequestID = Guid.NewGuid().ToString("N").ToUpper(), GSTIN = Gstin, Body = body, QueryParameters = new Dictionary<string, string>(),
                HeaderParameters = new Dictionary<string, string> { { "gstin", Gstin }, { "user_name", "einvuser" }, { "password", "secret" } }
            };
            return (ResultData)Gateway.Call(h, "ExecAPI", gsp, api, ap, "");
        }

        static eInvoiceA Invoice(string no)
        {
            return new eInvoiceA
            {
                TranDtls = new Trandtls { TaxSch = "GST", SupTyp = "B2B" },
                DocDtls = new Docdtls { Typ = "INV", No = no, Dt = "05/03/2024" },
                SellerDtls = new Sellerdtls { Gstin = Gstin, LglNm = "BUYER AND CO", Loc = "Surat", Pin = 395003, Stcd = "24" },
                BuyerDtls = new Buyerdtls { Gstin = "24AAACS5678D1Z2", LglNm = "SHOP", Loc = "Vadodara", Pin = 390001, Stcd = "24", Pos = "24" }
            };
        }

        [Fact]
        public void Irn_ThenEwayBillFromIt_ThenCancelBoth()
        {
            using (Gateway g = new Gateway())
            {
                ResultData gen = Exec(global::MelriZo.GSP.GSP.Syderio, API.GEN_EINVOICE, Invoice("INV/1"));
                Assert.True(gen.Success, gen.ReturnMessage);
                eInvoiceResponse inv = (eInvoiceResponse)gen.ReturnObject;
                Assert.Equal(64, inv.Irn.Length);
                Assert.Equal("ACT", inv.Status);
                Assert.True(inv.AckNo > 0);

                ResultData ewb = Exec(global::MelriZo.GSP.GSP.Adaequare, API.GEN_EWB_FROM_IRN,
                    new GenEwbFromIrn { Irn = inv.Irn, Distance = 120, TransMode = "1", VehNo = "GJ05AB1234", VehType = "R" });
                Assert.True(ewb.Success, ewb.ReturnMessage);
                eWayBillResponse e = (eWayBillResponse)ewb.ReturnObject;
                Assert.Equal(DateTime.Today.AddDays(1).AddHours(23).AddMinutes(59).ToString("yyyy-MM-dd HH:mm:ss"), e.EwbValidTill);

                ResultData irnCnl = Exec(global::MelriZo.GSP.GSP.Syderio, API.CAN_EINVOICE, new CanceleInvoice { irn = inv.Irn, cnlrsn = "1", cnlrem = "Duplicate" });
                Assert.False(irnCnl.Success);
                Assert.StartsWith("2270 : ", irnCnl.ReturnMessage);

                ResultData ewbCnl = Exec(global::MelriZo.GSP.GSP.Adaequare, API.CAN_EWB, new CanceleEwayBill { ewbNo = e.EwbNo, cancelRsnCode = "2", cancelRmrk = "Order Cancelled" });
                Assert.True(ewbCnl.Success, ewbCnl.ReturnMessage);
                Assert.Equal(e.EwbNo, ((eWayBillCancelResponse)ewbCnl.ReturnObject).ewayBillNo);

                irnCnl = Exec(global::MelriZo.GSP.GSP.Syderio, API.CAN_EINVOICE, new CanceleInvoice { irn = inv.Irn, cnlrsn = "1", cnlrem = "Duplicate" });
                Assert.True(irnCnl.Success, irnCnl.ReturnMessage);
                Assert.Equal(inv.Irn, ((eInvoiceCancelDetailResponse)irnCnl.ReturnObject).Irn);
            }
        }

        [Fact]
        public void SameInvoiceTwice_GivesTheDuplicateIrnWithTheFirstAcknowledgement()
        {
            using (Gateway g = new Gateway())
            {
                eInvoiceResponse first = (eInvoiceResponse)Exec(global::MelriZo.GSP.GSP.Syderio, API.GEN_EINVOICE, Invoice("INV/2")).ReturnObject;
                ResultData dup = Exec(global::MelriZo.GSP.GSP.Syderio, API.GEN_EINVOICE, Invoice("inv/2"));
                Assert.False(dup.Success);
                Assert.Contains("2150 : Duplicate IRN", dup.ReturnMessage);
                var info = (List<global::MelriZo.GSP.Adaequare.Response.AdqErrorInfo_2150>)dup.ReturnObject;
                Assert.Equal(first.Irn, info[0].Desc.Irn);
                Assert.Equal(first.AckNo, info[0].Desc.AckNo);
            }
        }
    }
}
