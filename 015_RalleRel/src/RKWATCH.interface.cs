using System;
using System.Runtime.InteropServices;
using RalleRel.Classes;

namespace RalleRel
{
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[Guid("F35BE634-B2C9-4F23-B58D-81B286FB8BAB")]
	[ComVisible(true)]
	public interface fwinterface
	{
		string AuthToken { set; }

		string QueryToken { get; }

		void ConfigureWatch(string fpath, string action);
	}
}
