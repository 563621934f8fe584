using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using BelneBex;
using BelneBex.Class;
using BelneBex.eInvoice;
using BelneBex.EWAYBILL;
using BelneBex.GSTR4;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OfficeOpenXml;
using Xunit;

namespace Enterprise.Tests.BelneBexEWayBillGstr4eInvoice
{
    // E-way bill, GSTR-4/4A, e-invoice, GSTIN search and MR_BrivoNia, behind the terms and export
    // dialogs at the handlers MR runs; the template stand-in of the BelneBex collection serves the
    // e-way bill and GSTR-4/4A templates.
    [Collection("BelneBex")]
    public class EWayBillGstr4eInvoiceTests
    {
        const string Seller = "24AAACB1234C1ZL", Buyer = "24AAACS5678D1ZE", Other = "27AAACT4321E1ZR";
        readonly string co;

        public EWayBillGstr4eInvoiceTests(Enterprise.Tests.BelneBex.TemplateFixture fx)
        {
            co = Directory.CreateDirectory(Path.Combine(fx.Work, Guid.NewGuid().ToString("N"))).FullName;
            MR.errorValidation = null;
        }

        static void Sql(string folder, params string[] commands)
        {
            using (var con = new OleDbConnection("Provider=vfpoledb;Data Source=" + folder))
            {
                con.Open();
                foreach (string c in commands)
                    new OleDbCommand(c, con).ExecuteNonQuery();
            }
        }

        static DataRow Row(string folder, string sql)
        {
            var dt = new DataTable();
            using (var con = new OleDbConnection("Provider=vfpoledb;Data Source=" + folder))
                new OleDbDataAdapter(sql, con).Fill(dt);
            return dt.Rows[0];
        }

        static object Cell(string xlsx, object sheet, string address)
        {
            using (var p = new ExcelPackage(new FileInfo(xlsx)))
                return (sheet is int ? p.Workbook.Worksheets[(int)sheet] : p.Workbook.Worksheets[(string)sheet]).Cells[address].Value;
        }

        // Runs show, closing the modal form it opens (the error list) after reading its rows.
        static List<string> Shown(Action show)
        {
            var rows = new List<string>();
            var t = new Timer { Interval = 200 };
            t.Tick += (s, e) =>
            {
                Form f = Application.OpenForms.Cast<Form>().LastOrDefault();
                if (f == null) return;
                t.Stop();
                var grid = f as FrmEWayBill;
                if (grid != null)
                    rows.AddRange(grid.dataGridView1.Rows.Cast<DataGridViewRow>().Select(r => Convert.ToString(r.Cells[0].Value)));
                f.Close();
            };
            t.Start();
            show();
            t.Dispose();
            return rows;
        }

        // The host's e-way bill table: a free table holds its long column names cut to ten characters.
        static readonly string[] EwbFields = ("UNIQUEID USERGSTN SUPPLY_TYP SUPPLY_TY1 SUBSUPPLY_ SUBSUPPLY1 DOC_TYPE DOC_TYPE_C DOCNO DOCDATE TRANSACTIO FROMPARTYN FROMGSTIN "
            + "FROMADD1 FROMPLACE FROMPINCOD FROMSTATE FROMSTATEC DISPATCHST DISPATCHS1 TOPARTYNAM TOGSTIN TOREGTYPE TOADD1 TOPLACE TOPINCODE TOSTATE TOSTATECOD "
            + "SHIPTOSTAT SHIPTOSTA1 PRDNAME HSNCODE HSN_GS UNIT UNITCODE QTY ASSEBALEVA TAXRATE CGSTAMT SGSTAMT IGSTAMT CESSAMT CESSNONADV OTHERVALUE TOTALVAL "
            + "TOTALCGST TOTALSGST TOTALIGST TOTALCESS TOTCESSNON TOTALINVOI TRANSMODE TRANSMODEC TRANSDISTA TRANSPORTE TRANSPORT1 TRANSDOCNO TRANSDOCDA VEHICLENO VEHICLETYP").Split(' ');

        static readonly string[] EwbBlank = { "SUPPLY_OTH", "FROMADD2", "TOGSTUIN", "TOADD2", "PRDDESC" };

        static string Bill(string uid, string docNo, string product, string hsn, decimal value, string toPin = "390001", string transporterId = Other, string goods = "G")
        {
            object[] v = { uid, Seller, "Outward", "O", "Supply", "1", "Tax Invoice", "INV", docNo, "{^2024-03-05}", "1", "BELNE TRADERS", Seller,
                "12 Ring Road", "Surat", "395003", "GUJARAT", "24", "GUJARAT", "24", "SHAH AND SONS", Buyer, "R", "4 Main Road", "Vadodara", toPin, "GUJARAT", "24",
                "GUJARAT", "24", product, hsn, goods, "METERS", "MTR", 10, value, "2.5+2.5+0+0+0", value * 0.025m, value * 0.025m, 0, 0, 0, 0, 3000,
                75, 75, 0, 0, 0, 3150, "Road", "1", 120, "FAST CARRIERS", transporterId, "LR-77", "{^2024-03-05}", "GJ05AB1234", "Regular" };
            return "INSERT INTO EWAYBILL (" + string.Join(", ", EwbFields) + ") VALUES ("
                + string.Join(", ", v.Select(o => o is string && !((string)o).StartsWith("{^") ? "'" + o + "'" : Convert.ToString(o, System.Globalization.CultureInfo.InvariantCulture))) + ")";
        }

        void EWayBillTable(params string[] inserts)
        {
            Sql(co, new[] { "CREATE TABLE EWAYBILL (" + string.Join(", ", EwbFields.Concat(EwbBlank).Select(f => f + (new[] { "QTY", "ASSEBALEVA", "CGSTAMT", "SGSTAMT", "IGSTAMT", "CESSAMT",
                "CESSNONADV", "OTHERVALUE", "TOTALVAL", "TOTALCGST", "TOTALSGST", "TOTALIGST", "TOTALCESS", "TOTCESSNON", "TOTALINVOI", "TRANSDISTA" }.Contains(f) ? " N(14,2)"
                : f == "DOCDATE" || f == "TRANSDOCDA" ? " D" : " C(40)"))) + ")" }.Concat(inserts).ToArray());
        }

        EWayBillHandler EwbHandler()
        {
            return new EWayBillHandler(co) { MainGSTIN_or_TransporterId = Seller, IsTaxPayer = true, LegalName = "BELNE TRADERS", Address = "12 Ring Road", Place = "Surat", State = "GUJARAT", PinCode = "395003" };
        }

        [Fact]
        public void EWayBillJson_OneBillPerVoucherWithItsItemsAndTotals()
        {
            EWayBillTable(Bill("V1", "SI/001", "Cotton cloth", "5208", 1000), Bill("V1", "SI/001", "Silk cloth", "5007", 2000), Bill("V2", "SI/002", "Yarn", "5402", 500, "390002"));
            string json = Path.Combine(co, "ewb.json");
            Assert.True(EwbHandler().ExportMiracleData(json, 1));
            var m = JsonConvert.DeserializeObject<ModelEWayBill>(File.ReadAllText(json));
            Assert.Equal(new[] { "SI/001", "SI/002" }, m.billLists.Select(b => b.docNo));
            EWayBill b1 = m.billLists[0];
            Assert.Equal(new[] { "5208", "5007" }, b1.itemList.Select(i => i.hsnCode));
            Assert.Equal("5007", b1.mainHsnCode);
            Assert.Equal(3150m, b1.totInvValue);
            Assert.Equal(2.5m, b1.itemList[1].cgstRate);
            Assert.Equal(390002, m.billLists[1].toPincode);
            Assert.Equal(Other, b1.transporterId);
        }

        [Theory]
        [InlineData("pin", "Enter Valid Pin code 39000A1 in Party Account")]
        [InlineData("transporter", "Transporter ID must be with a minimum length of 15.")]
        [InlineData("services", "HSN code of at least one item should be of goods to generate e-Way Bill")]
        [InlineData("items", "More than 250 Items is not Allowed.")]
        public void EWayBillJson_RefusedAsTheCodeChecks(string fault, string message)
        {
            int count = fault == "items" ? 251 : 1;
            EWayBillTable(Enumerable.Range(0, count).Select(i => Bill("V1", "SI/001", "Cloth", "5208", 100, fault == "pin" ? "39000A1" : "390001",
                fault == "transporter" ? "27AAACT" : Other, fault == "services" ? "S" : "G")).ToArray());
            string json = Path.Combine(co, "ewb.json");
            bool done = true;
            List<string> shown = Shown(() => done = EwbHandler().ExportMiracleData(json, 1));
            Assert.False(done);
            Assert.False(File.Exists(json));
            Assert.Contains(shown, s => s.StartsWith(message));
        }

        [Fact]
        public void EWayBillExcel_FillsTheDownloadedTemplate()
        {
            EWayBillTable(Bill("V1", "SI/001", "Cotton cloth", "5208", 1000));
            File.Delete("EWAYBILL.ZIP");
            string xlsm = Path.Combine(co, "ewb.xlsm");
            Assert.True(EwbHandler().ExportMiracleData(xlsm, 0));
            Assert.Equal("SI/001", Cell(xlsm, "eWayBill", "D4"));
            Assert.Equal("5208", Cell(xlsm, "eWayBill", "Y4"));
            Assert.Equal("390001", Cell(xlsm, "eWayBill", "T4"));
        }

        [Fact]
        public void Gstr4_ExcelAndJson_Gstr4A_Excel()
        {
            string b2b = "(B2b001 C(15), B2b002 C(16), B2b003 D, B2b004 N(14,2), B2b005 C(30), B2b006 C(1), B2b007 C(20), B2b008 N(6,2), B2b009 N(14,2), B2b010 N(14,2), B2b011 N(14,2), B2b012 N(14,2), B2b013 N(14,2))";
            Sql(co, "CREATE TABLE G4B2B " + b2b, "INSERT INTO G4B2B VALUES ('" + Buyer + "', 'PI/101', {^2024-01-10}, 1050, '24-Gujarat', 'N', 'Regular', 5, 1000, 0, 25, 25, 0)",
                "CREATE TABLE G4AB2B " + b2b, "INSERT INTO G4AB2B VALUES ('" + Buyer + "', 'SI/501', {^2024-01-15}, 1180, '24-Gujarat', 'N', 'Regular', 18, 1000, 0, 90, 90, 0)");
            File.Delete("GSTR4.zip");
            File.Delete("GSTR4A.zip");
            string xls = Path.Combine(co, "g4.xls"), json = Path.Combine(co, "g4.json"), xls4a = Path.Combine(co, "g4a.xls");
            Func<GSTR4Handler> h = () => new GSTR4Handler(co) { GSTIN = Seller, FinancialYear = "2023-24", MonthName = "Jan-Mar" };
            Assert.True(h().ExportMiracleData(xls, 0));
            Assert.Equal(Seller, Cell(xls, 2, "B7"));
            Assert.Equal("PI/101", Cell(xls, 3, "C7"));
            Assert.True(h().ExportMiracleData(json, 1));
            JObject g4 = JObject.Parse(File.ReadAllText(json));
            Assert.Equal("032024", (string)g4["fp"]);
            Assert.Equal(1000m, (decimal)g4["b2b"][0]["inv"][0]["itms"][0]["itm_det"]["txval"]);
            Assert.True(h().ExportMiracleData(xls4a, 0, true));
            Assert.Equal("SI/501", Cell(xls4a, 3, "C7"));
        }

        // Empty amounts of imports and of the tax on outward supplies go into the JSON as 0.
        [Fact]
        public void Gstr4Json_EmptyAmountsAreZero()
        {
            Sql(co, "CREATE TABLE G4IMPS (Imps001 C(16), Imps002 D, Imps003 N(14,2), Imps004 C(30), Imps005 N(6,2), Imps006 N(14,2), Imps007 N(14,2), Imps008 N(14,2) NULL)",
                "INSERT INTO G4IMPS VALUES ('IM/1', {^2024-01-12}, 1180, '24-Gujarat', 18, 1000, 180, NULL)",
                "CREATE TABLE G4TXOS (Txos001 N(6,2), Txos002 N(14,2), Txos003 N(14,2), Txos004 N(14,2) NULL)",
                "INSERT INTO G4TXOS VALUES (1, 50000, 250, NULL)");
            string json = Path.Combine(co, "g4.json");
            Assert.True(new GSTR4Handler(co) { GSTIN = Seller, FinancialYear = "2023-24", MonthName = "Jan-Mar" }.ExportMiracleData(json, 1));
            JObject g4 = JObject.Parse(File.ReadAllText(json));
            Assert.Equal(0m, (decimal)g4["imp_s"][0]["itms"][0]["csamt"]);
            Assert.Equal(0m, (decimal)g4["txos"][0]["samt"]);
        }

        // Two vouchers of the company: SI/001 within the state with its transport, SI/002 to another state.
        void Vouchers(string hsn = "5007", string buyerPin = "390001")
        {
            Sql(co, "CREATE TABLE RKACCT41 (FIELD01 C(12), FIELD02 D, FIELD04 C(8), FIELD12 C(16), FIELD98 C(2))",
                "INSERT INTO RKACCT41 VALUES ('SS0000000001', {^2024-03-05}, 'A0000001', 'SI/001', 'SS')",
                "INSERT INTO RKACCT41 VALUES ('SS0000000002', {^2024-03-06}, 'A0000002', 'SI/002', 'SS')",
                "CREATE TABLE RKACCM01 (FIELD01 C(8), FIELD02 C(60), M01F05 C(15))",
                "INSERT INTO RKACCM01 VALUES ('A0000001', 'SHAH AND SONS', '" + Buyer + "')", "INSERT INTO RKACCM01 VALUES ('A0000002', 'TAPI TEXTILES', '" + Other + "')",
                "CREATE TABLE RKACCM02 (FIELD01 C(8), FIELD02 C(60), FIELD03 C(60), FIELD05 C(30), FIELD07 C(10), FIELD21 C(15), FIELD43 C(50), FIELD52 C(2))",
                "INSERT INTO RKACCM02 VALUES ('A0000001', '4 Main Road', '', 'Vadodara', '" + buyerPin + "', '', '', '24')",
                "INSERT INTO RKACCM02 VALUES ('A0000002', '8 Mill Lane', '', 'Mumbai', '400001', '', '', '27')",
                "CREATE TABLE RKACCM21 (FIELD01 C(8), FIELD02 C(60), FIELD04 C(8), M21F28 C(3))",
                "INSERT INTO RKACCM21 VALUES ('P1', 'Cotton cloth', '5208', 'MTR')", "INSERT INTO RKACCM21 VALUES ('P2', 'Silk cloth', '" + hsn + "', 'MTR')",
                "CREATE TABLE RKACCT02 (FIELD01 C(12), FIELD03 C(8), FIELD06 N(12,3), FIELD07 N(12,2), FIELD08 N(14,2), FIELD09 C(4))",
                "INSERT INTO RKACCT02 VALUES ('SS0000000001', 'P1', 10, 100, 1000, '0001')", "INSERT INTO RKACCT02 VALUES ('SS0000000001', 'P2', 5, 400, 2000, '0002')",
                "INSERT INTO RKACCT02 VALUES ('SS0000000002', 'P1', 5, 100, 500, '0001')",
                "CREATE TABLE RKACCT52 (T52F01 C(12), T52F03 C(1), T52F09 C(4), T52F11 C(30), T52F13 N(14,2), T52F15 N(14,2), T52F17 N(14,2), T52F18 N(6,2), T52F19 N(14,2), T52F39 N(14,2), T52F43 C(1))",
                "INSERT INTO RKACCT52 VALUES ('SS0000000001', '2', '0001', '24-Gujarat', 1000, 25, 25, 5, 0, 0, '')",
                "INSERT INTO RKACCT52 VALUES ('SS0000000001', '2', '0002', '24-Gujarat', 2000, 50, 50, 5, 0, 0, '')",
                "INSERT INTO RKACCT52 VALUES ('SS0000000002', '2', '0001', '27-Maharashtra', 500, 0, 0, 18, 90, 0, '')",
                "CREATE TABLE RKACCT61 (T61F01 C(12), T61F02 C(1), T61F03 C(15), T61F04 C(60), T61F05 C(15), T61F06 C(15), T61F07 D, T61F08 N(5,0), T61F11 C(12), T61F13 C(1), "
                + "T61F14 T, T61F15 T, T61F16 C(64), T61F17 C(20), T61F18 T, T61F19 C(1), T61F20 M)",
                "INSERT INTO RKACCT61 (T61F01, T61F02, T61F03, T61F04, T61F05, T61F06, T61F07, T61F08, T61F13) VALUES ('SS0000000001', '1', '" + Other + "', 'FAST CARRIERS', 'GJ05AB1234', 'LR-77', {^2024-03-05}, 120, 'R')",
                "INSERT INTO RKACCT61 (T61F01) VALUES ('SS0000000002')");
            string tmp = Directory.CreateDirectory(Path.Combine(co, "tmp")).FullName;
            Sql(tmp, "CREATE TABLE t02_SS0000000001 (T02F01 C(12))", "INSERT INTO t02_SS0000000001 VALUES ('SS0000000001')",
                "CREATE TABLE t02_SS0000000002 (T02F01 C(12))", "INSERT INTO t02_SS0000000002 VALUES ('SS0000000002')");
        }

        eInvoiceHandler EinvHandler()
        {
            return new eInvoiceHandler(co) { Gstin = Seller, LegalName = "BELNE TRADERS", Address1 = "12 Ring Road", Location = "Surat", State = "24-Gujarat", PinCode = 395003, TempDbfPath = Path.Combine(co, "tmp") };
        }

        [Fact]
        public void eInvoiceJson_OneVoucher_FromTheVoucherTables()
        {
            Vouchers();
            string json = Path.Combine(co, "einv.json");
            eInvoiceHandler h = EinvHandler();
            h.eWayBillRequired = true;
            Assert.True(h.ExportMiracleData(json, 1, "SS0000000001"));
            eInvoiceA inv = JsonConvert.DeserializeObject<eInvoiceA[]>(File.ReadAllText(json)).Single();
            Assert.Equal("SI/001", inv.DocDtls.No);
            Assert.Equal("05/03/2024", inv.DocDtls.Dt);
            Assert.Equal("SI/001", MR.eInvDocNo);
            Assert.Equal(Buyer, inv.BuyerDtls.Gstin);
            Assert.Equal(390001, inv.BuyerDtls.Pin);
            Assert.Equal(new[] { "5208", "5007" }, inv.ItemList.Select(i => i.HsnCd));
            Assert.Equal(3150m, inv.ValDtls.TotInvVal);
            Assert.Equal(75m, inv.ValDtls.CgstVal);
            Assert.Equal(Other, inv.EwbDtls.TransId);
            Assert.Equal(120, inv.EwbDtls.Distance);
        }

        [Fact]
        public void eInvoiceJson_Bulk_EveryVoucherOfTheTempFolder()
        {
            Vouchers();
            string json = Path.Combine(co, "bulk.json");
            Assert.True(EinvHandler().ExportMultipleMiracleData(json));
            eInvoiceA[] invs = JsonConvert.DeserializeObject<eInvoiceA[]>(File.ReadAllText(json));
            Assert.Equal(new[] { "SI/001", "SI/002" }, invs.Select(i => i.DocDtls.No));
            Assert.Equal(90m, invs[1].ValDtls.IgstVal);
            Assert.Equal("27", invs[1].BuyerDtls.Pos);
            Assert.Null(invs[0].EwbDtls);
        }

        [Theory]
        [InlineData("SS0000000001", "5007", "39000", "Enter valid pin code 39000 in Party Account.")]
        [InlineData("SS0000000001", "50X7", "390001", "Enter valid HSN code 50X7 of Silk cloth.")]
        [InlineData("SS0000000009", "5007", "390001", "Voucher not found.")]
        public void eInvoiceJson_RefusedAsTheChecksFind(string vouCode, string hsn, string pin, string message)
        {
            Vouchers(hsn, pin);
            string json = Path.Combine(co, "einv.json");
            Assert.False(EinvHandler().ExportMiracleData(json, 1, vouCode));
            Assert.False(File.Exists(json));
            Assert.Equal(new[] { message }, MR.errorValidation);
        }

        static string Token(object payload)
        {
            Func<string, string> b64 = s => Convert.ToBase64String(Encoding.UTF8.GetBytes(s)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            return b64("{\"alg\":\"RS256\"}") + "." + b64(JsonConvert.SerializeObject(payload)) + ".c2ln";
        }

        [Fact]
        public void eInvoiceResponse_WritesIrnAckQrAndEWayBillToTheVoucher()
        {
            Vouchers();
            string irn = new string('a', 64);
            Func<string, object> res = doc => new { AckNo = 112410000012345, AckDt = "2024-03-05 10:00:00", Irn = irn, Status = "ACT", EwbNo = "331001234567",
                EwbDt = "2024-03-05 10:05:00", EwbValidTill = "2024-03-06 23:59:00",
                SignedQRCode = Token(new { data = JsonConvert.SerializeObject(new { SellerGstin = Seller, DocNo = doc, Irn = irn }), iss = "NIC" }) };
            string file = Path.Combine(co, "resp.json"), other = Path.Combine(co, "other.json");
            File.WriteAllText(file, JsonConvert.SerializeObject(new[] { res("SI/001") }));
            File.WriteAllText(other, JsonConvert.SerializeObject(res("SI/999")));
            eInvoiceHandler h = new eInvoiceHandler(co);
            Assert.True(h.ImporteInvoiceResponse(file));
            Assert.Equal("SI/001", h.docNo);
            DataRow t61 = Row(co, "SELECT * FROM RKACCT61 WHERE T61F01 = 'SS0000000001'");
            Assert.Equal(irn, t61["T61F16"].ToString().Trim());
            Assert.Equal("112410000012345", t61["T61F17"].ToString().Trim());
            Assert.Equal("A", t61["T61F19"].ToString());
            Assert.StartsWith("eyJ", t61["T61F20"].ToString());
            Assert.Equal("331001234567", t61["T61F11"].ToString().Trim());
            Assert.Equal(new DateTime(2024, 3, 6, 23, 59, 0), t61["T61F15"]);
            Assert.False(h.ImporteInvoiceResponse(other));
        }

        [Fact]
        public void BrivoNia_EWayBillInProcess_eInvoiceJson_HelperPathAsWritten()
        {
            string log = GlobalClass.LogFilePath;
            try
            {
                EWayBillTable(Bill("V1", "SI/001", "Cotton cloth", "5208", 1000));
                DataTable bills = new DbHandler(co, "").LoadMiracleDataEWAYBILL();
                string json = Path.Combine(co, "api.json");
                var model = new Model_Export_EWayBill { Gstin = Seller, IsTaxPayer = true, LegalName = "BELNE TRADERS", Address = "12 Ring Road", Place = "Surat", State = "GUJARAT", Pincode = "395003", BillData = bills, TypeOfExport = ExportType.Json };
                Assert.False(new MR_BrivoNia(co, json).ExportEWayBill_Helper(model).IsError);
                Assert.Equal("SI/001", JsonConvert.DeserializeObject<ModelEWayBill>(File.ReadAllText(json)).billLists[0].docNo);

                string einv = Path.Combine(co, "api-einv.json");
                Assert.False(new MR_BrivoNia(co, einv).ExporteInvoice(new[] { new eInvoiceA { DocDtls = new Docdtls { No = "SI/001" } } }).IsError);
                Assert.Equal("SI/001", (string)JArray.Parse(File.ReadAllText(einv))[0]["DocDtls"]["No"]);

                Model_Response viaHelper = new MR_BrivoNia(co, json).ExportEWayBill(model);
                Assert.True(viaHelper.IsError);
                Assert.Equal("Export folder path does not exist.", new MR_BrivoNia(co, Path.Combine(co, "none", "x.json")).ExportEWayBill(model).ErrorMessage);
            }
            finally
            {
                GlobalClass.LogFilePath = log;
            }
        }
    }
}
