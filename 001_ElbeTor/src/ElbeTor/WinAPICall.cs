using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ElbeTor
{
    /// <summary>
    /// The window call of user32 that the tray icon uses. Where there is no user32 (Mono off
    /// Windows) it shows the window only when the handle is a form of this process, and
    /// otherwise does nothing.
    /// </summary>
    public class WinAPICall
    {
        public enum ShowWindowCommand
        {
            Show = 5
        }

        [DllImport("user32.dll", EntryPoint = "ShowWindow")]
        private static extern bool User32ShowWindow(IntPtr hWnd, ShowWindowCommand nCmdShow);

        /// <summary>
        /// Returns true when the window was visible before the call.
        /// </summary>
        public static bool ShowWindow(IntPtr hWnd, ShowWindowCommand nCmdShow)
        {
            if (Environment.OSVersion.Platform != PlatformID.Unix)
            {
                return User32ShowWindow(hWnd, nCmdShow);
            }
            Control window = Control.FromHandle(hWnd);
            if (window == null)
            {
                return false;
            }
            bool wasVisible = window.Visible;
            window.Show();
            window.BringToFront();
            return wasVisible;
        }
    }
}
