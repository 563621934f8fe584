using System.IO;

namespace MInstall.Properties
{
    // The files embedded in the setup program (MInstall.csproj): rc, the payload zip holding install.ini
    // and the files it names, and mfontsetup9030, the font setup program.
    internal class Resources
    {
        internal static byte[] rc
        {
            get { return Read("MInstall.Properties.Resources.rc"); }
        }

        internal static byte[] mfontsetup9030
        {
            get { return Read("MInstall.Properties.Resources.mfontsetup9030"); }
        }

        private static byte[] Read(string name)
        {
            using (Stream s = typeof(Resources).Assembly.GetManifestResourceStream(name))
            using (MemoryStream ms = new MemoryStream())
            {
                s.CopyTo(ms);
                return ms.ToArray();
            }
        }
    }
}
