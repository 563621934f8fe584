/*
 * Fills in the target code (CH_03) and, for several tables, a status flag (CH_07) on entries of
 * objCommonHandler.listChildCodeTable, where CH_01 names the table and CH_02 holds the incoming
 * code. Each method handles one table and resolves codes in one of three ways: from other entries
 * of the same list, by querying the year, company or import database, or through GenerateNewCode.
 * Several methods read CH_03 values that other entries must already carry, such as the RKACCM21
 * and RKACCM28 entries used for products and locations. The order in which these methods run
 * therefore decides what they see. Lookups use SingleOrDefault, so two entries with the same table
 * and code make the call throw.
 */
using System;


using System.Collections.Generic;

using System.Data;



using System.Linq;





namespace GarveRen
{
    public partial class Sync_ImportHandler
    {
        #region UpdateCodeTable

        /// <summary>
        /// For each RKACCM22 entry, takes the code of the RKACCM01 entry and then of the RKACCM21
        /// entry whose CH_02 equals the entry's JSubstring(0, 8) part. When both exist, the
        /// RKACCM21 result overwrites the first because it is applied second.
        /// </summary>
        private void UpdateCodeTable_M22()
        {
            foreach (var item in objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "RKACCM22").ToList())
            {
                var recordM01 = objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "RKACCM01" && i.CH_02 == item.CH_02.JSubstring(0, 8)).SingleOrDefault();
                if (recordM01 != null)
                {
                    item.CH_03 = recordM01.CH_03;
                    // Marks "E" when the year database already holds an RKACCM22 row for this
                    // RKACCM01 code. Otherwise the entry keeps its status, unlike the RKACCM21
                    // branch below, which falls back to "A".
                    item.CH_07 = objGlobal.dbHandler_Year.GetRecordCount(string.Format("SELECT COUNT(*) FROM RKACCM22 WHERE FIELD01 = 'RKACCM01' AND FIELD02 = '{0}'", item.CH_03)) > 0 ? "E" : item.CH_07;
                }

                var recordD21 = objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "RKACCM21" && i.CH_02 == item.CH_02.JSubstring(0, 8)).SingleOrDefault();
                if (recordD21 != null)
                {
                    item.CH_03 = recordD21.CH_03;
                    item.CH_07 = objGlobal.dbHandler_Year.GetRecordCount(string.Format("SELECT COUNT(*) FROM RKACCM22 WHERE FIELD01 = 'RKACCM21' AND FIELD02 = '{0}'", item.CH_03)) > 0 ? "E" : "A";
                }
            }
        }

        /// <summary>
        /// Copies code and status from the RKACCM21 entry with the same CH_02; entries without one
        /// keep their CH_03.
        /// </summary>
        private void UpdateCodeTable_M29()
        {
            foreach (var item in objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "RKACCM29").ToList())
            {
                var record = objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "RKACCM21" && i.CH_02 == item.CH_02).SingleOrDefault();

                if (record != null)
                {
                    item.CH_03 = record.CH_03;
                    item.CH_07 = record.CH_07;
                }

                // Runs whether or not a match was found, so no entry leaves with an empty status;
                // an empty status copied from RKACCM21 also becomes "A".
                if (string.IsNullOrEmpty(item.CH_07)) item.CH_07 = "A";
            }
        }

        /// <summary>
        /// Every RKACCM48 entry receives a freshly generated code, whatever code it already has,
        /// with the JSubstring(0, 2) part of CH_02 as prefix.
        /// </summary>
        private void UpdateCodeTable_M48()
        {
            // Read once before the loop and handed to every GenerateNewCode call rather than
            // queried per entry.
            DataTable dtRKACCM48 = objGlobal.GetData("RKACCM48", "SELECT * FROM RKACCM48");

            foreach (var item in objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "RKACCM48").ToList())
            {
                item.CH_03 = GenerateNewCode(item.CH_02.JSubstring(0, 2), 8, "RKACCM48", "FIELD10", dtRKACCM48, true);
            }
        }

        /// <summary>
        /// Same pattern as UpdateCodeTable_M29, but code and status come from the RKACCM71 entry
        /// sharing the CH_02.
        /// </summary>
        private void UpdateCodeTable_M73()
        {
            foreach (var item in objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "RKACCM73").ToList())
            {
                var record = objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "RKACCM71" && i.CH_02 == item.CH_02).SingleOrDefault();

                if (record != null)
                {
                    item.CH_03 = record.CH_03;
                    item.CH_07 = record.CH_07;
                }

                if (string.IsNullOrEmpty(item.CH_07)) item.CH_07 = "A";
            }
        }

        /// <summary>
        /// Does nothing unless the import data set carries an RKYRIMG table. Image codes are
        /// settled first, and then the RKCMPIMG entries the images refer to.
        /// </summary>
        void UpdateCodeTable_RKYRIMG()
        {
            if (dsDataToImport.Tables.Contains("RKYRIMG"))
            {
                bool updated = false;

                foreach (DataRow dr in dsDataToImport.Tables["RKYRIMG"].Rows)
                {
                    // Each imported row is matched to its code entry through FIELD04. The status
                    // comes from the entry whose table is the row's FIELD01 and whose code is its
                    // FIELD03, and a status of "A" earns a new "IY" code.
                    var ct = objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "RKYRIMG" && i.CH_02 == dr["FIELD04"].ConvertToString()).SingleOrDefault();

                    if (ct != null)
                    {
                        var ct2 = objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == dr["FIELD01"].ConvertToString() && i.CH_02 == dr["FIELD03"].ConvertToString()).SingleOrDefault();
                        if (ct2 != null)
                        {
                            // When no such entry exists, the status already on ct is kept and
                            // still decides whether a new code is generated.
                            ct.CH_07 = ct2.CH_07;
                        }

                        if (ct.CH_07 == "A")
                        {
                            ct.CH_03 = GenerateNewCode("IY", 8, "RKYRIMG", "FIELD04");
                            updated = true;
                        }
                    }
                }

                // updated is true only if at least one image got a new code; only then are
                // RKCMPIMG codes worked out one by one.
                if (updated)
                {
                    // Walks every RKYRIMG entry, not only those with a new code, through a
                    // three-step chain. It reads import RKYRIMG FIELD05 for the old code, then
                    // import RKCMPIMG FIELD02 for that value, then the company RKCMPIMG FIELD01
                    // with the same FIELD02.
                    foreach (var dr in objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "RKYRIMG").ToList())
                    {
                        string uniqueCode_of_RKCMPIMG_Source = objGlobal.dbHandler_Import.GetFieldValue(
                            string.Format("SELECT FIELD05 FROM RKYRIMG WHERE FIELD04 = '{0}'", dr.CH_02.Replace("'", "''"))).ConvertToString();

                        string RKCMPIMG_FIELD02_Source = objGlobal.dbHandler_Import.GetFieldValue(
                            string.Format("SELECT FIELD02 FROM RKCMPIMG WHERE FIELD01 = '{0}'", uniqueCode_of_RKCMPIMG_Source.Replace("'", "''"))).ConvertToString();

                        string uniqueCode_of_RKCMPIMG_Target = objGlobal.dbHandler_Company.GetFieldValue(
                            string.Format("SELECT FIELD01 FROM RKCMPIMG WHERE FIELD02 = '{0}'", RKCMPIMG_FIELD02_Source.Replace("'", "''"))).ConvertToString();

                        // A company-side match maps the RKCMPIMG entry to the existing code with
                        // status "E"; no match gives status "A" and a new "IC" code.
                        if (!string.IsNullOrWhiteSpace(uniqueCode_of_RKCMPIMG_Target))
                        {
                            var ct3 = objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "RKCMPIMG" && i.CH_02 == uniqueCode_of_RKCMPIMG_Source).SingleOrDefault();
                            if (ct3 != null)
                            {
                                ct3.CH_07 = "E";
                                ct3.CH_03 = uniqueCode_of_RKCMPIMG_Target;
                            }
                        }
                        else
                        {
                            var ct3 = objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "RKCMPIMG" && i.CH_02 == uniqueCode_of_RKCMPIMG_Source).SingleOrDefault();
                            if (ct3 != null)
                            {
                                ct3.CH_07 = "A";
                                ct3.CH_03 = GenerateNewCode("IC", 8, "RKCMPIMG", "FIELD01");
                            }
                        }
                    }
                }

                else
                {
                    // With no new image codes, every RKCMPIMG entry is marked "E" and its CH_03 is
                    // left unchanged.
                    foreach (var dr in objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "RKCMPIMG").ToList())
                    {
                        dr.CH_07 = "E";
                    }
                }
            }
        }

        /// <summary>
        /// Resolves RKACCM81 codes from the import rows and the RKACCM81 table in ds_XML_Files. The
        /// listOfDSYNC02 entry for the table supplies SY2F11 (prefix length), SY2F04 (unique field
        /// name) and SY2F12 (length passed to GenerateNewCode), so exactly one such entry must
        /// exist.
        /// </summary>
        private void UpdateCodeTable_M81()
        {
            string dbfName = "RKACCM81";

            // Under desktop synchronization without a config file, the table is processed only
            // when listed in listOfDBFToProcess_DeskSync.
            if (objGlobal.objGlobalSetupData.IsDesktopSynchronization
                && !objGlobal.objGlobalSetupData.IsConfigFile
                && !listOfDBFToProcess_DeskSync.Contains(dbfName))
                return;

            if (!dsDataToImport.Tables.Contains(dbfName)) return;

            List<CodeTable> childRecords = objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == dbfName).ToList();

            if (childRecords == null || childRecords.Count == 0) return;

            SOLMEZA02 uniqueFieldDetails = objGlobal.listOfDSYNC02.Where(i => i.SY2F03 == dbfName).SingleOrDefault();

            DataTable dt = objGlobal.ds_XML_Files.Tables["RKACCM81"];

            foreach (var child in childRecords)
            {
                // This JSubstring(0, SY2F11) part of CH_02 is compared with the trimmed unique
                // field of the imported rows.
                string parentCode = child.CH_02.JSubstring(0, uniqueFieldDetails.SY2F11);

                string status = "A";
                string newCode = "";

                // If no import row matches, the loop body never runs and the child ends with an
                // empty CH_03 and status "A", dropping any code it had.
                foreach (DataRow dr in dsDataToImport.Tables[dbfName].Select(string.Format(" TRIM({0}) = '{1}'", uniqueFieldDetails.SY2F04, parentCode.Replace("'", "''"))))
                {
                    string strFilter = "";

                    // Entries with CH_06 "G" are looked up in the XML table by FIELD02 among
                    // FIELD06 'G' rows; all others by FIELD03 among FIELD06 'U' rows.
                    if (child.CH_06 == "G")
                        strFilter = string.Format(" FIELD06 = 'G' AND FIELD02 = '{0}'", dr["FIELD02"].ConvertToString().Replace("'", "''"));
                    else
                        strFilter = string.Format(" FIELD06 = 'U' AND FIELD03 = '{0}'", dr["FIELD03"].ConvertToString().Replace("'", "''"));

                    DataRow[] drArr = dt.Select(strFilter);

                    // A hit makes the import row's own unique field value the code, not a value
                    // from the XML table. Once any row sets "E" it stays "E", but each later row
                    // overwrites newCode, so the last matching row decides the code.
                    if (drArr != null && drArr.Length > 0)
                    {
                        status = "E";
                        newCode = dr[uniqueFieldDetails.SY2F04].ConvertToString();
                    }

                    else
                    {
                        // An already assigned CH_03 is kept. A code is generated only when CH_03
                        // is empty, with the JSubstring(0, 1) part of CH_02 as prefix.
                        if (string.IsNullOrEmpty(child.CH_03))
                            newCode = GenerateNewCode(child.CH_02.JSubstring(0, 1), uniqueFieldDetails.SY2F12, dbfName, uniqueFieldDetails.SY2F04, dt, true);
                        else
                            newCode = child.CH_03;
                    }

                }

                // Assigned only after all matching import rows have been seen.
                child.CH_03 = newCode;
                child.CH_07 = status;
            }
        }

        /// <summary>
        /// Gives every RKACCT03 entry a new code, passing 12 and FIELD01 to GenerateNewCode, and
        /// pushes it into the RKACCT04 entries that embed the old code.
        /// </summary>
        private void UpdateCodeTable_T03()
        {
            string dbfName = "RKACCT03";

            foreach (var ct in objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == dbfName).ToList())
            {
                string oldCode = ct.CH_02;
                string newCode = GenerateNewCode(ct.CH_02.JSubstring(0, 2), 12, dbfName, "FIELD01");
                ct.CH_03 = newCode;

                // An RKACCT04 entry follows when JSubstring(12, 12) of its CH_02 is the old code.
                // With old code K, an entry whose JSubstring(0, 24) is K followed by K is skipped,
                // while one starting with another code followed by K takes the new code.
                foreach (var chStockNo in objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "RKACCT04" && i.CH_02.JSubstring(12, 12) == oldCode
                    && i.CH_02.JSubstring(0, 24) != oldCode + oldCode).ToList())
                {
                    chStockNo.CH_03 = newCode;
                }
            }
        }

        /// <summary>
        /// Maps each RKACCT05 entry through the import rows whose trimmed FIELD03 equals its CH_02
        /// and whose trimmed FIELD04 is "A".
        /// </summary>
        private void UpdateCodeTable_T05()
        {
            string dbfName = "RKACCT05";

            string GuidVal = "";
            if (dsDataToImport.Tables.Contains(dbfName))
            {
                foreach (var item in objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == dbfName).ToList())
                {
                    var filteredRows = dsDataToImport.Tables[dbfName].AsEnumerable()
                         .Where(r => r.Field<string>("FIELD03").Trim() == item.CH_02 && r.Field<string>("FIELD04").Trim() == "A");

                    // Without such rows CH_03 is left as it was, which may already be a code
                    // written by UpdateCodeTable_T06; with them, CH_03 is overwritten.
                    DataTable dt = filteredRows.Any() ? filteredRows.CopyToDataTable() : null;

                    if (dt != null)
                    {
                        // Only the first matching row's EI_GUID is used. The company RKACCGID row
                        // with that GUID in FIELD03 supplies the code from FIELD02, and without
                        // such a row the entry keeps its incoming code.
                        GuidVal = Convert.ToString(dt.Rows[0]["EI_GUID"]);
                        DataTable dt1 = objGlobal.dbHandler_Company.GetDataTable(string.Format("SELECT * FROM RKACCGID WHERE FIELD03 = '{0}' ", GuidVal));
                        if (dt1 != null && dt1.Rows.Count > 0)
                        {
                            item.CH_03 = dt1.Rows[0]["FIELD02"].ConvertToString();
                        }
                        else
                        {
                            item.CH_03 = item.CH_02;
                        }
                    }


                    // If new batch, generate new code
                    if (string.IsNullOrEmpty(item.CH_03))
                        item.CH_03 = GenerateNewCode("RF", 12, dbfName, "FIELD03");
                }
            }
        }

        /// <summary>
        /// Like UpdateCodeTable_T03, but every code uses the fixed prefix "SR" and the new code is
        /// pushed into the RKACCT05 entries that embed the old one.
        /// </summary>
        private void UpdateCodeTable_T06()
        {
            string dbfName = "RKACCT06";

            foreach (var ct in objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == dbfName).ToList())
            {
                string oldCode = ct.CH_02;
                string newCode = GenerateNewCode("SR", 12, dbfName, "FIELD01");
                ct.CH_03 = newCode;

                foreach (var chStockNo in objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "RKACCT05" && i.CH_02.JSubstring(12, 12) == oldCode
                    && i.CH_02.JSubstring(0, 24) != oldCode + oldCode).ToList())
                {
                    chStockNo.CH_03 = newCode;
                }
            }
        }

        /// <summary>
        /// Resolves RKACCT11 entries whose CH_02 is 24 long, taking the product from JSubstring(8,
        /// 8) and the location from JSubstring(16, 8). Both are mapped through RKACCM21 and
        /// RKACCM28 entries and stay empty when unmapped.
        /// </summary>
        private void UpdateCodeTable_T11_HEAP()
        {
            #region Core

            var listChildCodeTable_T11 = objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "RKACCT11").ToList();

            foreach (var item in listChildCodeTable_T11)
            {
                if (item.CH_02.Length == 24)
                {
                    string productCode = item.CH_02.JSubstring(8, 8);

                    string newProductCode_EN = "";
                    var ch = objCommonHandler.listChildCodeTable.Where(i => i.CH_01.Equals("RKACCM21")
                               && i.CH_02.Equals(productCode)).SingleOrDefault();
                    if (ch != null)
                        newProductCode_EN = ch.CH_03;

                    string locationCode = item.CH_02.JSubstring(16, 8);

                    string newLocationCode_DK = "";
                    ch = objCommonHandler.listChildCodeTable.Where(i => i.CH_01.Equals("RKACCM28")
                               && i.CH_02.Equals(locationCode)).SingleOrDefault();
                    if (ch != null)
                        newLocationCode_DK = ch.CH_03;

                    // Requires an RKACCP41 table in the import set. Its row for the exported
                    // entity code supplies FIELD12 as the FIELD02 criterion of the target queries,
                    // and without that row the entry is skipped.
                    DataRow[] dr1 = dsDataToImport.Tables["RKACCP41"].Select(string.Format("TRIM(FIELD01) = '{0}' ", objParameters.Code_of_Exported_Entity));
                    if (dr1 != null && dr1.Length > 0)
                    {
                        // First tries location, product and FIELD02 together; the next query drops
                        // the location.
                        DataTable dt = objGlobal.GetData("RKACCT11", string.Format("SELECT * FROM RKACCT11 WHERE \r\n                        ALLTRIM(FIELD13) = '{0}' AND  ALLTRIM(FIELD08) = '{1}' AND  ALLTRIM(FIELD02) = '{2}' ", newLocationCode_DK, newProductCode_EN, dr1[0]["FIELD12"].ConvertToString()));

                        if (dt != null && dt.Rows.Count > 0)
                        {
                            item.CH_03 = dt.Rows[0]["FIELD01"].ConvertToString();
                        }
                        else
                        {
                            dt = objGlobal.GetData("RKACCT11", string.Format("SELECT * FROM RKACCT11 WHERE ALLTRIM(FIELD08) = '{0}' AND  ALLTRIM(FIELD02) = '{1}' ", newProductCode_EN, dr1[0]["FIELD12"].ConvertToString()));

                            if (dt != null && dt.Rows.Count > 0)
                            {
                                item.CH_03 = dt.Rows[0]["FIELD01"].ConvertToString();
                            }
                            else
                            {
                                // Last resort is the code of the first entry in list order whose
                                // CH_02 starts with the same JSubstring(0, 16). The entry itself
                                // matches, so if it comes first CH_03 stays as it was.
                                foreach (var ch1 in listChildCodeTable_T11)
                                {
                                    if (ch1.CH_02.StartsWith(item.CH_02.JSubstring(0, 16)))
                                    {
                                        item.CH_03 = ch1.CH_03;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            #endregion
        }

        /// <summary>
        /// Resolves RKACCT11 codes in two passes: 24-long codes against target FIELD01, then
        /// 12-long codes against target T11F16. Without an imported RKACCT11 table, only the
        /// textile branch at the end runs.
        /// </summary>
        private void UpdateCodeTable_T11()
        {
            if (dsDataToImport.Tables.Contains("RKACCT11"))
            {
                #region Core


                var listChildCodeTable_T11 = objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "RKACCT11").ToList();

                foreach (var item in listChildCodeTable_T11)
                {
                    if (item.CH_02.Length == 24)
                    {
                        string productCode = item.CH_02.JSubstring(8, 8);

                        string newProductCode_EN = "";
                        var ch = objCommonHandler.listChildCodeTable.Where(i => i.CH_01.Equals("RKACCM21")
                                   && i.CH_02.Equals(productCode)).SingleOrDefault();
                        if (ch != null)
                            newProductCode_EN = ch.CH_03;

                        string locationCode = item.CH_02.JSubstring(16, 8);

                        string newLocationCode_DK = "";
                        ch = objCommonHandler.listChildCodeTable.Where(i => i.CH_01.Equals("RKACCM28")
                                   && i.CH_02.Equals(locationCode)).SingleOrDefault();
                        if (ch != null)
                            newLocationCode_DK = ch.CH_03;



                        // The import row is found by joining its trimmed FIELD01, FIELD08 and
                        // FIELD13, which must equal the whole CH_02; its FIELD02 then narrows the
                        // target queries.
                        DataRow[] dr1 = dsDataToImport.Tables["RKACCT11"].Select(string.Format("TRIM(FIELD01) + TRIM(FIELD08) + TRIM(FIELD13) = '{0}' ", item.CH_02));
                        if (dr1 != null && dr1.Length > 0)
                        {
                            DataTable dt = objGlobal.GetData("RKACCT11", string.Format("SELECT * FROM RKACCT11 WHERE \r\n                        ALLTRIM(FIELD13) = '{0}' AND  ALLTRIM(FIELD08) = '{1}' AND  ALLTRIM(FIELD02) = '{2}' ", newLocationCode_DK, newProductCode_EN, dr1[0]["FIELD02"].ConvertToString()));

                            if (dt != null && dt.Rows.Count > 0)
                            {
                                item.CH_03 = dt.Rows[0]["FIELD01"].ConvertToString();
                            }
                            else
                            {
                                dt = objGlobal.GetData("RKACCT11", string.Format("SELECT * FROM RKACCT11 WHERE ALLTRIM(FIELD08) = '{0}' AND  ALLTRIM(FIELD02) = '{1}' ", newProductCode_EN, dr1[0]["FIELD02"].ConvertToString()));

                                if (dt != null && dt.Rows.Count > 0)
                                {
                                    item.CH_03 = dt.Rows[0]["FIELD01"].ConvertToString();
                                }
                                else
                                {
                                    // Same prefix fallback as in UpdateCodeTable_T11_HEAP, which
                                    // can find the entry itself.
                                    foreach (var ch1 in listChildCodeTable_T11)
                                    {
                                        if (ch1.CH_02.StartsWith(item.CH_02.JSubstring(0, 16)))
                                        {
                                            item.CH_03 = ch1.CH_03;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        else if (objGlobal.objGlobalSetupData._EMBROIDE)
                        {
                            // With _EMBROIDE set, a row matching FIELD01 plus FIELD08 against
                            // JSubstring(0, 16) is accepted. Only the full location, product and
                            // FIELD02 query is tried, with no fallbacks.
                            dr1 = dsDataToImport.Tables["RKACCT11"].Select(string.Format("TRIM(FIELD01) + TRIM(FIELD08) = '{0}' ", item.CH_02.JSubstring(0, 16)));
                            if (dr1 != null && dr1.Length > 0)
                            {
                                DataTable dt = objGlobal.GetData("RKACCT11", string.Format("SELECT * FROM RKACCT11 WHERE \r\n                                        ALLTRIM(FIELD13) = '{0}' AND  ALLTRIM(FIELD08) = '{1}' AND  ALLTRIM(FIELD02) = '{2}' ", newLocationCode_DK, newProductCode_EN, dr1[0]["FIELD02"].ConvertToString()));

                                if (dt != null && dt.Rows.Count > 0)
                                {
                                    item.CH_03 = dt.Rows[0]["FIELD01"].ConvertToString();
                                }
                            }
                        }



                        // New codes are made only for still-empty entries whose trimmed CH_02 is
                        // 24 long and whose JSubstring(0, 8) differs from JSubstring(8, 8). An
                        // entry ending in blanks passed the earlier Length check but fails this
                        // one.
                        if (string.IsNullOrEmpty(item.CH_03) && item.CH_02.TrimEnd().Length == 24 && item.CH_02.JSubstring(0, 8) != item.CH_02.JSubstring(8, 8))
                        {
                            item.CH_03 = GenerateNewCode("B", 8, "RKACCT11", "FIELD01");

                            // With _GINREQ, codes beginning with "GENBATCH" keep their incoming
                            // value, replacing the code just generated.
                            if (objGlobal.objGlobalSetupData._GINREQ)
                            {
                                if (item.CH_02.StartsWith("GENBATCH"))
                                    item.CH_03 = item.CH_02;
                            }
                        }
                    }
                }

                foreach (var item in listChildCodeTable_T11)
                {
                    if (item.CH_02.Length == 12)
                    {
                        // For 12-long codes the import row is found by its trimmed T11F16, and
                        // product and location come from that row's FIELD08 and FIELD13 rather
                        // than from CH_02.
                        DataRow[] dr1 = dsDataToImport.Tables["RKACCT11"].Select(string.Format("TRIM(T11F16)  = '{0}' ", item.CH_02));
                        if (dr1 != null && dr1.Length > 0)
                        {
                            string productCode = dr1[0]["FIELD08"].ConvertToString();
                            string locationCode = dr1[0]["FIELD13"].ConvertToString();

                            string newProductCode_EN = "";
                            var ch = objCommonHandler.listChildCodeTable.Where(i => i.CH_01.Equals("RKACCM21")
                                       && i.CH_02.Equals(productCode)).SingleOrDefault();
                            if (ch != null)
                                newProductCode_EN = ch.CH_03;

                            string newLocationCode_DK = "";
                            ch = objCommonHandler.listChildCodeTable.Where(i => i.CH_01.Equals("RKACCM28")
                                       && i.CH_02.Equals(locationCode)).SingleOrDefault();
                            if (ch != null)
                                newLocationCode_DK = ch.CH_03;

                            DataTable dt = objGlobal.GetData("RKACCT11", string.Format("SELECT * FROM RKACCT11 WHERE \r\n                        ALLTRIM(FIELD13) = '{0}' AND  ALLTRIM(FIELD08) = '{1}' AND  ALLTRIM(FIELD02) = '{2}' ", newLocationCode_DK, newProductCode_EN, dr1[0]["FIELD02"].ConvertToString()));

                            if (dt != null && dt.Rows.Count > 0)
                            {
                                item.CH_03 = dt.Rows[0]["T11F16"].ConvertToString();
                            }
                        }
                        // Unmatched 12-long entries receive a new code for T11F16.
                        if (string.IsNullOrEmpty(item.CH_03) && item.CH_02.TrimEnd().Length == 12)
                        {
                            item.CH_03 = GenerateNewCode("B", 12, "RKACCT11", "T11F16");
                        }

                    }
                }

                #endregion
            }

            #region Textile Logic

            else
            {
                // This textile branch applies only to sub-voucher types T5, TA and T7. The entry's
                // CH_10 supplies the FIELD02 criterion, and no codes are generated, so unmatched
                // entries keep their CH_03.
                if (objGlobal.objGlobalSetupData._TEXTILE)
                {
                    if (objParameters.SubVoucherType == "T5" || objParameters.SubVoucherType == "TA" || objParameters.SubVoucherType == "T7")
                    {
                        foreach (var item in objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "RKACCT11").ToList())
                        {
                            if (item.CH_02.Length == 24)
                            {
                                string productCode = item.CH_02.JSubstring(8, 8);

                                string newProductCode_EN = "";
                                var ch = objCommonHandler.listChildCodeTable.Where(i => i.CH_01.Equals("RKACCM21")
                                           && i.CH_02.Equals(productCode)).SingleOrDefault();
                                if (ch != null)
                                    newProductCode_EN = ch.CH_03;



                                string locationCode = item.CH_02.JSubstring(16, 8);

                                string newLocationCode_DK = "";
                                ch = objCommonHandler.listChildCodeTable.Where(i => i.CH_01.Equals("RKACCM28")
                                           && i.CH_02.Equals(locationCode)).SingleOrDefault();
                                if (ch != null)
                                    newLocationCode_DK = ch.CH_03;

                                DataTable dt = objGlobal.GetData("RKACCT11", string.Format("SELECT * FROM RKACCT11 WHERE \r\n                                        ALLTRIM(FIELD13) = '{0}' AND  ALLTRIM(FIELD08) = '{1}' AND  ALLTRIM(FIELD02) = '{2}' ", newLocationCode_DK, newProductCode_EN, item.CH_10));

                                if (dt != null && dt.Rows.Count > 0)
                                {
                                    item.CH_03 = dt.Rows[0]["FIELD01"].ConvertToString();
                                }


                            }
                        }
                    }
                }
            }

            #endregion
        }

        /// <summary>
        /// Maps each RKACCT92 entry through the RKACCM21 entry whose CH_02 equals its JSubstring(0,
        /// 8) part. Status is "E" when the year database has an RKACCT92 row whose FIELD13 is that
        /// code, else "A", and entries without a match are untouched.
        /// </summary>
        private void UpdateCodeTable_T92()
        {
            var listChildCodeTable_T92 = objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "RKACCT92").ToList();

            foreach (var item in listChildCodeTable_T92)
            {
                var record = objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == "RKACCM21" && i.CH_02 == item.CH_02.JSubstring(0, 8)).SingleOrDefault();
                if (record != null)
                {
                    item.CH_03 = record.CH_03;
                    item.CH_07 = objGlobal.dbHandler_Year.GetRecordCount(string.Format("SELECT COUNT(*) FROM RKACCT92 WHERE FIELD13 = '{0}' ", item.CH_03)) > 0 ? "E" : "A";
                }
            }
        }

        #endregion
    }
}
