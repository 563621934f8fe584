/*
 * Uploads pending rows of a DBF table to a web server. StartUploading reads the matching rows into
 * pkts and writes each row's data to numbered temp files. It packs the processed copies into a zip
 * and sends the zip in 512000-byte multipart POSTs, resuming from what the server already holds.
 * It then asks the server to process the file. Column 8 of each sent row is rewritten from pkts as
 * the upload goes: U before sending, then S on success or E on failure. zf, dbf, dbr and pkts are
 * shared by all the helpers, so one instance runs one upload at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Net;
using System.Windows.Forms;

namespace ElbeTor
{
    class WBSync
    {
        DbfFile dbf;
        DbfRecord dbr;
        /// <summary>
        /// The archive opened by Open. It is null when no archive is open; AddFile checks for that,
        /// and Close sets it back.
        /// </summary>
        ZipFile zf = null;

        string yrno = "";
        string dbf_name = "";
        string cpath = "";
        string nid = "";
        string sid = "";
        /// <summary>
        /// Rows chosen by ReadPacket for the current run. ChangePacketStatus writes their status
        /// back to the table, and StartUploading empties the list when it finishes.
        /// </summary>
        List<_packet> pkts = new List<_packet>();

        /// <summary>
        /// Only stores the settings. The table at Path.Combine(cmppath, dbname) is opened only when
        /// a read or an update runs.
        /// </summary>
        public WBSync(string yr_no, string dbname, string cmppath, string nodeid, string syncid)
        {
            dbf = new DbfFile();
            yrno = yr_no;
            dbf_name = dbname;
            cpath = cmppath;
            nid = nodeid;
            sid = syncid;
        }
        /// <summary>
        /// Leaves pkts and dbf null, so no other method of this instance can run after it.
        /// </summary>
        public void Destroy()
        {
            try
            {
                pkts.Clear();
                pkts = null;
                dbf = null;
                dbr = null;
            }
            catch { }
        }
        /// <summary>
        /// Rebuilds pkts from the table. A row is kept when column 1, trimmed, equals yrno and
        /// columns 6 and 8, upper-cased but not trimmed, are exactly F and N. For example, column 1
        /// " 24 " matches yrno "24", but column 6 "F " does not match. On an error, the rows read
        /// so far stay in pkts, the error is logged and shown, and the file is still closed.
        /// </summary>
        void ReadPacket()
        {
            try
            {
                pkts.Clear();
                dbf.Open(Path.Combine(cpath, dbf_name), FileMode.Open);
                dbr = dbf.ReadNext();
                while (dbr != null)
                {
                    if (dbr[1].Trim() == yrno && dbr[6].ToUpper() == "F" && dbr[8].ToUpper() == "N")
                        pkts.Add(new _packet(dbr[0], dbr[9]));
                    dbr = dbf.ReadNext();
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex.Message, GlobalClass.wbLogPath);
                GlobalClass.ShowBallonTip(30 * 1000, "Miracle Synchronization", "Sync Error" + Environment.NewLine + ex.Message, ToolTipIcon.Error);
            }
            finally
            {
                dbf.Close();
            }
        }
        /// <summary>
        /// Compares column 0 of every record with every packet ID and writes that packet's status
        /// into column 8. If the table holds duplicate IDs, all of them are updated. Errors are
        /// only logged, so the caller never learns that a write failed.
        /// </summary>
        void UpdatePacketStatus()
        {
            try
            {
                dbf.Open(Path.Combine(cpath, dbf_name), FileMode.Open);
                dbr = dbf.ReadNext();
                while (dbr != null)
                {
                    for (int i = 0; i < pkts.Count; i++)
                    {
                        if (dbr[0] == pkts[i].PacketID)
                        {
                            dbr[8] = pkts[i].PacketStatus;
                            dbf.Update(dbr);
                        }
                    }
                    dbr = dbf.ReadNext();
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex.Message, GlobalClass.wbLogPath);
            }
            finally
            {
                dbf.Close();
            }
        }
        /// <summary>
        /// Gives every packet the same status in memory, then rewrites the table in one pass.
        /// </summary>
        void ChangePacketStatus(string status)
        {
            for (int i = 0; i < pkts.Count; i++)
                pkts[i].PacketStatus = status;
            UpdatePacketStatus();
        }

        public void StartUploading()
        {
            // guid keys this run's progress entry. Each entry is a text and a percent joined by
            // "~R~", such as "Creating file...~R~0".
            string guid = Guid.NewGuid().ToString().Replace("-", "").ToUpper();
            try
            {
                ReadPacket();
                //check if any new packet found
                if (pkts.Count > 0)
                {
                    GlobalClass.updprogress.Remove(guid);
                    GlobalClass.updprogress.Add(guid, "Creating file...~R~0");
                    // The archive name in the temp folder is fixed. Any earlier copy is deleted
                    // first, so Open always creates a fresh archive here.
                    string tmpath = Environment.GetEnvironmentVariable("temp");
                    if (File.Exists(Path.Combine(tmpath, "mirupd.zip")))
                        File.Delete(Path.Combine(tmpath, "mirupd.zip"));
                    if (Open(Path.Combine(tmpath, "mirupd.zip"), ""))
                    {
                        #region Create porshing file
                        for (int i = 0; i < pkts.Count; i++)
                        {
                            // Packet i is written raw to i.mir. The e-prefixed file made from it
                            // by the WFA_EncryptFile call is stored in the archive under the name
                            // i.mir. For the third packet that is 2.mir, e2.mir and the entry
                            // "2.mir".
                            File.WriteAllText(Path.Combine(tmpath, i.ToString() + ".mir"), pkts[i].PacketData);
                            MR.WFA_EncryptFile(Path.Combine(tmpath, i.ToString() + ".mir"), Path.Combine(tmpath, "e" + i.ToString() + ".mir"), GlobalClass.enkey);
                            if (!AddFile(Path.Combine(tmpath, "e" + i.ToString() + ".mir"), i.ToString() + ".mir"))
                            {
                                // An incomplete archive is discarded so the packets stay "N".
                                Close();
                                File.Delete(Path.Combine(tmpath, "mirupd.zip"));
                                break;
                            }
                        }
                        Close();
                        try
                        {
                            // The temp files are removed only after the archive is closed.
                            // Deletion errors are ignored.
                            for (int i1 = 0; i1 < pkts.Count; i1++)
                            {
                                File.Delete(Path.Combine(tmpath, i1.ToString() + ".mir"));
                                File.Delete(Path.Combine(tmpath, "e" + i1.ToString() + ".mir"));
                            }
                        }
                        catch
                        {
                        }
                        #endregion
                    }
                    // The archive still exists here only if every packet was added.
                    if (File.Exists(Path.Combine(tmpath, "mirupd.zip")))
                    {
                        // Rows are marked U before any network call. From then on they end as S or
                        // E, not N.
                        ChangePacketStatus("U");
                        GlobalClass.ShowBallonTip(30 * 1000, "Miracle Synchronization", "Synchronization Started.", ToolTipIcon.Info);
                        GlobalClass.WriteLog("Uploading Started : " + DateTime.Now.ToString(), GlobalClass.wbLogPath);
                        GlobalClass.updprogress[guid] = "Connecting to server...~R~0";
                        // The server-side name is new for each run, so CheckFile can resume only
                        // across the retry passes of this run.
                        string fname = Guid.NewGuid().ToString().Replace("-", "").ToUpper() + ".tmp";


                        // Up to 10 passes. A pass that throws is swallowed, and the next pass asks
                        // the server again how much it holds.
                        int rcount = 10;
                        bool Cok = true;
                        #region Retry Loop
                        for (int i = 0; i < rcount; i++)
                        {
                            try
                            {
                                #region Connect

                                // CheckFile returns how many bytes the server holds, when their
                                // hash matches the start of the local archive. It returns 0 for
                                // none and -2 for a mismatch or an error. On -2 the server copy is
                                // deleted and sending restarts at byte 0, because only positive
                                // values move Position.
                                long bytes_uploaded = CheckFile(fname, Path.Combine(tmpath, "mirupd.zip"), GlobalClass._url + "chkfile.php");
                                if (bytes_uploaded == -2)
                                    DeleteFile(fname, GlobalClass._url + "chkfile.php");
                                // The whole archive is loaded into memory. For example, if the
                                // server holds 1024000 verified bytes, Position becomes 1024000
                                // and reading resumes with the third chunk.
                                using (MemoryStream mss = new MemoryStream(File.ReadAllBytes(Path.Combine(tmpath, "mirupd.zip"))))
                                {
                                    if (bytes_uploaded > 0)
                                        mss.Position = bytes_uploaded;

                                    byte[] chunk = new byte[512000];
                                    int bytesRead = 0;
                                    // tries is shared by every chunk in this pass and is not reset
                                    // on success. So five failed chunks in total, not five per
                                    // chunk, end the pass with Cok false.
                                    int tries = 5;
                                    while ((bytesRead = mss.Read(chunk, 0, chunk.Length)) > 0)
                                    {
                                        // Each chunk is posted with the server file name and the
                                        // SHA-1 hex of only its bytesRead bytes. A 1200000-byte
                                        // archive goes as 512000, 512000 and 176000 bytes.
                                        if (UploadChunk(chunk, bytesRead, "fname~C~" + fname + "~R~" + "hasval~C~" + GetHash(chunk, bytesRead), GlobalClass._url + "tempfile.php") == false)
                                        {
                                            // Stepping back by bytesRead makes the next Read
                                            // return the same chunk, so the same chunk is sent
                                            // again.
                                            mss.Position = mss.Position - bytesRead;
                                            tries--;
                                        }
                                        else
                                            Cok = true;
                                        // After the first chunk of a 1200000-byte archive, integer
                                        // division gives "Syncing : 500 KB / 1,171 KB~R~42" (group
                                        // separator as in an English culture). The percent is
                                        // 51200000 / 1200000, which is 42.
                                        GlobalClass.updprogress[guid] = "Syncing : " + (mss.Position / 1024).ToString("N0") + " KB / " + (mss.Length / 1024).ToString("N0") + " KB~R~" + ((short)((mss.Position * 100) / mss.Length)).ToString();
                                        if (tries == 0)
                                        {
                                            Cok = false;
                                            break;
                                        }
                                    }
                                }
                                // Leaves the retry loop after any pass that ends without tries
                                // reaching zero.
                                if (Cok)
                                    break;

                                #endregion
                            }
                            catch (Exception)
                            {
                            }
                        }
                        #endregion
                        if (Cok)
                        {
                            string res = "";
                            #region Call Final For Packet Processing
                            // Asks the server up to 10 times to process the file. The request
                            // carries the node, sync and year values and an SHA1 field taken from
                            // the whole archive. Only an exact "111" reply marks the rows S.
                            // Otherwise the last reply is shown, and the rows are marked E.
                            for (int rt = 0; rt < 10; rt++)
                            {
                                res = MR.HttpPOST(GlobalClass._url + "rnfile.php", "fname~C~" + fname + "~R~" + "NID~C~" + nid + "~R~" + "SYNCID~C~" + sid + "~R~" + "YRNO~C~" + yrno + "~R~" + "SHA1~C~" + MR.GetFileHash(Path.Combine(tmpath, "mirupd.zip")), "", "");
                                if (res == "111")
                                    break;
                            }
                            if (res == "111")
                            {
                                ChangePacketStatus("S");
                                GlobalClass.updprogress[guid] = "Synchronization Completed.~R~100";
                                GlobalClass.ShowBallonTip(30 * 1000, "Miracle Synchronization", "Synchronization Completed.", ToolTipIcon.Info);
                                GlobalClass.WriteLog("Uploading Success : " + DateTime.Now.ToString(), GlobalClass.wbLogPath);
                            }
                            else
                            {
                                ChangePacketStatus("E");
                                GlobalClass.updprogress[guid] = "Synchronization Error.~R~100";
                                GlobalClass.ShowBallonTip(30 * 1000, "Miracle Synchronization", "Synchronization Error" + Environment.NewLine + res, ToolTipIcon.Error);
                                GlobalClass.WriteLog("Uploading Error : " + res, GlobalClass.wbLogPath);
                            }
                            #endregion
                        }
                        else
                        {
                            ChangePacketStatus("E");
                            GlobalClass.updprogress[guid] = "Synchronization Error.~R~100";
                            GlobalClass.ShowBallonTip(30 * 1000, "Miracle Synchronization", "Synchronization Error" + Environment.NewLine + "Failed to connect to server.", ToolTipIcon.Error);
                            GlobalClass.WriteLog("Uploading Error : Failed to connect to server", GlobalClass.wbLogPath);
                        }
                        // The progress entry and the local archive are removed whatever the
                        // outcome.
                        GlobalClass.updprogress.Remove(guid);
                        File.Delete(Path.Combine(tmpath, "mirupd.zip"));
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors inside ReadPacket are handled there and do not reach this catch. This
                // block marks rows E only when some packets were read.
                if (pkts.Count > 0)
                {
                    GlobalClass.updprogress[guid] = "Synchronization Error.~R~100";
                    GlobalClass.WriteLog(ex.Message + " : " + DateTime.Now.ToLongDateString(), GlobalClass.wbLogPath);
                    GlobalClass.ShowBallonTip(30 * 1000, "Miracle Synchronization", "Synchronization Error" + Environment.NewLine + ex.Message, ToolTipIcon.Error);
                    ChangePacketStatus("E");
                }
            }
            finally { pkts.Clear(); }
        }
        #region Zip Code
        /// <summary>
        /// A missing or zero-length file gets a new archive, and a non-empty file is opened as an
        /// existing one. Any archive already open is closed first. Any exception returns false.
        /// </summary>
        bool Open(string file_name, string password)
        {
            try
            {
                if (zf != null)
                    Close();

                if (File.Exists(file_name))
                    if ((new System.IO.FileInfo(file_name)).Length == 0)
                    {
                        zf = ZipFile.Create(file_name);
                        zf.Password = password;
                    }
                    else
                    {
                        zf = new ZipFile(file_name);
                        zf.Password = password;
                    }
                else
                {
                    zf = ZipFile.Create(file_name);
                    zf.Password = password;
                }
                zf.BufferSize = 2048;
                return true;
            }
            catch
            {
                return false;
            }

        }
        /// <summary>
        /// Each file is added in its own update and committed at once. A blank key stores the file
        /// under its own name. Returns false when no archive is open, the file is missing, or the
        /// add throws.
        /// </summary>
        bool AddFile(string filename, string key)
        {
            try
            {
                if (zf != null)
                {
                    if (File.Exists(filename))
                    {
                        string nkey = "";
                        if (key.Trim() == "")
                            nkey = System.IO.Path.GetFileName(filename);
                        else
                            nkey = key;
                        if (zf.IsUpdating == false) zf.BeginUpdate();
                        zf.Add(filename, nkey);
                        zf.CommitUpdate();
                        return true;
                    }
                    else
                        return false;
                }
                else
                    return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The pending update is committed first. Closing sits in its own try in the finally, so zf
        /// is still closed and nulled if the commit throws. With zf null, the method does nothing.
        /// </summary>
        void Close()
        {
            try
            {
                if (zf != null)
                    if (zf.IsUpdating)
                        zf.CommitUpdate();
            }
            catch
            {
            }
            finally
            {
                try
                {
                    if (zf != null)
                        zf.Close();
                    zf = null;
                }
                catch
                {
                }
            }
        }
        #endregion
        #region Network Code
        /// <summary>
        /// Expects a reply of "length#hash". For "1024000#&lt;hash&gt;", it hashes the first
        /// 1024000 local bytes with GetHash and returns -2 if the hashes differ. A reply without
        /// exactly one '#', or with an unparsable or zero length, gives 0, so the upload starts
        /// from the beginning.
        /// </summary>
        long CheckFile(string flname, string flpath, string wAddress)
        {
            long val = 0;
            try
            {
                string[] res = MR.HttpPOST(wAddress, "fname~C~" + flname + "~R~" + "info~C~length", "", "").Trim().Split(new char[] { '#' });
                if (res.Length == 2)
                {
                    long.TryParse(res[0], out val);
                    if (val > 0)
                    {
                        using (FileStream fs = new FileStream(flpath, FileMode.Open, FileAccess.Read))
                        {
                            byte[] chunk = new byte[val];
                            fs.Read(chunk, 0, chunk.Length);
                            if (GetHash(chunk, (int)val) != res[1])
                                val = -2;
                            fs.Close();
                        }
                    }
                }
            }
            catch
            {
                val = -2;
            }
            return val;
        }
        /// <summary>
        /// Tries up to three times. It succeeds only when a reply parses as the integer 1.
        /// StartUploading ignores the result and restarts from byte 0 either way.
        /// </summary>
        bool DeleteFile(string flname, string wAddress)
        {
            bool boo = false;
            for (int l = 0; l < 3; l++)
            {
                int length = 0;
                try
                {
                    int.TryParse(MR.HttpPOST(wAddress, "fname~C~" + flname + "~R~" + "opr~C~delete", "", ""), out length);
                }
                catch
                {
                    length = 0;
                }
                if (length == 1)
                {
                    boo = true;
                    break;
                }
            }
            return boo;
        }
        /// <summary>
        /// Builds the whole multipart body in memory first. With AllowWriteStreamBuffering off,
        /// ContentLength must be set before the request stream is written. Returns true only for a
        /// trimmed reply of "1"; any other reply, HTTP error or exception gives false.
        /// </summary>
        bool UploadChunk(byte[] chunk, int len, string param, string wAddress)
        {
            #region Variable Definition
            bool boo = false;
            HttpWebRequest wr = (HttpWebRequest)WebRequest.Create(wAddress);
            #endregion
            try
            {
                // param holds "name~C~value" pairs joined by "~R~".
                // "fname~C~A.tmp~R~hasval~C~0AFF" becomes the form fields fname and hasval. A pair
                // that does not split into exactly two parts is skipped.
                string[] par = param.Split(new string[] { "~R~" }, StringSplitOptions.None);
                #region Request Setting
                wr.Method = "POST";
                wr.Proxy = null;
                wr.KeepAlive = false;
                wr.AllowWriteStreamBuffering = false;
                wr.UserAgent = "Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 6.0)";
                #endregion
                MemoryStream ms = new MemoryStream();
                #region Write boundary
                // The boundary is a fresh GUID for each request. The header uses it bare, each
                // body separator adds a "--" prefix, and the closing line also adds a "--" suffix.
                string boundary = Guid.NewGuid().ToString();
                wr.ContentType = "multipart/form-data;Charset=UTF-8; boundary=" + boundary;
                boundary = "--" + boundary;
                byte[] bb = System.Text.Encoding.ASCII.GetBytes(boundary + Environment.NewLine);
                ms.Write(bb, 0, bb.Length);
                #endregion
                #region Write Data In String Format
                for (int i = 0; i < par.Length; i++)
                {
                    string[] two = par[i].Split(new string[] { "~C~" }, StringSplitOptions.None);
                    if (two.Length == 2)
                    {
                        bb = System.Text.Encoding.ASCII.GetBytes(string.Format("Content-Disposition: form-data; name=\"{0}\"{1}{1}", two[0], Environment.NewLine));
                        ms.Write(bb, 0, bb.Length);
                        bb = System.Text.Encoding.UTF8.GetBytes(two[1] + Environment.NewLine);
                        ms.Write(bb, 0, bb.Length);
                        bb = System.Text.Encoding.ASCII.GetBytes(boundary + Environment.NewLine);
                        ms.Write(bb, 0, bb.Length);
                    }
                }
                #endregion
                #region File Bytes Optional
                #region only transport the file, no json, meta data is transfer in ~R~ separated
                // With len 0, only the text fields are sent. Otherwise the first len bytes of
                // chunk go in a part named "file" with the fixed file name tmp.zip.
                if (len > 0)
                {
                    bb = System.Text.Encoding.ASCII.GetBytes(boundary + Environment.NewLine);
                    ms.Write(bb, 0, bb.Length);
                    bb = System.Text.Encoding.UTF8.GetBytes(string.Format("Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"{2}",
                                                                          "file", "tmp.zip", Environment.NewLine));
                    ms.Write(bb, 0, bb.Length);
                    bb = System.Text.Encoding.ASCII.GetBytes(string.Format("Content-Type: {0}{1}{1}",
                                                                           "application/octet-stream",
                                                                           Environment.NewLine));
                    ms.Write(bb, 0, bb.Length);
                    ms.Write(chunk, 0, len);
                    chunk = null;
                }
                #endregion
                bb = System.Text.Encoding.ASCII.GetBytes(Environment.NewLine);
                ms.Write(bb, 0, bb.Length);
                byte[] trailer = System.Text.Encoding.ASCII.GetBytes(boundary + "--");
                ms.Write(trailer, 0, trailer.Length);
                #endregion
                #region Write MemoryStream to Request Stream and Process
                ms.Position = 0;
                wr.ContentLength = ms.Length;
                wr.GetRequestStream().Write(ms.ToArray(), 0, (int)ms.Length);
                bb = null;
                #region Get Response
                using (WebResponse wres = wr.GetResponse())
                {
                    using (System.IO.Stream imgstr = wres.GetResponseStream())
                    {
                        string st = "";
                        System.IO.StreamReader sr = new System.IO.StreamReader(imgstr, System.Text.Encoding.UTF8);
                        st = sr.ReadToEnd();
                        wres.Close();
                        sr.Close();
                        if (st.Trim().ToString() == "1")
                            boo = true;
                        else
                            boo = false;
                    }

                }
                #endregion
                #endregion
            }
            catch
            {
                boo = false;
            }
            finally { wr = null; }
            return boo;
        }

        /// <summary>
        /// Returns the SHA-1 of the first len bytes as uppercase hex with the dashes removed, so
        /// BitConverter's "0A-FF" becomes "0AFF". On any error it returns an empty string.
        /// </summary>
        string GetHash(byte[] chunk, int len)
        {
            try
            {
                using (SHA1Managed sha1 = new SHA1Managed())
                    return BitConverter.ToString(sha1.ComputeHash(chunk, 0, len)).Replace("-", string.Empty);
            }
            catch
            {
                return "";
            }
        }

        #endregion
    }
}
