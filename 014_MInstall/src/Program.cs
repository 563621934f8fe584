using System;
using System.IO;
using System.Windows.Forms;
using MInstall.Handler;
using MInstall.MWizard;

namespace MInstall
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            MInstallDataHolder.tmp_path = RegistrationHandler.GetDir("temp") + @"\MInstall";
            MInstallDataHolder.sys_path = RegistrationHandler.GetDir("system");
            MInstallDataHolder.cf_path = RegistrationHandler.GetDir("cf");
            // the payload is unpacked afresh on each run
            if (Directory.Exists(MInstallDataHolder.tmp_path))
                Directory.Delete(MInstallDataHolder.tmp_path, true);
            Directory.CreateDirectory(MInstallDataHolder.tmp_path);

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new frminstall());
        }
    }
}
