// Part of the stand-ins in stubs/: the HTTP listener on 127.0.0.1 that each stand-in server answers on.
// Each server's project compiles this file.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Stubs
{
    /// <summary>
    /// Takes the port given on 127.0.0.1, or a free one when it is 0; once started it hands each request
    /// to the server's handler on a pool thread.
    /// </summary>
    internal sealed class LoopbackListener : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        public readonly int Port;
        /// <summary>http://127.0.0.1:port/</summary>
        public readonly string Url;

        public LoopbackListener(int port = 0)
        {
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            Url = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Url);
        }

        public void Start(Action<HttpListenerContext> handle)
        {
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = listener.GetContext(); }
                    catch { return; }
                    ThreadPool.QueueUserWorkItem(_ => handle(ctx));
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>The whole request body as UTF-8 text.</summary>
        public static string ReadBody(HttpListenerRequest request)
        {
            using (StreamReader r = new StreamReader(request.InputStream, Encoding.UTF8)) return r.ReadToEnd();
        }

        /// <summary>Writes the whole answer and ends it.</summary>
        public static void Send(HttpListenerResponse response, int status, string contentType, byte[] body)
        {
            response.StatusCode = status;
            response.ContentType = contentType;
            Send(response, body);
        }

        /// <summary>Writes the whole answer, with the status and type already set, and ends it.</summary>
        public static void Send(HttpListenerResponse response, byte[] body)
        {
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }

        public void Dispose()
        {
            try { listener.Close(); } catch (ObjectDisposedException) { }
        }
    }
}
