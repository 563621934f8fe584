/*
 * Uploads pending rows of a DBF table for one sync id to semiupload.php. StartUploading calls
 * ReadPacket to pick one untried row for the year. It writes the packet's PacketData to a temp
 * file, encrypts it with GlobalClass.enkey, zips it into mirupdsemi.zip in the temp folder, and
 * posts the archive with its SHA-1 hash. Status letters go back to column 8 of the row through
 * ChangePacketStatus, and progress text goes to GlobalClass.updprogress under a key made fresh
 * each round. The loop ends once ReadPacket finds no row it has not already tried.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Security.Cryptography;
using ICSharpCode.SharpZipLib.Zip;

namespace ElbeTor
{
    class AndrSyncUpload
    {
        private DbfFile dbf;
        private DbfRecord dbr;
        private string yrno = "";
        private string dbf_name = "";
        private string cpath = "";
        private string nid = "";
        private string sid = "";
        private string semi_tbl_name = "";
        private string tnode_id = "";
        private string ver_info = "";
        private string cguid = "";
        /// <summary>
        /// Row ids already handed out by ReadPacket on this instance. Without this set, a row left
        /// at "E" after a failure would be picked again on every round and the loop would never
        /// end.
        /// </summary>
        private HashSet<string> triedIds = new HashSet<string>();
        
        /// <summary>
        /// Holds at most one packet, because ReadPacket stops at the first match. The loops over it
        /// work for any count.
        /// </summary>
        private List<_packet> pkts = new List<_packet>();
        /// <summary>
        /// The archive being built. Open, AddFile and Close share it, and Close sets it back to
        /// null.
        /// </summary>
        private ZipFile zf;

        public AndrSyncUpload(string yr_no, string dbname, string cmppath, string nodeid,string syncid,string cgid)
        {
            dbf = new DbfFile();
            yrno = yr_no;
            dbf_name = dbname;
            cpath = cmppath;
            nid = nodeid;
            sid = syncid;
            cguid = cgid;
        }

        public void Destroy()
        {
            try
            {
                GlobalClass.AndrcurrentUpload.Remove(sid);
                pkts.Clear();
                // pkts and dbf are nulled here, so Destroy belongs after StartUploading has
                // returned, not while it runs.
                pkts = null;
                dbf = null;
                dbr = null;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Picks the first row whose column 1 equals the year, column 6 is "S" and column 8 is "N"
        /// (new) or "E" (error), once per run, so failed packets are retried on the next run.
        /// </summary>
        private void ReadPacket()
        {
            try
            {
                // Clearing first leaves pkts empty whenever no row qualifies, which StartUploading
                // takes as the signal to stop.
                pkts.Clear();
                dbf.Open(Path.Combine(cpath, dbf_name), FileMode.Open);
                dbr = dbf.ReadNext();

                while (dbr != null)
                {
                    if (dbr[1].Trim() == yrno && dbr[6].ToUpper() == "S")
                    {
                        if ((dbr[8].ToUpper() == "N" || dbr[8].ToUpper() == "E") && !triedIds.Contains(dbr[0]))
                        {
                            // The id is recorded before any upload is tried, so even a row that
                            // fails with an exception comes up at most once per instance.
                            triedIds.Add(dbr[0]);
                            // The table name and target node come from the chosen row and are sent
                            // as TBL and TNODES with the upload.
                            semi_tbl_name = dbr[5];
                            tnode_id = dbr[11];
                            pkts.Add(new _packet(dbr[0], dbr[9]));

                            break;
                        }
                    }
                    dbr = dbf.ReadNext();
                }
            }
            catch (System.Exception)
            {
                
            }
            finally
            {
                // The table is closed whether or not a row was found, so UpdatePacketStatus can
                // open it again.
                dbf.Close();
            }
        }

        /// <summary>
        /// Rescans the whole table and writes each held packet's status into column 8 of every row
        /// whose column 0 equals its PacketID exactly, without trimming.
        /// </summary>
        private void UpdatePacketStatus()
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
            catch (System.Exception)
            {
                
            }
            finally
            {
                dbf.Close();
            }
        }

        /// <summary>
        /// Sets the status on every held packet before saving, so the packets in memory and the
        /// table agree.
        /// </summary>
        private void ChangePacketStatus(string status)
        {
            for (int i = 0; i < pkts.Count; i++)
            {
                pkts[i].PacketStatus = status;
            }
            UpdatePacketStatus();
        }

        /// <summary>
        /// Loops until no pending packet is left that this run has not tried yet; each round has its
        /// own progress entry keyed by a new GUID.
        /// </summary>
        public void StartUploading()
        {
            GlobalClass.AndrcurrentUpload.Add(sid);

            while (true)
            {
                // A fresh 32-digit uppercase hex key per round gives each round its own progress
                // entry.
                string id = Guid.NewGuid().ToString().Replace("-", "").ToUpper();

                try
                {
                    ReadPacket();
                    if (pkts.Count > 0)
                    {
                        GlobalClass.updprogress.Remove(id);
                        // Progress text is a message and a percentage joined by "~R~".
                        GlobalClass.updprogress.Add(id, "Creating file...~R~0");

                        string tm_dir = System.Environment.GetEnvironmentVariable("temp");
                        // A leftover archive is removed first. Otherwise Open would reopen the old
                        // non-empty file and add entries to it.
                        if (File.Exists(Path.Combine(tm_dir, "mirupdsemi.zip")))
                        {
                            File.Delete(Path.Combine(tm_dir, "mirupdsemi.zip"));
                        }
                        if (Open(Path.Combine(tm_dir, "mirupdsemi.zip"), ""))
                        {
                            for (int i = 0; i < pkts.Count; i++)
                            {
                                // Each packet is written in plain text as i.mir, encrypted to
                                // ei.mir, and the encrypted copy is stored in the archive as
                                // i.mir. For the first packet that is 0.mir, e0.mir and the
                                // archive entry 0.mir.
                                File.WriteAllText(Path.Combine(tm_dir, i.ToString() + ".mir"),pkts[i].PacketData);
                                MR.WFA_EncryptFile(Path.Combine(tm_dir, i.ToString() + ".mir"),Path.Combine(tm_dir, "e"+i.ToString() + ".mir"),GlobalClass.enkey);
                                if (!AddFile(Path.Combine(tm_dir, "e" + i.ToString() + ".mir"), i.ToString() + ".mir"))
                                {
                                    // An incomplete archive is discarded so the packet keeps its status.
                                    Close();
                                    File.Delete(Path.Combine(tm_dir, "mirupdsemi.zip"));
                                    break;
                                }
                            }

                            // After a failed add this second Close does nothing, because zf is
                            // already null.
                            Close();
                            try
                            {
                                // File.Delete does not throw for a missing file, so this cleanup
                                // also works after a failed add.
                                for (int i = 0; i < pkts.Count; i++)
                                {
                                    File.Delete(Path.Combine(tm_dir, i.ToString() + ".mir"));
                                    File.Delete(Path.Combine(tm_dir, "e" + i.ToString() + ".mir"));
                                }
                            }
                            catch
                            {

                            }
                        }
                        if (File.Exists(Path.Combine(tm_dir, "mirupdsemi.zip")))
                        {
                            // The row is marked "U" in the table before the first post.
                            ChangePacketStatus("U");
                            GlobalClass.updprogress[id] = "Connecting to server...~R~0";
                            // One upload name, a GUID plus .zip, is reused for all five attempts.
                            string flname = Guid.NewGuid().ToString().Replace("-", "").ToUpper() + ".zip";
                            // Up to five attempts. A reply of exactly "111" marks the row "S" and
                            // stops. Any other reply, or an exception, marks it "E" and tries
                            // again, so a later success overwrites an earlier "E".
                            for (int i = 0; i < 5; i++)
                            {
                                try
                                {
                                    // VINFO carries ver_info, which nothing in this class assigns,
                                    // so it is sent as an empty string. DEVICE is always "MIR".
                                    string pst_results = MR.HttpPOST(GlobalClass._url+"semiupload.php", "NID~C~" + nid + "~R~SYNCID~C~" + sid + "~R~YRNO~C~" + yrno +
                                                                                             "~R~SHA1~C~" + MR.GetFileHash(Path.Combine(tm_dir, "mirupdsemi.zip")) + "~R~VINFO~C~" + ver_info + 
                                                                                             "~R~CGUID~C~" + cguid +
                                                                                             "~R~TBL~C~" + semi_tbl_name + "~R~DEVICE~C~" + "MIR" + "~R~" + 
                                                                                             "TNODES~C~" + tnode_id, flname, Path.Combine(tm_dir, "mirupdsemi.zip"));
                                    if (pst_results == "111")
                                    {
                                        ChangePacketStatus("S");
                                        GlobalClass.updprogress[id] = "Synchronization Completed.~R~100";

                                        break;
                                    }
                                    else
                                    {
                                        ChangePacketStatus("E");
                                        GlobalClass.updprogress[id] = "Synchronization Error.~R~100";
                                    }
                                }
                                catch
                                {
                                    ChangePacketStatus("E");
                                    GlobalClass.updprogress[id] = "Synchronization Error.~R~100";
                                }
                            }
                            // The progress entry is removed right after the attempts, whatever the
                            // outcome.
                            GlobalClass.updprogress.Remove(id);
                            File.Delete(Path.Combine(tm_dir, "mirupdsemi.zip"));
                        }
                    }
                    else
                    {
                        // No untried row is left, so the loop ends. The sync id stays in
                        // AndrcurrentUpload until Destroy removes it.
                        GlobalClass.updprogress.Remove(id);
                        break;
                    }
                }
                catch (System.Exception)
                {
                    // A row is marked "E" here only when a packet was read; an empty pkts means
                    // the failure came before any row was chosen.
                    if (pkts.Count > 0)
                    {
                        GlobalClass.updprogress[id] = "Synchronization Error.~R~100";
                        ChangePacketStatus("E");
                    }
                }
                finally
                {
                    // Clearing in finally makes every round start without a packet.
                    pkts.Clear();
                }
                System.Threading.Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Closes any open archive first. It then creates a new archive when the file is missing or
        /// zero-length, and opens the existing one otherwise. Returns false on any exception.
        /// </summary>
        private bool Open(string file_name, string password)
        {
            try
            {
                if (zf != null) Close();

                if (File.Exists(file_name))
                {
                    if (new FileInfo(file_name).Length == 0)
                    {
                        zf = ZipFile.Create(file_name);
                        zf.Password = password;
                    }
                    else
                    {
                        zf = new ZipFile(file_name);
                        zf.Password = password;
                    }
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
        /// Adds one file under the entry name key, or under the file's own name when key is blank,
        /// and commits at once. Returns false when no archive is open, the file is missing, or
        /// anything throws.
        /// </summary>
        private bool AddFile(string filename, string key)
        {
            try
            {
                if (zf == null || File.Exists(filename) == false) return false;

                string fname = "";
                if (key.Trim() != "")
                {
                    fname = key;
                }
                else
                {
                    fname = Path.GetFileName(filename);
                }

                // Add needs an update in progress. CommitUpdate below ends it, so each call begins
                // a new one.
                if (zf.IsUpdating == false) zf.BeginUpdate();
                zf.Add(filename, fname);

                zf.CommitUpdate();

                return true;
            }
            catch
            {
                return false;
            }
        }

        private void Close()
        {
            try
            {
                // The early return still runs the finally, so an archive with no pending update is
                // closed too.
                if (zf == null || zf.IsUpdating == false) return;
                zf.CommitUpdate();
            }
            catch
            {
            }
            finally
            {
                try
                {
                    if (zf != null) zf.Close();
                    zf = null;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Returns the SHA-1 of the first len bytes as uppercase hex without dashes, or "" on any
        /// exception.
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
