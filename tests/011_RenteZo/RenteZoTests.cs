using System;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using OfficeOpenXml;
using Xunit;

namespace Enterprise.Tests.RenteZo
{
    public class RenteZoTests
    {
        const string Vno = "BR00000001";

        // A company folder with the year tables one bank receipt touches and the empty version log.
        static string MakeCompany()
        {
            string company = Path.Combine(Path.GetTempPath(), "rz" + Guid.NewGuid().ToString("N"));
            string year = Directory.CreateDirectory(Path.Combine(company, "YR1")).FullName;
            Exec(year,
                "CREATE TABLE RKACCT41 (FIELD01 C(10), FIELD02 D, FIELD04 C(8), FIELD06 N(12,2), FIELD10 C(20), FIELD11 D, FIELD12 C(10), FIELD16 C(1), FIELD98 C(2))",
                "CREATE TABLE RKACCT52 (T52F01 C(10), T52F03 C(1), T52F06 C(5), T52F07 C(1), T52F08 C(8), T52F09 C(4), T52F10 C(4), T52F11 C(2), T52F13 N(12,2), " +
                    "T52F14 N(6,2), T52F15 N(12,2), T52F16 N(6,2), T52F17 N(12,2), T52F18 N(6,2), T52F19 N(12,2), T52F21 C(8), T52F31 C(8), T52F38 N(6,2), T52F39 N(12,2), T52F46 C(1))",
                "CREATE TABLE RKACCT53 (T53F01 C(10), T53F11 C(5))",
                "CREATE TABLE RKACCT01 (FIELD01 C(10), FIELD02 D, FIELD03 C(8), FIELD05 N(12,2), FIELD06 C(1), FIELD09 C(4))",
                "CREATE TABLE RKACCM01 (FIELD01 C(8), FIELD02 C(40), FIELD07 C(2), FIELD22 C(1), FIELD34 C(10), FIELD51 C(8), M01F05 C(15), M01F14 C(1))",
                "CREATE TABLE RKACCT02 (FIELD01 C(10), FIELD03 C(8), FIELD05 C(1), FIELD06 N(12,3), FIELD07 N(12,2), FIELD08 N(12,2), FIELD09 C(4), FIELD16 C(8))",
                "CREATE TABLE RKACCM21 (FIELD01 C(8), FIELD02 C(40), M21F27 C(8), M21F28 C(10))",
                "CREATE TABLE RKACCM14 (M14F01 C(8), M14F02 C(30), M14F03 C(1), M14F04 C(10))",
                "CREATE TABLE RKACCM13 (M13F01 C(4), M13F02 C(25))",
                "CREATE TABLE RKACCT64 (T64F01 C(10), T64F02 C(1), T64F03 N(5), T64F05 M, T64F06 C(1))",
                "INSERT INTO RKACCT41 (FIELD01, FIELD02, FIELD06, FIELD10, FIELD11, FIELD12, FIELD98) VALUES ('" + Vno + "', {^2024-04-01}, 500, 'CHQ1', {^2024-04-01}, 'BR1', 'BR')",
                "INSERT INTO RKACCT52 (T52F01, T52F03, T52F06, T52F11) VALUES ('" + Vno + "', '1', 'B2B', '24')",
                "INSERT INTO RKACCM01 (FIELD01, FIELD02) VALUES ('A0000001', 'State Bank')",
                "INSERT INTO RKACCM01 (FIELD01, FIELD02) VALUES ('A0000002', 'Ramesh Traders')",
                "INSERT INTO RKACCT01 (FIELD01, FIELD02, FIELD03, FIELD05, FIELD06, FIELD09) VALUES ('" + Vno + "', {^2024-04-01}, 'A0000001', 500, 'D', '0001')",
                "INSERT INTO RKACCT01 (FIELD01, FIELD02, FIELD03, FIELD05, FIELD06, FIELD09) VALUES ('" + Vno + "', {^2024-04-01}, 'A0000002', 500, 'C', '0002')",
                "INSERT INTO RKACCM14 (M14F01, M14F02, M14F03, M14F04) VALUES ('C0000001', 'Cotton Woven Fabrics', 'G', '5208')",
                "INSERT INTO RKACCM21 (FIELD01, FIELD02, M21F27, M21F28) VALUES ('I0000001', 'Cotton Fabric', 'C0000001', 'MTR')",
                "INSERT INTO RKACCT02 (FIELD01, FIELD03, FIELD05, FIELD06, FIELD07, FIELD08, FIELD09, FIELD16) VALUES ('" + Vno + "', 'I0000001', 'I', 10, 50, 500, '0001', 'A0000002')");
            return company;
        }

        static void Exec(string folder, params string[] sqls)
        {
            using (var con = new OleDbConnection("Provider=vfpoledb;Data Source=" + folder))
            {
                con.Open();
                foreach (string sql in sqls)
                    using (var cmd = new OleDbCommand(sql, con))
                        cmd.ExecuteNonQuery();
            }
        }

        static DataTable Query(string folder, string sql)
        {
            var dt = new DataTable();
            using (var con = new OleDbConnection("Provider=vfpoledb;Data Source=" + folder))
            using (var da = new OleDbDataAdapter(sql, con))
                da.Fill(dt);
            return dt;
        }

        static int Log(string company, string action, string vno = Vno)
        {
            return global::RenteZo.MR.AddVoucherLog(vno, action, "SUPERVISOR", "S", company, "1", "", "Bank Receipt", "BR");
        }

        // Version 1 is the voucher as added, version 2 after its voucher number changed to BR2.
        static string AddAndEdit()
        {
            string company = MakeCompany();
            Assert.Equal(1, Log(company, "A"));
            Exec(Path.Combine(company, "YR1"), "UPDATE RKACCT41 SET FIELD12 = 'BR2' WHERE FIELD01 = '" + Vno + "'");
            Assert.Equal(1, Log(company, "E"));
            return company;
        }

        static global::RenteZo.ModelClass.Parameters ReportParams(string company, string entType, string vno = Vno)
        {
            return new global::RenteZo.ModelClass.Parameters { VoucherCode = vno, CompanyPath = company, YearPath = Path.Combine(company, "YR1"), LogCompareVersion = 99, EntryType = entType, SubVoucherType = "BR" };
        }

        static DataRow Row(DataTable dt, string label)
        {
            return dt.Rows.Cast<DataRow>().First(r => Convert.ToString(r["p2"]) == label);
        }

        // Rewrites the stored snapshot of one version, as an older release or the host saved it.
        static void StoreVersion(string company, int version, Action<global::RenteZo.ModelClass.VoucherDetails> edit)
        {
            string year = Path.Combine(company, "YR1");
            var model = JsonConvert.DeserializeObject<global::RenteZo.ModelClass.VoucherModel>(Convert.ToString(Query(year, "SELECT T64F05 FROM RKACCT64 WHERE T64F03 = " + version).Rows[0][0]));
            edit(model.voucherdet);
            Exec(year, "UPDATE RKACCT64 SET T64F05 = '" + JsonConvert.SerializeObject(model) + "' WHERE T64F03 = " + version);
        }

        [Fact]
        public void AddVoucherLog_TwoCallsSaveVersionsOneAndTwo()
        {
            string company = AddAndEdit();
            DataTable log = Query(Path.Combine(company, "YR1"), "SELECT * FROM RKACCT64 ORDER BY T64F03");
            Assert.Equal(new[] { 1, 2 }, log.Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["T64F03"])));
            var v2 = JsonConvert.DeserializeObject<global::RenteZo.ModelClass.VoucherModel>(Convert.ToString(log.Rows[1]["T64F05"]));
            Assert.Equal("EDIT", v2.action);
            Assert.Equal("BR2", v2.voucherdet.vouNo);
            Assert.Equal(2, v2.voucherdet.vouaccdet.Count);
            Assert.Equal("Cotton Fabric", v2.voucherdet.items[0].prodName);
            Assert.Equal("Cotton Woven Fabrics", v2.voucherdet.items[0].gstCommodity);
            Assert.Equal("S", Convert.ToString(log.Rows[1]["T64F06"]).Trim());
        }

        [Theory]
        [InlineData(false, "Company Path Is Not Valid.")]
        [InlineData(true, "Year Path Is Not Valid.")]
        public void AddVoucherLog_MissingFolderReturnsZeroAndLogs(bool companyExists, string message)
        {
            string company = Path.Combine(Path.GetTempPath(), "rz" + Guid.NewGuid().ToString("N"));
            if (companyExists)
                Directory.CreateDirectory(company);
            Assert.Equal(0, Log(company, "A"));
            Assert.Equal(message, global::RenteZo.GlobalClass.LastError);
        }

        [Fact]
        public void Comparison_ShowsTheChangedFieldOnBothSides()
        {
            string company = AddAndEdit();
            DataTable dt = new global::RenteZo.ReportHandlerV1(ReportParams(company, "A")).GenerateLogComparisionData();
            Assert.Equal("BR1", Row(dt, "Voucher No")["1"]);
            Assert.Equal("BR2", Row(dt, "Voucher No")["2"]);
            Assert.Equal(Row(dt, "Voucher Date")["1"], Row(dt, "Voucher Date")["2"]);
        }

        // A sales invoice on credit: its CGST and SGST on tax ledgers, its party only as the voucher's
        // account (no RKACCT08), one commodity line; version 2 after both taxes went from 180 to 190.
        [Fact]
        public void Comparison_ShowsEachVersionsTaxLinesPartyAndCommodity()
        {
            const string Inv = "SS00000001";
            string company = MakeCompany();
            string year = Path.Combine(company, "YR1");
            Exec(year,
                "INSERT INTO RKACCT41 (FIELD01, FIELD02, FIELD04, FIELD06, FIELD12, FIELD16, FIELD98) VALUES ('" + Inv + "', {^2024-04-02}, 'A0000002', 2360, 'S1', 'D', 'SS')",
                "INSERT INTO RKACCT52 (T52F01, T52F03, T52F13) VALUES ('" + Inv + "', '1', 2000)",
                "INSERT INTO RKACCT52 (T52F01, T52F03, T52F09, T52F10, T52F13, T52F14, T52F15, T52F16, T52F17, T52F21, T52F31) VALUES ('" + Inv + "', '2', '0001', 'G18', 2000, 9, 180, 9, 180, 'A0000003', 'C0000001')",
                "INSERT INTO RKACCM13 (M13F01, M13F02) VALUES ('G18', 'GST 18%')",
                "UPDATE RKACCM01 SET M01F05 = '24AAACR1234A1Z5', M01F14 = 'R' WHERE FIELD01 = 'A0000002'",
                "INSERT INTO RKACCM01 (FIELD01, FIELD02) VALUES ('A0000003', 'Sales')",
                "INSERT INTO RKACCM01 (FIELD01, FIELD02, FIELD07, FIELD22) VALUES ('A0000004', 'Output CGST', 'TX', '1')",
                "INSERT INTO RKACCM01 (FIELD01, FIELD02, FIELD07, FIELD22) VALUES ('A0000005', 'Output SGST', 'TX', '2')",
                "INSERT INTO RKACCT01 (FIELD01, FIELD02, FIELD03, FIELD05, FIELD06, FIELD09) VALUES ('" + Inv + "', {^2024-04-02}, 'A0000002', 2360, 'D', '0001')",
                "INSERT INTO RKACCT01 (FIELD01, FIELD02, FIELD03, FIELD05, FIELD06, FIELD09) VALUES ('" + Inv + "', {^2024-04-02}, 'A0000003', 2000, 'C', '0002')",
                "INSERT INTO RKACCT01 (FIELD01, FIELD02, FIELD03, FIELD05, FIELD06, FIELD09) VALUES ('" + Inv + "', {^2024-04-02}, 'A0000004', 180, 'C', '0003')",
                "INSERT INTO RKACCT01 (FIELD01, FIELD02, FIELD03, FIELD05, FIELD06, FIELD09) VALUES ('" + Inv + "', {^2024-04-02}, 'A0000005', 180, 'C', '0004')");
            Assert.Equal(1, Log(company, "A", Inv));
            Exec(year, "UPDATE RKACCT01 SET FIELD05 = 190 WHERE FIELD01 = '" + Inv + "' AND FIELD05 = 180");
            Assert.Equal(1, Log(company, "E", Inv));

            DataTable dt = new global::RenteZo.ReportHandlerV1(ReportParams(company, "", Inv)).GenerateLogComparisionData();
            Assert.Equal(new[] { 180m, 190m }, new[] { "1", "2" }.Select(v => Convert.ToDecimal(Row(dt, "CGST Amount")[v])));
            Assert.Equal(new[] { 180m, 190m }, new[] { "1", "2" }.Select(v => Convert.ToDecimal(Row(dt, "SGST Amount")[v])));
            Assert.Equal("Ramesh Traders", Row(dt, "Party Name")["2"]);
            Assert.Equal("24AAACR1234A1Z5", Row(dt, "GST No.")["2"]);
            Assert.Equal("Cotton Woven Fabrics", Row(dt, "Commodity Name")["2"]);
            Assert.Equal("Output CGST", Row(dt, "CGST Expense Account Name")["2"]);
        }

        [Theory]
        [InlineData("A", "Bank/Cash")]
        [InlineData("J", "Type")]
        [InlineData("R", "GST Type")]
        [InlineData("U", "Period Of Utilization")]
        [InlineData("P", "Party GSTIN")]
        [InlineData("C", "Tax/Bill of Supply")]
        [InlineData("", "Gst Effect")]
        public void Comparison_LaysOutEachEntryType(string entType, string label)
        {
            string company = AddAndEdit();
            DataTable dt = new global::RenteZo.ReportHandlerV1(ReportParams(company, entType)).GenerateLogComparisionData();
            Assert.NotNull(Row(dt, label));
        }

        [Theory]
        [InlineData("A", "vouaccdet")]
        [InlineData("J", "vouaccdet")]
        [InlineData("R", "vouaccdet")]
        [InlineData("R", "expd")]
        [InlineData("C", "expd")]
        [InlineData("P", "expd")]
        [InlineData("P", "items")]
        [InlineData("P", "iexpd")]
        [InlineData("", "items")]
        public void Comparison_OlderVersionSavedWithoutAListStillCompares(string entType, string list)
        {
            string company = AddAndEdit();
            StoreVersion(company, 1, v =>
            {
                if (list == "iexpd")
                    v.items[0].iexpd = null;
                else
                    typeof(global::RenteZo.ModelClass.VoucherDetails).GetProperty(list).SetValue(v, null);
            });
            DataTable dt = new global::RenteZo.ReportHandlerV1(ReportParams(company, entType)).GenerateLogComparisionData();
            Assert.Equal(500m, Convert.ToDecimal(Row(dt, "Voucher Amount")["2"]));
        }

        // Version 1 was saved without party details: its later rows stay beside their own labels.
        [Fact]
        public void Comparison_VersionWithoutPartyKeepsItsRowsInPlace()
        {
            string company = AddAndEdit();
            StoreVersion(company, 1, v => v.acctd = null);
            DataTable dt = new global::RenteZo.ReportHandlerV1(ReportParams(company, "C")).GenerateLogComparisionData();
            Assert.Equal("", Convert.ToString(Row(dt, "Party Name")["1"]));
            Assert.Equal("B2B", Row(dt, "Invoice Type")["1"]);
            Assert.Equal("B2B", Row(dt, "Invoice Type")["2"]);
        }

        [Fact]
        public void Comparison_DeleteWithoutEarlierVersionHasAnEmptyOlderSide()
        {
            string company = MakeCompany();
            Assert.Equal(1, Log(company, "D"));
            DataTable dt = new global::RenteZo.ReportHandlerV1(ReportParams(company, "A")).GenerateLogComparisionData();
            Assert.True(dt.Columns.Contains("0"));
        }

        [Fact]
        public void Export_WritesSheetHeaderAndMarksTheChangedCell()
        {
            string company = AddAndEdit();
            DataTable dt = new global::RenteZo.ReportHandlerV1(ReportParams(company, "A")).GenerateLogComparisionData();
            var dict = Query(Path.Combine(company, "YR1"), "SELECT * FROM RKACCT64").Rows.Cast<DataRow>()
                .ToDictionary(r => Convert.ToInt32(r["T64F03"]), r => JsonConvert.DeserializeObject<global::RenteZo.ModelClass.VoucherModel>(Convert.ToString(r["T64F05"])));
            string file = Path.Combine(company, "log.xlsx");
            // Export opens the file with its associated program afterwards; a machine without one refuses.
            var ex = Record.Exception(() => new global::RenteZo.ExcelExportHandler(dt, 2, 1, dict, file).Export());
            Assert.True(ex == null || ex is Win32Exception, Convert.ToString(ex));

            using (var pkg = new ExcelPackage(new FileInfo(file)))
            {
                var ws = pkg.Workbook.Worksheets["Version-2"];
                Assert.Equal("Particulars", ws.Cells["A9"].Text);
                Assert.Equal("Version : 2", ws.Cells["C2"].Text);
                int row = Enumerable.Range(10, dt.Rows.Count).First(r => ws.Cells["C" + r].Text == "Voucher No");
                Assert.Equal("BR2", ws.Cells["D" + row].Text);
                Assert.Equal("FFFF0000", ws.Cells["D" + row].Style.Font.Color.Rgb);
            }
        }
    }
}
