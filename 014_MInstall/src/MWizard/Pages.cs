using System.Drawing;
using System.Windows.Forms;
using MInstall.BaseControls;

namespace MInstall.MWizard
{
    // W1: the heading of install.ini's [W1] over its background image.
    public class wzS1 : baseWizardCntrl
    {
        public Label lblheading;

        public wzS1()
        {
            this.lblheading = new Label();
            this.lblheading.Font = new Font("Verdana", 12f, FontStyle.Bold);
            this.lblheading.Location = new Point(10, 10);
            this.lblheading.Size = new Size(418, 160);
            this.lblheading.Name = "lblheading";
            this.Controls.Add(this.lblheading);
            this.Name = "wzS1";
        }
    }

    // W2: the licence text (the file that [W2] Eula names) and its acceptance.
    public class wzS2 : baseWizardCntrl
    {
        public TextBox txteula;
        public CheckBox chkagree;

        public wzS2()
        {
            this.txteula = new TextBox();
            this.chkagree = new CheckBox();
            this.txteula.Multiline = true;
            this.txteula.ReadOnly = true;
            this.txteula.ScrollBars = ScrollBars.Vertical;
            this.txteula.Location = new Point(0, 0);
            this.txteula.Size = new Size(438, 150);
            this.txteula.Name = "txteula";
            this.chkagree.Location = new Point(0, 156);
            this.chkagree.Size = new Size(438, 22);
            this.chkagree.Text = "I &accept the terms of the licence agreement";
            this.chkagree.Name = "chkagree";
            this.Controls.Add(this.txteula);
            this.Controls.Add(this.chkagree);
            this.Name = "wzS2";
        }
    }

    // W3: the folder to install into and the desktop shortcut's name; chkshortcut makes the shortcut only.
    public class wzS3 : baseWizardCntrl
    {
        public TextBox txtfolder;
        public TextBox txtshortcut;
        public CheckBox chkshortcut;

        public wzS3()
        {
            this.txtfolder = new TextBox();
            this.txtshortcut = new TextBox();
            this.chkshortcut = new CheckBox();
            this.Controls.Add(NewLabel("Install &folder", 10));
            this.txtfolder.Location = new Point(10, 32);
            this.txtfolder.Size = new Size(418, 22);
            this.txtfolder.Name = "txtfolder";
            this.Controls.Add(NewLabel("Desktop &shortcut", 68));
            this.txtshortcut.Location = new Point(10, 90);
            this.txtshortcut.Size = new Size(418, 22);
            this.txtshortcut.Name = "txtshortcut";
            this.chkshortcut.Location = new Point(10, 126);
            this.chkshortcut.Size = new Size(418, 22);
            this.chkshortcut.Text = "Make the desktop shortcut &only (the program is installed)";
            this.chkshortcut.Name = "chkshortcut";
            this.Controls.Add(this.txtfolder);
            this.Controls.Add(this.txtshortcut);
            this.Controls.Add(this.chkshortcut);
            this.Name = "wzS3";
        }

        internal static Label NewLabel(string text, int y)
        {
            Label lbl = new Label();
            lbl.Text = text;
            lbl.Font = new Font("Verdana", 9f, FontStyle.Bold);
            lbl.Location = new Point(10, y);
            lbl.Size = new Size(418, 20);
            return lbl;
        }
    }

    // W4: the copy and the installation type of install.ini's [W4]; for the types that AllowCls names,
    // whether this computer is the server and the server's name.
    public class wzS4 : baseWizardCntrl
    {
        public ComboBox cmbcopy;
        public ComboBox cmbtype;
        public CheckBox chkserver;
        public TextBox txtsvr;

        public wzS4()
        {
            this.cmbcopy = new ComboBox();
            this.cmbtype = new ComboBox();
            this.chkserver = new CheckBox();
            this.txtsvr = new TextBox();
            this.Controls.Add(wzS3.NewLabel("&Copy", 0));
            this.cmbcopy.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbcopy.Location = new Point(10, 20);
            this.cmbcopy.Size = new Size(418, 22);
            this.cmbcopy.Name = "cmbcopy";
            this.Controls.Add(wzS3.NewLabel("&Installation", 48));
            this.cmbtype.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbtype.Location = new Point(10, 68);
            this.cmbtype.Size = new Size(418, 22);
            this.cmbtype.Name = "cmbtype";
            this.chkserver.Location = new Point(10, 98);
            this.chkserver.Size = new Size(418, 22);
            this.chkserver.Text = "This computer is the s&erver";
            this.chkserver.Name = "chkserver";
            this.Controls.Add(wzS3.NewLabel("Server &name", 124));
            this.txtsvr.Location = new Point(10, 144);
            this.txtsvr.Size = new Size(418, 22);
            this.txtsvr.Name = "txtsvr";
            this.Controls.Add(this.cmbcopy);
            this.Controls.Add(this.cmbtype);
            this.Controls.Add(this.chkserver);
            this.Controls.Add(this.txtsvr);
            this.Name = "wzS4";
        }
    }

    // W5: the progress of the install.
    public class wzS5 : baseWizardCntrl
    {
        public Label lblmsg;
        public ProgressBar pbar;

        public wzS5()
        {
            this.lblmsg = new Label();
            this.pbar = new ProgressBar();
            this.lblmsg.Font = new Font("Verdana", 9f, FontStyle.Bold);
            this.lblmsg.Location = new Point(10, 60);
            this.lblmsg.Size = new Size(418, 22);
            this.lblmsg.Name = "lblmsg";
            this.pbar.Location = new Point(10, 88);
            this.pbar.Size = new Size(418, 22);
            this.pbar.Name = "pbar";
            this.Controls.Add(this.lblmsg);
            this.Controls.Add(this.pbar);
            this.Name = "wzS5";
        }
    }

    // W6: the state and business type of the demo company that a new install downloads.
    public class wzS6 : baseWizardCntrl
    {
        public ComboBox cmbState;
        public ComboBox cmbBusinessType;

        public wzS6()
        {
            this.cmbState = new ComboBox();
            this.cmbBusinessType = new ComboBox();
            this.Controls.Add(wzS3.NewLabel("Demo company: &state", 10));
            this.cmbState.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbState.Location = new Point(10, 32);
            this.cmbState.Size = new Size(418, 22);
            this.cmbState.Name = "cmbState";
            this.Controls.Add(wzS3.NewLabel("Demo company: &business type", 68));
            this.cmbBusinessType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbBusinessType.Location = new Point(10, 90);
            this.cmbBusinessType.Size = new Size(418, 22);
            this.cmbBusinessType.Name = "cmbBusinessType";
            this.Controls.Add(this.cmbState);
            this.Controls.Add(this.cmbBusinessType);
            this.Name = "wzS6";
        }
    }
}
