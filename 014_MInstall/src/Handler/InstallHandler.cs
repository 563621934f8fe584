/*
 * Carries out a setup wizard's file work: detecting a prior install, comparing file versions,
 * copying and registering components, extracting archives, installing fonts, writing an encrypted
 * install-info record and creating shortcuts. The static methods share state through the static
 * fields of MInstallDataHolder, so call order matters. BeforeInstall copies the wizard choices
 * into that holder. Install then copies from tmp_path into the chosen folder and the system paths.
 * AfterInstall, or Shortcut when only a shortcut is wanted, finishes the job. CheckReinstall reads
 * back the record that AfterInstall writes, using the matching Decrypt/Encrypt pair and the
 * "~INST~"-separated INST01/INST02/INST03 entries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Net.NetworkInformation;
using Ionic.Zip;
using System.Diagnostics;
using MInstall.MWizard;
using System.Drawing;
using System.Drawing.Text;
using Microsoft.Win32;
using System.Runtime.InteropServices;

namespace MInstall.Handler
{
    public class InstallHandler
    {
        /// <summary>
        /// GDI call that loads a font file into the system font table; it returns the number of
        /// fonts added, and zero means failure, which InstallFonts retries on.
        /// </summary>
        [DllImport("gdi32.dll", EntryPoint = "AddFontResourceA")]
        public static extern int AddFontResourceA(string lpFileName);
        [DllImport("gdi32.dll", EntryPoint = "RemoveFontResourceA")]
        public static extern int RemoveFontResourceA(string lpFileName);
        /// <summary>
        /// Used with HWND_BROADCAST and WM_FONTCHANGE to tell top-level windows that the font set
        /// changed; it posts the message without waiting for the windows to handle it.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendNotifyMessage")]
        public static extern IntPtr SendNotifyMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Returns true only when a DNS lookup of a host succeeds. No connection is opened. When
        /// GETURLTEST.txt exists in the working directory, its trimmed text is parsed as a URI and
        /// only its Host is looked up; otherwise a fixed host name is used. Any exception,
        /// including a malformed URI in that file, yields false.
        /// </summary>
        public static bool IsInternet()
        {
            try
            {
                System.Net.Dns.GetHostEntry(File.Exists("GETURLTEST.txt") ? new Uri(File.ReadAllText("GETURLTEST.txt").Trim()).Host : "www.vendor.example");
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// AES-128 in CBC mode with PKCS7 padding, returning Base64. The key string's UTF-8 bytes
        /// are cut or zero-padded to 16 bytes, and those same 16 bytes also serve as the IV, so a
        /// given text and key always give the same output. Any failure returns an empty string
        /// rather than throwing. Decrypt must derive the key the same way to read the result.
        /// </summary>
        public static string Encrypt(string textToEncr, string key)
        {
            try
            {
                RijndaelManaged aes = new RijndaelManaged();
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;

                // KeySize is set to 128 bits so that the 16-byte array assigned to Key below
                // matches it.
                aes.KeySize = 128;
                aes.BlockSize = 128;

                byte[] keyBytes = System.Text.Encoding.UTF8.GetBytes(key);
                byte[] keyBytesFinal = new byte[16];

                // The clamp counts UTF-8 bytes, not characters. A 20-byte key keeps its first 16
                // bytes. The key "abc" gives 0x61 0x62 0x63 followed by 13 zero bytes, because the
                // new array starts zeroed.
                int len = keyBytes.Length;
                if (len > keyBytesFinal.Length)
                {
                    len = keyBytesFinal.Length;
                }

                System.Array.Copy(keyBytes, keyBytesFinal, len);

                aes.Key = keyBytesFinal;
                aes.IV = keyBytesFinal;

                ICryptoTransform transform = aes.CreateEncryptor();
                byte[] plainText = System.Text.Encoding.UTF8.GetBytes(textToEncr);

                // Padding always rounds the output up to the next 16-byte block. A 10-byte text
                // gives 16 bytes, which is 24 Base64 characters. A 16-byte text gets a full extra
                // padding block, giving 32 bytes and 44 characters.
                return Convert.ToBase64String(transform.TransformFinalBlock(plainText, 0, plainText.Length));
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// Reverses Encrypt with the same key derivation and IV. Invalid Base64, or padding that
        /// fails validation after decryption, throws inside the try and returns "". A caller then
        /// splits an empty string and finds no INST entries.
        /// </summary>
        public static string Decrypt(string textToDecr, string key)
        {
            try
            {
                RijndaelManaged aes = new RijndaelManaged();
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;

                aes.KeySize = 128;
                aes.BlockSize = 128;

                // Base64 decoding happens before any key setup, so malformed input fails here and
                // reaches the catch.
                byte[] encryptedTextBytes = Convert.FromBase64String(textToDecr);
                byte[] keyBytes = System.Text.Encoding.UTF8.GetBytes(key);
                byte[] keyBytesFinal = new byte[16];
                int len = keyBytes.Length;
                if (len > keyBytesFinal.Length)
                {
                    len = keyBytesFinal.Length;
                }

                System.Array.Copy(keyBytes, keyBytesFinal, len);

                aes.Key = keyBytesFinal;
                aes.IV = keyBytesFinal;

                ICryptoTransform transform = aes.CreateDecryptor();

                return System.Text.Encoding.UTF8.GetString(transform.TransformFinalBlock(encryptedTextBytes, 0, encryptedTextBytes.Length));
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Returns true when rdir and rexe are both non-blank, tpath+rdir is an existing directory,
        /// and either rexe or the fixed alternate executable exists under tpath. tpath is joined by
        /// plain concatenation, so it must end with a separator. Whatever the result, the method
        /// also fills old_copy, old_inst and server_name, from the encrypted record when there is
        /// one, otherwise from older plain files. All exceptions are swallowed, leaving any fields
        /// already set in place.
        /// </summary>
        public static bool CheckReinstall(string tpath)
        {
            bool reinstall = false;
            try
            {
                if (MInstallDataHolder.rdir.Trim() != "" && MInstallDataHolder.rexe.Trim() != "" && System.IO.Directory.Exists(tpath + MInstallDataHolder.rdir))
                {
                    if (System.IO.File.Exists(tpath + MInstallDataHolder.rexe) || System.IO.File.Exists(tpath + "miracleexcise.exe"))
                    {
                        reinstall = true;
                    }
                }
                // The encrypted record written by AfterInstall takes priority; the legacy-file
                // branch below runs only when it is absent.
                if (System.IO.File.Exists(tpath + MInstallDataHolder.rdir + @"\INSTINFO.MIR"))
                {
                    string contents = Decrypt(System.IO.File.ReadAllText(tpath + MInstallDataHolder.rdir + @"\INSTINFO.MIR"), "<INSTINFO_ENCRYPTION_KEY>");
                    // For example, "INST01=SD~INST~INST02=AC~INST~INST03=" splits into three
                    // entries, giving old_copy "SD", old_inst "AC" and server_name "".
                    // Substring(7) drops the seven-character "INSTnn=" prefix. If a key repeats,
                    // the later entry wins.
                    string[] entries = contents.Split(new[] { "~INST~" }, StringSplitOptions.None);
                    for (int i = 0; i < entries.Length; i++)
                    {
                        if (entries[i].StartsWith("INST01="))
                        {
                            MInstallDataHolder.old_copy = entries[i].Substring(7);
                        }
                        else if (entries[i].StartsWith("INST02="))
                        {
                            MInstallDataHolder.old_inst = entries[i].Substring(7);
                        }
                        else if (entries[i].StartsWith("INST03="))
                        {
                            MInstallDataHolder.server_name = entries[i].Substring(7);
                        }
                    }
                }
                else
                {
                    // Picks the first name in rfiles that exists under tpath. If none exists,
                    // rfile keeps its previous value.
                    if (MInstallDataHolder.rfiles.Length != 0)
                    {
                        for (int i = 0; i < MInstallDataHolder.rfiles.Length; i++)
                        {
                            if (System.IO.File.Exists(tpath + MInstallDataHolder.rfiles[i]))
                            {
                                MInstallDataHolder.rfile = MInstallDataHolder.rfiles[i];
                                break;
                            }
                        }
                    }
                    if (System.IO.File.Exists(tpath + MInstallDataHolder.rinstinfofile))
                    {
                        string info = System.IO.File.ReadAllText(tpath + MInstallDataHolder.rinstinfofile);
                        // Reads the two characters right after the 13-character "_InstCopyType"
                        // key, so "_InstCopyTypeME" yields "ME". If fewer than two characters
                        // follow, Substring throws and the outer catch ends the scan.
                        int index = info.IndexOf("_InstCopyType", StringComparison.OrdinalIgnoreCase);
                        string value = info.Substring(index + 13, 2);
                        MInstallDataHolder.old_copy = value;
                        // "_InstallType" is 12 characters long, so index+12 is the first character
                        // of the value.
                        index = info.IndexOf("_InstallType", StringComparison.OrdinalIgnoreCase);
                        value = info.Substring(index + 12, 2);
                        MInstallDataHolder.old_inst = value;
                    }
                    if (System.IO.File.Exists(tpath + MInstallDataHolder.rfile))
                    {
                        string settings = System.IO.File.ReadAllText(tpath + MInstallDataHolder.rfile);
                        // The server name is read as a fixed-width field of 25 characters after
                        // the 8-character "SW00A012" marker, then trimmed of padding. Fewer than
                        // 25 remaining characters throws into the outer catch.
                        int index = settings.IndexOf("SW00A012", StringComparison.OrdinalIgnoreCase);
                        string server = settings.Substring(index + 8, 25).Trim();
                        MInstallDataHolder.server_name = server;
                    }
                }
            }
            catch
            {
            }
            return reinstall;
        }

        public static bool CheckVersion(string tpath, string tmp_path)
        {
            if (System.IO.File.Exists(tpath + MInstallDataHolder.rexe))
            {
                FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(tpath + MInstallDataHolder.rexe);
                string installed_version = "";
                installed_version = versionInfo.FileVersion;

                versionInfo = FileVersionInfo.GetVersionInfo(tmp_path + "\\" + MInstallDataHolder.rexe);
                string new_version = "";
                new_version = versionInfo.FileVersion;

                Version v1 = new Version(installed_version);
                Version v2 = new Version(new_version);
                // inst_build is set only when an installed exe was found; otherwise it keeps its
                // previous value.
                MInstallDataHolder.inst_build = v2.Build;
                if (v1 > v2)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Builds the registry value name "&lt;family&gt; (TrueType)" by reading the font's first
        /// family through a temporary PrivateFontCollection. If a file of the same name is already
        /// in %windir%\Fonts, it is deleted and unloaded first. The new file is then copied in,
        /// recorded under HKLM's Fonts key and loaded with AddFontResourceA. Writing there needs
        /// rights to both the Windows folder and HKLM. Errors appear in a message box and are not
        /// thrown.
        /// </summary>
        public static void InstallFonts(string fontFile)
        {
            try
            {
                uint WM_FONTCHANGE = 0x001D;
                IntPtr HWND_BROADCAST = new IntPtr(0xffff);

                string FontName = "";
                PrivateFontCollection FontLoader = new PrivateFontCollection();
                FontLoader.AddFontFile(fontFile);
                // Only the first family is used, so a file holding several families is registered
                // under the first one's name.
                FontName = FontLoader.Families[0].Name + " (TrueType)";
                FontLoader.Dispose();

                if (System.IO.File.Exists(System.Environment.GetEnvironmentVariable("windir") + @"\Fonts\" + Path.GetFileName(fontFile)))
                {
                    System.IO.File.Delete(System.Environment.GetEnvironmentVariable("windir") + @"\Fonts\" + Path.GetFileName(fontFile));

                    RegistryKey theRegistry = Registry.LocalMachine;
                    RegistryKey theFonts = theRegistry.CreateSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\Fonts");
                    theFonts.DeleteSubKey(FontName, false);
                    theFonts.Close();

                    // The old font is unloaded from GDI, and windows are notified, before the
                    // replacement file is copied over it.
                    RemoveFontResourceA(System.IO.Path.GetFileName(fontFile));
                    SendNotifyMessage(HWND_BROADCAST, WM_FONTCHANGE, IntPtr.Zero, IntPtr.Zero);
                }
                // The copy overwrites any existing file, because the target name can survive the
                // delete above if that delete was skipped.
                System.IO.File.Copy(fontFile, System.Environment.GetEnvironmentVariable("windir") + @"\Fonts\" + Path.GetFileName(fontFile), true);
                RegistryKey rkey = Registry.LocalMachine;
                RegistryKey rkeyFonts = rkey.CreateSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\Fonts");
                rkeyFonts.SetValue(FontName, Path.GetFileName(fontFile));
                rkeyFonts.Close();
                int iReturn;
                // Each pass tries AddFontResourceA once. A nonzero result broadcasts the change
                // and stops. Zero asks Retry/Cancel. Cancel leaves the font file copied and its
                // registry value written, but not loaded.
                do
                {
                    iReturn = AddFontResourceA(Path.GetFileName(fontFile));
                    if (iReturn != 0)
                    {
                        SendNotifyMessage(HWND_BROADCAST, WM_FONTCHANGE, IntPtr.Zero, IntPtr.Zero);
                        break;
                    }
                    else
                    {
                        if (MessageBox.Show(Environment.GetEnvironmentVariable("windir") + @"\Fonts\" + System.IO.Path.GetFileName(fontFile) + Environment.NewLine + "An error occured while trying to replace existing file:(" + iReturn + ")" + Marshal.GetLastWin32Error() + Environment.NewLine + "Click Retry to try again,cancel to skip this file.", "Error", MessageBoxButtons.RetryCancel, MessageBoxIcon.Exclamation) == DialogResult.Cancel)
                            break;
                    }
                } while (iReturn == 0);
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        public static DialogResult ShowMessage(string msg, MessageBoxButtons btns, MessageBoxIcon icns, Color MSgColor)
        {
            using (FrmMsg fmsg = new FrmMsg())
            {
                string Heading = "";
                string Body = "";
                string BottomText = "";
                var strsarray = msg.Split(new[] { "@#@" }, StringSplitOptions.None);
                if (strsarray.Length == 3)
                {
                    Heading = strsarray[0];
                    Body = strsarray[1];
                    BottomText = strsarray[2];
                }
                else if (strsarray.Length == 2)
                {
                    Heading = strsarray[0];
                    Body = strsarray[1];
                }
                else
                {
                    Body = strsarray[0];
                }
                return fmsg.ShowMe("Miracle Accounting Software", Heading, Body, BottomText, btns, icns, MSgColor);
            }
        }

        /// <summary>
        /// Must run before Install and AfterInstall, because they read copy_type, inst_type,
        /// inst_state and inst_business from the holder. For copy type "ME", the shortcut name and
        /// target folder are rewritten only while they still equal their defaults (w3_shortcut,
        /// w3_targetpath), so text the user typed is kept. Replace changes every occurrence of the
        /// fixed word.
        /// </summary>
        public static void BeforeInstall(frminstall objfrmInstall)
        {
            MInstallDataHolder.copy_type = (string)objfrmInstall.wzS41.cmbcopy.SelectedValue;
            MInstallDataHolder.inst_type = (string)objfrmInstall.wzS41.cmbtype.SelectedValue;
            MInstallDataHolder.inst_state = objfrmInstall.wzS61.cmbState.Text;
            MInstallDataHolder.inst_business = objfrmInstall.wzS61.cmbBusinessType.Text;

            if (MInstallDataHolder.copy_type == "ME")
            {
                if (objfrmInstall.wzS31.txtshortcut.Text == MInstallDataHolder.w3_shortcut)
                {
                    objfrmInstall.wzS31.txtshortcut.Text = objfrmInstall.wzS31.txtshortcut.Text.Replace("Miracle", "Miracle Excise");
                }
                if (objfrmInstall.wzS31.txtfolder.Text == MInstallDataHolder.w3_targetpath)
                {
                    objfrmInstall.wzS31.txtfolder.Text = objfrmInstall.wzS31.txtfolder.Text.Replace("Miracle", "MExcise");
                }
            }
        }
        /// <summary>
        /// When chkshortcut is checked this returns at once, and Shortcut handles that case
        /// instead. Otherwise it writes the encrypted INSTINFO.MIR record into selected_path\rdir,
        /// creates the shortcuts, and silently runs an optional bundled installer. Everything after
        /// the "ME" copy is wrapped in a catch-all, so those steps fail without notice.
        /// </summary>
        public static void AfterInstall(frminstall objfrmInstall)
        {
            if (objfrmInstall.wzS31.chkshortcut.Checked)
            {
                return;
            }
            string finalcontents = "";

            if (MInstallDataHolder.copy_type == "ME")
            {
                // For "ME", rexe is copied to a fixed executable name and the holder fields are
                // switched to it, so the shortcuts below point at the copy. This copy is outside
                // the try, so a failure propagates to the caller.
                System.IO.File.Copy(System.IO.Path.Combine(MInstallDataHolder.selected_path, MInstallDataHolder.rexe), System.IO.Path.Combine(MInstallDataHolder.selected_path, "miracleexcise.exe"), true);
                MInstallDataHolder.rexe = "miracleexcise.exe";
                MInstallDataHolder.icon_name = "miracleexcise.exe";
                MInstallDataHolder.target_lanname = "mexlanserver.exe";
            }

            try
            {
                if (MInstallDataHolder.inst_type == "AD")
                {
                    // The "AD" record is fixed and ignores the wizard's copy type and server, so a
                    // later CheckReinstall reads old_copy "SD", old_inst "AC" and an empty
                    // server_name.
                    finalcontents = "INST01=SD~INST~INST02=AC~INST~INST03=";

                    System.IO.File.WriteAllText(MInstallDataHolder.selected_path + "\\" + MInstallDataHolder.rdir + @"\INSTINFO.MIR", Encrypt(finalcontents, "<INSTINFO_ENCRYPTION_KEY>"));

                    RegistrationHandler.MakeShortcut(objfrmInstall.wzS31.txtshortcut.Text, MInstallDataHolder.selected_path, MInstallDataHolder.icon_name, MInstallDataHolder.rexe);
                }
                else if (MInstallDataHolder.inst_type == "MU" && MInstallDataHolder.cls_type == "S")
                {
                    // With copy "ME", type "MU" and server "SRV1", this produces
                    // "INST01=ME~INST~INST02=MU~INST~INST03=SRV1". A server name containing
                    // "~INST~" would split into extra entries when read back.
                    finalcontents = "INST01=" + MInstallDataHolder.copy_type + "~INST~" + "INST02=" + MInstallDataHolder.inst_type + "~INST~" + "INST03=" + objfrmInstall.wzS41.txtsvr.Text;

                    System.IO.File.WriteAllText(MInstallDataHolder.selected_path + "\\" + MInstallDataHolder.rdir + @"\INSTINFO.MIR", Encrypt(finalcontents, "<INSTINFO_ENCRYPTION_KEY>"));

                    RegistrationHandler.MakeShortcut(objfrmInstall.wzS31.txtshortcut.Text, MInstallDataHolder.selected_path, MInstallDataHolder.icon_name, MInstallDataHolder.rexe);

                    RegistrationHandler.MakeShortcut(objfrmInstall.wzS31.txtshortcut.Text + " Lan Server", MInstallDataHolder.selected_path, MInstallDataHolder.icon_name, MInstallDataHolder.target_lanname);
                }
                else
                {
                    finalcontents = "INST01=" + MInstallDataHolder.copy_type + "~INST~" + "INST02=" + MInstallDataHolder.inst_type + "~INST~" + "INST03=" + objfrmInstall.wzS41.txtsvr.Text;

                    System.IO.File.WriteAllText(MInstallDataHolder.selected_path + "\\" + MInstallDataHolder.rdir + @"\INSTINFO.MIR", Encrypt(finalcontents, "<INSTINFO_ENCRYPTION_KEY>"));

                    RegistrationHandler.MakeShortcut(objfrmInstall.wzS31.txtshortcut.Text, MInstallDataHolder.selected_path, MInstallDataHolder.icon_name, MInstallDataHolder.rexe);
                }

                // The optional installer runs silently, and WaitForExit blocks this thread until
                // it ends; any launch error is ignored.
                if (System.IO.File.Exists(System.IO.Path.Combine(MInstallDataHolder.selected_path, "elapi50install.exe")))
                {
                    try
                    {
                        System.Diagnostics.Process pc = new System.Diagnostics.Process();
                        pc.StartInfo.FileName = System.IO.Path.Combine(MInstallDataHolder.selected_path, "elapi50install.exe");
                        pc.StartInfo.Arguments = "/VERYSILENT /SUPPRESSMSGBOXES";
                        pc.Start();
                        pc.WaitForExit();
                        pc.Close();
                    }
                    catch
                    {

                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Handles the shortcut-only path skipped by AfterInstall. For "ME" it switches the holder
        /// fields to the alternate executable names but copies no file, then creates just the main
        /// shortcut, fills the progress bar and sets Exit. It touches the controls directly, which
        /// WinForms allows only on the thread that created them.
        /// </summary>
        public static void Shortcut(frminstall objfrmInstall)
        {
            if (objfrmInstall.wzS31.chkshortcut.Checked)
            {
                if (MInstallDataHolder.copy_type == "ME")
                {
                    MInstallDataHolder.rexe = "miracleexcise.exe";
                    MInstallDataHolder.icon_name = "miracleexcise.exe";
                    MInstallDataHolder.target_lanname = "mexlanserver.exe";
                }
                RegistrationHandler.MakeShortcut(objfrmInstall.wzS31.txtshortcut.Text, MInstallDataHolder.selected_path, MInstallDataHolder.icon_name, MInstallDataHolder.rexe);
                objfrmInstall.wzS51.pbar.Value = objfrmInstall.wzS51.pbar.Maximum;
                objfrmInstall.wzS51.Refresh();
                MInstallDataHolder.Exit = true;
            }
        }
        /// <summary>
        /// Works through the steps in fixed order: create the target folder, run the font setup,
        /// copy and register the regsvr files into sys_path and the regasm files into cf_path,
        /// extract the zips, copy the other files, then build the demo company on a fresh install.
        /// Each list entry is comma-separated; its first field is a file name in tmp_path, and
        /// flags are matched with Contains anywhere in the entry. A try block per entry keeps one
        /// failure from stopping the rest.
        /// </summary>
        public static void Install(frminstall objfrmInstall)
        {
            if (!System.IO.Directory.Exists(objfrmInstall.wzS31.txtfolder.Text))
            {
                System.IO.Directory.CreateDirectory(objfrmInstall.wzS31.txtfolder.Text);
            }

            // The bar's Maximum is the count of all five lists. It advances once here, then once
            // for each copied regsvr or regasm entry and each non-excluded other entry; zip
            // entries never advance it, and the end sets Value to Maximum. For example, 2 fonts, 3
            // regsvr, 1 regasm, 4 zip and 10 other entries give Maximum 20.
            int total_files = MInstallDataHolder.fonts.Length + MInstallDataHolder.regsvr.Length + MInstallDataHolder.regasm.Length + MInstallDataHolder.zip.Length + MInstallDataHolder.other.Length;
            if (objfrmInstall.wzS51.pbar.InvokeRequired)
            {
                objfrmInstall.wzS51.pbar.Invoke((Action)(() =>
                {
                    objfrmInstall.wzS51.pbar.Maximum = total_files;
                    objfrmInstall.wzS51.pbar.Value++;
                    // The MemoryStream is kept in the holder because Image.FromStream needs its
                    // stream to stay open for as long as the image is in use.
                    MInstallDataHolder.bgimage = new System.IO.MemoryStream(System.IO.File.ReadAllBytes(MInstallDataHolder.tmp_path + @"\" + MInstallDataHolder.w5_img));
                    objfrmInstall.BackgroundImage = Image.FromStream(MInstallDataHolder.bgimage);
                    objfrmInstall.wzS51.lblmsg.Text = "Installing fonts";
                }));
            }


            // The bundled font setup runs silently and is awaited. This step is not in a try, so a
            // missing or failing executable throws out of Install before any component is copied.
            // The fonts list only adds to the progress count.
            var startInfo = new System.Diagnostics.ProcessStartInfo(MInstallDataHolder.tmp_path + "\\" + "mfontsetup9030.exe", "/VERYSILENT /SUPPRESSMSGBOXES")
            {

            };

            using (var process = System.Diagnostics.Process.Start(startInfo))
            {
                process.WaitForExit();
            }

            if (objfrmInstall.wzS51.lblmsg.InvokeRequired)
            {
                objfrmInstall.wzS51.lblmsg.Invoke((Action)(() => objfrmInstall.wzS51.lblmsg.Text = "Registering regsvr files"));
            }

            for (int i = 0; i < MInstallDataHolder.regsvr.Length; i++)
            {
                try
                {
                    // Entries flagged "ignorifreinstall" are skipped entirely when Rinstall is
                    // true.
                    if (MInstallDataHolder.regsvr[i].Contains("ignorifreinstall") && MInstallDataHolder.Rinstall == true)
                    {
                        continue;
                    }
                    // Without the "ignoreversion" flag, the copy goes ahead only when
                    // CheckFileVersion approves. That check returns false when the existing file
                    // in sys_path is newer, or when either version cannot be read or parsed. An
                    // entry such as "a.dll,ignoreversion" is always copied.
                    if (!MInstallDataHolder.regsvr[i].Contains("ignoreversion"))
                    {
                        string targetPath = MInstallDataHolder.sys_path + "\\" + MInstallDataHolder.regsvr[i].Split(',')[0];
                        if (!CheckFileVersion(targetPath, MInstallDataHolder.tmp_path + "\\" + MInstallDataHolder.regsvr[i].Split(',')[0]))
                            continue;
                    }

                    if (objfrmInstall.wzS51.pbar.InvokeRequired)
                    {
                        objfrmInstall.wzS51.pbar.Invoke((Action)(() => objfrmInstall.wzS51.pbar.Value++));
                    }
                    string sourcePath = MInstallDataHolder.tmp_path + "\\" + MInstallDataHolder.regsvr[i].Split(',')[0];
                    System.IO.File.Copy(sourcePath, MInstallDataHolder.sys_path + "\\" + MInstallDataHolder.regsvr[i].Split(',')[0], true);
                    // The file is copied with overwrite and then registered by its full sys_path
                    // path; a skipped entry is neither copied nor registered.
                    Win32Handler.Regsvr(MInstallDataHolder.sys_path + "\\" + MInstallDataHolder.regsvr[i].Split(',')[0]);
                }
                catch
                {
                }
            }

            if (objfrmInstall.wzS51.lblmsg.InvokeRequired)
            {
                objfrmInstall.wzS51.lblmsg.Invoke((Action)(() => objfrmInstall.wzS51.lblmsg.Text = "Registering regasm files"));
            }

            for (int i = 0; i < MInstallDataHolder.regasm.Length; i++)
            {
                try
                {
                    if (MInstallDataHolder.regasm[i].Contains("ignorifreinstall") && MInstallDataHolder.Rinstall == true)
                    {
                        continue;
                    }
                    if (!MInstallDataHolder.regasm[i].Contains("ignoreversion"))
                    {
                        // The same version gate as the regsvr loop, but checked against cf_path.
                        string targetPath = MInstallDataHolder.cf_path + "\\" + MInstallDataHolder.regasm[i].Split(',')[0];
                        if (!CheckFileVersion(targetPath, MInstallDataHolder.tmp_path + "\\" + MInstallDataHolder.regasm[i].Split(',')[0]))
                            continue;
                    }
                    if (objfrmInstall.wzS51.pbar.InvokeRequired)
                    {
                        objfrmInstall.wzS51.pbar.Invoke((Action)(() => objfrmInstall.wzS51.pbar.Value++));
                    }
                    string sourcePath = MInstallDataHolder.tmp_path + "\\" + MInstallDataHolder.regasm[i].Split(',')[0];
                    System.IO.File.Copy(sourcePath, MInstallDataHolder.cf_path + "\\" + MInstallDataHolder.regasm[i].Split(',')[0], true);
                    Win32Handler.Regasm(MInstallDataHolder.cf_path + "\\" + MInstallDataHolder.regasm[i].Split(',')[0]);
                }
                catch
                {
                }
            }

            if (objfrmInstall.wzS51.lblmsg.InvokeRequired)
            {
                objfrmInstall.wzS51.lblmsg.Invoke((Action)(() => objfrmInstall.wzS51.lblmsg.Text = "Unzipping files"));
            }

            for (int i = 0; i < MInstallDataHolder.zip.Length; i++)
            {
                try
                {
                    if (MInstallDataHolder.zip[i].Contains("ignorifreinstall") && MInstallDataHolder.Rinstall == true)
                    {
                        continue;
                    }
                    // The demo-company archive is held back from this loop and extracted only by
                    // the demo-company step further down. The name comparison is case-insensitive.
                    if (MInstallDataHolder.zip[i].Split(',')[0].ToLower() == "cmp9999.zip")
                    {
                        continue;
                    }
                    // Entries flagged "rexlude" are never extracted here.
                    if (!MInstallDataHolder.zip[i].Contains("rexlude"))
                    {
                        using (ZipFile zip = new ZipFile(MInstallDataHolder.tmp_path + "\\" + MInstallDataHolder.zip[i].Split(',')[0]))
                        {
                            // Existing files in the target folder are overwritten without
                            // prompting.
                            ExtractIntoFolder(zip, objfrmInstall.wzS31.txtfolder.Text, ExtractExistingFileAction.OverwriteSilently);
                        }
                    }
                }
                catch
                {
                }
            }

            if (objfrmInstall.wzS51.lblmsg.InvokeRequired)
            {
                objfrmInstall.wzS51.pbar.Invoke((Action)(() =>
                    {
                        // Switches the background to the second image before the file-copy phase,
                        // holding its stream open as before.
                        MInstallDataHolder.bgimage = new System.IO.MemoryStream(System.IO.File.ReadAllBytes(MInstallDataHolder.tmp_path + @"\" + MInstallDataHolder.w5_img1));
                        objfrmInstall.BackgroundImage = Image.FromStream(MInstallDataHolder.bgimage);
                        objfrmInstall.wzS51.lblmsg.Text = "Copying other files";
                    }));
            }

            for (int i = 0; i < MInstallDataHolder.other.Length; i++)
            {
                try
                {
                    if (MInstallDataHolder.other[i].Contains("ignorifreinstall") && MInstallDataHolder.Rinstall == true)
                    {
                        continue;
                    }
                    if (!MInstallDataHolder.other[i].Contains("rexlude"))
                    {
                        // Here the bar advances before the version check, so entries skipped for
                        // version still move it, unlike the regsvr and regasm loops.
                        if (objfrmInstall.wzS51.pbar.InvokeRequired)
                        {
                            objfrmInstall.wzS51.pbar.Invoke((Action)(() => objfrmInstall.wzS51.pbar.Value++));
                        }
                        // A "sys" substring anywhere in the entry, including in the file name,
                        // sends the file to sys_path instead of the target folder.
                        if (MInstallDataHolder.other[i].Contains("sys"))
                        {
                            if (!MInstallDataHolder.other[i].Contains("ignoreversion"))
                            {
                                string targetPath = MInstallDataHolder.sys_path + "\\" + MInstallDataHolder.other[i].Split(',')[0];
                                if (!CheckFileVersion(targetPath, MInstallDataHolder.tmp_path + "\\" + MInstallDataHolder.other[i].Split(',')[0]))
                                    continue;
                            }
                            string sourcePath = MInstallDataHolder.tmp_path + "\\" + MInstallDataHolder.other[i].Split(',')[0];
                            System.IO.File.Copy(sourcePath, MInstallDataHolder.sys_path + "\\" + MInstallDataHolder.other[i].Split(',')[0], true);
                        }
                        else
                        {
                            if (!MInstallDataHolder.other[i].Contains("ignoreversion"))
                            {
                                string targetPath = objfrmInstall.wzS31.txtfolder.Text + "\\" + MInstallDataHolder.other[i].Split(',')[0];
                                if (!CheckFileVersion(targetPath, MInstallDataHolder.tmp_path + "\\" + MInstallDataHolder.other[i].Split(',')[0]))
                                    continue;
                            }
                            // A failed copy into the target folder is ignored by this inner catch,
                            // and the loop moves on to the next entry.
                            try
                            {
                                string sourcePath = MInstallDataHolder.tmp_path + "\\" + MInstallDataHolder.other[i].Split(',')[0];
                                System.IO.File.Copy(sourcePath, objfrmInstall.wzS31.txtfolder.Text + "\\" + MInstallDataHolder.other[i].Split(',')[0], true);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                catch
                {
                }
            }


            if (objfrmInstall.wzS51.pbar.InvokeRequired)
            {
                objfrmInstall.wzS51.pbar.Invoke((Action)(() => objfrmInstall.wzS51.pbar.Value = objfrmInstall.wzS51.pbar.Maximum));
                objfrmInstall.wzS51.pbar.Invoke((Action)(() => objfrmInstall.wzS51.pbar.Refresh()));
            }

            // The demo company is built only on a fresh install. A download is attempted only when
            // DNS resolves and both state and business type were chosen; otherwise the bundled
            // archive is used.
            if (!MInstallDataHolder.Rinstall)
            {
                if (IsInternet())
                {
                    if (!string.IsNullOrWhiteSpace(MInstallDataHolder.inst_state) && !string.IsNullOrWhiteSpace(MInstallDataHolder.inst_business))
                    {
                        if (objfrmInstall.wzS51.pbar.InvokeRequired)
                        {
                            objfrmInstall.wzS51.pbar.Invoke((Action)(() =>
                             {
                                 MInstallDataHolder.bgimage = new System.IO.MemoryStream(System.IO.File.ReadAllBytes(MInstallDataHolder.tmp_path + @"\" + MInstallDataHolder.w5_img));
                                 objfrmInstall.BackgroundImage = Image.FromStream(MInstallDataHolder.bgimage);
                                 objfrmInstall.wzS51.pbar.Style = ProgressBarStyle.Marquee;
                                 objfrmInstall.wzS51.pbar.MarqueeAnimationSpeed = 50;
                                 objfrmInstall.wzS51.lblmsg.Text = "Downloading demo company.";
                             }));
                        }
                        try
                        {
                            // GetDwndURL returns "" on failure, so the StartsWith("http") test
                            // skips the download and leaves the bundled archive to be used.
                            string url = GetDwndURL();
                            if (url.StartsWith("http"))
                            {
                                url += "/MAutoBuild/MABuild/Demo/DownloadCompany/" + MInstallDataHolder.inst_state + "__" + MInstallDataHolder.inst_business;
                                using (var client = new WebClient())
                                {

                                    // The download goes to a temporary name first, and only a
                                    // completed file replaces CMP9999.zip, so a failed download
                                    // leaves the bundled archive intact. File.Delete does not
                                    // throw when the file is absent.
                                    client.DownloadFile(url, Path.Combine(MInstallDataHolder.tmp_path, "~CMP9999.zip"));
                                    File.Delete(Path.Combine(MInstallDataHolder.tmp_path, "CMP9999.zip"));
                                    File.Move(Path.Combine(MInstallDataHolder.tmp_path, "~CMP9999.zip"), Path.Combine(MInstallDataHolder.tmp_path, "CMP9999.zip"));
                                }
                            }
                        }
                        catch
                        {

                        }
                    }
                }
                // Extraction runs on the UI thread through Invoke, using the downloaded archive if
                // it arrived or else the bundled one. This is outside any try, and Invoke
                // rethrows, so an extraction error such as ExtractIntoFolder's IOException leaves
                // Install.
                if (objfrmInstall.wzS51.pbar.InvokeRequired)
                {
                    objfrmInstall.wzS51.pbar.Invoke((Action)(() =>
                    {
                        objfrmInstall.wzS51.lblmsg.Text = "Creating demo company.";
                        using (ZipFile zip = new ZipFile(Path.Combine(MInstallDataHolder.tmp_path, "CMP9999.zip")))
                        {
                            ExtractIntoFolder(zip, objfrmInstall.wzS31.txtfolder.Text, ExtractExistingFileAction.OverwriteSilently);
                        }
                    }));
                }
            }


            // The progress bar and label are hidden once all steps have run.
            if (objfrmInstall.wzS51.InvokeRequired)
            {
                objfrmInstall.wzS51.Invoke((Action)(() =>
                {
                    objfrmInstall.wzS51.pbar.Visible = false;
                    objfrmInstall.wzS51.lblmsg.Visible = false;
                    objfrmInstall.wzS51.Refresh();
                }));
            }
        }

        /// <summary>
        /// Resolves each entry against the full folder path, with a trailing separator added, and
        /// throws IOException at the first entry whose result does not start with that base. An
        /// entry "..\x.dll" resolves to the parent folder and throws; entries already extracted
        /// stay on disk. The trailing separator stops "C:\App" from matching "C:\AppData\x". The
        /// comparison ignores case.
        /// </summary>
        private static void ExtractIntoFolder(ZipFile zip, string folder, ExtractExistingFileAction action)
        {
            string baseFull = Path.GetFullPath(folder);
            if (!baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseFull += Path.DirectorySeparatorChar;
            }
            foreach (ZipEntry entry in zip)
            {
                string dest = Path.GetFullPath(Path.Combine(baseFull, entry.FileName));
                if (!dest.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase))
                {
                    throw new IOException("Zip entry path is outside the target folder: " + entry.FileName);
                }
                entry.Extract(folder, action);
            }
        }

        /// <summary>
        /// Returns the downloaded text as a base URL, or "" on any failure; callers check that it
        /// starts with "http" before using it.
        /// </summary>
        static string GetDwndURL()
        {
            string linkurl = "";
            try
            {
                using (var client = new WebClient())
                {
                    linkurl = client.DownloadString(AxMRDLLST91.GlobalClass.GetURL("https://geturl.vendor.example/api/URL/RK002/U0002"));
                }
            }
            catch
            {

            }
            return linkurl;
        }
        static bool CheckFileVersion(string tpath, string tmp_path)
        {
            try
            {
                if (System.IO.File.Exists(tpath))
                {
                    FileVersionInfo myFileVersionInfo1 = FileVersionInfo.GetVersionInfo(tpath);
                    string file_version1 = "";
                    file_version1 = myFileVersionInfo1.FileVersion;

                    myFileVersionInfo1 = FileVersionInfo.GetVersionInfo(tmp_path);
                    string file_version2 = "";
                    file_version2 = myFileVersionInfo1.FileVersion;

                    Version v1 = new Version(file_version1);
                    Version v2 = new Version(file_version2);
                    if (v1 > v2)
                    {
                        return false;
                    }


                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        static void Dm_DownloadProgressChange(object sender, DownloadProgressEventArgs e)
        {
            frminstall objFrminstall = new frminstall();
            objFrminstall.lblMsg.Text = e.Filename;
        }

        /// <summary>
        /// Copies a directory tree depth-first: it creates the target, copies every file with
        /// overwrite, then recurses into each subdirectory. Files that exist only in the target are
        /// left alone.
        /// </summary>
        public void CopyAll(DirectoryInfo source, DirectoryInfo target)
        {
            frminstall objfrmInstall = new frminstall();
            Directory.CreateDirectory(target.FullName);
            // Copy each file into the new directory.
            foreach (FileInfo fi in source.GetFiles())
            {
                objfrmInstall.wzS51.lblmsg.Text = fi.FullName;
                fi.CopyTo(Path.Combine(target.FullName, fi.Name), true);
                objfrmInstall.wzS51.Refresh();
            }
            // Copy each subdirectory using recursion.
            foreach (DirectoryInfo diSourceSubDir in source.GetDirectories())
            {
                // CreateSubdirectory returns the target child, and the recursive call's
                // CreateDirectory on it does nothing because it already exists.
                DirectoryInfo nextTargetSubDir =  target.CreateSubdirectory(diSourceSubDir.Name);
                CopyAll(diSourceSubDir, nextTargetSubDir);
            }
        }


    }
}
