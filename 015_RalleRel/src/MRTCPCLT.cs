/*
 * Wraps a TCP client connection as a COM-visible Windows Forms control that receives framed
 * packets and either raises DataReceived or writes their bytes to a file. Connect starts an
 * asynchronous connect. OnConnect then asks for the first 12-byte header, and OnReceive keeps
 * reading until one packet is complete, dispatches it by the fields Globalclass.ToData returns,
 * and asks for the next header. Strings marked ~FLSTART~ and ~FLEND~ open and close the shared
 * FileStream fs in ReceiveFileFolder, and data packets between them are appended to it.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Net;
using System.Net.Sockets;
using System.IO;
using RalleRel.Classes;

using System.Runtime.InteropServices;

namespace RalleRel {
[Guid("66246C37-1FE8-499F-A544-25790E795C55")]
[ComSourceInterfaces(typeof(cteventinterfaceN))]
[ClassInterface(ClassInterfaceType.None)]
[ProgId("RalleRel.MRTCPCLT")]
[ComVisible(true)]
	public class MRTCPCLT : System.Windows.Forms.UserControl, ctcpinterfaceN {

		/// <summary>
		/// Raised through BeginInvoke on a thread-pool thread, not the UI thread, so handlers that
		/// touch controls must marshal back to the UI thread themselves.
		/// </summary>
		public event DDataReceived DataReceived;
		[ComVisible(false)]
		public delegate void DDataReceived(string data);

		private int pkt_size = 4096;
		/// <summary>
		/// Receive buffer holding a 12-byte header followed by up to pkt_size payload bytes;
		/// replaced whenever PacketSize is set.
		/// </summary>
		private byte[] byteData = new byte[4096 + 12];
		/// <summary>
		/// Bytes gathered so far for the packet being received; reset to 0 on connect and after
		/// each complete packet.
		/// </summary>
		private int rcvd = 0;
		private Socket clientSocket;
		private string logfile = "TCPCLTC811.txt";
		private bool lLog;
		private string rFolder = "";
		/// <summary>
		/// Open only between a ~FLSTART~ and a ~FLEND~ message, null otherwise.
		/// </summary>
		private System.IO.FileStream fs;
		private System.Windows.Forms.Label label1;

        /// <summary> 
        /// Required designer variable.
        /// </summary>
		private System.ComponentModel.IContainer components = null;

		public MRTCPCLT()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			rFolder = Application.StartupPath;
		}
		public bool Connected
		{
			get {
				if(clientSocket == null)
					return false;
				return clientSocket.Connected;
			}
		}
		public int PacketSize {
			get {
				return pkt_size;
			}
			set {
				if(value > 0) {
					pkt_size = value;
					// A receive already in progress keeps the buffer it was given; the next header
					// read uses this one. Zero or negative values are ignored.
					byteData = new byte[pkt_size + 12];
				}
			}
		}
		public string  IpAddress {
			get {
				return Dns.Resolve(System.Environment.MachineName).AddressList[0].ToString();
			}
		}

		public string LogFileName {
			get {
				return logfile;
			}
			set {
				if(value.Trim() == "") {
					logfile = "TCPCLTC811.txt";
					return;
				}
				// A name without an extension gets .txt, so "trace" becomes "trace.txt".
				if(Path.GetExtension(value).Length == 0) {
					value += ".txt";
				} 
				logfile = value;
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
		public string ReceiveFileFolder {
			get {
				return rFolder;
			}
			set {
				if(value.Trim() == "") {
					return;
				}
				// Blank or nonexistent folders are ignored, keeping the previous folder, which
				// starts as the application's startup path.
				if(System.IO.Directory.Exists(value)) {
					rFolder = value;
				}
			}
		}

		public bool Connect(string remothost, int port) 
		{
			try {
				clientSocket = new Socket( AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp );

				// Only the first resolved address is tried; an unresolvable host throws, and
				// Connect returns false.
				IPAddress hostadd = Dns.Resolve(remothost).AddressList[0];

				IPEndPoint  remoteEP = new IPEndPoint(hostadd, port);

				clientSocket.BeginConnect( remoteEP, new AsyncCallback(OnConnect), clientSocket );
				// True only means the connect was started; a refused connect shows up in
				// OnConnect, which only logs it.
				return true;
			}
			catch(Exception se) {
				if(lLog) {
					Globalclass.WriteLog("On Connect : " + se.Message, LogFileName);
				}
			}
			return false;
		}
		public void OnConnect(IAsyncResult ar) {
			try {
				((Socket)ar.AsyncState).EndConnect( ar );
				rcvd = 0;
				clientSocket.BeginReceive(byteData, 0, 12, SocketFlags.None,
					new AsyncCallback(OnReceive), byteData);
			}
			catch(Exception sc) {
				if(lLog) {
					Globalclass.WriteLog("On Connect : " + sc.Message, LogFileName);
				}
			}
		}

		public bool Disconnect()
		{
			try 
			{
				if(clientSocket != null) {
					clientSocket.Close();
					// With the field cleared, Connected is false and Send refuses; a pending
					// receive then fails and is logged if logging is on.
					clientSocket = null;
				}
				return true;
			}
			catch(Exception sd) {
				if(lLog) {
					Globalclass.WriteLog("Disconnect : " + sd.Message, LogFileName);
				}
				return false;
			}
		}
		public void OnDisconnect(IAsyncResult ar) {
			Socket clientSocket = (Socket)ar.AsyncState;
			clientSocket.EndDisconnect( ar );
		}
		public bool Send(string data) {
			try {
				if(Connected) {
					byte[] byteData = Globalclass.ToByte(data, 0, 0);
					clientSocket.BeginSend(byteData, 0, byteData.Length, SocketFlags.None, 
						new AsyncCallback(OnSend),null);
					// True means the send was queued, not delivered; errors surface in OnSend.
					return true;
				}
				return false;
			}
			catch(Exception se) {
				if(lLog) {
					Globalclass.WriteLog("Client:" + se.Message, LogFileName);
				}
				return false;
			}
		}
		private void OnSend(IAsyncResult ar) {
			try {
				clientSocket.EndSend(ar);
			}
			catch(Exception sc) {
				if(lLog) {
					Globalclass.WriteLog("Client On Send : " + sc.Message, LogFileName);
				}
			}
		}

		private void OnReceive(IAsyncResult ar) {
			try {
				int n = clientSocket.EndReceive(ar);
				// Zero bytes means the server closed; returning without asking for more ends the
				// receive loop.
				if(n == 0) {
					return;
				}
				rcvd += n;
				// Each packet is received whole and alone, into the buffer it began in: its header, then the length it gives (file data fills the whole buffer)
				byte[] buf = (byte[])ar.AsyncState;
				int[] h = Globalclass.GetPacketHeader(buf);
				// Example with a 4108-byte buffer: after 12 bytes, a header with h[0]=100 and h[1]
				// or h[2] zero gives need 112, so 100 more bytes are read at offset 12; with h[1]
				// and h[2] both nonzero need is 4108.
				int need = rcvd < 12 ? 12 : (h[1] != 0 && h[2] != 0 ? buf.Length : 12 + h[0]);
				if(rcvd < need) {
					clientSocket.BeginReceive(buf, rcvd, need - rcvd, SocketFlags.None, new AsyncCallback(OnReceive), buf);
					return;
				}
				rcvd = 0;
				object[] oObj = Globalclass.ToData(buf);
				// Zero in the second field marks a plain event message; otherwise the third field
				// separates control strings (0) from file data.
				if((int)oObj[1] == 0) {
					// Event 
					if(DataReceived != null) {
						DataReceived.BeginInvoke((string)oObj[3], new AsyncCallback(onSent), DataReceived);
					}
					else {
						Globalclass.WriteLog("SVR(R)-Client : Event not found", LogFileName);
					}
				}
				else if((int)oObj[2] == 0) {
					// String
					string msg = (string)oObj[3];
					// Path.GetFileName keeps only the name after the 9-character marker, so the
					// file always lands in rFolder; FileMode.Create overwrites a file of the same
					// name.
					if(msg.StartsWith("~FLSTART~")) {
						// Start of a File
						fs = new FileStream(rFolder + "\\" + Path.GetFileName(msg.Substring(9)), FileMode.Create);
					}
					else if(msg.StartsWith("~FLEND~")) {
						// End of File
						fs.Close();
						fs = null;
					}
					else if(msg.StartsWith("~FLEVENT~")) {
						// Files Sent
						if(DataReceived != null) {
							DataReceived.BeginInvoke(msg, new AsyncCallback(onSent), DataReceived);
						}
						else {
							Globalclass.WriteLog("SVR(R)-Client : Event not found", LogFileName);
						}
					}
					else if(DataReceived != null) {
						DataReceived.BeginInvoke(msg, new AsyncCallback(onSent), DataReceived);
					}
					else {
						Globalclass.WriteLog("SVR(R)-Client : Event not found", LogFileName);
					}
				}
				else {
					// a File 
					fs.Write((byte[])oObj[3], 0, (int)oObj[0]);
				}
				// The next header goes into the field buffer, which differs from buf only if
				// PacketSize changed meanwhile.
				oObj = null;
				// For asynchronous communication
				clientSocket.BeginReceive(byteData, 0, 12, 
					SocketFlags.None, new AsyncCallback(OnReceive), byteData);
			}
			catch(Exception sd) {
				// Any failure, including file data arriving with no open file, closes the partial
				// file and ends the receive loop, so nothing more is read on this connection.
				if(fs != null) {
					fs.Close();
					fs = null;
				}
				if(lLog) {
					Globalclass.WriteLog("Client On Receive : " + sd.Message, LogFileName);
				}
			}
		}

		/// <summary>
		/// Completes the DataReceived call started in OnReceive; EndInvoke rethrows any exception
		/// the handler threw.
		/// </summary>
		private void onSent(System.IAsyncResult ar) {
			//IAsyncResult【AsyncResult】を非同期実行状態で待機する
			DataReceived.EndInvoke(ar);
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
			this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label1.Location = new System.Drawing.Point(0, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(24, 18);
			this.label1.TabIndex = 1;
			this.label1.Text = "TCP\r\nCLT";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// MRTCPCLT
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.label1);
			this.MaximumSize = new System.Drawing.Size(25, 25);
			this.Name = "MRTCPCLT";
			this.Size = new System.Drawing.Size(25, 25);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

	}
}
