/*
 * Talks to the sync server's upload endpoints to query a file's server-side information, call
 * StopUpload and StartUpload for a sync id, delete a file, send a chunk, rename with packet
 * metadata, and ask about a full data import. Each method builds one RestRequest to a
 * DESKSYNC/Sync path, runs it through the inherited Execute with the base class given
 * GlobalClass.SYNC_URL, and judges the outcome by the HTTP status alone. No state is kept between
 * calls.
 */
using IxmeDex.Classes;
using IxmeDex.Models;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Net;
using System.IO;

namespace IxmeDex.APIHandler
{
    class UploadHandler : APIBaseHandler
    {
        public UploadHandler() : base(GlobalClass.SYNC_URL) { }
        /// <summary>
        /// FI stays null unless the status is 200 or 404. A 404 body is still deserialized into FI,
        /// but the method returns true only for 200, so FI can be filled after a false result.
        /// </summary>
        public bool FileInfo(string FileName, string SyncID, out FileInformation FI)
        {
            FI = null;
            // FileName goes through WebUtility.UrlEncode so spaces or '&' in it cannot split the
            // query string; SyncID is appended as given.
            RestSharp.RestRequest req = new RestRequest("DESKSYNC/Sync/FileInfo?FileName=" + WebUtility.UrlEncode(FileName) + "&SyncID=" + SyncID, Method.GET);
            var response = Execute(req);
            if (response.StatusCode == System.Net.HttpStatusCode.OK || response.StatusCode == System.Net.HttpStatusCode.NotFound)
            {
                FI = JsonConvert.DeserializeObject<FileInformation>(response.Content);
            }
            return response.StatusCode == System.Net.HttpStatusCode.OK;
        }

        public bool StopUploadTemporary(string SyncID)
        {
            RestSharp.RestRequest req = new RestRequest("DESKSYNC/Sync/StopUpload?SyncID=" + SyncID, Method.GET);
            var response = Execute(req);
            return response.StatusCode == System.Net.HttpStatusCode.OK;
        }
        public bool StartUpload( string SyncID)
        {
            RestSharp.RestRequest req = new RestRequest("DESKSYNC/Sync/StartUpload?SyncID=" + SyncID, Method.GET);
            var response = Execute(req);
            return response.StatusCode == System.Net.HttpStatusCode.OK;
        }
        public bool FileDelete(string FileName)
        {
            // Sent as an HTTP DELETE with the encoded name in the query; returns true only on 200.
            RestSharp.RestRequest req = new RestRequest("DESKSYNC/Sync/FileDelete?FileName=" + WebUtility.UrlEncode(FileName), Method.DELETE);
            var response = Execute(req);
            return response.StatusCode == System.Net.HttpStatusCode.OK;
        }
        /// <summary>
        /// Posts one FileChunk, filled by the caller, as its file name, SHA1 and Base64 text;
        /// returns true only on 200.
        /// </summary>
        public bool Uploading(FileChunk objupd)
        {
            RestSharp.RestRequest req = new RestRequest("DESKSYNC/Sync/FileUpload", Method.POST);
            req.AddParameter("FileName", objupd.FileName);
            req.AddParameter("SHA1", objupd.SHA1);
            req.AddParameter("Base64", objupd.Base64);
            var response = Execute(req);
            return response.StatusCode == System.Net.HttpStatusCode.OK;
        }

        /// <summary>
        /// Sends 18 MRNFILE properties as request parameters; the result only reports whether the
        /// server answered 200.
        /// </summary>
        public bool RenameFile(MRNFILE objren)
        {
            RestSharp.RestRequest req = new RestRequest("DESKSYNC/Sync/FileRename", Method.POST);
            req.AddParameter("NodeID", objren.NodeID);
            req.AddParameter("SyncID", objren.SyncID);
            req.AddParameter("FNAME", objren.FNAME);
            req.AddParameter("YRNO", objren.YRNO);
            req.AddParameter("SHA1", objren.SHA1);
            req.AddParameter("PTYP", objren.PTYP);
            req.AddParameter("PDATE", objren.PDATE);
            req.AddParameter("VINFO", objren.VINFO);
            req.AddParameter("ANAME", objren.ANAME);
            req.AddParameter("ATYP", objren.ATYP);
            req.AddParameter("CODE", objren.CODE);
            req.AddParameter("STYPE", objren.STYPE);
            req.AddParameter("PKTTYPE", objren.PKTTYPE);
            req.AddParameter("PLOG", objren.PLOG);
            req.AddParameter("MUID", objren.MUID);
            req.AddParameter("TNode", objren.TNode);
            req.AddParameter("CompanyID", objren.CompanyID);
            req.AddParameter("RGUID", objren.RGUID);
            var response = Execute(req);
            return response.StatusCode == System.Net.HttpStatusCode.OK;
        }

        public string FullDataImportRequestStatus(MFullDataImport objFullRequest)
        {
            RestSharp.RestRequest req = new RestRequest("DESKSYNC/Sync/FullDataImport", Method.POST);
            req.AddParameter("NodeID", objFullRequest.NodeID);
            req.AddParameter("SyncID", objFullRequest.SyncID);
            req.AddParameter("CompanyID", objFullRequest.CompanyID);
            req.AddParameter("YRNO", objFullRequest.YRNO);
            req.AddParameter("FullRequest", objFullRequest.FullRequest);
            var response = Execute(req);
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                // Strips every double quote, so a JSON string body such as "\"OK\"" comes back as
                // OK; any status other than 200 gives an empty string.
                return response.Content.Replace("\"", "");
            }
            return "";
        }
        /// <summary>
        /// Same parameters and the same quote stripping as FullDataImportRequestStatus, sent to the
        /// IsFullDataImportRunning endpoint.
        /// </summary>
        public string CheckFullImportIsRunning(MFullDataImport objFullRequest)
        {
            RestSharp.RestRequest req = new RestRequest("DESKSYNC/Sync/IsFullDataImportRunning", Method.POST);
            req.AddParameter("NodeID", objFullRequest.NodeID);
            req.AddParameter("SyncID", objFullRequest.SyncID);
            req.AddParameter("CompanyID", objFullRequest.CompanyID);
            req.AddParameter("YRNO", objFullRequest.YRNO);
            req.AddParameter("FullRequest", objFullRequest.FullRequest);
            var response = Execute(req);
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                return response.Content.Replace("\"", "");
            }
            return "";
        }
    }
}
