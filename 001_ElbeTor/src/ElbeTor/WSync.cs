/*
 * Serves one TCP connection from a sync client. A thread started on handleClient.ReadNewData reads
 * from the socket, and hc_eh handles each event it raises as a command line whose fields are
 * separated by "~R~", with sub-fields separated by "~C~". Each reply is written as one line
 * through a StreamWriter on the same network stream. AUTH loads matching DBF rows into the packet
 * list, and then SEND, FSTART and MDATA hand the packets out one at a time, tracked by
 * RecordIndex, writing their statuses back once the last one is acknowledged. That list, the index
 * and the year number are shared between commands, so AUTH must come before any packet transfer.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
namespace ElbeTor
{
    class WSync
    {
        private TcpClient tc = null;
        private handleClient hc;
        /// <summary>
        /// Year number taken from an AUTH request; ReadPacket keeps only rows whose column 1
        /// matches it.
        /// </summary>
        private string yrno = "";
        private StreamWriter sw;
        private DbfFile dbf;
        private DbfRecord dbr;
        /// <summary>
        /// Position in pkts of the packet currently being transferred; ReadPacket resets it and
        /// each MDATA advances it.
        /// </summary>
        private int RecordIndex = 0;
        /// <summary>
        /// Packets selected by ReadPacket; each is marked "S" when the client acknowledges it, and
        /// UpdatePacketStatus writes those marks back.
        /// </summary>
        private List<_packet> pkts = new List<_packet>();

        /// <summary>
        /// hc_eh is subscribed before the thread starts, so the first line read already reaches the
        /// dispatcher; the thread receives the TcpClient as its start argument.
        /// </summary>
        public WSync(TcpClient tcl)
        {
            dbf = new DbfFile();
            tc = tcl;
            hc = new handleClient();
            hc.eh += new EventHandler(hc_eh);
            Thread thrd = new Thread(hc.ReadNewData);
            thrd.Start(tc);
            sw = new StreamWriter(tc.GetStream());
        }
        /// <summary>
        /// Each part is nulled after closing so a second call skips it; any exception is logged
        /// rather than thrown.
        /// </summary>
        public void Destroy()
        {
            try
            {
                if (tc != null)
                {
                    tc.Close();
                    tc = null;
                }
                if (hc != null)
                {
                    hc.Close();
                    hc = null;
                    
                }
                GlobalClass.WriteLog("Destroyed", GlobalClass.wfLogPath);
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog("Destroy:" + ex.Message, GlobalClass.wfLogPath);
            }
        }
        /// <summary>
        /// Rebuilds pkts from a full scan of the table and resets RecordIndex so a transfer starts
        /// at the first packet. Errors are only logged, so a failure partway leaves pkts holding
        /// the rows read so far; the file is closed in every case.
        /// </summary>
        private void ReadPacket()
        {
            try
            {
                RecordIndex = 0;
                pkts.Clear();
                dbf.Open(Path.Combine(GlobalClass.cpath, GlobalClass.dbfname), FileMode.Open);
                dbr = dbf.ReadNext();
                while (dbr != null)
                {
                    // Only column 1 is trimmed, so a year value of " 2 " matches yrno "2", whereas
                    // a column 6 value of "W " does not match "W". The case of columns 6 and 8
                    // does not matter. Column 0 becomes the packet id and column 9 its data.
                    if (dbr[1].Trim() == yrno && dbr[6].ToUpper() == "W" && dbr[8].ToUpper() == "N")
                    {
                        pkts.Add(new _packet(dbr[0], dbr[9]));
                    }
                    dbr = dbf.ReadNext();
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex.Message, GlobalClass.wfLogPath);
            }
            finally
            {
                dbf.Close();
            }
        }
        /// <summary>
        /// Second full scan: each row's column 0 is compared against every packet id, and on a
        /// match that packet's status goes into column 8 through dbf.Update. Rows that share an id
        /// are all updated.
        /// </summary>
        private void UpdatePacketStatus()
        {
            try
            {
                dbf.Open(Path.Combine(GlobalClass.cpath, GlobalClass.dbfname), FileMode.Open);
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
                GlobalClass.WriteLog(ex.Message, GlobalClass.wfLogPath);
            }
            finally
            {
                dbf.Close();
            }
        }
        private void WriteData(string data)
        {
            // Flushing after every line sends each reply at once instead of leaving it in the
            // writer's buffer.
            sw.WriteLine(data);
            sw.Flush();
        }
        void hc_eh(object sender, EventArgs e)
        {
            try
            {
                ReadEventArgs ea=(ReadEventArgs)e;
                // Empty fields are kept, so field positions stay fixed. Only the first field is
                // trimmed and upper-cased to pick the command. A missing field throws out of range
                // and lands in the catch below, which closes the connection.
                string[] cmds = ea.getdata.Trim().Split(new string[] { "~R~" }, StringSplitOptions.None);
                string cmd = cmds[0].Trim().ToUpper();
                switch (cmd)
                {
                    case "INFO":
                        // The "~C~" fields are user, mobile and key, and the key (field 2) is the
                        // lookup id. For "u1~C~m1~C~k1" the key is k1, and u1 and m1 are stored
                        // only when they differ from the stored values.
                        string mobno = cmds[1].Split(new string[] { "~C~" }, StringSplitOptions.None)[2];
                        if (GlobalClass.GetSyncUser(mobno) != cmds[1].Split(new string[] { "~C~" }, StringSplitOptions.None)[0])
                        {
                            GlobalClass.SetSyncUser(mobno, cmds[1].Split(new string[] { "~C~" }, StringSplitOptions.None)[0]);
                        }
                        if (GlobalClass.GetSyncMobile(mobno) != cmds[1].Split(new string[] { "~C~" }, StringSplitOptions.None)[1])
                        {
                            GlobalClass.SetSyncMobile(mobno, cmds[1].Split(new string[] { "~C~" }, StringSplitOptions.None)[1]);
                        }
                        WriteData("INFO~R~OK");
                        break;
                    // The REGISTER fields have the same layout as INFO. When the stored user for
                    // the key already equals field 0, the reply is sent without asking; otherwise
                    // a modal form must be confirmed first.
                    case "REGISTER":
                        string imei = cmds[1].Split(new string[] { "~C~" }, StringSplitOptions.None)[2];
                        if (GlobalClass.GetSyncUser(imei) != cmds[1].Split(new string[] { "~C~" }, StringSplitOptions.None)[0])
                        {
                            Syncfrms.FrmNewRequest frm = new Syncfrms.FrmNewRequest(cmds[1]);
                            frm.TopMost = true;
                            frm.TopLevel = true;
                            // Places the form in the bottom-right corner of the primary screen's
                            // working area.
                            frm.Location = new Point(Screen.PrimaryScreen.WorkingArea.Width - frm.Width, Screen.PrimaryScreen.WorkingArea.Height - frm.Height);
                            if (frm.ShowDialog() == DialogResult.OK)
                            {
                                string y = "";
                                for (int i = 0; i < GlobalClass.cyears.Count; i++)
                                {
                                    string[] str= GlobalClass.cyears[i];
                                    // Each year entry contributes its first two elements joined by
                                    // "~Y~" and ended by "~W~", so the entries {"1","A"} and
                                    // {"2","B"} give "1~Y~A~W~2~Y~B~W~".
                                    y += str[0] + "~Y~" + str[1] + "~W~";
                                }
                                WriteData("REGISTER~R~" + GlobalClass.cname + "~R~" + GlobalClass.cguid + "~R~" + y + "~R~" + GlobalClass.GetRights(imei));
                            }
                            else
                            {
                                WriteData("REGISTER~R~FAILED");
                            }
                        }
                        else
                        {
                            string y = "";
                            for (int i = 0; i < GlobalClass.cyears.Count; i++)
                            {
                                string[] str = GlobalClass.cyears[i];
                                y += str[0] + "~Y~" + str[1] + "~W~";
                            }
                            WriteData("REGISTER~R~" + GlobalClass.cname + "~R~" + GlobalClass.cguid + "~R~" + y + "~R~" + GlobalClass.GetRights(imei));
                        }
                                break;
                    case "CMP":
                        // Field 1 is treated as a key; a non-blank stored user means it is known.
                        // Unlike REGISTER, this reply carries no rights.
                        if (GlobalClass.GetSyncUser(cmds[1]).Trim() != "")
                        {
                            String y = "";
                            for (int i = 0; i < GlobalClass.cyears.Count; i++)
                            {
                                string[] str = GlobalClass.cyears[i];
                                y += str[0] + "~Y~" + str[1] + "~W~";
                            }
                            WriteData("CMP~R~" + GlobalClass.cname + "~R~" + GlobalClass.cguid + "~R~" + y);
                        }
                        else
                        {
                            WriteData("CMP~R~FAILED");
                        }
                        break;
                    case "YEAR":
                        // The year list is only returned when the client sends this company's
                        // guid.
                        if (cmds[1] == GlobalClass.cguid)
                        {
                            string y = "";
                            for (int i = 0; i < GlobalClass.cyears.Count; i++)
                            {
                                string[] str = GlobalClass.cyears[i];
                                y += str[0] + "~Y~" + str[1] + "~W~";
                            }
                            WriteData("YEAR~R~" + y);
                        }
                        else
                        {
                            WriteData("YEAR~R~FAILED");
                        }
                        break;
                    case "RIGHTS":
                        // Rights are returned for any key without a registration or company check.
                        WriteData("RIGHTS~R~" + GlobalClass.GetRights(cmds[1]));
                        break;
                    case "AUTH":
                        // AUTH fields are company guid, year number and key. The checks run in
                        // order: exactly three fields, key registered, guid matches, and then
                        // either sync mode "A" or approval through a modal form.
                        string[] d = cmds[1].Split(new string[] { "~C~" }, StringSplitOptions.None);
                        if (d.Length == 3)
                        {
                            if (GlobalClass.UserExist(d[2]))
                            {
                                if (d[0] == GlobalClass.cguid)
                                {
                                    if (GlobalClass.GetSyncMode(d[2]) == "A")
                                    {
                                        // yrno must be set before ReadPacket because the row
                                        // filter reads it.
                                        yrno = d[1];
                                        ReadPacket();
                                        if (pkts.Count > 0)
                                        {
                                            WriteData("AUTH~R~avail");
                                        }
                                        else
                                        {
                                            WriteData("AUTH~R~navail~R~Data Not Available!");
                                        }
                                    }
                                    else
                                    {
                                        Syncfrms.Frmnewsyncreq frm2 = new Syncfrms.Frmnewsyncreq(d[2]);
                                        frm2.TopMost = true;
                                        frm2.TopLevel = true;
                                        frm2.Location = new Point(Screen.PrimaryScreen.WorkingArea.Width - frm2.Width, Screen.PrimaryScreen.WorkingArea.Height - frm2.Height);
                                        if (frm2.ShowDialog() == DialogResult.OK)
                                        {
                                            yrno = d[1];
                                            ReadPacket();
                                            if (pkts.Count > 0)
                                            {
                                                WriteData("AUTH~R~avail");
                                            }
                                            else
                                            {
                                                WriteData("AUTH~R~navail~R~Data Not Available!");
                                            }
                                        }
                                        else
                                        {
                                            WriteData("AUTH~R~navail~R~Canceled from server!");
                                        }
                                    }
                                }
                                else
                                {
                                    WriteData("AUTH~R~navail~R~Company Mismatch!");
                                }
                            }
                            else
                            {
                                WriteData("AUTH~R~navail~R~Not Registered!");
                            }
                        }
                        else
                        {
                            WriteData("AUTH~R~navail~R~Bad Request");
                        }
                        break;
                    // The transfer is a loop. The client sends SEND and gets FSTART back; each
                    // client FSTART gets one packet followed by FEND; each MDATA acknowledges the
                    // current packet. With two packets: the first MDATA moves the index to 1, and
                    // 2 > 1 so FSTART is sent again; the second moves it to 2, which ends the loop
                    // with FINISH.
                    case "SEND":
                        WriteData("FSTART~R~SEND");
                        break;
                    case "FSTART":
                        // With an empty list, or after the list is cleared, this index throws and
                        // the catch below closes the connection.
                        WriteData(pkts[RecordIndex].PacketData);
                        // Short pause between the packet data and the FEND line.
                        Thread.Sleep(100);
                        WriteData("FEND~R~END");
                        break;
                    case "MDATA":
                        pkts[RecordIndex].PacketStatus = "S";
                        RecordIndex++;
                        if ((pkts.Count) > RecordIndex)
                        {
                            WriteData("FSTART~R~SEND");
                        }
                        else
                        {
                            // FINISH is sent before the statuses are written, so the client is
                            // told to close while the table update is still running.
                            WriteData("FINISH~R~CLOSE");
                            UpdatePacketStatus();
                            pkts.Clear();
                        }
                        break;
                    // Closes the writer and socket and drops the reader reference without calling
                    // its Close; tc keeps its reference and any error is ignored.
                    case "EXIT":
                        try
                        {
                            GlobalClass.WriteLog("Disconnected", GlobalClass.wfLogPath);
                            sw.Close();
                            tc.Close();
                            hc = null;
                            dbr = null;
                        }
                        catch { }
                        break;
                    default:
                        // An unknown command gets an error reply, and the connection stays open.
                        WriteData("ERROR~R~Bed Command");
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any failure while handling a command tears down the socket and the reader and
                // logs only the exception message.
                tc.Close();
                hc.Close();
                hc = null;
                tc = null;
                GlobalClass.WriteLog(ex.Message, GlobalClass.wfLogPath);
            }
        }
    }
}
