/*
 * Modal dialog that collects an export format, file name and folder for a GSTR2 export and returns
 * them to the caller through public fields. The constructor pre-fills the name and folder, either
 * by splitting a full stored path or by building and creating a default folder under the startup
 * drive's root. The Export button validates both fields, appends the extension for the chosen
 * format, sets _expType, _filename, _path and openFile, then closes with OK. Escape closes with
 * Cancel. Json appears only after AddJsonExportType is called, and the open-after-export box shows
 * only for Excel and Json.
 */
using System;
using System.Windows.Forms;
using System.IO;
using BelneBex.Class;

namespace BelneBex.GSTR2
{
    public class frmG2ExpDlg : Form
    {
        /// <summary>
        /// Set on OK: 0 for Excel, 1 for Json, 2 for Csv.
        /// </summary>
        public int _expType;
        /// <summary>
        /// Updated only while chkOpen is visible, so a Csv export leaves its previous value.
        /// </summary>
        public bool openFile;
        private System.ComponentModel.IContainer components;
        private Label label1;
        private ComboBox cmbExptype;
        private Label label2;
        private TextBox txtFilename;
        private Label label3;
        private TextBox txtPath;
        private Button btnBrowse;
        private Button btnExport;
        private ErrorProvider error;
        private Panel panel1;
        private CheckBox chkOpen;
        private Label lblError;
        public string _filename = "";
        public string _path = "";
        /// <summary>
        /// Cleaned folder name that Browse appends to the picked folder. It stays empty in
        /// report-storage mode.
        /// </summary>
        private string _shortNM = "";

        public frmG2ExpDlg(string fp, string shortnm, string financialYear, string exportFileName_Prefix, bool isReportStorage = false)
        {
            InitializeComponent();

            if (string.IsNullOrEmpty(financialYear))
            {
                financialYear = Utilities.GetCurrentFinancialYear();
            }

            if (isReportStorage)
            {
                // In this mode exportFileName_Prefix is a full path, for example C:\R\a.xlsx,
                // which gives the name "a" and the folder "C:\R".
                txtFilename.Text = Path.GetFileNameWithoutExtension(exportFileName_Prefix);
                txtPath.Text = Path.GetDirectoryName(exportFileName_Prefix);
            }
            else
            {
                shortnm = Getsafepath(shortnm);
                _shortNM = shortnm;
                // For example, fp "P1" with no prefix gives "GSTR2_P1"; with prefix "X" it gives
                // "X_GSTR2_P1".
                txtFilename.Text = (string.IsNullOrEmpty(exportFileName_Prefix) ? "GSTR2_" + fp : exportFileName_Prefix + "_GSTR2_" + fp);

                // For example, on drive C this gives C:\MirReport\<financialYear>\<shortnm>, and
                // the folder is created if it is missing.
                string tmpStr = Path.Combine(Path.GetPathRoot(Application.StartupPath), "MirReport", financialYear, shortnm);
                if (!Directory.Exists(tmpStr))
                    Directory.CreateDirectory(tmpStr);

                txtPath.Text = tmpStr;
            }
            btnBrowse.Visible = !GlobalClass.lRestfold;
            // Selecting index 0 raises SelectedIndexChanged, which shows chkOpen for Excel.
            cmbExptype.SelectedIndex = 0;
            // KeyPreview lets the form receive Escape even when a child control has focus.
            this.KeyPreview = true;
            this.KeyDown += FrmG2ExpDlg_KeyDown;
            
        }

        string Getsafepath(string path)
        {
            // Splitting on invalid characters and joining with "" removes them, for example
            // "A/B:C" becomes "ABC".
            return string.Join("", path.Split(Path.GetInvalidFileNameChars()));
        }

        private void FrmG2ExpDlg_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
                DialogResult = DialogResult.Cancel;
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog objFolder = new FolderBrowserDialog())
            {
                if (txtPath.Text != "")
                {
                    objFolder.SelectedPath = txtPath.Text;
                    // These keystrokes are queued and are handled only once the folder dialog is
                    // showing.
                    SendKeys.Send("{TAB}{TAB}{RIGHT}");
                }
                if (objFolder.ShowDialog() == DialogResult.OK)
                {
                    // The sanitized short-name subfolder is appended to the chosen folder and
                    // created if needed.
                    txtPath.Text = Path.Combine(objFolder.SelectedPath, _shortNM);
                    if(!Directory.Exists(Path.Combine(objFolder.SelectedPath, _shortNM)))
                        Directory.CreateDirectory(Path.Combine(objFolder.SelectedPath, _shortNM));
                }
            }
        }

        private void btnExport_Click(object sender, EventArgs e)
        {
            // The user types the name without an extension, because the extension is added below
            // from the chosen format.
            if (string.IsNullOrEmpty(txtFilename.Text.Trim()) || txtFilename.Text.IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
            {
                MessageBox.Show("Invalid filename!", "Miracle", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                txtFilename.Focus();
                return;
            }
            // A typed folder must already exist, since only the constructor and Browse create
            // folders.
            if (string.IsNullOrEmpty(txtPath.Text.Trim()) || !Directory.Exists(txtPath.Text))
            {
                MessageBox.Show("Invalid path!", "Miracle", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                txtPath.Focus();
                return;
            }
            _filename = txtFilename.Text;

            switch (cmbExptype.Text)
            {
                case "Excel":
                    _expType = 0;
                    _filename += ".xlsx";
                    break;
                case "Json":
                    _expType = 1;
                    _filename += ".json";
                    break;
                case "Csv":
                    _expType = 2;
                    _filename += ".csv";
                    break;
            }
            
            _path = txtPath.Text;
            if(chkOpen.Visible)
            openFile = chkOpen.Checked;
            DialogResult = DialogResult.OK;
        }

        private void cmbExptype_SelectedIndexChanged(object sender, EventArgs e)
        {
            lblError.Text = "";
            if (cmbExptype.SelectedItem != null)
            {
                if (cmbExptype.Text == "Excel" || cmbExptype.Text == "Json")
                {
                    chkOpen.Visible = true;
                    if(cmbExptype.Text == "Json")
                    {
                        // The note is cleared at the start of each change, so it shows only while
                        // Json is selected.
                        lblError.Text = "Note: HSN section will not be exported in json.";
                    }
                }
                else
                {
                    chkOpen.Visible = false;
                }
            }
        }

        /// <summary>
        /// Call this before ShowDialog to offer Json. Each call adds another "Json" entry.
        /// </summary>
        public void AddJsonExportType()
        {
            cmbExptype.Items.Add("Json");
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
            components = new System.ComponentModel.Container();
            label1 = new Label();
            cmbExptype = new ComboBox();
            label2 = new Label();
            txtFilename = new TextBox();
            label3 = new Label();
            txtPath = new TextBox();
            btnBrowse = new Button();
            btnExport = new Button();
            error = new ErrorProvider(components);
            panel1 = new Panel();
            chkOpen = new CheckBox();
            lblError = new Label();
            ((System.ComponentModel.ISupportInitialize)(error)).BeginInit();
            panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            label1.Location = new System.Drawing.Point(12, 12);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(81, 18);
            label1.TabIndex = 0;
            label1.Text = "Export Type";
            // 
            // cmbExptype
            // 
            cmbExptype.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbExptype.Font = new System.Drawing.Font("Verdana", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            cmbExptype.FormattingEnabled = true;
            cmbExptype.Items.AddRange(new object[] { "Excel", "Csv" });
            cmbExptype.Location = new System.Drawing.Point(120, 8);
            cmbExptype.Name = "cmbExptype";
            cmbExptype.Size = new System.Drawing.Size(175, 24);
            cmbExptype.TabIndex = 0;
            cmbExptype.SelectedIndexChanged += cmbExptype_SelectedIndexChanged;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            label2.Location = new System.Drawing.Point(12, 41);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(71, 18);
            label2.TabIndex = 2;
            label2.Text = "File Name";
            // 
            // txtFilename
            // 
            txtFilename.Font = new System.Drawing.Font("Verdana", 10F);
            txtFilename.Location = new System.Drawing.Point(120, 37);
            txtFilename.Name = "txtFilename";
            txtFilename.Size = new System.Drawing.Size(371, 24);
            txtFilename.TabIndex = 1;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            label3.Location = new System.Drawing.Point(12, 70);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(36, 18);
            label3.TabIndex = 4;
            label3.Text = "Path";
            // 
            // txtPath
            // 
            txtPath.BackColor = System.Drawing.Color.White;
            txtPath.Font = new System.Drawing.Font("Verdana", 10F);
            txtPath.Location = new System.Drawing.Point(120, 66);
            txtPath.Name = "txtPath";
            txtPath.ReadOnly = false;
            txtPath.Size = new System.Drawing.Size(542, 24);
            txtPath.TabIndex = 3;
            // 
            // btnBrowse
            // 
            btnBrowse.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            btnBrowse.Location = new System.Drawing.Point(668, 66);
            btnBrowse.Name = "btnBrowse";
            btnBrowse.Size = new System.Drawing.Size(34, 23);
            btnBrowse.TabIndex = 4;
            btnBrowse.Text = "...";
            btnBrowse.UseVisualStyleBackColor = true;
            btnBrowse.Click += btnBrowse_Click;
            // 
            // btnExport
            // 
            btnExport.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            btnExport.Location = new System.Drawing.Point(627, 11);
            btnExport.Name = "btnExport";
            btnExport.Size = new System.Drawing.Size(75, 26);
            btnExport.TabIndex = 0;
            btnExport.Text = "Ex&port";
            btnExport.UseVisualStyleBackColor = true;
            btnExport.Click += btnExport_Click;
            // 
            // error
            // 
            error.ContainerControl = this;
            // 
            // panel1
            // 
            panel1.Controls.Add(btnExport);
            panel1.Dock = DockStyle.Bottom;
            panel1.Location = new System.Drawing.Point(0, 142);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(714, 52);
            panel1.TabIndex = 9;
            // 
            // chkOpen
            // 
            chkOpen.AutoSize = true;
            chkOpen.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            chkOpen.Location = new System.Drawing.Point(497, 39);
            chkOpen.Name = "chkOpen";
            chkOpen.Size = new System.Drawing.Size(165, 22);
            chkOpen.TabIndex = 2;
            chkOpen.Text = "Open File After Export";
            chkOpen.UseVisualStyleBackColor = true;
            chkOpen.Visible = false;
            // 
            // lblError
            // 
            lblError.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            lblError.ForeColor = System.Drawing.Color.Red;
            lblError.Location = new System.Drawing.Point(12, 104);
            lblError.Name = "lblError";
            lblError.Size = new System.Drawing.Size(690, 22);
            lblError.TabIndex = 10;
            // 
            // frmG2ExpDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(211)))), ((int)(((byte)(233)))), ((int)(((byte)(250)))));
            this.ClientSize = new System.Drawing.Size(714, 194);
            this.Controls.Add(lblError);
            this.Controls.Add(chkOpen);
            this.Controls.Add(panel1);
            this.Controls.Add(btnBrowse);
            this.Controls.Add(txtPath);
            this.Controls.Add(label3);
            this.Controls.Add(txtFilename);
            this.Controls.Add(label2);
            this.Controls.Add(cmbExptype);
            this.Controls.Add(label1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmG2ExpDlg";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "GSTR2 Export";
            ((System.ComponentModel.ISupportInitialize)(error)).EndInit();
            panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
