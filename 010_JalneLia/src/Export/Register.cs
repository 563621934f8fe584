/*
 * Builds a register table with one row per sale, purchase or return voucher, to be sent as a data
 * packet. A single query returns every taxable line joined to its tax-code record. Those lines are
 * collapsed into voucher rows, and cash-type vouchers get party name, city and GST number from
 * follow-up queries. A pass over the distinct tax codes then adds one assessable-amount column per
 * code plus its tax columns. A second pass adds up each voucher's lines into those columns with
 * signs. A delete operation replaces the rows with a single key row, and a final label row taken
 * from SaleHeader is always appended.
 */
using JalneLia.Class;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace JalneLia.Export
{
    class Register : MPacket
    {
        SyncConfig sConfig;
        public Register(SyncConfig _sConfig)
        {
            sConfig = _sConfig;
            // Path is CompanyPath\YR<CurrentYear>\ANDRPSREGISTER.xml, so it is fixed by the
            // SyncConfig passed in at construction.
            ANDRPSREGISTER_Path = Path.Combine(sConfig.CompanyPath, "YR" + sConfig.CurrentYear, "ANDRPSREGISTER.xml");
        }
        public string ANDRPSREGISTER_Path { get; private set; }
        public DataTable GeneratePacket(DbHandler dbh, MobileDataTable mPacket, string _condition, string Operation, string P_GUID, string APP)
        {
            DataTable dtPacket = new DataTable();
            // {0} is the year folder, {1} is an optional voucher filter with quotes doubled, and
            // {2} is written into every row as the OPR literal. VDate joins DTOC characters 7–10,
            // 1–2 and 4–5 with hyphens, so an MM/DD/YYYY string becomes YYYY-MM-DD. Lines with
            // T52F03 of 5 or 7 are left out, and so are vouchers whose Field75 is not '0'.
            string sql = string.Format(@"SELECT T41.FIeld01, T41.FIeld98, T41.FIELD04, T41.FIELD14 AS IsAudited, T41.FIELD06 As BillAmt, 
                                    SUBSTR(DTOC(T41.FIELD02),7,4)+'-'+ SUBSTR(DTOC(T41.FIELD02),1,2) +'-'+ SUBSTR(DTOC(T41.FIELD02),4,2) As VDate, 
                                    T41.Field12 As SalBillNo, T41.Field10 As PurBillNo, T41.FIELD16 AS CDType, 
                                    '' AS PartyName,  '' AS CITYName, '' As GSTNo, 
                                    T41.FIELD31 As CashParty,                                     
                                    M13.M13F01, M13.M13f02 as GSTSlab, M13.M13F03, M13.M13f04 as SGSTPER, M13.M13f05 AS CGSTPer, M13.M13f06 AS IGSTPER,
                                      M13.M13f08 AS CESSCGSTPER, M13.M13f10 AS CESSSlab,                                    
                                    T52.T52F30, T52.T52F13 as AssessableAMT, T52.T52F15 As SGSTAMT, T52.T52F17 AS CGSTAmt, 
                                    T52.T52F19 AS IGSTAmt, T52.T52F39 AS CessAmt, '{2}' AS OPR, '' As CashRecordType,T52.T52F22
                            FROM {0}\\rkacct41 T41
                                INNER JOIN {0}\\rkacct52 T52 ON T52.T52F01 = T41.FIELD01 AND T52.T52F03 not in ('5','7') 
                                INNER JOIN {0}\\RKACCM13 M13 ON M13.M13F01 = T52.T52F10 
                            Where (T41.Field75 = '0') And  T41.FIeld98 in ('SS','SR','PP','PR') {1}
                            ORDER BY T41.field02,  T41.FIeld98 ASC, T41.T41F83 ASC", "YR" + this.sConfig.CurrentYear, _condition == "" ? "" : " AND T41.FIELD01='" + _condition.Replace("'", "''") + "'", Operation);
            DataTable dt = new DataTable();
            // dt holds one row per tax line. It is kept and filtered again later per voucher, so
            // it must not be narrowed here.
            dbh.conManager.GetData(sql, ref dt);

            string index = "";
            string CgstKey = "";
            string SgstKey = "";
            string IgstKey = "";
            string Cess_Key = "";
            double AmtVal = 0;
            double AssessableAmt = 0;
            double CgstVal = 0;
            double SgstVal = 0;
            double IgstVal = 0;
            double CessVal = 0;
            bool isGSTRow = false;
            bool Is_Cess_Row = false;
            int Casting = 0;
            string Invoice = "";

            // Every column listed comes from T41 or a constant, so the lines of one voucher
            // collapse into one distinct row here. Any per-line column added to this list would
            // split vouchers into several rows.
            dtPacket = dt.DefaultView.ToTable(true, "FIeld01", "FIeld98", "FIELD04", "IsAudited", "VDate", "CDType", "PartyName", "CITYName", "GSTNo", "BillAmt", "CashParty", "OPR", "CashRecordType");

            // Totals only the lines whose tax code is not marked N; see the accumulation below.
            dtPacket.Columns.Add("Assessable Amount", typeof(double));
            dtPacket.Columns.Add("BillNo");

            // Each dictionary maps a dtPacket column name to the label shown in the header row.
            // Only SaleHeader is written into that row.
            Dictionary<string, string> SaleHeader = new Dictionary<string, string>();
            Dictionary<string, string> PurHeader = new Dictionary<string, string>();
            Dictionary<string, string> OtherHeader = new Dictionary<string, string>();

            // DataTable column lookup falls back to a case-insensitive match, so these lower-case
            // keys reach FIeld01, CDType and FIeld98.
            SaleHeader.Add("field01", "DISPLAYNAME");
            SaleHeader.Add("cdtype", "N");
            SaleHeader.Add("field98", "NN");

            DataTable dt08 = new DataTable();

            // Only vouchers of CDType C get party details. All other rows keep the empty strings
            // selected by the query.
            foreach (DataRow drPacket in dtPacket.Select("CDType='C'"))
            {
                drPacket["PartyName"] = "";
                drPacket["CITYName"] = "";
                drPacket["GSTNo"] = "";


                dt08 = new DataTable();
                // A non-blank CashParty is taken as the party's account key. If that account is
                // found, it also replaces FIELD04, so the voucher shows the cash party and not its
                // own account.
                if (Convert.ToString(drPacket["CashParty"]).Trim() != "")
                {
                    // CashParty goes into the query text as it is, with no quote doubling. The
                    // LEFT JOIN still returns the party when it has no RKACCM02 city record.
                    dbh.conManager.GetData(string.Format(@"SELECT M01.FIELD02 AS PartyName,  M02.FIELD05 AS CITYName, M01.M01F05 As GSTNo 
                            FROM {0}\\RKACCM01 M01 
                                LEFT JOIN {0}\\RKACCM02 M02 ON M02.FIELD01 = M01.FIELD01
                            WHERE M01.FIELD01 = '{1}'", "YR" + this.sConfig.CurrentYear, Convert.ToString(drPacket["CashParty"])), ref dt08);
                    if (dt08.Rows.Count > 0)
                    {
                        drPacket["FIELD04"] = Convert.ToString(drPacket["CashParty"]);
                        drPacket["PartyName"] = dt08.Rows[0]["PartyName"].ToString();
                        drPacket["CITYName"] = dt08.Rows[0]["CITYName"].ToString();
                        drPacket["GSTNo"] = dt08.Rows[0]["GSTNo"].ToString();
                    }
                }
                else
                {
                    // Without a cash party, the voucher's own rkacct08 record is read by voucher
                    // id.
                    dbh.conManager.GetData(string.Format("SELECT * FROM {0}\\\\rkacct08 Where FIELD01 = '{1}' ", "YR" + this.sConfig.CurrentYear, Convert.ToString(drPacket["Field01"])), ref dt08);

                    if (dt08.Rows.Count > 0)
                    {
                        // The column check comes first because exui0010 may be missing from the
                        // returned schema. Reading a missing column would throw.
                        if (dt08.Columns.Contains("exui0010") && dt08.Rows[0]["exui0010"].ToString().Trim() != "")
                        {
                            // The same dt08 receives the RKACCM02 lookup by the exui0010 key. The
                            // values read next therefore come from that table and not from
                            // rkacct08.
                            dbh.conManager.GetData(string.Format("SELECT * FROM {0}\\\\rkaccM02 WHere FIELD01 = '{1}' ", "YR" + this.sConfig.CurrentYear, dt08.Rows[0]["exui0010"].ToString()), ref dt08);
                            if (dt08.Rows.Count > 0)
                            {
                                drPacket["PartyName"] = dt08.Rows[0]["Field61"].ToString();
                                drPacket["CITYName"] = dt08.Rows[0]["field05"].ToString();
                                drPacket["GSTNo"] = dt08.Rows[0]["m02f71"].ToString();
                            }
                        }
                        else
                        {
                            // With no linked key, name, city and GST number come straight from the
                            // rkacct08 record.
                            drPacket["PartyName"] = dt08.Rows[0]["Field02"].ToString();
                            drPacket["CITYName"] = dt08.Rows[0]["Field05"].ToString();
                            drPacket["GSTNo"] = dt08.Rows[0]["t08f13"].ToString();
                        }
                    }
                }
            }

            dt08.Dispose();

            DataTable dtGstPer;
            // One row for each distinct pair of tax code and voucher type, together with its
            // rates. A code used by both sales and purchases appears more than once.
            dtGstPer = dt.DefaultView.ToTable(true, "M13F01", "M13F03", "CESSSlab", "GSTSlab", "SGSTPER", "CGSTPer", "IGSTPER", "CESSCGSTPER", "Field98");

            // Sorting by code makes the new columns appear grouped in code order.
            dtGstPer.DefaultView.Sort = "M13F01 ASC";
            dtGstPer = dtGstPer.DefaultView.ToTable();

            foreach (DataRow drGst in dtGstPer.Rows)
            {
                index = "";
                CgstKey = "";
                SgstKey = "";
                IgstKey = "";
                Cess_Key = "";

                // Column names use the form "<label>~$~<code>", so two codes with the same rate
                // still get separate columns.
                index = "Assessable Amount~$~" + Convert.ToString(drGst["M13F01"]);
                if (SaleHeader.ContainsKey(index))
                {
                    // Each pair of spaces is replaced once. For example, a slab of "GST  18%"
                    // gives the label "GST 18% Assessable Amount".
                    SaleHeader[index] = Convert.ToString(drGst["GSTSlab"]).Replace("  ", " ").Trim() + " Assessable Amount";
                }
                else
                {
                    SaleHeader.Add(index, Convert.ToString(drGst["GSTSlab"]).Replace("  ", " ").Trim() + " Assessable Amount");
                }

                if ((drGst["Field98"].ToString().Trim() == "SS" || drGst["Field98"].ToString().Trim() == "SR"))
                {
                    if (PurHeader.ContainsKey(index))
                    {
                        PurHeader[index] = Convert.ToString(drGst["GSTSlab"]).Replace("  ", " ").Trim() + " Assessable Amount";
                    }
                    else
                    {
                        PurHeader.Add(index, Convert.ToString(drGst["GSTSlab"]).Replace("  ", " ").Trim() + " Assessable Amount");
                    }
                }
                else
                {
                    if (OtherHeader.ContainsKey(index))
                    {
                        OtherHeader[index] = Convert.ToString(drGst["GSTSlab"]).Replace("  ", " ").Trim() + " Assessable Amount";
                    }
                    else
                    {
                        OtherHeader.Add(index, Convert.ToString(drGst["GSTSlab"]).Replace("  ", " ").Trim() + " Assessable Amount");
                    }
                }

                // Codes whose M13F03 is N get an assessable column only and no tax columns.
                isGSTRow = Convert.ToString(drGst["M13F03"]).Trim() != "N";
                // Cess columns appear only when CESSSlab is an integer above 1. A non-numeric slab
                // makes Convert.ToInt32 throw.
                Is_Cess_Row = !string.IsNullOrEmpty(drGst["CESSSlab"].ToString().Trim()) && Convert.ToInt32(drGst["CESSSlab"].ToString()) > 1;
                if (isGSTRow)
                {
                    // The rate is formatted with two decimals. For example, a CGSTPer of 9 on code
                    // G1 gives "Central Tax 9.00%~$~G1".
                    CgstKey = "Central Tax " + Convert.ToDecimal(drGst["CGSTPer"]).ToString("0.00") + "%~$~" + Convert.ToString(drGst["M13F01"]);

                    SgstKey = "State/UT Tax " + Convert.ToDecimal(drGst["SGSTPER"]).ToString("0.00") + "%~$~" + Convert.ToString(drGst["M13F01"]);

                    IgstKey = "Integrated Tax " + Convert.ToDecimal(drGst["IGSTPER"]).ToString("0.00") + "%~$~" + Convert.ToString(drGst["M13F01"]);
                    if (Is_Cess_Row)
                    {
                        Cess_Key = "CESS " + Convert.ToDecimal(drGst["CESSCGSTPER"]).ToString("0.00") + "%~$~" + Convert.ToString(drGst["M13F01"]);
                    }
                }

                // Columns are created the first time a code is seen. A later row for the same code
                // with another voucher type reuses them.
                if (!dtPacket.Columns.Contains(index))
                {
                    dtPacket.Columns.Add(index, typeof(string));
                    // The default is set after the column is added. Rows that already exist
                    // therefore hold DBNull in the new cell, which the accumulation later reads as
                    // 0.
                    dtPacket.Columns[index].DefaultValue = 0;
                    if (isGSTRow)
                    {
                        dtPacket.Columns.Add(CgstKey, typeof(double));
                        dtPacket.Columns[CgstKey].DefaultValue = 0;
                        dtPacket.Columns.Add(SgstKey, typeof(double));
                        dtPacket.Columns[SgstKey].DefaultValue = 0;
                        dtPacket.Columns.Add(IgstKey, typeof(double));
                        dtPacket.Columns[IgstKey].DefaultValue = 0;
                        if (Is_Cess_Row)
                        {
                            if (!dtPacket.Columns.Contains(Cess_Key))
                            {
                                dtPacket.Columns.Add(Cess_Key, typeof(double));
                                dtPacket.Columns[Cess_Key].DefaultValue = 0;
                            }
                        }

                    }
                }
                else
                {
                    if (isGSTRow)
                    {
                        if (Is_Cess_Row)
                        {
                            dtPacket.Columns.Contains(Cess_Key);
                        }
                    }
                }
            }
            dtGstPer.Dispose();

            foreach (DataRow drRegister in dtPacket.Rows)
            {
                Invoice = "";
                // Picks out this voucher's lines from dt. Every voucher row came from dt, so
                // Rows[0] below always exists.
                dt.DefaultView.RowFilter = "FIeld01 ='" + Convert.ToString(drRegister["FIeld01"]) + "'";
                DataTable dtGstTotal = dt.DefaultView.ToTable();
                string Field98 = Convert.ToString(dtGstTotal.Rows[0]["FIeld98"]);
                // The voucher-level sign makes returns negative. Because the query keeps only
                // these four types, Casting is always set here.
                switch (Field98)
                {
                    case "SS":
                        Invoice = Convert.ToString(dtGstTotal.Rows[0]["SalBillNo"]);
                        Casting = 1;
                        break;
                    case "PP":
                        Invoice = Convert.ToString(dtGstTotal.Rows[0]["PurBillNo"]);
                        Casting = 1;
                        break;
                    case "SR":
                        Invoice = Convert.ToString(dtGstTotal.Rows[0]["SalBillNo"]);
                        Casting = -1;
                        break;
                    case "PR":
                        Invoice = Convert.ToString(dtGstTotal.Rows[0]["PurBillNo"]);
                        Casting = -1;
                        break;
                }
                drRegister["BillNo"] = Invoice;
                // For example, a bill of 1180 on an SR voucher is stored as -1180.
                drRegister["BillAmt"] = Convert.ToDouble(drRegister["BillAmt"]) * Casting;

                foreach (DataRow dr1 in dtGstTotal.Rows)
                {
                    Field98 = Convert.ToString(dr1["FIeld98"]);
                    // The per-line sign depends on the type and on T52F22. SS counts D lines as
                    // +1, PP counts C lines as +1, SR counts C lines as -1 and PR counts D lines
                    // as -1. Every other line gets the opposite sign.
                    switch (Field98)
                    {
                        case "SS":
                            Invoice = Convert.ToString(dr1["SalBillNo"]);
                            if (Convert.ToString(dr1["T52F22"]) == "D")
                            {
                                Casting = 1;
                            }
                            else
                            {
                                Casting = -1;
                            }
                            break;
                        case "PP":
                            Invoice = Convert.ToString(dr1["PurBillNo"]);
                            if (Convert.ToString(dr1["T52F22"]) == "C")
                            {
                                Casting = 1;
                            }
                            else
                            {
                                Casting = -1;
                            }
                            break;
                        case "SR":
                            Invoice = Convert.ToString(dr1["SalBillNo"]);
                            if (Convert.ToString(dr1["T52F22"]) == "C")
                            {
                                Casting = -1;
                            }
                            else
                            {
                                Casting = 1;
                            }
                            break;
                        case "PR":
                            Invoice = Convert.ToString(dr1["PurBillNo"]);
                            if (Convert.ToString(dr1["T52F22"]) == "D")
                            {
                                Casting = -1;
                            }
                            else
                            {
                                Casting = 1;
                            }
                            break;
                    }

                    index = "";
                    CgstKey = "";
                    SgstKey = "";
                    IgstKey = "";
                    Cess_Key = "";

                    AmtVal = 0;
                    AssessableAmt = 0;
                    CgstVal = 0;
                    SgstVal = 0;
                    IgstVal = 0;
                    CessVal = 0;

                    isGSTRow = Convert.ToString(dr1["M13F03"]).Trim() != "N";
                    Is_Cess_Row = !string.IsNullOrEmpty(dr1["CESSSlab"].ToString().Trim()) && Convert.ToInt32(dr1["CESSSlab"].ToString()) > 1;
                    index = "Assessable Amount~$~" + Convert.ToString(dr1["M13F01"]);
                    if (isGSTRow)
                    {
                        CgstKey = "Central Tax " + Convert.ToDecimal(dr1["CGSTPer"]).ToString("0.00") + "%~$~" + Convert.ToString(dr1["M13F01"]);

                        SgstKey = "State/UT Tax " + Convert.ToDecimal(dr1["SGSTPER"]).ToString("0.00") + "%~$~" + Convert.ToString(dr1["M13F01"]);

                        IgstKey = "Integrated Tax " + Convert.ToDecimal(dr1["IGSTPER"]).ToString("0.00") + "%~$~" + Convert.ToString(dr1["M13F01"]);
                        if (Is_Cess_Row)
                        {
                            Cess_Key = "CESS " + Convert.ToDecimal(dr1["CESSCGSTPER"]).ToString("0.00") + "%~$~" + Convert.ToString(dr1["M13F01"]);
                        }
                    }
                    // Each line adds to the running totals already stored in the row. An empty or
                    // DBNull cell fails TryParse, so the total starts from 0.
                    double.TryParse(Convert.ToString(drRegister["Assessable Amount"]), out AmtVal);
                    double.TryParse(Convert.ToString(drRegister[index]), out AssessableAmt);
                    if (isGSTRow)
                    {
                        double.TryParse(Convert.ToString(drRegister[CgstKey]), out CgstVal);
                        double.TryParse(Convert.ToString(drRegister[SgstKey]), out SgstVal);
                        double.TryParse(Convert.ToString(drRegister[IgstKey]), out IgstVal);
                        if (Is_Cess_Row)
                        {
                            double.TryParse(Convert.ToString(drRegister[Cess_Key]), out CessVal);
                        }
                    }

                    // Lines whose code is N add nothing to the overall total. They still count in
                    // their own code column on the next line.
                    AmtVal += Convert.ToDouble(Convert.ToString(dr1["AssessableAMT"])) * (Convert.ToString(dr1["M13F03"]) == "N" ? 0 : Casting);
                    // For example, two SS lines of code G1, a D line of 1000 and a C line of 200,
                    // leave 800 in G1's assessable column.
                    AssessableAmt += Convert.ToDouble(Convert.ToString(dr1["AssessableAMT"])) * Casting;

                    if (isGSTRow)
                    {
                        CgstVal += Convert.ToDouble(Convert.ToString(dr1["CGSTAmt"])) * Casting;
                        SgstVal += Convert.ToDouble(Convert.ToString(dr1["SGSTAMT"])) * Casting;
                        IgstVal += Convert.ToDouble(Convert.ToString(dr1["IGSTAmt"])) * Casting;
                        if (Is_Cess_Row)
                        {
                            CessVal += Convert.ToDouble(Convert.ToString(dr1["CessAmt"])) * Casting;
                        }
                    }

                    drRegister["Assessable Amount"] = AmtVal;
                    drRegister[index] = AssessableAmt;
                    if (isGSTRow)
                    {
                        drRegister[CgstKey] = CgstVal;
                        drRegister[SgstKey] = SgstVal;
                        drRegister[IgstKey] = IgstVal;
                        if (Is_Cess_Row)
                        {
                            drRegister[Cess_Key] = CessVal;
                        }
                    }
                }
            }

            // On a delete, the computed rows are dropped but every column is kept. The single row
            // carries the voucher key and the operation.
            if (Operation == "D")
            {
                dtPacket.Clear();
                DataRow drDel = dtPacket.NewRow();
                drDel["FIeld01"] = _condition;
                drDel["OPR"] = Operation;
                dtPacket.Rows.Add(drDel);
            }

            // The label row is added after the data rows, and also on delete. It holds SaleHeader
            // labels and DBNull everywhere else.
            DataRow drHeader = dtPacket.NewRow();
            foreach (KeyValuePair<string, string> HeaderVal in SaleHeader)
            {
                drHeader[HeaderVal.Key] = HeaderVal.Value;
            }
            dtPacket.Rows.Add(drHeader);

            // CashParty was needed only for the party lookup, so it is removed from the returned
            // packet.
            dtPacket.Columns.Remove("CashParty");

            return dtPacket;
        }
    }
}
