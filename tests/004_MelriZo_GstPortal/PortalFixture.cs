using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace Enterprise.Tests.MelriZoGstPortal
{
    // The GST portal stand-in keeps its data under GT95PORTAL in the working directory: each test
    // runs in a folder of its own, with GETURLTEST.txt naming this machine for the internet check.
    // Companies sign in to the portal with their GSTIN in GT95LOGIN.TXT of the company folder.
    public sealed class Portal : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "gt95" + Guid.NewGuid().ToString("N"));
        readonly string oldCwd = Directory.GetCurrentDirectory();
        readonly Timer dialogs = new Timer { Interval = 100 };
        public string ErrorFileAnswer = "D";

        public Portal()
        {
            Directory.CreateDirectory(Dir);
            File.WriteAllText(Path.Combine(Dir, "GETURLTEST.txt"), "http://127.0.0.1/");
            Directory.SetCurrentDirectory(Dir);
            dialogs.Tick += (s, e) => Answer();
            dialogs.Start();
        }

        public void Dispose()
        {
            dialogs.Dispose();
            Directory.SetCurrentDirectory(oldCwd);
            try { Directory.Delete(Dir, true); } catch { }
        }

        // A company folder with its year folder; the year folder is returned.
        public string Company(string name, string gstin)
        {
            string co = Directory.CreateDirectory(Path.Combine(Dir, name)).FullName;
            File.WriteAllText(Path.Combine(co, "GT95LOGIN.TXT"), gstin);
            return Directory.CreateDirectory(Path.Combine(co, "YR24")).FullName + "\\";
        }

        public string Folder(string name)
        {
            return Directory.CreateDirectory(Path.Combine(Dir, name)).FullName;
        }

        public void Taxpayer(string gstin, string tradeName, string pan)
        {
            Directory.CreateDirectory(Path.Combine(Dir, "GT95PORTAL", "taxpayers"));
            File.WriteAllText(Path.Combine(Dir, "GT95PORTAL", "taxpayers", gstin + ".json"), new JObject
            {
                ["gstin"] = gstin, ["lgnm"] = tradeName + " PVT LTD", ["tradeNam"] = tradeName, ["sts"] = "Active", ["rgdt"] = "01/07/2017",
                ["pradr"] = new JObject { ["adr"] = "12 Ring Road, Surat, Gujarat, 395003" },
                ["signatories"] = new JArray(new JObject { ["firstName"] = "Asha", ["lastName"] = "Mehta", ["pan"] = pan })
            }.ToString());
        }

        public static string Gstr1(string gstin, string fp, params string[] b2b)
        {
            return "{\"gstin\":\"" + gstin + "\",\"fp\":\"" + fp + "\",\"gt\":0,\"cur_gt\":0,\"b2b\":[" + string.Join(",", b2b) + "]}";
        }

        public static string Invoice(string ctin, string inum, string idt, decimal txval)
        {
            return "{\"ctin\":\"" + ctin + "\",\"inv\":[{\"inum\":\"" + inum + "\",\"idt\":\"" + idt + "\",\"val\":" + (txval * 1.18m) + ",\"pos\":\"24\",\"rchrg\":\"N\",\"inv_typ\":\"R\"," +
                "\"itms\":[{\"num\":1,\"itm_det\":{\"rt\":18,\"txval\":" + txval + ",\"iamt\":0,\"camt\":" + (txval * 0.09m) + ",\"samt\":" + (txval * 0.09m) + ",\"csamt\":0}}]}]}";
        }

        // A public entry of MelriZo.MR.
        public static object Mr(string method, params object[] args)
        {
            Type mr = typeof(global::MelriZo.GlobalClass).Assembly.GetType("MelriZo.MR", true);
            try { return mr.GetMethod(method, BindingFlags.Public | BindingFlags.Static).Invoke(null, args); }
            catch (TargetInvocationException ex) { throw ex.InnerException; }
        }

        public static string LastError()
        {
            return global::MelriZo.GlobalClass._lastError;
        }

        // The user's side of the dialogs: terms agreed, the first signatory chosen, the OTP the
        // portal sent typed in, the error file downloaded (or generated again), grids closed.
        void Answer()
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
            {
                Button[] buttons = f.Controls.OfType<Button>().ToArray();
                switch (f.GetType().Name)
                {
                    case "FrmAgreeTerms":
                        f.DialogResult = DialogResult.OK;
                        break;
                    case "FrmSignatory":
                        buttons[0].PerformClick();
                        break;
                    case "FRM_OTP":
                        string otpDir = Path.Combine(Dir, "GT95PORTAL", "otp");
                        string otp = Directory.Exists(otpDir) ? Directory.GetFiles(otpDir).Select(File.ReadAllLines).Select(l => l[0]).FirstOrDefault() : null;
                        if (otp == null) break;
                        f.Controls.OfType<TextBox>().First().Text = otp;
                        buttons[0].PerformClick();
                        break;
                    case "FrmErrorDownload":
                        buttons.First(b => b.Text.StartsWith(ErrorFileAnswer == "D" ? "Download" : "Generate")).PerformClick();
                        break;
                    default:
                        if (f.Modal) f.Close();
                        break;
                }
            }
        }
    }
}
