using System;
using System.Runtime.InteropServices;

namespace RalleRel
{
	[Guid("53AB4FD5-1BC2-4C63-92F4-CFD5299C3474")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface ctcpinterfaceN
	{
		bool Connected { get; }

		int PacketSize { get; set; }

		string IpAddress { get; }

		string LogFileName { get; set; }

		bool LogEnable { get; set; }

		string ReceiveFileFolder { get; set; }

		bool Connect(string remothost, int port);

		bool Disconnect();

		bool Send(string data);
	}

	[Guid("B542120C-4EE5-43EE-8257-D3BDF6A60FE4")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[ComVisible(true)]
	public interface cteventinterfaceN
	{
		void DataReceived(string data);
	}
}
