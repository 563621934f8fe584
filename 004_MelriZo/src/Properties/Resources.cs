using System;
using System.Drawing;
using System.IO;
using System.Text;

namespace MelriZo.Properties
{
    /// <summary>
    /// The DLL's resources. The originals are not at hand: the window icon is a plain one, ctag01 (a
    /// compiled host program written into the company folder) is a placeholder file, and the
    /// language map is an empty table.
    /// </summary>
    internal static class Resources
    {
        private static Icon _icon;

        internal static Icon miracle
        {
            get
            {
                if (_icon == null)
                {
                    using (Bitmap bmp = new Bitmap(16, 16))
                    {
                        using (Graphics g = Graphics.FromImage(bmp)) { g.Clear(Color.SteelBlue); }
                        _icon = Icon.FromHandle(bmp.GetHicon());
                    }
                }
                return _icon;
            }
        }

        internal static byte[] ctag01
        {
            get { return Encoding.ASCII.GetBytes("* placeholder: the compiled host program ctag01.fxp is not at hand\r\n"); }
        }

        /// <summary>
        /// The language map as an empty FoxPro table: FIELD01 C(100), the English text, and
        /// FIELD02 C(100), the text in the company's language.
        /// </summary>
        internal static byte[] RKITLANGMAP
        {
            get
            {
                string[] names = { "FIELD01", "FIELD02" };
                int[] lens = { 100, 100 };
                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter w = new BinaryWriter(ms))
                {
                    short headerLen = (short)(32 + 32 * names.Length + 1);
                    short recLen = 1;
                    foreach (int l in lens) { recLen += (short)l; }
                    DateTime now = DateTime.Now;
                    w.Write((byte)0x03); w.Write((byte)(now.Year - 1900)); w.Write((byte)now.Month); w.Write((byte)now.Day);
                    w.Write(0); w.Write(headerLen); w.Write(recLen); w.Write(new byte[20]);
                    int offset = 1;
                    for (int i = 0; i < names.Length; i++)
                    {
                        byte[] n = new byte[11];
                        Encoding.ASCII.GetBytes(names[i]).CopyTo(n, 0);
                        w.Write(n); w.Write((byte)'C'); w.Write(offset); w.Write((byte)lens[i]); w.Write((byte)0); w.Write(new byte[14]);
                        offset += lens[i];
                    }
                    w.Write((byte)0x0D); w.Write((byte)0x1A);
                    return ms.ToArray();
                }
            }
        }
    }
}
