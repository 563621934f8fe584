/*
 * Opens a window with an embedded browser on the taxpayer search page, types the given GSTIN into
 * its GSTIN field and then moves focus to the captcha field. The constructor starts navigation and
 * a BackgroundWorker whose DoWork blocks on a ManualResetEvent. The first ProgressChanged event
 * that finds the GSTIN field sends the keystrokes, sets the event and marks the page as loaded.
 * The worker then waits one more second, and its completion handler focuses the captcha field and
 * clears it. Escape closes the window.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;

namespace BelneBex.SearchGSTIN
{
    public partial class GSTINSearch : Form
    {
        private BackgroundWorker bw = new BackgroundWorker();
        /// <summary>
        /// Created unsignalled and set only once, after the GSTIN has been typed, which releases
        /// the background wait.
        /// </summary>
        private ManualResetEvent wait = new ManualResetEvent(false);
        private string _gstin = string.Empty;
        private string _searchApiAddress;
        /// <summary>
        /// ProgressChanged fires many times during loading; this flag limits the typing to the
        /// first time the field is found.
        /// </summary>
        private bool isLoaded = false;
        public GSTINSearch(string GSTIN)
        {
            InitializeComponent();
            _gstin = GSTIN;
            _searchApiAddress = "https://services.gst.gov.in/services/searchtp";
            this.Text = string.Format(" Search Taxpayer [{0}]", GSTIN);

            //Configure Background Worker
            bw.DoWork += new DoWorkEventHandler(Bw_DoWork);
            bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Bw_RunWorkerCompleted);

            //Navigate Browser
            webBrowser1.Navigate(_searchApiAddress);
            // Started after Navigate so that the worker is already waiting when progress events
            // arrive.
            bw.RunWorkerAsync();
        }

        private void Bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs on the UI thread after DoWork ends, so it can use the browser document
            // directly.
            HtmlElement domElement = webBrowser1.Document.GetElementById("fo-captcha");
            if (domElement != null)
            {
                webBrowser1.Document.Focus();
                domElement.Focus();
                domElement.SetAttribute("value", "");
            }
        }

        private void Bw_DoWork(object sender, DoWorkEventArgs e)
        {
            // Blocks the worker thread, not the UI, until the GSTIN field has been filled.
            wait.WaitOne();
            System.Threading.Thread.Sleep(1000);
        }

        private void webBrowser1_ProgressChanged(object sender, WebBrowserProgressChangedEventArgs e)
        {
            if (!isLoaded && webBrowser1.Document != null)
            {
                webBrowser1.Focus();

                HtmlElement domElement = webBrowser1.Document.GetElementById("for_gstin");
                if (domElement != null)
                {
                    domElement.Focus();

                    // Caps Lock inverts the case of keystrokes SendKeys simulates, so lower-case
                    // text is sent while it is on, letting the field receive upper-case letters.
                    if (Control.IsKeyLocked(Keys.CapsLock))
                    {
                        SendKeys.Send(_gstin.ToLower());
                    }
                    else
                    {
                        SendKeys.Send(_gstin.ToUpper());
                    }

                    // Signalled only after the keys are sent, so focus moves to the captcha
                    // afterwards.
                    wait.Set();
                    isLoaded = true;
                }
            }

        }
        //Esc Key on Form Close
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Only a bare Escape closes the form; other keys, or Escape with modifiers, go to the
            // default handling.
            if (Control.ModifierKeys == 0 && keyData == Keys.Escape)
            {
                Close();
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }
    }
}
