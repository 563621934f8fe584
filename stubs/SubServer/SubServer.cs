// Stands in for the servers behind 007_AxMRDLLST91 and its subscription DLL, on one loopback port:
//  - the URL look-up service:  api/URL/RK002/U0002 (base URL), api/URL/RK002/U0015 (SignalR hub URL)
//  - the build server:         MAutoBUILD/MABUILD/FILE/DLLBuildInfo (file version), .../UDownloadDLL (the DLL)
//  - the demo company download of 014's setup: MAutoBuild/MABuild/Demo/DownloadCompany/{state}__{business}
//                              serves {state}__{business}.zip from the demo folder (404 when it has none)
//  - the subscription server:  MSUB/AMC, MSUB/API/{code}, MSUB/TNC/{module}, MSUB/MSG/{id}, asked by
//                              the AxMRDLLSUB stand-in. It knows no subscription: it always refuses.
// Start: mono SubServer.exe [port] [dll] [demo folder]   (the DLL served defaults to AxMRDLLSUB.dll
// beside it, the demo folder to Demo beside it);
// it prints its base URL, which goes into GETURLTEST.txt in the caller's working directory.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace SubServer
{
    public class SubServer
    {
        private readonly Stubs.LoopbackListener listener;
        private readonly string dllFile;
        public readonly string BaseURL;
        public string DemoFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Demo");

        public SubServer(string dllFile, int port = 0)
        {
            this.dllFile = dllFile;
            listener = new Stubs.LoopbackListener(port);
            BaseURL = listener.Url;
        }

        public void Start()
        {
            listener.Start(Serve);
        }

        public void Stop()
        {
            listener.Dispose();
        }

        private void Serve(HttpListenerContext ctx)
        {
            string path = ctx.Request.Url.AbsolutePath.TrimStart('/');
            Console.WriteLine("SubServer: " + ctx.Request.HttpMethod + " " + ctx.Request.Url.PathAndQuery);
            try
            {
                if (path.StartsWith("signalr/"))
                {
                    Hub.Serve(ctx, path.Substring("signalr/".Length));
                    return;
                }
                byte[] body;
                string text = Answer(path, ctx.Request);
                if (path == "MAutoBUILD/MABUILD/FILE/UDownloadDLL" && File.Exists(dllFile))
                {
                    body = File.ReadAllBytes(dllFile);
                    ctx.Response.ContentType = "application/octet-stream";
                }
                else if (path.StartsWith("MAutoBuild/MABuild/Demo/DownloadCompany/") && File.Exists(DemoZip(path)))
                {
                    body = File.ReadAllBytes(DemoZip(path));
                    ctx.Response.ContentType = "application/octet-stream";
                }
                else if (text == null)
                {
                    ctx.Response.StatusCode = 404;
                    body = Encoding.UTF8.GetBytes("not found");
                }
                else
                {
                    body = Encoding.UTF8.GetBytes(text);
                }
                Stubs.LoopbackListener.Send(ctx.Response, body);
            }
            catch (Exception ex)
            {
                Console.WriteLine("SubServer: " + ex.Message);
                try { ctx.Response.StatusCode = 500; ctx.Response.Close(); } catch { }
            }
        }

        private string DemoZip(string path)
        {
            return Path.Combine(DemoFolder, Path.GetFileName(Uri.UnescapeDataString(path.Substring("MAutoBuild/MABuild/Demo/DownloadCompany/".Length))) + ".zip");
        }

        private string Answer(string path, HttpListenerRequest req)
        {
            switch (path)
            {
                case "api/URL/RK002/U0002":
                case "api/URL/RK002/U0015":
                    return BaseURL;
                case "MAutoBUILD/MABUILD/FILE/DLLBuildInfo":
                    return File.Exists(dllFile) ? FileVersionInfo.GetVersionInfo(dllFile).FileVersion : null;
                case "MSUB/AMC":
                    // No subscription is held for anyone: expired as of yesterday, no error, no other
                    // registrations (e-invoice, GSP, API), the expiry flag set.
                    return DateTime.Today.AddDays(-1).ToString("yyyyMMdd") + "|1|0|W||T";
            }
            if (path == "MSUB/API/A0005" || path == "MSUB/API/A0002") return DateTime.Today.ToString("yyyyMMdd");
            if (path.StartsWith("MSUB/TNC/")) return "1";
            return null;
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 0;
            string dll = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AxMRDLLSUB.dll");
            SubServer server = new SubServer(dll, port);
            if (args.Length > 2) server.DemoFolder = args[2];
            server.Start();
            Console.WriteLine(server.BaseURL);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
