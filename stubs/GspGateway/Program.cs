// Starts the GSP gateway stand-in by hand:
//   mono GspGateway.exe [--port N] [--data DIR] [--url-dir DIR]
// It prints its URL; --url-dir writes GETURLTEST.txt there with it (the URL look-up setting, which
// this server answers for GspHandler.GetURL). OTPs it sends are printed (they stand for the SMS the portal would send).
using System;
using System.IO;
using System.Threading;

namespace GspGateway
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 0;
            string data = null, urlDir = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else if (args[i] == "--data") data = args[i + 1];
                else if (args[i] == "--url-dir") urlDir = args[i + 1];
                else { Console.Error.WriteLine("unknown option " + args[i]); return 2; }
            }
            GatewayServer server = new GatewayServer(data ?? Directory.GetCurrentDirectory());
            server.Start(port);
            if (urlDir != null) File.WriteAllText(Path.Combine(urlDir, "GETURLTEST.txt"), server.Url);
            Console.WriteLine("GSP gateway listening at " + server.Url);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
