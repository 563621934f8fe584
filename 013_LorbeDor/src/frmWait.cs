using System;
using System.Threading;
using System.Windows.Forms;

namespace LorbeDor
{
    // Modal "please wait" box: runs the work on a background thread while it is shown and closes
    // itself when the work ends. An exception thrown by the work is raised again by ShowDialog.
    public partial class frmWait : Form
    {
        private Action _work;
        private Exception _error;

        public frmWait(string title, string message, Action work)
        {
            InitializeComponent();
            lblTitle.Text = title;
            lblMessage.Text = message;
            _work = work;
        }

        public new DialogResult ShowDialog()
        {
            DialogResult result = base.ShowDialog();
            if (_error != null)
            {
                Exception ex = _error;
                _error = null;
                throw ex;
            }
            return result;
        }

        public void ChangeMessage(string message)
        {
            SetText(lblMessage, message);
        }

        protected void SetText(Label lbl, string text)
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

        private void frmWait_Shown(object sender, EventArgs e)
        {
            // Without work (FrmProgress) the box stays up until its caller closes it.
            if (_work == null) return;
            Thread th = new Thread(() =>
            {
                try
                {
                    if (_work != null) _work();
                }
                catch (Exception ex)
                {
                    _error = ex;
                }
                BeginInvoke(new MethodInvoker(delegate ()
                {
                    this.DialogResult = DialogResult.OK;
                    this.Close();
                }));
            });
            th.IsBackground = true;
            th.SetApartmentState(ApartmentState.STA);
            th.Start();
        }
    }
}
