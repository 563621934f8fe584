/*
 * Runs a TCP server in a BackgroundWorker: the worker listens on port 3001 on every local
 * interface, wraps each accepted connection in a WSync object along with the shared sync settings,
 * and keeps those objects until the worker ends. Start launches the worker and Stop requests
 * cancellation. The completion handler then stops the listener and calls Destroy on every kept
 * connection.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Net;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;

namespace JalneLia.Class
{
    public class WifiManager
    {
        private SyncConfig sConfig;
        private BackgroundWorker bw;
        TcpListener listner;
        private List<WSync> _clients;
        private msyncMain objMSync;
        public WifiManager(SyncConfig _sconfig,msyncMain _objMsync)
        {
            sConfig = _sconfig;
            objMSync = _objMsync;
        }

        public bool IsRunning
        {
            get
            {
                if (bw == null)
                    return false;
                return bw.IsBusy;
            }
        }

        public void Start()
        {
            if (bw == null)
            {
                bw = new BackgroundWorker();
                bw.DoWork += new DoWorkEventHandler(bw_DoWork);
                bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);
                bw.WorkerSupportsCancellation = true;
                bw.RunWorkerAsync();
            }
            else
            {
                if (!bw.IsBusy)
                    bw.RunWorkerAsync();
            }
        }
        /// <summary>
        /// Only requests cancellation; the loop notices it within about a second, and
        /// bw_RunWorkerCompleted then does the cleanup.
        /// </summary>
        public void Stop()
        {
            if (bw != null)
                bw.CancelAsync();
        }

        private void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                listner = new TcpListener(IPAddress.Any, 3001);
                listner.Start();
                _clients = new List<WSync>();
                objMSync.ShowBallonTip(30000, "Miracle Synchronization", "Wi-fi server started.", ToolTipIcon.Info);
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog("Wifi Listner.", LogType.Info, sConfig.CompanyPath);
                GlobalClass.WriteLog(ex, LogType.Error, sConfig.CompanyPath);
            }

            // Pending does not block, so AcceptTcpClient is called only when a client is waiting;
            // otherwise the loop sleeps one second, which means cancellation is checked about once
            // a second.
            while (!bw.CancellationPending)
            {
                try
                {
                    if (listner.Pending())
                    {
                        WSync wt = new WSync(listner.AcceptTcpClient(), sConfig, objMSync);
                        _clients.Add(wt);
                    }
                    else
                        Thread.Sleep(1000);
                }
                catch (Exception ex)
                {
                    GlobalClass.WriteLog("Wifi Background.", LogType.Info, sConfig.CompanyPath);
                    GlobalClass.WriteLog(ex, LogType.Error, sConfig.CompanyPath);
                    Thread.Sleep(1000);
                }
            }
        }

        /// <summary>
        /// The listener is stopped before each WSync is destroyed, and the list is dropped so that
        /// the next run builds a fresh one.
        /// </summary>
        private void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (listner != null)
                {
                    listner.Stop();
                    listner = null;
                }
                foreach (WSync wt in _clients)
                {
                    wt.Destroy();
                }
                _clients.Clear();
                _clients = null;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, LogType.Error, sConfig.CompanyPath);
            }
        }
    }
}
