/*
 * Reads lines from one connected TCP client and passes each line to the eh handlers as
 * ReadEventArgs. It stops when the stream ends, when the client disconnects, or once an "EXIT"
 * line has been passed to the handlers. Close shuts the reader and the client from another caller.
 */
using System;
using System.Net.Sockets;
using System.IO;

namespace ElbeTor
{
    class handleClient
    {
        StreamReader sr;
        TcpClient tcl;

        public event EventHandler eh;
        //read data from user
        public void ReadNewData(object tcli)
        {
            // The object parameter matches ParameterizedThreadStart, so this can run as a thread's
            // start method. The argument must be a TcpClient or the cast throws.
            this.tcl = (TcpClient)tcli;
            sr = new StreamReader(tcl.GetStream());
            GlobalClass.WriteLog("Connected", GlobalClass.wfLogPath);
            while (tcl.Connected)
            {
                // A failed read is ignored, and the loop tries again for as long as Connected
                // stays true.
                try
                {
                    String data = sr.ReadLine();
                    // ReadLine returns null at end of stream.
                    if (data == null)
                    {
                        tcl.Close();
                        break;
                    }
                    // With no handler attached, lines are dropped and "EXIT" is not acted on.
                    if (eh != null)
                    {
                        eh(this, new ReadEventArgs(data));
                        if (data == "EXIT")
                        {
                            tcl.Close();
                            break;
                        }
                    }
                }
                catch { }
            }
        }

        public void Close()
        {
            try
            {
                // If ReadNewData never ran, sr is null and the exception is swallowed.
                sr.Close();
                tcl.Close();
            }
            catch { }
        }
    }
}
