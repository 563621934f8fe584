// Stand-in for the update server from which 008 (TalraVex) downloads TDLib's files: on 127.0.0.1 at a
// free port it answers the URL look-up (GET GetInfo/GetInfo/URL/APP002/U0002: its own base URL), the file
// information (POST MAutoBUILD/MABUILD/FILE/Info/<name>/MZIP/0: "<size>#<SHA-1>") and the download
// (GET MAutoBUILD/MABUILD/FILE/DownloadStaticFile/MZip@0@<name>) of the files in its folder, by default
// the TELEGRAM.zip that the Telegram.Td stand-in's build packs beside it. DamageDownload sends the file
// with one byte changed, as a broken transfer would.
// By hand: mono TdUpdateServer.exe [folder] prints the base URL and writes it to TGUPDATETEST.txt in
// the working directory; it stops on Enter (with no console input it runs until it is killed).
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace TdUpdateServer
{
    public class UpdateServer : IDisposable
    {
        readonly string folder;
        Stubs.LoopbackListener listener;

        public string Url { get; private set; }
        public bool DamageDownload { get; set; }

        public UpdateServer(string folder = null)
        {
            this.folder = folder ?? AppDomain.CurrentDomain.BaseDirectory;
        }

        public UpdateServer Start()
        {
            listener = new Stubs.LoopbackListener();
            Url = listener.Url;
            listener.Start(Serve);
            return this;
        }

        void Serve(HttpListenerContext ctx)
        {
            try { Answer(ctx); }
            catch { ctx.Response.StatusCode = 500; }
            ctx.Response.Close();
        }

        void Answer(HttpListenerContext ctx)
        {
            string path = Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath);
            const string files = "/MAutoBUILD/MABUILD/FILE/";
            byte[] body;
            if (ctx.Request.HttpMethod == "GET" && path == "/GetInfo/GetInfo/URL/APP002/U0002")
            {
                body = Encoding.UTF8.GetBytes(Url);
            }
            else if (ctx.Request.HttpMethod == "POST" && path.StartsWith(files + "Info/") && path.EndsWith("/MZIP/0"))
            {
                byte[] data = File.ReadAllBytes(FilePath(path.Substring((files + "Info/").Length, path.Length - (files + "Info/").Length - "/MZIP/0".Length)));
                string sha1;
                using (SHA1 h = SHA1.Create()) sha1 = BitConverter.ToString(h.ComputeHash(data)).Replace("-", "");
                body = Encoding.UTF8.GetBytes("\"" + data.Length + "#" + sha1 + "\"");
            }
            else if (ctx.Request.HttpMethod == "GET" && path.StartsWith(files + "DownloadStaticFile/MZip@0@"))
            {
                body = File.ReadAllBytes(FilePath(path.Substring((files + "DownloadStaticFile/MZip@0@").Length)));
                if (DamageDownload) body[body.Length / 2] ^= 0xFF;
            }
            else
            {
                ctx.Response.StatusCode = 404;
                return;
            }
            ctx.Response.OutputStream.Write(body, 0, body.Length);
        }

        // only a file of the folder itself
        string FilePath(string name)
        {
            if (name != Path.GetFileName(name)) throw new FileNotFoundException(name);
            return Path.Combine(folder, name);
        }

        public void Dispose()
        {
            if (listener != null) listener.Dispose();
        }

        public static void Main(string[] args)
        {
            using (UpdateServer s = new UpdateServer(args.Length > 0 ? args[0] : null).Start())
            {
                File.WriteAllText("TGUPDATETEST.txt", s.Url);
                Console.WriteLine(s.Url);
                if (Console.ReadLine() == null) Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
