/*
 * Imports synced data into DBF tables in stages. Fill_N03 and Fill_T51 first add codes from the
 * import set to objCommonHandler's child code list, marked with CH_07 "A". AppendDataToDBF_Wrapper
 * then copies each import row whose code has such an entry into its target DBF, records record
 * counts, and notes every DBF that received rows in listOfDbf_NewRecordAdded. ReplaceCode_Wrapper
 * runs after that: ReplaceCode skips any DBF not in that list, so appending must come first or no
 * replacement queries run.
 */
using RenteZo;
using IxmeDex;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace GarveRen
{
    public partial class Sync_ImportHandler
    {
        #region Private Methods
        /// <summary>
        /// Uses each main import row's FIELD01 as a key into RKACCN03 and registers the N03F10 of
        /// matching rows as RKACCN03 codes. Example: FIELD01 "12" with one row where N03F01 = '12'
        /// and another where N03F06 = '12', both with N03F10 "X1", gives a single entry, because
        /// the second pass finds the first entry.
        /// </summary>
        private void Fill_N03()
        {
            // When RKACCN03 was not among the exported DBFs, no codes are registered.
            // AppendDataToDBF then finds no entries for that table and appends none of its rows.
            if (!objParameters.listOfExportedDBFName.Contains("RKACCN03"))
            {
                return;
            }

            foreach (DataRow dbfRow in dt_MainImportFile.Rows)
            {
                String lineIndex = dbfRow["FIELD01"].ConvertToString();
                foreach (DataRow codeTableRow in dsDataToImport.Tables["RKACCN03"].Select(string.Format(" N03F01 = '{0}' ", lineIndex)))
                {
                    String codeToAdd = codeTableRow["N03F10"].ConvertToString();
                    if (!string.IsNullOrEmpty(codeToAdd))
                    {
                        // The duplicate test only looks at listChildCodeTable. The same object is
                        // then added to both lists, so the two lists stay in step for codes added
                        // here.
                        if (objCommonHandler.listChildCodeTable.Where(i => i.CH_01.Equals("RKACCN03") && i.CH_02.Equals(codeToAdd)).Count() <= 0)
                        {
                            CodeTable objCHTable = new CodeTable();
                            objCHTable.CH_01 = "RKACCN03";
                            objCHTable.CH_02 = codeToAdd;
                            objCHTable.CH_07 = "A";
                            objCommonHandler.listChildCodeTable.Add(objCHTable);
                            objCommonHandler.listCodeTable.Add(objCHTable);
                        }
                    }
                }

                // Second pass with the same rules, matching on N03F06 instead of N03F01. A row
                // that matches both fields is visited twice, but the duplicate test keeps only one
                // entry.
                foreach (DataRow codeTableRow in dsDataToImport.Tables["RKACCN03"].Select(string.Format(" N03F06 = '{0}' ", lineIndex)))
                {
                    String codeToAdd = codeTableRow["N03F10"].ConvertToString();
                    if (!string.IsNullOrEmpty(codeToAdd))
                    {
                        if (objCommonHandler.listChildCodeTable.Where(i => i.CH_01.Equals("RKACCN03") && i.CH_02.Equals(codeToAdd)).Count() <= 0)
                        {
                            CodeTable objCHTable = new CodeTable();
                            objCHTable.CH_01 = "RKACCN03";
                            objCHTable.CH_02 = codeToAdd;
                            objCHTable.CH_07 = "A";
                            objCommonHandler.listChildCodeTable.Add(objCHTable);
                            objCommonHandler.listCodeTable.Add(objCHTable);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does the same as Fill_N03 for RKACCT51, but builds the code from two columns of each row
        /// whose T51F01 matches the main row's FIELD01.
        /// </summary>
        private void Fill_T51()
        {
            if (!objParameters.listOfExportedDBFName.Contains("RKACCT51"))
            {
                return;
            }

            foreach (DataRow dbfRow in dt_MainImportFile.Rows)
            {
                String lineIndex = dbfRow["FIELD01"].ConvertToString();
                foreach (DataRow codeTableRow in dsDataToImport.Tables["RKACCT51"].Select(string.Format(" T51F01 = '{0}' ", lineIndex)))
                {
                    // Convert.ToString turns DBNull into an empty string. Example: T51F01 "12" and
                    // T51F09 "3" give "123". The result is empty only when both parts are empty.
                    String codeToAdd = Convert.ToString(codeTableRow["T51F01"]) + Convert.ToString(codeTableRow["T51F09"]);
                    if (!string.IsNullOrEmpty(codeToAdd))
                    {
                        if (objCommonHandler.listChildCodeTable.Where(i => i.CH_01.Equals("RKACCT51") && i.CH_02.Equals(codeToAdd)).Count() <= 0)
                        {
                            CodeTable objCHTable = new CodeTable();
                            objCHTable.CH_01 = "RKACCT51";
                            objCHTable.CH_02 = codeToAdd;
                            objCHTable.CH_07 = "A";
                            objCommonHandler.listChildCodeTable.Add(objCHTable);
                            objCommonHandler.listCodeTable.Add(objCHTable);
                        }
                    }
                }
            }
        }
        #endregion

        #region Append Data
        /// <summary>
        /// Appends in three stages, in this order: a standard pass over the processed DBFs, then
        /// the append cursors, then the two tables with their own methods.
        /// </summary>
        public void AppendDataToDBF_Wrapper()
        {
            String codeFieldName = String.Empty;

            //These are the table that doesn't need appending, their mapping is already given in SYS14/SOLMEZA02
            List<String> listOfTableToNotProcess = new List<string>() { "RKACCM45", "RKACCM22", "RKACCMXX", "RKACCT04", "RKACCT43",
                "RKACCT11", "RKACCT05", "RKACCT06", "RKACCT09", "RKACCE03", "RKACCE05", "RKACCE06", "RKACCE07", "RKACCTDS", "RKACCGID" };

            #region Append Data using Standard Logic
            // For each processed DBF that is not excluded, the code field comes from the SOLMEZA02
            // entry whose SY2F03 matches. Only when there is none is the SYS14 entry's FIELD07
            // used. SingleOrDefault throws if either list has more than one match for the name.
            foreach (String dbfName in objCommonHandler.listOfProcessedDBFToExport)
            {
                if (listOfTableToNotProcess.Contains(dbfName))
                {
                    continue;
                }

                SOLMEZA02 objDSYNC02 = objGlobal.listOfDSYNC02.Where(i => i.SY2F03 == dbfName).SingleOrDefault();
                if (objDSYNC02 != null)
                {
                    codeFieldName = objDSYNC02.SY2F04;
                }
                else
                {
                    RKSYS14 objSYS14 = objGlobal.listOfSYS14.Where(i => i.FIELD01 == dbfName).SingleOrDefault();
                    if (objSYS14 != null)
                    {
                        codeFieldName = objSYS14.FIELD07;
                    }
                }
                AppendDataToDBF(dbfName, codeFieldName, "");
            }
            #endregion

            #region Append Data using SQLs
            // A cursor entry is used when it has no condition or EvaluateCondition accepts it. It
            // must also name an exported DBF and have Flag_Append_ReplaceGUID "A".
            if (AppendCusrorHandler.listOfAppendCursor != null)
            {
                foreach (AppendCursorData objAppendCursorData in AppendCusrorHandler.listOfAppendCursor)
                {
                    if (string.IsNullOrEmpty(objAppendCursorData.Condition) || AppendCusrorHandler.EvaluateCondition(objAppendCursorData.Id, objParameters.SyncType, objGlobal))
                    {
                        if (objParameters.listOfExportedDBFName.Contains(objAppendCursorData.DBFName) && objAppendCursorData.Flag_Append_ReplaceGUID == "A")
                        {
                            if (!string.IsNullOrEmpty(objAppendCursorData.MethodNameToInvoke))
                            {
                                // GetMethod(string) only finds public methods, and Invoke with
                                // null arguments needs a method with no parameters. The named
                                // method must meet both, or the call throws.
                                this.GetType().GetMethod(objAppendCursorData.MethodNameToInvoke).Invoke(this, null);
                            }
                            else
                            {
                                // Unlike the standard pass, a cursor can give a parent DBF name,
                                // so rows are matched against that table's codes.
                                AppendDataToDBF(objAppendCursorData.DBFName, objAppendCursorData.UniqueFieldName, objAppendCursorData.ParentDbf_or_DbfShort_Name);
                            }
                        }
                    }
                }
            }
            #endregion

            #region Explicit Append Methods
            // RKACCGID and RKACCMXX are excluded from the standard pass and appended here.
            // RKACCGID runs only when processed; RKACCMXX whenever its table is in the import set.
            if (objCommonHandler.listOfProcessedDBFToExport.Contains("RKACCGID"))
            {
                AppendData_RKACCGID();
            }

            if (dsDataToImport.Tables.Contains("RKACCMXX"))
            {
                AppendData_RKACCMXX();
            }
            #endregion
        }

        /// <summary>
        /// Basic Append Method to Append Data into DBF
        /// </summary>
        /// <param name="dbfName">DBF(To Append)</param>
        /// <param name="codeFieldName">Code Field</param>
        /// <param name="parentDBFName">Parent DBF. Send Parent DBF Name in need, else send Empty String</param>
        public void AppendDataToDBF(String dbfName, String codeFieldName, String parentDBFName)
        {
            // When the import set has no table for this DBF, there is nothing to append.
            if (!dsDataToImport.Tables.Contains(dbfName))
            {
                return;
            }

            //Validate if this DBF is present in Target XML or Db or both
            if (GlobalDataHolder.listOfXMLDBF.Contains(dbfName) == false && File.Exists(Path.Combine(objGlobal.CompanyFilePath, dbfName + ".DBF")) == false
                && File.Exists(Path.Combine(objGlobal.YearFilePath, dbfName + ".DBF")) == false)
            {
                // Reached when the DBF is not in the XML DBF list and has no .DBF file in either
                // the company folder or the year folder.
                return;
            }

            // With no parent given, rows are matched against code entries whose CH_01 is this DBF.
            // Passing a parent lets a child table reuse the parent's registered codes.
            parentDBFName = string.IsNullOrWhiteSpace(parentDBFName) ? dbfName : parentDBFName;

            // Clone copies only the schema, so dtToAppend starts empty with the same columns and
            // can take rows through ImportRow.
            DataTable dtToAppend = dsDataToImport.Tables[dbfName].Clone();
            #region Create DataTable to Append
            foreach (DataRow objRow in dsDataToImport.Tables[dbfName].Rows)
            {
                String code = "";
                // The code field can be a "+" expression with two or three field names, whose
                // values are joined. Example: "FLDA + FLDB" with "AB" and "01" gives "AB01". Any
                // other number of parts leaves the code empty.
                if (codeFieldName.Contains("+"))
                {
                    String[] arraySplit = codeFieldName.Split(new String[] { "+" }, StringSplitOptions.RemoveEmptyEntries);
                    if (arraySplit.Length == 2)
                    {
                        code = objRow[arraySplit[0].Trim()].ConvertToString() + objRow[arraySplit[1].Trim()].ConvertToString();
                    }
                    else if (arraySplit.Length == 3)
                    {
                        code = objRow[arraySplit[0].Trim()].ConvertToString() + objRow[arraySplit[1].Trim()].ConvertToString() + objRow[arraySplit[2].Trim()].ConvertToString();
                    }

                }
                else if (codeFieldName.StartsWith("UPPER"))
                {
                    // "UPPER(M01F02)" becomes "M01F02" once the prefix is removed and the trailing
                    // ')' is trimmed, and that field's value is then upper-cased.
                    String upperFieldName = codeFieldName.Replace("UPPER(", "").Trim(new char[] { ')' });
                    code = objRow[upperFieldName].ConvertToString().ToUpper();
                }
                else
                {
                    code = objRow[codeFieldName].ConvertToString();
                }

                // A row is kept only if the child code list has an entry with CH_07 "A", CH_01
                // equal to the parent name and CH_02 equal to the code. The Fill methods create
                // entries of exactly this form.
                if (objCommonHandler.listChildCodeTable.Where(i => i.CH_07.Equals("A") && i.CH_01.Equals(parentDBFName) && i.CH_02.Equals(code)).Count() > 0)
                {
                    dtToAppend.ImportRow(objRow);
                }
            }
            #endregion

            // Clone never returns null, so only the row count decides whether anything is written.
            if (dtToAppend != null && dtToAppend.Rows.Count > 0)
            {
                // RECORD COUNT CODE
                if (dbfName == "RKACCT05" || dbfName == "RKACCT11" || dbfName == "RKACCT02" || dbfName == "RKCMPIMG" || dbfName == "RKYRIMG")
                {
                    // For the listed DBFs, the record count is read before the insert and stored
                    // in listOfRecordCount. The year handler is used when the DBF is year-level,
                    // otherwise the company handler. An empty result counts as 0; a non-numeric
                    // result makes Convert.ToInt32 throw.
                    string recordCount = "";
                    if (objGlobal.listOfYearLevelDBF.Contains(dbfName))
                    {
                        recordCount = objGlobal.dbHandler_Year.GetFieldValue("SELECT RECCOUNT() FROM " + dbfName + " ").ConvertToString();

                    }
                    else
                    {
                        recordCount = objGlobal.dbHandler_Company.GetFieldValue("SELECT RECCOUNT() FROM " + dbfName + " ").ConvertToString();
                    }

                    RecordCountHolder objReocrdInfo = new RecordCountHolder();
                    objReocrdInfo.DBFName = dbfName;
                    objReocrdInfo.RecordCount = string.IsNullOrEmpty(recordCount.Trim()) ? 0 : Convert.ToInt32(recordCount.Trim());
                    listOfRecordCount.Add(objReocrdInfo);
                }
                // END

                // M01 and M02 Special CONDITION
                if (dbfName == "RKACAMB1")
                {
                    // Action A uses the exported entity's code; any other action uses the actual
                    // imported code. Quotes are doubled for the SQL literal, so O'NEIL becomes
                    // O''NEIL.
                    String code_In_TransactionFile = (objParameters.Action == Action.A ? objParameters.Code_of_Exported_Entity : objParameters.Actual_Code_of_Imported_Entity).ConvertToString().Replace("'", "''");
                    if (objGlobal.dbHandler_Year.RecordExist(string.Format("SELECT COUNT(*) FROM RKACAMB1 WHERE MB1F01='{0}'", code_In_TransactionFile)))
                    {
                        // When a record exists, only MB1F90 from the first appended row is
                        // applied, and MB1F99 is recomputed from it. Example: MB1F90 100, MB1F97
                        // 30, MB1F98 10 give MB1F99 120.
                        objGlobal.dbHandler_Year.ExecQuery(string.Format("UPDATE RKACAMB1 SET MB1F90={0},MB1F99 = ( {0} + (MB1F97 - MB1F98)) WHERE MB1F01='{1}'", dtToAppend.Rows[0]["MB1F90"].ConvertToDecimal(), code_In_TransactionFile));
                    }
                    else
                    {
                        // When no record exists, each appended row is copied with four fields
                        // only. MB1F99 starts equal to MB1F90, and the other columns stay unset in
                        // the new rows.
                        DataTable dtTemp = dsDataToImport.Tables[dbfName].Clone();
                        for (int k = 0; k < dtToAppend.Rows.Count; k++)
                        {
                            DataRow dr = dtTemp.NewRow();
                            dr["MB1F01"] = dtToAppend.Rows[k]["MB1F01"];
                            dr["MB1F02"] = dtToAppend.Rows[k]["MB1F02"];
                            dr["MB1F90"] = dtToAppend.Rows[k]["MB1F90"];
                            dr["MB1F99"] = dtToAppend.Rows[k]["MB1F90"];
                            dtTemp.Rows.Add(dr);
                        }
                        objGlobal.dbHandler_Year.FillDBF(dtTemp, "RKACAMB1");
                        dtTemp = null;
                    }
                }
                else if (dbfName == "RKACPMB2")
                {
                    String code_In_TransactionFile = (objParameters.Action == Action.A ? objParameters.Code_of_Exported_Entity : objParameters.Actual_Code_of_Imported_Entity).ConvertToString().Replace("'", "''");
                    if (objGlobal.dbHandler_Year.RecordExist(string.Format("SELECT COUNT(*) FROM RKACPMB2 WHERE MB2F01='{0}'", code_In_TransactionFile)))
                    {
                        // Same pattern for RKACPMB2: three fields come from the first row and
                        // MB2F98 = MB2F80 + (MB2F94 - MB2F96). Example: 50 + (20 - 5) gives 65.
                        objGlobal.dbHandler_Year.ExecQuery(string.Format("UPDATE RKACPMB2 SET MB2F80={0},MB2F81={1},MB2F82={2},MB2F98=( {0} + (MB2F94-MB2F96) ) WHERE MB2F01='{3}'",
                            dtToAppend.Rows[0]["MB2F80"].ConvertToDecimal(), dtToAppend.Rows[0]["MB2F81"].ConvertToDecimal(), dtToAppend.Rows[0]["MB2F82"].ConvertToDecimal(), code_In_TransactionFile));
                    }
                    else
                    {
                        // Unlike RKACAMB1, only the first appended row is inserted here.
                        DataTable dtTemp = dsDataToImport.Tables[dbfName].Clone();
                        DataRow dr = dtTemp.NewRow();
                        dr["MB2F01"] = dtToAppend.Rows[0]["MB2F01"];
                        dr["MB2F02"] = dtToAppend.Rows[0]["MB2F02"];
                        dr["MB2F80"] = dtToAppend.Rows[0]["MB2F80"];
                        dr["MB2F81"] = dtToAppend.Rows[0]["MB2F81"];
                        dr["MB2F82"] = dtToAppend.Rows[0]["MB2F82"];
                        dr["MB2F98"] = dtToAppend.Rows[0]["MB2F80"];
                        dtTemp.Rows.Add(dr);
                        objGlobal.dbHandler_Year.FillDBF(dtTemp, "RKACPMB2");
                        dtTemp = null;
                    }
                }
                else
                {
                    objGlobal.InsertDataToDBF(dbfName, dtToAppend);
                }

                // The name is recorded once per DBF. ReplaceCode returns early for any DBF missing
                // from this list.
                if (!listOfDbf_NewRecordAdded.Contains(dbfName))
                {
                    listOfDbf_NewRecordAdded.Add(dbfName);
                }
            }
        }

        /// <summary>
        /// For each import row, looks up its FIELD03 in the company RKACCGID table. A new FIELD03
        /// whose FIELD02 matches any "A" child code is imported. An existing record with an empty
        /// FIELD02 gets the row's FIELD02 and is deleted, then queued for reinsert. Any other
        /// existing record is left alone.
        /// </summary>
        public void AppendData_RKACCGID()
        {
            String dbfName = "RKACCGID";

            if (!dsDataToImport.Tables.Contains(dbfName))
            {
                return;
            }

            DataTable dtToAppend = dsDataToImport.Tables[dbfName].Clone();

            foreach (DataRow objRow in dsDataToImport.Tables[dbfName].Rows)
            {
                string uniqueKey = objRow["FIELD03"].ConvertToString().Replace("'", "''");
                string childCode = objRow["FIELD02"].ConvertToString();

                DataTable dtCheck = objGlobal.dbHandler_Company.GetDataTable(string.Format("SELECT * FROM RKACCGID WHERE FIELD03 = '{0}'", uniqueKey));

                bool uniqueKeyPresent = dtCheck != null && dtCheck.Rows.Count > 0;
                // Unlike AppendDataToDBF, this match ignores CH_01, so a code registered for any
                // table counts.
                bool childCodePresent = objCommonHandler.listChildCodeTable.Where(i => i.CH_07.Equals("A") && i.CH_02.Equals(childCode)).Count() > 0;

                if (!uniqueKeyPresent && childCodePresent)
                {
                    dtToAppend.ImportRow(objRow);
                }

                // The delete runs at once inside the loop, while the reinsert of the updated row
                // happens only in the insert after the loop.
                if (uniqueKeyPresent && dtCheck != null && dtCheck.Rows.Count > 0 && string.IsNullOrEmpty(dtCheck.Rows[0]["FIELD02"].ConvertToString()))
                {
                    dtCheck.Rows[0]["FIELD02"] = childCode;
                    dtToAppend.ImportRow(dtCheck.Rows[0]);
                    objGlobal.dbHandler_Company.ExecQuery(string.Format("DELETE FROM RKACCGID WHERE FIELD03 = '{0}' ", uniqueKey));
                }
            }

            // The record count is read after the deletes above but before the insert.
            if (dtToAppend != null && dtToAppend.Rows.Count > 0)
            {
                // RECORD COUNT CODE
                String recordCount = objGlobal.dbHandler_Company.GetFieldValue("SELECT RECCOUNT() FROM RKACCGID ").ConvertToString();
                RecordCountHolder objReocrdInfo = new RecordCountHolder();
                objReocrdInfo.DBFName = dbfName;
                objReocrdInfo.RecordCount = string.IsNullOrEmpty(recordCount.Trim()) ? 0 : Convert.ToInt32(recordCount.Trim());
                listOfRecordCount.Add(objReocrdInfo);
                // END

                objGlobal.InsertDataToDBF(dbfName, dtToAppend);
                if (!listOfDbf_NewRecordAdded.Contains(dbfName))
                {
                    listOfDbf_NewRecordAdded.Add(dbfName);
                }
            }
        }

        /// <summary>
        /// For each RKACCMXX import row, the part of FIELD00 from JSubstring(6, -1), trimmed, is
        /// compared with CH_02 of all child code entries. On a match, FIELD00 becomes the
        /// JSubstring(0, 6) prefix plus the first match's CH_03.
        /// </summary>
        public void AppendData_RKACCMXX()
        {
            foreach (DataRow objRow in dsDataToImport.Tables["RKACCMXX"].Rows)
            {
                CodeTable objCodeTable = objCommonHandler.listChildCodeTable.Where(i => i.CH_02 == objRow["FIELD00"].JSubstring(6, -1).Trim()).FirstOrDefault();
                if (objCodeTable != null)
                {
                    objRow["FIELD00"] = objRow["FIELD00"].JSubstring(0, 6) + objCodeTable.CH_03;
                }
            }

            // Every row is written, changed or not, and the import table itself keeps the changed
            // FIELD00 values.
            objGlobal.dbHandler_Year.FillDBF(dsDataToImport.Tables["RKACCMXX"], "RKACCMXX");
        }

        #endregion

        #region Replacement Code
        /// <summary>
        /// Code Replacement Wrapper Method
        /// </summary>
        public void ReplaceCode_Wrapper()
        {
            // Runs the standard pass, then the flag-driven tables, then the table-specific
            // replacements, in this order.
            objGlobal.WriteLog(LogType.Info, "------------- Code Replacement Started ---------------------", null);

            //These are the table that doesn't need replacement, their mapping is already given in SYS17/DC
            List<string> listOfTableToNotProcess = new List<string> { "RKACCM41", "RKACCM45", "RKACCT11", "RKACCT05", "RKACCT06", "RKACCT12", "RKACCT09", "RKACCT95" };

            #region Replace Code using Standard Logic
            // Each processed DBF is logged, including excluded ones, before the exclusion check.
            // ReplaceCode applies its own further filters.
            foreach (String dbfName in objCommonHandler.listOfProcessedDBFToExport)
            {
                objGlobal.WriteLog(LogType.Info, "DBF Name : " + dbfName, null);
                if (listOfTableToNotProcess.Contains(dbfName))
                {
                    continue;
                }

                ReplaceCode(dbfName);
            }
            #endregion

            // Excluded tables are replaced only when their setup flag is set. RKACCT06 is added to
            // listOfDbf_NewRecordAdded first so ReplaceCode does not return early. The Add has no
            // Contains check, so the name can appear twice, which the later Contains test
            // tolerates.
            if (objGlobal.objGlobalSetupData.IsBillToBill_Import)
            {
                ReplaceCode("RKACCT05");
            }
            if (objGlobal.objGlobalSetupData.IsCostCenter_Import)
            {
                ReplaceCode("RKACCT09");
            }
            if (objGlobal.objGlobalSetupData.IsSerialNoStock_Import)
            {
                listOfDbf_NewRecordAdded.Add("RKACCT06");
                ReplaceCode("RKACCT06");
            }
            if (objGlobal.objGlobalSetupData.IsBatchLocation_Import)
            {
                ReplaceCode_T11F01();
                ReplaceCode("RKACCT11");
            }

            // Called unconditionally, unlike the replacements around it.
            ReplaceCode_RKACCGID();

            if (objParameters.SyncType == SyncType.Transaction && objParameters.listOfExportedDBFName.Contains("RKACCT12"))
            {
                ReplaceCode_T12();
            }

            // && binds tighter than ||, so this means Transaction, or Master with EntryType
            // CHALLAN or CERTI.
            if (objParameters.SyncType == SyncType.Transaction || objParameters.SyncType == SyncType.Master && (objParameters.EntryType == "CHALLAN" || objParameters.EntryType == "CERTI"))
            {
                if (objGlobal.objGlobalSetupData._TDS || objGlobal.objGlobalSetupData._TCS || objGlobal.objGlobalSetupData._TCS206C1H)
                {
                    if (objParameters.listOfExportedDBFName.Contains("RKACCT43"))
                    {
                        ReplaceCode_T43();
                    }
                }
            }

            if (objParameters.listOfExportedDBFName.Contains("RKYRIMG"))
            {
                ReplaceCode_RKYRIMG();
            }

            objGlobal.WriteLog(LogType.Info, "------------- Code Replacement Completed ---------------------", null);
        }

        /// <summary>
        /// With no table given, the queries from CreateReplacementQuery_New run against the DBF.
        /// With dtToUpdate given, each query is parsed and applied to that in-memory table instead.
        /// </summary>
        public void ReplaceCode(String dbfName, DataTable dtToUpdate = null)
        {
            if (dbfName == "RKACCM45" && !objGlobal.objGlobalSetupData.Is_M45)
            {
                return;
            }

            if (dbfName == "RKACCM41" && !objGlobal.objGlobalSetupData.Is_M41)
            {
                return;
            }

            // A DBF is replaced only if it was exported, has S17 DC mappings and received new rows
            // in the append stage, checked in that order.
            if (!objParameters.listOfExportedDBFName.Contains(dbfName))
            {
                return;
            }
            if (listOfS17_DC.Where(i => i.S17F01 == dbfName).Count() <= 0)
            {
                return;
            }

            if (!listOfDbf_NewRecordAdded.Contains(dbfName))
            {
                return;
            }

            List<QueryInfo> objListOfQueryInfo = CreateReplacementQuery_New(dbfName);

            if (objListOfQueryInfo != null)
            {
                foreach (QueryInfo objQueryInfo in objListOfQueryInfo)
                {
                    if (!string.IsNullOrEmpty(objQueryInfo.Query))
                    {
                        if (dtToUpdate == null)
                        {

                            try
                            {
                                // A failed query on RKACCTDS or RKACCT49 is retried by
                                // ExecuteLongUpdateQuery. Any other failure is rethrown with its
                                // original stack through throw;.
                                objGlobal.ExecuteQuery(dbfName, objQueryInfo.Query);
                            }
                            catch (Exception)
                            {
                                if (dbfName == "RKACCTDS" || dbfName == "RKACCT49")
                                {
                                    ExecuteLongUpdateQuery(objQueryInfo);
                                }
                                else
                                {
                                    throw;
                                }
                            }
                        }
                        else
                        {
                            // DBNull cells are filled with typed defaults first, so rows with
                            // nulls can match filters that compare against empty strings or zero.
                            ProcessEmpty(dtToUpdate);
                            // The text after WHERE becomes a DataTable.Select filter, with ALLTRIM
                            // renamed to TRIM. The text between SET and WHERE is the assignment
                            // list. Example: "UPDATE T SET A='X', B=2 WHERE ALLTRIM(C)='Y'" gives
                            // filter " TRIM(C)='Y'" and assignments " A='X', B=2 ".
                            String[] arryOfStr = objQueryInfo.Query.Split(new String[] { "WHERE" }, StringSplitOptions.RemoveEmptyEntries);
                            String whereCondition = arryOfStr[1].Replace("ALLTRIM", "TRIM");
                            String setCondition = arryOfStr[0].Split(new String[] { "SET" }, StringSplitOptions.RemoveEmptyEntries)[1];
                            String updateFieldName = String.Empty;
                            String updateFieldNVlaue = String.Empty;
                            foreach (DataRow updatingRow in dtToUpdate.Select(whereCondition))
                            {
                                foreach (String setFields in setCondition.Split(','))
                                {
                                    // Each assignment is split at its first '=' only, so '='
                                    // inside the value survives.
                                    updateFieldName = setFields.Split(new char[] { '=' }, 2)[0].Trim();
                                    updateFieldNVlaue = setFields.Split(new char[] { '=' }, 2)[1].Trim();
                                    // The value is converted to the column's type: strings lose
                                    // their quotes, while int, decimal and bool are parsed and
                                    // empty becomes 0 or false. Columns of other types are not
                                    // assigned.
                                    if (dtToUpdate.Columns[updateFieldName].DataType == typeof(String))
                                    {
                                        updatingRow[updateFieldName] = updateFieldNVlaue.Trim().Trim(new char[] { '\'' });
                                    }
                                    else if (dtToUpdate.Columns[updateFieldName].DataType == typeof(int))
                                    {
                                        updatingRow[updateFieldName] = string.IsNullOrEmpty(updateFieldNVlaue.Trim()) ? 0 : Convert.ToInt32(updateFieldNVlaue);
                                    }
                                    else if (dtToUpdate.Columns[updateFieldName].DataType == typeof(decimal))
                                    {
                                        updatingRow[updateFieldName] = string.IsNullOrEmpty(updateFieldNVlaue.Trim()) ? 0 : Convert.ToDecimal(updateFieldNVlaue);
                                    }
                                    else if (dtToUpdate.Columns[updateFieldName].DataType == typeof(bool))
                                    {
                                        updatingRow[updateFieldName] = string.IsNullOrEmpty(updateFieldNVlaue.Trim()) ? false : Convert.ToBoolean(updateFieldNVlaue);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Splits a failed update by value length. Assignments of up to 255 characters go into one
        /// final UPDATE. Each longer value is written in pieces from SplitInChunkAnyLength(250):
        /// the first piece is assigned and later pieces are appended with field = field + 'piece'.
        /// Example: three pieces give three UPDATEs, one assignment and two appends.
        /// </summary>
        private void ExecuteLongUpdateQuery(QueryInfo queryInfo)
        {
            String query = "UPDATE {0} SET {1} WHERE {2}";
            String updateFieldName = "";
            String updateFieldNVlaue = "";

            List<String> listOfUpdateFields = new List<String>();
            List<String> listOfWhereFields = new List<String>();
            List<String> listOfUpdateFields_Exceeding_255_Length = new List<String>();

            foreach (String setFields in queryInfo.listOfUpdateFields)
            {
                updateFieldName = setFields.Split(new char[] { '=' }, 2)[0].Trim();
                updateFieldNVlaue = setFields.Split(new char[] { '=' }, 2)[1].Trim();

                if (updateFieldNVlaue.Length <= 255)
                {
                    listOfUpdateFields.Add(updateFieldName + " = " + updateFieldNVlaue);
                }
                else
                {
                    listOfUpdateFields_Exceeding_255_Length.Add(updateFieldName + " = " + updateFieldNVlaue);
                }
            }

            foreach (String whereFields in queryInfo.listOfWhereConditions)
            {
                // Where conditions are split at every '=' and keep only the first two parts.
                // Conditions whose value exceeds 255 characters are left out of the filter.
                updateFieldName = whereFields.Split('=')[0].Trim();
                updateFieldNVlaue = whereFields.Split('=')[1].Trim();

                if (updateFieldNVlaue.Length <= 255)
                {
                    listOfWhereFields.Add(updateFieldName + " = " + updateFieldNVlaue);
                }
            }

            foreach (String updateFields in listOfUpdateFields_Exceeding_255_Length)
            {
                updateFieldName = updateFields.Split(new char[] { '=' }, 2)[0].Trim();
                // The surrounding quotes are removed before chunking, and each piece is wrapped in
                // quotes again when its query is built.
                updateFieldNVlaue = updateFields.Split(new char[] { '=' }, 2)[1].Trim().Trim(new char[] { '\'' });

                List<String> listOfByte = updateFieldNVlaue.SplitInChunkAnyLength(250);

                for (int i = 0; i < listOfByte.Count; i++)
                {
                    string UPDATE_QUERY_TO_EXEC = "";
                    if (i == 0)
                    {
                        UPDATE_QUERY_TO_EXEC = string.Format(query, queryInfo.DBFName, string.Format("{0} = '{1}'", updateFieldName, listOfByte[i]), string.Join(" AND ", listOfWhereFields));
                    }
                    else
                    {
                        UPDATE_QUERY_TO_EXEC = string.Format(query, queryInfo.DBFName, string.Format("{0} = {0} + '{1}'", updateFieldName, listOfByte[i]), string.Join(" AND ", listOfWhereFields));
                    }

                    objGlobal.ExecuteQuery(queryInfo.DBFName, UPDATE_QUERY_TO_EXEC);
                }
            }

            // The long fields are written first; the short assignments follow in a single UPDATE,
            // and only when there are any.
            if (listOfUpdateFields.Count > 0)
            {
                string UPDATE_QUERY = string.Format(query, queryInfo.DBFName, string.Join(",", listOfUpdateFields), string.Join(" AND ", listOfWhereFields));
                objGlobal.ExecuteQuery(queryInfo.DBFName, UPDATE_QUERY);
            }
        }

        /// <summary>
        /// Update all Empty String or null values as per its datatype.
        /// </summary>
        /// <param name="mySQLDt"></param>
        void ProcessEmpty(DataTable mySQLDt)
        {
            // Replaces DBNull in every cell by column type: strings get "", decimal and int get 0,
            // bool gets false, and DateTime gets a fixed date. Columns of any other type keep
            // DBNull.
            foreach (DataRow mySQLDr in mySQLDt.Rows)
            {
                foreach (DataColumn col in mySQLDt.Columns)
                {
                    if (mySQLDr[col] == DBNull.Value)
                    {
                        Type t = col.DataType;
                        if (t == typeof(string))
                        {
                            mySQLDr[col] = "";
                        }
                        else if (t == typeof(decimal))
                        {
                            mySQLDr[col] = 0;
                        }
                        else if (t == typeof(int))
                        {
                            mySQLDr[col] = 0;
                        }
                        else if (t == typeof(DateTime))
                        {
                            mySQLDr[col] = new DateTime(1899, 12, 30);
                        }
                        else if (t == typeof(bool))
                        {
                            mySQLDr[col] = false;
                        }
                    }
                }
            }
        }
        #endregion
    }

}
