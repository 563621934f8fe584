/*
 * Collects the record codes that a synchronization run has to carry. It starts from the codes of
 * one table and follows relation rules (RKSYS17 entries) from each parent row to codes in child
 * tables. Open_Environment must run first, because it fills the rule list that Process_ChildOther
 * reads. Process_ChildMain seeds the codes for a table and calls Process_ChildOther, which queries
 * the parent rows, derives child codes and recurses into each child table that gained codes.
 * Fill_T11 and Fill_T43 add codes for specific tables, and GetCodeCursorTable returns the
 * accumulated listChildCodeTable as a DataTable.
 */
using RenteZo;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace GarveRen
{
    /// <summary>
    /// State builds up over successive calls on one instance, so the order of calls matters:
    /// Open_Environment, then Process_ChildMain and the Fill methods, then GetCodeCursorTable.
    /// </summary>
    public class Sync_CommonHandler
    {
        /// <summary>
        /// Export reads through objGlobal.GetData or dbHandler_Year; any other type reads through
        /// dbHandler_Import.
        /// </summary>
        private SynchronizationType SyncType;
        /// <summary>
        /// Working set for the current Process_ChildMain call. It is replaced with a new list
        /// there, then extended with every child code found; entries whose CH_05 is "T" have
        /// already been expanded.
        /// </summary>
        public List<CodeTable> listCodeTable;
        /// <summary>
        /// Cumulative list across all calls. The duplicate checks for child codes and the output of
        /// GetCodeCursorTable use this list; every code added to listCodeTable is added here too.
        /// </summary>
        public List<CodeTable> listChildCodeTable;
        private GlobalDataHolder objGlobal;
        
        /// <summary>
        /// Names of tables that received codes, each listed once, in first-seen order.
        /// </summary>
        public List<string> listOfProcessedDBFToExport;
        /// <summary>
        /// Active relation rules. It stays null until Open_Environment runs, and Process_ChildOther
        /// enumerates it, so Open_Environment has to be called first.
        /// </summary>
        public List<RKSYS17> listOfS17;
        private List<string> listOfDBFHasMultipleRecord;
        /// <summary>
        /// Null means no filter. Otherwise, on import, tables not in this list are skipped by
        /// Process_ChildMain and Process_ChildOther.
        /// </summary>
        private List<string> listOfFilesArrived;

        /// <summary>
        /// "E" switches RKACCM45 lookups to the fixed key FIELD22 + FIELD54 and to rows with
        /// FIELD32 = 'E'. Any other value uses the mapping flagged "T" and rows with FIELD32 = 'T'.
        /// </summary>
        public string RKACCM45DBFFlag = "T";
        /// <summary>
        /// Empty, so the lookup in Process_ChildMain matches only mappings whose SY2F18 is the
        /// empty string.
        /// </summary>
        private string SOLMEZA02_F18_FLAG = string.Empty;

        /// <summary>
        /// listOfFile defaults to null, which leaves import unfiltered by arrived files.
        /// </summary>
        public Sync_CommonHandler(SynchronizationType type, GlobalDataHolder objGlobal, List<string> listOfFile = null)
        {
            SyncType = type;
            this.objGlobal = objGlobal;
            this.listOfProcessedDBFToExport = new List<string>();
            this.listCodeTable = new List<CodeTable>();
            this.listChildCodeTable = new List<CodeTable>();
            listOfDBFHasMultipleRecord = new List<string>() { DBF.RKACCT02, DBF.RKACCT01, DBF.RKACCT12, DBF.RKACCM73, DBF.RKACCM48 , DBF.RKACCT05 , DBF.RKACCT09 , DBF.RKACCN04 , DBF.RKACCT52 , DBF.RKACCT57, DBF.RKACCT58, DBF.RKACCT55, DBF.RKACCM18};

            listOfFilesArrived = listOfFile;

            AppendCusrorHandler.Initialize();
        }

        public void Open_Environment(List<RKSYS17> listOfSYS17 = null)
        {
            // A caller-supplied list only counts on import; otherwise the global rule list is
            // used. Both are copied, so the RemoveAll below doesn't change the source list.
            if (this.SyncType == SynchronizationType.Import && listOfSYS17 != null)
            {
                listOfS17 = new List<RKSYS17>(listOfSYS17);
            }
            else
            {
                listOfS17 = new List<RKSYS17>(objGlobal.listOfSYS17);
            }

            // Rules with a condition in S17F13 are dropped when objGlobal evaluates that rule's
            // condition (looked up by rule id S17F00) as false. Rules without a condition are
            // kept.
            listOfS17.RemoveAll(i => !String.IsNullOrEmpty(i.S17F13) && !objGlobal.EvaluateCondition_S17F13(i.S17F00));
        }


        /// <summary>
        /// Seeds the working set with codeList for dbfName, then expands it through the relation
        /// rules. codeList must not be null.
        /// </summary>
        public void Process_ChildMain(string dbfName, List<string> codeList , MultiMasterModel objMultiMasterModel = null )
        {
            if (this.SyncType == SynchronizationType.Import)
            {
                // On import, RKACCM45 and RKACCM41 are handled only when the setup enables them,
                // and any table that didn't arrive is skipped. The same gate repeats in
                // Process_ChildOther because that method is also reached recursively.
                if (dbfName.Equals(DBF.RKACCM45, StringComparison.OrdinalIgnoreCase) && !objGlobal.objGlobalSetupData.Is_M45)
                    return;

                if (dbfName.Equals(DBF.RKACCM41, StringComparison.OrdinalIgnoreCase) && !objGlobal.objGlobalSetupData.Is_M41)
                    return;

                if (listOfFilesArrived != null && !listOfFilesArrived.Contains(dbfName))
                    return;
            }

            if (this.SyncType != SynchronizationType.Export)
            {
                // SingleOrDefault throws if more than one mapping has this table name and an empty
                // SY2F18.
                var objD02 = objGlobal.listOfDSYNC02.Where(i => i.SY2F03 == dbfName && i.SY2F18 == SOLMEZA02_F18_FLAG).SingleOrDefault();
                if (objD02 != null)
                {
                    var cf = objD02.SY2F04;
                }
            }
            // A fresh list, so entries left from an earlier call are not expanded again;
            // listChildCodeTable keeps growing.
            this.listCodeTable = new List<CodeTable>();
            foreach (string code in codeList)
            {
                // Duplicates are checked only within this call's list, so a repeated code in
                // codeList is added once. For example, ["A1","A1","B2"] gives two entries.
                if (this.listCodeTable.Where(i => i.CH_01.Equals(dbfName) && i.CH_02.Equals(code)).Count() <= 0)
                {
                    // Root entries also carry the code in CH_10; child entries made later leave
                    // CH_10 empty.
                    var objCodeTable = new CodeTable { CH_01 = dbfName, CH_02 = code, CH_07 = "A" , CH_10 = code };
                    this.listCodeTable.Add(objCodeTable);
                    listChildCodeTable.Add(objCodeTable);

                    if (objMultiMasterModel != null && objMultiMasterModel.IsMultiMaster && !string.IsNullOrEmpty(objMultiMasterModel.MultiMasterFieldName))
                    {
                        // Builds a DataTable.Select filter such as " CODE = 'AB''C' " for code
                        // AB'C, doubling quotes so the code can't end the literal early.
                        var multiMasterFilters = objMultiMasterModel.dt.Select(string.Format(" {0} = '{1}' ", objMultiMasterModel.CodeFieldName, code == null ? code : code.Replace("'", "''")));
                        if (multiMasterFilters != null && multiMasterFilters.Length > 0)
                        {
                            // The first matching row's multi-master field goes into CH_06.
                            objCodeTable.CH_06 = multiMasterFilters[0][objMultiMasterModel.MultiMasterFieldName].ConvertToString();
                        }
                    }
                }
            }

            // The table is recorded even when codeList is empty.
            if (!this.listOfProcessedDBFToExport.Contains(dbfName))
            {
                this.listOfProcessedDBFToExport.Add(dbfName);
            }

            this.Process_ChildOther(dbfName);
        }

        /// <summary>
        /// Expands every unprocessed code of dbfName in listCodeTable. For each such parent it
        /// loads the matching rows, applies each active rule whose parent is dbfName to each row,
        /// and adds derived codes to the rule's child table (S17F02). It then calls itself for each
        /// child table that received new codes.
        /// </summary>
        public void Process_ChildOther(string dbfName)
        {
            var listOfAdditionalDBF = new List<string>();

            if (this.SyncType == SynchronizationType.Import)
            {
                if (dbfName.Equals(DBF.RKACCM45, StringComparison.OrdinalIgnoreCase) && !objGlobal.objGlobalSetupData.Is_M45)
                    return;

                if (dbfName.Equals(DBF.RKACCM41, StringComparison.OrdinalIgnoreCase) && !objGlobal.objGlobalSetupData.Is_M41)
                    return;

                if (listOfFilesArrived != null && !listOfFilesArrived.Contains(dbfName))
                    return;
            }
            List<RKSYS17> listS17 = null;
            // Only rules with S17F12 set take part, ordered by child table name. The ordering is
            // kept when the rules are copied to listS17.
            var listOfCommonS17 = listOfS17
                .Where(i => i.S17F01 == dbfName && i.S17F12)
                .OrderBy(i => i.S17F02);
            if (listOfCommonS17.Any())
            {
                listS17 = listOfCommonS17.OrderBy(i => i.S17F02).ToList();
            }

            // No rules for this table means nothing to derive and no recursion.
            if (listS17 == null || listS17.Count <= 0)
            {
                return;
            }

            // Iterates over a copy, so children appended to listCodeTable inside the loop don't
            // change the collection being enumerated. Those new children are expanded by the
            // recursive calls instead.
            var listOfRecord = new List<CodeTable>(this.listCodeTable)
                .Where(i => i.CH_01.Equals(dbfName) && i.CH_05 != "T");
            foreach (var objParent in listOfRecord)
            {
                // Marked before querying, so a later or recursive pass over the same table skips
                // this parent. Together with the duplicate checks on child codes, this stops
                // cycles between tables.
                objParent.CH_05 = "T";

                string additionalFltr = "";
                string keyField = "FIELD01";
                SOLMEZA02 objD02 = null;
                // RKACCM45 rows are split by FIELD32. With the flag "E" the key is a fixed
                // expression and only 'E' rows are read; otherwise the mapping flagged "T"
                // supplies the key and only 'T' rows are read.
                if (dbfName == TableList.RKACCM45)
                {
                    if (RKACCM45DBFFlag == "E")
                    {
                        objD02 = new SOLMEZA02();
                        objD02.SY2F04 = "FIELD22 + FIELD54 ";
                        additionalFltr = " AND FIELD32 = 'E' ";
                    }
                    else
                    {
                        objD02 = objGlobal.listOfDSYNC02.Where(i => i.SY2F03 == dbfName && i.SY2F18 == "T").SingleOrDefault();
                        additionalFltr = " AND FIELD32 = 'T' ";
                    }
                }
                else
                {
                    // Other tables use their single mapping by name, and SingleOrDefault throws if
                    // there are several. Without a mapping, FIELD01 stays the key.
                    objD02 = objGlobal.listOfDSYNC02.Where(i => i.SY2F03 == dbfName).SingleOrDefault();
                }
                if (objD02 != null)
                {
                    keyField = objD02.SY2F04;
                    // RKACCT05 always keys on FIELD01, even when a mapping names another field.
                    if (dbfName == "RKACCT05")
                    {

                        keyField = "FIELD01";

                    }
                }
                // For example, RKACCM01 with key FIELD01 and code AB'C gives SELECT * FROM
                // RKACCM01 WHERE FIELD01 = 'AB''C', followed by any extra filter.
                string qry = string.Format("SELECT * FROM {0} WHERE {1} = '{2}' {3} ", dbfName, keyField, QuoteText(objParent.CH_02), additionalFltr);

                DataTable dt;
                // Export reads through objGlobal.GetData, which takes the table name; other sync
                // types query the import database directly.
                if (SyncType == SynchronizationType.Export)
                {
                     dt = objGlobal.GetData(dbfName, qry);
                }
                else
                {
                    dt = objGlobal.dbHandler_Import.GetDataTable(qry);
                }

                if (dt != null)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        foreach (var objS17 in listS17)
                        {

                            // A rule with S17F09 set and a helper condition applies only if the
                            // parent query, with that condition appended by AND, still returns
                            // rows; otherwise the rule is skipped for this row. The check runs on
                            // the parent query, not on the single row.
                            if (!String.IsNullOrEmpty(objS17.S17F09))
                            {
                                SYS17Helper sys;
                                // A rule id without a helper leaves sys null, and the rule then
                                // applies with no condition check.
                                objGlobal.sysHelper.TryGetValue(objS17.S17F00, out sys);
                                if (sys != null && !String.IsNullOrEmpty(sys.Condition))
                                {
                                    DataTable dtCondition;
                                    if (SyncType == SynchronizationType.Export)
                                    {
                                         dtCondition = objGlobal.GetData(dbfName, qry + " AND " + sys.Condition);
                                    }
                                    else
                                    {
                                        dtCondition = objGlobal.dbHandler_Import.GetDataTable(qry + " AND " + sys.Condition);
                                    }
                                    if (dtCondition == null || dtCondition.Rows.Count <= 0)
                                    {
                                        continue;
                                    }
                                }
                            }

                            // Memo rules compute child codes through SYS17MemoProcessor, choosing
                            // the method and its arguments by rule id. An id not listed leaves
                            // itemCode empty, so nothing is added.
                            if (objS17.S17F14)
                            {
                                var objMemoProcessing = new SYS17MemoProcessor(this.objGlobal, null);
                                string itemCode = "";
                                switch (objS17.S17F00)
                                {

                                    case "Q103":
                                        itemCode = objMemoProcessing.M05_M03(Convert.ToString(dr[F.FIELD03]), false);
                                        break;
                                    case "Q111":
                                        itemCode = objMemoProcessing.DEX_T04_F03(Convert.ToString(dr[F.FIELD01]), false);
                                        break;
                                    case "Q112":
                                        itemCode = objMemoProcessing.MEX_T11_F31(Convert.ToString(dr[F.FIELD01]), false);
                                        break;
                                    case "Q122":
                                        itemCode = objMemoProcessing.DEX_T04_F03(Convert.ToString(dr[F.FIELD01]), true);
                                        break;
                                    case "Q123":
                                        itemCode = objMemoProcessing.MEX_T11_F31(Convert.ToString(dr[F.FIELD01]), true);
                                        break;
                                    case "Q126":
                                        itemCode = objMemoProcessing.SH_T04_F03(Convert.ToString(dr[F.FIELD01]), true);
                                        break;
                                    case "Q127":
                                        itemCode = objMemoProcessing.CL_T11_F91(Convert.ToString(dr[F.FIELD01]), true);
                                        break;
                                    case "Q168":
                                        itemCode = objMemoProcessing.JW_T45(Convert.ToString(dr[F.FIELD01]), true, F.FIELD03);
                                        break;
                                    case "Q169":
                                        itemCode = objMemoProcessing.JW_T45(Convert.ToString(dr[F.FIELD01]), true, F.FIELD04);
                                        break;
                                    case "Q170":
                                        itemCode = objMemoProcessing.JW_T45(Convert.ToString(dr[F.FIELD01]), true, F.FIELD05);
                                        break;
                                    case "Q171":
                                        itemCode = objMemoProcessing.JW_T45(Convert.ToString(dr[F.FIELD01]), true, F.FIELD06);
                                        break;
                                    case "Q184":
                                        itemCode = objMemoProcessing.M05_M03(Convert.ToString(dr[F.FIELD03]), true);
                                        break;
                                    case "Q196":
                                        itemCode = objMemoProcessing.T49_F02(Convert.ToString(dr["T49F01"]), Convert.ToString(dr["T49F00"]), true);
                                        break;
                                    case "Q207":
                                        itemCode = objMemoProcessing.T51_F02(Convert.ToString(dr["T51F01"]), Convert.ToString(dr["T51F09"]), Convert.ToString(dr["T51F00"]), true);
                                        break;
                                    case "Q208":
                                        itemCode = objMemoProcessing.T51_F02(Convert.ToString(dr[F.FIELD01]), Convert.ToString(dr[F.FIELD09]), "D", false);
                                        break;
                                    case "Q214":
                                        itemCode = objMemoProcessing.MDI_F01(Convert.ToString(dr[DMS.MDIF00]), Convert.ToString(dr[DMS.MDIF01]));
                                        break;
                                    case "Q229":
                                        itemCode = objMemoProcessing.TDS_RepFld(Convert.ToString(dr[DMS.TDSF00]), Convert.ToString(dr[DMS.TDSF09]), DMS.TDSF16, dr);
                                        break;
                                    case "Q230":
                                        itemCode = objMemoProcessing.TDS_RepFld(Convert.ToString(dr[DMS.TDSF00]), Convert.ToString(dr[DMS.TDSF09]), DMS.TDSF19, dr);
                                        break;
                                    case "Q231":
                                        itemCode = objMemoProcessing.TDS_RepFld(Convert.ToString(dr[DMS.TDSF00]), Convert.ToString(dr[DMS.TDSF09]), DMS.TDSF21, dr);
                                        break;
                                    case "Q234":
                                        itemCode = objMemoProcessing.JW_T04_PUJ05(Convert.ToString(dr[F.FIELD01]), true);
                                        break;
                                    case "Q292":
                                        itemCode = objMemoProcessing.T51_F02(Convert.ToString(dr[DMS.T51F01]), Convert.ToString(dr[DMS.T51F09]), "F", false);
                                        break;
                                }

                                if (!String.IsNullOrEmpty(itemCode))
                                {
                                    // The result may hold several codes separated by commas. Each
                                    // is trimmed and empty pieces are skipped, so "A1, B2," gives
                                    // A1 and B2.
                                    var code = itemCode.Split(new char[] { ',' }).Select(i => i.Trim()).ToList();
                                    foreach (string item in code)
                                    {
                                        // A code is added only once per child table across the
                                        // whole run. Memo children keep the default empty CH_07.
                                        if (!string.IsNullOrEmpty(item) && this.listChildCodeTable.Where(i => i.CH_01.Equals(objS17.S17F02) && i.CH_02.Equals(item)).Count() <= 0)
                                        {
                                            var objChild = new CodeTable
                                            {
                                                CH_01 = objS17.S17F02,
                                                CH_02 = item,
                                                CH_06 = objS17.S17F06,
                                                CH_10 = "",
                                            };
                                            this.listChildCodeTable.Add(objChild);
                                            this.listCodeTable.Add(objChild);
                                            if (!listOfAdditionalDBF.Contains(objS17.S17F02))
                                            {
                                                listOfAdditionalDBF.Add(objS17.S17F02);
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                string code = "";
                                // With "+", each part that is a column of the result adds that
                                // row's value, and any other part is added as literal text with
                                // its single quotes removed. For example, FIELD01+'-'+FIELD02 on a
                                // row holding 10 and 20 gives 10-20. Parts are matched untrimmed.
                                if (objS17.S17F03.Contains("+"))
                                {
                                    foreach (var field in objS17.S17F03.Split(new char[] { '+' }))
                                    {
                                        if (!dt.Columns.Contains(field))
                                        {
                                            code += field.Trim('\'');
                                        }
                                        else
                                        {
                                            code += Convert.ToString(dr[field]);
                                        }
                                    }
                                }
                                else if (objS17.S17F03.StartsWith("SUBSTR("))
                                {
                                    // SUBSTR(field, start) takes start as 1-based, so
                                    // SUBSTR(FIELD01,3) gives index 2. Every ")" is stripped
                                    // before splitting on the comma.
                                    var codeField = objS17.S17F03.Replace("SUBSTR(", "").Replace(")", "").Split(new char[] { ',' });
                                    string field = codeField[0].Trim();
                                    int index = Convert.ToInt32(codeField[1].Trim()) - 1;
                                    code = dr[field].JSubstring(index, -1);
                                }
                                else if (objS17.S17F03.StartsWith("LEFT("))
                                {
                                    // LEFT(field, n) takes n characters from index 0.
                                    var codeField = objS17.S17F03.Replace("LEFT(", "").Replace(")", "").Split(new char[] { ',' });
                                    string field = codeField[0].Trim();
                                    int length = Convert.ToInt32(codeField[1].Trim());
                                    code = dr[field].JSubstring(0, length);
                                }
                                else
                                {
                                    // A plain field name that isn't a column of the result skips
                                    // this rule for the row.
                                    if (!dt.Columns.Contains(objS17.S17F03))
                                    {
                                        continue;
                                    }
                                    code = Convert.ToString(dr[objS17.S17F03]).Trim();
                                }

                                
                                // Blank codes are skipped. Stored codes are trimmed before
                                // comparison, so an existing "AB " matches AB. Children from these
                                // rules get CH_07 "A".
                                if (!string.IsNullOrWhiteSpace(code) && this.listChildCodeTable.Where(i => i.CH_01.Equals(objS17.S17F02) && i.CH_02.Trim().Equals(code)).Count() <= 0)
                                {
                                    var objChild = new CodeTable
                                    {
                                        CH_01 = objS17.S17F02,
                                        CH_02 = code,
                                        CH_06 = objS17.S17F06,
                                        CH_07 = "A",
                                        CH_10 = "",
                                    };
                                    this.listChildCodeTable.Add(objChild);
                                    this.listCodeTable.Add(objChild);
                                    if (!listOfAdditionalDBF.Contains(objS17.S17F02))
                                    {
                                        listOfAdditionalDBF.Add(objS17.S17F02);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            
            // Recursion happens after all parents of this table are handled, once per child table
            // that received codes in this call. A table with no new codes is not revisited, which
            // ends the recursion.
            foreach (string dbf in listOfAdditionalDBF)
            {
                if (!this.listOfProcessedDBFToExport.Contains(dbf))
                {
                    this.listOfProcessedDBFToExport.Add(dbf);
                }
                this.Process_ChildOther(dbf);
            }
        }


        /// <summary>
        /// For each RKACCM21 code, reads the RKACCT11 rows whose FIELD08 matches the code's first
        /// eight characters and adds two RKACCT11 codes per row. It then expands RKACCT11 through
        /// the rules. A code shorter than eight characters makes Substring throw.
        /// </summary>
        public void Fill_T11()
        {
            if (this.listChildCodeTable != null)
            {
                // Copied because codes are added to listChildCodeTable inside the loop.
                var lst = new List<CodeTable>(this.listChildCodeTable);
                foreach (var item in lst.Where(i => i.CH_01 == DBF.RKACCM21))
                {
                    DataTable dt = (SyncType == SynchronizationType.Export ? objGlobal.dbHandler_Year : objGlobal.dbHandler_Import).GetDataTable(string.Format("SELECT * FROM RKACCT11 WHERE FIELD08 = '{0}' AND FIELD14 ", QuoteText(item.CH_02.Substring(0, 8))));
                    if (dt != null)
                    {
                        foreach (DataRow dr in dt.Rows)
                        {
                            var code = new CodeTable();
                            code.CH_01 = "RKACCT11";
                            // The first code is the row's T11F16 value.
                            code.CH_02 = Convert.ToString(dr["T11F16"]);
                            if (!(this.listChildCodeTable.Where(i => i.CH_01.Equals(code.CH_01) && i.CH_02.Equals(code.CH_02)).Count() > 0))
                            {
                                this.listChildCodeTable.Add(code);
                                this.listCodeTable.Add(code);
                            }


                            code = new CodeTable();
                            code.CH_01 = "RKACCT11";
                            // The second code is FIELD01, FIELD08 and FIELD13 joined without a
                            // separator.
                            code.CH_02 = Convert.ToString(dr["FIELD01"]) + Convert.ToString(dr["FIELD08"]) + Convert.ToString(dr["FIELD13"]);
                            if (!(this.listChildCodeTable.Where(i => i.CH_01.Equals(code.CH_01) && i.CH_02.Equals(code.CH_02)).Count() > 0))
                            {
                                this.listChildCodeTable.Add(code);
                                this.listCodeTable.Add(code);
                            }
                        }
                    }
                }
                // The new codes have no CH_05 mark, so this call expands them. It runs even when
                // no RKACCM21 code was found.
                this.Process_ChildOther("RKACCT11");
            }
        }

        /// <summary>
        /// For each RKACCM01 code whose record has FIELD23 = 'Y', reads its RKACCM22 rows. The
        /// first eight characters of the code are the key, so shorter codes make Substring throw.
        /// </summary>
        public void Fill_M22()
        {
            if (this.listChildCodeTable != null)
            {
                var lst = new List<CodeTable>(this.listChildCodeTable);
                // Export reads the year database; other sync types read the import database.
                DbHandler db = (SyncType == SynchronizationType.Export ? objGlobal.dbHandler_Year : objGlobal.dbHandler_Import);

                foreach (var item in lst.Where(i => i.CH_01 == "RKACCM01"))
                {
                    bool chk = db.RecordExist(string.Format("SELECT COUNT(*) FROM RKACCM01 WHERE FIELD01 = '{0}' AND FIELD23 = 'Y' ", QuoteText(item.CH_02.Substring(0, 8))));
                    if (!chk)
                        continue;

                    // FIELD01 is matched against the RKACCM01 table-name constant and FIELD02
                    // against the code.
                    DataTable dt = db.GetDataTable(string.Format("SELECT * FROM RKACCM22 WHERE FIELD01 = '{0}' AND FIELD02 = '{1}' ", DBF.RKACCM01, QuoteText(item.CH_02.Substring(0, 8))));
                    if (dt != null)
                    {
                        foreach (var dr in dt.Rows)
                        {
                            var sqlCmd = dt.Rows[0]["FIELD03"].ConvertToString();
                            if (string.IsNullOrEmpty(sqlCmd))
                                continue;
                            if (sqlCmd.Contains(DBF.TDS_DET))
                                continue;

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Doubles single quotes for SQL literals, so AB'C becomes AB''C. Null is returned as null.
        /// </summary>
        internal static string QuoteText(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// Adds the FIELD01 of every RKACCT43 row as an RKACCT43 code, skipping ones already
        /// present. Unlike Fill_T11, it doesn't expand them through the rules.
        /// </summary>
        public void Fill_T43()
        {
            DataTable dt = (SyncType == SynchronizationType.Export ? objGlobal.dbHandler_Year : objGlobal.dbHandler_Import).GetDataTable("SELECT * FROM RKACCT43");
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    var code = new CodeTable();
                    code.CH_01 = "RKACCT43";
                    code.CH_02 = Convert.ToString(dr["FIELD01"]);
                    if (!(this.listChildCodeTable.Where(i => i.CH_01.Equals(code.CH_01) && i.CH_02.Equals(code.CH_02)).Count() > 0))
                    {
                        this.listChildCodeTable.Add(code);
                        this.listCodeTable.Add(code);
                    }
                }
            }
        }
        /// <summary>
        /// Copies listChildCodeTable, in insertion order, into one row per entry.
        /// </summary>
        public DataTable GetCodeCursorTable()
        {
            var dt = new DataTable();

            // Columns are added by name only, so each one is typed string.
            dt.Columns.Add(F.CH_01);
            dt.Columns.Add(F.CH_02);
            dt.Columns.Add(F.CH_03);
            dt.Columns.Add(F.CH_04);
            dt.Columns.Add(F.CH_05);
            dt.Columns.Add(F.CH_06);
            dt.Columns.Add(F.CH_07);
            dt.Columns.Add(F.CH_08);
            dt.Columns.Add(F.CH_09);
            dt.Columns.Add(F.CH_10);

            foreach (CodeTable code in this.listChildCodeTable)
            {
                DataRow dr = dt.NewRow();
                dr[F.CH_01] = code.CH_01;
                dr[F.CH_02] = code.CH_02;
                dr[F.CH_03] = code.CH_03;
                dr[F.CH_04] = code.CH_04;
                dr[F.CH_05] = code.CH_05;
                dr[F.CH_06] = code.CH_06;
                dr[F.CH_07] = code.CH_07;
                dr[F.CH_08] = code.CH_08;
                dr[F.CH_09] = code.CH_09;
                dr[F.CH_10] = code.CH_10;
                dt.Rows.Add(dr);
            }

            return dt;
        }
    }

    /// <summary>
    /// Table mapping row. The handler reads SY2F03 as the table name, SY2F04 as its key field or
    /// expression, and SY2F18 as a flag that picks among mappings for one table.
    /// </summary>
    public class SOLMEZA02
    {
        public string SY2F03 { get; set; }
        public string SY2F04 { get; set; }
        public string SY2F05 { get; set; }
        public string SY2F06 { get; set; }
        public string SY2F07 { get; set; }
        public string SY2F08 { get; set; }
        public string SY2F09 { get; set; }
        public string SY2F10 { get; set; }
        public int SY2F11 { get; set; }
        public int SY2F12 { get; set; }
        public string SY2F13 { get; set; }
        public string SY2F14 { get; set; }
        public string SY2F15 { get; set; }
        public string SY2F16 { get; set; }
        public string SY2F17 { get; set; }
        public string SY2F18 { get; set; }
        public string DSYNCE01 { get; set; }
    }
    /// <summary>
    /// One code entry: CH_01 is the table name, CH_02 the code, CH_05 "T" once expanded, CH_06 a
    /// multi-master or rule value, and CH_10 the root code.
    /// </summary>
    public class CodeTable
    {
        public string CH_01 { get; set; }
        public string CH_02 { get; set; }
        public string CH_03 { get; set; }
        public string CH_04 { get; set; }
        public string CH_05 { get; set; }
        public string CH_06 { get; set; }
        /// <summary>
        /// Defaults to empty, so entries not given "A" still carry a non-null value.
        /// </summary>
        public string CH_07 { get; set; } = "";
        public string CH_08 { get; set; }
        public string CH_09 { get; set; }
        public string CH_10 { get; set; }
    }
}
