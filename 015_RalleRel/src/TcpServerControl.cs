/*
 * Runs a TCP server as a COM-visible Windows Forms control that accepts many clients and addresses
 * them by string ids. Listen starts a TcpListener on all local addresses and a BackgroundWorker
 * whose loop accepts connections and gives each one its own thread. That thread assigns the next
 * numeric id, wraps the socket in a ProcessClient, records both in clientList, raises
 * NewClientConnected and starts the ProcessClient. ProcessClient callbacks become DataReceived,
 * ClientDisconnected and Error events carrying the id as text. Send, SendFiles, ClientConnected
 * and ClientIPAddress find a client by that id under the list's lock, and Close stops the listener
 * and every client and empties the list.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace RalleRel
{
    using System.Net.Sockets;
    using System.Net;

    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ProgId("RalleRel.MRTCPSVRNEW")]
    [System.Runtime.InteropServices.ComSourceInterfaces(typeof(teventinterface))]
    [System.Runtime.InteropServices.Guid("3E28D84E-1FCE-4A7C-BF6E-BFAA1E6DD8B0")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public partial class TcpServerControl : UserControl, tcpinterface
    {
        /// <summary>
        /// The list and the DoWork handler are set up once here, so Listen only has to start the
        /// worker.
        /// </summary>
        public TcpServerControl()
        {
            InitializeComponent();
            clientList = new ArrayList();
            bLis.DoWork += new DoWorkEventHandler(bLis_DoWork);
        }

        /// <summary>
        /// The delegate types are hidden from COM; COM clients get these events through the event
        /// interface named in ComSourceInterfaces on the class.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public delegate void DNewClientConnected(string clientid);
        public event DNewClientConnected NewClientConnected;

        [System.Runtime.InteropServices.ComVisible(false)]
        public delegate void DDataReceived(string clientid, string data);
        public event DDataReceived DataReceived;

        [System.Runtime.InteropServices.ComVisible(false)]
        public delegate void DClientDisconnected(string clientid);
        public event DClientDisconnected ClientDisconnected;

        [System.Runtime.InteropServices.ComVisible(false)]
        public delegate void DError(string clientid, string data);
        public event DError Error;

        /// <summary>
        /// clientList is shared by the per-client threads and the caller's thread, and every access
        /// to it locks on the list itself. running is cleared by Close to end the accept loop.
        /// </summary>
        TcpListener tl;
        ArrayList clientList;
        BackgroundWorker bLis = new BackgroundWorker();
        bool running = true;

        int pkt_size = 4096;
        /// <summary>
        /// Next id to hand out; Close does not reset it, so after Close and a new Listen the ids
        /// keep counting up from where they stopped.
        /// </summary>
        int clientno = 1;
        
        bool lLog = false;
        string logfile = "TCPSVRC811.txt";

        /// <summary>
        /// AcceptTcpClient blocks until a client arrives; any exception, such as the one raised
        /// when Close stops the listener, is swallowed and the loop checks running again.
        /// </summary>
        void bLis_DoWork(object sender, DoWorkEventArgs e)
        {

            while (running)
            {
                try
                {
                    TcpClient tl1 = tl.AcceptTcpClient();
                    // Each accepted client gets its own thread running ProcessClients, with the
                    // TcpClient passed as the thread argument.
                    System.Threading.Thread thread = new System.Threading.Thread(ProcessClients);
                    thread.Start(tl1);
                    thread.IsBackground = true;
                }
                catch
                {

                }
            }
            // Stopping again here is harmless when Close has already stopped the listener, and any
            // error is ignored.
            try
            {
                tl.Stop();
            }
            catch
            {

            }
        }
        void ProcessClients(object tcl)
        {
            // The client id is the current clientno, taken and counted up under the list's lock, so
            // two clients that connect at once get different ids. Ids start at 1. No receive folder
            // is given here.
            int id;
            lock (clientList)
            {
                id = clientno++;
            }
            ProcessClient pc=new ProcessClient( (TcpClient)tcl,id,pkt_size,"");
            pc.OnDataRead += new ProcessClient.OnDataGet(pc_OnDataRead);
            pc.OnDisconnected += new ProcessClient.OnDisconnect(pc_OnDisconnected);
            pc.OnError += new ProcessClient.OnErrorA(pc_OnError);
            // ClientInfo is a struct, so both fields are set before it is boxed into the
            // ArrayList.
            ClientInfo cid;
            cid.clientid = id.ToString();
            cid.Connection = pc;
            lock (clientList)
            {
                clientList.Add(cid);
            }
            // Raised on this per-client thread, not the control's UI thread, and before pc.Start
            // is called.
            if (NewClientConnected != null)
            {
                NewClientConnected(id.ToString());
            }
           
            pc.Start();

        }

        /// <summary>
        /// The numeric id is turned into the same text stored in ClientInfo.clientid, so a handler
        /// can pass it straight back to Send or ClientIPAddress.
        /// </summary>
        void pc_OnDisconnected(int id)
        {
            if (ClientDisconnected != null)
            {
                ClientDisconnected(id.ToString());
            }
        }

        void pc_OnError(int id, string msg)
        {
            if (Error != null)
            {
                Error(id.ToString(), msg);
            }
        }

        void pc_OnDataRead(int id, string msg)
        {
            if (DataReceived != null)
            {
                DataReceived(id.ToString(), msg);
            }
        }

        /// <summary>
        /// Binds on every local address; the listener is stored in tl only after Start succeeds. A
        /// bind failure, such as a port already in use, returns false.
        /// </summary>
        public bool Listen(int port)
        {
            try
            {
                IPEndPoint iep = new IPEndPoint(IPAddress.Any, port);

                TcpListener ntl = new TcpListener(iep);

                ntl.Start();
                tl = ntl;
                running = true;
                bLis.RunWorkerAsync();
                return true;
            }
            catch (Exception ex)
            {
                if (lLog)
                {
                    Globalclass.WriteLog(ex.Message, LogFileName);
                }
                return false;
            }
        }

        /// <summary>
        /// The first entry with a matching id decides the result: true only if it is still
        /// connected and the send did not throw. An unknown id gives false; for example, Send("3",
        /// ...) with clients "1" and "2" returns false.
        /// </summary>
        public bool Send(string clid,string data)
        {
            bool retv = false;
            try
            {
                lock (clientList)
                foreach (ClientInfo item in clientList)
                {
                    if (item.clientid == clid)
                    {
                        if (item.Connection.IsConnected())
                        {
                            item.Connection.Send(data);
                            retv = true;
                            break;
                        }
                        else
                        {
                            retv = false;
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                retv = false;
                if (lLog)
                {
                    Globalclass.WriteLog("On Send : "+e.Message, LogFileName);
                }
            }
            return retv;
        }

        /// <summary>
        /// Scans the whole list and returns true if any entry with this id is connected; any
        /// exception gives false.
        /// </summary>
        public bool ClientConnected(string clid)
        {
            bool retv = false;
          
            try
            {
                lock (clientList)
                foreach (ClientInfo item in clientList)
                {
                    if (item.clientid == clid)
                    {
                        if (item.Connection.IsConnected())
                        {
                            retv = true;
                        }
                    }
                }
            }
            catch
            {

            }
            return retv;
        }

        /// <summary>
        /// Returns the remote IP of the matching client, or an empty string for an unknown id, a
        /// non-IP endpoint or any exception.
        /// </summary>
        public string ClientIPAddress(string clid)
        {
            string retv = "";
            try
            {
                lock (clientList)
                foreach (ClientInfo item in clientList)
                {
                    if (item.clientid == clid)
                    {
                        IPEndPoint iep = item.Connection.TcpConnection.Client.RemoteEndPoint as IPEndPoint;
                        if (iep != null)
                        {
                            retv = iep.Address.ToString();
                        }
                    }
                }
            }
            catch
            {

            }
            return retv;
        }

        /// <summary>
        /// True only between a successful Listen and Close, because tl is null before Listen and
        /// after Close. It says nothing about whether any client is attached.
        /// </summary>
        public bool Connected
        {
            get
            {
                return ((tl) != null && (running));
            }
        }

        /// <summary>
        /// Uses the same lookup as Send, but an exception here gives false without being logged.
        /// </summary>
        public bool SendFiles(string clid,string file)
        {
            bool retv = false;
            try
            {
                lock (clientList)
                foreach (ClientInfo item in clientList)
                {
                    if (item.clientid == clid)
                    {
                        if (item.Connection.IsConnected())
                        {
                            item.Connection.SendFile(file);
                            retv = true;
                            break;
                        }
                        else
                        {
                            retv = false;
                            break;
                        }
                    }
                }
            }
            catch
            {

            }
            return retv;
        }

        /// <summary>
        /// running is cleared before the listener stops, so the accept loop exits instead of
        /// waiting for another client. If Listen was never called, tl is null, and the exception is
        /// logged and returns false.
        /// </summary>
        public bool Close()
        {
            try
            {
                running = false;
                tl.Stop();
                tl = null;
                lock (clientList)
                foreach (ClientInfo item in clientList) 
                {
                    // Removing works because a new delegate for the same method and instance
                    // compares equal to the one added in ProcessClients.
                    item.Connection.Stop();
                    item.Connection.OnDisconnected -= new ProcessClient.OnDisconnect(pc_OnDisconnected);
                    item.Connection.OnDataRead -= new ProcessClient.OnDataGet(pc_OnDataRead);
                    item.Connection.OnError -= new ProcessClient.OnErrorA(pc_OnError);
                }
                // After the list is cleared, ids from before Close no longer resolve, and Send and
                // ClientConnected return false for them.
                lock (clientList)
                clientList.Clear();
                return true;
            }
            catch (Exception e)
            {
                if (lLog)
                {
                    Globalclass.WriteLog("On Close : "+ e.Message, LogFileName);
                }
                return false;
            }
           
        }

        public string IpAddress
        {
            get
            {
                // Resolves the local machine name through DNS and returns the first address; a
                // failure is not caught here.
                return Dns.Resolve(System.Environment.MachineName).AddressList[0].ToString();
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

        public string LogFileName
        {
            get
            {
                return logfile;
            }
            set
            {
                // A blank name restores the server's default file; a name with no extension gets
                // ".txt" appended.
                if (value.Trim() == "")
                {
                    logfile = "TCPSVRC811.txt";
                    return;
                }
                if (System.IO.Path.GetExtension(value).Length == 0)
                {
                    value = value + ".txt";
                }
                logfile = value;
            }
        }

        /// <summary>
        /// Pairs a ProcessClient with its id text; foreach loops read boxed copies, which is enough
        /// because the fields are only read after insertion.
        /// </summary>
        struct ClientInfo
        {
            public ProcessClient Connection;
            public string clientid;
        }

        #region CT_Registration

        /// <summary>
        /// Registration hooks for the COM registration tool; the error is printed and then rethrown
        /// so that registration fails visibly.
        /// </summary>
        [System.Runtime.InteropServices.ComRegisterFunction]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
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

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Runtime.InteropServices.ComUnregisterFunction]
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
