/*
 * Wraps one modal progress form that a caller shows on the UI thread while work runs elsewhere and
 * closes from any thread. A close that arrives before the form has a window handle is recorded in
 * a locked flag, and the form's Shown handler then closes it, so an early close still ends the
 * blocking ShowDialog.
 */
using System.Windows.Forms;
using LorbeDor;

namespace TelneTo.Class
{
    public class DDialog
    {
        FrmProgress fpg;
        string _title = "";
        readonly object _sync = new object();
        bool _closeRequested;

        public DDialog(string title)
        {
            this._title = title;
        }

        public void ShowDlg()
        {
            // The form is rebuilt only when it is absent or disposed, so the Shown handler is
            // attached once per form instance.
            if (fpg == null || fpg.IsDisposed)
            {
                fpg = new FrmProgress();
                fpg.Shown += (s, e) =>
                {
                    lock (_sync)
                    {
                        if (!_closeRequested)
                            return;
                        _closeRequested = false;
                    }
                    // Posted, as Mono raises no Shown on the next show of a form closed inside it.
                    ((Form)s).BeginInvoke(new MethodInvoker(((Form)s).Close));
                };
            }
            fpg.ShowDialog();
        }
        public void CloseDlg()
        {
            lock (_sync)
            {
                // Without a handle, Invoke cannot reach the form, so the request is left for the
                // Shown handler.
                if (fpg == null || !fpg.IsHandleCreated)
                {
                    _closeRequested = true;
                    return;
                }
            }

            if (fpg.InvokeRequired)
            {
                fpg.Invoke(new MethodInvoker(() =>
                {
                    fpg.Close();
                }));
                return;
            }
            
            fpg.Close();
        }

        public void ChangeTitle(string tlt)
        {
            if (fpg == null)
                return;

            fpg.ChangeTitle(tlt);
        }

        public void ChangeProgress(string desc)
        {
            if (fpg == null)
                return;

            fpg.ChangeProgress(desc);
        }
    }
}
