/*
 * Talks to the sync server's download endpoints to count pending packets, fetch one packet, fetch
 * a full-packet string, and post a SHA1 to DownloadVerify. Every call builds a POST to a
 * DESKSYNC/Sync path and sends it through Execute, inherited from the base class, which is given
 * GlobalClass.SYNC_URL. Only HTTP 200 counts as success. DownloadPacket checks the body against
 * the server's SHA1 header before it copies header metadata into the caller's SOLMEZAI and saves
 * the body under Cmp_path.
 */
using System;
using System.Linq;
using IxmeDex.Models;
using RestSharp;
using System.Net;
using System.IO;
using IxmeDex.Classes;
using GarveRen;
namespace IxmeDex.APIHandler
{
    class DownloadHandler : APIBaseHandler
    {
        /// <summary>
        /// Every relative request path below is resolved by the base class against
        /// GlobalClass.SYNC_URL.
        /// </summary>
        public DownloadHandler() : base(GlobalClass.SYNC_URL) { }

        /// <summary>
        /// Returns true only when the server answers 200 and the body matches its SHA1 header; in
        /// that case the packet is on disk and pktInfo holds its metadata.
        /// </summary>
        public bool DownloadPacket(MDwn dwn, string Cmp_path, SOLMEZAI pktInfo)
        {
            bool blRetn = false;
            RestSharp.RestRequest req = new RestRequest("DESKSYNC/Sync/FileDownload");
            req.Method = Method.POST;
            req.RequestFormat = DataFormat.Json;
            req.AddHeader("Content-Type", "application/json");
            req.AddParameter("NodeId", dwn.NodeID);
            req.AddParameter("SyncId", dwn.SyncID);
            req.AddParameter("CompanyId", dwn.CompanyID);
            req.AddParameter("YearNo", dwn.CurrentYear);
            var response = Execute(req);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                // The local name is a GUID's 32 hex digits without dashes, cut to 28 and
                // upper-cased, plus ".zip", giving a 32-character name. It is set before the hash
                // check, so pktInfo carries it even when no file is written.
                pktInfo.FIELD01 = Guid.NewGuid().ToString().Replace("-", "").Substring(0, 28).ToUpper() + ".zip";
                // Both values are upper-cased so a hash sent in lower case still matches; _SHA1
                // stays set even on a mismatch.
                pktInfo._SHA1 = response.Headers.ToList().Find(r => r.Name == "SHA1").Value.ToString().ToUpper();
                if (pktInfo._SHA1 == GlobalClass.GetHasValue(response.RawBytes).ToUpper())
                {
                    pktInfo.FIELD02 = response.Headers.ToList().Find(r => r.Name == "ANAME").Value.ToString();
                    pktInfo.FIELD03 = response.Headers.ToList().Find(r => r.Name == "ATYPE").Value.ToString();
                    pktInfo.FIELD04 = response.Headers.ToList().Find(r => r.Name == "MCODE").Value.ToString();
                    pktInfo.FIELD05 = response.Headers.ToList().Find(r => r.Name == "STYPE").Value.ToString();
                    pktInfo.FIELD06 = response.Headers.ToList().Find(r => r.Name == "PKTTYP").Value.ToString();
                    pktInfo.FIELD07 = response.Headers.ToList().Find(r => r.Name == "MID").Value.ToString();
                    pktInfo.FIELD11 = response.Headers.ToList().Find(r => r.Name == "PLOG").Value.ToString();
                    pktInfo.PendingPacketCount = response.Headers.ToList().Find(r => r.Name == "PCOUNT").Value.ToString();
                    // Written only after the hash matched. The DSYNC\IMP folder must already
                    // exist, because File.WriteAllBytes does not create folders; it does replace a
                    // file of the same name.
                    File.WriteAllBytes(Path.Combine(Cmp_path, "DSYNC", "IMP", pktInfo.FIELD01), response.RawBytes);
                    blRetn = true;
                }
                else
                {
                    // A mismatch is logged before returning false, while a non-200 response
                    // returns false with no log entry.
                    GlobalClass.WriteLog("Currupted Packet Downloaded!", LogType.Error);
                    blRetn = false;
                }
            }
            else
                blRetn = false;
            return blRetn;
        }

        /// <summary>
        /// Returns -1 when the reply is not 200. On 200 the converted content must be a string, and
        /// int.TryParse sets count to 0 if it is not a number, so 0 can mean no packets or an
        /// unreadable reply.
        /// </summary>
        public int GetPendingDownloadCount(MDwn dwn)
        {
            int count = -1;
            RestSharp.RestRequest req = new RestRequest("DESKSYNC/Sync/PendingDownloadCount");
            req.Method = Method.POST;
            req.RequestFormat = DataFormat.Json;
            req.AddHeader("Content-Type", "application/json");
            req.AddParameter("NodeId", dwn.NodeID);
            req.AddParameter("SyncId", dwn.SyncID);
            req.AddParameter("CompanyId", dwn.CompanyID);
            req.AddParameter("YearNo", dwn.CurrentYear);
            var response = Execute(req);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                int.TryParse((String)GlobalClass.ConvertJsonToData(response.Content), out count);
            }
            return count;
        }

        /// <summary>
        /// Same parameters and the same -1/0 rules as GetPendingDownloadCount, sent to the
        /// PendingDownloadCountAllNode endpoint.
        /// </summary>
        public int GetPendingDownloadCountAllNode(MDwn dwn)
        {
            int count = -1;
            RestSharp.RestRequest req = new RestRequest("DESKSYNC/Sync/PendingDownloadCountAllNode");
            req.Method = Method.POST;
            req.RequestFormat = DataFormat.Json;
            req.AddHeader("Content-Type", "application/json");
            req.AddParameter("NodeId", dwn.NodeID);
            req.AddParameter("SyncId", dwn.SyncID);
            req.AddParameter("CompanyId", dwn.CompanyID);
            req.AddParameter("YearNo", dwn.CurrentYear);
            var response = Execute(req);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                int.TryParse((String)GlobalClass.ConvertJsonToData(response.Content), out count);
            }
            return count;
        }

        /// <summary>
        /// Returns the converted response string on 200 and an empty string for any other status.
        /// </summary>
        public string GetFullPacket(MDwn dwn)
        {
            string blRetn = "";
            RestSharp.RestRequest req = new RestRequest("DESKSYNC/Sync/GetFullPacket");
            req.Method = Method.POST;
            req.RequestFormat = DataFormat.Json;
            req.AddHeader("Content-Type", "application/json");
            req.AddParameter("NodeId", dwn.NodeID);
            req.AddParameter("SyncId", dwn.SyncID);
            req.AddParameter("CompanyId", dwn.CompanyID);
            req.AddParameter("YearNo", dwn.CurrentYear);
            var response = Execute(req);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                blRetn = (String)GlobalClass.ConvertJsonToData(response.Content);
            }
            return blRetn;
        }

        /// <summary>
        /// Unlike the other calls, this one sends a SHA1 and no year number; it returns true only
        /// on 200.
        /// </summary>
        public bool UpdatePacketStatus(VrfyDownload Vdwn)
        {
            bool blRetn = false;
            RestSharp.RestRequest req = new RestRequest("DESKSYNC/Sync/DownloadVerify");
            req.Method = Method.POST;
            req.RequestFormat = DataFormat.Json;
            req.AddHeader("Content-Type", "application/json");
            req.AddParameter("NodeId", Vdwn.NodeID);
            req.AddParameter("SyncId", Vdwn.SyncID);
            req.AddParameter("CompanyId", Vdwn.CompanyID);
            req.AddParameter("SHA1", Vdwn.SHA1);
            var response = Execute(req);
            if (response.StatusCode == HttpStatusCode.OK)
                blRetn = true;
            else
                blRetn = false;
            return blRetn;
        }
    }
}
