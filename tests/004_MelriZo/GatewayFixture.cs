using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GspGateway;

namespace Enterprise.Tests.MelriZo
{
    // A gateway stand-in on a free loopback port, with its data folder, and the working directory
    // moved to a folder holding GETURLTEST.txt with its URL (the look-up setting; the stand-in answers
    // GspHandler.GetURL's look-up with its own URL).
    public sealed class Gateway : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "gsp" + Guid.NewGuid().ToString("N"));
        public readonly string Data, Work;
        public readonly GatewayServer Server;
        readonly string oldCwd = Directory.GetCurrentDirectory();

        public Gateway()
        {
            Data = Directory.CreateDirectory(Path.Combine(Dir, "data")).FullName;
            Work = Directory.CreateDirectory(Path.Combine(Dir, "work")).FullName;
            Server = new GatewayServer(Data) { Log = TextWriter.Null };
            Server.Start();
            File.WriteAllText(Path.Combine(Work, "GETURLTEST.txt"), Server.Url);
            Directory.SetCurrentDirectory(Work);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(oldCwd);
            Server.Dispose();
            try { Directory.Delete(Dir, true); } catch { }
        }

        public static object Call(object target, string method, params object[] args)
        {
            try
            {
                return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, args);
            }
            catch (TargetInvocationException ex) { throw ex.InnerException; }
        }

        // Types the OTP the stand-in sent into the OTP dialog when it opens.
        public Timer AnswerOtp()
        {
            Timer t = new Timer { Interval = 100 };
            t.Tick += (s, e) =>
            {
                global::MelriZo.Syderio_GSTR1.frmOPTRequest f = Application.OpenForms.OfType<global::MelriZo.Syderio_GSTR1.frmOPTRequest>().FirstOrDefault();
                if (f == null || Server.Otps.Count == 0) return;
                lock (Server) { f.txtOTPRequest.Text = Server.Otps.Values.First(); }
                f.DialogResult = DialogResult.OK;
            };
            t.Start();
            return t;
        }
    }
}
