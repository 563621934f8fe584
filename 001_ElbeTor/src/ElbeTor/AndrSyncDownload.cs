/*
 * Downloads files for one sync id from semidownload.php, has verifysemidwnd.php confirm each one
 * by its SHA-1 hash, and stores the confirmed archives in the Web folder under the target
 * directory. StartDownload adds the sync id to GlobalClass.AndrcurrentDownload and then runs the
 * download loop on the calling thread; Destroy removes the id again. Each pass saves the server's
 * reply to a GUID-named .zip in the temp folder. VerifyDownload then either moves that file into
 * Web with a timestamp name and a .mzip label, or deletes it.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Net;

namespace ElbeTor
{
    class AndrSyncDownload
    {
        /// <summary>
        /// tempPath comes from the "temp" environment variable and holds each download until it is
        /// verified or deleted.
        /// </summary>
        private string cpath = "",nid="",sid="",tDir="",yrno="",tempPath="";
        
        public AndrSyncDownload(string cmppath, string nodeid,string syncid,string target_dir,string yr)
        {
            cpath = cmppath;
            nid = nodeid;
            sid = syncid;
            yrno = yr;
            // The target directory is created up front, so VerifyDownload only has to create its
            // Web subfolder.
            if (!Directory.Exists(target_dir))
            {
                Directory.CreateDirectory(target_dir);
            }
            tDir = target_dir;
            tempPath = System.Environment.GetEnvironmentVariable("temp");
        }

        public void Destroy()
        {
            try
            {
                // Any exception from unregistering is swallowed, so Destroy never throws.
                GlobalClass.AndrcurrentDownload.Remove(sid);
            }
            catch
            {

            }
        }

        public void StartDownload()
        {
            // The id stays registered while DwndFile runs, which can be a long time: the loop only
            // returns once the server sends one of its status replies.
            GlobalClass.AndrcurrentDownload.Add(sid);
            DwndFile();
        }

        private void DwndFile()
        {
            string tmp_flname;
            // Each pass fetches one file. An exception never ends the loop: it deletes the temp
            // file, pauses and tries again.
            while (true)
            {
                tmp_flname = "";
                try
                {
                    using (WebClient wClient = new WebClient())
                    {
                        tmp_flname = Guid.NewGuid().ToString().Replace("-", "").ToUpper();
                        // The query carries the node id, sync id and year. DownloadFile writes the
                        // reply body to the temp file, whether it is an archive or a short status
                        // reply.
                        wClient.DownloadFile(GlobalClass._url+"semidownload.php?NID=" + nid + "&SYNCID=" + sid + "&YRNO=" + yrno, Path.Combine(tempPath, tmp_flname + ".zip"));
                        // The reply is read back as text and trimmed, so a status reply such as
                        // "444" followed by a line break still matches below.
                        string cmp_txt = File.ReadAllText(Path.Combine(tempPath, tmp_flname + ".zip")).Trim();
                        if (cmp_txt == "000" || cmp_txt == "444" || cmp_txt == "222")
                        {
                            if (File.Exists(Path.Combine(tempPath, tmp_flname + ".zip")))
                            {
                                File.Delete(Path.Combine(tempPath, tmp_flname + ".zip"));
                            }
                            break;
                        }
                        // Any other reply goes to VerifyDownload. That method moves the file into
                        // Web when the server accepts its hash and deletes it otherwise.
                        VerifyDownload(tmp_flname);
                        // The half-second pause spaces out requests between passes.
                        System.Threading.Thread.Sleep(500);
                    }
                }
                catch 
                {
                    if (File.Exists(Path.Combine(tempPath, tmp_flname + ".zip")))
                    {
                        File.Delete(Path.Combine(tempPath, tmp_flname + ".zip"));
                    }
                    System.Threading.Thread.Sleep(500);
                }
            }
        }

        /// <summary>
        /// Posts the node id, sync id and SHA-1 hash of the file. For a reply such as
        /// "xxxxx111xxxLabel", the text from index 5 starts with "111", so the file is accepted,
        /// and Substring(11) gives "Label" for the .mzip. Any exception, including one from a reply
        /// that is too short, is swallowed and leaves the temp file in place.
        /// </summary>
        private void VerifyDownload(string filename)
        {
            try
            {

                if (!File.Exists(Path.Combine(tempPath, filename + ".zip")))
                {
                    return;
                }

                string pst_results = MR.HttpPOST(GlobalClass._url+"verifysemidwnd.php", "NID~C~" + nid + "~R~SYNCID~C~" + sid + "~R~SHA1~C~" + MR.GetFileHash(Path.Combine(tempPath, filename + ".zip")),
                                                                         "", "");
                if (pst_results.Substring(5).StartsWith("111"))
                {
                    if (!Directory.Exists(Path.Combine(tDir, "Web")))
                    {
                        Directory.CreateDirectory(Path.Combine(tDir, "Web"));
                    }
                    // Parts are appended without zero padding; for example, minute 7 and second 9
                    // contribute "79".
                    string f_flname = DateTime.Now.Year.ToString() + DateTime.Now.Month.ToString() + DateTime.Now.Day.ToString()
                        + DateTime.Now.Hour.ToString() + DateTime.Now.Minute.ToString() + DateTime.Now.Second.ToString() + DateTime.Now.Millisecond.ToString();
                    while (File.Exists(Path.Combine(tDir + @"\Web", f_flname + ".mzip")))
                    {
                        f_flname = DateTime.Now.Year.ToString() + DateTime.Now.Month.ToString() + DateTime.Now.Day.ToString()
                           + DateTime.Now.Hour.ToString() + DateTime.Now.Minute.ToString() + DateTime.Now.Second.ToString() + (DateTime.Now.Millisecond+1).ToString();
                    }

                    // The archive is moved, not copied, so once this succeeds the temp file is
                    // gone.
                    File.Move(Path.Combine(tempPath, filename + ".zip"), Path.Combine(tDir + @"\Web", f_flname + ".zip"));

                    //create ".mzip" file with displayable text that identifies the contents of file
                    if (!File.Exists(Path.Combine(tDir + @"\Web", f_flname + ".zip")))
                    {
                        return;
                    }
                    // The label is written only after the .zip is confirmed in place, so each
                    // .mzip pairs with an archive of the same base name.
                    File.WriteAllText(Path.Combine(tDir + @"\Web", f_flname + ".mzip"), pst_results.Substring(11));

                }
                else
                {
                    try
                    {
                        // A rejected download is deleted; if the delete fails, that is ignored.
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
    }
}
