using System;
using System.ComponentModel;
using System.Threading;

namespace IxmeDex.Classes
{
    /// <summary>
    /// A background loop of the sync: one pass, then a wait of the sync interval (minutes) that a
    /// forced run or a stop cuts short. An interval of 0 runs one pass per start or force.
    /// </summary>
    public abstract class SyncWorker
    {
        protected SyncConfig sConfig;
        BackgroundWorker bw;
        readonly ManualResetEvent thReset = new ManualResetEvent(false);
        readonly ManualResetEvent stopped = new ManualResetEvent(true);

        public DateTime? LastSync { get; private set; }
        public string LastMessage { get; protected set; } = "";
        public bool IsRunning { get; private set; }

        protected SyncWorker(SyncConfig _sConfig)
        {
            sConfig = _sConfig;
        }

        protected abstract void Process();

        protected string SyncFolder(string name) { return System.IO.Directory.CreateDirectory(System.IO.Path.Combine(sConfig.CompanyPath, "DSYNC", name)).FullName; }

        static long lastWrite;

        /// <summary>
        /// Packets are uploaded and imported in the order they were made or came, by write time:
        /// a packet written in the same tick of the file system's clock as the one before it is
        /// dated just after it.
        /// </summary>
        protected static void KeepOrder(string file)
        {
            lock (typeof(SyncWorker))
            {
                lastWrite = Math.Max(DateTime.UtcNow.Ticks, lastWrite + TimeSpan.TicksPerMillisecond * 10);
                // a packet the import pass has already taken needs no date
                try { System.IO.File.SetLastWriteTimeUtc(file, new DateTime(lastWrite, DateTimeKind.Utc)); }
                catch (System.IO.FileNotFoundException) { }
            }
        }

        public void Start()
        {
            if (bw == null)
            {
                bw = new BackgroundWorker();
                bw.WorkerSupportsCancellation = true;
                bw.DoWork += bw_DoWork;
            }
            Force();
        }

        protected void Force()
        {
            if (bw == null)
                return;
            if (!bw.IsBusy)
            {
                thReset.Reset();
                stopped.Reset();
                bw.RunWorkerAsync();
            }
            else
            {
                thReset.Set();
            }
        }

        public void Stop()
        {
            if (bw != null)
                bw.CancelAsync();
            thReset.Set();
            // a pass under way is finished before the company is left to another start
            stopped.WaitOne(TimeSpan.FromMinutes(1));
        }

        void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            try { Loop(); }
            finally { stopped.Set(); }
        }

        void Loop()
        {
            while (!bw.CancellationPending)
            {
                thReset.Reset();
                try
                {
                    IsRunning = true;
                    Process();
                }
                catch (Exception ex)
                {
                    LastMessage = ex.Message;
                    GlobalClass.WriteLog(ex);
                }
                IsRunning = false;
                LastSync = DateTime.Now;
                if (sConfig.SyncInterval <= 0 || bw.CancellationPending)
                    break;
                thReset.WaitOne(TimeSpan.FromMinutes(sConfig.SyncInterval));
            }
        }
    }
}
