using System;
using System.Data;
using System.Data.OleDb;

namespace BelneBex.Class
{
    /// <summary>
    /// The e-way bill table the host prepares, and the voucher tables the e-invoice reads and
    /// writes: RKACCT41 (voucher: FIELD01 code, FIELD02 date, FIELD04 party, FIELD12 invoice no,
    /// FIELD98 sub type), RKACCT52 (GST lines, T52F03 '2': T52F09 line, T52F11 place of supply,
    /// T52F13 taxable, T52F15 SGST, T52F17 CGST, T52F18 rate, T52F19 IGST, T52F39 cess, T52F43 'R'
    /// reverse charge), RKACCT02 (items: FIELD03 product, FIELD06 qty, FIELD07 rate, FIELD08
    /// amount, FIELD09 line), RKACCM21 (product: FIELD02 name, FIELD04 HSN, M21F28 unit),
    /// RKACCM01/RKACCM02 (party: name, M01F05 GSTIN, address, FIELD05 city, FIELD07 pin, FIELD52
    /// state code, FIELD21 phone, FIELD43 e-mail) and RKACCT61 (transport and e-way bill of the
    /// voucher: T61F02 mode, T61F03 transporter id, T61F04 transporter name, T61F05 vehicle no,
    /// T61F06/T61F07 transport document no/date, T61F08 distance, T61F11 e-way bill no, T61F13
    /// vehicle type, T61F14 e-way bill date, T61F15 valid upto, T61F16 IRN, T61F17 ack no, T61F18
    /// ack date, T61F19 IRN status, T61F20 signed QR code).
    /// </summary>
    public partial class DbHandler
    {
        /// <summary>The columns EWayBillHandler reads from the e-way bill table, in its field order.</summary>
        private static readonly string[] EWayBillColumns = {
            "UNIQUEID", "USERGSTN", "SUPPLY_TYPE", "SUPPLY_TYPE_CODE", "SUBSUPPLY_TYPE", "SUBSUPPLY_TYPE_CODE", "SUPPLY_OTHER_SPECIFY",
            "DOC_TYPE", "DOC_TYPE_CODE", "DOCNO", "DOCDATE", "TRANSACTIONTYPE", "FROMPARTYNAME", "FROMGSTIN", "FROMADD1", "FROMADD2",
            "FROMPLACE", "FROMPINCODE", "FROMSTATE", "FROMSTATECODE", "DISPATCHSTATE", "DISPATCHSTATECODE", "TOPARTYNAME", "TOGSTIN",
            "TOGSTUIN", "TOREGTYPE", "TOADD1", "TOADD2", "TOPLACE", "TOPINCODE", "TOSTATE", "TOSTATECODE", "SHIPTOSTATE", "SHIPTOSTATECODE",
            "PRDNAME", "PRDDESC", "HSNCODE", "HSN_GS", "UNIT", "UNITCODE", "QTY", "ASSEBALEVAL", "TAXRATE", "CGSTAMT", "SGSTAMT", "IGSTAMT",
            "CESSAMT", "CESSNONADVOL", "OTHERVALUE", "TOTALVAL", "TOTALCGST", "TOTALSGST", "TOTALIGST", "TOTALCESS", "TOTCESSNONADVOLVAL",
            "TOTALINVOICEVAL", "TRANSMODE", "TRANSMODECODE", "TRANSDISTANCE", "TRANSPORTERNAME", "TRANSPORTERID", "TRANSDOCNO",
            "TRANSDOCDATE", "VEHICLENO", "VEHICLETYPE" };

        /// <summary>
        /// A free table holds field names of ten characters, cut from these names as the writers
        /// cut them (SUPPLY_TYPE to SUPPLY_TYP, SUPPLY_TYPE_CODE to SUPPLY_TY1): each field gets the
        /// name the handler reads back.
        /// </summary>
        private static DataTable WithEWayBillNames(DataTable dt)
        {
            DataTable names = new DataTable();
            foreach (string name in EWayBillColumns)
                names.Columns.Add(name);
            string[] cut = FieldNames(names);
            for (int i = 0; i < cut.Length; i++)
            {
                DataColumn dc = dt.Columns[cut[i]];
                if (dc != null)
                    dc.ColumnName = EWayBillColumns[i];
            }
            return dt;
        }

        /// <summary>Runs a query with its values as parameters.</summary>
        private DataTable Select(string sql, params object[] values)
        {
            DataTable dt = new DataTable();
            using (OleDbConnection con = new OleDbConnection(conManager.ConnectionString))
            using (OleDbCommand cmd = new OleDbCommand(sql, con))
            {
                foreach (object v in values)
                    cmd.Parameters.Add(new OleDbParameter("p" + cmd.Parameters.Count, v));
                new OleDbDataAdapter { SelectCommand = cmd }.Fill(dt);
            }
            return dt;
        }

        private int Execute(string sql, params object[] values)
        {
            using (OleDbConnection con = new OleDbConnection(conManager.ConnectionString))
            using (OleDbCommand cmd = new OleDbCommand(sql, con))
            {
                foreach (object v in values)
                    cmd.Parameters.Add(new OleDbParameter("p" + cmd.Parameters.Count, v));
                con.Open();
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>The voucher with its party, one row; none when the voucher is not there.</summary>
        public DataTable LoadeInvoiceVoucher(string vouCode)
        {
            return Select("SELECT t41.FIELD01 AS VOUCODE, t41.FIELD02 AS VOUDATE, t41.FIELD12 AS INVNO, t41.FIELD98 AS SUBTYPE, " +
                "m01.FIELD02 AS PARTYNAME, m01.M01F05 AS GSTIN, m02.FIELD02 AS ADDR1, m02.FIELD03 AS ADDR2, m02.FIELD05 AS CITY, " +
                "m02.FIELD07 AS PINCODE, m02.FIELD52 AS STATECODE, m02.FIELD21 AS PHONE, m02.FIELD43 AS EMAIL " +
                "FROM RKACCT41 t41 JOIN RKACCM01 m01 ON t41.FIELD04 = m01.FIELD01 LEFT JOIN RKACCM02 m02 ON m01.FIELD01 = m02.FIELD01 " +
                "WHERE t41.FIELD01 = ?", vouCode);
        }

        /// <summary>The voucher's item lines with their GST, in line order.</summary>
        public DataTable LoadeInvoiceItems(string vouCode)
        {
            return Select("SELECT t02.FIELD09 AS LINENO, m21.FIELD02 AS PRDNAME, m21.FIELD04 AS HSNCODE, m21.M21F28 AS UNIT, " +
                "t02.FIELD06 AS QTY, t02.FIELD07 AS RATE, t02.FIELD08 AS AMOUNT, t52.T52F11 AS POS, t52.T52F13 AS TAXABLE, " +
                "t52.T52F18 AS GSTRATE, t52.T52F19 AS IGST, t52.T52F17 AS CGST, t52.T52F15 AS SGST, t52.T52F39 AS CESS, t52.T52F43 AS RCM " +
                "FROM RKACCT52 t52 JOIN RKACCT02 t02 ON (t52.T52F01 + t52.T52F09) = (t02.FIELD01 + t02.FIELD09) " +
                "JOIN RKACCM21 m21 ON t02.FIELD03 = m21.FIELD01 WHERE t52.T52F01 = ? AND t52.T52F03 = '2' ORDER BY t02.FIELD09", vouCode);
        }

        /// <summary>The voucher's transport row of RKACCT61.</summary>
        public DataTable LoadeInvoiceTransport(string vouCode)
        {
            return Select("SELECT * FROM RKACCT61 WHERE T61F01 = ?", vouCode);
        }

        /// <summary>The voucher code of an invoice number; "" when none.</summary>
        public string GeteInvoiceVoucherCode(string invNo)
        {
            DataTable dt = Select("SELECT FIELD01 FROM RKACCT41 WHERE ALLTRIM(FIELD12) = ?", invNo.Trim());
            return dt.Rows.Count > 0 ? dt.Rows[0][0].ConvertToString().Trim() : "";
        }

        public int SaveeInvoiceResponse(string vouCode, string irn, string ackNo, DateTime ackDt, string status, string signedQR)
        {
            return Execute("UPDATE RKACCT61 SET T61F16 = ?, T61F17 = ?, T61F18 = ?, T61F19 = ?, T61F20 = ? WHERE T61F01 = ?",
                irn, ackNo, ackDt, status, signedQR, vouCode);
        }

        public int SaveeWayBillResponse(string ewbNo, DateTime ewbDt, DateTime ewbValidTill, string vouCode)
        {
            return Execute("UPDATE RKACCT61 SET T61F11 = ?, T61F14 = ?, T61F15 = ? WHERE T61F01 = ?", ewbNo, ewbDt, ewbValidTill, vouCode);
        }
    }
}
