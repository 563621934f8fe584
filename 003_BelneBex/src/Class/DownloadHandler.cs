/*
 * Makes sure a template archive exists at a given path, downloading it when it is missing and a
 * connection is available. CheckAndDownload maps the template to a code, asks GlobalClass for the
 * URL, starts a DownloadManager and blocks on a shared ManualResetEvent. The wait ends when the
 * completed handler signals or fifteen minutes pass. The progress and error handlers report
 * through GlobalClass.ddl, with the file name held in dispMessage as a prefix.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace BelneBex.Class
{
    internal class DownloadHandler
    {
        /// <summary>
        /// Starts unsignalled and is reset before every download, so a signal left over from an
        /// earlier run cannot end the next wait early.
        /// </summary>
        private ManualResetEvent _waitHandle = new ManualResetEvent(false);
        private const int WAIT_TIME_OUT = 900 * 1000; // 900 secs
        string dispMessage = "";
        /// <summary>
        /// A template without an entry here cannot be downloaded. GSTR3B and GSTR3BNEW share a
        /// code.
        /// </summary>
        Dictionary<Templates, string> downloadTCodes = new Dictionary<Templates, string>()
        {
            {Templates.GSTR1, "U0003" },
            {Templates.GSTR3B, "U0005" },
            {Templates.GSTR4, "U0004" },
            {Templates.ITC04, "U0007" },
            {Templates.EWAYBILL, "U0006" },
            {Templates.GSTR9, "U0010" },
            {Templates.GSTR9A, "U0011" },
            {Templates.GSTR4A, "U0018" },
            {Templates.GSTR3BNEW, "U0005" },
            {Templates.GSTR7, "U0020" },
        };

        /// <summary>
        /// Returns whether the file exists at the end. An existing file returns true without any
        /// network call. With no connection the method goes straight to that check, and a template
        /// with no code returns false before any download.
        /// </summary>
        public bool CheckAndDownload(string filePath, Templates templateName)
        {
            GlobalClass.WriteLog("Check & download zip file at " + filePath, GlobalClass.LogType.Info);
            if (!File.Exists(filePath))
            {
                GlobalClass.WriteLog("Check & download - HAS Connection.", GlobalClass.LogType.Info);
                if (GlobalClass.HasConnection())
                {
                    GlobalClass.WriteLog("Check download code : " + templateName.ToString(), GlobalClass.LogType.Info);
                    string downloadCode = "";
                    if (downloadTCodes.ContainsKey(templateName))
                    {
                        downloadCode = downloadTCodes[templateName];
                    }
                    else
                    {
                        GlobalClass.WriteLog("Template download code not found : " + templateName.ToString(), GlobalClass.LogType.Error);
                        return false;
                    }
                    dispMessage = "Downloading " + Path.GetFileName(filePath) + " : ";
                    GlobalClass.WriteLog("Get download url.", GlobalClass.LogType.Info);
                    string url = GlobalClass.GetDownLoadURL(downloadCode);
                    GlobalClass.WriteLog("Process download url.", GlobalClass.LogType.Info);
                    _waitHandle.Reset();
                    DownloadManager dm = new DownloadManager(url, filePath);
                    dm.DownloadProgress += Dm_DownloadProgress;
                    dm.DownloadError += Dm_DownloadError;
                    dm.DownloadCompleted += Dm_DownloadCompleted;
                    dm.Download();
                    // Blocks the caller. The wait's own result is ignored, and the final
                    // File.Exists check decides the outcome.
                    _waitHandle.WaitOne(WAIT_TIME_OUT);
                }
            }
            return File.Exists(filePath);
        }

        private void Dm_DownloadError(string msg)
        {
            GlobalClass.ddl.ChangeProgress(dispMessage + msg);
            GlobalClass.WriteLog(new Exception(msg, new Exception(dispMessage)), GlobalClass.LogType.Error);
        }

        private void Dm_DownloadCompleted(bool success)
        {
            _waitHandle.Set();
        }

        private void Dm_DownloadProgress(string msg)
        {
            GlobalClass.ddl.ChangeProgress(dispMessage + msg);
        }
    }

}
