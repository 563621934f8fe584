/*
 * Builds the tray context menu with a single status item. Clicking it opens frmStatus as a modal
 * dialog unless one is already open.
 */
using System;
using System.Windows.Forms;

namespace IxmeDex.Tray
{
    class TrayMenu
    {
        public ContextMenuStrip Create()
        {
            var menu = new ContextMenuStrip();
            var statusItem = new ToolStripMenuItem();
            statusItem.Text = "M-Sync Status";
            statusItem.Click += item_Click;
            menu.Items.Add(statusItem);
            return menu;
        }
        private void item_Click(object sender, EventArgs e)
        {
            try
            {
                // A non-null result from TrayIcon.IsFormAlreadyOpen ends the handler, so no second
                // status form is opened.
                if (TrayIcon.IsFormAlreadyOpen(typeof(GUI.frmStatus))!=null)
                {
                    return;
                }
                GUI.frmStatus frmStatus = new GUI.frmStatus();
                // ShowDialog blocks until the form closes. Any exception raised while creating or
                // showing it is swallowed by the empty catch, and the click then does nothing.
                frmStatus.ShowDialog();
            }
            catch
            {
            }
        }
    }
}
