/*
 * Wraps a WebClient to download one URL to a file path, turning the client's progress and
 * completion callbacks into three events. Download starts the transfer asynchronously. Progress
 * arrives as a "received / total" text, and completion reports success as whether the destination
 * file exists afterwards. Errors are passed on as a stack trace string, whether they are thrown
 * while starting or reported at completion.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;

namespace BelneBex.Class
{
    class DownloadManager
    {
        private WebClient wc;
        private string _url = "";
        private string _dPath = "";
        public delegate void DwndComplete(bool success);
        public delegate void DwndError(string msg);
        public delegate void DwndProgress(string msg);
        public event DwndProgress DownloadProgress;
        public event DwndComplete DownloadCompleted;
        public event DwndError DownloadError;
        public DownloadManager(string URL, string destPath)
        {
            this._url = URL;
            this._dPath = destPath;
        }
        public void Download()
        {
            try
            {
                // A new client is created on each call and is disposed by the completion handler
                // once the transfer ends.
                this.wc = new WebClient();
                this.wc.DownloadFileCompleted += Wc_DownloadFileCompleted;
                this.wc.DownloadProgressChanged += Wc_DownloadProgressChanged;
                this.wc.DownloadFileAsync(new Uri(_url), _dPath);
            }
            catch (Exception ex)
            {
                // A failure while starting, such as a URL that new Uri rejects, never reaches the
                // completion handler, so DownloadCompleted(false) is raised here directly after
                // the error.
                if (DownloadError != null)
                {
                    DownloadError(ex.StackTrace);
                }
                if (this.DownloadCompleted != null)
                {
                    DownloadCompleted(false);
                }
            }
        }

        private void Wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            if (this.DownloadProgress != null)
            {
                DownloadProgress(PrettySize.ToPrettySize(e.BytesReceived, 1) + " / " + PrettySize.ToPrettySize(e.TotalBytesToReceive, 1));
            }
        }

        private void Wc_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                if (this.DownloadError != null)
                {
                    DownloadError(e.Error.StackTrace);
                }
                if (File.Exists(_dPath))
                {
                    File.Delete(_dPath);
                }
            }
            if (this.DownloadCompleted != null)
            {
                DownloadCompleted(File.Exists(_dPath));
            }
            this.wc.Dispose();
        }
    }
}
