/*
 * Wraps the Windows profile functions for one INI file whose path is fixed at construction. Reads
 * return an empty string for a missing file, section or key. GetKeys turns a whole section into
 * its raw key=value lines.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace MInstall
{
    public class IniFile
    {
        public string path;

        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, System.Text.StringBuilder retVal, int size, string filePath);

        [DllImport("Kernel32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern uint GetPrivateProfileSection([In, MarshalAs(UnmanagedType.LPStr)] string strSectionName, [In] IntPtr pReturnedString, [In] uint nSize, [In, MarshalAs(UnmanagedType.LPStr)] string strFileName);

        public IniFile(string INIPath)
        {
            path = INIPath;
        }

        public void IniWriteValue(string Section, string Key, string Value)
        {
            WritePrivateProfileString(Section, Key, Value, this.path);
        }

        /// <summary>
        /// Values longer than 2047 characters are cut, since the 2048-character buffer includes the
        /// terminating null.
        /// </summary>
        public string IniReadValue(string Section, string Key)
        {
            System.Text.StringBuilder temp = new System.Text.StringBuilder(2048);
            int i = GetPrivateProfileString(Section, Key, "", temp, 2048, this.path);
            return temp.ToString();

        }

        /// <summary>
        /// The API fills the buffer with null-terminated ANSI strings followed by an extra null,
        /// and reports the character count without that final null. The loop reads one string, then
        /// skips its length plus one terminator, until that count is used. A section holding a=1
        /// and b=2 returns 8 and yields "a=1" and "b=2"; an empty or missing section returns 0 and
        /// an empty array.
        /// </summary>
        public string[] GetKeys(string category)
        {
            IntPtr pReturnedString = Marshal.AllocHGlobal(32767);

            String[] ret = new String[0];

            UInt32 charsReturned = 0;
            charsReturned = GetPrivateProfileSection(category, pReturnedString, 32767, this.path);

            long iii = pReturnedString.ToInt64();
            long max = iii + charsReturned;

            while (iii < max)
            {
                int arLen = ret.Length;

                Array.Resize<string>(ref ret, arLen + 1);

                String val = Marshal.PtrToStringAnsi(new IntPtr(iii));

                ret[arLen] = val;

                iii += val.Length + 1;
            }

            Marshal.FreeHGlobal(pReturnedString);

            pReturnedString = IntPtr.Zero;

            return ret;
        }
    }
}
