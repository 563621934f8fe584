/*
 * Reassigns codes in the mappings held in objCommonHandler.listChildCodeTable, and applies
 * follow-up writes to the company and year tables from the rows loaded in dsDataToImport. The
 * three N-table methods give each mapping entry of one table a newly generated CH_03 and copy it
 * to entries of other tables that share the old CH_02. The two reading methods set each entry's
 * CH_07 to "E" when the target table already holds a reading for the same pump, shift or tank and
 * date, and to "A" otherwise. Process_Update_HelpFile writes key-only rows for help tables flagged
 * in RKACCM41 and for job-work types. The Act_Process methods walk rows added to RKACCT02 or
 * RKACCT05 beyond a stored record count, or the imported RKACCT04 rows, to adjust quantities,
 * references and balances. The reading methods read CH_03 of the N01, P01N01Z and N02 entries, so
 * they depend on those mappings already holding their new codes.
 */
using System.Data;
using System.Linq;

namespace GarveRen
{
    /// <summary>
    /// Contains logic to import Product,Customer,FinishedProduct,Employee,Petrol Pump Details
    /// </summary>
    public partial class Sync_ImportHandler
    {
        #region Update codetable for N03,N04,N05

        /// <summary>
        /// For each entry whose CH_01 is "RKACCN03", puts a freshly generated code in CH_03. That
        /// code is then pushed to every entry of any other table whose CH_02 equals this entry's
        /// old CH_02, so all references to the old code resolve to the same new one.
        /// </summary>
        private void UpdateCodeTable_N03()
        {
            string dbfName = "RKACCN03";

            foreach (CodeTable codeTable in objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == dbfName).ToList())
            {
                string oldCode = codeTable.CH_02;
                // The four literal arguments to GenerateNewCode are the only thing that differs
                // between the three N-table methods.
                string newCode = GenerateNewCode("TG", 12, dbfName, "N03F10");
                codeTable.CH_03 = newCode;
                // The CH_01 != dbfName condition leaves other entries of the same table alone.
                // Only entries from other tables that carry the old code as CH_02 are redirected.
                foreach (CodeTable childCodeTable in objCommonHandler.listChildCodeTable.Where(i => i.CH_01 != dbfName && i.CH_02 == oldCode).ToList())
                {
                    childCodeTable.CH_03 = newCode;
                }
            }
        }

        /// <summary>
        /// Same pattern as the N03 method for "RKACCN04" entries, with its own GenerateNewCode
        /// arguments.
        /// </summary>
        private void UpdateCodeTable_N04()
        {
            string dbfName = "RKACCN04";

            foreach (CodeTable codeTable in objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == dbfName).ToList())
            {
                string oldCode = codeTable.CH_02;
                string newCode = GenerateNewCode("RM", 12, dbfName, "N04F03");
                codeTable.CH_03 = newCode;
                foreach (CodeTable childCodeTable in objCommonHandler.listChildCodeTable.Where(i => i.CH_01 != dbfName && i.CH_02 == oldCode).ToList())
                {
                    childCodeTable.CH_03 = newCode;
                }
            }
        }

        /// <summary>
        /// Same pattern as the N03 method for "RKACCN05" entries, with its own GenerateNewCode
        /// arguments.
        /// </summary>
        private void UpdateCodeTable_N05()
        {
            string dbfName = "RKACCN05";

            foreach (CodeTable codeTable in objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == dbfName).ToList())
            {
                string oldCode = codeTable.CH_02;
                string newCode = GenerateNewCode("D", 8, dbfName, "N05F01");
                codeTable.CH_03 = newCode;
                foreach (CodeTable childCodeTable in objCommonHandler.listChildCodeTable.Where(i => i.CH_01 != dbfName && i.CH_02 == oldCode).ToList())
                {
                    childCodeTable.CH_03 = newCode;
                }
            }
        }

        /// <summary>
        /// For each "UPREAD" entry, finds the imported rows whose EI_F01 equals CH_02, then
        /// converts their pump and shift codes through the N01 and P01N01Z mappings. It then checks
        /// whether the target UPREAD table already has a reading for that pump, shift and date.
        /// Entries with no matching imported row keep their CH_03 and CH_07 unchanged.
        /// </summary>
        private void UpdateCodeTable_PetrolPump_UPREAD()
        {
            string dbfName = "UPREAD";

            foreach (CodeTable codeTable in objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == dbfName).ToList())
            {
                string code = codeTable.CH_02;

                // dsDataToImport must contain a "UPREAD" table; otherwise the indexer yields null
                // and this line throws.
                EnumerableRowCollection<DataRow> queryRows = dsDataToImport.Tables[dbfName].AsEnumerable().Where(rr => rr.Field<string>("EI_F01") == code);

                // CopyToDataTable throws on an empty sequence, so the Any() check turns "no rows"
                // into a null table instead.
                DataTable dtTemp = queryRows.Any() ? queryRows.CopyToDataTable() : null;

                if (dtTemp != null)
                {
                    string pumpMasterCode = "";
                    string shiftMasterCode = "";

                    // When several imported rows share the same EI_F01, only the first one
                    // supplies the pump, shift and date.
                    pumpMasterCode = System.Convert.ToString(dtTemp.Rows[0]["UPUMP"]);
                    shiftMasterCode = System.Convert.ToString(dtTemp.Rows[0]["FIELDP01"]);

                    string pumpCode = "", shiftCode = "";

                    // SingleOrDefault throws if two N01 entries share this CH_02. If none matches,
                    // pumpCode stays "", and the existence query below then searches for UPUMP =
                    // ''.
                    CodeTable ct = objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "N01" && i.CH_02 == pumpMasterCode).SingleOrDefault();
                    if (ct != null)
                    {
                        pumpCode = ct.CH_03;
                    }

                    ct = objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "P01N01Z" && i.CH_02 == shiftMasterCode).SingleOrDefault();
                    if (ct != null)
                    {
                        shiftCode = ct.CH_03;
                    }

                    // The date is written as a four-digit year, two-digit month and two-digit day
                    // separated by commas. It is spliced in as DATE(y,m,d), so the BETWEEN with
                    // equal bounds matches that single day.
                    string readingDate = System.Convert.ToDateTime(dtTemp.Rows[0]["UDATE"]).ToString("yyyy,MM,dd");

                    DataTable dtCheckExist = objGlobal.GetData(dbfName, string.Format("SELECT * FROM {0} WHERE UPUMP = '{1}' AND FIELDP01 = '{2}' AND UDATE BETWEEN DATE({3}) AND DATE({3})", dbfName, pumpCode, shiftCode, readingDate));

                    // A null result and an empty result are both treated as "no existing reading".
                    if (dtCheckExist != null && dtCheckExist.Rows.Count > 0)
                    {
                        // For an existing reading, the entry takes that row's FIELD01 as its code
                        // and is flagged "E".
                        codeTable.CH_07 = "E";
                        codeTable.CH_03 = dtCheckExist.Rows[0]["FIELD01"].ConvertToString();
                    }
                    else
                    {
                        codeTable.CH_07 = "A";
                        // For a new reading, the entry is flagged "A". A CH_03 that is already
                        // filled is kept, so a code assigned earlier is not replaced; a blank one
                        // gets a generated code.
                        codeTable.CH_03 = string.IsNullOrWhiteSpace(codeTable.CH_03) ? GenerateNewCode("U", 8, dbfName, "FIELD01") : codeTable.CH_03;
                    }
                }
            }
        }

        /// <summary>
        /// Same flow as the UPREAD method, except the existing-reading check uses only the tank
        /// (mapped through N02 entries) and the date, with no shift.
        /// </summary>
        private void UpdateCodeTable_PetrolPump_UTREAD()
        {
            string dbfName = "UTREAD";

            foreach (CodeTable codeTable in objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == dbfName).ToList())
            {
                string code = codeTable.CH_02;

                // dsDataToImport must contain a "UTREAD" table for this lookup to work.
                EnumerableRowCollection<DataRow> queryRows = dsDataToImport.Tables[dbfName].AsEnumerable().Where(rr => rr.Field<string>("EI_F01") == code);

                DataTable dtTemp = queryRows.Any() ? queryRows.CopyToDataTable() : null;

                if (dtTemp != null)
                {
                    string tankMasterCode = "";

                    tankMasterCode = System.Convert.ToString(dtTemp.Rows[0]["UTANK"]);

                    string tankCode = "";

                    // Throws if more than one N02 entry shares the tank code. With no match,
                    // tankCode stays "" and the query looks for UTANK = ''.
                    CodeTable ct = objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "N02" && i.CH_02 == tankMasterCode).SingleOrDefault();
                    if (ct != null)
                    {
                        tankCode = ct.CH_03;
                    }

                    string readingDate = System.Convert.ToDateTime(dtTemp.Rows[0]["UDATE"]).ToString("yyyy,MM,dd");

                    DataTable dtCheckExist = objGlobal.GetData(dbfName, string.Format("SELECT * FROM {0} WHERE UTANK = '{1}' AND UDATE BETWEEN DATE({2}) AND DATE({2})", dbfName, tankCode, readingDate));

                    if (dtCheckExist != null && dtCheckExist.Rows.Count > 0)
                    {
                        codeTable.CH_07 = "E";
                        codeTable.CH_03 = dtCheckExist.Rows[0]["FIELD01"].ConvertToString();
                    }
                    else
                    {
                        codeTable.CH_07 = "A";
                        // Keeps an existing CH_03 and generates a code only when it is blank, as
                        // in the UPREAD method.
                        codeTable.CH_03 = string.IsNullOrWhiteSpace(codeTable.CH_03) ? GenerateNewCode("U", 8, dbfName, "FIELD01") : codeTable.CH_03;
                    }
                }
            }

        }

        #endregion

        #region Update FromMain Help File

        /// <summary>
        /// Runs in two independent parts. First, for each help table listed in imported RKACCM41
        /// rows that pass the filter, it writes each imported FIELD01 not yet present in that
        /// company table. Second, under job-work import conditions, it does the same for each
        /// non-empty ujwtype value found in imported RKACCT41 rows.
        /// </summary>
        private void Process_Update_HelpFile()
        {
            // The "RKACCM41" table must exist in dsDataToImport, because Rows is read without a
            // Contains check.
            if (dsDataToImport.Tables["RKACCM41"].Rows.Count > 0)
            {
                // EI_M4101 stands alone in the filter as a boolean condition. Only rows where it
                // is true and FIELD11 is 'Y' are taken.
                foreach (DataRow drIM41 in dsDataToImport.Tables["RKACCM41"].Select("EI_M4101 AND FIELD11 = 'Y' "))
                {
                    // FIELD01 of the RKACCM41 row names the table to process. Names with no table
                    // in the import are skipped.
                    string dbfName = drIM41["FIELD01"].ConvertToString();

                    if (dsDataToImport.Tables.Contains(dbfName))
                    {
                        foreach (DataRow dr in dsDataToImport.Tables[dbfName].Rows)
                        {
                            string code = dr["FIELD01"].ConvertToString();

                            // The FIELD01 value is staged on the shared company handler right
                            // before the count query whose '?' placeholder it fills, once for each
                            // imported row.
                            objGlobal.dbHandler_Company._whereParams.Add("FIELD01", code);

                            if (!objGlobal.dbHandler_Company.RecordExistWithParameters(string.Format("SELECT COUNT(*) FROM {0} WHERE FIELD01 = ?", dbfName)))
                            {
                                // The write happens only when the count query finds no row with
                                // this FIELD01, so existing codes are never written twice. FIELD01
                                // is the only value staged for it.
                                objGlobal.dbHandler_Company._params.Add("FIELD01", dr["FIELD01"]);

                                objGlobal.dbHandler_Company.ExecuteQueryWithParameters(dbfName, null);
                            }
                        }
                    }
                }
            }

            //Transaction Types - Inserting new records from company if any
            if (objGlobal.objGlobalSetupData.IsJobwork_Import && objParameters.SyncType == SyncType.Transaction && objParameters.SubVoucherType == "VD" && dsDataToImport.Tables.Contains("RKACCT41"))
            {
                // Each RKACCT41 row contributes its ujwtype value; the table written to is also
                // named "ujwtype".
                foreach (DataRow dr in dsDataToImport.Tables["RKACCT41"].Rows)
                {
                    var jwType = dr["ujwtype"].ConvertToString();
                    // Blank job-work types are skipped, so no empty key is checked or written.
                    if (!string.IsNullOrEmpty(jwType))
                    {
                        objGlobal.dbHandler_Company._whereParams.Add("FIELD01", jwType);

                        if (!objGlobal.dbHandler_Company.RecordExistWithParameters(string.Format("SELECT COUNT(*) FROM {0} WHERE FIELD01 = ?", "ujwtype")))
                        {
                            objGlobal.dbHandler_Company._params.Add("FIELD01", jwType);
                            objGlobal.dbHandler_Company.ExecuteQueryWithParameters("ujwtype", null);
                        }
                    }
                }
            }
        }
        #endregion

        #region Partly Accomplish Process for T02 and T05

        /// <summary>
        /// Returns at once unless RKACCT02 is in listOfDbf_NewRecordAdded. Otherwise it reads the
        /// year-table rows whose record number is past the stored count; with no stored count it
        /// starts from 0 and reads the whole table. Each row is classified by its FIELD98/FIELD99
        /// pair, and a reference value is read from FIELD13, FIELD14 or FIELD40. The row's FIELD06
        /// and FIELD21 are added to FIELD50 and FIELD52 of the rows whose FIELD01 + FIELD09 equals
        /// that reference. Job-work kinds also get a zooming record.
        /// </summary>
        private void Act_Process_T02()
        {
            if (!listOfDbf_NewRecordAdded.Contains("RKACCT02"))
            {
                return;
            }
            // SingleOrDefault throws if two holders carry the name "RKACCT02".
            RecordCountHolder rch = listOfRecordCount.Where(i => i.DBFName == "RKACCT02").SingleOrDefault();
            if (rch == null)
            {
                rch = new RecordCountHolder();
                rch.RecordCount = 0;
            }

            // With a stored RecordCount of 120, only records 121 onward are read, so rows present
            // before the import are not processed again.
            foreach (DataRow dr in objGlobal.dbHandler_Year.GetDataTable(string.Format("SELECT *, RECNO() AS RNO FROM RKACCT02 WHERE recno() > {0}", rch.RecordCount)).Rows)
            {
                bool isUpdate = false;
                bool isFromJW = false;
                string guidno = "";

                string type1 = dr["FIELD98"].ConvertToString();
                string type2 = dr["FIELD99"].ConvertToString();
                decimal recQty = dr["FIELD06"].ConvertToDecimal();
                decimal totalAmnt = dr["FIELD21"].ConvertToDecimal();

                // Pair mapping: VG/VG uses FIELD14 and is not job-work. E3/VF, VC/VC, TC/VC and
                // TG/VC use FIELD13. E5/VB uses FIELD14. VB/VB uses FIELD40 when FIELD05 is "C"
                // and FIELD14 otherwise. T6, TB or T8 with VB qualify only when FIELD05 is "D" and
                // then use FIELD14. Any other pair leaves both flags false and the row is ignored.
                if (type1 == "VG" && type2 == "VG")   //Production Voucher
                {
                    isUpdate = true;
                    guidno = dr["FIELD14"].ConvertToString();
                }
                else if ((type1 == "E3" && type2 == "VF") || (type1 == "VC" && type2 == "VC") || (type1 == "TC" && type2 == "VC") || (type1 == "TG" && type2 == "VC"))     //Issue to Processing Voucher
                {
                    isUpdate = true;
                    isFromJW = true;
                    guidno = dr["FIELD13"].ConvertToString();
                }
                else if ((type1 == "E5" && type2 == "VB"))     //Reciept from Processing Voucher
                {
                    isUpdate = true;
                    isFromJW = true;
                    guidno = dr["FIELD14"].ConvertToString();
                }
                else if (type1 == "VB" && type2 == "VB")     //Processing Voucher
                {
                    string type = dr["FIELD05"].ConvertToString();
                    isUpdate = true;
                    isFromJW = true;

                    if (type == "C")
                    {
                        guidno = dr["FIELD40"].ConvertToString();
                    }
                    else
                        guidno = dr["FIELD14"].ConvertToString();
                }
                else if (((type1 == "T6" && type2 == "VB") || (type1 == "TB" && type2 == "VB") || (type1 == "T8" && type2 == "VB")) && dr["FIELD05"].ConvertToString() == "D")    //Processing Final Complete/Short Close
                {
                    isUpdate = true;
                    isFromJW = true;
                    guidno = dr["FIELD14"].ConvertToString();
                }

                // Rows that qualify but have a blank reference are skipped. An empty key would
                // otherwise be matched against FIELD01 + FIELD09.
                if (isUpdate == true && !string.IsNullOrWhiteSpace(guidno))
                {
                    // The amounts are added to the running totals in FIELD50 and FIELD52, so each
                    // call adds again. FIELD51 becomes 'C' when FIELD50 equals FIELD06 and 'P'
                    // otherwise.
                    objGlobal.ExecuteQuery("RKACCT02", $@"UPDATE RKACCT02
                                                                    SET FIELD50  = FIELD50 + {recQty},
                                                                        FIELD52  = FIELD52 + {totalAmnt},
                                                                        FIELD51  = IIF(FIELD50 = FIELD06, 'C' ,'P')
                                                                  WHERE FIELD01 + FIELD09 = '{guidno}' ");
                }
                //Create Zooming Only for JW Vouchers then only will be shown in Issued Side
                if (isFromJW && !string.IsNullOrWhiteSpace(guidno))
                {
                    // A new ZoomingHandler is built for each job-work row.
                    ZoomingHandler zoomingHandler = new ZoomingHandler(objGlobal);

                    RKACCZ01 objRKACCZ01 = new RKACCZ01();
                    // ZM01F02 is given the same unique id as ZM01F01, which comes from GetUniqueid
                    // for "RKACCZ01".
                    objRKACCZ01.ZM01F01 = zoomingHandler.GetUniqueid("RKACCZ01");
                    objRKACCZ01.ZM01F02 = objRKACCZ01.ZM01F01;
                    objRKACCZ01.ZM01F03 = "YR.RKACCT02";
                    objRKACCZ01.ZM01F04 = guidno;
                    objRKACCZ01.ZM01F05 = "JWVB";
                    objRKACCZ01.ZM01F06 = "E";
                    objRKACCZ01.ZM01F07 = objGlobal.objGlobalSetupData.YearNo;
                    objRKACCZ01.ZM01F08 = "";
                    objRKACCZ01.ZM01F09 = "";
                    objRKACCZ01.ZM01F10 = false;
                    objRKACCZ01.ZM01F11 = false;
                    objRKACCZ01.ZM01F12 = 0;
                    objRKACCZ01.ZM01F13 = System.DateTime.Now;
                    objRKACCZ01.ZM01F14 = 0;

                    zoomingHandler.AddZoomingRecord(objRKACCZ01);
                }
            }
        }

        /// <summary>
        /// Rewrites each imported RKACCT04 row through the RKACCT41 mappings. It deletes year rows
        /// that carry the resulting FIELD01, then inserts the whole modified import table. Matching
        /// year rows are therefore replaced rather than duplicated. Nothing happens when the table
        /// is absent or empty.
        /// </summary>
        private void Act_Process_T04()
        {
            if (dsDataToImport.Tables.Contains("RKACCT04") && dsDataToImport.Tables["RKACCT04"].Rows.Count > 0)
            {
                foreach (DataRow dr in dsDataToImport.Tables["RKACCT04"].Rows)
                {
                    // The JSubstring(0, 12) prefix of FIELD01 is the value looked up as CH_02
                    // among the RKACCT41 entries.
                    string oldGUID = dr["FIELD01"].ConvertToString().JSubstring(0, 12);
                    CodeTable cdTable = objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "RKACCT41" && i.CH_02 == oldGUID).SingleOrDefault();
                    if (cdTable != null)
                    {
                        // string.Replace swaps every occurrence of the old value in FIELD01, not
                        // only the leading one. The change is made in place on the dataset row, so
                        // the later insert sees it.
                        dr["FIELD01"] = dr["FIELD01"].ConvertToString().Replace(oldGUID, cdTable.CH_03);
                    }

                    string excelGUID = dr["FIELD03"].ConvertToString();
                    if (!string.IsNullOrEmpty(excelGUID) && objCommonHandler != null)
                    {
                        // Get_CVCODE_T04 returns the codes embedded in FIELD03. Each one that has
                        // an RKACCT41 mapping is replaced in turn on the running string.
                        var guidCodes = objGlobal.Get_CVCODE_T04(excelGUID, false);
                        if (guidCodes != null && guidCodes.Count > 0)
                        {
                            foreach (var CVCODE in guidCodes)
                            {
                                cdTable = objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "RKACCT41" && i.CH_02 == CVCODE).SingleOrDefault();
                                if (cdTable != null)
                                {
                                    excelGUID = excelGUID.Replace(CVCODE, cdTable.CH_03);
                                }
                            }
                            // FIELD03 is rewritten only when at least one code was returned, even
                            // if none of them had a mapping.
                            dr["FIELD03"] = excelGUID;
                        }
                    }

                    // The delete runs for each imported row before the single insert below. Two
                    // imported rows with the same FIELD01 cause one delete each and are both
                    // inserted.
                    objGlobal.dbHandler_Year.ExecQuery(string.Format("DELETE FROM RKACCT04 WHERE FIELD01 = '{0}'", dr["FIELD01"].ConvertToString()));
                }
                objGlobal.InsertDataToDBF("RKACCT04", dsDataToImport.Tables["RKACCT04"]);
            }
        }

        /// <summary>
        /// Looks up the company RKACCGID FIELD02 for the exported entity's Guid and walks the year
        /// RKACCT05 rows that have that FIELD01. For type "N" rows it records whether another
        /// "A"-flagged row shares the same FIELD03. On edit it writes the B2B FIELD11 value to all
        /// rows of this code; on add it relinks matching rows and writes their summed balance into
        /// FIELD11. VouBase.Process_T05 runs at the end unless the add path found rows to relink.
        /// </summary>
        private void Act_Process_T05_New()
        {
            // Both flags are shared across all rows of the loop. Once one row sets them, they keep
            // that value for the final Process_T05 call.
            bool isAvailable = false;
            bool isCalBalance = true;

            string guidcode = objGlobal.dbHandler_Company.GetFieldValue(string.Format("SELECT FIELD02 FROM RKACCGID WHERE FIELD03 IN ('{0}')", objParameters.Guid_of_Exported_Entity)).ConvertToString();

            foreach (DataRow dr in objGlobal.dbHandler_Year.GetDataTable(string.Format("SELECT *, RECNO() AS RNO FROM RKACCT05 WHERE FIELD01 = '{0}' ", guidcode)).Rows)
            {
                string entityCode = System.Convert.ToString(dr["FIELD02"]);
                string refGuidNumber = dr["FIELD03"].ConvertToString();
                string type = dr["FIELD04"].ConvertToString();
                string rno = dr["RNO"].ConvertToString();

                #region Old Opbl delete & Update Refguidcode
                if (type == "N")//Only for New
                {
                    foreach (DataRow drt05 in objGlobal.dbHandler_Year.GetDataTable(string.Format("SELECT *, RECNO() AS RNO FROM RKACCT05 WHERE FIELD03 = '{0}' ", refGuidNumber)).Rows)
                    {
                        // The row itself (same RNO) and rows whose FIELD15 is not "A" are skipped.
                        // isAvailable becomes true if any other "A" row shares the reference.
                        if (rno == drt05["RNO"].ConvertToString() || drt05["FIELD15"].ConvertToString() != "A") continue;
                        isAvailable = true;
                    }
                    if (objParameters.Action == Action.E)//Edit
                    {
                        // This updates every row of this code, not just the current one, and runs
                        // again for each "N" row the loop visits.
                        string t05Ref = $@"UPDATE RKACCT05 SET FIELD11 = {objParameters.B2B_FIELD11_NEW_REFERENCE}  WHERE FIELD01 = '{guidcode}' ";
                        objGlobal.dbHandler_Year.ExecQuery(t05Ref);
                    }
                    else if (objParameters.Action == Action.A)//Add
                    {
                        // Finds rows on the same reference whose FIELD07 is the exported entity's
                        // code followed by this row's FIELD02 entity code.
                        DataTable dtAddAjdust = objGlobal.dbHandler_Year.GetDataTable(string.Format("SELECT FIELD01, FIELD10 FROM RKACCT05 WHERE FIELD03 = '{0}' AND FIELD07 = '{1}' ", refGuidNumber, objParameters.Code_of_Exported_Entity + entityCode));
                        if (dtAddAjdust.Rows.Count > 0)
                        {
                            decimal balAdd = 0;
                            isCalBalance = false;
                            foreach (DataRow toldt05 in dtAddAjdust.Rows)
                            {
                                // Balances are summed as absolute values. Two rows with FIELD10 of
                                // -50 and 30 give balAdd 80, and each row's FIELD07 is relinked to
                                // guidcode plus the entity code.
                                balAdd += System.Math.Abs(System.Convert.ToDecimal(toldt05["FIELD10"]));
                                objGlobal.dbHandler_Year.ExecQuery($@"UPDATE RKACCT05 SET FIELD07 = '{guidcode + entityCode}'  WHERE FIELD01 = '{System.Convert.ToString(toldt05["FIELD01"])}' AND FIELD03 = '{refGuidNumber}' ");
                            }
                            string t05RefAdd = $@"UPDATE RKACCT05 SET FIELD11 = {balAdd}  WHERE FIELD01 = '{guidcode}' AND FIELD03 = '{refGuidNumber}' ";
                            objGlobal.dbHandler_Year.ExecQuery(t05RefAdd);
                        }
                    }
                }
                #endregion
            }

            // The "OPBL" prefix is added only after the loop, so it affects only the code passed
            // to Process_T05 and not the queries above.
            if (objParameters.EntryType == "ACCT")
            {
                guidcode = "OPBL" + guidcode;
            }
            // The balance recalculation is skipped once the add path has relinked rows, because
            // FIELD11 was already written from their summed balances.
            if (isCalBalance)
            {
                VouBase vouBase = new VouBase("", "", "", objGlobal: this.objGlobal, objParam: objParameters);
                vouBase.Process_T05(guidcode, false, isAvailable);
            }
        }

        /// <summary>
        /// Returns unless RKACCT05 had new records, and reads the rows past the stored record count
        /// (from 0 if none is stored). Each row's FIELD03 is resolved through company RKACCGID
        /// ('YRT05') to a reference Guid, and through the imported RKACCGID to forLoopCodeGuid. New
        /// "N" rows not flagged "A" consume quantities listed in EI_REFGID from opening or added
        /// balances. "A" rows get FIELD07 relinked and reduce FIELD11 on the matching "N" rows;
        /// other "A" rows are reset.
        /// </summary>
        private void Act_Process_T05()
        {
            if (!listOfDbf_NewRecordAdded.Contains("RKACCT05"))
            {
                return;
            }
            // SingleOrDefault throws if two holders carry the name "RKACCT05".
            RecordCountHolder rch = listOfRecordCount.Where(i => i.DBFName == "RKACCT05").SingleOrDefault();
            if (rch == null)
            {
                rch = new RecordCountHolder();
                rch.RecordCount = 0;
            }

            foreach (DataRow dr in objGlobal.dbHandler_Year.GetDataTable(string.Format("SELECT *, RECNO() AS RNO FROM RKACCT05 WHERE recno() > {0}", rch.RecordCount)).Rows)
            {
                string codeGuidNumber = dr["FIELD03"].ConvertToString();
                string type = dr["FIELD04"].ConvertToString();
                string addedType = dr["FIELD15"].ConvertToString();
                string refGuidNumber = "";
                string forLoopCodeGuid = "";
                string loopingTransNo = "";

                #region Opbl Process
                //Get Accomplish Type Guid Number
                DataTable dtCodeGuid = objGlobal.dbHandler_Company.GetDataTable(string.Format("SELECT * FROM RKACCGID WHERE FIELD01 = 'YRT05' AND FIELD02 = '{0}' ", codeGuidNumber));
                // With no company match, refGuidNumber stays "". The "N" branch then cannot run,
                // and an "A" row falls through to the FIELD15 check.
                refGuidNumber = dtCodeGuid != null && dtCodeGuid.Rows.Count > 0 ? dtCodeGuid.Rows[0]["FIELD03"].ConvertToString() : "";

                DataRow[] accomplishTrans05 = null;
                if (!string.IsNullOrEmpty(refGuidNumber))
                {
                    // A non-empty reference requires an "RKACCGID" table in the import. Only the
                    // first matching row supplies forLoopCodeGuid.
                    accomplishTrans05 = dsDataToImport.Tables["RKACCGID"].Select($@" FIELD03 = '{refGuidNumber}'");
                    if (accomplishTrans05.Length > 0)
                    {
                        forLoopCodeGuid = accomplishTrans05[0]["FIELD02"].ConvertToString();
                    }
                }

                if (type == "N" && addedType != "A" && !string.IsNullOrEmpty(forLoopCodeGuid))//Only for New
                {
                    // Every imported "N" row on the exporter-side code is revisited, and the
                    // quantities it consumed are replayed here.
                    foreach (DataRow accomplishTyp in dsDataToImport.Tables["RKACCT05"].Select(string.Format(" FIELD03 = '{0}' AND FIELD04 ='N' ", forLoopCodeGuid)))
                    {
                        //Revert back accomplished amount
                        string guids = accomplishTyp["EI_REFGID"].ConvertToString();
                        if (!string.IsNullOrEmpty(guids))
                        {
                            // EI_REFGID holds entries separated by "#@#", each written as
                            // guid,qty. "G1,5#@#G2,-3" yields G1 with 5 and G2 with -3; an empty
                            // qty counts as 0.
                            string[] accomplishGuids = guids.Split(new string[] { "#@#" }, System.StringSplitOptions.RemoveEmptyEntries);

                            foreach (string accomplishGuid in accomplishGuids)
                            {
                                string guidNumber = accomplishGuid.Split(',')[0];
                                // Each entry must contain a comma, since index 1 of the split is
                                // read without a length check.
                                decimal qty = !string.IsNullOrEmpty(accomplishGuid.Split(',')[1].Trim()) ? System.Convert.ToDecimal(accomplishGuid.Split(',')[1].Trim()) : 0;

                                // The entry's Guid is mapped through company RKACCGID to opblGuid,
                                // the RKACCT05 FIELD01 whose balance rows are consumed. Guids with
                                // no mapping are skipped.
                                dtCodeGuid = objGlobal.dbHandler_Company.GetDataTable(string.Format("SELECT * FROM RKACCGID WHERE FIELD03 = '{0}' ", guidNumber));
                                if (dtCodeGuid.Rows.Count > 0)
                                {
                                    //Revert back the opbl bal if refcode and opbal same code
                                    string opblGuid = dtCodeGuid.Rows[0]["FIELD02"].ConvertToString();
                                    DataTable dtOpbl = objGlobal.GetData("RKACCT05", string.Format("SELECT *, RECNO() AS RNO FROM RKACCT05 WHERE FIELD01 = '{0}' ", opblGuid));
                                    foreach (DataRow drOpbl in dtOpbl.Rows)
                                    {
                                        bool isAccomplished = false;
                                        string opblType = drOpbl["FIELD04"].ConvertToString();
                                        string opblAdded = drOpbl["FIELD15"].ConvertToString();
                                        decimal dBalance = drOpbl["FIELD10"].ConvertToString() != "" ? System.Convert.ToDecimal(drOpbl["FIELD10"]) : 0;

                                        // Only opening rows ("O"), or "N" rows flagged "A", are
                                        // drawn on, and only when the absolute balance covers the
                                        // absolute quantity.
                                        if (opblType == "O" || ((opblType == "N") && (opblAdded == "A")))
                                        {
                                            if (System.Math.Abs(dBalance) >= System.Math.Abs(qty))//Accomplishing amount
                                            {
                                                isAccomplished = true;
                                                loopingTransNo = drOpbl["FIELD05"].ConvertToString();
                                                DataTable dtRevertOpl41 = objGlobal.GetData("RKACCT41", string.Format("SELECT FIELD10 FROM RKACCT41 WHERE FIELD01 = '{0}' ", opblGuid));
                                                string revertOpl41Value = dtRevertOpl41 != null && dtRevertOpl41.Rows.Count > 0 ? dtRevertOpl41.Rows[0]["FIELD10"].ConvertToString() : "";

                                                // A balance equal to qty means the whole row is
                                                // used: it is flipped to "A" and pointed at
                                                // codeGuidNumber. With balance 100 and qty 40, the
                                                // row drops to 60 instead, and a 40-unit copy is
                                                // inserted as the accomplished part.
                                                if (dBalance == qty)
                                                {
                                                    objGlobal.ExecuteQuery("RKACCT05", $@"UPDATE RKACCT05
                                                                                                   SET FIELD04 = 'A',
                                                                                                       FIELD03 = '{codeGuidNumber}',
                                                                                                       FIELD21 = '{revertOpl41Value}'
                                                                                                 WHERE FIELD01 = '{opblGuid}' AND RECNO() = {drOpbl["RNO"].ConvertToString()}");
                                                }
                                                else
                                                {
                                                    objGlobal.ExecuteQuery("RKACCT05", $@"UPDATE RKACCT05
                                                                                                   SET FIELD10  = FIELD10 - {qty}
                                                                                                 WHERE FIELD01 = '{opblGuid}' AND RECNO() = {drOpbl["RNO"].ConvertToString()} ");
                                                    // Clone copies only the schema. The in-memory row is
                                                    // edited after the UPDATE has run and is then
                                                    // imported as the new split row, with FIELD06
                                                    // increased by one.
                                                    DataTable dtRev05 = dtOpbl.Clone();

                                                    drOpbl["FIELD04"] = "A";
                                                    drOpbl["FIELD03"] = codeGuidNumber;
                                                    drOpbl["FIELD10"] = qty;
                                                    drOpbl["FIELD06"] = System.Convert.ToInt32(drOpbl["FIELD06"]) + 1;
                                                    drOpbl["FIELD21"] = revertOpl41Value;
                                                    dtRev05.ImportRow(drOpbl);
                                                    objGlobal.InsertDataToDBF("RKACCT05", dtRev05);
                                                }
                                            }
                                        }

                                        // Skipped for desktop synchronization. Otherwise the "X"
                                        // rows of the same FIELD05 transaction lose the quantity
                                        // from FIELD10 when qty is positive, or its absolute value
                                        // from FIELD11 when qty is zero or negative.
                                        if (isAccomplished && !objGlobal.objGlobalSetupData.IsDesktopSynchronization)
                                        {
                                            if (qty > 0)
                                            {
                                                objGlobal.ExecuteQuery("RKACCT05", $@"UPDATE RKACCT05
                                                                                                   SET FIELD10  = FIELD10 - {qty}
                                                                                                 WHERE FIELD05 = '{loopingTransNo}' AND FIELD04 = 'X'");

                                            }
                                            else
                                            {
                                                objGlobal.ExecuteQuery("RKACCT05", $@"UPDATE RKACCT05
                                                                                                   SET FIELD11  = FIELD11 - {System.Math.Abs(qty)}
                                                                                                 WHERE FIELD05 = '{loopingTransNo}' AND FIELD04 = 'X'");
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                #endregion

                else if (type == "A")//Only for accomplish
                {
                    // The "A" branch relinks only when the imported RKACCGID gave a match.
                    // Otherwise an "A" row flagged in FIELD15 reverts to "N", and any other "A"
                    // row has its link fields cleared.
                    if (accomplishTrans05 != null && accomplishTrans05.Length > 0)
                    {
                        string trNo = dr["FIELD07"].ConvertToString();
                        //Accomplished t05 Mark opbl also
                        if (trNo.JSubstring(0, 4) == "OPBL")
                        {
                            // An FIELD07 that starts with "OPBL" is rebuilt from "OPBL", this
                            // row's FIELD05, and the JSubstring(12, 4) part of the old value.
                            objGlobal.ExecuteQuery("RKACCT05", $@"UPDATE RKACCT05
                                                                               SET FIELD07  = '{"OPBL" + dr["FIELD05"].ConvertToString() + trNo.JSubstring(12,4)}'
                                                                             WHERE RECNO() = {dr["RNO"].ConvertToString()} ");
                        }
                        else
                        {
                            // Other FIELD07 values are matched to imported rows on the
                            // exporter-side code. Each match's EI_F07GID is mapped through company
                            // RKACCGID, and the last mapped match decides the final FIELD07 of
                            // this record.
                            foreach (DataRow orgRow in dsDataToImport.Tables["RKACCT05"].Select($@" FIELD03 = '{forLoopCodeGuid}' AND FIELD07 = '{trNo}'"))
                            {
                                string guidNumber = orgRow["EI_F07GID"].ConvertToString();
                                dtCodeGuid = objGlobal.dbHandler_Company.GetDataTable(string.Format("SELECT * FROM RKACCGID WHERE FIELD03 = '{0}' ", guidNumber));

                                if (dtCodeGuid.Rows.Count > 0)
                                {
                                    objGlobal.ExecuteQuery("RKACCT05", $@"UPDATE RKACCT05
                                                                               SET FIELD07  = '{dtCodeGuid.Rows[0]["FIELD02"].ConvertToString() + trNo.JSubstring(12,4)}'
                                                                             WHERE RECNO() = {dr["RNO"].ConvertToString()} ");
                                }
                            }
                        }

                        {
                            // Subtracts this row's FIELD10 from FIELD11 of every "N" row that
                            // shares its FIELD03, whichever way FIELD07 was relinked.
                            string refCodeGUid = dr["FIELD03"].ConvertToString();
                            string balance = dr["FIELD10"].ConvertToString();
                            objGlobal.ExecuteQuery("RKACCT05", $@"UPDATE RKACCT05
                                                                               SET FIELD11  = FIELD11 - {balance}
                                                                             WHERE FIELD04 = 'N' AND FIELD03 = '{refCodeGUid}'");
                        }
                    }
                    else if (addedType == "A")
                    {
                        // A row flagged "A" in FIELD15 but with no imported Guid match goes back
                        // to type "N".
                        objGlobal.ExecuteQuery("RKACCT05", $@"UPDATE RKACCT05
                                                                               SET FIELD04 = 'N'
                                                                             WHERE RECNO() = {dr["RNO"].ConvertToString()} ");
                    }
                    else
                    {
                        // Without a match or flag, the reference, type, FIELD07 and FIELD21 are
                        // blanked on this record only.
                        objGlobal.ExecuteQuery("RKACCT05", $@"UPDATE RKACCT05
                                                                               SET FIELD03 = '',FIELD04 = '',FIELD07 = '',FIELD21 = ''
                                                                             WHERE RECNO() ={dr["RNO"].ConvertToString()} ");
                    }
                }


            }
        }

        #endregion
    }
}
