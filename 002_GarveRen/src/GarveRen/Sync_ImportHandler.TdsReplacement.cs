/*
 * Translates codes carried by records in an import DataSet into the codes they were given on
 * import, and patches the year and company tables that refer to them. Each method reads rows from
 * dsDataToImport and maps old codes to new ones in one of two ways. The first is
 * objCommonHandler.listChildCodeTable, where CH_01 matches a table name, CH_02 the old code and
 * CH_03 gives the new code. The second is the company table RKACCGID, where FIELD03 maps to
 * FIELD02. The methods then write through objGlobal's query helpers or the year handler's _params
 * and _whereParams. Target rows are found by their new codes, so the updates only take effect once
 * the imported rows and the mappings exist.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Data.OleDb;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using RestSharp;

using IxmeDex.IMPEXP.Models;


namespace GarveRen
{
    public partial class Sync_ImportHandler
    {
        /// <summary>
        /// Repoints RKACCN03 rows to new codes. Each imported row with a non-blank EI_GID_I has
        /// both EI_GID_I and EI_GUID looked up in RKACCGID FIELD03. When both are found, the rows
        /// matching the EI_GUID code get N03F06 set to the EI_GID_I code, N03F07 set to the
        /// imported FIELD08 and N03F09 set to 'I'.
        /// </summary>
        public void ReplaceIssueCode_N03()
        {
            if (dsDataToImport.Tables.Contains("RKACCN03"))
            {
                var data1 = dsDataToImport.Tables["RKACCN03"].AsEnumerable().Where(r => string.IsNullOrEmpty(r.Field<string>("EI_GID_I").Trim()) == false);
                // CopyToDataTable throws on an empty sequence, so Any() is checked first; a null
                // table means the method does nothing.
                var dt = data1.Any() ? data1.CopyToDataTable() : null;
                if (dt != null)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        string code1_inCompanyDbf = Convert.ToString(row["EI_GID_I"]);
                        string code1_inYearDbf = Convert.ToString(row["EI_GUID"]);
                        // RKACCGID in the company data maps a FIELD03 value to the code in
                        // FIELD02; only the first matching row is used.
                        DataTable dt1 = objGlobal.dbHandler_Company.GetDataTable(string.Format("SELECT * FROM RKACCGID WHERE FIELD03 = '{0}' ", code1_inCompanyDbf));
                        if (dt1.Rows.Count > 0)
                        {
                            string newCode1 = dt1.Rows[0]["FIELD02"].ConvertToString();
                            string code2 = row["N03F10"].ConvertToString();
                            // The second lookup reuses dt1; if EI_GUID has no RKACCGID row, the
                            // imported row is skipped even though its EI_GID_I was found.
                            dt1 = objGlobal.dbHandler_Company.GetDataTable(string.Format("SELECT * FROM RKACCGID WHERE FIELD03 = '{0}' ", code1_inYearDbf));
                            if (dt1.Rows.Count > 0)
                            {
                                var oldCode = dt1.Rows[0]["FIELD02"].ConvertToString();
                                // ALLTRIM strips spaces from both sides of N03F10 and N03F03
                                // before they are joined. For example, if EI_GUID maps to
                                // 'AB0001', rows whose trimmed N03F10 plus trimmed N03F03 equal
                                // 'AB0001' are updated.
                                objGlobal.ExecuteQuery("RKACCN03", string.Format(@"UPDATE RKACCN03 
                                                      SET N03F06  = '{0}',
                                                          N03F07  = '{1}',
                                                          N03F09  = 'I'
                                                    WHERE ALLTRIM(N03F10) + ALLTRIM(N03F03) = '{2}' ", newCode1, row["FIELD08"].ConvertToString(), oldCode));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works on imported RKACCM01 rows flagged FIELD23 = 'Y' and finds the RKACCTDS rows of
        /// their RKACCT01 entries. The stored TDSF17 is rewritten when it is HN, HH, HA, HL or LL
        /// and some identifier linked in EI_CHGUID has no RKACCGID row. HN and HL become NN, HH and
        /// LL become CC, and HA becomes AC.
        /// </summary>
        public void ReplaceTDSF17_RKACCTDS()
        {
            if (dsDataToImport.Tables.Contains("RKACCM01"))
            {
                // Holds the TDSF17 last read from the year data; it is reassigned before every
                // test, so no value carries over between rows.
                string TDSF17 = "";
                foreach (var rowM01 in dsDataToImport.Tables["RKACCM01"].Select(" FIELD23 = 'Y' "))
                {
                    string M01F1 = rowM01["FIELD01"].ConvertToString();

                    // Expects RKACCT01 and RKACCTDS to be in the import set as well, since only
                    // RKACCM01 is checked by Contains.
                    foreach (var rowT01 in dsDataToImport.Tables["RKACCT01"].Select(string.Format(" FIELD03  = '{0}' ", M01F1))) //loop for multiple similar records but only one tds
                    {
                        // Matches on both TDSF00 and TDSF09 from the T01 row. Only the first
                        // matching RKACCTDS row is used; when none match, TDSF00 stays empty and
                        // the T01 row is skipped.
                        DataRow[] dataRows = dsDataToImport.Tables["RKACCTDS"].Select(string.Format(" TDSF00  = '{0}' AND TDSF09 = '{1}'  ", rowT01["FIELD01"].ConvertToString(), rowT01["FIELD09"].ConvertToString()));
                        string TDSF00 = dataRows.Length > 0 ? dataRows[0]["TDSF00"].ConvertToString() : "";
                        //check string is not empty or not null

                        if (string.IsNullOrEmpty(TDSF00) == false)
                        {
                            // SingleOrDefault returns null when the old code has no mapping, which
                            // skips the row. It throws if the code table holds two entries for the
                            // same old code.
                            CodeTable code = objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "RKACCT41" && i.CH_02 == TDSF00).SingleOrDefault();
                            if (code != null)
                            {
                                // The stored key is the new code followed by TDSF09; for example,
                                // CH_03 'X12' with TDSF09 '0003' gives 'X120003'.
                                string TDSF00_TDSF09 = code.CH_03 + (dataRows.Length > 0 ? (Convert.ToString(dataRows[0]["TDSF09"])) : "");

                                // Reads the record already saved under the new key, so the TDSF17
                                // tested below is the stored value, not the imported one.
                                DataTable dt = objGlobal.GetData("RKACCTDS", string.Format("SELECT * FROM RKACCTDS WHERE TDSF00+TDSF09 = '{0}' ", TDSF00_TDSF09));
                                if (dt.Rows.Count > 0)
                                {
                                    TDSF17 = dt.Rows[0]["TDSF17"].ConvertToString();
                                    //HN/HH/HA/HL/LL
                                    if (TDSF17 == "HN" || TDSF17 == "HH" || TDSF17 == "HA" || TDSF17 == "HL" || TDSF17 == "LL")
                                    {
                                        // EI_CHGUID holds '#'-separated pairs whose two parts are
                                        // split by a comma. Empty segments are dropped, and a
                                        // segment that does not split into exactly two parts is
                                        // ignored. For example, 'D1,G1#D2,G2' yields the pairs
                                        // (D1,G1) and (D2,G2).
                                        foreach (string docIdChgid in dataRows[0]["EI_CHGUID"].ConvertToString().Split(new string[] { "#" }, StringSplitOptions.RemoveEmptyEntries))
                                        {
                                            string[] strarr = docIdChgid.Split(',');
                                            // Only pairs whose second part is absent from RKACCGID
                                            // FIELD03 trigger the update. If several pairs
                                            // qualify, the same update is repeated with the same
                                            // value, because the local TDSF17 is not changed by
                                            // the write.
                                            if (strarr.Length == 2 && objGlobal.dbHandler_Company.RecordExist(string.Format("SELECT COUNT(*) FROM RKACCGID WHERE FIELD03 = '{0}' ", strarr[1])) == false)
                                            {
                                                string TDSF17_New = "";
                                                if (TDSF17 == "HN" || TDSF17 == "HL")
                                                {
                                                    TDSF17_New = "NN";
                                                }
                                                else if (TDSF17 == "HH" || TDSF17 == "LL")
                                                {
                                                    TDSF17_New = "CC";
                                                }
                                                else if (TDSF17 == "HA")
                                                {
                                                    TDSF17_New = "AC";
                                                }
                                                else
                                                {
                                                    TDSF17_New = TDSF17;
                                                }
                                                // The filter uses the new key, so every stored row
                                                // sharing that TDSF00+TDSF09 is changed at once.
                                                objGlobal.ExecuteQuery("RKACCTDS", string.Format(@"UPDATE RKACCTDS 
                                                                                                      SET TDSF17  = '{0}'
                                                                                                    WHERE  TDSF00+TDSF09 = '{1}' ", TDSF17_New, TDSF00_TDSF09));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Handles each imported RKACCT43 row that has a mapping: it reads the stored row under the
        /// new code and walks the comma list in its FIELD05. While FIELD08 is empty or 'N', each
        /// listed RKACCTDS entry gets TDSF19 set to the new code. For every entry, whatever FIELD08
        /// holds, an RKACCT41 row has 'N' appended to FIELD81.
        /// </summary>
        public void Replace_FOR_TDS_CHALLAN()
        {
            if (dsDataToImport.Tables.Contains("RKACCT43"))
            {
                foreach (var rowT43 in dsDataToImport.Tables["RKACCT43"].Rows)
                {
                    string oldCode = ((DataRow)rowT43)["FIELD01"].ConvertToString();
                    // The old FIELD01 is mapped through the RKACCT43 entries of the code table. No
                    // mapping skips the row, and duplicate mappings make SingleOrDefault throw.
                    CodeTable code = objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "RKACCT43" && i.CH_02 == oldCode).SingleOrDefault();
                    if (code != null)
                    {
                        string FIELD01 = code.CH_03;
                        DataTable dt = objGlobal.GetData("RKACCT43", string.Format("SELECT * FROM RKACCT43 WHERE FIELD01 = '{0}' ", FIELD01));

                        if (dt.Rows.Count > 0)
                        {
                            string[] list1;
                            string list1_str = dt.Rows[0]["FIELD05"].ConvertToString();
                            string isCompleted = dt.Rows[0]["FIELD08"].ConvertToString();
                            // Empty items are removed, so 'A,,B,' gives two entries and an empty
                            // FIELD05 skips the loop entirely.
                            list1 = list1_str.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                            if (list1.Length != 0)
                            {
                                for (int i = 0; i < list1.Length; i++)
                                {

                                    // isCompleted is read once per stored row and does not change
                                    // inside the loop, so it gates the RKACCTDS updates for all
                                    // entries of that row alike.
                                    if (string.IsNullOrEmpty(isCompleted) || isCompleted == "N")
                                    {
                                        // Matches the entry as a whole TDSF00+TDSF09 key; TDSF23
                                        // receives FIELD08 as read, either empty or 'N'.
                                        objGlobal.ExecuteQuery("RKACCTDS", string.Format("UPDATE RKACCTDS SET TDSF19  = '{0}', TDSF23 = '{2}' WHERE  TDSF00 + TDSF09 = '{1}' ", FIELD01, list1[i], isCompleted));
                                        // The $ operator is true when the left string occurs
                                        // anywhere in TDSF16. Rows whose TDSF16 list contains the
                                        // entry therefore get TDSF19 set to the new code plus a
                                        // comma. The entry is first trimmed of spaces and commas,
                                        // so ' K1, ' is searched as 'K1'.
                                        objGlobal.ExecuteQuery("RKACCTDS", string.Format("UPDATE RKACCTDS SET TDSF19  = '{0},' WHERE  '{1}' $ TDSF16", FIELD01, list1[i].Trim().Trim(',')));
                                    }
                                    // Runs for each entry regardless of FIELD08. The RKACCT41 row
                                    // is chosen by JSubstring(0, 12) of the entry, and an entry
                                    // listed twice appends 'N' twice.
                                    objGlobal.ExecuteQuery("RKACCT41", string.Format("UPDATE RKACCT41 SET FIELD81 = ALLTRIM(FIELD81) + 'N' WHERE FIELD01 = '{0}' ", list1[i].JSubstring(0, 12)));
                                }
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Handles each imported RKACCT43 row that has a mapping: it reads the stored row under the
        /// new code and follows the comma list in its FIELD04 to other RKACCT43 rows. For each of
        /// those rows, every RKACCTDS entry in its FIELD05 list gets TDSF21 set to the new code.
        /// The new code is also appended to the TDS_CERTI value kept with its FIELD07, and the
        /// result is written back.
        /// </summary>
        public void Replace_FOR_TDS_CERTI()
        {
            if (dsDataToImport.Tables.Contains("RKACCT43"))
            {
                foreach (var rowT43 in dsDataToImport.Tables["RKACCT43"].Rows)
                {
                    string oldCode = ((DataRow)rowT43)["FIELD01"].ConvertToString();
                    CodeTable code = objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "RKACCT43" && i.CH_02 == oldCode).SingleOrDefault();
                    // Unmapped rows and rows without a stored record are skipped with continue;
                    // SingleOrDefault still throws on duplicate mappings.
                    if (code == null)
                        continue;
                    string FIELD01 = code.CH_03;
                    DataTable dt = objGlobal.GetData("RKACCT43", string.Format(@"SELECT * FROM RKACCT43 WHERE FIELD01 = '{0}' ", FIELD01));
                    if (dt.Rows.Count <= 0)
                        continue;

                    string FIELD04 = dt.Rows[0]["FIELD04"].ConvertToString();

                    string[] list4 = FIELD04.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    if (list4.Length != 0)
                    {
                        for (int x = 0; x < list4.Length; x++)
                        {
                            // FIELD04 items are used as FIELD01 values of other stored RKACCT43
                            // rows; items with no stored row are skipped.
                            DataTable dt1 = objGlobal.GetData("RKACCT43", string.Format(@"SELECT * FROM RKACCT43 WHERE FIELD01 = '{0}' ", list4[x]));
                            if (dt1.Rows.Count <= 0)
                                continue;

                            string FIELD05 = dt1.Rows[0]["FIELD05"].ConvertToString();

                            // Empty items are dropped as in the challan method, so an empty
                            // FIELD05 writes no TDSF21 but FIELD07 is still extended below.
                            string[] list5 = FIELD05.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                            if (list5.Length != 0)
                            {
                                for (int i = 0; i < list5.Length; i++)
                                {
                                    // Same two-step write as in the challan method but into TDSF21
                                    // and with no FIELD08 check. One update matches the exact key,
                                    // the other matches TDSF16 lists containing the trimmed entry.
                                    objGlobal.ExecuteQuery("RKACCTDS", string.Format("UPDATE RKACCTDS SET TDSF21  = '{0}' WHERE  TDSF00 + TDSF09 = '{1}' ", FIELD01, list5[i]));
                                    objGlobal.ExecuteQuery("RKACCTDS", string.Format("UPDATE RKACCTDS SET TDSF21  = '{0},' WHERE  '{1}' $ TDSF16", FIELD01, list5[i].Trim().Trim(',')));
                                }
                            }

                            string FIELD06 = dt1.Rows[0]["FIELD06"].ConvertToString();
                            string FIELD07 = dt1.Rows[0]["FIELD07"].ConvertToString();

                            // FIELD07 is loaded into the object. The call with true is made before
                            // TDS_CERTI is extended and the call with false after it, and
                            // jsonObject.FIELD07 after the second call is what gets written, so
                            // the order around the append matters.
                            RKACCT43_FIELD07 jsonObject = new RKACCT43_FIELD07();
                            jsonObject.FIELD07 = FIELD07;
                            objGlobal.Extract_Generate_T43_Field07(jsonObject, FIELD06, true);

                            // Appends the new code with a trailing comma. A null TDS_CERTI
                            // concatenates as empty, so code 'C9' gives 'C9,', and an existing
                            // 'C1,' gives 'C1,C9,'.
                            jsonObject.TDS_CERTI = jsonObject.TDS_CERTI + FIELD01 + ",";

                            objGlobal.Extract_Generate_T43_Field07(jsonObject, FIELD06, false);

                            // The new value goes into _params and the key into _whereParams before
                            // ExecuteQueryWithParameters runs, which takes the condition with a ?
                            // placeholder for the FIELD01 value.
                            objGlobal.dbHandler_Year._params.Add("FIELD07", jsonObject.FIELD07);
                            objGlobal.dbHandler_Year._whereParams.Add("FIELD01", list4[x]);
                            objGlobal.dbHandler_Year.ExecuteQueryWithParameters("RKACCT43", "FIELD01 = ?");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Links the child records of imported HH and LL RKACCTDS rows to their parent keys in the
        /// year data. Each parent is either updated in place or appended as a rewritten row. When
        /// the setup flags are on, two more passes run: HS rows get product codes inside TDSF16
        /// translated, and the parents of AD rows are marked 'AE'.
        /// </summary>
        private void ReplaceParent_RKACCTDS()
        {
            if (dsDataToImport.Tables.Contains("RKACCTDS"))
            {
                // Decides whether the parent update also copies TDSF17. It is skipped when the
                // exported entity's RKACCT41 FIELD81 is 'HCT', or when FIELD81 is 'L' with FIELD21
                // 'L' and FIELD74 'JR'.
                bool updateT40F17 = true;
                // Reads the RKACCT41 row whose FIELD01 equals the exported entity code. No row
                // gives null and keeps the flag true, while more than one makes SingleOrDefault
                // throw. RKACCT41 must be in the import set.
                string FIELD81 = dsDataToImport.Tables["RKACCT41"].AsEnumerable().Where(i => i.Field<string>("FIELD01").ConvertToString() == objParameters.Code_of_Exported_Entity).Select(i => i.Field<string>("FIELD81").ConvertToString()).SingleOrDefault();
                if (FIELD81 == "HCT")
                {
                    updateT40F17 = false;
                }
                else if (FIELD81 == "L")
                {
                    string FIELD74 = dsDataToImport.Tables["RKACCT41"].AsEnumerable().Where(i => i.Field<string>("FIELD01").ConvertToString() == objParameters.Code_of_Exported_Entity).Select(i => i.Field<string>("FIELD74").ConvertToString()).SingleOrDefault();
                    string FIELD21 = dsDataToImport.Tables["RKACCT41"].AsEnumerable().Where(i => i.Field<string>("FIELD01").ConvertToString() == objParameters.Code_of_Exported_Entity).Select(i => i.Field<string>("FIELD21").ConvertToString()).SingleOrDefault();
                    if (FIELD21 == "L" && FIELD74 == "JR")
                    {
                        updateT40F17 = false;
                    }
                }

                //for HH/LL - map parent keys of RKACCTDS records
                foreach (var rowTDS in dsDataToImport.Tables["RKACCTDS"].Select(" TDSF17 = 'HH' OR TDSF17 = 'LL' "))
                {

                    // Each HH or LL row lists child keys in TDSF16. For each child, the parent key
                    // in the year data is updated from the child's imported row, or the child row
                    // is rewritten under the parent and added.
                    string TDSF00 = rowTDS["TDSF00"].ConvertToString();
                    string TDSF09 = Convert.ToString(rowTDS["TDSF09"]);
                    string TDSF19 = rowTDS["TDSF19"].ConvertToString();
                    string TDSF02 = rowTDS["TDSF02"].ConvertToString();

                    CodeTable code = objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "RKACCTDS" && i.CH_02 == TDSF00).SingleOrDefault();

                    if (code != null)
                    {
                        // This row's own key in the year data is its new TDSF00 code followed by
                        // TDSF09, and it is written into the parent's TDSF16.
                        string TDSF00_TDSF09 = code.CH_03 + TDSF09;

                        string TDSF16 = rowTDS["TDSF16"].ConvertToString();
                        string EI_CHGUID = rowTDS["EI_CHGUID"].ConvertToString();
                        // TDSF16 is a comma list of keys. Below, each one is split by
                        // JSubstring(0, 12) and JSubstring(12, 4) into a child code and a serial.
                        string[] TDSF16List = TDSF16.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

                        //for parent to child mapping
                        Dictionary<string, string> dict = EI_CHGUID.SplitInDictionary("#", ",");

                        if (TDSF16List != null && TDSF16List.Length != 0)
                        {
                            foreach (string result in TDSF16List)
                            {
                                string TDSF16Child = result.JSubstring(0, 12);
                                string TDSF16SrNo = result.JSubstring(12, 4);
                                string TDSF16IssueCode = "";
                                // The dictionary built from EI_CHGUID is keyed by child code plus
                                // serial. When the key is missing, TryGetValue leaves
                                // TDSF16IssueCode null and string.Format puts nothing between the
                                // quotes.
                                dict.TryGetValue(TDSF16Child + TDSF16SrNo, out TDSF16IssueCode);
                                // The issue code is translated through RKACCGID into the parent's
                                // code; together with the child's serial it forms the parent key.
                                string TDSF16Parent = objGlobal.dbHandler_Company.GetFieldValue(string.Format("SELECT FIELD02 FROM RKACCGID WHERE ALLTRIM(FIELD03)='{0}'", TDSF16IssueCode)).ConvertToString();

                                // Finds imported RKACCTDS rows stored under the child key that
                                // share this row's TDSF02; with no match this child is skipped.
                                DataRow[] rows = dsDataToImport.Tables["RKACCTDS"].Select(string.Format(" TDSF00 + TDSF09 = '{0}' AND TDSF02 = '{1}' ", TDSF16Child + TDSF16SrNo, TDSF02));

                                if (rows.Count() > 0)
                                {
                                    DataRow rowToUpdate = rows[0];
                                    bool isMulti = false;
                                    // With several matches, the last one whose TDSF16 contains the
                                    // exported entity code wins, or the first is kept if none
                                    // does. isMulti also switches the update filter below.
                                    if (rows.Count() > 1)
                                    {
                                        isMulti = true;
                                        foreach (var row in rows)
                                        {
                                            if (row["TDSF16"].ConvertToString().Contains(objParameters.Code_of_Exported_Entity))
                                                rowToUpdate = row;
                                        }
                                    }
                                    // If the year data already holds the parent key, that record
                                    // is updated in place; otherwise the chosen child row is
                                    // rewritten and appended.
                                    if (objGlobal.dbHandler_Year.GetRecordCount(string.Format("SELECT COUNT(*) FROM RKACCTDS WHERE TDSF00 + TDSF09 = '{0}'", TDSF16Parent + TDSF16SrNo)) > 0)
                                    {
                                        // Copies the chosen child's columns to the parent. TDSF16
                                        // points back to this HH/LL row's key, and TDSF19 comes
                                        // from this HH/LL row, not from the child.
                                        objGlobal.dbHandler_Year._params.Add("TDSF04", rowToUpdate["TDSF04"]);
                                        objGlobal.dbHandler_Year._params.Add("TDSF05", rowToUpdate["TDSF05"]);
                                        objGlobal.dbHandler_Year._params.Add("TDSF06", rowToUpdate["TDSF06"]);
                                        objGlobal.dbHandler_Year._params.Add("TDSF07", rowToUpdate["TDSF07"]);
                                        objGlobal.dbHandler_Year._params.Add("TDSF08", rowToUpdate["TDSF08"]);
                                        objGlobal.dbHandler_Year._params.Add("TDSF10", rowToUpdate["TDSF10"]);
                                        objGlobal.dbHandler_Year._params.Add("TDSF11", rowToUpdate["TDSF11"]);
                                        objGlobal.dbHandler_Year._params.Add("TDSF12", rowToUpdate["TDSF12"]);
                                        objGlobal.dbHandler_Year._params.Add("TDSF13", rowToUpdate["TDSF13"]);
                                        objGlobal.dbHandler_Year._params.Add("TDSF14", rowToUpdate["TDSF14"]);
                                        objGlobal.dbHandler_Year._params.Add("TDSF15", rowToUpdate["TDSF15"]);
                                        objGlobal.dbHandler_Year._params.Add("TDSF16", TDSF00_TDSF09);
                                        objGlobal.dbHandler_Year._params.Add("TDSF18", rowToUpdate["TDSF18"]);
                                        objGlobal.dbHandler_Year._params.Add("TDSF19", TDSF19);
                                        objGlobal.dbHandler_Year._params.Add("TDSF20", rowToUpdate["TDSF20"]);
                                        objGlobal.dbHandler_Year._params.Add("TDSF21", rowToUpdate["TDSF21"]);
                                        objGlobal.dbHandler_Year._params.Add("TDSF22", rowToUpdate["TDSF22"]);
                                        objGlobal.dbHandler_Year._params.Add("TDSF23", rowToUpdate["TDSF23"]);
                                        objGlobal.dbHandler_Year._params.Add("TDSF24", rowToUpdate["TDSF24"]);
                                        objGlobal.dbHandler_Year._params.Add("TDSF26", rowToUpdate["TDSF26"]);
                                        // TDSF17 is copied only when the exported entity's
                                        // RKACCT41 flags allowed it.
                                        if (updateT40F17)
                                        {
                                            objGlobal.dbHandler_Year._params.Add("TDSF17", rowToUpdate["TDSF17"]);
                                        }

                                        // With several candidate children, only parent rows whose
                                        // trimmed TDSF17 is 'NN' are updated; with a single child,
                                        // only parent rows with the same TDSF02 are updated.
                                        if (isMulti)
                                        {
                                            objGlobal.dbHandler_Year._whereParams.Add(" ALLTRIM(TDSF00) + TDSF09", TDSF16Parent + TDSF16SrNo);
                                            objGlobal.dbHandler_Year._whereParams.Add(" ALLTRIM(TDSF17) ", "NN");
                                            objGlobal.dbHandler_Year.ExecuteQueryWithParameters("RKACCTDS", "ALLTRIM(TDSF00) + TDSF09 = ? AND  ALLTRIM(TDSF17) = ? ");
                                        }
                                        else
                                        {
                                            objGlobal.dbHandler_Year._whereParams.Add(" ALLTRIM(TDSF00) + TDSF09", TDSF16Parent + TDSF16SrNo);
                                            objGlobal.dbHandler_Year._whereParams.Add(" TDSF02", TDSF02);
                                            objGlobal.dbHandler_Year.ExecuteQueryWithParameters("RKACCTDS", "ALLTRIM(TDSF00) + TDSF09 = ? AND TDSF02 = ?");

                                            // Second update, built after the first has run: this
                                            // HH/LL row's stored record gets TDSF16 replaced by
                                            // the parent key. It is found by its own key, TDSF02,
                                            // and a TDSF16 equal to the child key plus a comma.
                                            // For example, child code 'C' and serial '0001' with
                                            // parent code 'P' turn 'C0001,' into 'P0001'.
                                            objGlobal.dbHandler_Year._params.Add("TDSF16", TDSF16Parent + TDSF16SrNo);
                                            objGlobal.dbHandler_Year._whereParams.Add(" ALLTRIM(TDSF00) + TDSF09", TDSF00_TDSF09);
                                            objGlobal.dbHandler_Year._whereParams.Add(" ALLTRIM(TDSF16)", TDSF16Child + TDSF16SrNo + ",");
                                            objGlobal.dbHandler_Year._whereParams.Add(" TDSF02", TDSF02);
                                            objGlobal.dbHandler_Year.ExecuteQueryWithParameters("RKACCTDS", "ALLTRIM(TDSF00) + TDSF09 = ? AND ALLTRIM(TDSF16) = ? AND TDSF02 = ?");
                                        }
                                    }
                                    else
                                    {
                                        // Clone copies only the schema, so dtTemp holds just the
                                        // one row passed to FillDBF.
                                        DataTable dtTemp = dsDataToImport.Tables["RKACCTDS"].Clone();

                                        string TDSF03New = "";
                                        // TDSF03 is mapped through the RKACCM01 entries of the
                                        // code table; with no mapping it is written empty.
                                        code = objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "RKACCM01" && i.CH_02 == ExtensionMethods.ConvertToString(rowToUpdate["TDSF03"])).SingleOrDefault();
                                        if (code != null)
                                        {
                                            TDSF03New = code.CH_03;
                                        }

                                        // These assignments change the row inside dsDataToImport
                                        // itself. Later Select calls in this method therefore see
                                        // the parent code in TDSF00 and the new TDSF16.
                                        rowToUpdate["TDSF00"] = TDSF16Parent;
                                        rowToUpdate["TDSF03"] = TDSF03New;
                                        rowToUpdate["TDSF16"] = TDSF00_TDSF09;
                                        rowToUpdate["TDSF19"] = TDSF19;

                                        // ImportRow copies the modified row with its values into
                                        // the temporary table, which is then handed to FillDBF for
                                        // RKACCTDS.
                                        dtTemp.ImportRow(rowToUpdate);
                                        objGlobal.dbHandler_Year.FillDBF(dtTemp, "RKACCTDS");
                                    }
                                }
                            }
                        }
                    }
                }

                //map product codes in outward HS entries
                if (objGlobal.objGlobalSetupData._TCS)
                {
                    // Only with the _TCS setup flag: HS rows have product codes inside their
                    // TDSF16 items translated through RKACCM21, and the result is stored on the
                    // matching year row.
                    foreach (var page4 in dsDataToImport.Tables["RKACCTDS"].Select(" TDSF17 = 'HS' "))
                    {
                        string TDSF00 = ExtensionMethods.ConvertToString(page4["TDSF00"]);
                        string TDSF09 = Convert.ToString(page4["TDSF09"]);
                        string TDSF25 = ExtensionMethods.ConvertToString(page4["TDSF25"]);
                        CodeTable code = objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "RKACCTDS" && i.CH_02 == TDSF00).SingleOrDefault();
                        if (code != null)
                        {
                            string TDSF00_TDSF09 = code.CH_03 + TDSF09;
                            string amt40 = ExtensionMethods.ConvertToString(page4["TDSF16"]);

                            // Empty items are dropped; an empty TDSF16 skips both the translation
                            // and the write.
                            string[] docIdChgid_arr = amt40.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                            if (docIdChgid_arr != null && docIdChgid_arr.Length != 0)
                            {
                                foreach (var item in docIdChgid_arr)
                                {
                                    // JSubstring(0, 8) of each item is looked up as an RKACCM21
                                    // old code; duplicate mappings make SingleOrDefault throw.
                                    string productCode = item.JSubstring(0, 8);
                                    CodeTable code1 = objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "RKACCM21" && i.CH_02 == productCode).SingleOrDefault();
                                    if (code1 != null)
                                    {
                                        // string.Replace changes every occurrence in the whole
                                        // list, not only in this item. For example,
                                        // 'AAAA11110001,AAAA11110002' with AAAA1111 mapped to
                                        // BBBB2222 becomes 'BBBB22220001,BBBB22220002' on the
                                        // first pass.
                                        amt40 = amt40.Replace(productCode, code1.CH_03);
                                    }
                                }


                                // The write is filtered by the own key and trimmed TDSF25, so only
                                // stored rows sharing that TDSF25 receive the rewritten list.
                                objGlobal.dbHandler_Year._params.Add("TDSF16", amt40);
                                objGlobal.dbHandler_Year._whereParams.Add(" ALLTRIM(TDSF00) + TDSF09", TDSF00_TDSF09);
                                objGlobal.dbHandler_Year._whereParams.Add(" ALLTRIM(TDSF25)", TDSF25);
                                objGlobal.dbHandler_Year.ExecuteQueryWithParameters("RKACCTDS", "ALLTRIM(TDSF00) + TDSF09 = ? AND ALLTRIM(TDSF25) = ? ");
                            }
                        }
                    }
                }

                //mark parent entries of outward AD entries as AE
                if (objGlobal.objGlobalSetupData._TCS206C1H)
                {
                    // Only with the _TCS206C1H flag: for each AD row, the parent of every child
                    // key in TDSF16 is resolved as for HH/LL rows. The stored parent record with a
                    // matching TDSF25 gets TDSF16 set to this row's key and TDSF17 set to 'AE'.
                    foreach (var page4 in dsDataToImport.Tables["RKACCTDS"].Select(" TDSF17 = 'AD' "))
                    {
                        string TDSF00 = ExtensionMethods.ConvertToString(page4["TDSF00"]);
                        string TDSF09 = Convert.ToString(page4["TDSF09"]);
                        string TDSF25 = ExtensionMethods.ConvertToString(page4["TDSF25"]);
                        CodeTable code = objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "RKACCTDS" && i.CH_02 == TDSF00).SingleOrDefault();
                        if (code != null)
                        {
                            string TDSF00_TDSF09 = code.CH_03 + TDSF09;
                            string amt40 = ExtensionMethods.ConvertToString(page4["TDSF16"]);

                            string EI_CHGUID = ExtensionMethods.ConvertToString(page4["EI_CHGUID"]);
                            string[] docIdChgid_arr = amt40.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                            //for parent to child mapping
                            Dictionary<string, string> dict = EI_CHGUID.SplitInDictionary("#", ",");
                            if (docIdChgid_arr != null && docIdChgid_arr.Length != 0)
                            {
                                foreach (var item in docIdChgid_arr)
                                {
                                    string TDSF16Child = item.JSubstring(0, 12);
                                    string TDSF16SrNo = item.JSubstring(12, 4);
                                    string TDSF16IssueCode = "";
                                    dict.TryGetValue(TDSF16Child + TDSF16SrNo, out TDSF16IssueCode);
                                    string TDSF16Parent = objGlobal.dbHandler_Company.GetFieldValue(string.Format("SELECT FIELD02 FROM RKACCGID WHERE ALLTRIM(FIELD03)='{0}'", TDSF16IssueCode)).ConvertToString();
                                    // One parameterised update per child item; each writes the
                                    // same TDSF16 and TDSF17 values, but under a different parent
                                    // key.
                                    objGlobal.dbHandler_Year._params.Add("TDSF16", TDSF00_TDSF09);
                                    objGlobal.dbHandler_Year._params.Add("TDSF17", "AE");
                                    objGlobal.dbHandler_Year._whereParams.Add(" ALLTRIM(TDSF00) + TDSF09", TDSF16Parent + TDSF16SrNo);
                                    objGlobal.dbHandler_Year._whereParams.Add(" ALLTRIM(TDSF25)", TDSF25);
                                    objGlobal.dbHandler_Year.ExecuteQueryWithParameters("RKACCTDS", "ALLTRIM(TDSF00) + TDSF09 = ? AND ALLTRIM(TDSF25) = ?");
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the stored AH rows under the new key of each imported AH row that has a mapping.
        /// Each such row's TDSF16 names another record, which gets the row's amount added to TDSF18
        /// and the AH row's key appended to its TDSF16 list.
        /// </summary>
        private void AdvanceEffect_RKACCTDS()
        {
            if (dsDataToImport.Tables.Contains("RKACCTDS"))
            {
                foreach (var rowTDS in dsDataToImport.Tables["RKACCTDS"].Select(" TDSF17 = 'AH' "))
                {
                    //update inward entry balance
                    string TDSF00 = ExtensionMethods.ConvertToString(rowTDS["TDSF00"]);
                    string TDSF09 = Convert.ToString(rowTDS["TDSF09"]);
                    string TDSF27 = ExtensionMethods.ConvertToString(rowTDS["TDSF27"]);

                    CodeTable code = objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "RKACCTDS" && i.CH_02 == TDSF00).SingleOrDefault();
                    if (code != null)
                    {
                        string TDSF00_TDSF09 = code.CH_03 + TDSF09;
                        string EI_CHGUID, docid, TDSF16;
                        DataTable dt;
                        string flag = "";
                        string lines = "";
                        decimal amount = 0;

                        // TDSF27 picks both the amount column and the filter. Any value other than
                        // 'A' adds TDSF04 from every stored AH row under the key. 'A' adds TDSF28
                        // only from rows whose TDSF16 equals the parent key derived from
                        // EI_CHGUID.
                        if (TDSF27 != "A")
                        {
                            flag = "TDSF04";
                            dt = objGlobal.dbHandler_Year.GetDataTable(string.Format("SELECT * FROM RKACCTDS WHERE TDSF00 + TDSF09 = '{0}'  AND TDSF17 = 'AH' ", TDSF00_TDSF09));
                        }
                        else
                        {
                            flag = "TDSF28";
                            EI_CHGUID = ExtensionMethods.ConvertToString(rowTDS["EI_CHGUID"]);
                            // EI_CHGUID is split on commas and the first two parts are used; it
                            // must hold at least one comma, because index 1 is read directly.
                            docid = EI_CHGUID.Split(new char[] { ',' })[0];
                            string T40_F02_EI_GROUP1 = EI_CHGUID.Split(new char[] { ',' })[1];
                            // The parent key is the code RKACCGID gives the second part, followed
                            // by JSubstring(12, 4) of the first part.
                            TDSF16 = objGlobal.dbHandler_Company.GetFieldValue(string.Format("SELECT FIELD02 FROM RKACCGID WHERE ALLTRIM(FIELD03)='{0}'", T40_F02_EI_GROUP1)).ConvertToString() + docid.JSubstring(12, 4);
                            dt = objGlobal.dbHandler_Year.GetDataTable(string.Format("SELECT * FROM RKACCTDS WHERE TDSF00 + TDSF09 = '{0}' AND TDSF16 = '{1}' AND TDSF17 = 'AH' ", TDSF00_TDSF09, TDSF16));
                        }

                        foreach (DataRow row1 in dt.Rows)
                        {
                            // The stored row's TDSF16 is used as the key of the record that
                            // receives the amount.
                            lines = ExtensionMethods.ConvertToString(row1["TDSF16"]);
                            amount = ExtensionMethods.ConvertToDecimal(row1[flag]) * 1m;
                            // Adds rather than sets, so running this twice adds the amount twice;
                            // for example, a TDSF04 of 250.00 raises the target's TDSF18 by 250.00
                            // each run.
                            objGlobal.dbHandler_Year.ExecQuery(string.Format("UPDATE RKACCTDS SET TDSF18 = TDSF18 + {0} WHERE TDSF00 + TDSF09 = '{1}'", amount, lines));
                            // Appends the AH row's key and a comma to the target's TDSF16, so with
                            // the AH key 'K2', 'K1,' becomes 'K1,K2,'.
                            objGlobal.dbHandler_Year.ExecQuery(string.Format("UPDATE RKACCTDS SET TDSF16 = TDSF16 + '{0},' WHERE TDSF00 + TDSF09 ='{1}'", TDSF00_TDSF09, lines));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs only when RKYRIMG gained records during the import. Rows past the record count held
        /// for RKYRIMG are read with their RECNO(). Each row's FIELD03 is then replaced by the
        /// CH_03 of the mapping whose CH_01 equals its FIELD01 and whose CH_02 equals its FIELD03.
        /// </summary>
        private void ReplaceCode_RKYRIMG()
        {
            if (listOfDbf_NewRecordAdded.Contains("RKYRIMG"))
            {
                //get the count
                RecordCountHolder rch = listOfRecordCount.Where(i => i.DBFName == "RKYRIMG").SingleOrDefault();
                //if no record---for possibility of 0 recirds in RKYRIMG
                if (rch == null)
                {
                    // No saved count is treated as zero, so every row is processed; a count of 10
                    // would select rows from record 11 onward.
                    rch = new RecordCountHolder();
                    rch.RecordCount = 0;
                }

                //get records greater than count
                foreach (DataRow item in objGlobal.dbHandler_Year.GetDataTable(string.Format("SELECT *, RECNO() AS RNO FROM RKYRIMG WHERE recno() > {0}", rch.RecordCount)).Rows)
                {
                    //create a code & get its replaced value (CH_03) exatract the data from table change code in RKYRIMG and update again
                    string FIELD01 = item["FIELD01"].ConvertToString();
                    string FIELD03 = item["FIELD03"].ConvertToString();
                    // Unlike the other methods, the code-table group comes from the row's own
                    // FIELD01 rather than a fixed table name; no mapping leaves the row unchanged.
                    CodeTable code = objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == FIELD01 && i.CH_02 == FIELD03).SingleOrDefault();
                    if (code != null)
                    {
                        // Rows are addressed by RECNO(), returned as RNO by the query above, so
                        // the record written is exactly the one that was read.
                        objGlobal.dbHandler_Year.ExecQuery(string.Format("UPDATE RKYRIMG SET FIELD03 = '{0}' WHERE recno() = {1}",
                                                            code.CH_03,
                                                            item["RNO"].ConvertToString()));
                    }
                }
            }
        }
    }
}
