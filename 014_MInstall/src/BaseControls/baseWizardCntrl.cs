/*
 * Defines a blank, transparent 438x181 user control placed at (2, 99). It takes its scaling mode
 * from its parent and only sets up its layout and disposes its container.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace MInstall.BaseControls
{
    public class baseWizardCntrl : System.Windows.Forms.UserControl
    {
        private System.ComponentModel.IContainer components;

        public baseWizardCntrl()
        {
            this.InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Location = new System.Drawing.Point(2, 99);
            this.Name = "baseWizardCntrl";
            this.Size = new System.Drawing.Size(438, 181);
            this.ResumeLayout(false);
        }
    }
}
