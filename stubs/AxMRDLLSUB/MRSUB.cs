// Stands in for AxMRDLLSUB.dll, the subscription DLL that 007_AxMRDLLST91 downloads from the build
// server and loads in its "Axdom" AppDomain (class MRSUB). Each member asks the subscription server
// (stubs/SubServer), found through the URL look-up service that GETURLTEST.txt in the working
// directory names. That server always refuses: every AMC and demo check comes back expired.
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Reflection;
using System.Windows.Forms;

[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]

namespace AxMRDLLSUB
{
    public class MRSUB
    {
        private static string Ask(string path)
        {
            using (WebClient client = new WebClient())
            {
                string lookup = File.ReadAllText("GETURLTEST.txt").Trim();
                string baseURL = client.DownloadString(lookup + "api/URL/RK002/U0002");
                return client.DownloadString(baseURL + path);
            }
        }

        private static string AskOrNull(string path)
        {
            try { return Ask(path); }
            catch (WebException ex)
            {
                HttpWebResponse resp = ex.Response as HttpWebResponse;
                if (resp != null && resp.StatusCode == HttpStatusCode.NotFound) return null;
                throw;
            }
        }

        // {expiry date, expired, error, subscription type, other registrations (JSON), expiry flag}
        public object[] CheckAMCNewV3(string custID, string prodGroupID, string exeDate, string module, string coverNo, string online, string extraInfo)
        {
            string answer = Ask("MSUB/AMC?custid=" + Uri.EscapeDataString(custID) + "&prodgroup=" + Uri.EscapeDataString(prodGroupID ?? "")
                + "&exedate=" + Uri.EscapeDataString(exeDate ?? "") + "&module=" + Uri.EscapeDataString(module ?? "")
                + "&coverno=" + Uri.EscapeDataString(coverNo ?? "") + "&extra=" + Uri.EscapeDataString(extraInfo ?? ""));
            string[] f = answer.Split('|');
            if (f.Length != 6) return new object[] { null, true, true, "W", "", "T" };
            DateTime? expiry = null;
            if (f[0].Length == 8) expiry = new DateTime(int.Parse(f[0].Substring(0, 4)), int.Parse(f[0].Substring(4, 2)), int.Parse(f[0].Substring(6, 2)));
            return new object[] { expiry, f[1] == "1", f[2] == "1", f[3], f[4], f[5] };
        }

        public string GetAPIResult(string apiCode)
        {
            return AskOrNull("MSUB/API/" + Uri.EscapeDataString(apiCode)) ?? "";
        }

        public int GetTnCVersion(string moduleID)
        {
            return Convert.ToInt32(Ask("MSUB/TNC/" + Uri.EscapeDataString(moduleID)));
        }

        public string GetMessageFromWeb(string msgID)
        {
            return AskOrNull("MSUB/MSG/" + Uri.EscapeDataString(msgID));
        }

        public DialogResult ShowMessage(string msg, MessageBoxButtons btn, MessageBoxIcon icon, Color msgColor)
        {
            return MessageBox.Show(msg, "", btn, icon);
        }
    }
}
