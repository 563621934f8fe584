// Stand-in for the desktop sync web service (the DESKSYNC endpoints on the sync host that
// DSYNCTEST.txt points at) and for its URL look-up (api/url/rk002/<code>, which answers with
// this server's own address). Listens on 127.0.0.1 on a free port and keeps nodes, companies,
// years and packets in memory; each node is handed the packets the other nodes of its company
// uploaded for the year, in the order they came.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DSyncServer
{
    public class Node
    {
        public int NodeID;
        public string CustID = "", UName = "", Pass = "", IPAddress = "";
        public bool Verified;
    }

    /// <summary>One node's registration of a company; nodes of one company share the SyncID.</summary>
    public class Member
    {
        public int CompanyID, SyncID, NodeID;
        public string Status = "A";
    }

    public class SyncCompany
    {
        public int SyncID;
        public string Guid = "", Name = "", SDID = "";
        public int MainNode;
        public Dictionary<int, string[]> Years = new Dictionary<int, string[]>();
    }

    public class Packet
    {
        public int ID, SyncID, FromNode, Year;
        public byte[] Data;
        public string SHA1 = "";
        public NameValueCollection Info;
        public HashSet<int> Delivered = new HashSet<int>();
    }

    public class Reply
    {
        public int Status = 200;
        public byte[] Body = new byte[0];
        public string ContentType = "application/json";
        public Dictionary<string, string> Headers = new Dictionary<string, string>();
        public static Reply Json(object o, int status = 200) { return new Reply { Status = status, Body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(o)) }; }
        public static Reply Fail(int status, string msg) { return Json(msg, status); }
    }

    public class SyncServer : IDisposable
    {
        private Stubs.LoopbackListener listener;
        private readonly object lockObj = new object();
        private int nextNode = 100, nextSync = 10, nextCompany = 500, nextPacket = 1;

        public readonly List<Node> Nodes = new List<Node>();
        public readonly List<SyncCompany> Companies = new List<SyncCompany>();
        public readonly List<Member> Members = new List<Member>();
        public readonly List<Packet> Packets = new List<Packet>();
        public readonly Dictionary<string, MemoryStream> TempFiles = new Dictionary<string, MemoryStream>();
        public readonly HashSet<int> StoppedUploads = new HashSet<int>();
        /// <summary>Full data state by "node/sync/year": "R" requested, "Y" running.</summary>
        public readonly Dictionary<string, string> FullRequests = new Dictionary<string, string>();
        public readonly List<JObject> Errors = new List<JObject>();

        /// <summary>(method, path) → handler taking the form/query fields and the raw body.</summary>
        private readonly Dictionary<string, Func<NameValueCollection, string, Reply>> routes = new Dictionary<string, Func<NameValueCollection, string, Reply>>(StringComparer.OrdinalIgnoreCase);

        public int Port { get { return listener.Port; } }
        public string Url { get { return listener.Url; } }

        public SyncServer()
        {
            routes["GET DESKSYNC/URL/URLVerify"] = (f, b) => Reply.Json("OK");
            routes["POST DESKSYNC/Node/Register"] = NodeRegister;
            routes["POST DESKSYNC/Node/Verify"] = (f, b) => WithNode(f, n => { n.Verified = true; return Reply.Json("Verified"); });
            routes["POST DESKSYNC/Node/LogIn"] = (f, b) => WithNode(f, n => n.Pass == f["Pass"] ? Reply.Json("OK") : Reply.Fail(401, "Invalid password."));
            routes["POST DESKSYNC/Node/Unregister"] = (f, b) => WithNode(f, n => { Nodes.Remove(n); Members.RemoveAll(m => m.NodeID == n.NodeID); return Reply.Json("Unregistered"); });
            routes["POST DESKSYNC/Node/UpdateCustomerId"] = (f, b) => WithNode(f, n => { n.CustID = f["customerId"] ?? ""; return Reply.Json("Updated"); }, "nodeId");
            routes["POST DESKSYNC/Company/RegisterN"] = (f, b) => CompanyRegister(f, true);
            routes["POST DESKSYNC/Company/RegisterE"] = (f, b) => CompanyRegister(f, false);
            routes["POST DESKSYNC/Company/LogIn"] = (f, b) => WithMember(f, m => Reply.Json(Company(m.SyncID).MainNode == m.NodeID ? "#" : "B"));
            routes["POST DESKSYNC/Company/SyncValidV3"] = SyncValid;
            routes["POST DESKSYNC/Company/Verify"] = (f, b) => WithMember(f, m => m.Status == "A" ? Reply.Json("Verified") : Reply.Fail(403, "Node is not allowed."));
            routes["POST DESKSYNC/Company/UpdateCompanyName"] = CompanyRename;
            routes["GET DESKSYNC/Company/Nodes"] = (f, b) => Reply.Json(NodeRows(Members.Where(m => m.SyncID.ToString() == f["SyncID"])));
            routes["GET DESKSYNC/Company/Branches"] = (f, b) => Reply.Json(NodeRows(Members.Where(m => Company(m.SyncID).SDID == f["SyncDID"])));
            routes["GET DESKSYNC/Company/SyncYear"] = (f, b) => Reply.Json(Companies.Where(c => c.SyncID.ToString() == f["SyncID"]).SelectMany(c => c.Years)
                .Select(y => new Dictionary<string, object> { { "YRNO", y.Key }, { "SDATE", y.Value[0] }, { "EDATE", y.Value[1] } }));
            routes["POST DESKSYNC/Company/SetNodesRights"] = SetRights;
            routes["POST DESKSYNC/Company/AddSyncYear"] = (f, b) => WithMember(f, m => { Company(m.SyncID).Years[Int(f["YRNO"])] = new[] { f["SDATE"] ?? "", f["EDATE"] ?? "" }; return Reply.Json("Added"); });
            routes["POST DESKSYNC/Company/Unregister"] = (f, b) => WithMember(f, m => { Members.Remove(m); return Reply.Json("Unregistered"); });
            routes["GET DESKSYNC/Sync/FileInfo"] = FileInfo;
            routes["GET DESKSYNC/Sync/StopUpload"] = (f, b) => { StoppedUploads.Add(Int(f["SyncID"])); return Reply.Json("Stopped"); };
            routes["GET DESKSYNC/Sync/StartUpload"] = (f, b) => { StoppedUploads.Remove(Int(f["SyncID"])); return Reply.Json("Started"); };
            routes["DELETE DESKSYNC/Sync/FileDelete"] = (f, b) => { TempFiles.Remove(f["FileName"] ?? ""); return Reply.Json("Deleted"); };
            routes["POST DESKSYNC/Sync/FileUpload"] = FileUpload;
            routes["POST DESKSYNC/Sync/FileRename"] = FileRename;
            routes["POST DESKSYNC/Sync/FileDownload"] = FileDownload;
            routes["POST DESKSYNC/Sync/DownloadVerify"] = DownloadVerify;
            routes["POST DESKSYNC/Sync/PendingDownloadCount"] = (f, b) => WithMember(f, m => Reply.Json(Pending(m, Int(f["YearNo"])).Count().ToString()));
            routes["POST DESKSYNC/Sync/PendingDownloadCountAllNode"] = (f, b) => WithMember(f, m => Reply.Json(Members.Where(x => x.SyncID == m.SyncID)
                .Sum(x => Pending(x, Int(f["YearNo"])).Count()).ToString()));
            routes["POST DESKSYNC/Sync/GetFullPacket"] = (f, b) => WithMember(f, m => Reply.Json(Packets.Count(p => p.SyncID == m.SyncID && p.Year == Int(f["YearNo"]) && p.FromNode != m.NodeID).ToString()));
            routes["POST DESKSYNC/Sync/FullDataImport"] = FullDataImport;
            routes["POST DESKSYNC/Sync/IsFullDataImportRunning"] = (f, b) => WithMember(f, m =>
            {
                string state;
                return Reply.Json(FullRequests.TryGetValue(m.NodeID + "/" + m.SyncID + "/" + f["YRNO"], out state) ? state : "N");
            });
            routes["POST DESKSYNC/Error/LogError"] = (f, b) => { Errors.Add(JObject.Parse(b)); return Reply.Json("Logged"); };
        }

        public SyncServer Start()
        {
            listener = new Stubs.LoopbackListener();
            listener.Start(Handle);
            return this;
        }

        private void Handle(HttpListenerContext ctx)
        {
            Reply reply;
            try
            {
                string path = ctx.Request.Url.AbsolutePath.Trim('/');
                string body = Stubs.LoopbackListener.ReadBody(ctx.Request);
                NameValueCollection fields = new NameValueCollection(ctx.Request.QueryString);
                if (body.TrimStart().StartsWith("{"))
                {
                    foreach (JProperty p in JObject.Parse(body).Properties()) fields[p.Name] = p.Value is JValue ? (string)p.Value : p.Value.ToString();
                }
                else
                {
                    foreach (string pair in body.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        string[] kv = pair.Split(new[] { '=' }, 2);
                        fields[Uri.UnescapeDataString(kv[0].Replace('+', ' '))] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1].Replace('+', ' ')) : "";
                    }
                }
                Func<NameValueCollection, string, Reply> route;
                if (path.StartsWith("api/url/rk002/", StringComparison.OrdinalIgnoreCase) && ctx.Request.HttpMethod == "GET")
                    reply = new Reply { Body = Encoding.UTF8.GetBytes(Url), ContentType = "text/plain" };
                else if (routes.TryGetValue(ctx.Request.HttpMethod + " " + path, out route))
                    lock (lockObj) reply = route(fields, body);
                else
                    reply = Reply.Fail(404, "Not found: " + path);
            }
            catch (Exception ex)
            {
                reply = Reply.Fail(500, ex.Message);
            }
            foreach (var h in reply.Headers) ctx.Response.AddHeader(h.Key, h.Value);
            Stubs.LoopbackListener.Send(ctx.Response, reply.Status, reply.ContentType, reply.Body);
        }

        private static int Int(string s)
        {
            int i;
            return int.TryParse(s, out i) ? i : 0;
        }

        private static string Sha1(byte[] b)
        {
            using (SHA1 s = SHA1.Create()) return BitConverter.ToString(s.ComputeHash(b)).Replace("-", string.Empty);
        }

        private SyncCompany Company(int syncID)
        {
            return Companies.FirstOrDefault(c => c.SyncID == syncID) ?? new SyncCompany();
        }

        private Reply WithNode(NameValueCollection f, Func<Node, Reply> act, string key = "NodeID")
        {
            Node n = Nodes.FirstOrDefault(x => x.NodeID.ToString() == f[key]);
            return n == null ? Reply.Fail(404, "Node not registered.") : act(n);
        }

        /// <summary>The node's registration of the company, by node and company id (any case).</summary>
        private Reply WithMember(NameValueCollection f, Func<Member, Reply> act)
        {
            string node = f["NodeID"] ?? f["NodeId"], company = f["CompanyID"] ?? f["CompanyId"];
            Member m = Members.FirstOrDefault(x => x.NodeID.ToString() == node && x.CompanyID.ToString() == company);
            return m == null ? Reply.Fail(404, "Company not registered for this node.") : act(m);
        }

        private Reply NodeRegister(NameValueCollection f, string body)
        {
            if (string.IsNullOrWhiteSpace(f["CustID"]) || string.IsNullOrEmpty(f["PASS"])) return Reply.Fail(400, "Customer ID and password are needed.");
            Node n = new Node { NodeID = nextNode++, CustID = f["CustID"], UName = f["UNAME"] ?? "", Pass = f["PASS"], IPAddress = f["IPAddress"] ?? "" };
            Nodes.Add(n);
            return Reply.Json(n.NodeID.ToString());
        }

        /// <summary>"N" registers a new company with the node as main node; "E" joins the company
        /// that another node registered under the same GUID.</summary>
        private Reply CompanyRegister(NameValueCollection f, bool isNew)
        {
            int nodeID = Int(f["NodeID"]);
            if (!Nodes.Any(n => n.NodeID == nodeID)) return Reply.Fail(404, "Node not registered.");
            SyncCompany c = Companies.FirstOrDefault(x => x.Guid == f["CGUID"]);
            if (isNew)
            {
                if (c != null) return Reply.Fail(409, "Company already registered.");
                c = new SyncCompany { SyncID = nextSync++, Guid = f["CGUID"] ?? "", Name = f["CNAME"] ?? "", MainNode = nodeID };
                c.SDID = "DS" + c.SyncID.ToString("000000");
                Companies.Add(c);
            }
            else
            {
                if (c == null) return Reply.Fail(404, "Company not registered.");
                if (c.MainNode == nodeID) return Reply.Fail(409, "Company already registered as main branch.");
            }
            c.Years[Int(f["YRNO"])] = new[] { f["FSDATE"] ?? "", f["FEDATE"] ?? "" };
            Member m = Members.FirstOrDefault(x => x.NodeID == nodeID && x.SyncID == c.SyncID);
            if (m == null)
            {
                m = new Member { CompanyID = nextCompany++, SyncID = c.SyncID, NodeID = nodeID };
                Members.Add(m);
            }
            return Reply.Json(new[] { new Dictionary<string, object> { { "Field01", c.SyncID }, { "Field03", c.SDID }, { "cmpid", m.CompanyID } } });
        }

        private Reply SyncValid(NameValueCollection f, string body)
        {
            JObject sv = JObject.Parse(body);
            Member m = Members.FirstOrDefault(x => x.NodeID == (int?)sv["NodeID"] && x.SyncID == (int?)sv["SyncID"] && x.CompanyID == (int?)sv["CompanyID"]);
            if (m == null) return Reply.Fail(404, "Company not registered for this node.");
            if (m.Status != "A") return Reply.Fail(403, "Node is not allowed.");
            int year = sv["CurrentYear"] != null && sv["CurrentYear"].Type == JTokenType.Object ? (int)sv["CurrentYear"]["YRNO"] : 0;
            if (!Company(m.SyncID).Years.ContainsKey(year)) return Reply.Fail(403, "Year " + year + " is not registered for sync.");
            return Reply.Json("Valid");
        }

        private Reply CompanyRename(NameValueCollection f, string body)
        {
            Member m = Members.FirstOrDefault(x => x.CompanyID.ToString() == f["cmpID"]);
            if (m == null) return Reply.Fail(404, "Company not registered.");
            Company(m.SyncID).Name = f["cmpName"] ?? "";
            return Reply.Json("Updated");
        }

        private List<Dictionary<string, object>> NodeRows(IEnumerable<Member> members)
        {
            return members.Select(m => new Dictionary<string, object> {
                { "NodeID", m.NodeID }, { "NodeName", Nodes.Where(n => n.NodeID == m.NodeID).Select(n => n.UName).FirstOrDefault() ?? "" },
                { "CompanyID", m.CompanyID }, { "Status", m.Status }, { "MainNode", Company(m.SyncID).MainNode == m.NodeID ? "Y" : "N" } }).ToList();
        }

        /// <summary>Only the company's main node sets the rights of the other nodes.</summary>
        private Reply SetRights(NameValueCollection f, string body)
        {
            return WithMember(f, m =>
            {
                if (Company(m.SyncID).MainNode != m.NodeID) return Reply.Fail(403, "Only the main node sets node rights.");
                Member u = Members.FirstOrDefault(x => x.SyncID == m.SyncID && x.NodeID == Int(f["UNodeID"]) && x.CompanyID == Int(f["UCompanyID"]));
                if (u == null) return Reply.Fail(404, "Node not found.");
                u.Status = f["Status"] == "D" ? "D" : "A";
                return Reply.Json("Saved");
            });
        }

        private Reply FileInfo(NameValueCollection f, string body)
        {
            MemoryStream ms;
            bool stop = StoppedUploads.Contains(Int(f["SyncID"]));
            if (!TempFiles.TryGetValue(f["FileName"] ?? "", out ms))
                return Reply.Json(new { FileSize = 0, Hash = "", StopUpload = stop }, 404);
            return Reply.Json(new { FileSize = ms.Length, Hash = Sha1(ms.ToArray()), StopUpload = stop });
        }

        private Reply FileUpload(NameValueCollection f, string body)
        {
            byte[] chunk = Convert.FromBase64String(f["Base64"] ?? "");
            if (Sha1(chunk) != (f["SHA1"] ?? "").ToUpper()) return Reply.Fail(400, "Chunk hash mismatch.");
            MemoryStream ms;
            if (!TempFiles.TryGetValue(f["FileName"] ?? "", out ms)) TempFiles[f["FileName"] ?? ""] = ms = new MemoryStream();
            ms.Write(chunk, 0, chunk.Length);
            return Reply.Json("Uploaded");
        }

        /// <summary>The uploaded file becomes a packet of the company's year, to be handed to the
        /// company's other nodes.</summary>
        private Reply FileRename(NameValueCollection f, string body)
        {
            return WithMember(f, m =>
            {
                if (m.Status != "A") return Reply.Fail(403, "Node is not allowed.");
                MemoryStream ms;
                if (!TempFiles.TryGetValue(f["FNAME"] ?? "", out ms)) return Reply.Fail(404, "File not found.");
                byte[] data = ms.ToArray();
                string sha = Sha1(data);
                if (sha != (f["SHA1"] ?? "").ToUpper()) return Reply.Fail(400, "File hash mismatch.");
                TempFiles.Remove(f["FNAME"]);
                Packets.Add(new Packet { ID = nextPacket++, SyncID = m.SyncID, FromNode = m.NodeID, Year = Int(f["YRNO"]), Data = data, SHA1 = sha, Info = new NameValueCollection(f) });
                return Reply.Json("Saved");
            });
        }

        private IEnumerable<Packet> Pending(Member m, int year)
        {
            // a packet meant for one node (TNode) goes to that node only
            return Packets.Where(p => p.SyncID == m.SyncID && p.Year == year && !p.Delivered.Contains(m.NodeID)
                && ((p.Info["TNode"] ?? "") == "" ? p.FromNode != m.NodeID : p.Info["TNode"] == m.NodeID.ToString())).OrderBy(p => p.ID);
        }

        private Reply FileDownload(NameValueCollection f, string body)
        {
            return WithMember(f, m =>
            {
                if (m.Status != "A") return Reply.Fail(403, "Node is not allowed.");
                List<Packet> pending = Pending(m, Int(f["YearNo"])).ToList();
                if (pending.Count == 0) return Reply.Fail(404, "No packet.");
                Packet p = pending[0];
                Reply r = new Reply { Body = p.Data, ContentType = "application/octet-stream" };
                r.Headers["SHA1"] = p.SHA1;
                r.Headers["ANAME"] = p.Info["ANAME"] ?? "";
                r.Headers["ATYPE"] = p.Info["ATYP"] ?? "";
                r.Headers["MCODE"] = p.Info["CODE"] ?? "";
                r.Headers["STYPE"] = p.Info["STYPE"] ?? "";
                r.Headers["PKTTYP"] = p.Info["PKTTYPE"] ?? "";
                r.Headers["MID"] = p.Info["MUID"] ?? "";
                r.Headers["PLOG"] = p.Info["PLOG"] ?? "";
                r.Headers["PCOUNT"] = (pending.Count - 1).ToString();
                return r;
            });
        }

        private Reply DownloadVerify(NameValueCollection f, string body)
        {
            return WithMember(f, m =>
            {
                Packet p = Packets.FirstOrDefault(x => x.SyncID == m.SyncID && x.SHA1 == (f["SHA1"] ?? "").ToUpper() && !x.Delivered.Contains(m.NodeID));
                if (p == null) return Reply.Fail(404, "Packet not found.");
                p.Delivered.Add(m.NodeID);
                return Reply.Json("Verified");
            });
        }

        /// <summary>"R" opens a request for the other nodes' full data, "Y" starts a full import
        /// (every packet of the other nodes for the year is handed to the node again), "N" ends it.</summary>
        private Reply FullDataImport(NameValueCollection f, string body)
        {
            return WithMember(f, m =>
            {
                string key = m.NodeID + "/" + m.SyncID + "/" + f["YRNO"];
                string request = f["FullRequest"] ?? "";
                if (request == "Y")
                {
                    foreach (Packet p in Packets.Where(x => x.SyncID == m.SyncID && x.Year == Int(f["YRNO"]) && x.FromNode != m.NodeID)) p.Delivered.Remove(m.NodeID);
                    FullRequests[key] = "Y";
                }
                else if (request == "R") FullRequests[key] = "R";
                else if (request == "N") FullRequests.Remove(key);
                else return Reply.Fail(400, "Unknown request.");
                return Reply.Json(request);
            });
        }

        public void Dispose()
        {
            if (listener != null) listener.Dispose();
        }
    }
}
