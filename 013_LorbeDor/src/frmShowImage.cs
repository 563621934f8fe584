/*
 * Shows a product picture, stretched, as the background of a fixed-size dialog titled with the
 * product name. When the path is blank it keeps the No_Image resource set in InitializeComponent.
 * The window closes on Escape or as soon as it loses activation.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LorbeDor
{
    public class frmShowImage : Form
    {
        private System.ComponentModel.IContainer components;

        public frmShowImage(string imagepath, string ProductName)
        {
            InitializeComponent();
            // Pinning both minimum and maximum to the designer size keeps the window from being
            // resized.
            this.MinimumSize = this.Size;
            this.MaximumSize = this.Size;
            this.StartPosition = FormStartPosition.CenterScreen;
            if (!string.IsNullOrWhiteSpace(imagepath))
            {
                // Image.FromFile throws when the file is missing or is not a valid image.
                this.BackgroundImage = Image.FromFile(imagepath);
            }
            this.Text = ProductName;
        }

        private void frmShowImage_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Clicking outside the window deactivates it and so closes it.
        /// </summary>
        private void frmShowImage_Deactivate(object sender, EventArgs e)
        {
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // frmShowImage
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackgroundImage = LorbeDor.Properties.Resources.No_Image;
            this.BackgroundImageLayout = ImageLayout.Stretch;
            this.ClientSize = new Size(292, 273);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmShowImage";
            this.Text = "frmShowImage";
            this.Deactivate += new EventHandler(this.frmShowImage_Deactivate);
            this.KeyDown += new KeyEventHandler(this.frmShowImage_KeyDown);
            this.ResumeLayout(false);
        }
    }
}
