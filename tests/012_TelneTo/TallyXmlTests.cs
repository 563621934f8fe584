using System;
using System.Data.OleDb;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using TelneTo;
using TelneTo.Class;
using TelneTo.Tally_XML;
using Xunit;
using Ui = Enterprise.Tests.LorbeDor.Ui;

namespace Enterprise.Tests.TelneTo
{
    public class TallyXmlTests
    {
        const string G1 = "0a1b2c3d4e5f60718293a4b5c6d7e8f1", G2 = "0a1b2c3d4e5f60718293a4b5c6d7e8f2", G3 = "0a1b2c3d4e5f60718293a4b5c6d7e8f3";

        static void Sql(string folder, params string[] statements)
        {
            using (var con = new OleDbConnection("Provider=vfpoledb;Data Source=" + folder))
            {
                con.Open();
                foreach (string s in statements)
                    using (var cmd = new OleDbCommand(s, con)) cmd.ExecuteNonQuery();
            }
        }

        // A company with two account groups (one with a blank parent code), a customer, a sales
        // and a tax ledger, a bank, and one stock item in a stock group with an opening stock.
        static string Company()
        {
            string f = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "tally" + Guid.NewGuid().ToString("N"))).FullName;
            Sql(f,
                "CREATE TABLE rkaccm00 (FIELD02 C(40), FIELD03 C(32))",
                "INSERT INTO rkaccm00 (FIELD02, FIELD03) VALUES ('Shree Traders', '" + G1 + "')",
                "CREATE TABLE rkaccm11 (FIELD01 C(8), FIELD02 C(40), FIELD04 C(8), FIELD05 C(8), Ei_guid C(32))",
                "INSERT INTO rkaccm11 (FIELD01, FIELD02, FIELD04, FIELD05, Ei_guid) VALUES ('G0000001', 'Current Assets', 'G0000001', 'G0000001', '" + G1 + "')",
                "INSERT INTO rkaccm11 (FIELD01, FIELD02, FIELD04, FIELD05, Ei_guid) VALUES ('G0000002', 'Sundry Debtors', 'G0000001', 'G0000001', '" + G2 + "')",
                "INSERT INTO rkaccm11 (FIELD01, FIELD02, FIELD04, FIELD05, Ei_guid) VALUES ('G0000003', 'Sales Account', '        ', 'G0000003', '" + G3 + "')",
                "CREATE TABLE rkaccm01 (FIELD01 C(8), FIELD02 C(40), FIELD05 C(8), FIELD07 C(2), FIELD08 C(1), FIELD22 C(1), FIELD34 C(10), FIELD51 C(2), M01F05 C(15), M01F14 C(1), Ei_guid C(32))",
                "INSERT INTO rkaccm01 (FIELD01, FIELD02, FIELD05, FIELD07, FIELD08, M01F05, M01F14, Ei_guid) VALUES ('A0000001', 'Ravi Stores', 'G0000002', 'PR', '2', '27AAAPA1234A1Z5', 'R', '" + G1 + "')",
                "INSERT INTO rkaccm01 (FIELD01, FIELD02, FIELD05, FIELD07, FIELD08, Ei_guid) VALUES ('A0000002', 'Sales GST 18%', 'G0000003', 'TS', '1', '" + G2 + "')",
                "INSERT INTO rkaccm01 (FIELD01, FIELD02, FIELD05, FIELD07, FIELD08, FIELD22, Ei_guid) VALUES ('A0000003', 'Output IGST', 'G0000001', 'TX', '1', '3', '" + G3 + "')",
                "INSERT INTO rkaccm01 (FIELD01, FIELD02, FIELD05, FIELD07, FIELD08, Ei_guid) VALUES ('A0000004', 'City Bank', 'G0000001', 'BK', '1', '" + G3 + "')",
                "CREATE TABLE rkaccm02 (FIELD01 C(8), FIELD02 C(40), FIELD03 C(40), FIELD04 C(40), FIELD05 C(20), FIELD07 C(6), FIELD15 C(40), FIELD21 C(15), FIELD35 C(15), FIELD43 C(40), FIELD50 C(30), FIELD52 C(2), FIELD53 C(30))",
                "INSERT INTO rkaccm02 (FIELD01, FIELD02, FIELD05, FIELD07, FIELD52, FIELD53) VALUES ('A0000001', '12 Market Road', 'Pune', '411001', '27', 'Maharashtra')",
                "CREATE TABLE rkaccm12 (M12F01 C(8), M12F02 C(30), M12F03 C(30), M12F05 C(11), M12F06 C(20))",
                "CREATE TABLE rkacamb1 (MB1F01 C(8), MB1F90 N(14,2))",
                "INSERT INTO rkacamb1 (MB1F01, MB1F90) VALUES ('A0000001', 1500.50)",
                "CREATE TABLE rkaccm21 (FIELD01 C(8), FIELD02 C(40), FIELD04 C(8), FIELD11 C(8), FIELD12 C(8), FIELD51 C(1), FIELD52 C(1), M21F27 C(8), M21F28 C(20), Ei_guid C(32))",
                "INSERT INTO rkaccm21 (FIELD01, FIELD02, FIELD04, FIELD11, FIELD12, FIELD51, FIELD52, M21F27, M21F28, Ei_guid) VALUES ('I0000001', 'Basmati Rice', '10063020', 'SG000001', 'SC000001', 'N', 'Y', 'H0000001', 'KGS-KILOGRAMS', '" + G1 + "')",
                "CREATE TABLE rkaccm14 (M14F01 C(8), M14F03 C(1), M14F04 C(8))",
                "INSERT INTO rkaccm14 (M14F01, M14F03, M14F04) VALUES ('H0000001', 'G', '10063020')",
                "CREATE TABLE rkaccm18 (M18F01 C(8), M18F02 C(8), M18F03 D)",
                "INSERT INTO rkaccm18 (M18F01, M18F02, M18F03) VALUES ('H0000001', 'T0000001', {^2023-04-01})",
                "CREATE TABLE rkaccm13 (M13F01 C(8), M13F03 C(1), M13F04 N(6,2), M13F05 N(6,2), M13F06 N(6,2), M13F08 N(6,2))",
                "INSERT INTO rkaccm13 (M13F01, M13F03, M13F04, M13F05, M13F06, M13F08) VALUES ('T0000001', 'T', 2.5, 2.5, 5, 0)",
                "CREATE TABLE rkacpmb2 (MB2F01 C(8), MB2F80 N(12,3), MB2F81 N(14,2))",
                "INSERT INTO rkacpmb2 (MB2F01, MB2F80, MB2F81) VALUES ('I0000001', 10, 450)",
                "CREATE TABLE rkaccm26 (M26F01 C(8), M26F02 C(40), Ei_guid C(32))",
                "INSERT INTO rkaccm26 (M26F01, M26F02, Ei_guid) VALUES ('SG000001', 'Grains', '" + G2 + "')",
                "CREATE TABLE rkaccm27 (M27F01 C(8), M27F02 C(40), Ei_guid C(32))",
                "INSERT INTO rkaccm27 (M27F01, M27F02, Ei_guid) VALUES ('SC000001', 'Premium', '" + G3 + "')",
                "CREATE TABLE rkaccm28 (M28F01 C(8), M28F02 C(40), Ei_guid C(32))",
                "INSERT INTO rkaccm28 (M28F01, M28F02, Ei_guid) VALUES ('L0000001', 'Main Godown', '" + G1 + "')",
                "CREATE TABLE rkacct05 (FIELD01 C(10), FIELD02 C(4), FIELD04 C(1), FIELD10 N(14,2), FIELD12 C(10), FIELD21 C(20), FIELD22 D, FIELD23 C(20))",
                "CREATE TABLE rkacct11 (FIELD01 C(10), FIELD02 C(20), FIELD03 N(12,2), FIELD04 N(12,3), FIELD08 C(8), FIELD11 D, FIELD12 D, FIELD13 C(8), FIELD14 L)");
            return f;
        }

        static XDocument Export(string folder, string type)
        {
            string xml = Path.Combine(folder, "tally.xml");
            Assert.True(new XMLHandler().PrepareXMLFile(folder, xml, type), MR.GetLastError());
            // Tally's own "&#4;" marker is outside XML 1.0's characters, so only it is let through.
            using (var r = XmlReader.Create(xml, new XmlReaderSettings { CheckCharacters = false }))
                return XDocument.Load(r);
        }

        static decimal Amt(XElement e) => decimal.Parse((string)e.Element("AMOUNT"), CultureInfo.InvariantCulture);

        [Fact]
        public void MasterExport_WritesGroupsLedgersAndStockItemsWithParentAndOpening()
        {
            var doc = Export(Company(), "M");
            Assert.Equal("Shree Traders", (string)doc.Descendants("SVCURRENTCOMPANY").Single());

            var groups = doc.Descendants("GROUP").ToDictionary(g => (string)g.Attribute("NAME"));
            Assert.Equal("Current Assets", (string)groups["Sundry Debtors"].Element("PARENT"));
            Assert.Null(groups["Current Assets"].Element("PARENT"));
            Assert.True(groups.ContainsKey("Sales Accounts"));   // its blank parent code was filled in

            var party = doc.Descendants("LEDGER").Single(l => (string)l.Attribute("NAME") == "Ravi Stores");
            Assert.Equal("Sundry Debtors", (string)party.Element("PARENT"));
            Assert.Equal(1500.50m, decimal.Parse((string)party.Element("OPENINGBALANCE"), CultureInfo.InvariantCulture));
            Assert.Equal("Maharashtra", (string)party.Element("LEDGSTREGDETAILS.LIST").Element("PLACEOFSUPPLY"));
            Assert.Equal("Sales Accounts", (string)doc.Descendants("LEDGER").Single(l => (string)l.Attribute("NAME") == "Sales GST 18%").Element("PARENT"));

            var item = doc.Descendants("STOCKITEM").Single();
            Assert.Equal("Basmati Rice", (string)item.Attribute("NAME"));
            Assert.Equal("Grains", (string)item.Element("PARENT"));
            Assert.Equal("Premium", (string)item.Element("CATEGORY"));
            Assert.StartsWith("10", (string)item.Element("OPENINGBALANCE"));
            Assert.EndsWith(" KGS", (string)item.Element("OPENINGBALANCE"));
            Assert.Equal(-450m, decimal.Parse((string)item.Element("OPENINGVALUE"), CultureInfo.InvariantCulture));
            Assert.Equal("45/KGS", ((string)item.Element("OPENINGRATE")).Replace(".00", ""));
            Assert.Equal("KGS", (string)doc.Descendants("UNIT").Single().Attribute("NAME"));
            Assert.Equal("Main Godown", (string)doc.Descendants("GODOWN").Single().Attribute("NAME"));
            Assert.Equal("Grains", (string)doc.Descendants("STOCKGROUP").Single().Attribute("NAME"));
        }

        // A code shorter than its char column comes back padded, as FoxPro keeps it.
        [Fact]
        public void MasterExport_ShortItemCode_ItemKeepsItsDetails()
        {
            string f = Company();
            Sql(f, "UPDATE rkaccm21 SET FIELD01 = 'I01'", "UPDATE rkacpmb2 SET MB2F01 = 'I01'");
            var item = Export(f, "M").Descendants("STOCKITEM").Single();
            Assert.Equal("Basmati Rice", (string)item.Attribute("NAME"));
            Assert.Equal("Grains", (string)item.Element("PARENT"));
        }

        [Fact]
        public void VoucherExport_SalesAndReceiptBalanceAndUnhandledTypesStayOut()
        {
            string f = Company();
            Sql(f,
                "CREATE TABLE rkacct41 (FIELD01 C(10), FIELD02 D, FIELD06 N(14,2), FIELD10 C(16), FIELD11 D, FIELD12 C(16), FIELD14 C(1), FIELD80 C(2), FIELD98 C(2), FIELD99 C(2), Ei_guid C(32))",
                "INSERT INTO rkacct41 (FIELD01, FIELD02, FIELD06, FIELD12, FIELD14, FIELD98, FIELD99, Ei_guid) VALUES ('SS00000001', {^2024-05-10}, 118, 'INV/1', 'Y', 'S1', 'SS', '" + G1 + "')",
                "INSERT INTO rkacct41 (FIELD01, FIELD02, FIELD06, FIELD12, FIELD14, FIELD98, FIELD99, Ei_guid) VALUES ('BR00000001', {^2024-05-12}, 118, 'REC/1', 'Y', 'R1', 'BR', '" + G2 + "')",
                "INSERT INTO rkacct41 (FIELD01, FIELD02, FIELD06, FIELD12, FIELD14, FIELD98, FIELD99, Ei_guid) VALUES ('SO00000001', {^2024-05-13}, 50, 'SO/1', 'Y', 'O1', 'SO', '" + G3 + "')",
                "CREATE TABLE rkacct52 (T52F01 C(10), T52F03 C(1), T52F06 C(1), T52F11 C(2))",
                "INSERT INTO rkacct52 (T52F01, T52F03, T52F06, T52F11) VALUES ('SS00000001', '1', '1', '27')",
                "CREATE TABLE rkacct53 (T53F01 C(10), T53F11 C(4))",
                "CREATE TABLE rkacct01 (FIELD01 C(10), FIELD02 D, FIELD03 C(8), FIELD05 N(14,2), FIELD06 C(1), FIELD09 C(4), FIELD15 C(10), FIELD21 C(2))",
                "INSERT INTO rkacct01 (FIELD01, FIELD02, FIELD03, FIELD05, FIELD06, FIELD09, FIELD21) VALUES ('SS00000001', {^2024-05-10}, 'A0000001', 118, 'D', '0001', 'PR')",
                "INSERT INTO rkacct01 (FIELD01, FIELD02, FIELD03, FIELD05, FIELD06, FIELD09, FIELD21) VALUES ('SS00000001', {^2024-05-10}, 'A0000002', 100, 'C', '0002', 'TS')",
                "INSERT INTO rkacct01 (FIELD01, FIELD02, FIELD03, FIELD05, FIELD06, FIELD09, FIELD21) VALUES ('SS00000001', {^2024-05-10}, 'A0000003', 18, 'C', '0003', 'TX')",
                "INSERT INTO rkacct01 (FIELD01, FIELD02, FIELD03, FIELD05, FIELD06, FIELD09, FIELD15, FIELD21) VALUES ('BR00000001', {^2024-05-12}, 'A0000004', 118, 'D', '0001', '445566', 'BK')",
                "INSERT INTO rkacct01 (FIELD01, FIELD02, FIELD03, FIELD05, FIELD06, FIELD09, FIELD21) VALUES ('BR00000001', {^2024-05-12}, 'A0000001', 118, 'C', '0002', 'PR')",
                "CREATE TABLE rkacct02 (FIELD01 C(10), FIELD03 C(8), FIELD05 C(1), FIELD06 N(12,3), FIELD07 N(12,2), FIELD08 N(14,2), FIELD09 C(4), FIELD11 C(10), FIELD16 C(8), FIELD19 C(1), FIELD20 C(8), T02F46 N(14,2))",
                "INSERT INTO rkacct02 (FIELD01, FIELD03, FIELD05, FIELD06, FIELD07, FIELD08, FIELD09, FIELD16, FIELD20) VALUES ('SS00000001', 'I0000001', 'C', 2, 50, 100, '0001', 'A0000002', 'L0000001')",
                "INSERT INTO rkacct05 (FIELD01, FIELD02, FIELD04, FIELD10, FIELD12, FIELD21) VALUES ('SS00000001', '0001', 'N', 118, '30 Days', 'INV/1')",
                "CREATE TABLE rkacct65 (FIELD01 C(10), FIELD06 N(12,3), FIELD07 N(12,2), FIELD08 N(14,2), FIELD09 C(4))",
                "CREATE TABLE rkacct40 (T40F01 C(10), T40F02 C(100))",
                "INSERT INTO rkacct40 (T40F01, T40F02) VALUES ('SS00000001', 'Rice to Ravi Stores')");
            var doc = Export(f, "T");

            var vouchers = doc.Descendants("VOUCHER").ToList();
            Assert.Equal(2, vouchers.Count);   // the sales order has no branch and is left out

            var sale = vouchers.Single(v => (string)v.Attribute("VCHTYPE") == "Sales");
            Assert.Equal("20240510", (string)sale.Element("DATE"));
            Assert.Equal("Ravi Stores", (string)sale.Element("PARTYLEDGERNAME"));
            Assert.Equal("Maharashtra", (string)sale.Element("PLACEOFSUPPLY"));
            Assert.Equal("Rice to Ravi Stores", (string)sale.Element("NARRATION"));
            var ledgers = sale.Elements("LEDGERENTRIES.LIST").ToList();
            var partyLine = ledgers.Single(l => (string)l.Element("LEDGERNAME") == "Ravi Stores");
            Assert.Equal(-118m, Amt(partyLine));
            Assert.Equal("INV/1", (string)partyLine.Element("BILLALLOCATIONS.LIST").Element("NAME"));
            Assert.Equal("New Ref", (string)partyLine.Element("BILLALLOCATIONS.LIST").Element("BILLTYPE"));
            Assert.Equal(18m, Amt(ledgers.Single(l => (string)l.Element("LEDGERNAME") == "Output IGST")));
            var line = sale.Elements("INVENTORYENTRIES.LIST").Single();
            Assert.Equal("Basmati Rice", (string)line.Element("STOCKITEMNAME"));
            Assert.Equal(100m, Amt(line));
            Assert.Equal("Sales GST 18%", (string)line.Element("ACCOUNTINGALLOCATIONS.LIST").Element("LEDGERNAME"));
            Assert.Equal(0m, ledgers.Sum(Amt) + Amt(line));

            var receipt = vouchers.Single(v => (string)v.Attribute("VCHTYPE") == "Receipt");
            var entries = receipt.Elements("ALLLEDGERENTRIES.LIST").ToList();
            Assert.Equal(0m, entries.Sum(Amt));
            var bank = entries.Single(e => (string)e.Element("LEDGERNAME") == "City Bank");
            Assert.Equal("445566", (string)bank.Element("BANKALLOCATIONS.LIST").Element("INSTRUMENTNUMBER"));
        }

        // The invoice's own party row (RKACCT08) gives the GSTIN; a discount, the smallest ledger row,
        // is debited, and the batch keeps the sign of its credited item.
        [Fact]
        public void VoucherExport_PartyGstinFromInvoiceAndBatchSignOfItem()
        {
            string f = Company();
            Sql(f,
                "INSERT INTO rkaccm01 (FIELD01, FIELD02, FIELD05, FIELD07, FIELD08, Ei_guid) VALUES ('A0000005', 'Discount Allowed', 'G0000001', 'EX', '1', '" + G2 + "')",
                "CREATE TABLE rkacct41 (FIELD01 C(10), FIELD02 D, FIELD06 N(14,2), FIELD10 C(16), FIELD11 D, FIELD12 C(16), FIELD14 C(1), FIELD80 C(2), FIELD98 C(2), FIELD99 C(2), Ei_guid C(32))",
                "INSERT INTO rkacct41 (FIELD01, FIELD02, FIELD06, FIELD12, FIELD14, FIELD98, FIELD99, Ei_guid) VALUES ('SS00000001', {^2024-05-10}, 108, 'INV/1', 'Y', 'S1', 'SS', '" + G1 + "')",
                "CREATE TABLE rkacct52 (T52F01 C(10), T52F03 C(1), T52F06 C(1), T52F11 C(2))",
                "INSERT INTO rkacct52 (T52F01, T52F03, T52F06, T52F11) VALUES ('SS00000001', '1', '1', '27')",
                "CREATE TABLE rkacct53 (T53F01 C(10), T53F11 C(4))",
                "CREATE TABLE rkacct01 (FIELD01 C(10), FIELD02 D, FIELD03 C(8), FIELD05 N(14,2), FIELD06 C(1), FIELD09 C(4), FIELD15 C(10), FIELD21 C(2))",
                "INSERT INTO rkacct01 (FIELD01, FIELD02, FIELD03, FIELD05, FIELD06, FIELD09, FIELD21) VALUES ('SS00000001', {^2024-05-10}, 'A0000001', 108, 'D', '0001', 'PR')",
                "INSERT INTO rkacct01 (FIELD01, FIELD02, FIELD03, FIELD05, FIELD06, FIELD09, FIELD21) VALUES ('SS00000001', {^2024-05-10}, 'A0000002', 100, 'C', '0002', 'TS')",
                "INSERT INTO rkacct01 (FIELD01, FIELD02, FIELD03, FIELD05, FIELD06, FIELD09, FIELD21) VALUES ('SS00000001', {^2024-05-10}, 'A0000003', 18, 'C', '0003', 'TX')",
                "INSERT INTO rkacct01 (FIELD01, FIELD02, FIELD03, FIELD05, FIELD06, FIELD09, FIELD21) VALUES ('SS00000001', {^2024-05-10}, 'A0000005', 10, 'D', '0004', 'EX')",
                "CREATE TABLE rkacct02 (FIELD01 C(10), FIELD03 C(8), FIELD05 C(1), FIELD06 N(12,3), FIELD07 N(12,2), FIELD08 N(14,2), FIELD09 C(4), FIELD11 C(10), FIELD16 C(8), FIELD19 C(1), FIELD20 C(8), T02F46 N(14,2))",
                "INSERT INTO rkacct02 (FIELD01, FIELD03, FIELD05, FIELD06, FIELD07, FIELD08, FIELD09, FIELD11, FIELD16, FIELD20) VALUES ('SS00000001', 'I0000001', 'C', 2, 50, 100, '0001', 'B0000001', 'A0000002', 'L0000001')",
                "INSERT INTO rkacct11 (FIELD01, FIELD02, FIELD03, FIELD04, FIELD08, FIELD12, FIELD13) VALUES ('B0000001', 'LOT-7', 45, 10, 'I0000001', {^2024-01-15}, 'L0000001')",
                "CREATE TABLE rkacct65 (FIELD01 C(10), FIELD06 N(12,3), FIELD07 N(12,2), FIELD08 N(14,2), FIELD09 C(4))",
                "CREATE TABLE rkacct08 (FIELD01 C(10), FIELD02 C(40), FIELD03 C(20), FIELD04 C(20), FIELD05 C(20), FIELD06 C(40), FIELD07 C(40), FIELD08 C(40), FIELD10 C(6), FIELD11 C(15), T08F12 C(10), T08F13 C(15), T08F14 C(2), T08F15 C(30), T08F16 C(12), T08F17 C(1), T08F18 C(15), T08F20 C(21))",
                "INSERT INTO rkacct08 (FIELD01, FIELD02, T08F13, T08F14, T08F15, T08F17) VALUES ('SS00000001', 'Ravi Stores', '27BBBPB5678B1Z3', '27', 'Maharashtra', 'R')");
            var sale = Export(f, "T").Descendants("VOUCHER").Single();

            Assert.Equal("27BBBPB5678B1Z3", (string)sale.Element("PARTYGSTIN"));
            var line = sale.Elements("INVENTORYENTRIES.LIST").Single();
            Assert.Equal(100m, Amt(line));
            Assert.Equal(100m, Amt(line.Element("BATCHALLOCATIONS.LIST")));
        }

        // The export's worker may end before its progress dialog is up (a missing folder fails at
        // once); the dialog then closes as it shows, at each export.
        [Fact]
        public void ProgressDialog_ClosedBeforeItShows_ClosesAtEachExport()
        {
            var dlg = new DDialog("");
            for (int i = 0; i < 2; i++)
                Ui.Drive(() =>
                {
                    var worker = new Thread(() => dlg.CloseDlg());
                    worker.Start();
                    worker.Join();
                    dlg.ShowDlg();
                });
        }

        [Fact]
        public void MissingCompanyFolder_FailsWithConnectionError()
        {
            string missing = Path.Combine(Path.GetTempPath(), "tally" + Guid.NewGuid().ToString("N"));
            Assert.False(new XMLHandler().PrepareXMLFile(missing, Path.Combine(Path.GetTempPath(), "none.xml"), "M"));
            Assert.Equal("VFPOLEDB Connection Problem!", MR.GetLastError());
        }

        [Fact]
        public void GenerateXMLFile_WithoutHandshake_WritesNothing()
        {
            string xml = Path.Combine(Path.GetTempPath(), "tally" + Guid.NewGuid().ToString("N") + ".xml");
            Assert.Equal(0, MR.GenerateXMLFile(Path.GetTempPath(), xml, "M"));
            Assert.Equal("Authentication Failed...!!!", MR.GetLastError());
            Assert.False(File.Exists(xml));
        }
    }
}
