/*
 * Keeps the helper AxMRDLLSUB.dll in tmp_path in step with a build published on the web, shows
 * messages through that DLL or a plain MessageBox, and runs regsvr32 and regasm silently.
 * CheckSubDLL first fetches a base address through OpenURL, which reports failures as text
 * starting with "ERROR=" instead of throwing. It then compares the server's version string with
 * the local file and downloads again on a mismatch. ShowMessage and RegistrationHandler.GetExpiry
 * use the DLL through RuntimeDLL only when it is present.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Net;
using System.Drawing;
using System.IO;

using System.Diagnostics;

namespace MInstall.Handler
{
    public class Win32Handler
    {
        /// <summary>
        /// Returns true only when the DLL file exists after the check. A failed address lookup
        /// shows message ID0001 and returns false, and any network or file exception also returns
        /// false.
        /// </summary>
        public static Boolean CheckSubDLL()
        {
            MInstallDataHolder di = new MInstallDataHolder();
            try
            {
                string _regURL = OpenURL(AxMRDLLST91.GlobalClass.GetURL("https://geturl.vendor.example/api/URL/RK002/U0002"));

                if (_regURL == "" || _regURL.StartsWith("ERROR"))
                {
                    ShowMessage("ID0001", MessageBoxButtons.OK, MessageBoxIcon.Error, System.Drawing.Color.Black, "Web URL Not Found!");
                    return false;
                }
                else
                {
                    // Plain concatenation, so the returned base address must end with a slash for
                    // the build paths to resolve.
                    _regURL = _regURL + @"MAutoBUILD/MABUILD/FILE/";
                }

                if (File.Exists(Path.Combine(MInstallDataHolder.tmp_path, "AxMRDLLSUB.dll")))
                {
                    FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(Path.Combine(MInstallDataHolder.tmp_path, "AxMRDLLSUB.dll"));

                    string version = "";

                    using (WebClient client = new WebClient())
                    {
                        version = client.DownloadString(_regURL + @"DLLBuildInfo");
                    }

                    // Exact string comparison, so any extra whitespace or line break in the server
                    // reply forces a fresh download. The local file is deleted first; if the
                    // download then fails, the exception returns false and no DLL remains in
                    // tmp_path.
                    if (version != fvi.FileVersion)
                    {
                        File.Delete(Path.Combine(MInstallDataHolder.tmp_path, "AxMRDLLSUB.dll"));

                        using (WebClient client = new WebClient())
                        {
                            client.DownloadFile(_regURL + @"UDownloadDLL", Path.Combine(MInstallDataHolder.tmp_path, "AxMRDLLSUB.dll"));
                        }
                    }
                }
                else
                {
                    using (WebClient client = new WebClient())
                    {
                        client.DownloadFile(_regURL + @"UDownloadDLL", Path.Combine(MInstallDataHolder.tmp_path, "AxMRDLLSUB.dll"));
                    }
                }

                return File.Exists(Path.Combine(MInstallDataHolder.tmp_path, "AxMRDLLSUB.dll"));
            }
            catch
            {
                return false;
            }
        }

        private static string OpenURL(string url)
        {
            try
            {
                // A null Proxy sends the request directly, bypassing any system proxy, and
                // KeepAlive false closes the connection after the reply.
                HttpWebRequest httpWReq = (HttpWebRequest)WebRequest.Create(url); httpWReq.Proxy = null; httpWReq.KeepAlive = false;
                using (HttpWebResponse httpWResp = (HttpWebResponse)httpWReq.GetResponse())
                {
                    // The body is decoded as UTF-8 whatever charset the response declares.
                    StreamReader respStreamReader = new StreamReader(httpWResp.GetResponseStream(), Encoding.UTF8);
                    string respString = respStreamReader.ReadToEnd(); httpWResp.Close(); respStreamReader.Close();
                    return respString;
                }
            }
            catch (Exception Ex) { return "ERROR=" + Ex.Message; }
        }

        /// <summary>
        /// When the helper DLL exists, a non-blank msgID is looked up through its GetMessageFromWeb
        /// and replaces msg if that call returns a value. The text is then shown through the DLL's
        /// own ShowMessage, but only when it is non-blank. Without the DLL, or after any exception,
        /// the current text is shown in a standard MessageBox. A null result is reported as
        /// DialogResult.OK.
        /// </summary>
        public static DialogResult ShowMessage(string msgID, MessageBoxButtons btn, MessageBoxIcon icon, Color MsgColor, string msg="")
        {
            object retval = null;
            try
            {
                if (File.Exists(Path.Combine(MInstallDataHolder.tmp_path, "AxMRDLLSUB.dll")))
                {
                    RuntimeDLL DLLobj = new RuntimeDLL(Path.Combine(MInstallDataHolder.tmp_path, "AxMRDLLSUB.dll"));

                    if (!string.IsNullOrWhiteSpace(msgID))
                    {
                        retval = DLLobj.CallDLLMethod("MRSUB", "GetMessageFromWeb", msgID);

                        if (retval != null)
                        {
                            msg = Convert.ToString(retval);
                        }
                    }
                    if (!string.IsNullOrWhiteSpace(msg))
                    {
                        retval = DLLobj.CallDLLMethod("MRSUB", "ShowMessage", msg, btn, icon, MsgColor);
                    }
                }
                else
                {
                    retval = MessageBox.Show(msg, "Miracle Accounting Software", btn, icon);
                }
            }
            catch
            {
                retval = MessageBox.Show(msg, "Miracle Accounting Software", btn, icon);
            }

            if (retval != null)
                return (DialogResult)retval;
            else
                return DialogResult.OK;
        }

        /// <summary>
        /// Runs regsvr32 with /s so no dialog appears, quoting the path to allow spaces, and blocks
        /// until it exits. Exceptions are swallowed, and the exit code is never read, so a
        /// registration failure goes unreported.
        /// </summary>
        public static void Regsvr(string filepath)
        {
            try
            {
                string args = "/s \"" + filepath + "\"";

                Process process = new Process();
                process.StartInfo.FileName = "regsvr32.exe";
                process.StartInfo.Arguments = args;
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.RedirectStandardOutput = true;
                process.Start();
                process.WaitForExit();
                process.Close();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Registers an assembly with the v4 regasm, writing a type library and a codebase entry.
        /// Without a matching regasm it returns without doing anything, and every exception is
        /// swallowed.
        /// </summary>
        public static void Regasm(string filepath)
        {
            try
            {
                string fx = "";
                fx = GetFxPath("v4");
                if (fx == "")
                    return;

                string args = "\"" + filepath + "\" /tlb /codebase";
                Process process = new Process();
                process.StartInfo.FileName = fx;
                process.StartInfo.Arguments = args;
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.RedirectStandardOutput = true;
                process.Start();
                process.WaitForExit();
                process.Close();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the regasm.exe path from the first 32-bit Framework subfolder whose name starts
        /// with vers, or an empty string. A missing Framework folder throws from GetDirectories,
        /// which Regasm catches.
        /// </summary>
        private static string GetFxPath(string vers)
        {
            string fx = "";
            DirectoryInfo d = new DirectoryInfo(Environment.GetEnvironmentVariable("windir") + @"\Microsoft.NET\Framework");

            DirectoryInfo[] di = d.GetDirectories();

            foreach (DirectoryInfo _d in di)
            {
                if (_d.Name.StartsWith(vers) && File.Exists(_d.FullName + @"\regasm.exe"))
                {
                    fx = _d.FullName + @"\regasm.exe";
                    break;
                }
            }

            return fx;
        }
    }
}
