using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BelneBex.E_WayBill;
using BelneBex.E_WayBill.Models;
using MelriZo.Class;
using MelriZo.E_WayBill;
using MelriZo.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using static Enterprise.Tests.MelriZoUploadProvider.Provider;

namespace Enterprise.Tests.MelriZoUploadProvider
{
    // The entries (SYDERIO_GSTR1, SYDERIO_GSTR2, SYDERIO_EWAY ..., SYDERIO_GSP_GSTR1Save ...) start
    // behind the licence check, at the handler each one runs in its worker, with the parameters it
    // builds; the upload provider's services are the stand-in.
    public class UploadProviderTests : IDisposable
    {
        const string Own = "27AAPFU0939F1ZV", Party = "27AABCU9603R1ZM";
        const string EwbFormat = "dd/MM/yyyy hh:mm:ss tt";
        readonly Provider p = new Provider();

        public void Dispose() { p.Dispose(); }

        // GSTR-1 sales in the layout the host prepares: S-1 is right, S-2 charges IGST on a sale
        // inside the state.
        void Gstr1Sales()
        {
            Sql(p.Co, "CREATE TABLE G1B2B (TAFIELD12 C(16), T52F18 N(6,2), T52F02 D, TAT41F83 C(10), TAFIELD16 C(1), T08T08F13 C(15), MAM01F05 C(15), T52F11 C(2), "
                + "T52F43 C(1), T52F06 C(1), T52F44 C(1), T52F13 N(14,2), T52F39 N(14,2), T52F14 N(6,2), T52F15 N(14,2), T52F16 N(6,2), T52F17 N(14,2), T52F19 N(14,2), T52F46 C(1), TAFIELD06 N(14,2))",
                "INSERT INTO G1B2B (TAFIELD12, T52F18, T52F02, MAM01F05, T52F11, T52F06, T52F13, T52F14, T52F15, T52F16, T52F17, T52F19, T52F46, TAFIELD06) "
                + "VALUES ('S-1', 18, {^2024-04-05}, '" + Party + "', '27', '1', 10000, 9, 900, 9, 900, 0, 'S', 11800)",
                "INSERT INTO G1B2B (TAFIELD12, T52F18, T52F02, MAM01F05, T52F11, T52F06, T52F13, T52F14, T52F15, T52F16, T52F17, T52F19, T52F46, TAFIELD06) "
                + "VALUES ('S-2', 18, {^2024-04-06}, '" + Party + "', '27', '1', 5000, 0, 0, 0, 0, 900, 'I', 5900)");
        }

        [Fact]
        public void Gstr1Upload_SummaryPerSection_ErrorsInDetail_SavedSummaryShownAgain()
        {
            Gstr1Sales();
            object h = New("MelriZo.Syderio_GSTR1.SYDERIO_G1Handler", Params("MelriZo.Syderio_GSTR1.SYDERIO_Params_G1",
                new { Gstin = Own, FinancialPeriod = "042024", GrossTurnover = "0", Current_GrossTurnover = "0", DatabasePath = p.Co, ExportSectionName = "" }));
            bool uploaded = false;
            List<string> windows = Windows(() => uploaded = (bool)Call(h, "ProcessUpload"), f =>
            {
                if (f is global::MelriZo.Syderio_GSTR1.FrmSummary)
                {
                    Assert.Equal(new object[] { "B2B", 2, 1, 1 }, Grid(f).Rows.Cast<DataRow>().Single().ItemArray);
                    Click(f, "View");
                }
                else
                {
                    DataRow error = Grid(f).Rows.Cast<DataRow>().Single();
                    Assert.Equal("S-2", error["Invoice_Number"]);
                    Assert.Equal("IGST is not applicable to an intra-state supply", error["Errormessage"]);
                }
            });
            Assert.True(uploaded);
            Assert.Equal(new[] { "FrmSummary", "FrmViewErrors" }, windows);
            Assert.Equal("S-1", (string)p.Server.Uploads["GSTR1|" + Own + "|042024"]["b2b"][0]["inv"][0]["inum"]);
            // ViewSyderioG1UploadSummary: the reply the upload kept in Response.txt
            Assert.Equal(new[] { "FrmSummary" }, Windows(() => Call(New("MelriZo.Syderio_GSTR1.SYDERIO_G1Handler", new object[] { null }), "ShowSummary", "Response.txt"),
                f => Assert.Equal(1, Grid(f).Rows[0]["ErrorRecordsCount"])));
        }

        // A saved reply whose section holds two details gives a summary row for each.
        [Fact]
        public void Gstr1SavedSummary_TwoDetailsOfASection_TwoRows()
        {
            string file = Path.Combine(p.Work, "Response.txt");
            File.WriteAllText(file, "{\"OutputResponse\":{\"Actions\":[{\"ActionType\":\"B2B\",\"Details\":["
                + "{\"TotalRecordsCount\":2,\"ProcessedRecordscount\":2,\"ErrorRecordsCount\":0},{\"TotalRecordsCount\":3,\"ProcessedRecordscount\":2,\"ErrorRecordsCount\":1}]}]}}");
            Assert.Equal(new[] { "FrmSummary" }, Windows(() => global::MelriZo.MR.ViewSyderioG1UploadSummary(file),
                f => Assert.Equal(new object[] { 2, 3 }, Grid(f).Rows.Cast<DataRow>().Select(r => r["TotalRecordsCount"]))));
        }

        [Fact]
        public void Gstr2Upload_SummaryAndErrors()
        {
            const string Self = Party;
            Sql(p.Co, "CREATE TABLE G2B2B (B2b002 C(15), B2b003 C(16), B2b004 D, B2b005 N(14,2), B2b006 C(40), B2b007 C(1), B2b008 C(20), B2b009 N(6,2), B2b010 N(14,2), "
                + "B2b011 N(14,2), B2b012 N(14,2), B2b013 N(14,2), B2b014 N(14,2), B2b015 C(20), B2b016 C(1), B2b017 C(1), B2b018 C(64), B2b019 C(1), B2b020 C(1))",
                "INSERT INTO G2B2B (B2b002, B2b003, B2b004, B2b005, B2b006, B2b007, B2b008, B2b009, B2b010, B2b011, B2b012, B2b013, B2b014, B2b015) "
                + "VALUES ('" + Own + "', 'P-1', {^2024-04-05}, 11800, '27-Maharashtra', 'N', 'Regular', 18, 10000, 0, 900, 900, 0, 'Inputs')",
                "INSERT INTO G2B2B (B2b002, B2b003, B2b004, B2b005, B2b006, B2b007, B2b008, B2b009, B2b010, B2b011, B2b012, B2b013, B2b014, B2b015) "
                + "VALUES ('27AAPFU0939F1Z', 'P-2', {^2024-04-08}, 1180, '27-Maharashtra', 'N', 'Regular', 18, 1000, 0, 90, 90, 0, 'Inputs')");
            object h = New("MelriZo.Syderio_GSTR2.SYDERIO_G2Handler", Params("MelriZo.Syderio_GSTR1.SYDERIO_Params_G1",
                new { Gstin = Self, FinancialPeriod = "042024", DatabasePath = p.Co, ExportSectionName = "", SubscriptionKey = "key", ReferenceNo = "R1" }));
            List<string> windows = Windows(() => Assert.True((bool)Call(h, "ProcessUpload")), f =>
            {
                if (f is global::MelriZo.Syderio_GSTR2.FrmSummary2)
                {
                    Assert.Equal(new object[] { "B2B", 2, 1, 1 }, Grid(f).Rows.Cast<DataRow>().Single().ItemArray);
                    Click(f, "View");
                }
                else
                    Assert.StartsWith("Invalid GSTIN/UIN of the supplier", (string)Grid(f).Rows.Cast<DataRow>().Single()["Errormessage"]);
            });
            Assert.Equal(new[] { "FrmSummary2", "FrmViewErrors2" }, windows);
        }

        // The voucher rows the host prepares in EWAYBILL (the e-way bill export reads them).
        static DataTable Vouchers(params string[] rows)
        {
            string[] cols = ("UNIQUEID SUPPLY_TYPE_CODE SUBSUPPLY_TYPE_CODE SUPPLY_OTHER_SPECIFY DOC_TYPE_CODE DOCNO TRANSACTIONTYPE FROMGSTIN FROMPARTYNAME FROMADD1 FROMADD2 FROMPLACE FROMPINCODE "
                + "FROMSTATECODE DISPATCHSTATECODE TOGSTIN TOPARTYNAME TOADD1 TOADD2 TOPLACE TOPINCODE TOSTATECODE SHIPTOSTATECODE TOTALVAL TOTALCGST TOTALSGST TOTALIGST TOTALCESS TOTALINVOICEVAL "
                + "TOTCESSNONADVOLVAL OTHERVALUE TRANSMODECODE TRANSDISTANCE TRANSPORTERNAME TRANSPORTERID TRANSDOCNO VEHICLENO VEHICLETYPE PRDNAME PRDDESC HSNCODE QTY UNITCODE ASSEBALEVAL "
                + "TAXRATE CESSNONADVOL CGSTAMT SGSTAMT IGSTAMT CESSAMT").Split(' ');
            DataTable t = new DataTable();
            foreach (string c in cols) t.Columns.Add(c, typeof(string));
            t.Columns.Add("DOCDATE", typeof(DateTime));
            t.Columns.Add("TRANSDOCDATE", typeof(DateTime));
            foreach (string row in rows)
            {
                string[] v = row.Split('|');   // voucher | vehicle | HSN
                t.Rows.Add(v[0], "O", "1", "", "INV", "INV/" + v[0], "1", Own, "SELLER AND CO", "12 Ring Road", "", "Pune", "411001", "27", "27",
                    Party, "BUYER AND CO", "4 Main Road", "", "Nashik", "422001", "27", "27", "1000", "90", "90", "0", "0", "1180", "0", "0",
                    "1", "450", "", "", "", v[1], "R", "Cloth", "Cotton cloth", v[2], "10", "MTR", "1000", "9+9+0+0", "0", "90", "90", "0", "0",
                    DateTime.Today, DateTime.Today);
            }
            return t;
        }

        static string Json(object model)
        {
            return JsonConvert.SerializeObject(model, Formatting.Indented, new JsonSerializerSettings
            {
                DefaultValueHandling = DefaultValueHandling.Ignore,
                NullValueHandling = NullValueHandling.Ignore,
                Converters = new List<JsonConverter> { new global::BelneBex.DoubleJsonConverter() }
            });
        }

        void Rkacct61(params string[] vouchers)
        {
            Sql(p.Yr, "CREATE TABLE RKACCT61 (T61F01 C(20), T61F02 C(2), T61F06 C(16), T61F07 D, T61F11 C(12), T61F13 C(1), T61F14 T, T61F15 T)");
            foreach (string v in vouchers)
                Sql(p.Yr, "INSERT INTO RKACCT61 (T61F01, T61F02, T61F06, T61F07, T61F11, T61F13) VALUES ('" + v + "', '1', 'LR-" + v + "', {^2024-04-05}, '', 'R')");
        }

        SYDERIO_Params_Eway Eway(string voucher = null, string ewbNo = null)
        {
            return new SYDERIO_Params_Eway { Gstin = Own, Location = "Pune", voucherCode = voucher, EWB_No = ewbNo, DatabasePath = p.Yr, yearPath = p.Yr };
        }

        // An e-way bill issued for the voucher and written to RKACCT61 as the upload does.
        string Issued(string voucher, string vehicle)
        {
            Rkacct61(voucher);
            ModelEWayBill_SYDERIO model = new global::BelneBex.EWAYBILL.EWayBillHandler("").GenerateDataForJsonExport_SYDERIO_Multiple(Vouchers(voucher + "|" + vehicle + "|5208"))[0].modelEWayBill_SYDERIO;
            string ewbNo = ((Wewb_Response)Call(New("MelriZo.E_WayBill.Wewb_RequestHandler", Eway()), "UploadEwayBill_Mimerix", Own, Json(model))).OutputResponse.ewayBillNo;
            Sql(p.Yr, "UPDATE RKACCT61 SET T61F11 = '" + ewbNo + "' WHERE T61F01 = '" + voucher + "'");
            return ewbNo;
        }

        // SYDERIO_EWAY: the export of the vouchers (EWAYBILL's field names are longer than a free
        // table holds, so the rows come as the export reads them), each sent, issued ones written
        // to RKACCT61, and the upload summary (a document sent twice is refused, under its number).
        [Fact]
        public void EwayBillGenerate_NumbersIntoRkacct61_RejectedFieldsInSummary()
        {
            Rkacct61("V1", "V2");
            object handler = New("MelriZo.E_WayBill.Wewb_Handler", Eway());
            List<EWayBillStatus> statuses = new List<EWayBillStatus>();
            var bills = new global::BelneBex.EWAYBILL.EWayBillHandler("").GenerateDataForJsonExport_SYDERIO_Multiple(Vouchers("V1||5208", "V2|MH12AB1234|52"));
            foreach (SYDERIO_EWayBills bill in bills.Concat(bills.Take(1)))
            {
                EWayBillStatus status = new EWayBillStatus { DocumentNo = bill.DocumentNo, VoucherCode = bill.VoucherCode };
                status = (EWayBillStatus)Call(New("MelriZo.E_WayBill.Wewb_RequestHandler", Eway()), "UploadEwayBill", Own, Json(bill.modelEWayBill_SYDERIO), status);
                Call(handler, "InsertEwayBillNumber_N", new DbHandler(p.Yr, ""), status, SetStatus.Insert);
                statuses.Add(status);
            }
            Assert.Equal(new[] { "Success", "ErrorWithData", "Error" }, statuses.Select(s => s.uploadStatus.ToString()));
            object[] docs = null;
            Assert.Equal(new[] { "frmUploadSummary", "frmViewErrors" }, Windows(() => Call(handler, "ShowUploadSummary", statuses), f =>
            {
                if (f is frmUploadSummary)
                {
                    Assert.Equal(new[] { "Success", "ErrorWithData", "Error" }, Grid(f).Rows.Cast<DataRow>().Select(r => r["Success"]));
                    docs = Grid(f).Rows.Cast<DataRow>().Select(r => r["DocumentNo"]).ToArray();
                    Click(f, "View Error");
                }
                else
                    Assert.Equal("Invalid HSN code 52 of item 1", Grid(f).Rows[0]["Errormessage"]);
            }));
            Assert.Equal(new object[] { "INV/V1", "INV/V2", "INV/V1" }, docs);
            DataTable t = Query(p.Yr, "SELECT T61F01, T61F11, T61F14, T61F15 FROM RKACCT61 ORDER BY T61F01");
            Assert.Equal(statuses[0].ewb_Response.OutputResponse.ewayBillNo, ((string)t.Rows[0]["T61F11"]).Trim());
            Assert.Equal(DateTime.Today, ((DateTime)t.Rows[0]["T61F14"]).Date);
            Assert.Equal("", ((string)t.Rows[1]["T61F11"]).Trim());
        }

        // SYDERIO_CancelEwayBill: within a day of its issue the e-way bill is cancelled; later the
        // service refuses, and the window shows why.
        [Theory]
        [InlineData(1, 1, "Y")]
        [InlineData(25, 0, "N")]
        public void EwayBillCancel_OnlyWithinADay(int hoursLater, int result, string success)
        {
            string ewbNo = Issued("V1", "");
            p.Server.Now = () => DateTime.Now.AddHours(hoursLater);
            SYDERIO_Params_Eway prm = Eway("V1", ewbNo);
            prm.CancelCode = "3";
            prm.CancelRemark = "Data Entry mistake";
            int cancelled = -1;
            object handler = New("MelriZo.E_WayBill.Wewb_Handler", prm);
            Assert.Equal(new[] { "frmCancelEway" }, Windows(() => { cancelled = (int)Call(handler, "CancelEwayBill"); Call(handler, "ShowCancelResult"); },
                f => Assert.Equal(success, Grid(f).Rows[0]["Success"])));
            Assert.Equal(result, cancelled);
            Assert.Equal(result == 1 ? "CNL" : "ACT", p.Server.EwayBills[long.Parse(ewbNo)].Status);
        }

        // SYDERIO_UpdateVehicleNo: Part-B given, the validity starts. The bill is read from RKACCT61 by its
        // path, unquoted, in a company folder whose name holds a '-'.
        [Fact]
        public void EwayBillVehicleUpdate_StartsValidity()
        {
            string ewbNo = Issued("V1", "");
            SYDERIO_Params_Eway prm = Eway("V1", ewbNo);
            prm.VehicleNo = "MH12AB1234";
            prm.CancelCode = "1";
            prm.VehicleRemark = "Due To Break Down";
            prm.yearPath = null;   // SYDERIO_UpdateVehicleNo gives the year folder in DatabasePath only
            string validUpto = null;
            Assert.Equal(new[] { "frmUpdateVehicle" }, Windows(() => Assert.Equal(1, Call(New("MelriZo.E_WayBill.Wewb_Handler", prm), "UpdateVehicleNo")),
                f => validUpto = (string)Grid(f).Rows[0]["ValidUpto"]));
            Assert.Equal(DateTime.Today.AddDays(4).AddSeconds(-1), DateTime.ParseExact(validUpto, EwbFormat, CultureInfo.InvariantCulture));
            Assert.Equal("MH12AB1234", p.Server.EwayBills[long.Parse(ewbNo)].VehicleNo);
        }

        // SYDERIO_FetchEWBDetails: an e-way bill cancelled at the service is cleared from RKACCT61.
        [Fact]
        public void EwayBillFetch_CancelledAtServiceClearedFromRkacct61()
        {
            string ewbNo = Issued("V1", "MH12AB1234");
            Sql(p.Yr, "UPDATE RKACCT61 SET T61F14 = DATETIME(), T61F15 = DATETIME() + 86400");
            p.Server.EwayBills[long.Parse(ewbNo)].Status = "CNL";
            object fetched = null;
            Assert.Equal(new[] { "MessageBoxForm" }, Windows(() => fetched = Call(New("MelriZo.E_WayBill.Wewb_Handler", Eway("V1", ewbNo)), "FetchEWBDetails")));
            Assert.Equal(2, fetched);
            Assert.Equal("", ((string)Query(p.Yr, "SELECT T61F11 FROM RKACCT61").Rows[0][0]).Trim());
        }

        // SYDERIO_ExtendValidity: refused while the e-way bill is far from its end, extended within
        // eight hours of it by the remaining distance.
        [Fact]
        public void EwayBillExtendValidity_NearItsEndOnly()
        {
            string ewbNo = Issued("V1", "MH12AB1234");
            SYDERIO_Params_Eway prm = Eway("V1", ewbNo);
            prm.extendReasonCode = "1";
            prm.extnReasonRemarks = "Natural calamity";
            prm.transMode = "1";
            prm.remainingDistance = 300;
            Func<int> extend = () => { int r = -1; Windows(() => r = (int)Call(New("MelriZo.E_WayBill.Wewb_Handler", prm), "ExtendValidity")); return r; };
            Assert.Equal(0, extend());
            Assert.Equal("322", LastErrorCode("EwayResponseModel_ExtendValidity"));
            DateTime end = DateTime.Today.AddDays(4).AddSeconds(-1);
            p.Server.Now = () => end.AddHours(-2);
            Assert.Equal(1, extend());
            Assert.Equal(end.AddDays(2), p.Server.EwayBills[long.Parse(ewbNo)].ValidUpto);
        }

        static string LastErrorCode(string field)
        {
            object reply = typeof(Wewb_Response).Assembly.GetType("MelriZo.E_WayBill.Wewb_UploadResponse").GetField(field).GetValue(null);
            return JObject.FromObject(reply)["OutputResponse"]["errorCodes"].ToString();
        }

        object GspHandler(object values)
        {
            return New("MelriZo.Syderio_GSTR1.SYDERIO_GSP_G1Handler", Params("MelriZo.Syderio_GSTR1.SYDERIO_GSP_Params_G1", values));
        }

        // Types into the OTP window the OTP the stand-in sent (or the one given).
        Action<Form> Otp(string otp = null)
        {
            return f =>
            {
                global::MelriZo.Syderio_GSTR1.frmOPTRequest o = f as global::MelriZo.Syderio_GSTR1.frmOPTRequest;
                if (o == null) return;
                o.txtOTPRequest.Text = otp ?? p.Server.Otps.Values.Single();
                o.DialogResult = DialogResult.OK;
            };
        }

        // SYDERIO_GSP_GSTR1Save, Submit, File and SYDERIO_ShowErrorData: sign-in with the OTP, the
        // return saved (its rejected invoice in the error report), submitted and filed.
        [Fact]
        public void Gstr1SaveSubmitFile_ThroughTaxpayerApi_ErrorReportShown()
        {
            Gstr1Sales();
            var keys = new { Gstin = Own, DatabasePath = p.Co, SubscriptionKey = "key", ClientId = "client", ClientSecret = "secret", StateCode = "27" };
            object save = GspHandler(new { keys.Gstin, FinancialPeriod = "042024", GrossTurnover = "0", Current_GrossTurnover = "0", keys.DatabasePath, ExportSectionName = "",
                keys.SubscriptionKey, keys.ClientId, keys.ClientSecret, keys.StateCode });
            string reply = null;
            Assert.Equal(new[] { "frmOPTRequest" }, Windows(() => reply = (string)Call(save, "GSP_ProcessUploadForSave"), Otp()));
            JObject saved = JObject.Parse(reply);
            Assert.Equal("PE", (string)saved["status_cd"]);
            Assert.Equal("S-2", (string)saved["error_report"]["b2b"][0]["inv"].Single()["inum"]);
            File.WriteAllText("Error_File.json", reply);
            List<string> errWin = Windows(() => Call(save, "ShowErrorDataInForm"), f =>
            {
                ComboBox sections = Provider.All(f).OfType<ComboBox>().Single();
                Assert.Equal(new object[] { "Info", "B2B" }, sections.Items.Cast<object>());
                sections.SelectedItem = "B2B";
                Assert.Equal("IGST is not applicable to an intra-state supply", Grid(f).Rows[0]["Errormessage"]);
            });
            Assert.Equal(new[] { "FrmViewErrors_syderio" }, errWin);
            Assert.Empty(Windows(() => Assert.Contains("reference_id", (string)Call(GspHandler(keys), "GSP_ProcessUploadForSubmit"))));
            Assert.Equal("SUBMITTED", p.Server.Returns[Own + "|042024"].Status);
            string filed = (string)Call(GspHandler(new { }), "GSP_ProcessUploadForFile");
            Assert.Equal(p.Server.Returns[Own + "|042024"].AckNo, (string)JObject.Parse(filed)["ack_num"]);
            Assert.Equal("FILED", p.Server.Returns[Own + "|042024"].Status);
        }

        // A wrong OTP opens no session: nothing is sent, nothing saved.
        [Fact]
        public void TaxpayerApi_WrongOtp_SavesNothing()
        {
            Gstr1Sales();
            object save = GspHandler(new { Gstin = Own, FinancialPeriod = "042024", DatabasePath = p.Co, ExportSectionName = "", ClientId = "client", ClientSecret = "secret", StateCode = "27" });
            string reply = null;
            Windows(() => reply = (string)Call(save, "GSP_ProcessUploadForSave"), Otp("12345"));
            Assert.Equal("", reply);
            Assert.Empty(p.Server.Returns);
            Assert.Null(typeof(SYDERIO_GSP_WebResponse).GetField("AuthToken").GetValue(null));
        }

        // MR_Mimerix's e-way bill calls: upload from the bill rows, details, cancel by remark.
        [Fact]
        public void MimerixEwayBillCalls_UploadDetailsCancel()
        {
            object rh = New("MelriZo.E_WayBill.Wewb_RequestHandler", Eway());
            ModelEWayBill_SYDERIO model = new global::BelneBex.EWAYBILL.EWayBillHandler("") { MainGSTIN_or_TransporterId = Own, IsTaxPayer = true, LegalName = "SELLER AND CO", Place = "Pune", State = "27", PinCode = "411001" }
                .GenerateDataForJsonExport_SYDERIO(Vouchers("V1|MH12AB1234|5208"));
            Wewb_Response issued = (Wewb_Response)Call(rh, "UploadEwayBill_Mimerix", Own, Json(model));
            Assert.Equal("Y", issued.OutputResponse.Success);
            Assert.Equal("ACT", ((ewbDetails)Call(rh, "GetEWBDetails_Mimerix", Own, issued.OutputResponse.ewayBillNo)).status);
            SYDERIO_Params_Eway prm = Eway(null, issued.OutputResponse.ewayBillNo);
            prm.CancelRemark = "Order Cancelled";
            Cancel_EWayBill cancel = (Cancel_EWayBill)Call(New("MelriZo.E_WayBill.Wewb_Handler", prm), "ExportJsonModelForCancel");
            Assert.Equal("Y", ((CancelEwayBill)Call(rh, "CancleEwayBill_Mimerix", Own, Json(new CEwayBill { ewbValue = cancel }))).OutputResponse.Success);
            Assert.Equal("CNL", ((ewbDetails)Call(rh, "GetEWBDetails_Mimerix", Own, issued.OutputResponse.ewayBillNo)).status);
            Assert.Null(Call(rh, "GetEWBDetails_Mimerix", Party, issued.OutputResponse.ewayBillNo));
        }
    }
}
