/*
 * Loads GSTR2A return JSON into DBF files through DbHandler. Each of the three public entry points
 * opens a new DbHandler on the stored database path and parses the JSON. It turns the b2b, cdn and
 * b2ba sections into a DataSet with one of the two PrepareDataSetFromJson methods, passes that
 * DataSet to a DbHandler create method, and closes the connection in a finally block.
 * ReadJsonAndCreateDBF reads one file. ExportDBF takes JSON text and returns errors through a ref
 * string. ReadJsonAndCreateDBF_New walks every .json file in a folder, where each section carries
 * its own embedded JSON text.
 */
using System;
using System.Data;
using System.IO;
using Newtonsoft.Json;
using System.Linq;
using System.Windows.Forms;
using BelneBex.Class;

namespace BelneBex.GSTR2
{
    public class GSTR2AHandler
    {
        /// <summary>
        /// Replaced by each public load method; every finally block closes the connection of
        /// whichever DbHandler this field holds at that moment.
        /// </summary>
        public DbHandler dbH;
        /// <summary>
        /// Database path passed to every DbHandler this class creates; set once by the constructor.
        /// </summary>
        private string _dbPath = "";

        public GSTR2AHandler(string dbPath)
        {
            _dbPath = dbPath;
        }

        /// <summary>
        /// Returns true only when the file exists, the connection opens, the company check passes
        /// and CreateDBFFilesGSTR2A reports success. A missing file or a failed connection returns
        /// false without writing a log entry, and an exception is logged and also gives false.
        /// </summary>
        public bool ReadJsonAndCreateDBF(string filePath, string zipName, string gstin, bool isOld)
        {
            bool _sucess = false;
            try
            {
                if (File.Exists(filePath))
                {
                    dbH = new DbHandler(_dbPath, "");
                    if (dbH.isConnected)
                    {
                        string strjson = File.ReadAllText(filePath);
                        MGSTR2A objGstr2A = JsonConvert.DeserializeObject<MGSTR2A>(strjson);
                        // isOld skips the GSTIN comparison entirely; otherwise both sides are
                        // trimmed before comparing, so " X " matches "X".
                        if (isOld || (gstin.Trim() == objGstr2A.gstin.Trim()))
                        {
                            // The JSON text is parsed a second time inside PrepareDataSetFromJson,
                            // and zipName is written into the FileName column of every row.
                            _sucess = dbH.CreateDBFFilesGSTR2A(PrepareDataSetFromJson(strjson, zipName));
                            if (!_sucess)
                                GlobalClass.WriteLog("No Record Found For This Month", GlobalClass.LogType.Error);
                        }
                        else
                        {
                            _sucess = false;
                            GlobalClass.WriteLog("Invalid Company Data Found.", GlobalClass.LogType.Error);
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
                if (dbH != null && dbH.conManager != null) dbH.conManager.Close();
            }
            return _sucess;
        }

        /// <summary>
        /// Same flow as ReadJsonAndCreateDBF, but the JSON arrives as text and the GSTIN is always
        /// checked. Each failure reason goes to errMsg for the caller. errMsg is left untouched on
        /// success, and also when the connection fails, which simply returns false.
        /// </summary>
        public bool ExportDBF(string gstin, string jsonData, ref string errMsg)
        {
            bool _sucess = false;
            try
            {
                dbH = new DbHandler(_dbPath, "");
                if (dbH.isConnected)
                {
                    MGSTR2A objGstr2A = JsonConvert.DeserializeObject<MGSTR2A>(jsonData);
                    if (objGstr2A == null)
                        errMsg = "Invalid json data found.";
                    else if (gstin.Trim() == objGstr2A.gstin.Trim())
                    {
                        // An empty zipName leaves the FileName column blank in every table.
                        _sucess = dbH.CreateDBFFilesGSTR2A(PrepareDataSetFromJson(jsonData, ""));
                        if (!_sucess)
                            errMsg = "No Record Found For This Month";
                    }
                    else
                    {
                        errMsg = "Invalid Company Data Found.";
                    }
                }
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            finally
            {
                if (dbH != null && dbH.conManager != null) dbH.conManager.Close();
            }
            return _sucess;
        }

        /// <summary>
        /// filePath is a folder here, and every .json file in it is read in turn. Only sections
        /// named in the list with status 1 are loaded; error text from the other listed sections is
        /// gathered into errMsg and shown in one message box from the finally block. The result
        /// turns true once any section of any file loads. A later file that fails to parse sets it
        /// back to false, until another section loads.
        /// </summary>
        public bool ReadJsonAndCreateDBF_New(string filePath, string gstin)
        {
            bool _sucess = false;
            string errMsg = "";
            try
            {
                // This array only decides whether to open a connection; the loop below lists the
                // folder again through DirectoryInfo.
                var files = Directory.GetFiles(filePath, "*.json");
                if (files.Length > 0)
                {
                    dbH = new DbHandler(_dbPath, "");
                    if (dbH.isConnected)
                    {
                        DirectoryInfo dir = new DirectoryInfo(filePath);
                        foreach (FileInfo finf in dir.GetFiles("*.json"))
                        {
                            string sec_data = "";
                            // The same finf.ToString() value is passed on as the FileName written
                            // to every row of this file's tables.
                            string strjson = File.ReadAllText(Path.Combine(filePath, finf.ToString()));
                            GSTR2A objGstr2A = JsonConvert.DeserializeObject<GSTR2A>(strjson);
                            if (objGstr2A != null)
                            {
                                foreach (GSTR2A_SectionData gd in objGstr2A.data)
                                {
                                    // A substring test against this literal, so a section counts
                                    // when its name appears anywhere inside "B2B,CDN,B2BA"; "CDN"
                                    // and "B2BA" both pass.
                                    if ("B2B,CDN,B2BA".Contains(gd.name))
                                    {
                                        if (gd.status == 1)
                                        {
                                            // sec_data is itself JSON text in the MGSTR2A shape,
                                            // while the period comes from the outer file object's
                                            // ret_period.
                                            sec_data = gd.sec_data;
                                            MGSTR2A mSc2A = JsonConvert.DeserializeObject<MGSTR2A>(sec_data);
                                            mSc2A.fp = objGstr2A.ret_period;
                                            // Any section that loads sets _sucess; a later section
                                            // that loads nothing does not clear it.
                                            _sucess = dbH.CreateDBFFilesGSTR2A_New(PrepareDataSetFromJson_New(sec_data, filePath, finf.ToString(), objGstr2A.ret_period)) || _sucess;
                                        }
                                        else
                                        {
                                            // Each non-empty error adds one line such as "CDN :
                                            // message", so messages from all files end up in a
                                            // single text.
                                            if (!string.IsNullOrWhiteSpace(gd.error))
                                                errMsg = errMsg + gd.name + " : " + gd.error + Environment.NewLine;
                                        }
                                    }
                                }
                                // Runs after each file's sections are processed; each create
                                // method is called only when its .DBF file is absent from the
                                // folder.
                                if (!File.Exists(Path.Combine(filePath, "G2AB2B.DBF"))) dbH.createB2BDBFs();
                                if (!File.Exists(Path.Combine(filePath, "G2ACDN.DBF"))) dbH.createCDNDBFs();
                                if (!File.Exists(Path.Combine(filePath, "G2AB2BA.DBF"))) dbH.createB2BADBFs();
                            }
                            else
                            {
                                _sucess = false;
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
                // Shown after all files have been read, and also after an exception, so errors
                // gathered before the failure are still reported.
                if (!string.IsNullOrEmpty(errMsg))
                    MessageBox.Show(errMsg, "GSTR2A Download", MessageBoxButtons.OK, MessageBoxIcon.Information);

                if (dbH != null && dbH.conManager != null) dbH.conManager.Close();
            }
            return _sucess;
        }

        /// <summary>
        /// Returns null for empty input, for JSON that parses to null, or on any exception, which
        /// is logged. Otherwise it returns a DataSet holding only the section tables that have
        /// rows, which may be none at all. Each kept table gains fp and FileName columns, filled
        /// with the same value in every row.
        /// </summary>
        public DataSet PrepareDataSetFromJson(string jsonData, string zipName)
        {
            try
            {
                if (string.IsNullOrEmpty(jsonData)) return null;
                DataSet _dsAll = null;

                MGSTR2A objGstr2A = JsonConvert.DeserializeObject<MGSTR2A>(jsonData);
                if (objGstr2A != null)
                {
                    _dsAll = new DataSet();
                    if (objGstr2A.b2b != null)
                    {
                        var g = new G2AB2B();
                        DataTable _dtb2b = g.GetDataTableFromJsonModel(objGstr2A.b2b);
                        if (_dtb2b != null && _dtb2b.Rows.Count > 0)
                        {
                            _dtb2b.Columns.Add("fp", typeof(string));
                            _dtb2b.Columns.Add("FileName", typeof(string));
                            // fp is reordered so that its first two characters move behind the
                            // next four: "abcdef" becomes "cdefab". A value shorter than six
                            // characters throws, which lands in the catch and returns null.
                            _dtb2b.Rows.Cast<DataRow>().ToList().ForEach(r => r.SetField("fp", objGstr2A.fp.Substring(2, 4) + objGstr2A.fp.Substring(0, 2)));
                            _dtb2b.Rows.Cast<DataRow>().ToList().ForEach(r => r.SetField("FileName", zipName));
                            _dsAll.Tables.Add(_dtb2b);
                        }
                    }
                    if (objGstr2A.cdn != null)
                    {
                        var g = new G2ACDN();
                        DataTable _dtcdn = g.GetDataTableFromJsonModel(objGstr2A.cdn);
                        if (_dtcdn != null && _dtcdn.Rows.Count > 0)
                        {
                            _dtcdn.Columns.Add("fp", typeof(string));
                            _dtcdn.Columns.Add("FileName", typeof(string));
                            _dtcdn.Rows.Cast<DataRow>().ToList().ForEach(r => r.SetField("fp", objGstr2A.fp.Substring(2, 4) + objGstr2A.fp.Substring(0, 2)));
                            _dtcdn.Rows.Cast<DataRow>().ToList().ForEach(r => r.SetField("FileName", zipName));
                            _dsAll.Tables.Add(_dtcdn);

                        }
                    }
                    if (objGstr2A.b2ba != null)
                    {
                        var g = new G2AB2BA();
                        DataTable _dtb2ba = g.GetDataTableFromJsonModel(objGstr2A.b2ba);
                        if (_dtb2ba != null && _dtb2ba.Rows.Count > 0)
                        {
                            _dtb2ba.Columns.Add("fp", typeof(string));
                            _dtb2ba.Columns.Add("FileName", typeof(string));
                            _dtb2ba.Rows.Cast<DataRow>().ToList().ForEach(r => r.SetField("fp", objGstr2A.fp.Substring(2, 4) + objGstr2A.fp.Substring(0, 2)));
                            _dtb2ba.Rows.Cast<DataRow>().ToList().ForEach(r => r.SetField("FileName", zipName));
                            _dsAll.Tables.Add(_dtb2ba);
                        }
                    }
                }
                return _dsAll;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                return null;
            }
        }

        /// <summary>
        /// Builds the same tables as PrepareDataSetFromJson, but the period comes from retPeriod
        /// instead of the parsed fp, and FileName comes from fileName.
        /// </summary>
        public DataSet PrepareDataSetFromJson_New(string jsonData, string path, string fileName, string retPeriod)
        {
            try
            {
                if (string.IsNullOrEmpty(jsonData)) return null;
                DataSet _dsAll = null;

                MGSTR2A objGstr2A = JsonConvert.DeserializeObject<MGSTR2A>(jsonData);
                if (objGstr2A != null)
                {
                    _dsAll = new DataSet();
                    if (objGstr2A.b2b != null)
                    {
                        var g = new G2AB2B();
                        DataTable _dtb2b = g.GetDataTableFromJsonModel(objGstr2A.b2b);
                        if (_dtb2b != null && _dtb2b.Rows.Count > 0)
                        {
                            _dtb2b.Columns.Add("fp", typeof(string));
                            _dtb2b.Columns.Add("FileName", typeof(string));
                            // retPeriod is reordered the same way, so "abcdef" becomes "cdefab";
                            // fewer than six characters throws and the method returns null.
                            _dtb2b.Rows.Cast<DataRow>().ToList().ForEach(r => r.SetField("fp", retPeriod.Substring(2, 4) + retPeriod.Substring(0, 2)));
                            _dtb2b.Rows.Cast<DataRow>().ToList().ForEach(r => r.SetField("FileName", fileName));
                            _dsAll.Tables.Add(_dtb2b);
                        }
                    }
                    if (objGstr2A.cdn != null)
                    {
                        var g = new G2ACDN();
                        DataTable _dtcdn = g.GetDataTableFromJsonModel(objGstr2A.cdn);
                        if (_dtcdn != null && _dtcdn.Rows.Count > 0)
                        { 
                            _dtcdn.Columns.Add("fp", typeof(string));
                            _dtcdn.Columns.Add("FileName", typeof(string));
                            _dtcdn.Rows.Cast<DataRow>().ToList().ForEach(r => r.SetField("fp", retPeriod.Substring(2, 4) + retPeriod.Substring(0, 2)));
                            _dtcdn.Rows.Cast<DataRow>().ToList().ForEach(r => r.SetField("FileName", fileName));
                            _dsAll.Tables.Add(_dtcdn);
                        }
                    }
                    if (objGstr2A.b2ba != null)
                    {
                        var g = new G2AB2BA();
                        DataTable _dtb2ba = g.GetDataTableFromJsonModel(objGstr2A.b2ba);
                        if (_dtb2ba != null && _dtb2ba.Rows.Count > 0)
                        {
                            _dtb2ba.Columns.Add("fp", typeof(string));
                            _dtb2ba.Columns.Add("FileName", typeof(string));
                            _dtb2ba.Rows.Cast<DataRow>().ToList().ForEach(r => r.SetField("fp", retPeriod.Substring(2, 4) + retPeriod.Substring(0, 2)));
                            _dtb2ba.Rows.Cast<DataRow>().ToList().ForEach(r => r.SetField("FileName", fileName));
                            _dsAll.Tables.Add(_dtb2ba);
                        }
                    }
                }
                return _dsAll;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                return null;
            }
        }
    }
}
