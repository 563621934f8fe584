/*
 * Wraps a native messaging library behind per-user methods that return status strings. The
 * constructor fixes a per-user session file under the application's base directory and a QR image
 * path. Every public operation except IsConnected goes through RestoreLoginSession. It reuses an
 * open connection, or else restores the saved session, or else starts a QR login in the background
 * and waits about ten seconds for the QR image to appear. Login and SendWPA turn that outcome into
 * "1", "QR", "0" or "ERROR:" text, while NativeGateway converts strings for the NativeMethods
 * entry points.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Threading;
using System.IO;

namespace RaldeNex
{
    public class MRWeb
    {
        /// <summary>
        /// One gateway per instance, shared by the public methods and by the background login task.
        /// </summary>
        NativeGateway gd = new NativeGateway();

        string qrFile = "";
        string wpSessionPath = "";

        public MRWeb(string userID, string qrPath)
        {
            if (string.IsNullOrWhiteSpace(userID))
            {
                throw new Exception("ERROR:UserID is invalid.");
            }

            // For userID "abc" this is <base>/wpSessions/abc.mir; CreateDirectory makes the
            // wpSessions folder if it is absent and does nothing if it already exists.
            wpSessionPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "wpSessions", userID + ".mir");
            Directory.CreateDirectory(Path.GetDirectoryName(wpSessionPath));

            if (Directory.Exists(qrPath))
            {

                // This image is deleted before each QR login and then polled for, so the QR
                // directory must be writable.
                qrFile = Path.Combine(qrPath, "qr-" + userID + ".png");

            }
            else
                throw new Exception("ERROR:Qr Path not found.");
        }


        public string Login()
        {
            string _result = "";
            // "1" means connected; otherwise _result is "QR" when a QR image appeared, or empty,
            // which becomes "0".
            if (RestoreLoginSession(ref _result))
            {
                return "1";
                
            }
            else
            {
                if (string.IsNullOrWhiteSpace(_result))
                {
                    return "0";
                }
                return _result;
            }
        }

        public string IsConnected()
        {
            // Returns the raw native integer as text, whereas gd.IsConnected reduces it to a
            // comparison with 1.
            return NativeMethods.IsConnected().ToString();
        }

        public void Logout()
        {
            string _result = "";
            // LogoutWP is only called once a session is up; without one, this call still starts a
            // QR login as a side effect.
            if (RestoreLoginSession(ref _result))
            {
                NativeMethods.LogoutWP();
            }
        }

        public string SendWPA(int msgType, string mobileNo, string msg)
        {
            string result = "";
            try
            {
                if (string.IsNullOrWhiteSpace(msg))
                {
                    return "ERROR:Empty Message.";
                }

                // "98765 43210" loses its space and becomes 10 digits, gets "91" prefixed, and
                // passes the 12-digit check; 11 digits fail.
                mobileNo = mobileNo.Replace(" ", "").Replace("+", "");
                if (mobileNo.Length == 10)
                {
                    mobileNo = "91" + mobileNo;
                }

                if (mobileNo.Length != 12)
                {
                    return "ERROR:Invalid Mobile Number.";
                }


                // Any nonzero type treats msg as a file path that must exist; type 0 sends it as
                // text.
                if (msgType != 0)
                {
                    if (!File.Exists(msg))
                    {
                        return "ERROR:File not found.";
                    }
                }

                try
                {
                    string _result = "";
                    bool retried = false;
                    // A first reply starting with "LOGIN" drops the connection so the next pass
                    // restores the session again. Any other reply, a second "LOGIN" reply included, is
                    // returned. The loop ends once no session can be restored.
                    while (RestoreLoginSession(ref _result))
                    {
                        result = gd.sendWP(msgType, mobileNo, msg);

                        if (result.StartsWith("LOGIN") && !retried)
                        {
                            retried = true;
                            NativeMethods.DisconnectWP();
                        }
                        else
                        {
                            return result;
                        }
                    }


                    // The loop only ends without returning when no session exists: "QR" goes back
                    // to the caller, and an empty result becomes the native error text.
                    if (string.IsNullOrWhiteSpace(_result))
                    {
                        result =  "ERROR:" + gd.GetLastError();
                    }
                    else
                    {
                        return _result;
                    }
                }
                catch (Exception ex)
                {
                    result = "ERROR:" + ex.Message;
                }

                return result;
            }
            catch (Exception ex)
            {
                return "ERROR:" + ex.Message;
            }
        }

        /// <summary>
        /// Sets result only to "QR"; in every other case it keeps the caller's value, so callers
        /// pass an empty string.
        /// </summary>
        private bool RestoreLoginSession(ref string result)
        {
            bool connected = false;
            if (!gd.IsConnected())
            {
                if (!gd.restoreSession(wpSessionPath))
                {
                    if (File.Exists(qrFile))
                    {
                        File.Delete(qrFile);
                    }

                    // Not awaited, so the native login may still be running after this method
                    // returns; on failure it logs out.
                    Task.Factory.StartNew(() =>
                    {
                        if (!gd.login(qrFile, wpSessionPath)) { NativeMethods.LogoutWP(); }
                    });

                    Task.Factory.StartNew(() =>
                    {
                        // The file is checked 11 times with 10 one-second sleeps in between, so
                        // the wait ends within about ten seconds.
                        int counter = 10;
                        while (true)
                        {
                            if (File.Exists(qrFile))
                            {
                                break;
                            }
                            else if (counter == 0)
                            {
                                break;
                            }
                            counter--;
                            Thread.Sleep(1000);
                        }
                    }).Wait();

                    // If the image is still missing after the wait, result stays unchanged and
                    // false is returned.
                    if (File.Exists(qrFile))
                    {
                        result = "QR";
                    }
                }
                else
                {
                    connected = true;
                }
            }
            else
            {
                connected = true;
            }

            return connected;
        }
    }


    internal static class NativeMethods
    {

        /// <summary>
        /// Every parameter is a byte array, so CharSet has no effect on them; the Cdecl convention
        /// must match how the DLL exports these functions.
        /// </summary>
        [DllImport("AxMRDLLWP.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public extern static int restoreSession(byte[] sessionPath);


        [DllImport("AxMRDLLWP.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public extern static int login(byte[] qrFilename, byte[] sessionPath);

        /// <summary>
        /// Returns a pointer to a native string, which NativeGateway reads with PtrToStringAnsi.
        /// </summary>
        [DllImport("AxMRDLLWP.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public extern static IntPtr sendWP(int msgType, byte[] mobileNo, byte[] tmsg);

        [DllImport("AxMRDLLWP.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public extern static int IsConnected();

        [DllImport("AxMRDLLWP.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public extern static IntPtr GetError();

        [DllImport("AxMRDLLWP.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public extern static void DisconnectWP();

        [DllImport("AxMRDLLWP.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public extern static void LogoutWP();
    }

    /// <summary>
    /// Explicit values keep each member's integer fixed even if members are reordered.
    /// </summary>
    public enum WaitImages
    {
        None = 0
        , Cube = 1
        , Gear = 2
        , ThreeDiBar = 3
        , MovingSquare = 4
        , FacebookWait = 5
        , FadingBalls = 6
        , AnimatedCircle = 7
        , AnimatedEllipse = 8
        , AnimatedTrapezoid = 9
        , LoopingCircle = 10
        , TurningIndicator = 11
        , SwitchingCircle = 12
    }

    public enum Templates
    {
        WhatsAppDll = 0
    }
}
