/*
 * Declares the COM contract of RKWATCH. fwinterface holds the authorization handshake and
 * ConfigureWatch, and fweventinterface is the IDispatch sink that receives each created file's
 * full path.
 */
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

	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[Guid("7486C45F-3775-453D-8325-AB3AD1D058CC")]
	[ComVisible(true)]
	public interface fweventinterface
	{
		void FileCreated(string wData);
	}
}
