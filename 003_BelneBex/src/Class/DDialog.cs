using System.Windows.Forms;
using LorbeDor;

namespace BelneBex.Class
{
    public class DDialog
    {
        private FrmProgress fpg = null;

        private string _title = "";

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
            if (fpg == null || fpg.IsDisposed || !fpg.IsHandleCreated) return;
            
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
            // The form of an earlier export is closed, and this one's is not up yet.
            if (fpg == null || fpg.IsDisposed || !fpg.IsHandleCreated) return;

            fpg.ChangeTitle(tlt);
        }

        public void ChangeProgress(string desc)
        {
            if (fpg == null || fpg.IsDisposed || !fpg.IsHandleCreated) return;

            fpg.ChangeProgress(desc);
        }
    }
}
