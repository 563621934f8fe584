using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace BelneBex.Class
{
    /// <summary>
    /// The export dialog of a return (the pattern of frmITC04 and frmG2ExpDlg): export type,
    /// folder and file name, and whether to open the file. Callers read _expType, _path, _filename
    /// (with the type's extension) and openFile after OK. The defaults are set on construction, so
    /// a caller may read them without showing the dialog.
    /// </summary>
    public class ExportDlg : Form
    {
        public int _expType = 0;
        public string _filename = "";
        public string _path = "";
        public bool openFile = false;
        private string _shortNM = "";
        private readonly string excelExtension;
        protected ComboBox cmbExptype = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 150 };
        protected TextBox txtFilename = new TextBox { Width = 400 };
        protected TextBox txtPath = new TextBox { Width = 400 };
        protected Button btnBrowse = new Button { Text = "...", Width = 30 };
        protected Button btnExport = new Button { Text = "Export", Width = 100 };
        protected CheckBox chkOpen = new CheckBox { Text = "Open after export", AutoSize = true };
        protected Label lblError = new Label { AutoSize = true, ForeColor = Color.Red };

        /// <param name="fileName">default file name without extension and prefix, e.g. "GSTR9_2023-24"</param>
        /// <param name="templateZip">template looked for in the startup folder; "" for none</param>
        /// <param name="excelExtension">extension of the Excel file, e.g. ".xlsm"</param>
        /// <param name="types">export types offered: "Excel", "Json", "Csv"</param>
        public ExportDlg(string title, string fileName, string templateZip, string excelExtension, string shortnm, string financialYear,
            string exportFileName_Prefix, bool isReportStorage, params string[] types)
        {
            this.excelExtension = excelExtension;
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(560, 210);
            AcceptButton = btnExport;
            int y = 12;
            foreach (var row in new[] { new Control[] { new Label { Text = "Export Type", Width = 90 }, cmbExptype },
                new Control[] { new Label { Text = "File Name", Width = 90 }, txtFilename },
                new Control[] { new Label { Text = "Path", Width = 90 }, txtPath, btnBrowse },
                new Control[] { chkOpen, btnExport }, new Control[] { lblError } })
            {
                int x = 12;
                foreach (Control c in row)
                {
                    c.Location = new Point(c == btnExport ? 440 : x, y);
                    x += c.Width + 6;
                    Controls.Add(c);
                }
                y += 34;
            }
            cmbExptype.Items.AddRange(types);
            if (!string.IsNullOrEmpty(templateZip) && !File.Exists(Path.Combine(Application.StartupPath, templateZip)))
                lblError.Text = Path.GetFileNameWithoutExtension(templateZip) + " Offline Excel File(" + Path.Combine(Application.StartupPath, templateZip) + ") Not Found!\r\nIt will be auto downloaded if internet available.";

            if (isReportStorage)
            {
                txtFilename.Text = Path.GetFileNameWithoutExtension(exportFileName_Prefix);
                txtPath.Text = Path.GetDirectoryName(exportFileName_Prefix);
            }
            else
            {
                shortnm = string.Join("", shortnm.Split(Path.GetInvalidFileNameChars()));
                _shortNM = shortnm;
                txtFilename.Text = string.IsNullOrEmpty(exportFileName_Prefix) ? fileName : exportFileName_Prefix + "_" + fileName;
                if (string.IsNullOrEmpty(financialYear))
                    financialYear = Utilities.GetCurrentFinancialYear();
                var path = Path.Combine(Path.GetPathRoot(Application.StartupPath), "MirReport", financialYear, shortnm);
                if (!Directory.Exists(path)) Directory.CreateDirectory(path);
                txtPath.Text = path;
            }
            btnBrowse.Visible = !GlobalClass.lRestfold;
            cmbExptype.SelectedIndex = 0;
            SetResult();
            KeyPreview = true;
            KeyDown += (s, e) => { if (e.KeyCode == Keys.Escape) DialogResult = DialogResult.Cancel; };
            btnBrowse.Click += BtnBrowse_Click;
            btnExport.Click += BtnExport_Click;
        }

        /// <summary>Offers the JSON export too.</summary>
        public void AddJsonExportType()
        {
            if (!cmbExptype.Items.Contains("Json"))
                cmbExptype.Items.Add("Json");
        }

        private void BtnBrowse_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog fb = new FolderBrowserDialog())
            {
                if (txtPath.Text != "")
                    fb.SelectedPath = txtPath.Text;
                if (fb.ShowDialog() == DialogResult.OK)
                {
                    txtPath.Text = Path.Combine(fb.SelectedPath, _shortNM);
                    if (!Directory.Exists(txtPath.Text))
                        Directory.CreateDirectory(txtPath.Text);
                }
            }
        }

        private void SetResult()
        {
            _filename = txtFilename.Text;
            switch (cmbExptype.Text)
            {
                case "Excel":
                    _expType = 0;
                    _filename += excelExtension;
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
            openFile = chkOpen.Checked;
        }

        private void BtnExport_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(txtFilename.Text.Trim()) || txtFilename.Text.IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
            {
                MessageBox.Show("Invalid filename!", Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                txtFilename.Focus();
                return;
            }
            if (string.IsNullOrEmpty(txtPath.Text.Trim()) || !Directory.Exists(txtPath.Text))
            {
                MessageBox.Show("Invalid path!", Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                txtPath.Focus();
                return;
            }
            SetResult();
            DialogResult = DialogResult.OK;
        }
    }
}
