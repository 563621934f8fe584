using System.Windows.Forms;
using LorbeDor;

namespace BelneBex.Class
{
    /// <summary>
    /// Modal progress window: ShowDlg blocks the thread that shows it, while a worker thread
    /// reports through the other methods and ends it with CloseDlg.
    /// </summary>
    public class DDialog
    {
        private FrmProgress fpg = null;

        private string _title = "";

        // A close asked for before the window was up (the worker ended first), carried out once it shows.
        private bool closeAsked = false;

        // The form of an earlier export is closed, or this one's is not up yet.
        private bool NoWindow
        {
            get { return fpg == null || fpg.IsDisposed || !fpg.IsHandleCreated; }
        }

        public DDialog(string title)
        {
            this._title = title;
        }

        public void ShowDlg()
        {
            if (fpg == null || fpg.IsDisposed)
            {
                fpg = new FrmProgress();
                // Posted, as Mono raises no Shown on the next show of a form closed inside it.
                fpg.Shown += delegate { lock (this) { if (closeAsked) fpg.BeginInvoke(new MethodInvoker(fpg.Close)); } };
            }

            fpg.ShowDialog();
            // Cleared once the modal loop returns, so a close left over from this run cannot shut
            // the next one as soon as it shows.
            closeAsked = false;
        }

        public void CloseDlg()
        {
            lock (this) { if (NoWindow) { closeAsked = true; return; } }
            
            // Close must run on the thread that owns the form; Invoke waits until it has.
            if (fpg.InvokeRequired)
            {
                fpg.Invoke(new MethodInvoker(delegate ()
                {
                    fpg.Close();
                }));
            }
            else
            {
                fpg.Close();
            }
        }

        public void ChangeTitle(string tlt)
        {
            if (NoWindow) return;

            fpg.ChangeTitle(tlt);
        }

        public void ChangeProgress(string desc)
        {
            if (NoWindow) return;

            fpg.ChangeProgress(desc);
        }
    }
}
