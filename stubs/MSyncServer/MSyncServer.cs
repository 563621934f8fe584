// Stand-in for the mobile sync web service (the ANDRSYNC endpoints on the sync host that
// MSYNCTEST.txt points at). Listens on 127.0.0.1 on a free port and keeps its state in memory.
// Endpoints are looked up in Routes by method and path prefix, so more can be added beside these.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MSyncServer
{
    public class AppRight
    {
        public int RID { get; set; }
        public string RNAME { get; set; } = "";
        public int ISRIGHTS { get; set; }
    }

    /// <summary>A mobile app user registered with a company (node) for one app, "C" or "S".</summary>
    public class AppUser
    {
        public string App { get; set; } = "S";
        public string NodeId { get; set; } = "";
        public string FIELD03 { get; set; } = "";
        public string FIELD04 { get; set; } = "";
        public string FIELD05 { get; set; } = "";
        public string FIELD06 { get; set; } = "";
        public string FIELD09 { get; set; } = "";
        public string STATUS { get; set; } = "P";
        public int PendingDwn { get; set; }
        public List<AppRight> Rights { get; set; } = new List<AppRight>();
        /// <summary>Rights letters of an owner (report) app user, "O".</summary>
        public string RRIGHTS { get; set; } = "";
    }

    public class HttpReply
    {
        public int Status = 200;
        public string Json = "\"\"";
        /// <summary>A file sent as it is, in place of Json.</summary>
        public byte[] Bytes;
        public static HttpReply Ok(object o) { return new HttpReply { Json = JsonConvert.SerializeObject(o) }; }
        public static HttpReply Fail(int status, string msg) { return new HttpReply { Status = status, Json = JsonConvert.SerializeObject(msg) }; }
    }

    public partial class SyncServer : IDisposable
    {
        private Stubs.LoopbackListener listener;
        private readonly object lockObj = new object();

        public readonly List<AppUser> Users = new List<AppUser>();
        /// <summary>Uploads in progress, by temp file name.</summary>
        public readonly Dictionary<string, MemoryStream> TempFiles = new Dictionary<string, MemoryStream>();
        /// <summary>Price-list packets uploaded, by sync id.</summary>
        public readonly Dictionary<string, byte[]> PriceLists = new Dictionary<string, byte[]>();
        /// <summary>Every SetAppRights / SetConsumerAppRights body received.</summary>
        public readonly List<JObject> RightsCalls = new List<JObject>();

        /// <summary>(method, path prefix) → handler taking the rest of the path, query and body.</summary>
        public readonly List<Tuple<string, string, Func<string, NameValueQuery, string, HttpReply>>> Routes = new List<Tuple<string, string, Func<string, NameValueQuery, string, HttpReply>>>();

        public int Port { get { return listener.Port; } }
        public string Url { get { return listener.Url; } }

        public SyncServer()
        {
            Routes.Add(Route("GET", "ANDRSYNC/Login/VerifySyncURL", (p, q, b) => HttpReply.Ok("OK")));
            Routes.Add(Route("POST", "ANDRSYNC/Company/GetAppRights/", GetAppRights));
            Routes.Add(Route("POST", "ANDRSYNC/Company/SetAppRights", (p, q, b) => SetRights(b, false)));
            Routes.Add(Route("POST", "ANDRSYNC/Company/SetConsumerAppRights", (p, q, b) => SetRights(b, true)));
            Routes.Add(Route("GET", "ANDRSYNC/Upload/ChkFileInfo", ChkFileInfo));
            Routes.Add(Route("POST", "ANDRSYNC/Upload/Uploading", Uploading));
            Routes.Add(Route("POST", "ANDRSYNC/Upload/RenameIDPL_PLSTFile", RenamePriceList));
            AddCompanyRoutes();
            Routes.Add(Route("POST", "ANDRSYNC/Upload/DeleteFile", (p, q, b) => { lock (lockObj) TempFiles.Remove(q["objFileName"] ?? ""); return HttpReply.Ok("Deleted"); }));
        }

        private static Tuple<string, string, Func<string, NameValueQuery, string, HttpReply>> Route(string m, string prefix, Func<string, NameValueQuery, string, HttpReply> f)
        {
            return Tuple.Create(m, prefix, f);
        }

        public void AddUser(AppUser u)
        {
            lock (lockObj) Users.Add(u);
        }

        public SyncServer Start()
        {
            listener = new Stubs.LoopbackListener();
            listener.Start(Handle);
            return this;
        }

        private void Handle(HttpListenerContext ctx)
        {
            HttpReply reply;
            try
            {
                string path = ctx.Request.Url.AbsolutePath.TrimStart('/');
                string body = Stubs.LoopbackListener.ReadBody(ctx.Request);
                var route = Routes.FirstOrDefault(r => r.Item1 == ctx.Request.HttpMethod && path.StartsWith(r.Item2, StringComparison.OrdinalIgnoreCase));
                reply = route == null ? HttpReply.Fail(404, "Not found: " + path)
                    : route.Item3(path.Substring(route.Item2.Length), new NameValueQuery(ctx.Request.QueryString), body);
            }
            catch (Exception ex)
            {
                reply = HttpReply.Fail(500, ex.Message);
            }
            Stubs.LoopbackListener.Send(ctx.Response, reply.Status, "application/json", reply.Bytes ?? Encoding.UTF8.GetBytes(reply.Json));
        }

        /// <summary>One row per user and right: the user's fields, RID, RNAME and ISRIGHTS.</summary>
        private HttpReply GetAppRights(string rest, NameValueQuery q, string body)
        {
            string app = rest.Split('/')[0];
            JObject vc = JObject.Parse(body);
            string node = (string)vc["NodeId"];
            if (string.IsNullOrEmpty(node)) return HttpReply.Fail(400, "Company not registered.");
            var rows = new List<Dictionary<string, object>>();
            lock (lockObj)
            {
                foreach (AppUser u in Users.Where(x => x.App == app && x.NodeId == node))
                {
                    foreach (AppRight r in u.Rights)
                    {
                        rows.Add(new Dictionary<string, object> {
                            { "FIELD03", u.FIELD03 }, { "FIELD04", u.FIELD04 }, { "FIELD05", u.FIELD05 },
                            { "FIELD06", u.FIELD06 }, { "FIELD09", u.FIELD09 }, { "STATUS", u.STATUS },
                            { "PendingDwn", u.PendingDwn }, { "RID", r.RID }, { "RNAME", r.RNAME }, { "ISRIGHTS", r.ISRIGHTS } });
                    }
                }
            }
            return HttpReply.Ok(rows);
        }

        /// <summary>Status "D" removes the user; otherwise status, account and the rights listed in
        /// UserRights ("RID:isRights" pairs, comma separated) are stored.</summary>
        private HttpReply SetRights(string body, bool consumer)
        {
            JObject sr = JObject.Parse(body);
            lock (lockObj)
            {
                RightsCalls.Add(sr);
                string userNode = (string)sr["UserNodeId"];
                AppUser u = Users.FirstOrDefault(x => x.NodeId == (string)sr["NodeId"] && x.FIELD09 == userNode && (!consumer || x.App == "C"));
                if (u == null) return HttpReply.Fail(400, "User not found.");
                string status = (string)sr["Status"];
                if (status == "D")
                {
                    Users.Remove(u);
                    return HttpReply.Ok("Deleted");
                }
                u.STATUS = status;
                if (consumer) u.FIELD06 = (string)sr["AccountCode"] ?? "";
                foreach (string pair in ((string)sr["UserRights"] ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] p = pair.Split(':');
                    AppRight r = u.Rights.FirstOrDefault(x => x.RID.ToString() == p[0].Trim());
                    if (r != null && p.Length > 1) r.ISRIGHTS = p[1].Trim() == "1" ? 1 : 0;
                }
            }
            return HttpReply.Ok("Success");
        }

        private static string Sha1(byte[] b)
        {
            using (SHA1 s = SHA1.Create()) return BitConverter.ToString(s.ComputeHash(b)).Replace("-", string.Empty);
        }

        /// <summary>"bytes#hash" of what is held for the temp file, "0#" when nothing is.</summary>
        private HttpReply ChkFileInfo(string rest, NameValueQuery q, string body)
        {
            lock (lockObj)
            {
                MemoryStream ms;
                if (!TempFiles.TryGetValue(q["objFileName"] ?? "", out ms)) return HttpReply.Ok("0#");
                return HttpReply.Ok(ms.Length + "#" + Sha1(ms.ToArray()));
            }
        }

        private HttpReply Uploading(string rest, NameValueQuery q, string body)
        {
            JObject c = JObject.Parse(body);
            byte[] chunk = Convert.FromBase64String((string)c["Base64"] ?? "");
            if (Sha1(chunk) != (string)c["TMPSHA"]) return HttpReply.Ok("Chunk hash mismatch");
            lock (lockObj)
            {
                string name = (string)c["TMPFileName"];
                MemoryStream ms;
                if (!TempFiles.TryGetValue(name, out ms)) TempFiles[name] = ms = new MemoryStream();
                ms.Write(chunk, 0, chunk.Length);
            }
            return HttpReply.Ok("File Uploded");
        }

        private HttpReply RenamePriceList(string rest, NameValueQuery q, string body)
        {
            JObject p = JObject.Parse(body);
            lock (lockObj)
            {
                MemoryStream ms;
                if (!TempFiles.TryGetValue((string)p["TMPFileName"] ?? "", out ms)) return HttpReply.Fail(400, "File not found.");
                byte[] data = ms.ToArray();
                if (Sha1(data) != (string)p["SHA1"]) return HttpReply.Fail(400, "File hash mismatch.");
                TempFiles.Remove((string)p["TMPFileName"]);
                PriceLists[(string)p["SyncID"] ?? ""] = data;
            }
            return HttpReply.Ok("Success");
        }

        public void Dispose()
        {
            if (listener != null) listener.Dispose();
        }
    }

    public class NameValueQuery
    {
        private readonly System.Collections.Specialized.NameValueCollection nvc;
        public NameValueQuery(System.Collections.Specialized.NameValueCollection n) { nvc = n; }
        public string this[string key] { get { return nvc[key]; } }
    }
}
