// Stand-in for the desktop sync web service: starts it for tries from host/.
// Usage: mono DSyncServer.exe
// Prints the address and writes it to DSYNCTEST.txt (the sync agent's server) and GETURLTEST.txt
// (the internet check's host) in the working directory; stops on Enter (with no console input it
// runs until it is killed).
using System;
using System.IO;

namespace DSyncServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (SyncServer s = new SyncServer().Start())
            {
                File.WriteAllText("DSYNCTEST.txt", s.Url);
                File.WriteAllText("GETURLTEST.txt", s.Url);
                Console.WriteLine(s.Url);
                if (Console.ReadLine() == null) System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
        }
    }
}
