/*
 * Process-wide session state, written by the token calls and read by every encrypted request.
 */
using System;
using MelriZo.Models;

namespace MelriZo.Class
{
    public class SYDERIO_GSP_WebResponse
    {
        public static Byte[] DecipherBytes;
        public static string Decipher;
        public static string AuthToken;

    }
}
