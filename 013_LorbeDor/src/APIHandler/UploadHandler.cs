/*
 * Sends a local file to the sync server in resumable chunks, then asks the server to rename the
 * finished temporary file. Uploading derives a temporary name and asks checkFileInfo how many
 * bytes the server already holds. It posts the remaining chunks with ChunkUpload and finishes with
 * RenameFile, retrying the whole cycle up to 15 times. The PROP_Uploading object is shared state:
 * TMPFileName and TMPSHA are written into it and copied into every request. DeleteTmpFile discards
 * a server-side partial file whose contents no longer match the local one.
 */
using LorbeDor.Class;
using LorbeDor.Model;
using RestSharp;
using System;
using System.IO;
using System.Linq;
using System.Net;

namespace LorbeDor.APIHandler
{
    public class UploadHandler : APIBaseHandler
    {
        public UploadHandler():base(GlobalClass.SYNC_URL)
        {

        }
        public bool Uploading(PROP_Uploading objfullupload, string _FilePath, ref string returnMsg)
        {
            bool bchunks = false;
            int trycnt = 0;
            long pktSize = 0;
            if (objfullupload.PacketType == "PLST")
            {
                // Example: FileName "pack.zip" from a .zip path with YearNo "3" gives "pack3" plus
                // a 17-digit timestamp plus ".tmp". Replace removes every occurrence of the
                // extension, not only the final one. The name is built once, before the retry
                // loop, so every attempt resumes the same server file.
                objfullupload.TMPFileName = objfullupload.FileName.Replace(Path.GetExtension(_FilePath), string.Empty) + objfullupload.YearNo + DateTime.Now.ToString("ddMMyyyyHHmmssfff") + ".tmp";
            }
            else
            {
                // Non-PLST packets strip a literal ".zip" instead of the path's own extension.
                objfullupload.TMPFileName = objfullupload.FileName.Replace(".zip", string.Empty) + objfullupload.YearNo + DateTime.Now.ToString("ddMMyyyyHHmmssfff") + ".tmp";
            }
            while (trycnt < 15)
            {
                try
                {
                    bchunks = true;
                    long StartPos = 0;
                    int ChunkSize = 0;

                    // Each attempt restarts from the byte count the server reports, so bytes
                    // accepted in earlier attempts are not sent again.
                    StartPos = checkFileInfo(objfullupload.TMPFileName, _FilePath);
                    // The whole file is loaded into memory again on every attempt.
                    using (MemoryStream fs = new MemoryStream(File.ReadAllBytes(_FilePath)))
                    {
                        pktSize = fs.Length;
                        while (StartPos < pktSize && bchunks == true)
                        {
                            // Chunk size is Transferbyte except for the tail. Example: with a
                            // 2500-byte file, Transferbyte 1000 and StartPos 2000, 3000 is not
                            // below 2500, so the chunk is 2500 - 2000 = 500. When the sum equals
                            // the length exactly, the last branch keeps Transferbyte, which equals
                            // the remainder.
                            if (StartPos + GlobalClass.Transferbyte < pktSize)
                            {
                                ChunkSize = GlobalClass.Transferbyte;
                            }
                            else if (StartPos + GlobalClass.Transferbyte > pktSize)
                            {
                                ChunkSize = int.Parse((pktSize - StartPos).ToString());
                            }
                            else
                            {
                                ChunkSize = GlobalClass.Transferbyte;
                            }

                            byte[] cnks = new byte[ChunkSize];
                            fs.Position = StartPos;
                            fs.Read(cnks, 0, ChunkSize);

                            // TMPSHA is overwritten with this chunk's own hash before each post.
                            objfullupload.TMPSHA = GlobalClass.GetHasValue(cnks);
                            bool bChk = ChunkUpload(objfullupload, cnks);
                            if (bChk)
                            {
                                // The position advances only on an accepted chunk. A rejected one
                                // ends the attempt, and the next attempt asks the server where to
                                // resume.
                                StartPos += ChunkSize;
                            }
                            else
                            {
                                bchunks = false;
                                break;
                            }
                        }
                        // An empty file skips the chunk loop and goes straight to the rename.
                        if (bchunks)
                        {
                            // RenameFile retries up to 5 times itself, so one attempt here can
                            // mean up to 5 rename calls.
                            returnMsg = RenameFile(objfullupload);
                            if (returnMsg == "Success")
                            {
                                break;
                            }
                            else
                            {
                                StartPos = 0;
                                trycnt++;
                            }
                        }
                        else
                        {
                            trycnt++;
                        }
                    }
                }
                catch (Exception Ex)
                {
                    trycnt++;
                    // Any exception uses up an attempt instead of ending the loop.
                    GlobalClass.WriteLog(Ex, LogType.Error, CmpPath);
                }
            }
            // The result is false when every attempt fails; details show in returnMsg and the log.
            return trycnt < 15;
        }

        /// <summary>
        /// Copies the upload's identifying fields into a CheckUpload and adds the chunk as Base64.
        /// Success is judged only by whether the converted reply text contains "File Uploded"; the
        /// HTTP status is not checked.
        /// </summary>
        private bool ChunkUpload(PROP_Uploading objfullupload, byte[] bty)
        {
            bool bRes = false;
            var request = new RestRequest("ANDRSYNC/Upload/Uploading", Method.POST);
            request.AddHeader("Content-Type", "application/json");
            request.RequestFormat = DataFormat.Json;
            CheckUpload chkup = new Model.CheckUpload();
            chkup.NodeID = objfullupload.NodeID;
            chkup.SyncID = objfullupload.SyncID;
            chkup.YearNo = objfullupload.YearNo;
            chkup.SHA1 = objfullupload.SHA1;
            chkup.Vinfo = objfullupload.Vinfo;
            chkup.CompanyGuid = objfullupload.CompanyGuid;
            chkup.TBL = objfullupload.TBL;
            chkup.Device = objfullupload.Device;
            chkup.PacketType = objfullupload.PacketType;
            chkup.TMPFileName = objfullupload.TMPFileName;
            chkup.TMPSHA = objfullupload.TMPSHA;
            chkup.Base64 = Convert.ToBase64String(bty);
            chkup.Tnode = objfullupload.Tnode;
            request.AddBody(chkup);
            IRestResponse res = Execute(request);
            object response = GlobalClass.ConvertJsonToData(res.Content, null);
            if (response.ToString().Contains("File Uploded"))
            {
                bRes = true;
            }
            return bRes;
        }

        /// <summary>
        /// Returns the offset to resume from. The reply is split on '#' into a byte count and a
        /// hash. When the count is non-zero, the first count bytes of the local file are hashed and
        /// compared with the hash part. A mismatch deletes the server's temporary file and returns
        /// 0, so the upload restarts from the beginning. A non-200 reply or an unparsable count
        /// also yields 0.
        /// </summary>
        private long checkFileInfo(string FileName, string _Filepath)
        {
            long bytecnt = 0;
            var request = new RestRequest("ANDRSYNC/Upload/ChkFileInfo?objFileName=" + FileName, Method.GET);
            IRestResponse res = Execute(request);
            if (res.StatusCode == HttpStatusCode.OK)
            {
                object chkinfo = GlobalClass.ConvertJsonToData(res.Content, null);
                string[] arrchkinfo = chkinfo.ToString().Split('#');
                long.TryParse(arrchkinfo[0], out bytecnt);
                if (bytecnt != 0)
                {
                    using (FileStream fs = new FileStream(_Filepath, FileMode.Open))
                    {
                        byte[] bty = new byte[Convert.ToInt32(bytecnt)];
                        fs.Read(bty, 0, Convert.ToInt32(bytecnt));
                        if (GlobalClass.GetHasValue(bty) != arrchkinfo[1])
                        {
                            DeleteTmpFile(FileName);
                            bytecnt = 0;
                        }
                    }
                }
            }
            return bytecnt;
        }
        /// <summary>
        /// Posts the whole PROP_Uploading to the rename route, choosing the PLST variant by
        /// PacketType, up to 5 times. Returns "Success" on a 200 reply, otherwise the last
        /// converted error text, or an empty string if every try threw.
        /// </summary>
        private string RenameFile(PROP_Uploading objfullupload)
        {
            string sRes = "";
            int trycnt = 0;
            while (trycnt < 5)
            {
                try
                {
                    var request = new RestRequest("ANDRSYNC/Upload/RenameFile", Method.POST);
                    if (objfullupload.PacketType == "PLST")
                    {
                        request = new RestRequest("ANDRSYNC/Upload/RenameIDPL_PLSTFile", Method.POST);
                    }
                    request.AddHeader("Content-Type", "application/json");
                    request.RequestFormat = DataFormat.Json;
                    request.AddBody(objfullupload);
                    IRestResponse res = Execute(request);
                    if (res.StatusCode == HttpStatusCode.OK)
                    {
                        sRes = "Success";
                        break;
                    }
                    else
                    {
                        trycnt++;
                        string response = "";
                        if (res != null)
                        {
                            if (res.Content != null)
                            {
                                response = res.Content;
                            }
                        }
                        sRes = GlobalClass.ConvertJsonToData(response, null).ToString();
                    }
                }
                catch (Exception ex)
                {
                    trycnt++;
                    GlobalClass.WriteLog(ex, LogType.Error, CmpPath);
                }
            }
            return sRes;
        }
        private void DeleteTmpFile(string _FileName)
        {
            var request = new RestRequest("ANDRSYNC/Upload/DeleteFile?objFileName=" + _FileName, Method.POST);
            // The reply is ignored.
            Execute(request);
        }
    }
}
