// Stand-in for the mobile sync web service: starts it for tries from host/.
// Usage: mono MSyncServer.exe [users.json] [--packets DIR] [--requests requests.json]
//   users.json: [{ "App":"S", "NodeId":"<company node>", "FIELD09":"<user node>", "FIELD04":"name",
//                  "FIELD03":"mobile", "STATUS":"A", "Rights":[{ "RID":6, "RNAME":"Order", "ISRIGHTS":1 }] }]
//   DIR: packets the phones left for the desktop, one file each, named
//        <company node>_<sync id>_<year>_<phone node>[.n].zip; a .zip is handed out as it is, any other file
//        (a packet's encrypted text, .mir) zipped as a phone uploads it. A sync id not registered yet is
//        registered as a company of that node.
//   requests.json: report requests from the owner app, with the company's sync id and year:
//                  [{ "SyncID":"<sync id>", "YearNo":"24", "AM05F02":"8", "AM05F03":"<phone node>",
//                     "AM05F04":"P", "AM05F05":"T", "AM05F06":"LEDGER", "AM05F07":"LEDGER.FRX", "AM05F11":"" }]
// Prints the address and writes it to MSYNCTEST.txt in the working directory; stops on Enter
// (with no console input it runs until it is killed).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MSyncServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (SyncServer s = new SyncServer().Start())
            {
                for (int i = 0; i < args.Length; i++)
                {
                    if (args[i] == "--packets")
                        foreach (string f in Directory.GetFiles(args[++i]).OrderBy(f => f)) AddPacket(s, f);
                    else if (args[i] == "--requests")
                        foreach (JObject r in JArray.Parse(File.ReadAllText(args[++i]))) s.AddReportRequest(r);
                    else
                        foreach (AppUser u in JsonConvert.DeserializeObject<List<AppUser>>(File.ReadAllText(args[i]))) s.AddUser(u);
                }
                File.WriteAllText("MSYNCTEST.txt", s.Url);
                Console.WriteLine(s.Url);
                if (Console.ReadLine() == null) System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
        }

        static void AddPacket(SyncServer s, string file)
        {
            string[] p = Path.GetFileName(file).Split('.')[0].Split(new[] { '_' }, 4);
            if (!s.Companies.Any(c => c.SyncId == p[1])) s.AddCompany(p[0], "").SyncId = p[1];
            byte[] data = File.ReadAllBytes(file);
            if (!file.EndsWith(".zip", StringComparison.OrdinalIgnoreCase))
            {
                MemoryStream zip = new MemoryStream();
                using (ZipArchive z = new ZipArchive(zip, ZipArchiveMode.Create))
                using (Stream e = z.CreateEntry(Path.GetFileName(file)).Open()) e.Write(data, 0, data.Length);
                data = zip.ToArray();
            }
            s.AddPacketForDesktop(new SyncPacket { SyncId = p[1], YearNo = p[2], FromNode = p[3], Data = data });
        }
    }
}
