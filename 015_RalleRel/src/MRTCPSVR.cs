/*
 * Hosts a TCP listener as a COM-visible Windows Forms control that numbers each accepted client
 * and exchanges framed packets with it. Listen binds and starts accepting. Each OnAccept records a
 * ClientInfo in clientList, asks for the next connection and starts that client's header read.
 * OnReceive then completes one packet at a time and raises DataReceived with the client's id.
 * Send, SendByte and SendFiles find clients by id under a lock on clientList, and SendFiles
 * streams each file as ~FLSTART~, data packets and ~FLEND~, followed by one ~FLEVENT~ naming them
 * all.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using RalleRel.Classes;
using System.Net;
using System.Net.Sockets;
using System.IO;

namespace RalleRel {
[GuidAttribute("B618BF20-75CF-4E3D-8DE3-D819D03F40B7")]
[ComSourceInterfaces(typeof(teventinterfaceN))]
[ClassInterface(ClassInterfaceType.None)]
[ProgId("RalleRel.MRTCPSVR")]
[ComVisible(true)]
	public class MRTCPSVR : System.Windows.Forms.UserControl, tcpinterfaceN {

		/// <summary>
		/// Being a struct, the copy stored in clientList keeps its initial buffer and a received
		/// count of 0; the running count and any new buffer live only in the boxed copy passed
		/// between OnReceive calls.
		/// </summary>
		private struct ClientInfo {
			public Socket socket;
			public string clientid;
			public byte[] buffer;
			public int received;
		}

		/// <summary>
		/// Raised synchronously on the accept callback thread.
		/// </summary>
		public event DNewClientConnected NewClientConnected;
		[ComVisible(false)]
		public delegate void DNewClientConnected(string clientid);

		public event DDataReceived DataReceived;
		[ComVisible(false)]
		public delegate void DDataReceived(string clientid, string data);

		private int pkt_size = 4096;
		/// <summary>
		/// Next client id; ids go "1", "2", … and restart at 1 after Close.
		/// </summary>
		private int clientno = 1;
		private byte[] byteData = new byte[4096 + 12];
		/// <summary>
		/// Holds ClientInfo values; every add, scan and clear is locked because accept, receive and
		/// send callbacks run on different threads.
		/// </summary>
		private System.Collections.ArrayList clientList;
		private Socket serverSocket;
		private string logfile = "TCPSVRC811.txt";
		private bool lLog;
		private System.Windows.Forms.Label label1;

        /// <summary> 
        /// Required designer variable.
        /// </summary>
		private System.ComponentModel.IContainer components = null;

		public MRTCPSVR()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			clientList = new System.Collections.ArrayList();
		}

		public bool Connected
		{
			get {
				if(serverSocket == null)
					return false;
				return serverSocket.Connected;
			}
		}
		public int PacketSize {
			get {
				return pkt_size;
			}
			set {
				if(value > 0) {
					pkt_size = value;
					// Applies to clients accepted later, and to existing clients from their next
					// packet on, when OnReceive swaps in a buffer of this size.
					byteData = new byte[pkt_size + 12];
				}
			}
		}
		public string  IpAddress {
			get {
				return Dns.Resolve(System.Environment.MachineName).AddressList[0].ToString();
			}
		}

		public bool LogEnable {
			get {
				return lLog;
			}
			set {
				lLog = value;
			}
		}
		public string LogFileName {
			get {
				return logfile;
			}
			set {
				if(value.Trim() == "") {
					logfile = "TCPSVRC811.txt";
					return;
				}
				if(Path.GetExtension(value).Length == 0) {
					value += ".txt";
				} 
				logfile = value;
			}
		}
		public bool Listen(int port) {
			try {
				serverSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
				IPEndPoint localEP = new IPEndPoint(IPAddress.Any, port);
				serverSocket.Bind(localEP);
				// Binds all IPv4 interfaces with a backlog of 4; a port already in use throws, and
				// Listen returns false.
				serverSocket.Listen(4);
				serverSocket.BeginAccept(new AsyncCallback(OnAccept), null);
				return true;
			}
			catch(Exception se) {
				if(lLog) {
					Globalclass.WriteLog(se.Message, LogFileName);
				}
				return false;
			}
		}
		private void OnAccept(IAsyncResult ar) {
			try {
				Socket clientsocket = serverSocket.EndAccept(ar);
				// Start listening for more client connections
				ClientInfo ci;
				ci.clientid = (clientno++).ToString();
				ci.socket = clientsocket;
				// Room for a 12-byte header plus one packet at the current size.
				ci.buffer = new byte[pkt_size + 12];
				ci.received = 0;
				lock(clientList)
				clientList.Add(ci);
				// If EndAccept or anything before this line throws, no further accept is started
				// and the listener stops taking clients.
				serverSocket.BeginAccept(new AsyncCallback(OnAccept), null);
				// Get the rest of the data
				clientsocket.BeginReceive(ci.buffer, 0, 12, 
					SocketFlags.None, new AsyncCallback(OnReceive), ci);
				if(NewClientConnected != null) {
					NewClientConnected(ci.clientid);
				}
			}
			catch(Exception se) {
				if(lLog) {
					Globalclass.WriteLog(se.Message, LogFileName);
				}
			}
		}
		private void OnReceive(IAsyncResult ar) {
			try {
                ClientInfo cr = (ClientInfo)ar.AsyncState;
                Socket sClient = cr.socket;
				int n = sClient.EndReceive(ar);
				// Zero bytes means the client closed; its loop ends, but its entry stays in
				// clientList.
				if(n == 0) {
					return;
				}
				cr.received += n;
				// Each packet is received whole and alone: its header, then the length it gives
				int need = cr.received < 12 ? 12 : 12 + Globalclass.GetPacketHeader(cr.buffer)[0];
				if(cr.received < need) {
					sClient.BeginReceive(cr.buffer, cr.received, need - cr.received, SocketFlags.None, new AsyncCallback(OnReceive), cr);
					return;
				}
				cr.received = 0;
				object[] oObj = Globalclass.ToData(cr.buffer);
				lock(clientList)
				foreach(ClientInfo ci in clientList) {
					// The id is found by socket; after Close clears the list nothing matches and
					// no event is raised.
					if(ci.socket == sClient) {
						if(DataReceived != null) {
							// Asynchronous
							DataReceived.BeginInvoke(ci.clientid, (string)oObj[3], new AsyncCallback(onSent), DataReceived);
						}
						break;
					}
				}
				// Get the rest of the data, in a buffer of the packet size now set
				if(cr.buffer.Length != pkt_size + 12) cr.buffer = new byte[pkt_size + 12];
				// Passing cr again carries the reset count and any new buffer into the next
				// callback.
				sClient.BeginReceive(cr.buffer, 0, 12, SocketFlags.None, new AsyncCallback(OnReceive), cr);
			}
			catch(Exception se) {
				if(lLog) {
					Globalclass.WriteLog("SVR On Receive : " + se.Message, LogFileName);
				}
			}
		}

		private void onSent(System.IAsyncResult ar) {
			//IAsyncResult【AsyncResult】を非同期実行状態で待機する
			DataReceived.EndInvoke(ar);
		}

		public bool Send(string clid, string data) {
			bool bRet = false;
			try {
				lock(clientList)
				foreach(ClientInfo ci in clientList) {
					if(ci.clientid == clid) {
						// Framed with both flag fields zero, which the client raises as
						// DataReceived.
						byte[] byteData = Globalclass.ToByte(data, 0, 0);
						if(ci.socket.Connected) {
							ci.socket.BeginSend(byteData, 0, byteData.Length, SocketFlags.None, new AsyncCallback(OnSend), ci.socket);
							bRet = true;
						}
						else {
							bRet = false;
						}
						break;
					}
				}
			}
			catch(Exception se) {
				bRet = false;
				if(lLog) {
					Globalclass.WriteLog("On Send : " + se.Message, LogFileName);
				}
			}
			// False when the id is unknown, its socket is disconnected, or queuing throws.
			return bRet;
		}
		/// <summary>
		/// msg is sent as given, so it must already be a framed packet.
		/// </summary>
		public bool SendByte(string clid, byte[] msg) {
			bool bRet = false;
			try {
				lock(clientList)
				foreach(ClientInfo ci in clientList) {
					if(ci.clientid == clid) {
						if(ci.socket.Connected) {
							ci.socket.BeginSend(msg, 0, msg.Length, SocketFlags.None, new AsyncCallback(OnSend), ci.socket);
							bRet = true;
						}
						else {
							bRet = false;
						}
						break;
					}
				}
			}
			catch(Exception se) {
				bRet = false;
				if(lLog) {
					Globalclass.WriteLog("On Send : " + se.Message, LogFileName);
				}
			}
			return bRet;
		}
		public bool SendFiles(string clid, string files) {
			bool bRet = false;
			// Spaces around commas stay part of the paths.
			string[] lFiles = files.Split(new Char [] {','});
			if(lFiles.Length > 0) {
				bRet = SendFilesToCLT(clid, lFiles);
				// Sent after the transfer, with the original list, whatever the transfer's result.
				SendByte(clid, Globalclass.ToByte("~FLEVENT~" + files, 1, 0));
			}
			return bRet;
		}

		private bool SendFilesToCLT(string clid, string[] lFiles) {
			// Starts true and is never set false, so missing files or failed sends do not change
			// the result.
			bool bRet = true;
			FileStream fs=null;
			try {
				foreach(string file in lFiles) {
					if(System.IO.File.Exists(file)) {
						SendByte(clid, Globalclass.ToByte("~FLSTART~" + System.IO.Path.GetFileName(file), 1, 0));
						fs = System.IO.File.OpenRead(file);
						if(fs.CanRead) {
							byte[] lpData = new byte[pkt_size];
							int iBytesRead = 0;
							// Example: a 10000-byte file at pkt_size 4096 goes out as 4096, 4096
							// and 1808 bytes. The count is passed separately because lpData keeps
							// older bytes past the last read.
							while((iBytesRead = fs.Read(lpData, 0, pkt_size)) > 0) {
								// A failed send stops this file, but ~FLEND~ is still sent and the
								// loop moves to the next file.
								if(! SendByte(clid, Globalclass.ByteToByte(lpData, 1, 1, iBytesRead))) {
									break;
								}
							}
						}
						fs.Close();
						fs = null;
						SendByte(clid, Globalclass.ToByte("~FLEND~" + System.IO.Path.GetFileName(file), 1, 0));
					} 
					// Waits 500 ms after every listed entry, existing or not.
					System.Threading.Thread.Sleep(500);
				}
			}
			catch(Exception) {
				// An exception closes the open file and ends the whole batch.
				if(fs != null) {
					fs.Close();
					fs = null;
				}
			}
			return bRet;
		}

		private void OnSend(IAsyncResult ar) {
			try {
                Socket sKlient = (Socket)ar.AsyncState;
				sKlient.EndSend(ar);
			}
			catch(Exception se) {
				if(lLog) {
					Globalclass.WriteLog("SVR On Send : " + se.Message, LogFileName);
				}
			}
		}

		public bool Close() {
			try {
				if(serverSocket != null) {
					// Only the listening socket is closed; accepted client sockets are dropped
					// from the list without being closed.
					serverSocket.Close();
					serverSocket = null;
					lock(clientList)
					clientList.Clear();
					clientno = 1;
				}
				return true;
			}
			catch(Exception se) {
				if(lLog) {
					Globalclass.WriteLog("On Close : " + se.Message, LogFileName);
				}
				return false;
			}
		}

		public void OnDisconnect(IAsyncResult ar) {
            Socket sClient = (Socket)ar.AsyncState;
			sClient.EndDisconnect( ar );
		}

		/// <summary>
		/// Run by regasm on COM registration; the message is printed and the exception rethrown so
		/// registration fails.
		/// </summary>
		[ComRegisterFunction]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void Register(System.Type t)
		{
			try
			{
				ActiveXHelper.RegasmRegisterControl(t);
			}
			catch(System.Exception e)
			{
				System.Console.WriteLine(e.Message);
				throw;
			}
		}
		/// <summary>
		/// Mirror of Register for COM unregistration.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[ComUnregisterFunction]
		public static void Unregister(System.Type t)
		{
			try
			{
				ActiveXHelper.RegasmUnregisterControl(t);
			}
			catch(System.Exception e)
			{
				System.Console.WriteLine(e.Message);
				throw;
			}
		}
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label1.Location = new System.Drawing.Point(0, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(24, 18);
			this.label1.TabIndex = 0;
			this.label1.Text = "TCP\r\nSVR";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// MRTCPSVR
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.label1);
			this.MaximumSize = new System.Drawing.Size(25, 25);
			this.Name = "MRTCPSVR";
			this.Size = new System.Drawing.Size(25, 25);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
