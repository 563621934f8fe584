/*
 * Reads stored memo text from the year database (or from a row the caller supplies) and, when a
 * Sync_CommonHandler was given, rewrites the codes embedded in that text using its
 * listChildCodeTable. Each entry there pairs a table name (CH_01) and an old code (CH_02) with a
 * new code (CH_03). Each mapping method first splits the memo by its own delimiters to find
 * candidate codes. It then looks each candidate up and runs String.Replace over the whole memo, so
 * every occurrence of a matched code changes, not just the one split out. Quote characters in SQL
 * inputs are doubled by EscapeSqlLiteral before being formatted into the query text.
 */
using RenteZo;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;


namespace GarveRen
{
    public class RKSYS17
    {
        public string S17F00 { get; set; }
        public string S17F01 { get; set; }
        public string S17F02 { get; set; }
        public string S17F03 { get; set; }
        public string S17F04 { get; set; }
        public string S17F05 { get; set; }
        public string S17F06 { get; set; }
        public string S17F07 { get; set; }
        public string S17F08 { get; set; }
        public string S17F09 { get; set; }
        public int S17F10 { get; set; }
        public bool S17F11 { get; set; }
        public bool S17F12 { get; set; }
        public string S17F13 { get; set; }
        public bool S17F14 { get; set; }
        public string S17F15 { get; set; }
        public string S17F16 { get; set; }
        public string S17F17 { get; set; }
        public string S17F18 { get; set; }
        public string S17F20 { get; set; }
    }

    public class MultiMasterModel
    {
        public bool IsMultiMaster { get; set; }
        public string CodeFieldName { get; set; }
        public string MultiMasterFieldName { get; set; }
        public DataTable dt { get; set; }
    }

    public class SYS17Helper
    {
        public string CodeFieldName { get; set; }
        public string Condition { get; set; }
    }

    internal class SYS17MemoProcessor
    {
        /// <summary>
        /// Optional. When it is null, every mapping branch below is skipped and memos come back
        /// exactly as read.
        /// </summary>
        Sync_CommonHandler objCommonHandler;
        GlobalDataHolder objGlobal;

        /// <summary>
        /// The common handler defaults to null, which makes the processor return memos without
        /// mapping any codes.
        /// </summary>
        public SYS17MemoProcessor(GlobalDataHolder objGlobal, Sync_CommonHandler objCommonHandler = null)
        {
            this.objCommonHandler = objCommonHandler;
            this.objGlobal = objGlobal;
        }

        public string M05_M03(string field03, bool isCalledForCodeReplacement)
        {
            return null;
        }

        public string DEX_T04_F03(string field01, bool isWriteMode)
        {
            //Return if DBF file does not exist
            string accountTable = Path.Combine(objGlobal.YearFilePath, "RKACCT04.DBF");
            if (!File.Exists(accountTable))
                return null;

            var dt = objGlobal.GetData("RKACCT04", string.Format("SELECT * FROM {0} WHERE FIELD01 = '{1}'", "RKACCT04", EscapeSqlLiteral(field01)));
            return null;
        }

        public string MEX_T11_F31(string field31, bool lWriteMode)
        {
            return null;
        }
        #region Process EX_T49_F02      
        public string SH_T04_F03(string voucherCode, bool lWriteMode)
        {
            return null;
        }

        public string CL_T11_F91(string field03, bool lWriteMode)
        {
            return "";
        }

        /// <summary>
        /// Journal batch processor : Map CodeType
        /// </summary>
        public string JW_T45(string batchCode, bool isWriteMode, string codeField)
        {
            // Starts empty, so a missing RKACCT45 row yields "" rather than null.
            string oldCodes = "";
            // Only the first returned row is used, even if several rows share the batch code.
            var dt = objGlobal.dbHandler_Year.GetDataTable(string.Format("SELECT * FROM {0} WHERE FIELD01 = '{1}' ", "RKACCT45", EscapeSqlLiteral(batchCode)));
            if (dt != null && dt.Rows.Count > 0)
            {
                // codeField picks which column of the batch row holds the code list, so one method
                // serves several code columns.
                oldCodes = dt.Rows[0][codeField].ConvertToString();
                if (!string.IsNullOrEmpty(oldCodes) && objCommonHandler != null)
                {
                    // "#$#" separates code groups and commas separate codes within a group. For
                    // example, "A,B#$#C" gives the groups "A,B" and "C", and then the codes A, B
                    // and C.
                    var arrCodeTables = oldCodes.Split(new string[] { "#$#" }, StringSplitOptions.RemoveEmptyEntries);

                    foreach (var CodeTable in arrCodeTables)
                    {
                        var splitedItems = CodeTable.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        for (int j = 0; j < splitedItems.Length; j++)
                        {
                            var oldCode = splitedItems[j];
                            // The lookup key is the JSubstring(0, 12) part of each code.
                            // SingleOrDefault throws if two RKACCT41 entries share that key, and
                            // returns null when none does.
                            var mappedTable = objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "RKACCT41" &&
                             i.CH_02 == oldCode.JSubstring(0, 12)).SingleOrDefault();
                            if (mappedTable != null)
                            {
                                // Replace acts on the whole string. If the same code appears in
                                // two groups, the first match rewrites both occurrences, and the
                                // later Replace then finds nothing left to change.
                                oldCodes = oldCodes.Replace(oldCode.JSubstring(0, 12), mappedTable.CH_03);
                            }
                        }
                    }
                }
            }
            return oldCodes;
        }

        /// <summary>
        /// To Process T51
        /// </summary>
        public string T51_F02(string voucherCode, string entryNo, string identificationFlag, bool isWriteMode)
        {
            // Stays "" when no RKACCT51 row matches the flag, voucher and entry number.
            string memoField = "";
            var dt = objGlobal.dbHandler_Year.GetDataTable(string.Format(@"SELECT * FROM RKACCT51 WHERE 
                                T51F00 = '{0}' AND T51F01 = '{1}' AND T51F09 = '{2}'",
                                EscapeSqlLiteral(identificationFlag), EscapeSqlLiteral(voucherCode), EscapeSqlLiteral(entryNo)));
            if (dt != null && dt.Rows.Count > 0)
            {
                // Trailing padding is trimmed before the memo is compared or returned.
                memoField = Convert.ToString(dt.Rows[0]["T51F02C"]).TrimEnd();
                // Only flag "C" in write mode maps codes, and only the voucher code itself is
                // replaced; with any other flag or in read mode the memo is returned as stored.
                if (identificationFlag == "C" && !string.IsNullOrEmpty(memoField) && isWriteMode)
                {
                    if (objCommonHandler != null)
                    {
                        // The voucher code as passed in is the lookup key, and it is also the text
                        // replaced inside the memo.
                        var mappedTable = objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "RKACCT41" && i.CH_02 == voucherCode).SingleOrDefault();
                        if (mappedTable != null)
                        {
                            memoField = memoField.Replace(voucherCode, mappedTable.CH_03);
                        }
                    }
                }
            }

            return memoField;
        }

        /// <summary>
        /// TDS map account and sub account codes.
        /// </summary>
        public string TDS_RepFld(string voucherCode, string entryNo, string fieldName, DataRow rowTDS)
        {
            // Returned as "" when rowTDS is null, with no database access at all.
            string memoField = "";
            if (rowTDS != null)
            {
                // fieldName selects the memo column to read; the code below maps TDSF19 and TDSF16
                // and returns any other column trimmed but unchanged.
                memoField = Convert.ToString(rowTDS[fieldName]).TrimEnd();
                if (!string.IsNullOrEmpty(memoField) && objCommonHandler != null)
                {
                    // Codes in the TDS memo are comma separated; empty entries are dropped and
                    // blank ones skipped below.
                    var arrChildCodes = memoField.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    if (arrChildCodes != null && arrChildCodes.Length > 0)
                    {
                        foreach (var oldCode in arrChildCodes)
                        {
                            if (!string.IsNullOrWhiteSpace(oldCode))
                            {
                                if (fieldName == "TDSF19" || fieldName == "TDSF19")
                                {
                                    // Sub-account codes are mapped through RKACCT43 entries.
                                    var newCode = objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "RKACCT43" && i.CH_02 == oldCode).Select(i => i.CH_03).SingleOrDefault();
                                    // An unmapped code becomes "", so the Replace below deletes it
                                    // from the memo. For example, "A1,B2" with only A1 mapped to
                                    // N1 becomes "N1,".
                                    if (newCode == null)
                                        newCode = "";

                                    // New codes longer than 12 characters are cut to their first
                                    // 12 before replacing.
                                    memoField = memoField.Replace(oldCode, ((newCode.Length > 12 ?
                                                 newCode.Substring(0, 12) : newCode)));
                                }
                                if (fieldName == "TDSF16")
                                {
                                    // Account codes are mapped through RKACCT41 entries; a missing
                                    // entry gives "" and triggers the fallback below.
                                    var newCode = objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "RKACCT41" && i.CH_02 == oldCode).Select(i => i.CH_03).SingleOrDefault() ?? "";

                                    if (string.IsNullOrEmpty(newCode))
                                    {
                                        // The fallback reads EI_CHGUID as "#"-separated
                                        // "oldCode,id" pairs. Pairs without exactly two parts are
                                        // ignored, and for a matching pair the new code is FIELD02
                                        // of the RKACCGID row in the company database.
                                        var tables = rowTDS["EI_CHGUID"].ConvertToString().Split(new string[] { "#" }, StringSplitOptions.RemoveEmptyEntries);
                                        foreach (var table in tables)
                                        {
                                            var items = table.Split(new char[] { ',' });
                                            if (items.Length == 2)
                                            {
                                                // If several pairs match the same old code, the last
                                                // one read decides the new code.
                                                if (items[0] == oldCode)
                                                {
                                                    newCode = objGlobal.dbHandler_Company.GetFieldValue(string.Format("SELECT FIELD02 FROM RKACCGID WHERE FIELD03 = '{0}' ", EscapeSqlLiteral(items[1]))).ConvertToString();
                                                }
                                            }
                                        }
                                    }

                                    // Unlike the TDSF19 branch, the searched text is the
                                    // JSubstring(0, 12) part of the old code. The replacement is
                                    // still capped at 12 characters.
                                    memoField = memoField.Replace(oldCode.JSubstring(0, 12), ((newCode.Length > 12 ?
                                                newCode.Substring(0, 12) : newCode)));
                                }
                            }
                        }
                    }
                }
            }

            return memoField;
        }

        /// <summary>
        /// Reads T49F02C for the flag and voucher. The memo is rewritten only in write mode for
        /// flags "D", "E" and "F", and is returned trimmed but unescaped. Like the other methods,
        /// this one maps only when objCommonHandler is set.
        /// </summary>
        public string T49_F02(string voucherCode, string identificationFlag, bool isWriteMode)
        {
            string memoField = "";
            // The row is selected by flag (T49F00) and voucher (T49F01), and only the first match
            // is used.
            var dt = objGlobal.dbHandler_Year.GetDataTable(string.Format("SELECT * FROM {0} WHERE T49F00 = '{1}' AND T49F01 = '{2}' ",
                                                           "RKACCT49", EscapeSqlLiteral(identificationFlag), EscapeSqlLiteral(voucherCode)));
            if (dt != null && dt.Rows.Count > 0)
            {
                memoField = Convert.ToString(dt.Rows[0]["T49F02C"]).TrimEnd();
                if (identificationFlag == "D" && !string.IsNullOrEmpty(memoField) && isWriteMode && objCommonHandler != null)
                {
                    // Flag "D" memos are rows joined by "~R~" with codes inside each row joined by
                    // "~C~". Every code in every row is looked up against RKACCT41.
                    var oldCodes = memoField.Split(new string[] { "~R~" }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var ocode in oldCodes)
                    {
                        var splitedItems = ocode.Split(new string[] { "~C~" }, StringSplitOptions.RemoveEmptyEntries);
                        for (int j = 0; j < splitedItems.Length; j++)
                        {
                            var oldCode = splitedItems[j];
                            var mappedTable = objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "RKACCT41" && i.CH_02 == oldCode).SingleOrDefault();
                            if (mappedTable != null)
                            {
                                memoField = memoField.Replace(oldCode, mappedTable.CH_03);
                            }
                        }
                    }
                }
                // The flags are exclusive, so at most one of the "D", "E" and "F" blocks changes
                // the memo.
                if (identificationFlag == "E" && !string.IsNullOrEmpty(memoField) && isWriteMode && objCommonHandler != null)
                {
                    var oldCodes = memoField.Split(new string[] { "~R~" }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var ocode in oldCodes)
                    {
                        //Different debit and credit codes are seperated by '~C~'
                        var splitedItems = ocode.Split(new string[] { "~C~" }, StringSplitOptions.RemoveEmptyEntries);
                        // For "E", a code's position in its row picks the lookup tables. The first
                        // is an account (RKACCT41), and the second and third are each tried
                        // against RKACCM21 and RKACCM71. Any items after the third are left as
                        // they are.
                        CodeTable mappedTable;
                        //Divide splitted items in threes seperated by '~C~'
                        if (splitedItems.Length >= 1)
                        {
                            //Map first item as account code
                            mappedTable = objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "RKACCT41" && i.CH_02 == splitedItems[0]).SingleOrDefault();
                            if (mappedTable != null)
                            {
                                memoField = memoField.Replace(splitedItems[0], mappedTable.CH_03);
                            }
                        }
                        if (splitedItems.Length > 1)
                        {
                            //Map second item as project
                            mappedTable = objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "RKACCM21" && i.CH_02 == splitedItems[1]).SingleOrDefault();
                            if (mappedTable != null)
                            {
                                memoField = memoField.Replace(splitedItems[1], mappedTable.CH_03);
                            }

                            //Map second item as sub account
                            mappedTable = objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "RKACCM71" && i.CH_02 == splitedItems[1]).SingleOrDefault();
                            if (mappedTable != null)
                            {
                                memoField = memoField.Replace(splitedItems[1], mappedTable.CH_03);
                            }
                        }
                        if (splitedItems.Length > 2)
                        {
                            //Map third as sub account
                            mappedTable = objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "RKACCM71" && i.CH_02 == splitedItems[2]).SingleOrDefault();
                            if (mappedTable != null)
                            {
                                memoField = memoField.Replace(splitedItems[2], mappedTable.CH_03);
                            }

                            //Map third as project
                            mappedTable = objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "RKACCM21" && i.CH_02 == splitedItems[2]).SingleOrDefault();
                            if (mappedTable != null)
                            {
                                memoField = memoField.Replace(splitedItems[2], mappedTable.CH_03);
                            }
                        }
                    }
                }
                else if (identificationFlag == "F" && !string.IsNullOrEmpty(memoField) && isWriteMode && objCommonHandler != null)
                {
                    // Flag "F" memos are plain comma lists, and here the lookup key and replaced
                    // text are the JSubstring(0, 8) part of each code rather than 12.
                    var oldCodes = memoField.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    for (int j = 0; j < oldCodes.Length; j++)
                    {
                        var oldCode = oldCodes[j];
                        var mappedTable = objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "RKACCT41" &&
                         i.CH_02 == oldCode.JSubstring(0, 8)).SingleOrDefault();
                        if (mappedTable != null)
                        {
                            memoField = memoField.Replace(oldCode.JSubstring(0, 8), mappedTable.CH_03);
                        }
                    }
                }
            }

            return memoField;
        }

        /// <summary>
        /// To process MDI
        /// </summary>
        public string MDI_F01(string MDIF00, string MDIF01)
        {
            string memoField = "";
            // Both MDIF00 and MDIF01 filter the row, so the memo read back is the stored MDIF01
            // value for that key.
            var dt = objGlobal.dbHandler_Year.GetDataTable(string.Format("SELECT * FROM {0} WHERE MDIF00 = '{1}' AND MDIF01 = '{2}'",
                                                           "RKACCMDI", EscapeSqlLiteral(MDIF00), EscapeSqlLiteral(MDIF01)));
            if (dt != null && dt.Rows.Count > 0)
            {
                // Unlike the other readers, this value is not trimmed, so any stored padding stays
                // in the returned text.
                memoField = dt.Rows[0]["MDIF01"].ConvertToString();
                if (!string.IsNullOrEmpty(memoField) && objCommonHandler != null)
                {
                    // RKACCM01 is tried first, and RKACCM21 is consulted only when RKACCM01 has no
                    // entry for the code.
                    var mappedTable = objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "RKACCM01" && i.CH_02 == MDIF01).SingleOrDefault();
                    if (mappedTable != null)
                    {
                        memoField = memoField.Replace(MDIF01, mappedTable.CH_03);
                    }
                    else
                    {
                        mappedTable = objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "RKACCM21" && i.CH_02 == MDIF01).SingleOrDefault();
                        if (mappedTable != null)
                        {
                            memoField = memoField.Replace(MDIF01, mappedTable.CH_03);
                        }
                    }
                }
            }

            return memoField;
        }

        public string JW_T04_PUJ05(string voucherCode, bool isWriteMode)
        {
            string oldCodes = "";
            // NOT EMPTY(PUJ005) keeps rows with a blank PUJ005 out of the result, so such vouchers
            // return "".
            var dt = objGlobal.dbHandler_Year.GetDataTable(string.Format("SELECT * FROM RKACCT04 WHERE FIELD01 = '{0}' AND NOT EMPTY(PUJ005)", EscapeSqlLiteral(voucherCode)));
            if (dt != null && dt.Rows.Count > 0)
            {
                oldCodes = Convert.ToString((dt.Rows[0]["PUJ005"]));
                if (!string.IsNullOrEmpty(oldCodes) && objCommonHandler != null)
                {
                    // PUJ005 holds rows separated by "^R", with items inside each row separated by
                    // "^C".
                    var arrCodeTables = oldCodes.Split(new string[] { "^R" }, StringSplitOptions.RemoveEmptyEntries);

                    foreach (var ocode in arrCodeTables)
                    {
                        var listOfSepratedItems = ocode.Split(new string[] { "^C" }, StringSplitOptions.RemoveEmptyEntries);
                        if (listOfSepratedItems != null && listOfSepratedItems.Length > 0)
                        {
                            // The first item of each row is an account, and its JSubstring(0, 12)
                            // part is both the RKACCT41 lookup key and the replaced text.
                            var mappedTable = objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "RKACCT41" &&
                             i.CH_02 == listOfSepratedItems[0].JSubstring(0, 12)).SingleOrDefault();
                            if (mappedTable != null)
                            {
                                oldCodes = oldCodes.Replace(listOfSepratedItems[0].JSubstring(0, 12), mappedTable.CH_03);
                            }
                        }
                        if (listOfSepratedItems != null && listOfSepratedItems.Length > 1)
                        {
                            // The second item is matched whole against RKACCM21. Any items after
                            // the second are not mapped.
                            var mappedTable = objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "RKACCM21" &&
                            i.CH_02 == listOfSepratedItems[1]).SingleOrDefault();
                            if (mappedTable != null)
                            {
                                oldCodes = oldCodes.Replace(listOfSepratedItems[1], mappedTable.CH_03);
                            }
                        }
                    }
                }
            }

            return oldCodes;
        }

        /// <summary>
        /// Doubles each single quote so a value stays inside its quoted SQL literal; for example,
        /// AB'C becomes AB''C. A null value stays null, and string.Format renders it as empty text,
        /// so the query compares against ''.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        #endregion Process EX_T49_F02
    }
}
