/*
 * Moves GSTR2 return data between a database and several export formats, and back from a JSON file
 * into tables. ExportMiracleData and ExportJsonModel open a DbHandler for the stored database path
 * and ReturnPeriod and load the raw section tables. ProcessMiracleData then reshapes them for
 * Excel and CSV, while ProcessMiracleDataForJson fills a shared wide column layout that
 * ExportDataAsJson or GetJsonModel fold into an MGSTR2 model. ShowJsonFileInForm goes the other
 * way: it reads a JSON file into MGSTR2, rebuilds tables with GenerateDataFromModel and shows them
 * in a dialog. GSTIN and ReturnPeriod must be set before exporting, since both are copied into the
 * model. Each section is handled by its own converter class, keyed on the section's table name.
 */
using System;
using System.Linq;
using System.IO;
using System.Data;
using Newtonsoft.Json;
using BelneBex.Class;

namespace BelneBex.GSTR2
{
    /// <summary>
    /// Holds one database path for its whole lifetime. The DbHandler and the two properties are
    /// state shared between calls, so a single instance processes one GSTIN and return period at a
    /// time.
    /// </summary>
    public class GSTR2Handler
    {
        /// <summary>
        /// Replaced by a new DbHandler on every call to ExportMiracleData or ExportJsonModel, so it
        /// reflects only the most recent load. Its connection manager is closed in
        /// ExportMiracleData's finally block.
        /// </summary>
        public DbHandler dbH;

        #region Properties

        /// <summary>
        /// Copied into the gstin field of each model built by ExportDataAsJson and GetJsonModel;
        /// nothing else in this class reads it.
        /// </summary>
        public string GSTIN { get; set; }
        /// <summary>
        /// Has three uses: it is passed to each new DbHandler with the database path, written to
        /// the model's fp field, and embedded in CSV file names.
        /// </summary>
        public string ReturnPeriod { get; set; }

        #endregion

        /// <summary>
        /// Set only by the constructor and passed unchanged to every DbHandler created here.
        /// </summary>
        private string _dbPath = "";

        public GSTR2Handler(string dbPath)
        {
            _dbPath = dbPath;
        }
        /// <summary>
        /// Returns true only when the chosen exporter reports success. A failed connection, any
        /// exception, or an expType other than 0, 1 or 2 all end in false, and the error cases are
        /// logged. A null or empty sectionName exports every section.
        /// </summary>
        public bool ExportMiracleData(string sectionName, int expType, string expPath)
        {
            try
            {
                GlobalClass.ddl.ChangeProgress("Generating data...");
                DataSet dsAll = null;
                DataSet ds = null;
                GSTR2ExportManager exportManager = new GSTR2ExportManager();
                // Keeping All when no name is given makes every section branch in the processing
                // methods run.
                GSTR1.GSTR2Section section = GSTR1.GSTR2Section.All;
                if (!string.IsNullOrEmpty(sectionName))
                {
                    // Enum.Parse without ignoreCase needs an exact match with a member name and
                    // throws ArgumentException otherwise; the catch below turns that into a logged
                    // false.
                    section = (GSTR1.GSTR2Section)Enum.Parse(typeof(GSTR1.GSTR2Section), sectionName);
                }

                // The handler is stored in the field before the connection check, so the finally
                // block can close it on every exit, including the early return for a failed
                // connection.
                dbH = new DbHandler(_dbPath, ReturnPeriod);
                if (dbH.isConnected)
                {
                    dsAll = dbH.LoadMiracleDataGSTR2(section);
                }
                else
                {
                    GlobalClass.WriteLog(new Exception("VFPOLEDB Connection Problem!"), GlobalClass.LogType.Error);
                    return false;
                }

                GlobalClass.WriteLog("Exporting data...", GlobalClass.LogType.Info);

                // Excel and CSV share the per-section tables built by ProcessMiracleData, while
                // JSON uses the wide layout built by ProcessMiracleDataForJson. Any other value
                // leaves the switch and reaches the final return false.
                switch (expType)
                {
                    case 0: //Excel Export                    
                        ds = ProcessMiracleData(section, dsAll);
                        return exportManager.Excel_Export(ds, expPath);
                    case 1://Json Export 
                        ds = ProcessMiracleDataForJson(section, dsAll);
                        return ExportDataAsJson(ds, expPath);
                    case 2://CSV Export
                        // res starts true, so a dataset with no tables, or with no table named
                        // after a section, counts as success.
                        bool res = true;
                        ds = ProcessMiracleData(section, dsAll);
                        if (ds != null && ds.Tables.Count > 0)
                        {
                            foreach (DataTable item in ds.Tables)
                            {
                                GSTR1.GSTR2Section tblSection;
                                // A table whose name does not parse as a GSTR2Section member is
                                // skipped without changing res. The parsed value is passed to
                                // Csv_Export together with the table.
                                if (Enum.TryParse(item.TableName, out tblSection))
                                {
                                    // Only the directory of expPath is used; each section gets its
                                    // own file. For example, expPath "D:\exp\out.xlsx",
                                    // ReturnPeriod "RP" and table "b2b" give
                                    // "D:\exp\GSTR2_RP_b2b.csv".
                                    string path = Path.Combine(Path.GetDirectoryName(expPath), "GSTR2_" + ReturnPeriod + "_" + item.TableName + ".csv");
                                    // A failed file sets res to false but the loop carries on, so
                                    // the remaining sections are still written.
                                    if (!exportManager.Csv_Export(item, path, tblSection))
                                    {
                                        res = false;
                                    }
                                }
                            }
                        }
                        return res;
                }

            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            finally
            {
                // Runs after the returns inside the switch as well, so the connection is closed
                // only once the chosen export has finished.
                if (dbH != null && dbH.conManager != null)
                    dbH.conManager.Close();
            }
            // Reached after a caught exception or when expType matched no case.
            return false;
        }

        /// <summary>
        /// Performs the same load and reshaping as the JSON branch of ExportMiracleData, but
        /// returns the MGSTR2 model instead of writing it. Null means a parse failure, a failed
        /// connection, any other exception, or an empty dataset, for which GetJsonModel returns
        /// null.
        /// </summary>
        public MGSTR2 ExportJsonModel(string sectionName)
        {
            try
            {
                DataSet dsAll = null;
                DataSet ds = null;
                GSTR1.GSTR2Section section = GSTR1.GSTR2Section.All;
                if (!string.IsNullOrEmpty(sectionName))
                {
                    // As in ExportMiracleData, a name that is not an exact member throws here and
                    // the catch returns null.
                    section = (GSTR1.GSTR2Section)Enum.Parse(typeof(GSTR1.GSTR2Section), sectionName);
                }
                dbH = new DbHandler(_dbPath, ReturnPeriod);
                if (dbH.isConnected)
                {
                    dsAll = dbH.LoadMiracleDataGSTR2(section);
                    // The wide JSON layout is used here because GetJsonModel expects the tables
                    // built by ProcessMiracleDataForJson, looked up by section name.
                    ds = ProcessMiracleDataForJson(section, dsAll);
                    return GetJsonModel(ds);
                }
                else
                {
                    GlobalClass.WriteLog(new Exception("VFPOLEDB Connection Problem!"), GlobalClass.LogType.Error);
                    return null;
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return null;
        }

        /// <summary>
        /// Builds the Excel/CSV dataset one section at a time, in the order b2b, b2bur, cdnr,
        /// cdnur, impg, imps, hsn, exemp, itcr. A section is processed only when it is the
        /// requested one (or the request is All) and dsAll holds a table with that exact name.
        /// dsAll must not be null whenever a branch is selected, because each branch reads
        /// dsAll.Tables.
        /// </summary>
        public DataSet ProcessMiracleData(GSTR1.GSTR2Section section, DataSet dsAll)
        {
            DataSet dsExport = new DataSet();
            if (section == GSTR1.GSTR2Section.b2b || section == GSTR1.GSTR2Section.All)
            {
                if (dsAll.Tables.Contains("b2b"))
                {
                    G2B2b _b2b = new G2B2b();
                    // Each converter turns the raw section table into the table that gets
                    // exported. The result must have a name not already used in dsExport and must
                    // not belong to another DataSet, since DataSet.Tables.Add rejects both.
                    DataTable dt = _b2b.GetExcelData(dsAll.Tables["b2b"]);
                    // Null or empty results are dropped, so the returned dataset holds only
                    // sections that have rows and may have no tables at all.
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        dsExport.Tables.Add(dt);
                    }
                }
            }
            if (section == GSTR1.GSTR2Section.b2bur || section == GSTR1.GSTR2Section.All)
            {
                if (dsAll.Tables.Contains("b2bur"))
                {
                    G2B2bur _b2bur = new G2B2bur();
                    DataTable dt = _b2bur.GetExcelData(dsAll.Tables["b2bur"]);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        dsExport.Tables.Add(dt);
                    }
                }
            }
            if (section == GSTR1.GSTR2Section.cdnr || section == GSTR1.GSTR2Section.All)
            {
                if (dsAll.Tables.Contains("cdnr"))
                {
                    G2Cdnr _cdnr = new G2Cdnr();
                    DataTable dt = _cdnr.GetExcelData(dsAll.Tables["cdnr"]);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        dsExport.Tables.Add(dt);
                    }
                }
            }
            if (section == GSTR1.GSTR2Section.cdnur || section == GSTR1.GSTR2Section.All)
            {
                if (dsAll.Tables.Contains("cdnur"))
                {
                    G2Cdnur _cdnur = new G2Cdnur();
                    DataTable dt = _cdnur.GetExcelData(dsAll.Tables["cdnur"]);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        dsExport.Tables.Add(dt);
                    }
                }
            }
            if (section == GSTR1.GSTR2Section.impg || section == GSTR1.GSTR2Section.All)
            {
                if (dsAll.Tables.Contains("impg"))
                {
                    G2ImpG _impg = new G2ImpG();
                    DataTable dt = _impg.GetExcelData(dsAll.Tables["impg"]);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        dsExport.Tables.Add(dt);
                    }
                }
            }
            if (section == GSTR1.GSTR2Section.imps || section == GSTR1.GSTR2Section.All)
            {
                if (dsAll.Tables.Contains("imps"))
                {
                    G2ImpS _imps = new G2ImpS();
                    DataTable dt = _imps.GetExcelData(dsAll.Tables["imps"]);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        dsExport.Tables.Add(dt);
                    }
                }
            }
            if (section == GSTR1.GSTR2Section.hsn || section == GSTR1.GSTR2Section.All)
            {
                if (dsAll.Tables.Contains("hsn"))
                {
                    G2Hsn _hsn = new G2Hsn();
                    DataTable dt = _hsn.GetExcelData(dsAll.Tables["hsn"]);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        dsExport.Tables.Add(dt);
                    }
                }
            }
            if (section == GSTR1.GSTR2Section.exemp || section == GSTR1.GSTR2Section.All)
            {
                if (dsAll.Tables.Contains("exemp"))
                {
                    G2Nil _nil = new G2Nil();
                    DataTable dt = _nil.GetExcelData(dsAll.Tables["exemp"]);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        dsExport.Tables.Add(dt);
                    }
                }
            }
            if (section == GSTR1.GSTR2Section.itcr || section == GSTR1.GSTR2Section.All)
            {
                if (dsAll.Tables.Contains("itcr"))
                {
                    G2Itcr _itcr = new G2Itcr();
                    DataTable dt = _itcr.GetExcelData(dsAll.Tables["itcr"]);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        dsExport.Tables.Add(dt);
                    }
                }
            }
            // Never null. The CSV branch of ExportMiracleData relies on each table's name parsing
            // as a GSTR2Section to pick its file name.
            return dsExport;
        }
        /// <summary>
        /// Uses the same section selection and order as ProcessMiracleData, but every converter
        /// except G2Nil fills a fresh copy of the wide layout from GetJsonDataTableStructure.
        /// ExportDataAsJson and GetJsonModel later look the resulting tables up by section name
        /// ("b2b", "cdnr", "exemp" and so on).
        /// </summary>
        public DataSet ProcessMiracleDataForJson(GSTR1.GSTR2Section section, DataSet dsAll)
        {
            DataSet dsExport = new DataSet();
            if (section == GSTR1.GSTR2Section.b2b || section == GSTR1.GSTR2Section.All)
            {
                if (dsAll.Tables.Contains("b2b"))
                {
                    G2B2b _b2b = new G2B2b();
                    // A new structure is built for each section, because a DataTable can belong to
                    // only one DataSet and each section's rows must stay apart.
                    DataTable dt = GetJsonDataTableStructure();
                    dt = _b2b.GetJsonData(dsAll.Tables["b2b"], dt);
                    // Only tables with rows reach dsExport, so a section with no data leaves its
                    // model field unset later.
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        dsExport.Tables.Add(dt);
                    }
                }
            }
            if (section == GSTR1.GSTR2Section.b2bur || section == GSTR1.GSTR2Section.All)
            {
                if (dsAll.Tables.Contains("b2bur"))
                {
                    G2B2bur _b2bur = new G2B2bur();
                    DataTable dt = GetJsonDataTableStructure();
                    dt = _b2bur.GetJsonData(dsAll.Tables["b2bur"], dt);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        dsExport.Tables.Add(dt);
                    }
                }
            }
            if (section == GSTR1.GSTR2Section.cdnr || section == GSTR1.GSTR2Section.All)
            {
                if (dsAll.Tables.Contains("cdnr"))
                {
                    G2Cdnr _cdnr = new G2Cdnr();
                    DataTable dt = GetJsonDataTableStructure();
                    dt = _cdnr.GetJsonData(dsAll.Tables["cdnr"], dt);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        dsExport.Tables.Add(dt);
                    }
                }
            }
            if (section == GSTR1.GSTR2Section.cdnur || section == GSTR1.GSTR2Section.All)
            {
                if (dsAll.Tables.Contains("cdnur"))
                {
                    G2Cdnur _cdnur = new G2Cdnur();
                    DataTable dt = GetJsonDataTableStructure();
                    dt = _cdnur.GetJsonData(dsAll.Tables["cdnur"], dt);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        dsExport.Tables.Add(dt);
                    }
                }
            }
            if (section == GSTR1.GSTR2Section.impg || section == GSTR1.GSTR2Section.All)
            {
                if (dsAll.Tables.Contains("impg"))
                {
                    G2ImpG _impg = new G2ImpG();
                    DataTable dt = GetJsonDataTableStructure();
                    dt = _impg.GetJsonData(dsAll.Tables["impg"], dt);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        dsExport.Tables.Add(dt);
                    }
                }
            }
            if (section == GSTR1.GSTR2Section.imps || section == GSTR1.GSTR2Section.All)
            {
                if (dsAll.Tables.Contains("imps"))
                {
                    G2ImpS _imps = new G2ImpS();
                    DataTable dt = GetJsonDataTableStructure();
                    dt = _imps.GetJsonData(dsAll.Tables["imps"], dt);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        dsExport.Tables.Add(dt);
                    }
                }
            }
            if (section == GSTR1.GSTR2Section.hsn || section == GSTR1.GSTR2Section.All)
            {
                if (dsAll.Tables.Contains("hsn"))
                {
                    G2Hsn _hsn = new G2Hsn();
                    DataTable dt = GetJsonDataTableStructure();
                    dt = _hsn.GetJsonData(dsAll.Tables["hsn"], dt);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        dsExport.Tables.Add(dt);
                    }
                }
            }
            if (section == GSTR1.GSTR2Section.exemp || section == GSTR1.GSTR2Section.All)
            {
                if (dsAll.Tables.Contains("exemp"))
                {
                    G2Nil _nil = new G2Nil();
                    // G2Nil builds its own table instead of filling the shared layout.
                    DataTable dt = _nil.GetJsonData(dsAll.Tables["exemp"]);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        dsExport.Tables.Add(dt);
                    }
                }
            }
            if (section == GSTR1.GSTR2Section.itcr || section == GSTR1.GSTR2Section.All)
            {
                if (dsAll.Tables.Contains("itcr"))
                {
                    G2Itcr _itcr = new G2Itcr();
                    DataTable dt = GetJsonDataTableStructure();
                    dt = _itcr.GetJsonData(dsAll.Tables["itcr"], dt);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        dsExport.Tables.Add(dt);
                    }
                }
            }
            // Holds zero to nine tables. ExportDataAsJson treats zero tables as "no data".
            return dsExport;
        }
        /// <summary>
        /// Folds the section tables into one MGSTR2 model and hands it to Json_Export, returning
        /// that call's result. It returns false without writing anything when ds is null or empty.
        /// Sections that are missing or have no rows leave their model field as MGSTR2 initialises
        /// it.
        /// </summary>
        public bool ExportDataAsJson(DataSet ds, string destinationFilePath)
        {
            MGSTR2 mdl = new MGSTR2();
            mdl.gstin = GSTIN;
            mdl.fp = ReturnPeriod;
            GlobalClass.WriteLog(string.Format("Json file generation process started."), GlobalClass.LogType.Info);
            // Checked before any table lookup, so a null ds ends here instead of throwing.
            if (ds == null || ds.Tables.Count == 0)
            {
                GlobalClass.WriteLog("No data found for generating Json file.", GlobalClass.LogType.Info);
                return false;
            }

            // Each section table maps to one model field. Most keep their table name, but impg
            // goes to imp_g, imps to imp_s, cdnr to cdn, hsn to hsnsum, exemp to nil_supplies and
            // itcr to itc_rvsl.
            if (ds.Tables.Contains("b2b") && ds.Tables["b2b"].Rows.Count > 0)
            {
                G2B2b _b2b = new G2B2b();
                mdl.b2b = _b2b.GetModel(ds.Tables["b2b"]);
            }

            if (ds.Tables.Contains("b2bur") && ds.Tables["b2bur"].Rows.Count > 0)
            {
                G2B2bur _b2bur = new G2B2bur();
                mdl.b2bur = _b2bur.GetModel(ds.Tables["b2bur"]);
            }

            if (ds.Tables.Contains("impg") && ds.Tables["impg"].Rows.Count > 0)
            {
                G2ImpG _impg = new G2ImpG();
                mdl.imp_g = _impg.GetModel(ds.Tables["impg"]);
            }

            if (ds.Tables.Contains("imps") && ds.Tables["imps"].Rows.Count > 0)
            {
                G2ImpS _imps = new G2ImpS();
                mdl.imp_s = _imps.GetModel(ds.Tables["imps"]);
            }
            if (ds.Tables.Contains("cdnur") && ds.Tables["cdnur"].Rows.Count > 0)
            {
                G2Cdnur _cdnur = new G2Cdnur();
                mdl.cdnur = _cdnur.GetModel(ds.Tables["cdnur"]);
            }

            // The registered-note table "cdnr" fills the model's cdn field, and
            // GenerateDataFromModel reads it back from there.
            if (ds.Tables.Contains("cdnr") && ds.Tables["cdnr"].Rows.Count > 0)
            {
                G2Cdnr _cdnr = new G2Cdnr();
                mdl.cdn = _cdnr.GetModel(ds.Tables["cdnr"]);
            }

            if (ds.Tables.Contains("hsn") && ds.Tables["hsn"].Rows.Count > 0)
            {
                G2Hsn _hsn = new G2Hsn();
                mdl.hsnsum = _hsn.GetModel(ds.Tables["hsn"]);
            }

            if (ds.Tables.Contains("exemp") && ds.Tables["exemp"].Rows.Count > 0)
            {
                G2Nil _nil = new G2Nil();
                mdl.nil_supplies = _nil.GetModel(ds.Tables["exemp"]);
            }

            if (ds.Tables.Contains("itcr") && ds.Tables["itcr"].Rows.Count > 0)
            {
                G2Itcr _itcr = new G2Itcr();
                mdl.itc_rvsl = _itcr.GetModel(ds.Tables["itcr"]);
            }

            // File writing and its success result are left entirely to the export manager.
            GSTR2ExportManager exportMgr = new GSTR2ExportManager();
            return exportMgr.Json_Export(mdl, destinationFilePath);
        }

        /// <summary>
        /// Uses exactly the same table-to-field mapping as ExportDataAsJson but returns the model
        /// instead of writing it, so a change to one mapping must be made in both. It returns null
        /// for a null or table-less dataset.
        /// </summary>
        public MGSTR2 GetJsonModel(DataSet ds)
        {
            MGSTR2 mdl = new MGSTR2();
            mdl.gstin = GSTIN;
            mdl.fp = ReturnPeriod;
            GlobalClass.WriteLog(string.Format("Json file generation process started."), GlobalClass.LogType.Info);
            if (ds == null || ds.Tables.Count == 0)
            {
                GlobalClass.WriteLog("No data found for generating Json file.", GlobalClass.LogType.Info);
                return null;
            }

            // Each section is converted only when its table exists and has rows; the others stay
            // at MGSTR2's defaults.
            if (ds.Tables.Contains("b2b") && ds.Tables["b2b"].Rows.Count > 0)
            {
                G2B2b _b2b = new G2B2b();
                mdl.b2b = _b2b.GetModel(ds.Tables["b2b"]);
            }

            if (ds.Tables.Contains("b2bur") && ds.Tables["b2bur"].Rows.Count > 0)
            {
                G2B2bur _b2bur = new G2B2bur();
                mdl.b2bur = _b2bur.GetModel(ds.Tables["b2bur"]);
            }

            if (ds.Tables.Contains("impg") && ds.Tables["impg"].Rows.Count > 0)
            {
                G2ImpG _impg = new G2ImpG();
                mdl.imp_g = _impg.GetModel(ds.Tables["impg"]);
            }

            if (ds.Tables.Contains("imps") && ds.Tables["imps"].Rows.Count > 0)
            {
                G2ImpS _imps = new G2ImpS();
                mdl.imp_s = _imps.GetModel(ds.Tables["imps"]);
            }
            if (ds.Tables.Contains("cdnur") && ds.Tables["cdnur"].Rows.Count > 0)
            {
                G2Cdnur _cdnur = new G2Cdnur();
                mdl.cdnur = _cdnur.GetModel(ds.Tables["cdnur"]);
            }

            if (ds.Tables.Contains("cdnr") && ds.Tables["cdnr"].Rows.Count > 0)
            {
                G2Cdnr _cdnr = new G2Cdnr();
                mdl.cdn = _cdnr.GetModel(ds.Tables["cdnr"]);
            }

            if (ds.Tables.Contains("hsn") && ds.Tables["hsn"].Rows.Count > 0)
            {
                G2Hsn _hsn = new G2Hsn();
                mdl.hsnsum = _hsn.GetModel(ds.Tables["hsn"]);
            }

            if (ds.Tables.Contains("exemp") && ds.Tables["exemp"].Rows.Count > 0)
            {
                G2Nil _nil = new G2Nil();
                mdl.nil_supplies = _nil.GetModel(ds.Tables["exemp"]);
            }

            if (ds.Tables.Contains("itcr") && ds.Tables["itcr"].Rows.Count > 0)
            {
                G2Itcr _itcr = new G2Itcr();
                mdl.itc_rvsl = _itcr.GetModel(ds.Tables["itcr"]);
            }

            return mdl;
        }

        /// <summary>
        /// One wide schema shared by the JSON converters of every section except the nil/exempt
        /// one. It holds invoice, HSN, note, unregistered, nil-rated, ITC-reversal and status
        /// columns together, and each converter fills only the columns for its section. Columns a
        /// converter leaves unset hold DBNull in new rows. Column names must stay exactly as
        /// written, including the spaces in "Reason For Issue Document", because the converters
        /// address them by name. A duplicate name would make construction throw
        /// DuplicateNameException.
        /// </summary>
        DataTable GetJsonDataTableStructure()
        {
            // Returns a new table on every call, so callers can add the result to a DataSet
            // without clashing with earlier copies.
            return new DataTable
            {
                TableName = "JsonDT",
                Columns =
              {
                  {"GSTIN_of_Recipient", typeof(string)},
                  {"GSTIN_of_Supplier", typeof(string)},
                  {"Invoice_Number", typeof(string)},
                  {"Invoice_Date", typeof(string)},
                  {"Invoice_Value", typeof(decimal)},
                  {"Place_Of_Supply", typeof(string)},
                  {"Reverse_Charge", typeof(string)},
                  {"Invoice_Type", typeof(string)},
                  {"ECommerceGSTN", typeof(string)},
                  {"Taxable_Value", typeof(decimal)},
                  {"Cess_Amount", typeof(decimal)},
                  {"IGST_Amount", typeof(decimal)},
                  {"CGST_Amount", typeof(decimal)},
                  {"SGST_Amount", typeof(decimal)},
                  {"Inter_Intra_Flag", typeof(string)},
                  {"Rate", typeof(decimal)},
                  {"SGST_Rate", typeof(decimal)},
                  {"CGST_Rate", typeof(decimal)},
                  {"B2cs_Type", typeof(string)},
                  {"Export_Type", typeof(string)},
                  {"Port_Code", typeof(string)},
                  {"Shipping_Bill_Number", typeof(string)},
                  {"Shipping_Bill_Date", typeof(string)},

                  {"HSN", typeof(string)},
                  {"HSNDescription", typeof(string)},
                  {"UQC", typeof(string)},
                  {"Total_Quantity", typeof(decimal)},
                  {"Total_Value", typeof(decimal)},

                  {"Note_Refund_Voucher_No", typeof(string)},
                  {"Note_Refund_Voucher_Date", typeof(string)},
                  {"Note_Refund_Voucher_Value", typeof(decimal)},
                  {"Document_Type", typeof(string)},
                  {"Reason For Issue Document", typeof(string)},
                  {"PreGST", typeof(string)},

                  {"UR_Type", typeof(string)},
                  {"Supply_Type", typeof(string)},              
                  {"Is_Sez", typeof(string)},
                  {"Sez_GSTN", typeof(string)},
                  {"NonGST_Value", typeof(decimal)},
                  {"Exempted_Value", typeof(decimal)},
                  {"Nil_Value", typeof(decimal)},

                  {"Number", typeof(int)},
                  {"Description", typeof(string)},

                  {"Tobe_Added_Or_Reduced", typeof(string)},
                  {"Eligibility_For_Itc", typeof(string)},
                  {"Availed_ITC_Integrated_Tax", typeof(decimal)},
                  {"Availed_ITC_Central_Tax", typeof(decimal)},
                  {"Availed_ITC_State_Tax", typeof(decimal)},
                  {"Availed_ITC_Cess", typeof(decimal)},



                  { "flag", typeof(string)},
                  { "cflag", typeof(string)},
                  { "Cfs", typeof(string)},
                  { "UploadBy", typeof(string)},
                  {"Checksum", typeof(string)},
      }
            };
        }

        /// <summary>
        /// Reads a saved GSTR2 JSON file and shows its contents in a modal FrmGstr2 dialog, with
        /// this handler passed to the form. A missing file, malformed JSON or a failed conversion
        /// is logged and swallowed, so the method never throws.
        /// </summary>
        public void ShowJsonFileInForm(string fname)
        {
          try {
            GlobalClass.WriteLog(string.Format("Opening generated Json file:\"{0}\"", fname), GlobalClass.LogType.Info);

            string fileData = System.IO.File.ReadAllText(fname);
            // If the file holds the JSON literal null, this yields a null model and
            // GenerateDataFromModel throws; that exception is caught and logged below.
            MGSTR2 mGstr2 = (MGSTR2)JsonConvert.DeserializeObject(fileData, typeof(MGSTR2));
            DataSet ds = GenerateDataFromModel(mGstr2);
            FrmGstr2 frm = new FrmGstr2(this, ds);
            // ShowDialog blocks until the user closes the form, so the "opened" log entry below is
            // written only after the dialog is dismissed.
            frm.ShowDialog();
            

            GlobalClass.WriteLog(string.Format("Generated file opened:\"{0}\"", fname), GlobalClass.LogType.Info);
          } catch (Exception ex) {
            GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
          }

        }
        /// <summary>
        /// Reverses the export: each non-null section of the model is turned back into a table by
        /// its converter, and tables without rows are dropped. The order here is b2b, b2bur, hsn,
        /// nil, cdnr, cdnur, impg, imps, itcr. mgstr2 must not be null, because the first check
        /// dereferences it.
        /// </summary>
        public DataSet GenerateDataFromModel(MGSTR2 mgstr2)
        {
            DataSet ds = new DataSet();
            // A null field means the section was absent from the JSON, so no table is created for
            // it.
            if (mgstr2.b2b != null)
            {
                G2B2b _b2b = new G2B2b();
                DataTable dt = _b2b.GetDataTableFromJson(mgstr2.b2b);
                if (dt != null && dt.Rows.Count > 0)
                {
                    ds.Tables.Add(dt);
                }                
            }
            if (mgstr2.b2bur != null)
            {
                G2B2bur _b2bur = new G2B2bur();
                DataTable dt = _b2bur.GetDataTableFromJson(mgstr2.b2bur);
                if (dt != null && dt.Rows.Count > 0)
                {
                    ds.Tables.Add(dt);
                }   
            }
            if (mgstr2.hsnsum != null)
            {
                G2Hsn _hsn = new G2Hsn();
                // HSN is rebuilt from the model's det collection rather than the hsnsum object
                // itself, so a non-null hsnsum with a null det is passed to the converter as null.
                DataTable dt = _hsn.GetDataTableFromJson(mgstr2.hsnsum.det);
                if (dt != null && dt.Rows.Count > 0)
                {
                    ds.Tables.Add(dt);
                }        
            }
            if (mgstr2.nil_supplies != null)
            {
                G2Nil _nil = new G2Nil();
                // The nil-supplies converter takes the whole nil_supplies object, unlike HSN,
                // which passes only an inner collection.
                DataTable dt = _nil.GetDataTableFromJson(mgstr2.nil_supplies);
                if (dt != null && dt.Rows.Count > 0)
                {
                    ds.Tables.Add(dt);
                }  
            }

            if (mgstr2.cdn != null)
            {
                G2Cdnr _cdnr = new G2Cdnr();
                // Reads the cdn field that ExportDataAsJson filled from the "cdnr" table.
                DataTable dt = _cdnr.GetDataTableFromJson(mgstr2.cdn);
                if (dt != null && dt.Rows.Count > 0)
                {
                    ds.Tables.Add(dt);
                }  
            }
            if (mgstr2.cdnur != null)
            {
                G2Cdnur _cdnur = new G2Cdnur();
                DataTable dt = _cdnur.GetDataTableFromJson(mgstr2.cdnur);
                if (dt != null && dt.Rows.Count > 0)
                {
                    ds.Tables.Add(dt);
                }  
            }

            if (mgstr2.imp_g != null)
            {
                G2ImpG _impg = new G2ImpG();
                DataTable dt = _impg.GetDataTableFromJson(mgstr2.imp_g);
                if (dt != null && dt.Rows.Count > 0)
                {
                    ds.Tables.Add(dt);
                }  
            }

            if (mgstr2.imp_s != null)
            {
                G2ImpS _imps = new G2ImpS();
                DataTable dt = _imps.GetDataTableFromJson(mgstr2.imp_s);
                if (dt != null && dt.Rows.Count > 0)
                {
                    ds.Tables.Add(dt);
                }  
            }

            if (mgstr2.itc_rvsl != null)
            {
                G2Itcr _itcr = new G2Itcr();
                DataTable dt = _itcr.GetDataTableFromJson(mgstr2.itc_rvsl);
                if (dt != null && dt.Rows.Count > 0)
                {
                    ds.Tables.Add(dt);
                }  
            }

            // Returned without checks for empty content, so it can have no tables if every section
            // was null or empty.
            return ds;
        }
    }
}
