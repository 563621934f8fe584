/*
 * Loads exported DBF tables from the import folder into dsDataToImport, remaps imported codes
 * through the RKACCGID tables, and marks RKACCT41 rows that must not be imported. A rejection is
 * recorded in two columns that the reader adds to RKACCT41: EI_T4101 is set to false and EI_T4102
 * holds the reason, so ReadExportedDBFToDataset must run before any validation.
 * PreValidation_TransactionImport runs its own per-row checks, then CheckDuplicateVoucher unless
 * this is desktop synchronization, then Validate_ConnectedVoucher when RKACCT02 is loaded. The
 * checks only ever write false, so a rejected row stays rejected while a later check may replace
 * its reason.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;


namespace GarveRen
{
    public partial class Sync_ImportHandler
    {
        #region ImportHelper

        /// <summary>
        /// Registers every DBF file in the import folder in three places. Its upper-cased name goes
        /// into listOfProcessedDBFToExport unless it is CODECURSOR or one of five CONSTANT-named
        /// tables. Its table goes into dsDataToImport, and its name goes into
        /// listOfDbfNameForM41Special. Each step is guarded by a Contains check, so a second run
        /// adds nothing new.
        /// </summary>
        private void ReadExportedDBFToDataset()
        {
            //Check All the DBF File Present in Given directory
            foreach (var filePath in Directory.GetFiles(objParameters.ImportLocation, "*.DBF"))
            {
                // Upper-casing gives every later Contains check and table lookup one spelling; a
                // file named rkacct41.dbf becomes RKACCT41.
                string dbfName = Path.GetFileNameWithoutExtension(filePath).ToUpper();

                if (!objCommonHandler.listOfProcessedDBFToExport.Contains(dbfName) &&
                     dbfName != "CODECURSOR" &&
                    dbfName != CONSTANT.UpperRKACCM00DBFName &&
                    dbfName != CONSTANT.UpperSYNCEXPINFODBFName &&
                    dbfName != CONSTANT.UpperRKACCM41DBFName &&
                    dbfName != CONSTANT.UpperRKACCM45DBFName &&
                    dbfName != CONSTANT.UpperRKACCT06DBFName)
                {
                     objCommonHandler.listOfProcessedDBFToExport.Add(dbfName);
                }

                // DataSet.Tables.Add throws when a table of the same name is already present, so
                // each table is loaded from the import database only once.
                if (!dsDataToImport.Tables.Contains(dbfName))
                {
                    DataTable dtActualImport = objGlobal.dbHandler_Import.GetDataTableByTableName(dbfName);
                    // The loaded table is renamed to the file name so that
                    // dsDataToImport.Tables[dbfName] finds it, whatever name the handler gave it.
                    dtActualImport.TableName = dbfName;

                    switch (dbfName)
                    {
                        case CONSTANT.UpperRKACCT41DBFName:
                            // Only the RKACCT41 table gets the two marker columns. EI_T4101
                            // defaults to true so each row begins accepted, and EI_T4102 stays
                            // DBNull until a check writes a rejection reason.
                            DataColumn colA = new DataColumn("EI_T4101", typeof(bool));
                            colA.DefaultValue = true;
                            dtActualImport.Columns.Add(colA);
                            DataColumn colB = new DataColumn("EI_T4102", typeof(string));
                            dtActualImport.Columns.Add(colB);
                            break;
                    }

                    dsDataToImport.Tables.Add(dtActualImport);
                }

                if (!listOfDbfNameForM41Special.Contains(dbfName))
                {
                    listOfDbfNameForM41Special.Add(dbfName);
                }
            }

            // These seven fixed tables are registered even when the import folder had no file for
            // them.
            List<string> listOfDbfToProcess = new List<string>();
            listOfDbfToProcess.Add("RKACCM26");
            listOfDbfToProcess.Add("RKACCM27");
            listOfDbfToProcess.Add("RKACCM28");
            listOfDbfToProcess.Add("RKACCM08");
            listOfDbfToProcess.Add("RKACCM09");
            listOfDbfToProcess.Add("RKACCM10");
            listOfDbfToProcess.Add("RKACCM21");

            foreach (string dbfName in listOfDbfToProcess)
            {
                // A fixed table goes into the export list only when it was not loaded; a loaded
                // one was already considered by the first loop.
                if (!dsDataToImport.Tables.Contains(dbfName))
                {
                    if (!objCommonHandler.listOfProcessedDBFToExport.Contains(dbfName))
                    {
                        objCommonHandler.listOfProcessedDBFToExport.Add(dbfName);
                    }
                }

                if (!listOfDbfNameForM41Special.Contains(dbfName))
                {
                    listOfDbfNameForM41Special.Add(dbfName);
                }
            }
        }

        /// <summary>
        /// Fills CH_03 of every code-table entry with the code the company database uses for the
        /// same record. The imported code is found in the loaded RKACCGID table by FIELD02. That
        /// row's FIELD03 is then looked up in the company RKACCGID, and the company row's FIELD02
        /// becomes the new code. RKACCGID must already be in dsDataToImport, because the indexer
        /// returns null for a missing table.
        /// </summary>
        public void ProcessCodeCursor()
        {
            foreach (var item in objCommonHandler.listChildCodeTable)
            {
                // CH_03 is always overwritten, so an entry with no match in either RKACCGID table
                // ends with an empty code rather than its earlier value.
                string newCode = "";
                string code;

                if (item.CH_01 == "RKACCM81")
                {
                    // RKACCM81 codes are matched with CH_06 in front of CH_02; with CH_06 "A" and
                    // CH_02 "101" the search value is "A101".
                    code = item.CH_06 + item.CH_02;
                }
                else
                {
                    code = item.CH_02;
                }

                // When several rows share the FIELD02 value, only the first is used.
                var resultGuidRow = dsDataToImport.Tables["RKACCGID"].Select(string.Format("FIELD02 = '{0}' ", code));

                if (resultGuidRow.Length > 0)
                {
                    // The company side compares FIELD03 after ALLTRIM; a blank or missing result
                    // leaves newCode empty.
                    string codeInDB = objGlobal.dbHandler_Company.GetFieldValue(string.Format("SELECT FIELD02 FROM RKACCGID WHERE ALLTRIM(FIELD03)='{0}'", resultGuidRow[0]["FIELD03"].ConvertToString())).ConvertToString();

                    if (!string.IsNullOrWhiteSpace(codeInDB))
                    {
                        if (item.CH_01 == "RKACCM81")
                        {
                            // For RKACCM81 the first character of the company code is dropped
                            // again, so a stored "B205" yields "205", the same shape as CH_02
                            // without its CH_06 part.
                            newCode = codeInDB.Substring(1);
                        }
                        else
                        {
                            newCode = codeInDB;
                        }
                    }
                }

                item.CH_03 = newCode;
            }
        }

        #endregion

        #region PreValidation_TransactionImport
        /// <summary>
        /// Rejects RKACCT41 rows one by one, then calls the duplicate and connected-voucher checks.
        /// Within a row, an empty date rejects the row and skips all further checks. Every later
        /// check may overwrite the reason written by an earlier one, so the reason kept is the last
        /// failing check. Invoice duplication beats Dealer Excise, which beats Share, which beats
        /// the setup-feature check, which beats Already Imported.
        /// </summary>
        public void PreValidation_TransactionImport()
        {
            if (dsDataToImport.Tables.Contains("RKACCT41"))
            {
                foreach (DataRow row in dsDataToImport.Tables["RKACCT41"].Rows)
                {
                    if (String.IsNullOrEmpty(row["FIELD02"].ConvertToString()))
                    {
                        // Marking the row false also keeps it out of CheckDuplicateVoucher, which
                        // only examines rows still marked true, so its date conversion never meets
                        // this empty FIELD02.
                        row["EI_T4101"] = false;
                        row["EI_T4102"] = "Date is Empty";
                        continue;
                    }
                    string t4101GUD = row["EI_GUID"].ConvertToString();
                    // A company RKACCGID row with FIELD01 'YRT41' and FIELD03 equal to the row's
                    // EI_GUID means the voucher was imported before; a row without EI_GUID skips
                    // this check. There is no continue here, so the checks below still run.
                    if (!string.IsNullOrEmpty(t4101GUD) && objGlobal.dbHandler_Company.RecordExist(String.Format("SELECT COUNT(*) FROM RKACCGID WHERE ALLTRIM(FIELD01)='YRT41' AND ALLTRIM(FIELD03)='{0}'", t4101GUD)))
                    {
                        row["EI_T4101"] = false;
                        row["EI_T4102"] = "Already Imported";
                    }
                    string invoiceType = row["FIELD98"].ConvertToString();
                    string priceType = row["FIELD82"].ConvertToString();
                    string serialType = row["FIELD16"].ConvertToString();

                    string message = "";
                    // Each group of invoice-type codes needs one setup flag, and when that flag is
                    // off, message names the missing feature. For example, "V7" with _ACCSALES
                    // false gives "Account Sale not Enabled in Setup", while an unlisted type
                    // leaves message empty here.
                    switch (invoiceType)
                    {
                        case "M1":
                        case "M2":
                        case "M3":
                        case "M4":
                        case "M5":
                        case "M6":
                        case "M7":
                        case "M8":
                        case "M9":
                        case "MA":
                        case "MB":
                        case "MC":
                            if (!objGlobal.objGlobalSetupData._MEXREQ)
                            {
                                message = "Manu. Excise not Enabled in Setup";
                            }
                            break;
                        case "V6":
                        case "V7":
                        case "V8":
                            if (!objGlobal.objGlobalSetupData._ACCSALES)
                            {
                                message = "Account Sale not Enabled in Setup";
                            }
                            break;
                        case "VD":
                        case "VE":
                        case "VF":
                        case "VG":
                        case "VJ":
                        case "VQ":
                            if (!objGlobal.objGlobalSetupData._JOBWORKIN)
                            {
                                message = "Jobwork In not Enabled in Setup";
                            }
                            break;
                        case "VA":
                        case "VB":
                        case "VC":
                        case "VK":
                            if (!objGlobal.objGlobalSetupData._JWOUT)
                            {
                                message = "Jobwork Out not Enabled in Setup";
                            }
                            break;
                        case "W1":
                        case "W2":
                        case "W3":
                            if (!objGlobal.objGlobalSetupData._SUBJOBIN)
                            {
                                message = "Sub Jobwork Out not Enabled in Setup";
                            }
                            break;
                        case "VM":
                        case "VN":
                        case "VO":
                        case "VP":
                            if (!objGlobal.objGlobalSetupData._GOLD)
                            {
                                message = "Gold not Enabled in Setup";
                            }
                            break;
                        case "VX":
                        case "VY":
                        case "VZ":
                            if (!objGlobal.objGlobalSetupData._COLDST)
                            {
                                message = "Cold Storage not Enabled in Setup";
                            }
                            break;
                        case "T5":
                        case "T6":
                        case "T7":
                        case "T8":
                        case "T9":
                        case "TA":
                        case "TB":
                        case "TC":
                        case "TE":
                        case "TF":
                        case "TG":
                        case "TH":
                            if (!objGlobal.objGlobalSetupData._TEXTILE)
                            {
                                message = "Textile Patch not Enabled in Setup";
                            }
                            break;
                        case "TZ":
                        case "TY":
                        case "TX":
                        case "TV":
                            if (!objGlobal.objGlobalSetupData._LMYARD)
                            {
                                message = "Marketing Yard Patch not Enabled in Setup";
                            }
                            break;
                        case "G1":
                        case "G2":
                        case "G3":
                        case "G6":
                        case "G7":
                        case "G8":
                        case "G9":
                            if (!objGlobal.objGlobalSetupData._GOLDRETL)
                            {
                                message = "Gold Retail Patch not Enabled in Setup";
                            }
                            break;
                        default:
                            break;
                    }

                    // These run after the switch, so their messages replace any feature message;
                    // invoice type "M1" with price type "DX" and both _MEXREQ and _EXCISEREQ off
                    // ends with the Dealer Excise text.
                    if (invoiceType == "TS" && serialType == "S")
                    {
                        if (!objGlobal.objGlobalSetupData._SHACCREQ)
                        {
                            message = "Share not Enabled in Setup";
                        }
                    }

                    if (priceType == "DX")
                    {
                        if (!objGlobal.objGlobalSetupData._EXCISEREQ)
                        {
                            message = "Dealer Excise is not Enabled in SetUp";
                        }
                    }

                    // A row is only ever set to false here, never back to true, so a row already
                    // rejected as imported stays rejected even when no feature is missing.
                    if (!string.IsNullOrEmpty(message))
                    {
                        row["EI_T4101"] = false;
                        row["EI_T4102"] = message;
                    }
                    string invoiceNo = row["FIELD13"].ConvertToString();

                    // An invoice number found in listOfInvoiceNoM45 rejects the row whatever the
                    // earlier checks decided, replacing their reason.
                    if (!string.IsNullOrEmpty(invoiceNo) && listOfInvoiceNoM45.Contains(invoiceNo))
                    {
                        row["EI_T4101"] = false;
                        row["EI_T4102"] = "Invoice Type Duplication";
                        continue;
                    }
                }
            }

            // Desktop synchronization skips the database duplicate search; CheckDuplicateVoucher
            // also tests this flag for each row.
            if (!objGlobal.objGlobalSetupData.IsDesktopSynchronization)
            {
                CheckDuplicateVoucher();
            }

            if (dsDataToImport.Tables.Contains("RKACCT02"))
            {
                Validate_ConnectedVoucher();
            }
        }
        #endregion


        /// <summary>
        /// For each RKACCT41 row still accepted, searches the company RKACCT41 for the same
        /// voucher: matching type, number, date, serial, department and two-decimal value. A first
        /// query also requires the local account code mapped from the imported account. If it finds
        /// nothing, a second query drops the account and compares the accounts' FIELD02 values
        /// instead, so the same voucher under a different local account code still counts as a
        /// duplicate.
        /// </summary>
        public void CheckDuplicateVoucher()
        {
            if (dsDataToImport.Tables.Contains("RKACCT41"))
            {
                foreach (DataRow row in dsDataToImport.Tables["RKACCT41"].Rows)
                {
                    string newAccountCode = "";
                    string prevOldAccountCode = "";

                    if (row["EI_T4101"].ConvertToBoolean() && !objGlobal.objGlobalSetupData.IsDesktopSynchronization)
                    {
                        string oldAccountCodeImport = row["FIELD04"].ConvertToString();
                        string prevOldAccountCodeImport = "";
                        string invoiceTypeImport = Sync_CommonHandler.QuoteText(row["FIELD98"].ConvertToString());
                        string invoiceNoImport = Sync_CommonHandler.QuoteText(row["FIELD99"].ConvertToString());
                        // DTOS in the query yields the date as eight digits for year, month and
                        // day, the same form yyyyMMdd produces.
                        string invoiceDateImport = Convert.ToDateTime(row["FIELD02"]).ToString("yyyyMMdd");
                        string invoiceSerialImport = Sync_CommonHandler.QuoteText(row["FIELD10"].ConvertToString());
                        string departmentImport = Sync_CommonHandler.QuoteText(row["FIELD12"].ConvertToString());
                        // Two fixed decimals match ALLT(STR(FIELD06,13,2)) on the database side; a
                        // value of 1250.5 becomes "1250.50" on both sides.
                        string invoiceValueImport = string.Format("{0:0.00}", Convert.ToDecimal(row["FIELD06"]));

                        // The imported account's FIELD02 comes from the loaded RKACCM01 row whose
                        // FIELD01 equals the voucher's FIELD04; if there is no such row,
                        // prevOldAccountCode and prevOldAccountCodeImport stay empty.
                        var matchedAccount = dsDataToImport.Tables["RKACCM01"].Select(string.Format(" FIELD01 = '{0}' ", Sync_CommonHandler.QuoteText(oldAccountCodeImport)));

                        if (matchedAccount.Count() > 0)
                        {
                            prevOldAccountCodeImport = matchedAccount[0]["FIELD02"].ConvertToString().ToUpper();
                            prevOldAccountCode = oldAccountCodeImport;
                        }

                        // The code table maps the imported account code to the local one in CH_03;
                        // SingleOrDefault throws if more than one RKACCM01 entry has the same
                        // CH_02.
                        var matchingCodeTableRecord = objCommonHandler.listChildCodeTable.Where(i => i.CH_01.Equals("RKACCM01") &&
                                                                                                    i.CH_02.Equals(prevOldAccountCode)).SingleOrDefault();
                        if (matchingCodeTableRecord != null)
                        {
                            newAccountCode = matchingCodeTableRecord.CH_03;
                        }
                        else
                        {
                            // Without a code-table entry, the local account with the same
                            // upper-cased FIELD02 supplies FIELD01. Failing that,
                            // prevOldAccountCode is used, which is the imported code, or empty
                            // when the account was not found.
                            DataTable dtAccount = objGlobal.GetData(CONSTANT.UpperRKACCM01DBFName, string.Format("SELECT  * FROM RKACCM01 WHERE UPPER(FIELD02) = '{0}'", Sync_CommonHandler.QuoteText(prevOldAccountCodeImport)));

                            if (dtAccount != null && dtAccount.Rows.Count > 0)
                            {
                                newAccountCode = dtAccount.Rows[0]["FIELD01"].ConvertToString();
                            }
                            else
                            {
                                newAccountCode = prevOldAccountCode;
                            }
                        }

                        DataTable t41Data = objGlobal.GetData(CONSTANT.UpperRKACCT41DBFName, string.Format(@"SELECT  * FROM RKACCT41 
                                                    WHERE FIELD98 = '{0}' AND FIELD99 = '{1}' AND DTOS(FIELD02) = '{2}' AND
                                                          FIELD10  = '{3}' AND ALLT(FIELD12) = '{4}' AND ALLT(STR(FIELD06,13,2)) = '{5}' AND 
                                                          FIELD04 = '{6}'  ",
                                                        invoiceTypeImport,
                                                        invoiceNoImport,
                                                        invoiceDateImport,
                                                        invoiceSerialImport,
                                                        departmentImport,
                                                        invoiceValueImport,
                                                        Sync_CommonHandler.QuoteText(newAccountCode)
                                                      ));

                        if (t41Data != null && t41Data.Rows.Count > 0)
                        {
                            row["EI_T4101"] = false;
                            row["EI_T4102"] = "Duplicate Voucher";
                        }
                        else
                        {
                            // Second pass: any voucher with the same details whose account has the
                            // same FIELD02, compared ignoring case, also marks the row as a
                            // duplicate.
                            t41Data = objGlobal.GetData(CONSTANT.UpperRKACCT41DBFName, string.Format(@"SELECT  * FROM RKACCT41 
                                                    WHERE FIELD98 = '{0}' AND FIELD99 = '{1}' AND DTOS(FIELD02) = '{2}' AND
                                                          FIELD10  = '{3}' AND ALLT(FIELD12) = '{4}' AND ALLT(STR(FIELD06,13,2)) = '{5}' ",
                                                         invoiceTypeImport,
                                                         invoiceNoImport,
                                                         invoiceDateImport,
                                                         invoiceSerialImport,
                                                         departmentImport,
                                                         invoiceValueImport
                                                       ));
                            if (t41Data != null && t41Data.Rows.Count > 0)
                            {
                                foreach (DataRow t41Row in t41Data.Rows)
                                {
                                    newAccountCode = t41Row["FIELD04"].ConvertToString();

                                    DataTable dtAccount = objGlobal.GetData(CONSTANT.UpperRKACCM01DBFName, string.Format("SELECT  * FROM RKACCM01 WHERE FIELD01 = '{0}'", newAccountCode));

                                    if (dtAccount != null && dtAccount.Rows.Count > 0)
                                    {
                                        string oldAccountCodeInDB = dtAccount.Rows[0]["FIELD02"].ConvertToString().ToUpper();

                                        if (prevOldAccountCodeImport.Equals(oldAccountCodeInDB, StringComparison.OrdinalIgnoreCase))
                                        {
                                            row["EI_T4101"] = false;
                                            row["EI_T4102"] = "Duplicate Voucher";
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
        /// Rejects RKACCT41 rows whose detail rows point to a parent that was not exported. For
        /// each relation with T12CF10 true, it takes the RKACCT41 rows whose FIELD01 equals T12CF02
        /// and finds their RKACCT02 rows by the same FIELD01. It then reads the column named by
        /// T12CF05 from each, and a non-empty value must appear as FIELD01 of some RKACCT02 row. A
        /// detail row holding "P7" there, with no RKACCT02 row whose FIELD01 is "P7", rejects its
        /// RKACCT41 row.
        /// </summary>
        public void Validate_ConnectedVoucher()
        {
            if (listOfChildParentRelation != null)
            {

                var listofMainTables = listOfChildParentRelation.Where(i => i.T12CF10 == true);


                foreach (var mainRow in listofMainTables)
                {
                    DataRow[] t41Rows = dsDataToImport.Tables[CONSTANT.UpperRKACCT41DBFName].Select(string.Format(" FIELD01 = '{0}'", mainRow.T12CF02));

                    foreach (DataRow t41Row in t41Rows)
                    {
                        string t41GUD = t41Row["FIELD01"].ConvertToString();
                        DataRow[] t02Rows = dsDataToImport.Tables[CONSTANT.UpperRKACCT02DBFName].Select(string.Format(" FIELD01 = '{0}'", t41GUD));
                        foreach (DataRow t02Row in t02Rows)
                        {
                            // T12CF05 must name an existing RKACCT02 column; otherwise the DataRow
                            // indexer throws ArgumentException.
                            string prf = t02Row[mainRow.T12CF05].ConvertToString();
                            if (!string.IsNullOrEmpty(prf))
                            {
                                DataRow[] pRows = dsDataToImport.Tables[CONSTANT.UpperRKACCT02DBFName].Select(string.Format(" FIELD01 = '{0}'", prf));
                                if (pRows == null || pRows.Count() <= 0)
                                {
                                    t41Row["EI_T4101"] = false;
                                    t41Row["EI_T4102"] = "Parent Voucher Not Found In Exported Data";
                                }
                            }
                        }
                    }
                }
            }
        }

        #region HelperFunctions

        /// <summary>
        /// Builds length characters, each drawn independently from a 33-character alphabet of the
        /// letters A to W and the digits. Length 0 gives an empty string, and a negative length
        /// makes Enumerable.Repeat throw.
        /// </summary>
        public string GenerateRandomString(int length)
        {
            Random random = new Random();
            return new string(Enumerable.Repeat("ABCDEFGHIJKLMNOPQRSTUVW0123456789", length)
                                        .Select(s => s[random.Next(s.Length)]).ToArray());
        }

        /// <summary>
        /// Returns a code of exactly length characters: prefix followed by upper-case hex digits
        /// from a fresh GUID, retried until no existing row holds it in codeField. With prefix "AC"
        /// and length 8, six hex digits follow, e.g. "AC3F9B1E". The dashless GUID has 32 digits,
        /// so length minus the prefix length must lie between 0 and 32 or Substring throws.
        /// </summary>
        private string GenerateNewCode(string prefix, int length, string dbfName, string codeField, DataTable dtToCheckExists = null, bool isCheckInternally = false)
        {
            string newCode = "";
            bool valid = false;

            do
            {
                newCode = prefix + Guid.NewGuid().ToString().Replace("-", "").ToUpper().Substring(0, length - prefix.Length);

                if (isCheckInternally)
                {
                    // Internal mode searches only the passed table, which must not be null in this
                    // mode.
                    valid = dtToCheckExists.Select(string.Format(" {0} = '{1}' ", codeField, newCode)).Length == 0;
                }
                else
                {
                    DataTable dt = objGlobal.GetData(dbfName, string.Format("SELECT * FROM {0} WHERE {1} = '{2}' ", dbfName, codeField, newCode));

                    // Only an empty, non-null result counts as free; a null result from GetData
                    // keeps the loop running.
                    if (dt != null && dt.Rows.Count <= 0)
                    {
                        valid = true;
                    }
                }

            } while (!valid);

            return newCode;
        }

        #endregion

        /// <summary>
        /// Returns the company RKACCGID FIELD02 for the row whose FIELD03 equals guid, or an empty
        /// string when guid is empty or no row matches; unlike ProcessCodeCursor, FIELD03 is
        /// compared without ALLTRIM.
        /// </summary>
        private string Get_NewCode_RKACCGID(string guid)
        {
            string newCode = "";

            if (!string.IsNullOrEmpty(guid))
            {
                DataTable dtGUID = objGlobal.dbHandler_Company.GetDataTable(string.Format("SELECT * FROM RKACCGID WHERE FIELD03 = '{0}' ", guid));

                if (dtGUID.Rows.Count > 0)
                {
                    newCode = dtGUID.Rows[0]["FIELD02"].ConvertToString();
                }
            }

            return newCode;
        }

        /// <summary>
        /// Copies the image files named by newly added RKCMPIMG rows from the Image folder under
        /// ImportLocation to the Image folder under CompanyFilePath, overwriting existing copies.
        /// It only runs when RKCMPIMG is in listOfDbf_NewRecordAdded.
        /// </summary>
        private void Copy_ImageFiles_Of_Userfield()
        {
            if (!listOfDbf_NewRecordAdded.Contains(CONSTANT.UpperRKCMPIMGDBFName))
            {
                return;
            }

            // The stored RecordCount marks where the new rows start: with 40, rows from record 41
            // on are copied. A missing holder falls back to 0, which covers every row, and
            // SingleOrDefault throws if two holders carry this name.
            var recCount = listOfRecordCount.Where(i => i.DBFName == CONSTANT.UpperRKCMPIMGDBFName).SingleOrDefault();

            if (recCount == null)
            {
                recCount = new RecordCountHolder();
                recCount.RecordCount = 0;
            }

            DataTable dtUserMaster = objGlobal.dbHandler_Company.GetDataTable(string.Format("SELECT *, RECNO() AS RNO FROM RKCMPIMG WHERE recno() > {0}", recCount.RecordCount));

            foreach (DataRow row in dtUserMaster.Rows)
            {
                // Path.GetFileName drops any folder kept in FIELD08, so folder\sign.jpg is looked
                // up as sign.jpg in both Image folders; rows whose file is absent are skipped.
                string userSign = Path.GetFileName(row["FIELD08"].ConvertToString());

                if (!string.IsNullOrWhiteSpace(userSign) && File.Exists(Path.Combine(objParameters.ImportLocation, "Image", userSign)))
                {
                    File.Copy(Path.Combine(objParameters.ImportLocation, "Image", userSign), Path.Combine(objGlobal.CompanyFilePath, "Image", userSign), true);
                }
            }
        }
    }
}
