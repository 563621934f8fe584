/*
 * Rewrites codes after an import by mapping the GUIDs carried in the rows of dsDataToImport to the
 * code in FIELD02 of the company database's RKACCGID table, found by matching FIELD03. The new
 * codes are then written into the year database through objGlobal.dbHandler_Year or
 * objGlobal.ExecuteQuery. The methods share the class state dsDataToImport,
 * listOfChildParentRelation, listOfDbf_NewRecordAdded, listOfRecordCount and
 * objCommonHandler.listChildCodeTable. ReplaceCode_RKACCGID is the one method here that changes
 * FIELD02 of RKACCGID, so whether it has already run changes the codes every later lookup returns.
 * Most SQL is built with string.Format and uses FoxPro functions such as ALLTRIM, RECNO, EMPTY and
 * DATETIME.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.OleDb;
using System.Collections.Generic;
using System.Windows.Forms;

namespace GarveRen
{
    public partial class Sync_ImportHandler
    {
        #region For ACC Replacing Child ChildCode

        /// <summary>
        /// Walks every child/parent relation in listOfChildParentRelation and picks the imported
        /// RKACCT12 rows whose T12FLD02 equals the relation's T12CF11. For each row it maps the
        /// child GUID (EI_GUID_C) and the parent GUID (EI_GUID_P) to company codes. It writes them
        /// into T12FLD06 and T12FLD04 of both the in-memory row and the year RKACCT12 table. Then,
        /// depending on the relation's T12CF08 value, it pushes the new codes into the tables named
        /// by T12CF03 and T12CF04.
        /// </summary>
        public void ReplaceCode_T12()
        {
            foreach (var relationShip in listOfChildParentRelation)
            {
                // A DataTable filter expression, so T12CF11 is compared as a quoted string; a
                // relation that matches no imported row does nothing.
                DataRow[] drTransactions = dsDataToImport.Tables["RKACCT12"].Select(
                         string.Format(" T12FLD02 = '{0}' ",
                                        relationShip.T12CF11
                 ));

                // Declared once per relation rather than per row, but each is reassigned inside
                // the branch that reads it, so no row reuses another row's code.
                string childGUID = "";
                string parentGUID = "";
                string childCode = "";
                string parentCode = "";

                string updatedChildCode = "";
                string updatedParentCode = ""; ;

                foreach (DataRow drTransaction in drTransactions)
                {
                    // Reset for every row so that the later table updates run only for the codes
                    // this row actually changed.
                    bool hasChildUpdated = false;
                    bool hasParentUpdated = false;

                    // Either GUID may be empty; the child and parent branches are independent, so
                    // a row can update one, both or neither.
                    childGUID = ExtensionMethods.ConvertToString(drTransaction["EI_GUID_C"]);
                    parentGUID = ExtensionMethods.ConvertToString(drTransaction["EI_GUID_P"]);

                    if (!string.IsNullOrEmpty(childGUID))
                    {
                        // ALLTRIM on FIELD03 lets a stored GUID padded with spaces still match; a
                        // blank or missing FIELD02 means there is no mapping, and the child code
                        // stays as it is.
                        string codeFromCompany = ExtensionMethods.ConvertToString(objGlobal.dbHandler_Company.GetFieldValue(string.Format("SELECT FIELD02 FROM RKACCGID WHERE ALLTRIM(FIELD03)='{0}'", childGUID)));
                        if (!string.IsNullOrWhiteSpace(codeFromCompany))
                        {
                            updatedChildCode = codeFromCompany;
                            // The old code must be read before the row is overwritten, because it
                            // becomes the WHERE value of the year update.
                            childCode = ExtensionMethods.ConvertToString(drTransaction["T12FLD06"]);
                            // A 16-character old code keeps its last four characters as a suffix;
                            // any other length is replaced outright. For example, new code "AB12"
                            // with old "XXXXXXXXXXXX0007" gives "AB120007", while an old code of
                            // 10 characters gives just "AB12".
                            drTransaction["T12FLD06"] = updatedChildCode + (childCode.Length == 16 ? childCode.Substring(childCode.Length - 4) : "" );
                            // The new value goes into _params and the old one into _whereParams,
                            // and ExecuteQueryWithParameters binds them to the SET column and to
                            // the "?" placeholder.
                            objGlobal.dbHandler_Year._params.Add("T12FLD06", drTransaction["T12FLD06"]);

                            //Before Update
                            objGlobal.dbHandler_Year._whereParams.Add("T12FLD06", childCode);
                            // Matches on the old code, so every year RKACCT12 record that held it
                            // is changed, not only the one behind this imported row.
                            objGlobal.dbHandler_Year.ExecuteQueryWithParameters("RKACCT12", "T12FLD06 = ?");
                            
                            hasChildUpdated = true;
                        }
                    }

                    // Same lookup as the child branch, but for the parent GUID; its result feeds
                    // T12FLD04.
                    if (!string.IsNullOrEmpty(parentGUID))
                    {
                        string codeFromCompany = ExtensionMethods.ConvertToString(objGlobal.dbHandler_Company.GetFieldValue(string.Format("SELECT FIELD02 FROM RKACCGID WHERE ALLTRIM(FIELD03)='{0}'", parentGUID)));
                        if (!string.IsNullOrWhiteSpace(codeFromCompany))
                        {
                            parentCode = ExtensionMethods.ConvertToString(drTransaction["T12FLD04"]);
                            updatedParentCode = codeFromCompany;
                            //For Packing, handle the "_AOP" string suffix.
                            if (objGlobal.objGlobalSetupData._PACKINGST && parentCode.Contains("_AOP"))
                            {
                                updatedParentCode = updatedParentCode + "_AOP";
                            }


                            // Same 16-character suffix rule as the child code, applied after the
                            // "_AOP" step. For example, new "Q9" with old "P001_AOP" under packing
                            // gives "Q9_AOP", because the old code is 8 characters and gets no
                            // suffix.
                            drTransaction["T12FLD04"] = updatedParentCode + (parentCode.Length == 16 ? parentCode.Substring(parentCode.Length - 4) : "");

                            objGlobal.dbHandler_Year._params.Add("T12FLD04", drTransaction["T12FLD04"]);

                            //Before Update
                            objGlobal.dbHandler_Year._whereParams.Add("T12FLD04", parentCode);
                            objGlobal.dbHandler_Year.ExecuteQueryWithParameters("RKACCT12", "T12FLD04 = ?");

                            hasParentUpdated = true;
                        }
                    }

                    // For T12CF08 "X", the table named by T12CF03 gets column T12CF05 set to the
                    // new parent code wherever PUV005 still holds the old parent code.
                    if (hasParentUpdated && relationShip.T12CF08 == "X")
                    {
                        try
                        {
                            objGlobal.dbHandler_Year.ExecQuery(string.Format(
                                                                "UPDATE {0} SET {1} = '{2}' WHERE PUV005 = '{3}'",
                                                                 relationShip.T12CF03,
                                                                 relationShip.T12CF05,
                                                                 ExtensionMethods.ConvertToString(drTransaction["T12FLD04"]),
                                                                 parentCode
                                                              ));
                        }
                        catch (Exception)
                        {
                            throw;
                        }
                    }
                    // For "P" or "B" the update targets T12CF03. It matches FIELD01 + FIELD09
                    // against the row's T12FLD04, which already holds the new parent code if the
                    // parent branch ran, or the original parent code if it did not.
                    if (hasChildUpdated)
                    {
                        if (relationShip.T12CF08 == "P" || relationShip.T12CF08 == "B")
                        {
                            try
                            {
                                objGlobal.dbHandler_Year.ExecQuery(string.Format(
                                                                    "UPDATE {0} SET {1} = '{2}' WHERE FIELD01 + FIELD09 = '{3}'",
                                                                     relationShip.T12CF03,
                                                                     relationShip.T12CF05,
                                                                     ExtensionMethods.ConvertToString(drTransaction["T12FLD06"]),
                                                                     drTransaction["T12FLD04"]
                                                                  ));
                            }
                            catch (Exception)
                            {
                                throw ;
                            }
                        }
                    }
                    // For "C" or "B" the update targets T12CF04 and writes the new parent code
                    // where FIELD01 + FIELD09 equals T12FLD06. With "B" the child update runs
                    // first, so T12FLD06 is by then the new child code if one was found.
                    if (hasParentUpdated)
                    {
                        if (relationShip.T12CF08 == "C" || relationShip.T12CF08 == "B")
                        {
                            objGlobal.dbHandler_Year.ExecQuery(string.Format(
                                                                "UPDATE {0} SET {1} = '{2}' WHERE FIELD01 + FIELD09 = '{3}'",
                                                                 relationShip.T12CF04,
                                                                 relationShip.T12CF05,
                                                                 ExtensionMethods.ConvertToString(drTransaction["T12FLD04"]),
                                                                 drTransaction["T12FLD06"]
                                                              ));
                        }
                    }
                }
            }
        }

        #endregion

        #region For Acc Code ID

        /// <summary>
        /// First makes sure the current company has a row in RKCMPMEI and takes its MEIF01 id.
        /// Then, if RKACCGID received new records in this import, it rewrites the FIELD02 code of
        /// each appended record using objCommonHandler.listChildCodeTable. Each rewritten record is
        /// stamped with that id, the year character and FIELD05 'I'.
        /// </summary>
        public void ReplaceCode_RKACCGID()
        {
            var childXMLCMPMEIGuid = "";
            //Creating Child for Company 
            var resultCMPMEI = objGlobal.GetData("RKCMPMEI", string.Format("SELECT * FROM RKCMPMEI WHERE MEIF02 = '{0}'", objGlobal.objGlobalSetupData.CompanyGUID));

            // When no row exists for CompanyGUID, the new id is the highest MEIF01 plus one,
            // padded to two digits. For example, a maximum of 7 gives "08" and 12 gives "13",
            // since PadLeft never shortens.
            if (resultCMPMEI == null || resultCMPMEI.Rows.Count <= 0)
            {
                var tempMEIF01 = Convert.ToInt32(objGlobal.dbHandler_Company.GetFieldValue("SELECT MAX(MEIF01) FROM RKCMPMEI"));
                tempMEIF01++;
                childXMLCMPMEIGuid = tempMEIF01.ToString().PadLeft(2, '0');
                // The row is created from the schema of the empty query result, so that table ends
                // up holding exactly this one row when it is passed to InsertDataToDBF.
                DataRow row = resultCMPMEI.NewRow();
                row["MEIF01"] = childXMLCMPMEIGuid;
                row["MEIF02"] = objGlobal.objGlobalSetupData.CompanyGUID;
                row["MEIF03"] = objGlobal.objGlobalSetupData.CompanyName;
                // MEIF04 and MEIF05 both start at the local time of insertion; later runs touch
                // only MEIF05.
                row["MEIF04"] = DateTime.Now;
                row["MEIF05"] = DateTime.Now;
                resultCMPMEI.Rows.Add(row);
                objGlobal.InsertDataToDBF("RKCMPMEI", resultCMPMEI);
            }
            else
            {
                // An existing company reuses the first row's MEIF01, and only its MEIF05 timestamp
                // is refreshed, by FoxPro's DATETIME() at execution time.
                childXMLCMPMEIGuid = ExtensionMethods.ConvertToString(resultCMPMEI.Rows[0]["MEIF01"]);
                objGlobal.dbHandler_Company.ExecQuery(
                        string.Format
                        (
                            "UPDATE RKCMPMEI SET MEIF05 = DATETIME() WHERE MEIF02 = '{0}' ",
                             objGlobal.objGlobalSetupData.CompanyGUID
                        )
                    );
            }


            // Runs only when the import recorded RKACCGID as a table that gained records.
            if (listOfDbf_NewRecordAdded.Contains("RKACCGID"))
            {
                string sqlUpdateCMPPNA = "UPDATE RKACCGID SET FIELD05 = 'I', FIELD02 = '{0}', FIELD04 = '{1}', GIDF07 = '{2}'  WHERE FIELD02 = '{3}' ";
                string foxProQuery = "";

                // SingleOrDefault needs at most one RKACCGID entry in listOfRecordCount. With no
                // entry the count is taken as 0, so every record in the table is examined.
                var recCount = listOfRecordCount.Where(i => i.DBFName == "RKACCGID").SingleOrDefault();
                if(recCount == null)
                {
                    recCount = new RecordCountHolder();
                    recCount.RecordCount = 0;
                }
                // RECNO() greater than the stored count selects only records appended after that
                // count was taken. For example, a count of 120 starts at record 121.
                var attachmentRecords = objGlobal.dbHandler_Company.GetDataTable(string.Format("SELECT *, RECNO() AS RNO FROM RKACCGID WHERE recno() > {0}", recCount.RecordCount));
                if (attachmentRecords != null && attachmentRecords.Rows.Count > 0)
                {
                    foreach (DataRow drCmpPnaDataRow in attachmentRecords.Rows)
                    {
                        var oldCode = ExtensionMethods.ConvertToString(drCmpPnaDataRow["FIELD02"]);
                        // Matches the old code against CH_02 across every entry in
                        // listChildCodeTable, without filtering on CH_01, and takes the first
                        // match; a code with no entry is left alone.
                        CodeTable codeHolder = objCommonHandler.listChildCodeTable.Where(i => i.CH_02 == oldCode).FirstOrDefault();
                        if (codeHolder != null)
                        {
                            // The WHERE clause is on FIELD02 rather than the record number, so
                            // every RKACCGID record holding the old code is rewritten, including
                            // records at or below the stored count.
                            foxProQuery = string.Format(sqlUpdateCMPPNA, codeHolder.CH_03, objGlobal.objGlobalSetupData.YearCharacter, childXMLCMPMEIGuid, oldCode);
                            objGlobal.dbHandler_Company.ExecQuery(foxProQuery);
                        }
                    }
                }
            }
        }

        #endregion

        #region For Child EI_GUID

        /// <summary>
        /// Each DYSNC03 field definition names an imported table (SY3F01) and a GUID column
        /// (SY3F03). For each row with a GUID, the method finds that row's own company GUID and the
        /// year records carrying the corresponding code in SY3F05. It then rewrites SY3F02 of the
        /// first such record with the code mapped from the row's GUID.
        /// </summary>
        public void ReplaceGUID_Child()
        {
            foreach (var fieldInfo in objGlobal.listOfDYSNC03)
            {
                // RKACCT02 is always excluded from this pass, as is any table not present in the
                // import.
                if (fieldInfo.SY3F01 == "RKACCT02")
                    continue;

                if (!dsDataToImport.Tables.Contains(fieldInfo.SY3F01))
                    continue;
                // A non-empty SY3F07 means the company GUID comes from another imported table
                // rather than from the row's own EI_GUID column.
                bool isReferenceTable = !string.IsNullOrEmpty(fieldInfo.SY3F07);
                if (dsDataToImport.Tables.Contains(fieldInfo.SY3F01))
                {
                    string guidFieldValue = "";
                    string guidFieldValueInCompany = "";

                    foreach (DataRow dr in dsDataToImport.Tables[fieldInfo.SY3F01].Rows)
                    {
                        // Cleared for each row so that the empty check below never sees a GUID
                        // resolved for an earlier row.
                        guidFieldValueInCompany = "";
                        guidFieldValue = ExtensionMethods.ConvertToString(dr[fieldInfo.SY3F03]);
                        if (!string.IsNullOrEmpty(guidFieldValue))
                        {
                            if (isReferenceTable)
                            {
                                if (dsDataToImport.Tables.Contains(fieldInfo.SY3F07))
                                {
                                    // Finds the referenced table's rows whose SY3F05 column equals
                                    // this row's SY3F08 value and takes EI_GUID from the first
                                    // match. A missing table or no match leaves the value empty,
                                    // and the row is skipped.
                                    var reference = dsDataToImport.Tables[fieldInfo.SY3F07].Select(string.Format(" {0} = '{1}'", fieldInfo.SY3F05, ExtensionMethods.ConvertToString(dr[fieldInfo.SY3F08])));
                                    if (reference.Length > 0)
                                    {
                                        guidFieldValueInCompany = ExtensionMethods.ConvertToString(reference[0]["EI_GUID"]);
                                    }
                                }
                            }
                            else
                            {
                                guidFieldValueInCompany = ExtensionMethods.ConvertToString(dr["EI_GUID"]);
                            }

                            if (string.IsNullOrEmpty(guidFieldValueInCompany))
                                continue;

                            // One company GUID can map to several RKACCGID records; each one's
                            // code is searched in the year table separately.
                            DataTable dtFindCode = objGlobal.dbHandler_Company.GetDataTable(string.Format("SELECT * FROM RKACCGID WHERE FIELD03 = '{0}'", guidFieldValueInCompany));

                            if (dtFindCode != null)
                            {
                                foreach (DataRow drFindCode in dtFindCode.Rows)
                                {
                                    var codeOfCompany = ExtensionMethods.ConvertToString(drFindCode["FIELD02"]);

                                    // RNO carries the FoxPro record number so the update can
                                    // target exactly one record. ORDER BY FIELD03, FIELD04 decides
                                    // which record comes first.
                                    DataTable dtFindRecordInYear = objGlobal.GetData(fieldInfo.SY3F01, string.Format("SELECT *, RECNO() AS RNO FROM {0} WHERE {1} = '{2}' ORDER BY FIELD03,FIELD04", fieldInfo.SY3F01, fieldInfo.SY3F05, codeOfCompany));
                                    if (dtFindRecordInYear != null && dtFindRecordInYear.Rows.Count > 0)
                                    {
                                        //GUID From Company
                                        DataTable dtChildGuid = objGlobal.dbHandler_Company.GetDataTable(string.Format("SELECT * FROM RKACCGID WHERE FIELD03 = '{0}'", guidFieldValue));
                                        if (dtChildGuid != null && dtChildGuid.Rows.Count > 0)
                                        {
                                            foreach (DataRow dataRow in dtFindRecordInYear.Rows)
                                            {
                                                // When SY3F06 names a column, the new value is the
                                                // child code followed by the JSubstring(…, 0, 12)
                                                // part of that column from the year record.
                                                // Otherwise it is the child code alone.
                                                if (!string.IsNullOrEmpty(fieldInfo.SY3F06))
                                                {
                                                    objGlobal.dbHandler_Year.ExecQuery(string.Format
                                                    (
                                                        "UPDATE {0} SET {1} = '{2}' WHERE RECNO() = {3}",
                                                        fieldInfo.SY3F01, fieldInfo.SY3F02, ExtensionMethods.ConvertToString(dtChildGuid.Rows[0]["FIELD02"]) + ExtensionMethods.JSubstring(ExtensionMethods.ConvertToString(dataRow[fieldInfo.SY3F06]), 0, 12),
                                                        ExtensionMethods.ConvertToString(dataRow["RNO"])
                                                    ));
                                                    // Leaves the loop after the first record, so for
                                                    // each company code only the first record in
                                                    // FIELD03, FIELD04 order is changed.
                                                    break;
                                                }
                                                else
                                                {
                                                    objGlobal.dbHandler_Year.ExecQuery(string.Format
                                                    (
                                                        "UPDATE {0} SET {1} = '{2}' WHERE RECNO() = {3}",
                                                        fieldInfo.SY3F01, fieldInfo.SY3F02, ExtensionMethods.ConvertToString(dtChildGuid.Rows[0]["FIELD02"]),
                                                        ExtensionMethods.ConvertToString(dataRow["RNO"])
                                                    ));
                                                    break;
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
        }

        #endregion

        #region For Child Table 

        /// <summary>
        /// Does nothing for a null or empty table. Otherwise it runs ReplaceCode for RKACCM45 first
        /// and then hands the same rows to a handler chosen by IsNewVersionOfXMLFile. Both handler
        /// kinds get identical calls: XMLActionType.I first, then XMLActionType.E, each with
        /// XMLAction.Add and the column list "EI_LPRCD".
        /// </summary>
        public void ReplaceCode_M45(DataTable dtM45)
        {
            if (dtM45 != null && dtM45.Rows.Count > 0)
            {
                ReplaceCode("RKACCM45", dtM45);

                if (objGlobal.IsNewVersionOfXMLFile)
                {
                    RKACCM45_Handler_V2 rKACCM45_Handler = new RKACCM45_Handler_V2(
                        objGlobal
                        );
                    //ADDITION
                    rKACCM45_Handler.Process(XMLAction.Add, XMLActionType.I, dtM45, new List<string>() { "EI_LPRCD" });
                    //EDITION
                    rKACCM45_Handler.Process(XMLAction.Add, XMLActionType.E, dtM45, new List<string>() { "EI_LPRCD" });
                }
                else
                {
                    RKACCM45_Handler rKACCM45_Handler = new RKACCM45_Handler
                    (
                        objGlobal
                    );
                    //ADDITION
                    rKACCM45_Handler.Process(XMLAction.Add, XMLActionType.I, dtM45, new List<string>() { "EI_LPRCD" });
                    //EDITION
                    rKACCM45_Handler.Process(XMLAction.Add, XMLActionType.E, dtM45, new List<string>() { "EI_LPRCD" });
                }
            }
        }

        #endregion

        #region For Child COde 

        /// <summary>
        /// For imported RKACCT06 rows carrying a receipt GUID (EI_GID_R), resolves both that GUID
        /// and the row's EI_GUID to RKACCGID codes. It then sets FIELD01 to the receipt code on the
        /// year rows keyed by the EI_GUID code. A row missing either mapping is skipped.
        /// </summary>
        public void ReplaceReceiptCode_T06()
        {
            if (dsDataToImport.Tables.Contains("RKACCT06"))
            {
                // Field<string> requires EI_GID_R to exist as a string column; rows with a null or
                // whitespace value are dropped here.
                var query = dsDataToImport.Tables["RKACCT06"].AsEnumerable()
                                                  .Where(r => !string.IsNullOrWhiteSpace(r.Field<string>("EI_GID_R")));

                // CopyToDataTable throws on an empty sequence, so Any() guards it and an empty
                // match ends the method with no work.
                DataTable dtTemp = query.Any() ? query.CopyToDataTable<DataRow>() : null;

                if (dtTemp != null)
                {
                    foreach (DataRow dr in dtTemp.Rows)
                    {
                        string childGid_R = System.Convert.ToString(dr["EI_GID_R"]);
                        string childGid = System.Convert.ToString(dr["EI_GUID"]);                        

                        DataTable dtRKACCGID_R = objGlobal.dbHandler_Company.GetDataTable(
                                                  string.Format("SELECT * FROM RKACCGID WHERE FIELD03 = '{0}' ",
                                                       childGid_R));

                        // No RKACCGID record for the receipt GUID means there is nothing to write
                        // for this row.
                        if (dtRKACCGID_R.Rows.Count > 0)
                        {
                            string childCode_R = ExtensionMethods.ConvertToString(dtRKACCGID_R.Rows[0]["FIELD02"]);

                            // The same variable is reused for the second lookup, so the receipt
                            // code must be copied out before this line.
                            dtRKACCGID_R = objGlobal.dbHandler_Company.GetDataTable(
                                   string.Format("SELECT * FROM RKACCGID WHERE FIELD03 = '{0}' ",
                                      childGid));

                            if (dtRKACCGID_R.Rows.Count > 0)
                            {
                                string childCode = ExtensionMethods.ConvertToString(dtRKACCGID_R.Rows[0]["FIELD02"]);

                                // Only rows whose FIELD01 is blank, or still equals the imported
                                // row's FIELD01, are overwritten, so a FIELD01 that was already
                                // changed to some other value is kept.
                                objGlobal.ExecuteQuery("RKACCT06", string.Format
                                                          (
                                                            @"UPDATE RKACCT06 
                                                        SET FIELD01 = '{0}' 
                                                      WHERE ALLTRIM(FIELD00) = '{1}' 
                                                            AND (ALLTRIM(FIELD01) = '' OR FIELD01 = '{2}' )",
                                                            childCode_R,
                                                            childCode,
                                                            ExtensionMethods.ConvertToString(dr["FIELD01"])
                                                          ));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Issue-code pass for rows carrying EI_GID_I. It maps the issuer GUID and the row's
        /// EI_GUID to codes and skips the row if either is missing. Updates are keyed on the
        /// destination code plus the imported FIELD03, so each imported row touches only its
        /// matching line, and FIELD06 is overwritten without checking its current value. It also
        /// writes FIELD13 and FIELD21, which ReplaceIssueCode_T06 does not.
        /// </summary>
        public void ReplaceIssueCode_T06_DeskSync()
        {
            if (dsDataToImport.Tables.Contains("RKACCT06"))
            {
                var query = dsDataToImport.Tables["RKACCT06"].AsEnumerable()
                                                  .Where(r => !string.IsNullOrWhiteSpace(r.Field<string>("EI_GID_I")));

                DataTable dtTemp = query.Any() ? query.CopyToDataTable<DataRow>() : null;

                if (dtTemp != null)
                {
                    foreach (DataRow dr in dtTemp.Rows)
                    {
                        //RKACCGID.DBF EI_GUID
                        string guidFromSourceCompany = System.Convert.ToString(dr["EI_GID_I"]);
                        string guidFromDestinationCompany = System.Convert.ToString(dr["EI_GUID"]);

                        //Issuer/Receiver Matching
                        string codeFromRKACCGIDForIssuer = Get_NewCode_RKACCGID(guidFromSourceCompany);

                        //All Challan Matching
                        if (string.IsNullOrEmpty(codeFromRKACCGIDForIssuer))
                            continue;

                        string idCode = ExtensionMethods.ConvertToString(dr["FIELD00"]);

                        string codeFromRKACCGIDForAllChallan = Get_NewCode_RKACCGID(guidFromDestinationCompany);
                        if (string.IsNullOrEmpty(codeFromRKACCGIDForAllChallan))
                            continue;

                        //Updaintg Completion Code and Completion Date also based on issue correction.
                        objGlobal.ExecuteQuery("RKACCT06", string.Format
                        (
                          @"UPDATE RKACCT06 
                                                      SET FIELD06 = '{0}',
                                                          FIELD07 =  {1},
                                                          FIELD08 = '{2}',
                                                          FIELD09 = '{3}',
                                                          FIELD13 = {4},
                                                          FIELD21 = {5}
                                                    WHERE ALLTRIM(FIELD00 + FIELD03) = '{6}' ",
                            codeFromRKACCGIDForIssuer,
                            ( dr["FIELD07"] == DBNull.Value || Convert.ToDateTime(dr["FIELD07"]) == new DateTime(1899,12,30))? " {} ": string.Format(" DATE({0},{1},{2})", Convert.ToDateTime(dr["FIELD07"]).Year, Convert.ToDateTime(dr["FIELD07"]).Month, Convert.ToDateTime(dr["FIELD07"]).Day),
                            System.Convert.ToString(dr["FIELD08"]),
                            System.Convert.ToString(dr["FIELD09"]),
                            (dr["FIELD13"] == DBNull.Value || Convert.ToDateTime(dr["FIELD13"]) == new DateTime(1899, 12, 30)) ? " {} " : string.Format(" DATE({0},{1},{2})", Convert.ToDateTime(dr["FIELD13"]).Year, Convert.ToDateTime(dr["FIELD13"]).Month, Convert.ToDateTime(dr["FIELD13"]).Day),
                            dr["FIELD21"],
                            codeFromRKACCGIDForAllChallan + System.Convert.ToString(dr["FIELD03"])
                        ));

                        //For Family Name.
                        string familyName = "";
                        // The family name is read from RKACCT41 in the year database only for
                        // issuer codes starting with "S" or "H"; every other issuer gets an empty
                        // FIELD15.
                        if (codeFromRKACCGIDForIssuer.StartsWith("S") || codeFromRKACCGIDForIssuer.StartsWith("H"))
                        {
                            familyName = ExtensionMethods.ConvertToString(objGlobal.dbHandler_Year.GetFieldValue(string.Format("SELECT FIELD04 FROM RKACCT41 WHERE FIELD01 = '{0}'", codeFromRKACCGIDForIssuer)));
                        }

                        // The earlier continue guarantees a non-empty issuer code, so FIELD25 is
                        // set to "I" on this path.
                        objGlobal.ExecuteQuery("RKACCT06", string.Format
                       (
                         @"UPDATE RKACCT06 
                                                      SET FIELD25 = '{0}',
                                                          FIELD15 = '{1}'
                                                    WHERE ALLTRIM(FIELD00 + FIELD03) = '{2}'",
                           string.IsNullOrEmpty(codeFromRKACCGIDForIssuer) ? " " : "I",
                           familyName,
                           codeFromRKACCGIDForAllChallan + System.Convert.ToString(dr["FIELD03"])
                       ));


                        // FIELD11 is treated as a GUID and mapped through Get_NewCode_RKACCGID; an
                        // empty result skips the location step.
                        var codeFromRKACCGIDForReceiver = Get_NewCode_RKACCGID(ExtensionMethods.ConvertToString(dr["FIELD11"]));
                        if (!string.IsNullOrEmpty(codeFromRKACCGIDForReceiver))
                        {
                            DataTable dtDepartment = objGlobal.dbHandler_Year.GetDataTable(string.Format("SELECT * FROM RKACCM21 WHERE FIELD01 = '{0}'", codeFromRKACCGIDForReceiver));
                            if (dtDepartment != null && dtDepartment.Rows.Count > 0)
                            {
                                var isBatchWisePosting = ExtensionMethods.ConvertToString(dtDepartment.Rows[0]["FIELD51"]) == "Y";
                                var isLocationWise = ExtensionMethods.ConvertToString(dtDepartment.Rows[0]["FIELD57"]) == "Y";

                                // && binds tighter than ||, so this reads as (_BATCHSTOC and
                                // FIELD51 is "Y") or (_LOCATIONW and FIELD57 is "Y").
                                if (objGlobal.objGlobalSetupData._BATCHSTOC && isBatchWisePosting || (objGlobal.objGlobalSetupData._LOCATIONW && isLocationWise))
                                {
                                    // These two updates match on FIELD00 alone, so they reach
                                    // every line of the challan, not just this row's. EMPTY keeps
                                    // any location or receiver already filled in.
                                    objGlobal.ExecuteQuery("RKACCT06", string.Format("UPDATE RKACCT06 SET FIELD31 = '{0}' WHERE ALLTRIM(FIELD00) = '{1}' AND EMPTY(FIELD31)", "PRIMELOC", codeFromRKACCGIDForAllChallan));
                                    objGlobal.ExecuteQuery("RKACCT06", string.Format("UPDATE RKACCT06 SET FIELD32 = '{0}' WHERE ALLTRIM(FIELD00) = '{1}' AND EMPTY(FIELD32)", codeFromRKACCGIDForReceiver, codeFromRKACCGIDForAllChallan));
                                }
                            }
                        }

                    }

                }
            }
        }

        /// <summary>
        /// Same issue-code pass as ReplaceIssueCode_T06_DeskSync, but keyed on trimmed FIELD00
        /// alone. It overwrites FIELD06 only where it is blank or still equals the imported
        /// FIELD06, and it leaves FIELD13 and FIELD21 untouched.
        /// </summary>
        public void ReplaceIssueCode_T06()
        {
            if (dsDataToImport.Tables.Contains("RKACCT06"))
            {
                var query = dsDataToImport.Tables["RKACCT06"].AsEnumerable()
                                                  .Where(r => !string.IsNullOrWhiteSpace(r.Field<string>("EI_GID_I")));

                DataTable dtTemp = query.Any() ? query.CopyToDataTable<DataRow>() : null;

                if (dtTemp != null)
                {
                    foreach (DataRow dr in dtTemp.Rows)
                    {
                        //RKACCGID.DBF EI_GUID
                        string guidFromSourceCompany = System.Convert.ToString(dr["EI_GID_I"]);
                        string guidFromDestinationCompany = System.Convert.ToString(dr["EI_GUID"]);

                        //Issuer/Receiver Matching
                        string codeFromRKACCGIDForIssuer = Get_NewCode_RKACCGID(guidFromSourceCompany);

                        //All Challan Matching
                        if (string.IsNullOrEmpty(codeFromRKACCGIDForIssuer))
                            continue;

                        string idCode = ExtensionMethods.ConvertToString(dr["FIELD00"]);

                        string codeFromRKACCGIDForAllChallan = Get_NewCode_RKACCGID(guidFromDestinationCompany);
                        if (string.IsNullOrEmpty(codeFromRKACCGIDForAllChallan))
                            continue;

                        //Updaintg Completion Code and Completion Date also based on issue correction.
                        objGlobal.ExecuteQuery("RKACCT06", string.Format
                        (
                          @"UPDATE RKACCT06 
                                                      SET FIELD06 = '{0}',
                                                          FIELD07 = {1},
                                                          FIELD08 = '{2}',
                                                          FIELD09 = '{3}'
                                                    WHERE ALLTRIM(FIELD00) = '{4}' 
                                                          AND (ALLTRIM(FIELD06) = '' OR  ALLTRIM(FIELD06) ='{5}' )",
                            codeFromRKACCGIDForIssuer,
                            (dr["FIELD07"] == DBNull.Value || Convert.ToDateTime(dr["FIELD07"]) == new DateTime(1899, 12, 30)) ? " {} " : string.Format(" DATE({0},{1},{2})", Convert.ToDateTime(dr["FIELD07"]).Year, Convert.ToDateTime(dr["FIELD07"]).Month, Convert.ToDateTime(dr["FIELD07"]).Day),
                            System.Convert.ToString(dr["FIELD08"]),
                            System.Convert.ToString(dr["FIELD09"]),
                            codeFromRKACCGIDForAllChallan,
                            ExtensionMethods.ConvertToString(dr["FIELD06"])
                        ));

                        //For Family Name.
                        string familyName = "";
                        if (codeFromRKACCGIDForIssuer.StartsWith("S") || codeFromRKACCGIDForIssuer.StartsWith("H"))
                        {
                            familyName = ExtensionMethods.ConvertToString(objGlobal.dbHandler_Year.GetFieldValue(string.Format("SELECT FIELD04 FROM RKACCT41 WHERE FIELD01 = '{0}'", codeFromRKACCGIDForIssuer)));
                        }

                        // Also keyed on FIELD00 alone, so the "I" flag and family name are written
                        // to every line of the challan.
                        objGlobal.ExecuteQuery("RKACCT06", string.Format
                       (
                         @"UPDATE RKACCT06 
                                                      SET FIELD25 = '{0}',
                                                          FIELD15 = '{1}'
                                                    WHERE ALLTRIM(FIELD00) = '{2}'",
                           string.IsNullOrEmpty(codeFromRKACCGIDForIssuer) ? " " : "I",
                           familyName,
                           codeFromRKACCGIDForAllChallan
                       ));


                        var codeFromRKACCGIDForReceiver = Get_NewCode_RKACCGID(ExtensionMethods.ConvertToString(dr["FIELD11"]));
                        if (!string.IsNullOrEmpty(codeFromRKACCGIDForReceiver))
                        {
                            DataTable dtDepartment = objGlobal.dbHandler_Year.GetDataTable(string.Format("SELECT * FROM RKACCM21 WHERE FIELD01 = '{0}'", codeFromRKACCGIDForReceiver));
                            if (dtDepartment != null && dtDepartment.Rows.Count > 0)
                            {
                                var isBatchWisePosting = ExtensionMethods.ConvertToString(dtDepartment.Rows[0]["FIELD51"]) == "Y";
                                var isLocationWise = ExtensionMethods.ConvertToString(dtDepartment.Rows[0]["FIELD57"]) == "Y";

                                if (objGlobal.objGlobalSetupData._BATCHSTOC && isBatchWisePosting || (objGlobal.objGlobalSetupData._LOCATIONW && isLocationWise))
                                {
                                    objGlobal.ExecuteQuery("RKACCT06", string.Format("UPDATE RKACCT06 SET FIELD31 = '{0}' WHERE ALLTRIM(FIELD00) = '{1}' AND EMPTY(FIELD31)", "PRIMELOC", codeFromRKACCGIDForAllChallan));
                                    objGlobal.ExecuteQuery("RKACCT06", string.Format("UPDATE RKACCT06 SET FIELD32 = '{0}' WHERE ALLTRIM(FIELD00) = '{1}' AND EMPTY(FIELD32)", codeFromRKACCGIDForReceiver, codeFromRKACCGIDForAllChallan));
                                }
                            }
                        }

                    }

                }
            }
        }


        /// <summary>
        /// For imported RKACCN03 rows with EI_GID_R, maps that GUID and EI_GUID to codes. N03F01 is
        /// set to the receipt code where the trimmed N03F01 and N03F02 joined together equal the
        /// EI_GUID code. For example, N03F01 "AB " and N03F02 "12" match a code of "AB12".
        /// </summary>
        public void ReplaceReceiptCode_N03()
        {
            if (dsDataToImport.Tables.Contains("RKACCN03"))
            {
                var query = dsDataToImport.Tables["RKACCN03"].AsEnumerable()
                                                  .Where(r => !string.IsNullOrWhiteSpace(r.Field<string>("EI_GID_R")));

                DataTable dtTemp = query.Any() ? query.CopyToDataTable<DataRow>() : null;

                if (dtTemp != null)
                {
                    foreach (DataRow dr in dtTemp.Rows)
                    {
                        string childGid_R = System.Convert.ToString(dr["EI_GID_R"]);
                        string childGid = System.Convert.ToString(dr["EI_GUID"]);

                        DataTable dtRKACCGID_R = objGlobal.dbHandler_Company.GetDataTable(
                                                  string.Format("SELECT * FROM RKACCGID WHERE FIELD03 = '{0}' ",
                                                       childGid_R));

                        // The second lookup runs only when the receipt GUID resolved, so both
                        // codes exist whenever the update is issued.
                        if (dtRKACCGID_R.Rows.Count > 0)
                        {
                            string childCode_R = ExtensionMethods.ConvertToString(dtRKACCGID_R.Rows[0]["FIELD02"]);
                            string childIDCode = ExtensionMethods.ConvertToString(dr["N03F10"]);

                            dtRKACCGID_R = objGlobal.dbHandler_Company.GetDataTable(
                                   string.Format("SELECT * FROM RKACCGID WHERE FIELD03 = '{0}' ",
                                      childGid));

                            if (dtRKACCGID_R.Rows.Count > 0)
                            {
                                string childCode = ExtensionMethods.ConvertToString(dtRKACCGID_R.Rows[0]["FIELD02"]);

                                objGlobal.ExecuteQuery("RKACCN03", string.Format
                                                          (
                                                            @"UPDATE RKACCN03 
                                                      SET N03F01  = '{0}'
                                                    WHERE ALLTRIM(N03F01) + ALLTRIM(N03F02) = '{1}' ",
                                                            childCode_R,
                                                            childCode
                                                          ));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For imported RKACCT58 rows with EI_GID_P, resolves that GUID to a new code and the row's
        /// T58F01 to a replacement code through listChildCodeTable. It then writes the new code
        /// into T58F05 of the year records whose T58F01 equals that replacement code.
        /// </summary>
        public void ReplaceCode_T58()
        {
            if (dsDataToImport.Tables.Contains("RKACCT58"))
            {
                var query = dsDataToImport.Tables["RKACCT58"].AsEnumerable()
                                                  .Where(r => !string.IsNullOrWhiteSpace(r.Field<string>("EI_GID_P")));

                DataTable dtTemp = query.Any() ? query.CopyToDataTable<DataRow>() : null;

                if (dtTemp != null)
                {
                    foreach (DataRow dr in dtTemp.Rows)
                    {
                        string childGid = System.Convert.ToString(dr["EI_GID_P"]);

                        DataTable dtRKACCGID_R = objGlobal.dbHandler_Company.GetDataTable(
                                                  string.Format("SELECT * FROM RKACCGID WHERE FIELD03 = '{0}' ",
                                                       childGid));

                        if (dtRKACCGID_R.Rows.Count > 0)
                        {
                            string newCodeOfChild = ExtensionMethods.ConvertToString(dtRKACCGID_R.Rows[0]["FIELD02"]);
                            string oldCodeOfChild = ExtensionMethods.ConvertToString(dr["T58F01"]);

                            // Unlike ReplaceCode_RKACCGID, the lookup is restricted to CH_01
                            // "RKACCT58". SingleOrDefault throws if more than one entry has the
                            // same CH_02.
                            var codeTable = objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "RKACCT58" && i.CH_02 == oldCodeOfChild).SingleOrDefault();
                            string oldCode = codeTable != null ? codeTable.CH_03: "";
                            // Without a code-table entry there is no key for the year update, so
                            // the row is skipped even though its GUID resolved.
                            if (string.IsNullOrEmpty(oldCode))
                                continue;

                            objGlobal.ExecuteQuery("RKACCT58", string.Format
                                                      (
                                                        @"UPDATE RKACCT58 SET T58F05  = '{0}' WHERE T58F01 = '{1}' ",
                                                        newCodeOfChild,
                                                        oldCode
                                                      ));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rewrites the code lists held in FIELD03 to FIELD06 of the year RKACCT45 records. The
        /// outer loop runs over the columns and the inner loop over the imported rows, so one row
        /// can cause up to four separate updates, all keyed by its FIELD01.
        /// </summary>
        public void ReplaceCode_T45()
        {
            if (dsDataToImport.Tables.Contains("RKACCT45"))
            {
                var columnsFields_EI_CH = new List<string>();
                columnsFields_EI_CH.Add("FIELD03");
                columnsFields_EI_CH.Add("FIELD04");
                columnsFields_EI_CH.Add("FIELD05");
                columnsFields_EI_CH.Add("FIELD06");

                foreach(var columnName in columnsFields_EI_CH)
                {
                    foreach(DataRow dr in dsDataToImport.Tables["RKACCT45"].Rows)
                    { 
                        // The companion column is named from the last two characters of the field.
                        // For example, "FIELD05" reads its pairs from "EI_CHF05".
                        string columnName_EI_CH = "EI_CHF" + columnName.Substring(columnName.Length - 2);
                        var idCode = ExtensionMethods.ConvertToString(dr["FIELD01"]);
                        string columnName_EI_CHValueOLD = ExtensionMethods.ConvertToString(dr[columnName]);
                        var columnName_EI_CHValueNEW = ExtensionMethods.ConvertToString(dr[columnName_EI_CH]);
                        if(!string.IsNullOrEmpty(columnName_EI_CHValueNEW))
                        {
                            // The companion value is a comma-separated list of items, each split
                            // on "#$#". The first part's JSubstring(…, 0, 12) text is replaced in
                            // the column value by the code resolved from the second part. Empty
                            // items are ignored.
                            foreach( var val in columnName_EI_CHValueNEW.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries))
                            {
                                var valuePair = val.Split(new string[] { "#$#" }, StringSplitOptions.RemoveEmptyEntries);
                                var newCodeOfChild = Get_NewCode_RKACCGID(valuePair[1]);
                                // String.Replace swaps every occurrence of the old text, and
                                // replacements accumulate across the items in order.
                                columnName_EI_CHValueOLD = columnName_EI_CHValueOLD.Replace(ExtensionMethods.JSubstring (valuePair[0], 0, 12), newCodeOfChild );
                            }

                            // Values of at most 255 characters go through one parameterized
                            // update, so quotes in them need no escaping.
                            if(columnName_EI_CHValueOLD.Length <= 255)
                            {
                                objGlobal.dbHandler_Year._params.Add(columnName, columnName_EI_CHValueOLD);
                                objGlobal.dbHandler_Year._whereParams.Add("FIELD01", idCode);
                                objGlobal.dbHandler_Year.ExecuteQueryWithParameters("RKACCT45", "FIELD01 = ?");
                            }
                            else
                            {
                                // Longer values are split by SplitInChunkAnyLength with 250 and
                                // written piece by piece. The first statement assigns the column
                                // and each later one appends to it, so the pieces must run in list
                                // order.
                                var listOfSubString = ExtensionMethods.SplitInChunkAnyLength(columnName_EI_CHValueOLD, 250);
                                string sqlFormat = "UPDATE RKACCT45 SET {0} WHERE FIELD01 = '{1}'";

                                for (int ind = 0; ind < listOfSubString.Count; ind++)
                                {
                                    string foxProSQL = "";
                                    if(ind == 0)
                                    {
                                        // These statements embed the text as a literal, so each
                                        // single quote is doubled to keep the SQL well formed.
                                        foxProSQL = string.Format(sqlFormat, string.Format("{0} = '{1}'", columnName, listOfSubString[ind].Replace("'", "''") ), idCode);
                                    }
                                    else
                                    {
                                        foxProSQL = string.Format(sqlFormat, string.Format("{0} = {0} + '{1}'", columnName, listOfSubString[ind].Replace("'", "''")), idCode);
                                    }

                                    objGlobal.dbHandler_Year.ExecQuery(foxProSQL);
                                }
                            }                            
                        }
                    }    
                }
            }
        }

        #endregion

    }
}
