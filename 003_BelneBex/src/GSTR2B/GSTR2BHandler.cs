/*
 * Turns GSTR2B JSON into a DataSet of per-section tables, which DbHandler.CreateDBFFilesGSTR2B
 * then writes out as DBF files. The JSON can come from one file, from a folder of wrapper files or
 * from a string. Each public entry point opens a new DbHandler in the shared dbH field,
 * deserializes the JSON and closes dbH.conManager in its finally block. The MMYYYY period in
 * rtnprd picks the model layout: October 2024 onward goes through PrepareDataSetFromJsonNew,
 * unless GSTR2BOLD.TXT exists in the working directory. Each preparation method adds period,
 * file-name and marker columns to every table, and failures are logged and returned as false or
 * null rather than thrown.
 */
using BelneBex.Class;
using BelneBex.GSTR2;
using BelneBex.GSTR2BNew;
using Newtonsoft.Json;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace BelneBex.GSTR2B
{
    /// <summary>
    /// Holds only a database path between calls. Each public entry point builds its own DbHandler
    /// from that path and stores it in dbH, so calls on one instance are meant to run one after
    /// another, not at the same time.
    /// </summary>
    public class GSTR2BHandler
    {
        /// <summary>
        /// Passed to every DbHandler this class creates. It is set once in the constructor and not
        /// changed afterwards.
        /// </summary>
        private string _dbPath = "";
        /// <summary>
        /// Replaced by a new DbHandler at the start of each entry point. It still refers to that
        /// handler after conManager.Close has been called on it in finally. The preparation methods
        /// never touch it.
        /// </summary>
        public DbHandler dbH = null;

        /// <summary>
        /// Only stores the path; no DbHandler is created until an import method runs.
        /// </summary>
        public GSTR2BHandler(string dbPath)
        {
            _dbPath = dbPath;
        }

        /// <summary>
        /// Read json data from file and create dbf files from the data.
        /// </summary>
        public bool ReadJsonAndCreateDBF(string filePath, string zipName, string gstin, bool isOld)
        {
            // Returns true only when CreateDBFFilesGSTR2B reports success. A missing file or a
            // failed connection returns false with nothing logged. A GSTIN mismatch, an empty
            // result and any exception are logged.
            bool isSuccess = false;
            try
            {
                if (File.Exists(filePath))
                {
                    // The handler is created before the file is read, so any later failure still
                    // passes through finally, which closes its conManager.
                    dbH = new DbHandler(_dbPath, "");
                    if (dbH.isConnected == true)
                    {
                        string jsonData = File.ReadAllText(filePath);
                        // This parse is used only for the GSTIN and period checks; the chosen
                        // preparation method deserializes the same text again into its own model.
                        MGSTR2B objData = JsonConvert.DeserializeObject<MGSTR2B>(jsonData);
                        // isOld skips the company check, so an older file is imported whatever
                        // GSTIN it carries. Otherwise both values are trimmed and compared
                        // case-sensitively. A null gstin, a null parse result or missing data
                        // throws here and ends in the catch, returning false.
                        if (isOld == true || gstin.Trim() == objData.data.gstin.Trim())
                        {
                            // Starts on the older layout, so a missing or wrong-length rtnprd
                            // always takes the older path.
                            bool isNewData = false;
                            if (!string.IsNullOrWhiteSpace(objData.data.rtnprd) &&
                                objData.data.rtnprd.Length == 6)
                            {
                                int month = 0;
                                int year = 0;
                                // rtnprd is read as MMYYYY: "102024" gives month 10 and year 2024.
                                // Non-digit text makes Convert.ToInt16 throw, which the catch
                                // below logs before false is returned.
                                month = Convert.ToInt16(objData.data.rtnprd.Substring(0, 2));
                                year = Convert.ToInt16(objData.data.rtnprd.Substring(2, 4));
                                // Worked cases: "102024" and "012025" are new. "092024" stays old,
                                // because month 9 fails the first test and 2024 fails the second.
                                if ((year >= 2024 && month >= 10) || year > 2024)
                                    isNewData = true;
                                // GSTR2BOLD.TXT is looked up relative to the process working
                                // directory, and its presence alone forces the older layout for
                                // every period. Its contents are never read.
                                if (File.Exists("GSTR2BOLD.TXT"))
                                    isNewData = false;
                            }

                            if (isNewData == true)
                            {
                                // zipName goes into the FileName column of every row. The newer
                                // path uses the MGSTR2BNew models and the builders'
                                // GetDataTableFromJsonModelNew methods.
                                isSuccess = dbH.CreateDBFFilesGSTR2B(PrepareDataSetFromJsonNew(jsonData, zipName));
                            }
                            else
                            {
                                // Also taken for periods before October 2024 and whenever rtnprd
                                // is blank or not six characters long.
                                isSuccess = dbH.CreateDBFFilesGSTR2B(PrepareDataSetFromJson(jsonData, zipName));
                            }
                            
                            // Any false result from CreateDBFFilesGSTR2B, including one caused by
                            // a null DataSet from a failed preparation, is logged with this
                            // empty-month text.
                            if (isSuccess == false)
                            {
                                GlobalClass.WriteLog("No Record Found For This Month", GlobalClass.LogType.Error);
                            }
                        }
                        else
                        {
                            isSuccess = false;
                            GlobalClass.WriteLog("Invalid Company Data Found.", GlobalClass.LogType.Error);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so the caller sees only the false return.
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            finally
            {
                // Runs on every path, including the early exits and exceptions. The null checks
                // cover a call in which dbH was never assigned.
                if (dbH != null && dbH.conManager != null)
                {
                    dbH.conManager.Close();
                }
            }

            return isSuccess;
        }

        /// <summary>
        /// Export DBF from GSTR2B Json.
        /// </summary>
        public bool ExportDBF(string gstin, string jsonData, ref string errMsg)
        {
            // Follows the same flow as ReadJsonAndCreateDBF but takes the JSON text directly,
            // always requires a GSTIN match, and reports problems through errMsg rather than the
            // log. errMsg is left untouched on success and when the connection fails.
            bool isSuccess = false;
            try
            {
                dbH = new DbHandler(_dbPath, "");
                if (dbH.isConnected == true)
                {
                    // Checks run in a fixed order: a null parse result, then present data, then an
                    // error object, then a generic message. A payload carrying both data and error
                    // is therefore treated as data.
                    MGSTR2B objData = JsonConvert.DeserializeObject<MGSTR2B>(jsonData);
                    if (objData == null)
                    {
                        errMsg = "Invalid json data found.";
                    }
                    else if (objData.data != null)
                    {
                        // A null gstin on either side throws; the catch then puts the exception
                        // text into errMsg.
                        if (gstin.Trim() == objData.data.gstin.Trim())
                        {
                            // Same period rule as in ReadJsonAndCreateDBF: October 2024 onward is
                            // new, unless GSTR2BOLD.TXT is present.
                            bool isNewData = false;
                            if (!string.IsNullOrWhiteSpace(objData.data.rtnprd) &&
                                objData.data.rtnprd.Length == 6)
                            {
                                int month = 0;
                                int year = 0;
                                month = Convert.ToInt16(objData.data.rtnprd.Substring(0, 2));
                                year = Convert.ToInt16(objData.data.rtnprd.Substring(2, 4));
                                if ((year >= 2024 && month >= 10) || year > 2024)
                                    isNewData = true;
                                if (File.Exists("GSTR2BOLD.TXT"))
                                    isNewData = false;
                            }

                            if (isNewData == true)
                            {
                                // The empty zipName leaves an empty string in the FileName column
                                // of every row.
                                isSuccess = dbH.CreateDBFFilesGSTR2B(PrepareDataSetFromJsonNew(jsonData, ""));
                            }
                            else
                            {
                                isSuccess = dbH.CreateDBFFilesGSTR2B(PrepareDataSetFromJson(jsonData, ""));
                            }

                            if (isSuccess == false)
                            {
                                errMsg = "No Record Found For This Month";
                            }
                        }
                        else
                        {
                            errMsg = "Invalid Company Data Found.";
                        }
                    }
                    else if (objData.error != null)
                    {
                        // Joins the error code and message with a colon and no spaces, for example
                        // "E01:Some text".
                        errMsg = objData.error.error_cd + ":" + objData.error.message;
                    }
                    else
                    {
                        errMsg = "Invalid json data found.";
                    }

                }

            }
            catch (Exception ex)
            {
                // The caller gets the exception text, and the full exception is also logged.
                errMsg = ex.Message;
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            finally
            {
                if (dbH != null && dbH.conManager != null)
                {
                    dbH.conManager.Close();
                }
            }

            return isSuccess;
        }

        /// <summary>
        /// Json Data is prepared into Dataset to create dbf files.
        /// </summary>
        public DataSet PrepareDataSetFromJson(string jsonData, string zipName)
        {
            // Returns null for null or empty JSON, a null parse result or any exception. Otherwise
            // it returns one table per present, non-empty section, in the order B2B, CDNR, B2BA,
            // CDNRA, IMPG, IMPGSEZ, ECOM.
            try
            {
                if (String.IsNullOrEmpty(jsonData))
                {
                    return null;
                }

                DataSet resultDs = null;
                // Parsed again from text, independent of any parse the caller has already done.
                MGSTR2B objGstr2B = JsonConvert.DeserializeObject<MGSTR2B>(jsonData);
                if (objGstr2B != null)
                {
                    resultDs = new DataSet();
                    #region B2B
                    // data and docdata must be non-null, or this dereference throws and the catch
                    // returns null. Sections that are null or yield no rows are left out, so a
                    // DataSet with zero tables is possible.
                    if (objGstr2B.data.docdata.b2b != null)
                    {
                        // Each section gets a freshly built table, and nothing is shared between
                        // sections.
                        DataTable dt = new G2BB2B().GetDataTableFromJsonModel(objGstr2B.data.docdata.b2b);
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            // The three columns go after the builder's own columns. The builder's
                            // table must not already contain fp, FileName or A_B, or Columns.Add
                            // throws and the whole DataSet is lost to the catch.
                            dt.Columns.Add("fp", typeof(string));
                            dt.Columns.Add("FileName", typeof(string));
                            dt.Columns.Add("A_B", typeof(string));

                            // ToList copies the rows into a List so that List.ForEach can run.
                            // Each of the three passes sets one column on every row.
                            dt.Rows.Cast<DataRow>().ToList().ForEach(r =>
                              {
                                  // fp reorders MMYYYY into YYYYMM: rtnprd "102024" gives "2024" +
                                  // "10" = "202410". rtnprd must have at least six characters, or
                                  // Substring throws and the method returns null.
                                  r.SetField<string>("fp", objGstr2B.data.rtnprd.Substring(2, 4) + objGstr2B.data.rtnprd.Substring(0, 2));
                              }
                            );

                            dt.Rows.Cast<DataRow>().ToList().ForEach(r =>
                              {
                                  // Every row of every section gets the same zipName value.
                                  r.SetField<string>("FileName", zipName);
                              }
                            );

                            dt.Rows.Cast<DataRow>().ToList().ForEach(r =>
                              {
                                  // A_B is "B" for every row of every section in all three
                                  // preparation methods.
                                  r.SetField<string>("A_B", "B");
                              }
                            );
                            // A table is added only when it has rows, so an empty section list
                            // produces no table rather than an empty one.
                            resultDs.Tables.Add(dt);
                        }

                    }
                    #endregion

                    #region CDNR
                    if (objGstr2B.data.docdata.cdnr != null)
                    {
                        // Uses the same stamping steps as B2B; only the builder and the source
                        // list differ.
                        DataTable dt = new G2BCDNR().GetDataTableFromJsonModel(objGstr2B.data.docdata.cdnr);
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            dt.Columns.Add("fp", typeof(string));
                            dt.Columns.Add("FileName", typeof(string));
                            dt.Columns.Add("A_B", typeof(string));

                            dt.Rows.Cast<DataRow>().ToList().ForEach(r =>
                            {
                                r.SetField<string>("fp", objGstr2B.data.rtnprd.Substring(2, 4) + objGstr2B.data.rtnprd.Substring(0, 2));
                            }
                            );

                            dt.Rows.Cast<DataRow>().ToList().ForEach(r =>
                            {
                                r.SetField<string>("FileName", zipName);
                            }
                            );

                            dt.Rows.Cast<DataRow>().ToList().ForEach(r =>
                            {
                                r.SetField<string>("A_B", "B");
                            }
                            );
                            resultDs.Tables.Add(dt);
                        }

                    }
                    #endregion

                    #region B2BA
                    if (objGstr2B.data.docdata.b2ba != null)
                    {
                        // Uses the B2BA builder; this table follows CDNR here but follows B2B in
                        // PrepareDataSetFromJsonNew.
                        DataTable dt = new G2BB2BA().GetDataTableFromJsonModel(objGstr2B.data.docdata.b2ba);
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            dt.Columns.Add("fp", typeof(string));
                            dt.Columns.Add("FileName", typeof(string));
                            dt.Columns.Add("A_B", typeof(string));

                            dt.Rows.Cast<DataRow>().ToList().ForEach(r =>
                            {
                                r.SetField<string>("fp", objGstr2B.data.rtnprd.Substring(2, 4) + objGstr2B.data.rtnprd.Substring(0, 2));
                            }
                            );

                            dt.Rows.Cast<DataRow>().ToList().ForEach(r =>
                            {
                                r.SetField<string>("FileName", zipName);
                            }
                            );

                            dt.Rows.Cast<DataRow>().ToList().ForEach(r =>
                            {
                                r.SetField<string>("A_B", "B");
                            }
                            );
                            resultDs.Tables.Add(dt);
                        }

                    }
                    #endregion

                    #region CDNRA
                    if (objGstr2B.data.docdata.cdnra != null)
                    {
                        // Only this older method builds a CDNRA table; the other two preparation
                        // methods never read cdnra.
                        DataTable dt = new G2BCDNRA().GetDataTableFromJsonModel(objGstr2B.data.docdata.cdnra);
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            dt.Columns.Add("fp", typeof(string));
                            dt.Columns.Add("FileName", typeof(string));
                            dt.Columns.Add("A_B", typeof(string));

                            dt.Rows.Cast<DataRow>().ToList().ForEach(r =>
                            {
                                r.SetField<string>("fp", objGstr2B.data.rtnprd.Substring(2, 4) + objGstr2B.data.rtnprd.Substring(0, 2));
                            }
                            );

                            dt.Rows.Cast<DataRow>().ToList().ForEach(r =>
                            {
                                r.SetField<string>("FileName", zipName);
                            }
                            );

                            dt.Rows.Cast<DataRow>().ToList().ForEach(r =>
                            {
                                r.SetField<string>("A_B", "B");
                            }
                            );
                            resultDs.Tables.Add(dt);
                        }

                    }
                    #endregion

                    #region IMPG
                    if (objGstr2B.data.docdata.impg != null)
                    {
                        // IMPG rows are stamped with the same three columns as the other sections.
                        DataTable dt = new G2BIMPG().GetDataTableFromJsonModel(objGstr2B.data.docdata.impg);
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            dt.Columns.Add("fp", typeof(string));
                            dt.Columns.Add("FileName", typeof(string));
                            dt.Columns.Add("A_B", typeof(string));

                            dt.Rows.Cast<DataRow>().ToList().ForEach(r =>
                            {
                                r.SetField<string>("fp", objGstr2B.data.rtnprd.Substring(2, 4) + objGstr2B.data.rtnprd.Substring(0, 2));
                            }
                            );

                            dt.Rows.Cast<DataRow>().ToList().ForEach(r =>
                            {
                                r.SetField<string>("FileName", zipName);
                            }
                            );

                            dt.Rows.Cast<DataRow>().ToList().ForEach(r =>
                            {
                                r.SetField<string>("A_B", "B");
                            }
                            );
                            resultDs.Tables.Add(dt);
                        }

                    }
                    #endregion

                    #region IMPGSEZ
                    if (objGstr2B.data.docdata.impgsez != null)
                    {
                        // This older layout uses G2BIMPGSEZ, while PrepareDataSetFromJsonNew uses
                        // the separate G2BIMPGSEZNew class.
                        DataTable dt = new G2BIMPGSEZ().GetDataTableFromJsonModel(objGstr2B.data.docdata.impgsez);
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            dt.Columns.Add("fp", typeof(string));
                            dt.Columns.Add("FileName", typeof(string));
                            dt.Columns.Add("A_B", typeof(string));

                            dt.Rows.Cast<DataRow>().ToList().ForEach(r =>
                            {
                                r.SetField<string>("fp", objGstr2B.data.rtnprd.Substring(2, 4) + objGstr2B.data.rtnprd.Substring(0, 2));
                            }
                            );

                            dt.Rows.Cast<DataRow>().ToList().ForEach(r =>
                            {
                                r.SetField<string>("FileName", zipName);
                            }
                            );

                            dt.Rows.Cast<DataRow>().ToList().ForEach(r =>
                            {
                                r.SetField<string>("A_B", "B");
                            }
                            );
                            resultDs.Tables.Add(dt);
                        }
                    }
                    #endregion

                    #region ECOM
                    if (objGstr2B.data.docdata.ecom != null)
                    {
                        // ecom is passed to the same G2BB2B builder used for B2B above, so its
                        // table has that builder's shape. The newer layout uses G2BECOM instead.
                        DataTable dt = new G2BB2B().GetDataTableFromJsonModel(objGstr2B.data.docdata.ecom);
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            dt.Columns.Add("fp", typeof(string));
                            dt.Columns.Add("FileName", typeof(string));
                            dt.Columns.Add("A_B", typeof(string));

                            dt.Rows.Cast<DataRow>().ToList().ForEach(r =>
                            {
                                r.SetField<string>("fp", objGstr2B.data.rtnprd.Substring(2, 4) + objGstr2B.data.rtnprd.Substring(0, 2));
                            }
                            );

                            dt.Rows.Cast<DataRow>().ToList().ForEach(r =>
                            {
                                r.SetField<string>("FileName", zipName);
                            }
                            );

                            dt.Rows.Cast<DataRow>().ToList().ForEach(r =>
                            {
                                r.SetField<string>("A_B", "B");
                            }
                            );
                            resultDs.Tables.Add(dt);
                        }

                    }
                    #endregion
                }

                // Null only when the parse gave null; otherwise the DataSet may still hold zero
                // tables.
                return resultDs;
            }
            catch (Exception ex)
            {
                // Any exception, such as a short rtnprd or missing docdata, discards the tables
                // already built and returns null.
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                return null;
            }
        }

        /// <summary>
        /// Json Data is prepared into Dataset to create dbf files.
        /// </summary>
        public DataSet PrepareDataSetFromJsonNew(string jsonData, string zipName)
        {
            // Mirrors PrepareDataSetFromJson over MGSTR2BNew, using each builder's
            // GetDataTableFromJsonModelNew. It covers six sections in the order B2B, B2BA, CDNR,
            // IMPG, IMPGSEZ, ECOM, with no CDNRA.
            try
            {
                if (String.IsNullOrEmpty(jsonData))
                {
                    return null;
                }

                DataSet resultDs = null;
                // The choice of this method rests on the callers' period check; here rtnprd is
                // read only to build fp.
                MGSTR2BNew objGstr2B = JsonConvert.DeserializeObject<MGSTR2BNew>(jsonData);
                if (objGstr2B != null)
                {
                    resultDs = new DataSet();
                    #region B2B
                    // data and docdata must be present in the newer model too, or the catch
                    // returns null.
                    if (objGstr2B.data.docdata.b2b != null)
                    {
                        DataTable dt = new G2BB2B().GetDataTableFromJsonModelNew(objGstr2B.data.docdata.b2b);
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            dt.Columns.Add("fp", typeof(string));
                            dt.Columns.Add("FileName", typeof(string));
                            dt.Columns.Add("A_B", typeof(string));

                            dt.Rows.Cast<DataRow>().ToList().ForEach(r =>
                            {
                                // Same MMYYYY to YYYYMM reorder: "042025" gives "202504".
                                r.SetField<string>("fp", objGstr2B.data.rtnprd.Substring(2, 4) + objGstr2B.data.rtnprd.Substring(0, 2));
                            }
                            );

                            dt.Rows.Cast<DataRow>().ToList().ForEach(r =>
                            {
                                r.SetField<string>("FileName", zipName);
                            }
                            );

                            dt.Rows.Cast<DataRow>().ToList().ForEach(r =>
                            {
                                r.SetField<string>("A_B", "B");
                            }
                            );
                            resultDs.Tables.Add(dt);
                        }

                    }
                    #endregion

                    #region B2BA
                    if (objGstr2B.data.docdata.b2ba != null)
                    {
                        // Amendment rows from b2ba use the New method of the same G2BB2BA class as
                        // the older layout.
                        DataTable dt = new G2BB2BA().GetDataTableFromJsonModelNew(objGstr2B.data.docdata.b2ba);
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            dt.Columns.Add("fp", typeof(string));
                            dt.Columns.Add("FileName", typeof(string));
                            dt.Columns.Add("A_B", typeof(string));

                            dt.Rows.Cast<DataRow>().ToList().ForEach(r =>
                            {
                                r.SetField<string>("fp", objGstr2B.data.rtnprd.Substring(2, 4) + objGstr2B.data.rtnprd.Substring(0, 2));
                            }
                            );

                            dt.Rows.Cast<DataRow>().ToList().ForEach(r =>
                            {
                                r.SetField<string>("FileName", zipName);
                            }
                            );

                            dt.Rows.Cast<DataRow>().ToList().ForEach(r =>
                            {
                                r.SetField<string>("A_B", "B");
                            }
                            );
                            resultDs.Tables.Add(dt);
                        }

                    }
                    #endregion

                    #region CDNR
                    if (objGstr2B.data.docdata.cdnr != null)
                    {
                        // Credit and debit note rows from cdnr get the same three columns.
                        DataTable dt = new G2BCDNR().GetDataTableFromJsonModelNew(objGstr2B.data.docdata.cdnr);
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            dt.Columns.Add("fp", typeof(string));
                            dt.Columns.Add("FileName", typeof(string));
                            dt.Columns.Add("A_B", typeof(string));

                            dt.Rows.Cast<DataRow>().ToList().ForEach(r =>
                            {
                                r.SetField<string>("fp", objGstr2B.data.rtnprd.Substring(2, 4) + objGstr2B.data.rtnprd.Substring(0, 2));
                            }
                            );

                            dt.Rows.Cast<DataRow>().ToList().ForEach(r =>
                            {
                                r.SetField<string>("FileName", zipName);
                            }
                            );

                            dt.Rows.Cast<DataRow>().ToList().ForEach(r =>
                            {
                                r.SetField<string>("A_B", "B");
                            }
                            );
                            resultDs.Tables.Add(dt);
                        }

                    }
                    #endregion

                    #region IMPG
                    if (objGstr2B.data.docdata.impg != null)
                    {
                        // IMPG uses the New method of the same G2BIMPG class as the older layout.
                        DataTable dt = new G2BIMPG().GetDataTableFromJsonModelNew(objGstr2B.data.docdata.impg);
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            dt.Columns.Add("fp", typeof(string));
                            dt.Columns.Add("FileName", typeof(string));
                            dt.Columns.Add("A_B", typeof(string));

                            dt.Rows.Cast<DataRow>().ToList().ForEach(r =>
                            {
                                r.SetField<string>("fp", objGstr2B.data.rtnprd.Substring(2, 4) + objGstr2B.data.rtnprd.Substring(0, 2));
                            }
                            );

                            dt.Rows.Cast<DataRow>().ToList().ForEach(r =>
                            {
                                r.SetField<string>("FileName", zipName);
                            }
                            );

                            dt.Rows.Cast<DataRow>().ToList().ForEach(r =>
                            {
                                r.SetField<string>("A_B", "B");
                            }
                            );
                            resultDs.Tables.Add(dt);
                        }

                    }
                    #endregion

                    #region IMPGSEZ
                    if (objGstr2B.data.docdata.impgsez != null)
                    {
                        // Unlike the other sections, IMPGSEZ uses its own G2BIMPGSEZNew class
                        // rather than a New method on G2BIMPGSEZ.
                        DataTable dt = new G2BIMPGSEZNew().GetDataTableFromJsonModelNew(objGstr2B.data.docdata.impgsez);
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            dt.Columns.Add("fp", typeof(string));
                            dt.Columns.Add("FileName", typeof(string));
                            dt.Columns.Add("A_B", typeof(string));

                            dt.Rows.Cast<DataRow>().ToList().ForEach(r =>
                            {
                                r.SetField<string>("fp", objGstr2B.data.rtnprd.Substring(2, 4) + objGstr2B.data.rtnprd.Substring(0, 2));
                            }
                            );

                            dt.Rows.Cast<DataRow>().ToList().ForEach(r =>
                            {
                                r.SetField<string>("FileName", zipName);
                            }
                            );

                            dt.Rows.Cast<DataRow>().ToList().ForEach(r =>
                            {
                                r.SetField<string>("A_B", "B");
                            }
                            );
                            resultDs.Tables.Add(dt);
                        }

                    }
                    #endregion

                    #region ECOM
                    if (objGstr2B.data.docdata.ecom != null)
                    {
                        // ECOM has its own G2BECOM builder here, unlike the two older-model
                        // methods.
                        DataTable dt = new G2BECOM().GetDataTableFromJsonModelNew(objGstr2B.data.docdata.ecom);
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            dt.Columns.Add("fp", typeof(string));
                            dt.Columns.Add("FileName", typeof(string));
                            dt.Columns.Add("A_B", typeof(string));

                            dt.Rows.Cast<DataRow>().ToList().ForEach(r =>
                            {
                                r.SetField<string>("fp", objGstr2B.data.rtnprd.Substring(2, 4) + objGstr2B.data.rtnprd.Substring(0, 2));
                            }
                            );

                            dt.Rows.Cast<DataRow>().ToList().ForEach(r =>
                            {
                                // zipName is empty when the call comes from ExportDBF.
                                r.SetField<string>("FileName", zipName);
                            }
                            );

                            dt.Rows.Cast<DataRow>().ToList().ForEach(r =>
                            {
                                r.SetField<string>("A_B", "B");
                            }
                            );
                            resultDs.Tables.Add(dt);
                        }

                    }
                    #endregion
                }

                // Same contract as the older method: null on a null parse, otherwise possibly zero
                // tables.
                return resultDs;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                // Tables built before the exception are discarded along with the DataSet.
                return null;
            }
        }

        /// <summary>
        /// Read json data from files in a folder and create dbf files from the data.
        /// </summary>
        public bool ReadJsonAndCreateDBF_New(string filePath, string gstin)
        {
            // Imports every *.json file in a folder. Each file wraps a list of sections. A section
            // with status 1 carries a whole GSTR2B document as a JSON string in sec_data, which is
            // prepared and written by its own CreateDBFFilesGSTR2B call. Other sections with error
            // text are collected and shown once in a message box.
            bool isSuccess = false;
            // Collects one "name : error" line per failed section across all files in the folder.
            string errMsg = "";
            try
            {
                // Directory.GetFiles throws when the folder is missing, and the exception is
                // caught and logged. A folder with no JSON files returns false without creating a
                // DbHandler.
                if (Directory.GetFiles(filePath, "*.json").Length > 0)
                {
                    dbH = new DbHandler(_dbPath, "");
                    if (dbH.isConnected == true)
                    {
                        DirectoryInfo directoryInfo = new DirectoryInfo(filePath);
                        // Files are handled one at a time on the same connection. An exception in
                        // one file stops the loop for all remaining files.
                        foreach (FileInfo fileInfo in directoryInfo.GetFiles("*.json"))
                        {
                            string jsonData = "";
                            string jsonText = File.ReadAllText(Path.Combine(filePath, fileInfo.ToString()));
                            // The outer wrapper carries ret_period and the list of sections; it is
                            // parsed with the GSTR2A model.
                            GSTR2A objData = JsonConvert.DeserializeObject<GSTR2A>(jsonText);
                            if (objData != null)
                            {
                                // A wrapper whose data list is null throws here, and the catch
                                // ends processing of the whole folder.
                                foreach (GSTR2A_SectionData objSec in objData.data)
                                {
                                    // Only status 1 is imported. Sections with any other status
                                    // and a blank error are skipped without a message.
                                    if (objSec.status == 1)
                                    {
                                        jsonData = objSec.sec_data;
                                        MGSTR2B objData2 = JsonConvert.DeserializeObject<MGSTR2B>(jsonData);
                                        objData2.data.rtnprd = objData.ret_period;
                                        // ret_period overrides the payload's rtnprd inside
                                        // PrepareDataSetFromJson_New, so fp follows the wrapper's
                                        // period. isSuccess is reassigned for every section, so
                                        // the return value reflects only the last section written.
                                        isSuccess = dbH.CreateDBFFilesGSTR2B(PrepareDataSetFromJson_New(jsonData, filePath, fileInfo.ToString(), objData.ret_period));
                                    }
                                    else if (!string.IsNullOrWhiteSpace(objSec.error))
                                    {
                                        // Each failed section adds its own line, so errors from
                                        // several files appear together in one message.
                                        errMsg = errMsg + objSec.name + " : " + objSec.error + Environment.NewLine;
                                    }
                                }
                            }
                            else
                            {
                                // Sets false for this file only; a later file's section can set
                                // isSuccess back to true.
                                isSuccess = false;
                                GlobalClass.WriteLog("Invalid Json File Found.", GlobalClass.LogType.Error);
                            }

                        }

                    }
                }

            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            finally
            {
                // Runs in finally, so collected section errors are shown even after an exception
                // stopped the loop.
                if (!String.IsNullOrEmpty(errMsg))
                {
                    // MessageBox.Show is modal, so the connection below is closed only after the
                    // user dismisses the box.
                    MessageBox.Show(errMsg, "GSTR2B Download", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }

                if (dbH != null && dbH.conManager != null)
                {
                    dbH.conManager.Close();
                }
            }

            return isSuccess;
        }

        /// <summary>
        /// Json Data is prepared into Dataset to create dbf files.
        /// </summary>
        public DataSet PrepareDataSetFromJson_New(string jsonData, string path, string fileName, string retPeriod)
        {
            // Older-model preparation for one section payload, with four sections in the order
            // B2B, CDNR, B2BA, ECOM. FileName is filled from fileName, and there are no CDNRA,
            // IMPG or IMPGSEZ tables.
            try
            {
                if (String.IsNullOrEmpty(jsonData))
                {
                    return null;
                }

                DataSet resultDs = null;
                MGSTR2B objGstr2B = JsonConvert.DeserializeObject<MGSTR2B>(jsonData);
                if (objGstr2B != null)
                {
                    // The replacement must itself be MMYYYY. A wrapper ret_period of "102024"
                    // gives fp "202410" in every table below.
                    if (!string.IsNullOrWhiteSpace(retPeriod))
                        objGstr2B.data.rtnprd = retPeriod;
                    resultDs = new DataSet();
                    #region B2B
                    // The payload's data and docdata must be non-null, or the catch returns null
                    // and that section writes nothing.
                    if (objGstr2B.data.docdata.b2b != null)
                    {
                        DataTable dt = new G2BB2B().GetDataTableFromJsonModel(objGstr2B.data.docdata.b2b);
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            dt.Columns.Add("fp", typeof(string));
                            dt.Columns.Add("FileName", typeof(string));
                            dt.Columns.Add("A_B", typeof(string));

                            dt.Rows.Cast<DataRow>().ToList().ForEach(r =>
                            {
                                // The period comes from retPeriod when given, else from the rtnprd
                                // inside sec_data, using the same MMYYYY to YYYYMM conversion.
                                r.SetField<string>("fp", objGstr2B.data.rtnprd.Substring(2, 4) + objGstr2B.data.rtnprd.Substring(0, 2));
                            }
                            );

                            dt.Rows.Cast<DataRow>().ToList().ForEach(r =>
                            {
                                // Every row gets the fileName argument here, not a zip name.
                                r.SetField<string>("FileName", fileName);
                            }
                            );

                            dt.Rows.Cast<DataRow>().ToList().ForEach(r =>
                            {
                                r.SetField<string>("A_B", "B");
                            }
                            );
                            resultDs.Tables.Add(dt);
                        }

                    }
                    #endregion

                    #region CDNR
                    if (objGstr2B.data.docdata.cdnr != null)
                    {
                        // CDNR comes second here, ahead of B2BA, matching the older method's
                        // order.
                        DataTable dt = new G2BCDNR().GetDataTableFromJsonModel(objGstr2B.data.docdata.cdnr);
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            dt.Columns.Add("fp", typeof(string));
                            dt.Columns.Add("FileName", typeof(string));
                            dt.Columns.Add("A_B", typeof(string));

                            dt.Rows.Cast<DataRow>().ToList().ForEach(r =>
                            {
                                r.SetField<string>("fp", objGstr2B.data.rtnprd.Substring(2, 4) + objGstr2B.data.rtnprd.Substring(0, 2));
                            }
                            );

                            dt.Rows.Cast<DataRow>().ToList().ForEach(r =>
                            {
                                r.SetField<string>("FileName", fileName);
                            }
                            );

                            dt.Rows.Cast<DataRow>().ToList().ForEach(r =>
                            {
                                r.SetField<string>("A_B", "B");
                            }
                            );
                            resultDs.Tables.Add(dt);
                        }

                    }
                    #endregion

                    #region B2BA
                    if (objGstr2B.data.docdata.b2ba != null)
                    {
                        // B2BA rows are stamped with the same period, file name and "B" marker.
                        DataTable dt = new G2BB2BA().GetDataTableFromJsonModel(objGstr2B.data.docdata.b2ba);
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            dt.Columns.Add("fp", typeof(string));
                            dt.Columns.Add("FileName", typeof(string));
                            dt.Columns.Add("A_B", typeof(string));

                            dt.Rows.Cast<DataRow>().ToList().ForEach(r =>
                            {
                                r.SetField<string>("fp", objGstr2B.data.rtnprd.Substring(2, 4) + objGstr2B.data.rtnprd.Substring(0, 2));
                            }
                            );

                            dt.Rows.Cast<DataRow>().ToList().ForEach(r =>
                            {
                                r.SetField<string>("FileName", fileName);
                            }
                            );

                            dt.Rows.Cast<DataRow>().ToList().ForEach(r =>
                            {
                                r.SetField<string>("A_B", "B");
                            }
                            );
                            resultDs.Tables.Add(dt);
                        }

                    }
                    #endregion

                    #region ECOM
                    if (objGstr2B.data.docdata.ecom != null)
                    {
                        // As in PrepareDataSetFromJson, ecom goes through the B2B builder.
                        DataTable dt = new G2BB2B().GetDataTableFromJsonModel(objGstr2B.data.docdata.ecom);
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            dt.Columns.Add("fp", typeof(string));
                            dt.Columns.Add("FileName", typeof(string));
                            dt.Columns.Add("A_B", typeof(string));

                            dt.Rows.Cast<DataRow>().ToList().ForEach(r =>
                            {
                                r.SetField<string>("fp", objGstr2B.data.rtnprd.Substring(2, 4) + objGstr2B.data.rtnprd.Substring(0, 2));
                            }
                            );

                            dt.Rows.Cast<DataRow>().ToList().ForEach(r =>
                            {
                                r.SetField<string>("FileName", fileName);
                            }
                            );

                            dt.Rows.Cast<DataRow>().ToList().ForEach(r =>
                            {
                                r.SetField<string>("A_B", "B");
                            }
                            );
                            resultDs.Tables.Add(dt);
                        }

                    }
                    #endregion
                }

                // Null on a null parse; otherwise a DataSet with up to four tables.
                return resultDs;
            }
            catch (Exception ex)
            {
                // Any exception, including a period shorter than six characters, is logged and
                // leaves this section without tables.
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                return null;
            }
        }
    }
}
