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

		bool Open();

		bool Close();
	}
}
