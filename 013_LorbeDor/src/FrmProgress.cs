namespace LorbeDor
{
    // Progress box shown modally by the callers' DDialog while a BackgroundWorker runs; the
    // worker changes its two lines and the caller closes it. The wait box's layout, with no work
    // of its own to run.
    public class FrmProgress : frmWait
    {
        public FrmProgress() : base("Please Wait...", "", null)
        {
        }

        public void ChangeTitle(string title)
        {
            SetText(lblTitle, title);
        }

        public void ChangeProgress(string progress)
        {
            ChangeMessage(progress);
        }
    }
}
