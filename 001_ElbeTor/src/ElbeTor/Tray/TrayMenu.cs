/*
 * Builds the tray's context menu with a single item whose click opens the progress window on a new
 * thread.
 */
using System;
using System.Windows.Forms;
using ElbeTor.Syncfrms;
using System.Threading;
using LorbeDor;

namespace ElbeTor.Tray
{
    class TrayMenu
    {
        public ContextMenuStrip Create()
        {
            ContextMenuStrip cm = new ContextMenuStrip();
            #region Upload Menu

            ToolStripMenuItem upload = new ToolStripMenuItem();
            upload.Text = "Android Sync.";
            upload.Click += new EventHandler(item_Click);
            cm.Items.Add(upload);
            #endregion
            return cm;
        }
        void item_Click(object sender, EventArgs e)
        {
            // ShowDialog blocks, so it runs on its own thread and the click handler returns at
            // once.
            new Thread(ShowProgress).Start();
        }

        void ShowProgress()
        {
            try
            {
                // A second click while a FrmProgress is open does nothing; any error while showing
                // the window is swallowed.
                if (GlobalClass.IsFormAlreadyOpen(typeof(FrmProgress)) != null) return;
                new FrmProgress().ShowDialog();
            }
            catch { }
        }
    }
}
