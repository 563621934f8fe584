/*
 * Declares the COM contract of RKTMR. tmrinterface carries the authorization handshake and the
 * timer calls, and tmeventinterface is the IDispatch event sink whose TimerTicked receives the
 * firing timer's id.
 */
using System;
using System.Runtime.InteropServices;
using RalleRel.Classes;

namespace RalleRel
{
	[Guid("EE3DAB08-0ABD-4C9E-9E7D-579756F6FB20")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface tmrinterface
	{
		string AuthToken { set; }

		string QueryToken { get; }

		void StartTimer(string tmid, int interval);

		void StopTimer(string tmid);
	}

	[Guid("2F6D8E5B-6796-4DEB-B173-F76297A3FACC")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[ComVisible(true)]
	public interface tmeventinterface
	{
		void TimerTicked(string tmid);
	}
}
