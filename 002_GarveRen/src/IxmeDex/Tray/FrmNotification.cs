using IxmeDex.Classes;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace IxmeDex.Tray
{
    /// <summary>
    /// A small notice at the bottom right of the screen that closes itself after the time given;
    /// status "I" info, "W" warning, "E" error. Popup runs the notice's own message loop, unless the
    /// thread that started the sync runs forms.
    /// </summary>
    public class FrmNotification : Form
    {
        Label lblTitle;
        Label lblMessage;
        Timer tmrClose;

        /// <summary>The forms' context of the thread that started the sync, if it has one.</summary>
        internal static System.Threading.SynchronizationContext UiContext;

        public FrmNotification()
        {
            lblTitle = new Label { Dock = DockStyle.Top, Height = 24, Font = new Font(Font, FontStyle.Bold), TextAlign = ContentAlignment.MiddleLeft };
            lblMessage = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft };
            tmrClose = new Timer();
            tmrClose.Tick += (s, e) => { tmrClose.Stop(); Close(); };
            lblMessage.Click += (s, e) => Close();
            Controls.Add(lblMessage);
            Controls.Add(lblTitle);
            Name = "FrmNotification";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ShowInTaskbar = false;
            TopMost = true;
            StartPosition = FormStartPosition.Manual;
            Size = new Size(320, 110);
            Padding = new Padding(8);
        }

        public void Popup(string title, string msg, int timeOut, string status, SyncConfig objSyncConfig)
        {
            Text = title;
            lblTitle.Text = objSyncConfig != null ? objSyncConfig.CompanyName : title;
            lblMessage.Text = msg;
            BackColor = status == "E" ? Color.MistyRose : status == "W" ? Color.LightYellow : Color.AliceBlue;
            Rectangle wa = Screen.PrimaryScreen.WorkingArea;
            Location = new Point(wa.Right - Width - 10, wa.Bottom - Height - 10);
            tmrClose.Interval = Math.Max(timeOut, 1);
            // Mono's forms paint from one thread at a time only: the notice is shown on the thread that
            // started the sync when that thread runs the program's forms
            if (UiContext != null)
            {
                UiContext.Post(s => { tmrClose.Start(); Show(); }, null);
                return;
            }
            tmrClose.Start();
            Application.Run(this);
        }
    }
}
