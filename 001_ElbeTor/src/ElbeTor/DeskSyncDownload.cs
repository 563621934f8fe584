/*
 * Downloads files for one sync id from download.aspx, has verifydwnd.aspx confirm each by SHA-1
 * hash, and stores accepted archives in the Web folder under the target directory. Each archive
 * gets a .mzip label that ends in "~C~" and the sync id. StartDownload registers the id in
 * GlobalClass.currentDownload and runs the loop on the calling thread; Destroy unregisters it.
 * Unlike AndrSyncDownload, requests repeat with no pause, four status replies end the loop, and
 * any exception ends it instead of retrying. AddToDbf maps a split reply onto a new table record.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Net;

namespace ElbeTor
{
    class DeskSyncDownload
    {
        private DbfFile dbf;
        private string dbf_name = "",cpath="",nid="",sid="",tDir="",tempPath="";
        
        public DeskSyncDownload(string dbname, string cmppath, string nodeid,string syncid,string target_dir)
        {
            dbf = new DbfFile();
            dbf_name = dbname;
            cpath = cmppath;
            nid = nodeid;
            sid = syncid;
            // The target directory is created up front, so VerifyDownload only has to add the Web
            // subfolder.
            if (!Directory.Exists(target_dir))
            {
                Directory.CreateDirectory(target_dir);
            }
            tDir = target_dir;
            // The temp folder comes from the "temp" environment variable and holds each download
            // until it is verified or deleted.
            tempPath = System.Environment.GetEnvironmentVariable("temp");
        }

        public void Destroy()
        {
            try
            {
                // Exceptions are swallowed, so Destroy never throws.
                GlobalClass.currentDownload.Remove(sid);
                dbf = null;
            }
            catch
            {

            }
        }

        public void StartDownload()
        {
            // The id stays registered while DwndFile blocks, which lasts until a status reply or
            // an exception.
            GlobalClass.currentDownload.Add(sid);
            DwndFile();
        }

        private void DwndFile()
        {
            string tmp_flname;
            // Loop ends on a status reply or on an exception; exceptions delete the temp file
            // before leaving.
            while (true)
            {
                tmp_flname = "";
                try
                {
                    using (WebClient wClient = new WebClient())
                    {
                        // A fresh 32-character uppercase hex name per pass keeps successive
                        // downloads apart in the temp folder.
                        tmp_flname = Guid.NewGuid().ToString().Replace("-", "").ToUpper();
                        // The query carries only the node id and sync id. DownloadFile writes the
                        // reply body to the temp file whether it is an archive or a status reply.
                        wClient.DownloadFile(GlobalClass._durl+"download.aspx?NID=" + nid + "&SYNCID=" + sid, Path.Combine(tempPath, tmp_flname + ".zip"));
                        // The reply is read back as text and trimmed, so a status reply with
                        // trailing whitespace still matches the four codes below.
                        string cmp_txt = File.ReadAllText(Path.Combine(tempPath, tmp_flname + ".zip")).Trim();
                        if (cmp_txt == "000" || cmp_txt == "444" || cmp_txt=="888" || cmp_txt=="001")
                        {
                            if (File.Exists(Path.Combine(tempPath, tmp_flname + ".zip")))
                            {
                                File.Delete(Path.Combine(tempPath, tmp_flname + ".zip"));
                            }
                            break;
                        }
                        // There is no pause, so the next request follows as soon as verification
                        // returns.
                        VerifyDownload(tmp_flname);
                    }
                }
                catch 
                {
                    // If the failure came before the name was set, tmp_flname is still "" and this
                    // checks for a file named just ".zip".
                    if (File.Exists(Path.Combine(tempPath, tmp_flname + ".zip")))
                    {
                        File.Delete(Path.Combine(tempPath, tmp_flname + ".zip"));
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Same flow as AndrSyncDownload.VerifyDownload, but against verifydwnd.aspx under
        /// GlobalClass._durl. For a reply "xxxxx111xxxLabel", the file is accepted and its label is
        /// "Label~C~" followed by the sync id. Any exception, including one from a reply shorter
        /// than five characters, is swallowed and leaves the temp file in temp.
        /// </summary>
        private void VerifyDownload(string filename)
        {
            try
            {

                if (!File.Exists(Path.Combine(tempPath, filename + ".zip")))
                {
                    return;
                }

                string pst_results = MR.HttpPOST(GlobalClass._durl + "verifydwnd.aspx", "NID~C~" + nid + "~R~SYNCID~C~" + sid + "~R~SHA1~C~" + MR.GetFileHash(Path.Combine(tempPath, filename + ".zip")),
                                                                         "", "");
                if (pst_results.Substring(5).StartsWith("111"))
                {
                    if (!Directory.Exists(Path.Combine(tDir, "Web")))
                    {
                        Directory.CreateDirectory(Path.Combine(tDir, "Web"));
                    }
                    // The date and time parts are joined without zero padding; for example, hour 9
                    // and minute 5 contribute "95".
                    string f_flname = DateTime.Now.Year.ToString() + DateTime.Now.Month.ToString() + DateTime.Now.Day.ToString()
                        + DateTime.Now.Hour.ToString() + DateTime.Now.Minute.ToString() + DateTime.Now.Second.ToString() + DateTime.Now.Millisecond.ToString();
                    while (File.Exists(Path.Combine(tDir + @"\Web", f_flname + ".mzip")))
                    {
                        f_flname = DateTime.Now.Year.ToString() + DateTime.Now.Month.ToString() + DateTime.Now.Day.ToString()
                           + DateTime.Now.Hour.ToString() + DateTime.Now.Minute.ToString() + DateTime.Now.Second.ToString() + (DateTime.Now.Millisecond+1).ToString();
                    }

                    // The archive is moved out of temp, so after this the temp copy no longer
                    // exists.
                    File.Move(Path.Combine(tempPath, filename + ".zip"), Path.Combine(tDir + @"\Web", f_flname + ".zip"));

                    //create ".mzip" file with displayable text that identifies the contents of file
                    if (!File.Exists(Path.Combine(tDir + @"\Web", f_flname + ".zip")))
                    {
                        return;
                    }
                    // The label is written only after the moved .zip is confirmed, so each .mzip
                    // matches an archive of the same base name.
                    File.WriteAllText(Path.Combine(tDir + @"\Web", f_flname + ".mzip"), pst_results.Substring(11)+"~C~"+sid);

                }
                else
                {
                    try
                    {
                        // A download the server did not accept is deleted; if the delete fails,
                        // that is ignored.
                        File.Delete(Path.Combine(tempPath, filename + ".zip"));
                    }
                    catch
                    {

                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Builds one record: column 0 is the file name; rdata[2] and rdata[4] to rdata[10] fill
        /// columns 1 to 8; rdata[1] and rdata[0] go to columns 11 and 12; column 10 is "N", 13 is
        /// "W" and 14 is the sync id. rdata[3] is not stored, and rdata needs at least 11 elements.
        /// Errors are swallowed and the table is always closed.
        /// </summary>
        private void AddToDbf(string[] rdata, string flname)
        {
            try
            {
                dbf.Open(Path.Combine(cpath, dbf_name), FileMode.Open);
                DbfRecord r = new DbfRecord(dbf.Header);

                r[0] = flname;
                r[1] = rdata[2];
                r[2] = rdata[4];
                r[3] = rdata[5];
                r[4] = rdata[6];
                r[5] = rdata[7];
                r[6] = rdata[8];
                r[7] = rdata[9];
                r[8] = rdata[10];
                r[10] = "N";
                r[11] = rdata[1];
                r[12] = rdata[0];
                r[13] = "W";
                r[14] = sid;
                dbf.Write(r);
            }
            catch
            {

            }
            finally
            {
                dbf.Close();
            }
        }
    }
}
