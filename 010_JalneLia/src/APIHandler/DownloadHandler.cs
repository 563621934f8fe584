/*
 * Downloads a sync packet from the sync service and saves it as a timestamped zip in the company
 * folder's Dwn subfolder, then confirms the download with a separate verify call that returns a
 * node ID. Both DownloadPacket overloads post the same SyncID, NodeID and CurrentYear body to the
 * same endpoint and report success only on HTTP 200. The three-argument overload also reports a
 * length. When the setup's SQLite flag is set, it repacks the response text as jsonData.mir inside
 * a new zip instead of saving the raw bytes. Every request goes through the base class's Execute.
 */
using PROP_Download = LorbeDor.Model.PROP_Download;
using VerifyDownload = LorbeDor.Model.VerifyDownload;
using APIBaseHandler = LorbeDor.Class.APIBaseHandler;
using JalneLia.Class;
using JalneLia.Model;
using RestSharp;
using System;
using System.Data;
using System.Linq;
using System.Net;
using System.IO;
using Ionic.Zip;
using System.Data.SQLite;

namespace JalneLia.APIHandler
{
    public class DownloadHandler : APIBaseHandler
    {
        /// <summary>
        /// All requests share the base address GlobalClass.SYNC_URL passed to the base class, and
        /// each method supplies only a relative resource path.
        /// </summary>
        public DownloadHandler()
            : base(GlobalClass.SYNC_URL)
        { }
        /// <summary>
        /// Returns true only when the server answers 200 OK. FilePath is set to the saved zip only
        /// in that case and is left unchanged on any other status, so callers should check the
        /// result before using it.
        /// </summary>
        public bool DownloadPacket(JalneLia.Class.SyncConfig dwn,ref string FilePath)
        {
            bool isSuccess = false;

            RestRequest request = new RestRequest("ANDRSYNC/Download/SemiDownload", Method.POST);
            request.RequestFormat = DataFormat.Json;
            request.AddHeader("Content-Type", "application/json");

            PROP_Download obj = new PROP_Download();
            obj.SyncId = dwn.SyncID;
            obj.NodeId = dwn.NodeID;
            obj.YearNo = dwn.CurrentYear;
            request.AddBody(obj);

            IRestResponse result = Execute(request);

            if (result.StatusCode == HttpStatusCode.OK)
            {
                isSuccess = true;
                byte[] fileb = result.RawBytes;

                if (!System.IO.Directory.Exists(System.IO.Path.Combine(dwn.CompanyPath, "Dwn")))
                {
                    System.IO.Directory.CreateDirectory(System.IO.Path.Combine(dwn.CompanyPath, "Dwn"));
                }
                // The 17-digit yyyyMMddHHmmssfff stamp comes from local time, so file names sort
                // in download order.
                FilePath = System.IO.Path.Combine(dwn.CompanyPath, "Dwn", DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".zip");

                using (FileStream stream = new FileStream(FilePath, FileMode.Create, FileAccess.Write))
                {
                    stream.Write(fileb, 0, fileb.Length);
                }
            }
            return isSuccess;
        }
        /// <summary>
        /// Sends the same request as the two-argument overload. contentLength is set to 0 up front
        /// so it has a value on non-200 responses; otherwise it is the length of the response text.
        /// </summary>
        public bool DownloadPacket(JalneLia.Class.SyncConfig dwn, ref string FilePath, out long contentLength)
        {
            bool isSuccess = false;

            RestRequest request = new RestRequest("ANDRSYNC/Download/SemiDownload", Method.POST);
            request.RequestFormat = DataFormat.Json;
            request.AddHeader("Content-Type", "application/json");

            PROP_Download obj = new PROP_Download();
            obj.SyncId = dwn.SyncID;
            obj.NodeId = dwn.NodeID;
            obj.YearNo = dwn.CurrentYear;
            request.AddBody(obj);
            contentLength = 0;

            IRestResponse result = Execute(request);

            if (result.StatusCode == HttpStatusCode.OK)
            {
                isSuccess = true;
                byte[] fileb = result.RawBytes;
                contentLength = result.Content.Length;
                if (!System.IO.Directory.Exists(System.IO.Path.Combine(dwn.CompanyPath, "Dwn")))
                {
                    System.IO.Directory.CreateDirectory(System.IO.Path.Combine(dwn.CompanyPath, "Dwn"));
                }
                FilePath = System.IO.Path.Combine(dwn.CompanyPath, "Dwn", DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".zip");

                // When the setup's SQLite flag is false, the raw response bytes are written
                // unchanged. Otherwise the response is treated as text and wrapped in a new zip at
                // the same FilePath.
                if (dwn._mSetup.SQLite == false)
                {
                    using (FileStream stream = new FileStream(FilePath, FileMode.Create, FileAccess.Write))
                    {
                        stream.Write(fileb, 0, fileb.Length);
                    }
                }
                else
                {
                    // A random name under the system temp folder gives a separate staging folder
                    // for the single file to be zipped.
                    string s = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName());
                    if (System.IO.Directory.Exists(s))
                    {
                        System.IO.Directory.Delete(s);
                    }
                    System.IO.Directory.CreateDirectory(s);

                    // Both branches write the file fresh, so nothing left at this path survives.
                    string _jsonData = System.IO.Path.Combine(s, "jsonData.mir");
                    if (System.IO.File.Exists(_jsonData))
                    {
                        System.IO.File.Delete(_jsonData);
                        System.IO.File.WriteAllText(_jsonData, result.Content);
                    }
                    else
                    {
                        System.IO.File.WriteAllText(_jsonData, result.Content);
                    }

                    using (ZipFile zip = new ZipFile())
                    {
                        // An empty directory path places jsonData.mir at the root of the archive.
                        zip.AddItem(_jsonData, "");

                        zip.Save(FilePath);
                    }
                }
            }
            return isSuccess;
        }
        /// <summary>
        /// Posts the VerifyDownload model as it is. NodeID is cleared first, so it stays empty
        /// unless a 200 response carries a FIELD01 column.
        /// </summary>
        public bool VerifyDownload(VerifyDownload dwn, ref string NodeID)
        {
            bool isSuccess = false;
            NodeID = "";

            RestRequest request = new RestRequest("ANDRSYNC/Download/VerifySemiDownload", Method.POST);
            request.RequestFormat = DataFormat.Json;
            request.AddHeader("Content-Type", "application/json");

            request.AddBody(dwn);

            IRestResponse result = Execute(request);

            if (result.StatusCode == HttpStatusCode.OK)
            {
                // The response is parsed into a DataTable and only the first row's FIELD01 is
                // read. Success depends only on the status code, not on whether that column is
                // present.
                DataTable dt = (DataTable)JalneLia.GlobalClass.ConvertJsonToData(result.Content, "DataTable");
                if (dt.Columns.Contains("FIELD01"))
                {
                    NodeID = dt.Rows[0]["FIELD01"].ToString();
                }
                isSuccess = true;
            }
            return isSuccess;
        }
    }
}
