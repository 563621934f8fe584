using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LorbeDor;
using LorbeDor.Class;
using OfficeOpenXml;
using Xunit;
using LMS = LorbeDor.MS;

namespace Enterprise.Tests.LorbeDor
{
    /// <summary>Order approval against raw-material shortage, producible stock, cost
    /// calculation import into a price list. One chair takes 2 wood and 4 nails (a batch of 10
    /// takes 20 and 40); the order is for 60 chairs.</summary>
    [Collection("LorbeDor")]
    public class PribevanJobTests : IDisposable
    {
        readonly Company cmp = new Company("24");

        public PribevanJobTests()
        {
            Directory.CreateDirectory(Path.Combine(cmp.Path, "IMAGE"));
            cmp.Exec(@"CREATE TABLE YR\RKACCM01 (FIELD01 C(8), FIELD02 C(40), FIELD07 C(2))",
                @"CREATE TABLE YR\RKACCM21 (FIELD01 C(8), FIELD02 C(40), ACMF01 C(1), FIELD53 C(1), PUM21F59 C(10), USIZE C(10))",
                @"CREATE TABLE YR\RKACPMB2 (MB2F01 C(8), MB2F98 N(12,3))",
                @"CREATE TABLE YR\RKACCM73 (FIELD01 C(8), FIELD03 N(4,0), FIELD04 C(8), FIELD05 N(12,3), FIELD06 N(12,2), FIELD07 C(1), FIELD08 C(1))",
                @"CREATE TABLE YR\RKACCM29 (M29F01 C(8), M29F02 N(12,2))",
                @"CREATE TABLE YR\RKACCT41 (FIELD01 C(12), FIELD02 D, FIELD04 C(8), FIELD12 C(20), FIELD17 C(10), FIELD75 C(1), FIELD98 C(2), FIELD99 C(2))",
                @"CREATE TABLE YR\RKACCT02 (FIELD01 C(12), FIELD03 C(8), FIELD06 N(12,3), FIELD09 C(4), FIELD14 C(16))",
                @"CREATE TABLE YR\RKACCZ01 (ZM01F01 C(10), ZM01F02 C(10), ZM01F03 C(20), ZM01F04 C(12), ZM01F05 C(4), ZM01F06 C(1), ZM01F07 C(4), ZM01F08 C(2), ZM01F09 C(10), ZM01F10 N(10,0), ZM01F11 N(10,0), ZM01F12 N(10,0), ZM01F13 T, ZM01F14 N(10,0))",
                @"CREATE TABLE YR\RKACCU01 (FIELD01 C(12), FIELD02 C(10), FIELD03 C(12), FIELD04 C(1), FIELD05 T, FIELD06 C(10), FIELD07 C(1), FIELD08 C(2), FIELD09 C(10), FIELD10 C(10), U01F11 C(10), U01F12 T, U01F13 N(10,0), U01F98 C(2))",
                @"CREATE TABLE YR\RKYRIMG (FIELD01 C(8), FIELD02 C(10), FIELD03 C(8), FIELD04 C(10), FIELD05 C(10))",
                @"CREATE TABLE YR\RKACCMDI (MDIF00 C(1), MDIF01 C(8), MDIF02C C(20))",
                @"CREATE TABLE RKCMPIMG (FIELD01 C(10), FIELD08 C(100))",
                @"CREATE TABLE YR\RKACCM24 (FIELD01 C(8), FIELD02 C(30), FIELD06 C(1), FIELD11 D, FIELD12 D, FIELD21 C(60), FIELD22 C(60), FIELD27 C(1), FIELD28 C(1), M24F15 C(10), M24F16 C(10), M24F18 C(1), M24F19 C(1), M24F20 N(3,0))",
                @"CREATE TABLE YR\RKACCM25 (FIELD01 C(8), FIELD02 C(8), FIELD24 C(2), FIELD31 C(8), MRPF01 N(12,2), MRPF02 N(12,2))",
                @"INSERT INTO YR\RKACCM01 (FIELD01, FIELD02, FIELD07) VALUES ('A0000001', 'Sharma Traders', 'PR')",
                @"INSERT INTO YR\RKACCM21 (FIELD01, FIELD02, ACMF01, FIELD53, USIZE) VALUES ('P0000001', 'Teak Chair', 'P', 'Y', '18 in')",
                @"INSERT INTO YR\RKACCM21 (FIELD01, FIELD02, ACMF01, FIELD53) VALUES ('R0000001', 'Teak Wood', 'R', 'N')",
                @"INSERT INTO YR\RKACCM21 (FIELD01, FIELD02, ACMF01, FIELD53) VALUES ('R0000002', 'Nails', 'R', 'N')",
                @"INSERT INTO YR\RKACPMB2 (MB2F01, MB2F98) VALUES ('R0000001', 100)",
                @"INSERT INTO YR\RKACPMB2 (MB2F01, MB2F98) VALUES ('R0000002', 500)",
                @"INSERT INTO YR\RKACCM73 (FIELD01, FIELD03, FIELD04, FIELD05, FIELD06, FIELD07, FIELD08) VALUES ('PR01', 1, 'P0000001', 10, 0, 'O', 'P')",
                @"INSERT INTO YR\RKACCM73 (FIELD01, FIELD03, FIELD04, FIELD05, FIELD06, FIELD07, FIELD08) VALUES ('PR01', 2, 'R0000001', 20, 2000, 'I', 'R')",
                @"INSERT INTO YR\RKACCM73 (FIELD01, FIELD03, FIELD04, FIELD05, FIELD06, FIELD07, FIELD08) VALUES ('PR01', 3, 'R0000002', 40, 80, 'I', 'R')",
                @"INSERT INTO YR\RKACCM29 (M29F01, M29F02) VALUES ('R0000001', 100)",
                @"INSERT INTO YR\RKACCM29 (M29F01, M29F02) VALUES ('R0000002', 2)",
                @"INSERT INTO YR\RKACCM29 (M29F01, M29F02) VALUES ('P0000001', 450)",
                @"INSERT INTO YR\RKACCT41 (FIELD01, FIELD02, FIELD04, FIELD12, FIELD17, FIELD75, FIELD98, FIELD99) VALUES ('ORD000000001', {^2024-06-15}, 'A0000001', 'OS/1', '', '1', 'OS', 'OS')",
                @"INSERT INTO YR\RKACCT02 (FIELD01, FIELD03, FIELD06, FIELD09, FIELD14) VALUES ('ORD000000001', 'P0000001', 60, '0001', '')");
        }

        public void Dispose()
        {
            cmp.Dispose();
        }

        [Fact]
        public void ApproveOrder_ShowsShortageAndWritesAuditAndActivity()
        {
            DataTable shown = null;
            int result = 0;
            Ui.Drive(() => result = LMS.RawMaterialSortage(cmp.Path, "24", "ORD000000001", true, "USR1"),
                Ui.On<frmShortage>(f =>
                {
                    shown = (DataTable)Ui.Field<DataGridView>(f, "dgvShortage").DataSource;
                    Ui.Click(f, "btnApprove");
                }),
                Ui.Answer("OK"));
            Assert.Equal(1, result);
            DataRow row = shown.Rows.Cast<DataRow>().Single();
            Assert.Equal("Teak Wood", row["Shortage Product"]);
            Assert.Equal(20d, row["Shortage Qty"]);
            DataRow t41 = cmp.Query(@"SELECT FIELD17, FIELD75 FROM YR\RKACCT41").Rows[0];
            Assert.Equal("USR1|0", t41[0].ToString().Trim() + "|" + t41[1]);
            Assert.Equal("ORD000000001", cmp.Query(@"SELECT ZM01F04 FROM YR\RKACCZ01 WHERE ZM01F03 = 'YR.RKACCT41' AND ZM01F06 = 'E'").Rows.Cast<DataRow>().Single()[0].ToString().Trim());
            Assert.Equal("USR1", cmp.Query(@"SELECT FIELD02 FROM YR\RKACCU01 WHERE FIELD03 = 'ORD000000001'").Rows.Cast<DataRow>().Single()[0].ToString().Trim());
        }

        [Fact]
        public void ApprovedOrder_CannotBeApprovedAgain()
        {
            cmp.Exec(@"UPDATE YR\RKACCT41 SET FIELD75 = '0'");
            bool enabled = true;
            string msg = null;
            int result = 1;
            Ui.Drive(() => result = LMS.RawMaterialSortage(cmp.Path, "24", "ORD000000001", true, "USR1"),
                Ui.Answer("OK", t => msg = t),
                Ui.On<frmShortage>(f => { enabled = Ui.Field<Button>(f, "btnApprove").Enabled; f.Close(); }));
            Assert.Equal(0, result);
            Assert.Equal("Order Already Approve.", msg);
            Assert.False(enabled);
            Assert.Equal(0, cmp.Query(@"SELECT ZM01F01 FROM YR\RKACCZ01").Rows.Count);
        }

        [Fact]
        public void ApprovedOrder_CtrlEnterWritesNoLog()
        {
            cmp.Exec(@"UPDATE YR\RKACCT41 SET FIELD75 = '0'");
            Ui.Drive(() => LMS.RawMaterialSortage(cmp.Path, "24", "ORD000000001", true, "USR1"),
                Ui.Answer("OK"),
                Ui.On<frmShortage>(f => { Ui.Call(f, "OnKeyDown", new KeyEventArgs(Keys.Control | Keys.Enter)); f.Close(); }));
            Assert.Equal(0, cmp.Query(@"SELECT ZM01F01 FROM YR\RKACCZ01").Rows.Count);
        }

        [Fact]
        public void StockReport_ExportsProducibleQuantityToSheet()
        {
            cmp.Exec(@"UPDATE YR\RKACPMB2 SET MB2F98 = 300 WHERE MB2F01 = 'R0000001'", @"UPDATE YR\RKACCT41 SET FIELD75 = '0'");
            Ui.Drive(() => LMS.StockReport(cmp.Path, "24", true),
                Ui.On<frmShortage>(f => Ui.Click(f, "btnApprove")),
                // The folder is then opened with explorer.exe, which is not here: the export reports
                // an error after writing the file.
                Ui.Answer("OK"),
                Ui.On<frmShortage>(f => f.Close()));
            string file = Directory.GetFiles(Path.Combine(cmp.Path, "ExportFile"), "Stock_*.xls").Single();
            using (var pkg = new ExcelPackage(new FileInfo(file)))
            {
                ExcelWorksheet ws = pkg.Workbook.Worksheets[1];
                Assert.Equal("Product Name|Closing Qty", ws.Cells[1, 2].Text + "|" + ws.Cells[1, 3].Text);
                Assert.StartsWith("Teak Chair", ws.Cells[2, 2].Text);
                // Wood: 300 - 120 on the open order leaves 180, nails 500 - 240 leaves 260; per
                // process batch (20 wood, 40 nails) that is 9 and 6.5, so 6.
                Assert.Equal(6d, Convert.ToDouble(ws.Cells[2, 3].Value));
            }
        }

        // Nails have no stock-balance row: they count as none in stock.
        [Fact]
        public void MaterialWithoutStockRow_CountsAsNoStock()
        {
            cmp.Exec(@"DELETE FROM YR\RKACPMB2 WHERE MB2F01 = 'R0000002'", @"UPDATE YR\RKACCT41 SET FIELD75 = '0'");
            DbHandler dbh = new DbHandler(cmp.Path);
            Pribevan p = new Pribevan(ref dbh, "24");
            // 240 nails on the open order, 40 per batch of 10: -6.
            Assert.Equal(-6d, p.GenerateStockReport(true, true).Rows.Cast<DataRow>().Single()["Closing"]);
            Assert.Equal(240d, p.VerifyOrderQty("ORD000000001").Select("[Shortage Product] = 'Nails'").Single()["Shortage Qty"]);
        }

        // A company with no IMAGE folder, then with no process yet: the stock report is built.
        [Fact]
        public void StockReport_WithoutImageFolderOrProcess()
        {
            Directory.Delete(Path.Combine(cmp.Path, "IMAGE"));
            DbHandler dbh = new DbHandler(cmp.Path);
            Pribevan p = new Pribevan(ref dbh, "24");
            // Wood 100 per batch of 20 limits it to 5.
            Assert.Equal(5d, p.GenerateStockReport(true).Rows.Cast<DataRow>().Single()["Closing"]);
            cmp.Exec(@"DELETE FROM YR\RKACCM73");
            Assert.Empty(p.GenerateStockReport(true).Rows.Cast<DataRow>());
        }

        // A stool line (10 wood per 10 stools) before the chairs: 30 stools take 30 of the 100
        // wood, leaving 70 for the chairs' 120, so 50 short.
        [Fact]
        public void Shortage_LaterLineShortByWhatEarlierLinesLeft()
        {
            cmp.Exec(@"INSERT INTO YR\RKACCM21 (FIELD01, FIELD02, ACMF01, FIELD53) VALUES ('P0000000', 'Teak Stool', 'P', 'N')",
                     @"INSERT INTO YR\RKACCM73 (FIELD01, FIELD03, FIELD04, FIELD05, FIELD06, FIELD07, FIELD08) VALUES ('PR02', 1, 'P0000000', 10, 0, 'O', 'P')",
                     @"INSERT INTO YR\RKACCM73 (FIELD01, FIELD03, FIELD04, FIELD05, FIELD06, FIELD07, FIELD08) VALUES ('PR02', 2, 'R0000001', 10, 1000, 'I', 'R')",
                     @"INSERT INTO YR\RKACCT02 (FIELD01, FIELD03, FIELD06, FIELD09, FIELD14) VALUES ('ORD000000001', 'P0000000', 30, '0002', '')");
            DbHandler dbh = new DbHandler(cmp.Path);
            DataTable dt = new Pribevan(ref dbh, "24").VerifyOrderQty("ORD000000001");
            Assert.Equal(50d, dt.Select("[Product Name] = 'Teak Chair'").Single()["Shortage Qty"]);
        }

        static DataTable CostReport(Company cmp)
        {
            DataTable dt = null;
            Ui.Drive(() => LMS.CostCalculationReport(cmp.Path, "24", true),
                Ui.On<frmCostCalc>(f => { dt = Ui.Field<DataTable>(f, "dtcost"); f.Close(); }));
            return dt;
        }

        // A product master without the size column: the cost sheet is built with an empty size.
        // Wood 2000 and nails 80 for a batch of 10 chairs: 200 and 8 per chair.
        [Fact]
        public void CostReport_WithoutSizeColumn()
        {
            cmp.Exec(@"DROP TABLE YR\RKACCM21",
                     @"CREATE TABLE YR\RKACCM21 (FIELD01 C(8), FIELD02 C(40), ACMF01 C(1), FIELD53 C(1), PUM21F59 C(10))",
                     @"INSERT INTO YR\RKACCM21 (FIELD01, FIELD02, ACMF01, FIELD53) VALUES ('P0000001', 'Teak Chair', 'P', 'Y')",
                     @"INSERT INTO YR\RKACCM21 (FIELD01, FIELD02, ACMF01, FIELD53) VALUES ('R0000001', 'Teak Wood', 'R', 'N')",
                     @"INSERT INTO YR\RKACCM21 (FIELD01, FIELD02, ACMF01, FIELD53) VALUES ('R0000002', 'Nails', 'R', 'N')");
            DataRow row = CostReport(cmp).Rows.Cast<DataRow>().Single();
            Assert.Equal("|200|8", row["Size"] + "|" + ((decimal)row["AX 1"]).ToString("0.##") + "|" + ((decimal)row["AX 2"]).ToString("0.##"));
        }

        // A later process for the chair with wood at 3000 for 10: the cost takes it, 300 a chair.
        [Fact]
        public void CostReport_UsesLatestProcess()
        {
            cmp.Exec(@"INSERT INTO YR\RKACCM73 (FIELD01, FIELD03, FIELD04, FIELD05, FIELD06, FIELD07, FIELD08) VALUES ('PR03', 1, 'P0000001', 10, 0, 'O', 'P')",
                     @"INSERT INTO YR\RKACCM73 (FIELD01, FIELD03, FIELD04, FIELD05, FIELD06, FIELD07, FIELD08) VALUES ('PR03', 2, 'R0000001', 20, 3000, 'I', 'R')",
                     @"INSERT INTO YR\RKACCM73 (FIELD01, FIELD03, FIELD04, FIELD05, FIELD06, FIELD07, FIELD08) VALUES ('PR03', 3, 'R0000002', 40, 80, 'I', 'R')");
            DataRow row = CostReport(cmp).Rows.Cast<DataRow>().Single();
            Assert.Equal(300m, row["AX 1"]);
        }

        [Fact]
        public void CostImport_RewritesPriceListRow()
        {
            cmp.Exec(@"INSERT INTO YR\RKACCM24 (FIELD01, FIELD02, FIELD06, FIELD11, FIELD12, FIELD21, FIELD22, FIELD27, FIELD28, M24F15, M24F16, M24F18, M24F19, M24F20) VALUES ('PL000001', 'Retail', 'D', {^2020-04-01}, {^2099-03-31}, '#FIELD01', '', 'S', 'S', '', '', 'Y', 'M', 2)",
                     @"INSERT INTO YR\RKACCM25 (FIELD01, FIELD02, FIELD24, FIELD31, MRPF01, MRPF02) VALUES ('', 'P0000001', '01', 'PL000001', 500, 300)",
                     @"INSERT INTO YR\RKACCM25 (FIELD01, FIELD02, FIELD24, FIELD31, MRPF01, MRPF02) VALUES ('', 'P0000009', '01', 'PL000002', 70, 50)");
            string import = Path.Combine(cmp.Path, "import.xls");
            using (var pkg = new ExcelPackage())
            {
                // Laid out as the export writes it: title and headings above, products from row 3.
                ExcelWorksheet ws = pkg.Workbook.Worksheets.Add("Cost");
                ws.Cells[1, 1].Value = "Cost Calculation";
                ws.Cells[3, 3].Value = "P0000001";
                ws.Cells[3, 17].Value = 410d;
                ws.Cells[3, 20].Value = 995d;
                pkg.SaveAs(new FileInfo(import));
            }
            var form = new frmCostCalc(cmp.Path, "24", true);
            Ui.Drive(() => form.ShowDialog(),
                Ui.On<frmCostCalc>(f => Ui.Call(f, "btnImport_Click", f, EventArgs.Empty)),
                Ui.PickFile(import),
                Ui.On<frmCostCalc>(f => Ui.Call(f, "btnUpdatePriceList_Click", f, EventArgs.Empty)),
                Ui.Answer("OK"),
                Ui.On<frmCostCalc>(f => f.Close()));
            DataTable m25 = cmp.Query(@"SELECT FIELD02, FIELD31, MRPF01, MRPF02 FROM YR\RKACCM25 ORDER BY FIELD31");
            Assert.Equal(new[] { "P0000001|PL000001|995|410", "P0000009|PL000002|70|50" },
                m25.Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray.Select(v => v is decimal ? ((decimal)v).ToString("0.##") : v.ToString().Trim()))));
        }
    }
}
