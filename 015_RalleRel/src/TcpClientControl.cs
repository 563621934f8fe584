/*
 * Wraps one outgoing TCP connection as a COM-visible Windows Forms control. Connect opens a
 * TcpClient and hands it, with the packet size and receive folder, to a ProcessClient. It
 * subscribes to that object's data, disconnect and error callbacks and starts it, and the
 * callbacks come back out as the control's own events without the connection id. Send and
 * Connected go through the current ProcessClient, and Disconnect stops it and clears the
 * reference. Failures come back as false and, when logging is on, are written to the log file.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace RalleRel
{
    using System.Net.Sockets;
    using System.Net;

    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ProgId("RalleRel.MRTCPCLTNEW")]
    [System.Runtime.InteropServices.ComSourceInterfaces(typeof(cteventinterface))]
    [System.Runtime.InteropServices.Guid("819D472D-6B92-4B91-B269-BFE870F8F09A")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public partial class TcpClientControl : UserControl, ctcpinterface
    {
        public TcpClientControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The delegate types are hidden from COM; COM clients get these events through the event
        /// interface named in ComSourceInterfaces on the class.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public delegate void DDataReceived(string data);
        public event DDataReceived DataReceived;

        [System.Runtime.InteropServices.ComVisible(false)]
        public delegate void DClientDisconnected();
        public event DClientDisconnected ClientDisconnected;

        [System.Runtime.InteropServices.ComVisible(false)]
        public delegate void DError(string data);
        public event DError Error;

        /// <summary>
        /// Both are replaced on every Connect; pc is null before the first Connect and after
        /// Disconnect, and Connected depends on that.
        /// </summary>
        TcpClient tc;
        ProcessClient pc;

        /// <summary>
        /// The packet size and receive folder are read only when Connect builds the ProcessClient,
        /// so changing them affects the next connection, not the current one.
        /// </summary>
        int pkt_size = 4096;
        bool lLog = false;
        string logfile = "TCPCLTC811.txt";
        string rFolder = "";

        public bool Connected
        {
            get
            {
                // Before any Connect, or after Disconnect, pc is null and this is false without
                // calling into ProcessClient.
                return ((pc != null) && (pc.IsConnected()));
            }
        }

        public int PacketSize
        {
            get
            {
                return pkt_size;
            }
            set
            {
                // Zero or negative sizes are ignored and the last accepted size stays; for
                // example, setting 0 after 8192 leaves 8192.
                if (value > 0)
                {
                    pkt_size = value;
                }
            }
        }

        public string IpAddress
        {
            get
            {
                // Resolves the local machine name through DNS and returns the first address in the
                // list; a resolution failure is not caught here.
                return Dns.Resolve(System.Environment.MachineName).AddressList[0].ToString();
            }
        }
     
        public string LogFileName
        {
            get
            {
                return logfile;
            }
            set
            {
                // A blank or whitespace-only name restores the default file; a name with no
                // extension gets ".txt", so "trace" becomes "trace.txt" while "trace.log" is kept.
                if (value.Trim() == "")
                {
                    logfile = "TCPCLTC811.txt";
                    return;
                }
                if (System.IO.Path.GetExtension(value).Length == 0)
                {
                    value = value + ".txt";
                }
                logfile = value;
            }
        }

        public bool LogEnable
        {
            get
            {
                return lLog;
            }
            set
            {
                lLog = value;
            }
        }

        public string ReceiveFileFolder
        {
            get
            {
                return rFolder;
            }
            set
            {
                // A blank value or a folder that does not exist is ignored without error, and the
                // previous folder stays in effect.
                if (value.Trim() == "")
                {
                    return;
                }
                if (System.IO.Directory.Exists(value))
                {
                    rFolder = value;
                }
            }
        }

        /// <summary>
        /// Blocks until the TCP connection succeeds or fails; a refused connection or unresolvable
        /// host is caught and returns false. The handlers are attached before Start so that
        /// callbacks raised once it starts reach this control.
        /// </summary>
        public bool Connect(string remothost, int port)
        {
            try
            {
                tc = new TcpClient();
                tc.Connect(remothost, port);
                pc = new ProcessClient(tc, 0, pkt_size, ReceiveFileFolder);
                pc.OnDataRead += new ProcessClient.OnDataGet(pc_OnDataRead);
                pc.OnDisconnected += new ProcessClient.OnDisconnect(pc_OnDisconnected);
                pc.OnError += new ProcessClient.OnErrorA(pc_OnError);
                pc.Start();
                return true;
            }
            catch (Exception e)
            {
                if (lLog)
                {
                    Globalclass.WriteLog("On Connect : "+e.Message, LogFileName);
                }
                return false;
            }
        }

        /// <summary>
        /// These forwarders drop the id, which is always 0 here because Connect passes 0 to
        /// ProcessClient.
        /// </summary>
        void pc_OnDisconnected(int id)
        {
            if (ClientDisconnected != null)
            {
                ClientDisconnected();
            }
        }

        void pc_OnError(int id, string msg)
        {
            if (Error != null)
            {
                Error(msg);
            }
        }

        void pc_OnDataRead(int id, string msg)
        {
            if (DataReceived != null)
            {
                DataReceived(msg);
            }
        }

        /// <summary>
        /// Returns true even when nothing was connected; after it, Connected is false because pc is
        /// null.
        /// </summary>
        public bool Disconnect()
        {
            try
            {
                if (pc != null)
                {
                    pc.Stop();
                    pc = null;
                }
                return true;
            }
            catch (Exception e)
            {
                if (lLog)
                {
                    Globalclass.WriteLog("Disconnect : "+e.Message, LogFileName);
                }
                return false;
            }
        }
    
        public bool Send(string data)
        {
            try
            {

                // Returns false without trying when there is no live connection; an exception from
                // the send is logged when enabled and also becomes false.
                if (Connected)
                {
                    pc.Send(data);           
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                if (lLog)
                {
                    Globalclass.WriteLog("Client:" + e.Message, LogFileName);
                }
                return false;
            }
           
        }

        #region CT_Registration

        /// <summary>
        /// Called by the registration tool when the assembly is registered or unregistered for COM;
        /// the message is printed and the exception rethrown so that the tool reports the failure.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Runtime.InteropServices.ComRegisterFunction]
        public static void Register(Type t)
        {
            try
            {
                Classes.ActiveXHelper.RegasmRegisterControl(t);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);

                throw;
            }
        }

        [System.Runtime.InteropServices.ComUnregisterFunction]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public static void Unregister(Type t)
        {
            try
            {
                Classes.ActiveXHelper.RegasmUnregisterControl(t);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);

                throw;
            }
        }

       
        #endregion

    }
}
