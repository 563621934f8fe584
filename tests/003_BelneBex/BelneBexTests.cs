using System;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BelneBex;
using BelneBex.GSTR2;
using BelneBex.GSTR2A_Match;
using BelneBex.GSTR9;
using Ionic.Zip;
using Newtonsoft.Json;
using OfficeOpenXml;
using Xunit;

namespace Enterprise.Tests.BelneBex
{
    [CollectionDefinition("BelneBex", DisableParallelization = true)]
    public class BelneBexCollection : ICollectionFixture<TemplateFixture> { }

    // Starts the template stand-in (URL look-up and file server) on a free loopback port and points
    // the code at it with GETURLTEST.txt in a temporary working directory, where the code also finds
    // its log (BelneBex.log, which GetLastError needs) and downloads the templates.
    public class TemplateFixture : IDisposable
    {
        public readonly string Work = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "bb" + Guid.NewGuid().ToString("N"))).FullName;
        readonly string oldDir = Environment.CurrentDirectory;
        readonly global::TemplateServer.TemplateServer server = new global::TemplateServer.TemplateServer();

        public TemplateFixture()
        {
            server.Start();
            File.WriteAllText(Path.Combine(Work, "GETURLTEST.txt"), server.BaseURL);
            File.WriteAllText(Path.Combine(Work, "BelneBex.log"), "");
            Environment.CurrentDirectory = Work;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = oldDir;
            server.Stop();
            Directory.Delete(Work, true);
        }
    }

    [Collection("BelneBex")]
    public class BelneBexTests
    {
        const string Gstin = "27AAACM1234A1Z5";
        readonly TemplateFixture fx;
        readonly string co;

        public BelneBexTests(TemplateFixture fx)
        {
            this.fx = fx;
            co = Directory.CreateDirectory(Path.Combine(fx.Work, Guid.NewGuid().ToString("N"))).FullName;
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

        static DataTable Read(string folder, string table)
        {
            var dt = new DataTable();
            using (var con = new OleDbConnection("Provider=vfpoledb;Data Source=" + folder))
                new OleDbDataAdapter("SELECT * FROM " + table, con).Fill(dt);
            return dt;
        }

        static object Cell(string xlsx, string sheet, string address)
        {
            using (var p = new ExcelPackage(new FileInfo(xlsx)))
                return p.Workbook.Worksheets[sheet].Cells[address].Value;
        }

        static string Zip(string folder, string name, object json)
        {
            string path = Path.Combine(folder, name + ".zip");
            using (var z = new ZipFile())
            {
                z.AddEntry(name + ".json", JsonConvert.SerializeObject(json));
                z.Save(path);
            }
            return path;
        }

        // Runs show (which opens a modal form) and, once the form is up, hands it to inspect and closes it.
        static void WhileShown(Action show, Action<Form> inspect)
        {
            Form seen = null;
            var t = new Timer { Interval = 200 };
            t.Tick += (s, e) =>
            {
                Form f = Application.OpenForms.Cast<Form>().LastOrDefault();
                if (f == null) return;
                t.Stop();
                seen = f;
                inspect(f);
                f.Close();
            };
            t.Start();
            show();
            t.Dispose();
            Assert.NotNull(seen);
        }

        void Gstr2Table()
        {
            Sql(co, "CREATE TABLE G2B2B (B2b002 C(15), B2b003 C(16), B2b004 D, B2b005 N(14,2), B2b006 C(40), B2b007 C(1), B2b008 C(20), B2b009 N(6,2), B2b010 N(14,2), "
                + "B2b011 N(14,2), B2b012 N(14,2), B2b013 N(14,2), B2b014 N(14,2), B2b015 C(20), B2b016 C(1), B2b017 C(1), B2b018 C(64), B2b019 C(1), B2b020 C(1))",
                "INSERT INTO G2B2B (B2b002, B2b003, B2b004, B2b005, B2b006, B2b007, B2b008, B2b009, B2b010, B2b011, B2b012, B2b013, B2b014, B2b015) "
                + "VALUES ('27AAPFU0939F1ZV', 'INV-001', {^2024-04-05}, 11800, '27-Maharashtra', 'N', 'Regular', 18, 10000, 0, 900, 900, 0, 'Inputs')");
        }

        [Fact]
        public void Gstr2_ExportsExcelJsonCsvAndShowsTheJson()
        {
            Gstr2Table();
            var h = new GSTR2Handler(co) { ReturnPeriod = "042024" };
            string xlsx = Path.Combine(co, "g2.xlsx"), json = Path.Combine(co, "g2.json");
            Assert.True(h.ExportMiracleData("", 0, xlsx));
            Assert.Equal("INV-001", Cell(xlsx, "b2b", "B5"));
            Assert.True(h.ExportMiracleData("", 1, json));
            var m = JsonConvert.DeserializeObject<MGSTR2>(File.ReadAllText(json));
            Assert.Equal("INV-001", m.b2b.Single().inv.Single().inum);
            Assert.True(h.ExportMiracleData("b2b", 2, Path.Combine(co, "g2.csv")));
            Assert.Contains("27AAPFU0939F1ZV,INV-001", File.ReadAllText(Path.Combine(co, "GSTR2_042024_b2b.csv")));
            WhileShown(() => h.ShowJsonFileInForm(json), f =>
            {
                Assert.IsType<FrmGstr2>(f);
                Assert.Equal(1, f.Controls.OfType<DataGridView>().Single().Rows.Count);
            });
        }

        // The zip's JSON must belong to the company: another GSTIN is refused and nothing is written.
        [Theory]
        [InlineData(Gstin, 1)]
        [InlineData("29AAACM1234A1Z1", 0)]
        public void Gstr2A_ZipToDbf_AndCopyUnderTheYear(string gstin, int result)
        {
            var b2b = new { ctin = "27AAPFU0939F1ZV", cfs = "Y", inv = new[] { new { inum = "S-101", idt = "05-04-2024", val = 11800, pos = "27", rchrg = "N", inv_typ = "R",
                itms = new[] { new { num = 1, itm_det = new { rt = 18, txval = 10000, iamt = 0, camt = 900, samt = 900, csamt = 0 } } } } } };
            string zip = Zip(co, "R2A_042024", new { gstin, fp = "042024", b2b = new[] { b2b } });
            string dbf = Directory.CreateDirectory(Path.Combine(co, "imp")).FullName, year = Path.Combine(co, "YR2425");
            Assert.Equal(result, MR.GenerateDBFFromGSTR2AJson_New(dbf, Gstin, year, "N", zip));
            Assert.Equal(result == 1, File.Exists(Path.Combine(year, "GSTR2A", "R2A_042024.zip")));
            if (result == 1)
            {
                DataRow r = Read(dbf, "G2AB2B").Rows.Cast<DataRow>().Single();
                Assert.Equal("S-101", r["INVOICE_NU"].ToString().Trim());
                Assert.Equal(10000m, r["TAXABLE_VA"]);
                Assert.Equal("202404", r["FP"].ToString().Trim());
            }
            else
                Assert.Empty(Directory.GetFiles(dbf));
        }

        [Fact]
        public void Gstr2A_FolderOfSectionFiles_ToDbf()
        {
            var b2b = new { b2b = new[] { new { ctin = "27AAPFU0939F1ZV", inv = new[] { new { inum = "S-102", idt = "06-04-2024", val = 590, pos = "27", rchrg = "N", inv_typ = "R",
                itms = new[] { new { num = 1, itm_det = new { rt = 18, txval = 500, camt = 45, samt = 45 } } } } } } } };
            File.WriteAllText(Path.Combine(co, "R2A.json"), JsonConvert.SerializeObject(new { gstin = Gstin, ret_period = "042024",
                data = new[] { new { status = 1, name = "B2B", sec_data = JsonConvert.SerializeObject(b2b), error = "" } } }));
            Assert.Equal(1, MR.WebGenerateDBFFromGSTR2AJson_New(co, Gstin, "N"));
            Assert.Equal("S-102", Read(co, "G2AB2B").Rows[0]["INVOICE_NU"].ToString().Trim());
            Assert.Equal(0, Read(co, "G2ACDN").Rows.Count);
            Assert.Equal(0, Read(co, "G2AB2BA").Rows.Count);
        }

        // From October 2024 the portal's GSTR-2B carries invoice totals without items (no rate).
        [Theory]
        [InlineData("062024", 18)]
        [InlineData("112024", 0)]
        public void Gstr2B_ZipToDbf_OldAndNewLayout(string period, int rate)
        {
            string d = "-" + period.Substring(0, 2) + "-" + period.Substring(2);
            var inv = new { inum = "S-201", dt = "05" + d, val = 11800, pos = "27", rev = "N", itcavl = "Y", typ = "R", txval = 10000, cgst = 900, sgst = 900,
                items = new[] { new { num = 1, rt = 18, txval = 10000, cgst = 900, sgst = 900 } } };
            string zip = Zip(co, "R2B_" + period, new { data = new { gstin = Gstin, rtnprd = period,
                docdata = new { b2b = new[] { new { ctin = "27AAPFU0939F1ZV", trdnm = "SUPPLIER ONE", supfildt = "11" + d, supprd = period, inv = new[] { inv } } } } } });
            Assert.Equal(1, MR.GenerateDBFFromGSTR2BJson_New(co, Gstin, Path.Combine(co, "YR"), "N", zip));
            DataRow r = Read(co, "G2BB2B").Rows.Cast<DataRow>().Single();
            Assert.Equal(rate, Convert.ToInt32(r["RATE"]));
            Assert.Equal(10000m, r["TAXABLE_VA"]);
            Assert.True(File.Exists(Path.Combine(co, "YR", "GSTR2B", "R2B_" + period + ".zip")));
        }

        [Fact]
        public void Gstr2AMatch_WritesTheMatchedSheet()
        {
            Sql(co, "CREATE TABLE G2AMATCHED (SRNO C(5), TAFIELD10 C(16), FLDFLAG C(1), TAFIELD11 C(10), TQT56F03 C(16), TQT56F02 C(10), GR03F25 C(10), MAM01F02 C(40), "
                + "MAM01F05 C(15), T52F11 C(2), T52F46 C(1), T52F06 C(2), T52F43 C(1), T52F18 N(6,2), T52F13 N(14,2), T52F19 N(14,2), T52F17 N(14,2), T52F15 N(14,2), "
                + "T52F25 N(14,2), TAFIELD06 N(14,2), RETURN_CP C(1), GR03F28 C(40), RETURN_PRD C(6), GR03F26 C(40))",
                "INSERT INTO G2AMATCHED (SRNO, TAFIELD10, FLDFLAG, GR03F25, MAM01F02, MAM01F05, T52F11, T52F13, TAFIELD06, RETURN_PRD) "
                + "VALUES ('1', 'S-101', 'M', 'B2B', 'SUPPLIER ONE', '27AAPFU0939F1ZV', '27', 10000, 11800, '042024')");
            string xlsx = Path.Combine(co, "m.xlsx");
            Assert.True(new GSTR2AMatchHandler(co) { ReturnPeriod = "042024" }.ExportMiracleData(0, xlsx));
            using (var p = new ExcelPackage(new FileInfo(xlsx)))
            {
                var row = p.Workbook.Worksheets["Matched"].Cells.First(c => Equals(c.Value, "S-101"));
                Assert.Equal("MIRACLE", p.Workbook.Worksheets["Matched"].Cells[row.Start.Row, row.Start.Column + 1].Value);
            }
        }

        [Fact]
        public void Gstr9_FillsTheDownloadedTemplate()
        {
            string g = "Gst000 C(10), Gst001 N(14,2), Gst002 N(14,2), Gst003 N(14,2), Gst004 N(14,2), Gst005 N(14,2)";
            Sql(co, "CREATE TABLE G904 (" + g + ")", "INSERT INTO G904 (Gst000, Gst001, Gst002) VALUES ('4A', 1000, 90)",
                "CREATE TABLE G917 (Hsn_Sc C(8), Uqc C(10), Qty N(12,2), Concess C(1), Rt N(6,2), " + g.Substring(g.IndexOf("Gst001")) + ")",
                "INSERT INTO G917 (Hsn_Sc, Uqc, Qty, Gst001, Rt) VALUES ('8471', 'NOS', 10, 10000, 18)");
            File.Delete("GSTR9.zip");
            string xlsm = Path.Combine(co, "g9.xlsm");
            Assert.True(new GSTR9Handler(co) { GSTIN = Gstin, FinancialYear = "2024-25" }.ExportMiracleData(xlsm, 0));
            Assert.Equal(Gstin, Cell(xlsm, "Home", "B7"));
            Assert.Equal(1000d, Convert.ToDouble(Cell(xlsm, "4 Outward", "F7")));
            Assert.Equal("8471", Cell(xlsm, "17 HSN Outward", "B6"));
            Assert.Equal(18d, Convert.ToDouble(Cell(xlsm, "17 HSN Outward", "G6")));
        }

        [Fact]
        public void Itc04_FillsTheDownloadedTemplate()
        {
            Sql(co, "CREATE TABLE MFGTOJW (mfgtojwa01 C(15), mfgtojwa02 C(30), mfgtojwa03 C(10), mfgtojwa04 C(16), mfgtojwa05 D, mfgtojwa06 C(20), mfgtojwa07 C(40), "
                + "mfgtojwa08 C(20), mfgtojwa09 N(12,3), mfgtojwa10 N(14,2), mfgtojwa11 N(6,2), mfgtojwa12 N(6,2), mfgtojwa13 N(6,2), mfgtojwa14 N(14,2))",
                "INSERT INTO MFGTOJW (mfgtojwa01, mfgtojwa04, mfgtojwa05, mfgtojwa08, mfgtojwa10) VALUES ('27AAPFU0939F1ZV', 'CH-1', {^2024-04-10}, 'KGS-KILOGRAMS', 50000)");
            File.Delete("ITC04.zip");
            Type t = typeof(MR).Assembly.GetType("BelneBex.ITC04.ITC04Handler");
            object h = Activator.CreateInstance(t, co);
            t.GetProperty("GSTIN").SetValue(h, Gstin);
            t.GetProperty("MonthName").SetValue(h, "April");
            string xlsm = Path.Combine(co, "itc04.xlsm");
            Assert.True((bool)t.GetMethod("ExportMiracleData").Invoke(h, new object[] { xlsm, 0 }));
            Assert.Equal("April", Cell(xlsm, "Home", "E7"));
            Assert.Equal("27AAPFU0939F1ZV", Cell(xlsm, "4", "B5"));
            Assert.Equal("10-04-2024", Cell(xlsm, "4", "F5"));
            Assert.Equal("KILOGRAMS", Cell(xlsm, "4", "I5"));
        }

        [Theory]
        [InlineData("AAACM1234A", "1Z", "8")]
        [InlineData("AAPFU0939F", "1Z", "V")]
        [InlineData("", "1Z", "")]
        public void GstinCheckDigit(string pan, string entity, string digit)
        {
            Assert.Equal(digit, MR.GetChecksumDigit(27, pan, entity));
        }

        [Fact]
        public void ProviderCheck()
        {
            Assert.Equal(1, MR.VFPOledbAvailable());
        }

        // Only EXPORTGST9 is dispatched, and that export is not there (0); other names are let through (1).
        [Theory]
        [InlineData("EXPORTGST9", 0)]
        [InlineData("exportgst9", 0)]
        [InlineData("OTHER", 1)]
        public void CallDllWithParam(string name, int result)
        {
            Assert.Equal(result, MR.callDllwithParam(name, "GSTIN#C#" + Gstin));
        }

        [Fact]
        public void LastError_AndTheErrorList()
        {
            Assert.Equal(0, MR.GenerateDBFFromGSTR2AJson_New(Path.Combine(co, "none"), Gstin, "", "N", ""));
            Assert.Contains("does not exists", MR.GetLastError());
            MR.errorValidation = null;
            Assert.False(MR.DisplayError("Errors", ""));
            MR.errorValidation = new[] { "Enter Valid Pin code 4000 in Party Account", "Transporter ID must be 15 long" };
            WhileShown(() => Assert.True(MR.DisplayError("Errors", "")), f =>
            {
                DataGridView grid = ((global::BelneBex.EWAYBILL.FrmEWayBill)f).dataGridView1;
                Assert.Equal("Error Description", grid.Columns[0].HeaderText);
                Assert.Equal(2, grid.Rows.Count);
            });
            Assert.Equal("", MR.GetLastError());
            MR.errorValidation = null;
        }
    }
}
