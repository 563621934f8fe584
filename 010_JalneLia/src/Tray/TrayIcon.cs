/*
 * Wraps a tray NotifyIcon: Display sets its tooltip, icon and visibility, and wires the
 * double-click to a TrayMenu handler only when the wifi flag is set. Dispose removes the icon,
 * then closes an open frmStatus form and ignores any error from that step.
 */
using System;
using System.Windows.Forms;

namespace JalneLia.Tray
{
    public class TrayIcon : IDisposable
    {
        public NotifyIcon ni;
        private bool ISWebSync;
        private bool ISWifiSync;
        private msyncMain objMSync;

        /// <summary>
        /// The icon is created hidden; it shows only once Display runs.
        /// </summary>
        public TrayIcon(bool _ISWeb, bool _ISWifi, msyncMain _objMsync)
        {
            ni = new NotifyIcon();
            objMSync = _objMsync;
            this.ISWebSync = _ISWeb;
            this.ISWifiSync = _ISWifi;
        }

        public void Display()
        {
            ni.Text = "Miracle ";
            ni.Icon = Properties.Resources.miracle;
            ni.Visible = true;
            if (ISWifiSync)
            {
                ni.DoubleClick += new System.EventHandler(new TrayMenu(objMSync).IpMenuItem_Click);
            }
        }

        public void Dispose()
        {
            ni.Dispose();
            try
            { if (GlobalClass.IsFormAlreadyOpen(typeof(frmStatus)) != null) { Application.OpenForms["frmStatus"].Close(); } }
            catch { }
        }
    }
}
