/*
 * Gets a server address, checks that it answers a HEAD request, asks it for a build number and, if
 * that number is positive, queues one installer download. Downloads run one after another:
 * DownloadFile takes the next queue entry and starts it. The completion handler checks the saved
 * file's SHA-1, runs it when asked to, and then calls DownloadFile again. Progress is reported
 * through DownloadProgressChange. W_URL, the queue and _currentFile are shared across these calls,
 * and errors are swallowed without notice.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Windows.Forms;
using System.IO;
using System.Security.Cryptography;
using System.Diagnostics;

namespace MInstall
{
    class DwndMgr
    {
        /// <summary>
        /// Raised from the WebClient progress callback with a readable status line and a
        /// percentage.
        /// </summary>
        public event EventHandler<DownloadProgressEventArgs> DownloadProgressChange;

        /// <summary>
        /// Stays 0 when the build request or its parse fails, and then nothing is queued.
        /// </summary>
        private int W_BUILD = 0;
        private Queue<DwndHolder> dwnds = new Queue<DwndHolder>();
        /// <summary>
        /// Holds the fetched base address; Start then adds "MAutoBuild/" before the build lookup
        /// and the download address are formed.
        /// </summary>
        private string W_URL = "";
        private WebClient wcdwnd = null;
        /// <summary>
        /// Read by the progress handler to name the file in its status line.
        /// </summary>
        private string _currentFile = "";

        public DwndMgr()
        {
        }
        
        /// <summary>
        /// Returns before any download finishes; the rest of the work runs from WebClient
        /// completion callbacks.
        /// </summary>
        public void Start()
        {
            GetDwndURL();
            if (CheckURL())
            {
                W_URL = W_URL + "MAutoBuild/";
                W_BUILD = GetWebBuild("9030");
                if (W_BUILD > 0)
                    dwnds.Enqueue(new DwndHolder() { _saveFilenm = "vfpoledbsetup.msi", _url = W_URL + "/MABuild/File/DownloadStaticFile/9030@" + W_BUILD + "@" + "vfpoledbsetup.msi", _sha1 = "CC230EE41A6F996AF81FEF75E2F7C512A1BC91DB", _exec = true });

                DownloadFile();
            }
        }

        private void DownloadFile()
        {
            // An empty queue ends the chain without raising any event.
            if (dwnds.Count > 0)
            {
                DwndHolder dwndh = dwnds.Dequeue();
                // An entry with an empty checksum starts nothing, and no later entry is taken.
                if (dwndh._sha1 != "")
                {
                    // The installer is fetched only when the driver cannot be opened; otherwise
                    // the method recurses to the next entry.
                    if (dwndh._saveFilenm == "vfpoledbsetup.msi" && !CheckVFPDriver())
                    {
                        StartDownload(dwndh);
                    }
                    else
                        DownloadFile();  // Ignore the record
                }
            }
        }

        private void StartDownload(DwndHolder dwndh)
        {
            try
            {
                _currentFile = dwndh._saveFilenm;

                using (wcdwnd = new WebClient())
                {
                    wcdwnd.DownloadProgressChanged += new DownloadProgressChangedEventHandler(wcdwnd_DownloadProgressChanged);
                    wcdwnd.DownloadFileCompleted += new AsyncCompletedEventHandler(wcdwnd_DownloadFileCompleted);

                    // The holder goes as UserState so the completion handler gets its checksum and
                    // exec flag.
                    wcdwnd.DownloadFileAsync(new Uri(dwndh._url),
                                                Path.Combine(Application.StartupPath, dwndh._saveFilenm),
                                                dwndh);
                }
            }
            catch
            { }
        }

        private void wcdwnd_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            try
            {
                // The holder comes back from the UserState that StartDownload passed in.
                DwndHolder dwndh = (DwndHolder)e.UserState;

                // On cancel or error DownloadFile is not called, so entries still queued are never
                // fetched.
                if (!e.Cancelled && (e.Error == null))
                {
                    try
                    {
                        // Hash returns uppercase hex, and the equality check is case-sensitive.
                        // Its empty result on failure never matches, because DownloadFile only
                        // starts entries with a non-empty checksum.
                        if (Hash(System.IO.File.ReadAllBytes(Path.Combine(Application.StartupPath, dwndh._saveFilenm))) == dwndh._sha1)
                        {
                            // The downloads file is the desire file, Allow Execute it
                            if (dwndh._exec)
                            {
                                // Blocks until the installer exits, so the next download starts
                                // only after that.
                                RunSetupFile(Path.Combine(Application.StartupPath, dwndh._saveFilenm));
                            }
                        }
                    }
                    catch
                    { }
                    // try to download next file...
                    DownloadFile();
                }
            }
            catch
            {
            }
        }
        private void wcdwnd_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            OnProgressChanged(new DownloadProgressEventArgs() { Filename = "Downloading " + _currentFile + " : " + Ext.ToPrettySize(e.BytesReceived, 3) + "/" + Ext.ToPrettySize(e.TotalBytesToReceive, 3), Progress = e.ProgressPercentage });
        }

        protected virtual void OnProgressChanged(DownloadProgressEventArgs e)
        {
            if (DownloadProgressChange != null)
                DownloadProgressChange(this, e);
        }

        private void GetDwndURL()
        {
            try
            {
                using (WebClient wc = new WebClient())
                {
                    // On failure W_URL stays "", CheckURL then fails, and Start does nothing.
                    W_URL = wc.DownloadString("https://geturl.vendor.example/api/URL/APP002/U0002"); 
                }
            }
            catch 
            {

            }

        }
        private bool CheckURL()
        {
            bool rt = false;
            try
            {
                using (URLClient wc = new URLClient())
                {
                    // HEAD only tests whether the address answers, without fetching a body.
                    wc.HeadOnly = true;
                    wc.DownloadString(W_URL);
                    // WebClient throws on error status codes, so this is reached only after a
                    // successful response.
                    rt = true;
                }
            }
            catch
            {

            }
          
            return rt;            
        }
        private string Hash(byte[] temp)
        {
            try
            {
                using (SHA1Managed sha = new SHA1Managed())
                {
                    // BitConverter gives pairs like "CC-23-…"; with the dashes removed this leaves
                    // 40 uppercase hex characters.
                    return BitConverter.ToString(sha.ComputeHash(temp)).Replace("-", "");
                }
            }
            catch
            {

            }

            return "";
        }
        private int GetWebBuild(string softID)
        {
            int rt_Build = 0;
            try
            {
                using (WebClient wc = new WebClient())
                {
                    try
                    {
                        string temp = wc.DownloadString(W_URL+ "/MABuild/File/BuildInfo/"+softID);
                        // "57" gives 57; text that is not a number leaves 0.
                        int.TryParse(temp, out rt_Build);
                    }
                    catch 
                    { }
                }
            }
            catch
            {
            }
            return rt_Build; 
        }
        private void RunSetupFile(string filepath)
        {
            try
            {
                Process process = new Process();
                process.StartInfo.FileName = filepath; //要啟動的檔案路徑
                process.Start();
                process.WaitForExit();
                process.Close();
            }
            catch 
            { 
            }
        }

        private bool CheckVFPDriver()
        {
            bool rt = false;

            try
            {
                // Opening a connection with the vfpoledb provider on the startup folder counts as
                // proof that the driver is installed.
                using (System.Data.OleDb.OleDbConnection objCn = new System.Data.OleDb.OleDbConnection("Provider=vfpoledb;Data Source=" + Application.StartupPath + ";Collating Sequence=general;"))
                {
                    objCn.Open();
                    objCn.Close();
                    rt = true;
                }
            }
            catch
            { rt = false; }

            return rt;
        }
    }

    public class DwndHolder
    {
        /// <summary>
        /// When true, the file is run after its checksum matches.
        /// </summary>
        public bool _exec = false;
        public String _url = "";
        public String _sha1 = "";
        public String _saveFilenm = "";
    }

    class URLClient : WebClient
    {
        public bool HeadOnly { get; set; } // set true to exec HEAD Method

        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest req = base.GetWebRequest(address);

            // Only GET requests are changed; DownloadString sends GET.
            if (HeadOnly && req.Method == "GET")
            {
                req.Method = "HEAD";
            }

            return req;
        }
    }

    public class DownloadProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Holds the whole status line, not only a file name.
        /// </summary>
        public string Filename { get; set; }
        public int Progress { get; set; }
    }
}
