using System;
using System.Threading;
using ControlLibrary;
using Xunit;

namespace Enterprise.Tests.RalroMex
{
    [Collection("RalroMex")]
    public class FrmWaitTests
    {
        [Fact]
        public void ShowDialog_RunsTheWorkAndClosesItself()
        {
            int workThread = 0;
            FrmWait fw = null;
            fw = new FrmWait("Please wait...", "Working", WaitImages.FacebookWait, () =>
            {
                fw.canClose = false;
                Thread.Sleep(200);
                workThread = Thread.CurrentThread.ManagedThreadId;
                fw.canClose = true;
            });
            using (fw)
            {
                fw.ShowDialog();
                Assert.False(fw.Visible);
            }
            Assert.NotEqual(0, workThread);
            Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, workThread);
        }

        [Fact]
        public void ShowDialog_ThrowsTheWorksException()
        {
            using (FrmWait f = new FrmWait("Please Wait...", "", WaitImages.TurningIndicator, () => { throw new InvalidOperationException("server down"); }))
            {
                var ex = Assert.Throws<InvalidOperationException>(() => f.ShowDialog());
                Assert.Equal("server down", ex.Message);
            }
        }
    }
}
