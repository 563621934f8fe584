using System.Windows.Forms;
using LorbeDor;

namespace BelneBex.Class
{
    public class DDialog
    {
        private FrmProgress fpg = null;

        private string _title = "";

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
            }

            fpg.ShowDialog();
        }

        public void CloseDlg()
        {
            // A dialog already closed (by the worker itself) has no window left to close.
            if (NoWindow) return;
            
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
