/*
 * Runs two background loops for one company and year. The download loop fetches new requests from
 * the API and inserts them into the local RKANDR05 table with status P. The upload loop takes
 * RKANDR05 rows with status S or E, sends the file of each S row in chunks, reports each row to
 * the API, and VerifyRequest then marks it U or R. Start launches or reruns each BackgroundWorker,
 * or wakes a busy one through its ManualResetEvent; Stop requests cancellation and wakes both. The
 * loops share sConfig, CMPNBR, objApi and the MainSync progress properties.
 */
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using JalneLia.APIHandler;
using JalneLia.Model;
using JalneLia.Class;

namespace JalneLia.Class
{
    public class RequestManager
    {
        /// <summary>
        /// Starts at construction time and is set after every pass of either loop, including passes
        /// skipped because CheckSyncURI failed.
        /// </summary>
        private Nullable<DateTime> lastSync = DateTime.Now;
        SyncConfig sConfig;
        RequestHandler objApi;
        DbHandler dbh;
        DbHandler dbh_Upload;
        /// <summary>
        /// Signalled by Start or Stop to end the download loop's wait early. The loop resets it at
        /// the start of each pass, so a signal given during a pass makes the next wait return at
        /// once.
        /// </summary>
        private ManualResetEvent thReset = new ManualResetEvent(false);
        /// <summary>
        /// Same role for the upload loop.
        /// </summary>
        private ManualResetEvent thResetUpload = new ManualResetEvent(false);
        private System.ComponentModel.BackgroundWorker bw;
        private System.ComponentModel.BackgroundWorker bw_Upload;
        /// <summary>
        /// Company number taken from the company folder name; compared with AM05F13 and written
        /// into it to tie RKANDR05 rows to this company.
        /// </summary>
        string CMPNBR = "";
        msyncMain MainSync;
        public RequestManager(SyncConfig _sconfig, msyncMain mainSync)
        {
            sConfig = _sconfig;
            MainSync = mainSync;
            string companyPath = sConfig.CompanyPath;
            // The trailing backslash is removed so GetFileNameWithoutExtension returns the last
            // folder name rather than an empty string.
            if (companyPath.EndsWith("\\"))
            {
                companyPath = companyPath.Substring(0, companyPath.Length - 1);
            }
            // Drops the first three characters of the folder name and round-trips the rest through
            // Int32: "ABC007" gives "007", then 7, then "7". A name of three characters or fewer,
            // or a non-numeric tail, throws here.
            CMPNBR = Convert.ToInt32(System.IO.Path.GetFileNameWithoutExtension(companyPath).Substring(3)).ToString();
        }
        ~RequestManager()
        {
            thReset.Dispose();
        }

        public Nullable<DateTime> LastSync
        {
            get
            {
                return lastSync;
            }
            set
            {
                lastSync = value;
            }
        }

        /// <summary>
        /// Neither worker starts when the year folder has no RKANDR06.DBF in either case; this
        /// check runs only when CompanyPath and CurrentYear are both set.
        /// </summary>
        public void Start()
        {
            if ((sConfig.CompanyPath != null) && (sConfig.CurrentYear != null))
            {
                if (!File.Exists(Path.Combine(sConfig.CompanyPath, "YR" + sConfig.CurrentYear + "\\rkandr06.dbf")) &&
                    !File.Exists(Path.Combine(sConfig.CompanyPath, "YR" + sConfig.CurrentYear + "\\RKANDR06.DBF")))
                {
                    GlobalClass.WriteLog("File Not Exists : RKANDR06", LogType.Error, sConfig.CompanyPath);
                    return;
                }
            }
            // First call creates, wires and starts the worker; later calls rerun it if idle (for
            // example after a SyncInterval-0 pass ended), or else only wake its current wait.
            if(bw == null)
            {
                this.bw = new System.ComponentModel.BackgroundWorker();

                this.bw.DoWork += new System.ComponentModel.DoWorkEventHandler(bw_DoWork);
                this.bw.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);

                this.bw.WorkerSupportsCancellation = true;

                this.bw.RunWorkerAsync();
            }
            else if(!bw.IsBusy)
            {
                this.bw.RunWorkerAsync();
            }
            else
            {
                this.thReset.Set();
            }

            //upload
            if (bw_Upload == null)
            {
                this.bw_Upload = new System.ComponentModel.BackgroundWorker();

                this.bw_Upload.DoWork += new System.ComponentModel.DoWorkEventHandler(bw_Upload_DoWork);
                this.bw_Upload.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(bw_Upload_RunWorkerCompleted);

                this.bw_Upload.WorkerSupportsCancellation = true;

                this.bw_Upload.RunWorkerAsync();
            }
            else if (!bw_Upload.IsBusy)
            {
                this.bw_Upload.RunWorkerAsync();
            }
            else
            {
                this.thResetUpload.Set();
            }
        }
        /// <summary>
        /// CancelAsync only sets CancellationPending, which each loop checks before a pass; the Set
        /// calls end the waits early so that check happens without waiting out the interval. A pass
        /// already running finishes first.
        /// </summary>
        public void Stop()
        {
            if (bw != null)
            {
                bw.CancelAsync();
            }
            this.thReset.Set();
            if (bw_Upload != null)
            {
                bw_Upload.CancelAsync();
            }
            this.thResetUpload.Set();
        }
        private void bw_Upload_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            
        }
        
        private void bw_Upload_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // The first pass waits up to 120000 ms (two minutes), unless Start or Stop signals
            // sooner.
            thResetUpload.WaitOne(120000);

            // Parsed as (!CancellationPending) == true, so the loop runs until cancellation is
            // requested.
            while (!this.bw_Upload.CancellationPending == true)
            {
                try
                {
                    thResetUpload.Reset();

                    string URI = "";
                    if (GlobalClass.CheckSyncURI(ref URI))
                    {

                        // A new connection for each pass; VerifyRequest uses this field, so it
                        // works only while a pass holds it, before the dispose below.
                        dbh_Upload = new DbHandler(Path.Combine(sConfig.MiraclePath, "sdata"));
                        DataTable dtRequest = new DataTable();
                        // RECNO() is returned as Srno and later identifies the row in
                        // VerifyRequest's UPDATE. Only rows of this company number and year with
                        // status S or E are taken.
                        string squery = "Select RECNO() As Srno, * FROM RKANDR05 WHERE AM05F08 IN ('S','E') AND AM05F13 = '" + CMPNBR + "' AND AM05F14 = '" + sConfig.CurrentYear + "'";
                        dbh_Upload.conManager.GetData(squery, ref dtRequest);

                        if (dtRequest.Rows.Count > 0)
                        {
                            DataRequestUpload objUploadRequest = null;
                            String filePath = "";
                            objApi = new RequestHandler();
                            objApi.CmpPath = sConfig.CompanyPath;
                            foreach (DataRow dr in dtRequest.Rows)
                            {
                                // Retry loop per row: trys counts attempts, and an attempt ends
                                // the loop only when VerifyRequest returns true. When trys reaches
                                // 5 the row is reported as E and given up before any fifth upload,
                                // so at most four attempts run.
                                int trys = 0;
                                bool uploadFailed = false;
                                while (true)
                                {
                                    trys++;
                                    MainSync.ProgressPacket = dr["am05f10"].ToString();
                                    MainSync.ProgressActivity = "Uploading";
                                    MainSync.ProgressPersentage = 0;
                                    // S rows upload a file before reporting; other rows (status E)
                                    // only report their AM05F12 text through VerifyRequest.
                                    if (Convert.ToString(dr["AM05F08"]).Trim() == "S")
                                    {
                                        // File is CompanyPath\YR<year>\APS\<AM05F10> with .PDF
                                        // when AM05F04 is "P", else .XLS.
                                        filePath = Path.Combine(sConfig.CompanyPath, "YR" + sConfig.CurrentYear, "APS",
                                                        Convert.ToString(dr["AM05F10"]).Trim() + (Convert.ToString(dr["AM05F04"]).Trim() == "P" ? ".PDF" : ".XLS"));
                                        if (trys==5)
                                        {
                                            GlobalClass.WriteLog(" Android File Request Server : File Upload Failed " + "\r\n" +
                                                                 " Trys: " + trys.ToString() + "\r\n" +
                                                                 " File Name: " + dr["AM05F10"]?.ToString(),
                                                                 LogType.Error, sConfig.CompanyPath);
                                            VerifyRequest(Convert.ToString(dr["Srno"]), Convert.ToString(dr["AM05F02"]).Trim(), "E", "Unsuccessful Upload of File", "", dr["AM05F09"].ToString());
                                            uploadFailed = true;
                                            break;
                                        }
                                        MainSync.ProgressPersentage = 10;
                                        if (File.Exists(filePath))
                                        {
                                            // The file is sent in Transferbyte-sized chunks with
                                            // the last one shortened: with Transferbyte 1000 and a
                                            // 2500-byte file the chunks are 1000, 1000 and 500.
                                            // When the rest equals Transferbyte exactly, the last
                                            // branch sends it whole. ingetpos is local to this
                                            // attempt, so a retry starts again from byte 0.
                                            long ingetpos = 0;
                                            int bytesSend = 0;
                                            long totalbytes = 0;
                                            bool sendAllBytes = true;
                                            using (MemoryStream ms = new MemoryStream(File.ReadAllBytes(filePath)))
                                            {
                                                totalbytes = ms.Length;
                                                while ((ingetpos < totalbytes) & sendAllBytes)
                                                {
                                                    if ((ingetpos + GlobalClass.Transferbyte) < totalbytes)
                                                    {
                                                        bytesSend = GlobalClass.Transferbyte;
                                                    }
                                                    else if ((ingetpos + GlobalClass.Transferbyte) > totalbytes)
                                                    {
                                                        bytesSend = int.Parse((totalbytes - ingetpos).ToString());
                                                    }
                                                    else
                                                    {
                                                        bytesSend = GlobalClass.Transferbyte;
                                                    }
                                                    byte[] actualBytes = new byte[bytesSend];
                                                    ms.Position = ingetpos;
                                                    ms.Read(actualBytes, 0, bytesSend);
                                                    objUploadRequest = new DataRequestUpload();
                                                    objUploadRequest.FIELD01 = Convert.ToInt32(dr["AM05F02"]);
                                                    objUploadRequest.FIELD02 = sConfig.SyncID;
                                                    objUploadRequest.FIELD03 = sConfig.NodeID;
                                                    // Each chunk carries its bytes as Base64 and a hash
                                                    // of those bytes from GlobalClass.GetHasValue.
                                                    objUploadRequest.Base64 = Convert.ToBase64String(actualBytes);
                                                    objUploadRequest.TMPSHA = GlobalClass.GetHasValue(actualBytes);

                                                    if (objApi.UploadRequest(objUploadRequest))
                                                    {
                                                        ingetpos = ingetpos + bytesSend;
                                                        MainSync.ProgressPersentage = MainSync.ProgressPersentage + 5;
                                                    }
                                                    else
                                                    {
                                                        sendAllBytes = false;
                                                        break;
                                                    }
                                                }
                                            }
                                            MainSync.ProgressPersentage = 100;
                                            // Reporting happens only after every chunk was
                                            // accepted; the report sends status S and
                                            // GetHasValue's result for the file path, and a true
                                            // result ends the retries.
                                            if (sendAllBytes && VerifyRequest(Convert.ToString(dr["Srno"]), Convert.ToString(dr["AM05F02"]).Trim(), Convert.ToString(dr["AM05F08"]).Trim(), GlobalClass.GetHasValue(filePath), filePath, dr["AM05F09"].ToString()))
                                            {
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            // A missing file is reported as E instead of uploaded;
                                            // if that report succeeds the row is done without
                                            // further attempts.
                                            if (VerifyRequest(Convert.ToString(dr["Srno"]), Convert.ToString(dr["AM05F02"]).Trim(), "E", "Same File - File Not Found", "", dr["AM05F09"].ToString()))
                                            {
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (trys == 5)
                                        {
                                            GlobalClass.WriteLog(" Android File Request Server : File Upload Failed " + "\r\n" +
                                                                 " Trys: " + trys.ToString() + "\r\n" +
                                                                 " File Name: " + dr["AM05F10"]?.ToString(),
                                                                 LogType.Error, sConfig.CompanyPath);
                                            VerifyRequest(Convert.ToString(dr["Srno"]), Convert.ToString(dr["AM05F02"]).Trim(), "E", "Unsuccessful Upload of File", "", dr["AM05F09"].ToString());
                                            uploadFailed = true;
                                            break;
                                        }
                                        if (VerifyRequest(Convert.ToString(dr["Srno"]), Convert.ToString(dr["AM05F02"]).Trim(), Convert.ToString(dr["AM05F08"]).Trim(), Convert.ToString(dr["AM05F12"]).Trim(), "", dr["AM05F09"].ToString()))
                                        {
                                            break;
                                        }
                                    }

                                }
                                // Rows given up after the retries keep their last progress value
                                // instead of 100.
                                if (!uploadFailed)
                                {
                                    MainSync.ProgressPersentage = 100;
                                }
                            }
                            // Progress display is cleared once all rows of the pass are handled.
                            MainSync.ProgressActivity = "";
                            MainSync.ProgressPacket = "";
                            MainSync.ProgressPersentage = 0;


                        }
                        dbh_Upload.conManager.Dispose();
                        dbh_Upload = null;
                    }
                    LastSync = DateTime.Now;

                    // A SyncInterval of 0 means one pass only: DoWork returns and the worker goes
                    // idle until Start reruns it.
                    if (sConfig.SyncInterval == 0)
                    {
                        break;
                    }
                    thResetUpload.WaitOne(TimeSpan.FromMinutes(sConfig.SyncInterval));

                }
                catch (Exception ex)
                {
                    GlobalClass.WriteLog(ex, LogType.Error, sConfig.CompanyPath);
                    if (sConfig.SyncInterval == 0)
                    {
                        break;
                    }
                    thResetUpload.WaitOne(TimeSpan.FromMinutes(sConfig.SyncInterval));
                }
            }
        }

        /// <summary>
        /// Returns false only when dbh_Upload is not connected; otherwise it returns true whether
        /// or not the API accepted the report. On acceptance, status S becomes U and any other
        /// status becomes R; on rejection, the row becomes R and AM05F12 gets an error prefix. In
        /// both cases FilePath, when given and present, is deleted.
        /// </summary>
        private bool VerifyRequest(string recordNo, string AM05F02, string AM05F08, string FileOrErrorDetail, string FilePath, string Date = "")
        {
            bool flag = false;
            
            if(dbh_Upload.isConnected)
            {
                VerifyRequestFile obj = new VerifyRequestFile();
                obj.Field01 = Convert.ToInt32(AM05F02);
                obj.FIELD02 = sConfig.SyncID;
                obj.FIELD03 = sConfig.NodeID;
                obj.FileSHA = FileOrErrorDetail;
                obj.Status = AM05F08;
                try
                {
                    // A Date that does not parse falls back to today; the "/" in the format is the
                    // culture's date separator.
                    obj.Date = Convert.ToDateTime(Date).ToString("yyyy/MM/dd");
                }catch
                {
                    obj.Date = DateTime.Now.Date.ToString("yyyy/MM/dd");
                }

                if (objApi.VerifyUploading(obj))
                {
                    AM05F08 = AM05F08.Trim().Equals("S") ? "U" : "R";
                    // The row is found by the RECNO() captured as Srno, together with company
                    // number and year, so it relies on record numbers not shifting between the
                    // SELECT and this UPDATE.
                    dbh_Upload.conManager.ExecuteNonQuery(CommandType.Text, "UPDATE RKANDR05 SET AM05F08='" + AM05F08 + "' WHERE AM05F13 = '" + CMPNBR + "' And AM05F14 = '" + sConfig.CurrentYear + "' And RECNO() = " + recordNo + "");

                    if (FilePath != "" && File.Exists(FilePath))
                    {
                        File.Delete(FilePath);
                    }
                    flag = true;
                }
                else
                {
                    AM05F08 = "R";
                    dbh_Upload.conManager.ExecuteNonQuery(CommandType.Text, "UPDATE RKANDR05 SET AM05F08='" + AM05F08 + "', AM05F12 = ('Upload Error: Request Deleted Or Not Found, ' + Trim(AM05F12)) WHERE AM05F13 = '" + CMPNBR + "' And AM05F14 = '" + sConfig.CurrentYear + "' And RECNO() = " + recordNo + "");

                    if (FilePath != "" && File.Exists(FilePath))
                    {
                        File.Delete(FilePath);
                    }
                    flag = true;
                }
                
                
            }
            return flag;
        }
        /// <summary>
        /// Reports a status to the API without touching RKANDR05; the API result is not used and
        /// the method returns false every time.
        /// </summary>
        private bool VerifyIncompleteRequest(string AM05F02, string AM05F08, string FileOrErrorDetail, string FilePath,string Date="")
        {
            bool flag = false;
            

            VerifyRequestFile obj = new VerifyRequestFile();
            obj.Field01 = Convert.ToInt32(AM05F02);
            obj.FIELD02 = sConfig.SyncID;
            obj.FIELD03 = sConfig.NodeID;
            obj.FileSHA = FileOrErrorDetail;
            obj.Status = AM05F08;

            try
            {
                obj.Date = Convert.ToDateTime(Date).ToString("yyyy/MM/dd");
            }
            catch
            {
                obj.Date = DateTime.Now.Date.ToString("yyyy/MM/dd");
            }
            objApi.VerifyUploading(obj);
            return flag;
        }
        private void bw_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            thReset.WaitOne(120000);
            while (this.bw.CancellationPending == false)
            {
                // Declared per pass so the catch block can report every fetched request as failed.
                DataTable dtRequest=null;
                try
                {
                    thReset.Reset();
                    string URI = "";
                    if (GlobalClass.CheckSyncURI(ref URI))
                    {
                        
                        objApi = new RequestHandler();
                        objApi.CmpPath = sConfig.CompanyPath;
                        dtRequest = new DataTable();
                        
                        dbh = new DbHandler(Path.Combine(sConfig.MiraclePath, "sdata"));

                        // Rows are inserted only when the download succeeded and the local
                        // database connected.
                        if (objApi.DownloadRequest(sConfig.SyncID, sConfig.CurrentYear, ref dtRequest) && dbh.isConnected)
                        {
                            if (dtRequest.Rows.Count > 0)
                            {
                                DataTable dtChk = new DataTable();
                                // "WHERE 1 = 2" returns no rows, only the RKANDR05 schema, so
                                // dtChk gets new rows with matching columns and the Contains
                                // checks below reflect the table's real columns.
                                string sql = "Select * FROM RKANDR05 WHERE 1 = 2";
                                dbh.conManager.GetData(sql, ref dtChk);
                                string LocalAM05F02;
                                foreach (DataRow dr in dtRequest.Rows)
                                {
                                    LocalAM05F02 = dr["AM05F02"].ToString().Trim();
                                    // A request is skipped when its trimmed AM05F02 already exists
                                    // in RKANDR05; this check does not filter by company or year.
                                    if (!dbh.conManager.RecordExist(CommandType.Text, "Select AM05F02 FROM RKANDR05 WHERE trim(AM05f02) = '" + LocalAM05F02.Trim() + "'"))
                                    {
                                        
                                        DataRow drNew = dtChk.NewRow();

                                        // RequestNo is "RQ" followed by 10 characters and is
                                        // regenerated while it already exists for this company and
                                        // year.
                                        string RequestNo = GenerateRandomNumber("RQ");
                                        
                                        while (dbh.conManager.RecordExist(CommandType.Text, "Select AM05F00 FROM RKANDR05 WHERE AM05F00 ='" + RequestNo + "' AND AM05F13 = '" + CMPNBR + "' AND AM05F14 = '" + sConfig.CurrentYear + "'"))
                                        {
                                            RequestNo = GenerateRandomNumber("RQ");
                                        }

                                        // AM05F05 "T" keeps AM05F07 unchanged; any other value
                                        // appends ".FRX", so "SALES" becomes "SALES.FRX".
                                        string userReportName = dr["AM05F05"].ToString() == "T" ? dr["AM05F07"].ToString() : dr["AM05F07"].ToString() + ".FRX";

                                        drNew["AM05F00"] = RequestNo;
                                        drNew["AM05F01"] = DateTime.Now;
                                        drNew["AM05F02"] = dr["AM05F02"];
                                        drNew["AM05F03"] = dr["AM05F03"];
                                        drNew["AM05F04"] = dr["AM05F04"];
                                        drNew["AM05F05"] = dr["AM05F05"];
                                        drNew["AM05F06"] = dr["AM05F06"];
                                        drNew["AM05F07"] = userReportName;
                                        // New rows start at status P, which the upload loop,
                                        // taking only S or E, does not select.
                                        drNew["AM05F08"] = "P";
                                        drNew["AM05F11"] = dr["AM05F11"];
                                        drNew["AM05F09"] = DateTime.Now;
                                        drNew["AM05F10"] = "";
                                        drNew["AM05F12"] = "";
                                        drNew["AM05F13"] = CMPNBR;
                                        drNew["AM05F14"] = sConfig.CurrentYear;
                                        drNew["AM05F15"] = "";
                                        drNew["AM05F16"] = "";
                                        drNew["AM05F17"] = "";

                                        string userCode = "";
                                        string userName = "";
                                        DataRow[] drUser = null;
                                        // The user is looked up by trimmed Field09 in dtOwnerUse.
                                        // If that Select throws and SOLLARO is set,
                                        // dtConsumarAppUser is searched instead; otherwise the
                                        // exception ends this pass in the catch below.
                                        try
                                        {
                                            drUser = MainSync.dtOwnerUse.Select("Trim(Field09) = '" + dr["AM05F03"].ToString().Trim() + "'");
                                        }
                                        catch (Exception ex)
                                        {
                                            if(sConfig._mSetup.SOLLARO == true)
                                            {
                                                drUser = MainSync.dtConsumarAppUser.Select("Trim(Field09) = '" + dr["AM05F03"].ToString().Trim() + "'");
                                            }
                                            else
                                            {
                                                throw ex;
                                            }
                                            
                                        }
                                        // Only the first match is used: Field04 goes to AM05F15,
                                        // and Field03 is kept for the AM05F18 branch.
                                        if (drUser.Length > 0)
                                        {
                                            userCode = drUser[0]["Field04"].ToString().Trim();
                                            userName = drUser[0]["Field03"].ToString().Trim();
                                            drNew["AM05F15"] = userCode ?? "";
                                        }

                                        // This block runs only when AM05F18, AM05F19 or AM05F20
                                        // exists; the AM05F21 to AM05F30 defaults are set only
                                        // inside it.
                                        if (dtChk.Columns.Contains("AM05F18") || dtChk.Columns.Contains("AM05F19") || dtChk.Columns.Contains("AM05F20"))
                                        {
                                            DataTable reportDetails = new DataTable();
                                            // RKANDR06 is read from the company's year folder,
                                            // matching the report file name and AM05F06; with no
                                            // connection, reportDetails stays empty and the fields
                                            // below get "".
                                            DbHandler dbh_R = new DbHandler(Path.Combine(sConfig.CompanyPath, "YR" + sConfig.CurrentYear));
                                            if (dbh_R.isConnected)
                                            {
                                                string sql_R = string.Format("Select * from RKANDR06 where AM06F03='{0}' and AM06F02='{1}'", userReportName, dr["AM05F06"]);
                                               dbh_R.conManager.GetData(sql_R, ref reportDetails);
                                            }
                                            dbh_R.conManager.Dispose();
                                            dbh_R = null;
                                            if (dtChk.Columns.Contains("AM05F18"))
                                            {
                                                if (userName.Length>0)
                                                {
                                                    // When AM05F18 exists and a user name was found,
                                                    // AM05F15 becomes "code (name)".
                                                    drNew["AM05F15"] = drNew["AM05F15"]?.ToString() + " (" + userName + ")";
                                                }
                                                drNew["AM05F18"] = "";
                                                if (reportDetails.Rows.Count>0)
                                                {
                                                    drNew["AM05F18"] = reportDetails.Rows[0]["AM06F04"].ToString().Trim();
                                                }
                                                
                                            }
                                            if (dtChk.Columns.Contains("AM05F19"))
                                            {
                                                drNew["AM05F19"] = "";
                                                if (reportDetails.Rows.Count > 0)
                                                {
                                                    drNew["AM05F19"] = reportDetails.Rows[0]["AM06F07"].ToString().Trim();
                                                }
                                            }
                                            if (dtChk.Columns.Contains("AM05F20"))
                                            {
                                                drNew["AM05F20"] = "";
                                            }
                                            if (dtChk.Columns.Contains("AM05F21"))
                                            {
                                                drNew["AM05F21"] = false;
                                            }
                                            if (dtChk.Columns.Contains("AM05F22"))
                                            {
                                                drNew["AM05F22"] = "";
                                            }
                                            if (dtChk.Columns.Contains("AM05F23"))
                                            {
                                                drNew["AM05F23"] = "";
                                            }
                                            if (dtChk.Columns.Contains("AM05F24"))
                                            {
                                                drNew["AM05F24"] = new DateTime(1899, 12, 30);
                                            }
                                            if (dtChk.Columns.Contains("AM05F25"))
                                            {
                                                drNew["AM05F25"] = new DateTime(1899, 12, 30);
                                            }
                                            if (dtChk.Columns.Contains("AM05F26"))
                                            {
                                                drNew["AM05F26"] = dr["AM05F26"].ToString();
                                            }
                                            if (dtChk.Columns.Contains("AM05F27"))
                                            {
                                                drNew["AM05F27"] = "";
                                            }
                                            if (dtChk.Columns.Contains("AM05F28"))
                                            {
                                                drNew["AM05F28"] = 0;
                                            }
                                            if (dtChk.Columns.Contains("AM05F29"))
                                            {
                                                drNew["AM05F29"] = 0;
                                            }
                                            if (dtChk.Columns.Contains("AM05F30"))
                                            {
                                                if(sConfig != null)
                                                {
                                                    drNew["AM05F30"] = sConfig.CompanyLangId;
                                                }
                                                else
                                                {
                                                    drNew["AM05F30"] = "";
                                                }
                                            }
                                        }
                                        // New rows are collected in dtChk and written in one call
                                        // after the loop, so an exception before that call writes
                                        // none of this batch.
                                        dtChk.Rows.Add(drNew);
                                    }
                                }
                                dbh.conManager.UpdateDataTableInDatabase("RKANDR05", dtChk);
                            }
                        }

                        dbh.conManager.Dispose();
                        dbh = null;
                    }
                    LastSync = DateTime.Now;

                    if (sConfig.SyncInterval == 0)
                    {
                        break;
                    }
                    thReset.WaitOne(TimeSpan.FromMinutes(sConfig.SyncInterval));

                }
                catch (Exception ex)
                {
                    // On any error, every downloaded request is reported as E "R05 Insertion
                    // Error", including ones skipped because they already existed locally.
                    if (dtRequest != null)
                    {
                        foreach(DataRow dr in dtRequest.Rows)
                        {
                            VerifyIncompleteRequest(dr["AM05F02"].ToString(), "E", "R05 Insertion Error", "", "");
                        }
                    }
                    GlobalClass.WriteLog(ex, LogType.Error, sConfig.CompanyPath);
                    if (sConfig.SyncInterval == 0)
                    {
                        break;
                    }
                    thReset.WaitOne(TimeSpan.FromMinutes(sConfig.SyncInterval));
                }
            }
        }

        private void bw_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            
        }

        /// <summary>
        /// Returns the prefix followed by the first 10 hex digits of a new GUID, upper-cased and
        /// without dashes, such as "RQ" plus 10 characters.
        /// </summary>
        private string GenerateRandomNumber(string _prifix)
        {
            return _prifix + Guid.NewGuid().ToString().Replace("-", "").ToUpper().Substring(0, 10);
        }

    }
}
