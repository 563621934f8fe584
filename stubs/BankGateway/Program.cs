// Starts the bank gateway stand-in by hand:
//   mono BankGateway.exe [--port N] [--sandbox-dir DIR] [--account CORPID,ACCOUNTNO,IFSC,BALANCE,MOBILE]...
// It prints its base URL; --sandbox-dir writes ICICISANDBOX.txt and CIBSANDBOX.txt there with it.
// OTPs and tokens it issues are printed (they stand for the SMS the bank would send).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;

namespace BankGateway
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 0;
            string dir = null;
            List<string[]> accounts = new List<string[]>();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else if (args[i] == "--sandbox-dir") dir = args[i + 1];
                else if (args[i] == "--account") accounts.Add(args[i + 1].Split(','));
                else { Console.Error.WriteLine("unknown option " + args[i]); return 2; }
            }
            GatewayServer server = new GatewayServer(RalroMex.GlobalClass.jsonEncryptionKey, RalroMex.GlobalClass.prefix);
            foreach (string[] a in accounts)
                server.AddAccount(a[0], a[1], a[2], decimal.Parse(a[3], CultureInfo.InvariantCulture), a[4]);
            server.Start(port);
            if (dir != null)
            {
                File.WriteAllText(Path.Combine(dir, "ICICISANDBOX.txt"), server.BaseUrl);
                File.WriteAllText(Path.Combine(dir, "CIBSANDBOX.txt"), server.BaseUrl);
            }
            Console.WriteLine("bank gateway listening at " + server.BaseUrl);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
