// Stands in for the SignalR 2 hub "DALREVAN" (the demo-expiry monitor) that 007's SignalRHandler
// reaches through the URL look-up service: negotiate, connect over server-sent events, start, send,
// abort. It holds no demo registration: every RequestData is answered by the client method Error.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace SubServer
{
    public static class Hub
    {
        private static readonly ConcurrentDictionary<string, HttpListenerResponse> streams = new ConcurrentDictionary<string, HttpListenerResponse>();

        public static void Serve(HttpListenerContext ctx, string verb)
        {
            HttpListenerRequest req = ctx.Request;
            string token = req.QueryString["connectionToken"] ?? "";
            switch (verb)
            {
                case "negotiate":
                    string id = Guid.NewGuid().ToString();
                    Reply(ctx, "{\"Url\":\"/signalr\",\"ConnectionToken\":\"" + id + "\",\"ConnectionId\":\"" + id
                        + "\",\"KeepAliveTimeout\":null,\"DisconnectTimeout\":30.0,\"ConnectionTimeout\":110.0,\"TryWebSockets\":false,\"ProtocolVersion\":\""
                        + req.QueryString["clientProtocol"] + "\",\"TransportConnectTimeout\":5.0,\"LongPollDelay\":0.0}");
                    return;
                case "connect":
                case "reconnect":
                    HttpListenerResponse resp = ctx.Response;
                    resp.ContentType = "text/event-stream";
                    resp.SendChunked = true;
                    streams[token] = resp;
                    Push(token, "initialized");
                    Push(token, "{\"C\":\"s-0,1\",\"S\":1,\"M\":[]}");
                    return;
                case "start":
                    Reply(ctx, "{\"Response\":\"started\"}");
                    return;
                case "send":
                    string form;
                    using (StreamReader reader = new StreamReader(req.InputStream, Encoding.UTF8)) form = reader.ReadToEnd();
                    string call = HttpUtility.ParseQueryString(form)["data"] ?? "";
                    string invocation = Regex.Match(call, "\"I\"\\s*:\\s*\"?(\\d+)").Groups[1].Value;
                    Reply(ctx, "{\"I\":\"" + invocation + "\"}");
                    if (Regex.IsMatch(call, "\"M\"\\s*:\\s*\"RequestData\"", RegexOptions.IgnoreCase))
                    {
                        Push(token, "{\"C\":\"s-0,2\",\"M\":[{\"H\":\"DALREVAN\",\"M\":\"Error\",\"A\":[\"Demo registration not found.\"]}]}");
                    }
                    return;
                case "abort":
                    HttpListenerResponse open;
                    if (streams.TryRemove(token, out open)) { try { open.Close(); } catch { } }
                    Reply(ctx, "");
                    return;
                default:
                    ctx.Response.StatusCode = 404;
                    ctx.Response.Close();
                    return;
            }
        }

        private static void Push(string token, string data)
        {
            HttpListenerResponse resp;
            if (!streams.TryGetValue(token, out resp)) return;
            byte[] b = Encoding.UTF8.GetBytes("data: " + data + "\n\n");
            resp.OutputStream.Write(b, 0, b.Length);
            resp.OutputStream.Flush();
        }

        private static void Reply(HttpListenerContext ctx, string json)
        {
            Stubs.LoopbackListener.Send(ctx.Response, 200, "application/json", Encoding.UTF8.GetBytes(json));
        }
    }
}
