/*
 * Modal dialog that lists signatories from a caller-supplied DataTable and returns the chosen
 * row's PAN through the public Sign_PAN field when OK is pressed.
 */
namespace MelriZo.GP
{
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Windows.Forms;

    public class FrmSignatory : Form
    {
        private Button Btn_OK;
        private ComboBox CMB_Signatory;
        private IContainer components;
        private Label Lbl_Signatory;
        public string Sign_PAN = "";

        /// <summary>
        /// _dt must have "Name" and "PAN" columns: Name is what the list shows, and PAN is returned
        /// as SelectedValue.
        /// </summary>
        public FrmSignatory(DataTable _dt)
        {
            this.InitializeComponent();
            this.CMB_Signatory.DataSource = _dt;
            this.CMB_Signatory.DisplayMember = "Name";
            this.CMB_Signatory.ValueMember = "PAN";
        }

        /// <summary>
        /// Copies the selected PAN as text before closing with DialogResult.OK; Sign_PAN stays ""
        /// if the dialog closes another way.
        /// </summary>
        private void Btn_OK_Click(object sender, EventArgs e)
        {
            this.Sign_PAN = this.CMB_Signatory.SelectedValue.ToString();
            base.DialogResult = DialogResult.OK;
        }

        private void FrmSignatory_Load(object sender, EventArgs e)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.CMB_Signatory = new System.Windows.Forms.ComboBox();
            this.Lbl_Signatory = new System.Windows.Forms.Label();
            this.Btn_OK = new System.Windows.Forms.Button();
            base.SuspendLayout();
            this.CMB_Signatory.DropDownStyle = ComboBoxStyle.DropDownList;
            this.CMB_Signatory.FormattingEnabled = true;
            this.CMB_Signatory.Items.AddRange(new object[] { "All", "Active", "Cancelled", "Not Searched (-)" });
            this.CMB_Signatory.Location = new Point(0x91, 12);
            this.CMB_Signatory.Name = "CMB_Signatory";
            this.CMB_Signatory.Size = new Size(0xc5, 22);
            this.CMB_Signatory.TabIndex = 3;
            this.Lbl_Signatory.AutoSize = true;
            this.Lbl_Signatory.Location = new Point(0x11, 0x10);
            this.Lbl_Signatory.Name = "Lbl_Signatory";
            this.Lbl_Signatory.Size = new Size(0x7a, 14);
            this.Lbl_Signatory.TabIndex = 2;
            this.Lbl_Signatory.Text = "Select Signatory : ";
            this.Btn_OK.DialogResult = DialogResult.OK;
            this.Btn_OK.Location = new Point(0x91, 0x3e);
            this.Btn_OK.Name = "Btn_OK";
            this.Btn_OK.Size = new Size(0x63, 0x19);
            this.Btn_OK.TabIndex = 4;
            this.Btn_OK.Text = "OK";
            this.Btn_OK.UseVisualStyleBackColor = true;
            this.Btn_OK.Click += new EventHandler(this.Btn_OK_Click);
            base.AutoScaleDimensions = new SizeF(8f, 14f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(0x1af, 0x73);
            base.Controls.Add(this.Btn_OK);
            base.Controls.Add(this.CMB_Signatory);
            base.Controls.Add(this.Lbl_Signatory);
            base.Font = new Font("Verdana", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
            base.KeyPreview = true;
            base.Name = "FrmSignatory";
            base.ShowIcon = false;
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Signatory Details";
            base.Load += new EventHandler(this.FrmSignatory_Load);
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
