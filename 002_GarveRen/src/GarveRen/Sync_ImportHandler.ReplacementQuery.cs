/*
 * Turns imported records into code replacements. Old codes in the import are mapped to new codes
 * through code tables built in the common handler. CreateReplacementQuery_New only builds and logs
 * one UPDATE per imported row of a table, using the RKSYS17 rules for that table, and leaves
 * running them to the caller. ReplaceCode_T43, ReplaceCode_M25 and ReplaceCode_T11F01 run their
 * UPDATEs at once through the year database handler. Their lookups use listChildCodeTable and the
 * RKACCGID GUID mapping in the company database. All of them read the fields below, so
 * dsDataToImport, objCommonHandler's code tables, listOfS17_DC and listOfRecordCount must be
 * filled before any of them is called.
 */
using IxmeDex;
using IxmeDex.IMPEXP.Models;
using Newtonsoft.Json.Linq;
using RenteZo;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography;

namespace GarveRen
{
    public partial class Sync_ImportHandler
    {
        /// <summary>
        /// Supplies the setup lists (DSYNC-02, SYS14), the year and company database handlers, the
        /// global setup flags and the log writer used by every method here.
        /// </summary>
        GlobalDataHolder objGlobal;
        /// <summary>
        /// Holds listCodeTable, which CreateReplacementQuery_New searches, and listChildCodeTable,
        /// which the ReplaceCode methods search. In both, CH_01 is the table name, CH_02 the old
        /// code and CH_03 the new code.
        /// </summary>
        public Sync_CommonHandler objCommonHandler;
        /// <summary>
        /// Imported data with one DataTable per DBF name; each method indexes it by name, so the
        /// tables it reads (the requested DBF, RKACCT43, RKACCM24, RKACCGID) must be present or the
        /// Rows access fails.
        /// </summary>
        public DataSet dsDataToImport;
        /// <summary>
        /// RKSYS17 replacement rules; when it is null CreateReplacementQuery_New returns an empty
        /// list.
        /// </summary>
        List<RKSYS17> listOfS17_DC;
        /// <summary>
        /// Per-DBF record counts used as a RECNO() lower bound, so updates touch only records
        /// numbered above the stored count; a DBF with no entry is treated as count 0.
        /// </summary>
        public List<RecordCountHolder> listOfRecordCount;

        /// <summary>
        /// Returns one QueryInfo per row of dsDataToImport.Tables[dbfName], or an empty list when
        /// there are no rules or none match the table; each query's SET list comes from the active
        /// rules and its WHERE list starts with the row's key condition.
        /// </summary>
        public List<QueryInfo> CreateReplacementQuery_New(string dbfName)
        {
            #region Local Variables
            List<RKSYS17> listOfCodeReplacementS17 = null;
            // {0} is the table, {1} the comma-joined assignments and {2} the AND-joined
            // conditions.
            string queryPattern = "UPDATE {0} SET {1}  WHERE {2} ";
            // Serves both as a SET assignment and as a WHERE equality; the value is placed inside
            // single quotes as given.
            string updatePattern = " {0} = '{1}'";
            List<string> queryList = new List<string>();
            string t17F01 = "";
            string code = "";
            List<QueryInfo> returnObject = new List<QueryInfo>();
            List<string> whereConditionList = new List<string>();
            #endregion

            if (listOfS17_DC != null)
            {
                // Only rules for this table that name a code table in S17F02 and have S17F11 set
                // take part.
                IEnumerable<RKSYS17> eleListOfFields = listOfS17_DC.Where(
                    i=> i.S17F01 == dbfName && 
                    !string.IsNullOrEmpty(i.S17F02) &&
                    i.S17F11
                    );
                if (eleListOfFields.Any())
                {
                    // Sorting by code table name fixes the order of the SET clauses for each row.
                    listOfCodeReplacementS17 = eleListOfFields.OrderBy(i => i.S17F02).ToList();

                    // Chooses the key expression for the WHERE clause: RKACCM45 uses FIELD01 or
                    // FIELD22 + FIELD54 by handler flag; other tables take SY2F04 from DSYNC-02,
                    // falling back to FIELD07 from SYS14. SingleOrDefault throws if more than one
                    // setup entry matches the table.
                    if (dbfName == GlobalDataHolder.MasterNames.RKACCM45.ToString())
                    {
                        t17F01 = objCommonHandler.RKACCM45DBFFlag == "T" ? "FIELD01" : "FIELD22 + FIELD54";
                    }
                    else
                    {
                        //Check DSYNC-02
                        SOLMEZA02 objDSYNC02 = objGlobal.listOfDSYNC02.Where(i => i.SY2F03 == dbfName).SingleOrDefault();

                        if (objDSYNC02 != null)//Fields Setup Exists in DSYNC-02
                        {
                            t17F01 = objDSYNC02.SY2F04;
                        }
                        else//Check SYS-14
                        {
                            var checkSYS14 = objGlobal.listOfSYS14.Where(i => i.FIELD01 == dbfName).SingleOrDefault();
                            if (checkSYS14 != null)
                            {
                                t17F01 = checkSYS14.FIELD07;
                            }
                        }
                    }

                    string[] idFields = null;
                    // A composite key is split into column names and rewritten with ALLTRIM around
                    // each. For example "FIELD22 + FIELD54" gives idFields FIELD22 and FIELD54 and
                    // the expression ALLTRIM(FIELD22)+ALLTRIM(FIELD54).
                    if (t17F01.Contains('+'))
                    {
                        idFields = t17F01.Split(new string[] { "+" }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(i => i.Trim()).ToArray();
                        t17F01 = string.Join("+", idFields.Select(i => "ALLTRIM(" + i + ")").ToArray());
                    }
                    else
                    {
                        idFields = new string[] { t17F01 };
                    }

                    // When the import holds more than one row, the rule branches add current-value
                    // conditions to the WHERE so each UPDATE narrows to its own record.
                    int numofRecords = dsDataToImport.Tables[dbfName].Rows.Count;

                    foreach (DataRow row in dsDataToImport.Tables[dbfName].Rows)
                    {
                        // Lists and key are rebuilt for each row, and the QueryInfo keeps these
                        // list instances, so they must not be reused across rows.
                        queryList = new List<string>();
                        whereConditionList = new List<string>();
                        code = "";

                        //---------------------------WHERE CONDITION STARTS--------------------------
                        foreach (var id in idFields)
                        {
                            // Row values of the key columns are joined in order. For key columns
                            // holding "A1" and "B2" the code is "A1B2", giving the condition
                            // ALLTRIM(FIELD22)+ALLTRIM(FIELD54) = 'A1B2'.
                            code += row[id].ConvertToString();
                        }

                        // The key condition is always the first WHERE entry; rule conditions are
                        // appended after it.
                        whereConditionList.Add(string.Format(updatePattern, t17F01, code));

                        
                        //---------------------------WHERE CONDITION ENDS--------------------------

                        string codeValueDS02 = "";
                        // Each rule first derives the old code to look up. The listed ids read a
                        // fixed column through JSubstring with fixed arguments. Q168–Q171 are
                        // skipped outright and add nothing to the query. Any other id reads the
                        // column named in S17F03 and is skipped when the import table lacks that
                        // column.
                        foreach (var item in listOfCodeReplacementS17)
                        {
                            switch (item.S17F00)
                            {
                                case "Q158":
                                    codeValueDS02 = row["FIELD26"].ConvertToString().JSubstring(0, 8); break;
                                case "Q128":
                                    codeValueDS02 = row["T42FLD01"].ConvertToString().JSubstring(0, 12); break;
                                case "Q135":
                                case "Q137":
                                    codeValueDS02 = row["FIELD01"].ConvertToString().JSubstring(4); break;
                                case "Q145":
                                    codeValueDS02 = row["FIELD01"].ConvertToString().JSubstring(0, 12); break;
                                case "Q178":
                                    codeValueDS02 = row["FIELD14"].ConvertToString().JSubstring(0, 12); break;
                                case "Q233":
                                    codeValueDS02 = row["PUJ002"].ConvertToString().JSubstring(0, 12); break;
                                case "Q262":
                                    codeValueDS02 = row["T44F01"].ConvertToString().JSubstring(0, 12); break;
                                case "Q378":
                                    codeValueDS02 = row["PUV005"].ConvertToString().JSubstring(0, 12); break;
                                case "Q168":
                                case "Q169":
                                case "Q170":
                                case "Q171":
                                    continue;
                                default:
                                    if (!dsDataToImport.Tables[dbfName].Columns.Contains(item.S17F03))
                                        continue;
                                    codeValueDS02 = row[item.S17F03].ConvertToString();
                                    break;
                            }

                            // Exact match on table name and old code; CH_03 of the match is the
                            // replacement. A duplicate pair makes SingleOrDefault throw.
                            CodeTable objCodeTable = objCommonHandler.listCodeTable.Where(i => i.CH_01 == item.S17F02 && i.CH_02 == codeValueDS02).SingleOrDefault();
                            
                            // RKACCT11 codes fall back to the first entry whose old code contains
                            // the value. If that yields nothing or a blank CH_03 and
                            // batch-location import is on, RKACCM21 entries are searched the same
                            // way, and that result replaces the earlier one even when it is null.
                            if (objCodeTable == null && item.S17F02 == GlobalDataHolder.MasterNames.RKACCT11.ToString())
                            {
                                objCodeTable = objCommonHandler.listCodeTable.Where(i => i.CH_01 == item.S17F02 && i.CH_02.Contains(codeValueDS02)).FirstOrDefault();
                                if (objCodeTable == null || string.IsNullOrWhiteSpace(objCodeTable.CH_03))
                                {
                                    if (objGlobal.objGlobalSetupData.IsBatchLocation_Import)
                                    {
                                        objCodeTable = objCommonHandler.listCodeTable.Where(i => i.CH_01 == GlobalDataHolder.MasterNames.RKACCM21.ToString() && i.CH_02.Contains(codeValueDS02)).FirstOrDefault();
                                    }
                                }
                            }

                            // S17F17 picks how the new value is written: "S" through the S17F18
                            // expression template, "M" through a memo processor, anything else as
                            // the plain CH_03 value into S17F03.
                            if (item.S17F17 == "S")
                            {
                                // A Q378 rule with no code table match adds no assignment.
                                if (!(item.S17F00 == "Q378" && objCodeTable == null))
                                {
                                    // The placeholder token becomes a quoted format slot filled
                                    // with CH_03, or an empty string when nothing matched. For
                                    // example the template PADR(ALLT(EVAL(#CHCUR# + ".CH_03")),12)
                                    // with CH_03 NEW01 becomes PADR('NEW01',12). Any other braces
                                    // in S17F18 are read by string.Format as placeholders.
                                    string replacedValue = item.S17F18.Replace("ALLT(EVAL(#CHCUR# + \".CH_03\"))", "'{0}'");
                                    replacedValue = string.Format(replacedValue, objCodeTable == null ? "" : objCodeTable.CH_03);
                                    // With a condition in S17F09 the assignment is wrapped in IIF
                                    // so the field keeps its own value when the condition is
                                    // false. In this branch the target column is S17F04, not
                                    // S17F03.
                                    if (!string.IsNullOrEmpty(item.S17F09))
                                    {
                                        queryList.Add(string.Format(" {0} = IIF( {1} , {2} , {3} )", item.S17F04, item.S17F09, replacedValue, item.S17F04));
                                    }
                                    else
                                    {
                                        queryList.Add(string.Format(" {0} = {1} ", item.S17F04, replacedValue));
                                    }
                                }
                            }
                            else if (item.S17F17 == "M")
                            {
                                // A new processor is created for each memo rule of each row.
                                SYS17MemoProcessor memProcccessor = new SYS17MemoProcessor(objGlobal, objCommonHandler);
                                string memoValue = "";
                                // The rule id selects the processor method and source columns; an
                                // id not listed leaves memoValue empty, and the assignment below
                                // still sets the field to an empty string.
                                switch (item.S17F00)
                                {
                                    case "Q103": memoValue = memProcccessor.M05_M03(Convert.ToString(row["FIELD03"]), false); break;
                                    case "Q111": memoValue = memProcccessor.DEX_T04_F03(Convert.ToString(row["FIELD01"]), false); break;
                                    case "Q112": memoValue = memProcccessor.MEX_T11_F31(Convert.ToString(row["FIELD01"]), false); break;
                                    case "Q122": memoValue = memProcccessor.DEX_T04_F03(Convert.ToString(row["FIELD01"]), true); break;
                                    case "Q123": memoValue = memProcccessor.MEX_T11_F31(Convert.ToString(row["FIELD01"]), true); break;
                                    case "Q126": memoValue = memProcccessor.SH_T04_F03(Convert.ToString(row["FIELD01"]), true); break;
                                    case "Q127": memoValue = memProcccessor.CL_T11_F91(Convert.ToString(row["FIELD01"]), true); break;
                                    case "Q184": memoValue = memProcccessor.M05_M03(Convert.ToString(row["FIELD03"]), true); break;
                                    case "Q196": memoValue = memProcccessor.T49_F02(Convert.ToString(row["T49F01"]), Convert.ToString(row["T49F00"]), true); break;
                                    case "Q207": memoValue = memProcccessor.T51_F02(Convert.ToString(row["T51F01"]), Convert.ToString(row["T51F09"]), Convert.ToString(row["T51F00"]), true); break;
                                    case "Q208": memoValue = memProcccessor.T51_F02(Convert.ToString(row["FIELD01"]), Convert.ToString(row["FIELD09"]), "D", false); break;
                                    case "Q214": memoValue = memProcccessor.MDI_F01(Convert.ToString(row["MDIF00"]), Convert.ToString(row["MDIF01"])); break;
                                    case "Q229": memoValue = memProcccessor.TDS_RepFld(Convert.ToString(row["TDSF00"]), Convert.ToString(row["TDSF09"]), "TDSF16", row); break;
                                    case "Q230": memoValue = memProcccessor.TDS_RepFld(Convert.ToString(row["TDSF00"]), Convert.ToString(row["TDSF09"]), "TDSF19", row); break;
                                    case "Q231": memoValue = memProcccessor.TDS_RepFld(Convert.ToString(row["TDSF00"]), Convert.ToString(row["TDSF09"]), "TDSF21", row); break;
                                    case "Q234": memoValue = memProcccessor.JW_T04_PUJ05(Convert.ToString(row["FIELD01"]), true); break;
                                    case "Q292": memoValue = memProcccessor.T51_F02(Convert.ToString(row["T51F01"]), Convert.ToString(row["T51F09"]), "F", false); break;
                                }

                                if (!string.IsNullOrEmpty(item.S17F09))
                                {
                                    // For Q207 rows whose T51F00 is "A", a conditional memo rule
                                    // adds neither an assignment nor a condition.
                                    if (!(item.S17F00 == "Q207" && row["T51F00"].ConvertToString() == "A"))
                                    {
                                        queryList.Add(string.Format(" {0} = IIF( {1} , '{2}' , {3} )", item.S17F03, item.S17F09, Sync_CommonHandler.QuoteText(memoValue), item.S17F03));

                                        // With several imported rows, the field's current value
                                        // from the row is added to the WHERE, quoted the same way
                                        // as the memo value.
                                        if (numofRecords > 1)
                                        {
                                            whereConditionList.Add(string.Format(updatePattern, item.S17F03, Sync_CommonHandler.QuoteText(row[item.S17F03].ConvertToString())));
                                        }
                                    }
                                }
                                else
                                {

                                    queryList.Add(string.Format(updatePattern, item.S17F03, Sync_CommonHandler.QuoteText(memoValue)));

                                    if (numofRecords > 1)
                                    {
                                        whereConditionList.Add(string.Format(updatePattern, item.S17F03, Sync_CommonHandler.QuoteText(row[item.S17F03].ConvertToString())));
                                    }
                                }
                            }
                            else
                            {
                                // Direct replacement writes CH_03 into S17F03; an old code with no
                                // match is written as an empty string.
                                if (!string.IsNullOrEmpty(item.S17F09))
                                {
                                    queryList.Add(string.Format(" {0} = IIF( {1} , '{2}' , {3} )", item.S17F03, item.S17F09, objCodeTable == null ? "" : objCodeTable.CH_03, item.S17F03));

                                    if (numofRecords > 1)
                                    {
                                        // Unlike the memo branch, the current value is put into
                                        // the condition without QuoteText.
                                        whereConditionList.Add(string.Format(updatePattern, item.S17F03, row[item.S17F03].ConvertToString()));
                                    }
                                }
                                else
                                {
                                    queryList.Add(string.Format(updatePattern, item.S17F03, objCodeTable == null ? "" : objCodeTable.CH_03));

                                    if (numofRecords > 1)
                                    {
                                        whereConditionList.Add(string.Format(updatePattern, item.S17F03, row[item.S17F03].ConvertToString()));
                                    }
                                }

                            }
                        }

                        // For RKACCT05 only, the update is limited to records past the stored
                        // count. A stored count of 150 adds RECNO() > 150; with no entry the bound
                        // is 0.
                        if (dbfName == GlobalDataHolder.MasterNames.RKACCT05.ToString())
                        {
                            RecordCountHolder recordCountDetails = listOfRecordCount.Where(i => i.DBFName == GlobalDataHolder.MasterNames.RKACCT05.ToString()).SingleOrDefault();
                            if (recordCountDetails == null)
                            {
                                recordCountDetails = new RecordCountHolder();
                                recordCountDetails.RecordCount = 0;
                            }
                            whereConditionList.Add(string.Format(" RECNO() > {0}", recordCountDetails.RecordCount));
                        }

                        // Each row's QueryInfo is added even when every rule was skipped and the
                        // SET list is empty.
                        string query = string.Format(queryPattern, dbfName, string.Join(",", queryList), string.Join(" AND ", whereConditionList));

                        QueryInfo objQueryInfo = new QueryInfo();
                        objQueryInfo.DBFName = dbfName;
                        objQueryInfo.Query = query;
                        // The separate lists are kept next to the assembled text so the caller can
                        // read the assignments and conditions apart.
                        objQueryInfo.listOfUpdateFields = queryList;
                        objQueryInfo.listOfWhereConditions = whereConditionList;

                        returnObject.Add(objQueryInfo);

                        objGlobal.WriteLog(LogType.Info, "Replacement Query : " + query, null);
                    }
                }
            }

            return returnObject;
        }

        /// <summary>
        /// Do code replacement for T43-F04, T43-F05, T43-F07(fo gen import)
        /// </summary>
        public void ReplaceCode_T43()
        {
            // For each imported RKACCT43 record with a mapped new code, the year-database records
            // already carrying that new code have their FIELD04, FIELD05 and FIELD07 references
            // rewritten. Each record is then saved by its record number.
            foreach (DataRow record in dsDataToImport.Tables[GlobalDataHolder.MasterNames.RKACCT43.ToString()].Rows)
            {
                string oldCode = record["FIELD01"].ConvertToString();
                // A missing mapping yields "" and the record is skipped; duplicate entries for the
                // same old code make SingleOrDefault throw.
                string newCode = objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == GlobalDataHolder.MasterNames.RKACCT43.ToString() && i.CH_02 == oldCode)
                    .Select(i => i.CH_03).SingleOrDefault() ?? "";

                if (!string.IsNullOrEmpty(newCode))
                {
                    // RECNO() is read as RNO so every later UPDATE targets one physical record.
                    DataTable dtRecordsToUpdate = objGlobal.dbHandler_Year.GetDataTable
                        (string.Format("SELECT *, RECNO() AS RNO FROM {0} WHERE FIELD01 = '{1}'", GlobalDataHolder.MasterNames.RKACCT43.ToString(), newCode));

                    foreach (DataRow rowToUpdate in dtRecordsToUpdate.Rows)
                    {
                        // oldCode now holds the database record's FIELD01, which is the value
                        // bound to the FIELD01 = ? condition of the FIELD07 update.
                        oldCode = rowToUpdate["FIELD01"].ConvertToString();
                        string field04 = rowToUpdate["FIELD04"].ConvertToString();
                        string field05 = rowToUpdate["FIELD05"].ConvertToString();
                        string field07 = rowToUpdate["FIELD07"].ConvertToString();
                        string field06 = rowToUpdate["FIELD06"].ConvertToString();

                        // FIELD04 is a comma list. For types T, Y and R in FIELD06 every item is
                        // mapped through RKACCT43 child codes; for other types only the first item
                        // is mapped, through RKACCT41.
                        if (!string.IsNullOrWhiteSpace(field04))
                        {
                            string[] splittedItems = field04.Split(',');
                            if (splittedItems.Length > 0)
                            {
                                if (field06 == GlobalDataHolder.RKACCT43_T42F39_Values.T.ToString()
                                    || field06 == GlobalDataHolder.RKACCT43_T42F39_Values.Y.ToString()
                                    || field06 == GlobalDataHolder.RKACCT43_T42F39_Values.R.ToString())
                                {
                                    for (int i = 0; i < splittedItems.Length; i++)
                                    {
                                        if (!string.IsNullOrWhiteSpace(splittedItems[i]))
                                        {
                                            string NewMasterCode = objCommonHandler.listChildCodeTable.Where
                                                (j => j.CH_01 == GlobalDataHolder.MasterNames.RKACCT43.ToString()
                                                && j.CH_02 == splittedItems[i]).Select(j => j.CH_03).SingleOrDefault() ?? "";

                                            // Replace works on substrings across the whole field,
                                            // and an unmapped item is replaced by "". For example
                                            // "A1,B2" with only A1 mapped to X9 becomes "X9,".
                                            field04 = field04.Replace(splittedItems[i], NewMasterCode);
                                        }
                                    }
                                }
                                else
                                {
                                    if (!string.IsNullOrWhiteSpace(splittedItems[0]))
                                    {
                                        string NewMasterCode = objCommonHandler.listChildCodeTable.Where
                                        (j => j.CH_01 == GlobalDataHolder.MasterNames.RKACCT41.ToString()
                                        && j.CH_02 == splittedItems[0]).Select(j => j.CH_03).SingleOrDefault() ?? "";
                                        field04 = field04.Replace(splittedItems[0], NewMasterCode);
                                    }
                                }
                            }

                            // FIELD04 is written back whenever it was non-blank, changed or not.
                            objGlobal.dbHandler_Year.ExecQuery(string.Format("UPDATE {0} SET {1} = '{2}' WHERE RECNO() = {3} ", GlobalDataHolder.MasterNames.RKACCT43.ToString(), "FIELD04", field04, rowToUpdate["RNO"].ConvertToString()));
                        }
                        if (!string.IsNullOrWhiteSpace(field05))
                        {
                            // FIELD05 is a comma list. For types C, S and L every item is mapped
                            // through RKACCT41; for other types only the first item is mapped,
                            // through RKACCM01.
                            string[] splittedItems = field05.Split(',');
                            if (splittedItems.Length > 0)
                            {
                                if (field06 == GlobalDataHolder.RKACCT43_T42F39_Values.C.ToString()
                                    || field06 == GlobalDataHolder.RKACCT43_T42F39_Values.S.ToString()
                                    || field06 == GlobalDataHolder.RKACCT43_T42F39_Values.L.ToString())
                                {
                                    for (int i = 0; i < splittedItems.Length; i++)
                                    {
                                        if (!string.IsNullOrWhiteSpace(splittedItems[i]))
                                        {
                                            // Items longer than 12 characters are cut with
                                            // JSubstring(0, 12) before lookup, and that cut value
                                            // is what gets replaced in the field.
                                            string oldCode2 = splittedItems[i].Length > 12 ? splittedItems[i].JSubstring(0, 12) : splittedItems[i];

                                            string NewMasterCode = objCommonHandler.listChildCodeTable.Where
                                                (j => j.CH_01 == GlobalDataHolder.MasterNames.RKACCT41.ToString()
                                                && j.CH_02 == oldCode2).Select(j => j.CH_03).SingleOrDefault() ?? "";

                                            #region getting client code as it is from foreign company account

                                            if (string.IsNullOrEmpty(NewMasterCode))
                                            {
                                                // Without a mapping, EI_CHGUID of the imported
                                                // record is searched. Its entries are '#'-separated
                                                // "code,guid" pairs, and the guid of a matching pair
                                                // is resolved through RKACCGID in the company
                                                // database. For "C001,G1#C002,G2" and code C002,
                                                // FIELD02 is read where FIELD03 is 'G2'. A later
                                                // matching pair overwrites an earlier one.
                                                string[] guidArray = record["EI_CHGUID"].ConvertToString().Split(new string[] { "#" }, StringSplitOptions.RemoveEmptyEntries);

                                                foreach (string chGuid in guidArray)
                                                {
                                                    string[] codeArray = chGuid.Split(',');
                                                    if (codeArray.Length == 2 && codeArray[0] == oldCode2)
                                                    {
                                                        NewMasterCode = objGlobal.dbHandler_Company
                                                            .GetFieldValue(string.Format("SELECT FIELD02 FROM RKACCGID WHERE FIELD03 = '{0}' ", codeArray[1])).ConvertToString();
                                                    }
                                                }
                                            }

                                            #endregion

                                            // Here an item is replaced only when both codes are
                                            // non-blank, so unmapped items stay as they were.
                                            if (!string.IsNullOrWhiteSpace(oldCode2) && !string.IsNullOrWhiteSpace(NewMasterCode))
                                                field05 = field05.Replace(oldCode2, NewMasterCode);
                                        }
                                    }
                                }
                                else
                                {
                                    // Only the first item is looked up, cut to 8 characters when
                                    // longer.
                                    string oldCode2 = splittedItems[0].Length > 8 ? splittedItems[0].JSubstring(0, 8) : splittedItems[0];

                                    string newMasterCode = objCommonHandler.listChildCodeTable.Where
                                        (i => i.CH_01 == GlobalDataHolder.MasterNames.RKACCM01.ToString()
                                        && i.CH_02 == oldCode2).Select(i => i.CH_03).SingleOrDefault() ?? "";

                                    if (!string.IsNullOrWhiteSpace(oldCode2) && !string.IsNullOrWhiteSpace(newMasterCode))
                                        field05 = field05.Replace(oldCode2, newMasterCode);
                                }
                            }

                            // Values up to 255 characters are written in one UPDATE. Longer values
                            // are split by SplitInChunkAnyLength(250): the first piece is assigned
                            // and each later piece is appended with FIELD05 + '...', in list
                            // order.
                            if (field05.Length <= 255)
                                objGlobal.dbHandler_Year.ExecQuery(string.Format("UPDATE {0} SET {1} = '{2}' WHERE RECNO() = {3} ",
                                                GlobalDataHolder.MasterNames.RKACCT43.ToString(), "FIELD05", field05, rowToUpdate["RNO"].ConvertToString()));
                            else
                            {
                                List<string> listOfValues = field05.SplitInChunkAnyLength(250);
                                string queryPattern = "UPDATE {0} SET {1} WHERE RECNO() = {2}";

                                for (int i = 0; i < listOfValues.Count; i++)
                                {
                                    string queryField = "";
                                    if (i == 0)
                                        queryField = string.Format(queryPattern, GlobalDataHolder.MasterNames.RKACCT43.ToString(),
                                        string.Format("{0} = '{1}'", "FIELD05", listOfValues[i]), rowToUpdate["RNO"].ConvertToString());
                                    else
                                        queryField = string.Format(queryPattern, GlobalDataHolder.MasterNames.RKACCT43.ToString(),
                                                        string.Format("{0} = {0} + '{1}'", "FIELD05", listOfValues[i]), rowToUpdate["RNO"].ConvertToString());

                                    objGlobal.dbHandler_Year.ExecQuery(queryField);
                                }
                            }
                        }

                        // Only FIELD07 values holding a TDS_CERTI or EX_PAY part are processed.
                        // The object is filled by the call with true, its TDS_CERTI and EX_PAY
                        // parts are edited, and after the call with false its FIELD07 is what gets
                        // written.
                        if (field07.Contains(GlobalDataHolder._RKACCT43__FIELD07.TDS_CERTI.ToString())
                            || field07.Contains(GlobalDataHolder._RKACCT43__FIELD07.EX_PAY.ToString()))
                        {
                            RKACCT43_FIELD07 objRKACCT43_FIELD07 = new RKACCT43_FIELD07();
                            objRKACCT43_FIELD07.FIELD07 = field07;
                            objGlobal.Extract_Generate_T43_Field07(objRKACCT43_FIELD07, field06, true);

                            if (!string.IsNullOrWhiteSpace(objRKACCT43_FIELD07.TDS_CERTI))
                            {
                                // TDS_CERTI is a comma list; each item's first 8 characters are
                                // mapped through RKACCT43 child codes.
                                string[] splittedItems = objRKACCT43_FIELD07.TDS_CERTI.Split(',');

                                if (splittedItems.Length > 0)
                                {
                                    for (int i = 0; i < splittedItems.Length; i++)
                                    {
                                        if (!string.IsNullOrWhiteSpace(splittedItems[i]))
                                        {
                                            string oldCode2 = splittedItems[i].Length > 8 ? splittedItems[i].JSubstring(0, 8) : splittedItems[i];
                                            string newMasterCode = objCommonHandler.listChildCodeTable.Where
                                                (j => j.CH_01 == GlobalDataHolder.MasterNames.RKACCT43.ToString()
                                                && j.CH_02 == oldCode2).Select(j => j.CH_03).SingleOrDefault() ?? "";

                                            if (!string.IsNullOrWhiteSpace(oldCode2) && !string.IsNullOrWhiteSpace(newMasterCode))
                                                objRKACCT43_FIELD07.TDS_CERTI = objRKACCT43_FIELD07.TDS_CERTI.Replace(oldCode2, newMasterCode);

                                        }
                                    }
                                }
                            }

                            if (!string.IsNullOrWhiteSpace(objRKACCT43_FIELD07.EX_PAY))
                            {
                                // EX_PAY items are separated by "##"; each item's first 8
                                // characters are mapped through RKACCM01, with the same EI_CHGUID
                                // fallback used for FIELD05.
                                string[] splittedItems = objRKACCT43_FIELD07.EX_PAY.Split(new string[] { "##" }, StringSplitOptions.RemoveEmptyEntries);

                                if (splittedItems.Length > 0)
                                {
                                    for (int i = 0; i < splittedItems.Length; i++)
                                    {
                                        if (!string.IsNullOrWhiteSpace(splittedItems[i]))
                                        {
                                            string oldCode2 = splittedItems[i].Length > 8 ? splittedItems[i].JSubstring(0, 8) : splittedItems[i];
                                            string newMasterCode = objCommonHandler.listChildCodeTable.Where
                                                (j => j.CH_01 == GlobalDataHolder.MasterNames.RKACCM01.ToString()
                                                && j.CH_02 == oldCode2).Select(j => j.CH_03).SingleOrDefault() ?? "";

                                            #region getting client code as it is from foreign company account

                                            if (string.IsNullOrEmpty(newMasterCode))
                                            {
                                                string[] guidArray = record["EI_CHGUID"].ConvertToString().Split(new string[] { "#" }, StringSplitOptions.RemoveEmptyEntries);

                                                foreach (string chGuid in guidArray)
                                                {
                                                    string[] codeArray = chGuid.Split(',');
                                                    if (codeArray.Length == 2 && codeArray[0] == oldCode2)
                                                    {
                                                        newMasterCode = objGlobal.dbHandler_Company
                                                            .GetFieldValue(string.Format("SELECT FIELD02 FROM RKACCGID WHERE FIELD03 = '{0}' ", codeArray[1])).ConvertToString();
                                                    }
                                                }
                                            }

                                            #endregion

                                            if (!string.IsNullOrWhiteSpace(oldCode2) && !string.IsNullOrWhiteSpace(newMasterCode))
                                                objRKACCT43_FIELD07.EX_PAY = objRKACCT43_FIELD07.EX_PAY.Replace(oldCode2, newMasterCode);
                                        }
                                    }
                                }
                            }
                            objGlobal.Extract_Generate_T43_Field07(objRKACCT43_FIELD07, field06, false);

                            // FIELD07 goes through a parameter instead of string formatting; the
                            // where parameter FIELD01 fills the ? in the condition passed below.
                            objGlobal.dbHandler_Year._params.Add("FIELD07", objRKACCT43_FIELD07.FIELD07);
                            objGlobal.dbHandler_Year._whereParams.Add("FIELD01", oldCode);

                            objGlobal.dbHandler_Year.ExecuteQueryWithParameters(GlobalDataHolder.MasterNames.RKACCT43.ToString(), "FIELD01 = ? AND RECNO() = " + rowToUpdate["RNO"].ConvertToString());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each imported RKACCM24 record, its EI_GUID is resolved to a new code in the company
        /// RKACCGID. FIELD01 and FIELD02 of RKACCM25 records whose FIELD31 equals that code are
        /// rebuilt piece by piece.
        /// </summary>
        public void ReplaceCode_M25()
        {
            string ei_GuID = "";
            foreach (DataRow record in dsDataToImport.Tables[GlobalDataHolder.MasterNames.RKACCM24.ToString()].Rows)
            {
                ei_GuID = record["EI_GUID"].ConvertToString();

                // ALLTRIM on FIELD03 lets stored GUIDs padded with spaces still match; a blank
                // result skips the record.
                string newCode = objGlobal.dbHandler_Company.GetFieldValue(string.Format("SELECT FIELD02 FROM RKACCGID WHERE ALLTRIM(FIELD03)='{0}'", ei_GuID)).ConvertToString();

                if (!string.IsNullOrWhiteSpace(newCode))
                {
                    DataTable dtRecordsToUpdate = objGlobal.dbHandler_Year.GetDataTable
                        (string.Format("SELECT *, RECNO() AS RNO FROM {0} WHERE FIELD31 = '{1}'", GlobalDataHolder.MasterNames.RKACCM25.ToString(), newCode));

                    foreach (DataRow rowToUpdate in dtRecordsToUpdate.Rows)
                    {

                        // Both fields are read as pieces from SplitInChunk(8), each one an old
                        // code.
                        List<string> arFields1 = rowToUpdate["FIELD01"].ConvertToString().SplitInChunk(8);
                        List<string> arFields2 = rowToUpdate["FIELD02"].ConvertToString().SplitInChunk(8);

                        string field01Value = "";
                        string field02Value = "";

                        foreach (string fieldValue in arFields1)
                        {
                            // Each piece is found by FIELD02 in the imported RKACCGID table, and
                            // that row's GUID in FIELD03 is resolved to the new code in the
                            // company RKACCGID. Pieces with no match on either side are dropped,
                            // so for example "AAAAAAAABBBBBBBB" with only AAAAAAAA resolvable
                            // becomes just its new code.
                            DataRow[] drCodes = dsDataToImport.Tables["RKACCGID"].Select(string.Format(" FIELD02 = '{0}'", fieldValue));

                            if (drCodes != null && drCodes.Length > 0)
                            {
                                // newCode is reused here; the records to update were already
                                // loaded, so overwriting it does not change which records are
                                // processed.
                                newCode = objGlobal.dbHandler_Company.GetFieldValue(string.Format("SELECT FIELD02 FROM RKACCGID WHERE ALLTRIM(FIELD03)='{0}'", drCodes[0]["FIELD03"].ConvertToString())).ConvertToString();
                                if (!string.IsNullOrWhiteSpace(newCode))
                                {
                                    field01Value = field01Value + newCode;
                                }
                            }
                        }

                        foreach (string fieldValue in arFields2)
                        {
                            DataRow[] drCodes = dsDataToImport.Tables["RKACCGID"].Select(string.Format(" FIELD02 = '{0}'", fieldValue));

                            if (drCodes != null && drCodes.Length > 0)
                            {
                                newCode = objGlobal.dbHandler_Company.GetFieldValue(string.Format("SELECT FIELD02 FROM RKACCGID WHERE ALLTRIM(FIELD03)='{0}'", drCodes[0]["FIELD03"].ConvertToString())).ConvertToString();
                                if (!string.IsNullOrWhiteSpace(newCode))
                                {
                                    field02Value = field02Value + newCode;
                                }
                            }
                        }

                        // Both fields are always overwritten, with an empty string when no piece
                        // resolved.
                        objGlobal.dbHandler_Year.ExecQuery(
                            string.Format("UPDATE {0} SET FIELD01 = '{1}' , FIELD02='{2}' WHERE RECNO() = {3} ",
                            GlobalDataHolder.MasterNames.RKACCM25.ToString(), field01Value, field02Value,
                            rowToUpdate["RNO"].ConvertToString()));
                    }
                }
            }
        }

        /// <summary>
        /// Rewrites FIELD01 of RKACCT11 records numbered above the stored RKACCT11 count, first
        /// from RKACCT11 child codes and then from RKACCM21 child codes.
        /// </summary>
        public void ReplaceCode_T11F01()
        {
            // With no RKACCT11 entry the bound is 0, so every record is eligible.
            RecordCountHolder recordCountDetails = listOfRecordCount.Where(i => i.DBFName == GlobalDataHolder.MasterNames.RKACCT11.ToString()).SingleOrDefault();

            if (recordCountDetails == null)
            {
                recordCountDetails = new RecordCountHolder();
                recordCountDetails.RecordCount = 0;
            }

            // CH_02 here is the whole composite FIELD01 + FIELD08 + FIELD13 value, and entries
            // with a blank new code are skipped.
            foreach (CodeTable child in objCommonHandler.listChildCodeTable
                .Where(l => l.CH_01 == GlobalDataHolder.MasterNames.RKACCT11.ToString()))
            {
                if (!string.IsNullOrWhiteSpace(child.CH_03))
                {
                    objGlobal.dbHandler_Year.ExecQuery(string.Format("UPDATE RKACCT11 SET FIELD01 = '{0}' " +
                    "WHERE FIELD01 + FIELD08 + FIELD13 = '{1}' AND RECNO() > {2} ", child.CH_03, child.CH_02, recordCountDetails.RecordCount));
                }
            }

            // Runs after the first pass and matches FIELD01 alone, so a value set by the first
            // pass can be matched again here. Entries with a blank CH_03 are not skipped, so such
            // a match sets FIELD01 to an empty string.
            foreach (CodeTable product in objCommonHandler.listChildCodeTable.Where(l => l.CH_01 == GlobalDataHolder.MasterNames.RKACCM21.ToString()))
            {
                objGlobal.dbHandler_Year.ExecQuery(string.Format("UPDATE RKACCT11 SET FIELD01 = '{0}' " +
                    "WHERE FIELD01 = '{1}' AND RECNO() > {2} ", product.CH_03, product.CH_02, recordCountDetails.RecordCount));
            }
        }
    }
}
