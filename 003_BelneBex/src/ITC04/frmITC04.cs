/*
 * Dialog that gathers the ITC04 export settings. The constructor fills in a default file name and
 * output folder, and the browse button lets the user pick another folder. btnExport_Click
 * validates the inputs, stores the type, the file name with its extension, the folder and the
 * open-after flag in the public fields, and closes with DialogResult.OK so the caller can read
 * them. Escape closes the dialog with Cancel.
 */
using System;
using System.Windows.Forms;
using System.IO;
namespace BelneBex.ITC04
{
    public partial class frmITC04 : Form
    {
        /// <summary>
        /// 0, 1 or 2 for Excel, Json or Csv; 0 is the value ITC04Handler.ExportMiracleData acts on.
        /// </summary>
        public  int _expType = 0;
        public string _filename = "";
        public string _path = "";
        public bool openFile = false;
        /// <summary>
        /// Cleaned short name appended to any browsed folder; it stays empty in report-storage
        /// mode.
        /// </summary>
        private string _shortNM = "";

        public frmITC04(string shortnm, string financialYear, string exportFileName_Prefix, bool isReportStorage)
        {
            InitializeComponent();
            lblTemplate.Text = Path.Combine(Application.StartupPath, "ITC04.xlsm");
            // The missing-file notice checks the startup folder; when the file is present, the
            // error label's height is removed from the form instead.
            if (!File.Exists(Path.Combine(Application.StartupPath, "ITC04.zip")))
                lblError.Text = "ITC04 Offline Excel File(" + Path.Combine(Application.StartupPath, "ITC04.zip") + ") Not Found!\r\nIt will be auto downloaded if internet available.";
            else
                this.Height = this.Height - lblError.Height;

            // In report-storage mode, exportFileName_Prefix is a full path whose folder and base
            // name fill the two boxes; otherwise a dated default name and a folder under MirReport
            // are built.
            if (isReportStorage)
            {
                txtFilename.Text = Path.GetFileNameWithoutExtension(exportFileName_Prefix);
                txtPath.Text = Path.GetDirectoryName(exportFileName_Prefix);
            }
            else
            {
                shortnm = Getsafepath(shortnm);
                _shortNM = shortnm;
                if (String.IsNullOrEmpty(exportFileName_Prefix))
                    txtFilename.Text = "ITC04_" + DateTime.Now.ToString("ddMMyyyy");
                else
                    txtFilename.Text = exportFileName_Prefix + "_ITC04_" + DateTime.Now.ToString("ddMMyyyy");
                if (String.IsNullOrEmpty(financialYear))
                    financialYear = Class.Utilities.GetCurrentFinancialYear();
                // Example: a startup path on drive C:, year "Y" and short name "ABC" give
                // C:\MirReport\Y\ABC, which is created if absent.
                var path = Path.Combine(Path.GetPathRoot(Application.StartupPath), "MirReport", financialYear, shortnm);
                if (!Directory.Exists(path)) Directory.CreateDirectory(path);
                txtPath.Text = path;
            }
            btnBrowse.Visible = !GlobalClass.lRestfold;
            cmbExptype.SelectedIndex = 0;
            this.KeyPreview = true;
            this.KeyDown += new KeyEventHandler(FrmITC04_KeyDown);
        }
        /// <summary>
        /// Removes every character not allowed in file names, so "A/B:C" becomes "ABC".
        /// </summary>
        private string Getsafepath(string path)
        {
            var invalidChars = System.IO.Path.GetInvalidFileNameChars();
            return String.Join("", path.Split(invalidChars));
        }
        private void FrmITC04_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            }
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog fb = new FolderBrowserDialog())
            {
                if (txtPath.Text != "")
                {
                    fb.SelectedPath = txtPath.Text;
                    SendKeys.Send("{TAB}{TAB}{RIGHT}");
                }
                if (fb.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // While _shortNM is empty, Path.Combine returns the selected folder itself.
                    txtPath.Text = Path.Combine(fb.SelectedPath, _shortNM);
                    if (!Directory.Exists(Path.Combine(fb.SelectedPath, _shortNM)))
                        Directory.CreateDirectory(Path.Combine(fb.SelectedPath, _shortNM));
                }
            }
        }

        /// <summary>
        /// Both checks return early with focus on the bad box and no DialogResult set, so the
        /// dialog stays open.
        /// </summary>
        private void btnExport_Click(object sender, EventArgs e)
        {
            if (String.IsNullOrEmpty(txtFilename.Text.Trim()) || txtFilename.Text.IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
            {
                MessageBox.Show("Invalid filename!", "Miracle", MessageBoxButtons.OK, MessageBoxIcon.Error);
                txtFilename.Focus();
                return;
            }
            if (String.IsNullOrEmpty(txtPath.Text.Trim()) || !Directory.Exists(txtPath.Text))
            {
                MessageBox.Show("Invalid path!", "Miracle", MessageBoxButtons.OK, MessageBoxIcon.Error);
                txtPath.Focus();
                return;
            }
            _filename = txtFilename.Text;
            // If the text matches no case, _expType keeps its previous value and no extension is
            // added.
            switch (cmbExptype.Text)
            {
                case "Excel":
                    _expType = 0;
                    _filename += ".xlsm";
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
            // openFile changes only while the check box is visible; otherwise it keeps its prior
            // value.
            if (chkOpen.Visible)
                openFile = chkOpen.Checked;
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
        }
    }
}
