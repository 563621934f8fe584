using IxmeDex.APIHandler;
using IxmeDex.IMPEXP;
using IxmeDex.Models;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace IxmeDex.Classes
{
    /// <summary>
    /// The background sync of one company and year: checks the setup with the sync server, then
    /// runs the export/import, upload and download loops and the tray icon.
    /// </summary>
    public class SyncHandler
    {
        readonly string _cmpPath, _yrNo, _yrList, _cmpGUID;
        public SyncConfig _sSetup;
        public ImportExportManager im;
        public UploadManager um;
        public DownloadManager dm;

        public BackgroundWorker bwContinuesPopup;
        public EventWaitHandle thPopupReset = new EventWaitHandle(false, EventResetMode.AutoReset);
        public string continuousPopupMessage = "";

        public SyncHandler(string cmpPath, string cmpYr, string yearList, string cmpGUID)
        {
            _cmpPath = cmpPath;
            _yrNo = cmpYr;
            _yrList = yearList;
            _cmpGUID = cmpGUID;
            bwContinuesPopup = new BackgroundWorker();
            bwContinuesPopup.WorkerSupportsCancellation = true;
            bwContinuesPopup.DoWork += bwContinuesPopup_DoWork;
        }

        public bool SyncValid(ref string msg)
        {
            if (!Directory.Exists(_cmpPath) || !Directory.Exists(Path.Combine(_cmpPath, "YR" + _yrNo)))
            {
                msg = "Company path not found (" + Path.Combine(_cmpPath, "YR" + _yrNo) + ")!";
                return false;
            }
            if (!GlobalClass.VFPOledbAvailable(_cmpPath))
            {
                msg = "Visual FoxPro OLE DB provider is not available.";
                return false;
            }
            if (!GlobalClass.CheckSyncURI())
            {
                msg = "URL not found.";
                return false;
            }
            _sSetup = new SyncConfigHandler().LoadSyncConfig(Path.Combine(Application.StartupPath, "sdata"), _cmpGUID, _cmpPath, _yrNo);
            if (_sSetup == null)
            {
                msg = "Sync setup not found.";
                return false;
            }
            _sSetup.YearsString = _yrList;
            var years = SyncConfigHandler.FillYears(_yrList);
            if (years.Count > 0)
                _sSetup.Years = years;
            _sSetup.CurrentYearObj = _sSetup.Years.FirstOrDefault(y => y._yearNo == _yrNo) ?? _sSetup.CurrentYearObj;

            if (!new NodeHandler().NodeLogin(_sSetup.NodeID.ToString(), _sSetup.PASS))
            {
                msg = "Node login failed.";
                return false;
            }
            SyncValid sv = new SyncValid();
            sv.NodeID = _sSetup.NodeID;
            sv.SyncID = _sSetup.SyncID;
            sv.CompanyID = _sSetup.CompanyID;
            sv.Years = _sSetup.Years.Select(y => YearModel(y)).ToList();
            sv.CurrentYear = YearModel(_sSetup.CurrentYearObj);
            sv.Dll_Version = typeof(SyncHandler).Assembly.GetName().Version.ToString();
            sv.Miracle_Version = "";
            CompanyHandler ch = new CompanyHandler();
            if (!ch.CheckSyncValid(sv))
            {
                msg = "Sync is not allowed for this node and year.";
                return false;
            }
            MCVRFY vr = new MCVRFY();
            vr.NodeID = _sSetup.NodeID;
            vr.SDID = _sSetup.SyncDisplayID;
            vr.SBNAME = _sSetup.BranchName;
            vr.SBPASS = _sSetup.B_Password;
            vr.CompanyID = _sSetup.CompanyID;
            vr.YearNo = _yrNo;
            vr.DllVersion = sv.Dll_Version;
            vr.MiracleVersion = "";
            if (!ch.VerifyRegistration(vr))
            {
                msg = "Company registration not verified.";
                return false;
            }
            return true;
        }

        static MYR YearModel(Year y)
        {
            MYR m = new MYR();
            m.YRNO = int.Parse(y._yearNo);
            m.SDATE = SyncConfigHandler.DateText(y._fStartDate);
            m.EDATE = SyncConfigHandler.DateText(y._fEndDate);
            return m;
        }

        public void Start()
        {
            GlobalClass.UpdateTrayIconText("M-Sync: " + _sSetup.CompanyName);
            Tray.FrmNotification.UiContext = System.Threading.SynchronizationContext.Current as System.Windows.Forms.WindowsFormsSynchronizationContext;
            im = new ImportExportManager(_sSetup, this);
            um = new UploadManager(_sSetup);
            dm = new DownloadManager(_sSetup, this);
            im.Start();
            um.Start();
            dm.Start();
            if (!bwContinuesPopup.IsBusy)
                bwContinuesPopup.RunWorkerAsync();
        }

        public void StopWeb()
        {
            // the download pass hands on to the import pass: it stops first
            if (dm != null) dm.Stop();
            if (um != null) um.Stop();
            if (im != null) im.Stop();
            GlobalClass.CloseTray();
        }

        /// <summary>
        /// Shows the standing message (a failed import and the like) every few minutes until it
        /// is cleared or the sync stops.
        /// </summary>
        void bwContinuesPopup_DoWork(object sender, DoWorkEventArgs e)
        {
            while (!bwContinuesPopup.CancellationPending)
            {
                thPopupReset.WaitOne(TimeSpan.FromMinutes(5));
                if (bwContinuesPopup.CancellationPending)
                    break;
                if (!string.IsNullOrWhiteSpace(continuousPopupMessage))
                    GlobalClass.ShowBallonTip(continuousPopupMessage, ToolTipIcon.Warning, _sSetup, 10000);
            }
        }
    }
}
