/*
 * Builds the tray icon's context menu with two items: "Sync Status" opens the status form unless
 * one is already open, and "IP Address" lists the addresses resolved for the machine name in a
 * message box when GUIRequired is set on msyncMain. Both click handlers catch and ignore every
 * exception.
 */
using System;
using System.Windows.Forms;
using System.Net;

namespace JalneLia.Tray
{
    class TrayMenu
    {
        private msyncMain objMSync = null;
        public TrayMenu(msyncMain _objMsync)
        {
            objMSync = _objMsync;
        }

        public ContextMenuStrip Create()
        {

            // Add the default menu options.
            ContextMenuStrip menu = new ContextMenuStrip();
            ToolStripMenuItem item;


            // Sync status form.
            item = new ToolStripMenuItem();
            item.Text = "Sync Status";
            item.Click += new EventHandler(item_Click);
            menu.Items.Add(item);

            //ipmenu                                                                            
            item = new ToolStripMenuItem();
            item.Text = "IP Address";
            item.Click += new EventHandler(IpMenuItem_Click);
            menu.Items.Add(item);


            return menu;
        }


        public void IpMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                string ipAddresses = "";
                // Each address resolved for the machine name goes on its own line; when
                // GUIRequired is false the list is built but not shown.
                foreach (IPAddress ip in Dns.Resolve(Environment.MachineName).AddressList)
                {
                    ipAddresses = ipAddresses + ip.ToString() + Environment.NewLine;
                }
                if (objMSync.GUIRequired)
                {
                    MessageBox.Show(ipAddresses, "IP Address", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch
            {
            }
        }

        public void item_Click(object sender, EventArgs e)
        {
            try
            {
                frmStatus obj;
                // A second click while the status form is open does nothing, so only one status
                // form exists at a time.
                if (GlobalClass.IsFormAlreadyOpen(typeof(frmStatus)) != null)
                {
                    return;
                }
                obj = new frmStatus(objMSync, false);
                // ShowDialog blocks the menu's thread until the status form closes.
                obj.ShowDialog();

            }
            catch
            {
            }
        }
    }
}
