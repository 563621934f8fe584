using System;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BelneBex;
using BelneBex.GSTR2;
using BelneBex.GANX1;
using BelneBex.GSTR1;
using BelneBex.GSTR2A_Match;
using BelneBex.GSTR2BMatch;
using BelneBex.GSTR3B;
using BelneBex.GSTR7;
using BelneBex.GSTR9;
using BelneBex.GSTR9A;
using TemplateServer;
using Ionic.Zip;
using Newtonsoft.Json;
using OfficeOpenXml;
using Xunit;
using Ui = Enterprise.Tests.LorbeDor.Ui;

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
    [OnTestThread]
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

        // Two notes from an unregistered supplier against one invoice stay two notes.
        [Fact]
        public void Gstr2_TwoNotesOnOneInvoice()
        {
            Sql(co, "CREATE TABLE G2CDNUR (Cdnur002 C(16), Cdnur003 D, Cdnur004 C(16), Cdnur005 D, Cdnur006 C(1), Cdnur007 C(1), Cdnur008 C(40), Cdnur009 C(20), "
                + "Cdnur010 N(14,2), Cdnur011 N(6,2), Cdnur012 N(14,2), Cdnur013 N(14,2), Cdnur014 N(14,2), Cdnur015 N(14,2), Cdnur016 N(14,2), Cdnur017 C(20))",
                "INSERT INTO G2CDNUR (Cdnur002, Cdnur003, Cdnur004, Cdnur005, Cdnur007, Cdnur010, Cdnur011, Cdnur012) VALUES ('CN-1', {^2024-04-10}, 'P-9', {^2024-04-01}, 'C', 118, 18, 100)",
                "INSERT INTO G2CDNUR (Cdnur002, Cdnur003, Cdnur004, Cdnur005, Cdnur007, Cdnur010, Cdnur011, Cdnur012) VALUES ('CN-2', {^2024-04-20}, 'P-9', {^2024-04-01}, 'C', 59, 18, 50)");
            string json = Path.Combine(co, "cdnur.json");
            Assert.True(new GSTR2Handler(co) { ReturnPeriod = "042024" }.ExportMiracleData("cdnur", 1, json));
            var notes = JsonConvert.DeserializeObject<MGSTR2>(File.ReadAllText(json)).cdnur;
            Assert.Equal(new[] { "CN-1", "CN-2" }, notes.Select(n => n.nt_num));
            Assert.Equal(new[] { 118m, 59m }, notes.Select(n => n.val));
        }

        // A purchase from an unregistered supplier whose supply type is left blank is written without one.
        [Fact]
        public void Gstr2_UnregisteredSupplierWithoutSupplyType()
        {
            Sql(co, "CREATE TABLE G2B2BUR (B2bur002 C(40), B2bur003 C(16), B2bur004 D, B2bur005 N(14,2), B2bur006 C(40), B2bur007 C(20), B2bur008 N(6,2), B2bur009 N(14,2), "
                + "B2bur010 N(14,2), B2bur011 N(14,2), B2bur012 N(14,2), B2bur013 N(14,2), B2bur014 C(20))",
                "INSERT INTO G2B2BUR (B2bur003, B2bur004, B2bur005, B2bur006, B2bur008, B2bur009, B2bur011, B2bur012, B2bur014) "
                + "VALUES ('U-1', {^2024-04-08}, 1180, '27-Maharashtra', 18, 1000, 90, 90, 'Inputs')");
            string json = Path.Combine(co, "b2bur.json");
            Assert.True(new GSTR2Handler(co) { ReturnPeriod = "042024" }.ExportMiracleData("b2bur", 1, json));
            Assert.Equal("U-1", JsonConvert.DeserializeObject<MGSTR2>(File.ReadAllText(json)).b2bur.Single().inv.Single().inum);
            Assert.DoesNotContain("sply_ty", File.ReadAllText(json));
        }

        [Fact]
        public void Gstr2_HsnSummaryInTheJson()
        {
            Sql(co, "CREATE TABLE G2HSN (Hsn002 N(5,0), Hsn003 C(8), Hsn004 C(20), Hsn005 N(12,2), Hsn006 N(14,2), Hsn007 N(14,2), Hsn008 N(14,2), Hsn009 N(14,2), "
                + "Hsn010 N(14,2), Hsn011 N(14,2), Hsn012 C(40))",
                "INSERT INTO G2HSN (Hsn002, Hsn003, Hsn004, Hsn005, Hsn006, Hsn007, Hsn009, Hsn010, Hsn012) VALUES (1, '8471', 'NOS-NUMBERS', 2, 1180, 1000, 90, 90, 'LAPTOP')");
            string json = Path.Combine(co, "hsn.json");
            Assert.True(new GSTR2Handler(co) { ReturnPeriod = "042024" }.ExportMiracleData("hsn", 1, json));
            HSNItem item = JsonConvert.DeserializeObject<MGSTR2>(File.ReadAllText(json)).hsnsum.det.Single();
            Assert.Equal("8471 NOS", item.hsn_sc + " " + item.uqc);
            Assert.Equal(1000m, item.txval);
        }

        void Gstr1Tables()
        {
            Sql(co, "CREATE TABLE G1B2B (B2b002 C(15), B2b003 C(16), B2b004 D, B2b005 N(14,2), B2b006 C(40), B2b007 C(1), B2b008 C(30), B2b009 C(15), B2b010 N(6,2), "
                + "B2b011 N(14,2), B2b012 N(14,2), B2b013 N(14,2), B2b014 N(14,2), B2b015 N(14,2), B2b016 C(40))",
                "INSERT INTO G1B2B (B2b002, B2b003, B2b004, B2b005, B2b006, B2b007, B2b008, B2b010, B2b011, B2b013, B2b014, B2b016) "
                + "VALUES ('27AAPFU0939F1ZV', 'S-1', {^2024-04-05}, 11800, '27-Maharashtra', 'N', 'Regular B2B', 18, 10000, 900, 900, 'ONE')",
                "CREATE TABLE G1B2CS (B2cs002 C(2), B2cs003 C(40), B2cs004 N(6,2), B2cs005 N(14,2), B2cs006 N(14,2), B2cs007 N(14,2), B2cs008 N(14,2), B2cs009 N(14,2), B2cs010 C(15), B2cs011 C(1))",
                "INSERT INTO G1B2CS (B2cs002, B2cs003, B2cs004, B2cs005, B2cs007, B2cs008, B2cs011) VALUES ('OE', '27-Maharashtra', 18, 1000, 90, 90, 'S')",
                "INSERT INTO G1B2CS (B2cs002, B2cs003, B2cs004, B2cs005, B2cs007, B2cs008, B2cs011) VALUES ('OE', '27-Maharashtra', 18, 500, 45, 45, 'S')",
                "INSERT INTO G1B2CS (B2cs002, B2cs003, B2cs004, B2cs005, B2cs006, B2cs011) VALUES ('OE', '29-Karnataka', 12, 2000, 240, 'I')");
        }

        [Fact]
        public void Gstr1_ExcelJsonCsvAndViewer()
        {
            Gstr1Tables();
            var h = new GSTR1Handler(co) { GSTIN = Gstin, ReturnPeriod = "042024", IsNewMethod = true, CreateExcelTemplate = true };
            string xlsx = Path.Combine(co, "g1.xlsx"), json = Path.Combine(co, "g1.json");
            Assert.True(h.ExportMiracleData("", 0, xlsx));
            Assert.Equal("S-1", Cell(xlsx, "b2b", "C5"));
            Assert.Equal("29-Karnataka", Cell(xlsx, "b2cs", "B7"));
            Assert.True(h.ExportMiracleData("", 1, json));
            var m = JsonConvert.DeserializeObject<MGSTR1>(File.ReadAllText(json));
            Assert.Equal(B2BInvoiceType.R, m.b2b.Single().inv.Single().inv_typ);
            // intra-state rows are summed per place and rate; each entry names its supply type
            Assert.Equal(new[] { "INTRA 27 1500 135", "INTER 29 2000 " }, m.b2cs.Select(b => b.sply_ty + " " + b.pos + " " + b.txval + " " + b.camt));
            Assert.Contains("\"sply_ty\": \"INTER\"", File.ReadAllText(json));
            Assert.True(h.ExportMiracleData("b2cs", 2, Path.Combine(co, "g1.csv")));
            Assert.Equal(4, File.ReadAllLines(Path.Combine(co, "GSTR1_042024_b2cs.csv")).Length);
            Assert.False(File.Exists(Path.Combine(co, "GSTR1_042024_b2b.csv")));
            WhileShown(() => h.ShowJsonFileInForm(json), f =>
            {
                Assert.IsType<FrmGstr1>(f);
                Assert.Equal(new object[] { "b2b", "b2cs" }, f.Controls.OfType<ComboBox>().Single().Items.Cast<object>());
            });
        }

        // As the host calls it, with no dialogs and no forms' context on the caller's thread, the worker
        // ends on the thread pool; a section the return does not have ends it at once, before the
        // progress dialog is up, and the export still returns.
        [Fact]
        public void Gstr1_WorkerEndsBeforeTheDialogIsUp_TheExportReturns()
        {
            var context = System.Threading.SynchronizationContext.Current;
            try
            {
                Ui.Drive(() =>
                {
                    System.Threading.SynchronizationContext.SetSynchronizationContext(null);
                    Assert.Equal(0, MR.ExportMiracleGstr1_IFF2(Gstin, "042024", co, "zzz", Path.Combine(co, "iff"), "CO", 0, 0, "2024-25", 0, "", 0, "SHOWGUI#C#0"));
                });
            }
            finally { System.Threading.SynchronizationContext.SetSynchronizationContext(context); }
            Assert.False(File.Exists(Path.Combine(co, "iff.json")));
        }

        // The worker may end before the progress dialog is up; the dialog, kept for the next
        // export, then closes as it shows, at each export.
        [Fact]
        public void ProgressDialog_ClosedBeforeItShows_ClosesAtEachExport()
        {
            var dlg = new global::BelneBex.Class.DDialog("");
            for (int i = 0; i < 2; i++)
                Ui.Drive(() =>
                {
                    var worker = new System.Threading.Thread(() => dlg.CloseDlg());
                    worker.Start();
                    worker.Join();
                    dlg.ShowDlg();
                });
        }

        // A row without a mandatory field is listed for MR.DisplayError; IFF carries its four sections only.
        [Fact]
        public void Gstr1_MissingFieldListed_AndIffSections()
        {
            Gstr1Tables();
            Sql(co, "INSERT INTO G1B2B (B2b003, B2b004, B2b005, B2b006, B2b008) VALUES ('S-2', {^2024-04-06}, 590, '27-Maharashtra', 'Regular B2B')");
            var h = new GSTR1Handler(co) { GSTIN = Gstin, ReturnPeriod = "042024", IsNewMethod = true, CreateExcelTemplate = true, IsIFF = true };
            string xlsx = Path.Combine(co, "iff.xlsx");
            Assert.True(h.ExportMiracleData("", 0, xlsx));
            Assert.Equal("Check B2B Section ->  Mandatory field list : GSTIN / UIN of Recipient", MR.errorValidation.Single());
            using (var p = new ExcelPackage(new FileInfo(xlsx)))
                Assert.Equal(new[] { "b2b" }, p.Workbook.Worksheets.Select(w => w.Name));
            MR.errorValidation = null;
        }

        // The older layout holds the voucher lines: lines of one invoice, advance or operator at one
        // rate are summed, tax included, and document numbers keep their zeros.
        [Fact]
        public void Gstr1_OldLayout_SumsTheLinesAndKeepsTheNumbers()
        {
            string t52 = "T52F11 C(2), T52F18 N(6,2), T52F13 N(14,2), T52F15 N(14,2), T52F17 N(14,2), T52F19 N(14,2), T52F39 N(14,2)";
            Sql(co, "CREATE TABLE G1B2CL (TAFIELD12 C(16), T52F02 D, TAT41F83 C(10), TAFIELD06 N(14,2), T52F14 N(6,2), T52F16 N(6,2), " + t52 + ")",
                "INSERT INTO G1B2CL (TAFIELD12, T52F02, TAFIELD06, T52F11, T52F18, T52F13, T52F19) VALUES ('L-1', {^2024-04-05}, 354000, '29', 18, 200000, 36000)",
                "INSERT INTO G1B2CL (TAFIELD12, T52F02, TAFIELD06, T52F11, T52F18, T52F13, T52F19) VALUES ('L-1', {^2024-04-05}, 354000, '29', 18, 100000, 18000)",
                "CREATE TABLE G1AT (T52F46 C(1), " + t52 + ")",
                "INSERT INTO G1AT (T52F46, T52F11, T52F18, T52F13, T52F15, T52F17) VALUES ('S', '27', 18, 1000, 90, 90)",
                "INSERT INTO G1AT (T52F46, T52F11, T52F18, T52F13, T52F15, T52F17) VALUES ('S', '27', 18, 500, 45, 45)",
                "CREATE TABLE G1ECO (MAM01F23 C(1), MAM01F24 C(15), MAM01F02 C(40), " + t52 + ")",
                "INSERT INTO G1ECO (MAM01F23, MAM01F24, MAM01F02, T52F13, T52F19) VALUES ('C', '29AAACE1234F1Z5', 'OPERATOR', 1000, 10)",
                "CREATE TABLE G1DOCS (TAFIELD12 C(16), T52F98 C(2))",
                "INSERT INTO G1DOCS (TAFIELD12, T52F98) VALUES ('DN/001', 'ND')", "INSERT INTO G1DOCS (TAFIELD12, T52F98) VALUES ('DN/003', 'ND')");
            var h = new GSTR1Handler(co) { GSTIN = Gstin, ReturnPeriod = "042024" };
            string json = Path.Combine(co, "old.json");
            Assert.True(h.ExportMiracleData("", 1, json));
            var m = JsonConvert.DeserializeObject<MGSTR1>(File.ReadAllText(json));
            Assert.Equal(54000m, m.b2cl.Single().inv.Single().itms.Single().itm_det.iamt);
            Assert.Equal(135m, m.at.Single().itms.Single().samt);
            Assert.Equal("29AAACE1234F1Z5", m.supeco.clttx.Single().etin);
            Docs docs = m.doc_issue.doc_det.Single().docs.Single();
            Assert.Equal("DN/001 DN/003 1", docs.from + " " + docs.to + " " + docs.cancel);
        }

        // The older layout's note to an unregistered buyer fills the note columns of the cdnur sheet and the JSON.
        [Fact]
        public void Gstr1_OldLayout_NoteToAnUnregisteredBuyer()
        {
            Sql(co, "CREATE TABLE G1CDNUR (TAFIELD10 C(16), TAFIELD12 C(16), T52F02 D, TAT41F83 C(10), TQT56F03 C(16), TQT56F02 D, T52F06 C(2), T52F47 C(2), PQT53F11 C(40), "
                + "T52F11 C(2), TAFIELD06 N(14,2), T52F18 N(6,2), T52F13 N(14,2), T52F15 N(14,2), T52F17 N(14,2), T52F19 N(14,2), T52F39 N(14,2))",
                "INSERT INTO G1CDNUR (TAFIELD10, T52F02, TQT56F03, TQT56F02, T52F06, T52F47, T52F11, TAFIELD06, T52F18, T52F13, T52F19) "
                + "VALUES ('CN-7', {^2024-04-20}, 'L-1', {^2024-04-05}, 'B', 'CN', '29', 11800, 18, 10000, 1800)");
            var h = new GSTR1Handler(co) { GSTIN = Gstin, ReturnPeriod = "042024", CreateExcelTemplate = true };
            string xlsx = Path.Combine(co, "cdnur.xlsx"), json = Path.Combine(co, "cdnur.json");
            Assert.True(h.ExportMiracleData("cdnur", 0, xlsx));
            Assert.Equal("CN-7", Cell(xlsx, "cdnur", "B5"));
            Assert.Equal("C", Cell(xlsx, "cdnur", "D5"));
            Assert.True(h.ExportMiracleData("cdnur", 1, json));
            var note = JsonConvert.DeserializeObject<MGSTR1>(File.ReadAllText(json)).cdnur.Single();
            Assert.Equal("CN-7 20-04-2024 C 29", note.nt_num + " " + note.nt_dt + " " + note.ntty + " " + note.pos);
            Assert.Equal(11800m, note.val);
            Assert.Equal(1800m, note.itms.Single().itm_det.iamt);
            MR.errorValidation = null;
        }

        // The older layout's note to a registered buyer fills the note columns of the cdnr sheet; it holds
        // no reverse charge or supply type, so the JSON stops at the note and names those two.
        [Fact]
        public void Gstr1_OldLayout_NoteToARegisteredBuyer()
        {
            Sql(co, "CREATE TABLE G1CDNR (TAFIELD10 C(16), TAFIELD12 C(16), TAFIELD16 C(1), T08T08F13 C(15), MPM01F05 C(15), T52F02 D, TAT41F83 C(10), TQT56F03 C(16), TQT56F02 D, "
                + "T52F47 C(2), PQT53F11 C(40), T52F11 C(2), TAFIELD06 N(14,2), T52F18 N(6,2), T52F13 N(14,2), T52F15 N(14,2), T52F17 N(14,2), T52F19 N(14,2), T52F39 N(14,2))",
                "INSERT INTO G1CDNR (TAFIELD10, MPM01F05, T52F02, TQT56F03, TQT56F02, T52F47, T52F11, TAFIELD06, T52F18, T52F13, T52F19) "
                + "VALUES ('CN-8', '29AAACB1234C1Z5', {^2024-04-20}, 'S-1', {^2024-04-05}, 'CN', '29', 11800, 18, 10000, 1800)");
            var h = new GSTR1Handler(co) { GSTIN = Gstin, ReturnPeriod = "042024", CreateExcelTemplate = true };
            string xlsx = Path.Combine(co, "cdnr.xlsx"), json = Path.Combine(co, "cdnr.json");
            Assert.True(h.ExportMiracleData("cdnr", 0, xlsx));
            Assert.Equal("29AAACB1234C1Z5 CN-8 20-Apr-2024 C 11800", string.Join(" ", new[] { "A5", "C5", "D5", "E5", "I5" }.Select(a => Cell(xlsx, "cdnr", a))));
            MR.errorValidation = null;
            Assert.False(h.ExportMiracleData("cdnr", 1, json));
            Assert.Equal("Check CDNR Section ->  Mandatory field list : Reverse Charge, Note Supply Type", MR.errorValidation.Single());
            MR.errorValidation = null;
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

        // The sections of a downloaded file carry no period of their own: the file's gives it.
        [Fact]
        public void Gstr2B_FolderOfSectionFiles_PeriodOfTheFile()
        {
            var inv = new { inum = "S-202", dt = "05-04-2024", val = 590, pos = "27", rev = "N", itcavl = "Y", typ = "R", txval = 500, cgst = 45, sgst = 45,
                items = new[] { new { num = 1, rt = 18, txval = 500, cgst = 45, sgst = 45 } } };
            string sec = JsonConvert.SerializeObject(new { data = new { docdata = new { b2b = new[] { new { ctin = "27AAPFU0939F1ZV", trdnm = "SUPPLIER ONE", supfildt = "11-04-2024", supprd = "042024", inv = new[] { inv } } } } } });
            File.WriteAllText(Path.Combine(co, "R2B.json"), JsonConvert.SerializeObject(new { gstin = Gstin, ret_period = "042024",
                data = new[] { new { status = 1, name = "B2B", sec_data = sec, error = "" } } }));
            Assert.Equal(1, MR.WebGenerateDBFFromGSTR2BJson_New(co, Gstin, "N"));
            Assert.Equal("202404", Read(co, "G2BB2B").Rows[0]["FP"].ToString().Trim());
        }

        // From October 2024 too, the imports from SEZ units come per supplier, each with its bills of entry.
        [Fact]
        public void Gstr2B_NewLayout_ImportsFromSezUnits()
        {
            var boe = new { boenum = "BE-1", boedt = "10-11-2024", portcode = "INMAA1", txval = 10000, igst = 1800, isamd = "N" };
            string zip = Zip(co, "R2B_112024", new { data = new { gstin = Gstin, rtnprd = "112024",
                docdata = new { impgsez = new[] { new { ctin = "27AAPFU0939F1ZV", trdnm = "SEZ UNIT", boe = new[] { boe } } } } } });
            Assert.Equal(1, MR.GenerateDBFFromGSTR2BJson_New(co, Gstin, Path.Combine(co, "YR"), "N", zip));
            DataRow r = Read(co, "G2BIMPGSEZ").Rows.Cast<DataRow>().Single();
            Assert.Equal("BE-1 SEZ UNIT 27AAPFU0939F1ZV", r["BILL_NUMBE"].ToString().Trim() + " " + r["TRADNAME"].ToString().Trim() + " " + r["CTIN"].ToString().Trim());
            Assert.Equal(1800m, r["IGST_AMOUN"]);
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

        // A row without invoice date or type: the sheet shows the date blank and the type "Regular".
        [Fact]
        public void Gstr2AMatch_BlankDateAndType_OnTheMismatchedSheet()
        {
            Sql(co, "CREATE TABLE G2AMISMATCHED (SRNO C(5), TAFIELD10 C(16), FLDFLAG C(1), TAFIELD11 C(10), TQT56F03 C(16), TQT56F02 C(10), GR03F25 C(10), MAM01F02 C(40), "
                + "MAM01F05 C(15), T52F11 C(2), T52F46 C(1), T52F06 C(2), T52F43 C(1), T52F18 N(6,2), T52F13 N(14,2), T52F19 N(14,2), T52F17 N(14,2), T52F15 N(14,2), "
                + "T52F25 N(14,2), TAFIELD06 N(14,2), RETURN_CP C(1), GR03F28 C(40), RETURN_PRD C(6), GR03F26 C(40))",
                "INSERT INTO G2AMISMATCHED (SRNO, TAFIELD10, FLDFLAG, GR03F25, MAM01F05, T52F11, T52F13, TAFIELD06) VALUES ('1', 'S-102', 'M', 'B2B', '27AAPFU0939F1ZV', '27', 500, 590)");
            string xlsx = Path.Combine(co, "mm.xlsx");
            Assert.True(new GSTR2AMatchHandler(co) { ReturnPeriod = "042024" }.ExportMiracleData(0, xlsx));
            using (var p = new ExcelPackage(new FileInfo(xlsx)))
            {
                var ws = p.Workbook.Worksheets["Mismatched"];
                Assert.Contains(ws.Cells, c => Equals(c.Value, "Regular"));
                Assert.DoesNotContain(ws.Cells, c => Equals(c.Value, "SEZ supplies with payment"));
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

        // Job-work returns whose quantity is left blank are still exported.
        [Fact]
        public void Itc04_JobWorkReturnsWithABlankQuantity()
        {
            foreach (string t in new[] { "JWTOMFG", "JWTOMFGO" })
            {
                string f = t == "JWTOMFG" ? "JWTOMFGA" : "JWTOMFGO";
                Sql(co, "CREATE TABLE " + t + " (" + string.Join(", ", Enumerable.Range(1, 12).Select(i => f + i.ToString("00") + (i == 4 || i == 6 ? " D" : i == 10 ? " N(12,3) NULL" : " C(20)"))) + ")",
                    "INSERT INTO " + t + " (" + f + "01, " + f + "05, " + f + "10) VALUES ('27AAPFU0939F1ZV', 'JW-" + t + "', NULL)");
            }
            File.Delete("ITC04.zip");
            Type h = typeof(MR).Assembly.GetType("BelneBex.ITC04.ITC04Handler");
            string xlsm = Path.Combine(co, "jw.xlsm");
            Assert.True((bool)h.GetMethod("ExportMiracleData").Invoke(Activator.CreateInstance(h, co), new object[] { xlsm, 0 }));
            Assert.Equal("JW-JWTOMFG", Cell(xlsm, "5A", "F5"));
            Assert.Equal("JW-JWTOMFGO", Cell(xlsm, "5B", "F5"));
        }

        // GSTR3BNEW.zip is downloaded when missing; a GSTR3B.zip at hand alone is used as it is.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Gstr3B_FillsTheTemplate(bool oldAtHand)
        {
            Sql(co, "CREATE TABLE G3B (G3bmain C(2), G3bsub C(2), G3bsub1 C(2), G3b001 C(60), G3b002 C(30), G3b003 N(14,2), G3b004 N(14,2), G3b005 N(14,2), G3b006 N(14,2), G3b007 N(14,2))",
                "INSERT INTO G3B (G3bmain, G3bsub, G3b003, G3b005, G3b006) VALUES ('31', 'A1', 10000, 900, 900)",
                "INSERT INTO G3B (G3bmain, G3bsub, G3b004) VALUES ('40', 'A1', 100)");
            File.Delete("GSTR3BNEW.zip");
            File.Delete("GSTR3B.zip");
            if (oldAtHand)
                File.Move(GstTemplates.WriteZip("U0005", co), "GSTR3B.zip");
            string xlsm = Path.Combine(co, "3b.xlsm");
            Assert.True(new G3BHandler(co) { GSTIN = Gstin, PersonName = "P", FinancialYear = "2024-25", MonthName = "April" }.ExportMiracleData(xlsm, 0));
            Assert.Equal(Gstin, Cell(xlsm, "GSTR-3B", "C5"));
            Assert.Equal(10000d, Convert.ToDouble(Cell(xlsm, "GSTR-3B", "C11")));
            Assert.Equal(900d, Convert.ToDouble(Cell(xlsm, "GSTR-3B", "E11")));
            Assert.Equal(100d, Convert.ToDouble(Cell(xlsm, "GSTR-3B", "C22")));
            Assert.Equal(!oldAtHand, File.Exists("GSTR3BNEW.zip"));
            File.Delete("GSTR3B.zip");
        }

        // GSTR-7 reads its template beside the program; the JSON groups the deductions by deductee.
        [Fact]
        public void Gstr7_ExcelJsonAndViewer()
        {
            Sql(co, "CREATE TABLE G7TDS (GSTIN_DED C(15), DED_NAME C(40), INUM C(16), IDT D, IVAL N(14,2), AMT_DED N(14,2), IAMT N(14,2), CAMT N(14,2), SAMT N(14,2))",
                "INSERT INTO G7TDS (GSTIN_DED, DED_NAME, INUM, IDT, IVAL, AMT_DED, CAMT, SAMT) VALUES ('27AAPFU0939F1ZV', 'ONE', 'B-1', {^2024-04-05}, 300000, 250000, 2500, 2500)",
                "INSERT INTO G7TDS (GSTIN_DED, DED_NAME, INUM, IDT, IVAL, AMT_DED, IAMT) VALUES ('27AAPFU0939F1ZV', 'ONE', 'B-2', {^2024-04-09}, 100000, 90000, 1800)",
                "CREATE TABLE G7TDSA (OMONTH C(6), OGSTIN_DED C(15), OAMT_DED N(14,2), GSTIN_DED C(15), AMT_DED N(14,2), IAMT N(14,2), CAMT N(14,2), SAMT N(14,2))");
            string zip = GstTemplates.WriteZip("U0020", Application.StartupPath);
            var h = new GSTR7Handler(co) { GSTIN = "27AAACM1234A1D1", Financial_Year = "2024-25", Tax_Period_Month = "April", financialPeriod = "042024" };
            string xlsm = Path.Combine(co, "g7.xlsm"), json = Path.Combine(co, "g7.json");
            try
            {
                Assert.True(h.ExportMiracleData("All", 0, xlsm));
            }
            finally { File.Delete(zip); }
            Assert.Equal("B-2", Cell(xlsm, "3 TDS", "D6"));
            Assert.Equal("April", Cell(xlsm, "Home", "E7"));
            Assert.True(h.ExportMiracleData("", 1, json));
            var m = JsonConvert.DeserializeObject<MGSTR7>(File.ReadAllText(json));
            Assert.Equal("042024", m.fp);
            Assert.Equal(new[] { 250000d, 90000d }, m.tds.Single().inv.Select(i => i.amt_ded));
            Assert.Null(m.tdsa);
            WhileShown(() => h.ShowJsonFileInForm(json), f => Assert.Equal(2, f.Controls.OfType<DataGridView>().Single().Rows.Count));
        }

        [Fact]
        public void Gstr9A_FillsTheDownloadedTemplate()
        {
            Sql(co, "CREATE TABLE G9A06 (Gst600 C(10), GST602 N(14,2), GST603 N(14,2), GST604 N(14,2), GST605 N(14,2))",
                "INSERT INTO G9A06 (Gst600, GST602, GST603) VALUES ('6A', -50000, 500)");
            File.Delete("GSTR9A.zip");
            string xlsm = Path.Combine(co, "g9a.xlsm");
            Assert.True(new GSTR9AHandler(co) { GSTIN = Gstin, FinancialYear = "2024-25" }.ExportMiracleData(xlsm, 0));
            Assert.Equal(Gstin, Cell(xlsm, "Home", "B6"));
            Assert.Equal("6A", Cell(xlsm, "Pt II", "E8"));
            Assert.Equal(50000d, Convert.ToDouble(Cell(xlsm, "Pt II", "F8")));
        }

        // ANX-1's section tables belong to the company's database container, which holds their long
        // column names; the export runs from its entry, the terms and the export dialog agreed to.
        [Fact]
        public void Anx1_FromTheEntry_FillsTheTemplate()
        {
            string amounts = "Rate_Of_Tax N(6,2), Taxable_Value N(14,2), IGST_Amount N(14,2), CGST_Amount N(14,2), SGST_Amount N(14,2), Cess_Amount N(14,2)";
            Sql(co, "CREATE DATABASE gst");
            Sql(Path.Combine(co, "gst.dbc"),
                "CREATE TABLE GXB2C (Place_Of_Supply C(40), Differential_of_TaxRate C(1), SupplyCovered_Under_Sec_7 C(1), " + amounts + ")",
                "INSERT INTO GXB2C (Place_Of_Supply, SupplyCovered_Under_Sec_7, Rate_Of_Tax, Taxable_Value, CGST_Amount, SGST_Amount) VALUES ('27-Maharashtra', 'N', 18, -500, 45, 45)",
                "CREATE TABLE GXB2B (GSTIN_of_Recipient C(15), Receiver_Name C(40), Document_Type C(2), Document_Number C(16), Document_Date C(10), Document_Value N(14,2), "
                + "Place_Of_Supply C(40), Differential_of_TaxRate C(1), SupplyCovered_Under_Sec_7 C(1), HSN C(8), " + amounts + ")",
                "INSERT INTO GXB2B (GSTIN_of_Recipient, Document_Number, Document_Date, Document_Value, Taxable_Value, IGST_Amount) VALUES ('29AAPFU0939F1ZV', 'INV-9', '05-04-2024', 1180, 1000, 180)");
            File.Move(GstTemplates.WriteZip("GSTANX1", co), "GSTANX1.zip");
            try
            {
                Ui.Drive(() => Assert.Equal(1, MR.ExportMiracleGstAnx1(Gstin, co, "CO", Path.Combine(co, "anx1"), "2024-25", "2024-2025", 1)),
                    Ui.On<FrmAgree>(f => ((Button)f.AcceptButton).PerformClick()), Ui.On<frmGANX1ExpDlg>(f => ((Button)f.AcceptButton).PerformClick()));
            }
            finally { File.Delete("GSTANX1.zip"); }
            string xlsx = Path.Combine(co, "anx1.xlsx");
            Assert.Equal("27-Maharashtra", Cell(xlsx, "B2C", "A3"));
            Assert.Equal(500d, Convert.ToDouble(Cell(xlsx, "B2C", "E3")));
            Assert.Equal("INV-9", Cell(xlsx, "B2B", "D3"));
            Assert.Equal(180d, Convert.ToDouble(Cell(xlsx, "B2B", "M3")));
        }

        [Fact]
        public void Anx1_SezSheet()
        {
            Sql(co, "CREATE DATABASE gst");
            Sql(Path.Combine(co, "gst.dbc"),
                "CREATE TABLE GXSEZ (GSTIN_of_Recipient C(15), Receiver_Name C(40), Document_Type C(2), Document_Number C(16), Document_Date C(10), Document_Value N(14,2), "
                + "Place_Of_Supply C(40), GST_Payment_Type C(3), Differential_of_TaxRate C(1), Claim_Refund C(1), HSN C(8), Rate_Of_Tax N(6,2), Taxable_Value N(14,2), "
                + "IGST_Amount N(14,2), Cess_Amount N(14,2))",
                "INSERT INTO GXSEZ (GSTIN_of_Recipient, Document_Number, Document_Value, GST_Payment_Type, Taxable_Value, IGST_Amount) VALUES ('27AAPFU0939F1ZV', 'SEZ-1', 1180, 'WP', 1000, 180)");
            File.Move(GstTemplates.WriteZip("GSTANX1", co), "GSTANX1.zip");
            string xlsx = Path.Combine(co, "sez.xlsx");
            try
            {
                Assert.True(new GAnx1Handler(co).ExportMiracleData(xlsx, 0));
            }
            finally { File.Delete("GSTANX1.zip"); }
            Assert.Equal("SEZ-1", Cell(xlsx, "SEZ", "D3"));
            Assert.Equal("WP", Cell(xlsx, "SEZ", "H3"));
            Assert.Equal(180d, Convert.ToDouble(Cell(xlsx, "SEZ", "N3")));
        }

        [Fact]
        public void Gstr2BMatch_WritesSevenSheets()
        {
            string cols = "FLDFLAG C(1), GR03F20 C(10), GR03F25 C(10), GR03F26 C(10), GR03F28 C(10), GR03F33 C(10), GR03F34 C(10), GR03F35 C(1), GR03F36 C(10), GR03F37 C(10), "
                + "GR03F38 C(10), GR03F39 C(10), GR03F40 C(40), MAM01F02 C(40), MAM01F05 C(15), RETURN_CP C(1), RETURN_PRD C(6), SRNO C(5), T52F06 C(2), T52F11 C(2), T52F13 N(14,2), "
                + "T52F15 N(14,2), T52F17 N(14,2), T52F18 N(6,2), T52F19 N(14,2), T52F25 N(14,2), T52F39 N(14,2), T52F43 C(1), T52F46 C(1), T52F54 C(1), T52F55 C(6), "
                + "TAFIELD06 N(14,2), TAFIELD10 C(16), TAFIELD11 C(10), TQT56F02 C(10), TQT56F03 C(16), Tat41fvno C(16)";
            Sql(co, "CREATE TABLE G2BMATCHED (" + cols + ")",
                "INSERT INTO G2BMATCHED (FLDFLAG, MAM01F02, SRNO, T52F11, T52F13, T52F54, TAFIELD10) VALUES ('M', 'SUPPLIER ONE', '1', '27', 10000, 'C', 'S-201')",
                "CREATE TABLE G2BPARTIAL (" + cols + ")",
                "INSERT INTO G2BPARTIAL (FLDFLAG, SRNO, T52F13, T52F15, T52F17, T52F39, TAFIELD10) VALUES ('M', '1', 1000, 90, 90, 10, 'S-202')");
            string xlsx = Path.Combine(co, "m2b.xlsx");
            Assert.True(new GSTR2BMatchHandler(co) { ReturnPeriod = "112024" }.ExportMiracleData(0, xlsx));
            using (var p = new ExcelPackage(new FileInfo(xlsx)))
            {
                Assert.Equal(new[] { "Matched", "Mismatched", "Partial_Matched", "Consolidated", "Miracle_Only", "2B_Only", "GSTR_2BCompact" }, p.Workbook.Worksheets.Select(w => w.Name));
                var ws = p.Workbook.Worksheets["Matched"];
                Assert.Contains(ws.Cells, c => Equals(c.Value, "S-201"));
                Assert.Contains(ws.Cells, c => Equals(c.Value, "Claimed"));
                // the partial sheet keeps the consolidated layout: State/UT tax, then cess
                ws = p.Workbook.Worksheets["Partial_Matched"];
                Assert.Equal("State/UT Tax 90 Cess 10", ws.Cells["S2"].Value + " " + Convert.ToDecimal(ws.Cells["S3"].Value) + " " + ws.Cells["T2"].Value + " " + Convert.ToDecimal(ws.Cells["T3"].Value));
            }
        }

        // A matched pair without cess is totalled as 0; a row without an invoice type is "Regular".
        [Fact]
        public void Gstr2BMatch_BlankCessAndInvoiceType()
        {
            string cols = "FLDFLAG C(1), GR03F20 C(10), GR03F25 C(10), GR03F26 C(10), GR03F28 C(10), GR03F33 C(10), GR03F34 C(10), GR03F35 C(1), GR03F36 C(10), GR03F37 C(10), "
                + "GR03F38 C(10), GR03F39 C(10), GR03F40 C(40), MAM01F02 C(40), MAM01F05 C(15), RETURN_CP C(1), RETURN_PRD C(6), SRNO C(5), T52F06 C(2), T52F11 C(2), T52F13 N(14,2), "
                + "T52F15 N(14,2), T52F17 N(14,2), T52F18 N(6,2), T52F19 N(14,2), T52F25 N(14,2), T52F39 N(14,2) NULL, T52F43 C(1), T52F46 C(1), T52F54 C(1), T52F55 C(6), "
                + "TAFIELD06 N(14,2), TAFIELD10 C(16), TAFIELD11 C(10), TQT56F02 C(10), TQT56F03 C(16), Tat41fvno C(16), GSTR2Flg C(1)";
            Sql(co, "CREATE TABLE G2BCOMPACT (" + cols + ")", "CREATE TABLE G2BMISMATCHED (" + cols + ")",
                "INSERT INTO G2BCOMPACT (FLDFLAG, SRNO, T52F13, T52F39, TAFIELD10, GSTR2Flg) VALUES ('M', '1', 1000, NULL, 'S-301', 'M')",
                "INSERT INTO G2BCOMPACT (FLDFLAG, SRNO, T52F13, T52F39, TAFIELD10, GSTR2Flg) VALUES ('G', '0', 1000, NULL, 'S-301', 'M')",
                "INSERT INTO G2BMISMATCHED (FLDFLAG, SRNO, T52F13, TAFIELD10) VALUES ('M', '1', 500, 'S-302')");
            string xlsx = Path.Combine(co, "c2b.xlsx");
            Assert.True(new GSTR2BMatchHandler(co) { ReturnPeriod = "112024" }.ExportMiracleData(0, xlsx));
            using (var p = new ExcelPackage(new FileInfo(xlsx)))
            {
                Assert.Contains(p.Workbook.Worksheets["GSTR_2BCompact"].Cells, c => Equals(c.Value, "S-301"));
                Assert.Contains(p.Workbook.Worksheets["Mismatched"].Cells, c => Equals(c.Value, "Regular"));
                Assert.DoesNotContain(p.Workbook.Worksheets["Mismatched"].Cells, c => Equals(c.Value, "SEZ supplies with payment"));
            }
        }

        [Theory]
        [InlineData("AAACM1234A", "1Z", "8")]
        [InlineData("AAPFU0939F", "1Z", "V")]
        [InlineData("", "1Z", "")]
        public void GstinCheckDigit(string pan, string entity, string digit)
        {
            Assert.Equal(digit, MR.GetChecksumDigit(27, pan, entity));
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
