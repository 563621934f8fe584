/*
 * Serves one connected TCP client over a line-based text protocol, on a background worker that the
 * constructor starts. Each received line is split on "~R~" into a command word and arguments, and
 * ProcessCommand answers it by writing reply lines through the shared writer. A successful AUTH
 * fills a queue with packet texts taken from the export upload folder; FSTART then sends one
 * queued packet per request, and MDATA tells the client whether more remain. An EXIT line, end of
 * stream or a lost connection ends the loop, after which the client and any database handler are
 * released. REGISTER and AUTH may show a modal form on the worker thread before replying.
 */
using WifiSetup = ElbeTor.WifiSetup;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Sockets;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using JalneLia.Import;
using System.Drawing;
using JalneLia.Model;

namespace JalneLia.Class
{
    class WSync
    {
        TcpClient tc;
        /// <summary>
        /// Assigned in bw_DoWork before any command is processed, so every WriteData call made from
        /// ProcessCommand has a writer.
        /// </summary>
        StreamWriter sw;
        WifiSetup wfSetup;
        SyncConfig sConfig;
        /// <summary>
        /// Holds packet contents for this connection between commands: ReadPacket fills it and
        /// FSTART drains it.
        /// </summary>
        Queue<string> pkts = new Queue<string>();
        BackgroundWorker bw;
        /// <summary>
        /// Created lazily by ReadPacket, so it stays null until an AUTH reaches ReadPacket; CMP
        /// passes it to ReadCompanyInfo as it is.
        /// </summary>
        DbHandler dbh;
        msyncMain objMSync;

        /// <summary>
        /// Starts the worker at once, so reading begins as soon as the object exists; the given
        /// client must already be connected.
        /// </summary>
        public WSync(TcpClient tcl, SyncConfig _sConfig, msyncMain _objMsync)
        {
            objMSync = _objMsync;
            tc = tcl;
            sConfig = _sConfig;
            wfSetup = new WifiSetup(sConfig);
            bw = new BackgroundWorker();
            bw.DoWork += bw_DoWork;
            bw.RunWorkerCompleted += bw_RunWorkerCompleted;
            bw.RunWorkerAsync();
        }


        /// <summary>
        /// Closes the client if one is held; the completion handler closes it again when the worker
        /// ends.
        /// </summary>
        public void Destroy()
        {
            if (tc != null)
            {
                tc.Close();
            }
        }

        /// <summary>
        /// Reads one line at a time and handles it synchronously, so a command that shows a form
        /// holds up the next line. An exception from one line is logged and the loop goes on. After
        /// each handled line the loop pauses 500 ms, so it handles at most about two lines per
        /// second.
        /// </summary>
        private void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            StreamReader sr;
            // Reader and writer wrap the same network stream.
            sr = new StreamReader(tc.GetStream());
            sw = new StreamWriter(tc.GetStream());
            while (tc.Connected)
            {
                try
                {
                    string data = sr.ReadLine();
                    if (data != null)
                    {
                        if (data == "EXIT")
                        {
                            break;
                        }
                        ProcessCommand(data);
                    }
                    else
                    {
                        // ReadLine returns null at end of stream, which means the peer closed its
                        // side.
                        break;
                    }
                    Thread.Sleep(500);
                }
                catch (Exception ex)
                {
                    GlobalClass.WriteLog(ex, LogType.Error, sConfig.CompanyPath);
                }

            }
            sr.Close();
            sw.Close();
        }

        /// <summary>
        /// Runs after DoWork returns and releases the database connection manager only when
        /// ReadPacket created a handler.
        /// </summary>
        private void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (tc != null)
            {
                tc.Close();
            }
            if (dbh != null)
            {
                dbh.conManager.Dispose();
            }
        }

        /// <summary>
        /// Arguments are split further on "~C~". For example, "INFO~R~a~C~b~C~u" gives the command
        /// "INFO" and the fields a, b and u, where u is the user id key. A missing field throws an
        /// IndexOutOfRangeException, which the catch below logs, and no reply is sent.
        /// </summary>
        private void ProcessCommand(string data)
        {
            try
            {
                string[] commands = data.Split(new string[] { "~R~" }, StringSplitOptions.None);

                // Only the command word is trimmed and uppercased, so " info" matches INFO, while
                // arguments are compared exactly as received.
                switch (commands[0].Trim().ToUpper())
                {

                    // Stores field 0 with SetSyncUser and field 1 with SetSyncMobile only where
                    // they differ from the stored values, and always replies OK.
                    case "INFO":
                        string userId1 = commands[1].Split(new string[] { "~C~" }, StringSplitOptions.None)[2];
                        if (wfSetup.GetSyncUser(userId1) != commands[1].Split(new string[] { "~C~" }, StringSplitOptions.None)[0])
                        {
                            wfSetup.SetSyncUser(userId1, commands[1].Split(new string[] { "~C~" }, StringSplitOptions.None)[0]);
                        }
                        if (wfSetup.GetSyncMobile(userId1) != commands[1].Split(new string[] { "~C~" }, StringSplitOptions.None)[1])
                        {
                            wfSetup.SetSyncMobile(userId1, commands[1].Split(new string[] { "~C~" }, StringSplitOptions.None)[1]);
                        }

                        WriteData("INFO~R~OK");
                        break;
                    case "REGISTER":
                        string userId = commands[1].Split(new string[] { "~C~" }, StringSplitOptions.None)[2];
                        string lan = "";
                        // Maps the company language id to the code sent in the REGISTER reply;
                        // "03" and "04" both give "2", and any other id leaves it empty.
                        switch (sConfig.CompanyLangId)
                        {
                            case "01":
                                lan = "1";
                                break;
                            case "02":
                                lan = "0";
                                break;
                            case "03":
                                lan = "2";
                                break;
                            case "04":
                                lan = "2";
                                break;
                        }
                        // A user is treated as known when the stored sync user equals field 0;
                        // otherwise the reply waits until an operator closes the modal form.
                        if (wfSetup.GetSyncUser(userId) != commands[1].Split(new string[] { "~C~" }, StringSplitOptions.None)[0])
                        {
                            FrmNewRequest frmNewRequest = new FrmNewRequest(commands[1], sConfig, wfSetup);
                            frmNewRequest.TopMost = true;
                            frmNewRequest.TopLevel = true;
                            // Places the form in the bottom-right corner of the primary screen's
                            // working area.
                            frmNewRequest.Location = new Point(Screen.PrimaryScreen.WorkingArea.Width - frmNewRequest.Width, Screen.PrimaryScreen.WorkingArea.Height - frmNewRequest.Height);

                            if (frmNewRequest.ShowDialog() == DialogResult.OK)
                            {
                                // The reply fields are company name, company guid, year list, user
                                // rights and language code, separated by "~R~".
                                WriteData("REGISTER~R~" + sConfig.CompanyName + "~R~" + sConfig.CompanyGuid + "~R~" + GetWifiYRList() + "~R~" + wfSetup.GetRights(userId) + "~R~" + lan);
                            }
                            else
                            {
                                WriteData("REGISTER~R~FAILED");
                            }
                        }
                        else
                        {
                            WriteData("REGISTER~R~" + sConfig.CompanyName + "~R~" + sConfig.CompanyGuid + "~R~" + GetWifiYRList() + "~R~" + wfSetup.GetRights(userId) + "~R~" + lan);
                        }
                        break;
                    case "CMP":
                        // The argument is a user id; the check passes for any user with a
                        // non-blank stored sync user.
                        if (wfSetup.GetSyncUser(commands[1]).Trim() != "")
                        {
                            Company objCompany = new Company();
                            objCompany.CompanyGuid = sConfig.CompanyGuid;
                            objCompany.CompanyName = sConfig.CompanyName;
                            objCompany.Description = sConfig.CompanyName;
                            objCompany.CompanyLangId = sConfig.CompanyLangId;
                            objCompany.NodeId = sConfig.NodeID;
                            objCompany.SyncDisplayId = sConfig.SyncDisplayID;

                            // ReadCompanyInfo fills the remaining company fields through the ref
                            // parameter before they are sent.
                            GlobalClass.ReadCompanyInfo(dbh, ref objCompany, null);
                            WriteData("CMP~R~" + sConfig.CompanyName + "~R~" + sConfig.CompanyGuid + "~R~" + GetWifiYRList() + "~R~" + objCompany.ReportHeader1 + "~R~" + objCompany.ReportHeader2 + "~R~" + objCompany.PanNo + "~R~" + objCompany.GSTNO + "~R~" + objCompany.AadharNo + "~R~" + objCompany.Address1 + "~R~" + objCompany.Address2 + "~R~" + objCompany.Address3 + "~R~" + objCompany.City + "~R~" + objCompany.Pincode + "~R~" + objCompany.Phone1 + "~R~" + objCompany.Phone2 + "~R~" + objCompany.Mobile1 + "~R~" + objCompany.Mobile2 + "~R~" + objCompany.Email + "~R~" + objCompany.Website);
                        }
                        else
                        {
                            WriteData("CMP~R~FAILED");
                        }
                        break;
                    case "YEAR":
                        if (commands[1] == sConfig.CompanyGuid)
                        {
                            WriteData("YEAR~R~" + GetWifiYRList());
                        }
                        else
                        {
                            WriteData("YEAR~R~FAILED");
                        }
                        break;
                    case "RIGHTS":
                        // Replies with the rights for the given user id without any registration
                        // or company check.
                        WriteData("RIGHTS~R~" + wfSetup.GetRights(commands[1]));
                        break;
                    case "AUTH":
                        // Expects "guid~C~year~C~userid". The checks run in order: registration,
                        // company guid, sync mode, then current year. Mode "A" skips the approval
                        // form.
                        string[] crAu = commands[1].Split(new string[] { "~C~" }, StringSplitOptions.None);
                        if (crAu.Length == 3)
                        {
                        if (wfSetup.UserExist(crAu[2]))
                        {
                            if (crAu[0] == sConfig.CompanyGuid)
                            {
                                if (wfSetup.GetSyncMode(crAu[2]) == "A")
                                {
                                    if (sConfig.CurrentYear == crAu[1])
                                    {
                                        // Refills the queue; the reply is "avail" only if the
                                        // export left at least one file.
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
                                        WriteData("AUTH~R~navail~R~Year mismatch!");
                                    }
                                }
                                else
                                {
                                    Frmnewsyncreq frmAuth = new Frmnewsyncreq(crAu[2], sConfig, wfSetup);
                                    frmAuth.TopMost = true;
                                    frmAuth.TopLevel = true;
                                    frmAuth.Location = new Point(Screen.PrimaryScreen.WorkingArea.Width - frmAuth.Width, Screen.PrimaryScreen.WorkingArea.Height - frmAuth.Height);
                                    
                                    if (frmAuth.ShowDialog() == DialogResult.OK)
                                    {
                                        if (sConfig.CurrentYear == crAu[1])
                                        {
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
                                            WriteData("AUTH~R~navail~R~Year mismatch!");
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
                    // Only acknowledges by asking the client to start a transfer.
                    case "SEND":
                        WriteData("FSTART~R~SEND");
                        break;
                    case "FSTART":
                        // Sends one packet and removes it; on an empty queue, Dequeue throws an
                        // InvalidOperationException, which is logged and leaves no reply. The 100
                        // ms pause comes before FEND marks the end of that packet.
                        WriteData(pkts.Dequeue());
                        Thread.Sleep(100);
                        WriteData("FEND~R~END");
                        break;
                    // Lets the client ask for more: FSTART while packets remain, FINISH once the
                    // queue is empty.
                    case "MDATA":
                        if (pkts.Count > 0)
                        {
                            WriteData("FSTART~R~SEND");
                        }
                        else
                        {
                            WriteData("FINISH~R~CLOSE");
                            pkts.Clear();
                        }
                        break;
                    default:
                        WriteData("ERROR~R~Bad Command");
                        break;
                }
            }
            catch (Exception ex)
            {
                // Logs only the exception message, not the full exception as bw_DoWork does.
                GlobalClass.WriteLog(ex.Message, LogType.Error, sConfig.CompanyPath);
            }
        }


        /// <summary>
        /// Builds "no~Y~start~C~end" for each configured year, joined by "~W~". For example, two
        /// years give "1~Y~s1~C~e1~W~2~Y~s2~C~e2~W~" before trimming, and the last three characters
        /// remove the trailing "~W~". A null date gives empty text between its separators.
        /// </summary>
        private string GetWifiYRList()
        {
            string yearDateList = "";
            for (int x = 0; x < sConfig.Years.Count; x++)
            {
                yearDateList = yearDateList + sConfig.Years[x]._yearNo + "~Y~" + sConfig.Years[x]._fStartDate?.ToString("yyyy-MM-dd") + "~C~" + sConfig.Years[x]._fEndDate?.ToString("yyyy-MM-dd") + "~W~";
            }
            // Each entry is longer than three characters, so this skips only the empty list, which
            // is returned as "".
            if (yearDateList.Length > 3)
            {
                yearDateList = yearDateList.Substring(0, yearDateList.Length - 3);
            }
            return yearDateList;
        }

        /// <summary>
        /// Runs a full export into export.UploadFolder, then queues the text of each file found
        /// there, one file per item. The queue is cleared only when that folder exists; otherwise
        /// earlier items stay. Afterwards, the progress fields on objMSync are reset.
        /// </summary>
        private void ReadPacket()
        {
            if (dbh == null)
            {
                dbh = new DbHandler(sConfig.CompanyPath);
            }

            ExportHandler export = new ExportHandler(sConfig, dbh, objMSync, false);
            string msg = "";
            export.FullPacketRequest(ref msg, "O", "WIFI", false, false, "WIFI");
            if (Directory.Exists(export.UploadFolder))
            {
                pkts.Clear();
                DirectoryInfo dir = new DirectoryInfo(export.UploadFolder);
                foreach (FileInfo file in dir.GetFiles())
                {
                    pkts.Enqueue(File.ReadAllText(file.FullName));
                }
            }
            objMSync.ProgressPersentage = 0;
            objMSync.ProgressPacket = "";
            objMSync.ProgressActivity = "";
        }

        /// <summary>
        /// Flushes after each line so every reply goes out immediately as one complete line.
        /// </summary>
        private void WriteData(string data)
        {
            sw.WriteLine(data);
            sw.Flush();
        }
    }
}
