using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using LorbeDor;
using Xunit;

namespace Enterprise.Tests.LorbeDor
{
    [Collection("LorbeDor")]
    public class DialogTests
    {
        [Fact]
        public void FrmWait_RunsWorkAndClosesItself()
        {
            int done = 0;
            frmWait f = null;
            f = new frmWait("Please Wait...", "", () =>
            {
                f.ChangeMessage("working");
                done = Thread.CurrentThread.ManagedThreadId;
            });
            using (f) f.ShowDialog();
            Assert.NotEqual(0, done);
            Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, done);
        }

        [Fact]
        public void FrmWait_ErrorOfWorkReachesCaller()
        {
            using (var f = new frmWait("Please Wait...", "", () => { throw new InvalidOperationException("x"); }))
                Assert.Throws<InvalidOperationException>(() => f.ShowDialog());
        }

        [Fact]
        public void FrmProgress_ChangedFromWorkerAndClosedByIt()
        {
            var fpg = new FrmProgress();
            string seen = null;
            var bw = new BackgroundWorker();
            bw.DoWork += (s, e) =>
            {
                while (!fpg.IsHandleCreated) Thread.Sleep(10);
                fpg.ChangeTitle("Exporting Data. Please Wait...");
                fpg.ChangeProgress("Generating Excel...");
                fpg.Invoke(new MethodInvoker(() => { seen = fpg.Controls["lblProgress"].Text; fpg.Close(); }));
            };
            bw.RunWorkerAsync();
            fpg.ShowDialog();
            Assert.Equal("Generating Excel...", seen);
        }
    }
}
