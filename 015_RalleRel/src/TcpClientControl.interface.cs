using System;
using System.Runtime.InteropServices;

namespace RalleRel
{
	[Guid("9385D245-26CF-4085-BB30-068365C680EE")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface ctcpinterface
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

	[Guid("49A94D3A-A4DB-4DA4-BEA2-5FF9DAE9E8E7")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[ComVisible(true)]
	public interface cteventinterface
	{
		void DataReceived(string data);

		void ClientDisconnected();

		void Error(string data);
	}
}
