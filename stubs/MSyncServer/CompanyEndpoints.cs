// Stand-in for the mobile sync web service, part 2: the URL look-up service's sync address and
// the endpoints the desktop sync (010) calls: company register/verify/update/years/app
// permission, owner and active nodes, rights, login, packet download from the apps and its
// verification, packet upload (rename of the chunked upload, SQLite check, catalog) and the
// apps' report requests. All state is kept in memory and answered from it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MSyncServer
{
    /// <summary>A company registered for sync.</summary>
    public class SyncCompany
    {
        public string SyncId = "";
        public string DisplayId = "";
        public string NodeId = "";
        public string CompanyGuid = "";
        public string CompanyName = "";
        public string CompanyLangId = "";
        public string Description = "";
        public string AppType = "O";
        /// <summary>The last Register or UpdateDetail body.</summary>
        public JObject Detail = new JObject();
        /// <summary>Year number → (start, end) as registered.</summary>
        public SortedDictionary<int, Tuple<string, string>> Years = new SortedDictionary<int, Tuple<string, string>>();
    }

    /// <summary>A packet: one the apps left for the desktop, or one the desktop uploaded.</summary>
    public class SyncPacket
    {
        public string SyncId = "";
        public string YearNo = "";
        public string FromNode = "";
        public string FileName = "";
        public string PacketType = "";
        public string TBL = "";
        public string Tnode = "";
        public string AppName = "";
        public byte[] Data = new byte[0];
        public bool Delivered;
    }

    public partial class SyncServer
    {
        public readonly List<SyncCompany> Companies = new List<SyncCompany>();
        /// <summary>Packets from the apps waiting for the desktop (SemiDownload).</summary>
        public readonly List<SyncPacket> ToDesktop = new List<SyncPacket>();
        /// <summary>Packets the desktop uploaded (RenameFile) and catalogs (RenameCatalogFile).</summary>
        public readonly List<SyncPacket> Uploaded = new List<SyncPacket>();
        /// <summary>Report requests from the apps (rows of AM05F.. fields), with "Fetched" and the uploaded file.</summary>
        public readonly List<JObject> ReportRequests = new List<JObject>();
        public readonly Dictionary<string, byte[]> ReportFiles = new Dictionary<string, byte[]>();
        private readonly Dictionary<string, MemoryStream> reportChunks = new Dictionary<string, MemoryStream>();
        private int idCounter;

        private void AddCompanyRoutes()
        {
            Routes.Add(Route("GET", "api/URL/RK002/U0009", (p, q, b) => new HttpReply { Json = Url }));
            Routes.Add(Route("POST", "ANDRSYNC/Company/Register", RegisterCompany));
            Routes.Add(Route("POST", "ANDRSYNC/Company/Verify", (p, q, b) => FindCompany(JObject.Parse(b)) == null ? HttpReply.Fail(400, "Company not registered.") : HttpReply.Ok("Verified")));
            Routes.Add(Route("POST", "ANDRSYNC/Company/DeleteYear", DeleteYears));
            Routes.Add(Route("POST", "ANDRSYNC/Company/YearRegister", RegisterYear));
            Routes.Add(Route("POST", "ANDRSYNC/Company/UpdateDetail", UpdateDetail));
            Routes.Add(Route("POST", "ANDRSYNC/Company/TempUpdate", UpdateDetail));
            Routes.Add(Route("POST", "ANDRSYNC/Company/SetAppPermission", SetAppPermission));
            Routes.Add(Route("POST", "ANDRSYNC/Company/GetOwnerNodes/", GetOwnerNodes));
            Routes.Add(Route("POST", "ANDRSYNC/Company/GetActiveNodes", GetActiveNodes));
            Routes.Add(Route("POST", "ANDRSYNC/Company/SetRights", SetOwnerRights));
            Routes.Add(Route("POST", "ANDRSYNC/Login/UserLoginV2", (p, q, b) => FindCompany(JObject.Parse(b)) == null ? HttpReply.Fail(401, "Login failed.") : HttpReply.Ok("Success")));
            Routes.Add(Route("POST", "ANDRSYNC/Download/SemiDownload", SemiDownload));
            Routes.Add(Route("POST", "ANDRSYNC/Download/VerifySemiDownload", VerifySemiDownload));
            Routes.Add(Route("POST", "ANDRSYNC/Upload/RenameFile", (p, q, b) => RenameUpload(b, false)));
            Routes.Add(Route("POST", "ANDRSYNC/Upload/RenameCatalogFile", (p, q, b) => RenameUpload(b, true)));
            Routes.Add(Route("POST", "ANDRSYNC/Upload/SQLiteFileCheck", SQLiteFileCheck));
            Routes.Add(Route("POST", "ANDRSYNC/RequestData/FetchRequestStatus", FetchRequestStatus));
            Routes.Add(Route("POST", "ANDRSYNC/RequestData/FetchRequest", FetchRequest));
            Routes.Add(Route("POST", "ANDRSYNC/RequestData/VerifyFetchRequest", VerifyFetchRequest));
            Routes.Add(Route("POST", "ANDRSYNC/RequestData/Uploading", ReportChunk));
            Routes.Add(Route("POST", "ANDRSYNC/RequestData/VerifyUploadingFile", VerifyReportFile));
        }

        private static string Str(JObject o, string name)
        {
            JToken t = o.GetValue(name, StringComparison.OrdinalIgnoreCase);
            return t == null || t.Type == JTokenType.Null ? "" : (string)t;
        }

        /// <summary>The company of the body's sync id (SyncId/SyncID), with the same node id when one is given.</summary>
        private SyncCompany FindCompany(JObject o)
        {
            string sync = Str(o, "SyncId");
            string node = Str(o, "NodeId");
            lock (lockObj) return Companies.FirstOrDefault(c => sync != "" && c.SyncId == sync && (node == "" || c.NodeId == node));
        }

        public SyncCompany AddCompany(string nodeId, string name)
        {
            lock (lockObj)
            {
                idCounter++;
                SyncCompany c = new SyncCompany
                {
                    NodeId = nodeId,
                    CompanyName = name,
                    SyncId = Guid.NewGuid().ToString("N").ToUpper(),
                    DisplayId = "MS" + (10000000 + idCounter * 7919 % 90000000).ToString("00000000")
                };
                Companies.Add(c);
                return c;
            }
        }

        /// <summary>A new company gets a sync id (32 characters) and a display id (10); field01 is the display id, field03 the sync id.</summary>
        private HttpReply RegisterCompany(string rest, NameValueQuery q, string body)
        {
            JObject o = JObject.Parse(body);
            if (Str(o, "NodeId") == "" || Str(o, "CompanyGuid") == "") return HttpReply.Fail(400, "Node and company required.");
            SyncCompany c = AddCompany(Str(o, "NodeId"), Str(o, "CompanyName"));
            lock (lockObj)
            {
                c.CompanyGuid = Str(o, "CompanyGuid");
                c.CompanyLangId = Str(o, "CompanyLangId");
                c.Description = Str(o, "Description");
                c.Detail = o;
            }
            return HttpReply.Ok(new[] { new Dictionary<string, object> { { "field01", c.DisplayId }, { "field02", c.CompanyGuid }, { "field03", c.SyncId } } });
        }

        private HttpReply DeleteYears(string rest, NameValueQuery q, string body)
        {
            lock (lockObj)
            {
                SyncCompany c = Companies.FirstOrDefault(x => x.SyncId == (q["objSyncid"] ?? ""));
                if (c == null) return HttpReply.Fail(400, "Company not registered.");
                c.Years.Clear();
            }
            return HttpReply.Ok("Deleted");
        }

        private HttpReply RegisterYear(string rest, NameValueQuery q, string body)
        {
            JObject o = JObject.Parse(body);
            SyncCompany c = FindCompany(o);
            if (c == null) return HttpReply.Fail(400, "Company not registered.");
            lock (lockObj) c.Years[(int)o["Year"]] = Tuple.Create(Str(o, "StartDate"), Str(o, "EndDate"));
            return HttpReply.Ok("Success");
        }

        /// <summary>Found by display id and node: name, language, description and the details are replaced.</summary>
        private HttpReply UpdateDetail(string rest, NameValueQuery q, string body)
        {
            JObject o = JObject.Parse(body);
            lock (lockObj)
            {
                SyncCompany c = Companies.FirstOrDefault(x => x.DisplayId == Str(o, "SyncDisplayId") && x.NodeId == Str(o, "NodeId"));
                if (c == null) return HttpReply.Fail(400, "Company not registered.");
                c.CompanyName = Str(o, "CompanyName");
                c.CompanyLangId = Str(o, "CompanyLangId");
                c.Description = Str(o, "Description");
                c.Detail = o;
            }
            return HttpReply.Ok("Success");
        }

        private HttpReply SetAppPermission(string rest, NameValueQuery q, string body)
        {
            JObject o = JObject.Parse(body);
            SyncCompany c = FindCompany(o);
            if (c == null) return HttpReply.Fail(400, "Company not registered.");
            lock (lockObj) c.AppType = Str(o, "AppType");
            return HttpReply.Ok("Success");
        }

        private static Dictionary<string, object> UserRow(AppUser u)
        {
            return new Dictionary<string, object> {
                { "FIELD03", u.FIELD03 }, { "FIELD04", u.FIELD04 }, { "FIELD05", u.FIELD05 }, { "FIELD06", u.FIELD06 },
                { "FIELD09", u.FIELD09 }, { "STATUS", u.STATUS }, { "PendingDwn", u.PendingDwn }, { "RRIGHTS", u.RRIGHTS }, { "APP", u.App } };
        }

        /// <summary>The owner (report) app users of the company's node.</summary>
        private HttpReply GetOwnerNodes(string rest, NameValueQuery q, string body)
        {
            SyncCompany c = FindCompany(JObject.Parse(body));
            if (c == null) return HttpReply.Fail(400, "Company not registered.");
            lock (lockObj) return HttpReply.Ok(Users.Where(u => u.App == "O" && u.NodeId == c.NodeId).Select(UserRow).ToList());
        }

        /// <summary>Every app user of the company's node, with its status ("A" active).</summary>
        private HttpReply GetActiveNodes(string rest, NameValueQuery q, string body)
        {
            SyncCompany c = FindCompany(JObject.Parse(body));
            if (c == null) return HttpReply.Fail(400, "Company not registered.");
            lock (lockObj) return HttpReply.Ok(Users.Where(u => u.NodeId == c.NodeId).Select(UserRow).ToList());
        }

        /// <summary>Status "D" removes the owner user; otherwise its status and rights letters are stored.</summary>
        private HttpReply SetOwnerRights(string rest, NameValueQuery q, string body)
        {
            JObject o = JObject.Parse(body);
            SyncCompany c = FindCompany(o);
            if (c == null) return HttpReply.Fail(400, "Company not registered.");
            lock (lockObj)
            {
                RightsCalls.Add(o);
                AppUser u = Users.FirstOrDefault(x => x.App == "O" && x.NodeId == c.NodeId && x.FIELD09 == Str(o, "UserNodeId"));
                if (u == null) return HttpReply.Fail(400, "User not found.");
                if (Str(o, "Status") == "D") { Users.Remove(u); return HttpReply.Ok("Deleted"); }
                u.STATUS = Str(o, "Status");
                u.RRIGHTS = Str(o, "UserRights");
            }
            return HttpReply.Ok("Success");
        }

        public void AddPacketForDesktop(SyncPacket p)
        {
            lock (lockObj) ToDesktop.Add(p);
        }

        /// <summary>The oldest packet the apps left for this company and year; 204 when there is none.</summary>
        private HttpReply SemiDownload(string rest, NameValueQuery q, string body)
        {
            JObject o = JObject.Parse(body);
            SyncCompany c = FindCompany(o);
            if (c == null) return HttpReply.Fail(400, "Company not registered.");
            lock (lockObj)
            {
                SyncPacket p = ToDesktop.FirstOrDefault(x => !x.Delivered && x.SyncId == c.SyncId && x.YearNo == Str(o, "YearNo"));
                if (p == null) return new HttpReply { Status = 204, Json = "" };
                return new HttpReply { Bytes = p.Data };
            }
        }

        /// <summary>The packet whose hash (or, for SQLite packets, size) matches is marked delivered; FIELD01 is the sending node.</summary>
        private HttpReply VerifySemiDownload(string rest, NameValueQuery q, string body)
        {
            JObject o = JObject.Parse(body);
            SyncCompany c = FindCompany(o);
            if (c == null) return HttpReply.Fail(400, "Company not registered.");
            string sha = Str(o, "SHA1");
            lock (lockObj)
            {
                SyncPacket p = ToDesktop.FirstOrDefault(x => !x.Delivered && x.SyncId == c.SyncId && (Sha1(x.Data) == sha || x.Data.Length.ToString() == sha));
                if (p == null) return HttpReply.Fail(400, "File not verified.");
                p.Delivered = true;
                return HttpReply.Ok(new[] { new Dictionary<string, object> { { "FIELD01", p.FromNode } } });
            }
        }

        /// <summary>The chunks held under TMPFileName become the uploaded file when their hash is SHA1.</summary>
        private HttpReply RenameUpload(string body, bool catalog)
        {
            JObject o = JObject.Parse(body);
            lock (lockObj)
            {
                MemoryStream ms;
                string tmp = Str(o, "TMPFileName");
                if (!TempFiles.TryGetValue(tmp, out ms)) return HttpReply.Fail(400, "File not found.");
                byte[] data = ms.ToArray();
                if (Sha1(data) != Str(o, "SHA1")) return HttpReply.Fail(400, "File hash mismatch.");
                TempFiles.Remove(tmp);
                Uploaded.Add(new SyncPacket
                {
                    SyncId = Str(o, "SyncID"), YearNo = Str(o, "YearNo"), FileName = Str(o, "FileName"), TBL = Str(o, "TBL"),
                    PacketType = catalog ? "CATALOG" : Str(o, "PacketType"), Tnode = Str(o, "Tnode"), AppName = Str(o, "AppName"), Data = data
                });
            }
            return HttpReply.Ok("Success");
        }

        /// <summary>True when a full packet of the app is held for the sync id and year.</summary>
        private HttpReply SQLiteFileCheck(string rest, NameValueQuery q, string body)
        {
            JObject o = JObject.Parse(body);
            lock (lockObj)
            {
                bool found = Uploaded.Any(p => p.SyncId == Str(o, "SyncID") && p.YearNo == Str(o, "YearNo") && p.AppName == Str(o, "AppName") && p.PacketType == "F");
                return new HttpReply { Json = found ? "true" : "false" };
            }
        }

        public void AddReportRequest(JObject request)
        {
            lock (lockObj) ReportRequests.Add(request);
        }

        /// <summary>The report requests of the sync id and year not fetched yet.</summary>
        private HttpReply FetchRequest(string rest, NameValueQuery q, string body)
        {
            JObject o = JObject.Parse(body);
            lock (lockObj)
            {
                var rows = ReportRequests.Where(r => Str(r, "SyncID") == Str(o, "SyncID") && Str(r, "YearNo") == Str(o, "YearNo") && (bool?)r["Fetched"] != true)
                    .Select(r => { JObject x = (JObject)r.DeepClone(); x.Remove("SyncID"); x.Remove("YearNo"); x.Remove("Fetched"); x.Remove("Status"); return x; }).ToList();
                return HttpReply.Ok(rows);
            }
        }

        private JObject FindRequest(string id)
        {
            return ReportRequests.FirstOrDefault(r => Str(r, "AM05F02") == id);
        }

        private HttpReply VerifyFetchRequest(string rest, NameValueQuery q, string body)
        {
            JObject o = JObject.Parse(body);
            lock (lockObj)
            {
                JObject r = FindRequest(Str(o, "RequestID"));
                if (r == null) return HttpReply.Fail(400, "Request not found.");
                r["Fetched"] = true;
                r["Status"] = "P";
            }
            return HttpReply.Ok("Success");
        }

        private HttpReply FetchRequestStatus(string rest, NameValueQuery q, string body)
        {
            JObject o = JObject.Parse(body);
            lock (lockObj)
            {
                JObject r = FindRequest(Str(o, "FIELD01"));
                if (r == null) return HttpReply.Fail(400, "Request not found.");
                return HttpReply.Ok(new[] { new Dictionary<string, object> { { "Status", Str(r, "Status") } } });
            }
        }

        /// <summary>One chunk of a rendered report, FIELD01 the request id; its hash must be TMPSHA.</summary>
        private HttpReply ReportChunk(string rest, NameValueQuery q, string body)
        {
            JObject o = JObject.Parse(body);
            byte[] chunk = Convert.FromBase64String(Str(o, "Base64"));
            if (Sha1(chunk) != Str(o, "TMPSHA")) return HttpReply.Fail(400, "Chunk hash mismatch");
            lock (lockObj)
            {
                string id = Str(o, "FIELD01");
                MemoryStream ms;
                if (!reportChunks.TryGetValue(id, out ms)) reportChunks[id] = ms = new MemoryStream();
                ms.Write(chunk, 0, chunk.Length);
            }
            return HttpReply.Ok(new object[0]);
        }

        /// <summary>The report file of the request is kept when its hash is FileSHA; the request takes Status.</summary>
        private HttpReply VerifyReportFile(string rest, NameValueQuery q, string body)
        {
            JObject o = JObject.Parse(body);
            lock (lockObj)
            {
                string id = Str(o, "Field01");
                JObject r = FindRequest(id);
                if (r == null) return HttpReply.Fail(400, "Request not found.");
                MemoryStream ms;
                if (reportChunks.TryGetValue(id, out ms))
                {
                    byte[] data = ms.ToArray();
                    reportChunks.Remove(id);
                    if (Sha1(data) != Str(o, "FileSHA")) return HttpReply.Fail(400, "File hash mismatch.");
                    ReportFiles[id] = data;
                }
                r["Status"] = Str(o, "Status");
            }
            return HttpReply.Ok(new object[0]);
        }
    }
}
