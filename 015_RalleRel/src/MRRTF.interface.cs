using System;
using System.Runtime.InteropServices;

namespace RalleRel
{
	[Guid("C3C7CA4D-81D5-436A-A1D7-8C72B59F586B")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface rtfinterface
	{
		string QueryKey { get; }

		string AuthorizationKey { set; }

		void OpenDocument(string fpath);

		void SaveDocument(string fpath);

		void InsertText(string text);

		void LoadRtfFromString(string text);

		string PlainText { get; }

		string RtfContent { get; }

		void ApplyStyle(string style, string val);

		int ReadOnlyState { set; }
	}

	[Guid("A9390387-C0AD-4285-BF6B-0887307966FF")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[ComVisible(true)]
	public interface rtfeventinterface
	{
		void SelectionChanged(string cStyle);

		void KeyPressed(string nKeyCode, bool nShift, bool nAlt, bool nCtrl);
	}
}
