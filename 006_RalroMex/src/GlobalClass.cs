using System;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;

#pragma warning disable IDE1006 // Suppress all naming conventions
namespace RalroMex
{
    public class GlobalClass
    {
        public static String cAuthKey = "<AUTH_KEY>";
        public static string cEmlKey = "<EML_KEY>";
        public static string prefix = "RKITICICIPREFIX";
        public static string jsonEncryptionKey = "<JSON_ENCRYPTION_KEY>";

        public static string rkEncrypt(string cString, string cEncrKey)
        {
            try
            {
                string c_FncEncrStr = "";
                int Rnd1;
                int l = cEncrKey.Length;
                int lEncrPos;
                Random random = new Random();

                do
                {
                    Rnd1 = random.Next(0, l);
                    if (Rnd1 > cEncrKey.Length)
                    {
                        Rnd1 = ((Rnd1 % l) + 1);
                    }
                } while (cEncrKey[Rnd1] == ' ');

                for (int i = 0; i < cString.Length; i++)
                {

                    if (cEncrKey.IndexOf(cString[i]) < 0)
                    {
                        c_FncEncrStr += cString[i].ToString();
                    }
                    else
                    {
                        lEncrPos = (cEncrKey.IndexOf(cString[i]) + Rnd1 + i) % l;
                        if (lEncrPos < 0)
                        {
                            lEncrPos = l - 1;
                        }
                        c_FncEncrStr += cEncrKey[(int)lEncrPos].ToString();
                    }
                }
                c_FncEncrStr += cEncrKey[(int)Rnd1].ToString();
                return c_FncEncrStr;
            }
            catch
            {
                return "";
            }
        }

        public static string rkDecrypt(string cString, string cEncrKey)
        {
            try
            {
                Int32 lDecrPos;
                string c_FncDecrStr = "";
                int l = cEncrKey.Length;

                lDecrPos = cEncrKey.IndexOf(cString[(cString.Length) - 1]) + 1;
                cString = cString.Substring(0, cString.Length - 1);
                for (int i = 0; i < cString.Length; i++)
                {
                    if (cEncrKey.IndexOf(cString.Substring(i, 1)) < 0)
                    {
                        c_FncDecrStr += cString.Substring(i, 1);
                    }
                    else
                    {
                        int lPos;
                        lPos = cEncrKey.IndexOf(cString[i]);
                        lPos = lPos - i - lDecrPos;
                        lPos = lPos - 1;

                        while (lPos < 0)
                        {
                            lPos = lPos + l;
                        }
                        c_FncDecrStr += cEncrKey.Substring(lPos, 1);
                    }
                }


                return c_FncDecrStr;
            }
            catch
            {
                return " ";
            }
        }

        public static string rkGetClientLocalIP()
        {
            string LocalIP = string.Empty;
            try
            {
                using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.IP))
                {
                    socket.Connect("8.8.8.8", 65530); // Google Public DNS server
                    LocalIP = (socket.LocalEndPoint as IPEndPoint).Address.ToString();
                }
            }
            catch (Exception)
            {

            }
            return LocalIP;
        }
    }
}
#pragma warning restore IDE1006 // Suppress all naming conventions
