using IxmeDex.APIHandler;
using IxmeDex.Models;
using System.IO;

namespace IxmeDex.Classes
{
    /// <summary>
    /// Downloads the packets the other nodes uploaded into DSYNC\IMP, confirms each to the sync
    /// server, and then has them imported.
    /// </summary>
    public class DownloadManager : SyncWorker
    {
        readonly SyncHandler sh;
        public int DownloadedCount { get; private set; }
        public int ServerPendingCount { get; private set; }

        public DownloadManager(SyncConfig _sConfig, SyncHandler _sh = null) : base(_sConfig)
        {
            sh = _sh;
        }

        public void ForceDownload()
        {
            Force();
        }

        internal static MDwn Model(SyncConfig sc)
        {
            MDwn dwn = new MDwn();
            dwn.NodeID = sc.NodeID;
            dwn.SyncID = sc.SyncID;
            dwn.CompanyID = sc.CompanyID;
            dwn.CurrentYear = int.Parse(sc.CurrentYear);
            return dwn;
        }

        protected override void Process()
        {
            int count = DownloadAll();
            LastMessage = DownloadedCount + " downloaded in all";
            if (sh != null && count > 0 && sh.im != null)
                sh.im.ForceImportExport();
        }

        public int DownloadAll()
        {
            string imp = SyncFolder("IMP");
            DownloadHandler dh = new DownloadHandler();
            MDwn dwn = Model(sConfig);
            int count = 0;
            ServerPendingCount = dh.GetPendingDownloadCount(dwn);
            while (ServerPendingCount > 0)
            {
                SOLMEZAI pktInfo = new SOLMEZAI();
                if (!dh.DownloadPacket(dwn, sConfig.CompanyPath, pktInfo))
                    break;
                VrfyDownload v = new VrfyDownload();
                v.NodeID = dwn.NodeID;
                v.SyncID = dwn.SyncID;
                v.CompanyID = dwn.CompanyID;
                v.SHA1 = pktInfo._SHA1;
                if (!dh.UpdatePacketStatus(v))
                {
                    File.Delete(Path.Combine(imp, pktInfo.FIELD01));
                    break;
                }
                KeepOrder(Path.Combine(imp, pktInfo.FIELD01));
                count++;
                int left;
                ServerPendingCount = int.TryParse(pktInfo.PendingPacketCount, out left) ? left : dh.GetPendingDownloadCount(dwn);
            }
            DownloadedCount += count;
            return count;
        }
    }
}
