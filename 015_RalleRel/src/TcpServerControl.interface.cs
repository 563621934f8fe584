using System;
using System.Runtime.InteropServices;

namespace RalleRel
{
	[Guid("33D7B3D8-503B-4FCD-9C89-75C9B5E69F85")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface tcpinterface
	{
		bool Connected { get; }

		string IpAddress { get; }

		bool LogEnable { get; set; }

		string LogFileName { get; set; }

		bool Listen(int port);

		bool Send(string clid, string data);

		bool ClientConnected(string clid);

		string ClientIPAddress(string clid);

		bool SendFiles(string clid, string file);

		bool Close();
	}

	[Guid("C07BFE9C-8A3A-493D-94CE-67A52DADF23F")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[ComVisible(true)]
	public interface teventinterface
	{
		void NewClientConnected(string clientid);

		void DataReceived(string clientid, string data);

		void ClientDisconnected(string clientid);

		void Error(string clientid, string data);
	}
}
