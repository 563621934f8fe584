namespace RalleRel
{
	public partial class RKWATCH
	{
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			base.SuspendLayout();
			base.AutoScaleDimensions = new global::System.Drawing.SizeF(6f, 13f);
			base.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
			base.BackColor = global::System.Drawing.SystemColors.ActiveCaption;
			base.MaximumSize = new global::System.Drawing.Size(32, 32);
			base.Name = "RKWATCH";
			base.Size = new global::System.Drawing.Size(32, 32);
			base.ResumeLayout(false);
		}

		private global::System.ComponentModel.IContainer components;
	}
}
