// Starts the upload provider stand-in by hand:
//   mono UploadProvider.exe [--port N] [--dir DIR]
// It prints its address and writes SYDERIOTEST.TXT (the address, the setting MelriZo's upload,
// e-way bill and taxpayer API clients read) and GSTN_PUBLICKEY.TXT (the public key of its key
// pair, which EncryptionUtils reads) into DIR, the working directory by default. OTPs it sends are
// printed (they stand for the SMS the taxpayer would get).
using System;
using System.IO;
using System.Threading;

namespace UploadProvider
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 0;
            string dir = Directory.GetCurrentDirectory();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else if (args[i] == "--dir") dir = args[i + 1];
                else { Console.Error.WriteLine("unknown option " + args[i]); return 2; }
            }
            UploadProviderServer server = new UploadProviderServer();
            server.Start(port);
            server.WriteSettings(dir);
            Console.WriteLine("Upload provider listening at " + server.Url);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
