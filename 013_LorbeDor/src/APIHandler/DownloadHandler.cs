/*
 * Wraps three download calls to the sync server whose address was in GlobalClass.SYNC_URL when the
 * handler was built. DownloadPacket saves a packet's raw bytes to disk. VerifyDownloadPacket
 * returns the server's text about a packet. VerifyDownload posts a checksum model and reads a node
 * id back. Each sends a JSON request through the inherited Execute and treats only HTTP 200 as
 * success.
 */
using LorbeDor.Class;
using LorbeDor.Model;
using RestSharp;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;

namespace LorbeDor.APIHandler
{
    public class DownloadHandler : APIBaseHandler
    {
        /// <summary>
        /// The base address is read once here, so a handler created before SYNC_URL is set keeps
        /// the old value.
        /// </summary>
        public DownloadHandler():base(GlobalClass.SYNC_URL)
        {

        }
        public bool DownloadPacket(string nodeid,string syncid,string filePath)
        {
            bool bRes = false;
            // Node and sync ids are concatenated straight into the path, which ends in a trailing
            // slash.
            var request = new RestRequest("ANDRSYNC/Download/SemiDownload/IDPLST/" + nodeid + "/" + syncid + "/", Method.GET);
            request.RequestFormat = DataFormat.Json;
            request.AddHeader("Content-Type", "application/json");
            IRestResponse res = Execute(request);

            if (res.StatusCode == System.Net.HttpStatusCode.OK)
            {
                bRes = true;
                byte[] fileBytes = res.RawBytes;
                // FileMode.Create overwrites any existing file; on a non-200 reply the file is
                // neither created nor touched.
                using (var stream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                {
                    stream.Write(fileBytes, 0, fileBytes.Length);
                }
            }
            return bRes;
        }
        public string VerifyDownloadPacket(string nodeid, string syncid, string filePath)
        {
            // Stays empty unless the reply is 200, so callers get an empty string rather than an
            // error body on failure.
            string verifyStr = "";
            var request = new RestRequest("ANDRSYNC/Download/VerifyDownload/IDPLST/" + nodeid + "/" + syncid + "/", Method.GET);
            request.RequestFormat = DataFormat.Json;
            request.AddHeader("Content-Type", "application/json");
            IRestResponse res = Execute(request);

            if (res.StatusCode == System.Net.HttpStatusCode.OK)
            {
                verifyStr = res.Content;
            }
            return verifyStr;
        }
        public bool VerifyDownload(VerifyDownload dwn,ref string NodeID)
        {
            bool bRes = false;
            // Cleared first so the caller sees an empty id whenever the call fails or the reply
            // has no FIELD01 column.
            NodeID = "";
            var request = new RestRequest("ANDRSYNC/Download/VerifySemiDownload", Method.POST);
            request.RequestFormat = DataFormat.Json;
            request.AddHeader("Content-Type", "application/json");
            request.AddBody(dwn);
            IRestResponse res = Execute(request);
            if (res.StatusCode == HttpStatusCode.OK)
            {
                DataTable dt = (DataTable)GlobalClass.ConvertJsonToData(res.Content, "DataTable");
                if (dt.Columns.Contains("FIELD01"))
                {
                    NodeID = dt.Rows[0]["FIELD01"].ToString();
                }                
                // Success depends only on the status code; NodeID may still be empty here.
                bRes = true;
            }
            return bRes;
        }
    }
}
