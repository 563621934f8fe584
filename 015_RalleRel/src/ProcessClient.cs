/*
 * Wraps one TcpClient connection: a BackgroundWorker loop reads framed packets from its stream and
 * raises events, while the send methods write the same framing. Each packet is a header (read here
 * as 12 bytes, decoded by Globalclass into body length, message type and file-data flag) followed
 * by the body. A file travels as a ~FLSTART~ command, one file-data packet of raw bytes, then
 * ~FLEND~ and ~FLEVENT~ commands, with the receiver holding the target file open in rFs between
 * them. Call Start after construction; Stop ends the loop, and OnDisconnected fires once the
 * worker finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.Threading;
using System.ComponentModel;
using System.IO;

namespace RalleRel
{
    class ProcessClient
    {
        /// <summary>
        /// Closed and set to null by whichever path first finds that the peer has gone.
        /// </summary>
        public TcpClient TcpConnection;
        /// <summary>
        /// Taken once in the constructor and shared by the worker's reads and the callers' writes.
        /// </summary>
        private NetworkStream sr;
        /// <summary>
        /// Caller-chosen identifier passed back in every event, so one handler can serve several
        /// clients.
        /// </summary>
        private int id;
        public delegate void OnDataGet(int id, String msg);
        public event OnDataGet OnDataRead;
        public delegate void OnDisconnect(int id);
        public event OnDisconnect OnDisconnected;
        public delegate void OnErrorA(int id, String msg);
        public event OnErrorA OnError;
        /// <summary>
        /// Checked on each pass of the read loop; Stop clears it.
        /// </summary>
        private Boolean running = true;
        BackgroundWorker bw = new BackgroundWorker();
        /// <summary>
        /// Receive-side file, kept open from a ~FLSTART~ command until the matching ~FLEND~;
        /// file-data packets in between are written into it.
        /// </summary>
        private FileStream rFs;
        /// <summary>
        /// Holds the body of the packet currently being read; it is replaced for each packet and
        /// closed once that packet is processed.
        /// </summary>
        private MemoryStream ms;

        /// <summary>
        /// Folder for received files; an empty value means the current directory (see
        /// GetReceivePath).
        /// </summary>
        private string rFolder = "";
        /// <summary>
        /// The stream is taken here, so tcl must already be connected; the worker is wired up but
        /// does not run until Start.
        /// </summary>
        public ProcessClient(TcpClient tcl, int cid, int bufSize,string rPath="")
        {
            TcpConnection = tcl;
            id = cid;
            rFolder = rPath;
            sr = TcpConnection.GetStream();
            bw.DoWork += new DoWorkEventHandler(bw_DoWork);
            bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);           
        }
        public void Start()
        {
            
            bw.RunWorkerAsync();
        }
        /// <summary>
        /// Clears the flag, then sleeps just over a second so the worker loop can see it before the
        /// connection is closed.
        /// </summary>
        public void Stop()
        {
            running = false;
            Thread.Sleep(1050);
            if (TcpConnection != null)
                TcpConnection.Close();
        }
        /// <summary>
        /// Encodes data as UTF-8 and writes a header carrying the byte length, type and flag, then
        /// the bytes themselves; "hé" is 3 bytes, so its header carries length 3. If the peer is
        /// gone, the connection is closed and nulled and false is returned, and any write exception
        /// also gives false.
        /// </summary>
        public Boolean SendData(String data, int msgType, int IsFileData)
        {
            Boolean res = true;
            try
            {
                if (IsConnected())
                {
                    if (sr.CanWrite)
                    {
                        byte[] sData = Encoding.UTF8.GetBytes(data);
                        byte[] phData = Globalclass.GeneratePacketHeader(sData.Length, msgType, IsFileData);
                        sr.Write(phData, 0,phData.Length);
                        sr.Write(sData, 0, sData.Length);         
                        res = true;
                    }
                }
                else
                {
                    TcpConnection.Close();
                    TcpConnection = null;
                    res = false;
                }
            }
            catch (Exception)
            {
                res = false;
            }

            return res;
        }
        /// <summary>
        /// Plain text uses message type 0 with no file-data flag, which the receiver passes to
        /// OnDataRead as it is.
        /// </summary>
        public Boolean Send(String data)
        {
            return SendData(data, 0, 0);
        }
        /// <summary>
        /// Sends a ~FLSTART~ command with only the file's name (no directory), then a type 1, flag
        /// 1 header with the file length followed by the raw bytes, then ~FLEND~ and ~FLEVENT~.
        /// Returns true once these steps finish without an exception; a missing file returns false
        /// and sends nothing.
        /// </summary>
        public Boolean SendFile(String file)
        {
            Boolean res = false;
            FileStream sFs=null;
            try
            {
                if (File.Exists(file))
                {
                    SendData("~FLSTART~" + Path.GetFileName(file), 1, 0);
                    sFs = File.OpenRead(file);

                    if(sFs.CanRead)
                    {
                        // The header goes out on its own because the body is streamed by CopyTo
                        // rather than held as one array.
                        SendByte(Globalclass.GeneratePacketHeader((int)sFs.Length, 1, 1));
                        if (IsConnected() && sr.CanWrite)
                        {
                            sFs.CopyTo(sr);
                        }
                    }
                    sFs.Close();
                    sFs = null;
                    SendData("~FLEND~" + Path.GetFileName(file), 1, 0);
                    SendData("~FLEVENT~" + Path.GetFileName(file), 1, 0);
                    res = true;
                }
            }
            catch (Exception)
            {
                // The file is closed on both the exception and finally paths; setting it to null
                // after each close stops the later path from closing it a second time.
                if (sFs != null)
                {
                    sFs.Close();
                    sFs = null;
                }
            }
            finally
            {
                if (sFs != null)
                {
                    sFs.Close();
                    sFs = null;
                }
            }
            return res;
        }
        /// <summary>
        /// Writes raw bytes with no header, with the same connection handling and return values as
        /// SendData.
        /// </summary>
        public Boolean SendByte(byte[] msg)
        {
            Boolean res = true;
            try
            {
                if (IsConnected())
                {
                    if (sr.CanWrite)
                    {
                        sr.Write(msg, 0, msg.Length);
                        res = true;
                    }
                }
                else
                {
                    TcpConnection.Close();
                    TcpConnection = null;
                    res = false;
                }
            }
            catch (Exception)
            {
                res = false;
            }

            return res;
        }

        /// <summary>
        /// Runs after bw_DoWork leaves its loop, whether through Stop or a detected disconnect.
        /// </summary>
        private void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Invoke event if some one is listening
            if (OnDisconnected != null)
            {
                OnDisconnected(id);
            }
        }

        /// <summary>
        /// Polls instead of blocking: a header is read only once more than 12 bytes are buffered,
        /// and ReadFullPacket then consumes that packet's body before the loop looks for the next
        /// header. An exception while still connected is reported through OnError and the loop
        /// carries on; if the connection is gone, it is closed and the loop ends.
        /// </summary>
        private void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            
            byte[] sBuf = new byte[12];
            while (running)
            {
                try
                {
                    if (IsConnected())
                    {
                        if (TcpConnection.Available>12)
                        {
                            // The header is read into the reused 12-byte buffer, and
                            // GetPacketHeader turns it into the int array whose element 0 is used
                            // as the body length.
                            sr.Read(sBuf, 0, sBuf.Length);                            
                            ReadFullPacket(Globalclass.GetPacketHeader(sBuf));                            
                        }
                    }
                    else
                    {
                        TcpConnection.Close();
                        TcpConnection = null;
                        break;
                    }
                    
                }
                catch (Exception ex)
                {
                    if (!IsConnected())
                    {
                        TcpConnection.Close();
                        TcpConnection = null;
                        break;
                    }

                    if (OnError != null)
                    {
                        OnError(id, ex.Message);
                    }
                }
            }
            sBuf = null;
        }
        /// <summary>
        /// Copies pHeader[0] body bytes into a new MemoryStream without reading past them, so the
        /// next packet's header stays in the socket, and then dispatches the packet. Exceptions
        /// here, including those from ProcessPacket, are swallowed.
        /// </summary>
        private void ReadFullPacket(int[] pHeader)
        {
            try
            {
                if (ms != null)
                    ms.Close();
                ms = new MemoryStream(pHeader[0]);
                int sBufLen = 0;
                while (sBufLen < pHeader[0])
                {
                    if (!IsConnected())
                    {
                        
                        TcpConnection.Close();
                        TcpConnection = null;
                        break;
                    }
                    if (TcpConnection.Available > 0)
                    {
                        int bufLen = TcpConnection.Available;
                        // Caps the read at what the packet still needs: with length 100, 70
                        // already read and 50 available, bufLen becomes 30.
                        if ((sBufLen + TcpConnection.Available) > pHeader[0])
                        {
                            bufLen = pHeader[0] - sBufLen;
                        }
                        byte[] sBuf = new byte[bufLen];
                        sr.Read(sBuf, 0, bufLen);
                        ms.Write(sBuf, 0, bufLen);
                        sBufLen += bufLen;
                        sBuf = null;
                    }
                }
                ProcessPacket(pHeader);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Dispatches on the header: type 0 is text for OnDataRead; any other type with flag 0 is a
        /// command; any other type with a nonzero flag is file data written to rFs. For ~FLSTART~,
        /// Substring(9) strips the 9-character marker to leave the file name and reports the start
        /// time, and ~FLEND~ closes the file. Other commands, including ~FLEVENT~, reach OnDataRead
        /// unchanged.
        /// </summary>
        private void ProcessPacket(int[] pHeader)
        {
            try
            {
                if (pHeader[1] == 0)
                {
                    OnDataRead(id, Encoding.UTF8.GetString(ms.ToArray()));
                }
                else
                {
                    if (pHeader[2] == 0)
                    {
                        String command = Encoding.UTF8.GetString(ms.ToArray());
                        if (command.StartsWith("~FLSTART~"))
                        {
                            // A name that resolves outside the receive folder makes GetReceivePath
                            // throw; the outer catch swallows it, so no file is opened.
                            rFs = File.Create(GetReceivePath(command.Substring(9)));
                            OnDataRead(id, "FLSTART : " + DateTime.Now.ToString());
                        }
                        else if (command.StartsWith("~FLEND~"))
                        {
                            rFs.Close();
                            OnDataRead(id, "FLEND : " + DateTime.Now.ToString());
                            rFs = null;
                        }
                        else
                        {
                            OnDataRead(id, command);
                        }

                        command = null;
                    }
                    else
                    {                        
                        try
                        {
                            // Write failures are ignored, for example when file data arrives while
                            // no file is open.
                            ms.WriteTo(rFs);
                        }
                        catch (Exception)
                        {
                        }
                    }                    
                }              
                // Closing and nulling here leaves ms empty until ReadFullPacket creates the next
                // one.
                ms.Close();
                ms = null;
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Uses the same dispatch as ProcessPacket but works on an object array from
        /// Globalclass.ToData, with element 0 used as the length, 1 as the type, 2 as the flag and
        /// 3 as the payload (a string or a byte array). Unlike ProcessPacket, it raises no event
        /// for ~FLSTART~ or ~FLEND~.
        /// </summary>
        private void ProcessData(byte[] byteData)
        {
            try
            {
                object[] rData = Globalclass.ToData(byteData);

                if ((int)rData[1] == 0)
                {
                    OnDataRead(id, (String)rData[3]);
                }
                else
                {
                    if ((int)rData[2] == 0)
                    {
                        String command = (String)rData[3];
                        if (command.StartsWith("~FLSTART~"))
                        {
                            rFs = File.Create(GetReceivePath(command.Substring(9)));
                        }
                        else if (command.StartsWith("~FLEND~"))
                        {
                            rFs.Close();
                            rFs = null;
                        }
                        else
                        {
                            OnDataRead(id, command);
                        }
                    }
                    else
                    {
                        try
                        {
                            if ((int)rData[0] > 0)
                            {
                                rFs.Write((byte[])rData[3], 0, (int)rData[0]);

                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                rData = null;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Resolves fileName under the receive folder and throws IOException unless the normalized
        /// result stays inside it; the comparison ignores case. The prefix gets a trailing
        /// separator so a sibling such as C:\in2 does not pass as C:\in. With rFolder C:\in,
        /// ..\a.txt becomes C:\a.txt and fails, while sub\a.txt becomes C:\in\sub\a.txt and passes.
        /// </summary>
        private string GetReceivePath(string fileName)
        {
            string baseDir = Path.GetFullPath(string.IsNullOrEmpty(rFolder) ? "." : rFolder);
            string target = Path.GetFullPath(Path.Combine(baseDir, fileName));
            string prefix = baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseDir : baseDir + Path.DirectorySeparatorChar;
            if (!target.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                throw new IOException("File name is outside the receive folder.");
            return target;
        }

        /// <summary>
        /// A read poll that reports readable while no bytes are available means the peer closed the
        /// connection; any SocketException also counts as disconnected.
        /// </summary>
        public Boolean IsConnected()
        {
            try
            {
                return !(TcpConnection.Client.Poll(1, SelectMode.SelectRead) && TcpConnection.Client.Available == 0);
            }
            catch (SocketException) { return false; }
        }
    }
}
