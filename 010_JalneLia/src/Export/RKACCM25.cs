/*
 * Builds an export table from the packet's query and, for salesman or consumer nodes, narrows it
 * to the rows that node may see. GeneratePacket runs the query with the packet's fixed filter and
 * the caller's condition. For each row it reads a two-digit mode from field24. It then checks the
 * row's account code (field01) against rkaccm01 and its product code (field02) against rkaccm21,
 * using column lists stored in the rkaccm24 row that matches the condition. Allowed codes come
 * from decrypted list files kept per node, and a consumer's own account comes from a user file.
 * Except when the consumer lookup fails, a delete or an empty query result comes back as one
 * marker row.
 */
using System;
using System.Data;
using System.Linq;
using JalneLia.Class;
using JalneLia.Model;

namespace JalneLia.Export
{
    /// <summary>
    /// Holds one node's restriction settings, fixed at construction, which every GeneratePacket
    /// call applies.
    /// </summary>
    class RKACCM25 : MPacket
    {
        #region FIELDS

        /// <summary>
        /// When true the salesman restrictions apply; when false the consumer path runs instead.
        /// </summary>
        bool IsSman = true;

        /// <summary>
        /// Enables filtering by the account list read from AccountFile_S; rows are then kept only
        /// if their account passes the rkaccm01 check.
        /// </summary>
        bool IsAccountRest = false;

        /// <summary>
        /// Enables filtering by the product list read from ProductFile_S; rows are then kept only
        /// if their product passes the rkaccm21 check.
        /// </summary>
        bool IsProductRest = false;

        /// <summary>
        /// Consumer only: when false, a node found in the user file gets the unfiltered query
        /// result.
        /// </summary>
        bool IsConPSelection = false;

        /// <summary>
        /// Company folder holding the encrypted list files and the user file; NodeId selects the
        /// SP_ or CP_ table inside the list files and the consumer's row in the user file.
        /// </summary>
        string Path = "";
        string NodeId = "";

        /// <summary>
        /// Year number spliced into table paths such as yr&lt;Year&gt;\rkaccm01.
        /// </summary>
        string Year = "";
        /// <summary>
        /// Encrypted list files whose SP_&lt;NodeId&gt; (salesman) or CP_&lt;NodeId&gt; (consumer)
        /// table supplies allowed codes in field01.
        /// </summary>
        string ProductFile_S = "AndrProd.Mir";
        string AccountFile_S = "AndrAcct.Mir";

        #endregion

        #region CONSTRUCTOR

        public RKACCM25(string cmpPath, string nodeid, bool IsSalesman, bool IsAccountRestrinction, bool IsProductRestriction, bool IsConProdSection, string year)
        {
            this.Path = cmpPath;
            this.NodeId = nodeid;
            this.IsSman = IsSalesman;
            this.IsAccountRest = IsAccountRestrinction;
            this.IsProductRest = IsProductRestriction;
            this.IsConPSelection = IsConProdSection;
            this.Year = year;
        }

        #endregion

        #region OVERRIDE METHODS

        public DataTable GeneratePacket(DbHandler dbh, MobileDataTable mPacket, string _condition, string OPR, string P_GUID, string APP)
        {
            DataTable Dt = new DataTable();
            string sSql = mPacket._query;
            // The {~~RK~~} marker in the stored query is replaced with the operation code before
            // any filter is appended.
            sSql = sSql.Replace("{~~RK~~}", OPR);

            string sWhr = "";
            if (GlobalClass.IsBlankEmptyNull(mPacket._table.FIELD05) == false)
            {
                sWhr = " Where " + mPacket._table.FIELD05.Trim();
            }

            // FIELD04 is a format template: the condition, with single quotes doubled, is
            // substituted into it and joined to the FIELD05 filter with AND, or starts the WHERE
            // clause when there is no FIELD05 filter.
            if ((GlobalClass.IsBlankEmptyNull(_condition) == false && GlobalClass.IsBlankEmptyNull(mPacket._table.FIELD04) == false)
                && GlobalClass.IsBlankEmptyNull(sWhr) == false)
            {
                sWhr = string.Format(sWhr + " AND " + mPacket._table.FIELD04, _condition.Replace("'", "''"));
            }
            else if (GlobalClass.IsBlankEmptyNull(_condition) == false
                && GlobalClass.IsBlankEmptyNull(mPacket._table.FIELD04) == false)
            {
                sWhr = string.Format(" WHERE " + mPacket._table.FIELD04, _condition.Replace("'", "''"));
            }

            dbh.conManager.GetData(sSql + sWhr, ref Dt);

            // Stays null when no filtering runs, in which case the unfiltered Dt is returned at
            // the end.
            DataTable Dtc = null;

            // SALESMAN

            if (IsSman && (IsAccountRest || IsProductRest))
            {
                // Comma-joined allowed codes; left empty when the list file lacks this node's
                // table, which leaves the IN clause out of the lookup.
                var Accs = "";
                var Prds = "";
                if (IsAccountRest)
                {
                    var ds = GlobalClass.DecryptSourceFile(Path, AccountFile_S);

                    if (ds.Tables.Contains("SP_" + NodeId))
                    {
                        foreach (DataRow r in ds.Tables["SP_" + NodeId].AsEnumerable())
                        {
                            Accs += r["field01"] + ",";
                        }

                        // Drops the trailing comma: 'A1,A2,' becomes 'A1,A2', which is later
                        // expanded to field01 in ('A1','A2').
                        if (Accs.Length > 0) Accs = Accs.Substring(0, Accs.Length - 1);
                    }
                }

                if (IsProductRest)
                {
                    var ds = GlobalClass.DecryptSourceFile(Path, ProductFile_S);

                    if (ds.Tables.Contains("SP_" + NodeId))
                    {
                        foreach (DataRow r in ds.Tables["SP_" + NodeId].AsEnumerable())
                        {
                            Prds += r["field01"] + ",";
                        }

                        if (Prds.Length > 0) Prds = Prds.Substring(0, Prds.Length - 1);
                    }
                }

                // CLONING STRUCTURE ONLY
                Dtc = Dt.Clone();

                DataTable dtBillBy = new DataTable();
                // Loads the rkaccm24 row whose field01 equals the condition; its field21 holds
                // '#'-separated column lists, the first for account checks and the second for
                // product checks, each a comma list of columns.
                dbh.conManager.GetData("Select * from yr" + Year + "\\rkaccm24 where field01 = '" + _condition.Replace("'", "''") + "'", ref dtBillBy);
                var drBillBy = dtBillBy.Select("field01 = '" + _condition.Replace("'", "''") + "'");
                string[] accBill_S = drBillBy.Length > 0 ? drBillBy[0]["field21"].ToString().Split('#') : new string[0];
                string[] proBill_S = drBillBy.Length > 0 ? drBillBy[0]["field22"].ToString().Split('#') : new string[0];

                // The Where clause ignores the row and tests only drBillBy, so the loop is skipped
                // entirely when no rkaccm24 row matched, leaving Dtc empty.
                foreach (DataRow r in Dt.AsEnumerable().Where(x => drBillBy.Length > 0))
                {
                    // field24 must start with two digit characters: the first is the account mode,
                    // the second the product mode. For example, '20' gives abm 2 and pbm 0, so
                    // only the account check runs, and a mode of 0 leaves that check satisfied.
                    char sbm = r["field24"].ToString()[0];
                    var abm = Convert.ToInt16(sbm.ToString());

                    sbm = r["field24"].ToString()[1];
                    var pbm = Convert.ToInt16(sbm.ToString());

                    bool isAccSatisfied = true;

                    if (abm != 0)
                    {
                        var accBill = proBill_S[0];
                        string bill = accBill_S[0];

                        DataTable dtBill = new DataTable();

                        string where = "";
                        string vlt = r["field01"].ToString();

                        // A 16-character code is split into two 8-character parts matched against
                        // the first two listed columns, and a 24-character code into three parts
                        // against the first three. Other lengths above 8 add no column condition,
                        // and a code of 8 or fewer is matched against the column at 1-based
                        // position abm.
                        if (vlt.Trim().Length > 8)
                        {
                            if (vlt.Trim().Length == 16)
                                where += " " + bill.Split(',')[0] + " = '" + vlt.Trim().Substring(0, 8) + "' and " + bill.Split(',')[1] + "= '" + vlt.Trim().Substring(8, 8) + "'";
                            else if (vlt.Trim().Length == 24)
                                where += " " + bill.Split(',')[0] + " = '" + vlt.Trim().Substring(0, 8) + "' and " + bill.Split(',')[1] + "= '" + vlt.Trim().Substring(8, 8) + "' and " + bill.Split(',')[2] + "= '" + vlt.Trim().Substring(16, 8) + "'";
                        }
                        else if (vlt.Trim().Length > 0)
                            where = bill.Split(',')[abm - 1] + " = '" + vlt.Trim().Substring(0, 8) + "'";

                        string whrPrdds = "";
                        if (where.Trim().Length > 0)
                        {
                            where = " (" + where + ")";
                        }
                        // Adds the salesman's allowed accounts as an IN list, joined with 'and'
                        // only when a column condition comes before it.
                        if (Accs.Trim().Length > 0)
                        {
                            whrPrdds = " field01 in ('" + Accs.Replace(",", "','") + "')";

                            if (where.Trim().Length > 0)
                                whrPrdds = " and " + whrPrdds;
                        }
                        // The account check passes when rkaccm01 returns at least one matching
                        // row.
                        dbh.conManager.GetData("Select field01" + "," + bill + " from yr" + Year + "\\rkaccm01 where " + where + " " + whrPrdds, ref dtBill);

                        if (dtBill.Rows.Count < 1)
                            isAccSatisfied = false;
                    }

                    bool isPrdSatisfied = true;

                    // The product check mirrors the account check against rkaccm21 with the second
                    // column list. Only the 16-character split exists here, and a short code is
                    // compared whole rather than cut to 8 characters.
                    if (pbm != 0)
                    {
                        var prdBill = proBill_S[1];
                        string bill = accBill_S[1];

                        DataTable dtBill = new DataTable();
                        string where = "";
                        string vlt = r["field02"].ToString();

                        if (vlt.Trim().Length > 8)
                        {
                            if (vlt.Trim().Length == 16)
                                where += " " + bill.Split(',')[0] + " = '" + vlt.Trim().Substring(0, 8) + "' and " + bill.Split(',')[1] + "= '" + vlt.Trim().Substring(8, 8) + "'";
                        }
                        else if (vlt.Trim().Length > 0)
                            where = bill.Split(',')[pbm - 1] + " = '" + vlt.Trim() + "'";

                        string whrPrdss = "";
                        if (where.Trim().Length > 0)
                        {
                            where = " (" + where + ")";
                        }

                        if (Prds.Length > 0)
                        {
                            whrPrdss = " field01 in ('" + Prds.Replace(",", "','") + "')";

                            if (where.Trim().Length > 0)
                                whrPrdss = " and " + whrPrdss;
                        }
                        
                        dbh.conManager.GetData("Select field01" + "," + bill + " from yr" + Year + "\\rkaccm21 where " + where + " " + whrPrdss, ref dtBill);

                        if (dtBill.Rows.Count < 1)
                            isPrdSatisfied = false;
                    }

                    // A failed check removes the row only when its restriction flag is on; with
                    // IsAccountRest off, a non-zero account mode still queries rkaccm01 but the
                    // result is ignored.
                    if (isAccSatisfied || !IsAccountRest)
                    {
                        if (isPrdSatisfied || !IsProductRest)
                        {
                            Dtc.ImportRow(r);
                        }
                    }
                }
            }
            else if (!IsSman)
            {
                // Consumer path: the node needs a row in ConsumerUser.mir whose Field09 equals
                // NodeId, and its Field06 is the consumer's account. Without one, an empty copy of
                // the query's structure is returned at once, skipping the delete-marker step
                // below.
                DataTable Dt1 = GlobalClass.ReadUserFile(Path, "ConsumerUser.mir");
                string Accd = "";

                if (Dt1 != null && Dt1.Rows.Count > 0)
                {
                    if (Dt1.Select("Field09 = '" + NodeId + "'").Length > 0)
                    {
                        Dt1.DefaultView.RowFilter = " Field09 ='" + NodeId + "'";
                        Dt1 = Dt1.DefaultView.ToTable();
                        Accd = Dt1.Rows[0]["Field06"].ToString();
                    }
                    else
                        return Dt.Clone();
                }
                else
                    return Dt.Clone();

                var Prds = "";
                if (IsConPSelection)
                {
                    var ds = GlobalClass.DecryptSourceFile(Path, ProductFile_S);

                    // Allowed products for a consumer come from the CP_<NodeId> table.
                    if (ds.Tables.Contains("CP_" + NodeId))
                    {
                        foreach (DataRow r in ds.Tables["CP_" + NodeId].AsEnumerable())
                        {
                            Prds += r["field01"] + ",";
                        }

                        if (Prds.Length > 0) Prds = Prds.Substring(0, Prds.Length - 1);
                    }

                    // CLONING STRUCTURE ONLY
                    Dtc = Dt.Clone();

                    DataTable dtBillBy = new DataTable();

                    dbh.conManager.GetData("Select * from yr" + Year + "\\rkaccm24 where field01 = '" + _condition.Replace("'", "''") + "'", ref dtBillBy);

                    var drBillBy = dtBillBy.Select("field01 = '" + _condition.Replace("'", "''") + "'");

                    string[] accBill_S = drBillBy.Length > 0 ? drBillBy[0]["field21"].ToString().Split('#') : new string[0];

                    string[] proBill_S = drBillBy.Length > 0 ? drBillBy[0]["field22"].ToString().Split('#') : new string[0];

                    foreach (DataRow r in Dt.AsEnumerable().Where(x => drBillBy.Length > 0))
                    {
                        char sbm = r["field24"].ToString()[0];
                        var abm = Convert.ToInt16(sbm.ToString());
                        sbm = r["field24"].ToString()[1];
                        var pbm = Convert.ToInt16(sbm.ToString());

                        bool isAccSatisfied = true;

                        if (abm != 0)
                        {
                            var accBill = proBill_S[0];
                            string bill = accBill_S[0];
                            DataTable dtBill = new DataTable();

                            string where = "";
                            string vlt = r["field01"].ToString();
                            if (vlt.Trim().Length > 8)
                            {
                                if (vlt.Trim().Length == 16)
                                    where += " " + bill.Split(',')[0] + " = '" + vlt.Trim().Substring(0, 8) + "' and " + bill.Split(',')[1] + "= '" + vlt.Trim().Substring(8, 8) + "'";
                                else if (vlt.Trim().Length == 24)
                                    where += " " + bill.Split(',')[0] + " = '" + vlt.Trim().Substring(0, 8) + "' and " + bill.Split(',')[1] + "= '" + vlt.Trim().Substring(8, 8) + "' and " + bill.Split(',')[2] + "= '" + vlt.Trim().Substring(16, 8) + "'";
                            }
                            else if (vlt.Trim().Length > 0)
                                where = bill.Split(',')[abm - 1] + " = '" + vlt.Trim().Substring(0, 8) + "'";


                            // The column condition is appended after a fixed test on field01 =
                            // Accd, so the lookup succeeds only for the consumer's own account
                            // with matching column values.
                            if (where.Trim().Length > 0)
                                where = " and (" + where + ")";

                            var whrAcc = "";

                            whrAcc = "field01 = '" + Accd + "' ";

                            dbh.conManager.GetData("Select field01" + "," + bill + " from yr" + Year + "\\rkaccm01 where " + whrAcc + where, ref dtBill);

                            if (dtBill.Rows.Count < 1)
                                isAccSatisfied = false;
                        }

                        bool isPrdSatisfied = true;

                        // The product check matches the salesman path's version.
                        if (pbm != 0)
                        {
                            var prdBill = proBill_S[1];
                            string bill = accBill_S[1];
                            DataTable dtBill = new DataTable();
                            string where = "";
                            string vlt = r["field02"].ToString();
                            if (vlt.Trim().Length > 8)
                            {
                                if (vlt.Trim().Length == 16)
                                    where += " " + bill.Split(',')[0] + " = '" + vlt.Trim().Substring(0, 8) + "' and " + bill.Split(',')[1] + "= '" + vlt.Trim().Substring(8, 8) + "'";
                            }
                            else if (vlt.Trim().Length > 0)
                                where = bill.Split(',')[pbm - 1] + " = '" + vlt.Trim() + "'";

                            string whrPrd = "";
                            if (where.Trim().Length > 0)
                            {
                                where = " (" + where + ")";
                            }
                            if (Prds.Length > 0)
                            {
                                whrPrd = " field01 in ('" + Prds.Replace(",", "','") + "')";

                                if (where.Trim().Length > 0)
                                    whrPrd = " and " + whrPrd;
                            }
                            dbh.conManager.GetData("Select field01" + "," + bill + " from yr" + Year + "\\rkaccm21 where " + where + " " + whrPrd, ref dtBill);

                            if (dtBill.Rows.Count < 1)
                                isPrdSatisfied = false;
                        }
                        
                        // Unlike the salesman path, both checks must pass whatever the restriction
                        // flags are.
                        if (isAccSatisfied)
                        {
                            if (isPrdSatisfied && IsConPSelection)
                            {
                                Dtc.ImportRow(r);
                            }
                        }
                    }
                }
            }

            // The emptiness test uses the unfiltered Dt. A delete, or a query with no rows,
            // returns one row with the condition in FIELD31 and OPR 'D', while a filtered Dtc that
            // ended up empty is returned as it is.
            if (OPR == "D" || Dt.Rows.Count == 0)
            {
                Dt = Dt.Clone();
                DataRow r1 = Dt.NewRow();
                r1["FIELD31"] = _condition;
                r1["OPR"] = "D";
                Dt.Rows.Add(r1);
                return Dt;
            }
            // Dtc is set only on the salesman restriction path and the consumer product path.
            if (Dtc != null)

                return Dtc;

            return Dt;
        }

        #endregion
    }
}
