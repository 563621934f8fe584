using System.Windows.Forms;

namespace LorbeDor
{
    // Progress box shown modally by the callers' DDialog while a BackgroundWorker runs; the
    // worker changes its two lines and the caller closes it.
    public partial class FrmProgress : Form
    {
        public FrmProgress()
        {
            InitializeComponent();
        }

        public void ChangeTitle(string title)
        {
            SetText(lblTitle, title);
        }

        public void ChangeProgress(string progress)
        {
            SetText(lblProgress, progress);
        }

        private void SetText(Label lbl, string text)
        {
            if (IsDisposed) return;

            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(delegate ()
                {
                    lbl.Text = text;
                }));
            }
            else
            {
                lbl.Text = text;
            }
        }
    }
}
