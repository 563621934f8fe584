using System;
using System.Data;
using System.Linq;
using Enterprise.Tests.MelriZoUploadProvider;
using Xunit;

namespace Enterprise.Tests.MelriZoGstPortal
{
    // E-way bills through the portal DLL: a voucher's bill issued, its number and validity written
    // to RKACCT61, then cancelled.
    public class EwayBillTests
    {
        const string Gstin = "24AAACB1234C1Z5";

        static readonly string[] Columns = ("UNIQUEID USERGSTN SUPPLY_TYPE_CODE SUBSUPPLY_TYPE_CODE SUPPLY_OTHER_SPECIFY DOC_TYPE_CODE DOCNO TRANSACTIONTYPE FROMGSTIN FROMPARTYNAME FROMADD1 FROMADD2 FROMPLACE FROMPINCODE FROMSTATECODE DISPATCHSTATECODE " +
            "TOGSTIN TOGSTUIN TOREGTYPE TOPARTYNAME TOADD1 TOADD2 TOPLACE TOPINCODE TOSTATECODE SHIPTOSTATECODE TOTALVAL TOTALCGST TOTALSGST TOTALIGST TOTALCESS TOTALINVOICEVAL TOTCESSNONADVOLVAL OTHERVALUE " +
            "TRANSMODECODE TRANSDISTANCE TRANSPORTERNAME TRANSDOCNO TRANSPORTERID VEHICLENO VEHICLETYPE PRDNAME PRDDESC HSNCODE QTY UNITCODE ASSEBALEVAL TAXRATE CGSTAMT SGSTAMT IGSTAMT CESSAMT HSN_GS").Split(' ');

        static readonly string[] Values = { "V1", Gstin, "O", "1", "", "INV", "INV/V1", "1", Gstin, "SUPPLIER AND CO", "12 Ring Road", "", "Surat", "395003", "24", "24",
            "24AAACS5678D1Z2", "", "R", "SHOP", "4 Main Road", "", "Vadodara", "390001", "24", "24", "1000", "90", "90", "0", "0", "1180", "0", "0",
            "1", "450", "", "", "", "GJ05AB1234", "R", "Cloth", "Cotton cloth", "5208", "10", "MTR", "1000", "9+9+0+0+0", "90", "90", "0", "0", "G" };

        static readonly string[] Numbers = "TOTALVAL TOTALCGST TOTALSGST TOTALIGST TOTALCESS TOTALINVOICEVAL TOTCESSNONADVOLVAL OTHERVALUE TRANSDISTANCE QTY ASSEBALEVAL CGSTAMT SGSTAMT IGSTAMT CESSAMT".Split(' ');

        // The host keeps EWAYBILL in a database container (its column names are long); EP_GENEWB
        // issues the voucher's bill from it at the portal and writes it to RKACCT61, which the
        // refresh then updates, and the bill is cancelled.
        [Fact]
        public void Issued_RefreshWritesRkacct61_ThenCancelled()
        {
            using (Portal p = new Portal())
            {
                string yr = p.Company("co", Gstin), data = p.Folder("data");
                Provider.Sql(data, "CREATE DATABASE ewb");
                Provider.Sql(System.IO.Path.Combine(data, "ewb.dbc"),
                    "CREATE TABLE EWAYBILL (" + string.Join(", ", Columns.Select(c => c + (Numbers.Contains(c) ? " N(14,2)" : " C(40)"))) + ", DOCDATE D, TRANSDOCDATE D)",
                    "INSERT INTO EWAYBILL (" + string.Join(", ", Columns) + ", DOCDATE, TRANSDOCDATE) VALUES ("
                    + string.Join(", ", Columns.Select((c, i) => Numbers.Contains(c) ? Values[i] : "'" + Values[i] + "'")) + ", {^2024-03-05}, {^2024-03-05})");
                Provider.Sql(yr, "CREATE TABLE RKACCT61 (T61F01 C(20), T61F02 C(2), T61F11 C(12), T61F14 T, T61F15 T)",
                    "INSERT INTO RKACCT61 (T61F01, T61F02, T61F11) VALUES ('V1', '1', '')");
                Assert.True(1.Equals(Portal.Mr("EP_GENEWB", data, "V1", yr, Gstin)), Portal.LastError());
                DataRow r = Provider.Query(yr, "SELECT * FROM RKACCT61").Rows[0];
                Assert.Equal("141000000001", ((string)r["T61F11"]).Trim());
                Assert.Equal(DateTime.Today, ((DateTime)r["T61F14"]).Date);

                Provider.Sql(yr, "UPDATE RKACCT61 SET T61F15 = {}");
                Assert.True(1.Equals(Portal.Mr("EP_GETEWB", "141000000001", "V1", yr, Gstin)), Portal.LastError());
                r = Provider.Query(yr, "SELECT * FROM RKACCT61").Rows[0];
                Assert.Equal(DateTime.Today.AddDays(3).AddHours(23).AddMinutes(59).AddSeconds(59), r["T61F15"]);

                Assert.Equal(1, Portal.Mr("EP_CENEWB", "141000000001", "2", "Order cancelled", yr));
                Assert.Equal(0, Portal.Mr("EP_CENEWB", "141000000001", "2", "Order cancelled", yr));
                Assert.Equal("E-way bill 141000000001 is already cancelled", Portal.LastError());
            }
        }
    }
}
