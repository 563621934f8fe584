/*
 * Collects export settings in a small dialog: export type, file name, target folder and whether to
 * open the file afterwards. The constructor prefills the name and folder, either from a given full
 * file path or from a default folder it creates under the drive root. Clicking Export checks the
 * inputs, copies them into the public fields and sets DialogResult to OK, while Escape sets
 * Cancel. The fields keep their defaults unless Export passes its checks.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace BelneBex.GSTR2A_Match
{
    public class FrmG2AMatExp : Form
    {
        /// <summary>
        /// Public results, written only by BtnExport_Click just before DialogResult becomes OK.
        /// </summary>
        public string _filename = "";
        public int _expType = 0;
        public string _path = "";
        public bool openFile = false;

        private System.ComponentModel.IContainer components = null;
        private CheckBox chkOpen;
        private Panel panel1;
        private Button btnExport;
        private TextBox txtPath;
        private Label label3;
        private TextBox txtFilename;
        private Label label2;
        private ComboBox cmbExptype;
        private Label label1;
        private Button btnBrowse;


        public FrmG2AMatExp(string financialYear,string exportFileName_Prefix, bool isReportStorage)
        {
            InitializeComponent();
            this.Text = "GSTR2A Match Export";
            if (isReportStorage)
            {
                // Splits the full path into its parts, e.g. C:\Reports\Match.xlsx gives the name
                // Match and the folder C:\Reports.
                txtFilename.Text =Path.GetFileNameWithoutExtension(exportFileName_Prefix);
                txtPath.Text = Path.GetDirectoryName(exportFileName_Prefix);
            }
            else
            {
                txtFilename.Text = "GSTR2A_Match";
                // Drive root of the startup folder plus MirReport plus the year, e.g. startup
                // folder D:\App\bin with year FY1 gives D:\MirReport\FY1.
                String defPath = Path.Combine(Path.GetPathRoot(Application.StartupPath), "MirReport", financialYear);
                if (!Directory.Exists(defPath))
                    Directory.CreateDirectory(defPath);
                txtPath.Text = defPath;
            }
            btnBrowse.Visible = !GlobalClass.lRestfold;
            // This is set before the SelectedIndexChanged handler is attached below, so the
            // handler does not run for this first selection and chkOpen keeps its designer
            // visibility.
            cmbExptype.SelectedIndex = 0;
            // KeyPreview lets the form's KeyDown handler see Escape even while a child control has
            // focus.
            this.KeyPreview = true;
            KeyDown += new KeyEventHandler(FrmG2AMatExp_KeyDown);
            btnBrowse.Click += new EventHandler(BtnBrowse_Click);
            btnExport.Click += new EventHandler(BtnExport_Click);
            cmbExptype.SelectedIndexChanged += new EventHandler(CmbExptype_SelectedIndexChanged);
        }

        private void CmbExptype_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cmbExptype.SelectedItem != null)
            {
                if (cmbExptype.Text == "Excel")
                    chkOpen.Visible = true;
                else
                    chkOpen.Visible = false;
            }
        }

        private void BtnExport_Click(object sender, EventArgs e)
        {
            // Only the blank check uses the trimmed text; the untrimmed text is what gets stored
            // in _filename.
            if (string.IsNullOrEmpty(txtFilename.Text.Trim()) || txtFilename.Text.IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
            {
                MessageBox.Show("Invalid filename!", "Miracle",MessageBoxButtons.OK, MessageBoxIcon.Error);
                txtFilename.Focus();
                return;
            }
            if (string.IsNullOrEmpty(txtPath.Text.Trim()) || !Directory.Exists(txtPath.Text))
            {
                MessageBox.Show("Invalid path!", "Miracle", MessageBoxButtons.OK, MessageBoxIcon.Error);
                txtPath.Focus();
                return;
            }

            this._filename = txtFilename.Text;
            if (cmbExptype.Text == "Excel")
            {
                this._expType = 0;
                this._filename += ".xlsx";
            }
            this._path = txtPath.Text;
            // When the checkbox is hidden, openFile keeps its previous value.
            if (chkOpen.Visible)
                this.openFile = chkOpen.Checked;
            // If the form was shown with ShowDialog, setting DialogResult closes it and ShowDialog
            // returns this value.
            this.DialogResult = DialogResult.OK;
        }

        private void BtnBrowse_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog FBD = new FolderBrowserDialog())
            {
                if(txtPath.Text!="")
                {
                    FBD.SelectedPath = txtPath.Text;
                    // The keystrokes are queued before ShowDialog runs, so they are handled once
                    // the folder dialog is active.
                    SendKeys.Send("{TAB}{TAB}{RIGHT}");
                }
                if (FBD.ShowDialog() == DialogResult.OK)
                {
                    txtPath.Text = FBD.SelectedPath;
                    if (!Directory.Exists(FBD.SelectedPath))
                        Directory.CreateDirectory(FBD.SelectedPath);
                }
            }
        }

        private void FrmG2AMatExp_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
                this.DialogResult = DialogResult.Cancel;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The export type list holds only Excel, and the DropDownList style blocks free text, so
        /// cmbExptype.Text is Excel whenever an item is selected.
        /// </summary>
        private void InitializeComponent()
        {
            this.chkOpen = new CheckBox();
            this.panel1 = new Panel();
            this.btnExport = new Button();
            this.txtPath = new TextBox();
            this.label3 = new Label();
            this.txtFilename = new TextBox();
            this.label2 = new Label();
            this.cmbExptype = new ComboBox();
            this.label1 = new Label();
            this.btnBrowse = new Button();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // chkOpen
            // 
            this.chkOpen.AutoSize = true;
            this.chkOpen.Font = new Font("Calibri", 11.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.chkOpen.Location = new Point(497, 35);
            this.chkOpen.Name = "chkOpen";
            this.chkOpen.Size = new Size(165, 22);
            this.chkOpen.TabIndex = 13;
            this.chkOpen.Text = "Open File After Export";
            this.chkOpen.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnExport);
            this.panel1.Dock = DockStyle.Bottom;
            this.panel1.Location = new Point(0, 104);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(714, 52);
            this.panel1.TabIndex = 17;
            // 
            // btnExport
            // 
            this.btnExport.Font = new Font("Calibri", 11.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.btnExport.Location = new Point(627, 11);
            this.btnExport.Name = "btnExport";
            this.btnExport.Size = new Size(75, 26);
            this.btnExport.TabIndex = 0;
            this.btnExport.Text = "Ex&port";
            this.btnExport.UseVisualStyleBackColor = true;
            // 
            // txtPath
            // 
            this.txtPath.BackColor = Color.White;
            this.txtPath.Font = new Font("Verdana", 10F);
            this.txtPath.Location = new Point(120, 62);
            this.txtPath.Name = "txtPath";
            this.txtPath.ReadOnly = false;
            this.txtPath.Size = new Size(542, 24);
            this.txtPath.TabIndex = 15;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new Font("Calibri", 11.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new Point(12, 66);
            this.label3.Name = "label3";
            this.label3.Size = new Size(36, 18);
            this.label3.TabIndex = 16;
            this.label3.Text = "Path";
            // 
            // txtFilename
            // 
            this.txtFilename.Font = new Font("Verdana", 10F);
            this.txtFilename.Location = new Point(120, 33);
            this.txtFilename.Name = "txtFilename";
            this.txtFilename.Size = new Size(371, 24);
            this.txtFilename.TabIndex = 12;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new Font("Calibri", 11.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new Point(12, 37);
            this.label2.Name = "label2";
            this.label2.Size = new Size(71, 18);
            this.label2.TabIndex = 14;
            this.label2.Text = "File Name";
            // 
            // cmbExptype
            // 
            this.cmbExptype.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbExptype.Font = new Font("Verdana", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.cmbExptype.FormattingEnabled = true;
            this.cmbExptype.Items.AddRange(new object[] {
            "Excel"});
            this.cmbExptype.Location = new Point(120, 4);
            this.cmbExptype.Name = "cmbExptype";
            this.cmbExptype.Size = new Size(175, 24);
            this.cmbExptype.TabIndex = 10;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new Font("Calibri", 11.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new Point(12, 8);
            this.label1.Name = "label1";
            this.label1.Size = new Size(81, 18);
            this.label1.TabIndex = 11;
            this.label1.Text = "Export Type";
            // 
            // btnBrowse
            // 
            this.btnBrowse.Font = new Font("Calibri", 11.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.btnBrowse.Location = new Point(668, 62);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new Size(34, 23);
            this.btnBrowse.TabIndex = 18;
            this.btnBrowse.Text = "...";
            this.btnBrowse.UseVisualStyleBackColor = true;
            // 
            // FrmG2AMatExp
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.FromArgb(211, 233, 250);
            this.ClientSize = new Size(714, 156);
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.chkOpen);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.txtPath);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.txtFilename);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.cmbExptype);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmG2AMatExp";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "GSTR2A Match Export";
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
