/*
 * Deletes one imported entity, identified by the file name and code taken from the shared
 * Parameters, from the year or company tables, along with its linked rows. Delete is the single
 * entry point. Some files are handled at once by a direct delete. RKACCM25 first rebuilds its key
 * from the RKACCGID mapping tables. Every other file goes through a lock check, an optional
 * reference check in CheckEntitySelected, and a per-file routine or a generic delete. The outcome
 * is returned as a bool, with the reason left in validationError, and a successful delete can also
 * remove the entity's RKACCGID and RKYRIMG rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace GarveRen.Delete
{
    public class DeleteHandler
    {
        /// <summary>
        /// Shared with the caller and with nested DeleteEntry handlers; the RKACCM25 branch writes
        /// CodeFieldName and Actual_Code_of_Imported_Entity back into it.
        /// </summary>
        public Parameters objParameter;
        public GlobalDataHolder objGlobal;
        /// <summary>
        /// Copied once in the constructor, so later changes to objParameter do not affect this
        /// handler; DeleteM11 sets these fields directly on nested handlers to point them at other
        /// records.
        /// </summary>
        private string dbfName = "";
        private string code = "";
        /// <summary>
        /// Holds the reason when Delete returns false, filled by the reference check, the per-file
        /// checks or a nested DeleteEntry handler's errorMsg.
        /// </summary>
        public string validationError = "";

        public DeleteHandler(Parameters objParam, GlobalDataHolder objGlobal)
        {
            this.objGlobal = objGlobal;
            this.objParameter = objParam;
            dbfName = objParameter.DBFName;
            code = objParameter.Actual_Code_of_Imported_Entity;
        }

        /// <summary>
        /// Returns true when the delete went ahead and false when a validation rule refused it; a
        /// locked entity and bad RKACCM25 input throw instead. checkValidation turns the reference
        /// and per-file rules on, and deleteGID also removes the mapping row through DeleteGID.
        /// </summary>
        public bool Delete(bool checkValidation = true, bool deleteGID = false)
        {
            // These early branches compare the name exactly and return at once, so they skip the
            // lock check, the reference check and the RKYRIMG cleanup further down.
            if (dbfName == RK_FileNames.RKACCM86.ToString())
            {
                objGlobal.dbHandler_Year.Delete(dbfName, RK_Tables.RKACCM86.M86F01.ToString(), code);
                if (deleteGID)
                    DeleteGID();
                return true;
            }
            if (dbfName == RK_FileNames.RKACCM04.ToString())
            {
                objGlobal.dbHandler_Year.Delete(dbfName, RK_Tables.RKACCM04.FIELD01.ToString(), code);
                if (deleteGID)
                    DeleteGID();
                return true;
            }
            // Unlike its neighbours, this branch deletes by Code_of_Exported_Entity rather than
            // the imported code and never calls DeleteGID.
            if (dbfName == RK_FileNames.RKACCT95.ToString())
            {
                //Delete request for RKACCT95
                objGlobal.dbHandler_Year.Delete(dbfName, RK_Tables.RKACCT95.FIELD01.ToString(), objParameter.Code_of_Exported_Entity);
                return true;
            }
            if (dbfName == RK_FileNames.RKACCP01.ToString())
            {
                objGlobal.dbHandler_Year.Delete(dbfName, RK_Tables.RKACCP01.FIELD01.ToString(), code);
                if (deleteGID)
                    DeleteGID();
                return true;
            }
            // The RKCMPWM branch deletes from the company database; all the others here delete
            // from the year database.
            if (dbfName == RK_FileNames.RKCMPWM.ToString())
            {
                objGlobal.dbHandler_Company.Delete(dbfName, RK_Tables.RKCMPWM.WMF01.ToString(), code);
                if (deleteGID)
                    DeleteGID();
                return true;
            }
            if (dbfName == RK_FileNames.RKACCM64.ToString())
            {
                objGlobal.dbHandler_Year.Delete(dbfName, RK_Tables.RKACCM64.M64F01.ToString(), code);
                if (deleteGID)
                    DeleteGID();
                return true;
            }
            // The RKACCM25 key is made of codes from other entities, so each old code must be
            // mapped to its new code before the row can be found. If RKACCGID.DBF exists but
            // yields no rows, nothing returns here and control falls through to the lock check and
            // the generic default case below.
            if (dbfName == RK_FileNames.RKACCM25.ToString())
            {
                if (System.IO.File.Exists(System.IO.Path.Combine(objParameter.ImportLocation, "RKACCGID.DBF")))
                {
                    // Builds the mapping from RKACCGID rows in the import. CH_02 holds the
                    // import's FIELD02 code, CH_09 holds the FIELD03 key, and CH_03 holds the
                    // company FIELD02 stored under that same FIELD03. Rows whose FIELD01 is YRM02
                    // are left out.
                    List<CodeTable> oldCodes = new List<CodeTable>();
                    DataTable dt = objGlobal.dbHandler_Import.GetDataTableByTableName("RKACCGID");

                    if (dt != null && dt.Rows.Count > 0)
                    {
                        foreach (DataRow dr in dt.Rows)
                        {
                            if (dr["FIELD01"].ConvertToString() != "YRM02")
                            {
                                CodeTable objCodeTable = new CodeTable();
                                objCodeTable.CH_02 = dr["FIELD02"].ConvertToString();
                                objCodeTable.CH_09 = dr["FIELD03"].ConvertToString();

                                object objValue = objGlobal.dbHandler_Company.GetFieldValue(string.Format("SELECT FIELD02 FROM {0} WHERE {1} = '{2}'",RK_FileNames.RKACCGID.ToString(),RK_Tables.RKACCGID.FIELD03.ToString(),objCodeTable.CH_09));
                                // When the company has no row for this key, CH_03 stays unset and
                                // the entry can still match during the lookups below.
                                if (objValue != null)
                                {
                                    objCodeTable.CH_03 = objValue.ConvertToString();
                                }
                                oldCodes.Add(objCodeTable);
                            }
                        }

                        // The exported code is read as fixed slices: characters 0–23 become
                        // field01, 24–47 become field02 and 48–55 become field31. Any length other
                        // than 24+24+8=56 is rejected before slicing.
                        if (objParameter.Code_of_Exported_Entity.Length != 56)
                            throw new Exception("Code of exported entity is not proper.");

                        string field01 = objParameter.Code_of_Exported_Entity.Substring(0, 24);
                        string field02 = objParameter.Code_of_Exported_Entity.Substring(24, 24);
                        string field31 = objParameter.Code_of_Exported_Entity.Substring(48, 8);

                        // The two 24-character parts are broken into pieces with SplitInChunk(8),
                        // and each piece is translated separately.
                        List<string> field01Arr = field01.SplitInChunk(8);
                        List<string> field02Arr = field02.SplitInChunk(8);

                        bool status = true;
                        string newField01 = "";
                        string newField02 = "";
                        string newField31 = "";

                        // A non-blank piece is replaced by its mapped CH_03, and a blank piece is
                        // appended unchanged so the padding is kept. For example, pieces "A1",
                        // "B2" and a blank piece give map(A1)+map(B2)+blank. SingleOrDefault
                        // throws if two mapping rows share the same CH_02.
                        foreach (string item in field01Arr)
                        {
                            if (!string.IsNullOrWhiteSpace(item))
                            {
                                CodeTable matchedItem = oldCodes.Where(i => i.CH_02 == item).SingleOrDefault();
                                if (matchedItem != null)
                                    newField01 += matchedItem.CH_03;
                                else
                                    status = false;
                            }
                            else
                                newField01 += item;
                        }

                        foreach (string item in field02Arr)
                        {
                            if (!string.IsNullOrWhiteSpace(item))
                            {
                                CodeTable matchedItem = oldCodes.Where(i => i.CH_02 == item).SingleOrDefault();
                                if (matchedItem != null)
                                    newField02 += matchedItem.CH_03;
                                else
                                    status = false;
                            }
                            else
                                newField02 += item;
                        }

                        // field31 is looked up as a whole, since it is already a single
                        // 8-character slice.
                        CodeTable matchedItemYear = oldCodes.Where(i => i.CH_02 == field31).SingleOrDefault();
                        if (matchedItemYear != null)
                            newField31 += matchedItemYear.CH_03;
                        else
                            status = false;

                        // Any piece without a mapping fails the whole delete, and no partial key
                        // is used.
                        if (!status)
                            throw new Exception("Error while searching for new codes.");

                        // The caller sees the new key as the trimmed concatenation, matching the
                        // ALLTRIM expression stored in CodeFieldName. The DELETE itself compares
                        // the untrimmed newField01 and newField02 against FIELD01 and FIELD02.
                        objParameter.CodeFieldName = " ALLTRIM(FIELD01) + ALLTRIM(FIELD02) + ALLTRIM(FIELD31)";
                        objParameter.Actual_Code_of_Imported_Entity = newField01.Trim() + newField02.Trim() + newField31;
                        objGlobal.dbHandler_Year.ExecQuery(string.Format("DELETE FROM {0} WHERE {1} = '{2}' AND {3} = '{4}' AND {5} = '{6}' ", RK_FileNames.RKACCM25.ToString(),RK_Tables.RKACCM25.FIELD01.ToString(), newField01, RK_Tables.RKACCM25.FIELD02.ToString(), newField02,RK_Tables.RKACCM25.FIELD31.ToString(), newField31));
                        return true;
                    }
                }
                else
                    throw new Exception("Required files are not arrived with exported data.");
            }

            // Everything from here on applies only to files not handled above, or to RKACCM25 with
            // an empty mapping table. A locked entity raises RetryableException, so the caller can
            // try again later instead of treating it as a failure.
            if (objGlobal.CheckEntityLock(dbfName, code))
                throw new RetryableException("Item is locked. Item arrived for import is currently opened in 'Edit' mode.");

            // A reference found elsewhere blocks the delete; CheckEntitySelected has already set
            // validationError.
            if (checkValidation && CheckEntitySelected())
                return false;

            bool status_1 = true;
            // The comparison is against the upper-cased name here, unlike the exact matches above.
            switch (dbfName.ToUpper())
            {
                case "RKACCM01":
                    DeleteEntryM01 objM01 = new DeleteEntryM01(code, objGlobal, objParameter);
                    if(!objM01.Delete(checkValidation))
                    {
                        validationError = objM01.errorMsg;
                        status_1 = false;
                    }
                    objM01 = null;
                    break;

                case "RKACCM21":
                    DeleteEntryM21 objM21 = new DeleteEntryM21(code, objParameter, objGlobal);
                    if (!objM21.Delete(checkValidation))
                    {
                        validationError = objM21.errorMsg;
                        status_1 = false;
                    }
                    objM21 = null;
                    break;

                case "RKACCT41":
                    DeleteEntryT41 objT41 = new DeleteEntryT41(objParameter, objGlobal);
                    if (!objT41.Delete(checkValidation))
                    {
                        validationError = objT41.errorMsg;
                        status_1 = false;
                    }
                    objT41 = null;
                    break;

                case "RKACCM11":
                    status_1 = DeleteM11(checkValidation);
                    break;

                case "RKACCM24":
                    status_1 = DeleteM24();
                    break;

                case "RKACCM26":
                    status_1 = DeleteM26(checkValidation);
                    break;

                case "RKACCM51":
                    status_1 = DeleteM51(checkValidation);
                    break;

                case "RKACCM71":
                    status_1 = DeleteM71(checkValidation);
                    break;

                case "RKACCM15":
                    status_1 = DeleteM15(checkValidation);
                    break;

                case "RKACCM16":
                    status_1 = DeleteM16(checkValidation);
                    break;

                case "RKACCM13":
                    status_1 = DeleteM13(checkValidation);
                    break;

                // For RKACCT43, EntryType decides between challan and certificate handling. Any
                // other value deletes nothing and still leaves status_1 true.
                case "RKACCT43":

                    switch (objParameter.EntryType)
                    {
                        case "CHALLAN":
                            status_1 = DeleteCHALLAN();
                            break;

                        case "CERTI":
                            status_1 = DeleteCERTIFICATE();
                            break;

                        default:
                            break;
                    }

                    break;
                case "RKACCM14":
                    status_1 = DeleteM14(checkValidation);
                    break;

                // Generic delete: the key column comes from the listOfDSYNC02 entry whose SY2F03
                // equals the file name, falling back to FIELD01. RKACCMXX rows whose FIELD00 from
                // position 7 on equals the code are removed as well.
                default:
                    SOLMEZA02 fileLayout = objGlobal.listOfDSYNC02.Where(r => r.SY2F03 == dbfName).FirstOrDefault();
                    if (fileLayout != null)
                        objGlobal.dbHandler_Year.Delete(dbfName, fileLayout.SY2F04.Trim(), code);
                    else
                        objGlobal.dbHandler_Year.Delete(dbfName, RK_Tables.RKACCM04.FIELD01.ToString(), code);

                    objGlobal.dbHandler_Year.Delete(RK_FileNames.RKACCMXX.ToString(), "SUBSTR(FIELD00,7)", code);

                    break;
            }
           
            // Mapping and RKYRIMG cleanup run only after a successful delete, so a refused delete
            // leaves them in place.
            if (status_1 & deleteGID)
                DeleteGID();

            if (status_1 && objGlobal.objGlobalSetupData._USERFIELD)
                objGlobal.dbHandler_Year.ExecQuery(string.Format("DELETE FROM RKYRIMG WHERE FIELD01 = '{0}' AND FIELD03 = '{1}'", dbfName, code));

            return status_1;
        }

        /// <summary>
        /// Only files listed in listOfDBF_GUID keep mapping rows. Those rows are removed from the
        /// company RKACCGID by matching FIELD02 to the code.
        /// </summary>
        private void DeleteGID()
        {
            if (objGlobal.listOfDBF_GUID.Contains(dbfName))
                objGlobal.dbHandler_Company.Delete(RK_FileNames.RKACCGID.ToString(), RK_Tables.RKACCGID.FIELD02.ToString(), code);
        }

        /// <summary>
        /// Returns true at the first blocking reason. It looks only at listOfSYS17 entries whose
        /// S17F02 names this file and whose S17F16 contains "V". A blank code or file name skips
        /// the check.
        /// </summary>
        private bool CheckEntitySelected()  //checking for reference in other entries
        {
            Boolean recordExist = false;
            if (string.IsNullOrWhiteSpace(code) || string.IsNullOrWhiteSpace(dbfName))
                return false;

            List<RKSYS17> objS17List = objGlobal.listOfSYS17.Where(i => i.S17F02 == dbfName && i.S17F16.Contains("V")).ToList();

            if (objS17List != null)
            {
                foreach (RKSYS17 objS17 in objS17List)
                {
                    // Referring files missing from the year folder are skipped instead of counted
                    // as references.
                    if (File.Exists(Path.Combine(this.objGlobal.YearFilePath,objS17.S17F01 + ".DBF")))
                    {
                        // An entry with a non-blank S17F13 condition that fails evaluation blocks
                        // the delete. When the condition passes or is blank, the code checks for a
                        // row in S17F01 whose S17F03 column equals the code.
                        if (!string.IsNullOrWhiteSpace(objS17.S17F13) && !objGlobal.EvaluateCondition_S17F13(objS17.S17F00))
                        {
                            this.validationError = "Condition " + objS17.S17F00 + " Eval Failed";
                            recordExist = true;
                            break;
                        }
                        else
                        {
                            if (objGlobal.dbHandler_Year.RecordExist("SELECT COUNT(*) FROM " + objS17.S17F01 + " WHERE " + objS17.S17F03 + "='" + code + "'"))
                            {
                                recordExist = true;
                                this.validationError = "Record exist in " + objS17.S17F01;
                                break;
                            }
                        }
                    }
                }
            }
            return recordExist;
        }

        /// <summary>
        /// Deletes a group and then the RKACCM01 records named in its FIELD25, FIELD27 and FIELD28
        /// columns. Always returns true once the validation rules pass.
        /// </summary>
        private bool DeleteM11(bool checkValidation)
        {
            DataTable dtM11 = null;
            if (checkValidation)
            {
                // A group flagged FIELD14='S' is refused, and so is a group that still has a
                // subgroup, meaning a row whose FIELD04 is this code.
                if (objGlobal.dbHandler_Year.RecordExist("SELECT COUNT(*) FROM RKACCM11 WHERE FIELD01='" + code + "' AND FIELD14='S'"))
                {
                    validationError = "Can not delete system generated group : " + code;
                    return false;
                }

                if (objGlobal.dbHandler_Year.RecordExist("SELECT COUNT(*) FROM RKACCM11 WHERE FIELD04='" + code + "'"))
                {
                    validationError = "Sub group is present for given group : " + code;
                    return false;
                }
                dtM11 = objGlobal.dbHandler_Year.GetDataTable("SELECT FIELD05,FIELD25,FIELD27,FIELD28" + (objGlobal.objGlobalSetupData._LMYARD ? ",EXUK0024" : "") + " FROM RKACCM11 WHERE FIELD01='" + code + "'");
            }

            if (dtM11 == null)
                dtM11 = objGlobal.dbHandler_Year.GetDataTable("SELECT FIELD05,FIELD25,FIELD27,FIELD28" + (objGlobal.objGlobalSetupData._LMYARD ? ",EXUK0024" : "") + " FROM RKACCM11 WHERE FIELD01='" + code + "'");

            objGlobal.dbHandler_Year.Delete("RKACCM11", "FIELD01", code);
            objGlobal.dbHandler_Year.Delete("RKACCMXX", "SUBSTR(FIELD00,7)", code);
            
            if (dtM11 != null && dtM11.Rows.Count>0)
            {
                ZoomingHandler objZoominghandler = new ZoomingHandler(this.objGlobal, null);

                RKACCZ01 objZoom;
                string fieldValue = "";
                fieldValue = dtM11.Rows[0]["FIELD25"].ConvertToString();
                if (!string.IsNullOrWhiteSpace(fieldValue))
                {
                    // The zoom record is built before the nested delete because GetRecordNumber
                    // looks up the RKACCM01 row, which must still exist. The record is added only
                    // when the nested delete succeeds.
                    objZoom = Get_M11_M01_ZoomingRecord(objZoominghandler, fieldValue);
                    // The nested handler runs the full Delete path for RKACCM01, including the
                    // lock check, the reference check and DeleteEntryM01, with validation on and
                    // no mapping removal.
                    DeleteHandler objDlt = new DeleteHandler(objParameter, objGlobal);
                    objDlt.dbfName = "RKACCM01";
                    objDlt.code = fieldValue;
                    if (objDlt.Delete(true, false))
                        objZoominghandler.AddZoomingRecord(objZoom, "");
                }
                fieldValue = dtM11.Rows[0]["FIELD27"].ConvertToString();
                if (!string.IsNullOrWhiteSpace(fieldValue))
                {
                    objZoom = Get_M11_M01_ZoomingRecord(objZoominghandler, fieldValue);
                    DeleteHandler objDlt = new DeleteHandler(objParameter, objGlobal);
                    objDlt.dbfName = "RKACCM01";
                    objDlt.code = fieldValue;
                    if (objDlt.Delete(true, false))
                        objZoominghandler.AddZoomingRecord(objZoom, "");
                }
                fieldValue = dtM11.Rows[0]["FIELD28"].ConvertToString();
                if (!string.IsNullOrWhiteSpace(fieldValue))
                {
                    objZoom = Get_M11_M01_ZoomingRecord(objZoominghandler, fieldValue);
                    DeleteHandler objDlt = new DeleteHandler(objParameter, objGlobal);
                    objDlt.dbfName = "RKACCM01";
                    objDlt.code = fieldValue;
                    if (objDlt.Delete(true, false))
                        objZoominghandler.AddZoomingRecord(objZoom, "");
                }
            }
            return true;
        }

        /// <summary>
        /// Fills an RKACCZ01 entry for an RKACCM01 code. ZM01F02 repeats the new unique id, ZM01F07
        /// is the current year number and ZM01F13 is the current time.
        /// </summary>
        private RKACCZ01 Get_M11_M01_ZoomingRecord(ZoomingHandler objZoominghandler, string code)
        {
            RKACCZ01 objRkaccz01 = new RKACCZ01();
            objRkaccz01.ZM01F01 = objZoominghandler.GetUniqueid("RKACCZ01");
            objRkaccz01.ZM01F02 = objRkaccz01.ZM01F01;
            objRkaccz01.ZM01F03 = "YR.RKACCM01";
            objRkaccz01.ZM01F04 = code;
            objRkaccz01.ZM01F05 = "ACCT";
            objRkaccz01.ZM01F06 = "D";
            objRkaccz01.ZM01F07 = this.objGlobal.objGlobalSetupData.YearNo;
            objRkaccz01.ZM01F08 = "";
            objRkaccz01.ZM01F09 = "";
            objRkaccz01.ZM01F10 = false;
            objRkaccz01.ZM01F11 = false;
            objRkaccz01.ZM01F12 = objZoominghandler.GetRecordNumber("RKACCM01", "FIELD01", code);
            objRkaccz01.ZM01F13 = DateTime.Now;
            objRkaccz01.ZM01F14 = 0;
            return objRkaccz01;
        }

        /// <summary>
        /// Removes the RKACCM14 row, the RKACCM18 rows keyed by the same code and the RKACCMXX
        /// rows, with no validation rules.
        /// </summary>
        private bool DeleteM14(bool checkValidation)
        {
            objGlobal.dbHandler_Year.Delete("RKACCM14", "M14F01", code);
            objGlobal.dbHandler_Year.Delete("RKACCM18", "M18F01", code);

            objGlobal.dbHandler_Year.Delete("RKACCMXX", "SUBSTR(FIELD00,7)", code);
            return true;
        }

        /// <summary>
        /// Also removes every RKACCM25 row whose FIELD31 is this code.
        /// </summary>
        private bool DeleteM24()
        {
            objGlobal.dbHandler_Year.Delete("RKACCM24", "FIELD01", code);
            objGlobal.dbHandler_Year.Delete("RKACCM25", "FIELD31", code);
            objGlobal.dbHandler_Year.Delete("RKACCMXX", "SUBSTR(FIELD00,7)", code);
            return true;
        }

        private bool DeleteM26(bool checkValidation)
        {
            // The group type comes from the first setup flag that is set, in the order _GINREQ,
            // _ACCSALES, _PETROL, _TEXTILE. Only "T" and "G" are checked. For example, with
            // _GINREQ off and _ACCSALES on, the type is "T", and an RKPATM26 row with this M26F01,
            // M26P99='T' and M26P01='IN' blocks the delete.
            if (checkValidation)
            {
                string defaultTaxGroupType = "";
                if (objGlobal.objGlobalSetupData._GINREQ)
                    defaultTaxGroupType = "G";
                else if (objGlobal.objGlobalSetupData._ACCSALES)
                    defaultTaxGroupType = "T";
                else if (objGlobal.objGlobalSetupData._PETROL)
                    defaultTaxGroupType = "P";
                
                else if(objGlobal.objGlobalSetupData._TEXTILE)
                    defaultTaxGroupType = "T";

                if (defaultTaxGroupType != "")
                {
                    if(defaultTaxGroupType == "T" || defaultTaxGroupType == "G")
                    {
                        if (objGlobal.dbHandler_Year.RecordExist("SELECT COUNT(*) FROM RKPATM26 WHERE M26F01='" + code + "' AND M26P99='" + defaultTaxGroupType + "' AND M26P01='IN'"))
                        {
                            this.validationError = "Can't delete default group " + dbfName + ":" + code;
                            return false;
                        }
                    }
                }
            }

            objGlobal.dbHandler_Year.Delete(dbfName, "M26F01", code);
            objGlobal.dbHandler_Year.Delete("RKACCMXX", "SUBSTR(FIELD00,7)", code);

            return true;
        }

        private bool DeleteM51(bool checkValidation)
        {
            // Codes whose first three characters are VIB in any case are refused; "vib01" is
            // blocked. The length guard lets codes shorter than three characters through.
            if (checkValidation && code.Length >= 3 && code.JSubstring(0, 3).ToUpper() == "VIB") // Since FIELD01 is alias of tax code, so checking for first 3 Characters
            {
                this.validationError = "Can't delete default VAT";
                return false;
            }

            objGlobal.dbHandler_Year.Delete(dbfName, "FIELD01", code);
            return true;
        }

        /// <summary>
        /// Three fixed process codes are protected. Any other code removes its row plus the
        /// RKACCM73 rows with the same FIELD01.
        /// </summary>
        private bool DeleteM71(bool checkValidation)
        {
            if (checkValidation)    
            {
                if (code == "PRSHORTG" || code == "PRPROCES" || code == "PRGENPRO")
                {
                    this.validationError = "Can't delete default process";
                    return false;
                }
            }

            objGlobal.dbHandler_Year.Delete(dbfName, "FIELD01", code);
            objGlobal.dbHandler_Year.Delete("RKACCM73", "FIELD01", code);
            return true;
        }

        private bool DeleteM15(bool checkValidation)
        {
            if (checkValidation)
            {
                // The match is case-sensitive and can fall anywhere in the code, so "XPRIM1" is
                // refused and "prim1" is not.
                if (code.Contains("PRIM"))
                {
                    this.validationError = "Can't Delete Primary Cost Centre Record";
                    return false;
                }
            }
            objGlobal.dbHandler_Year.Delete(dbfName, "FIELD01", code);
            return true;
        }

        private bool DeleteM16(bool checkValidation)
        {
            if (checkValidation)
            {
                if (code.Contains("PRIM"))
                {
                    this.validationError = "Can't Delete Primary Cost Category Record";
                    return false;
                }
            }
            objGlobal.dbHandler_Year.Delete(dbfName, "FIELD01", code);
            return true;
        }

        /// <summary>
        /// Removes the RKACCM13 row keyed by M13F01 and its RKACCMXX rows, with no validation
        /// rules.
        /// </summary>
        private bool DeleteM13(bool checkValidation)
        {
            objGlobal.dbHandler_Year.Delete(dbfName, "M13F01", code);
            objGlobal.dbHandler_Year.Delete("RKACCMXX", "SUBSTR(FIELD00,7)", code);

            return true;
        }

        /// <summary>
        /// Before removing the challan row, undoes its links. FIELD05 holds a comma-separated list,
        /// and empty items are dropped.
        /// </summary>
        private bool DeleteCHALLAN()
        {
            DataTable dt = objGlobal.GetData(RK_FileNames.RKACCT43.ToString(), string.Format("SELECT * FROM RKACCT43 WHERE FIELD01 = '{0}' ", code));
           
            if (dt.Rows.Count > 0)
            {
                string[] arrTDS = dt.Rows[0]["FIELD05"].ConvertToString().Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                if (arrTDS.Length > 0)
                {
                    for (int i = 0; i < arrTDS.Length; i++)
                    {
                        // For each list entry, TDSF19 is cleared on RKACCTDS rows whose
                        // TDSF00+TDSF09 equals the entry, and on rows whose TDSF16 contains it
                        // (the xBase $ operator). The 'N' characters are stripped from FIELD81 of
                        // the RKACCT41 row keyed by JSubstring(0, 12) of the entry.
                        objGlobal.dbHandler_Year.ExecQuery(string.Format("UPDATE RKACCTDS SET {0}  = '' WHERE  TDSF00 + TDSF09 = '{1}' ", RK_Tables.RKACCTDS.TDSF19.ToString(), arrTDS[i]));
                        objGlobal.dbHandler_Year.ExecQuery(string.Format("UPDATE RKACCTDS SET {0}  = ''  WHERE  '{1}' $ TDSF16", RK_Tables.RKACCTDS.TDSF19.ToString(), arrTDS[i].Trim().Trim(',')));
                        objGlobal.dbHandler_Year.ExecQuery(string.Format("UPDATE RKACCT41 SET {0} = STRTRAN(FIELD81 , 'N' ,'') WHERE FIELD01 = '{1}' ", RK_Tables.RKACCT41.FIELD81.ToString(), arrTDS[i].JSubstring(0, 12)));
                    }
                }
                 // With no challan row for the code, nothing is changed and true is still
                 // returned.
                 objGlobal.dbHandler_Year.Delete(RK_FileNames.RKACCT43.ToString(), RK_Tables.RKACCT43.FIELD01.ToString(), code);
            }
            return true;
        }

        /// <summary>
        /// A certificate lists its challan numbers in FIELD04. For each listed challan, TDSF21 is
        /// cleared on the matching RKACCTDS rows, and this certificate is removed from the
        /// challan's FIELD07.
        /// </summary>
        private bool DeleteCERTIFICATE()
        {
            DataTable dt = objGlobal.GetData(RK_FileNames.RKACCT43.ToString(), string.Format("SELECT * FROM RKACCT43 WHERE FIELD01 = '{0}' ", code));
            if (dt.Rows.Count > 0)
            {
                string[] arrRecords = dt.Rows[0]["FIELD04"].ConvertToString().Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string certiNo in arrRecords)
                {
                    DataTable dtValue = objGlobal.GetData(RK_FileNames.RKACCT43.ToString(), string.Format("SELECT * FROM RKACCT43 WHERE FIELD01 = '{0}' ", certiNo));
                    if (dtValue.Rows.Count > 0)
                    {
                        string[] arrTDS = dtValue.Rows[0]["FIELD05"].ConvertToString().Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        if (arrTDS.Length > 0)
                        {
                            for (int i = 0; i < arrTDS.Length; i++)
                            {
                                objGlobal.dbHandler_Year.ExecQuery(string.Format("UPDATE RKACCTDS SET {0}  = '' WHERE  TDSF00 + TDSF09 = '{1}' ", RK_Tables.RKACCTDS.TDSF21.ToString(),arrTDS[i]));
                                objGlobal.dbHandler_Year.ExecQuery(string.Format("UPDATE RKACCTDS SET {0}  = '' WHERE  '{1}' $ TDSF16", RK_Tables.RKACCTDS.TDSF21.ToString(), arrTDS[i].Trim().Trim(',')));
                            }
                        }

                        string fieldVal = dtValue.Rows[0]["FIELD07"].ConvertToString();
                        // Only the form with a trailing comma is removed: with code C2, the value
                        // "C1,C2,C3," becomes "C1,C3,".
                        fieldVal = fieldVal.Replace(code + ",", "");
                        // The parameters are staged on the shared year handler and consumed by
                        // ExecuteQueryWithParameters, so both Add calls must come right before the
                        // execute.
                        objGlobal.dbHandler_Year._params.Add(RK_Tables.RKACCT43.FIELD07.ToString(), fieldVal);
                        objGlobal.dbHandler_Year._whereParams.Add(RK_Tables.RKACCT43.FIELD01.ToString(), certiNo);
                        objGlobal.dbHandler_Year.ExecuteQueryWithParameters(RK_FileNames.RKACCT43.ToString(), string.Format("{0} = ?", RK_Tables.RKACCT43.FIELD01.ToString()));
                    }
                }
                // The certificate row is deleted only after every listed challan has been updated.
                objGlobal.dbHandler_Year.Delete(RK_FileNames.RKACCT43.ToString(), RK_Tables.RKACCT43.FIELD01.ToString(), code);
            }
            return true;
        }
    }
}
