// Stand-in for the mobile sync web service: starts it for tries from host/.
// Usage: mono MSyncServer.exe [users.json]
//   users.json: [{ "App":"S", "NodeId":"<company node>", "FIELD09":"<user node>", "FIELD04":"name",
//                  "FIELD03":"mobile", "STATUS":"A", "Rights":[{ "RID":6, "RNAME":"Order", "ISRIGHTS":1 }] }]
// Prints the address and writes it to MSYNCTEST.txt in the working directory; stops on Enter
// (with no console input it runs until it is killed).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace MSyncServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (SyncServer s = new SyncServer().Start())
            {
                if (args.Length > 0)
                {
                    foreach (AppUser u in JsonConvert.DeserializeObject<List<AppUser>>(File.ReadAllText(args[0]))) s.AddUser(u);
                }
                File.WriteAllText("MSYNCTEST.txt", s.Url);
                Console.WriteLine(s.Url);
                if (Console.ReadLine() == null) System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
        }
    }
}
