/*
 * Declares the COM contract of the weigh-scale control. wsinterface carries the handshake, the
 * port settings, LastError, Open and Close, and wseventinterface is the IDispatch sink that
 * receives each chunk of scale text.
 */
using System;
using System.Runtime.InteropServices;
using RalleRel.Classes;

namespace RalleRel.WS
{
	[Guid("EBB40AC6-64BF-4DA0-A33F-9A53E9325858")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface wsinterface
	{
		string AuthToken { set; }

		string QueryToken { get; }

		string PortName { get; set; }

		int BaudRate { get; set; }

		int DataBits { get; set; }

		string LastError { get; }

		bool Open();

		bool Close();
	}

	[ComVisible(true)]
	[Guid("28CD6273-5F38-4833-BACF-427CA186FE57")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface wseventinterface
	{
		void DataReceived(string wData);
	}
}
