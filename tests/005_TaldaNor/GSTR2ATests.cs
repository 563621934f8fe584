using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using TaldaNor.GSTR2A.Models;
using TaldaNor.GSTR2A.Models.Enums;
using Xunit;
using TMR = global::TaldaNor.MR;
using TUtils = global::TaldaNor.Utils;

namespace Enterprise.Tests.TaldaNor
{
    public class GSTR2ATests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "g2a-" + Guid.NewGuid().ToString("N"));

        public GSTR2ATests() { Directory.CreateDirectory(dir); }

        public void Dispose()
        {
            try { Directory.Delete(dir, true); } catch { }
        }

        [Fact]
        public void Credentials_StoredEncryptedPerCompanyAndReadBack()
        {
            Assert.True(TUtils.SaveUserNameAndPassword(dir, "dealer_01", "p@ss word"));

            string file = File.ReadAllText(Path.Combine(dir, "gst-creds.bin"));
            Assert.DoesNotContain("dealer_01", file);
            Assert.DoesNotContain("p@ss", file);
            Assert.Equal(new Dictionary<string, string> { { "dealer_01", "p@ss word" } }, TUtils.GetUserNameAndPassword(dir));
            Assert.Null(TUtils.GetUserNameAndPassword(Path.Combine(dir, "other")));
        }

        // the portal's drop-downs: 2024-25 first, a year that could not be selected left out
        static List<GSTR2AYears> Portal()
        {
            var months = new[] { "April", "May", "June", "July", "August", "September", "October", "November", "December", "January", "February", "March" };
            return new[] { (0, "2024-25"), (2, "2022-23") }.Select(y => new GSTR2AYears
            {
                YearId = y.Item1,
                YearValue = y.Item2,
                Months = months.Select((m, i) => new GSTR2AMonths { MonthId = i, MonthValue = m }).ToList()
            }).ToList();
        }

        [Theory]
        [InlineData("042024", 0, 0)]
        [InlineData("032025", 0, 11)]
        [InlineData("012024", -1, -1)]   // 2023-24 not offered
        [InlineData("132024", -1, -1)]
        public void Period_MapsToYearAndMonthIndex(string period, int year, int month)
        {
            Assert.Equal(new[] { year, month }, Portal().GetYearAndMonthIndex(period));
        }

        [Fact]
        public void Logout_WithNoBrowserOpenSucceeds()
        {
            Assert.Equal((int)ResultCode.Success, TMR.GSTR2A(new GSTR2ASelectors(), 1));
        }

        // No Firefox driver here: every command that needs the browser ends at its start with the
        // error shown and Failure returned.
        [Theory]
        [InlineData(0)]
        [InlineData(6)]
        [InlineData(5)]
        public void WithoutBrowserDriver_CommandsFail(int cmd)
        {
            string shown = null;
            var before = Application.OpenForms.Cast<Form>().ToList();
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => !(f is global::LorbeDor.frmWait) && f.Visible && !before.Contains(f));
                if (box == null) return;
                timer.Stop();
                shown = box.Text;
                box.Close();
            };
            timer.Start();

            Assert.Equal((int)ResultCode.Failure, TMR.GSTR2A(new GSTR2ASelectors(), cmd, cmd == 0 ? dir : "042024", dir, dir, "27AAAAA0000A1Z5", dir));
            timer.Dispose();
            Assert.Equal("Error", shown);
        }

        [Fact]
        public void DownloadedZip_ImportedIntoDbfAndKeptUnderYear()
        {
            string export = Directory.CreateDirectory(Path.Combine(dir, "tcalc")).FullName;
            string year = Directory.CreateDirectory(Path.Combine(dir, "YR24")).FullName;
            string download = Directory.CreateDirectory(Path.Combine(dir, "download")).FullName;
            const string gstin = "27AAAAA0000A1Z5";
            string json = "{\"gstin\":\"" + gstin + "\",\"fp\":\"042024\",\"b2b\":[{\"ctin\":\"29BBBBB1111B1Z3\",\"cfs\":\"Y\",\"inv\":[" +
                "{\"inum\":\"S-101\",\"idt\":\"05-04-2024\",\"val\":1180,\"pos\":\"27\",\"rchrg\":\"N\",\"inv_typ\":\"R\",\"itms\":[{\"num\":1,\"itm_det\":{\"rt\":18,\"txval\":1000,\"iamt\":180,\"camt\":0,\"samt\":0,\"csamt\":0}}]}," +
                "{\"inum\":\"S-102\",\"idt\":\"20-04-2024\",\"val\":560,\"pos\":\"27\",\"rchrg\":\"N\",\"inv_typ\":\"R\",\"itms\":[{\"num\":1,\"itm_det\":{\"rt\":12,\"txval\":500,\"iamt\":60,\"camt\":0,\"samt\":0,\"csamt\":0}}]}]}]}";
            // the zip as the portal's download leaves it, renamed the way MR does before the import
            string zip = Path.Combine(download, "042024-returns_" + gstin + ".zip");
            using (var z = ZipFile.Open(zip, ZipArchiveMode.Create))
            using (var w = new StreamWriter(z.CreateEntry("returns_" + gstin + "_R2A.json").Open(), new UTF8Encoding(false)))
                w.Write(json);

            Assert.Equal(1, global::BelneBex.MR.GenerateDBFFromGSTR2AJson_New(export, gstin, year, null, zip));

            using (var con = new OleDbConnection("Provider=vfpoledb;Data Source=" + export))
            {
                con.Open();
                var rows = new List<string>();
                using (var r = new OleDbCommand("SELECT Invoice_Nu, Taxable_Va, FileName FROM G2AB2B WHERE fp = '202404' ORDER BY Invoice_Nu", con).ExecuteReader())
                    while (r.Read()) rows.Add(r[0].ToString().Trim() + " " + Convert.ToDecimal(r[1]).ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + r[2].ToString().Trim());
                Assert.Equal(new[] { "S-101 1000.00 " + Path.GetFileName(zip), "S-102 500.00 " + Path.GetFileName(zip) }, rows);
            }
            Assert.True(File.Exists(Path.Combine(year, "GSTR2A", Path.GetFileName(zip))));
        }
    }
}
