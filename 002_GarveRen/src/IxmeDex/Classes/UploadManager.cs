using GarveRen;
using IxmeDex.APIHandler;
using IxmeDex.Models;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;

namespace IxmeDex.Classes
{
    /// <summary>
    /// Uploads the packets of DSYNC\EXP to the sync server in chunks, then names each one with its
    /// details so the other nodes get it; an uploaded packet is removed.
    /// </summary>
    public class UploadManager : SyncWorker
    {
        public int UploadedCount { get; private set; }

        public UploadManager(SyncConfig _sConfig) : base(_sConfig) { }

        public void ForceUpload()
        {
            Force();
        }

        public int PendingCount
        {
            get
            {
                string exp = Path.Combine(sConfig.CompanyPath, "DSYNC", "EXP");
                return Directory.Exists(exp) ? Directory.GetFiles(exp, "*.zip").Length : 0;
            }
        }

        protected override void Process()
        {
            UploadAll();
            LastMessage = UploadedCount + " uploaded in all";
        }

        public int UploadAll()
        {
            string exp = Path.Combine(sConfig.CompanyPath, "DSYNC", "EXP");
            if (!Directory.Exists(exp))
                return 0;
            int count = 0;
            foreach (FileInfo zip in new DirectoryInfo(exp).GetFiles("*.zip").OrderBy(f => f.LastWriteTimeUtc).ThenBy(f => f.Name))
            {
                if (!Upload(zip.FullName))
                    break;
                File.Delete(zip.FullName);
                count++;
            }
            UploadedCount += count;
            return count;
        }

        /// <summary>
        /// Sends the file from where the server's copy ends, chunk by chunk, and names it.
        /// </summary>
        public bool Upload(string zipPath)
        {
            UploadHandler uh = new UploadHandler();
            string fileName = Path.GetFileName(zipPath);
            PendingUpload pu = JsonConvert.DeserializeObject<PendingUpload>(ZipUnzipHandler.ExtractComments(zipPath)) ?? new PendingUpload();
            byte[] data = File.ReadAllBytes(zipPath);

            FileInformation fi;
            long offset = 0;
            if (uh.FileInfo(fileName, sConfig.SyncID.ToString(), out fi) && fi != null)
                offset = fi.FileSize;
            if (fi != null && fi.StopUpload)
            {
                LastMessage = "Upload stopped by the sync server.";
                return false;
            }
            if (offset > data.Length)
            {
                uh.FileDelete(fileName);
                offset = 0;
            }
            while (offset < data.Length)
            {
                int len = (int)Math.Min(GlobalClass.Transferbyte, data.Length - offset);
                byte[] chunk = new byte[len];
                Array.Copy(data, offset, chunk, 0, len);
                FileChunk fc = new FileChunk();
                fc.FileName = fileName;
                fc.SHA1 = GlobalClass.GetHasValue(chunk);
                fc.Base64 = Convert.ToBase64String(chunk);
                if (!uh.Uploading(fc))
                    return false;
                offset += len;
            }

            MRNFILE ren = new MRNFILE();
            ren.NodeID = sConfig.NodeID;
            ren.SyncID = sConfig.SyncID;
            ren.CompanyID = sConfig.CompanyID;
            ren.FNAME = fileName;
            ren.YRNO = int.Parse(sConfig.CurrentYear);
            ren.SHA1 = GlobalClass.GetHasValue(data);
            ren.PTYP = pu.PacketType;
            ren.PDATE = DateTime.Now.ToString("yyyyMMddHHmmss");
            ren.VINFO = 1;
            ren.ANAME = pu.ActionName;
            ren.ATYP = pu.Action;
            ren.CODE = pu.M_Code;
            ren.STYPE = pu.SyncType;
            ren.PKTTYPE = pu.pktFileType;
            ren.PLOG = pu.SubVoucherType;
            ren.MUID = pu.UserID;
            ren.TNode = pu.T_Node;
            ren.RGUID = pu.GUID;
            if (!uh.RenameFile(ren))
            {
                GlobalClass.WriteLog("Packet " + fileName + " was not accepted by the sync server.", LogType.Error);
                uh.FileDelete(fileName);
                return false;
            }
            return true;
        }
    }
}
