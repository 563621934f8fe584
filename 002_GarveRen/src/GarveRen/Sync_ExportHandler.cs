/*
 * Builds one export packet for a synchronization run: rows are gathered from year and company DBF
 * tables into an in-memory DataSet, stamped with GUIDs looked up in RKACCGID, and then written as
 * DBF files, followed by a SYNCEXPINFO key/value table. The constructor opens the export
 * environment through Sync_CommonHandler and seeds four empty default tables. Configure must run
 * before Process and Process_After, because both read the DBFInformation it stores. Process grows
 * the shared code lists on objCommonHandler (listChildCodeTable and listCodeTable). Process_After
 * turns those codes into rows, GUIDs and files. Most state passes between the steps through
 * dsDataToExport and those two shared lists.
 */
using IxmeDex.IMPEXP.Models;
using Newtonsoft.Json;
using RenteZo;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace GarveRen
{
    /// <summary>
    /// The fields accumulate across calls. Every Configure call appends to listOfProcessedDBF and
    /// rewrites codeList, and every Fill_ step adds tables or rows to dsDataToExport. One instance
    /// therefore holds the state of one export from Initialize through Process_After.
    /// </summary>
    internal class Sync_ExportHandler
    {
        #region Members & Constructor
        /// <summary>
        /// Created in Initialize with SynchronizationType.Export. Every Fill_ method and
        /// Process_ChildMain/Process_ChildOther call goes through this instance, and its
        /// listChildCodeTable and listCodeTable are the code lists the whole export is built from.
        /// </summary>
        public Sync_CommonHandler objCommonHandler;
        Parameters objParameters;
        GlobalDataHolder objGlobal;
        /// <summary>
        /// Set only by Configure and null until then. Process checks it for null only before the
        /// connected-voucher step and then reads Name unconditionally. FillDBFANDReplaceGUID reads
        /// CodeFieldName for the RKACCM45 GUID pass.
        /// </summary>
        DBFInformation dtDBFInfo;
        /// <summary>
        /// One DataTable per DBF, keyed by table name. Process_After writes each table that has
        /// rows to a DBF of the same name at the export location. Tables are added here by
        /// Initialize, CreateAndFillDBF and the Fill_ methods.
        /// </summary>
        DataSet dsDataToExport = new DataSet();
        /// <summary>
        /// Receives the entity name on each Configure call; Process_After joins the names with
        /// commas into the SYNCDBF row.
        /// </summary>
        List<string> listOfProcessedDBF = new List<string>();
        /// <summary>
        /// Key values of the main entity's rows, built by Configure from CodeFieldName.
        /// Fill_ConnectedVouchers may extend it before Process passes it to Process_ChildMain.
        /// </summary>
        List<string> codeList = new List<string>();
        /// <summary>
        /// Upper-cased table names allowed in a desktop synchronization. When
        /// IsDesktopSynchronization is set and IsConfigFile is not, CreateAndFillDBF and
        /// ReplaceGUID return early for any table missing from this list. ReplaceGUID exempts
        /// RKACCM45 from that check.
        /// </summary>
        List<string> listOfDBFToProcess_DeskSync = new List<string>();

        /// <summary>
        /// The environment is opened in the constructor through Initialize, so creating the object
        /// already touches the export location and the DBF handlers.
        /// </summary>
        public Sync_ExportHandler(Parameters objParameters, GlobalDataHolder objGlobal)
        {
            this.objParameters = objParameters;
            this.objGlobal = objGlobal;

            Initialize();
        }

        void Initialize()
        {
            // The handler has to exist and its environment has to be open before anything else
            // runs. Every later step reads or writes objCommonHandler's lists.
            objCommonHandler = new Sync_CommonHandler(SynchronizationType.Export, objGlobal);
            objCommonHandler.Open_Environment();

            #region Create and add default tables
            // "WHERE 1=0" returns the table's column layout with no rows. That gives an empty
            // table with the right schema, so Fill_M41, Fill_M45 and Fill_M45InCodeCursor can
            // ImportRow into it later.
            DataTable dtRKACCM41 = objGlobal.GetData(DBF.RKACCM41, "SELECT * FROM RKACCM41 WHERE 1=0");
            dtRKACCM41.TableName = DBF.RKACCM41.ToString();

            DataTable dtRKACCM45 = objGlobal.GetData(DBF.RKACCM45, "SELECT * FROM RKACCM45 WHERE 1=0");
            // EI_GUID is added here by hand because RKACCM45 is in FillDBFANDReplaceGUID's
            // exception list, so AddExtraColumns never runs for it there. The later
            // ReplaceGUID("RKACCM45", ...) call writes dr["EI_GUID"] and needs the column.
            dtRKACCM45.Columns.Add("EI_GUID", typeof(string));
            dtRKACCM45.TableName = DBF.RKACCM45.ToString();

            DataTable dtRKACCT95 = objGlobal.GetData(DBF.RKACCT95, "SELECT * FROM RKACCT95 WHERE 1=0");
            dtRKACCT95.TableName = DBF.RKACCT95.ToString();

            DataTable dtRKACCMXX = objGlobal.GetData(DBF.RKACCMXX, "SELECT * FROM RKACCMXX WHERE 1=0");
            dtRKACCMXX.TableName = DBF.RKACCMXX.ToString();

            // These four tables are always in the DataSet, even when empty. Process_After writes
            // only tables that have rows, and the ISM41M45 row tests which of three of them got
            // rows.
            dsDataToExport.Tables.Add(dtRKACCM41);
            dsDataToExport.Tables.Add(dtRKACCM45);
            dsDataToExport.Tables.Add(dtRKACCT95);
            dsDataToExport.Tables.Add(dtRKACCMXX);
            #endregion
        }

        #endregion
        /// <summary>
        /// Stores the entity description and derives codeList from its Data rows. For a desktop
        /// synchronization it also builds the list of tables that may be exported. It runs once per
        /// entity before Process. Repeated calls replace codeList and dtDBFInfo but keep adding to
        /// the two name lists.
        /// </summary>
        public void Configure(DBFInformation objDBFInfo)
        {
            dtDBFInfo = objDBFInfo;
            listOfProcessedDBF.Add(objDBFInfo.Name);

            #region Fill Codecursor table
            // A plain CodeFieldName reads one string column per row. With "+" the named columns
            // are concatenated. For example, "FIELD01+FIELD09" with FIELD01 "V001" and FIELD09 "2"
            // yields "V0012". A null column value adds nothing, because string + null is the other
            // string.
            if (!objDBFInfo.CodeFieldName.Contains("+"))
            {
                codeList = objDBFInfo.Data.AsEnumerable().Select(f => f.Field<string>(objDBFInfo.CodeFieldName)).ToList();
            }
            else
            {
                // Empty parts are removed and each part is trimmed before use. Only two or three
                // parts are handled; any other count leaves codeList as it was.
                string[] splittedItems = objDBFInfo.CodeFieldName.Split(new string[] { "+" }, StringSplitOptions.RemoveEmptyEntries);
                if (splittedItems.Length == 2)
                {
                    codeList = objDBFInfo.Data.AsEnumerable().Select(f => f.Field<string>(splittedItems[0].Trim()) + f.Field<string>(splittedItems[1].Trim())).ToList();
                }
                else if (splittedItems.Length == 3)
                {
                    codeList = objDBFInfo.Data.AsEnumerable().Select(f => f.Field<string>(splittedItems[0].Trim()) + f.Field<string>(splittedItems[1].Trim()) + f.Field<string>(splittedItems[2].Trim())).ToList();
                }

            }
            #endregion

            #region Generate DBFToProcess list in case of desktop file only
            // Only the SYS17 rows whose S17F01 and S17F02 both name this entity seed the list.
            // Each such row's S17F20 value then pulls in the S17F02 of every SYS17 row whose
            // S17F20 contains it as a substring.
            if (objGlobal.objGlobalSetupData.IsDesktopSynchronization)
            {
                List<RKSYS17> listOfS17;
                listOfS17 = objGlobal.listOfSYS17.Where(i => i.S17F01 == objDBFInfo.Name && i.S17F02 == objDBFInfo.Name).OrderBy(i => i.S17F02).ToList();

                if (listOfS17 != null)
                {
                    //adding dbfs to process of the voucher type wise
                    foreach (RKSYS17 item in listOfS17)
                    {
                        // The trim is written back into the shared objGlobal.listOfSYS17 entry, so
                        // later readers of that list see the trimmed value.
                        item.S17F20 = item.S17F20.Trim();
                        if (!string.IsNullOrEmpty(item.S17F20))
                        {
                            IEnumerable<RKSYS17> result = objGlobal.listOfSYS17.Where(i => i.S17F20.Contains(item.S17F20));
                            if (result.Any())
                            {
                                foreach (RKSYS17 subItem in result)
                                {
                                    // Names are upper-cased before the duplicate check, so the
                                    // list holds each table name once in upper case. The later
                                    // Contains checks in CreateAndFillDBF and ReplaceGUID are
                                    // exact, case-sensitive matches against these values.
                                    if (!listOfDBFToProcess_DeskSync.Contains(subItem.S17F02.ToUpper()))
                                    {
                                        listOfDBFToProcess_DeskSync.Add(subItem.S17F02.ToUpper());
                                    }
                                }
                            }
                        }
                    }

                    //adding default DBfS
                    listOfDBFToProcess_DeskSync.Add(DBF.RKACCT08.ToString());

                    //adding the Image file in case of common images
                    if (objGlobal.ds_XML_Files.Tables.Contains("RKACCM41") && objGlobal.ds_XML_Files.Tables["RKACCM41"].Rows.Count > 0)
                    {
                        string field31 = "";
                        // An RKACCT41 export also checks the two related tables in the IN list.
                        // For any other DBFName the filter is just that name; for "RKACCM01" it
                        // becomes "(FIELD04 = 'I' OR FIELD04 = 'F') AND  FIELD31 IN ('RKACCM01')".
                        if (objParameters.DBFName == "RKACCT41")
                        {
                            field31 = "'RKACCT41','RKACCT01','RKACCT02'";
                        }
                        else
                        {
                            field31 = string.Format("'{0}'", objParameters.DBFName);
                        }

                        string condition = string.Format("(FIELD04 = 'I' OR FIELD04 = 'F') AND  FIELD31 IN ({0})", field31);

                        DataRow[] selectedRows = null;
                        // DataTable.Select evaluates the filter expression in memory on the XML
                        // table; no database query is made here.
                        selectedRows = objGlobal.ds_XML_Files.Tables["RKACCM41"].Select(condition);
                        if (selectedRows.Length > 0)
                        {
                            listOfDBFToProcess_DeskSync.Add(DBF.RKCMPIMG.ToString());
                            listOfDBFToProcess_DeskSync.Add(DBF.RKYRIMG.ToString());
                        }
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Prepares the shared S17 mapping before Process and does nothing during a master opening.
        /// </summary>
        public void Process_Before()
        {
            if (objGlobal.objGlobalSetupData.IsMasterOpening)
            {
                return;
            }

            //In case of Common BMP's then only RKACCT01 and RKACCT02 are replacing tables which store BMP's so for img file path override 
            if (objCommonHandler.listOfS17 != null && objCommonHandler.listOfS17.Count > 0)
            {
                // RemoveAll edits the handler's own listOfS17 in place. The two RKACCM01 mappings
                // stay removed for every later call made through this handler in this run.
                objCommonHandler.listOfS17.RemoveAll(i => i.S17F01 == "RKACCM01" && i.S17F02 == DBF.RKACCT05.ToString());
                objCommonHandler.listOfS17.RemoveAll(i => i.S17F01 == "RKACCM01" && i.S17F02 == DBF.RKACCT09.ToString());
            }
        }

        /// <summary>
        /// Expands the set of codes to export in a fixed order. Each Fill_ step reads the code
        /// entries already in objCommonHandler.listChildCodeTable, adds new ones and usually hands
        /// a table to Process_ChildOther. RKACCT41 entries added by Fill_T58 are therefore visible
        /// to Fill_N03, Fill_T51 and Fill_M45InCodeCursor, which run after it.
        /// </summary>
        public void Process()
        {
            #region Table added to process extra
            //adding on concept of connected voucher
            if (dtDBFInfo != null && dtDBFInfo.Name.Equals("RKACCT41"))
            {
                // Must run before Process_ChildMain, because it appends connected voucher codes to
                // codeList, and codeList is the list handed over on the next call.
                Fill_ConnectedVouchers();
            }
            #endregion

            #region Child rows
            // The later Fill_ steps filter listChildCodeTable by table names such as RKACCT41,
            // RKACCM21, RKACCT11 and RKACCM24. What they find depends on what this call leaves in
            // that list.
            objCommonHandler.Process_ChildMain(dtDBFInfo.Name, codeList);
            #endregion

            #region Fill T11
            // Fill_T11 runs when any of the first three flags is set, or when a job-work direction
            // is enabled together with its matching second flag. For example, _JWOUT needs
            // _REQRMTJO.
            if (objGlobal.objGlobalSetupData._BATCHSTOC || objGlobal.objGlobalSetupData._LOCATIONW || objGlobal.objGlobalSetupData._SHACCREQ ||
                (((objGlobal.objGlobalSetupData._JWOUT && objGlobal.objGlobalSetupData._REQRMTJO) || (objGlobal.objGlobalSetupData._JOBWORKIN && objGlobal.objGlobalSetupData._REQRMTJI))))
            {
                objCommonHandler.Fill_T11();
            }
            #endregion

            #region Fill T06
            if (objGlobal.objGlobalSetupData._SRNOSTOCK)
            {
                Fill_T06();
            }
            #endregion

            #region Voucher linking purchase
            // Purchase voucher linking runs only for transaction exports outside a desktop
            // synchronization.
            if (objGlobal.objGlobalSetupData._GSTADVRCP && objParameters.SyncType == SyncType.Transaction && !objGlobal.objGlobalSetupData.IsDesktopSynchronization)
            {
                Fill_T58();
            }
            #endregion

            #region Packing
            if (objGlobal.objGlobalSetupData._GOLDRETL)
            {
                Fill_N03();
            }
            #endregion

            #region HEAP
            // The HEAP step needs both the _GINREQ flag and an EntryType of exactly "HEAP". The
            // textile step below depends only on _TEXTILE and does its own sub-voucher check.
            if (objGlobal.objGlobalSetupData._GINREQ && objParameters.EntryType == "HEAP")
            {
                Fill_T11_HEAP();
            }

            if (objGlobal.objGlobalSetupData._TEXTILE)
            {
                Fill_T11_TEXTILE();
            }
            #endregion

            #region Price Matrix
            if (objGlobal.objGlobalSetupData._PRTYRATE && objParameters.SyncType == SyncType.Master)
            {
                Fill_M24();
            }
            #endregion

            #region Serial Batch
            // Every transaction export adds serial/batch rows, regardless of setup flags.
            if (objParameters.SyncType == SyncType.Transaction)
            {
                Fill_T51();
            }
            #endregion

            #region T43 CodeCursor
            if (objParameters.EntryType == "CERTI")
            {
                Fill_T43_CodeCursor();
            }
            #endregion

            #region Petrol Pump
            if (objParameters.SyncType == SyncType.Transaction && objGlobal.objGlobalSetupData._PETROL)
            {
                Fill_PetrolPump();
            }
            #endregion

            #region Fill M45InCodeCursor and then after Process_Child

            // Fill_M45InCodeCursor registers RKACCM45 codes first. The "E" flag is then set on the
            // shared handler right before the call that processes the RKACCM45 entries.
            if (objParameters.SyncType == SyncType.Transaction)
            {
                Fill_M45InCodeCursor();
                //adding T type records if select transactions
                objCommonHandler.RKACCM45DBFFlag = "E";
                objCommonHandler.Process_ChildOther(DBF.RKACCM45.ToString());
            }

            #endregion
        }

        /// <summary>
        /// Maps the sync type to the single letter written into the SYNCTYPE row. Any value not
        /// listed gives an empty string.
        /// </summary>
        private string GetSyncTypeFlag(SyncType expType)
        {
            switch (expType)
            {
                case SyncType.Master:
                    return "M";
                case SyncType.Transaction:
                    return "T";
                case SyncType.AddressBook:
                    return "R";
                case SyncType.Process:
                    return "P";
                case SyncType.Configuration:
                    return "C";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Turns the collected codes into export files. It fills and GUID-stamps the tables, builds
        /// the RKACCGID code cursor, adds RKACCMXX, RKACCM00 and bill-to-bill data, writes each
        /// non-empty table as a DBF, and writes SYNCEXPINFO last. FillDBFANDReplaceGUID has to come
        /// first, because its Fill_ steps add entries to listChildCodeTable that the code cursor
        /// below reads.
        /// </summary>
        public void Process_After()
        {
            #region Replace GUID
            //Create and Fill DBF with ROW..
            FillDBFANDReplaceGUID();
            #endregion

            #region Fill CodeCursor
            // Codes are wrapped in single quotes for the IN query. RKACCM81 entries use CH_06
            // followed by CH_02 as their key, so an entry with CH_06 "A" and CH_02 "0001" becomes
            // "'A0001'". Distinct is applied to each of the two lists on its own.
            List<string> listOfCodeString = objCommonHandler.listChildCodeTable.Where(i => i.CH_01 != DBF.RKACCM81.ToString()).Select(i => "'" + i.CH_02 + "'").Distinct().ToList();
            List<string> temp = objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == DBF.RKACCM81.ToString()).Select(i => "'" + i.CH_06 + i.CH_02 + "'").Distinct().ToList();
            if (temp != null)
            {
                if (listOfCodeString == null)
                {
                    listOfCodeString = new List<string>();
                }

                listOfCodeString.AddRange(temp);
            }

            // Every exported RKACCT43 row also adds its FIELD01, quoted, so that certificate GUIDs
            // travel in the code cursor.
            if (dsDataToExport.Tables.Contains(DBF.RKACCT43.ToString()) && dsDataToExport.Tables[DBF.RKACCT43.ToString()].Rows.Count > 0)
            {
                foreach (DataRow dr in dsDataToExport.Tables[DBF.RKACCT43.ToString()].Rows)
                {
                    listOfCodeString.Add(string.Format("'{0}'", dr["FIELD01"].ConvertToString()));
                }
            }

            // Fetches the RKACCGID rows whose FIELD02 is in the quoted list. The chunked helper
            // receives the whole list and is responsible for splitting it.
            DataTable dtCodeCursor = objGlobal.dbHandler_Company.GetDataTableUsingChunk("RKACCGID", "FIELD02", listOfCodeString);
            dtCodeCursor.TableName = "RKACCGID";
            dsDataToExport.Tables.Add(dtCodeCursor);
            #endregion

            #region Fill RKACCMXX Table
            // SUBSTR(FIELD00,7) takes FIELD00 from its seventh character to the end, which is
            // compared with the entity code. When rows are found they replace the empty default
            // RKACCMXX table; otherwise the default stays and is not written.
            DataTable dtRKACCMXX = objGlobal.dbHandler_Year.GetDataTable(string.Format("SELECT * FROM RKACCMXX WHERE SUBSTR(FIELD00,7) = '{0}'", objParameters.Code_of_Exported_Entity));
            if (dtRKACCMXX != null && dtRKACCMXX.Rows.Count > 0)
            {
                dtRKACCMXX.TableName = DBF.RKACCMXX.ToString();
                dsDataToExport.Tables.Remove(DBF.RKACCMXX.ToString());
                dsDataToExport.Tables.Add(dtRKACCMXX);
            }
            #endregion

            // The company's RKACCM00.DBF is copied into every packet, overwriting any copy already
            // at the export location.
            File.Copy(Path.Combine(objGlobal.CompanyFilePath, DBF.RKACCM00 + ".DBF"), Path.Combine(objParameters.ExportLocation, DBF.RKACCM00 + ".DBF"), true);

            #region Bill To Bill
            // For each exported RKACCT05 row, the key is FIELD01 + FIELD02. The year rows with
            // FIELD07 equal to that key and FIELD15 'A' are found, and then every 'A' row sharing
            // their FIELD01. Each of those becomes one B2BExtraInformation entry with GUIDs from
            // RKACCGID under YRT41 and YRT05.
            if (objGlobal.objGlobalSetupData._BILLTOBIL && dsDataToExport.Tables.Contains(DBF.RKACCT05.ToString()))
            {
                List<B2BExtraInformation> lstB2BInformation = new List<B2BExtraInformation>();

                foreach (DataRow dr in dsDataToExport.Tables[DBF.RKACCT05.ToString()].Rows)
                {
                    string toRefField = Convert.ToString(dr["FIELD01"]) + Convert.ToString(dr["FIELD02"]);
                    foreach (DataRow fromDr in objGlobal.dbHandler_Year.GetDataTable(string.Format("SELECT * FROM RKACCT05 WHERE FIELD07 = '{0}' AND FIELD15 = 'A'", toRefField)).Rows)
                    {
                        string dm = Convert.ToString(fromDr["FIELD01"]);
                        foreach (DataRow row in objGlobal.dbHandler_Year.GetDataTable(string.Format("SELECT * FROM RKACCT05 WHERE FIELD01 = '{0}' AND FIELD15 = 'A' ", dm)).Rows)
                        {
                            B2BExtraInformation extraInfo = new B2BExtraInformation();
                            extraInfo.code = Convert.ToString(row["FIELD01"]);
                            extraInfo.entryNo = Convert.ToString(row["FIELD02"]);
                            extraInfo.referenceCode = Convert.ToString(row["FIELD03"]);
                            extraInfo.referenceType = Convert.ToString(row["FIELD04"]);
                            extraInfo.guid_Code = objGlobal.dbHandler_Company.GetFieldValue("SELECT FIELD03 FROM RKACCGID WHERE ALLTRIM(FIELD01)='YRT41' AND ALLTRIM(FIELD02)='" + extraInfo.code + "'").ConvertToString();
                            extraInfo.guid_referenceCode = objGlobal.dbHandler_Company.GetFieldValue("SELECT FIELD03 FROM RKACCGID WHERE ALLTRIM(FIELD01)='YRT05' AND ALLTRIM(FIELD02)='" + extraInfo.referenceCode + "'").ConvertToString();
                            lstB2BInformation.Add(extraInfo);
                        }
                    }

                    // Only the exported copy of the row changes; the year table is not updated.
                    // This applies to new-record actions (Action.A) on rows whose FIELD04 is "N".
                    if (objParameters.Action == Action.A && Convert.ToString(dr["FIELD04"]) == "N")
                    {
                        dr["FIELD11"] = 0;
                        //setting target value in case new voucher
                    }
                }

                // An empty list still serializes, to "[]". So ExtraInformation is non-empty, and a
                // B2BINFO row is written, whenever this branch runs.
                objParameters.ExtraInformation = JsonConvert.SerializeObject(lstB2BInformation);
            }
            #endregion

            #region CodeTable CodeCursor
            // Collects the names of tables actually written below; they end up comma-joined in the
            // FILESADD row.
            List<string> listOfFilledTables = new List<string>();
            {
                // The handler's code cursor table is added under the CODECURSOR name, so it is
                // written like any other table if it has rows.
                DataTable dtCodeCursorTable = objCommonHandler.GetCodeCursorTable();
                dtCodeCursorTable.TableName = DBF.CODECURSOR.ToString();
                dsDataToExport.Tables.Add(dtCodeCursorTable);
            }
            #endregion

            // For each table with rows, the empty target DBF is created first. The order of checks
            // is: year-level list, company-level list, XML list, a matching DBF file in the year
            // folder, then one in the company folder. A table that matches none of these gets no
            // CreateDBF call here.
            foreach (DataTable item in dsDataToExport.Tables)
            {
                if (item.Rows.Count > 0)
                {
                    if (objGlobal.listOfYearLevelDBF.Contains(item.TableName))
                    {
                        objGlobal.dbHandler_Year.CreateDBF(item.TableName, objParameters.ExportLocation);
                    }
                    else if (objGlobal.listOfCompanyLevelDBF.Contains(item.TableName))
                    {
                        objGlobal.dbHandler_Company.CreateDBF(item.TableName, objParameters.ExportLocation);
                    }
                    else if (GlobalDataHolder.listOfXMLDBF.Contains(item.TableName))
                    {
                        CreateEmptyXMLDBF(item.TableName);
                    }
                    else if (File.Exists(Path.Combine(objGlobal.YearFilePath, item.TableName + ".DBF")))
                    {
                        objGlobal.dbHandler_Year.CreateDBF(item.TableName, objParameters.ExportLocation);
                    }
                    else if (File.Exists(Path.Combine(objGlobal.CompanyFilePath, item.TableName + ".DBF")))
                    {
                        objGlobal.dbHandler_Company.CreateDBF(item.TableName, objParameters.ExportLocation);
                    }
                }
            }

            #region Child of extra columns

            // DataSet.Copy duplicates structure and rows, so the write loop works on a fixed
            // snapshot of every table as it stands after all the filling above.
            DataSet dsToExport = dsDataToExport.Copy();

            objGlobal.dbHandler_Export.CreateCodeCusrosrDBF();
            objGlobal.dbHandler_Export.CreatePacketInfoDBF();

            foreach (DataTable dt in dsToExport.Tables)
            {
                if (dt.Rows.Count != 0)
                {
                    // EI_GUID is added to the export DBF as CHAR(32) for every table in
                    // listOfDBF_GUID. For those tables the in-memory column comes from
                    // AddExtraColumns or, for RKACCM45, from Initialize.
                    if (objGlobal.listOfDBF_GUID != null && objGlobal.listOfDBF_GUID.Contains(dt.TableName))
                    {
                        objGlobal.dbHandler_Export.AddColumn(dt.TableName, "EI_GUID CHAR(32)");
                    }

                    List<DbfColumn> dbfColumns;
                    // Configured extra columns map to DBF types as follows: Character becomes
                    // C(length), Memo becomes M(length), Logical becomes L(1). Any other data type
                    // adds no column.
                    if (objGlobal.listOfColumnsToAdd.TryGetValue(dt.TableName, out dbfColumns))
                    {
                        foreach (DbfColumn dbfCol in dbfColumns)
                        {
                            if (dbfCol.DataType == DBFDataType.Character)
                            {
                                objGlobal.dbHandler_Export.AddColumn(dt.TableName, string.Format("{0} C({1})", dbfCol.ColumnName, dbfCol.Length));
                            }
                            else if (dbfCol.DataType == DBFDataType.Memo)
                            {
                                objGlobal.dbHandler_Export.AddColumn(dt.TableName, string.Format("{0} M({1})", dbfCol.ColumnName, dbfCol.Length));
                            }
                            else if (dbfCol.DataType == DBFDataType.Logical)
                            {
                                objGlobal.dbHandler_Export.AddColumn(dt.TableName, string.Format("{0} L(1)", dbfCol.ColumnName));
                            }
                        }
                    }

                    // FillDBF comes after every column addition, so each DBF already has all the
                    // columns the in-memory table carries.
                    objGlobal.dbHandler_Export.FillDBF(dt, dt.TableName);

                    listOfFilledTables.Add(dt.TableName);

                    // For RKCMPIMG, every image file named in FIELD08 is copied from the company
                    // Image folder into an Image folder at the export location. Blank names and
                    // files that do not exist are skipped without error.
                    if (dt.TableName == DBF.RKCMPIMG.ToString())
                    {
                        if (!Directory.Exists(Path.Combine(objParameters.ExportLocation, "Image")))
                        {
                            Directory.CreateDirectory(Path.Combine(objParameters.ExportLocation, "Image"));
                        }

                        foreach (DataRow imageRow in dt.Rows)
                        {
                            string imageFileName = imageRow["FIELD08"].ConvertToString();
                            if (!string.IsNullOrWhiteSpace(imageFileName) && File.Exists(Path.Combine(objGlobal.CompanyFilePath, "Image", imageFileName)))
                            {
                                File.Copy(Path.Combine(objGlobal.CompanyFilePath, "Image", imageFileName), Path.Combine(objParameters.ExportLocation, "Image", imageFileName), true);
                            }
                        }
                    }
                }
            }
            #endregion

            // SYNCEXPINFO is a key/value table: FIELD01 holds the key and FIELD02 the value. It is
            // written last and is not itself listed in FILESADD.
            DataTable dtSyncExpInfo = new DataTable();
            dtSyncExpInfo.TableName = DBF.SYNCEXPINFO.ToString();
            dtSyncExpInfo.Columns.Add(new DataColumn("FIELD01", typeof(string)));
            dtSyncExpInfo.Columns.Add(new DataColumn("FIELD02", typeof(string)));
            dtSyncExpInfo.Rows.Add(new object[] { "SYNCDBF", string.Join(",", listOfProcessedDBF) });
            dtSyncExpInfo.Rows.Add(new object[] { "YEARNO", objGlobal.objGlobalSetupData.YearNo });
            dtSyncExpInfo.Rows.Add(new object[] { "SYNCTYPE", GetSyncTypeFlag(objParameters.SyncType) });
            dtSyncExpInfo.Rows.Add(new object[] { "SYNCVER", objGlobal.SynchronizationVersion });
            // Lists which of three default tables received rows, with the trailing comma trimmed.
            // If only RKACCM41 and RKACCT95 have rows, the value is "RKACCM41,RKACCT95". If none
            // do, it is an empty string.
            string dbfList1 = "";
            if (dsDataToExport.Tables.Contains("RKACCM41") && dsDataToExport.Tables["RKACCM41"].Rows.Count > 0) { dbfList1 = "RKACCM41" + ","; }
            if (dsDataToExport.Tables.Contains("RKACCM45") && dsDataToExport.Tables["RKACCM45"].Rows.Count > 0) { dbfList1 = dbfList1 + "RKACCM45" + ","; }
            if (dsDataToExport.Tables.Contains("RKACCT95") && dsDataToExport.Tables["RKACCT95"].Rows.Count > 0) { dbfList1 = dbfList1 + "RKACCT95" + ","; }
            dtSyncExpInfo.Rows.Add(new object[] { "ISM41M45", dbfList1.Trim(',') });

            if (objGlobal.objGlobalSetupData.IsMasterOpening)
            {
                dtSyncExpInfo.Rows.Add(new object[] { "MASTOPEN", "Y" });
            }

            if (objGlobal.objGlobalSetupData.IsDesktopSynchronization)
            {
                dtSyncExpInfo.Rows.Add(new object[] { "SYNCACT", objParameters.Action.ToString() });
                dtSyncExpInfo.Rows.Add(new object[] { "ENTTYPE", objParameters.EntryType.ToString() });

                // For edit and delete, when RKACCGID holds more than one row for the entity code,
                // the GUID becomes their comma-joined FIELD03 values. With one row or none, the
                // GUID passed in by the caller is kept.
                if (objParameters.Action == Action.E || objParameters.Action == Action.D)
                {
                    DataTable dt = objGlobal.GetData("RKACCGID", string.Format("SELECT FIELD03 FROM RKACCGID WHERE FIELD02 = '{0}'", objParameters.Code_of_Exported_Entity));
                    if (dt != null)
                    {
                        if (dt.Rows.Count > 1)
                        {
                            objParameters.Guid_of_Exported_Entity = string.Join(",", dt.AsEnumerable().Select(i => i.Field<string>("FIELD03")).AsEnumerable());
                        }
                    }
                }

                dtSyncExpInfo.Rows.Add(new object[] { "SYNCGUID", objParameters.Guid_of_Exported_Entity });
                dtSyncExpInfo.Rows.Add(new object[] { "SYNCCODE", objParameters.Code_of_Exported_Entity });
                dtSyncExpInfo.Rows.Add(new object[] { "SUBVOUTYPE", objParameters.SubVoucherType });
                // The child-voucher GUID row is written only when the entity GUID is non-empty.
                if (!string.IsNullOrEmpty(objParameters.Guid_of_Exported_Entity))
                {
                    dtSyncExpInfo.Rows.Add(new object[] { "SY_CGUID", objParameters.Guid_of_ChildVoucher });
                }
            }

            dtSyncExpInfo.Rows.Add(new object[] { "FILESADD", string.Join(",", listOfFilledTables) });
            // Both year bounds use the dd/MM/yyyy format and are joined by the literal "~C~".
            dtSyncExpInfo.Rows.Add(new object[] { "SYNCYRNG", objGlobal.objGlobalSetupData.StartDate.ToString("dd/MM/yyyy") + "~C~" + objGlobal.objGlobalSetupData.EndDate.ToString("dd/MM/yyyy") });
            dtSyncExpInfo.Rows.Add(new object[] { "SYCMPNM", objGlobal.objGlobalSetupData.CompanyName });
            dtSyncExpInfo.Rows.Add(new object[] { "SYCMPGID", objGlobal.objGlobalSetupData.CompanyGUID });

            // Transaction exports list the FIELD12 values of every exported RKACCT41 row. Master
            // exports list FIELD02 of RKACCM01 or RKACCM21, chosen by DBFName.
            if (objParameters.SyncType == SyncType.Transaction && dsDataToExport.Tables.Contains(DBF.RKACCT41.ToString()))
            {
                string voucherNoList = string.Join(",", dsDataToExport.Tables[DBF.RKACCT41.ToString()].AsEnumerable().Select(i => i.Field<string>("FIELD12")).AsEnumerable());
                dtSyncExpInfo.Rows.Add(new object[] { "USERVOUCHERNO", voucherNoList });
            }
            else if (objParameters.SyncType == SyncType.Master)
            {
                if (dsDataToExport.Tables.Contains(DBF.RKACCM01.ToString()) || dsDataToExport.Tables.Contains(DBF.RKACCM21.ToString()))
                {
                    if (objParameters.DBFName == DBF.RKACCM01.ToString())
                    {
                        string list = string.Join(",", dsDataToExport.Tables["RKACCM01"].AsEnumerable().Select(i => i.Field<string>("FIELD02")).AsEnumerable());
                        dtSyncExpInfo.Rows.Add(new object[] { "ACCOUNTNAME", list });
                    }
                    else if (objParameters.DBFName == DBF.RKACCM21.ToString())
                    {
                        string list = string.Join(",", dsDataToExport.Tables["RKACCM21"].AsEnumerable().Select(i => i.Field<string>("FIELD02")).AsEnumerable());
                        dtSyncExpInfo.Rows.Add(new object[] { "PRODUCTNAME", list });
                    }
                }
            }

            if (!string.IsNullOrEmpty(objParameters.ExtraPacketInfo))
            {
                dtSyncExpInfo.Rows.Add(new object[] { "SYNCPKT", objParameters.ExtraPacketInfo });
            }

            if (!string.IsNullOrEmpty(objParameters.ExtraInformation))
            {
                dtSyncExpInfo.Rows.Add(new object[] { "B2BINFO", objParameters.ExtraInformation });
            }

            objGlobal.dbHandler_Export.FillDBF(dtSyncExpInfo, dtSyncExpInfo.TableName);
        }

        /// <summary>
        /// Creates an empty DBF at the export location for a table from the XML list. RKACCM45
        /// takes the structure of the year's RKYRM45, and RKACCM81 the structure of the company's
        /// RKCMPM81; each is then renamed, along with its FPT memo file if there is one. File.Move
        /// does not overwrite, so the target names must not already exist there.
        /// </summary>
        public void CreateEmptyXMLDBF(string dbfName)
        {
            if (dbfName == DBF.RKACCM45.ToString())
            {
                objGlobal.dbHandler_Year.CreateDBF("RKYRM45", objParameters.ExportLocation);

                File.Move(Path.Combine(objParameters.ExportLocation, "RKYRM45.DBF"), Path.Combine(objParameters.ExportLocation, "RKACCM45.DBF"));

                if (File.Exists(Path.Combine(objParameters.ExportLocation, "RKYRM45.FPT")))
                {
                    File.Move(Path.Combine(objParameters.ExportLocation, "RKYRM45.FPT"), Path.Combine(objParameters.ExportLocation, "RKACCM45.FPT"));
                    return;
                }
            }
            else if (dbfName == DBF.RKACCM81.ToString())
            {
                objGlobal.dbHandler_Company.CreateDBF("RKCMPM81", objParameters.ExportLocation);

                File.Move(Path.Combine(objParameters.ExportLocation, "RKCMPM81.DBF"), Path.Combine(objParameters.ExportLocation, "RKACCM81.DBF"));

                if (File.Exists(Path.Combine(objParameters.ExportLocation, "RKCMPM81.FPT")))
                {
                    File.Move(Path.Combine(objParameters.ExportLocation, "RKCMPM81.FPT"), Path.Combine(objParameters.ExportLocation, "RKACCM81.FPT"));
                    return;
                }
            }
            else
            {
                // Any other name must be a member of XMLDBFName, or Enum.Parse throws. An empty
                // structure query means no file is created.
                string dbfStructure = XMLHandler.GetCreateDBFStructureQuery((XMLDBFName)Enum.Parse(typeof(XMLDBFName), dbfName), objGlobal);
                if (!string.IsNullOrEmpty(dbfStructure))
                    objGlobal.dbHandler_Export.ExecQuery(dbfStructure);
            }
        }

        /// <summary>
        /// Returns the code cursor table that objCommonHandler builds from its current code lists.
        /// </summary>
        public DataTable GetCodeCursor()
        {
            return objCommonHandler.GetCodeCursorTable();
        }

        #region Replace GUID

        /// <summary>
        /// Loads rows for every table the common handler processed and stamps their EI_GUID, except
        /// for the listed tables. RKACCM41 and RKACCM45 from that list are filled further down by
        /// Fill_M41 and Fill_M45. It then runs the append-cursor rules and the type-specific
        /// linking steps. ReplaceChildGUID runs last, so it sees every table added before it.
        /// </summary>
        private void FillDBFANDReplaceGUID()
        {
            List<string> listOfExceptions = new List<string>()
            {
                DBF.RKACCM41.ToString(), DBF.RKACCM45.ToString(), DBF.RKACCM22.ToString(), DBF.RKACCT11.ToString(), DBF.RKACCT05.ToString(),
                DBF.RKACCM42.ToString(), DBF.RKACCM46.ToString(), DBF.RKACCS53.ToString(), DBF.RKACCM52.ToString(), DBF.RKACCM98.ToString(),
                DBF.RKACCE03.ToString(), DBF.RKACCE05.ToString(), DBF.RKACCE06.ToString(), DBF.RKACCE07.ToString(), DBF.RKACCT09.ToString(), DBF.RKACCTDS.ToString()
            };

            foreach (string dbfName in objCommonHandler.listOfProcessedDBFToExport)
            {
                if (!listOfExceptions.Contains(dbfName))
                {
                    string toGuidColmunName = string.Empty, toDbfName = string.Empty, customCondition = string.Empty;
                    // SingleOrDefault throws if a table name appears more than once, so each name
                    // may have at most one row in listOfDSYNC02 and at most one in listOfSYS14.
                    // With no row in either, empty strings are passed on.
                    SOLMEZA02 item = objGlobal.listOfDSYNC02.Where(i => i.SY2F03 == dbfName).SingleOrDefault();
                    if (item != null)
                    {
                        toGuidColmunName = item.SY2F13;
                        toDbfName = item.SY2F04;
                        customCondition = item.SY2F16;
                    }
                    else
                    {
                        RKSYS14 sys14 = objGlobal.listOfSYS14.Where(i => i.FIELD01 == dbfName).SingleOrDefault();
                        if (sys14 != null)
                        {
                            toGuidColmunName = sys14.FIELD02;
                            toDbfName = sys14.FIELD07;
                        }
                    }

                    // Both calls use toDbfName as the column holding the code, and ReplaceGUID
                    // uses toGuidColmunName as the RKACCGID short name. customCondition becomes
                    // CreateAndFillDBF's parent table; when empty, the table is its own parent.
                    CreateAndFillDBF(dbfName, toDbfName, customCondition);

                    // GUIDs are replaced only after CreateAndFillDBF, because that call adds the
                    // table and its EI_GUID column.
                    if (objGlobal.listOfDBF_GUID != null && objGlobal.listOfDBF_GUID.Contains(dbfName))
                    {
                        ReplaceGUID(dbfName, toGuidColmunName, toDbfName);
                    }
                }
            }

            if (AppendCusrorHandler.listOfAppendCursor != null)
            {
                // An append cursor runs when it has no condition, or when EvaluateCondition
                // accepts it for this sync type. "A" loads rows; "G" stamps GUIDs.
                // ParentDbf_or_DbfShort_Name acts as the parent table in the first case and as the
                // RKACCGID short name in the second.
                foreach (AppendCursorData item in AppendCusrorHandler.listOfAppendCursor)
                {
                    if (string.IsNullOrEmpty(item.Condition) || AppendCusrorHandler.EvaluateCondition(item.Id, objParameters.SyncType, objGlobal))
                    {
                        if (item.Flag_Append_ReplaceGUID == "A")
                        {
                            CreateAndFillDBF(item.DBFName, item.UniqueFieldName, item.ParentDbf_or_DbfShort_Name);
                        }
                        else if (item.Flag_Append_ReplaceGUID == "G")
                        {
                            ReplaceGUID(item.DBFName, item.ParentDbf_or_DbfShort_Name, item.UniqueFieldName);
                        }
                    }
                }
            }

            if (objParameters.SyncType == SyncType.Transaction)
            {
                #region Voucher linking
                if (objGlobal.objGlobalSetupData._BILLTOBIL)
                {
                    Fill_GUIDT05();
                }
                #endregion

                #region Voucher linking purchase
                if (objGlobal.objGlobalSetupData._GSTADVRCP)
                {
                    Fill_GUIDT58();
                }
                #endregion

                #region Job work out / Job work in
                if (objGlobal.objGlobalSetupData._JWOUT || objGlobal.objGlobalSetupData._JOBWORKIN)
                {
                    if (objCommonHandler.listOfProcessedDBFToExport.Contains(DBF.RKACCT45.ToString()))
                    {
                        Fill_GUIDT45();
                    }
                }
                #endregion

                #region Connected Voucher Infromation
                // Connected voucher rows and their GUIDs are handled for every transaction export,
                // whatever the setup flags.
                Fill_Process_ConnectedVoucher();
                #endregion

                #region Shortage Voucher
                if (objGlobal.objGlobalSetupData._SHACCREQ)
                {
                    Fill_RKACCT04();
                }
                #endregion

                #region TDS / TCS 
                if (objGlobal.objGlobalSetupData._TDS || objGlobal.objGlobalSetupData._TCS || objGlobal.objGlobalSetupData._TCS206C1H)
                {
                    if (objCommonHandler.listOfProcessedDBFToExport.Contains(DBF.RKACCTDS.ToString()))
                    {
                        Fill_RKACCTDS();
                    }

                    // An empty code makes Fill_RKACCT43 load every certificate row of the year.
                    // The GUID pass then keys them on FIELD01 under the YRT43 short name.
                    Fill_RKACCT43(string.Empty);
                    ReplaceGUID("RKACCT43", "YRT43", "FIELD01");
                }
                #endregion
            }

            if (objParameters.SyncType == SyncType.Master)
            {
                #region TDS / TCS 
                if (objGlobal.objGlobalSetupData._TDS || objGlobal.objGlobalSetupData._TCS || objGlobal.objGlobalSetupData._TCS206C1H)
                {
                    if (objParameters.EntryType == "CHALLAN" || objParameters.EntryType == "CERTI")
                    {
                        // For master exports only challan and certificate entries bring RKACCT43
                        // rows, and the argument only selects the single-code branch of
                        // Fill_RKACCT43.
                        Fill_RKACCT43(objParameters.Code_of_Exported_Entity);
                        ReplaceGUID("RKACCT43", "YRT43", "FIELD01");
                    }
                }
                #endregion

                #region Lot Management
                if (objGlobal.objGlobalSetupData._LMYARD && objParameters.EntryType == "PROD")
                {
                    Fill_RKACCM46();
                }
                #endregion
            }

            #region Fill User Help tables
            Fill_M41();
            #endregion

            #region Fill User opened in external application tables
            Fill_M45();
            // The main entity's code column is used as the RKACCM45 key. ReplaceGUID's desktop
            // filter exempts RKACCM45, so this pass always runs.
            ReplaceGUID("RKACCM45", "YRM45", dtDBFInfo.CodeFieldName);
            #endregion

            #region Country GST State Code
            if (dsDataToExport.Tables.Contains(DBF.RKACCT06.ToString()))
            {
                Fill_GUIDT06();
            }
            #endregion

            ReplaceChildGUID();
        }

        /// <summary>
        /// Queries a table for the codes registered in listChildCodeTable under parentDBFName and
        /// merges the rows into dsDataToExport. codeFieldName names the column to match.
        /// </summary>
        private void CreateAndFillDBF(string dbfName, string codeFieldName, string parentDBFName)
        {
            if (objGlobal.objGlobalSetupData.IsDesktopSynchronization && !objGlobal.objGlobalSetupData.IsConfigFile && !listOfDBFToProcess_DeskSync.Contains(dbfName))
            {
                return;
            }

            List<string> listForemptyTables = new List<string>();
            // Tables in this list are never queried here. They only get their extra columns if
            // some other step has already put them in the DataSet.
            listForemptyTables.Add(DBF.RKACCM81.ToString());
            listForemptyTables.Add(DBF.RKACCEML.ToString());
            listForemptyTables.Add(DBF.RKACCSMS.ToString());
            listForemptyTables.Add(DBF.RKACCF02.ToString());
            listForemptyTables.Add(DBF.RKACCM41.ToString());
            listForemptyTables.Add(DBF.RKACCM42.ToString());
            listForemptyTables.Add(DBF.RKACCM45.ToString());

            listForemptyTables.Add(DBF.RKACCM52.ToString());
            listForemptyTables.Add(DBF.RKACCS53.ToString());
            listForemptyTables.Add(DBF.RKACCS62.ToString());
            listForemptyTables.Add(DBF.RKACCS63.ToString());
            listForemptyTables.Add(DBF.RKACCS64.ToString());

            DataTable dtResult = new DataTable();

            // A blank parent name means the table's own name is used to select code entries.
            parentDBFName = string.IsNullOrWhiteSpace(parentDBFName) ? dbfName : parentDBFName;

            //To remove the duplicate code check the record count for user help files
            if (!listForemptyTables.Contains(dbfName))
            {
                List<string> listOfCode = new List<string>();

                // Each matching code is quoted for an IN list. Codes with CH_02 "A" and "B" give
                // "'A'" and "'B'".
                foreach (CodeTable item in objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == parentDBFName))
                {
                    listOfCode.Add("'" + item.CH_02 + "'");
                }

                if (listOfCode.Count > 0)
                {
                    // Over 100 codes are fetched in chunks by GetDataUsingChunk. Up to 100 go into
                    // one query: three codes become "SELECT * FROM name WHERE col IN ('A','B','C')
                    // ".
                    if (listOfCode.Count > 100)
                    {
                        dtResult = objGlobal.GetDataUsingChunk(dbfName, codeFieldName, listOfCode);
                        dtResult.TableName = dbfName;
                    }
                    else
                    {
                        string listOfCodesJoined = string.Join(",", listOfCode);

                        dtResult = objGlobal.GetData(dbfName, string.Format("SELECT * FROM {0} WHERE {1} IN ({2}) ", dbfName, codeFieldName, listOfCodesJoined));
                        dtResult.TableName = dbfName;
                    }

                    // A new table is added as is. For an existing table the rows are imported one
                    // by one, so earlier rows are kept and nothing is de-duplicated.
                    if (!dsDataToExport.Tables.Contains(dbfName))
                    {
                        dsDataToExport.Tables.Add(dtResult);
                    }
                    else if (dtResult != null && dtResult.Rows.Count > 0)
                    {
                        foreach (DataRow dr in dtResult.Rows)
                        {
                            dsDataToExport.Tables[dbfName].ImportRow(dr);
                        }
                    }

                    // For RKACCM11 the number of codes must equal the number of rows returned by
                    // this one fetch. Any difference, in either direction, logs the message and
                    // stops the export with DesktopSynchronizationException.
                    if (dbfName == DBF.RKACCM11.ToString() && listOfCode.Count != dtResult.Rows.Count)
                    {
                        objGlobal.WriteLog(LogType.Info, "Code referenced in RKACCM01 but not added in Master file RKACCM11.", null);
                        throw new DesktopSynchronizationException("", false, true);
                    }
                }
            }

            // Runs even when no codes matched, but only changes a table that is already in the
            // DataSet.
            AddExtraColumns(dbfName);
        }

        /// <summary>
        /// Adds EI_GUID for tables in listOfDBF_GUID, plus the configured extra columns: string for
        /// Character and Memo, bool for Logical. DataColumnCollection.Add throws on a duplicate
        /// name, so this may run only once per table.
        /// </summary>
        private void AddExtraColumns(string dbfName)
        {
            #region Extra Columns
            if (dsDataToExport != null && dsDataToExport.Tables.Contains(dbfName))
            {
                if (objGlobal.listOfDBF_GUID != null && objGlobal.listOfDBF_GUID.Contains(dbfName))
                {
                    dsDataToExport.Tables[dbfName].Columns.Add("EI_GUID", typeof(string));
                }

                List<DbfColumn> dbfColumns;
                if (objGlobal.listOfColumnsToAdd.TryGetValue(dbfName, out dbfColumns))
                {
                    foreach (DbfColumn dbfCol in dbfColumns)
                    {
                        if (dbfCol.DataType == DBFDataType.Character || dbfCol.DataType == DBFDataType.Memo)
                        {
                            dsDataToExport.Tables[dbfName].Columns.Add(dbfCol.ColumnName, typeof(string));
                        }
                        else if (dbfCol.DataType == DBFDataType.Logical)
                        {
                            dsDataToExport.Tables[dbfName].Columns.Add(dbfCol.ColumnName, typeof(bool));
                        }
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Writes a GUID into EI_GUID for each row with a non-blank code. It looks for FIELD03 in
        /// RKACCGID where FIELD01 is the short name and FIELD02 is the code, and calls SetGUID to
        /// create one when nothing is found. The table must already have an EI_GUID column.
        /// </summary>
        private void ReplaceGUID(string dbfName, string dbfShortName, string codeFieldName)
        {
            if (objGlobal.objGlobalSetupData.IsDesktopSynchronization && !objGlobal.objGlobalSetupData.IsConfigFile && !listOfDBFToProcess_DeskSync.Contains(dbfName) && dbfName != DBF.RKACCM45.ToString())
            {
                return;
            }

            // The string indexer of DataTableCollection returns null for a missing table, so a
            // table that was never added is skipped.
            DataTable dtResult = dsDataToExport.Tables[dbfName];
            string yearGUID = "";
            if (dtResult != null)
            {
                foreach (DataRow dr in dtResult.Rows)
                {
                    if (dbfName == "RKACCM02")
                    {
                        // For RKACCM02 the short name is chosen per row: FIELD90 "R" gives YRM02,
                        // and anything else gives YRM01.
                        dbfShortName = Convert.ToString(dr["FIELD90"]) == "R" ? "YRM02" : "YRM01";
                    }
                    string code = "";
                    // Composite code columns are concatenated in order. "FIELD01+FIELD09" with
                    // "V001" and "2" gives "V0012", the same form Configure builds for codeList.
                    if (codeFieldName.Contains("+"))
                    {
                        string[] split = codeFieldName.Split('+');
                        foreach (string item in split)
                        {
                            code += Convert.ToString(dr[item.Trim()]);
                        }
                    }
                    else
                    {
                        code = Convert.ToString(dr[codeFieldName]);
                    }

                    if (!string.IsNullOrWhiteSpace(code))
                    {
                        // For the YRM81 short name the key is rebuilt as FIELD06 followed by
                        // FIELD01, but only after the configured column has produced a non-blank
                        // code.
                        if (dbfShortName == "YRM81")
                        {
                            code = Convert.ToString(dr["FIELD06"]) + Convert.ToString(dr["FIELD01"]);
                        }


                        bool found = false;
                        yearGUID = objGlobal.dbHandler_Company.GetFieldValue("SELECT FIELD03 FROM RKACCGID WHERE ALLTRIM(FIELD01)='" + dbfShortName + "' AND ALLTRIM(FIELD02)='" + code + "'").ConvertToString();

                        if (!string.IsNullOrEmpty(yearGUID))
                        {
                            found = true;
                        }

                        if (!found)
                        {
                            //when not found generate
                            yearGUID = objGlobal.SetGUID(dbfShortName, code);
                        }

                        dr["EI_GUID"] = yearGUID;
                    }
                }
            }
        }

        /// <summary>
        /// For exported RKACCT05 rows with FIELD04 "N", it finds the year's 'A' rows with the same
        /// trimmed FIELD03. Each match with a YRT41 GUID for its FIELD01 appends "GUID,FIELD10#@#".
        /// Two matches give "g1,x#@#g2,y#@#", trailing separator included. The row must already
        /// have an EI_REFGID column, which this method does not add.
        /// </summary>
        private void Fill_GUIDT05()
        {
            if (dsDataToExport.Tables.Contains(DBF.RKACCT05.ToString()))
            {
                foreach (DataRow drT5 in dsDataToExport.Tables[DBF.RKACCT05.ToString()].Rows)
                {
                    string BillGIDList = "";
                    if (drT5["FIELD04"].ConvertToString() == "N")
                    {
                        DataTable dtT5 = objGlobal.dbHandler_Year.GetDataTable("SELECT * FROM RKACCT05 WHERE ALLTRIM(FIELD03) = '" + drT5["FIELD03"].ConvertToString() + "' AND FIELD04 = 'A' ");
                        if (dtT5 != null && dtT5.Rows.Count > 0)
                        {
                            foreach (DataRow dr in dtT5.Rows)
                            {
                                string vouchercode = (dr["FIELD01"]).ConvertToString();
                                string GID = objGlobal.dbHandler_Company.GetFieldValue("SELECT FIELD03 FROM RKACCGID WHERE ALLTRIM(FIELD01)='YRT41' AND ALLTRIM(FIELD02)='" + vouchercode + "'").ConvertToString();
                                if (!string.IsNullOrWhiteSpace(GID))
                                {
                                    BillGIDList = BillGIDList + GID + "," + dr["FIELD10"].ConvertToString() + "#@#";
                                }
                            }
                            // EI_REFGID is written whenever the query returned rows, so it can end
                            // up empty if none of them had a GUID.
                            drT5["EI_REFGID"] = BillGIDList;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies the YRT41 GUID of the linked voucher code in T58F05 into EI_GID_P. The value is
        /// written even when the lookup returns an empty result.
        /// </summary>
        private void Fill_GUIDT58()
        {
            if (dsDataToExport.Tables.Contains(DBF.RKACCT58.ToString()))
            {
                foreach (DataRow dr in dsDataToExport.Tables[DBF.RKACCT58.ToString()].Rows)
                {
                    string field05 = dr["T58F05"].ConvertToString();
                    string gID = objGlobal.dbHandler_Company.GetFieldValue("SELECT FIELD03 FROM RKACCGID WHERE FIELD01 = 'YRT41' AND FIELD02 = '" + field05 + "' ").ConvertToString();
                    dr["EI_GID_P"] = gID;
                }
            }
        }

        /// <summary>
        /// For each of FIELD03 to FIELD06, every comma-separated voucher code with a YRT41 GUID,
        /// looked up by voucher.JSubstring(0, 12), is appended to the matching EI_CHF0n column as
        /// "code#$#GUID". Entries are comma-separated. FIELD04 "V1,V2" gives EI_CHF04
        /// "V1#$#g1,V2#$#g2".
        /// </summary>
        private void Fill_GUIDT45()
        {
            if (dsDataToExport.Tables.Contains(DBF.RKACCT45.ToString()))
            {
                string dbField = "";
                string targetField = "";
                foreach (DataRow dr in dsDataToExport.Tables[DBF.RKACCT45.ToString()].Rows)
                {
                    for (int i = 3; i <= 6; i++)
                    {
                        dbField = "FIELD0" + i;
                        targetField = "EI_CHF0" + i;

                        string vouchercode = dr[dbField].ConvertToString();
                        if (!string.IsNullOrEmpty(vouchercode))
                        {
                            List<string> list;
                            if (vouchercode.Contains(","))
                            {
                                list = vouchercode.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries).ToList();
                            }
                            else
                            {
                                list = new List<string>();
                                list.Add(vouchercode);
                            }

                            foreach (string voucher in list)
                            {
                                string GID = objGlobal.dbHandler_Company.GetFieldValue("SELECT FIELD03 FROM RKACCGID WHERE ALLTRIM(FIELD01)='YRT41' AND ALLTRIM(FIELD02)='" + voucher.JSubstring(0, 12) + "'").ConvertToString();
                                if (!string.IsNullOrWhiteSpace(GID))
                                {
                                    string toReplace = voucher + "#$#" + GID;
                                    // The Contains test keeps a pair from being added twice when
                                    // the column already holds it.
                                    if (!dr[targetField].ConvertToString().Contains(toReplace))
                                    {
                                        dr[targetField] = dr[targetField].ConvertToString() + (string.IsNullOrEmpty(dr[targetField].ConvertToString()) ? "" : ",") + toReplace;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Completes the exported RKACCT12 link table and stamps its GUIDs. The whole year RKACCT12
        /// is read once. For each exported RKACCT02, RKACCT41 and RKACCT01 row, every year link
        /// where the voucher key sits on either side is imported. A final pass sets EI_GUID_P and
        /// EI_GUID_C from the two sides of each link.
        /// </summary>
        private void Fill_Process_ConnectedVoucher()
        {
            DataTable dtConnectionVouchers = objGlobal.dbHandler_Year.GetDataTableByTableName(DBF.RKACCT12);

            bool ishaveT12Vou = false;
            #region Fill Data for Connected Voucher on T41 and T02

            if (dsDataToExport.Tables.Contains(DBF.RKACCT02.ToString()) && dsDataToExport.Tables.Contains(DBF.RKACCT12.ToString()))
            {
                foreach (DataRow dr in dsDataToExport.Tables[DBF.RKACCT02.ToString()].Rows)
                {
                    // Detail rows of RKACCT02 and RKACCT01 are keyed by code plus entry number
                    // (FIELD01 + FIELD09). RKACCT41 headers use FIELD01 alone.
                    string voucherCode_EntryNo = dr["FIELD01"].ConvertToString() + Convert.ToString(dr["FIELD09"]);

                    // Links are pulled only when the exported RKACCT12 has no row for this key on
                    // either side. A key that is already linked is not completed any further.
                    if (!dsDataToExport.Tables[DBF.RKACCT12.ToString()].AsEnumerable().Where(r => r.Field<string>("T12FLD04").Trim() == voucherCode_EntryNo || r.Field<string>("T12FLD06").Trim() == voucherCode_EntryNo).Any())
                    {
                        var connectedVc1 = dtConnectionVouchers.AsEnumerable().Where(r => r.Field<string>("T12FLD04").Trim() == voucherCode_EntryNo);
                        DataTable dtVc1 = connectedVc1.Any() ? connectedVc1.CopyToDataTable() : null;

                        if (dtVc1 != null)
                        {
                            foreach (DataRow dr1 in dtVc1.Rows)
                            {
                                // Before each import, the pair of both sides is checked against
                                // the exported table, so the same link is not added twice in this
                                // pass.
                                if (!dsDataToExport.Tables[DBF.RKACCT12.ToString()].AsEnumerable().Where(r => r.Field<string>("T12FLD04").Trim() == voucherCode_EntryNo && r.Field<string>("T12FLD06").Trim() == dr1["T12FLD06"].ConvertToString()).Any())
                                {
                                    dsDataToExport.Tables[DBF.RKACCT12.ToString()].ImportRow(dr1);
                                }
                            }
                        }

                        var connectedVc2 = dtConnectionVouchers.AsEnumerable().Where(r => r.Field<string>("T12FLD06").Trim() == voucherCode_EntryNo);
                        DataTable dtVc21 = connectedVc2.Any() ? connectedVc2.CopyToDataTable() : null;
                        if (dtVc21 != null)
                        {
                            foreach (DataRow dr1 in dtVc21.Rows)
                            {
                                if (!dsDataToExport.Tables[DBF.RKACCT12.ToString()].AsEnumerable().Where(r => r.Field<string>("T12FLD06").Trim() == voucherCode_EntryNo && r.Field<string>("T12FLD04").Trim() == dr1["T12FLD04"].ConvertToString()).Any())
                                {
                                    dsDataToExport.Tables[DBF.RKACCT12.ToString()].ImportRow(dr1);
                                }
                            }
                        }
                    }
                }
            }
            #endregion

            #region Fill Data for Connected Voucher on T41
            if (dsDataToExport.Tables.Contains(DBF.RKACCT41.ToString()) && dsDataToExport.Tables.Contains(DBF.RKACCT12.ToString()))
            {
                foreach (DataRow dr in dsDataToExport.Tables[DBF.RKACCT41.ToString()].Rows)
                {
                    // for packing Sales voucher 
                    string voucherCode = dr["FIELD01"].ConvertToString();
                    if (objGlobal.objGlobalSetupData._PACKINGST)
                    {
                        string entityType = dr["FIELD99"].ConvertToString();
                        string status = dr["FIELD74"].ConvertToString();
                        // In packing mode, a "TW" row with status "OP" is looked up with "PACK"
                        // appended to its code and registered as an RKACCT12 code entry with CH_07
                        // "A". The flag then stays set for the final GUID pass.
                        if (entityType == "TW" && status == "OP")
                        {
                            voucherCode = voucherCode + "PACK";
                            ishaveT12Vou = true;

                            CodeTable objCodeTable = new CodeTable();
                            objCodeTable.CH_01 = DBF.RKACCT12.ToString();
                            objCodeTable.CH_02 = voucherCode;
                            objCodeTable.CH_07 = "A";
                            if (objCommonHandler.listChildCodeTable.Where(i => (i.CH_01.Equals(objCodeTable.CH_01) && i.CH_02.Equals(objCodeTable.CH_02))).Count() <= 0)
                            {
                                objCommonHandler.listChildCodeTable.Add(objCodeTable);
                                objCommonHandler.listCodeTable.Add(objCodeTable);
                            }
                        }

                    }

                    if (!dsDataToExport.Tables[DBF.RKACCT12.ToString()].AsEnumerable().Where(r => r.Field<string>("T12FLD04").Trim() == voucherCode || r.Field<string>("T12FLD06").Trim() == voucherCode).Any())
                    {
                        var temp1 = dtConnectionVouchers.AsEnumerable().Where(r => r.Field<string>("T12FLD04").Trim() == voucherCode);
                        DataTable dtVc1 = temp1.Any() ? temp1.CopyToDataTable() : null;
                        if (dtVc1 != null)
                        {
                            foreach (DataRow dr1 in dtVc1.Rows)
                            {
                                if (!dsDataToExport.Tables[DBF.RKACCT12.ToString()].AsEnumerable().Where(r => r.Field<string>("T12FLD04").Trim() == voucherCode && r.Field<string>("T12FLD06").Trim() == dr1["T12FLD06"].ConvertToString()).Any())
                                {
                                    dsDataToExport.Tables[DBF.RKACCT12.ToString()].ImportRow(dr1);
                                }
                            }
                        }

                        var temp12 = dtConnectionVouchers.AsEnumerable().Where(r => r.Field<string>("T12FLD06").Trim() == voucherCode);
                        DataTable dtVc2 = temp12.Any() ? temp12.CopyToDataTable() : null;
                        if (dtVc2 != null)
                        {
                            foreach (DataRow dr1 in dtVc2.Rows)
                            {
                                if (!dsDataToExport.Tables[DBF.RKACCT12.ToString()].AsEnumerable().Where(r => r.Field<string>("T12FLD06").Trim() == voucherCode && r.Field<string>("T12FLD04").Trim() == dr1["T12FLD04"].ConvertToString()).Any())
                                {
                                    dsDataToExport.Tables[DBF.RKACCT12.ToString()].ImportRow(dr1);
                                }
                            }
                        }
                    }
                }
            }
            #endregion

            #region Fill Data for Connected Voucher on T01
            if (dsDataToExport.Tables.Contains(DBF.RKACCT01.ToString()) && dsDataToExport.Tables.Contains(DBF.RKACCT12.ToString()))
            {
                foreach (DataRow dr in dsDataToExport.Tables[DBF.RKACCT01.ToString()].Rows)
                {
                    string voucherCode_EntryNo = dr["FIELD01"].ConvertToString() + Convert.ToString(dr["FIELD09"]);

                    if (!dsDataToExport.Tables[DBF.RKACCT12.ToString()].AsEnumerable().Where(r => r.Field<string>("T12FLD04").Trim() == voucherCode_EntryNo || r.Field<string>("T12FLD06").Trim() == voucherCode_EntryNo).Any())
                    {
                        var temp = dtConnectionVouchers.AsEnumerable().Where(r => r.Field<string>("T12FLD04").Trim() == voucherCode_EntryNo);
                        DataTable dtVc1 = temp.Any() ? temp.CopyToDataTable() : null;
                        if (dtVc1 != null)
                        {
                            foreach (DataRow dr1 in dtVc1.Rows)
                            {
                                if (!dsDataToExport.Tables[DBF.RKACCT12.ToString()].AsEnumerable().Where(r => r.Field<string>("T12FLD04").Trim() == voucherCode_EntryNo && r.Field<string>("T12FLD06").Trim() == dr1["T12FLD06"].ConvertToString()).Any())
                                {
                                    dsDataToExport.Tables[DBF.RKACCT12.ToString()].ImportRow(dr1);
                                }
                            }
                        }

                        var temp1 = dtConnectionVouchers.AsEnumerable().Where(r => r.Field<string>("T12FLD06").Trim() == voucherCode_EntryNo);
                        DataTable dtVc2 = temp1.Any() ? temp1.CopyToDataTable() : null;
                        if (dtVc2 != null)
                        {
                            foreach (DataRow dr1 in dtVc2.Rows)
                            {
                                if (!dsDataToExport.Tables[DBF.RKACCT12.ToString()].AsEnumerable().Where(r => r.Field<string>("T12FLD06").Trim() == voucherCode_EntryNo && r.Field<string>("T12FLD04").Trim() == dr1["T12FLD04"].ConvertToString()).Any())
                                {
                                    dsDataToExport.Tables[DBF.RKACCT12.ToString()].ImportRow(dr1);
                                }
                            }
                        }
                    }
                }
            }
            #endregion

            #region Connected Voucher Infromation

            if (dsDataToExport.Tables.Contains(DBF.RKACCT12.ToString()))
            {
                //attach the code cursor GUIDs for to row guid
                foreach (DataRow dr in dsDataToExport.Tables[DBF.RKACCT12.ToString()].Rows)
                {
                    // A side whose type field contains "UZ" is looked up under YRT03, any other
                    // under YRT41. The first 12 characters of the code are used.
                    string yearOfVoucher = dr["T12FLD03"].ConvertToString().Contains("UZ") ? "YRT03" : "YRT41";
                    string vouchercode = dr["T12FLD04"].ConvertToString().Substring(0, 12);

                    // Once any packing voucher has been seen, every RKACCT12 row in the table
                    // looks up its parent side under YRM01, with "_AOP" stripped from the code.
                    if (objGlobal.objGlobalSetupData._PACKINGST & ishaveT12Vou)
                    {
                        vouchercode = vouchercode.Replace("_AOP", "");
                        yearOfVoucher = "YRM01";
                    }

                    string LinkingVoucherfGID = objGlobal.dbHandler_Company.GetFieldValue("SELECT FIELD03 FROM RKACCGID WHERE ALLTRIM(FIELD01)='" + yearOfVoucher + "' AND ALLTRIM(FIELD02)='" + vouchercode + "'").ConvertToString();
                    if (!string.IsNullOrWhiteSpace(LinkingVoucherfGID))
                    {
                        dr["EI_GUID_P"] = LinkingVoucherfGID;
                    }

                    yearOfVoucher = dr["T12FLD05"].ConvertToString().Contains("UZ") ? "YRT03" : "YRT41";
                    vouchercode = dr["T12FLD06"].ConvertToString().Substring(0, 12);
                    LinkingVoucherfGID = objGlobal.dbHandler_Company.GetFieldValue("SELECT FIELD03 FROM RKACCGID WHERE ALLTRIM(FIELD01)='" + yearOfVoucher + "' AND ALLTRIM(FIELD02)='" + vouchercode + "'").ConvertToString();
                    if (!string.IsNullOrWhiteSpace(LinkingVoucherfGID))
                    {
                        dr["EI_GUID_C"] = LinkingVoucherfGID;
                    }
                }
            }

            #endregion
        }

        /// <summary>
        /// Completes the exported TDS rows and stamps challan GUIDs. The exported RKACCT41 row for
        /// the entity code decides whether linked challan rows are pulled in. Each TDSF16 code list
        /// is then turned into "code,GUID" pairs. RKACCT41 must be in the DataSet with at most one
        /// row for that code, or SingleOrDefault throws.
        /// </summary>
        private void Fill_RKACCTDS()
        {
            if (dsDataToExport.Tables.Contains(DBF.RKACCTDS.ToString()))
            {
                bool doFillChallans = true;

                string yearStartStatusFlag = dsDataToExport.Tables["RKACCT41"].AsEnumerable().Where(i => i.Field<string>("FIELD01").ConvertToString() == objParameters.Code_of_Exported_Entity).Select(i => i.Field<string>("FIELD81").ConvertToString()).SingleOrDefault();

                // FIELD81 "HCT" skips the challan step. "L" skips it only when FIELD74 is "JR" and
                // FIELD21 is "L". Any other value fills the challans.
                if (yearStartStatusFlag == "HCT")
                {
                    doFillChallans = false;
                }
                else if (yearStartStatusFlag == "L")
                {
                    string voucherType = dsDataToExport.Tables["RKACCT41"].AsEnumerable().Where(i => i.Field<string>("FIELD01").ConvertToString() == objParameters.Code_of_Exported_Entity).Select(i => i.Field<string>("FIELD74").ConvertToString()).SingleOrDefault();

                    //If RK is receipt of other company (normal RK with Bill to bill) (i.e RK01.DBF field[2] - 'R)
                    bool isCostCenterOrBill = dsDataToExport.Tables["RKACCT41"].AsEnumerable().Where(i => i.Field<string>("FIELD01").ConvertToString() == objParameters.Code_of_Exported_Entity).Select(i => i.Field<string>("FIELD21").ConvertToString()).SingleOrDefault() == "L";

                    if (voucherType == "JR" && isCostCenterOrBill)
                    {
                        doFillChallans = false;
                    }
                }

                if (doFillChallans)
                {
                    string[] tdsf16_cv_codes = null;
                    foreach (DataRow dr in dsDataToExport.Tables[DBF.RKACCTDS.ToString()].Rows)
                    {
                        string tdsf17 = dr["TDSF17"].ConvertToString();

                        // The TDSF16 list comes from the last exported row with TDSF17 "HH" or
                        // "LL"; an earlier matching row is overwritten by a later one.
                        if (tdsf17 == "HH" || tdsf17 == "LL")
                        {
                            tdsf16_cv_codes = dr["TDSF16"].ConvertToString().Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        }
                    }

                    if (tdsf16_cv_codes != null && tdsf16_cv_codes.Length > 0)
                    {
                        // Matches on TDSF00 + TDSF09. Rows whose key pair is already exported are
                        // skipped, so running this twice adds nothing new.
                        DataTable dtRKACCTDSCV = objGlobal.dbHandler_Year.GetDataTable("SELECT * FROM RKACCTDS WHERE TDSF00 + TDSF09 IN (" + string.Join(",", tdsf16_cv_codes.Select(code => "'" + code + "'")) + ") ");
                        if (dtRKACCTDSCV != null)
                        {
                            foreach (DataRow dr in dtRKACCTDSCV.Rows)
                            {
                                string pk1 = dr["TDSF00"].ConvertToString();
                                string pk2 = Convert.ToString(dr["TDSF09"]);

                                DataRow[] rows = dsDataToExport.Tables[DBF.RKACCTDS.ToString()].Select("TDSF00 = '" + pk1 + "' AND TDSF09 = '" + pk2 + "'");

                                if (rows == null || rows.Length == 0)
                                {
                                    dsDataToExport.Tables[DBF.RKACCTDS.ToString()].ImportRow(dr);
                                }
                            }
                        }
                    }
                }

                // For every exported row, each TDSF16 code is looked up under YRT41 by its first
                // 12 characters. Only codes with a GUID are kept. "V1A,V2B" becomes
                // "V1A,g1#V2B,g2".
                foreach (DataRow dr in dsDataToExport.Tables[DBF.RKACCTDS.ToString()].Rows)
                {
                    List<string> listOfCodeList;
                    List<string> listOfGID = new List<string>();
                    string codeList = dr["TDSF16"].ConvertToString();
                    if (!string.IsNullOrEmpty(codeList))
                    {
                        if (codeList.Contains(","))
                        {
                            listOfCodeList = codeList.Split(new char[] { ',' }).ToList();
                        }
                        else
                        {
                            listOfCodeList = new List<string>();
                            listOfCodeList.Add(codeList);
                        }

                        foreach (string code in listOfCodeList)
                        {
                            string GID = objGlobal.dbHandler_Company.GetFieldValue("SELECT FIELD03 FROM RKACCGID WHERE ALLTRIM(FIELD01)='YRT41' AND ALLTRIM(FIELD02)='" + (code.Length > 12 ? code.Substring(0, 12) : code) + "'").ConvertToString();
                            if (!string.IsNullOrWhiteSpace(GID))
                            {
                                listOfGID.Add(code + "," + GID);
                            }
                        }
                        dr["EI_CHGUID"] = string.Join("#", listOfGID);
                    }
                }
            }
        }

        /// <summary>
        /// Loads RKACCT43 rows, registers the table for export and fills EI_CHGUID with "code,GUID"
        /// pairs joined by "#". The argument only picks the branch; the single-code query reads
        /// objParameters.Code_of_Exported_Entity. Tables.Add throws if an RKACCT43 table is already
        /// in the DataSet.
        /// </summary>
        private void Fill_RKACCT43(string codeOfCertificate = "")
        {
            DataTable dtT43 = null;

            if (string.IsNullOrEmpty(codeOfCertificate))
            {
                #region All  66,70 68
                // Loads every row with a non-empty FIELD06 whose FIELD03 date lies within the
                // year's start and end dates. The dates are written as DATE(y,m,d) literals using
                // the "yyyy,MM,dd" format.
                dtT43 = objGlobal.dbHandler_Year.GetDataTable(string.Format(@"SELECT * FROM RKACCT43 
                WHERE NOT EMPTY(FIELD06)  
                  AND FIELD03 BETWEEN DATE({0}) AND DATE({1}) ", objGlobal.objGlobalSetupData.StartDate.ToString("yyyy,MM,dd"), objGlobal.objGlobalSetupData.EndDate.ToString("yyyy,MM,dd")));
                #endregion
            }
            else
            {
                dtT43 = objGlobal.dbHandler_Year.GetDataTable("SELECT * FROM RKACCT43 WHERE FIELD01 = '" + objParameters.Code_of_Exported_Entity + "' ");
            }

            if (dtT43 != null && dtT43.Rows.Count > 0)
            {
                dtT43.TableName = "RKACCT43";
                dsDataToExport.Tables.Add(dtT43);

                // Adding the name lets the later ReplaceGUID on RKACCT43 pass the desktop filter.
                // AddExtraColumns supplies EI_GUID and any configured columns before rows are
                // stamped.
                listOfDBFToProcess_DeskSync.Add("RKACCT43");
                AddExtraColumns("RKACCT43");

                foreach (DataRow dr in dsDataToExport.Tables["RKACCT43"].Rows)
                {
                    string fld06 = dr["FIELD06"].ConvertToString();
                    // For FIELD06 "C", "S" or "L", the codes come from FIELD04, the comma list in
                    // FIELD05, and any EX_PAY entries in FIELD07. Values shorter than 12
                    // characters in FIELD04 and FIELD05 are dropped, and longer ones are cut to
                    // 12.
                    if (fld06 == "C" || fld06 == "S" || fld06 == "L")
                    {
                        List<string> listOfGID = new List<string>();
                        List<string> listOfGIDWithCV = new List<string>();
                        //code with challan no
                        string item = dr["FIELD04"].ConvertToString();
                        item = !string.IsNullOrEmpty(item) && item.Length >= 12 ? item.Substring(0, 12) : "";
                        if (!string.IsNullOrEmpty(item) && !listOfGID.Contains(item))
                        {
                            listOfGID.Add(item);
                        }

                        //code of the linking no
                        string[] items = dr["FIELD05"].ConvertToString().Split(',');
                        foreach (string item1 in items)
                        {
                            string item2 = !string.IsNullOrEmpty(item1) && item1.Length >= 12 ? item1.Substring(0, 12) : "";
                            if (!string.IsNullOrEmpty(item2) && !listOfGID.Contains(item2))
                            {
                                listOfGID.Add(item2);
                            }
                        }
                        //Fill Exception Payment VCH 
                        string field07 = dr["FIELD07"].ConvertToString();
                        if (!string.IsNullOrEmpty(field07) && field07.Contains("EX_PAY"))
                        {
                            IxmeDex.IMPEXP.Models.RKACCT43_FIELD07 objFld7 = new IxmeDex.IMPEXP.Models.RKACCT43_FIELD07();
                            objFld7.FIELD07 = field07;
                            objGlobal.Extract_Generate_T43_Field07(objFld7, fld06, true);
                            if (!string.IsNullOrWhiteSpace(objFld7.EX_PAY))
                            {
                                // EX_PAY entries are split on "##" and cut to at most 8
                                // characters. Unlike the FIELD04 and FIELD05 codes, they are not
                                // checked for duplicates.
                                string[] exPayItems = objFld7.EX_PAY.Split(new string[] { "##" }, StringSplitOptions.RemoveEmptyEntries);
                                if (exPayItems.Length > 0)
                                {
                                    for (int i = 0; i < exPayItems.Length; i++)
                                    {
                                        if (!string.IsNullOrWhiteSpace(exPayItems[i]))
                                        {
                                            string vchItem = exPayItems[i].Length > 8 ? exPayItems[i].Substring(0, 8) : exPayItems[i];
                                            listOfGID.Add(vchItem);
                                        }
                                    }
                                }
                            }
                        }

                        foreach (string code in listOfGID)
                        {
                            // This lookup matches FIELD02 only, under any short name. Each code
                            // with a GUID contributes "code,GUID".
                            string GID = objGlobal.dbHandler_Company.GetFieldValue("SELECT FIELD03 FROM RKACCGID WHERE ALLTRIM(FIELD02)='" + code + "'").ConvertToString();
                            if (!string.IsNullOrWhiteSpace(GID))
                            {
                                listOfGIDWithCV.Add(code + "," + GID);
                            }
                        }

                        dr["EI_CHGUID"] = string.Join("#", listOfGIDWithCV);
                    }
                }

                //handling T type
                //66T,66R,66Y:Source
                foreach (DataRow dr in dsDataToExport.Tables["RKACCT43"].Rows)
                {
                    List<string> listOfGIDWithCV = new List<string>();
                    List<string> listOfGIDOnly = new List<string>();
                    string fld06 = dr["FIELD06"].ConvertToString();
                    // For FIELD06 "T", "R" or "Y", the source codes in FIELD04 are looked up under
                    // YRT43. A row with an empty FIELD04 keeps its EI_CHGUID unchanged.
                    if (fld06 == "T" || fld06 == "R" || fld06 == "Y")
                    {
                        string SourceRef = dr["FIELD04"].ConvertToString();
                        if (!string.IsNullOrEmpty(SourceRef))
                        {
                            string[] items = SourceRef.Split(',');
                            foreach (string item1 in items)
                            {
                                string item2 = !string.IsNullOrEmpty(item1) && item1.Length >= 12 ? item1.Substring(0, 12) : "";
                                if (!string.IsNullOrEmpty(item2) && !listOfGIDOnly.Contains(item2))
                                {
                                    listOfGIDOnly.Add(item2);
                                }
                            }

                            foreach (string code in listOfGIDOnly)
                            {
                                string GID = objGlobal.dbHandler_Company.GetFieldValue("SELECT FIELD03 FROM RKACCGID WHERE ALLTRIM(FIELD01)='YRT43' AND ALLTRIM(FIELD02)='" + code + "'").ConvertToString();
                                if (!string.IsNullOrWhiteSpace(GID))
                                {
                                    listOfGIDWithCV.Add(code + "," + GID);
                                }
                            }

                            dr["EI_CHGUID"] = string.Join("#", listOfGIDWithCV);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loads the RKACCM46 rows of the exported entity, registers the table for export, and
        /// fills EI_CHGUID from the non-blank codes in M46F13 and M46F14. These are looked up in
        /// RKACCGID by FIELD02 only, giving "code,GUID#code,GUID".
        /// </summary>
        private void Fill_RKACCM46()
        {
            DataTable dtM46 = objGlobal.dbHandler_Year.GetDataTable("SELECT * FROM RKACCM46 WHERE M46F02 = '" + objParameters.Code_of_Exported_Entity + "' ");
            if (dtM46 != null && dtM46.Rows.Count > 0)
            {
                dtM46.TableName = "RKACCM46";
                dsDataToExport.Tables.Add(dtM46);

                listOfDBFToProcess_DeskSync.Add("RKACCM46");
                AddExtraColumns("RKACCM46");

                foreach (DataRow dr in dsDataToExport.Tables["RKACCM46"].Rows)
                {
                    string field13 = dr["M46F13"].ConvertToString();
                    string field14 = dr["M46F14"].ConvertToString();
                    List<string> listOfCode = new List<string>();
                    List<string> listOfGIDWithCV = new List<string>();

                    if (!string.IsNullOrWhiteSpace(field13))
                    {
                        listOfCode.Add(field13);
                    }
                    if (!string.IsNullOrWhiteSpace(field14))
                    {
                        listOfCode.Add(field14);
                    }

                    foreach (string code in listOfCode)
                    {
                        string GID = objGlobal.dbHandler_Company.GetFieldValue("SELECT FIELD03 FROM RKACCGID WHERE ALLTRIM(FIELD02)='" + code + "'").ConvertToString();
                        if (!string.IsNullOrWhiteSpace(GID))
                        {
                            listOfGIDWithCV.Add(code + "," + GID);
                        }
                    }

                    dr["EI_CHGUID"] = string.Join("#", listOfGIDWithCV);
                }
            }
        }

        /// <summary>
        /// Adds shortage vouchers (RKACCT04) for the exported RKACCT02 rows, keyed by FIELD01 +
        /// FIELD09. It registers every linked voucher as an RKACCT41 code entry. Because this runs
        /// inside Process_After before the code cursor is built, those entries still reach the
        /// RKACCGID fetch. Tables.Add at the end requires that no RKACCT04 table exists yet.
        /// </summary>
        private void Fill_RKACCT04()
        {
            if (dsDataToExport.Tables.Contains(DBF.RKACCT02.ToString()) && dsDataToExport.Tables[DBF.RKACCT02.ToString()].Rows.Count > 0)
            {
                List<string> listOfT02CodeAndEntryNo = dsDataToExport.Tables[DBF.RKACCT02.ToString()].AsEnumerable().Select(i => i.Field<string>("FIELD01") + i.Field<string>("FIELD09")).ToList();
                DataTable dtSHVoucher = objGlobal.GetData(DBF.RKACCT04, string.Format("SELECT * FROM RKACCT04 WHERE FIELD01 IN ({0})", string.Join(",", listOfT02CodeAndEntryNo.Select(i => "'" + i + "'"))));
                // Clone copies only the schema, so dtFilled starts empty with the same columns.
                DataTable dtFilled = dtSHVoucher.Clone();
                dtFilled.TableName = DBF.RKACCT04.ToString();

                foreach (DataRow dr in dtSHVoucher.Rows)
                {
                    string field03 = dr["FIELD03"].ConvertToString();
                    // Get_CVCODE_T04 with true gives the first level of linked voucher codes.
                    // Their RKACCT04 rows are imported, and with false their own linked codes are
                    // added to listOfCVCODE. Those second-level codes are registered below but
                    // their rows are not fetched.
                    List<string> listOfCVCODE = objGlobal.Get_CVCODE_T04(field03, true);
                    if (listOfCVCODE != null && listOfCVCODE.Count > 0)
                    {
                        DataTable dt2 = objGlobal.GetData(DBF.RKACCT04, string.Format("SELECT * FROM RKACCT04 WHERE FIELD01 IN ({0})", string.Join(",", listOfCVCODE.Select(i => "'" + i + "'"))));
                        if (dt2 != null && dt2.Rows.Count > 0)
                        {
                            foreach (DataRow dr1 in dt2.Rows)
                            {
                                List<string> listOfCVCODE1 = objGlobal.Get_CVCODE_T04(dr1["FIELD03"].ConvertToString(), false);
                                if (listOfCVCODE1 != null && listOfCVCODE1.Count > 0)
                                {
                                    listOfCVCODE.AddRange(listOfCVCODE1);
                                }
                                dtFilled.ImportRow(dr1);
                            }
                        }

                        foreach (string vch in listOfCVCODE)
                        {
                            CodeTable objCodeTable = new CodeTable();
                            objCodeTable.CH_01 = DBF.RKACCT41.ToString();
                            // Each code is registered by vch.JSubstring(0, 12) under RKACCT41. The
                            // entry goes into both shared lists, with the duplicate check made
                            // only against listChildCodeTable.
                            objCodeTable.CH_02 = vch.JSubstring(0, 12);
                            if (objCommonHandler.listChildCodeTable.Where(i => (i.CH_01.Equals(objCodeTable.CH_01) && i.CH_02.Equals(objCodeTable.CH_02))).Count() <= 0)
                            {
                                objCommonHandler.listChildCodeTable.Add(objCodeTable);
                                objCommonHandler.listCodeTable.Add(objCodeTable);
                            }
                        }
                    }

                    // The base voucher row is imported after its linked rows, so it follows them
                    // in dtFilled.
                    dtFilled.ImportRow(dr);
                }

                dsDataToExport.Tables.Add(dtFilled);
            }
        }

        /// <summary>
        /// Adds RKACCM41 help definitions tied to the exported tables, then adds the child rows of
        /// any parent help master already referenced. The three voucher tables are removed from the
        /// list, so they do not select definitions through FIELD31.
        /// </summary>
        private void Fill_M41()
        {
            List<string> listOfRemainingDBF = new List<string>(objCommonHandler.listOfProcessedDBFToExport);
            listOfRemainingDBF.Remove(DBF.RKACCT41.ToString());
            listOfRemainingDBF.Remove(DBF.RKACCT02.ToString());
            listOfRemainingDBF.Remove(DBF.RKACCT01.ToString());

            DataTable dtRKACCM41 = objGlobal.GetData(DBF.RKACCM41, "SELECT * FROM RKACCM41");

            if (objParameters.SyncType == SyncType.Transaction && dsDataToExport.Tables.Contains(DBF.RKACCT41.ToString()))
            {
                //SelectAll
                IEnumerable<string> listMC = dsDataToExport.Tables[DBF.RKACCT41.ToString()].AsEnumerable().Select(r => r.Field<string>("FIELD98"));
                //Process External load from external software to desktop
                string str = string.Join(",", listMC.Select(i => "'" + i + "'"));
                // The matches are substring tests on comma-joined, quoted strings. A row whose
                // FIELD31 or FIELD30 is empty matches every time, because any string contains the
                // empty string. This branch does not check for rows already present.
                string listOfProcessedDBFJoined = string.Join(",", listOfRemainingDBF.Select(i => "'" + i + "'"));
                foreach (DataRow mainRow in dtRKACCM41.Rows)
                {
                    string field30M41 = mainRow["FIELD30"].ConvertToString();
                    string field31M41 = mainRow["FIELD31"].ConvertToString();

                    if (listOfProcessedDBFJoined.Contains(field31M41) || (str.Contains(field30M41)))
                    {
                        dsDataToExport.Tables[DBF.RKACCM41.ToString()].ImportRow(mainRow);
                    }
                }
            }
            else
            {
                foreach (DataRow mainRow in dtRKACCM41.Rows)
                {
                    string field31M41 = mainRow["FIELD31"].ConvertToString();
                    // Outside transaction exports, a row needs an exact FIELD31 match and a
                    // FIELD02 not already in the exported table.
                    if (listOfRemainingDBF.Contains(field31M41)
                        && !dsDataToExport.Tables[DBF.RKACCM41.ToString()].AsEnumerable().Where(r => r.Field<string>("FIELD02").Trim() == mainRow["FIELD02"].ConvertToString()).Any())
                    {
                        dsDataToExport.Tables[DBF.RKACCM41.ToString()].ImportRow(mainRow);
                    }
                }
            }

            #region Sync Parent help Master
            // Parent help masters are rows with a negative FIELD10 and a true logical FIELD91.
            // Their children are the rows that share the parent's FIELD01 value.
            DataTable dtRKACCM41ParentHelpFile = objGlobal.GetData(DBF.RKACCM41, "SELECT * FROM RKACCM41 WHERE FIELD10 < 0 AND FIELD91 ");

            if (dtRKACCM41ParentHelpFile != null)
            {
                foreach (DataRow mainRow in dtRKACCM41ParentHelpFile.Rows)
                {
                    string fieldId = mainRow["FIELD01"].ConvertToString();
                    // A parent counts as referenced when some exported row's trimmed FIELD12
                    // equals its FIELD01. All rows for that FIELD01 are then imported, unless
                    // their FIELD02 is already there.
                    DataRow[] rows = dsDataToExport.Tables[DBF.RKACCM41.ToString()].Select(string.Format(" TRIM(FIELD12) = '{0}'", fieldId));
                    if (rows != null && rows.Any())
                    {
                        var temp = dtRKACCM41.AsEnumerable().Where(r => r.Field<string>("FIELD01").Trim() == fieldId);
                        if (temp.Any())
                        {
                            var dtResult = temp.CopyToDataTable();

                            foreach (DataRow row in dtResult.Rows)
                            {
                                if (!dsDataToExport.Tables[DBF.RKACCM41.ToString()].AsEnumerable().Where(r => r.Field<string>("FIELD02").Trim() == row["FIELD02"].ConvertToString()).Any())
                                {
                                    dsDataToExport.Tables[DBF.RKACCM41.ToString()].ImportRow(row);
                                }
                            }
                        }
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// For each exported RKACCM41 row marked "Y" in FIELD11, not of type "M", and with a
        /// company DBF named by FIELD01, it adds that help table to the export and collects the
        /// values referenced by the parent table in FIELD31. The FIELD01 value is both the help
        /// table's name and the column read from the parent rows.
        /// </summary>
        private void Fill_UserHelp()
        {
            if (dsDataToExport.Tables.Contains(DBF.RKACCM41.ToString()))
            {
                foreach (DataRow dr in dsDataToExport.Tables[DBF.RKACCM41.ToString()].Rows)
                {
                    if (dr["FIELD11"].ConvertToString() == "Y"
                        && dr["FIELD04"].ConvertToString() != "M"
                        && File.Exists(Path.Combine(objGlobal.CompanyFilePath, dr["FIELD01"].ConvertToString() + ".dbf")))
                    {
                        #region Is from any parent master
                        string parentTable = dr["FIELD31"].ConvertToString();
                        if (string.IsNullOrEmpty(parentTable) || (objCommonHandler.listOfProcessedDBFToExport.Contains(parentTable)))
                        {
                            string tableName = dr["FIELD01"].ConvertToString();

                            string recordCode = dr["FIELD01"].ConvertToString();

                            // The help table joins listOfProcessedDBFToExport, so later steps
                            // treat it as processed. If the table is not in the DataSet yet, an
                            // empty one with its schema is added.
                            if (!objCommonHandler.listOfProcessedDBFToExport.Contains(tableName))
                            {
                                objCommonHandler.listOfProcessedDBFToExport.Add(tableName);
                            }

                            if (!dsDataToExport.Tables.Contains(tableName))
                            {
                                DataTable dtEmptyTable = objGlobal.dbHandler_Company.GetDataTable(string.Format("SELECT * FROM {0} WHERE 1=0", tableName));
                                if (dtEmptyTable != null)
                                {
                                    dtEmptyTable.TableName = tableName;
                                    dsDataToExport.Tables.Add(dtEmptyTable);
                                }
                            }
                            DataTable dtParentTable = objGlobal.dbHandler_Company.GetDataTable(string.Format("SELECT * FROM {0}", tableName));

                            if (dsDataToExport.Tables.Contains(parentTable))
                            {
                                foreach (DataRow drChild in dsDataToExport.Tables[parentTable].Rows)
                                {
                                    if (!string.IsNullOrEmpty(drChild[recordCode].ConvertToString()))
                                    {
                                        string valueToCompare = "";
                                        // Only type "C" copies values. The parent's value is
                                        // upper-cased and compared with each help row's trimmed,
                                        // upper-cased field01, and a match adds a one-column row
                                        // holding that field01 unless it is already present.
                                        if (dr["FIELD04"].ConvertToString() == "C")
                                        {
                                            valueToCompare = drChild[recordCode].ConvertToString().ToUpper();
                                            var temp = dtParentTable.AsEnumerable().Where(i => i.Field<string>("field01").Trim().ToUpper() == valueToCompare);
                                            if (temp.Any())
                                            {
                                                DataTable dtResult = temp.CopyToDataTable();
                                                if (!dsDataToExport.Tables[tableName].AsEnumerable().Where(i => i.Field<string>("field01") == Convert.ToString(dtResult.Rows[0]["field01"])).Any())
                                                {
                                                    dsDataToExport.Tables[tableName].Rows.Add(Convert.ToString(dtResult.Rows[0]["field01"]));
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
            }
        }

        /// <summary>
        /// Adds RKACCM45 rows ("E" and "T" types) for the exported vouchers. In transaction
        /// exports, voucher types are taken from RKACCT41 FIELD98 via SYS10, and "T" rows are added
        /// for them and for the B1 to B4 types. In a desktop configuration export, rows are matched
        /// to the registered RKACCM45 codes instead.
        /// </summary>
        private void Fill_M45()
        {
            DataTable dtRKACCM45 = objGlobal.GetData(DBF.RKACCM45, "SELECT * FROM RKACCM45 WHERE FIELD32 IN ('E','T')  ");
            List<string> listOfVouchers = new List<string>();

            if (objParameters.SyncType == SyncType.Transaction)
            {
                if (dsDataToExport.Tables.Contains(DBF.RKACCT41.ToString()))
                {
                    foreach (DataRow dr in dsDataToExport.Tables[DBF.RKACCT41.ToString()].Rows)
                    {
                        string field98 = dr["FIELD98"].ConvertToString();
                        // Only voucher types known to SYS10 count. BP, CP and JR map to B5, C5 and
                        // JR; any other type maps to SYS10 FIELD38. SingleOrDefault throws if
                        // SYS10 holds a FIELD01 twice.
                        RKSYS10 temp = objGlobal.listOfSYS10.Where(i => i.FIELD01 == field98).SingleOrDefault();
                        if (temp != null)
                        {
                            if (field98 == "BP")
                            {
                                listOfVouchers.Add("B5");
                            }
                            else if (field98 == "CP")
                            {
                                listOfVouchers.Add("C5");
                            }
                            else if (field98 == "JR")
                            {
                                listOfVouchers.Add("JR");
                            }
                            else
                            {
                                listOfVouchers.Add(temp.FIELD38);
                            }
                        }
                    }
                }

                #region Check Parent Voucher Type
                foreach (DataRow dr in dtRKACCM45.Rows)
                {
                    // A "T" row is imported only when its FIELD22 is one of those types and its
                    // FIELD01 is registered as an RKACCM45 code entry.
                    if (listOfVouchers.Contains(dr["FIELD22"].ConvertToString()) && dr["FIELD32"].ConvertToString() == "T"
                        && objCommonHandler.listChildCodeTable.Where(i => i.CH_01.Equals(DBF.RKACCM45.ToString()) && i.CH_02.Equals(dr["FIELD01"].ConvertToString())).Count() > 0)
                    {
                        dsDataToExport.Tables[DBF.RKACCM45.ToString()].ImportRow(dr);
                    }
                }
                #endregion

                #region Add Child
                // The whole table is reloaded. Any of B1 to B4 that has at least one "E" row then
                // brings in every "T" row of that same type.
                dtRKACCM45 = objGlobal.GetData(DBF.RKACCM45, "SELECT * FROM RKACCM45");
                List<string> listChild = new List<string>();
                foreach (DataRow dr in dtRKACCM45.Rows)
                {
                    string vType = dr["FIELD22"].ConvertToString();
                    if (vType == "B1" || vType == "B2" || vType == "B3" || vType == "B4")
                    {
                        if (dr["FIELD32"].ConvertToString() == "E") { listChild.Add(vType); }
                    }
                }

                foreach (DataRow dr in dtRKACCM45.Rows)
                {
                    string vType = dr["FIELD22"].ConvertToString();
                    if (listChild.Contains(vType) && dr["FIELD32"].ConvertToString() == "T")
                    {
                        dsDataToExport.Tables[DBF.RKACCM45.ToString()].ImportRow(dr);
                    }
                }
                #endregion
            }
            else if (objParameters.SyncType == SyncType.Configuration && objGlobal.objGlobalSetupData.IsDesktopSynchronization)
            {
                #region Fill data of table
                foreach (CodeTable objCodeTable in objCommonHandler.listChildCodeTable.Where(i => i.CH_01.Equals(DBF.RKACCM45.ToString())))
                {
                    // The match uses the main entity's CodeFieldName, so the RKACCM45 rows must
                    // carry that column.
                    DataRow[] rows = dtRKACCM45.Select(string.Format(" {0} = '{1}'", dtDBFInfo.CodeFieldName, objCodeTable.CH_02));
                    if (rows != null && rows.Length > 0)
                    {
                        foreach (DataRow row in rows)
                        {
                            dsDataToExport.Tables[DBF.RKACCM45.ToString()].ImportRow(row);
                        }
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// Fills EI_GID_R from the receipt voucher in FIELD01 and EI_GID_I from the issue voucher
        /// in FIELD06, both looked up under YRT41. Values already present are kept, so the step can
        /// be repeated without changing them.
        /// </summary>
        private void Fill_GUIDT06()
        {
            foreach (DataRow dr in dsDataToExport.Tables[DBF.RKACCT06.ToString()].Rows)
            {
                if (string.IsNullOrEmpty(Convert.ToString(dr["EI_GID_R"])))
                {
                    string receiptVoucherCode = Convert.ToString(dr["FIELD01"]);
                    if (!string.IsNullOrEmpty(receiptVoucherCode))
                    {
                        string GID = objGlobal.dbHandler_Company.GetFieldValue("SELECT FIELD03 FROM RKACCGID WHERE ALLTRIM(FIELD01)='YRT41' AND ALLTRIM(FIELD02)='" + receiptVoucherCode + "'").ConvertToString();
                        if (!string.IsNullOrWhiteSpace(GID))
                        {
                            dr["EI_GID_R"] = GID;
                        }
                    }
                }

                if (string.IsNullOrEmpty(Convert.ToString(dr["EI_GID_I"])) && !string.IsNullOrEmpty(Convert.ToString(dr["FIELD06"])))
                {
                    string issueVoucherCode = Convert.ToString(dr["FIELD06"]);
                    if (!string.IsNullOrEmpty(issueVoucherCode))
                    {

                        string GID = objGlobal.dbHandler_Company.GetFieldValue("SELECT FIELD03 FROM RKACCGID WHERE ALLTRIM(FIELD01)='YRT41' AND ALLTRIM(FIELD02)='" + issueVoucherCode + "'").ConvertToString();
                        if (!string.IsNullOrWhiteSpace(GID))
                        {
                            dr["EI_GID_I"] = GID;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies each listOfDYSNC03 rule to the table it names in SY3F01. The code is read from
        /// column SY3F02 and cut to 12 characters, looked up under short name SY3F04, and written
        /// to SY3F03 when found. "ABCDEFGHIJKLMN" is looked up as "ABCDEFGHIJKL".
        /// </summary>
        private void ReplaceChildGUID()
        {
            if (objCommonHandler != null && objGlobal.listOfDYSNC03 != null)
            {
                foreach (SOLMEZA03 item in objGlobal.listOfDYSNC03)
                {
                    if (dsDataToExport.Tables.Contains(item.SY3F01))
                    {
                        foreach (DataRow dr in dsDataToExport.Tables[item.SY3F01].Rows)
                        {
                            string code = Convert.ToString(dr[item.SY3F02]);

                            if (!string.IsNullOrEmpty(code))
                            {
                                if (code.Length > 12)
                                {
                                    code = code.Substring(0, 12);
                                }

                                string yearGUID = objGlobal.dbHandler_Company.GetFieldValue("SELECT FIELD03 FROM RKACCGID WHERE ALLTRIM(FIELD01)='" + item.SY3F04 + "' AND ALLTRIM(FIELD02)='" + code + "'").ConvertToString();

                                if (!string.IsNullOrWhiteSpace(yearGUID))
                                {
                                    dr[item.SY3F03] = yearGUID;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Extends codeList with the vouchers linked through RKACCT12 to each exported RKACCT41
        /// code, cut to the first 12 characters of T12FLD06. The loop walks a copy, so codes added
        /// here are not expanded again, and only one level of links is followed.
        /// </summary>
        private void Fill_ConnectedVouchers()
        {
            List<string> listOfVoucherCodes = new List<string>(codeList);

            List<string> listAllowedVoucherTypes = null;
            if (objGlobal.objGlobalSetupData.IsDesktopSynchronization)
            {
                // A desktop synchronization accepts the same link types as other exports except
                // "TSV".
                listAllowedVoucherTypes = new List<string>() { "RTD", "SEP", "APV", "JII", "CNV", "GDS", "TDS", "BOR" };
            }
            else
            {
                listAllowedVoucherTypes = new List<string>() { "TSV", "RTD", "SEP", "APV", "JII", "CNV", "GDS", "TDS", "BOR" };
            }

            foreach (string code in listOfVoucherCodes)
            {
                string query = @"SELECT * FROM RKACCT41 t41 JOIN RKACCT12 t12 ON t12.T12FLD04 = t41.FIELD01 WHERE t41.FIELD01 = '{0}' ";

                DataTable dtT41T12 = objGlobal.dbHandler_Year.GetDataTable(string.Format(query, code));
                if (dtT41T12 != null && dtT41T12.Rows.Count > 0)
                {
                    foreach (DataRow dr in dtT41T12.Rows)
                    {
                        if (listAllowedVoucherTypes.Contains(dr["T12FLD02"].ConvertToString()))
                        {
                            // A "JII" link counts only when the joined T41F08 column is "F".
                            if (dr["T12FLD02"].ConvertToString() == "JII" && dr["T41F08"].ConvertToString() != "F")
                            {
                                continue;
                            }

                            string item = dr["T12FLD06"].ConvertToString();
                            if (!string.IsNullOrEmpty(item) && item.Length >= 12)
                            {
                                item = item.Substring(0, 12);
                                if (!codeList.Contains(item))
                                {
                                    codeList.Add(item);
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region Process RKACCC06 on T41
        /// <summary>
        /// Registers RKACCT06 code entries for exported RKACCT41 and RKACCM21 codes, then processes
        /// RKACCT06. The loops walk a copy of listChildCodeTable, because adding to a List while
        /// enumerating it throws InvalidOperationException.
        /// </summary>
        public void Fill_T06()
        {
            if (objCommonHandler != null && objCommonHandler.listChildCodeTable != null)
            {
                List<CodeTable> tempListForAppendCursor = new List<CodeTable>(objCommonHandler.listChildCodeTable);
                foreach (CodeTable objCodeTable in tempListForAppendCursor.Where(i => i.CH_01 == DBF.RKACCT41.ToString()))
                {
                    // Both FIELD01 and FIELD06 are matched against the voucher code. Each row's
                    // FIELD00 becomes an RKACCT06 entry with CH_07 "A", skipped if that table/code
                    // pair is already registered.
                    DataTable dtResult = objGlobal.dbHandler_Year.GetDataTable(string.Format("SELECT * FROM RKACCT06 WHERE FIELD01 = '{0}' OR FIELD06 = '{0}'", objCodeTable.CH_02));

                    if (dtResult != null)
                    {
                        foreach (DataRow dr in dtResult.Rows)
                        {
                            CodeTable objCodeTable1 = new CodeTable();
                            objCodeTable1.CH_01 = DBF.RKACCT06.ToString();
                            objCodeTable1.CH_02 = Convert.ToString(dr["FIELD00"]);
                            objCodeTable1.CH_07 = "A";
                            if (objCommonHandler.listChildCodeTable.Where(i => (i.CH_01.Equals(objCodeTable1.CH_01) && i.CH_02.Equals(objCodeTable1.CH_02))).Count() <= 0)
                            {
                                objCommonHandler.listChildCodeTable.Add(objCodeTable1);
                                objCommonHandler.listCodeTable.Add(objCodeTable1);
                            }
                        }
                    }
                }

                foreach (CodeTable objCodeTable in tempListForAppendCursor.Where(i => i.CH_01 == DBF.RKACCM21.ToString()))
                {
                    DataTable dtResult = objGlobal.dbHandler_Year.GetDataTable(string.Format("SELECT * FROM RKACCT06 WHERE FIELD11 = '{0}' ", objCodeTable.CH_02));
                    if (dtResult != null)
                    {
                        foreach (DataRow dr in dtResult.Rows)
                        {
                            // For products, a desktop synchronization keeps only rows whose
                            // FIELD40 is "O", compared without regard to case; other exports keep
                            // all rows.
                            if (!objGlobal.objGlobalSetupData.IsDesktopSynchronization || dr["FIELD40"].ConvertToString().Equals("O", StringComparison.OrdinalIgnoreCase))
                            {
                                CodeTable objCodeTable1 = new CodeTable();
                                objCodeTable1.CH_01 = DBF.RKACCT06.ToString();
                                objCodeTable1.CH_02 = Convert.ToString(dr["FIELD00"]);
                                objCodeTable1.CH_07 = "A";
                                if (objCommonHandler.listChildCodeTable.Where(i => (i.CH_01.Equals(objCodeTable1.CH_01) && i.CH_02.Equals(objCodeTable1.CH_02))).Count() <= 0)
                                {
                                    objCommonHandler.listChildCodeTable.Add(objCodeTable1);
                                    objCommonHandler.listCodeTable.Add(objCodeTable1);
                                }
                            }
                        }
                    }
                }

                objCommonHandler.Process_ChildOther(DBF.RKACCT06.ToString());
            }
        }
        #endregion

        #region Process RKACCT58 table
        /// <summary>
        /// Adds purchase voucher links from RKACCT58. Both sides of each link, T58F01 and a
        /// non-blank T58F05, are registered as RKACCT41 code entries, and RKACCT41 is then
        /// processed again. The copy means entries added here are not themselves searched in this
        /// pass.
        /// </summary>
        public void Fill_T58()
        {
            if (objCommonHandler != null && objCommonHandler.listChildCodeTable != null)
            {
                List<CodeTable> tempListForAppendCursor = new List<CodeTable>(objCommonHandler.listChildCodeTable);

                foreach (CodeTable objCodeTable in tempListForAppendCursor.Where(i => i.CH_01 == DBF.RKACCT41.ToString()))
                {
                    DataTable dtResult = objGlobal.dbHandler_Year.GetDataTable(string.Format("SELECT * FROM RKACCT58 WHERE T58F01  = '{0}' OR T58F05 = '{0}' ", objCodeTable.CH_02));

                    if (dtResult != null)
                    {
                        foreach (DataRow dr in dtResult.Rows)
                        {
                            CodeTable objCodeTableT41 = new CodeTable();
                            objCodeTableT41.CH_01 = DBF.RKACCT41.ToString();
                            objCodeTableT41.CH_02 = Convert.ToString(dr["T58F01"]);
                            objCodeTableT41.CH_07 = "A";
                            if (objCommonHandler.listChildCodeTable.Where(i => (i.CH_01.Equals(objCodeTableT41.CH_01) && i.CH_02.Equals(objCodeTableT41.CH_02))).Count() <= 0)
                            {
                                objCommonHandler.listChildCodeTable.Add(objCodeTableT41);
                                objCommonHandler.listCodeTable.Add(objCodeTableT41);
                            }

                            objCodeTableT41 = new CodeTable();
                            objCodeTableT41.CH_01 = DBF.RKACCT41.ToString();
                            objCodeTableT41.CH_02 = Convert.ToString(dr["T58F05"]);
                            objCodeTableT41.CH_07 = "A";
                            if (!string.IsNullOrWhiteSpace(objCodeTableT41.CH_02))
                            {
                                if (objCommonHandler.listChildCodeTable.Where(i => (i.CH_01.Equals(objCodeTableT41.CH_01) && i.CH_02.Equals(objCodeTableT41.CH_02))).Count() <= 0)
                                {
                                    objCommonHandler.listChildCodeTable.Add(objCodeTableT41);
                                    objCommonHandler.listCodeTable.Add(objCodeTableT41);
                                }
                            }
                        }
                    }
                }

                objCommonHandler.Process_ChildOther(DBF.RKACCT41.ToString());
            }
        }
        #endregion

        #region Process RKACCN03 table
        /// <summary>
        /// Registers each N03F10 value from RKACCN03 rows linked on N03F01 or N03F06 as an RKACCN03
        /// entry, then processes that table. These entries leave CH_07 unset.
        /// </summary>
        public void Fill_N03()
        {
            if (objCommonHandler != null && objCommonHandler.listChildCodeTable != null)
            {
                List<CodeTable> tempListForAppendCursor = new List<CodeTable>(objCommonHandler.listChildCodeTable);

                foreach (CodeTable objCodeTable in tempListForAppendCursor.Where(i => i.CH_01 == DBF.RKACCT41.ToString()))
                {
                    DataTable dtResult = objGlobal.dbHandler_Year.GetDataTable(string.Format("SELECT * FROM RKACCN03 WHERE N03F01 = '{0}' OR N03F06 = '{0}' ", objCodeTable.CH_02));

                    if (dtResult != null)
                    {
                        foreach (DataRow dr in dtResult.Rows)
                        {
                            CodeTable objCodeTable1 = new CodeTable();
                            objCodeTable1.CH_01 = DBF.RKACCN03.ToString();
                            objCodeTable1.CH_02 = Convert.ToString(dr["N03F10"]);
                            if (objCommonHandler.listChildCodeTable.Where(i => (i.CH_01.Equals(objCodeTable1.CH_01) && i.CH_02.Equals(objCodeTable1.CH_02))).Count() <= 0)
                            {
                                objCommonHandler.listChildCodeTable.Add(objCodeTable1);
                                objCommonHandler.listCodeTable.Add(objCodeTable1);
                            }
                        }
                    }
                }

                objCommonHandler.Process_ChildOther(DBF.RKACCN03.ToString());
            }
        }
        #endregion

        #region Process RKACCT11 table for HEAP
        /// <summary>
        /// For each RKACCT11 entry, the matching year rows rewrite that entry's CH_02 to FIELD01 +
        /// FIELD08 + FIELD13, and each row's T11F16 is registered as a further RKACCT11 entry. The
        /// copied list shares the CodeTable objects, so the rewrite is visible in
        /// listChildCodeTable. With several rows, the last one's composite wins.
        /// </summary>
        public void Fill_T11_HEAP()
        {
            if (objCommonHandler != null && objCommonHandler.listChildCodeTable != null)
            {
                List<CodeTable> tempListForAppendCursor = new List<CodeTable>(objCommonHandler.listChildCodeTable);

                foreach (CodeTable objCodeTable in tempListForAppendCursor.Where(i => i.CH_01 == DBF.RKACCT11.ToString()))
                {
                    DataTable dtResult = objGlobal.dbHandler_Year.GetDataTable(string.Format("SELECT * FROM RKACCT11 WHERE FIELD01 = '{0}'", objCodeTable.CH_02));

                    if (dtResult != null)
                    {
                        foreach (DataRow dr in dtResult.Rows)
                        {
                            objCodeTable.CH_02 = Convert.ToString(dr["FIELD01"]) + Convert.ToString(dr["FIELD08"]) + Convert.ToString(dr["FIELD13"]);

                            CodeTable objCodeTable1 = new CodeTable();
                            objCodeTable1.CH_01 = DBF.RKACCT11.ToString();
                            objCodeTable1.CH_02 = Convert.ToString(dr["T11F16"]);
                            if (objCommonHandler.listChildCodeTable.Where(i => (i.CH_01.Equals(objCodeTable1.CH_01) && i.CH_02.Equals(objCodeTable1.CH_02))).Count() <= 0)
                            {
                                objCommonHandler.listChildCodeTable.Add(objCodeTable1);
                                objCommonHandler.listCodeTable.Add(objCodeTable1);
                            }
                        }
                    }
                }

                objCommonHandler.Process_ChildOther(DBF.RKACCT11.ToString());
            }
        }
        #endregion

        #region Process RKACCT11 table for Packing
        /// <summary>
        /// For sub-voucher types T5, TA and T7, each RKACCT11 entry's CH_02 is matched against
        /// FIELD01 + FIELD08 + FIELD13. FIELD02 of the first row found goes into the registered
        /// entry's CH_10. RKACCT11 is processed for every sub-voucher type.
        /// </summary>
        public void Fill_T11_TEXTILE()
        {
            if (objCommonHandler != null && objCommonHandler.listChildCodeTable != null)
            {
                List<CodeTable> listT11 = new List<CodeTable>(objCommonHandler.listChildCodeTable);

                if (objParameters.SubVoucherType == "T5" || objParameters.SubVoucherType == "TA" || objParameters.SubVoucherType == "T7")
                {
                    foreach (CodeTable item in listT11.Where(i => i.CH_01 == DBF.RKACCT11.ToString()))
                    {
                        DataTable dtResult = objGlobal.dbHandler_Year.GetDataTable(string.Format("SELECT * FROM RKACCT11 WHERE (FIELD01 + FIELD08 + FIELD13) = '{0}'", item.CH_02));
                        if (dtResult != null)
                        {
                            CodeTable itemInCodeTable = objCommonHandler.listChildCodeTable.Where(i => (i.CH_01.Equals(DBF.RKACCT11.ToString()) && i.CH_02.Equals(item.CH_02))).SingleOrDefault();

                            if (itemInCodeTable != null)
                            {
                                itemInCodeTable.CH_10 = Convert.ToString(dtResult.Rows[0]["FIELD02"]);
                            }
                        }
                    }
                }

                objCommonHandler.Process_ChildOther(DBF.RKACCT11.ToString());
            }
        }
        #endregion

        #region Process RKACCT51 table
        /// <summary>
        /// Registers the RKACCT51 rows of each exported RKACCT41 entry, keyed "T51F01+T51F09", and
        /// then processes RKACCT51.
        /// </summary>
        public void Fill_T51()
        {
            if (objCommonHandler != null && objCommonHandler.listChildCodeTable != null)
            {
                List<CodeTable> tempListForAppendCursor = new List<CodeTable>(objCommonHandler.listChildCodeTable);

                foreach (CodeTable objCodeTable in tempListForAppendCursor.Where(i => i.CH_01 == DBF.RKACCT41.ToString()))
                {
                    string cond = "";
                    string[] splitArray = null;

                    // CH_02 may carry "+"-separated parts: one part matches T51F01; two add
                    // T51F09; three add T51F00. "V001+2" gives "T51F01 = 'V001' AND T51F09 = '2'
                    // ".
                    if (objCodeTable.CH_02.Contains("+"))
                    {
                        splitArray = objCodeTable.CH_02.Split('+');
                    }

                    if (splitArray == null || splitArray.Length == 1 || splitArray.Length == 0)
                    {
                        cond = string.Format("T51F01 = '{0}' ", objCodeTable.CH_02);
                    }
                    else if (splitArray.Length == 2)
                    {
                        cond = string.Format("T51F01 = '{0}' AND T51F09 = '{1}' ", splitArray[0], splitArray[1]);
                    }
                    else if (splitArray.Length == 3)
                    {
                        cond = string.Format("T51F01 = '{0}' AND T51F09 = '{1}' AND T51F00 = '{2}' ", splitArray[0], splitArray[1], splitArray[2]);
                    }

                    DataTable dtResult = objGlobal.dbHandler_Year.GetDataTable(string.Format("SELECT * FROM RKACCT51 WHERE {0} ", cond));

                    if (dtResult != null)
                    {
                        foreach (DataRow dr in dtResult.Rows)
                        {
                            CodeTable objCodeTable1 = new CodeTable();
                            objCodeTable1.CH_01 = DBF.RKACCT51.ToString();
                            objCodeTable1.CH_02 = Convert.ToString(dr["T51F01"]) + "+" + Convert.ToString(dr["T51F09"]);
                            if (objCommonHandler.listChildCodeTable.Where(i => (i.CH_01.Equals(objCodeTable1.CH_01) && i.CH_02.Equals(objCodeTable1.CH_02))).Count() <= 0)
                            {
                                objCommonHandler.listChildCodeTable.Add(objCodeTable1);
                                objCommonHandler.listCodeTable.Add(objCodeTable1);
                            }
                        }
                    }
                }

                objCommonHandler.Process_ChildOther(DBF.RKACCT51.ToString());
            }
        }
        #endregion

        #region Process PetrolPump
        /// <summary>
        /// Process Petrol pump 
        /// </summary>
        public void Fill_PetrolPump()
        {
            // Hands the FIELD01 codes of the UPREAD and UTREAD readings dated inside the year to
            // Process_ChildMain, one table after the other. A table with no rows in that range is
            // skipped.
            DataTable dtResult = objGlobal.dbHandler_Year.GetDataTable(string.Format("SELECT FIELD01 FROM UPREAD WHERE UDATE BETWEEN DATE({0}) AND DATE({1})", objGlobal.objGlobalSetupData.StartDate.ToString("yyyy,MM,dd"), objGlobal.objGlobalSetupData.EndDate.ToString("yyyy,MM,dd")));
            if (dtResult != null && dtResult.Rows.Count > 0)
            {
                List<string> listOfCode = dtResult.AsEnumerable().Select(f => f.Field<string>("FIELD01")).ToList();
                objCommonHandler.Process_ChildMain(DBF.UPREAD.ToString(), listOfCode);
            }

            DataTable dtResult1 = objGlobal.dbHandler_Year.GetDataTable(string.Format("SELECT FIELD01 FROM UTREAD WHERE UDATE BETWEEN DATE({0}) AND DATE({1})", objGlobal.objGlobalSetupData.StartDate.ToString("yyyy,MM,dd"), objGlobal.objGlobalSetupData.EndDate.ToString("yyyy,MM,dd")));
            if (dtResult1 != null && dtResult1.Rows.Count > 0)
            {
                List<string> listOfCode = dtResult1.AsEnumerable().Select(f => f.Field<string>("FIELD01")).ToList();
                objCommonHandler.Process_ChildMain(DBF.UTREAD.ToString(), listOfCode);
            }
        }

        #endregion

        #region Advance Amount
        /// <summary>
        /// Hands the FIELD01 codes of RKACCT03 rows whose FIELD02 date lies within the year to
        /// Process_ChildMain. Nothing happens when no rows match.
        /// </summary>
        public void Fill_T03()
        {
            DataTable dtResult = objGlobal.dbHandler_Year.GetDataTable(string.Format("SELECT FIELD01 FROM RKACCT03 WHERE FIELD02  BETWEEN DATE({0}) AND DATE({1})", objGlobal.objGlobalSetupData.StartDate.ToString("yyyy,MM,dd"), objGlobal.objGlobalSetupData.EndDate.ToString("yyyy,MM,dd")));
            if (dtResult != null && dtResult.Rows.Count > 0)
            {
                List<string> listOfCode = dtResult.AsEnumerable().Select(f => f.Field<string>("FIELD01")).ToList();
                objCommonHandler.Process_ChildMain(DBF.RKACCT03.ToString(), listOfCode);
            }
        }
        #endregion

        #region Process RKACCT45  for M45 table only for Sales Voucher, it will handle child rows too

        /// <summary>
        /// Adds the "E" type RKACCM45 rows for the voucher types of every registered RKACCT41 code.
        /// Every row then in the exported RKACCM45 table is registered as an RKACCM45 entry keyed
        /// FIELD22 + FIELD54, with no duplicate check. With no RKACCT41 entries nothing happens.
        /// </summary>
        public void Fill_M45InCodeCursor()
        {
            DataTable dtRKACCM45 = objGlobal.GetData(DBF.RKACCM45, "SELECT * FROM RKACCM45 WHERE FIELD32 IN ('E','T')  ");

            List<string> listOfVouchers = new List<string>();

            IEnumerable<CodeTable> t41Codes = objCommonHandler.listChildCodeTable.Where(i => i.CH_01 == DBF.RKACCT41.ToString());

            if (t41Codes.Any())
            {
                List<CodeTable> t41CodeList = t41Codes.ToList();
                foreach (CodeTable dr in t41CodeList)
                {
                    DataTable dtT41 = objGlobal.dbHandler_Year.GetDataTable(string.Format("SELECT FIELD98 FROM RKACCT41 WHERE ALLTRIM(FIELD01)='{0}'", dr.CH_02));

                    if (dtT41 != null && dtT41.Rows.Count > 0)
                    {
                        foreach (DataRow row in dtT41.Rows)
                        {
                            string field98 = row["FIELD98"].ConvertToString();
                            // BP, CP and JR map directly to B5, C5 and JR. Other types use SYS10
                            // S10F61, falling back to FIELD15 when that is empty; types unknown to
                            // SYS10 add nothing.
                            if (field98 == "BP" || field98 == "CP" || field98 == "JR")
                            {
                                if (field98 == "BP")
                                {
                                    listOfVouchers.Add("B5");
                                }
                                else if (field98 == "CP")
                                {
                                    listOfVouchers.Add("C5");
                                }
                                else
                                {
                                    listOfVouchers.Add("JR");
                                }
                            }
                            else
                            {
                                RKSYS10 temp = objGlobal.listOfSYS10.Where(i => i.FIELD01 == field98).SingleOrDefault();
                                if (temp != null)
                                {
                                    if (!string.IsNullOrEmpty(temp.S10F61))
                                    {
                                        listOfVouchers.Add(temp.S10F61);
                                    }
                                    else if (!string.IsNullOrEmpty(temp.FIELD15))
                                    {
                                        listOfVouchers.Add(temp.FIELD15);
                                    }
                                }
                            }
                        }
                    }
                }

                foreach (DataRow dr in dtRKACCM45.Rows)
                {
                    if (listOfVouchers.Contains(dr["FIELD22"].ConvertToString()) & dr["FIELD32"].ConvertToString() == "E")
                    {
                        dsDataToExport.Tables[DBF.RKACCM45.ToString()].ImportRow(dr);
                    }
                }

                //adding required values to CodeTable
                foreach (DataRow dr in dsDataToExport.Tables[DBF.RKACCM45.ToString()].Rows)
                {
                    CodeTable objCodeTable = new CodeTable();
                    objCodeTable.CH_01 = DBF.RKACCM45.ToString();
                    objCodeTable.CH_02 = dr["FIELD22"].ConvertToString() + dr["FIELD54"].ConvertToString();
                    objCodeTable.CH_10 = "";
                    objCommonHandler.listChildCodeTable.Add(objCodeTable);
                    objCommonHandler.listCodeTable.Add(objCodeTable);
                }
            }
        }

        #endregion

        #region T43 Code Cursor Fill
        /// <summary>
        /// For a certificate export, the first RKACCT43 row of the entity code registers each
        /// comma-separated code in FIELD04 as an RKACCT43 entry. Its whole FIELD05 value, even when
        /// empty, is registered as an RKACCM01 entry.
        /// </summary>
        public void Fill_T43_CodeCursor()
        {
            DataTable dtResult = objGlobal.dbHandler_Year.GetDataTable(string.Format("SELECT * FROM RKACCT43 WHERE FIELD01 = '{0}'", objParameters.Code_of_Exported_Entity));
            if (dtResult != null && dtResult.Rows.Count > 0)
            {
                string field04 = dtResult.Rows[0]["FIELD04"].ConvertToString();
                string field05 = dtResult.Rows[0]["FIELD05"].ConvertToString();

                string[] codeList = field04.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

                CodeTable objCodeTable;
                foreach (string code in codeList)
                {
                    objCodeTable = new CodeTable();
                    objCodeTable.CH_01 = "RKACCT43";
                    objCodeTable.CH_02 = code;
                    if (objCommonHandler.listChildCodeTable.Where(i => (i.CH_01.Equals(objCodeTable.CH_01) && i.CH_02.Equals(objCodeTable.CH_02))).Count() <= 0)
                    {
                        objCommonHandler.listChildCodeTable.Add(objCodeTable);
                        objCommonHandler.listCodeTable.Add(objCodeTable);
                    }
                }

                objCodeTable = new CodeTable();
                objCodeTable.CH_01 = "RKACCM01";
                objCodeTable.CH_02 = field05;
                if (objCommonHandler.listChildCodeTable.Where(i => (i.CH_01.Equals(objCodeTable.CH_01) && i.CH_02.Equals(objCodeTable.CH_02))).Count() <= 0)
                {
                    objCommonHandler.listChildCodeTable.Add(objCodeTable);
                    objCommonHandler.listCodeTable.Add(objCodeTable);
                }
            }
        }
        #endregion

        #region Code Gen : Fill M24
        /// <summary>
        /// For each registered RKACCM24 code, FIELD22 must hold "master tables#transaction tables",
        /// each side a comma list. The RKACCM25 rows with that code in FIELD31 supply master codes
        /// (FIELD01) and transaction codes (FIELD02), each cut into pieces by SplitInChunk(8). Each
        /// table named must have a SYS14 row, whose FIELD07 gives the column to search.
        /// </summary>
        public void Fill_M24()
        {
            if (objCommonHandler != null && objCommonHandler.listChildCodeTable != null)
            {
                List<CodeTable> tempListForAppendCursor = new List<CodeTable>(objCommonHandler.listChildCodeTable);

                foreach (CodeTable objCodeTable in tempListForAppendCursor.Where(i => i.CH_01 == DBF.RKACCM24.ToString()))
                {
                    string matching = objGlobal.dbHandler_Year.GetFieldValue(string.Format("SELECT FIELD22 FROM RKACCM24 WHERE FIELD01 = '{0}'", objCodeTable.CH_02)).ConvertToString();

                    if (!string.IsNullOrWhiteSpace(matching))
                    {
                        string[] mstDBFArr = matching.Split(new char[] { '#' })[0].Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        string[] txnDBFArr = matching.Split(new char[] { '#' })[1].Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

                        DataTable dtResult = objGlobal.GetData(DBF.RKACCM25, string.Format("SELECT * FROM RKACCM25 WHERE FIELD31 = '{0}'", objCodeTable.CH_02));

                        if (dtResult != null && dtResult.Rows.Count > 0)
                        {
                            foreach (DataRow dr in dtResult.Rows)
                            {
                                List<string> listOfMasterCode = dr["FIELD01"].ConvertToString().SplitInChunk(8);
                                List<string> listOfTrnaCode = dr["FIELD02"].ConvertToString().SplitInChunk(8);

                                foreach (string code in listOfMasterCode)
                                {
                                    foreach (string dbfName in mstDBFArr)
                                    {
                                        RKSYS14 sys14 = objGlobal.listOfSYS14.Where(i => i.FIELD01 == dbfName).SingleOrDefault();

                                        // The tables are tried in the order listed, and the first
                                        // table that holds the code gets the entry. The loop
                                        // breaks there whether the entry is new or already
                                        // registered. With "RKACCM01,RKACCM21#RKACCT41", a master
                                        // code found in RKACCM01 is never checked against
                                        // RKACCM21.
                                        if (objGlobal.dbHandler_Year.RecordExist(string.Format("SELECT COUNT(*) FROM {0} WHERE {1} = '{2}'", dbfName, sys14.FIELD07, code)))
                                        {
                                            CodeTable objCodeTable1 = new CodeTable();
                                            objCodeTable1.CH_01 = dbfName;
                                            objCodeTable1.CH_02 = code;
                                            if (objCommonHandler.listChildCodeTable.Where(i => (i.CH_01.Equals(objCodeTable1.CH_01) && i.CH_02.Equals(objCodeTable1.CH_02))).Count() <= 0)
                                            {
                                                objCommonHandler.listChildCodeTable.Add(objCodeTable1);
                                                objCommonHandler.listCodeTable.Add(objCodeTable1);
                                                break;
                                            }
                                            else
                                            {
                                                break;
                                            }
                                        }
                                    }
                                }

                                foreach (string code in listOfTrnaCode)
                                {
                                    foreach (string dbfName in txnDBFArr)
                                    {
                                        RKSYS14 sys14 = objGlobal.listOfSYS14.Where(i => i.FIELD01 == dbfName).SingleOrDefault();

                                        if (objGlobal.dbHandler_Year.RecordExist(string.Format("SELECT COUNT(*) FROM {0} WHERE {1} = '{2}'", dbfName, sys14.FIELD07, code)))
                                        {
                                            CodeTable objCodeTable1 = new CodeTable();
                                            objCodeTable1.CH_01 = dbfName;
                                            objCodeTable1.CH_02 = code;
                                            if (objCommonHandler.listChildCodeTable.Where(i => (i.CH_01.Equals(objCodeTable1.CH_01) && i.CH_02.Equals(objCodeTable1.CH_02))).Count() <= 0)
                                            {
                                                objCommonHandler.listChildCodeTable.Add(objCodeTable1);
                                                objCommonHandler.listCodeTable.Add(objCodeTable1);
                                                break;
                                            }
                                            else
                                            {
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
        #endregion
    }
}
