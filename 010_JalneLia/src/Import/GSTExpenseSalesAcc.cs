/*
 * Loads the year's RKACCM52 mapping rows from an XML document stored in RKYRXML, then resolves an
 * account code through a chain of fallbacks. The chain tries typed mapping rows (Field11 1, 2,
 * then 3, each matched against its own code), then a type-5 row, then an RKACCM01 query shaped by
 * the GST invoice setting, then any account of the sale type sorted by name. The constructor fills
 * the shared table once and GetGSTAccount only reads copies of it. When no XML is stored, the
 * table has columns but no rows, and every lookup falls through to the database queries.
 */
using JalneLia.Class;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;

namespace JalneLia.Import
{
    public class GSTExpenseSalesAcc
    {
        /// <summary>
        /// Every column is a string column; values are trimmed and stripped of square brackets on
        /// load, so "[ 12 ]" is stored as "12".
        /// </summary>
        DataTable RKACCM52;
        DbHandler dbh;
        SyncConfig sConfig;

        public GSTExpenseSalesAcc(DbHandler _dbh, SyncConfig _sConfig)
        {
            dbh = _dbh;
            sConfig = _sConfig;

            RKACCM52 = new DataTable();
            RKACCM52.Columns.Add("Field02");
            RKACCM52.Columns.Add("Field03");
            RKACCM52.Columns.Add("Field04");
            RKACCM52.Columns.Add("Field05");
            RKACCM52.Columns.Add("Field06");
            RKACCM52.Columns.Add("Field11");

            // An empty result leaves RKACCM52 with its six columns and no rows.
            string M52Xml = dbh.conManager.GetValue("SELECT FIELD03 FROM " + "YR" + _sConfig.CurrentYear + "\\" + "RKYRXML WHERE FIELD02 = 'RKACCM52'");
            if (M52Xml == "")
            {
                return;
            }
            M52Xml = M52Xml.Replace("XMLVER0001", "");
            DataSet dsM52Xml = new DataSet();
            // Encoding.ASCII turns any non-ASCII character into '?' before ReadXml sees it.
            MemoryStream xmlStream = new MemoryStream(Encoding.ASCII.GetBytes(M52Xml));
            dsM52Xml.ReadXml(xmlStream);
            // Rows from every table in the parsed set are merged into one table; a source column
            // that is absent leaves the matching field as DBNull.
            foreach (DataTable dt in dsM52Xml.Tables)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    DataRow drM52 = RKACCM52.NewRow();
                    if (dt.Columns.Contains("A2"))
                    {
                        drM52["Field02"] = dr["A2"].ToString().Replace("[", "").Replace("]", "").Trim();
                    }
                    if (dt.Columns.Contains("A3"))
                    {
                        drM52["Field03"] = dr["A3"].ToString().Replace("[", "").Replace("]", "").Trim();
                    }
                    if (dt.Columns.Contains("A4"))
                    {
                        drM52["Field04"] = dr["A4"].ToString().Replace("[", "").Replace("]", "").Trim();
                    }

                    if (dt.Columns.Contains("A5"))
                    {
                        drM52["Field05"] = dr["A5"].ToString().Replace("[", "").Replace("]", "").Trim();
                    }
                    if (dt.Columns.Contains("B1"))
                    {
                        drM52["Field06"] = dr["B1"].ToString().Replace("[", "").Replace("]", "").Trim();
                    }
                    if (dt.Columns.Contains("M0"))
                    {
                        drM52["Field11"] = dr["M0"].ToString().Replace("[", "").Replace("]", "").Trim();
                    }
                    RKACCM52.Rows.Add(drM52);
                    RKACCM52.AcceptChanges();
                }
            }
        }

        public string GetGSTAccount(string M45F06, string M45F01, string M21F21, string M14F01, string M26F01, string M27F01)
        {
            // Works on a copy so the RowFilter set here never changes the view of the shared
            // RKACCM52 table; the arguments must not contain single quotes, because they are
            // spliced into the filter expression.
            DataTable dtRKACCM52 = RKACCM52.Copy();
            dtRKACCM52.DefaultView.RowFilter = string.Format("Field02='{0}' AND Field11 in (1,2,3) AND Field04 = '{1}' AND Field05 = '{2}'",
                M45F06, M45F01, M21F21);
            dtRKACCM52 = dtRKACCM52.DefaultView.ToTable();
            // Priority order: a type 1 row whose Field03 equals M14F01 wins, then type 2 against
            // M26F01, then type 3 against M27F01. For example, with no type 1 match but a type 2
            // row matching M26F01, that row's Field06 is returned.
            DataRow dr = dtRKACCM52.AsEnumerable().Where(r => r.Field<string>("Field11") == "1" && r.Field<string>("Field03") == M14F01).FirstOrDefault();
            if (dr == null)
            {
                dr = dtRKACCM52.AsEnumerable().Where(r => r.Field<string>("Field11") == "2" && r.Field<string>("Field03") == M26F01).FirstOrDefault();
                if (dr == null)
                {
                    dr = dtRKACCM52.AsEnumerable().Where(r => r.Field<string>("Field11") == "3" && r.Field<string>("Field03") == M27F01).FirstOrDefault();
                }
            }
            if (dr != null)
            {
                return dr["Field06"].ConverttoString();
            }

            dtRKACCM52 = RKACCM52.Copy();
            // Type 5 rows ignore Field03; the first one in stored order that matches Field02,
            // Field04 and Field05 supplies the account.
            dtRKACCM52.DefaultView.RowFilter = string.Format("Field02='{0}' AND Field11 in (5) AND Field04 = '{1}' AND Field05 = '{2}'",
               M45F06, M45F01, M21F21);
            dtRKACCM52 = dtRKACCM52.DefaultView.ToTable();
            if (dtRKACCM52.Rows.Count > 0)
            {
                return dtRKACCM52.Rows[0]["Field06"].ConverttoString();
            }

            DataTable dt = new DataTable();

            string M01F01 = string.Empty;

            string m4F6 = string.Empty;

            string M07F01_Sale_Acc = "TS";
            // The GST invoice row keyed by M45F01 picks the account filters: FIELD10 "Y" selects
            // FIELD04 'B' with FIELD07 'FA'; anything else, including no row at all, selects 'T'
            // with 'TS'.
            DataTable dt2 = sConfig._mStruct._GstInvoice.Copy();
            dt2.DefaultView.RowFilter = "Field01='" + M45F01 + "'";
            dt2 = dt2.DefaultView.ToTable();
            if (dt2.Rows.Count > 0 && dt2.Rows[0]["FIELD10"].ToString() == "Y")
            {
                m4F6 = "B";
                M07F01_Sale_Acc = "FA";
            }
            else
            {
                m4F6 = "T";
            }

            // The M01F08 condition is added only when a GST invoice row was found; results are
            // ordered by FIELD06 and then FIELD02.
            string strM01Sql = string.Format(@"SELECT FIELD01 FROM YR{4}\\RKACCM01
                        WHERE FIELD04='{0}' AND FIELD07='{1}' AND M01F61='{2}' {3}
                        ORDER BY FIELD06, FIELD02", m4F6, M07F01_Sale_Acc, M21F21,
                        dt2.Rows.Count > 0 ? "AND M01F08 = '" + dt2.Rows[0]["FIELD20"].ToString() + "'" : "", sConfig.CurrentYear);

            dbh.conManager.GetData(strM01Sql, ref dt);
            // Exactly one account is returned at once; with several, the first is remembered and
            // resolved against the wider query below; with none, M01F01 stays empty.
            if (dt.Rows.Count == 1)
            {
                return dt.Rows[0]["FIELD01"].ToString();
            }
            else if (dt.Rows.Count > 1)
            {
                M01F01 = dt.Rows[0]["FIELD01"].ToString();
            }
            dt = new DataTable();
            // The wider query keeps only the FIELD07 filter, dropping the FIELD04, M01F61 and
            // M01F08 conditions.
            strM01Sql = string.Format(@"SELECT FIELD01, FIELD04, UPPER(FIELD02) AS FIELD02 FROM YR{1}\\RKACCM01
                        WHERE FIELD07 = '{0}'", M07F01_Sale_Acc, sConfig.CurrentYear);
            dbh.conManager.GetData(strM01Sql, ref dt);

            if (dt.Rows.Count > 0)
            {
                // Sorting on the upper-cased FIELD02 sets which account comes first for the last
                // fallback.
                dt.DefaultView.Sort = "FIELD02";
                dt = dt.DefaultView.ToTable();
            }

            if (dt.Rows.Count > 0 && !string.IsNullOrEmpty(M01F01))
            {
                // The remembered code came from a query with the same FIELD07 filter, so it is
                // normally found here; the match ignores case.
                dr = dt.AsEnumerable().FirstOrDefault(D => Convert.ToString(D["FIELD01"]).Equals(M01F01, StringComparison.OrdinalIgnoreCase));
                if (dr != null)
                {
                    return dr["FIELD01"].ToString();
                }
            }

            // Otherwise the account first in name order is returned, and an empty string only when
            // no account of that sale type exists.
            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0]["FIELD01"].ToString();
            }
            else
            {
                return "";
            }
        }
    }
}
