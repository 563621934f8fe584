using System;
using System.Windows.Forms;
using Enterprise.Tests.AxMRDLLST91;
using JalneLia;
using Xunit;
using Ui = Enterprise.Tests.LorbeDor.Ui;

namespace Enterprise.Tests.JalneLia
{
    /// <summary>
    /// Registering: choosing "Yes" asks 007's subscription check first, which its server
    /// stand-in refuses, so the company is not registered.
    /// </summary>
    [Collection("AxMRDLLST91")]
    public class AmcRefusalTests
    {
        readonly SubServerFixture fx;
        public AmcRefusalTests(SubServerFixture fx) { this.fx = fx; }

        [Fact]
        public void RegisterCompany_Yes_RefusedBySubscriptionCheck()
        {
            using (SyncEnv env = new SyncEnv())
            {
                env.SeedSoftware("101");
                var f = new frmAdvanceSetup(env.Cmp, "Shree Traders", "", "GUID-0001", "02", SyncEnv.Yr, SyncEnv.YearList, false, false, false);
                Ui.Drive(() => f.ShowDialog(),
                    Ui.On<frmAdvanceSetup>(x =>
                    {
                        ComboBox cmb = Ui.Field<ComboBox>(x, "cmbRegister");
                        // The list is opened and "Yes" clicked in it (Mono's drop-down list).
                        cmb.DroppedDown = true;
                        int y = cmb.FindStringExact("Yes") * cmb.ItemHeight + cmb.ItemHeight / 2 + 1;
                        typeof(Control).GetMethod("OnMouseUp", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                            .Invoke(Ui.Field<Control>(cmb, "listbox_ctrl"), new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, y, 0) });
                        Assert.Equal("No", cmb.Text);
                        x.Close();
                    }));
                Assert.Empty(env.Srv.Companies);
                global::AxMRDLLST91.AMCParams p = global::AxMRDLLST91.MR.AmcExpired();
                Assert.True(p.IsError || p.IsAMCExpired);
            }
        }
    }
}
