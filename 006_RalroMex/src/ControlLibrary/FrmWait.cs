using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;

namespace ControlLibrary
{
    /// <summary>
    /// Modal wait dialog: runs the work on a background thread once the dialog is shown, closes
    /// itself when the work ends, and throws the work's exception from ShowDialog.
    /// </summary>
    public partial class FrmWait : Form
    {
        /// <summary>
        /// The dialog refuses to close while this is false; the work may set it, and it is set
        /// to true when the work ends.
        /// </summary>
        public bool canClose = false;

        private readonly Action _work;
        private readonly WaitImages _image;
        private Exception _error;

        public FrmWait(string title, string message, WaitImages image, Action work)
        {
            InitializeComponent();
            this.Text = title;
            lblMessage.Text = message;
            _image = image;
            _work = work;
            // No animation files ship with the library: the image stays a blank placeholder.
            picImage.Visible = _image != WaitImages.None;
            this.Shown += FrmWait_Shown;
            this.FormClosing += FrmWait_FormClosing;
        }

        private void FrmWait_Shown(object sender, EventArgs e)
        {
            Thread worker = new Thread(() =>
            {
                try
                {
                    if (_work != null)
                        _work();
                }
                catch (Exception ex)
                {
                    _error = ex;
                }
                BeginInvoke(new Action(() =>
                {
                    canClose = true;
                    Close();
                }));
            });
            worker.IsBackground = true;
            worker.SetApartmentState(ApartmentState.STA);
            worker.Start();
        }

        private void FrmWait_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!canClose)
                e.Cancel = true;
        }

        /// <summary>
        /// Shows the dialog until the work ends; an exception from the work is thrown here.
        /// </summary>
        public new DialogResult ShowDialog()
        {
            DialogResult result = base.ShowDialog();
            if (_error != null)
                ExceptionDispatchInfo.Capture(_error).Throw();
            return result;
        }
    }
}
