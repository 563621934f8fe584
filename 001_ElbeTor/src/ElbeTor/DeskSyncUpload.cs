/*
 * Uploads zip packets listed in a DBF table for one sync id. StartUploading calls ReadPacket to
 * take one untried row. For an upload row it posts the file UpPath\<id>.zip to tempfile.aspx in
 * 512,000-byte chunks and then calls rnfile.aspx with the row's metadata. For a "delmypkt" row it
 * asks clearnodedata.aspx to clear the node's data. Before each upload attempt, CheckFile asks
 * chkfile.aspx how much of the server-side temp file exists and whether its hash matches, so
 * sending either resumes or restarts. Status letters go to column 10 of the row, and messages go
 * to DSLOG.log in cmppath.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Security.Cryptography;
using System.Data;

namespace ElbeTor
{
    class DeskSyncUpload
    {
        private DbfFile dbf;
        private DbfRecord dbr;
        /// <summary>
        /// The single packet being handled. ReadPacket leaving it null ends StartUploading.
        /// </summary>
        private _packet pkts;
        private string yrno = "";
        private string dbf_name = "";
        private string cpath = "";
        private string nid = "";
        private string sid = "";
        private string UpPath = "";
        private string db_date = "";
        private string db_time = "";
        private string db_vinfo = "";
        private string db_action = "";
        private string db_atype = "";
        private string db_code = "";
        private string db_utype = "";
        private string db_ptype = "";
        private string db_pkt_type = "";
        private string db_tnode = "";
        /// <summary>
        /// Row ids already taken in this instance. Without this set, a row marked "E" would be
        /// selected again on every round and the loop would never finish.
        /// </summary>
        private HashSet<string> triedIds = new HashSet<string>();

        /// <summary>
        /// Log file in cmppath; read and status-update errors are written here too.
        /// </summary>
        private string _logpath="";
        
        public DeskSyncUpload(string dbname, string cmppath,string updpath,
                                    string nodeid,string syncid)
        {
            dbf = new DbfFile();
            dbf_name = dbname;
            cpath = cmppath;
            UpPath = updpath;
            nid = nodeid;
            sid = syncid;
            _logpath = Path.Combine(cmppath, "DSLOG.log");
        }

        public void Destroy()
        {
            try
            {
                GlobalClass.currentUpload.Remove(sid);
                pkts = null;
                dbf = null;
                dbr = null;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Takes the first row whose column 10 is "N" or "E", once per run. A "delmypkt" type in column 11 marks
        /// it "X" (clear node data) and skips reading the other fields.
        /// </summary>
        private void ReadPacket()
        {
            try
            {
                dbf.Open(Path.Combine(cpath, dbf_name), FileMode.Open);
                dbr = dbf.ReadNext();

                while (dbr != null)
                {
                    if ((dbr[10].ToUpper() == "N" || dbr[10].ToUpper() == "E") && !triedIds.Contains(dbr[0]))
                    {
                        triedIds.Add(dbr[0]);
                        // The zip path uses the trimmed row id, so an id of "P1  " gives P1.zip
                        // under UpPath.
                        pkts = new _packet(dbr[0], Path.Combine(UpPath, dbr[0].Trim() + ".zip"));
                        // yrno is set for delete rows too, because clearnodedata.aspx also
                        // receives YRNO.
                        yrno = dbr[1];

                        if (dbr[11].ToLower() == "delmypkt")
                        {
                            pkts.PacketType = "X";
                            break;
                        }

                        // These fields persist between rounds and are overwritten only for upload
                        // rows; all of them are sent to rnfile.aspx.
                        db_date = dbr[2];
                        db_time = dbr[3];
                        db_vinfo = dbr[4];
                        db_action = dbr[5];
                        db_atype = dbr[6];
                        db_code = dbr[7];
                        db_utype = dbr[8];
                        db_ptype = dbr[11];
                        db_pkt_type = dbr[13];
                        db_tnode = dbr[14];

                        break;
                    }
                    dbr = dbf.ReadNext();
                }
            }
            catch (System.Exception p)
            {
                GlobalClass.WriteLog(p.Message, _logpath);
            }
            finally
            {
                dbf.Close();
            }
        }

        /// <summary>
        /// Writes the status to column 10 of the first row whose column 0 equals the packet id,
        /// then stops scanning. With no packet it scans the table and changes nothing.
        /// </summary>
        private void UpdatePacketStatus()
        {
            try
            {
                dbf.Open(Path.Combine(cpath, dbf_name), FileMode.Open);
                dbr = dbf.ReadNext();

                while (dbr != null)
                {
                    if (pkts != null)
                    {
                        if (dbr[0] == pkts.PacketID)
                        {
                            dbr[10] = pkts.PacketStatus;
                            dbf.Update(dbr);
                            break;
                        }
                    }
                    dbr = dbf.ReadNext();
                }
            }
            catch (System.Exception o)
            {
                GlobalClass.WriteLog(o.Message, _logpath);
            }
            finally
            {
                dbf.Close();
            }
        }

        private void ChangePacketStatus(string status)
        {
            if (pkts != null)
            {
                pkts.PacketStatus = status;
            }
            UpdatePacketStatus();
        }

        /// <summary>
        /// Runs on the calling thread, one packet per round, until ReadPacket finds no untried row.
        /// pkts is reset to null at the end of every round.
        /// </summary>
        public void StartUploading()
        {
            GlobalClass.currentUpload.Add(sid);

            while (true)
            {
                try
                {
                    ReadPacket();

                    if (pkts != null)
                    {
                        if (pkts.PacketType == "U")
                        {
                            // A missing zip marks the row "D" rather than "E", so ReadPacket,
                            // which takes only "N" or "E", will not pick it again in later runs.
                            if (File.Exists(pkts.PacketData))
                            {
                                ChangePacketStatus("U");
                                GlobalClass.WriteLog("Uploading Started : " + DateTime.Now.ToString(), _logpath);
                                // The server-side temp name is a 32-digit GUID plus .tmp. It is
                                // shared by all retries of this packet, so CheckFile, the chunks
                                // and rnfile.aspx refer to the same file.
                                string flname = Guid.NewGuid().ToString().Replace("-", "") + ".tmp";
                                string param;
                                long uploaded = 0;

                                int max_retries = 5;
                                bool up_success = true;

                                // Up to five attempts; each one asks the server how much is
                                // already stored and continues from there.
                                for (int retry = 0; retry < max_retries; retry++)
                                {
                                    try
                                    {
                                        // CheckFile returns the byte count already stored when its
                                        // hash matches, 0 when nothing usable is reported, or -2
                                        // on a mismatch or failure. After -2 the server copy is
                                        // deleted and, because -2 is not positive, reading starts
                                        // from byte 0.
                                        uploaded = CheckFile(flname, pkts.PacketData, GlobalClass._durl + "chkfile.aspx");
                                        if (uploaded == -2)
                                        {
                                            DeleteFile(flname, GlobalClass._durl + "chkfile.aspx");
                                        }

                                        // The whole file is loaded into memory, and chunks are
                                        // read from that copy.
                                        using (MemoryStream inputStream = new MemoryStream(File.ReadAllBytes(pkts.PacketData)))
                                        {
                                            if (uploaded > 0)
                                            {
                                                // Skipping the stored bytes: with 1,024,000 bytes on
                                                // the server, reading starts at the third
                                                // 512,000-byte chunk.
                                                inputStream.Position = uploaded;
                                            }
                                            byte[] chunk = new byte[512 * 1000];
                                            // retries counts failed chunk posts in this attempt. A
                                            // failure rewinds Position by the bytes just read, so
                                            // the same chunk is sent again.
                                            int retries = 5, read;
                                            while ((read = inputStream.Read(chunk, 0, chunk.Length)) > 0)
                                            {
                                                // Each chunk carries the SHA-1 of its own bytes as
                                                // hasval.
                                                param = "fname~C~" + flname + "~R~hasval~C~" + GetHash(chunk, read);
                                                if (!UploadChunk(chunk, read, param, GlobalClass._durl + "tempfile.aspx"))
                                                {
                                                    inputStream.Position -= read;
                                                    retries--;
                                                }
                                                else
                                                {
                                                    up_success = true;
                                                }
                                                // After five failed chunk posts, the attempt stops
                                                // with up_success false and the outer loop tries
                                                // again.
                                                if (retries == 0)
                                                {
                                                    up_success = false;
                                                    break;
                                                }
                                            }
                                        }
                                        if (up_success)
                                        {
                                            break;
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                                // rnfile.aspx receives the temp name, the ids, the year, the SHA-1
                                // of the whole local zip and the row's metadata. Only a reply of
                                // exactly "111" marks the row "S"; anything else marks it "E".
                                if (up_success)
                                {
                                    string rptxt = MR.HttpPOST(GlobalClass._durl + "rnfile.aspx", "fname~C~" + flname + "~R~NID~C~" + nid +
                                                        "~R~SYNCID~C~" + sid + "~R~YRNO~C~" + yrno +
                                                        "~R~SHA1~C~" + MR.GetFileHash(pkts.PacketData) + "~R~PTYP~C~" + db_ptype +
                                                        "~R~PDATE~C~" + db_date + "~R~PTIME~C~" + db_time + "~R~VINFO~C~" + db_vinfo +
                                                        "~R~ANAME~C~" + db_action + "~R~ATYP~C~" + db_atype + "~R~CODE~C~" + db_code +
                                                        "~R~UTYP~C~" + db_utype + "~R~PKTTYP~C~" + db_pkt_type +
                                                        "~R~TNODES~C~" + db_tnode, "", "");
                                    if (rptxt == "111")
                                    {
                                        ChangePacketStatus("S");
                                        GlobalClass.WriteLog("Uploading Success : " + DateTime.Now.ToString(), _logpath);
                                    }
                                    else
                                    {
                                        ChangePacketStatus("E");
                                        GlobalClass.WriteLog("Uploading Error (Rename) : " + rptxt, _logpath);

                                    }
                                }
                                else
                                {
                                    ChangePacketStatus("E");
                                    GlobalClass.WriteLog("Uploading Error : Failed to connect to server", _logpath);
                                }
                            }
                            else
                            {
                                ChangePacketStatus("D");
                                GlobalClass.WriteLog("Uploading Error : File not found", _logpath);
                            }
                        }
                        else if (pkts.PacketType == "X")
                        {
                            // A delete row has no file to send. A "111" reply marks it "S", and
                            // any other reply marks it "E".
                            if (MR.HttpPOST(GlobalClass._durl + "clearnodedata.aspx",
                                "NID~C~" + nid + "~R~SYNCID~C~" + sid + "~R~YRNO~C~" + yrno,
                                "", "") == "111")
                            {
                                ChangePacketStatus("S");
                            }
                            else
                            {
                                ChangePacketStatus("E");
                            }
                        }
                    }
                    else
                    {
                        // ReadPacket left pkts null, so no untried row remains; the loop ends and
                        // the exit is logged.
                        break;
                    }
                }
                catch (System.Exception p)
                {
                    // The row is marked "E" only when a packet had been read before the exception;
                    // otherwise nothing is written to the table.
                    if (pkts != null)
                    {
                        GlobalClass.WriteLog(p.Message + " : " + DateTime.Now.ToLongDateString(), _logpath);
                        ChangePacketStatus("E");
                    }
                }
                finally
                {
                    // Resetting here means only the next ReadPacket decides whether the loop
                    // continues.
                    pkts = null;
                }
            }
            GlobalClass.WriteLog("Thread Exited : " + DateTime.Now.ToLongDateString(), _logpath);
        }

        /// <summary>
        /// Posts info=length for flname and expects "&lt;length&gt;#&lt;hash&gt;", for example
        /// "512000#AB12...". It compares that hash with the SHA-1 of the first length bytes of the
        /// local file. It returns the length on a match, 0 for any other reply shape or a length
        /// that is not positive, and -2 on a hash mismatch or any exception.
        /// </summary>
        private long CheckFile(string flname, string flpath, string wAddress)
        {
            long ans = 0;
            try
            {
                string resp = MR.HttpPOST(wAddress, "fname~C~" + flname + "~R~info~C~length", "", "").Trim();
                string[] rvals = resp.Split('#');
                if (rvals.Length == 2)
                {
                    long.TryParse(rvals[0], out ans);
                    if (ans > 0)
                    {
                        using (System.IO.FileStream fstr = new System.IO.FileStream(flpath, FileMode.Open, FileAccess.Read))
                        {
                            byte[] rdata = new byte[ans];
                            fstr.Read(rdata, 0, rdata.Length);
                            if (GetHash(rdata, ((int)ans)) != rvals[1])
                            {
                                ans = -2;
                            }
                            fstr.Close();
                        }
                    }
                }
            }
            catch
            {
                ans = -2;
            }
            return ans;
        }

        /// <summary>
        /// Asks the server up to three times to delete flname. It stops at the first reply that
        /// parses as 1 and returns whether that happened.
        /// </summary>
        private bool DeleteFile(string flname, string wAddress)
        {
            bool ans = false;
            for (int i = 0; i < 3; i++)
            {
                int del = 0;
                try
                {
                    int.TryParse(MR.HttpPOST(wAddress, "fname~C~" + flname + "~R~opr~C~delete", "", ""), out del);
                }
                catch
                {
                    del = 0;
                }
                if (del == 1)
                {
                    ans = true;
                    break;
                }
            }
            return ans;
        }

        /// <summary>
        /// Builds a multipart/form-data body in memory. Each "name~C~value" pair from param, split
        /// on "~R~", becomes a text field, followed by a file part with a random .zip filename
        /// holding the first len bytes of chunk. Returns true only when the trimmed reply is "1";
        /// any exception gives false.
        /// </summary>
        private bool UploadChunk(byte[] chunk, int len, string param, string wAddress)
        {
            bool ans = false;

            HttpWebRequest mip = (HttpWebRequest)WebRequest.Create(wAddress);

            try
            {
                string[] rvs = param.Split(new string[] { "~R~" }, StringSplitOptions.None);
                mip.Method = "POST";
                mip.Proxy = null;
                mip.KeepAlive = false;
                mip.AllowWriteStreamBuffering = false;
                mip.UserAgent = "Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 6.0)";
                MemoryStream ms = new MemoryStream();
                string boun = Guid.NewGuid().ToString();
                mip.ContentType = "multipart/form-data;Charset=UTF-8; boundary=" + boun;

                string bound = "--" + boun;
                byte[] boundary1 = Encoding.ASCII.GetBytes(bound + Environment.NewLine);
                ms.Write(boundary1, 0, boundary1.Length);
                for (int i = 0; i < rvs.Length; i++)
                {
                    string[] rpvs = rvs[i].Split(new string[] { "~C~" }, StringSplitOptions.None);
                    // Pieces that do not split into exactly a name and a value are skipped.
                    if (rpvs.Length == 2)
                    {
                        //and write out the headers[]
                        byte[] chdr1 = Encoding.ASCII.GetBytes(string.Format("Content-Disposition: form-data; name=\"{0}\"{1}{1}", rpvs[0], Environment.NewLine));
                        ms.Write(chdr1, 0, chdr1.Length);
                        byte[] chd1 = Encoding.UTF8.GetBytes(rpvs[1] + Environment.NewLine);
                        ms.Write(chd1, 0, chd1.Length);

                        byte[] boundary = Encoding.ASCII.GetBytes(bound + Environment.NewLine);
                        ms.Write(boundary, 0, boundary.Length);
                    }
                }           

                // With len 0, no file part is written and only the text fields are sent.
                if (len > 0)
                {
                    byte[] boundary2 = Encoding.ASCII.GetBytes(bound + Environment.NewLine);
                    ms.Write(boundary2, 0, boundary2.Length);

                    //and write out the headers[]
                    byte[] chdr = Encoding.UTF8.GetBytes(string.Format("Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"{2}", "file", Guid.NewGuid().ToString() + ".zip", Environment.NewLine));
                    ms.Write(chdr, 0, chdr.Length);
                    byte[] chd = Encoding.ASCII.GetBytes(string.Format("Content-Type: {0}{1}{1}", "application/octet-stream", Environment.NewLine));
                    ms.Write(chd, 0, chd.Length);

                    ms.Write(chunk, 0, len);
                    // This only drops the method's own reference; the caller's buffer is untouched
                    // and reused for the next chunk.
                    chunk = null;
                }

                byte[] form = Encoding.ASCII.GetBytes(Environment.NewLine);
                ms.Write(form, 0, form.Length);

                //and write out the footer
                byte[] footer = Encoding.ASCII.GetBytes(bound + "--");
                ms.Write(footer, 0, footer.Length);

                // pass the values to the connection object
                ms.Position = 0;
                // ContentLength is set before GetRequestStream because write-stream buffering is
                // turned off.
                mip.ContentLength = ms.Length;
                mip.GetRequestStream().Write(ms.ToArray(), 0, (int)ms.Length);

                // get the response stream
                using (WebResponse response = mip.GetResponse())
                {
                    using (Stream receivedStream = response.GetResponseStream())
                    {
                        StreamReader stream_read = new StreamReader(receivedStream, Encoding.UTF8);

                        string result = stream_read.ReadToEnd();

                        response.Close();
                        stream_read.Close();

                        ans = result.Trim().ToString() == "1";
                    }
                }                      
            }
            catch
            {
                ans = false;
            }
            return ans;
        }

        /// <summary>
        /// Returns the SHA-1 of chunk's first len bytes as uppercase hex without dashes, the form
        /// CheckFile compares with the server's hash. Returns "" on any exception.
        /// </summary>
        private string GetHash(byte[] chunk, int len)
        {
            try
            {
                using (var sha = new SHA1Managed())
                {
                    return BitConverter.ToString(sha.ComputeHash(chunk, 0, len)).Replace("-", string.Empty);
                }
            }
            catch
            {
                return "";
            }
        }
    }
}
