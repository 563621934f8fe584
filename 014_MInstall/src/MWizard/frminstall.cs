using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using MInstall.BaseControls;
using MInstall.Handler;

namespace MInstall.MWizard
{
    /// <summary>
    /// The setup wizard. Loading it unpacks the payload and reads install.ini; Next walks the pages
    /// W1 heading, W2 licence, W3 folder (reinstall, version and AMC checks), W4 copy and type,
    /// W6 demo company (new installs only) and W5, where the install runs on a worker thread.
    /// </summary>
    public class frminstall : baseForm
    {
        public wzS1 wzS11;
        public wzS2 wzS21;
        public wzS3 wzS31;
        public wzS4 wzS41;
        public wzS5 wzS51;
        public wzS6 wzS61;
        public Label lblMsg;
        private BackgroundWorker bwinstall;

        public frminstall()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.wzS11 = new wzS1();
            this.wzS21 = new wzS2();
            this.wzS31 = new wzS3();
            this.wzS41 = new wzS4();
            this.wzS51 = new wzS5();
            this.wzS61 = new wzS6();
            this.lblMsg = new Label();
            this.bwinstall = new BackgroundWorker();
            this.SuspendLayout();
            this.panel1.Controls.Add(this.wzS11);
            this.panel1.Controls.Add(this.wzS21);
            this.panel1.Controls.Add(this.wzS31);
            this.panel1.Controls.Add(this.wzS41);
            this.panel1.Controls.Add(this.wzS51);
            this.panel1.Controls.Add(this.wzS61);
            this.lblMsg.BackColor = Color.Transparent;
            this.lblMsg.Location = new Point(12, 426);
            this.lblMsg.Size = new Size(626, 18);
            this.lblMsg.Name = "lblMsg";
            this.Controls.Add(this.lblMsg);
            this.bwinstall.DoWork += new DoWorkEventHandler(this.bwinstall_DoWork);
            this.bwinstall.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.bwinstall_RunWorkerCompleted);
            this.wzS41.cmbtype.SelectedIndexChanged += new EventHandler(this.cmbtype_SelectedIndexChanged);
            this.wzS41.chkserver.CheckedChanged += new EventHandler(this.cmbtype_SelectedIndexChanged);
            this.btnnext.Click += new EventHandler(this.btnnext_Click);
            this.btnprevious.Click += new EventHandler(this.btnprevious_Click);
            this.btncancel.Click += new EventHandler(this.btncancel_Click);
            this.Load += new EventHandler(this.frminstall_Load);
            this.Name = "frminstall";
            this.ResumeLayout(false);
        }

        private void frminstall_Load(object sender, EventArgs e)
        {
            RegistrationHandler.ExtractResources();
            RegistrationHandler.ReadConfiguration();

            this.wzS11.lblheading.Text = MInstallDataHolder.w1_heading;
            if (File.Exists(MInstallDataHolder.tmp_path + @"\" + MInstallDataHolder.w2_eula))
                this.wzS21.txteula.Text = File.ReadAllText(MInstallDataHolder.tmp_path + @"\" + MInstallDataHolder.w2_eula);
            this.wzS31.txtfolder.Text = MInstallDataHolder.w3_targetpath;
            this.wzS31.txtshortcut.Text = MInstallDataHolder.w3_shortcut;
            this.wzS41.cmbcopy.DisplayMember = "Name";
            this.wzS41.cmbcopy.ValueMember = "Code";
            this.wzS41.cmbcopy.DataSource = MInstallDataHolder.w4_copy;
            this.wzS41.cmbcopy.Enabled = MInstallDataHolder.w4copy_enable;
            this.wzS41.cmbtype.DisplayMember = "Name";
            this.wzS41.cmbtype.ValueMember = "Code";
            this.wzS41.cmbtype.DataSource = MInstallDataHolder.w4_inst;
            this.wzS61.cmbState.DataSource = MInstallDataHolder.w6_state;
            this.wzS61.cmbBusinessType.DataSource = MInstallDataHolder.w6_type;
            this.cmbtype_SelectedIndexChanged(null, null);

            this.ShowWizard(1);
        }

        private void ShowWizard(int wiz)
        {
            MInstallDataHolder.cur_wiz = wiz;
            this.wzS11.Visible = wiz == 1;
            this.wzS21.Visible = wiz == 2;
            this.wzS31.Visible = wiz == 3;
            this.wzS41.Visible = wiz == 4;
            this.wzS51.Visible = wiz == 5;
            this.wzS61.Visible = wiz == 6;

            string[] imgs = { MInstallDataHolder.w1_img, MInstallDataHolder.w2_img, MInstallDataHolder.w3_img, MInstallDataHolder.w4_img, MInstallDataHolder.w5_img, MInstallDataHolder.w6_img };
            if (File.Exists(MInstallDataHolder.tmp_path + @"\" + imgs[wiz - 1]))
            {
                MInstallDataHolder.bgimage = new MemoryStream(File.ReadAllBytes(MInstallDataHolder.tmp_path + @"\" + imgs[wiz - 1]));
                this.BackgroundImage = Image.FromStream(MInstallDataHolder.bgimage);
            }

            this.btnprevious.Enabled = (wiz > 1 && wiz < 5) || wiz == 6;
            this.btnnext.Text = wiz == 6 || (wiz == 4 && (MInstallDataHolder.Rinstall || this.wzS31.chkshortcut.Checked)) ? "&Install" : "&Next >";
        }

        // client or server: asked only for the installation types that [W4] AllowCls names
        private void cmbtype_SelectedIndexChanged(object sender, EventArgs e)
        {
            string inst = Convert.ToString(this.wzS41.cmbtype.SelectedValue);
            bool allowcls = inst != "" && MInstallDataHolder.w4allowedcls.Contains(inst);
            this.wzS41.chkserver.Enabled = allowcls;
            this.wzS41.txtsvr.Enabled = allowcls;
            MInstallDataHolder.cls_type = allowcls && this.wzS41.chkserver.Checked ? "S" : "C";
        }

        private void SetSelectedPath()
        {
            MInstallDataHolder.selected_path = this.wzS31.txtfolder.Text.TrimEnd('\\', '/') + @"\";
        }

        private void btnnext_Click(object sender, EventArgs e)
        {
            if (MInstallDataHolder.Exit)
            {
                this.Close();
                return;
            }

            switch (MInstallDataHolder.cur_wiz)
            {
                case 1:
                    this.ShowWizard(2);
                    break;
                case 2:
                    if (this.wzS21.chkagree.Checked)
                        this.ShowWizard(3);
                    break;
                case 3:
                    this.SetSelectedPath();
                    MInstallDataHolder.Rinstall = false;
                    if (!this.wzS31.chkshortcut.Checked && InstallHandler.CheckReinstall(MInstallDataHolder.selected_path))
                    {
                        if (!InstallHandler.CheckVersion(MInstallDataHolder.selected_path, MInstallDataHolder.tmp_path))
                        {
                            InstallHandler.ShowMessage("A newer version is installed@#@The folder " + MInstallDataHolder.selected_path + " holds a newer version than this setup.", MessageBoxButtons.OK, MessageBoxIcon.Error, Color.Red);
                            return;
                        }
                        MInstallDataHolder.isExpired = RegistrationHandler.AmcExpired(ref MInstallDataHolder.subType);
                        MInstallDataHolder.isAmcChecked = true;
                        if (MInstallDataHolder.isExpired)
                        {
                            InstallHandler.ShowMessage("AMC expired@#@The update can't be installed: the AMC of this installation has expired or could not be checked.@#@Renew the AMC and run the setup again.", MessageBoxButtons.OK, MessageBoxIcon.Error, Color.Red);
                            return;
                        }
                        MInstallDataHolder.Rinstall = true;
                        if (MInstallDataHolder.old_copy != "")
                            this.wzS41.cmbcopy.SelectedValue = MInstallDataHolder.old_copy;
                        if (MInstallDataHolder.old_inst != "")
                            this.wzS41.cmbtype.SelectedValue = MInstallDataHolder.old_inst;
                        this.wzS41.txtsvr.Text = MInstallDataHolder.server_name;
                    }
                    this.ShowWizard(4);
                    break;
                case 4:
                    if (MInstallDataHolder.Rinstall || this.wzS31.chkshortcut.Checked)
                        this.StartInstall();
                    else
                        this.ShowWizard(6);
                    break;
                case 6:
                    this.StartInstall();
                    break;
            }
        }

        private void StartInstall()
        {
            InstallHandler.BeforeInstall(this);
            this.SetSelectedPath();
            this.ShowWizard(5);
            this.btnnext.Enabled = false;
            this.btncancel.Enabled = false;

            if (this.wzS31.chkshortcut.Checked)
            {
                try
                {
                    InstallHandler.Shortcut(this);
                }
                catch (Exception ex)
                {
                    InstallHandler.ShowMessage("The shortcut was not made@#@" + ex.Message, MessageBoxButtons.OK, MessageBoxIcon.Error, Color.Red);
                }
                this.Finish();
                return;
            }

            this.bwinstall.RunWorkerAsync();
        }

        private void bwinstall_DoWork(object sender, DoWorkEventArgs e)
        {
            InstallHandler.Install(this);
        }

        private void bwinstall_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
                InstallHandler.ShowMessage("The install stopped@#@" + e.Error.Message, MessageBoxButtons.OK, MessageBoxIcon.Error, Color.Red);
            else
                InstallHandler.AfterInstall(this);
            MInstallDataHolder.Exit = true;
            this.Finish();
        }

        private void Finish()
        {
            this.lblMsg.Text = MInstallDataHolder.Exit ? "Setup has finished." : "";
            this.btnnext.Text = MInstallDataHolder.Exit ? "&Finish" : "&Next >";
            this.btnnext.Enabled = true;
            this.btncancel.Enabled = true;
            if (!MInstallDataHolder.Exit)
                this.ShowWizard(3);
        }

        private void btnprevious_Click(object sender, EventArgs e)
        {
            if (MInstallDataHolder.cur_wiz == 6)
                this.ShowWizard(4);
            else if (MInstallDataHolder.cur_wiz > 1 && MInstallDataHolder.cur_wiz < 5)
                this.ShowWizard(MInstallDataHolder.cur_wiz - 1);
        }

        private void btncancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
