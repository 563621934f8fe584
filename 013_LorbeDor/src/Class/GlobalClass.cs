/*
 * Static helpers shared across the application: a size-capped error log, JSON and Excel export,
 * encrypted XML storage for DataTables and DataSets, user-file lookups keyed by Field09, image
 * thumbnails, sync-URL lookup and file hashing. Encrypted storage goes through a plaintext "tmp_"
 * file beside the target: data is written as XML, and EncrDecrHandler.WFA_EncryptFile turns it
 * into the encrypted target. Reads reverse this by decrypting to tmp_, loading the XML and
 * deleting tmp_. The user-detail readers and writer build on ReadUserFile and GenerateAppUser, so
 * one write rereads, deletes and rewrites the whole file. Static fields such as SYNC_URL,
 * CompanyName and _lastError hold process-wide state.
 */
using RestSharp;
using System;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using LorbeDor.APIHandler;
using Newtonsoft.Json;
using OfficeOpenXml;

namespace LorbeDor.Class
{
    public class GlobalClass
    {
        public static string BASE_URL = "https://geturl.vendor-sync.example/api/";
        /// <summary>
        /// Empty until filled. CheckSyncURI asks URLHandler for it only while it is blank or
        /// whitespace.
        /// </summary>
        public static string SYNC_URL = "";
        public static string SubscriptionUrl = "https://act.vendor-sync.example:64640/";
        /// <summary>
        /// Size limit in megabytes. WriteLog deletes msync.log once it has reached this size.
        /// </summary>
        public static int LogFileSize = 20;
        /// <summary>
        /// Shared lock so that concurrent WriteLog calls cannot interleave the size check, the
        /// delete and the append on the same file.
        /// </summary>
        private static object _lockObj = new object();
        
        /// <summary>
        /// Most recent error text passed to WriteLog. It is set before any file access, so it
        /// updates even when writing the log fails.
        /// </summary>
        public static string _lastError = "";
        public static string CompanyName = "";
        public static string CompanyLangId = "";


        private static string MSubKey = "SUBSCRIPTION_KEY_PLACEHOLDER";
        public static int Transferbyte = 512000;

        public static void WriteLog(Exception ex, LogType lt, string Companypath)
        {
            try
            {
                if (ex == null) return;
                // Joins the message and stack trace with " ## " and hands them to the string
                // overload. A null exception logs nothing.
                WriteLog(ex.Message + " ## " + (string.IsNullOrEmpty(ex.StackTrace) ? "" : ex.StackTrace), lt, Companypath);
            }
            catch { }
        }
        public static void WriteLog(string ldata, LogType lt, string Companypath)
        {
            try
            {
                lock (_lockObj)
                {
                    if (lt == LogType.Error) { _lastError = ldata; }

                    // The file is opened only to read its length. At the 20 MB limit, a 21 MB file
                    // (21 ≥ 20) is deleted and logging starts a fresh file; no older copy is kept.
                    if (File.Exists(Path.Combine(Companypath, "msync.log")))
                    {
                        FileStream fs = File.Open(Path.Combine(Companypath, "msync.log"), FileMode.Open);
                        if (fs.Length / 1024.0 / 1024.0 >= LogFileSize)
                        {
                            fs.Close();
                            File.Delete(Path.Combine(Companypath, "msync.log"));
                        }
                        else
                        {
                            fs.Close();
                        }
                    }
                    // AppendText creates the file if it is missing, so Info and Debug calls, which
                    // write no text, can still leave an empty msync.log. An error entry is a blank
                    // line, then a dd/MM/yyyy HH:mm:ss timestamp, a tab and the marker, then the
                    // data on its own line. Failures are swallowed, so logging does not throw to
                    // callers.
                    using (StreamWriter w = File.AppendText(Path.Combine(Companypath, "msync.log")))
                    {
                        switch (lt)
                        {
                            case LogType.Error:
                                w.WriteLine(Environment.NewLine + "{0}\t{1}" + Environment.NewLine + "{2}",
                                            DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"), "[***ERROR***]", ldata);
                                break;
                            case LogType.Info:
                                break;
                            case LogType.Debug:
                                break;
                        }
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// Returns true for null, empty or whitespace-only strings and false otherwise.
        /// </summary>
        public static bool IsBlankEmptyNull(string obj)
        {
            bool _status = false;
            if (String.IsNullOrEmpty(obj))
            {
                _status = true;
            }
            else if(String.IsNullOrWhiteSpace(obj.Trim()))
            {
                _status = true;
            }
            else { _status = false; }
            return _status;

        }
        public static string ConvertDataToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }
        /// <summary>
        /// "DataTable" or "DataSet" (case-sensitive) deserialize into those types. Any other
        /// ReturnType, including null, gives Json.NET's untyped result. Invalid JSON is swallowed
        /// and the method returns null.
        /// </summary>
        public static object ConvertJsonToData(string obj, string ReturnType = null)
        {
            object rtnObj = null;
            try
            {
                if (ReturnType == null) ReturnType = "";
                if (ReturnType == "DataTable")
                {
                    rtnObj = JsonConvert.DeserializeObject<DataTable>(obj);
                }
                else if (ReturnType == "DataSet") {
                    rtnObj = JsonConvert.DeserializeObject<DataSet>(obj);
                }
                else
                {
                    rtnObj = JsonConvert.DeserializeObject(obj);
                }
            }
            catch (Exception ex){ex.ToString(); }
            return rtnObj;
        }

        /// <summary>
        /// Writes the chosen columns to a new workbook and places a 100×100 thumbnail of each row's
        /// image over that row's image cell. It then saves the file under ExportDirectory and opens
        /// that folder in Explorer. Any failure inside the try is logged and returns false.
        /// Directory creation sits before the try, so its exceptions reach the caller.
        /// </summary>
        public static bool ExportTableToExcel(string SheetName, DataTable dtSource, string ExportDirectory, string ImageColumnName,
            string ImageFolderPath, string[] ExpColumnname, string ExportFileName)
        {
            bool RtnResult = true;
            if (!Directory.Exists(ExportDirectory))
            {
                Directory.CreateDirectory(ExportDirectory);
            }
            try
            {
                using (ExcelPackage ExcelPkg = new ExcelPackage())
                {
                    // ToTable(false, ExpColumnname) keeps only those columns, in that order.
                    // ImageColumnName must be among them, or the Ordinal lookup below throws and
                    // the export returns false.
                    dtSource = dtSource.DefaultView.ToTable(false,ExpColumnname);
                    ExcelWorksheet wsSheet1 = ExcelPkg.Workbook.Worksheets.Add(SheetName);
                    wsSheet1.Cells["A1"].LoadFromDataTable(dtSource, true);
                    // Bolds the header row from A1 to the header of the last exported column;
                    // three columns give "A1:C1".
                    wsSheet1.Cells["A1:"+wsSheet1.Cells[1,ExpColumnname.Length]?.ToString()].Style.Font.Bold = true;
                    wsSheet1.DefaultRowHeight = 80;
                    wsSheet1.Column(2).Style.WrapText = true;
                    wsSheet1.Column(2).Width = 50;
                    wsSheet1.Column(1).Width = 15;
                    wsSheet1.Column(2).Style.VerticalAlignment = OfficeOpenXml.Style.ExcelVerticalAlignment.Top;
                    // noOfRow is the zero-based drawing row, so row 1 is sheet row 2, the first
                    // data row under the header. It increments for every row, with or without a
                    // picture, which keeps pictures aligned with their rows.
                    int noOfRow = 1;
                    int ImgColName = dtSource.Columns[ImageColumnName].Ordinal;
                    foreach (DataRow item in dtSource.Rows)
                    {
                        // A DBNull image value becomes "", so the path resolves to the folder
                        // itself. File.Exists is then false and the row gets no picture.
                        if (File.Exists(Path.Combine(ImageFolderPath, item[ImageColumnName]?.ToString())))
                        {
                            using (var fullImg = Image.FromFile(Path.Combine(ImageFolderPath, item[ImageColumnName]?.ToString())))
                            using (var img = fullImg.GetThumbnailImage(100, 100, () => false, IntPtr.Zero))
                            {
                                // Prefixing the row number keeps drawing names unique when two
                                // rows name the same image file.
                                wsSheet1.Drawings.AddPicture(noOfRow + "_" +  item[ImageColumnName]?.ToString(), img).SetPosition(noOfRow, 0, ImgColName, 0);
                            }
                        }

                        noOfRow++;
                    }
                    using (var fs = File.Create(Path.Combine(ExportDirectory, ExportFileName)))
                    {
                        ExcelPkg.SaveAs(fs);
                        Process.Start("explorer.exe", ExportDirectory);
                    }
                }

            }
            catch (Exception ex)
            {
                RtnResult = false;
                GlobalClass.WriteLog(ex, LogType.Error,"");
            }
            return RtnResult;
        }

        /// <summary>
        /// Rewrites the encrypted user file FileName from dt. When dt lacks OS_Vno it is treated as
        /// fresh data, and the OS_Vno, CR_Vno, BR_Vno and PLSID values from the existing file are
        /// carried over by matching Field09. The old file is read before it is deleted, which is
        /// what makes this carry-over possible.
        /// </summary>
        public static void GenerateAppUser(string fPath, DataTable dt,string FileName)
        {
            DataTable dt2 = null;
            EncrDecrHandler encrDecrHandler = new EncrDecrHandler(fPath);
            if (File.Exists(Path.Combine(fPath, FileName)))
            {
                if (!dt.Columns.Contains("OS_Vno"))
                {
                    dt2 = ReadUserFile(fPath, FileName);
                }
                File.Delete(Path.Combine(fPath, FileName));
            }
            // The old file has already been deleted at this point, so an empty dt leaves no user
            // file at all.
            if (dt.Rows.Count <= 0) { return; }
            if (!dt.Columns.Contains("OS_Vno")) { dt.Columns.Add("OS_Vno"); }
            // File names containing "SalesUser" carry two extra columns, CR_Vno and BR_Vno, here
            // and in every reader below.
            if (FileName.Contains("SalesUser"))
            {
                if (!dt.Columns.Contains("CR_Vno")) { dt.Columns.Add("CR_Vno"); }
                if (!dt.Columns.Contains("BR_Vno")) { dt.Columns.Add("BR_Vno"); }
            }
            if (dt2 != null && dt2.Columns.Contains("PLSID")) { dt.Columns.Add("PLSID"); }
            if (dt2 != null)
            {
                foreach (DataRow dr in dt2.Rows)
                {
                    // Field09 is the match key. Single quotes are doubled to form a valid filter
                    // literal, so O'Neil becomes 'O''Neil'. Only the first matching row in dt is
                    // updated.
                    DataRow[] drr = dt.Select("Field09='" + dr["Field09"].ToString().Replace("'", "''") + "'");
                    if (drr.Length != 0)
                    {
                        drr[0]["OS_Vno"] = dr["OS_Vno"].ToString();
                        if (FileName.Contains("SalesUser"))
                        {
                            drr[0]["CR_Vno"] = dr["CR_Vno"].ToString();
                            drr[0]["BR_Vno"] = dr["BR_Vno"].ToString();
                        }
                        if (dt.Columns.Contains("PLSID")) { drr[0]["PLSID"] = dr["PLSID"].ToString(); }
                    }
                }
            }
            // XML goes to tmp_ and WFA_EncryptFile turns it into FileName. The encryptor deletes
            // tmp_ on success, and the check below removes it when encryption stopped before that.
            dt.WriteXml(Path.Combine(fPath, "tmp_" + FileName));
            encrDecrHandler.WFA_EncryptFile(Path.Combine(fPath, "tmp_" + FileName), Path.Combine(fPath, FileName), encrDecrHandler.EncryKey);
            if (File.Exists(Path.Combine(fPath, "tmp_" + FileName)))
            {
                File.Delete(Path.Combine(fPath, "tmp_" + FileName));
            }
        }

        /// <summary>
        /// Returns a copy of the first table in the decrypted file, with OS_Vno ensured and, for
        /// SalesUser files, CR_Vno and BR_Vno. Returns null when the file is missing or holds no
        /// table. Exceptions from ReadXml are not caught here.
        /// </summary>
        public static DataTable ReadUserFile(string fPath, string FileName)
        {
            DataTable dt = null;
            EncrDecrHandler encrDecrHandler = new EncrDecrHandler(fPath);
            string _FilePath = Path.Combine(fPath, FileName);
            string _tmpFilePath = Path.Combine(fPath, "tmp_" + FileName);
            if (File.Exists(_FilePath))
            {
                encrDecrHandler.WFA_DecryptFile(_FilePath, _tmpFilePath, encrDecrHandler.EncryKey);
                DataSet ds = new DataSet();
                ds.ReadXml(_tmpFilePath);
                if (ds.Tables.Count > 0)
                {
                    dt = ds.Tables[0].Copy();
                    if (!dt.Columns.Contains("OS_Vno")) { dt.Columns.Add("OS_Vno"); }
                    if (FileName.Contains("SalesUser"))
                    {
                        if (!dt.Columns.Contains("CR_Vno")) { dt.Columns.Add("CR_Vno"); }
                        if (!dt.Columns.Contains("BR_Vno")) { dt.Columns.Add("BR_Vno"); }
                    }
                }
                // tmp_ holds plaintext and is removed as soon as the table has been copied.
                File.Delete(_tmpFilePath);
            }
            return dt;
        }

        /// <summary>
        /// When the file is missing, ReadUserFile returns null and Select throws. The catch logs it
        /// and returns "", the same result as finding no matching Field09 row.
        /// </summary>
        public static string ReadspecificUserDetail_OS(string fPath, string FileName, string NodeID)
        {
            string _RV = "";
            try
            {
                DataTable dt = ReadUserFile(fPath, FileName);
                DataRow[] row = dt.Select("Field09='" + NodeID?.Replace("'", "''") + "'");
                if (row.Length != 0)
                {
                    _RV = row[0]["OS_Vno"].ToString();
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, LogType.Error, fPath);
                _RV = "";
            }
            return _RV;
        }

        /// <summary>
        /// Returns CR_Vno only for SalesUser files; other files yield "" even when the row exists.
        /// </summary>
        public static string ReadspecificUserDetail_CR(string fPath, string FileName, string NodeID)
        {
            string _RV = "";
            try
            {
                DataTable dt = ReadUserFile(fPath, FileName);
                DataRow[] row = dt.Select("Field09='" + NodeID?.Replace("'", "''") + "'");
                if (row.Length != 0 && FileName.Contains("SalesUser"))
                {
                    _RV = row[0]["CR_Vno"].ToString();
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, LogType.Error, fPath);
                _RV = "";
            }
            return _RV;
        }
        /// <summary>
        /// Returns BR_Vno only for SalesUser files, following the same rules as the CR_Vno reader.
        /// </summary>
        public static string ReadspecificUserDetail_BR(string fPath, string FileName, string NodeID)
        {
            string _RV = "";
            try
            {
                DataTable dt = ReadUserFile(fPath, FileName);
                DataRow[] row = dt.Select("Field09='" + NodeID?.Replace("'", "''") + "'");
                if (row.Length != 0 && FileName.Contains("SalesUser"))
                {
                    _RV = row[0]["BR_Vno"].ToString();
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, LogType.Error, fPath);
                _RV = "";
            }
            return _RV;
        }

        /// <summary>
        /// Updates the first row whose Field09 equals NodeID and rewrites the file through
        /// GenerateAppUser. Because dt already has OS_Vno, GenerateAppUser does not reread the old
        /// file. With no matching row the file is rewritten unchanged. A true result means only
        /// that no exception was thrown.
        /// </summary>
        public static bool WritespecificUserDetail(string fPath, string FileName, string NodeID, string OS_Vno,string CR_Vno,string BR_Vno)
        {
            bool _RV = true;
            try
            {
                DataTable dt = ReadUserFile(fPath, FileName);
                DataRow[] row = dt.Select("Field09='" + NodeID?.Replace("'", "''") + "'");
                if (row.Length != 0)
                {
                    row[0]["OS_Vno"] = OS_Vno;
                    if (FileName.Contains("SalesUser"))
                    {
                        row[0]["CR_Vno"] = CR_Vno;
                        row[0]["BR_Vno"] = BR_Vno;
                    }
                }
                GenerateAppUser(fPath, dt, FileName);
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, LogType.Error, fPath);
                _RV = false;
            }
            return _RV;
        }

        /// <summary>
        /// Both overloads queue one "FULL" request through DbHandler.InsertANDR02Request with fixed
        /// codes; this overload also passes CurrentYear.
        /// </summary>
        public static void AddFullPacketForConsumer(ref DbHandler _dbh, string CurrentYear,bool OrderRequired,bool GE000132,string UserNodeId,string AccountCode, string _AppName)
        {
            _dbh.InsertANDR02Request("FULL","A", "F", CurrentYear,UserNodeId, AccountCode, "",_AppName);
        }

        public static void AddFullPacketForConsumer(DbHandler _dbh, bool OrderRequired, bool GE000132, string UserNodeId, string AccountCode, string _AppName)
        {
            _dbh.InsertANDR02Request("FULL","A", "F", UserNodeId, AccountCode, "",_AppName);
        }

        public static bool ExportImageThumbnail(string ImagePath,string ExportLocation,string ProductCode = null, bool isLRGIMG = false)
        {
            bool RtnResult = false;
            try
            {
                if (File.Exists(ImagePath))
                {
                    Image img = Image.FromFile(ImagePath);
                    // With isLRGIMG set and a ProductCode given, the original file is also copied,
                    // overwriting any existing copy, into a PRDLRGIMG folder beside
                    // ExportLocation. The copy is named from ProductCode plus ExportLocation's
                    // extension: ExportLocation C:\x\P1.jpg with ProductCode A7 gives
                    // C:\x\PRDLRGIMG\A7.jpg.
                    if (isLRGIMG && ProductCode!=null)
                    {
                        string _DirPath = Path.Combine(Path.GetDirectoryName(ExportLocation), "PRDLRGIMG");
                        if (!Directory.Exists(_DirPath))
                        {
                            Directory.CreateDirectory(_DirPath);
                        }
                        // The last piece after splitting on '.' is the extension. A name without a
                        // dot uses the whole name as the extension.
                        var _tmp = Path.GetFileName(ExportLocation).Split('.');
                        string _ext = _tmp[_tmp.Length - 1];
                        File.Copy(ImagePath, Path.Combine(_DirPath, ProductCode + '.' + _ext),true);
                    }
                    // The 100×100 thumbnail is written to ExportLocation, and true is returned
                    // only once this save succeeds.
                    img.GetThumbnailImage(100, 100, () => false, IntPtr.Zero).Save(ExportLocation);
                    RtnResult = true;
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, LogType.Error, "");
            } 
            return RtnResult;
        }

        /// <summary>
        /// Looks up the company's register nodes and, when an RID column is present, keeps only
        /// rows with RID 14 and IsRights 1. Otherwise the lookup result is returned as is, which
        /// may be null or empty.
        /// </summary>
        public static DataTable GetMasterNodes(string miracleNodeId, string syncId, string appType, string currentYear)
        {
            CheckSyncURI();
            UserRights rgn = new UserRights();
            Model.VerifyCompany vc = new Model.VerifyCompany();
            vc.NodeId = miracleNodeId;
            vc.SyncId = syncId;
            DataTable dtReg = rgn.GetRegisterNode(vc, appType, currentYear);
            if (dtReg != null && dtReg.Rows.Count > 0 && dtReg.Columns.Contains("RID"))
            {
                dtReg.DefaultView.RowFilter = "RID in (14) and IsRights = 1";
                return dtReg.DefaultView.ToTable();
            }
            else { return dtReg; }


        }


        /// <summary>
        /// A GUID without dashes has 32 hex characters, so Length 8 returns its first 8 in
        /// uppercase. A Length above 32 throws ArgumentOutOfRangeException.
        /// </summary>
        public static string GenRandomNo(int Length)
        {
            return Guid.NewGuid()
             .ToString()
             .Replace("-", "")
             .ToUpper()
             .Substring(0, Length);
        }

        /// <summary>
        /// Fetches the sync URL only while SYNC_URL is blank. A failed fetch shows an error dialog
        /// and returns false. When the URL is already set, the method returns true without any
        /// call.
        /// </summary>
        public static bool CheckSyncURI()
        {
            bool _RV = true;
            if (IsBlankEmptyNull(SYNC_URL))
            {
                URLHandler urlHandler = new URLHandler();
                var UrlStatus = true;
                UrlStatus = urlHandler.GetSyncURL("U0009");
                if (!UrlStatus)
                {
                    MessageBox.Show("Web URL not found!", "Web Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    _RV = false;
                }
            }
            return _RV;
        }

        /// <summary>
        /// Path.GetTempFileName creates an empty file and returns its name. That name without its
        /// extension becomes the folder name, retried until no directory with that name exists. The
        /// temporary file itself stays on disk.
        /// </summary>
        public static string CreateTmpDirectory() {
            string _path = Path.GetTempPath();
            string folderName = "";
            do
            {
                folderName = Path.Combine(_path, Path.GetFileNameWithoutExtension(Path.GetTempFileName()));
            } while (Directory.Exists(folderName));
            Directory.CreateDirectory(folderName);
            return folderName;
        }

        public static byte[] ConvertImageToByte(Image IMG)
        {
            ImageConverter converter = new ImageConverter();
            return (byte[])converter.ConvertTo(IMG, typeof(byte[]));
        }

        /// <summary>
        /// Deletes the existing target first, so a DataSet with no tables leaves no file and
        /// returns false. Otherwise the result is WFA_EncryptFile's, and the tmp_ plaintext is
        /// removed either way.
        /// </summary>
        public static bool EncryptSourceFile(string _CompanyPath, string fileName, DataSet ds)
        {
            bool RtnResult = false;
            try
            {
                string destFileName = Path.Combine(_CompanyPath, "tmp_" + fileName);
                string actFileName = Path.Combine(_CompanyPath, fileName);

                if (File.Exists(actFileName))
                {
                    File.Delete(actFileName);
                }

                if (ds.Tables.Count > 0)
                {
                    ds.WriteXml(destFileName);
                    EncrDecrHandler encrDecrHandler = new EncrDecrHandler(_CompanyPath);
                    RtnResult = encrDecrHandler.WFA_EncryptFile(destFileName, actFileName, encrDecrHandler.EncryKey);
                    if (File.Exists(destFileName))
                    {
                        File.Delete(destFileName);
                    }

                }
            }
            catch (Exception ex)
            {
                WriteLog(ex, LogType.Error, _CompanyPath);
            }
            return RtnResult;
        }

        /// <summary>
        /// Returns an empty DataSet when the file is missing. Otherwise it decrypts to tmp_, loads
        /// the XML and deletes tmp_. Nothing is caught here.
        /// </summary>
        public static DataSet DecryptSourceFile(string _CompanyPath,string FileName)
        {
            DataSet ds = new DataSet();
            string _tmpFile = Path.Combine(_CompanyPath, "tmp_" + FileName);
            if (File.Exists(Path.Combine(_CompanyPath, FileName)))
            {
                EncrDecrHandler encrDecrHandler = new EncrDecrHandler(_CompanyPath);
                encrDecrHandler.WFA_DecryptFile(Path.Combine(_CompanyPath, FileName),
                                    _tmpFile, encrDecrHandler.EncryKey);
                ds.ReadXml(_tmpFile);
                File.Delete(_tmpFile);
            }
            return ds;
        }


        /// <summary>
        /// Loads Msync.config as an XML DataSet and sets CompanyName and CompanyLangId only when
        /// its first table has exactly one row. In every other case the previous values stay.
        /// </summary>
        public static void ReadCompanySetup(string cmpPath)
        {
            DataSet ds = new DataSet();
            if (File.Exists(Path.Combine(cmpPath, "Msync.config")))
            {
                ds.ReadXml(Path.Combine(cmpPath, "Msync.config"));
                DataTable dt = ds.Tables.Count > 0 ? ds.Tables[0].Copy() : null;
                if (dt != null && dt.Rows.Count == 1)
                {
                    CompanyName = dt.Rows[0]["CompanyName"].ToString();
                    CompanyLangId = dt.Rows[0]["CompanyLangId"].ToString();
                }
            }
        }

        /// <summary>
        /// Same AES-128 CBC scheme as EncrDecrHandler's string encryption, but keyed by MSubKey,
        /// whose UTF-8 bytes are fitted into 16 bytes used as key and IV. Any failure returns "".
        /// </summary>
        public static string Encrypt(string textToEncr)
        {
            string key = MSubKey;
            string _ret = "";
            try
            {
                RijndaelManaged rjm = new RijndaelManaged();
                rjm.Mode = CipherMode.CBC;
                rjm.Padding = PaddingMode.PKCS7;
                rjm.KeySize = 128;
                rjm.BlockSize = 128;
                byte[] bytes = Encoding.UTF8.GetBytes(key);
                byte[] bytKey = new byte[16];
                int len = bytes.Length;
                if (len > bytKey.Length) { len = bytKey.Length; }
                Array.Copy(bytes, bytKey, len);
                rjm.Key = bytKey;
                rjm.IV = bytKey;
                ICryptoTransform ct = rjm.CreateEncryptor();
                byte[] txt = System.Text.Encoding.UTF8.GetBytes(textToEncr);
                _ret = Convert.ToBase64String(ct.TransformFinalBlock(txt, 0, txt.Length));
            }
            catch { _ret = ""; }
            return _ret;

        }

        /// <summary>
        /// Reverses Encrypt using the same MSubKey-derived bytes. Input that is not valid Base64 or
        /// fails padding returns "".
        /// </summary>
        public static string Decrypt(string textToDecr)
        {
            string key = MSubKey;
            string _ret = "";
            try
            {
                RijndaelManaged rjm = new RijndaelManaged();
                rjm.Mode = CipherMode.CBC;
                rjm.Padding = PaddingMode.PKCS7;
                rjm.KeySize = 128;
                rjm.BlockSize = 128;
                byte[] bytIn = Convert.FromBase64String(textToDecr);
                byte[] bytes = Encoding.UTF8.GetBytes(key);
                byte[] bytKey = new byte[16];
                int len = bytes.Length;
                if (len > bytKey.Length) { len = bytKey.Length; }
                Array.Copy(bytes, bytKey, len);
                rjm.Key = bytKey;
                rjm.IV = bytKey;
                byte[] bytOut = rjm.CreateDecryptor().TransformFinalBlock(bytIn, 0, bytIn.Length);
                _ret = Encoding.UTF8.GetString(bytOut);
            }
            catch { _ret = ""; }
            return _ret;
        }

        /// <summary>
        /// Reads the whole file into memory and hashes it with the byte overload.
        /// </summary>
        public static string GetHasValue(string FilePath)
        {
            return GetHasValue(File.ReadAllBytes(FilePath));
        }

        /// <summary>
        /// SHA-1 yields 20 bytes. BitConverter writes them as uppercase hex pairs joined by dashes,
        /// and removing the dashes leaves 40 characters.
        /// </summary>
        public static string GetHasValue(byte[] sbyt)
        {
            return BitConverter.ToString((new SHA1CryptoServiceProvider().ComputeHash(sbyt))).Replace("-", string.Empty);
        }
    }
}
