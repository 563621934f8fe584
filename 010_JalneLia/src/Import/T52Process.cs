/*
 * Builds the GST summary rows for RKACCT52 from a voucher held in VouBase. It makes one header row
 * from the single T41 row, then one row per T02 line; each line row starts as a copy of the header
 * row and has its line fields overwritten. The constructor sorts the GST expense table by FIELD03
 * and loads the empty RKACCT52 schema. Save builds and appends the rows, Delete removes those
 * stored for the voucher code, and Reset empties T52 so the instance can be reused.
 */
using System;
using System.Data;

namespace JalneLia.Import
{
    public class T52Process
    {
        DbHandler dbh;
        VouBase vBase;
        public DataTable T52;
        DataTable GstExpense;
        public T52Process(DbHandler _dbh, VouBase _vBase, DataTable _GstExpense)
        {
            //--Added in 9.7.2
            if (_GstExpense != null)
            {
                // Setting Sort on DefaultView also changes the view on the passed table. The
                // sorted copy puts type 1 and 2 rows before type 3 rows, which the T52F18 fallback
                // in GetT02Record relies on.
                _GstExpense.DefaultView.Sort = "FIELD03 ASC";
                GstExpense = _GstExpense.DefaultView.ToTable();
            }

            dbh = _dbh;
            vBase = _vBase;

            // WHERE 1=2 returns no rows, so T52 starts with the RKACCT52 columns only.
            dbh.conManager.GetData("SELECT * FROM YR" + _vBase.YearNo + "\\RKACCT52 WHERE 1=2", ref T52);            
        }
        public void Save()
        {
            // T52 is not cleared here, so without Reset between vouchers the earlier rows remain
            // in it.
            FillT52();
            dbh.FillDBF(T52, "'YR" + vBase.YearNo + "\\RKACCT52'");
        }
        public void Delete()
        {
            // Removes every RKACCT52 row whose T52F01 equals the voucher code; both header rows
            // and line rows carry that code.
            dbh.conManager.ExecuteNonQuery(CommandType.Text, "DELETE FROM ('YR" + vBase.YearNo + "\\RKACCT52') WHERE T52F01 = '" + vBase.VouCode + "' ");
        }
        public void Reset()
        {
            if (T52 != null)
            {
                T52.Rows.Clear();
                T52.AcceptChanges();
            }
        }
        private void FillT52()
        {
            // Nothing is built unless T41 holds exactly one row.
            if (vBase.T41.Rows.Count == 1)
            {
                DataRow drT41 = GetT41Record(vBase.T41.Rows[0]);

                T52.Rows.Add(drT41);

                if (vBase.objT02.T02.Rows.Count > 0)
                {
                    foreach (DataRow dr in vBase.objT02.T02.Rows)
                    {
                        DataRow RowT52 = T52.NewRow();
                        // Each line row starts from the header row's values, copied column by
                        // column by position, and GetT02Record then overwrites the line fields.
                        CopyRowData(drT41, RowT52);
                        GetT02Record(dr, RowT52);
                        T52.Rows.Add(RowT52);
                    }
                }                 
            }
        }
        private DataRow GetT41Record(DataRow t41)
        {
            DataRow dt = T52.NewRow();
            dt["T52F01"] = t41["FIELD01"];
            dt["T52F02"] = t41["FIELD02"];
            // T52F03 is 1 on the header row and 2 on line rows; T52F04 is N on the header row and
            // T on line rows.
            dt["T52F03"] = "1";
            dt["T52F04"] = "N";
            DataTable accRow = GetM01(Convert.ToString(t41["FIELD04"]));
            //Added in 9.7.2 
            string voucherCode=Convert.ToString(t41["FIELD98"]);
            // T52F05 follows the voucher type. WA, SS and SR give T; WB, PP, PR and A5 give C. N1,
            // N3, N6 and N7 give T when FIELD80 is SS or SR, else C. Any other type leaves it
            // empty.
            switch (voucherCode)
            {
                case "WA":
                case "SS":
                case "SR":
                    dt["T52F05"] = "T";
                    break;
                case "WB":
                case "PP":
                case "PR":
                    dt["T52F05"] = "C";                  
                    break;
                case "A5":
                        dt["T52F05"] = "C";                 
                    break;
                case "N6":
                case "N7":
                case "N1":
                case "N3":
                    dt["T52F05"] = Convert.ToString(t41["FIELD80"]) == "SS" || Convert.ToString(t41["FIELD80"]) == "SR" ? "T" : "C";
                    break;
                default:
                    dt["T52F05"] = "";
                    break;
            }

           

            // Optional fields are copied from T41 only when T41 has that column. Otherwise they
            // stay DBNull, which Convert.ToString later turns into an empty string.
            if (vBase.T41.Columns.Contains("T52F06"))
            {
                dt["T52F06"] = t41["T52F06"];
            }
            voucherCode = Convert.ToString(t41["FIELD98"]);
            // For A1, A2 and A3, T52F11 is empty. For other types it comes from the account's
            // FIELD51 through GlobalClass._gstState. It is empty when the account is missing, and
            // left unset when FIELD51 has no mapping.
            if (voucherCode == "A3" || voucherCode == "A2" || voucherCode == "A1")
            {
                dt["T52F11"] = "";
            }
            else
            {
                if (accRow == null)
                {
                    dt["T52F11"] = "";
                }
                else
                {
                    if (GlobalClass._gstState.ContainsKey(Convert.ToString(accRow.Rows[0]["FIELD51"])))
                    {
                        dt["T52F11"] = GlobalClass._gstState[Convert.ToString(accRow.Rows[0]["FIELD51"])];
                    }
                }
            }
            
            dt["T52F12"] = "U";

            if (vBase.T41.Columns.Contains("T52F13"))
            {
                dt["T52F13"] = t41["T52F13"];
            }

            // Type 4 expense rows overwrite this default of 0.
            dt["T52F39"] = 0; //Added in 9.7.2
            //--Added in 9.7.2
            if (GstExpense != null)
            {
                // Each expense row copies the header amount from the ED column named by its
                // FIELD54 into the field for its FIELD03 type. Type 2 goes to T52F15, 1 to T52F17,
                // 3 to T52F19, and 4 to both T52F39 and T52F42. A later row of the same type
                // overwrites an earlier one, and T41 must have every ED column read here.
                foreach (DataRow dr in GstExpense.Rows)
                {
                    string ColCode = dr["FIELD54"].ToString();
                    if (dr["FIELD03"].ToString() == "2")
                    {
                        dt["T52F15"] = t41["ED" + ColCode];
                    }
                    else if (dr["FIELD03"].ToString() == "1")
                    {
                        dt["T52F17"] = t41["ED" + ColCode];
                    }
                    else if (dr["FIELD03"].ToString() == "3")
                    {
                        dt["T52F19"] = t41["ED" + ColCode];
                    }
                    else if (dr["FIELD03"].ToString() == "4") //In 9.7
                    {
                        dt["T52F37"] = t41["T52F37"];
                        dt["T52F41"] = t41["T52F41"];
                        dt["T52F39"] = t41["ED" + ColCode];
                        dt["T52F42"] = t41["ED" + ColCode];
                    }
                }
            }
            //-End------------------------
            if (vBase.T41.Columns.Contains("T52F20"))
            {
                dt["T52F20"] = t41["T52F20"];
            }

            dt["T52F98"] = t41["FIELD98"];

            voucherCode = Convert.ToString(t41["FIELD13"]);
            // T52F22 is C only when FIELD13 is U or 5 and the voucher type or FIELD80 is PR; every
            // other case gives D.
            if (voucherCode == "U" || voucherCode == "5")
            {
                if (Convert.ToString(t41["FIELD98"]) == "PR" || Convert.ToString(t41["FIELD80"]) == "PR") //For MR2000
                {
                    dt["T52F22"] = "C";
                }
                else
                {
                    dt["T52F22"] = "D";
                }
            }
            else
            {
                dt["T52F22"] = "D";
            }

            dt["T52F23"] = t41["FIELD21"].ToString();
            dt["T52F24"] = "N";
            // Sums the three amount fields, counting DBNull as 0; for example, 9 and 9 with T52F19
            // unset give 18.
            dt["T52F25"] = Convert.ToDecimal(dt["T52F15"] == DBNull.Value ? 0 : dt["T52F15"]) + Convert.ToDecimal(dt["T52F17"] == DBNull.Value ? 0 : dt["T52F17"]) + Convert.ToDecimal(dt["T52F19"] == DBNull.Value ? 0 : dt["T52F19"]); //final change

            if (vBase.T41.Columns.Contains("T52F26"))
            {
                dt["T52F26"] = t41["T52F26"];
            }

            // Each call produces a new value: GS plus the first ten upper-case hex digits of a
            // GUID, twelve characters in all.
            dt["T52F27"] = GenerateRandomNumber("GS");
            dt["T52F29"] = "O";
            // A T52F06 of 1 maps to 3 and 2 maps to 4. Anything else, including an unset T52F06,
            // maps to empty.
            dt["T52F30"] = GetRecordTypeFlag(Convert.ToString(dt["T52F06"]));
            //Changed in 9.7.2
            voucherCode = Convert.ToString(dt["T52F98"]);
            // This check reads T52F98, which holds the same FIELD98 value as the earlier checks.
            if (voucherCode == "A3" || voucherCode == "A2" || voucherCode == "A1")
            {
                dt["T52F35"] = 0; //column reserved as val is discontinued
            }
            else {
                dt["T52F35"] = t41["FIELD04"];
            }

            // T52F43 is R when T52F06 is U or 5, else N.
            dt["T52F43"] = Convert.ToString(dt["T52F06"]) == "U" || Convert.ToString(dt["T52F06"]) == "5" ? "R" : "N";
            
            dt["T52F44"] = "N";
            // Uses the account's M01F14, or empty when the account lookup found nothing.
            dt["T52F45"] = (accRow == null ? "" : Convert.ToString(accRow.Rows[0]["M01F14"]));

            if (vBase.T41.Columns.Contains("T52F46"))
            {
                dt["T52F46"] = t41["T52F46"];
            }
            //Added in 9.7.2
            voucherCode=Convert.ToString(t41["FIELD98"]);
            // SR, PR, N1 and N6 set T52F47 to CN; N3 and N7 set it to DN; other types leave it
            // empty.
            switch (voucherCode)
            {
                case "SR":
                case "PR":
                case "N1":
                case "N6":
                    dt["T52F47"] ="CN";
                    break;
                case "N3":
                case "N7":
                    dt["T52F47"] = "DN";
                    break;
                default:
                    dt["T52F47"] = "";
                    break;
            }           
            dt["T52F48"] = "";
            dt["T52F49"] = 0;
            dt["T52F50"] = "";

            dt["T52F75"] = t41["FIELD75"];
            dt["T52F97"] = "01";

            return dt;
        }
        //Changed in 9.7.2
        private void GetT02Record(DataRow t02 ,DataRow t02t52)
        {
            // The item's M21F27 code drives the commodity lookup, T52F10 and T52F31. A missing
            // item leaves those empty, or 0 for T52F31.
            DataTable itemRow = GetM21Record(Convert.ToString(t02["FIELD03"]));
            DataTable commodityRow = null;
            if (itemRow != null)
            {
                commodityRow = GetM14Record(Convert.ToString(itemRow.Rows[0]["M21F27"]));
            }
            t02t52["T52F03"] = "2";
            t02t52["T52F04"] = "T";
            t02t52["T52F05"] = "";
            t02t52["T52F07"] = commodityRow == null ? "" : commodityRow.Rows[0]["M14F03"];
            t02t52["T52F08"] = commodityRow == null ? "" : commodityRow.Rows[0]["M14F04"];
            t02t52["T52F09"] = t02["FIELD09"];
            // T52F02 was copied from the header, so it must convert to a DateTime whenever the
            // item exists.
            t02t52["T52F10"] = itemRow == null ? "" : GetGstSlabID(Convert.ToString(itemRow.Rows[0]["M21F27"]), Convert.ToDateTime(t02t52["T52F02"]));
            // Optional line columns are copied only if T02 has them; otherwise the value copied
            // from the header stays.
            if (vBase.objT02.T02.Columns.Contains("T52F13"))
            {
                t02t52["T52F13"] = t02["T52F13"];
            }
            if (vBase.objT02.T02.Columns.Contains("T52F20"))
            {
                t02t52["T52F20"] = t02["T52F20"];
            }
            if (vBase.objT02.T02.Columns.Contains("T52F26"))
            {
                t02t52["T52F26"] = t02["T52F26"];
            }
            t02t52["T52F27"] = GenerateRandomNumber("GS");          
            // T52F14, T52F16 and T52F18 start at 0, so types missing from the expense table leave
            // 0 and the type 3 fallback can add them. T52F15, T52F17 and T52F19 keep the header's
            // copied values unless an ID column replaces them.
            t02t52["T52F14"] = 0;
            t02t52["T52F16"] = 0;
            t02t52["T52F18"] = 0;

            if (GstExpense !=null)
            {
                foreach (DataRow dr in GstExpense.Rows)
                {
                    switch(dr["FIELD03"].ToString())
                    {
                        case "1":
                            if (vBase.objT02.T02.Columns.Contains("IP" + dr["FIELD54"].ToString()))
                            {
                                t02t52["T52F16"] = t02["IP" + dr["FIELD54"].ToString()];
                            }
                            if (vBase.objT02.T02.Columns.Contains("ID" + dr["FIELD54"].ToString()))
                            {
                                t02t52["T52F17"] = t02["ID" + dr["FIELD54"].ToString()];
                            }
                            break;
                        case "2":
                            if (vBase.objT02.T02.Columns.Contains("IP" + dr["FIELD54"].ToString()))
                            {
                                t02t52["T52F14"] = t02["IP" + dr["FIELD54"].ToString()];
                            }
                            if (vBase.objT02.T02.Columns.Contains("ID" + dr["FIELD54"].ToString()))
                            {
                                t02t52["T52F15"] = t02["ID" + dr["FIELD54"].ToString()];
                            }
                            break;
                        case "3":
                            // Type 3 uses its own IP value unless that column is missing or holds
                            // 0. In that case it takes T52F14 plus T52F16 from types 2 and 1, so 9
                            // and 9 give 18; the FIELD03 sort makes those types run first.
                            if(vBase.objT02.T02.Columns.Contains("IP" + dr["FIELD54"].ToString()) && t02["IP" + dr["FIELD54"].ToString()].ToString()!="0")
                            {
                                t02t52["T52F18"] = t02["IP" + dr["FIELD54"].ToString()];
                            }
                            else
                            {
                                t02t52["T52F18"] = Convert.ToDecimal(t02t52["T52F14"]) + Convert.ToDecimal(t02t52["T52F16"]);
                            }
                            if (vBase.objT02.T02.Columns.Contains("ID" + dr["FIELD54"].ToString()))
                            {
                                t02t52["T52F19"] = t02["ID" + dr["FIELD54"].ToString()];
                            }
                            break;
                        case "4":
                            // Unlike the other types, type 4 reads its IP and ID columns without
                            // checking that they exist, so T02 must have both.
                            if (vBase.objT02.T02.Columns.Contains("T52F41"))
                            {
                                t02t52["T52F41"] = t02["T52F41"];
                            }
                            if (vBase.objT02.T02.Columns.Contains("T52F37"))
                            {
                                t02t52["T52F37"] = t02["T52F37"];
                            }
                            t02t52["T52F38"] = t02["IP" + dr["FIELD54"].ToString()];
                            t02t52["T52F39"] = t02["ID" + dr["FIELD54"].ToString()];
                            t02t52["T52F42"] = t02["ID" + dr["FIELD54"].ToString()];
                            break;
                    }
                }
            }
            if (vBase.objT02.T02.Columns.Contains("FIELD16"))
            {
                t02t52["T52F21"] = t02["FIELD16"];
            }
            // T52F22 is C only when the line's FIELD05 is C, else D.
            if (Convert.ToString(t02["FIELD05"]) == "C")
            {
                t02t52["T52F22"] = "C";
            }
            else
            {

                t02t52["T52F22"] = "D";
            }
            // Applies the same sum as on the header, now over the line's own amounts.
            t02t52["T52F25"] = Convert.ToDecimal(t02t52["T52F15"] == DBNull.Value ? 0 : t02t52["T52F15"]) + Convert.ToDecimal(t02t52["T52F17"] == DBNull.Value ? 0 : t02t52["T52F17"]) + Convert.ToDecimal(t02t52["T52F19"] == DBNull.Value ? 0 : t02t52["T52F19"]); //final change
            t02t52["T52F31"] = itemRow == null ? (object)0 : itemRow.Rows[0]["M21F27"];
        }
        private string GenerateRandomNumber(string _prifix)
        {
            return _prifix + Guid.NewGuid().ToString().Replace("-", "").ToUpper().Substring(0, 10);
        }
        private void CopyRowData(DataRow src, DataRow dest)
        {
            // Both rows come from T52, so their columns match by position.
            for (int j = 0; j < src.ItemArray.Length; j++)
            {
                dest[j] = src[j];
            }
        }

        private DataTable GetM01(string accCode)
        {
            DataTable dtAcc = new DataTable();
            // Returns null rather than an empty table when the code is not found, and callers test
            // for null; the item and commodity lookups below work the same way.
            dbh.conManager.GetData("SELECT FIELD51,M01F14 FROM YR" + vBase.YearNo + "\\RKACCM01 WHERE FIELD01='" + EscapeLiteral(accCode) + "'", ref dtAcc);
            if (dtAcc.Rows.Count <= 0)
            {
                return null;
            }
            return dtAcc;
        }

        private DataTable GetM21Record(string prodCode)
        {
            DataTable dtAcc = new DataTable();
            dbh.conManager.GetData("SELECT M21F27 FROM YR" + vBase.YearNo + "\\RKACCM21 WHERE FIELD01='" + EscapeLiteral(prodCode) + "'", ref dtAcc);
            if (dtAcc.Rows.Count <= 0)
            {
                return null;
            }
            return dtAcc;
        }

        private DataTable GetM14Record(string comcode)
        {
            DataTable dtAcc = new DataTable();
            dbh.conManager.GetData("SELECT * FROM YR" + vBase.YearNo + "\\RKACCM14 WHERE M14F01='" + EscapeLiteral(comcode) + "'", ref dtAcc);
            if (dtAcc.Rows.Count <= 0)
            {
                return null;
            }
            return dtAcc;
        }
        private string EscapeLiteral(string value)
        {
            // Null becomes empty. Each quote becomes '+CHR(39)+', so the SQL literal is split and
            // the quote joined back in; for example, A'B becomes A'+CHR(39)+'B inside the
            // surrounding quotes.
            return (value ?? "").Replace("'", "'+CHR(39)+'");
        }
        private string GetRecordTypeFlag(string invtype)
        {
            switch (invtype)
            {
                case "1" :
                    return "3";
                case "2" :
                    return "4";
                default :
                    return "";
            }
        }
        private string GetGstSlabID(string comdCode, DateTime vouDate)
        {
            DataTable dtTemp = new DataTable();
            // Picks the slab with the latest M18F03 on or before the voucher date: rows are sorted
            // newest first and the first one is taken. The result is empty when no row qualifies.
            dbh.conManager.GetData("SELECT M18F02 FROM YR" + vBase.YearNo + "\\RKACCM18 WHERE M18F01='" + EscapeLiteral(comdCode) + "' AND M18F03 <= DATE(" + vouDate.Year.ToString() + "," + vouDate.Month.ToString() + "," + vouDate.Day.ToString() + ") ORDER BY M18F03 DESC", ref dtTemp);
            
            if (dtTemp.Rows.Count <= 0)
            {
                return "";
            }
            return dtTemp.Rows[0][0].ToString();
        }
    }
}
