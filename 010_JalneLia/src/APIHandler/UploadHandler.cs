/*
 * Uploads a local file to the sync server in chunks and resumes a partial upload when the server's
 * copy still matches. Uploading builds a temporary server file name and asks checkFileInfo how
 * many bytes the server already holds. It sends the rest through ChunkUpload, then asks RenameFile
 * to finalize the temporary file, repeating the whole cycle for up to 15 failures. The
 * PROP_Uploading object is the shared state: TMPFileName and TMPSHA are filled in here and travel
 * with every request. CheckSQLitePacket is a separate single request that returns the server's
 * boolean answer.
 */
using CheckUpload = LorbeDor.Model.CheckUpload;
using APIBaseHandler = LorbeDor.Class.APIBaseHandler;
using System;
using System.IO;
using System.Linq;
using System.Net;
using JalneLia.Class;
using JalneLia.Model;
using Newtonsoft.Json;
using RestSharp;

namespace JalneLia.APIHandler
{
    /// <summary>
    /// Upload Handler
    /// </summary>
    public class UploadHandler : APIBaseHandler
    {
        /// <summary>
        /// Hands GlobalClass.SYNC_URL to the base handler; every request in this class goes through
        /// the inherited Execute.
        /// </summary>
        public UploadHandler()
            : base(GlobalClass.SYNC_URL)
        {
        }
        /// <summary>
        /// Sends the file at _FilePath and reports the rename outcome in returnMsg, which reads
        /// "Success" only when the final rename went through; each attempt resumes from the offset
        /// the server reports.
        /// </summary>
        public bool  Uploading(PROP_Uploading objfullupload, string _FilePath,ref string returnMsg)
        {
            bool startUploading = true;
            bool isFlgSuccess = false;
            int errCount = 0; long totlength = 0;
            if (objfullupload.PacketType == "CATALOG")
            {
                // The temp name is fixed once, before the retry loop, so every retry and every
                // ChkFileInfo lookup refer to the same partial file; for CATALOG the local file's
                // extension is removed from FileName, and Replace removes every occurrence, not
                // just a trailing one.
                objfullupload.TMPFileName = objfullupload.FileName.Replace(Path.GetExtension(_FilePath), string.Empty) + objfullupload.YearNo + DateTime.Now.ToString("ddMMyyyyHHmmssfff") + ".tmp";
            }
            else
            {
                // Other packet types remove ".zip" instead, then append YearNo and a millisecond
                // timestamp.
                objfullupload.TMPFileName = objfullupload.FileName.Replace(".zip", string.Empty) + objfullupload.YearNo + DateTime.Now.ToString("ddMMyyyyHHmmssfff") + ".tmp";
            }
            // Each refused chunk, failed rename or exception uses up one of the 15 attempts.
            while (errCount < 15)
            {
                //Uploading
                try
                {
                    isFlgSuccess = true;
                    long transferredbyte = 0;
                    int transferCount = 0;
                    // Resume point: the bytes the server already holds for this temp name, or 0
                    // when nothing there can be kept.
                    transferredbyte = checkFileInfo(objfullupload.TMPFileName, _FilePath);
                    // The whole file is read into memory once per attempt, and its length is the
                    // total to send.
                    using (var data = new MemoryStream(File.ReadAllBytes(_FilePath)))
                    {
                        totlength = data.Length;
                        while ((transferredbyte < totlength) & isFlgSuccess)
                        {
                            // Chunk size, e.g. with Transferbyte 4 and a 10-byte file: offsets 0
                            // and 4 send 4 bytes, and at offset 8, 8+4 > 10, so the last chunk is
                            // 10-8 = 2 bytes; an exact fit falls to the else branch and sends a
                            // full chunk.
                            if (transferredbyte + GlobalClass.Transferbyte < totlength)
                            {
                                transferCount = GlobalClass.Transferbyte;
                            }
                            else if (transferredbyte + GlobalClass.Transferbyte > totlength)
                            {
                                transferCount = int.Parse((totlength - transferredbyte).ToString());
                            }
                            else
                            {
                                transferCount = GlobalClass.Transferbyte;
                            }
                            byte[] _Buffer = new byte[transferCount];
                            // Position is set each time so every read starts at the confirmed
                            // offset.
                            data.Position = transferredbyte;
                            data.Read(_Buffer, 0, transferCount);
                            // TMPSHA carries the hash of this chunk alone, sent along with it.
                            objfullupload.TMPSHA = GlobalClass.GetHasValue(_Buffer);
                            if (ChunkUpload(objfullupload, _Buffer))
                            {
                                // The offset advances only after the server confirms the chunk; a
                                // refused chunk ends this attempt, and the next attempt asks the
                                // server for its offset again.
                                transferredbyte = transferredbyte + transferCount;
                            }
                            else
                            {
                                isFlgSuccess = false;
                                break;
                            }
                        }
                        if (!isFlgSuccess)
                        {
                            errCount++;
                        }
                        else
                        {
                            // Only a complete transfer leads to the rename; any reply other than
                            // "Success" counts as a failure and the whole cycle runs again.
                            returnMsg = RenameFile(objfullupload);
                            if (returnMsg == "Success")
                            {
                                break;
                            }
                            else
                            {
                                errCount++;
                                transferredbyte = 0;
                            }
                        }
                       

                    }
                }
                catch (Exception ex)
                {
                    errCount++;
                    // Exceptions are logged and retried rather than passed to the caller.
                    GlobalClass.WriteLog(ex, LogType.Error, CmpPath);
                }
            }
            return startUploading ;
        }
        /// <summary>
        /// Posts one chunk as Base64 with the identifying fields of objfullupload, and returns true
        /// only when the converted reply text contains "File Uploded", spelled exactly so.
        /// </summary>
        private bool ChunkUpload(PROP_Uploading objfullupload, byte[] bty)
        {
            bool isUploaf = false;
            var client = new RestRequest("ANDRSYNC/Upload/Uploading", Method.POST);
            client.AddHeader("Content-Type", "application/json");
            client.RequestFormat = DataFormat.Json;
            CheckUpload objUl = new CheckUpload();
            objUl.NodeID = objfullupload.NodeID;
            objUl.SyncID = objfullupload.SyncID;
            objUl.YearNo = objfullupload.YearNo;
            objUl.SHA1 = objfullupload.SHA1;
            objUl.Vinfo = objfullupload.Vinfo;
            objUl.CompanyGuid = objfullupload.CompanyGuid;
            objUl.TBL = objfullupload.TBL;
            objUl.Device = objfullupload.Device;
            objUl.PacketType = objfullupload.PacketType;
            objUl.TMPFileName = objfullupload.TMPFileName;
            objUl.TMPSHA = objfullupload.TMPSHA;
            objUl.Base64 =Convert.ToBase64String(bty);
            objUl.Tnode = objfullupload.Tnode;
            client.AddBody(objUl);
            var obj = Execute(client);
            Object returnobj = null;
            returnobj = GlobalClass.ConvertJsonToData(obj.Content, returnobj);
            if (returnobj.ToString().Contains("File Uploded"))
            {
                isUploaf = true;
            }
            return isUploaf;
        }
        /// <summary>
        /// Asks the server how much of FileName it holds, expecting a reply of the form
        /// length#hash; a nonzero length is checked by hashing that many leading bytes of the local
        /// file, and on a mismatch the server temp file is deleted and 0 is returned so the upload
        /// starts over; a non-OK status also gives 0.
        /// </summary>
        private long checkFileInfo(string FileName, string _Filepath)
        {
            long _Buffer = 0;
            var client = new RestRequest("ANDRSYNC/Upload/ChkFileInfo?objFileName=" + FileName, Method.GET);
            IRestResponse data = Execute(client);
            if (data.StatusCode == HttpStatusCode.OK)
            {
                object objreturn = null;
                objreturn = GlobalClass.ConvertJsonToData(data.Content, objreturn);
                string[] filedata = objreturn.ToString().Split('#');
                // TryParse leaves 0 when the length part is not a number, which skips the hash
                // check.
                long.TryParse(filedata[0].ToString(), out _Buffer);
                if (_Buffer != 0)
                {
                    using (var sr = new FileStream(_Filepath, FileMode.Open))
                    {
                        var b = new byte[Convert.ToInt32(_Buffer)];
                        sr.Read(b, 0, Convert.ToInt32(_Buffer));
                        if (GlobalClass.GetHasValue(b) != filedata[1].ToString())
                        {
                            DeleteTmpFile(FileName);
                            _Buffer = 0;
                        }
                    }
                }
            }

            return _Buffer;
        }
        /// <summary>
        /// Posts the sync ID, year, app name, full-request flag and optional upload model, and
        /// returns the server's boolean reply; any non-OK status gives false, and bool.Parse throws
        /// unless the body reads true or false, ignoring case and surrounding whitespace.
        /// </summary>
        public bool CheckSQLitePacket(string syncId, string yearNo, string appName, bool needsFullRequest = false, PROP_Uploading model = null)
        {
            bool result = false;
            var client = new RestRequest("ANDRSYNC/Upload/SQLiteFileCheck", Method.POST);
            client.AddHeader("Content-Type", "application/json");
            client.RequestFormat = DataFormat.Json;
            SQLiteFileCheck checkObj = new SQLiteFileCheck();
            checkObj.AppName = appName;
            checkObj.SyncID = syncId;
            checkObj.YearNo = yearNo;
            checkObj.NeedsFullRequest = needsFullRequest;
            checkObj.UploadModel = model;
            client.AddBody(checkObj);
            IRestResponse response = Execute(client);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                result = bool.Parse(response.Content);
            }

            return result;
        }
        /// <summary>
        /// Asks the server to turn the temp file into its final file, trying up to 5 times; it
        /// returns "Success" on an OK status, otherwise the last server message, or "" if every
        /// attempt threw.
        /// </summary>
        private string RenameFile(PROP_Uploading objfullupload)
        {
            string returnMsg = "";
            int cnt = 0;
            while (cnt < 5)
            {
                try
                {
                    var client = new RestRequest("ANDRSYNC/Upload/RenameFile", Method.POST);
                    // CATALOG packets use their own rename endpoint, and the whole PROP_Uploading
                    // object is sent as the body.
                    if (objfullupload.PacketType == "CATALOG")
                    {
                        client = new RestRequest("ANDRSYNC/Upload/RenameCatalogFile", Method.POST);
                    }
                    client.AddHeader("Content-Type", "application/json");
                    client.RequestFormat = DataFormat.Json;
                    client.AddBody(objfullupload);
                    IRestResponse data = Execute(client);
                    if (data.StatusCode == HttpStatusCode.OK)
                    {
                        returnMsg = "Success";
                        break;
                    }
                    else
                    {
                        cnt++; string CONTENT = "";
                        if (data != null && data.Content != null ) CONTENT = data.Content;
                        // The error body becomes the message for the caller while the loop keeps
                        // trying until the attempts run out.
                        returnMsg = GlobalClass.ConvertJsonToData(CONTENT, null).ToString();
                    }
                }
                catch (Exception ex)
                {
                    cnt++;
                    GlobalClass.WriteLog(ex, LogType.Error, CmpPath);
                }
            }
            return returnMsg;

        }
        /// <summary>
        /// Removes the server temp file; the response is not checked.
        /// </summary>
        private void DeleteTmpFile(string _FileName)
        {
            var client = new RestRequest("ANDRSYNC/Upload/DeleteFile?objFileName=" + _FileName, Method.POST);
            Execute(client);
        }
    }
}
