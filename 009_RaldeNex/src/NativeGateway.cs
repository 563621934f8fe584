using System.Text;
using System.Runtime.InteropServices;

namespace RaldeNex
{
    /// <summary>
    /// Wraps the native calls. Strings are passed as NUL-terminated UTF-8 byte arrays, and a native return of 1
    /// counts as success.
    /// </summary>
    class NativeGateway
    {
        public bool restoreSession(string sessionPath)
        {
            return NativeMethods.restoreSession(Encoding.UTF8.GetBytes(sessionPath + "\0"))==1;
        }

        public bool login(string qrFilename, string sessionPath)
        {
            return NativeMethods.login(Encoding.UTF8.GetBytes(qrFilename + "\0"), Encoding.UTF8.GetBytes(sessionPath + "\0"))==1;
        }

        public string sendWP(int msgType, string mobileNo, string tmsg)
        {
            // The reply is read as an ANSI string from the pointer the native call returns.
            return Marshal.PtrToStringAnsi(NativeMethods.sendWP(msgType, Encoding.UTF8.GetBytes(mobileNo + "\0"), Encoding.UTF8.GetBytes(tmsg + "\0")));
        }

        public bool IsConnected()
        {
            return NativeMethods.IsConnected() == 1;
        }

        public string GetLastError()
        {
            return Marshal.PtrToStringAnsi(NativeMethods.GetError());
        }
    }

    
}
