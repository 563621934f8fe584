using System;
using System.Windows.Forms;

namespace ElbeTor
{
    /// <summary>
    /// Tray Icon also known as System Tray or Tray Notification
    /// </summary>
    public class TrayIcon : IDisposable
    {
        /// <summary>
        /// Notify Icon
        /// </summary>
        public NotifyIcon ni;

        /// <summary>
        /// Default constructor
        /// </summary>
        public TrayIcon()
        {
            ni = new NotifyIcon();
        }

        /// <summary>
        /// Show Icon on tray
        /// </summary>
        public void Display()
        {
            // Handler is attached on each call, so calling Display twice would show the window
            // twice per click.
            ni.MouseClick += new MouseEventHandler(ni_MouseClick);
            ni.Text = "Miracle";
            ni.Icon = RendaDex.Properties.Resources.miracle;
            ni.Visible = true;
            ni.ContextMenuStrip = new Tray.TrayMenu().Create();
        }

        /// <summary>
        /// Returns the open form of the given type, or null when none is open.
        /// </summary>
        public static Form IsFormAlreadyOpen(Type FormType)
        {
            return GlobalClass.IsFormAlreadyOpen(FormType);
        }

        /// <summary>
        /// Dispose Icon
        /// </summary>
        public void Dispose()
        {
            ni.Dispose();
        }

        /// <summary>
        /// Left click - show the main window
        /// </summary>
        private void ni_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                try {
                    // The handle stays zero until the main window is known, and then the click
                    // does nothing.
                    if (GlobalClass.pHandle != IntPtr.Zero)
                    {
                        WinAPICall.ShowWindow(GlobalClass.pHandle, WinAPICall.ShowWindowCommand.Show);
                    }
                }
                catch {
                }
            }
        }
    }
}
