// Stands in for the URL look-up service (geturl.update-service.example/api/url/RK002/<code>) and the
// file server it points at, on one loopback port:
//  - api/url/RK002/<code>  answers the download URL of the template of that code: <base>file/<code>
//  - file/<code>           serves that template's zip, built by GstTemplates
// Unknown codes get 404. Start: mono TemplateServer.exe [port]; it prints its base URL, which goes
// into GETURLTEST.txt in the caller's working directory. The templates the code never downloads
// (GSTR-7, read beside the program, and ANX-1) are written by: mono TemplateServer.exe write <code> <folder>
using System;
using System.Net;
using System.Text;
using System.Threading;

namespace TemplateServer
{
    public class TemplateServer
    {
        private readonly Stubs.LoopbackListener listener;
        public readonly string BaseURL;

        public TemplateServer(int port = 0)
        {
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
            Console.WriteLine("TemplateServer: " + ctx.Request.HttpMethod + " " + path);
            try
            {
                byte[] body = null;
                string code = path.Substring(path.LastIndexOf('/') + 1);
                if (GstTemplates.ByCode.ContainsKey(code))
                {
                    if (path.StartsWith("api/url/RK002/"))
                        body = Encoding.UTF8.GetBytes(BaseURL + "file/" + code);
                    else if (path.StartsWith("file/"))
                    {
                        body = GstTemplates.Zip(GstTemplates.ByCode[code]);
                        ctx.Response.ContentType = "application/zip";
                    }
                }
                if (body == null)
                {
                    ctx.Response.StatusCode = 404;
                    body = Encoding.UTF8.GetBytes("not found");
                }
                Stubs.LoopbackListener.Send(ctx.Response, body);
            }
            catch (Exception ex)
            {
                Console.WriteLine("TemplateServer: " + ex.Message);
                try { ctx.Response.StatusCode = 500; ctx.Response.Close(); } catch { }
            }
        }

        public static void Main(string[] args)
        {
            if (args.Length == 3 && args[0] == "write")
            {
                Console.WriteLine(GstTemplates.WriteZip(args[1], args[2]));
                return;
            }
            TemplateServer server = new TemplateServer(args.Length > 0 ? int.Parse(args[0]) : 0);
            server.Start();
            Console.WriteLine(server.BaseURL);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
