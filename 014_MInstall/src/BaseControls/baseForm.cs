/*
 * Builds a fixed-size wizard window that opens centred on screen. It holds a 453x366 content panel
 * above Previous, Next and Cancel buttons, all public so other code can fill the panel and handle
 * the buttons.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace MInstall.BaseControls
{
    public class baseForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        public System.Windows.Forms.Panel panel1;
        public System.Windows.Forms.Button btncancel;
        public System.Windows.Forms.Button btnnext;
        public System.Windows.Forms.Button btnprevious;

        public baseForm()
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
            this.panel1 = new System.Windows.Forms.Panel();
            this.btncancel = new System.Windows.Forms.Button();
            this.btnnext = new System.Windows.Forms.Button();
            this.btnprevious = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.panel1.BackColor = System.Drawing.Color.Transparent;
            this.panel1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.panel1.Location = new System.Drawing.Point(2, 54);
            this.panel1.Margin = new System.Windows.Forms.Padding(0);
            this.panel1.MaximumSize = new System.Drawing.Size(453, 366);
            this.panel1.MinimumSize = new System.Drawing.Size(453, 366);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(453, 366);
            this.panel1.TabIndex = 0;
            this.btncancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btncancel.Font = new System.Drawing.Font("Verdana", 11f, System.Drawing.FontStyle.Bold);
            this.btncancel.Location = new System.Drawing.Point(497, 449);
            this.btncancel.Name = "btncancel";
            this.btncancel.Size = new System.Drawing.Size(88, 27);
            this.btncancel.TabIndex = 2;
            this.btncancel.Text = "&Cancel";
            this.btncancel.UseVisualStyleBackColor = true;
            this.btnnext.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnnext.Font = new System.Drawing.Font("Verdana", 11f, System.Drawing.FontStyle.Bold);
            this.btnnext.Location = new System.Drawing.Point(379, 449);
            this.btnnext.Name = "btnnext";
            this.btnnext.Size = new System.Drawing.Size(88, 27);
            this.btnnext.TabIndex = 1;
            this.btnnext.Text = "&Next >";
            this.btnnext.UseVisualStyleBackColor = true;
            this.btnprevious.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnprevious.Font = new System.Drawing.Font("Verdana", 11f, System.Drawing.FontStyle.Bold);
            this.btnprevious.Location = new System.Drawing.Point(241, 449);
            this.btnprevious.Name = "btnprevious";
            this.btnprevious.Size = new System.Drawing.Size(105, 27);
            this.btnprevious.TabIndex = 0;
            this.btnprevious.Text = "< &Privious";
            this.btnprevious.UseVisualStyleBackColor = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ClientSize = new System.Drawing.Size(650, 488);
            this.Controls.Add(this.btncancel);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.btnnext);
            this.Controls.Add(this.btnprevious);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "baseForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Miracle Setup";
            this.ResumeLayout(false);
        }
    }
}
