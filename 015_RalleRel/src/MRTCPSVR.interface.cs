using System;
using System.Runtime.InteropServices;

namespace RalleRel
{
	[Guid("AF4B0DBE-F833-463D-97EB-CEEB9948C2B7")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface tcpinterfaceN
	{
		bool Connected { get; }

		int PacketSize { get; set; }

		string IpAddress { get; }

		bool LogEnable { get; set; }

		string LogFileName { get; set; }

		bool Listen(int port);

		bool Send(string clid, string data);

		bool SendByte(string clid, byte[] msg);

		bool SendFiles(string clid, string files);

		bool Close();
	}

	[Guid("F5506B93-B0C2-48CE-9CCC-D6D398E057EB")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[ComVisible(true)]
	public interface teventinterfaceN
	{
		void NewClientConnected(string clientid);

		void DataReceived(string clientid, string data);
	}
}
